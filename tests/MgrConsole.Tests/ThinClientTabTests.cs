using System;
using System.Linq;
using System.Windows.Forms;
using Brimelio.Controls;
using Brimelio.Manager.Common;
using Brimelio.Manager.Console;
using Brimelio.Manager.Console.ThinClientGroups;
using Xunit;
using static MgrConsole.Tests.ConsoleFixture;

namespace MgrConsole.Tests
{
    /// <summary>The thin-client tab: the group tree and device list (job 2), device actions and the jobs pane (job 3).</summary>
    [Collection("console")]
    public class ThinClientTabTests
    {
        private readonly ConsoleFixture c;

        public ThinClientTabTests(ConsoleFixture c) => this.c = c;

        private TzTreeView Tree => c.Field<TzTreeView>("tcTreeView");

        private void OkGroupForm(ThinClientGroupForm f, string field, string text)
        {
            Field<TextBox>(f, field).Text = text;
            Call(f, "okButton_Click", null, EventArgs.Empty);
        }

        [Fact]
        public void GroupTree_NewRenamePropertiesCopyPaste_AndSearch()
        {
            TreeNode root = c.Ui(() => Tree.FindNode(0));
            c.Ui(() => Tree.RightClickedNode = root);
            c.Modal<ThinClientGroupForm>(() => c.Click("tcGroupNewGroupToolStripMenuItem_Click"), f => OkGroupForm(f, "nameTextBox", "Lab"));
            TreeNode lab = null;
            Until(() => (lab = c.Ui(() => root.Nodes.Cast<TreeNode>().FirstOrDefault(n => (n.Tag as ThinClientGroup)?.Name == "Lab"))) != null, "the new group");
            int id = ((ThinClientGroup)lab.Tag).Id;

            c.Ui(() => Tree.RightClickedNode = lab);
            c.Click("tcGroupRenameToolStripMenuItem_Click");
            c.Ui(() => Call(c.Console, "tcTreeView_AfterLabelEdit", Tree, new NodeLabelEditEventArgs(lab, "Lab B")));
            Assert.Equal("Lab B", c.Client.ThinClientGroup_Get(id).Name);

            c.Ui(() => Tree.RightClickedNode = lab);
            c.Modal<ThinClientGroupForm>(() => c.Click("tcGroupPropertiesToolStripMenuItem_Click"), f => OkGroupForm(f, "descriptionTextBox", "second floor"));
            Assert.Equal("second floor", c.Client.ThinClientGroup_Get(id).Description);

            c.Ui(() => Tree.RightClickedNode = lab);
            c.Click("tcGroupCopyToolStripMenuItem_Click");
            c.Ui(() => Tree.RightClickedNode = root);
            IAsyncResult paste = c.Begin(() => c.Click("tcGroupPasteToolStripMenuItem_Click"));
            c.Wait(paste);
            Until(() => c.Ui(() => root.Nodes.Cast<TreeNode>().Any(n => (n.Tag as ThinClientGroup)?.Name == "Copy of Lab B")), "the pasted copy");

            ThinClient tc = c.Device("02AB34CD5710", "tc-search", "127.0.0.5");
            c.Ui(() => c.Field<ToolStripComboBox>("tcKeywordToolStripComboBox").Text = "Id = " + tc.Id);
            c.Wait(c.Begin(() => c.Click("tcSearchToolStripButton_Click")));
            Assert.Contains(c.Ui(() => c.Field<ObjectListView>("tcObjectListView").Objects.Cast<ThinClient>().Select(t => t.Id).ToList()), i => i == tc.Id);
            c.Client.ThinClient_Delete(tc.Id);
        }

        [Fact]
        public void DeviceActions_QueueJobsOnTheDevice_JobsPaneListsAndClears()
        {
            ThinClient tc = c.Device("02AB34CD5711", "tc-console-ops", "127.0.0.6");
            ObjectListView list = c.Field<ObjectListView>("tcObjectListView");
            c.Ui(() => { list.SetObjects(new[] { tc }); list.SelectObject(tc); });
            c.Click("tcTakeOwnershipToolStripMenuItem_Click");
            GlacialList jobs = c.Field<GlacialList>("jobsListView");
            Until(() => c.Succeeded(tc.Id, ThinClientOperationType.TAKE_OWNERSHIP), "the ownership job");
            Assert.Contains(" REBOOT ", c.ExecLog("127.0.0.6"));
            c.Ui(() => Call(c.Console, "PopulateJobsListView"));
            Until(() => c.Ui(() => jobs.Items.Count) > 0, "the jobs pane");

            c.Wait(c.Begin(() => c.Click("jobsClearToolStripMenuItem_Click")));
            Until(() => !c.Client.RPC_GetOpList().Any(o => o.ThinClientId == tc.Id), "the cleared list");
            c.Client.ThinClient_Delete(tc.Id);
        }
    }
}
