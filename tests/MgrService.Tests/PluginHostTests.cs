using System.IO;
using System.Net.Sockets;
using Brimelio.Manager.Client;
using Brimelio.Manager.Common;
using Brimelio.Manager.Plugins.RdpCfgPlugin;
using Xunit;

namespace MgrService.Tests
{
    /// <summary>
    /// The running server's plug-in host: agent events reach MgrRpcServer, which hands them to the
    /// server plug-ins in plugins/ (here the RDP one) on a device at 127.0.0.9.
    /// </summary>
    [Collection("server")]
    public class PluginHostTests
    {
        private readonly ServerFixture server;

        public PluginHostTests(ServerFixture server) => this.server = server;

        /// <summary>One call as an agent makes it ("&lt;Event&gt; &lt;host&gt;"), answered within a minute.</summary>
        private string Rpc(string call)
        {
            using (var client = new TcpClient("127.0.0.1", server.Server.RpcPort) { ReceiveTimeout = 60000, SendTimeout = 5000 })
            using (var writer = new StreamWriter(client.GetStream()) { AutoFlush = true, NewLine = "\n" })
            using (var reader = new StreamReader(client.GetStream()))
            {
                writer.WriteLine(call);
                return reader.ReadLine();
            }
        }

        [Fact(Skip = "open: with MgrHost/MgrPort in the server's ConsoleSettings.json (its own client, which server plug-ins need), Mono's Net.TCP listener now and then leaves a connection the server makes to itself accepted but unread (its preamble stays in the socket), so the call inside the server and its caller wait forever")]
        public void LogonPushesTheGroupsConnectionAndPullReadsTheDevicesBack()
        {
            using (var device = new LoopbackDevice("0A1B2C3D4E70", "tc-plg", "127.0.0.9"))
            {
                // The device has the RDP client.
                device.Set(@"HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Control\Session Manager\Environment", "SystemRoot", @"C:\Windows");
                Directory.CreateDirectory(Path.Combine(device.Dir, "fs", "C", "Windows", "System32"));
                File.WriteAllText(Path.Combine(device.Dir, "fs", "C", "Windows", "System32", "mstsc.exe"), "");

                // The device's configuration group with one connection, as the console stores it.
                var console = server.SignIn();
                Assert.True(console.Start(false));
                int gid = console.ConfigGroup_Insert(console.ConfigGroup_GetRootId(ConfigGroupType.ThinClientsRoot), ClientPlatform.Windows, ConfigGroupType.ThinClient, "tc-plg", device.Id, "", "");
                Assert.True(new RdpSettings(console, 0) { ConnectionName = "Office", FullAddress = "127.0.0.1" }.Save(gid));

                Assert.Equal("OK", Rpc("Logon 127.0.0.9"));
                string rdp = Path.Combine(device.Dir, "fs", "C", "ProgramData", "Brimelio", "Rdp", "Office.rdp");
                Assert.Contains("full address:s:127.0.0.1", File.ReadAllLines(rdp));

                // The connection changed on the device goes back to the group.
                File.WriteAllText(rdp, "full address:s:127.0.0.2");
                Assert.Equal("OK", Rpc("PullConfig 127.0.0.9"));
                Assert.Equal("127.0.0.2", RdpSettings.Load(console.Reg_OpenRoot(gid, false), "Office").FullAddress);

                console.ConfigGroup_DeleteGroup(gid);
                console.Close();
            }
        }
    }
}
