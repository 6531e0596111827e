using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Brimelio.Manager.PelteVel;
using Brimelio.Manager.Plugins.VworkspacePlugin;
using Brimelio.Manager.Settings;
using Brimelio.Manager.XtcServer;
using Brimelio.Manager.XtcServer.Plugins.VworkspacePlugin.Server;
using Microsoft.Win32;
using Xunit;

namespace ServerPlugins.Tests
{
    /// <summary>
    /// The server plug-in host (MgrRpcServer, XtcPluginLoader) with the server-side plug-ins, on a
    /// device of the XtcRemoting stand-in at 127.0.0.1. No manager server runs here.
    /// </summary>
    public class ServerPluginTests : IDisposable
    {
        private const string Host = "127.0.0.1";
        private readonly string devices = Path.Combine(Path.GetTempPath(), "srvplg-" + Guid.NewGuid().ToString("N"));
        private readonly string device;

        public ServerPluginTests()
        {
            Environment.SetEnvironmentVariable("XTC_DEVICES_DIR", devices);
            device = Path.Combine(devices, Host + "_" + MgrSettings.Instance.AgentRpcPort);
            Directory.CreateDirectory(device);
            new MgrRpcServer();
        }

        public void Dispose()
        {
            try { Directory.Delete(devices, true); } catch { }
        }

        private static IXtcSrvPlugin Plugin(string name) => MgrRpcServer._loader.GetPlugins().Single(p => p.GetName() == name);

        [Fact]
        public void RpcServerLoadsTheServerPlugins()
        {
            Assert.Equal(new[] { "BlueZoneCfgServer", "CitrixPluginCfgServer", "HorizonViewCfgServer", "RdpCfgServer", "SolrizaServer", "vWorkspaceConfigServer" },
                MgrRpcServer._loader.GetPlugins().Select(p => p.GetName()).OrderBy(n => n, StringComparer.Ordinal));
            Assert.Empty(new XtcPluginLoader(Path.Combine(devices, "none"), "*_plg.dll").GetPlugins());
        }

        [Fact]
        public void DisposingAServerThatNeverStartedLeavesTheListenerRunning()
        {
            var running = new MgrRpcServer();
            Assert.True(running.Start());
            try
            {
                Func<bool> answers = () =>
                {
                    try { using (new System.Net.Sockets.TcpClient(Host, MgrRpcServer.g_iRpcServerPort)) return true; }
                    catch (System.Net.Sockets.SocketException) { return false; }
                };
                for (int i = 0; i < 50 && !answers(); i++) System.Threading.Thread.Sleep(100);
                Assert.True(answers());

                new MgrRpcServer().Dispose();

                Assert.True(answers());
            }
            finally { running.Stop(); }
        }

        [Fact]
        public void VworkspacePushWritesFarmsAndDropsRemovedOnes()
        {
            var plugin = (VworkspaceCfgServer)Plugin("vWorkspaceConfigServer");
            using (var agent = XtcRemoting.ConnectTo(Host))
            {
                Assert.True(plugin.UpdateCurrentUserFarmSettings(agent, new List<FarmSettings>
                {
                    new FarmSettings(1) { Name = "Old", ServerURL = "http://127.0.0.1/old" },
                    new FarmSettings(2) { Name = "Main", ServerURL = "http://127.0.0.1/a" },
                }, true));
                Assert.True(plugin.UpdateCurrentUserFarmSettings(agent, new List<FarmSettings>
                {
                    new FarmSettings(2) { Name = "Main", ServerURL = "https://127.0.0.1/b", Protocol = Protocol.HTTPS },
                }, true));

                using (var farms = agent.OpenRegKey(FarmSettings.KeyName, false, false))
                {
                    Assert.Equal(new[] { "Farm2" }, agent.EnumRegSubKeys(farms).Select(k => k.Name));
                    var farm = agent.EnumRegSubKeys(farms)[0];
                    Assert.Equal("https://127.0.0.1/b", agent.ReadRegStringValue(farm, "LoadFromServerURL"));
                    var protocol = agent.ReadRegValue(farm, "LoadFromServerProtocol");
                    Assert.Equal(RegistryValueKind.DWord, protocol.Kind);
                    Assert.Equal(1u, protocol.DWordValue);
                }
            }
        }

        [Fact]
        public void LogonWithoutManagerServerKeepsTheDevicesConnections()
        {
            // A device with the RDP client and one connection from an earlier push.
            File.WriteAllText(Path.Combine(device, "registry.json"), @"{
  ""HKEY_LOCAL_MACHINE\\SYSTEM\\CurrentControlSet\\Control\\Session Manager\\Environment"": { ""SystemRoot"": ""C:\\Windows"" },
  ""HKEY_LOCAL_MACHINE\\SOFTWARE\\XtcAgent"": { ""Id"": ""0A1B2C3D4E5F"", ""ActiveUser"": ""user1"" },
  ""HKEY_LOCAL_MACHINE\\SOFTWARE\\Brimelio\\RdpCfg\\Connections\\Old"": { ""ConfigFile"": ""C:\\ProgramData\\Brimelio\\Rdp\\Old.rdp"" }
}");
            Directory.CreateDirectory(Path.Combine(device, "fs", "C", "Windows", "System32"));
            File.WriteAllText(Path.Combine(device, "fs", "C", "Windows", "System32", "mstsc.exe"), "");
            Directory.CreateDirectory(Path.Combine(device, "fs", "C", "ProgramData", "Brimelio", "Rdp"));
            File.WriteAllText(Path.Combine(device, "fs", "C", "ProgramData", "Brimelio", "Rdp", "Old.rdp"), "full address:s:127.0.0.1");
            var before = File.ReadAllText(Path.Combine(device, "registry.json"));

            var rdp = Plugin("RdpCfgServer");
            var listener = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            listener.Start();
            MgrSettings.Instance.RemotingPort = ((System.Net.IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            Assert.True(((Brimelio.Manager.Plugins.RdpCfgPlugin.Server.RdpCfgServer)rdp).HasRdpClient(XtcRemoting.ConnectTo(Host)));
            // The group's connections come from the manager server: with none listening the push
            // stops before it clears the device.
            Assert.False(rdp.ProcessLogon(Host));
            Assert.Equal(before, File.ReadAllText(Path.Combine(device, "registry.json")));
            Assert.True(File.Exists(Path.Combine(device, "fs", "C", "ProgramData", "Brimelio", "Rdp", "Old.rdp")));

            // A device without an agent folder: the plug-ins get no connection.
            Assert.False(rdp.PushConfig("127.0.0.2"));
            Assert.False(Plugin("HorizonViewCfgServer").PushConfig("127.0.0.2"));
        }
    }
}
