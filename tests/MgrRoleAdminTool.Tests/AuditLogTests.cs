using System;
using System.Windows.Forms;
using Brimelio.Controls;
using Brimelio.Manager.Remoting.AccessControl;
using Tools.Tests;
using Xunit;

namespace MgrRoleAdminTool.Tests
{
    /// <summary>The audit log (AuditLogForm): the detail of an entry.</summary>
    [Collection("server")]
    public class AuditLogTests
    {
        static AclAuditLogEntry Entry(string role, string sid, AclAuditAction action, string json = "{}")
        {
            return new AclAuditLogEntry { ObjectType = AclAuditObjectType.Role, RoleName = role, RoleSid = sid, Action = action, Actor = "admin", DataDiffJsonString = json, TimeStamp = new DateTime(2026, 3, 1, 10, 0, 0) };
        }

        [Fact]
        public void SearchByDateAndTimeFindsEntriesOfThatMinute()
        {
            // Stored timestamps carry seconds; the search text gives the minute only.
            var entry = Entry("\\Operators", "S-1-5-21-7-1001", AclAuditAction.UPDATE);
            entry.TimeStamp = new DateTime(2026, 3, 1, 10, 15, 42);
            Assert.True(entry.ContainsText(new DateTime(2026, 3, 1, 10, 15, 0).ToString("g")));
            Assert.False(entry.ContainsText(new DateTime(2026, 3, 1, 10, 16, 0).ToString("g")));
            // A text that also reads as a date still finds the entry by its other fields.
            Assert.True(entry.ContainsText("1-5"));
        }

        [Fact]
        public void SelectedEntry_ShowsNamedFieldsFirst_FlagsAsBooleans_SkipsGroupZero()
        {
            Ui.Run(() =>
            {
                using (var form = new AuditLogForm())
                {
                    form.Show();
                    var list = Ui.Get<TreeListView>(form, "auditEntryTreeListView");
                    var update = Entry("\\Operators", "S-1-5-21-7-1001", AclAuditAction.UPDATE, "{\"groupId\":0,\"ManageServerSettings\":1,\"role_name\":\"Operators\",\"isGroup\":true,\"note\":\"x\"}");
                    var broken = Entry("\\Operators", "S-1-5-21-7-1001", AclAuditAction.INSERT, "{\"groupId\":\"abc\"}");
                    list.SetObjects(new[] { update, broken });

                    list.SelectObject(update);
                    Assert.Equal("Updated Data:", Ui.Get<Label>(form, "changedDataLabel").Text);
                    Assert.Equal(new[] { "Role Name: Operators", "Is Role Group: True", "note: x", "ManageServerSettings: True" },
                        Ui.Get<TextBox>(form, "changedDataTextBox").Text.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries));

                    // A group id that is not a number empties the detail.
                    list.SelectObject(broken);
                    Assert.Equal("Inserted Data:", Ui.Get<Label>(form, "changedDataLabel").Text);
                    Assert.Equal("", Ui.Get<TextBox>(form, "changedDataTextBox").Text);
                }
            });
        }
    }
}
