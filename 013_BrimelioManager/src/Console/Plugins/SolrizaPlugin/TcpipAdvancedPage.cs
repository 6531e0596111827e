/*
 * Binds a SolrizaSettings object to the advanced TCP/IP page, which covers the Telnet,
 * SOCKS4/SOCKS5 and FTP proxy servers, the LPD port, and the keep-alive mode and interval.
 * PopulateSettings copies the settings into the controls, ValidateSettings checks the controls and
 * reports the first bad field, and CommitSettings writes the controls back into the same _settings
 * object. The CheckedChanged and SelectedIndexChanged handlers keep each section's labels and
 * inputs enabled or visible to match its check box, radio button or combo box. A validation
 * failure stores the offending control in _invalidField and passes control to
 * TcpipAdvancedPage_VisibleChanged, which focuses that control and then clears the field.
 */
using System;
using System.Windows.Forms;
using Brimelio.Manager.Console;

namespace Brimelio.Manager.Console.Plugins.SolrizaPlugin
{
    public partial class TcpipAdvancedPage : SettingsPage, ISettingsPage
    {
        /// <summary>
        /// Builds the controls and wires their event handlers without loading any settings.
        /// </summary>
        public TcpipAdvancedPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Chains to this() so the controls and their handlers exist before PopulateSettings
        /// assigns values, so those assignments raise the change handlers and update enabled and
        /// visible states as they go.
        /// </summary>
        public TcpipAdvancedPage(SolrizaSettings settings)
            : this()
        {
            _settings = settings;
            PopulateSettings();
        }

        /// <summary>
        /// CheckedChanged fires only when a value actually changes, so a check box that
        /// PopulateSettings leaves at its default unchecked state never raised its handler; calling
        /// the three handlers here applies the enabled states once on load. The keep-alive handler
        /// isn't called here because assigning SelectedIndex from its initial -1 to a valid index
        /// already raised it.
        /// </summary>
        private void TcpipAdvancedPage_Load(object sender, EventArgs e)
        {
            tnEnabledCheckBox_CheckedChanged(null, null);
            skEnabledCheckBox_CheckedChanged(null, null);
            ftpEnabledCheckBox_CheckedChanged(null, null);
        }

        #region ISettingsPage Members

        public bool PopulateSettings()
        {
            // Telnet Proxy Server
            tnEnabledCheckBox.Checked = _settings.TelnetProxyEnabled;
            tnAddressTextBox.Text = _settings.TelnetProxyServerAddress;
            tnPortTextBox.Text = Convert.ToString(_settings.TelnetProxyPort);

            // SOCKS Proxy Server
            switch (_settings.SOCKSType)
            {
                // Maps the stored SOCKS type to the check box and radio buttons: 4 or 5 enables
                // SOCKS with that version selected.
                case 4:
                    // SOCKS4 Enabled
                    skEnabledCheckBox.Checked = true;
                    sk4RadioButton.Checked = true;
                    break;
                case 5:
                    // SOCKS5 Enabled
                    skEnabledCheckBox.Checked = true;
                    sk5RadioButton.Checked = true;
                    break;
                // Any other value, such as 0, leaves SOCKS disabled with SOCKS4 preselected;
                // CommitSettings then writes 0, so an unrecognised stored type such as 3 becomes 0
                // after a save.
                default:
                    skEnabledCheckBox.Checked = false;
                    sk4RadioButton.Checked = true;
                    break;
            }
            // Both the SOCKS4 and the SOCKS5 fields are filled whichever version is selected, so
            // switching radio buttons shows the stored values for the other version.
            sk4AddressTextBox.Text = _settings.SOCKS4ServerAddress;
            sk4PortTextBox.Text = Convert.ToString(_settings.SOCKS4Port);
            sk4UserNameTextBox.Text = _settings.SOCKS4UserName;
            sk5AddressTextBox.Text = _settings.SOCKS5ServerAddress;           
            sk5PortTextBox.Text = Convert.ToString(_settings.SOCKS5Port);
            sk5ClearTextCheckBox.Checked = _settings.SOCKS5AuthenticationEnabled;
            sk5UserNameTextBox.Text = _settings.SOCKS5UserName;
            sk5PasswordTextBox.Text = _settings.SOCKS5Password;

            // FTP Proxy Server
            ftpEnabledCheckBox.Checked = _settings.FTPProxyEnabled;
            ftpAddressTextBox.Text = _settings.FTPProxyServerAddress;
            ftpPortTextBox.Text = Convert.ToString(_settings.FTPProxyPort);

            // LPD
            lpdPortTextBox.Text = Convert.ToString(_settings.LPDPort);

            // Keep-Alive Mode
            kaModeComboBox.SelectedIndex = _settings.KeepAliveMode;
            // The combo box lists None, Time-Mark and No-op, so the mode assigned above must lie
            // between -1 and 2 or the assignment throws; likewise the period must fall within the
            // up-down's 0 to 1000000 range, or setting Value throws ArgumentOutOfRangeException.
            kaIntervalNumUpDown.Value = Convert.ToDecimal(_settings.KeepAlivePeriod);

            // Returns true unconditionally; bad stored values show up only as exceptions from the
            // assignments above.
            return true;
        }

        /// <summary>
        /// Checks sections in a fixed order (Telnet, SOCKS, FTP, LPD, keep-alive) and stops at the
        /// first problem: it shows a warning, records the control in _invalidField, calls
        /// TcpipAdvancedPage_VisibleChanged to focus it and returns false. A proxy section whose
        /// Enabled box is cleared is skipped entirely, while the LPD port is always checked.
        /// </summary>
        public bool ValidateSettings()
        {
            // Receives each parsed port only to satisfy TryParse; the numbers are not
            // range-checked, so text such as "-5" or "70000" passes.
            int port = 0;

            // Telnet Proxy Server
            if (tnEnabledCheckBox.Checked)
            {
                // Address
                if (string.IsNullOrEmpty(tnAddressTextBox.Text))
                {
                    // An address made only of spaces is not empty and so passes this test.
                    MessageBox.Show("The Telnet Proxy Server Address must be specified.",
                        "Invalid TCP/IP Advanced Setting",
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Warning);
                    _invalidField = tnAddressTextBox;
                    TcpipAdvancedPage_VisibleChanged(null, null);
                    return false;
                }

                // Port
                if (!Int32.TryParse(tnPortTextBox.Text, out port))
                {
                    MessageBox.Show("A numeric Telnet Proxy Port value must be specified.",
                        "Invalid TCP/IP Advanced Setting",
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Warning);
                    _invalidField = tnPortTextBox;
                    TcpipAdvancedPage_VisibleChanged(null, null);
                    return false;
                }
            }

            // SOCKS Proxy Server
            if (skEnabledCheckBox.Checked)
            {
                // Only the version chosen by the radio button is validated; the other version's
                // fields may hold anything.
                if (sk4RadioButton.Checked)
                {
                    // SOCKS4 - Address
                    if (string.IsNullOrEmpty(sk4AddressTextBox.Text))
                    {
                        MessageBox.Show("The SOCKS4 Proxy Server Address must be specified.",
                            "Invalid TCP/IP Advanced Setting",
                            MessageBoxButtons.OK,
                            MessageBoxIcon.Warning);
                        _invalidField = sk4AddressTextBox;
                        TcpipAdvancedPage_VisibleChanged(null, null);
                        return false;
                    }

                    // SOCKS4 - Port
                    if (!Int32.TryParse(sk4PortTextBox.Text, out port))
                    {
                        MessageBox.Show("A numeric SOCKS4 Proxy Port value must be specified.",
                            "Invalid TCP/IP Advanced Setting",
                            MessageBoxButtons.OK,
                            MessageBoxIcon.Warning);
                        _invalidField = sk4PortTextBox;
                        TcpipAdvancedPage_VisibleChanged(null, null);
                        return false;
                    }
                }
                else
                {
                    // SOCKS5 - Address
                    if (string.IsNullOrEmpty(sk5AddressTextBox.Text))
                    {
                        MessageBox.Show("The SOCKS5 Proxy Server Address must be specified.",
                            "Invalid TCP/IP Advanced Setting",
                            MessageBoxButtons.OK,
                            MessageBoxIcon.Warning);
                        _invalidField = sk5AddressTextBox;
                        TcpipAdvancedPage_VisibleChanged(null, null);
                        return false;
                    }

                    // SOCKS5 - Port
                    if (!Int32.TryParse(sk5PortTextBox.Text, out port))
                    {
                        MessageBox.Show("A numeric SOCKS5 Proxy Port value must be specified.",
                            "Invalid TCP/IP Advanced Setting",
                            MessageBoxButtons.OK,
                            MessageBoxIcon.Warning);
                        _invalidField = sk5PortTextBox;
                        TcpipAdvancedPage_VisibleChanged(null, null);
                        return false;
                    }
                }
            }

            // FTP Proxy Server
            if (ftpEnabledCheckBox.Checked)
            {
                // Address
                if (string.IsNullOrEmpty(ftpAddressTextBox.Text))
                {
                    MessageBox.Show("The FTP Proxy Server Address must be specified.",
                        "Invalid TCP/IP Advanced Setting",
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Warning);
                    _invalidField = ftpAddressTextBox;
                    TcpipAdvancedPage_VisibleChanged(null, null);
                    return false;
                }

                // Port
                if (!Int32.TryParse(ftpPortTextBox.Text, out port))
                {
                    MessageBox.Show("A numeric FTP Proxy Port value must be specified.",
                        "Invalid TCP/IP Advanced Setting",
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Warning);
                    _invalidField = ftpPortTextBox;
                    TcpipAdvancedPage_VisibleChanged(null, null);
                    return false;
                }
            }

            // LPD
            if (!Int32.TryParse(lpdPortTextBox.Text, out port))
            {
                MessageBox.Show("A numeric LPD Port value must be specified.",
                    "Invalid TCP/IP Advanced Setting",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Warning);
                _invalidField = lpdPortTextBox;
                TcpipAdvancedPage_VisibleChanged(null, null);
                return false;
            }

            // Keep-Alive
            if (kaModeComboBox.SelectedIndex != 0 && kaIntervalNumUpDown.Value < 1)
            {
                // Reached when any mode other than None (index 0) is selected, including no
                // selection at index -1, and the interval is 0; with None an interval of 0 is
                // accepted.
                MessageBox.Show("A non-zero Keep-Alive Inteval value must be specified.",
                    "Invalid TCP/IP Advanced Setting",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Warning);
                _invalidField = kaIntervalNumUpDown;
                TcpipAdvancedPage_VisibleChanged(null, null);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Copies every control into _settings without validating, including fields of disabled
        /// sections and of the SOCKS version not selected, so those values are kept for later; it
        /// returns true unconditionally.
        /// </summary>
        public bool CommitSettings()
        {
            // TryParse leaves this at 0 on failure, so any port text that isn't a whole number,
            // for example "abc" or an empty box, is stored as 0.
            int port = 0;

            // Telnet Proxy Server
            _settings.TelnetProxyEnabled = tnEnabledCheckBox.Checked;
            _settings.TelnetProxyServerAddress = tnAddressTextBox.Text;
            if (Int32.TryParse(tnPortTextBox.Text, out port))
                _settings.TelnetProxyPort = port;
            else
                _settings.TelnetProxyPort = port = 0;

            // SOCKS Proxy Server
            if (!skEnabledCheckBox.Checked)
                _settings.SOCKSType = 0;
            else if (sk4RadioButton.Checked)
                _settings.SOCKSType = 4;
            else
                _settings.SOCKSType = 5;

            _settings.SOCKS4ServerAddress = sk4AddressTextBox.Text;
            if (Int32.TryParse(sk4PortTextBox.Text, out port))
                _settings.SOCKS4Port = port;
            else
                _settings.SOCKS4Port = port = 0;
            _settings.SOCKS4UserName = sk4UserNameTextBox.Text;

            _settings.SOCKS5ServerAddress = sk5AddressTextBox.Text;
            if (Int32.TryParse(sk5PortTextBox.Text, out port))
                _settings.SOCKS5Port = port;
            else
                _settings.SOCKS5Port = port = 0;
            _settings.SOCKS5AuthenticationEnabled = sk5ClearTextCheckBox.Checked;
            _settings.SOCKS5UserName = sk5UserNameTextBox.Text;
            _settings.SOCKS5Password = sk5PasswordTextBox.Text;

            // FTP Proxy Server
            _settings.FTPProxyEnabled = ftpEnabledCheckBox.Checked;
            _settings.FTPProxyServerAddress = ftpAddressTextBox.Text;
            if (Int32.TryParse(ftpPortTextBox.Text, out port))
                _settings.FTPProxyPort = port;
            else
                _settings.FTPProxyPort = port = 0;

            // LPD
            if (Int32.TryParse(lpdPortTextBox.Text, out port))
                _settings.LPDPort = port;
            else
                _settings.LPDPort = port = 0;

            // Keep-Alive Mode
            _settings.KeepAliveMode = kaModeComboBox.SelectedIndex;
            // Convert.ToInt32 rounds the decimal to the nearest integer, with halves going to the
            // even neighbour; the up-down's maximum of 1000000 keeps the result within int range.
            _settings.KeepAlivePeriod = Convert.ToInt32(kaIntervalNumUpDown.Value);

            return true;
        }

        #endregion

        /// <summary>
        /// Focuses the control recorded in _invalidField when the page is visible and selects a
        /// text box's contents so the user can retype it. The exact type comparison means only
        /// plain TextBox instances get SelectAll; the NumericUpDown is only focused.
        /// </summary>
        private void TcpipAdvancedPage_VisibleChanged(object sender, EventArgs e)
        {
            if (this.Visible && _invalidField != null)
            {
                _invalidField.Focus();
                if (_invalidField.GetType() == typeof(TextBox))
                    ((TextBox)_invalidField).SelectAll();
            }

            // Cleared on every call, visible or not, so a recorded field is acted on at most once.
            _invalidField = null;
        }

        /// <summary>
        /// Enables the Telnet address and port inputs and their labels only while the Telnet box is
        /// checked; the arguments are never read, so the null call from the Load handler behaves
        /// the same.
        /// </summary>
        private void tnEnabledCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            label1.Enabled = tnEnabledCheckBox.Checked;
            tnAddressTextBox.Enabled = tnEnabledCheckBox.Checked;
            label2.Enabled = tnEnabledCheckBox.Checked;
            tnPortTextBox.Enabled = tnEnabledCheckBox.Checked;
        }

        /// <summary>
        /// Enables or disables the SOCKS controls listed here to match the check box, then
        /// delegates to the radio handler to decide which version's fields are visible; the sender
        /// and arguments are passed through but never read.
        /// </summary>
        private void skEnabledCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            sk4RadioButton.Enabled = skEnabledCheckBox.Checked;
            sk5RadioButton.Enabled = skEnabledCheckBox.Checked;
            label3.Enabled = skEnabledCheckBox.Checked;
            sk4AddressTextBox.Enabled = skEnabledCheckBox.Checked;
            label4.Enabled = skEnabledCheckBox.Checked;
            sk4PortTextBox.Enabled = skEnabledCheckBox.Checked;
            sk5ClearTextCheckBox.Enabled = skEnabledCheckBox.Checked;
            label5.Enabled = skEnabledCheckBox.Checked;
            sk4UserNameTextBox.Enabled = skEnabledCheckBox.Checked;
            label7.Enabled = skEnabledCheckBox.Checked;
            sk5PasswordTextBox.Enabled = skEnabledCheckBox.Checked;

            // When SOCKS is being disabled, the radio handler changes nothing, so the fields keep
            // the visibility they last had.
            sk4RadioButton_CheckedChanged(sender, e);
        }

        /// <summary>
        /// Serves both radio buttons: they share socksGroupBox, so checking one clears the other
        /// and this handler sees every switch between versions. The SOCKS4 and SOCKS5 address and
        /// port boxes sit at the same positions, and the SOCKS4 user name shares a row with the
        /// SOCKS5 clear-text check box, so only one version's set is shown at a time. The SOCKS5
        /// user name and password are enabled only while clear-text authentication is checked.
        /// </summary>
        private void sk4RadioButton_CheckedChanged(object sender, EventArgs e)
        {
            if (skEnabledCheckBox.Checked)
            {
                // SOCKS4
                sk4AddressTextBox.Visible = sk4RadioButton.Checked;
                sk4PortTextBox.Visible = sk4RadioButton.Checked;
                label5.Visible = sk4RadioButton.Checked;
                sk4UserNameTextBox.Visible = sk4RadioButton.Checked;

                // SOCKS5
                sk5AddressTextBox.Visible = sk5RadioButton.Checked;
                sk5PortTextBox.Visible = sk5RadioButton.Checked;
                sk5ClearTextCheckBox.Visible = sk5RadioButton.Checked;
                label6.Visible = sk5RadioButton.Checked;
                label6.Enabled = sk5ClearTextCheckBox.Checked;
                sk5UserNameTextBox.Visible = sk5RadioButton.Checked;
                sk5UserNameTextBox.Enabled = sk5ClearTextCheckBox.Checked;
                label7.Visible = sk5RadioButton.Checked;
                label7.Enabled = sk5ClearTextCheckBox.Checked;
                sk5PasswordTextBox.Visible = sk5RadioButton.Checked;
                sk5PasswordTextBox.Enabled = sk5ClearTextCheckBox.Checked;
            }
        }

        /// <summary>
        /// Reapplies the SOCKS5 credential enabling when clear-text authentication is toggled, but
        /// only while SOCKS is enabled, so it never re-enables fields inside a disabled section.
        /// </summary>
        private void sk5ClearTextCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            if (skEnabledCheckBox.Checked)
            {
                label6.Enabled = sk5ClearTextCheckBox.Checked;
                sk5UserNameTextBox.Enabled = sk5ClearTextCheckBox.Checked;
                label7.Enabled = sk5ClearTextCheckBox.Checked;
                sk5PasswordTextBox.Enabled = sk5ClearTextCheckBox.Checked;
            }
        }

        /// <summary>
        /// Enables the FTP address and port inputs and their labels only while the FTP box is
        /// checked.
        /// </summary>
        private void ftpEnabledCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            label8.Enabled = ftpEnabledCheckBox.Checked;
            ftpAddressTextBox.Enabled = ftpEnabledCheckBox.Checked;
            label9.Enabled = ftpEnabledCheckBox.Checked;
            ftpPortTextBox.Enabled = ftpEnabledCheckBox.Checked;
        }

        /// <summary>
        /// Index 0 is None in the combo box's item list; any other index, whether Time-Mark, No-op
        /// or no selection at -1, enables the interval up-down and its labels, matching the rule
        /// ValidateSettings applies.
        /// </summary>
        private void kaModeComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (kaModeComboBox.SelectedIndex == 0)
            {
                // None
                label11.Enabled = false;
                kaIntervalNumUpDown.Enabled = false;
                label12.Enabled = false;
            }
            else
            {
                label11.Enabled = true;
                kaIntervalNumUpDown.Enabled = true;
                label12.Enabled = true;
            }
        }
    }
}
