using System.Windows.Forms;

namespace Brimelio.Manager.Plugins.Linux_v9_Plugin
{
    /// <summary>
    /// Dialog of the Linux v9 plug-ins: a property grid on the edited settings and OK / Cancel.
    /// The forms below derive from it and say what is edited and how a change is told.
    /// </summary>
    public class SettingsForm : Form
    {
        protected readonly PropertyGrid grid;
        protected readonly Button okButton;

        public SettingsForm(string title)
        {
            grid = new PropertyGrid { Dock = DockStyle.Fill, ToolbarVisible = false, PropertySort = PropertySort.Alphabetical };
            FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 34, FlowDirection = FlowDirection.RightToLeft };
            Button cancelButton = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            okButton = new Button { Text = "OK", DialogResult = DialogResult.OK };
            okButton.Click += (s, e) => OnAccept();
            buttons.Controls.AddRange(new Control[] { cancelButton, okButton });
            Controls.Add(grid);
            Controls.Add(buttons);
            AcceptButton = okButton;
            CancelButton = cancelButton;
            ClientSize = new System.Drawing.Size(420, 360);
            MaximizeBox = MinimizeBox = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = title;
        }

        /// <summary>
        /// Runs when OK is pressed, before the dialog closes.
        /// </summary>
        protected virtual void OnAccept() { }
    }
}
