using System.Linq;
using System.Windows.Forms;
using Brimelio.Manager.Console;
using Xunit;

namespace MgrConsole.Tests
{
    /// <summary>Device actions: the reboot and shutdown option dialogs.</summary>
    [Collection("console")]
    public class RebootOptionsTests
    {
        private readonly ConsoleFixture c;

        public RebootOptionsTests(ConsoleFixture c) => this.c = c;

        private static T Find<T>(Form form, string name) where T : Control
        {
            return (T)form.Controls.Find(name, true).Single();
        }

        [Fact]
        public void RebootDialog_ProceedConfirmsWithTimeout_CancelDoesNot() => c.Ui(() =>
        {
            using (RebootOpForm form = new RebootOpForm(true))
            {
                form.Show();
                Find<NumericUpDown>(form, "nudTimeout").Value = 45;
                Find<Button>(form, "bProceed").PerformClick();
                Assert.True(form.Valid);
                Assert.Equal(45, form.Timeout);
            }
            using (RebootOpForm form = new RebootOpForm(false))
            {
                form.Show();
                Find<Button>(form, "bCancel").PerformClick();
                Assert.False(form.Valid);
                Assert.Equal("System shutdown : Halt", form.Text);
            }
        });

        [Fact]
        public void DeferrableShutdown_ClearingAnOptionResetsItsValue() => c.Ui(() =>
        {
            using (DeferrableRebootOpForm form = new DeferrableRebootOpForm(false))
            {
                form.CanDefer = true;
                form.AcceptTimeout = 60;
                form.CanDefer = false;
                Assert.Equal(0, form.AcceptTimeout);

                form.IdlePeriod = 15;
                CheckBox idle = Find<CheckBox>(form, "idleCheckBox");
                Assert.True(idle.Checked);
                idle.Checked = false;
                Assert.Equal(0, form.IdlePeriod);
                Assert.Equal("Shutdown", form.Text);
            }
        });
    }
}
