using System.Linq;
using System.Windows.Forms;
using Brimelio.Manager.Console.GroupImportExport;
using Xunit;

// Windows Forms under Mono is not safe to drive from two test threads at once.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MgrConsole.Tests
{
    /// <summary>Group import/export: the import pane, which needs no server until Import runs.</summary>
    [Collection("console")]
    public class GroupImportExportTests
    {
        private readonly ConsoleFixture c;

        public GroupImportExportTests(ConsoleFixture c) => this.c = c;

        [Fact]
        public void ImportPane_ImportEnabledOnlyForNonBlankJson() => c.Ui(() =>
        {
            using (GroupImportExportForm form = new GroupImportExportForm())
            {
                ToolStrip toolStrip = (ToolStrip)form.Controls.Find("mainToolStrip", true).Single();
                Button importButton = (Button)form.Controls.Find("importButton", true).Single();

                toolStrip.Items["importToolStripButton"].PerformClick();
                Assert.False(importButton.Enabled);

                form.JsonImportText = "[{\"Name\":\"Lab\"}]";
                Assert.True(importButton.Enabled);

                form.JsonImportText = "   ";
                Assert.False(importButton.Enabled);
            }
        });
    }
}
