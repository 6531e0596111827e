using System;
using System.Linq;
using System.Windows.Forms;
using Brimelio.Controls;
using Brimelio.Manager.Common;
using Brimelio.Manager.Console;
using Brimelio.Manager.Console.ClientConfiguration;
using Microsoft.Win32;
using Xunit;
using static MgrConsole.Tests.ConsoleFixture;

namespace MgrConsole.Tests
{
    /// <summary>Configuration templates (job 5): the templates dialog copies a template from its configuration group and deletes it; apply and auto-template pick from the server's list.</summary>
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
        public void TemplateCopiedFromItsGroupListedAppliedAndAutoApplied()
        {
            // No template notice before the dialogs (a user setting of the console).
            object settings = typeof(SnapinControl).Assembly.GetType("Brimelio.Manager.Console.Properties.Settings").GetProperty("Default").GetValue(null);
            settings.GetType().GetProperty("ShowTemplateInfoMessage").SetValue(settings, false);
            // A Linux template as the server keeps one: a group under the templates root, its settings in the database registry.
            int src = c.Client.ConfigGroup_Insert(c.Client.ConfigGroup_GetRootId(ConfigGroupType.TemplateRoot), ClientPlatform.Linux, ConfigGroupType.Template, "tpl-src", "tpl-src", "", "source");
            c.Client.Reg_SetValue(c.Client.Reg_CreateKey(c.Client.Reg_OpenRoot(src, true), "Display"), RegistryValueKind.String, "Color", "blue");

            // Copy: the new name is typed over the copy's row; the server generates the template from the source's group.
            c.Modal<CfgTemplateDlg>(() => c.Click("tcManageCfgTemplatesToolStripButton_Click"), f =>
            {
                Select(f, "tpl-src");
                Call(f, "copyToolStripMenuItem_Click", null, EventArgs.Empty);
                ObjectListView list = Field<ObjectListView>(f, "templatesObjectListView");
                list.Controls.OfType<TextBox>().Single().Text = "tpl-copy";
                list.FinishCellEdit(true);
                Assert.True(Lists(f, "tpl-copy"));
                f.Close();
            }, f => Lists(f, "tpl-src"));
            int copy = c.Client.ConfigGroup_FindTemplateId("tpl-copy");
            Assert.Equal("blue", c.Client.Reg_GetValue(c.Client.ClientCfg_FindExistingRegKey(copy, "Display"), "Color").Value);

            // Apply to a client: the console queues the job with the picked template.
            const string id = "02AB34CD5731", ip = "127.0.0.31";
            ThinClient tc = c.Device(id, "tc-template", ip);
            tc.Platform = ClientPlatform.Linux;
            c.ClickClient(tc);
            IAsyncResult apply = c.Begin(() => c.Click("tcApplyCfgTemplateToolStripMenuItem_Click"));
            CfgTemplateDlg pick = c.WaitFor<CfgTemplateDlg>(f => Lists(f, "tpl-copy"));
            c.Ui(() =>
            {
                Select(pick, "tpl-copy");
                Call(pick, "okButton_Click", null, EventArgs.Empty);
            });
            CloneTargetDlg target = c.WaitFor<CloneTargetDlg>();
            c.Ui(() => { target.PushImmediately = false; target.DialogResult = DialogResult.OK; });
            c.Wait(apply);
            Until(() => c.Client.RPC_GetOpList().Any(o => o.ThinClientId == id && o.Type == ThinClientOperationType.APPLY_CFG_TEMPLATE
                && o.Parameters.Take(3).SequenceEqual(new[] { "tpl-copy", "False", "False" })), "the apply job");

            // Auto-template of a Linux group: the add dialog lists the server's templates.
            var group = new ThinClientGroup(0, "auto-grp") { Platform = ClientPlatform.Linux };
            IAsyncResult auto = c.Begin(() => c.Console.ShowDialog(new AutoCfgTemplateDlg(group)));
            AutoCfgTemplateDlg dlg = c.WaitFor<AutoCfgTemplateDlg>();
            c.Modal<AddCfgTemplateDlg>(() => Call(dlg, "addToolStripButton_Click", null, EventArgs.Empty), f =>
            {
                Select(f, "tpl-copy");
                f.DialogResult = DialogResult.OK;
            }, f => Lists(f, "tpl-copy"));
            Assert.True(c.Ui(() => Lists(dlg, "tpl-copy")));
            c.Ui(() => dlg.DialogResult = DialogResult.OK);
            c.Wait(auto);
            Assert.Equal(new[] { copy }, dlg.Group.ConfigGroupIds);

            // Delete from the templates dialog.
            IAsyncResult manage = c.Begin(() => c.Click("tcManageCfgTemplatesToolStripButton_Click"));
            CfgTemplateDlg templates = c.WaitFor<CfgTemplateDlg>(f => Lists(f, "tpl-copy"));
            c.Ui(() => Select(templates, "tpl-copy"));
            c.Begin(() => Call(templates, "deleteToolStripMenuItem_Click", null, EventArgs.Empty));
            Assert.Contains("delete the template configuration", c.Answer(DialogResult.OK));
            Until(() => c.Client.ConfigGroup_FindTemplateId("tpl-copy") < 0, "the deleted template");
            c.Ui(() => templates.Close());
            c.Wait(manage);
            c.Client.ConfigGroup_DeleteGroup(src);
            c.Client.ThinClient_Delete(id);
        }
    }
}
