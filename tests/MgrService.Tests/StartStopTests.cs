using System.IO;
using Brimelio.Manager.Remoting.AccessControl;
using MySqlConnector;
using Xunit;

namespace MgrService.Tests
{
    [Collection("startstop")]
    public class StartStopTests
    {
        private readonly ServerFixture server;
        public StartStopTests(ServerFixture server) { this.server = server; }

        [Fact]
        public void StartsOnTheDatabaseAndStopClosesItsEndpoints()
        {
            // The fixture's server created the schema in an empty database.
            using (var c = new MySqlConnection(ServerFixture.DB + ";Pooling=false;AutoEnlist=false"))
            {
                c.Open();
                var count = new MySqlCommand("SELECT COUNT(*) FROM information_schema.TABLES WHERE TABLE_SCHEMA = 'BrimelioMgr' " +
                    "AND TABLE_NAME IN ('client', 'logical_client', 'thinclient_group', 'access_roles', 'access_privileges', 'config_group')", c).ExecuteScalar();
                Assert.Equal(6L, (long)count);
            }

            // All its endpoints listen, and stopping it closes them. This collection has a server of
            // its own, so the stop does not reach the other tests' server.
            var second = server.Server;
            Assert.True(ServerProcess.Listening(second.RpcPort));
            Assert.True(ServerProcess.Listening(second.HttpPort));
            Assert.True(second.Stop());
            Assert.False(ServerProcess.Listening(second.Port));
            Assert.False(ServerProcess.Listening(second.PerCallPort));
            Assert.False(ServerProcess.Listening(second.RpcPort));
            Assert.False(ServerProcess.Listening(second.HttpPort));
        }

        [Fact]
        public void TheAccessModeSetByAnAdministratorOutlastsARestart()
        {
            // The other case here stops this collection's server: start it afresh.
            server.Server.Stop();
            server.Server.Start();
            var client = server.SignIn();
            Assert.True(client.Start(false));
            Assert.True(client.AccessControl_SaveSettings(new AccessControlSettings { ExplicitAccessOnly = true }));
            client.Close();

            server.Server.Stop();
            server.Server.Start();
            client = server.SignIn();
            Assert.True(client.Start(false));
            Assert.True(client.AccessControl_GetSettings().ExplicitAccessOnly);
            client.Close();
        }
    }

    [CollectionDefinition("startstop")]
    public class StartStopCollection : ICollectionFixture<ServerFixture> { }
}
