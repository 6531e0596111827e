using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Brimelio.Controls;
using Brimelio.Manager.Common;
using Brimelio.Manager.Console;
using Brimelio.Manager.Console.ClientConfiguration;
using Brimelio.Manager.Toolkit;
using MgrService.Tests;
using Microsoft.Win32;
using Xunit;
using static MgrConsole.Tests.ConsoleFixture;

namespace MgrConsole.Tests
{
    /// <summary>Job 5 on a Linux thin client (the Linux device stand-in, LinuxLoopbackDevice): its configuration retrieved and sent, a template generated from it and applied to it.</summary>
    [Collection("console")]
    public class LinuxClientTests
    {
        private const string DisplayKey = @"sessions.conf\HKEY_LOCAL_MACHINE\Software\PrinoTec\Display";
        private readonly ConsoleFixture c;

        public LinuxClientTests(ConsoleFixture c) => this.c = c;

        /// <summary>A Linux client with a display colour and a files archive, registered; its node in the thin-client tree (made first, so that the server pulls no first configuration on its own) holds its stored configuration.</summary>
        private ThinClient Start(LinuxLoopbackDevice device, string name, string color, out int group)
        {
            group = c.Client.ConfigGroup_Insert(c.Client.ConfigGroup_GetRootId(ConfigGroupType.ThinClientsRoot), ClientPlatform.Linux, ConfigGroupType.ThinClient, name, device.Id, "", "");
            device.Write("sessions.conf", "[HKEY_LOCAL_MACHINE\\Software\\PrinoTec\\Display]\nColor=1" + color + "\n");
            string files = Path.Combine(device.Dir, "tmp", "config", "files");
            Directory.CreateDirectory(files);
            File.WriteAllText(Path.Combine(files, "note.txt"), "kept");
            using (var archive = new TarGzArchive(Path.Combine(device.Dir, "files.tar.gz")))
                Assert.True(archive.CreateFrom(Path.Combine(device.Dir, "tmp")));
            Directory.Delete(Path.Combine(device.Dir, "tmp"), true);
            return device.Register(c.Client);
        }

        private RegistryValue Color(int group) => c.Client.Reg_GetValue(c.Client.ClientCfg_FindExistingRegKey(group, DisplayKey), "Color");

        [Fact]
        public void LinuxClientConfigurationRetrievedAndSent()
        {
            using (var device = new LinuxLoopbackDevice(c.Server, "0002AB34CD5A4200", "ltc-config", "127.0.0.42"))
            {
                ThinClient tc = Start(device, "ltc-config", "green", out int gid);
                c.ClickClient(tc);
                c.Press("tcRetrieveCfgToolStripButton");
                Until(() => c.Succeeded(device.Id, ThinClientOperationType.PULL_CFG), "the retrieved configuration");
                Assert.Equal("green", Color(gid).Value);

                // A new colour, and a wallpaper from the share's wallpapers as the desktop properties name it.
                c.Client.Reg_SetValue(c.Client.ClientCfg_FindExistingRegKey(gid, DisplayKey), RegistryValueKind.String, "Color", "yellow");
                Directory.CreateDirectory(Path.Combine(c.Store, "wallpapers"));
                File.WriteAllText(Path.Combine(c.Store, "wallpapers", "ltc.jpg"), "jpeg");
                c.Client.Reg_SetValue(c.Client.Reg_CreateKey(c.Client.ClientCfg_FindExistingRegKey(gid, "properties"), "display"), RegistryValueKind.String, "wallpaper", "ltc.jpg");
                c.ClickClient(tc);
                c.Modal<RebootOpForm>(() => c.Press("tcSendCfgToolStripButton"), f => Press(f, "bProceed"));
                Until(() => c.Succeeded(device.Id, ThinClientOperationType.PUSH_CFG), "the sent configuration");
                Assert.Contains("Color=1yellow", device.Read("sessions.conf"));
                using (var archive = new TarGzArchive(Path.Combine(device.Dir, "files.tar.gz")))
                    Assert.Equal(new[] { "tmp/config/files/ltc.jpg", "tmp/config/files/note.txt" }, archive.List().OrderBy(n => n));
                Assert.Contains("reboot", device.Commands);
                c.Client.ConfigGroup_DeleteGroup(gid);
                c.Client.ThinClient_Delete(device.Id);
            }
        }

        [Fact]
        public void TemplateGeneratedFromALinuxClientAndAppliedToIt()
        {
            object settings = typeof(SnapinControl).Assembly.GetType("Brimelio.Manager.Console.Properties.Settings").GetProperty("Default").GetValue(null);
            settings.GetType().GetProperty("ShowTemplateInfoMessage").SetValue(settings, false);
            using (var device = new LinuxLoopbackDevice(c.Server, "0002AB34CD5A4300", "ltc-template", "127.0.0.43"))
            {
                ThinClient tc = Start(device, "ltc-template", "red", out int gid);

                // Generate (clone): the template's name typed in the dialog; the client's configuration retrieved first.
                c.ClickClient(tc, MouseButtons.Right);
                IAsyncResult generate = c.Begin(() => c.Press("tcGenCfgTemplateToolStripMenuItem"));
                CfgTemplateDlg dlg = c.WaitFor<CfgTemplateDlg>();
                c.Ui(() => { Find<TextBox>(dlg, "nameTextBox").Text = "ltpl"; Press(dlg, "okButton"); });
                Assert.Contains("retrieve the client's configuration now", c.Answer(DialogResult.Yes));
                c.Wait(generate);
                Until(() => c.Succeeded(device.Id, ThinClientOperationType.GENERATE_CFG_TEMPLATE), "the generated template");
                int tpl = c.Client.ConfigGroup_FindTemplateId("ltpl");
                Assert.Equal("red", Color(tpl).Value);
                c.Client.Reg_SetValue(c.Client.ClientCfg_FindExistingRegKey(tpl, DisplayKey), RegistryValueKind.String, "Color", "purple");

                // Apply to the client's stored configuration (sending it is the send job's part).
                c.ClickClient(tc, MouseButtons.Right);
                IAsyncResult apply = c.Begin(() => c.Press("tcApplyCfgTemplateToolStripMenuItem"));
                CfgTemplateDlg pick = c.WaitFor<CfgTemplateDlg>(f => Field<ObjectListView>(f, "templatesObjectListView").Objects?.Cast<IConfigObject>().Any(t => t.Name == "ltpl") == true);
                c.Ui(() =>
                {
                    ObjectListView list = Field<ObjectListView>(pick, "templatesObjectListView");
                    list.SelectObject(list.Objects.Cast<IConfigObject>().Single(t => t.Name == "ltpl"));
                    Press(pick, "okButton");
                });
                CloneTargetDlg target = c.WaitFor<CloneTargetDlg>();
                c.Ui(() => { target.PushImmediately = false; target.DialogResult = DialogResult.OK; });
                c.Wait(apply);
                Until(() => c.Succeeded(device.Id, ThinClientOperationType.APPLY_CFG_TEMPLATE), "the applied template");
                Assert.Equal("purple", Color(gid).Value);
                c.Client.ConfigGroup_DeleteGroup(tpl);
                Directory.Delete(Path.Combine(ServerFixture.ServerDir, "repository", "_templates", "ltpl"), true);
                c.Client.ConfigGroup_DeleteGroup(gid);
                c.Client.ThinClient_Delete(device.Id);
            }
        }
    }
}
