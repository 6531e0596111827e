using System;
using System.Windows.Forms;
using Brimelio.Manager.Plugins.Linux_v9_Plugin.Properties;

namespace Brimelio.Manager.Plugins.Linux_v9_Plugin.NetworkConfig
{
    /// <summary>
    /// Window for the creation of a wireless connection
    /// </summary>
    public partial class AddWlanForm : Form
    {
        /// <summary>
        /// Creates a new instance of the <c>AddWlanForm</c>
        /// </summary>
        public AddWlanForm()
        {

        }

        /// <summary>
        /// Creates a new instance of the <c>AddWlanForm</c>
        /// </summary>
        /// <param name="uid">
        ///     <c>Int32</c> value reresenting the dtShell user identifier.
        /// </param>
        public AddWlanForm(Int32 uid)
        {
            this.InitializeComponent();
            this.UID = uid;
        }

        public Int32 UID { get; set; }

        /// <summary>
        /// OnLoaded
        /// </summary>
        /// <param name="sender">
        ///     An <c>Object</c> that contains metadata about the event's sender.
        /// </param>
        /// <param name="e">
        ///     An <c>EventArgs</c> object that contains event data.
        /// </param>
        private void AddWlanForm_Load(Object sender, EventArgs e)
        {
            // The user-scoped setting can be null on first run; an empty collection is bound so
            // the combo box has a list to add to.
            if (Properties.Settings.Default.SsidHistory == null)
            {
                Properties.Settings.Default.SsidHistory = new System.Collections.Specialized.StringCollection();
            }
            this.ssidComboBox.DataSource = Properties.Settings.Default.SsidHistory;
        }

        /// <summary>
        /// Get the resulting <see cref="ObderenNetConnection"/> connection.
        /// </summary>
        public WirelessConnection Connection
        {
            get { return this.conn; }
        }
        private WirelessConnection conn;

        /// <summary>
        /// OnOkButtonClicked
        /// </summary>
        /// <param name="sender">
        ///     An <c>Object</c> that contains metadata about the event's sender.
        /// </param>
        /// <param name="e">
        ///     An <c>EventArgs</c> object that contains event data.
        /// </param>
        private void okButton_Click(Object sender, EventArgs e)
        {
            var ssid = this.ssidComboBox.Text.Trim();
            // Whitespace-only input trims to empty and is rejected here instead of becoming a
            // connection.
            if (String.IsNullOrWhiteSpace(ssid) == false)
            {
                var tmpConn = new WirelessConnection(this.UID);
                tmpConn.Essid = ssid;
                tmpConn.UseBroadcastSsid = this.broadcastSsidCheckBox.Checked;
                using (ObderenNetConnectionForm connForm = new ObderenNetConnectionForm(tmpConn, null))
                {
                    connForm.StartPosition = FormStartPosition.CenterParent;
                    // Hidden before the modal settings dialog opens so only one dialog is visible;
                    // this form stays the owner.
                    this.Hide();
                    if (DialogResult.OK == connForm.ShowDialog(this))
                    {
                        // Only reached on OK; a cancelled settings dialog leaves Connection null,
                        // so callers must check DialogResult before reading it.
                        this.conn = (WirelessConnection)connForm.Connection;
                        // The check runs against the combo box items, which are bound to
                        // SsidHistory, so a name already used is not stored twice. The match is
                        // case-sensitive, so "Office" and "office" are kept as separate entries.
                        if (!this.ssidComboBox.Items.Contains(ssid))
                        {
                            Properties.Settings.Default.SsidHistory.Add(ssid);
                            Properties.Settings.Default.Save();
                        }
                    }
                    // Passes the settings dialog's result on, so this form closes with OK or
                    // Cancel to match; the form was hidden above and is not shown again.
                    this.DialogResult = connForm.DialogResult;
                }
            }
            else
            {
                MessageBox.Show(this, "Please specify a valid SSID before proceeding.",
                    "Invalid SSID", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                this.ssidComboBox.SelectAll();
                this.ssidComboBox.Focus();
            }
        }
    }
}
