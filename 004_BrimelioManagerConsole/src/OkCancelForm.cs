using System.Drawing;
using System.Windows.Forms;

namespace Brimelio.Manager.Console
{
    /// <summary>
    /// Layout shared by the console's small dialogs: a prompt, rows of labelled fields or check
    /// boxes, and OK/Cancel. Valid is true only after OK.
    /// </summary>
    public class OkCancelForm : Form
    {
        private int top = 12;

        protected OkCancelForm(string title, string prompt = null)
        {
            Text = title;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            if (prompt != null)
                AddRow(new Label { Text = prompt, Size = new Size(356, 34) });
        }

        public bool Valid { get; private set; }

        /// <summary>Adds a control across the dialog, or beside a label when one is given.</summary>
        protected T AddRow<T>(T control, string label = null) where T : Control
        {
            if (label != null)
            {
                Controls.Add(new Label { Text = label, Location = new Point(12, top + 3), Size = new Size(100, 20) });
                control.Location = new Point(116, top);
                control.Width = 252;
            }
            else
            {
                control.Location = new Point(12, top);
                if (!(control is CheckBox)) control.Width = 356;
                else control.AutoSize = true;
            }
            Controls.Add(control);
            top += control.Height + 8;
            return control;
        }

        protected override void OnLoad(System.EventArgs e)
        {
            Valid = false;
            if (AcceptButton == null)
            {
                Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(212, top + 4) };
                Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(293, top + 4) };
                ok.Click += (s, a) => Valid = true;
                Controls.AddRange(new Control[] { ok, cancel });
                AcceptButton = ok;
                CancelButton = cancel;
                ClientSize = new Size(380, top + 40);
            }
            base.OnLoad(e);
        }
    }
}
