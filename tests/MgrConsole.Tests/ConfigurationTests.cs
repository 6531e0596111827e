using System;
using System.Linq;
using System.Windows.Forms;
using Brimelio.Controls;
using Brimelio.Manager.Common;
using Brimelio.Manager.Console;
using Brimelio.Manager.Console.ClientConfiguration;
using Brimelio.Manager.PelteVel;
using Microsoft.Win32;
using Xunit;
using static MgrConsole.Tests.ConsoleFixture;

namespace MgrConsole.Tests
{
    /// <summary>Configuration: the configuration tab's group and CfgForm with the plug-ins of plugins/*_plg.dll; a client's configuration retrieved, sent and deleted; tasks.</summary>
    [Collection("console")]
    public class ConfigurationTests
    {
        private readonly ConsoleFixture c;

        public ConfigurationTests(ConsoleFixture c) => this.c = c;

        [Fact]
        public void CfgFormListsThePlugins_TaskListOpens()
        {
            int root = c.Client.ConfigGroup_GetRootId(ConfigGroupType.DomainRoot);
            c.Click(c.Node("cfgTreeView", t => (t as ConfigGroup)?.Id == root), MouseButtons.Right);
            // The form asks each of the console's ~50 plug-ins about the group through the server, a second or so each here.
            c.Wait(c.Begin(() => c.Press("cfgEditConfigToolStripMenuItem")), 120);
            CfgForm form = c.WaitFor<CfgForm>();
            var plugins = c.Ui(() => Field<ConsolePluginLoader>(form, "loader").Plugins.Select(p => p.GetPluginName()).ToList());
            Assert.Contains("XmlConfigEditor", plugins);
            Assert.True(plugins.Count > 1);
            c.Ui(() => form.Close());

            c.Tab("tcTabPage");
            c.Press("tcEditTasksToolStripButton");
            TaskListForm tasks = c.WaitFor<TaskListForm>();
            c.Ui(() => tasks.Close());
        }

        [Fact]
        public void ClientConfigurationRetrievedSentAndDeleted()
        {
            const string id = "02AB34CD5732", ip = "127.0.0.32";
            ThinClient tc = c.Device(id, "tc-config", ip);
            c.Menu(tc, "tcTakeOwnershipToolStripMenuItem");
            Until(() => c.Succeeded(id, ThinClientOperationType.TAKE_OWNERSHIP), "the ownership job");
            tc = c.Device(id, "tc-config", ip, reset: false);

            c.Menu(tc, "tcRetrieveCfgToolStripMenuItem");
            Until(() => c.Succeeded(id, ThinClientOperationType.PULL_CFG), "the retrieved configuration");
            // The client's node in the thin-client tree holds its stored configuration.
            int gid = c.Client.ConfigGroup_FindThinClientGroupId(id);
            int key = c.Client.ClientCfg_FindExistingRegKey(gid, XtcRemoting.COMPUTER_NAME_KEY);
            Assert.Equal("tc-config", c.Client.Reg_GetValue(key, "ComputerName").Value);
            c.Client.Reg_SetValue(key, RegistryValueKind.String, "ComputerName", "tc-sent");
            c.Menu(tc, "tcSendCfgToolStripMenuItem");
            Until(() => c.Succeeded(id, ThinClientOperationType.PUSH_CFG), "the sent configuration");
            using (var agent = new XtcRemoting(ip, XtcRemoting.DEFAULT_AGENT_PORT, 1000))
                Assert.Equal("tc-sent", agent.Connect() ? agent.GetRegValue(XtcRemoting.COMPUTER_NAME_KEY, "ComputerName") : null);

            c.ClickClient(tc, MouseButtons.Right);
            IAsyncResult delete = c.Begin(() => c.Press("tcDeleteCfgToolStripMenuItem"));
            Assert.Contains("delete the stored configuration for", c.Answer(DialogResult.OK));
            c.Wait(delete);
            Until(() => c.Client.ConfigGroup_FindThinClientGroupId(id) <= 0, "the deleted configuration");
            c.Client.ThinClient_Delete(id);
        }
    }
}
