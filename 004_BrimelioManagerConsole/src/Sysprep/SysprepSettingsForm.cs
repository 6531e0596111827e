using System.Drawing;
using System.Windows.Forms;
using Brimelio.Manager.Sysprep;

namespace Brimelio.Manager.Console.Sysprep
{
    /// <summary>
    /// Edits a copy of a set of sysprep options in a property grid; OK returns the copy in
    /// Settings, Cancel leaves the given options untouched.
    /// </summary>
    public class SysprepSettingsForm : Form
    {
        public SysprepSettingsForm(SysprepSettings settings)
        {
            Settings = (SysprepSettings)settings.Clone();
            Text = "Sysprep Settings";
            ClientSize = new Size(480, 520);
            PropertyGrid grid = new PropertyGrid { Dock = DockStyle.Fill, SelectedObject = Settings };
            Panel buttons = new Panel { Dock = DockStyle.Bottom, Height = 40 };
            Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(312, 8) };
            Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(393, 8) };
            buttons.Controls.AddRange(new Control[] { ok, cancel });
            Controls.Add(grid);
            Controls.Add(buttons);
            AcceptButton = ok;
            CancelButton = cancel;
        }

        public SysprepSettings Settings { get; }
    }
}
