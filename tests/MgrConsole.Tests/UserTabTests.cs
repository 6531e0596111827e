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
    /// <summary>The configuration and user tab: a group added under the domain root shows in the tree and list; a domain user added there too (DomainUsrForm), once; domain and local users edited.</summary>
    [Collection("console")]
    public class UserTabTests
    {
        private readonly ConsoleFixture c;

        public UserTabTests(ConsoleFixture c) => this.c = c;

        private TreeNode Node(int id) => c.Node("cfgTreeView", t => (t as ConfigGroup)?.Id == id);

        [Fact]
        public void GroupAddedToTreeAndList_DomainUserAddedOnce()
        {
            int root = c.Client.ConfigGroup_GetRootId(ConfigGroupType.DomainRoot);
            c.Click(Node(root), MouseButtons.Right);
            c.Modal<GrpForm>(() => c.Press("cfgAddGroupToolStripMenuItem"), f =>
            {
                f.Controls.OfType<TextBox>().First().Text = "Cfg Lab";
                Ok(f);
            });
            ConfigGroup grp = c.Client.ConfigGroup_GetList(root).Single(g => g.Name == "Cfg Lab");
            // The list shows the root's groups once the root is selected again.
            c.Click(Node(grp.Id));
            c.Click(Node(root));
            Until(() => c.Ui(() => c.Field<ObjectListView>("cfgObjectListView").Objects.Cast<ConfigGroup>().Any(g => g.Id == grp.Id)), "the group in the list");

            c.Click(Node(root), MouseButtons.Right);
            Action<DomainUsrForm> addUser = f =>
            {
                ComboBox domain = Field<ComboBox>(f, "cbDomain");
                Assert.Contains(Environment.UserDomainName, domain.Items.Cast<string>());
                domain.Text = Environment.UserDomainName;
                Field<ComboBox>(f, "cbName").Text = "labuser";
                Press(f, "bOK");
            };
            c.Modal(() => c.Press("cfgAddUserToolStripMenuItem"), addUser);
            // The same user again is refused as a duplicate and the form asks again.
            c.Click(Node(root), MouseButtons.Right);
            IAsyncResult again = c.Begin(() => c.Press("cfgAddUserToolStripMenuItem"));
            c.Ui(() => addUser(c.WaitFor<DomainUsrForm>()));
            c.Answer(DialogResult.OK);
            DomainUsrForm second = c.WaitFor<DomainUsrForm>();
            c.Ui(() => Press(second, "bCancel"));
            c.Wait(again);
            ConfigGroup user = c.Client.ConfigGroup_GetList(root).Single(g => g.Name == "labuser");
            Assert.True(c.Client.ConfigGroup_DomainUserExists(ConfigGroupType.DomainUser, Environment.UserDomainName, "labuser"));
            c.Client.ConfigGroup_DeleteGroup(grp.Id);
            c.Client.ConfigGroup_DeleteGroup(user.Id);
        }

        private ConfigGroup Row(string name)
        {
            ObjectListView list = c.Field<ObjectListView>("cfgObjectListView");
            ConfigGroup g = null;
            Until(() => (g = c.Ui(() => list.Objects.Cast<ConfigGroup>().FirstOrDefault(o => o.Name == name))) != null, name + " in the list");
            return g;
        }

        [Fact]
        public void DomainUserSavedWithOnlyItsCommentChanged()
        {
            int root = c.Client.ConfigGroup_GetRootId(ConfigGroupType.DomainRoot);
            c.Click(Node(root));
            c.Click(Node(root), MouseButtons.Right);
            c.Modal<DomainUsrForm>(() => c.Press("cfgAddUserToolStripMenuItem"), f =>
            {
                Field<ComboBox>(f, "cbDomain").Text = Environment.UserDomainName;
                Field<ComboBox>(f, "cbName").Text = "edituser";
                Press(f, "bOK");
            });
            ConfigGroup user = Row("edituser");
            c.Click(c.Field<ObjectListView>("cfgObjectListView"), user, MouseButtons.Right);
            c.Modal<DomainUsrForm>(() => c.Press("cfgEditUserToolStripMenuItem"), f =>
            {
                Field<TextBox>(f, "tbComment").Text = "lab account";
                Press(f, "bOK");
            });
            Assert.Equal("lab account", c.Client.ConfigGroup_Get(user.Id).Description);
            c.Client.ConfigGroup_DeleteGroup(user.Id);
        }

        [Fact]
        public void LocalUserSavedUnderTheNewUserName()
        {
            int root = c.Client.ConfigGroup_GetRootId(ConfigGroupType.DomainRoot);
            int local = c.Client.ConfigGroup_Insert(root, ClientPlatform.Windows, ConfigGroupType.LocalUser, "olduser", "olduser", Environment.MachineName, "");
            c.Click(Node(root));
            c.Press("refreshToolStripButton");
            c.Click(c.Field<ObjectListView>("cfgObjectListView"), Row("olduser"), MouseButtons.Right);
            c.Modal<LocalUsrForm>(() => c.Press("cfgEditLocalUserToolStripMenuItem"), f =>
            {
                Field<ComboBox>(f, "nameComboBox").Text = "newuser";
                Ok(f);
            });
            Assert.Equal("newuser", c.Client.ConfigGroup_Get(local).Name);
            c.Client.ConfigGroup_DeleteGroup(local);
        }
    }
}
