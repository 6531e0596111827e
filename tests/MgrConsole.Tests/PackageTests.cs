using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Brimelio.Manager.Common;
using Brimelio.Manager.Common.WinClientUpdate;
using Brimelio.Manager.Console;
using Brimelio.Manager.Console.WinClientUpdate;
using Brimelio.Manager.Console.XtaUpdate;
using Xunit;
using static MgrConsole.Tests.ConsoleFixture;

namespace MgrConsole.Tests
{
    /// <summary>Software and firmware (job 4): the package dialogs list what the server holds in its image store; Windows updates are added and edited.</summary>
    [Collection("console")]
    public class PackageTests
    {
        private readonly ConsoleFixture c;

        public PackageTests(ConsoleFixture c) => this.c = c;

        [Fact]
        public void PackageDialogsListTheStore_UpdatesAreAddedAndEdited()
        {
            string store = c.Store;
            Assert.True(c.Client.Share_Exists());
            File.Copy(typeof(object).Assembly.Location, Path.Combine(store, "XtaPackages", "XtaSetup.exe"));
            c.Modal<XtaPackagesForm>(() => c.Click("tcXtaPackagesToolStripButton_Click"), f => f.Close(),
                f => Field<Brimelio.Controls.ObjectListView>(f, "xtcPkgObjectListView").Objects?.Cast<XtcPackageInfo>().Any(p => p.FileName == "XtaSetup.exe") == true);

            Directory.CreateDirectory(Path.Combine(store, "fw"));
            File.WriteAllText(Path.Combine(store, "fw", "rootfs.img"), "image");
            Process.Start("tar", $"-czf \"{Path.Combine(store, "TZX_9.0.2.tar")}\" -C \"{Path.Combine(store, "fw")}\" rootfs.img").WaitForExit();
            Assert.True(c.Client.Firmware_Install("TZX_9.0.2.tar"));
            c.Modal<FirmwareDialog>(() => c.Console.ShowDialog(new FirmwareDialog()), f => f.Close(),
                f => Field<Brimelio.Controls.ObjectListView>(f, "fwObjectListView").Objects?.Cast<FirmwareInfo>().Any(p => p.Name == "TZX_9.0.2") == true);
            Assert.True(c.Client.Firmware_Remove("TZX_9.0.2"));

            c.Client.Bios_EnumInstalled(); // the first listing makes the BIOS repository
            File.WriteAllText(Path.Combine(store, "tz5001.bin"), "BIOS $V:1.2.3.5$TZ-5001$ end\n");
            Assert.True(c.Client.Bios_Install("tz5001.bin"));
            c.Modal<BiosPackageDialog>(() => c.Console.ShowDialog(new BiosPackageDialog()), f => f.Close(),
                f => Field<Brimelio.Controls.ObjectListView>(f, "biosPackageObjectListView").Objects?.Cast<BiosInfo>().Any(p => p.Name == "tz5001.bin") == true);
            Assert.True(c.Client.Bios_Remove("tz5001.bin"));

            // A Windows update through the add wizard, then changed in the edit form.
            c.Modal<AddUpdateForm>(() => c.Console.ShowDialog(new AddUpdateForm()), f =>
            {
                Call(f, "nextButton_Click", null, EventArgs.Empty);
                Field<TextBox>(f, "nameFilteredTextBox").Text = "Patch2";
                Call(f, "nextButton_Click", null, EventArgs.Empty);
                Field<TextBox>(f, "commandLineTextBox").Text = "wusa patch2.msu /quiet";
                for (int i = 0; i < 4; i++) Call(f, "nextButton_Click", null, EventArgs.Empty);
            });
            WinUpdate update = c.Client.WinClientUpdate_Get("Patch2");
            Assert.Equal("wusa patch2.msu /quiet", update.CommandLine);
            c.Modal<EditUpdateForm>(() => c.Console.ShowDialog(new EditUpdateForm(update)), f =>
            {
                f.Settings.CommandLine = "wusa patch2.msu /quiet /norestart";
                Call(f, "okButton_Click", null, EventArgs.Empty);
            });
            Assert.Equal("wusa patch2.msu /quiet /norestart", c.Client.WinClientUpdate_Get("Patch2").CommandLine);
            Assert.True(c.Client.WinClientUpdate_Remove("Patch2"));
        }
    }
}
