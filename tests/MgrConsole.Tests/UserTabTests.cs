using System;
using System.Linq;
using System.Windows.Forms;
using Brimelio.Controls;
using Brimelio.Manager.Common;
using Brimelio.Manager.Console.ClientConfiguration;
using Xunit;
using static MgrConsole.Tests.ConsoleFixture;

namespace MgrConsole.Tests
{
    /// <summary>The configuration and user tab (job 6): a group added under the domain root shows in the tree and list; a domain user added to it (DomainUsrForm).</summary>
    [Collection("console")]
    public class UserTabTests
    {
        private readonly ConsoleFixture c;

        public UserTabTests(ConsoleFixture c) => this.c = c;

        private TreeNode Node(int id) => c.Ui(() =>
        {
            TreeView tree = c.Field<TreeView>("cfgTreeView");
            return All(tree.Nodes).FirstOrDefault(n => (n.Tag as ConfigGroup)?.Id == id);
        });

        private static System.Collections.Generic.IEnumerable<TreeNode> All(TreeNodeCollection nodes) =>
            nodes.Cast<TreeNode>().SelectMany(n => new[] { n }.Concat(All(n.Nodes)));

        private void Select(TreeNode node) => c.Ui(() =>
        {
            TreeView tree = c.Field<TreeView>("cfgTreeView");
            tree.SelectedNode = node;
            c.Console.GetType().GetField("currentCtrl", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(c.Console, tree);
        });

        [Fact]
        public void GroupAddedToTreeAndList_DomainUserAddedOnce()
        {
            int root = c.Client.ConfigGroup_GetRootId(ConfigGroupType.DomainRoot);
            c.Ui(() => c.Console.UpdateCfgView(true));
            TreeNode rootNode = null;
            Until(() => (rootNode = Node(root)) != null, "the root group node");
            Select(rootNode);
            c.Modal<GrpForm>(() => c.Click("cfgAddGroupToolStripMenuItem_Click"), f =>
            {
                f.Controls.OfType<TextBox>().First().Text = "Cfg Lab";
                ((Button)f.AcceptButton).PerformClick();
            });
            ConfigGroup grp = c.Client.ConfigGroup_GetList(root).Single(g => g.Name == "Cfg Lab");
            TreeNode node = null;
            Until(() => (node = Node(grp.Id)) != null, "the new group node");
            c.Ui(() => Call(c.Console, "UpdateCfgListView", root));
            Assert.Contains(c.Ui(() => c.Field<ObjectListView>("cfgObjectListView").Objects.Cast<ConfigGroup>().Select(g => g.Id).ToList()), i => i == grp.Id);

            Select(node);
            Action<DomainUsrForm> addUser = f =>
            {
                ComboBox domain = Field<ComboBox>(f, "cbDomain");
                Assert.Contains(Environment.UserDomainName, domain.Items.Cast<string>());
                domain.Text = Environment.UserDomainName;
                Field<ComboBox>(f, "cbName").Text = "labuser";
                Call(f, "bOK_Click", null, EventArgs.Empty);
            };
            c.Modal(() => c.Click("cfgAddUserToolStripMenuItem_Click"), addUser);
            // The same user again is refused as a duplicate and the form asks again.
            IAsyncResult again = c.Begin(() => c.Click("cfgAddUserToolStripMenuItem_Click"));
            c.Ui(() => addUser(c.WaitFor<DomainUsrForm>()));
            c.Answer(DialogResult.OK);
            DomainUsrForm second = c.WaitFor<DomainUsrForm>();
            c.Ui(() => Call(second, "bCancel_Click", null, EventArgs.Empty));
            c.Wait(again);
            ConfigGroup user = c.Client.ConfigGroup_GetList(grp.Id).Single();
            Assert.Equal("labuser", user.Name);
            Assert.True(c.Client.ConfigGroup_DomainUserExists(ConfigGroupType.DomainUser, Environment.UserDomainName, "labuser"));
            c.Client.ConfigGroup_DeleteGroup(grp.Id);
        }
    }
}
