using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Brimelio.Manager.Client;
using Brimelio.Manager.Common;
using Xunit;

namespace MgrService.Tests
{
    /// <summary>Scheduled tasks: kept by the server, and the task manager runs a due one against its client.</summary>
    [Collection("server")]
    public class TaskTests : IDisposable
    {
        private readonly ServerFixture server;
        private readonly RemotingClient client;

        public TaskTests(ServerFixture server)
        {
            this.server = server;
            client = server.SignIn();
            Assert.True(client.Start(false));
        }

        public void Dispose() => client.Close();

        [Fact]
        public void ADueTaskRunsAgainstItsClient()
        {
            using (var device = new LoopbackDevice("02AB34CD5702", "tc-task", "127.0.0.3"))
            {
                device.Adopt(server, client);

                // Every day from five minutes ago: due at the task manager's next tick (once a minute).
                var task = new ScheduledTask
                {
                    Name = "Restart",
                    ClientId = device.Id,
                    TargetName = "tc-task",
                    Action = TaskAction.Reboot,
                    Frequency = TaskFrequency.OnInterval,
                    Interval = 24 * 60,
                    StartDateTime = DateTime.Now.AddMinutes(-5),
                };
                task.Id = client.Task_Insert(task);
                Assert.True(task.Id > 0);
                task.Name = "Restart tc-task";
                client.Task_Update(task);
                Assert.Equal("Restart tc-task", client.Task_GetList().Single(t => t.Id == task.Id).Name);

                int reboots = device.Reboots;
                var until = DateTime.UtcNow.AddSeconds(75);
                ScheduledTask run;
                while ((run = client.Task_GetList().Single(t => t.Id == task.Id)).Status != TzTaskStatus.Succeeded && run.Status != TzTaskStatus.Failed)
                {
                    Assert.True(DateTime.UtcNow < until, "the task did not run");
                    Thread.Sleep(500);
                }
                Assert.True(run.Status == TzTaskStatus.Succeeded, run.Message);
                Assert.True(run.LastExec.HasValue);
                Assert.Contains("rebooted", run.Message);
                Assert.True(device.Reboots > reboots);
                Assert.Contains(client.RPC_GetOpList(), j => j.ThinClientId == device.Id && j.Type == ThinClientOperationType.RebootOrShutdown && j.Status == ThinClientOperationStatus.SUCCEEDED);

                client.Task_Delete(task.Id);
                Assert.DoesNotContain(client.Task_GetList(), t => t.Id == task.Id);
                client.ThinClient_Delete(device.Id);
            }
        }

        [Fact]
        public void AGroupTaskStaysFailedWhenAClientStartedAfterAFailureSucceeds()
        {
            Directory.CreateDirectory(Path.Combine(server.Store, "fw-907"));
            File.WriteAllText(Path.Combine(server.Store, "fw-907", "TBT-4810"), "image 9.0.7");
            Process.Start("tar", $"-czf \"{Path.Combine(server.Store, "TZX_9.0.7.tar")}\" -C \"{Path.Combine(server.Store, "fw-907")}\" TBT-4810").WaitForExit();
            Assert.True(client.Firmware_Install("TZX_9.0.7.tar"));
            string settingsFile = Path.Combine(server.WorkDir, "MgrSettings.json"), settings = File.ReadAllText(settingsFile);
            File.WriteAllText(settingsFile, settings.Replace("{", "{ \"SelectedNetworkAdapter\": \"lo\","));
            // The group's own Windows client takes no firmware and fails at once; the Linux client of its
            // subgroup is started 250 ms later and is upgraded.
            int group = client.ThinClientGroup_Insert(client.ThinClientGroup_GetRootGroupId(), ThinClientGroupType.Logical, "Fw group", "");
            int sub = client.ThinClientGroup_Insert(group, ThinClientGroupType.Logical, "Fw subgroup", "");
            client.ThinClient_UpdateEntry(new ThinClient("0A1B2C3D4E72") { Name = "tc-nofw", Platform = ClientPlatform.Windows });
            client.ThinClient_AddLogicalClient("0A1B2C3D4E72", group);
            using (var device = CmDevices.Start(server, "0002AB34CD5A5100", "ltc-grouptask", "127.0.0.51"))
            {
                device.Register(client);
                client.ThinClient_AddLogicalClient(device.Id, sub);
                var task = new ScheduledTask { Name = "Firmware", IsGroup = true, GroupId = group, TargetName = "Fw group", Action = TaskAction.UpdateFirmware,
                    Firmware = "TZX_9.0.7", Frequency = TaskFrequency.OnInterval, Interval = 24 * 60, StartDateTime = DateTime.Now.AddMinutes(-5) };
                task.Id = client.Task_Insert(task);
                var until = DateTime.UtcNow.AddSeconds(180);
                ScheduledTask run;
                // The Linux client's outcome: the status it writes, or its job's message added to the failed task's.
                while ((run = client.Task_GetList().Single(t => t.Id == task.Id)).Status != TzTaskStatus.Succeeded && !(run.Message ?? "").Contains("Successfully"))
                {
                    Assert.True(DateTime.UtcNow < until, "the task did not run: " + run.Status + " " + run.Message);
                    Thread.Sleep(500);
                }
                Assert.True(run.Status == TzTaskStatus.Failed, run.Message);
                client.Task_Delete(task.Id);
                client.ThinClient_Delete(device.Id);
            }
            client.ThinClient_Delete("0A1B2C3D4E72");
            client.ThinClientGroup_Delete(group);
            File.WriteAllText(settingsFile, settings);
            Assert.True(client.Firmware_Remove("TZX_9.0.7"));
        }
    }
}
