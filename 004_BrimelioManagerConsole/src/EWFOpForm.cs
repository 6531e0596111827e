using System.Drawing;
using System.Windows.Forms;

namespace Brimelio.Manager.Console
{
    /// <summary>
    /// Confirms an enable, disable or commit of a client's Enhanced Write Filter, with the
    /// options to reboot afterwards and, when disabling or enabling, to flush the overlay with
    /// that reboot.
    /// </summary>
    public class EWFOpForm : Form
    {
        public enum Mode { Enable, Disable, Commit }

        private readonly CheckBox rebootCheckBox = new CheckBox { Text = "Reboot the client(s) when done", Checked = true, AutoSize = true, Location = new Point(12, 40) };
        private readonly CheckBox flushCheckBox = new CheckBox { Text = "Flush the overlay on reboot", AutoSize = true, Location = new Point(12, 64) };

        public EWFOpForm(Mode mode) : this(mode, "Write Filter", mode != Mode.Commit) { }

        protected EWFOpForm(Mode mode, string filterName, bool showFlush)
        {
            Text = $"{mode} {filterName}";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(320, 130);
            Label prompt = new Label { Text = $"{mode} the {filterName.ToLower()} on the selected client(s)?", AutoSize = true, Location = new Point(12, 12) };
            Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(152, 96) };
            Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(233, 96) };
            flushCheckBox.Visible = showFlush;
            Controls.AddRange(new Control[] { prompt, rebootCheckBox, flushCheckBox, ok, cancel });
            AcceptButton = ok;
            CancelButton = cancel;
        }

        public bool Reboot => rebootCheckBox.Checked;

        public bool FlushReboot => flushCheckBox.Visible && flushCheckBox.Checked;
    }

    /// <summary>
    /// The same confirmation for the Unified Write Filter of Windows Embedded 8 and later, which
    /// has no flush or commit step.
    /// </summary>
    public class UWFOpForm : EWFOpForm
    {
        public new enum Mode { Enable, Disable }

        public UWFOpForm(Mode mode) : base(mode == Mode.Enable ? EWFOpForm.Mode.Enable : EWFOpForm.Mode.Disable, "Unified Write Filter", false) { }
    }
}
