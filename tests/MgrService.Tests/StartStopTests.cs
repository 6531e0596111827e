using System.IO;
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
    }

    [CollectionDefinition("startstop")]
    public class StartStopCollection : ICollectionFixture<ServerFixture> { }
}
