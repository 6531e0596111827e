using System;
using System.Windows.Forms;

namespace Brimelio.Manager.Plugins.CitrixPlugin.Console
{
    /// <summary>
    /// Edits a copy of the Receiver server settings; Settings holds the edited copy, Valid tells
    /// whether the server address parses and Changed whether it differs from what was given.
    /// </summary>
    public class CitrixPluginServerForm : Form
    {
        private readonly CitrixPluginServerSettings _original;
        private TextBox tbServerURL;

        public CitrixPluginServerSettings Settings { get; private set; }
        public bool Valid { get; private set; }
        public bool Changed { get { return Settings != _original; } }

        public CitrixPluginServerForm(CitrixPluginServerSettings settings)
        {
            // A client with no saved settings is edited from the defaults.
            _original = settings ?? new CitrixPluginServerSettings();
            Settings = (CitrixPluginServerSettings)_original.Clone();
            InitializeComponent();
            tbServerURL.Text = Settings.ServerURL;
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            string server, port;
            bool useSSL;
            Valid = CitrixPluginServerSettings.TryParseServerURL(tbServerURL.Text.Trim(), out server, out port, out useSSL) && server.Length > 0;
            if (!Valid)
            {
                MessageBox.Show(this, CitrixPluginServerSettings.ServerURLExplain + "\n(" + CitrixPluginServerSettings.HTTP + "server[:port] or " + CitrixPluginServerSettings.HTTPS + "server[:port])",
                    CitrixPluginServerSettings.ServerURLDisplay, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            Settings.ServerURL = tbServerURL.Text.Trim();
            DialogResult = DialogResult.OK;
            Close();
        }

        private void InitializeComponent()
        {
            var label = new Label { Text = CitrixPluginServerSettings.ServerURLDisplay + ":", AutoSize = true, Location = new System.Drawing.Point(12, 15) };
            var explain = new Label { Text = CitrixPluginServerSettings.ServerURLExplain, AutoSize = true, Location = new System.Drawing.Point(12, 42) };
            tbServerURL = new TextBox { Location = new System.Drawing.Point(110, 12), Width = 250 };
            Button btnOK = new Button { Text = "OK", Location = new System.Drawing.Point(204, 72) };
            Button btnCancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new System.Drawing.Point(285, 72) };
            btnOK.Click += btnOK_Click;
            Controls.AddRange(new Control[] { label, tbServerURL, explain, btnOK, btnCancel });
            AcceptButton = btnOK;
            CancelButton = btnCancel;
            Text = CitrixPluginServerSettings.Description;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new System.Drawing.Size(372, 106);
        }
    }
}
