using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Brimelio.Manager.Common;
using Brimelio.Manager.Common.WinClientUpdate;
using Brimelio.Manager.Console;
using Brimelio.Manager.Console.TaskWizard;
using Brimelio.Manager.Console.WinClientUpdate;
using Brimelio.Manager.Console.XtaUpdate;
using Xunit;
using static MgrConsole.Tests.ConsoleFixture;

namespace MgrConsole.Tests
{
    /// <summary>Software and firmware: the package dialogs list what the server holds in its image store; Windows updates are added, edited and run on a Windows device as the account they name.</summary>
    [Collection("console")]
    public class PackageTests
    {
        private readonly ConsoleFixture c;

        public PackageTests(ConsoleFixture c) => this.c = c;

        [Fact]
        public void PackageDialogsListTheStore_UpdatesAreAddedEditedAndRun()
        {
            string store = c.Store;
            Assert.True(c.Client.Share_Exists());
            File.Copy(typeof(object).Assembly.Location, Path.Combine(store, "XtaPackages", "XtaSetup.exe"));
            c.Tab("tcTabPage");
            c.Modal<XtaPackagesForm>(() => c.Press("tcXtaPackagesToolStripButton"), f => f.Close(),
                f => Field<Brimelio.Controls.ObjectListView>(f, "xtcPkgObjectListView").Objects?.Cast<XtcPackageInfo>().Any(p => p.FileName == "XtaSetup.exe") == true);

            Directory.CreateDirectory(Path.Combine(store, "fw"));
            File.WriteAllText(Path.Combine(store, "fw", "rootfs.img"), "image");
            Process.Start("tar", $"-czf \"{Path.Combine(store, "TZX_9.0.2.tar")}\" -C \"{Path.Combine(store, "fw")}\" rootfs.img").WaitForExit();
            Assert.True(c.Client.Firmware_Install("TZX_9.0.2.tar"));
            c.Client.Bios_EnumInstalled(); // the first listing makes the BIOS repository
            File.WriteAllText(Path.Combine(store, "tz5001.bin"), "BIOS $V:1.2.3.5$TZ-5001$ end\n");
            Assert.True(c.Client.Bios_Install("tz5001.bin"));

            // A task for all clients picks its firmware, then its BIOS package, from the dialogs that list them.
            c.Click(c.Node("tcTreeView", t => (t as ThinClientGroup)?.Id == 0), MouseButtons.Right);
            IAsyncResult task = c.Begin(() => c.Press("tcGroupNewTaskToolStripMenuItem"));
            c.Answer(DialogResult.OK);
            AddTaskForm wizard = c.WaitFor<AddTaskForm>();
            c.Ui(() => Field<ComboBox>(wizard, "taskActionComboBox").SelectedValue = TaskAction.UpdateFirmware);
            c.Modal<FirmwareDialog>(() => Press(wizard, "nextButton"), f => f.Close(),
                f => Field<Brimelio.Controls.ObjectListView>(f, "fwObjectListView").Objects?.Cast<FirmwareInfo>().Any(p => p.Name == "TZX_9.0.2") == true);
            c.Ui(() => Field<ComboBox>(wizard, "taskActionComboBox").SelectedValue = TaskAction.FlashClientBios);
            c.Modal<BiosPackageDialog>(() => Press(wizard, "nextButton"), f => f.Close(),
                f => Field<Brimelio.Controls.ObjectListView>(f, "biosPackageObjectListView").Objects?.Cast<BiosInfo>().Any(p => p.Name == "tz5001.bin") == true);
            c.Ui(() => wizard.Close());
            c.Wait(task);
            Assert.True(c.Client.Firmware_Remove("TZX_9.0.2"));
            Assert.True(c.Client.Bios_Remove("tz5001.bin"));

            // A Windows update through the add wizard, then changed in the edit form.
            IAsyncResult manage = c.Begin(() => c.Press("tcWinUpdateManageToolStripButton"));
            UpdateListForm updates = c.WaitFor<UpdateListForm>();
            c.Modal<AddUpdateForm>(() => PressText(updates, "Add..."), f =>
            {
                Press(f, "nextButton");
                Type(Field<TextBox>(f, "nameFilteredTextBox"), "Patch:2"); // the field refuses ':'
                Assert.Equal("Patch2", Field<TextBox>(f, "nameFilteredTextBox").Text);
                Press(f, "nextButton");
                Field<TextBox>(f, "commandLineTextBox").Text = "wusa patch2.msu /quiet";
                for (int i = 0; i < 4; i++) Press(f, "nextButton");
            });
            WinUpdate update = c.Client.WinClientUpdate_Get("Patch2");
            Assert.Equal("wusa patch2.msu /quiet", update.CommandLine);
            c.Ui(() => updates.Close());
            c.Wait(manage);

            // Run on an owned Windows device from its context menu: as local system (the default) the device runs it as SYSTEM.
            const string id = "02AB34CD5718", ip = "127.0.0.13";
            ThinClient tc = c.Device(id, "tc-update", ip);
            c.Menu(tc, "tcTakeOwnershipToolStripMenuItem");
            Until(() => c.Succeeded(id, ThinClientOperationType.TAKE_OWNERSHIP), "the ownership job");
            tc = c.Device(id, "tc-update", ip, reset: false);
            Func<int, string> run = n =>
            {
                c.ClickClient(tc, MouseButtons.Right);
                IAsyncResult r = c.Begin(() => c.Press("tcWinUpdateExecuteToolStripMenuItem"));
                UpdateListForm select = c.WaitFor<UpdateListForm>();
                c.Ui(() => { Field<ListView>(select, "updateListView").Items.Cast<ListViewItem>().Single(i => i.Text == "Patch2").Selected = true; Ok(select); });
                Assert.Contains("run the update 'Patch2'", c.Answer(DialogResult.OK));
                c.Wait(r);
                Until(() => c.Client.RPC_GetOpList().Count(o => o.ThinClientId == id && o.Type == ThinClientOperationType.EXECUTE_WIN_UPDATE
                    && (o.Status == ThinClientOperationStatus.SUCCEEDED || o.Status == ThinClientOperationStatus.FAILED)) == n, "the update job");
                return c.ExecLog(ip).Split('\n').LastOrDefault(l => l.Contains(" RUN "));
            };
            Assert.Contains("account=SYSTEM dir=. wait=True: wusa patch2.msu /quiet", run(1));

            // Changed in the edit form, to run as a specified account: the device runs it as that account.
            manage = c.Begin(() => c.Press("tcWinUpdateManageToolStripButton"));
            updates = c.WaitFor<UpdateListForm>();
            c.Ui(() => Field<ListView>(updates, "updateListView").Items.Cast<ListViewItem>().Single(i => i.Text == "Patch2").Selected = true);
            c.Modal<EditUpdateForm>(() => PressText(updates, "Edit..."), f =>
            {
                f.Settings.CommandLine = "wusa patch2.msu /quiet /norestart";
                f.Settings.ExecutionLevel = ExecutionLevel.AsSpecifiedAccount;
                f.Settings.DomainName = "LAB";
                f.Settings.Username = "updater";
                f.Settings.Password = "secret";
                Press(f, "okButton");
            });
            Assert.Equal("wusa patch2.msu /quiet /norestart", c.Client.WinClientUpdate_Get("Patch2").CommandLine);
            c.Ui(() => updates.Close());
            c.Wait(manage);
            Assert.Contains(@"account=LAB\updater dir=. wait=True: wusa patch2.msu /quiet /norestart", run(2));
            c.Client.ThinClient_Delete(id);
            Assert.True(c.Client.WinClientUpdate_Remove("Patch2"));
        }

        [Fact]
        public void DeletingTheLastXtaPackageEmptiesTheList()
        {
            string dir = Path.Combine(c.Store, "XtaPackages");
            foreach (string file in Directory.GetFiles(dir)) File.Delete(file);
            File.Copy(typeof(object).Assembly.Location, Path.Combine(dir, "XtaLast.exe"));
            c.Tab("tcTabPage");
            IAsyncResult open = c.Begin(() => c.Press("tcXtaPackagesToolStripButton"));
            XtaPackagesForm form = c.WaitFor<XtaPackagesForm>(f => Field<Brimelio.Controls.ObjectListView>(f, "xtcPkgObjectListView").Objects?.Cast<XtcPackageInfo>().Any() == true);
            Brimelio.Controls.ObjectListView list = Field<Brimelio.Controls.ObjectListView>(form, "xtcPkgObjectListView");
            c.Ui(() => list.SelectObject(list.Objects.Cast<XtcPackageInfo>().Single()));
            IAsyncResult delete = c.Begin(() => Press(form, "deleteButton"));
            Assert.Contains("delete 'XtaLast.exe'", c.Answer(DialogResult.OK));
            c.Wait(delete);
            Assert.Empty(c.Ui(() => list.Objects.Cast<XtcPackageInfo>().ToList()));
            c.Ui(() => form.Close());
            c.Wait(open);
        }
    }
}
