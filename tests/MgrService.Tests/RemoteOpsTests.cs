using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Brimelio.Manager.Client;
using Brimelio.Manager.Common;
using Brimelio.Manager.PelteVel;
using Brimelio.Manager.Toolkit;
using Xunit;

namespace MgrService.Tests
{
    /// <summary>Remote operations reach the thin client on 127.0.0.1 and the job list reports them.</summary>
    [Collection("server")]
    public class RemoteOpsTests : IDisposable
    {
        private readonly ServerFixture server;
        private readonly RemotingClient client;

        public RemoteOpsTests(ServerFixture server)
        {
            this.server = server;
            client = server.SignIn();
            Assert.True(client.Start(false));
        }

        public void Dispose() => client.Close();

        [Fact]
        public void OperationsReachTheDeviceAndTheJobListReportsThem()
        {
            using (var device = new LoopbackDevice("02AB34CD5701", "tc-ops", "127.0.0.2"))
            {
                device.Set(XtcRemoting.AGENT_KEY, "ActiveUser", "bob");
                device.Set(XtcRemoting.AGENT_KEY, "EwfState", "1");
                // Registered with the agent's version and its whole OS version record, which reads as WES7.
                var tc = device.Adopt(server, client);
                Assert.Equal("2.0.1.2", tc.VersionString);
                Assert.Equal("WES7", tc.PlatformName);

                var rename = LoopbackDevice.WaitForOp(client, client.RPC_BeginCall(device.Id, ThinClientOperationType.SET_COMPUTER_NAME, "tc-renamed", bool.FalseString));
                Assert.Equal(ThinClientOperationStatus.SUCCEEDED, rename.Status);
                // The job is stored as run by the signed-in user.
                Assert.Equal((Environment.MachineName + "\\" + ServerFixture.AdminUser, LocalAccountHelper.GetLocalUser(ServerFixture.AdminUser).Sid.Value), (rename.Username, rename.UserSidString));
                Assert.Equal("tc-renamed", device.Get(XtcRemoting.COMPUTER_NAME_KEY, "ComputerName"));
                Assert.Equal("tc-renamed", client.ThinClient_Get(device.Id).Name);

                var logoff = LoopbackDevice.WaitForOp(client, client.RPC_BeginCall(device.Id, ThinClientOperationType.LOGOFF_ACTIVE_USER, bool.FalseString));
                Assert.Equal(ThinClientOperationStatus.SUCCEEDED, logoff.Status);
                Assert.Null(device.Get(XtcRemoting.AGENT_KEY, "ActiveUser"));

                // Windows 7 has EWF: switched off on the device for its next start.
                var ewf = LoopbackDevice.WaitForOp(client, client.RPC_BeginCall(device.Id, ThinClientOperationType.SET_EWF_STATE, bool.FalseString, bool.FalseString, bool.FalseString, bool.FalseString));
                Assert.Equal(ThinClientOperationStatus.SUCCEEDED, ewf.Status);
                Assert.Equal("0", device.Get(XtcRemoting.AGENT_KEY, "EwfPendingState"));

                // Restart as the console asks for it; the client goes offline, so a rename now fails.
                int reboots = device.Reboots;
                var reboot = LoopbackDevice.WaitForOp(client, client.RPC_BeginCall(device.Id, ThinClientOperationType.Shutdown, bool.TrueString, "0"));
                Assert.Equal(ThinClientOperationStatus.SUCCEEDED, reboot.Status);
                Assert.True(device.Reboots > reboots);
                var offline = LoopbackDevice.WaitForOp(client, client.RPC_BeginCall(device.Id, ThinClientOperationType.SET_COMPUTER_NAME, "tc-other", bool.FalseString));
                Assert.Equal(ThinClientOperationStatus.FAILED, offline.Status);
                Assert.Equal("tc-renamed", device.Get(XtcRemoting.COMPUTER_NAME_KEY, "ComputerName"));

                var jobs = client.RPC_GetOpList();
                Assert.Contains(jobs, j => j.Id == reboot.Id && j.ThinClientId == device.Id && j.Status == ThinClientOperationStatus.SUCCEEDED);
                Assert.Contains(rename.Id, client.RPC_GetIdListWhere(ThinClientOperationType.SET_COMPUTER_NAME, ThinClientOperationStatus.SUCCEEDED));

                // Clearing the list removes the jobs that have ended.
                client.RPC_ClearList(false);
                Assert.DoesNotContain(client.RPC_GetOpList(), j => j.Id == rename.Id || j.Id == offline.Id);
                client.ThinClient_Delete(device.Id);
            }
        }

        [Fact]
        public void ConsoleOperationsOnADeviceWithoutEwf()
        {
            using (var device = new LoopbackDevice("02AB34CD5702", "tc-ops2", "127.0.0.3"))
            {
                device.Adopt(server, client);
                // Power on goes to the broadcast address of the client's range: a /32 range keeps it on loopback.
                client.IPRange_Insert(new IpRange("127.0.0.3", "127.0.0.3", "255.255.255.255", true));
                // Registered, the new client holds its device's registry in its configuration; push and pull work on it.
                var until = DateTime.UtcNow.AddSeconds(20);
                while (!client.ThinClient_Get(device.Id).HasConfig) { Assert.True(DateTime.UtcNow < until, "no configuration"); Thread.Sleep(200); }
                int gid = client.ConfigGroup_FindThinClientGroupId(device.Id);
                Assert.Equal("tc-ops2", client.Reg_GetValue(client.ClientCfg_FindExistingRegKey(gid, XtcRemoting.COMPUTER_NAME_KEY), "ComputerName").Value);
                foreach (var call in new (ThinClientOperationType type, string[] args)[] {
                    (ThinClientOperationType.RPC_CfgPull, new string[0]),
                    (ThinClientOperationType.RPC_CfgPush, new string[0]),
                    // The console's VNC prompt toggle, sent under another version's name.
                    (ThinClientOperationType.UserApprove, new[] { bool.TrueString }),
                    // Restarts the device, which then is offline.
                    (ThinClientOperationType.PxeRelayEnable, new[] { bool.TrueString }),
                    (ThinClientOperationType.RPC_PowerOn, new string[0]) })
                {
                    var op = LoopbackDevice.WaitForOp(client, client.RPC_BeginCall(device.Id, call.type, call.args));
                    Assert.True(op.Status == ThinClientOperationStatus.SUCCEEDED, call.type + ": " + op.Message);
                }
                Assert.Equal("1", device.Get(XtcRemoting.AGENT_KEY, "PxeRelay"));
                Assert.Equal("1", device.Get(XtcRemoting.AGENT_KEY, "VncPrompt"));
                client.ConfigGroup_DeleteGroup(gid);
                client.IPRange_Delete(client.IPRange_GetList().Single(r => r.Start == "127.0.0.3"));
                client.ThinClient_Delete(device.Id);
            }
        }

        [Fact]
        public void FirmwareJobsAsTheConsolesSendThemReachTheFirmwareHandler()
        {
            using (var device = new LoopbackDevice("02AB34CD5703", "tc-fw", "127.0.0.11"))
            {
                device.Adopt(server, client);
                foreach (var type in new[] { ThinClientOperationType.FW_UPGRADE, ThinClientOperationType.FW_UPGRADE_USE_PEER, ThinClientOperationType.FW_UPGRADE_DEFERRABLE })
                {
                    // The handler names the firmware in the job's message; the stand-in's platform takes no firmware.
                    var op = LoopbackDevice.WaitForOp(client, client.RPC_BeginCall(device.Id, type, new[] { "TZX_9.9.9", bool.FalseString, (type == ThinClientOperationType.FW_UPGRADE_USE_PEER).ToString(), "", (type == ThinClientOperationType.FW_UPGRADE_DEFERRABLE).ToString() }));
                    Assert.True(op.Message.Contains("(Firmware: TZX_9.9.9)"), (int)type + ": " + op.Status + " " + op.Message);
                }
                client.ThinClient_Delete(device.Id);
            }
        }

        [Fact]
        public void ALinuxClientWhoseLastSectionHasNoHostnameIsRenamed()
        {
            using (var device = CmDevices.Start(server, "0002AB34CD5A0200", "ltc-noname", "127.0.0.41"))
            {
                int gid = client.ConfigGroup_Insert(client.ConfigGroup_GetRootId(ConfigGroupType.ThinClientsRoot), ClientPlatform.Linux, ConfigGroupType.ThinClient, "ltc-noname", device.Id, "", "");
                device.Write("sessions.conf", "[HKEY_LOCAL_MACHINE\\Software\\CompuMaster\\Network]\n");
                device.Register(client);
                var rename = LoopbackDevice.WaitForOp(client, client.RPC_BeginCall(device.Id, ThinClientOperationType.SET_COMPUTER_NAME, "ltc-renamed", bool.FalseString));
                Assert.Equal(ThinClientOperationStatus.SUCCEEDED, rename.Status);
                Assert.Contains("HOSTNAME=1ltc-renamed", device.Read("sessions.conf"));
                client.ConfigGroup_DeleteGroup(gid);
                client.ThinClient_Delete(device.Id);
            }
        }
    }
}
