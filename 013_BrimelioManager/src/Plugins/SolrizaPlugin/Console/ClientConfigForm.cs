/*
 * Runs a configuration dialog that edits one SolrizaSettings object through five panels, chosen by
 * the tree on the left. On Load, the TCP/IP basic, TCP/IP advanced, session naming and policy
 * panels are filled in that order, mostly by two-way data binding; the emulation panel is only
 * used when its button is clicked. Apply runs the four Validate methods in a fixed order and stops
 * at the first failure; these methods also copy unbound values, such as ports, back into settings,
 * and SaveSettings runs only if all four pass. Host list edits and session naming changes write to
 * the registry as they happen, whether or not Apply is used later.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using System.Windows.Forms;
using System.Linq;
using System.Text.RegularExpressions;
using Brimelio.Controls;

namespace Brimelio.Manager.Plugins.SolrizaPlugin.Console {
    public partial class ClientConfigForm : Form {
        /// <summary>
        /// Set by applyButton_Click: true only when all four validation steps passed on the most
        /// recent Apply. okButton_Click reads it to decide whether to close.
        /// </summary>
        public bool Valid { get; private set; } = false;
        /// <summary>
        /// Becomes true after a successful SaveSettings and is never reset in this class. A caller
        /// can therefore tell that settings were persisted even if the dialog is later dismissed
        /// with Cancel.
        /// </summary>
        public bool Saved { get; private set; } = false;

        /// <summary>
        /// Every binding and handler reads and writes this one instance. Bindings use
        /// OnPropertyChanged, so edits reach it as they are typed, and closing with Cancel does not
        /// undo them.
        /// </summary>
        private SolrizaSettings settings = new SolrizaSettings();

        /// <summary>
        /// The two session-name fragments last built by UpdateFormatString, for example "3u" or
        /// "AB". They are rebuilt on every call and only hold meaning under the three-part rule.
        /// </summary>
        private string namePart1 = string.Empty;
        private string namePart2 = string.Empty;

        /// <summary>
        /// Captures one digit as "count" and an optional 'u' or 'c' as "type"; "4c" gives count 4
        /// and type c, while "3" gives count 3 and an empty type, which the callers' switch
        /// defaults treat as user. The pattern is not anchored, so it matches on the first digit
        /// found anywhere in the part.
        /// </summary>
        private static Regex NamingPartRegEx = new Regex(@"(?'part'(?'count'\d)(?'type'[uc]?))");
        /// <summary>
        /// Placeholder words used only for the sample preview, which cuts count characters from
        /// their start. Both are eight characters long, matching the up-down maximum of 8, so the
        /// Substring calls stay in range.
        /// </summary>
        private const string USERNAME = "USERNAME";
        private const string COMPNAME = "COMPUTER";
        /// <summary>
        /// Suffix letters written after the count in the format string. They are the same letters
        /// the regex "type" group recognises when a format is read back.
        /// </summary>
        private const string USER_TYPE = "u";
        private const string COMP_TYPE = "c";
        /// <summary>
        /// The third drop-down entry. SessionNamingRadioButton_CheckedChanged removes it from
        /// p1ComboBox for ID-based naming and adds it back for the three-part rule, so index 2 only
        /// exists in three-part mode.
        /// </summary>
        private const string CUSTOM_TEXT = "Custom Text";
        /// <summary>
        /// The order of this array is relied on throughout: index 0 is user name, 1 is computer
        /// name and 2 is custom text. The switches in populate, validate and UpdateFormatString all
        /// compare against these indices.
        /// </summary>
        private static readonly string[] NamePartDropList = { "Initial Characters of User Name", "Initial Characters of Computer Name", CUSTOM_TEXT };
        /// <summary>
        /// The selected index is stored as SessionNameIndexType. A value of 1 makes the sample name
        /// end in "D1"; any other value makes it end in "01".
        /// </summary>
        private static readonly string[] IndexDropList = { "Double-Digit Index (01-32)", "'D' or 'P' Prefix + Single-Digit Index (1-9)" };

        /// <summary>
        /// Each naming radio button carries its SessionNaming value in Tag.
        /// SessionNamingRadioButton_CheckedChanged casts the Tag back to decide which mode was
        /// picked.
        /// </summary>
        public ClientConfigForm() {
            InitializeComponent();

            fixedNameRadioButton.Tag = SessionNaming.Fixed;
            idBasedRadioButton.Tag = SessionNaming.IdBased;
            threePartRadioButton.Tag = SessionNaming.ThreePartRule;
        }

        /// <summary>
        /// A null argument keeps the fresh default instance, so the dialog still opens, just with
        /// empty settings.
        /// </summary>
        public ClientConfigForm(SolrizaSettings settings): this() {
            if (settings != null) { 
                this.settings = settings;
            }
        }

        /// <summary>
        /// Rebuilds the list from HostConfigList in list order, so each ListView item index equals
        /// its host's index in the settings list. ItemCheck, Edit and Remove all depend on that
        /// match. The item's own text, the Default column, stays blank; its checkbox marks the
        /// default host.
        /// </summary>
        private void PopulateHostsListView() {
            hostListView.Items.Clear();
            if (settings.HostConfigList != null && settings.HostConfigList.Count > 0) {
                foreach (HostConfig host in settings.HostConfigList) {
                    ListViewItem item = new ListViewItem();
                    // The item is not yet in the ListView at this point, so this sets the mark
                    // without raising ItemCheck.
                    item.Checked = host.SystemName == settings.DefaultHostName;
                    item.SubItems.Add(host.SystemName);
                    // The address column shows the DNS name when one is set and falls back to the
                    // IP address otherwise.
                    if (!string.IsNullOrWhiteSpace(host.HostDNSName)) {
                        item.SubItems.Add(host.HostDNSName);
                    } else { 
                        item.SubItems.Add(host.HostIPAddress);
                    }
                    item.SubItems.Add(host.UserID);

                    hostListView.Items.Add(item);
                }

                // A lone host is always made the default. Because the item is already in the list,
                // this raises hostListView_ItemCheck, which writes DefaultHostName and
                // IsDefaultHost.
                if (hostListView.Items.Count == 1) {
                    hostListView.Items[0].Checked = true;
                }
            }
        }

        #region tcpipBasicPanel Event Handlers
        /// <summary>
        /// Binds the user ID, password and case-sensitivity fields, then fills the host list. The
        /// TextChanged handlers are attached only after binding, so loading stored values does not
        /// start the enable chain; that chain clears the password whenever the password box becomes
        /// enabled.
        /// </summary>
        private bool TcpIpBasicPopulateSettings() {
            if (settings == null) {
                return false;
            }

            // OnPropertyChanged pushes every keystroke straight into settings, not only when focus
            // leaves the box.
            userIdTextBox.DataBindings.Add("Text", settings, "DefaultUserId", true, DataSourceUpdateMode.OnPropertyChanged);
            passwordTextBox.DataBindings.Add("Text", settings, "DefaultPassword", true, DataSourceUpdateMode.OnPropertyChanged);
            // The confirm box is seeded with the stored password so an unchanged password passes
            // the match check in TcpIpBasicValidateSettings without being typed again.
            confirmPasswordTextBox.Text = passwordTextBox.Text;
            caseSensitiveCheckBox.DataBindings.Add("Checked", settings, "EnableCaseSensitivity", true, DataSourceUpdateMode.OnPropertyChanged);

            userIdTextBox.TextChanged += new EventHandler(userIdTextBox_TextChanged);
            passwordTextBox.TextChanged += new EventHandler(passwordTextBox1_TextChanged);

            PopulateHostsListView();

            return true;
        }

        /// <summary>
        /// A password mismatch counts only while both boxes are enabled, and it blocks the save. A
        /// missing default host is a soft check: OK continues, and Cancel, the default button,
        /// returns false. Setting SelectedNode raises configTreeView_AfterSelect, which brings the
        /// Basic panel into view before the message appears.
        /// </summary>
        private bool TcpIpBasicValidateSettings() {
            if (passwordTextBox.Enabled && confirmPasswordTextBox.Enabled && passwordTextBox.Text != confirmPasswordTextBox.Text) {
                configTreeView.SelectedNode = configTreeView.Nodes["tcpipNode"].Nodes["tcpipBasicNode"];
                MessageBox.Show("Please verify the same password has been entered into both fields.", "Passwords Do Not Match", MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
                passwordTextBox.SelectAll();
                passwordTextBox.Focus();

                return false;
            }

            if (string.IsNullOrWhiteSpace(settings.DefaultHostName)) {
                configTreeView.SelectedNode = configTreeView.Nodes["tcpipNode"].Nodes["tcpipBasicNode"];
                if (MessageBox.Show("A Default Host System has not been specified.\nDo you wish to save settings anyway?\n\nClick \"OK\" to proceed\nor \"Cancel\" to go back and change settings.", "No Default Host System", MessageBoxButtons.OKCancel, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button2) == DialogResult.Cancel) {
                    hostListView.Focus();

                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Blanking the user ID disables the password box. That raises
        /// passwordTextBox1_EnabledChanged, which also disables the confirm box and the
        /// case-sensitive option.
        /// </summary>
        private void userIdTextBox_TextChanged(object sender, EventArgs e) {
            passwordTextBox.Enabled = !string.IsNullOrWhiteSpace(userIdTextBox.Text);
        }

        /// <summary>
        /// Enabling the password box empties it, so a password must be typed again after a user ID
        /// is re-entered. Disabling it cascades to the confirm box; the case-sensitive checkbox
        /// follows the password box either way.
        /// </summary>
        private void passwordTextBox1_EnabledChanged(object sender, EventArgs e) {
            if (passwordTextBox.Enabled) {
                passwordTextBox.Text = string.Empty;
            } else {
                confirmPasswordTextBox.Enabled = passwordTextBox.Enabled;
            }
            caseSensitiveCheckBox.Enabled = passwordTextBox.Enabled;
        }

        /// <summary>
        /// The confirm box is enabled only while the password contains non-blank text. Each switch
        /// from disabled to enabled empties it through passwordTextBox2_EnabledChanged, so the
        /// confirmation must be retyped.
        /// </summary>
        private void passwordTextBox1_TextChanged(object sender, EventArgs e) {
            confirmPasswordTextBox.Enabled = !string.IsNullOrWhiteSpace(passwordTextBox.Text);
        }

        private void passwordTextBox2_EnabledChanged(object sender, EventArgs e) {
            if (confirmPasswordTextBox.Enabled) {
                confirmPasswordTextBox.Text = string.Empty;
            }
        }

        /// <summary>
        /// Edit and Remove act on the current selection, so they are enabled only while at least
        /// one row is selected.
        /// </summary>
        private void hostListView_SelectedIndexChanged(object sender, EventArgs e) {
            editButton.Enabled = removeButton.Enabled = (hostListView.SelectedItems.Count > 0);
        }

        /// <summary>
        /// ItemCheck fires before the checkbox changes, with the new state in e.NewValue. Only
        /// checking is handled; unchecking returns at once and leaves DefaultHostName as it was.
        /// </summary>
        private void hostListView_ItemCheck(object sender, ItemCheckEventArgs e) {
            if (e.NewValue != CheckState.Checked) {
                return;
            }

            HostConfig host = settings.HostConfigList[e.Index];
            settings.DefaultHostName = host.SystemName;
            host.IsDefaultHost = true;
            // Makes the checkboxes act like radio buttons. Each item.Checked = false re-enters
            // this handler with an Unchecked value, which returns straight away.
            foreach (ListViewItem item in hostListView.Items) {
                if (e.Index != item.Index) {
                    settings.HostConfigList[item.Index].IsDefaultHost = false;
                    item.Checked = false;
                }
            }
        }

        private void addButton_Click(object sender, EventArgs e) {
            // IDs are 1-based and consecutive, because removeButton_Click renumbers them, so count
            // + 1 is the next free ID. The host is added only if the host dialog returns OK.
            HostConfig newHostConfig = new HostConfig(settings.HostConfigList.Count + 1);
            TcpipHostForm hostForm = new TcpipHostForm(newHostConfig, true);
            if (DialogResult.OK == hostForm.ShowDialog(this)) {
                settings.HostConfigList.Add(newHostConfig);

                PopulateHostsListView();

                // since we're adding a host to the registry may as well do it now
                settings.UpdateHostsRegistry();
            }
        }

        private void editButton_Click(object sender, EventArgs e) {
            if (hostListView.SelectedItems.Count == 0) {
                return;
            }

            // Opens one modal host dialog per selected row, one after another. Each dialog gets
            // the HostConfig object from settings, not a copy made here. The list is rebuilt and
            // the registry updated afterwards whatever each dialog returned.
            foreach (int i in hostListView.SelectedIndices) {
                TcpipHostForm hostForm = new TcpipHostForm(settings.HostConfigList[i]);
                hostForm.ShowDialog(this);
            }

            PopulateHostsListView();

            // may as well do update the registry while we're at it
            settings.UpdateHostsRegistry();
        }

        private void removeButton_Click(object sender, EventArgs e) {
            if (hostListView.SelectedItems.Count == 0) {
                return;
            }

            // i moves forward only when the user answers No. After a Yes the removed row leaves
            // SelectedItems, so the same i then points to the next selected row.
            for (int i = 0; i < hostListView.SelectedItems.Count;) {
                if (MessageBox.Show("Are you sure you want to remove \"" + hostListView.SelectedItems[i].SubItems[1].Text + "\"?", "Remove Host System?", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.No) {
                    ++i;
                    continue;
                } else {
                    // Checking another row raises ItemCheck, which moves DefaultHostName to that
                    // host. For hosts A, B, C with B as default, removing B makes A the default;
                    // removing the first host hands the default to the row after it.
                    if (hostListView.SelectedItems[i].Checked) { // if item being removed is default, make another one default
                        if (hostListView.SelectedIndices[i] > 0) { // make previous in list the default
                            hostListView.Items[hostListView.SelectedIndices[i] - 1].Checked = true;
                        } else if (hostListView.Items.Count >= 2) { // make the next in the list the default
                            hostListView.Items[hostListView.SelectedIndices[i] + 1].Checked = true;
                        }
                    }
                    // The same index is used for the settings list and the ListView, which relies
                    // on the two orders matching. The loop then renumbers IDs 1..n, so A and C
                    // from the example above become IDs 1 and 2.
                    settings.HostConfigList.RemoveAt(hostListView.SelectedIndices[i]);
                    for (int j = 0; j < settings.HostConfigList.Count; ++j) {
                        settings.HostConfigList[j].ID = j + 1;
                    }
                    hostListView.SelectedItems[i].Remove();

                    // When the last host goes, the default name is cleared.
                    // TcpIpBasicValidateSettings then raises its "no default host" warning on
                    // Apply.
                    if (hostListView.Items.Count == 0) {
                        settings.DefaultHostName = string.Empty;
                    }
                }
            }

            // Runs once after the loop, even if every prompt was answered No.
            settings.UpdateHostsRegistry();
        }
        #endregion

        #region tcpipAdvancedPanel Event Handling
        /// <summary>
        /// Text and checkbox fields are bound to settings. Port boxes are not bound:
        /// SetIntegerValue copies them in here, and TcpIpAdvancedValidateSettings copies them back.
        /// Each enable handler is called once with null arguments to sync the controls, then
        /// attached at the end, so loading values does not run it again.
        /// </summary>
        public bool TcpIpAdvancedPopulateSettings() {
            tnEnabledCheckBox.DataBindings.Add("Checked", settings, "TelnetProxyEnabled", true, DataSourceUpdateMode.OnPropertyChanged);
            tnAddressTextBox.DataBindings.Add("Text", settings, "TelnetProxyAddress", true, DataSourceUpdateMode.OnPropertyChanged);
            tnPortTextBox.SetIntegerValue(settings.TelnetProxyPort);

            tnEnabledCheckBox_CheckedChanged(null, null);

            // SOCKSType 4 or 5 means enabled with that version. Any other value means disabled,
            // with SOCKS4 still selected so one radio button is always checked.
            switch (settings.SOCKSType) {
                case 4:
                    skEnabledCheckBox.Checked = true;
                    sk4RadioButton.Checked = true;
                    break;
                case 5:
                    skEnabledCheckBox.Checked = true;
                    sk5RadioButton.Checked = true;
                    break;
                default:
                    skEnabledCheckBox.Checked = false;
                    sk4RadioButton.Checked = true;
                    break;
            }
            sk4AddressTextBox.DataBindings.Add("Text", settings, "SOCKS4Address", true, DataSourceUpdateMode.OnPropertyChanged);
            sk4PortTextBox.SetIntegerValue(settings.SOCKS4Port);
            sk4UsernameTextBox.DataBindings.Add("Text", settings, "SOCKS4UserName", true, DataSourceUpdateMode.OnPropertyChanged);
            sk5AddressTextBox.DataBindings.Add("Text", settings, "SOCKS5Address", true, DataSourceUpdateMode.OnPropertyChanged);
            sk5PortTextBox.SetIntegerValue(settings.SOCKS5Port);
            sk5ClearTextCheckBox.DataBindings.Add("Checked", settings, "SOCKS5AuthEnabled", true, DataSourceUpdateMode.OnPropertyChanged);
            sk5UsernameTextBox.DataBindings.Add("Text", settings, "SOCKS5UserName", true, DataSourceUpdateMode.OnPropertyChanged);
            sk5PasswordTextBox.DataBindings.Add("Text", settings, "SOCKS5Password", true, DataSourceUpdateMode.OnPropertyChanged);

            skEnabledCheckBox_CheckedChanged(null, null);

            ftpEnabledCheckBox.DataBindings.Add("Checked", settings, "FTPProxyEnabled", true, DataSourceUpdateMode.OnPropertyChanged);
            ftpAddressTextBox.DataBindings.Add("Text", settings, "FTPProxyAddress", true, DataSourceUpdateMode.OnPropertyChanged);
            ftpPortTextBox.SetIntegerValue(settings.FTPProxyPort);

            ftpEnabledCheckBox_CheckedChanged(null, null);

            lpdPortTextBox.SetIntegerValue(settings.LPDPort);

            // The drop-down holds name/value pairs, and SelectedValue is bound to the integer
            // KeepAliveMode. Value 0, "None", is the only choice that disables the interval field.
            kaModeComboBox.DataSource = new BindingList<KeyValuePair<string, int>> {
                new KeyValuePair<string, int>("None",       0),
                new KeyValuePair<string, int>("Time-Mark",  1),
                new KeyValuePair<string, int>("No-op",      2)
            };
            kaModeComboBox.DisplayMember = "Key";
            kaModeComboBox.ValueMember = "Value";
            kaModeComboBox.DataBindings.Add("SelectedValue", settings, "KeepAliveMode", true, DataSourceUpdateMode.OnPropertyChanged);

                // The designer limits this field to 0 through 1,000,000 seconds. Zero is allowed
                // here but rejected by validation when a keep-alive mode is active.
                kaIntervalNumUpDown.DataBindings.Add("Value", settings, "KeepAlivePeriod", true, DataSourceUpdateMode.OnPropertyChanged);

            kaModeComboBox_SelectedIndexChanged(null, null);

            tnEnabledCheckBox.CheckedChanged += new EventHandler(tnEnabledCheckBox_CheckedChanged);
            skEnabledCheckBox.CheckedChanged += new EventHandler(skEnabledCheckBox_CheckedChanged);
            sk4RadioButton.CheckedChanged += new EventHandler(sk4RadioButton_CheckedChanged);
            sk5ClearTextCheckBox.CheckedChanged += new EventHandler(sk5ClearTextCheckBox_CheckedChanged);
            ftpEnabledCheckBox.CheckedChanged += new EventHandler(ftpEnabledCheckBox_CheckedChanged);
            kaModeComboBox.SelectedIndexChanged += new EventHandler(kaModeComboBox_SelectedIndexChanged);

            return true;
        }

        /// <summary>
        /// Checks run in this order: Telnet, SOCKS (only the selected version), FTP, LPD (always),
        /// then keep-alive. The first failure shows the Advanced panel, warns, focuses the field
        /// and returns false before any port is written back. Ports and SOCKSType are stored only
        /// after every check passes.
        /// </summary>
        public bool TcpIpAdvancedValidateSettings() {
            if (tnEnabledCheckBox.Checked) {
                if (string.IsNullOrWhiteSpace(tnAddressTextBox.Text)) {
                    configTreeView.SelectedNode = configTreeView.Nodes["tcpipNode"].Nodes["tcpipAdvancedNode"];
                    MessageBox.Show("The Telnet Proxy Server Address must be specified.", "Invalid TCP/IP Advanced Setting", MessageBoxButtons.OK, MessageBoxIcon.Warning); 
                    tnAddressTextBox.SelectAll();
                    tnAddressTextBox.Focus();

                    return false;
                }

                // Value comes from the filtered port box. The designer caps most port boxes at
                // 65535, but this range check is applied to every port, including sk5PortTextBox,
                // which has no designer cap.
                if (tnPortTextBox.Value < 1 || tnPortTextBox.Value > 65535) {
                    configTreeView.SelectedNode = configTreeView.Nodes["tcpipNode"].Nodes["tcpipAdvancedNode"];
                    MessageBox.Show("The Telnet Proxy Port must be a value between 1 and 65535.", "Invalid TCP/IP Advanced Setting", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    tnPortTextBox.SelectAll();
                    tnPortTextBox.Focus();

                    return false;
                }
            }

            if (skEnabledCheckBox.Checked) {
                if (sk4RadioButton.Checked) {
                    if (string.IsNullOrWhiteSpace(sk4AddressTextBox.Text)) {
                        configTreeView.SelectedNode = configTreeView.Nodes["tcpipNode"].Nodes["tcpipAdvancedNode"];
                        MessageBox.Show("The SOCKS4 Proxy Server Address must be specified.", "Invalid TCP/IP Advanced Setting", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        sk4AddressTextBox.SelectAll();
                        sk4AddressTextBox.Focus();

                        return false;
                    }

                    if (sk4PortTextBox.Value < 1 || sk4PortTextBox.Value > 65535) {
                        configTreeView.SelectedNode = configTreeView.Nodes["tcpipNode"].Nodes["tcpipAdvancedNode"];
                        MessageBox.Show("The SOCKS4 Proxy Port must be a value between 1 and 65535.", "Invalid TCP/IP Advanced Setting", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        sk4PortTextBox.SelectAll();
                        sk4PortTextBox.Focus();

                        return false;
                    }
                } else {
                    if (string.IsNullOrWhiteSpace(sk5AddressTextBox.Text)) {
                        configTreeView.SelectedNode = configTreeView.Nodes["tcpipNode"].Nodes["tcpipAdvancedNode"];
                        MessageBox.Show("The SOCKS5 Proxy Server Address must be specified.", "Invalid TCP/IP Advanced Setting", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        sk5AddressTextBox.SelectAll();
                        sk5AddressTextBox.Focus();

                        return false;
                    }

                    if (sk5PortTextBox.Value < 1 || sk5PortTextBox.Value > 65535) {
                        configTreeView.SelectedNode = configTreeView.Nodes["tcpipNode"].Nodes["tcpipAdvancedNode"];
                        MessageBox.Show("The SOCKS5 Proxy Port must be a value between 1 and 65535.", "Invalid TCP/IP Advanced Setting", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        sk5PortTextBox.SelectAll();
                        sk5PortTextBox.Focus();

                        return false;
                    }
                }
            }

            if (ftpEnabledCheckBox.Checked) {
                if (string.IsNullOrWhiteSpace(ftpAddressTextBox.Text)) {
                    configTreeView.SelectedNode = configTreeView.Nodes["tcpipNode"].Nodes["tcpipAdvancedNode"];
                    MessageBox.Show("The FTP Proxy Server Address must be specified.", "Invalid TCP/IP Advanced Setting", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    ftpAddressTextBox.SelectAll();
                    ftpAddressTextBox.Focus();

                    return false;
                }

                if (ftpPortTextBox.Value < 1 || ftpPortTextBox.Value > 65535) {
                    configTreeView.SelectedNode = configTreeView.Nodes["tcpipNode"].Nodes["tcpipAdvancedNode"];
                    MessageBox.Show("The FTP Proxy Port must be a value between 1 and 65535.", "Invalid TCP/IP Advanced Setting", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    ftpPortTextBox.SelectAll();
                    ftpPortTextBox.Focus();

                    return false;
                }
            }

            if (lpdPortTextBox.Value < 1 || lpdPortTextBox.Value > 65535) {
                configTreeView.SelectedNode = configTreeView.Nodes["tcpipNode"].Nodes["tcpipAdvancedNode"];
                MessageBox.Show("The LPD Port must be a value between 1 and 65535.", "Invalid TCP/IP Advanced Setting", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                lpdPortTextBox.SelectAll();
                lpdPortTextBox.Focus();
                
                return false;
            }

            // SelectedValue is the integer from the bound pair list, so the cast is valid. For
            // example, Time-Mark (1) with an interval of 0 fails here.
            if ((int) kaModeComboBox.SelectedValue != 0 && kaIntervalNumUpDown.Value < 1) {
                configTreeView.SelectedNode = configTreeView.Nodes["tcpipNode"].Nodes["tcpipAdvancedNode"];
                MessageBox.Show("A non-zero Keep-Alive Interval value must be specified.", "Invalid TCP/IP Advanced Setting", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                kaIntervalNumUpDown.Focus();

                return false;
            }

            settings.TelnetProxyPort = tnPortTextBox.Value;

            // The enabled checkbox and the radio buttons are turned back into the single stored
            // number: 0 for off, otherwise 4 or 5.
            if (!skEnabledCheckBox.Checked) {
                settings.SOCKSType = 0;
            } else if (sk4RadioButton.Checked) {
                settings.SOCKSType = 4;
            } else {
                settings.SOCKSType = 5;
            }
            // Both SOCKS ports are stored whichever version is active. Only the active version's
            // port was range-checked above.
            settings.SOCKS4Port = sk4PortTextBox.Value;
            settings.SOCKS5Port = sk5PortTextBox.Value;

            settings.FTPProxyPort = ftpPortTextBox.Value;

            settings.LPDPort = lpdPortTextBox.Value;

            return true;
        }

        private void tnEnabledCheckBox_CheckedChanged(object sender, EventArgs e) {
            tnAddressLabel.Enabled = tnAddressTextBox.Enabled = tnPortLabel.Enabled = tnPortTextBox.Enabled = tnEnabledCheckBox.Checked;
        }

        /// <summary>
        /// Master switch for the SOCKS group. It then calls sk4RadioButton_CheckedChanged so the
        /// visibility of the version-specific fields, and the clear-text credential state, are
        /// refreshed too.
        /// </summary>
        private void skEnabledCheckBox_CheckedChanged(object sender, EventArgs e) {
            sk4RadioButton.Enabled = sk5RadioButton.Enabled = skAddressLabel.Enabled = skPortLabel.Enabled =
                sk4AddressTextBox.Enabled = sk4PortTextBox.Enabled = sk4UsernameLabel.Enabled = sk4UsernameTextBox.Enabled = 
                sk5AddressTextBox.Enabled = sk5PortTextBox.Enabled = sk5ClearTextCheckBox.Enabled = skEnabledCheckBox.Checked;
            sk4RadioButton_CheckedChanged(sender, e);
        }

        /// <summary>
        /// The SOCKS4 and SOCKS5 fields sit at the same positions in the designer, so this swaps
        /// which set is shown. Only SOCKS4's CheckedChanged is attached; since the two radio
        /// buttons share a container, checking one unchecks the other and this one handler covers
        /// both.
        /// </summary>
        private void sk4RadioButton_CheckedChanged(object sender, EventArgs e) {
            sk4UsernameLabel.Visible = sk4UsernameTextBox.Visible = sk4PortTextBox.Visible = sk4AddressTextBox.Visible = sk4RadioButton.Checked;
            sk5AddressTextBox.Visible = sk5PortTextBox.Visible = sk5ClearTextCheckBox.Visible = sk5UsernameLabel.Visible = sk5UsernameTextBox.Visible =
                sk5PasswordLabel.Visible = sk5PasswordTextBox.Visible = sk5RadioButton.Checked;
            sk5ClearTextCheckBox_CheckedChanged(sender, e);
        }

        /// <summary>
        /// SOCKS5 user name and password are editable only when SOCKS is enabled and clear-text
        /// authentication is ticked.
        /// </summary>
        private void sk5ClearTextCheckBox_CheckedChanged(object sender, EventArgs e) {
            sk5PasswordLabel.Enabled = sk5PasswordTextBox.Enabled = skEnabledCheckBox.Checked && sk5ClearTextCheckBox.Checked;
            sk5UsernameLabel.Enabled = sk5UsernameTextBox.Enabled = skEnabledCheckBox.Checked && sk5ClearTextCheckBox.Checked;
        }

        private void ftpEnabledCheckBox_CheckedChanged(object sender, EventArgs e) {
            ftpAddressLabel.Enabled = ftpAddressTextBox.Enabled = ftpPortLabel.Enabled = ftpPortTextBox.Enabled = ftpEnabledCheckBox.Checked;
        }

        /// <summary>
        /// Also runs once from TcpIpAdvancedPopulateSettings, after the data source is bound, so
        /// SelectedValue already holds an integer.
        /// </summary>
        private void kaModeComboBox_SelectedIndexChanged(object sender, EventArgs e) {
            kaIntervalLabel.Enabled = kaIntervalNumUpDown.Enabled = kaSecndsLabel.Enabled = ((int) kaModeComboBox.SelectedValue != 0);
        }
        #endregion

        #region emulConfigPanel event handling
        /// <summary>
        /// Takes the settings object as an untyped state argument. If emulation settings are still
        /// loading on getEmulSettingsThread, it shows a wait state and blocks the calling thread
        /// with Join until loading ends. The button text and Enabled state are restored only if
        /// loading succeeded; otherwise the button stays disabled with the loading text.
        /// </summary>
        private void WaitForSettings(object state) {
            SolrizaSettings settings = state as SolrizaSettings;

            if (settings != null 
                && !settings.EmulSettingsLoaded               
                && settings.getEmulSettingsThread != null 
                && settings.getEmulSettingsThread.ThreadState != ThreadState.Stopped) {
                
                this.Cursor = Cursors.WaitCursor;
                launchButton.Text = "Loading emulation configuration...";
                launchButton.Enabled = false;
                
                Cursor.Current = Cursors.WaitCursor;
                settings.getEmulSettingsThread.Join();

                if (settings.EmulSettingsLoaded) {
                    launchButton.Text = "SolriZa Emulation &Configurator";
                    launchButton.Enabled = true;
                    this.Cursor = Cursors.Default;
                }
            }
        }

        /// <summary>
        /// With nothing left to wait for, the result stays true. Otherwise a modal progress dialog
        /// runs a worker that joins the loader thread and marshals button updates to the UI thread
        /// through BeginInvoke. The result then comes from the worker's outcome: an error or a null
        /// Result gives false.
        /// </summary>
        public bool EmulConfigPopulateSettings() {
            bool result = true;

            if (settings != null
                && !settings.EmulSettingsLoaded
                && settings.getEmulSettingsThread != null
                && settings.getEmulSettingsThread.ThreadState != ThreadState.Stopped) {

                ProgressDialogBox loadDialog = new ProgressDialogBox("Loading emulation configuration...");
                loadDialog.DoWork += delegate (object workSender, DoWorkEventArgs workArgs) {
                    settings.getEmulSettingsThread.Join();

                    if (settings.EmulSettingsLoaded) {
                        this.BeginInvoke((MethodInvoker)delegate {
                            launchButton.Text = "SolriZa Emulation &Configurator";
                            launchButton.Enabled = true;
                            this.Cursor = Cursors.Default;
                        });
                    }
                };
                loadDialog.RunWorkerCompleted += delegate (object doneSender, RunWorkerCompletedEventArgs doneArgs) {
                    if (doneArgs.Error != null) {
                        result = false;
                    } else {
                        if (doneArgs.Result != null) {
                            result = (bool)doneArgs.Result;
                        } else {
                            result = false;
                        }
                    }
                };
                loadDialog.ShowDialog(null, null);
            }

            return result;
        }

        /// <summary>
        /// First makes sure emulation settings are loaded, waiting if needed. It then finds the
        /// configurator folder in the registry: the 32-bit view first, then the 64-bit view on
        /// 64-bit Windows. If no folder is found, it builds the path from another install location.
        /// A lookup exception is reported and the launch is abandoned.
        /// </summary>
        public void launchButton_Click(object sender, EventArgs e) {
            if (!settings.EmulSettingsLoaded) {
                EmulConfigPopulateSettings();
            }

            Microsoft.Win32.RegistryKey solrizaKey = null;
            String exePath = String.Empty;
            System.Diagnostics.Process process = null;

            try {
                if ((solrizaKey = Microsoft.Win32.RegistryKey.OpenBaseKey(Microsoft.Win32.RegistryHive.LocalMachine, Microsoft.Win32.RegistryView.Registry32).OpenSubKey(Properties.Resources.AdmSet1SubKey)) != null) {
                    exePath = (String) solrizaKey.GetValue(Properties.Resources.ExePath, string.Empty);
                } else if (Environment.Is64BitOperatingSystem) {
                    using (Microsoft.Win32.RegistryKey baseKey64 = Microsoft.Win32.RegistryKey.OpenBaseKey(Microsoft.Win32.RegistryHive.LocalMachine, Microsoft.Win32.RegistryView.Registry64)) {
                        if ((solrizaKey = baseKey64.OpenSubKey(Properties.Resources.AdmSet1SubKey)) != null) {
                            exePath = (String)solrizaKey.GetValue(Properties.Resources.ExePath, string.Empty);
                        }
                    }
                }

                // When neither key yields a folder and the fallback key is absent, exePath stays
                // empty. Process.Start then fails, and the second catch reports the error.
                if (string.IsNullOrWhiteSpace(exePath)) {
                    // try to determine path from the Manager install path
                    if ((solrizaKey = Microsoft.Win32.RegistryKey.OpenBaseKey(Microsoft.Win32.RegistryHive.LocalMachine, Microsoft.Win32.RegistryView.Registry32).OpenSubKey(@"SOFTWARE\telveNia\telveNia Manager")) != null) {
                        // If the Path value is missing, GetValue returns null and Path.Combine
                        // throws; the catch below reports that as "unable to locate".
                        exePath = System.IO.Path.Combine((string) solrizaKey.GetValue("Path"), "SolriZa", Properties.Resources.EmulExe);
                    }
                } else {
                    exePath = System.IO.Path.Combine(exePath, Properties.Resources.EmulExe);
                }
            } catch (Exception ex) {
                MessageBox.Show("Unable to locate SolriZa Emulation Configurator.\n" + ex.Message, "SolriZa Emulation Configurator Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            } finally {
                if (solrizaKey != null) {
                    solrizaKey.Close();
                }
            }

            try {
                // WaitForExit blocks this handler, and with it the dialog, until the configurator
                // process closes.
                if ((process = System.Diagnostics.Process.Start(exePath, " ADMIN /GROUP:'Client'")) != null) {
                    process.WaitForExit();
                }
            } catch (Exception ex) {
                MessageBox.Show("Error launching SolriZa Emulation Configurator.\n(\"" + exePath + "\")\n" + ex.Message, "SolriZa Emulation Configurator Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        #endregion

        #region sessionNamingPanel event handling
        /// <summary>
        /// Splits the stored format on '+': "3u+2c" becomes ["3u","2c"] and "AB+4c" becomes
        /// ["AB","4c"]. The handlers are attached before the radio button is set, and they rewrite
        /// both the format (through the bound formatTextBox) and the index type. So the split parts
        /// and savedIndexType are captured first, then used to restore the controls. Returns
        /// whether emulation settings were loaded when the call began.
        /// </summary>
        public bool SessionNamingPopulateSettings() {
            bool loaded = settings.EmulSettingsLoaded;
            string[] namingParts = settings.SessionNameFormat.Split(new char[] { '+' }, StringSplitOptions.RemoveEmptyEntries);
            Match part = null;
            string partType = string.Empty;
            int savedIndexType = settings.SessionNameIndexType;
            // The options group appears only for naming modes that come after Fixed in the enum
            // order.
            namingOptionsGroupBox.Visible = settings.SessionNameFactory > SessionNaming.Fixed;

            p1ComboBox.Items.AddRange(NamePartDropList);
            p2ComboBox.Items.AddRange(NamePartDropList);
            indexComboBox.Items.AddRange(IndexDropList);

            // formatTextBox is bound to SessionNameFormat with OnPropertyChanged. Every time
            // UpdateFormatString sets formatTextBox.Text, settings change immediately.
            formatTextBox.DataBindings.Add("Text", settings, "SessionNameFormat", true, DataSourceUpdateMode.OnPropertyChanged);
            dynamicIndexCheckBox.DataBindings.Add("Checked", settings, "SessionDynamicIndex", true, DataSourceUpdateMode.OnPropertyChanged);


            fixedNameRadioButton.CheckedChanged += SessionNamingRadioButton_CheckedChanged;
            idBasedRadioButton.CheckedChanged += SessionNamingRadioButton_CheckedChanged;
            threePartRadioButton.CheckedChanged += SessionNamingRadioButton_CheckedChanged;

            p1ComboBox.SelectedIndexChanged += p1ComboBox_SelectedIndexChanged;
            p2ComboBox.SelectedIndexChanged += p2ComboBox_SelectedIndexChanged;

            indexComboBox.SelectedIndexChanged += indexComboBox_SelectedIndexChanged;

            switch (settings.SessionNameFactory) { 
                case SessionNaming.Fixed:                
                    fixedNameRadioButton.Checked = true;
                    break;
                case SessionNaming.IdBased:
                    // Checking the radio button runs SessionNamingRadioButton_CheckedChanged,
                    // which may pick index 0. The lines below then replace that with the stored
                    // type; the count is ignored because ID-based formats are always 8u or 8c.
                    idBasedRadioButton.Checked = true;
                    if ((part = NamingPartRegEx.Match(namingParts[0])).Success) {
                        switch (partType = part.Groups["type"].Value) {
                            case USER_TYPE:
                            default:
                                p1ComboBox.SelectedIndex = 0;
                                break;
                            case COMP_TYPE:
                                p1ComboBox.SelectedIndex = 1;
                                break;
                        }
                    } else {
                        p1ComboBox.SelectedIndex = -1;
                    }
                    break;
                case SessionNaming.ThreePartRule:
                    threePartRadioButton.Checked = true;
                    // An empty stored format starts as custom text with an empty box. Validation
                    // then blocks saving until text is entered.
                    if (namingParts.Length < 1) {
                        p1ComboBox.SelectedIndex = 2; // <== CUSTOM_TEXT
                        p1TextBox.Text = string.Empty;
                    } else {
                        if ((part = NamingPartRegEx.Match(namingParts[0])).Success) {
                            switch (partType = part.Groups["type"].Value) {
                                case USER_TYPE:
                                default:
                                    p1ComboBox.SelectedIndex = 0;
                                    break;
                                case COMP_TYPE:
                                    p1ComboBox.SelectedIndex = 1;
                                    break;
                            }
                            // Setting the value raises p1UpDown_ValueChanged, which enforces the
                            // eight-character total and rebuilds the format.
                            p1UpDown.Value = decimal.Parse(part.Groups["count"].Value);
                        } else {
                            // A part with no digit is treated as custom text and shown as stored.
                            p1ComboBox.SelectedIndex = 2; // <== CUSTOM_TEXT
                            p1TextBox.Text = namingParts[0];
                        }

                        if (namingParts.Length > 1) {
                            if ((part = NamingPartRegEx.Match(namingParts[1])).Success) {
                                switch (partType = part.Groups["type"].Value) {
                                    case USER_TYPE:
                                    default:
                                        p2ComboBox.SelectedIndex = 0;
                                        break;
                                    case COMP_TYPE:
                                        p2ComboBox.SelectedIndex = 1;
                                        break;
                                }
                                p2UpDown.Value = decimal.Parse(part.Groups["count"].Value);
                            } else {
                                p2ComboBox.SelectedIndex = 2; // <== CUSTOM_TEXT
                                p2TextBox.Text = namingParts[1];
                            }
                        }
                    }
                    // Puts back the index type captured at the start; the handlers that ran above
                    // may have reset it to 0. This raises indexComboBox_SelectedIndexChanged,
                    // which writes the value to settings again.
                    indexComboBox.SelectedIndex = savedIndexType;
                    break;
            }

            return loaded;
        }

        /// <summary>
        /// Fixed mode clears the format, the index type and the dynamic flag. ID-based mode
        /// requires a source to be chosen. The three-part rule requires part 1 (count above 0, or
        /// non-blank text); part 2 is optional but must be valid if chosen. After passing, the
        /// format is rebuilt and written to the registry.
        /// </summary>
        public bool SessionNamingValidateSettings() {
            if (settings.SessionNameFactory == SessionNaming.Fixed) {
                settings.SessionNameFormat = string.Empty;
                settings.SessionNameIndexType = 0;
                settings.SessionDynamicIndex = false;
            }

            if (settings.SessionNameFactory == SessionNaming.IdBased) {
                if (p1ComboBox.SelectedIndex < 0) {
                    configTreeView.SelectedNode = configTreeView.Nodes["sessionNamingNode"];
                    MessageBox.Show("Identity-based Session Naming must be set to use User Name or Computer Name.", "Invalid Session Naming Setting", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    p1ComboBox.Focus();
                    return false;
                }
            } else if (settings.SessionNameFactory == SessionNaming.ThreePartRule) {
                if (p1ComboBox.SelectedIndex < 0) {
                    configTreeView.SelectedNode = configTreeView.Nodes["sessionNamingNode"];
                    MessageBox.Show("With the Three-Part rule, session naming requires at least the first part be specified.", "Invalid Session Naming Setting", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    p1ComboBox.Focus();
                    return false;
                }

                // Indices 0 and 1 are the identity sources, so a count is needed; up-downs keep
                // their default minimum of 0, so 0 is possible and is rejected here.
                if (p1ComboBox.SelectedIndex == 0 || p1ComboBox.SelectedIndex == 1) {
                    if (p1UpDown.Value < 1) {
                        configTreeView.SelectedNode = configTreeView.Nodes["sessionNamingNode"];
                        MessageBox.Show("With the Three-Part rule using identity info, the number of characters to use must be greater than zero.", "Invalid Session Naming Setting", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        p1UpDown.Focus();
                        return false;
                    }
                } else if (p1ComboBox.SelectedIndex == 2 && string.IsNullOrWhiteSpace(p1TextBox.Text)) {
                    configTreeView.SelectedNode = configTreeView.Nodes["sessionNamingNode"];
                    MessageBox.Show("With the Three-Part rule using custom text, the text cannot be empty.", "Invalid Session Naming Setting", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    p1TextBox.SelectAll();
                    p1TextBox.Focus();
                    return false;
                }

                // Part 2 with no selection (index -1) matches none of the branches and passes.
                if (p2ComboBox.SelectedIndex == 0 || p2ComboBox.SelectedIndex == 1) {
                    if (p2UpDown.Value < 1) {
                        configTreeView.SelectedNode = configTreeView.Nodes["sessionNamingNode"];
                        MessageBox.Show("With the Three-Part rule using identity info, the number of characters to use must be greater than zero.", "Invalid Session Naming Setting", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        p2UpDown.Focus();
                        return false;
                    }
                } else if (p2ComboBox.SelectedIndex == 2 && string.IsNullOrWhiteSpace(p2TextBox.Text)) {
                    configTreeView.SelectedNode = configTreeView.Nodes["sessionNamingNode"];
                    MessageBox.Show("With the Three-Part rule using custom text, the text cannot be empty", "Invalid Session Naming Setting", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    p2TextBox.SelectAll();
                    p2TextBox.Focus();
                    return false;
                }
            }

            UpdateFormatString();

            return true;
        }

        /// <summary>
        /// Under the three-part rule, builds the format and a preview. Part 1 as user name with
        /// count 3 and part 2 as custom "AB" give "3u+AB" and the sample "USE"+"AB"+"01" =
        /// "USEAB01"; with index type 1 the sample is "USEABD1". Other modes set SessionNameFormat
        /// directly. Every path ends by writing the session registry, so each naming change is
        /// saved there at once.
        /// </summary>
        private void UpdateFormatString() {
            if (settings.SessionNameFactory == SessionNaming.ThreePartRule) {
                switch (p1ComboBox.SelectedIndex) {
                    case 0:
                        // A count of 0 produces just "0" with no suffix; the preview code skips
                        // that value.
                        namePart1 = p1UpDown.Value.ToString() + (p1UpDown.Value > 0 ? USER_TYPE : "");
                        break;
                    case 1:
                        namePart1 = p1UpDown.Value.ToString() + (p1UpDown.Value > 0 ? COMP_TYPE : "");
                        break;
                    case 2:
                        namePart1 = p1TextBox.Text;
                        break;
                    default:
                        namePart1 = string.Empty;
                        break;
                }

                switch (p2ComboBox.SelectedIndex) {
                    case 0:
                        namePart2 = p2UpDown.Value.ToString("f0") + (p2UpDown.Value > 0 ? USER_TYPE : "");
                        break;
                    case 1:
                        namePart2 = p2UpDown.Value.ToString("f0") + (p2UpDown.Value > 0 ? COMP_TYPE : "");
                        break;
                    case 2:
                        namePart2 = p2TextBox.Text;
                        break;
                    default:
                        namePart2 = string.Empty;
                        break;
                }

                // The '+' separator is added only when part 2 has non-blank content.
                formatTextBox.Text = namePart1 + (!string.IsNullOrWhiteSpace(namePart2) ? ("+" + namePart2) : "");

                sampleTextBox.Text = string.Empty;
                if (namePart1.Length > 0 && namePart1.CompareTo("0") != 0) {
                    // A custom part 1 cannot start with a digit, because p1TextBox_KeyPress
                    // requires a letter first. A leading digit therefore always means an identity
                    // part. As "0" was excluded above, the suffix letter is always present at
                    // index 1.
                    if (Char.IsNumber(namePart1[0])) {
                        if (namePart1[1] == 'u') {
                            // The count is at most 8, the length of both placeholder words, so
                            // Substring stays in range.
                            sampleTextBox.Text += USERNAME.Substring(0, int.Parse(namePart1.Substring(0, 1)));
                        } else if (namePart1[1] == 'c') {
                            sampleTextBox.Text += COMPNAME.Substring(0, int.Parse(namePart1.Substring(0, 1)));
                        }
                    } else {
                        sampleTextBox.Text += namePart1;
                    }
                }
                if (namePart2.Length > 0 && namePart2.CompareTo("0") != 0) {
                    // Part 2 custom text may start with a digit, since p2TextBox_KeyPress has no
                    // first-letter rule. The combo selection is therefore checked as well as the
                    // leading character.
                    if (p2ComboBox.SelectedIndex != 2 && Char.IsNumber(namePart2[0])) {
                        if (namePart2[1] == 'u') {
                            sampleTextBox.Text += USERNAME.Substring(0, int.Parse(namePart2.Substring(0, 1)));
                        } else if (namePart2[1] == 'c') {
                            sampleTextBox.Text += COMPNAME.Substring(0, int.Parse(namePart2.Substring(0, 1)));
                        }
                    } else {
                        sampleTextBox.Text += namePart2;
                    }
                }
                // The index suffix is added only when some name text was produced, so an empty
                // preview stays empty.
                if (!string.IsNullOrWhiteSpace(sampleTextBox.Text)) {
                    if (settings.SessionNameIndexType == 1) {
                        sampleTextBox.Text += "D1";
                    } else {
                        sampleTextBox.Text += "01";
                    }
                }
            } else {
                if (settings.SessionNameFactory == SessionNaming.IdBased) {
                    switch (p1ComboBox.SelectedIndex) {
                        case 0:
                            // ID-based naming always uses eight characters of the chosen identity.
                            settings.SessionNameFormat = "8u";
                            break;
                        case 1:
                            settings.SessionNameFormat = "8c";
                            break;
                        default:
                            settings.SessionNameFormat = string.Empty;
                            break;
                    }

                } else {
                    settings.SessionNameFormat = string.Empty;
                }
            }

            settings.UpdateSessionRegistry();
        }

        /// <summary>
        /// Fires for the button being unchecked as well as the one being checked; only the checked
        /// one carries on. The part-2, sub-panel, index and format rows are shown only for the
        /// three-part rule, so ID-based mode shows only the part-1 drop-down.
        /// </summary>
        private void SessionNamingRadioButton_CheckedChanged(object sender, EventArgs e) {
            RadioButton button = sender as RadioButton;
            if (button == null || !button.Checked) {
                return;
            }

            settings.SessionNameFactory = (SessionNaming)button.Tag;

            namingOptionsGroupBox.Visible = settings.SessionNameFactory > SessionNaming.Fixed;

            nameP2Panel.Visible =
            nameP1SubPanel.Visible =
            nameIndexPanel.Visible =
            nameFormatPanel.Visible = (settings.SessionNameFactory == SessionNaming.ThreePartRule);

            switch (settings.SessionNameFactory) { 
                case SessionNaming.IdBased:
                    namingOptionsGroupBox.Text = "ID-based Naming Options";
                    p1Label.Text = "Use:";
                    // Custom text is not allowed for ID-based naming. If it was selected, removing
                    // it leaves no selection, and the check below falls back to index 0.
                    if (p1ComboBox.Items.Contains(CUSTOM_TEXT)) {
                        p1ComboBox.Items.Remove(CUSTOM_TEXT);
                    }
                    if (p1ComboBox.SelectedIndex < 0) {
                        p1ComboBox.SelectedIndex = 0;
                    }
                    break;
                case SessionNaming.ThreePartRule:
                    namingOptionsGroupBox.Text = "Three-part Rule Naming Options";
                    p1Label.Text = "Part 1:";
                    if (!p1ComboBox.Items.Contains(CUSTOM_TEXT)) {
                        p1ComboBox.Items.Add(CUSTOM_TEXT);
                    }
                    if (p1ComboBox.SelectedIndex < 0) {
                        p1ComboBox.SelectedIndex = 0;
                    }
                    // Direct calls refresh which count or text controls are visible for the
                    // current selections, and rebuild the format.
                    p1ComboBox_SelectedIndexChanged(null, null);
                    p2ComboBox_SelectedIndexChanged(null, null);

                    if (indexComboBox.SelectedIndex < 0) {
                        indexComboBox.SelectedIndex = 0;
                    }
                    indexComboBox_SelectedIndexChanged(null, null);

                    break;
                case SessionNaming.Fixed:
                default:
                    break;
            }

            settings.UpdateSessionRegistry();
        }

        /// <summary>
        /// Only rebuilds the format string from the current control state.
        /// </summary>
        private void idBasedComboBox_SelectedIndexChanged(object sender, EventArgs e) {
            UpdateFormatString();
        }

        /// <summary>
        /// Under the three-part rule, shows the count controls for an identity source and the text
        /// controls for custom text. Both parts may not use the same source: choosing user name
        /// here when part 2 already uses it clears part 2. That raises
        /// p2ComboBox_SelectedIndexChanged, which hides part 2's controls and rebuilds the format.
        /// </summary>
        private void p1ComboBox_SelectedIndexChanged(object sender, EventArgs e) {
            if (settings.SessionNameFactory == SessionNaming.ThreePartRule) {
                switch(p1ComboBox.SelectedIndex) {
                    case 0:
                    case 1:
                        p1CharactersLabel.Visible = p1UpDown.Visible = true;
                        p1TextLabel.Visible = p1TextBox.Visible = false;
                        break;
                    case 2:
                        p1CharactersLabel.Visible = p1UpDown.Visible = false;
                        p1TextLabel.Visible = p1TextBox.Visible = true;
                        break;
                    default:
                        p1CharactersLabel.Visible = p1UpDown.Visible = false;
                        p1TextLabel.Visible = p1TextBox.Visible = false;
                        break;
                }

                if (p2ComboBox.SelectedIndex != -1 && p2ComboBox.SelectedIndex == p1ComboBox.SelectedIndex) {
                    p2ComboBox.SelectedIndex = -1;
                }
            }

            UpdateFormatString();
        }

        /// <summary>
        /// Mirror of the part-1 handler; a clash clears part 1 instead.
        /// </summary>
        private void p2ComboBox_SelectedIndexChanged(object sender, EventArgs e) {
            if (settings.SessionNameFactory == SessionNaming.ThreePartRule) {
                switch (p2ComboBox.SelectedIndex) {
                    case 0:
                    case 1:
                        p2CharactersLabel.Visible = p2UpDown.Visible = true;
                        p2TextLabel.Visible = p2TextBox.Visible = false;
                        break;
                    case 2:
                        p2CharactersLabel.Visible = p2UpDown.Visible = false;
                        p2TextLabel.Visible = p2TextBox.Visible = true;
                        break;
                    default:
                        p2CharactersLabel.Visible = p2UpDown.Visible = false;
                        p2TextLabel.Visible = p2TextBox.Visible = false;
                        break;
                }

                if (p1ComboBox.SelectedIndex != -1 && p1ComboBox.SelectedIndex == p2ComboBox.SelectedIndex) {
                    p1ComboBox.SelectedIndex = -1;
                }
            }
            UpdateFormatString();
        }

        /// <summary>
        /// Keeps part 1 plus part 2 at eight characters or fewer by taking one from the other part.
        /// The handlers cascade: with p2 = 3, typing p1 = 8 sets p2 to 2, whose handler sets p1 to
        /// 7, whose handler sets p2 to 1, ending at 7 + 1. The sums use the up-down values and text
        /// lengths whatever the drop-downs currently select.
        /// </summary>
        private void p1UpDown_ValueChanged(object sender, EventArgs e) {
            if (p1UpDown.Value + p2UpDown.Value > 8) {
                p2UpDown.Value -= 1;
            }
            // Trimming the last character of part 2's text raises p2TextBox_TextChanged, which
            // repeats the same limit check from the other side.
            if (p2TextBox.TextLength > 0 && p1UpDown.Value + p2TextBox.TextLength > 8) {
                p2TextBox.Text = p2TextBox.Text.Remove(p2TextBox.TextLength - 1);
            }

            UpdateFormatString();
        }

        /// <summary>
        /// The first character must be a letter. After that, letters, digits and underscores are
        /// allowed. Control keys such as Backspace always pass. The test looks at the current
        /// length, not the caret position, and CharacterCasing makes the text upper case.
        /// </summary>
        private void p1TextBox_KeyPress(object sender, KeyPressEventArgs e) {
            if ((sender as TextBox).Text.Length < 1) {
                if (!Char.IsControl(e.KeyChar) && !Char.IsLetter(e.KeyChar)) {
                    e.Handled = true;
                }
            } else {
                if (!Char.IsControl(e.KeyChar) && !Char.IsLetterOrDigit(e.KeyChar)) {
                    if (!e.KeyChar.Equals('_')) {
                        e.Handled = true;
                    }
                }
            }
        }

        /// <summary>
        /// Same eight-character limit as p1UpDown_ValueChanged, using part 1's text length in place
        /// of its count.
        /// </summary>
        private void p1TextBox_TextChanged(object sender, EventArgs e) {
            if (p1TextBox.TextLength + p2UpDown.Value > 8) {
                p2UpDown.Value -= 1;
            }
            if (p2TextBox.TextLength > 0 && p1TextBox.TextLength + p2TextBox.TextLength > 8) {
                p2TextBox.Text = p2TextBox.Text.Remove(p2TextBox.TextLength - 1);
            }

            UpdateFormatString();
        }

        /// <summary>
        /// Mirror of p1UpDown_ValueChanged; part 1 gives way when the total exceeds eight.
        /// </summary>
        private void p2UpDown_ValueChanged(object sender, EventArgs e) {
            if (p2UpDown.Value + p1UpDown.Value > 8) {
                p1UpDown.Value -= 1;
            }
            if (p1TextBox.TextLength > 0 && p2UpDown.Value + p1TextBox.TextLength > 8) {
                p1TextBox.Text = p1TextBox.Text.Remove(p1TextBox.TextLength - 1);
            }

            UpdateFormatString();
        }

        /// <summary>
        /// Like p1TextBox_KeyPress, but without the first-letter rule.
        /// </summary>
        private void p2TextBox_KeyPress(object sender, KeyPressEventArgs e) {
            if (!Char.IsControl(e.KeyChar) && !Char.IsLetterOrDigit(e.KeyChar)) {
                if (!e.KeyChar.Equals('_')) {
                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// Mirror of p1TextBox_TextChanged; part 1's count or text is reduced.
        /// </summary>
        private void p2TextBox_TextChanged(object sender, EventArgs e) {
            if (p2TextBox.TextLength + p1UpDown.Value > 8) {
                p1UpDown.Value -= 1;
            }
            if (p2TextBox.TextLength > 0 && p2TextBox.TextLength + p1TextBox.TextLength > 8) {
                p1TextBox.Text = p1TextBox.Text.Remove(p1TextBox.TextLength - 1);
            }

            UpdateFormatString();
        }

        /// <summary>
        /// No selection (-1) is stored as type 0, the double-digit index.
        /// </summary>
        private void indexComboBox_SelectedIndexChanged(object sender, EventArgs e) {
            settings.SessionNameIndexType = indexComboBox.SelectedIndex > -1 ? indexComboBox.SelectedIndex : 0;
            UpdateFormatString();
        }
        #endregion

        #region policiesPanel event handling
        /// <summary>
        /// Walks to the leaves and copies each checked leaf into the tri-state view. Parent nodes
        /// are not set here.
        /// </summary>
        private void SetTreeNodeState(TreeNode node) {
            if (node.Nodes.Count > 0) {
                foreach (TreeNode child in node.Nodes) {
                    SetTreeNodeState(child);
                }
            } else if (node.Checked) {
                policyTreeView.SetChecked(node, TriStateTreeView.CheckState.Checked);
            }
        }

        /// <summary>
        /// The reverse of SetTreeNodeState, covering every level. Any tri-state value other than
        /// Unchecked is stored as checked, so a parent with only some children checked is saved as
        /// checked.
        /// </summary>
        private void CommitTreeNodeState(TreeNode node) {
            node.Checked = policyTreeView.GetChecked(node) != TriStateTreeView.CheckState.Unchecked;
            foreach (TreeNode child in node.Nodes) {
                CommitTreeNodeState(child);
            }
        }

        /// <summary>
        /// The TreeNode objects from settings.PolicyTree are placed directly in the view, after
        /// clearing out the previous ones. Restore Defaults depends on this clear step to reload
        /// the tree.
        /// </summary>
        public bool PoliciesPopulateSettings() {
            policyTreeView.Nodes.Clear();
            policyTreeView.Nodes.AddRange(settings.PolicyTree);

            foreach (TreeNode node in policyTreeView.Nodes) {
                SetTreeNodeState(node);
            }

            return true;
        }

        /// <summary>
        /// Copies the view's states onto the nodes, then stores the top-level nodes back into
        /// settings. This step never fails, so it is always the last one Apply runs.
        /// </summary>
        public bool PoliciesValidateSettings() {
            TreeNode[] nodes;

            foreach (TreeNode node in policyTreeView.Nodes) {
                CommitTreeNodeState(node);
            }

            nodes = new TreeNode[policyTreeView.Nodes.Count];
            policyTreeView.Nodes.CopyTo(nodes, 0);

            settings.PolicyTree = nodes;

            return true;
        }

        /// <summary>
        /// The tree shares one form tooltip, whose text is switched to the node under the mouse. It
        /// is only reassigned when the text differs, and cleared over blank nodes or empty space.
        /// </summary>
        private void policyTreeView_MouseMove(object sender, MouseEventArgs e) {
            TreeNode node = policyTreeView.GetNodeAt(e.X, e.Y);
            if (node != null) {
                // for tooltip on scrollbar
                if (!string.IsNullOrWhiteSpace(node.ToolTipText)) {
                    if (node.ToolTipText != toolTip.GetToolTip(policyTreeView)) {
                        toolTip.SetToolTip(policyTreeView, node.ToolTipText);
                    }
                } else {
                    toolTip.SetToolTip(policyTreeView, string.Empty);
                }
            } else {
                toolTip.SetToolTip(policyTreeView, string.Empty);
            }
        }

        /// <summary>
        /// The tree is reloaded only when GetDefaultPolicies reports success.
        /// </summary>
        private void restoreDefaultsButton_Click(object sender, EventArgs e) {
            if (settings.GetDefaultPolicies()) {
                PoliciesPopulateSettings();
            }
        }
        #endregion

        /// <summary>
        /// The designer leaves the policies panel selected, so selecting the Basic node here,
        /// through configTreeView_AfterSelect, makes it the first panel shown. The emulation panel
        /// is not loaded here; launchButton_Click loads it when needed.
        /// </summary>
        private void ClientConfigForm_Load(object sender, EventArgs e) {
            configTreeView.Nodes["tcpipNode"].Expand();

            configTreeView.SelectedNode = configTreeView.Nodes.Find("tcpipBasicNode", true).First();

            TcpIpBasicPopulateSettings();
            TcpIpAdvancedPopulateSettings();
            SessionNamingPopulateSettings();
            PoliciesPopulateSettings();
        }

        /// <summary>
        /// Node Tags hold panel names used as keys into panelManager.Panels. A TCP/IP child copies
        /// its Tag onto the parent, so clicking TCP/IP again reopens whichever sub-panel was last
        /// viewed.
        /// </summary>
        private void configTreeView_AfterSelect(object sender, TreeViewEventArgs e) {
            if (e.Node.Parent == configTreeView.Nodes["tcpipNode"]) {
                e.Node.Parent.Tag = e.Node.Tag;
            }

            panelManager.SelectedPanel = (ManagedPanel)panelManager.Panels[(string)e.Node.Tag];
        }


        private void applyButton_Click(object sender, EventArgs e) {
            // The && chain stops at the first failing panel, so later panels are neither checked
            // nor written back. Values written by earlier panels stay in settings even when a
            // later check fails.
            if (!(TcpIpBasicValidateSettings() && TcpIpAdvancedValidateSettings() && SessionNamingValidateSettings() && PoliciesValidateSettings())) {
                Valid = false;
                return;
            }

            Valid = true;
            
            Cursor.Current = Cursors.WaitCursor;
            settings.SaveSettings();
            Saved = true;
            Cursor.Current = Cursors.Default;
        }

        private void okButton_Click(object sender, EventArgs e) {
            // Runs the full Apply path, then closes with OK only if validation passed; a failure
            // leaves the dialog open on the panel that failed.
            applyButton_Click(sender, e);

            if (Valid) {
                this.DialogResult = DialogResult.OK;
                this.Close();
            }
        }
    }
}
