using System;
using System.Collections.Generic;
using System.Threading;
using Brimelio.Manager.Client;
using Brimelio.Manager.Common;
using Brimelio.Manager.Remoting;
using Xunit;

namespace MgrService.Tests
{
    [Collection("server")]
    public class ScratchCallbackTests
    {
        private readonly ServerFixture server;
        public ScratchCallbackTests(ServerFixture server) => this.server = server;

        [System.ServiceModel.CallbackBehavior(ConcurrencyMode = System.ServiceModel.ConcurrencyMode.Multiple, UseSynchronizationContext = false)]
        public class Sink : IRemoteConsole
        {
            public int Updates;
            public Guid? Uuid { get; } = Guid.NewGuid();
            public int Remoting_GetVersion() => 105;
            public void Console_RefreshClientsView() { }
            public void Console_RefreshJobs() { }
            public void Console_UpdateJobs(List<ThinClientOperation> opList) { Interlocked.Increment(ref Updates); }
        }

        [Fact]
        public void Callback()
        {
            var sink = new Sink();
            var client = RemotingClient.Create(sink, "127.0.0.1", server.Port, ServerFixture.AdminUser, ServerFixture.AdminPassword, false);
            Assert.True(client.Start(false));
            Assert.True(client.Console_Register(null));
            using (var device = new LoopbackDevice("02AB34CD5709", "tc-cb", "127.0.0.4"))
            {
                device.Adopt(server, client);
                var until = DateTime.UtcNow.AddSeconds(10);
                while (sink.Updates == 0 && DateTime.UtcNow < until) Thread.Sleep(200);
                Assert.True(sink.Updates > 0, "no callback");
                client.ThinClient_Delete(device.Id);
            }
            client.Close();
        }
    }
}
