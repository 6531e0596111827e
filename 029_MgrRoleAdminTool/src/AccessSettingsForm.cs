using System;
using System.Drawing;
using System.Windows.Forms;
using Brimelio.Controls;
using Brimelio.Manager.Remoting.AccessControl;

namespace MgrRoleAdminTool
{
    /// <summary>
    /// Edits a copy of the server's access-control settings. Settings holds the edited copy, and
    /// HasChanged tells whether it differs from the settings the form was given.
    /// </summary>
    public class AccessSettingsForm : Form
    {
        private readonly AccessControlSettings originalSettings;
        private readonly CheckBox explicitAccessOnlyCheckBox = new CheckBox { Text = "Explicit access only", AutoSize = true, Location = new Point(24, 84) };

        public AccessSettingsForm(AccessControlSettings settings)
        {
            originalSettings = settings;
            Settings = (AccessControlSettings)settings.Clone();

            Text = "Access Control Settings";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MaximizeBox = MinimizeBox = ShowInTaskbar = false;
            ClientSize = new Size(420, 190);

            var headerPanel = new HeaderPanel { Dock = DockStyle.Top, Height = 64, Title = "Access Control Settings", Description = "Settings that apply to the access privileges of every thin client group." };
            var explicitAccessLabel = new Label
            {
                Text = "When checked, a group's privileges are only those granted on the group itself; privileges of its parent groups are not inherited.",
                Location = new Point(42, 106),
                Size = new Size(360, 40)
            };
            var okButton = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(252, 156), Size = new Size(75, 24) };
            var cancelButton = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(333, 156), Size = new Size(75, 24) };

            explicitAccessOnlyCheckBox.Checked = Settings.ExplicitAccessOnly;
            explicitAccessOnlyCheckBox.CheckedChanged += (s, e) => { Settings.ExplicitAccessOnly = explicitAccessOnlyCheckBox.Checked; };

            Controls.AddRange(new Control[] { headerPanel, explicitAccessOnlyCheckBox, explicitAccessLabel, okButton, cancelButton });
            AcceptButton = okButton;
            CancelButton = cancelButton;
        }

        public AccessControlSettings Settings { get; private set; }

        public bool HasChanged
        {
            get { return Settings != originalSettings; }
        }
    }
}
