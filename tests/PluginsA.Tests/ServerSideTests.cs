using System;
using System.IO;
using System.Linq;
using Brimelio.Manager.Client;
using Brimelio.Manager.Common;
using Brimelio.Manager.PelteVel;
using Brimelio.Manager.Plugins.HorizonViewPlugin;
using Brimelio.Manager.Plugins.VworkspacePlugin;
using Brimelio.Manager.Settings;
using Brimelio.Manager.XtcServer;
using MgrService.Tests;
using Xunit;

namespace PluginsA.Tests
{
    /// <summary>
    /// The server sides, as XtcPluginLoader makes them, against the running manager server and a
    /// device of the XtcRemoting stand-in at 127.0.0.1 that is a member of a configuration group.
    /// </summary>
    [Collection("server")]
    public class ServerSideTests : IDisposable
    {
        private const string Host = "127.0.0.1", DeviceId = "0A1B2C3D4E60";
        private readonly RemotingClient client;
        private readonly string device = Path.Combine(XtcRemoting.DevicesRoot, Host + "_" + MgrSettings.Instance.AgentRpcPort);
        private readonly int group, member;

        public ServerSideTests(ServerFixture server)
        {
            client = ConsoleDriver.SignIn(server);
            // the plug-ins reach the manager server on this machine
            MgrSettings.Instance.RemotingPort = server.Port;
            int root = client.ConfigGroup_GetRootId(ConfigGroupType.ThinClientsRoot);
            group = client.ConfigGroup_Insert(root, ClientPlatform.Windows, ConfigGroupType.ThinClientGroup, "Srv plg", "Srv plg", "", "");
            member = client.ConfigGroup_Insert(group, ClientPlatform.Windows, ConfigGroupType.ThinClient, "tc-srv", DeviceId, "", "");
            Assert.True(group > 0 && member > 0);
            Directory.CreateDirectory(device);
        }

        public void Dispose()
        {
            client.ConfigGroup_DeleteGroup(member);
            client.ConfigGroup_DeleteGroup(group);
            try { Directory.Delete(device, true); } catch { }
        }

        private static IXtcSrvPlugin Plugin(string name) =>
            new XtcPluginLoader(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "plugins"), "*_plg.dll").GetPlugins().Single(p => p.GetName() == name);

        private void Device(string registry, params string[] files)
        {
            File.WriteAllText(Path.Combine(device, "registry.json"), "{\n" +
                @"""HKEY_LOCAL_MACHINE\\SOFTWARE\\XtcAgent"": { ""Id"": """ + DeviceId + @""", ""ActiveUser"": ""user1"" },
""HKEY_LOCAL_MACHINE\\SYSTEM\\CurrentControlSet\\Control\\Session Manager\\Environment"": { ""SystemRoot"": ""C:\\Windows"", ""TEMP"": ""C:\\Windows\\Temp"", ""PUBLIC"": ""C:\\Users\\Public"", ""ALLUSERSPROFILE"": ""C:\\ProgramData"" }" + registry + "\n}");
            foreach (var f in files)
            {
                var local = Path.Combine(device, "fs", f.Replace(":", "").Replace('\\', '/'));
                Directory.CreateDirectory(Path.GetDirectoryName(local));
                File.WriteAllText(local, "");
            }
        }

        private const string Horizon = @",
""HKEY_LOCAL_MACHINE\\SOFTWARE\\VMware, Inc.\\VMware VDM"": { ""ClientInstallPath"": ""C:\\Program Files\\VMware\\Horizon"" },
""HKEY_LOCAL_MACHINE\\SOFTWARE\\VMware, Inc.\\VMware VDM\\Client"": { ""Version"": ""5.0.0"" }";

        [Fact]
        public void HorizonLogonPushesGroupConnectionsAndPullReadsThemBack()
        {
            Device(Horizon, @"C:\Program Files\VMware\Horizon\vmware-view.exe");
            Assert.True(new HorizonConnectionSettings { ConnectionName = "View A", ServerURL = "127.0.0.1", DesktopShortcut = false }.Save(group));
            var plugin = Plugin("HorizonViewCfgServer");

            Assert.True(plugin.ProcessLogon(Host));
            string cfg = Path.Combine(device, "fs", "C", "Program Files", "VMware", "Horizon", "Connections", "View A.cfg");
            Assert.Contains("127.0.0.1", File.ReadAllText(cfg));

            // The device's connection comes back into the device's own configuration.
            Assert.True(plugin.PullConfig(Host));
            Assert.Equal("127.0.0.1", new HorizonConnectionSettings(member, "View A").ServerURL);
        }

        [Fact]
        public void VworkspaceLogonWritesTheGroupsFarmsForTheUser()
        {
            Device(@",
""HKEY_LOCAL_MACHINE\\SOFTWARE\\Provision Networks\\Provision-IT Client"": { ""InstallPath"": ""C:\\Program Files\\Provision Networks"" }", @"C:\Program Files\Provision Networks\pnap32.exe");
            new FarmSettings(1) { Name = "Farm A", ServerURL = "http://127.0.0.1/a" }.Save(group);

            Assert.True(Plugin("vWorkspaceConfigServer").ProcessLogon(Host));
            using (var agent = XtcRemoting.ConnectTo(Host))
            using (var farms = agent.OpenRegKey(FarmSettings.KeyName, false, false))
            {
                var farm = agent.EnumRegSubKeys(farms).Single();
                Assert.Equal("http://127.0.0.1/a", agent.ReadRegStringValue(farm, "LoadFromServerURL"));
            }
            // Nothing is read back from the device: its pull leaves the configuration as it is.
            Assert.True(Plugin("vWorkspaceConfigServer").PullConfig(Host));
            Assert.Equal(new[] { "Farm A" }, FarmSettings.EnumerateConnections(group).Select(c => c.Name));
        }

        private const string BlueZone = @",
""HKEY_LOCAL_MACHINE\\SOFTWARE\\BlueZone"": { ""InstallationDirectory"": ""C:\\BlueZone"", ""ProfileMode"": ""hex:01"" }";

        [Fact]
        public void BlueZoneLogonSendsTheGroupsSessions()
        {
            Device(BlueZone, @"C:\BlueZone\bzad.exe", @"C:\BlueZone\bzap.exe");
            var session = new Brimelio.Manager.Plugins.BlueZonePlugin.BzIDisplaySettings(client, client.Reg_OpenRoot(group, true))
            {
                SessionName = "iSeriesDisplay1", ConnectionName = "Display A", HostAddress = "127.0.0.1",
            };
            Assert.True(session.SaveSettings());

            // the push runs on its own thread
            Assert.True(Plugin("BlueZoneCfgServer").ProcessLogon(Host));
            string cfg = Path.Combine(device, "fs", "C", "Windows", "Temp", "BzISeries.cfg");
            for (var until = DateTime.UtcNow.AddSeconds(30); !File.Exists(cfg) && DateTime.UtcNow < until;) System.Threading.Thread.Sleep(200);
            System.Threading.Thread.Sleep(500);
            Assert.Contains("iSeriesDisplay1", File.ReadAllText(cfg));
            Assert.Contains("127.0.0.1", File.ReadAllText(cfg));
        }

        /// <summary>
        /// A device whose profile mode an earlier push already switched off still takes the
        /// group's sessions.
        /// </summary>
        [Fact]
        public void BlueZonePushWithProfileModeAlreadyOffSendsTheSessions()
        {
            Device(BlueZone.Replace("hex:01", "hex:00"), @"C:\BlueZone\bzad.exe", @"C:\BlueZone\bzap.exe");
            Assert.True(new Brimelio.Manager.Plugins.BlueZonePlugin.BzIDisplaySettings(client, client.Reg_OpenRoot(group, true))
            {
                SessionName = "iSeriesDisplay1", ConnectionName = "Display A", HostAddress = "127.0.0.1",
            }.SaveSettings());

            Assert.True(Plugin("BlueZoneCfgServer").PushConfig(Host));
            Assert.Contains("iSeriesDisplay1", File.ReadAllText(Path.Combine(device, "fs", "C", "Windows", "Temp", "BzISeries.cfg")));
        }

        /// <summary>
        /// SolriZa's push sends the TCP/IP settings the console stored for the group (under the
        /// user key) into the logged-on user's temp folder.
        /// </summary>
        [Fact]
        public void SolrizaPushSendsTheGroupsHostsToTheUser()
        {
            Device("");
            using (var agent = XtcRemoting.ConnectTo(Host)) agent.SetRegValue(XtcRemoting.AGENT_KEY, "BosEmul", "1");
            var settings = new Brimelio.Manager.Plugins.SolrizaPlugin.SolrizaSettings(client, client.Reg_OpenRoot(group, true)) { DefaultHostName = "AS400" };
            settings.HostConfigList.Add(new Brimelio.Manager.Plugins.SolrizaPlugin.HostConfig { ID = 1, SystemName = "AS400", HostIPAddress = "127.0.0.1" });
            settings.SaveSettings();

            Assert.True(Plugin("SolrizaServer").PushConfig(Host));
            string cfg = File.ReadAllText(Path.Combine(device, "fs", "C", "Windows", "Temp", "solriza.cfg"));
            // (Mono's machine registry, which the save syncs from, keeps key names in lower case)
            Assert.Contains(@"SOFTWARE\SolriZa\User\TCPIP\Hosts\1]", cfg, StringComparison.OrdinalIgnoreCase);
            Assert.Contains("127.0.0.1", cfg);
        }

        /// <summary>
        /// A device's registration marks the plug-in on the device's own configuration, so the
        /// console lists the group's connection there.
        /// </summary>
        [Theory]
        [InlineData("SolrizaServer", "Solriza_plg.dll", "SolrizaConfig")]
        [InlineData("BlueZoneCfgServer", "BlueZone_plg.dll", "BzIDisplayCfg")]
        [InlineData("HorizonViewCfgServer", "HorizonView_plg.dll", "HorizonViewConnection")]
        [InlineData("vWorkspaceConfigServer", "Vworkspace_plg.dll", "vWorkspaceFarmSettings")]
        public void RegistrationListsTheGroupsConnectionOnTheDevice(string server, string file, string plugin)
        {
            // SolriZa's emulator and the BlueZone, Horizon and vWorkspace clients on the device
            Device(BlueZone + Horizon + @",
""HKEY_LOCAL_MACHINE\\SOFTWARE\\Provision Networks\\Provision-IT Client"": { ""InstallPath"": ""C:\\Program Files\\Provision Networks"" }",
                @"C:\BlueZone\bzad.exe", @"C:\Program Files\VMware\Horizon\vmware-view.exe", @"C:\Program Files\Provision Networks\pnap32.exe");
            using (var agent = XtcRemoting.ConnectTo(Host)) agent.SetRegValue(XtcRemoting.AGENT_KEY, "BosEmul", "1");
            int root = client.Reg_OpenRoot(group, true);
            if (plugin == "SolrizaConfig")
                new Brimelio.Manager.Plugins.SolrizaPlugin.SolrizaSettings(client, root) { DefaultHostName = "AS400" }.SaveSettings();
            else if (plugin == "BzIDisplayCfg")
                new Brimelio.Manager.Plugins.BlueZonePlugin.BzIDisplaySettings(client, root) { SessionName = "iSeries Display1", ConnectionName = "Display A", HostAddress = "127.0.0.1" }.SaveSettings();
            else if (plugin == "HorizonViewConnection")
                Assert.True(new HorizonConnectionSettings { ConnectionName = "View A", ServerURL = "127.0.0.1" }.Save(group));
            else
                new FarmSettings(1) { Name = "Farm A", ServerURL = "http://127.0.0.1/a" }.Save(group);

            Plugin(server).RegisterClient(Host);
            using (var console = new ConsoleDriver(member, file))
                Assert.Equal(group, console.Select(plugin).UserId);
        }
    }
}
