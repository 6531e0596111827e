using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using Brimelio.Manager.Client;
using Brimelio.Manager.Common;
using Brimelio.Manager.Devices;
using Microsoft.Win32;
using Xunit;

namespace MgrService.Tests
{
    /// <summary>Jobs on a WinCE thin client with the WTC agent (the stand-in stubs/WtcDevice): each reaches the device, whose folder or log shows it.</summary>
    [Collection("server")]
    public class WtcDeviceTests : IDisposable
    {
        private const string IdentKey = @"registry.reg\HKEY_LOCAL_MACHINE\Ident";
        private readonly ServerFixture server;
        private readonly RemotingClient client;

        public WtcDeviceTests(ServerFixture server)
        {
            this.server = server;
            client = server.SignIn();
            Assert.True(client.Start(false));
        }

        public void Dispose() => client.Close();

        /// <summary>Waits until the server has the client online.</summary>
        internal static ThinClient Online(RemotingClient client, string id)
        {
            var until = DateTime.UtcNow.AddSeconds(20);
            ThinClient tc;
            while ((tc = client.ThinClient_Get(id)) == null || !tc.Alive)
            {
                if (DateTime.UtcNow > until) throw new TimeoutException("the WTC client did not register");
                Thread.Sleep(200);
            }
            return tc;
        }

        /// <summary>A WTC device at address, registered by re-registering its address; its node in the thin-client tree is made first, so that the server pulls no first configuration on its own.</summary>
        private WtcDevice Start(string id, string name, string address, out int group)
        {
            group = client.ConfigGroup_Insert(client.ConfigGroup_GetRootId(ConfigGroupType.ThinClientsRoot), ClientPlatform.WinCE, ConfigGroupType.ThinClient, name, id, "", "");
            var device = new WtcDevice(IPAddress.Parse(address), id, name, "WT-3125", "7.1.04", id, LoopbackDevice.DiscoveryPort(server));
            client.ThinClient_Reregister(new List<string> { address });
            Online(client, id);
            return device;
        }

        /// <summary>Removes the client, its node and what the server keeps beside itself for it (its repository, a template's folder).</summary>
        private void End(string id, int group, string template = "")
        {
            client.ConfigGroup_DeleteGroup(group);
            client.ThinClient_Delete(id);
            foreach (string dir in new[] { Path.Combine(ServerFixture.ServerDir, "repository", id), Path.Combine(ServerFixture.ServerDir, "repository", "_templates", template) })
                try { Directory.Delete(dir, true); } catch { }
        }

        private ThinClientOperation Run(string id, ThinClientOperationType type, params string[] args) => LoopbackDevice.WaitForOp(client, client.RPC_BeginCall(id, type, args));

        private static string Log(WtcDevice device) => File.Exists(device.LogFile) ? File.ReadAllText(device.LogFile) : "";

        [Fact]
        public void ConfigurationRetrievedAndSent()
        {
            using (var device = Start("0080641A2B61", "wtc-config", "127.0.0.61", out int gid))
            {
                Assert.Equal(ThinClientOperationStatus.SUCCEEDED, Run("0080641A2B61", ThinClientOperationType.PULL_CFG).Status);
                int ident = client.ClientCfg_FindExistingRegKey(gid, IdentKey);
                Assert.Equal("wtc-config", client.Reg_GetValue(ident, "Name").Value);

                client.Reg_SetValue(ident, RegistryValueKind.String, "Location", "lab");
                Assert.Equal(ThinClientOperationStatus.SUCCEEDED, Run("0080641A2B61", ThinClientOperationType.PUSH_CFG).Status);
                Assert.Contains("\"Location\"=\"lab\"", File.ReadAllText(device.RegistryFile));
                Assert.Contains(" REBOOT", Log(device));
                End("0080641A2B61", gid);
            }
        }

        [Fact]
        public void TemplateGeneratedFromTheClient()
        {
            using (var device = Start("0080641A2B62", "wtc-template", "127.0.0.62", out int gid))
            {
                // A wallpaper set on the device (its name stays out of templates).
                File.AppendAllText(device.RegistryFile, "\r\n[HKEY_CURRENT_USER\\ControlPanel\\Desktop]\r\n\"Wallpaper\"=\"blue.bmp\"\r\n", Encoding.Unicode);
                Assert.Equal(ThinClientOperationStatus.SUCCEEDED, Run("0080641A2B62", ThinClientOperationType.GENERATE_CFG_TEMPLATE, "wtpl", bool.TrueString, bool.FalseString).Status);
                int tpl = client.ConfigGroup_FindTemplateId("wtpl");
                Assert.Equal("blue.bmp", client.Reg_GetValue(client.ClientCfg_FindExistingRegKey(tpl, @"registry.reg\HKEY_CURRENT_USER\ControlPanel\Desktop"), "Wallpaper").Value);
                client.ConfigGroup_DeleteGroup(tpl);
                End("0080641A2B62", gid, "wtpl");
            }
        }

        [Fact]
        public void RenameReachesTheClient()
        {
            using (var device = Start("0080641A2B63", "wtc-name", "127.0.0.63", out int gid))
            {
                Assert.Equal(ThinClientOperationStatus.SUCCEEDED, Run("0080641A2B63", ThinClientOperationType.SET_COMPUTER_NAME, "wtc-renamed", bool.FalseString).Status);
                Assert.Contains("\"Name\"=\"wtc-renamed\"", File.ReadAllText(device.RegistryFile));
                Assert.Equal("wtc-renamed", client.ThinClient_Get("0080641A2B63").Name);
                End("0080641A2B63", gid);
            }
        }

        [Fact]
        public void ShutdownReachesTheClient()
        {
            using (var device = Start("0080641A2B64", "wtc-off", "127.0.0.64", out int gid))
            {
                Assert.Equal(ThinClientOperationStatus.SUCCEEDED, Run("0080641A2B64", ThinClientOperationType.Shutdown, bool.FalseString, "0").Status);
                Assert.Contains(" SHUTDOWN", Log(device));
                End("0080641A2B64", gid);
            }
        }

        [Fact]
        public void SetForRecoveryRebootsTheClient()
        {
            using (var device = Start("0080641A2B65", "wtc-reboot", "127.0.0.65", out int gid))
            {
                Assert.Equal(ThinClientOperationStatus.SUCCEEDED, Run("0080641A2B65", ThinClientOperationType.SET_FOR_RECOVERY, bool.TrueString).Status);
                Assert.Contains(" REBOOT", Log(device));
                End("0080641A2B65", gid);
            }
        }

        [Fact]
        public void FactoryResetReachesTheClient()
        {
            using (var device = Start("0080641A2B66", "wtc-factory", "127.0.0.66", out int gid))
            {
                Assert.Equal(ThinClientOperationStatus.SUCCEEDED, Run("0080641A2B66", ThinClientOperationType.FACTORY, bool.FalseString).Status);
                Assert.Contains(" FACTORY", Log(device));
                End("0080641A2B66", gid);
            }
        }

        [Fact]
        public void FirmwareReachesTheClient()
        {
            // A WTC package holds an image for each model; the device fetches the one of its own model from the server's address.
            string images = Directory.CreateDirectory(Path.Combine(server.Store, "wtc-705")).FullName;
            foreach (string model in new[] { "WT-3125", "WT-3100" })
                File.WriteAllText(Path.Combine(images, model), "image " + model);
            Process.Start("zip", $"-jq \"{Path.Combine(server.Store, "WTC_7.1.05.zip")}\" \"{images}/WT-3125\" \"{images}/WT-3100\"").WaitForExit();
            Assert.True(client.Firmware_Install("WTC_7.1.05.zip"));
            string settingsFile = Path.Combine(server.WorkDir, "MgrSettings.json"), settings = File.ReadAllText(settingsFile);
            File.WriteAllText(settingsFile, settings.Replace("{", "{ \"SelectedNetworkAdapter\": \"lo\","));
            using (var device = Start("0080641A2B67", "wtc-fw", "127.0.0.67", out int gid))
            {
                Assert.Equal(ThinClientOperationStatus.SUCCEEDED, Run("0080641A2B67", ThinClientOperationType.FW_UPGRADE, "WTC_7.1.05", bool.FalseString).Status);
                Assert.Equal(new[] { "WT-3125" }, Array.ConvertAll(Directory.GetFiles(Path.Combine(device.Dir, "firmware")), Path.GetFileName));
                Assert.Equal("image WT-3125", File.ReadAllText(Path.Combine(device.Dir, "firmware", "WT-3125")));
                End("0080641A2B67", gid);
            }
            File.WriteAllText(settingsFile, settings);
            Assert.True(client.Firmware_Remove("WTC_7.1.05"));
        }

        [Fact]
        public void PeerFirmwareUpgradeOfFirmwareNotInstalledFailsEachTime()
        {
            using (var device = Start("0080641A2B68", "wtc-nofw", "127.0.0.68", out int gid))
            {
                // The second job runs only if the first gave back the firmware upgrade slot.
                for (int i = 0; i < 2; i++)
                    Assert.Equal(ThinClientOperationStatus.FAILED, Run("0080641A2B68", ThinClientOperationType.FW_UPGRADE_USE_PEER, "WTC_7.1.09", bool.FalseString).Status);
                End("0080641A2B68", gid);
            }
        }
    }
}
