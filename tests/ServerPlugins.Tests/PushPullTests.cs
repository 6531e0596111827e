using System.IO;
using System.Linq;
using Brimelio.Manager.Client;
using Brimelio.Manager.Common;
using Brimelio.Manager.Plugins.RdpCfgPlugin;
using Xunit;

namespace ServerPlugins.Tests
{
    /// <summary>
    /// The running manager server's plug-in host: a logon event from the device pushes the group's
    /// RDP connection to the device.
    /// </summary>
    public class PushPullTests : IClassFixture<ManagerServer>
    {
        private const string DeviceId = "0A1B2C3D4E5F";
        private readonly ManagerServer server;

        public PushPullTests(ManagerServer server) => this.server = server;

        [Fact]
        public void LogonPushesTheGroupsConnectionToTheDevice()
        {
            // A device with the RDP client (agent port 52510, the server's default).
            string device = Path.Combine(server.Devices, "127.0.0.1_52510");
            Directory.CreateDirectory(Path.Combine(device, "fs", "C", "Windows", "System32"));
            File.WriteAllText(Path.Combine(device, "fs", "C", "Windows", "System32", "mstsc.exe"), "");
            File.WriteAllText(Path.Combine(device, "registry.json"), @"{
  ""HKEY_LOCAL_MACHINE\\SYSTEM\\CurrentControlSet\\Control\\Session Manager\\Environment"": { ""SystemRoot"": ""C:\\Windows"", ""PUBLIC"": ""C:\\Users\\Public"" },
  ""HKEY_LOCAL_MACHINE\\SYSTEM\\CurrentControlSet\\Control\\ComputerName\\ComputerName"": { ""ComputerName"": ""TC1"" },
  ""HKEY_LOCAL_MACHINE\\SOFTWARE\\XtcAgent"": { ""Id"": """ + DeviceId + @""", ""OSVersion"": ""\""PlatformId\""=Win32NT;\""WinVer\""=10.0.19045;"" }
}");

            // The device's configuration group with one connection, as the console stores it.
            var console = RemotingClient.CreateInstance(null, "127.0.0.1", server.Port, ManagerServer.AdminUser, ManagerServer.AdminPassword, false);
            Assert.True(console.Start(false));
            int gid = console.ConfigGroup_Insert(console.ConfigGroup_GetRootId(ConfigGroupType.ThinClientsRoot), ClientPlatform.Windows, ConfigGroupType.ThinClient, "TC1", DeviceId, "", "");
            Assert.True(gid > 0);
            Assert.True(new RdpSettings { ConnectionName = "Office", FullAddress = "127.0.0.1" }.Save(gid));

            Assert.Equal("OK", server.Rpc("Logon 127.0.0.1"));
            string rdp = Path.Combine(device, "fs", "C", "ProgramData", "Brimelio", "Rdp", "Office.rdp");
            Assert.Contains("full address:s:127.0.0.1", File.ReadAllLines(rdp));

            console.Close();
        }
    }
}
