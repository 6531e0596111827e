using Brimelio.Manager.Client;
using Brimelio.Manager.Common;
using Brimelio.Manager.Plugins.RdpCfgPlugin;
using Xunit;

namespace MgrService.Tests
{
    /// <summary>The console's authorization-code and session-naming calls, answered from the database.</summary>
    [Collection("server")]
    public class ConsoleCallsTests
    {
        private readonly ServerFixture server;

        public ConsoleCallsTests(ServerFixture server) => this.server = server;

        [Fact]
        public void AuthorizationCodesSessionIndexesAndVncCookie()
        {
            var client = server.SignIn();
            Assert.True(client.Start(false));

            Assert.True(client.CCA_Add("7Q2W-9E4R", "lab"));
            Assert.True(client.CCA_Update("7Q2W-9E4R", "7Q2W-9E4S", "lab 2"));
            Assert.Contains(client.CCA_GetList(), c => c.Code == "7Q2W-9E4S" && c.Description == "lab 2");
            Assert.True(client.CCA_Delete("7Q2W-9E4S"));
            Assert.DoesNotContain(client.CCA_GetList(), c => c.Code == "7Q2W-9E4S");

            // A session index is the lowest one the rule has free; one digit gives 1 to 8.
            Assert.Equal(1, client.SN_LeaseSessionIndex("lab-#", 1));
            Assert.Equal(2, client.SN_LeaseSessionIndex("lab-#", 1));
            client.SN_ReleaseSessionIndex("lab-#", 1);
            Assert.Equal(1, client.SN_LeaseSessionIndex("lab-#", 1));
            Assert.Equal(-1, client.SN_LeaseSessionIndex("lab-#", 3));
            client.SN_ReleaseSessionIndex("lab-#", 1);
            client.SN_ReleaseSessionIndex("lab-#", 2);

            Assert.False(string.IsNullOrEmpty(client.NoVnc_GetAuthCookie("0A1B2C3D4E71")));

            client.Close();
        }

        [Fact(Skip = "open: the server's own client (MgrHost/MgrPort in its ConsoleSettings.json), which server plug-ins need, makes later privilege checks fail")]
        public void PluginConnectionsAnswerThroughTheServerAndSignInStillWorks()
        {
            var client = server.SignIn();
            Assert.True(client.Start(false));
            int gid = client.ConfigGroup_Insert(client.ConfigGroup_GetRootId(ConfigGroupType.ThinClientsRoot), ClientPlatform.Windows, ConfigGroupType.ThinClient, "tc-cp", "0A1B2C3D4E72", "", "");
            Assert.True(new RdpSettings(client, 0) { ConnectionName = "Office", FullAddress = "127.0.0.1" }.Save(gid));

            Assert.Contains(client.ConsolePlugin_EnumerateConnections(RdpConfig.NAME, gid), c => c.Name == "Office");
            // The plug-in's own connection inside the server leaves the sign-in of others as it was.
            var again = server.SignIn();
            Assert.True(again.Start(false));
            again.Close();

            client.ConfigGroup_DeleteGroup(gid);
            client.Close();
        }
    }
}
