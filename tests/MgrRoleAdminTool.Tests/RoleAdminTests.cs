using System;
using System.Linq;
using System.Windows.Forms;
using Brimelio.Controls;
using Brimelio.Manager.Remoting.AccessControl;
using Xunit;

namespace MgrRoleAdminTool.Tests
{
    /// <summary>RoleAdminForm's role privilege clipboard, and the access-control settings dialog.</summary>
    public class RoleAdminTests
    {
        [Fact]
        public void CopyPaste_GivesTheTargetRoleTheCopiedPrivileges_EscapeEmptiesTheClipboard()
        {
            Ui.Run(() =>
            {
                using (var form = new RoleAdminForm(0))
                {
                    var roles = Ui.Get<TreeListView>(form, "rolesTreeListView");
                    var source = new PrivilegeGroup(new AccessRole("S-1-5-21-7-1001", "", "Operators"), true);
                    var target = new PrivilegeGroup(new AccessRole("S-1-5-21-7-1002", "", "Auditors"), true);
                    source[Privilege.ManageServerSettings] = true;
                    source[Privilege.FlashClientBios] = true;
                    // The form is not shown (its Load signs in), so the list gets its handle here.
                    Assert.NotEqual(IntPtr.Zero, roles.Handle);
                    roles.SetObjects(new[] { source, target });

                    roles.SelectObject(source);
                    Ui.Call(form, "copyToolStripButton_Click", null, EventArgs.Empty);
                    roles.SelectObject(target);
                    Ui.Call(form, "pasteToolStripButton_Click", null, EventArgs.Empty);

                    Assert.True(target[Privilege.ManageServerSettings]);
                    Assert.True(target[Privilege.FlashClientBios]);
                    Assert.False(target[Privilege.ManageAccessPrivileges]);
                    Assert.Equal("S-1-5-21-7-1002", target.SidString);

                    Ui.Call(form, "rolesTreeListView_KeyUp", roles, new KeyEventArgs(Keys.Escape));
                    Assert.Null(Ui.Get<PrivilegeGroup>(form, "clipboard"));
                }
            });
        }

        [Fact]
        public void AccessSettings_ChangedOnlyWhenExplicitAccessDiffers()
        {
            Ui.Run(() =>
            {
                var settings = new AccessControlSettings { ExplicitAccessOnly = false };
                using (var form = new AccessSettingsForm(settings))
                {
                    var check = form.Controls.OfType<CheckBox>().Single();

                    check.Checked = true;
                    Assert.True(form.HasChanged);
                    Assert.True(form.Settings.ExplicitAccessOnly);
                    Assert.False(settings.ExplicitAccessOnly);

                    check.Checked = false;
                    Assert.False(form.HasChanged);
                }
            });
        }
    }
}
