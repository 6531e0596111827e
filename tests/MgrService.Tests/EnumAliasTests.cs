using System.Linq;
using Brimelio.Manager.Client;
using Brimelio.Manager.Common;
using Brimelio.Manager.PelteVel;
using Xunit;

namespace MgrService.Tests
{
    /// <summary>
    /// Jobs that failed while other versions' names for the agent, group and template kinds had
    /// numbers of their own, and the calls that no privilege named.
    /// </summary>
    [Collection("server")]
    public class EnumAliasTests : System.IDisposable
    {
        private readonly ServerFixture server;
        private readonly RemotingClient client;

        public EnumAliasTests(ServerFixture server)
        {
            this.server = server;
            client = server.SignIn();
            Assert.True(client.Start(false));
        }

        public void Dispose() => client.Close();

        [Fact]
        public void AutoLogonAndVncPromptOnAWindowsClient()
        {
            using (var device = new LoopbackDevice("02AB34CD5721", "tc-win", "127.0.0.21"))
            {
                var tc = device.Adopt(server, client);
                // The console offers Take Ownership for the agent type it is handed.
                Assert.Equal(AgentType.SmodTC, tc.AgentType);

                Assert.True(client.Win_SetAutoLogonInfo(device.Id, true, false, "LAB", "kiosk", "pw-1"));
                bool enabled = false, force = true;
                string domain = null, user = null, password = null;
                Assert.True(client.Win_GetAutoLogonInfo(device.Id, ref enabled, ref force, ref domain, ref user, ref password));
                Assert.Equal((true, false, "LAB", "kiosk"), (enabled, force, domain, user));

                Assert.True(client.Win_EnableVncPrompt(device.Id, true));
                Assert.True(client.Win_IsVncPromptEnabled(device.Id));
                Assert.Equal("1", device.Get(XtcRemoting.AGENT_KEY, "VncPrompt"));
                client.ThinClient_Delete(device.Id);
            }
        }

        [Fact]
        public void ThinClientsRootIsTheRootTheDatabaseHolds()
        {
            int root = client.ConfigGroup_GetRootId(ConfigGroupType.ThinClientsRoot);
            var group = client.ConfigGroup_Get(root);
            Assert.Equal((ConfigGroupType.ThinClientsRoot, 0, "ThinClients"), (group.Type, group.ParentId, group.Label));
        }

        [Fact]
        public void XmlTemplateIsListedRenamedAndCopied()
        {
            string uid = client.XMLConfig_CreateTemplate(new XmlConfigObject { Name = "tmpl-a", Description = "first" },
                new XmlConfigRegKey(XmlConfigRegKey.DesktopRegKeyPath, value: "<config/>"));
            Assert.Equal("tmpl-a", client.XMLConfig_EnumerateTemplateNames()[uid]);
            Assert.True(client.XMLConfig_RenameTemplate(uid, "tmpl-b"));
            Assert.Equal("tmpl-b", client.XMLConfig_EnumerateTemplateNames()[uid]);
            Assert.True(client.XMLConfig_CopyTemplate(uid, "tmpl-c"));
            Assert.Contains("tmpl-c", client.XMLConfig_EnumerateTemplateNames().Values);
        }

        [Fact]
        public void GroupQueriesAnswerTheAdministrator()
        {
            // Called on the channel itself, so that a refusal is an exception rather than a default.
            var channel = client.Channel;
            Assert.Equal(0, channel.ThinClientGroup_GetRootGroupId());
            channel.ThinClientGroup_GetRootGroup();
            Assert.NotNull(channel.ThinClient_GetGroupClientListPaginatedWithSearch(0, "", 1, 10, null, null, null, null).items);
            int root = client.ConfigGroup_GetRootId(ConfigGroupType.ThinClientsRoot);
            var userGroup = channel.UserGroup_Get(root);
            Assert.Equal((root, GroupType.ThinClientsRoot), (userGroup.Id, userGroup.Type));
        }
    }
}
