using System.Windows.Forms;

namespace Brimelio.Manager.Plugins.Linux_v9_Plugin.HostnameConfig
{
    /// <summary>
    /// One text box: the device's host name. OK needs a name.
    /// </summary>
    public class ObderenHostnameForm : SettingsForm
    {
        private readonly TextBox hostnameTextBox = new TextBox { Dock = DockStyle.Top };

        public ObderenHostnameForm() : base("Host Name")
        {
            grid.Visible = false;
            Controls.Add(hostnameTextBox);
            Controls.Add(new Label { Text = "Host name:", Dock = DockStyle.Top });
            ClientSize = new System.Drawing.Size(320, 90);
        }

        public string Hostname
        {
            get { return hostnameTextBox.Text.Trim(); }
            set { hostnameTextBox.Text = value ?? ""; }
        }

        protected override void OnAccept()
        {
            if (Hostname.Length == 0)
            {
                MessageBox.Show(this, "Enter a host name.", Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                DialogResult = DialogResult.None;
            }
        }
    }
}
