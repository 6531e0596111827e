using Brimelio.Manager.Client;
using System.Collections.Generic;
using System.Threading;
using Brimelio.Manager.Common;
using Brimelio.Manager.Console.Remoting;
using Brimelio.Manager.Plugins.RdpCfgPlugin;
using MySqlConnector;
using Xunit;

namespace MgrService.Tests
{
    /// <summary>The console's authorization-code, session-naming, plug-in and registration calls.</summary>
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

        [Fact]
        public void GroupReadBackKeepsItsMaximumDeferralTime()
        {
            var client = server.SignIn();
            Assert.True(client.Start(false));
            int id = client.ThinClientGroup_InsertGroupObject(new ThinClientGroup { ParentId = 0, Name = "deferring", DeferralOptions = new DeferralOptions(0, true, 60, 0, false, 30) });
            Assert.Equal(30, client.ThinClientGroup_Get(id).DeferralOptions.MaxDeferralTime);
            client.ThinClientGroup_Delete(id);
            client.Close();
        }

        [Fact(Skip = "open: with MgrHost/MgrPort in the server's ConsoleSettings.json (its own client, which server plug-ins need), Mono's Net.TCP listener now and then leaves a connection the server makes to itself accepted but unread (its preamble stays in the socket), so the call inside the server and its caller wait forever")]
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

        [Fact]
        public void RegisteredConsoleIsCalledBackWhenTheJobListChanges()
        {
            var console = new RemoteConsole();
            var refreshed = new ManualResetEventSlim();
            console.RefreshJobs += (s, e) => refreshed.Set();
            var client = RemotingClient.Create(console, "127.0.0.1", server.Port, ServerFixture.AdminUser, ServerFixture.AdminPassword, false);
            Assert.True(client.Start(false));

            Assert.True(client.Console_Register(null));
            client.RPC_ClearList(false);
            Assert.True(refreshed.Wait(30000));
            Assert.True(client.Console_Unregister(null));
            client.Close();
        }

        [Fact]
        public void TemplateKeepsTheBindingsItIsCreatedWith()
        {
            var client = server.SignIn();
            Assert.True(client.Start(false));
            string uid = client.XMLConfig_CreateTemplate(new XmlConfigObject { Name = "bound", Platform = XmlConfigPlatform.NOS_C, UidBindingList = new List<string> { "tmpl-a", "tmpl-b" } });
            Assert.Equal(new[] { "tmpl-a", "tmpl-b" }, client.XMLConfig_GetConfigObject(uid).UidBindingList);
            client.XMLConfig_DeleteConfig(uid);
            client.Close();
        }

        [Fact]
        public void AClientConfigObjectSavedAsReadKeepsTheClientIdItIsStoredUnder()
        {
            var client = server.SignIn();
            Assert.True(client.Start(false));
            string id = "0A1B2C3D4E92";
            client.ThinClient_UpdateEntry(new ThinClient(id) { Name = "tc-cfg", Platform = ClientPlatform.Linux });
            // A client's configuration object named by the client's id, as older databases keep them.
            using (var c = new MySqlConnection(ServerFixture.DB + ";DATABASE=BrimelioMgr;Pooling=false;AutoEnlist=false"))
            {
                c.Open();
                new MySqlCommand($"INSERT INTO xmlconfigobject (uid, platform, type, name) VALUES (UUID(), 1, 1, '{id}')", c).ExecuteNonQuery();
            }
            var obj = client.XMLConfig_GetConfigObject(id);
            Assert.Equal("tc-cfg", obj.Name);
            obj.Description = "front desk";
            Assert.True(client.XMLConfig_UpdateConfigObject(obj));
            Assert.Equal(obj.Id, client.XMLConfig_GetConfigObjectId(id));
            client.XMLConfig_DeleteConfig(id);
            client.ThinClient_Delete(id);
            client.Close();
        }
    }
}
