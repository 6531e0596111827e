using System;
using System.Linq;
using System.Windows.Forms;
using Brimelio.Controls;
using Brimelio.Manager.Common;
using Brimelio.Manager.Console;
using Brimelio.Manager.Console.ClientConfiguration;
using Brimelio.Manager.Console.ThinClientGroups;
using Microsoft.Win32;
using Xunit;
using static MgrConsole.Tests.ConsoleFixture;

namespace MgrConsole.Tests
{
    /// <summary>Configuration templates: the templates dialog copies a template from its configuration group and deletes it; a group's auto-template picks from the server's list (applying one to a client: LinuxClientTests).</summary>
    [Collection("console")]
    public class TemplateTests
    {
        private readonly ConsoleFixture c;

        public TemplateTests(ConsoleFixture c) => this.c = c;

        private static bool Lists(Form f, string name) => Field<ObjectListView>(f, "templatesObjectListView").Objects?.Cast<IConfigObject>().Any(t => t.Name == name) == true;

        private static void Select(Form f, string name)
        {
            ObjectListView list = Field<ObjectListView>(f, "templatesObjectListView");
            list.SelectObject(list.Objects.Cast<IConfigObject>().Single(t => t.Name == name));
        }

        [Fact]
        public void TemplateCopiedFromItsGroupListedAndAutoApplied()
        {
            // No template notice before the dialogs (a user setting of the console).
            object settings = typeof(SnapinControl).Assembly.GetType("Brimelio.Manager.Console.Properties.Settings").GetProperty("Default").GetValue(null);
            settings.GetType().GetProperty("ShowTemplateInfoMessage").SetValue(settings, false);
            // A Linux template as the server keeps one: a group under the templates root, its settings in the database registry.
            int src = c.Client.ConfigGroup_Insert(c.Client.ConfigGroup_GetRootId(ConfigGroupType.TemplateRoot), ClientPlatform.Linux, ConfigGroupType.Template, "tpl-src", "tpl-src", "", "source");
            c.Client.Reg_SetValue(c.Client.Reg_CreateKey(c.Client.Reg_OpenRoot(src, true), "Display"), RegistryValueKind.String, "Color", "blue");

            // Copy: the new name is typed over the copy's row; the server generates the template from the source's group.
            c.Tab("tcTabPage");
            c.Modal<CfgTemplateDlg>(() => c.Press("tcManageCfgTemplatesToolStripButton"), f =>
            {
                Select(f, "tpl-src");
                OpenMenu(Field<ObjectListView>(f, "templatesObjectListView"));
                Press(Field<ToolStripItem>(f, "copyToolStripMenuItem"));
                ObjectListView list = Field<ObjectListView>(f, "templatesObjectListView");
                list.Controls.OfType<TextBox>().Single().Text = "tpl-copy";
                list.FinishCellEdit(true);
                Assert.True(Lists(f, "tpl-copy"));
                f.Close();
            }, f => Lists(f, "tpl-src"));
            int copy = c.Client.ConfigGroup_FindTemplateId("tpl-copy");
            Assert.Equal("blue", c.Client.Reg_GetValue(c.Client.ClientCfg_FindExistingRegKey(copy, "Display"), "Color").Value);

            // Auto-template of a new Linux 16.4 group (its form's Edit configuration): the add dialog lists the server's templates of that platform.
            int t164 = c.Client.ConfigGroup_Insert(c.Client.ConfigGroup_GetRootId(ConfigGroupType.TemplateRoot), ClientPlatform.Linux_164, ConfigGroupType.Template, "tpl-164", "tpl-164", "", "");
            c.Click(c.Node("tcTreeView", t => (t as ThinClientGroup)?.Id == 0), MouseButtons.Right);
            IAsyncResult newGroup = c.Begin(() => c.Press("tcGroupNewGroupToolStripMenuItem"));
            ThinClientGroupForm g = c.WaitFor<ThinClientGroupForm>();
            // Automatic configuration turns the platform filter on, saying so; the platform is picked there.
            IAsyncResult check = c.Begin(() => Field<CheckBox>(g, "autoConfigCheckBox").Checked = true);
            Assert.Contains("Platform filter will be enabled", c.Answer(DialogResult.OK));
            c.Wait(check);
            c.Ui(() => Field<RadioButton>(g, "linux_16_4_RadioButton").Checked = true);
            IAsyncResult auto = c.Begin(() => Press(g, "editConfigurationButton"));
            AutoCfgTemplateDlg dlg = c.WaitFor<AutoCfgTemplateDlg>();
            c.Modal<AddCfgTemplateDlg>(() => Press(Field<ToolStripItem>(dlg, "addToolStripButton")), f =>
            {
                Select(f, "tpl-164");
                Ok(f);
            }, f => Lists(f, "tpl-164"));
            Assert.True(c.Ui(() => Lists(dlg, "tpl-164")));
            c.Ui(() => Ok(dlg));
            c.Wait(auto);
            Assert.Equal(new[] { t164 }, dlg.Group.ConfigGroupIds);
            c.Ui(() => g.Close());
            c.Wait(newGroup);

            // Delete from the templates dialog.
            c.Tab("tcTabPage");
            IAsyncResult manage = c.Begin(() => c.Press("tcManageCfgTemplatesToolStripButton"));
            CfgTemplateDlg templates = c.WaitFor<CfgTemplateDlg>(f => Lists(f, "tpl-copy"));
            c.Ui(() => { Select(templates, "tpl-copy"); OpenMenu(Field<ObjectListView>(templates, "templatesObjectListView")); });
            c.Begin(() => Press(Field<ToolStripItem>(templates, "deleteToolStripMenuItem")));
            Assert.Contains("delete the template configuration", c.Answer(DialogResult.OK));
            Until(() => c.Client.ConfigGroup_FindTemplateId("tpl-copy") < 0, "the deleted template");
            c.Ui(() => templates.Close());
            c.Wait(manage);
            c.Client.ConfigGroup_DeleteGroup(src);
            c.Client.ConfigGroup_DeleteGroup(t164);
        }

        [Fact]
        public void RenameAfterACancelledCopyRenames()
        {
            object settings = typeof(SnapinControl).Assembly.GetType("Brimelio.Manager.Console.Properties.Settings").GetProperty("Default").GetValue(null);
            settings.GetType().GetProperty("ShowTemplateInfoMessage").SetValue(settings, false);
            int tpl = c.Client.ConfigGroup_Insert(c.Client.ConfigGroup_GetRootId(ConfigGroupType.TemplateRoot), ClientPlatform.Windows, ConfigGroupType.Template, "tpl-ren", "tpl-ren", "", "");
            c.Tab("tcTabPage");
            IAsyncResult manage = c.Begin(() => c.Press("tcManageCfgTemplatesToolStripButton"));
            CfgTemplateDlg f = c.WaitFor<CfgTemplateDlg>(d => Lists(d, "tpl-ren"));
            ObjectListView list = Field<ObjectListView>(f, "templatesObjectListView");
            // A copy whose name edit is cancelled (Escape), then a rename of the template.
            c.Ui(() =>
            {
                Select(f, "tpl-ren");
                OpenMenu(list);
                Press(Field<ToolStripItem>(f, "copyToolStripMenuItem"));
                list.FinishCellEdit(false);
                Select(f, "tpl-ren");
                OpenMenu(list);
                Press(Field<ToolStripItem>(f, "renameToolStripMenuItem"));
                list.Controls.OfType<TextBox>().Single().Text = "tpl-renamed";
            });
            IAsyncResult rename = c.Begin(() => list.FinishCellEdit(true));
            Assert.Contains("rename the template configuration", c.Answer(DialogResult.OK));
            c.Wait(rename);
            Assert.Equal(tpl, c.Client.ConfigGroup_FindTemplateId("tpl-renamed"));
            Assert.True(c.Client.ConfigGroup_FindTemplateId("tpl-ren") < 0);
            c.Ui(() => f.Close());
            c.Wait(manage);
            c.Client.ConfigGroup_DeleteGroup(tpl);
        }
    }
}
