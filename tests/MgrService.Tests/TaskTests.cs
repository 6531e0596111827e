using System;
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
    }
}
