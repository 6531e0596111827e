using System;
using System.IO;
using System.Linq;
using Brimelio.Manager.Client;
using Brimelio.Manager.Common;
using Brimelio.Manager.Plugins.CitrixPlugin;
using Brimelio.Manager.Plugins.RdpCfgPlugin;
using Brimelio.Manager.Settings;
using Brimelio.Manager.XtcServer;
using MgrService.Tests;
using Xunit;

namespace PluginsB.Tests
{
    /// <summary>
    /// The server sides of 044 (CitrixPluginCfgServer) and 047 (RdpCfgServer) as XtcPluginLoader
    /// creates them: a logon of the device stand-in at 127.0.0.1 pushes the settings of the
    /// user's configuration group on the running server; PullConfig brings the device's back.
    /// </summary>
    [Collection("server")]
    public class ServerSideTests
    {
        readonly ServerFixture fx;

        public ServerSideTests(ServerFixture fx)
        {
            this.fx = fx;
            new CfgFormTests(fx);
        }

        [Fact]
        public void LogonPushesGroupSettingsAndPullReadsThemBack()
        {
            string device = Path.Combine(Environment.GetEnvironmentVariable("XTC_DEVICES_DIR"), "127.0.0.1_" + MgrSettings.Instance.AgentRpcPort);
            Directory.CreateDirectory(Path.Combine(device, "fs", "C", "Windows", "System32"));
            Directory.CreateDirectory(Path.Combine(device, "fs", "C", "Citrix"));
            File.WriteAllText(Path.Combine(device, "fs", "C", "Windows", "System32", "mstsc.exe"), "");
            File.WriteAllText(Path.Combine(device, "fs", "C", "Citrix", "pnamain.exe"), "");
            File.WriteAllText(Path.Combine(device, "registry.json"), @"{
  ""HKEY_LOCAL_MACHINE\\SYSTEM\\CurrentControlSet\\Control\\Session Manager\\Environment"": { ""SystemRoot"": ""C:\\Windows"" },
  ""HKEY_LOCAL_MACHINE\\SOFTWARE\\XtcAgent"": { ""Id"": ""0A1B2C3D4E5F"", ""ActiveUser"": ""user1"" },
  ""HKEY_LOCAL_MACHINE\\SOFTWARE\\Citrix\\Install\\PNAgent"": { ""InstallFolder"": ""C:\\Citrix"" }
}");
            var rem = RemotingClient.Instance;
            // The device's active user has a roaming-user configuration group.
            int grp = rem.ConfigGroup_Insert(rem.ConfigGroup_GetRootId(ConfigGroupType.DomainRoot), ClientPlatform.Windows,
                ConfigGroupType.RoamingUser, "user1", "user1", "", "");
            MgrSettings.Instance.RemotingPort = fx.Port;
            try
            {
                Assert.True(new RdpSettings(rem, rem.Reg_OpenRoot(grp, true)) { ConnectionName = "Office", FullAddress = "127.0.0.1:3390" }.Save(grp));
                Assert.True(new CitrixPluginServerSettings { ServerURL = "http://127.0.0.1:8080" }.Save(grp));

                var plugins = new XtcPluginLoader(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "plugins"), "*_plg.dll").GetPlugins();
                var rdp = plugins.Single(p => p.GetName() == "RdpCfgServer");
                var citrix = plugins.Single(p => p.GetName() == "CitrixPluginCfgServer");
                Assert.True(rdp.ProcessLogon("127.0.0.1"));
                Assert.True(citrix.ProcessLogon("127.0.0.1"));
                string registry = File.ReadAllText(Path.Combine(device, "registry.json"));
                Assert.Contains(@"RdpCfg\\Connections\\Office", registry);
                Assert.Contains("http://127.0.0.1:8080", registry);

                // The group loses both; pulling from the device restores them.
                new RdpConfig().Delete(grp, "Office");
                Assert.True(new CitrixPluginServerSettings { ServerURL = "http://127.0.0.9" }.Save(grp));
                Assert.True(rdp.PullConfig("127.0.0.1"));
                Assert.True(citrix.PullConfig("127.0.0.1"));
                Assert.Equal("127.0.0.1:3390", RdpSettings.Load(rem.Reg_OpenRoot(grp, false), "Office").FullAddress);
                Assert.Equal("http://127.0.0.1:8080", CitrixPluginServerSettings.Load(grp).ServerURL);
            }
            finally
            {
                rem.ConfigGroup_DeleteGroup(grp);
                Directory.Delete(device, true);
            }
        }

        [Fact]
        public void ShortcutSentAfterAFailedOneIsRecorded()
        {
            string device = Path.Combine(Environment.GetEnvironmentVariable("XTC_DEVICES_DIR"), "127.0.0.1_" + MgrSettings.Instance.AgentRpcPort);
            Directory.CreateDirectory(Path.Combine(device, "fs", "C", "Windows", "System32"));
            File.WriteAllText(Path.Combine(device, "fs", "C", "Windows", "System32", "mstsc.exe"), "");
            // No PUBLIC variable, so the desktop shortcut (Windows 7) cannot be sent; the start menu one can.
            File.WriteAllText(Path.Combine(device, "registry.json"), @"{
  ""HKEY_LOCAL_MACHINE\\SYSTEM\\CurrentControlSet\\Control\\Session Manager\\Environment"": { ""SystemRoot"": ""C:\\Windows"", ""ALLUSERSPROFILE"": ""C:\\ProgramData"" },
  ""HKEY_LOCAL_MACHINE\\SOFTWARE\\XtcAgent"": { ""Id"": ""0A1B2C3D4E5F"", ""ActiveUser"": ""user1"", ""OSVersion"": ""\""PlatformId\""=Win32NT;\""WinVer\""=6.1.7601;"" }
}");
            var rem = RemotingClient.Instance;
            int grp = rem.ConfigGroup_Insert(rem.ConfigGroup_GetRootId(ConfigGroupType.DomainRoot), ClientPlatform.Windows,
                ConfigGroupType.RoamingUser, "user1", "user1", "", "");
            MgrSettings.Instance.RemotingPort = fx.Port;
            try
            {
                Assert.True(new RdpSettings(rem, rem.Reg_OpenRoot(grp, true)) { ConnectionName = "Office", FullAddress = "127.0.0.1:3390", DesktopShortcut = true, StartMenuShortcut = true }.Save(grp));
                var plugins = new XtcPluginLoader(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "plugins"), "*_plg.dll").GetPlugins();
                Assert.True(plugins.Single(p => p.GetName() == "RdpCfgServer").ProcessLogon("127.0.0.1"));
                Assert.Contains(@"""StartMenuShortcut"": ""C:\\ProgramData", File.ReadAllText(Path.Combine(device, "registry.json")));
            }
            finally
            {
                rem.ConfigGroup_DeleteGroup(grp);
                Directory.Delete(device, true);
            }
        }
    }
}
