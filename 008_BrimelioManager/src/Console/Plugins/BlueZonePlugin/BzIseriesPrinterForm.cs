/*
 * Edits an iSeries printer session's connection and emulation settings in a two-tab dialog and
 * keeps a list of recent host addresses in the registry. On Load, the form opens its registry key,
 * fills the host combo from the hosts subkey and copies every field of _settings into the
 * controls. Apply runs ValidateFields, copies the controls back into _settings and writes up to
 * ten host entries to the registry. OK runs Apply and closes with DialogResult.OK only when the
 * validation flag it leaves is true. Cancel closes through the designer-set DialogResult.Cancel,
 * leaving _settings as Load found it.
 */
using System;
using System.Collections;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using Microsoft.Win32;
using Brimelio.Manager.Plugins.BlueZonePlugin.Console;
using Brimelio.Manager.Plugins.BlueZonePlugin.Properties;


namespace Brimelio.Manager.Plugins.BlueZonePlugin
{
    /// <summary>
    /// Settings dialog whose fields round-trip through a BzIPrinterSettings object: Load reads it,
    /// Apply writes it, and the Settings property exposes it to the caller after the dialog
    /// returns.
    /// </summary>
    public class BzIseriesPrinterForm : Form
    {
        /// <summary>
        /// Plugin installation key opened in Load and reused by Apply to write host entries; it
        /// stays null if opening it failed.
        /// </summary>
        RegistryKey _rKey;
        BzIPrinterSettings _settings = new BzIPrinterSettings();
        /// <summary>
        /// Result of the last ValidateFields run, which okButton_Click reads after calling Apply to
        /// decide whether to close.
        /// </summary>
        bool _bValidated = false;
        // Retry interval values (in seconds), matching the retry interval combo items.
        ArrayList RetryIntervals = new ArrayList(new int[] { 1, 15, 30, 45, 60, 900, 1800, 2700, 3600 });

        /// <summary>
        /// InitializeComponent must run before any control is touched; the default _settings gives
        /// Load a fresh object to read from.
        /// </summary>
        public BzIseriesPrinterForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Chains to the parameterless constructor so the controls exist, then replaces the default
        /// settings object with the caller's.
        /// </summary>
        public BzIseriesPrinterForm(BzIPrinterSettings settings)
            : this()
        {
            _settings = settings;
        }

        public BzIPrinterSettings Settings
        {
            get { return _settings; }
            set { _settings = value; }
        }


        #region Private Methods

        /// <summary>
        /// Checks fields in a fixed order and stops at the first failure, showing a message,
        /// switching to the tab that holds the field and selecting and focusing it. The flag is
        /// cleared first so a failed run never leaves an earlier success in place.
        /// </summary>
        bool ValidateFields()
        {
            _bValidated = false;

            // Validate the Host Address.
            if (string.IsNullOrEmpty(hostAddressComboBox.Text))
            {
                MessageBox.Show(this, "Please specify a host address before proceeding.", "Empty Host Address",
                    MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                tabControl.SelectedTab = connectionTabPage;
                hostAddressComboBox.SelectAll();
                hostAddressComboBox.Focus();
                return false;
            }
            // Make sure the host address is in the combo's item list.
            if (!hostAddressComboBox.Items.Contains(hostAddressComboBox.Text))
            {
                // Inserting at index 0 puts the newest typed host first, so Apply's write of the
                // first ten items keeps it.
                hostAddressComboBox.Items.Insert(0, hostAddressComboBox.Text);
            }

            // Validate the Connection Name.
            if (string.IsNullOrEmpty(connNameTextBox.Text))
            {
                if (string.IsNullOrEmpty(hostAddressComboBox.Text))
                {
                    MessageBox.Show(this, "Please specify a connection name before proceeding.", "Empty Connection Name",
                        MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    tabControl.SelectedTab = connectionTabPage;
                    connNameTextBox.SelectAll();
                    connNameTextBox.Focus();
                    return false;
                }
                // An empty connection name takes the host address, so host "as400a" with a blank
                // name saves the name "as400a".
                connNameTextBox.Text = hostAddressComboBox.Text;
            }

            // Validate the TCP Port.
            if (string.IsNullOrEmpty(tcpPortTextBox.Text))
            {
                MessageBox.Show(this, "Please specify a TCP port before proceeding.", "Empty TCP Port",
                    MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                tabControl.SelectedTab = connectionTabPage;
                tcpPortTextBox.SelectAll();
                tcpPortTextBox.Focus();
                return false;
            }

            // Validate the Backup Host text.
            if (string.IsNullOrEmpty(backupHostComboBox.Text))
            {
                MessageBox.Show(this, "Please specify a backup host before proceeding.", "Empty Backup Host",
                    MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                tabControl.SelectedTab = connectionTabPage;
                backupHostComboBox.SelectAll();
                backupHostComboBox.Focus();
                return false;
            }

            // Validate the Connection Timer Text.
            if (string.IsNullOrEmpty(connTimerTextBox.Text))
            {
                MessageBox.Show(this, "Please specify a connection timer value before proceeding.", 
                    "Empty Connection Timer",
                    MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                tabControl.SelectedTab = connectionTabPage;
                connTimerTextBox.SelectAll();
                connTimerTextBox.Focus();
                return false;
            }

            // Validate the Default Terminal fields.
            if (customTerminalCheckBox.Checked && string.IsNullOrEmpty(terminalTypeTextBox.Text))
            {
                MessageBox.Show(this, 
                    "In order to specify a custom device, the 'Type' field must bespecified",
                    "Empty Type Field", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                tabControl.SelectedTab = emulationTabPage;
                terminalTypeTextBox.SelectAll();
                terminalTypeTextBox.Focus();
                return false;
            }
            if (customTerminalCheckBox.Checked && string.IsNullOrEmpty(terminalModelTextBox.Text))
            {
                MessageBox.Show(this, 
                    "In order to specify a custom device, the 'Model' field must bespecified",
                    "Empty Model Field", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                tabControl.SelectedTab = emulationTabPage;
                terminalModelTextBox.SelectAll();
                terminalModelTextBox.Focus();
                return false;
            }

            // The assignment records success in the flag and returns true in one step.
            return (_bValidated = true);
        }

        #endregion


        #region Event Handlers

        // Form.Load
        private void BzIseriesPrinterForm_Load(object sender, EventArgs e)
        {
            // Loads the host list, fills the controls from _settings, then reloads the host list
            // before focusing the connection name.
            RegistryKey hostsKey = null;
            string mru = "";
            string[] valueNames = null;

            // Get the host MRU list for the combo from the registry.
            try
            {
                // CreateSubKey opens the key or creates it under HKEY_LOCAL_MACHINE. If this
                // throws, _rKey stays null, the next block's call throws in turn and its empty
                // catch leaves the host list empty.
                _rKey = Registry.LocalMachine.CreateSubKey(Resources.PluginInstallationKey);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Exception occurred loading registry data. (" + ex.Message + ")", "BlueZone Plugin Error");
            }
            try
            {
                hostsKey = _rKey.CreateSubKey(Resources.HostsSubkey);
                hostAddressComboBox.Items.Clear();
                if (hostsKey.ValueCount > 0)
                {
                    valueNames = hostsKey.GetValueNames();
                    foreach (string value in valueNames)
                    {
                        // Only add entries that match the MRU prefix.
                        if (value.StartsWith(Resources.MruPrefix))
                        {
                            // The cast requires string data; a value of another kind throws and
                            // the empty catch stops the load at that point, keeping the items
                            // already added.
                            if (!string.IsNullOrEmpty(mru = (string)hostsKey.GetValue(value)))
                            {
                                hostAddressComboBox.Items.Add(mru);
                            }
                        }
                    }
                }
            }
            catch { }

            // Shows the saved host even when it is not among the registry entries, adding it so
            // autocomplete can offer it.
            hostAddressComboBox.Text = _settings.HostAddress;
            if (!string.IsNullOrEmpty(_settings.HostAddress) && !hostAddressComboBox.Items.Contains(_settings.HostAddress))
            {
                hostAddressComboBox.Items.Add(_settings.HostAddress);
            }
            // SuggestAppend with ListItems completes typed text only from entries already in the
            // combo.
            hostAddressComboBox.AutoCompleteMode = AutoCompleteMode.SuggestAppend;
            hostAddressComboBox.AutoCompleteSource = AutoCompleteSource.ListItems;

            // Fill the combo with the available sessions.
            associateSessionComboBox.Items.Clear();
            // Fills 99 items, "S1" to "S99", so the session index stored in settings runs 0 to 98.
            for (int i = 1; i < 100; i++)
            {
                associateSessionComboBox.Items.Add("S" + i.ToString());
            }

            connNameTextBox.Text = _settings.ConnectionName;
            luNameTextBox.Text = _settings.LuName;
            tcpPortTextBox.Text = _settings.TcpPort.ToString();
            backupHostComboBox.Text = _settings.BackupConnectionName;
            associatePrinterCheckBox.Checked = _settings.AssociatePrinter;
            // Setting Checked raises CheckedChanged only when the value changes, so the handler is
            // called directly to sync the enabled states when the saved value matches the current
            // one.
            associatePrinterCheckBox_CheckedChanged(associatePrinterCheckBox, null);
            // The SelectedIndex setters here throw for values outside -1 to the last index, so the
            // stored indexes must fit the combos: 0 to 98 for sessions, 0 to 100 for retries, 0 to
            // 1 for model type.
            associateSessionComboBox.SelectedIndex = _settings.AssociateSessionIndex;
            connTimerTextBox.Text = _settings.ConnectionTimer.ToString();
            bypassFirewallCheckBox.Checked = _settings.BypassFirewall;
            autoConnectCheckBox.Checked = _settings.AutoConnect;
            autoReconnectCheckBox.Checked = _settings.AutoReconnect;
            connectRetryCheckBox.Checked = _settings.ConnectRetry;
            // The index doubles as the retry count: index 3 shows "3", and index 0 is the
            // "Unlimited" item.
            maxRetriesComboBox.SelectedIndex = _settings.MaxRetries;
            // Maps seconds to a combo index: a stored 900 is found at index 5, "15 mins". A value
            // not in the list gives -1, which leaves no item selected.
            retryIntervalComboBox.SelectedIndex = RetryIntervals.IndexOf(_settings.RetryInterval);
            modelTypeComboBox.SelectedIndex = _settings.DefaultModelType;
            // No direct handler call is needed here because the designer defaults already match
            // the unchecked state, and checking it raises CheckedChanged.
            customTerminalCheckBox.Checked = _settings.CustomTerminal;
            terminalTypeTextBox.Text = _settings.TerminalType;
            terminalModelTextBox.Text = _settings.TerminalModel;
            hostCodePageCheckBox.Checked = _settings.HostCodePage;
            unbindEojCheckBox.Checked = _settings.UnbindEoj;
            ignoreTransparentDataCheckBox.Checked = _settings.IgnoreTransparentData;
            processHorizontalTabCheckBox.Checked = _settings.ProcessHorizontalTabs;
            desktopShortcutCheckBox.Checked = _settings.CreateDesktopShortcut;

            // Get the host MRU list for the combo from the registry.
            try
            {
                // Rebuilds the host list from the same subkey, this time taking every non-empty
                // value regardless of its name, and replaces the list built above.
                hostsKey = _rKey.CreateSubKey(Resources.HostsSubkey);
                hostAddressComboBox.Items.Clear();
                if (hostsKey.ValueCount > 0)
                {
                    valueNames = hostsKey.GetValueNames();
                    foreach (string value in valueNames)
                    {
                        if (!string.IsNullOrEmpty(mru = (string)hostsKey.GetValue(value)))
                        {
                            hostAddressComboBox.Items.Add(mru);
                        }
                    }
                }
            }
            catch { }

            if (!string.IsNullOrEmpty(_settings.HostAddress) && !hostAddressComboBox.Items.Contains(_settings.HostAddress))
            {
                hostAddressComboBox.Items.Add(_settings.HostAddress);
            }
            hostAddressComboBox.AutoCompleteMode = AutoCompleteMode.SuggestAppend;
            hostAddressComboBox.AutoCompleteSource = AutoCompleteSource.ListItems;

            // Ends on the Connection tab with the connection name selected, which is the first
            // field a user edits.
            tabControl.SelectedTab = connectionTabPage;
            connNameTextBox.SelectAll();
            connNameTextBox.Focus();
        }

        // associatePrinterCheckBox.CheckedChanged
        private void associatePrinterCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            // Disable LU Name if associating with a session, vice versa.
            associateSessionComboBox.Enabled = associatePrinterCheckBox.Checked;
            deviceNameLabel.Enabled = !associatePrinterCheckBox.Checked;
            luNameTextBox.Enabled = !associatePrinterCheckBox.Checked;
            autoDeviceNameButton.Enabled = !associatePrinterCheckBox.Checked;
        }

        // applyButton.Click
        private void applyButton_Click(object sender, EventArgs e)
        {
            // A failed validation leaves _settings unchanged and the dialog open on the offending
            // field.
            if (!ValidateFields())
            {
                return;
            }

            _settings.ConnectionName = connNameTextBox.Text;
            _settings.HostAddress = hostAddressComboBox.Text;
            _settings.LuName = luNameTextBox.Text;
            _settings.TcpPort = (short)tcpPortTextBox.IntValue;
            _settings.BackupConnectionName = backupHostComboBox.Text;
            _settings.AssociatePrinter = associatePrinterCheckBox.Checked;
            _settings.AssociateSessionIndex = associateSessionComboBox.SelectedIndex;
            _settings.ConnectionTimer = connTimerTextBox.IntValue;
            _settings.BypassFirewall = bypassFirewallCheckBox.Checked;
            _settings.AutoConnect = autoConnectCheckBox.Checked;
            _settings.AutoReconnect = autoReconnectCheckBox.Checked;
            _settings.ConnectRetry = connectRetryCheckBox.Checked;
            _settings.MaxRetries = (short)maxRetriesComboBox.SelectedIndex;
            // With nothing selected, the previous RetryInterval is kept.
            if (retryIntervalComboBox.SelectedIndex >= 0)
            {
                // Index 6 reads 1800 from the table, shown as "30 mins".
                _settings.RetryInterval = (int)RetryIntervals[retryIntervalComboBox.SelectedIndex];
            }
            _settings.DefaultModelType = (byte)modelTypeComboBox.SelectedIndex;
            _settings.CustomTerminal = customTerminalCheckBox.Checked;
            _settings.TerminalType = terminalTypeTextBox.Text;
            _settings.TerminalModel = terminalModelTextBox.Text;
            _settings.HostCodePage = hostCodePageCheckBox.Checked;
            _settings.UnbindEoj = unbindEojCheckBox.Checked;
            _settings.IgnoreTransparentData = ignoreTransparentDataCheckBox.Checked;
            _settings.ProcessHorizontalTabs = processHorizontalTabCheckBox.Checked;
            _settings.CreateDesktopShortcut = desktopShortcutCheckBox.Checked;

            // Write host MRU values to the registry.
            try
            {
                // Writes names prefix+0 through prefix+9 from the first ten combo items in order.
                // If the list holds fewer items, the first missing index throws and the empty
                // catch ends the loop, leaving the values already written.
                RegistryKey hostsKey = _rKey.CreateSubKey(Resources.HostsSubkey);
                for (int i = 0; i < 10; i++)
                {
                    hostsKey.SetValue(Resources.MruPrefix + i, 
                        hostAddressComboBox.Items[i], RegistryValueKind.String);
                }
            }
            catch { }

        }

        // okButton.Click
        private void okButton_Click(object sender, EventArgs e)
        {
            // Runs the whole Apply path with null arguments, which that handler never reads, then
            // checks the flag it set to decide whether to close.
            applyButton_Click(null, null);
            if (_bValidated)
            {
                // Setting DialogResult before Close makes ShowDialog return OK to the caller.
                DialogResult = DialogResult.OK;
                Close();
            }
        }

        // Numeric TextBox.Enter
        private void TextBox_Enter(object sender, EventArgs e)
        {
            // Wired to the Enter events of the port and timer boxes, so tabbing into either
            // selects its whole contents for overwriting.
            TextBox tb = sender as TextBox;
            tb.SelectAll();
        }

        // autoDeviceNameButton.Click
        private void autoDeviceNameButton_Click(object sender, EventArgs e)
        {
            // The current device name seeds the template and is replaced only when the dialog
            // returns OK, so Cancel keeps the old text.
            AutoDeviceNameForm adnForm = new AutoDeviceNameForm();
            adnForm.DeviceNameTemplate = luNameTextBox.Text;
            if(DialogResult.OK == adnForm.ShowDialog())
            {
                luNameTextBox.Text = adnForm.DeviceNameTemplate;
            }
        }

        // customTerminalCheckBox.CheckedChanged
        private void customTerminalCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            // Switches between the stock model combo and the custom type and model fields, so only
            // one way of choosing a device is enabled at a time.
            ibmTerminalLabel.Enabled = !customTerminalCheckBox.Checked;
            modelTypeComboBox.Enabled = !customTerminalCheckBox.Checked;
            typeLabel.Enabled = customTerminalCheckBox.Checked;
            terminalTypeTextBox.Enabled = customTerminalCheckBox.Checked;
            modelLabel.Enabled = customTerminalCheckBox.Checked;
            terminalModelTextBox.Enabled = customTerminalCheckBox.Checked;
        }

        #endregion


        #region Windows Form Designer generated code

        private IContainer components = null;

        /// <summary>
        /// Disposing the components container also disposes the tooltip, which was created with it.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds both tab pages. The backup host, bypass firewall and Translation controls are
        /// hidden, yet Load and Apply still read and write the backup host and firewall values.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BzIseriesPrinterForm));
            this.applyButton = new System.Windows.Forms.Button();
            this.desktopShortcutCheckBox = new System.Windows.Forms.CheckBox();
            this.okButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            this.tabControl = new System.Windows.Forms.TabControl();
            this.connectionTabPage = new System.Windows.Forms.TabPage();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.retryIntervalComboBox = new System.Windows.Forms.ComboBox();
            this.label7 = new System.Windows.Forms.Label();
            this.maxRetriesComboBox = new System.Windows.Forms.ComboBox();
            this.label3 = new System.Windows.Forms.Label();
            this.connectRetryCheckBox = new System.Windows.Forms.CheckBox();
            this.autoReconnectCheckBox = new System.Windows.Forms.CheckBox();
            this.autoConnectCheckBox = new System.Windows.Forms.CheckBox();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.associateSessionComboBox = new System.Windows.Forms.ComboBox();
            this.autoDeviceNameButton = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.connNameTextBox = new System.Windows.Forms.TextBox();
            this.associatePrinterCheckBox = new System.Windows.Forms.CheckBox();
            this.label6 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.backupHostComboBox = new System.Windows.Forms.ComboBox();
            this.luNameTextBox = new System.Windows.Forms.TextBox();
            this.bypassFirewallCheckBox = new System.Windows.Forms.CheckBox();
            this.deviceNameLabel = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.tcpPortTextBox = new Brimelio.Controls.NumericTextBox();
            this.connTimerTextBox = new Brimelio.Controls.NumericTextBox();
            this.label4 = new System.Windows.Forms.Label();
            this.emulationTabPage = new System.Windows.Forms.TabPage();
            this.groupBox5 = new System.Windows.Forms.GroupBox();
            this.processHorizontalTabCheckBox = new System.Windows.Forms.CheckBox();
            this.ignoreTransparentDataCheckBox = new System.Windows.Forms.CheckBox();
            this.unbindEojCheckBox = new System.Windows.Forms.CheckBox();
            this.hostCodePageCheckBox = new System.Windows.Forms.CheckBox();
            this.groupBox4 = new System.Windows.Forms.GroupBox();
            this.modelLabel = new System.Windows.Forms.Label();
            this.terminalModelTextBox = new System.Windows.Forms.TextBox();
            this.terminalTypeTextBox = new System.Windows.Forms.TextBox();
            this.typeLabel = new System.Windows.Forms.Label();
            this.customTerminalCheckBox = new System.Windows.Forms.CheckBox();
            this.modelTypeComboBox = new System.Windows.Forms.ComboBox();
            this.ibmTerminalLabel = new System.Windows.Forms.Label();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.checkBox1 = new System.Windows.Forms.CheckBox();
            this.codePageComboBox = new System.Windows.Forms.ComboBox();
            this.label8 = new System.Windows.Forms.Label();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.hostAddressComboBox = new System.Windows.Forms.ComboBox();
            this.tabControl.SuspendLayout();
            this.connectionTabPage.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.emulationTabPage.SuspendLayout();
            this.groupBox5.SuspendLayout();
            this.groupBox4.SuspendLayout();
            this.groupBox3.SuspendLayout();
            this.SuspendLayout();
            // 
            // applyButton
            // 
            this.applyButton.Location = new System.Drawing.Point(429, 473);
            this.applyButton.Name = "applyButton";
            this.applyButton.Size = new System.Drawing.Size(75, 23);
            this.applyButton.TabIndex = 3;
            this.applyButton.Text = "&Apply";
            this.applyButton.UseVisualStyleBackColor = true;
            this.applyButton.Click += new System.EventHandler(this.applyButton_Click);
            // 
            // desktopShortcutCheckBox
            // 
            this.desktopShortcutCheckBox.AutoSize = true;
            this.desktopShortcutCheckBox.Location = new System.Drawing.Point(31, 477);
            this.desktopShortcutCheckBox.Name = "desktopShortcutCheckBox";
            this.desktopShortcutCheckBox.Size = new System.Drawing.Size(143, 17);
            this.desktopShortcutCheckBox.TabIndex = 4;
            this.desktopShortcutCheckBox.Text = "Create Desktop Shortcut";
            this.toolTip.SetToolTip(this.desktopShortcutCheckBox, "Create a shortcut for the session on the user's desktop.");
            this.desktopShortcutCheckBox.UseVisualStyleBackColor = true;
            // 
            // okButton
            // 
            this.okButton.Location = new System.Drawing.Point(267, 473);
            this.okButton.Name = "okButton";
            this.okButton.Size = new System.Drawing.Size(75, 23);
            this.okButton.TabIndex = 1;
            this.okButton.Text = "&OK";
            this.okButton.UseVisualStyleBackColor = true;
            this.okButton.Click += new System.EventHandler(this.okButton_Click);
            // 
            // cancelButton
            // 
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Location = new System.Drawing.Point(348, 473);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(75, 23);
            this.cancelButton.TabIndex = 2;
            this.cancelButton.Text = "&Cancel";
            this.cancelButton.UseVisualStyleBackColor = true;
            // 
            // tabControl
            // 
            this.tabControl.Controls.Add(this.connectionTabPage);
            this.tabControl.Controls.Add(this.emulationTabPage);
            this.tabControl.Location = new System.Drawing.Point(12, 12);
            this.tabControl.Name = "tabControl";
            this.tabControl.SelectedIndex = 0;
            this.tabControl.Size = new System.Drawing.Size(492, 455);
            this.tabControl.TabIndex = 0;
            // 
            // connectionTabPage
            // 
            this.connectionTabPage.Controls.Add(this.groupBox2);
            this.connectionTabPage.Controls.Add(this.groupBox1);
            this.connectionTabPage.Location = new System.Drawing.Point(4, 22);
            this.connectionTabPage.Name = "connectionTabPage";
            this.connectionTabPage.Padding = new System.Windows.Forms.Padding(10);
            this.connectionTabPage.Size = new System.Drawing.Size(484, 429);
            this.connectionTabPage.TabIndex = 0;
            this.connectionTabPage.Text = "Connection";
            this.connectionTabPage.UseVisualStyleBackColor = true;
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.retryIntervalComboBox);
            this.groupBox2.Controls.Add(this.label7);
            this.groupBox2.Controls.Add(this.maxRetriesComboBox);
            this.groupBox2.Controls.Add(this.label3);
            this.groupBox2.Controls.Add(this.connectRetryCheckBox);
            this.groupBox2.Controls.Add(this.autoReconnectCheckBox);
            this.groupBox2.Controls.Add(this.autoConnectCheckBox);
            this.groupBox2.Location = new System.Drawing.Point(15, 225);
            this.groupBox2.Margin = new System.Windows.Forms.Padding(5);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Padding = new System.Windows.Forms.Padding(5);
            this.groupBox2.Size = new System.Drawing.Size(454, 133);
            this.groupBox2.TabIndex = 1;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Options";
            // 
            // retryIntervalComboBox
            // 
            this.retryIntervalComboBox.FormattingEnabled = true;
            this.retryIntervalComboBox.Items.AddRange(new object[] {
            "1 secs",
            "15 secs",
            "30 secs",
            "45 secs",
            "1 min",
            "15 mins",
            "30 mins",
            "45 mins",
            "1 hour"});
            this.retryIntervalComboBox.Location = new System.Drawing.Point(336, 93);
            this.retryIntervalComboBox.MaxDropDownItems = 14;
            this.retryIntervalComboBox.Name = "retryIntervalComboBox";
            this.retryIntervalComboBox.Size = new System.Drawing.Size(101, 21);
            this.retryIntervalComboBox.TabIndex = 6;
            this.toolTip.SetToolTip(this.retryIntervalComboBox, "The interval in seconds between retry attempts.");
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(219, 96);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(100, 13);
            this.label7.TabIndex = 5;
            this.label7.Text = "times, retrying every";
            // 
            // maxRetriesComboBox
            // 
            this.maxRetriesComboBox.FormattingEnabled = true;
            this.maxRetriesComboBox.Items.AddRange(new object[] {
            "Unlimited",
            "1",
            "2",
            "3",
            "4",
            "5",
            "6",
            "7",
            "8",
            "9",
            "10",
            "11",
            "12",
            "13",
            "14",
            "15",
            "16",
            "17",
            "18",
            "19",
            "20",
            "21",
            "22",
            "23",
            "24",
            "25",
            "26",
            "27",
            "28",
            "29",
            "30",
            "31",
            "32",
            "33",
            "34",
            "35",
            "36",
            "37",
            "38",
            "39",
            "40",
            "41",
            "42",
            "43",
            "44",
            "45",
            "46",
            "47",
            "48",
            "49",
            "50",
            "51",
            "52",
            "53",
            "54",
            "55",
            "56",
            "57",
            "58",
            "59",
            "60",
            "61",
            "62",
            "63",
            "64",
            "65",
            "66",
            "67",
            "68",
            "69",
            "70",
            "71",
            "72",
            "73",
            "74",
            "75",
            "76",
            "77",
            "78",
            "79",
            "80",
            "81",
            "82",
            "83",
            "84",
            "85",
            "86",
            "87",
            "88",
            "89",
            "90",
            "91",
            "92",
            "93",
            "94",
            "95",
            "96",
            "97",
            "98",
            "99",
            "100"});
            this.maxRetriesComboBox.Location = new System.Drawing.Point(103, 93);
            this.maxRetriesComboBox.MaxDropDownItems = 29;
            this.maxRetriesComboBox.Name = "maxRetriesComboBox";
            this.maxRetriesComboBox.Size = new System.Drawing.Size(101, 21);
            this.maxRetriesComboBox.TabIndex = 4;
            this.toolTip.SetToolTip(this.maxRetriesComboBox, "Maximum number of retry attempts.");
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(31, 96);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(59, 13);
            this.label3.TabIndex = 3;
            this.label3.Text = "Retry up to";
            // 
            // connectRetryCheckBox
            // 
            this.connectRetryCheckBox.AutoSize = true;
            this.connectRetryCheckBox.Location = new System.Drawing.Point(11, 68);
            this.connectRetryCheckBox.Name = "connectRetryCheckBox";
            this.connectRetryCheckBox.Size = new System.Drawing.Size(97, 17);
            this.connectRetryCheckBox.TabIndex = 2;
            this.connectRetryCheckBox.Text = "Connect Retry:";
            this.toolTip.SetToolTip(this.connectRetryCheckBox, "If checked, BlueZone will retry to connect to the host the number of times selected.");
            this.connectRetryCheckBox.UseVisualStyleBackColor = true;
            // 
            // autoReconnectCheckBox
            // 
            this.autoReconnectCheckBox.AutoSize = true;
            this.autoReconnectCheckBox.Location = new System.Drawing.Point(11, 45);
            this.autoReconnectCheckBox.Name = "autoReconnectCheckBox";
            this.autoReconnectCheckBox.Size = new System.Drawing.Size(279, 17);
            this.autoReconnectCheckBox.TabIndex = 1;
            this.autoReconnectCheckBox.Text = "Auto-&Reconnect Session if LU is Deactivated by Host";
            this.toolTip.SetToolTip(this.autoReconnectCheckBox, "If enabled, BlueZone will auto-reconnect the session if the Device being used is varied off\r\non the host system while a BlueZone session is active.");
            this.autoReconnectCheckBox.UseVisualStyleBackColor = true;
            // 
            // autoConnectCheckBox
            // 
            this.autoConnectCheckBox.AutoSize = true;
            this.autoConnectCheckBox.Location = new System.Drawing.Point(11, 21);
            this.autoConnectCheckBox.Name = "autoConnectCheckBox";
            this.autoConnectCheckBox.Size = new System.Drawing.Size(131, 17);
            this.autoConnectCheckBox.TabIndex = 0;
            this.autoConnectCheckBox.Text = "Auto-Connect &Session";
            this.toolTip.SetToolTip(this.autoConnectCheckBox, "If checked, BlueZone will auto-connect the active session whenever it is launched.");
            this.autoConnectCheckBox.UseVisualStyleBackColor = true;
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.hostAddressComboBox);
            this.groupBox1.Controls.Add(this.associateSessionComboBox);
            this.groupBox1.Controls.Add(this.autoDeviceNameButton);
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Controls.Add(this.connNameTextBox);
            this.groupBox1.Controls.Add(this.associatePrinterCheckBox);
            this.groupBox1.Controls.Add(this.label6);
            this.groupBox1.Controls.Add(this.label2);
            this.groupBox1.Controls.Add(this.backupHostComboBox);
            this.groupBox1.Controls.Add(this.luNameTextBox);
            this.groupBox1.Controls.Add(this.bypassFirewallCheckBox);
            this.groupBox1.Controls.Add(this.deviceNameLabel);
            this.groupBox1.Controls.Add(this.label5);
            this.groupBox1.Controls.Add(this.tcpPortTextBox);
            this.groupBox1.Controls.Add(this.connTimerTextBox);
            this.groupBox1.Controls.Add(this.label4);
            this.groupBox1.Location = new System.Drawing.Point(15, 15);
            this.groupBox1.Margin = new System.Windows.Forms.Padding(5);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Padding = new System.Windows.Forms.Padding(5);
            this.groupBox1.Size = new System.Drawing.Size(454, 200);
            this.groupBox1.TabIndex = 0;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "TN5250 / TN5250E Connection";
            // 
            // associateSessionComboBox
            // 
            this.associateSessionComboBox.Enabled = false;
            this.associateSessionComboBox.FormattingEnabled = true;
            this.associateSessionComboBox.Location = new System.Drawing.Point(281, 134);
            this.associateSessionComboBox.Name = "associateSessionComboBox";
            this.associateSessionComboBox.Size = new System.Drawing.Size(77, 21);
            this.associateSessionComboBox.TabIndex = 12;
            // 
            // autoDeviceNameButton
            // 
            this.autoDeviceNameButton.Location = new System.Drawing.Point(236, 77);
            this.autoDeviceNameButton.Name = "autoDeviceNameButton";
            this.autoDeviceNameButton.Size = new System.Drawing.Size(136, 23);
            this.autoDeviceNameButton.TabIndex = 6;
            this.autoDeviceNameButton.Text = "Automatic Device Name";
            this.toolTip.SetToolTip(this.autoDeviceNameButton, "Configure automatic device name generation.");
            this.autoDeviceNameButton.UseVisualStyleBackColor = true;
            this.autoDeviceNameButton.Click += new System.EventHandler(this.autoDeviceNameButton_Click);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(6, 25);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(95, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "&Connection Name:";
            // 
            // connNameTextBox
            // 
            this.connNameTextBox.Location = new System.Drawing.Point(107, 22);
            this.connNameTextBox.Name = "connNameTextBox";
            this.connNameTextBox.Size = new System.Drawing.Size(191, 20);
            this.connNameTextBox.TabIndex = 1;
            this.toolTip.SetToolTip(this.connNameTextBox, "Enter a unique name used to identify this set of Connection Settings.");
            // 
            // associatePrinterCheckBox
            // 
            this.associatePrinterCheckBox.AutoSize = true;
            this.associatePrinterCheckBox.Location = new System.Drawing.Point(51, 137);
            this.associatePrinterCheckBox.Name = "associatePrinterCheckBox";
            this.associatePrinterCheckBox.Size = new System.Drawing.Size(207, 17);
            this.associatePrinterCheckBox.TabIndex = 11;
            this.associatePrinterCheckBox.Text = "Associate Printer with Display Session:";
            this.associatePrinterCheckBox.UseVisualStyleBackColor = true;
            this.associatePrinterCheckBox.CheckedChanged += new System.EventHandler(this.associatePrinterCheckBox_CheckedChanged);
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(29, 138);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(72, 13);
            this.label6.TabIndex = 9;
            this.label6.Text = "&Backup Host:";
            this.label6.Visible = false;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(28, 53);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(73, 13);
            this.label2.TabIndex = 2;
            this.label2.Text = "&Host Address:";
            // 
            // backupHostComboBox
            // 
            this.backupHostComboBox.FormattingEnabled = true;
            this.backupHostComboBox.Items.AddRange(new object[] {
            "None"});
            this.backupHostComboBox.Location = new System.Drawing.Point(107, 135);
            this.backupHostComboBox.Name = "backupHostComboBox";
            this.backupHostComboBox.Size = new System.Drawing.Size(191, 21);
            this.backupHostComboBox.TabIndex = 10;
            this.backupHostComboBox.Text = "None";
            this.toolTip.SetToolTip(this.backupHostComboBox, "Specify a second host connection to use if this connection fails.");
            this.backupHostComboBox.Visible = false;
            // 
            // luNameTextBox
            // 
            this.luNameTextBox.CharacterCasing = System.Windows.Forms.CharacterCasing.Upper;
            this.luNameTextBox.Location = new System.Drawing.Point(107, 79);
            this.luNameTextBox.MaxLength = 10;
            this.luNameTextBox.Name = "luNameTextBox";
            this.luNameTextBox.Size = new System.Drawing.Size(100, 20);
            this.luNameTextBox.TabIndex = 5;
            this.toolTip.SetToolTip(this.luNameTextBox, "The name of the device to which to connect. (Optional)");
            // 
            // bypassFirewallCheckBox
            // 
            this.bypassFirewallCheckBox.AutoSize = true;
            this.bypassFirewallCheckBox.Location = new System.Drawing.Point(236, 166);
            this.bypassFirewallCheckBox.Name = "bypassFirewallCheckBox";
            this.bypassFirewallCheckBox.Size = new System.Drawing.Size(98, 17);
            this.bypassFirewallCheckBox.TabIndex = 15;
            this.bypassFirewallCheckBox.Text = "Bypass Firewall";
            this.toolTip.SetToolTip(this.bypassFirewallCheckBox, "When enabled, this connection will bypass the global firewall settings\r\nand connect directly to the host.");
            this.bypassFirewallCheckBox.UseVisualStyleBackColor = true;
            this.bypassFirewallCheckBox.Visible = false;
            // 
            // deviceNameLabel
            // 
            this.deviceNameLabel.AutoSize = true;
            this.deviceNameLabel.Location = new System.Drawing.Point(26, 82);
            this.deviceNameLabel.Name = "deviceNameLabel";
            this.deviceNameLabel.Size = new System.Drawing.Size(75, 13);
            this.deviceNameLabel.TabIndex = 4;
            this.deviceNameLabel.Text = "&Device Name:";
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(8, 167);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(93, 13);
            this.label5.TabIndex = 13;
            this.label5.Text = "Connection &Timer:";
            // 
            // tcpPortTextBox
            // 
            this.tcpPortTextBox.AllowSpace = false;
            this.tcpPortTextBox.Location = new System.Drawing.Point(107, 107);
            this.tcpPortTextBox.MaxLength = 5;
            this.tcpPortTextBox.Name = "tcpPortTextBox";
            this.tcpPortTextBox.Size = new System.Drawing.Size(60, 20);
            this.tcpPortTextBox.TabIndex = 8;
            this.toolTip.SetToolTip(this.tcpPortTextBox, "The TCP port to which to connect. (Default: 23)");
            this.tcpPortTextBox.Enter += new System.EventHandler(this.TextBox_Enter);
            // 
            // connTimerTextBox
            // 
            this.connTimerTextBox.AllowSpace = false;
            this.connTimerTextBox.Location = new System.Drawing.Point(107, 164);
            this.connTimerTextBox.MaxLength = 10;
            this.connTimerTextBox.Name = "connTimerTextBox";
            this.connTimerTextBox.Size = new System.Drawing.Size(60, 20);
            this.connTimerTextBox.TabIndex = 14;
            this.toolTip.SetToolTip(this.connTimerTextBox, "The maximum amount of time (in seconds) to for the connection to complete/timeout.");
            this.connTimerTextBox.Enter += new System.EventHandler(this.TextBox_Enter);
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(48, 110);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(53, 13);
            this.label4.TabIndex = 7;
            this.label4.Text = "&TCP Port:";
            // 
            // emulationTabPage
            // 
            this.emulationTabPage.Controls.Add(this.groupBox5);
            this.emulationTabPage.Controls.Add(this.groupBox4);
            this.emulationTabPage.Controls.Add(this.groupBox3);
            this.emulationTabPage.Location = new System.Drawing.Point(4, 22);
            this.emulationTabPage.Name = "emulationTabPage";
            this.emulationTabPage.Padding = new System.Windows.Forms.Padding(10);
            this.emulationTabPage.Size = new System.Drawing.Size(484, 429);
            this.emulationTabPage.TabIndex = 1;
            this.emulationTabPage.Text = "5250 Emulation";
            this.emulationTabPage.UseVisualStyleBackColor = true;
            // 
            // groupBox5
            // 
            this.groupBox5.Controls.Add(this.processHorizontalTabCheckBox);
            this.groupBox5.Controls.Add(this.ignoreTransparentDataCheckBox);
            this.groupBox5.Controls.Add(this.unbindEojCheckBox);
            this.groupBox5.Controls.Add(this.hostCodePageCheckBox);
            this.groupBox5.Location = new System.Drawing.Point(15, 125);
            this.groupBox5.Margin = new System.Windows.Forms.Padding(5);
            this.groupBox5.Name = "groupBox5";
            this.groupBox5.Padding = new System.Windows.Forms.Padding(5);
            this.groupBox5.Size = new System.Drawing.Size(454, 141);
            this.groupBox5.TabIndex = 1;
            this.groupBox5.TabStop = false;
            this.groupBox5.Text = "Options";
            // 
            // processHorizontalTabCheckBox
            // 
            this.processHorizontalTabCheckBox.AutoSize = true;
            this.processHorizontalTabCheckBox.Location = new System.Drawing.Point(20, 97);
            this.processHorizontalTabCheckBox.Name = "processHorizontalTabCheckBox";
            this.processHorizontalTabCheckBox.Size = new System.Drawing.Size(322, 17);
            this.processHorizontalTabCheckBox.TabIndex = 3;
            this.processHorizontalTabCheckBox.Text = "In Passthrough Mode, Process SCS Horizontal Tab Commands";
            this.processHorizontalTabCheckBox.UseVisualStyleBackColor = true;
            // 
            // ignoreTransparentDataCheckBox
            // 
            this.ignoreTransparentDataCheckBox.AutoSize = true;
            this.ignoreTransparentDataCheckBox.Location = new System.Drawing.Point(20, 74);
            this.ignoreTransparentDataCheckBox.Name = "ignoreTransparentDataCheckBox";
            this.ignoreTransparentDataCheckBox.Size = new System.Drawing.Size(188, 17);
            this.ignoreTransparentDataCheckBox.TabIndex = 2;
            this.ignoreTransparentDataCheckBox.Text = "Ignore Data in Transparent Blocks";
            this.ignoreTransparentDataCheckBox.UseVisualStyleBackColor = true;
            // 
            // unbindEojCheckBox
            // 
            this.unbindEojCheckBox.AutoSize = true;
            this.unbindEojCheckBox.Location = new System.Drawing.Point(20, 51);
            this.unbindEojCheckBox.Name = "unbindEojCheckBox";
            this.unbindEojCheckBox.Size = new System.Drawing.Size(237, 17);
            this.unbindEojCheckBox.TabIndex = 1;
            this.unbindEojCheckBox.Text = "Use Host Unbind as the End of Job Indicator";
            this.unbindEojCheckBox.UseVisualStyleBackColor = true;
            // 
            // hostCodePageCheckBox
            // 
            this.hostCodePageCheckBox.AutoSize = true;
            this.hostCodePageCheckBox.Location = new System.Drawing.Point(20, 28);
            this.hostCodePageCheckBox.Name = "hostCodePageCheckBox";
            this.hostCodePageCheckBox.Size = new System.Drawing.Size(278, 17);
            this.hostCodePageCheckBox.TabIndex = 0;
            this.hostCodePageCheckBox.Text = "Allow Host to Override Language and Set Code Page";
            this.hostCodePageCheckBox.UseVisualStyleBackColor = true;
            // 
            // groupBox4
            // 
            this.groupBox4.Controls.Add(this.modelLabel);
            this.groupBox4.Controls.Add(this.terminalModelTextBox);
            this.groupBox4.Controls.Add(this.terminalTypeTextBox);
            this.groupBox4.Controls.Add(this.typeLabel);
            this.groupBox4.Controls.Add(this.customTerminalCheckBox);
            this.groupBox4.Controls.Add(this.modelTypeComboBox);
            this.groupBox4.Controls.Add(this.ibmTerminalLabel);
            this.groupBox4.Location = new System.Drawing.Point(15, 15);
            this.groupBox4.Margin = new System.Windows.Forms.Padding(5);
            this.groupBox4.Name = "groupBox4";
            this.groupBox4.Padding = new System.Windows.Forms.Padding(5);
            this.groupBox4.Size = new System.Drawing.Size(454, 100);
            this.groupBox4.TabIndex = 0;
            this.groupBox4.TabStop = false;
            this.groupBox4.Text = "Default Printer Model Type";
            // 
            // modelLabel
            // 
            this.modelLabel.AutoSize = true;
            this.modelLabel.Enabled = false;
            this.modelLabel.Location = new System.Drawing.Point(333, 65);
            this.modelLabel.Name = "modelLabel";
            this.modelLabel.Size = new System.Drawing.Size(39, 13);
            this.modelLabel.TabIndex = 5;
            this.modelLabel.Text = "Model:";
            // 
            // terminalModelTextBox
            // 
            this.terminalModelTextBox.Enabled = false;
            this.terminalModelTextBox.Location = new System.Drawing.Point(378, 62);
            this.terminalModelTextBox.MaxLength = 3;
            this.terminalModelTextBox.Name = "terminalModelTextBox";
            this.terminalModelTextBox.Size = new System.Drawing.Size(60, 20);
            this.terminalModelTextBox.TabIndex = 6;
            // 
            // terminalTypeTextBox
            // 
            this.terminalTypeTextBox.Enabled = false;
            this.terminalTypeTextBox.Location = new System.Drawing.Point(256, 62);
            this.terminalTypeTextBox.MaxLength = 4;
            this.terminalTypeTextBox.Name = "terminalTypeTextBox";
            this.terminalTypeTextBox.Size = new System.Drawing.Size(60, 20);
            this.terminalTypeTextBox.TabIndex = 4;
            // 
            // typeLabel
            // 
            this.typeLabel.AutoSize = true;
            this.typeLabel.Enabled = false;
            this.typeLabel.Location = new System.Drawing.Point(216, 65);
            this.typeLabel.Name = "typeLabel";
            this.typeLabel.Size = new System.Drawing.Size(34, 13);
            this.typeLabel.TabIndex = 3;
            this.typeLabel.Text = "Type:";
            // 
            // customTerminalCheckBox
            // 
            this.customTerminalCheckBox.AutoSize = true;
            this.customTerminalCheckBox.Location = new System.Drawing.Point(20, 64);
            this.customTerminalCheckBox.Name = "customTerminalCheckBox";
            this.customTerminalCheckBox.Size = new System.Drawing.Size(129, 17);
            this.customTerminalCheckBox.TabIndex = 2;
            this.customTerminalCheckBox.Text = "Use Custome Device:";
            this.customTerminalCheckBox.UseVisualStyleBackColor = true;
            this.customTerminalCheckBox.CheckedChanged += new System.EventHandler(this.customTerminalCheckBox_CheckedChanged);
            // 
            // modelTypeComboBox
            // 
            this.modelTypeComboBox.FormattingEnabled = true;
            this.modelTypeComboBox.Items.AddRange(new object[] {
            "IBM-3812-1  (Single-Byte Printer)",
            "IBM-5553-B01  (Double-Byte Printer)"});
            this.modelTypeComboBox.Location = new System.Drawing.Point(178, 19);
            this.modelTypeComboBox.Name = "modelTypeComboBox";
            this.modelTypeComboBox.Size = new System.Drawing.Size(260, 21);
            this.modelTypeComboBox.TabIndex = 1;
            // 
            // ibmTerminalLabel
            // 
            this.ibmTerminalLabel.AutoSize = true;
            this.ibmTerminalLabel.Location = new System.Drawing.Point(17, 22);
            this.ibmTerminalLabel.Name = "ibmTerminalLabel";
            this.ibmTerminalLabel.Size = new System.Drawing.Size(72, 13);
            this.ibmTerminalLabel.TabIndex = 0;
            this.ibmTerminalLabel.Text = "IBM Terminal:";
            // 
            // groupBox3
            // 
            this.groupBox3.Controls.Add(this.checkBox1);
            this.groupBox3.Controls.Add(this.codePageComboBox);
            this.groupBox3.Controls.Add(this.label8);
            this.groupBox3.Location = new System.Drawing.Point(15, 276);
            this.groupBox3.Margin = new System.Windows.Forms.Padding(5);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.Padding = new System.Windows.Forms.Padding(5);
            this.groupBox3.Size = new System.Drawing.Size(454, 100);
            this.groupBox3.TabIndex = 2;
            this.groupBox3.TabStop = false;
            this.groupBox3.Text = "Translation";
            this.groupBox3.Visible = false;
            // 
            // checkBox1
            // 
            this.checkBox1.AutoSize = true;
            this.checkBox1.Location = new System.Drawing.Point(12, 66);
            this.checkBox1.Name = "checkBox1";
            this.checkBox1.Size = new System.Drawing.Size(169, 17);
            this.checkBox1.TabIndex = 2;
            this.checkBox1.Text = "Enable Euro Currency Support";
            this.checkBox1.UseVisualStyleBackColor = true;
            // 
            // codePageComboBox
            // 
            this.codePageComboBox.FormattingEnabled = true;
            this.codePageComboBox.Items.AddRange(new object[] {
            "Arabic (420)",
            "Austrian (273)",
            "Belgian (New) (500)",
            "Brazilian (275)",
            "Canadian Bilingual (37)",
            "Chinese (Simplified) DBCS (935)",
            "Chinese (Traditional) DBCS (937)",
            "Croatian (870)",
            "Czech (870)",
            "Danish (277)",
            "English (U.K.) (285)",
            "English (U.S.) (37)",
            "Finnish (278)",
            "French (297)",
            "German (273)",
            "Greek (875)",
            "Hungarian (870)",
            "International (500)",
            "Italian (280)",
            "Japanese English (281)",
            "Japanese English DBCS (931)",
            "Japanese Katakana (290)",
            "Japanese Katakana DBCS (5026)",
            "Japanese Latin (1027)",
            "Japanese Latin DBCS (5035)",
            "Korean DBCS (933)",
            "Latin 1 (1047)",
            "Netherlands (37)",
            "Norwegian (277)",
            "Polish (870)",
            "Portuguese (37)",
            "Romanian (870)",
            "Russian (1025)",
            "Serbian (870)",
            "Slovak (870)",
            "Slovenian (870)",
            "Spanish (284)",
            "Swedish (278)",
            "Swiss (New) (500)",
            "Turkish (New) (1026)"});
            this.codePageComboBox.Location = new System.Drawing.Point(12, 39);
            this.codePageComboBox.Name = "codePageComboBox";
            this.codePageComboBox.Size = new System.Drawing.Size(230, 21);
            this.codePageComboBox.TabIndex = 1;
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Location = new System.Drawing.Point(9, 22);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(96, 13);
            this.label8.TabIndex = 0;
            this.label8.Text = "Language (CCSID)";
            // 
            // hostAddressComboBox
            // 
            this.hostAddressComboBox.FormattingEnabled = true;
            this.hostAddressComboBox.Location = new System.Drawing.Point(107, 50);
            this.hostAddressComboBox.Name = "hostAddressComboBox";
            this.hostAddressComboBox.Size = new System.Drawing.Size(191, 21);
            this.hostAddressComboBox.TabIndex = 16;
            // 
            // BzIseriesPrinterForm
            // 
            this.AcceptButton = this.okButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.cancelButton;
            this.ClientSize = new System.Drawing.Size(516, 508);
            this.Controls.Add(this.applyButton);
            this.Controls.Add(this.desktopShortcutCheckBox);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.tabControl);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "BzIseriesPrinterForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "BlueZone iSeries Printer Session Configuration";
            this.Load += new System.EventHandler(this.BzIseriesPrinterForm_Load);
            this.tabControl.ResumeLayout(false);
            this.connectionTabPage.ResumeLayout(false);
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.emulationTabPage.ResumeLayout(false);
            this.groupBox5.ResumeLayout(false);
            this.groupBox5.PerformLayout();
            this.groupBox4.ResumeLayout(false);
            this.groupBox4.PerformLayout();
            this.groupBox3.ResumeLayout(false);
            this.groupBox3.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// Control fields created in InitializeComponent; Load copies settings into them and Apply
        /// copies them back.
        /// </summary>
        private System.Windows.Forms.Button applyButton;
        private System.Windows.Forms.CheckBox desktopShortcutCheckBox;
        private System.Windows.Forms.Button okButton;
        private System.Windows.Forms.Button cancelButton;
        private System.Windows.Forms.TabControl tabControl;
        private System.Windows.Forms.TabPage connectionTabPage;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.ComboBox retryIntervalComboBox;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.ComboBox maxRetriesComboBox;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.CheckBox connectRetryCheckBox;
        private System.Windows.Forms.CheckBox autoReconnectCheckBox;
        private System.Windows.Forms.CheckBox autoConnectCheckBox;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Button autoDeviceNameButton;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox connNameTextBox;
        private System.Windows.Forms.CheckBox associatePrinterCheckBox;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.ComboBox backupHostComboBox;
        private System.Windows.Forms.TextBox luNameTextBox;
        private System.Windows.Forms.CheckBox bypassFirewallCheckBox;
        private System.Windows.Forms.Label deviceNameLabel;
        private System.Windows.Forms.Label label5;
        private Brimelio.Controls.NumericTextBox tcpPortTextBox;
        private Brimelio.Controls.NumericTextBox connTimerTextBox;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.TabPage emulationTabPage;
        private System.Windows.Forms.ComboBox associateSessionComboBox;
        private System.Windows.Forms.ToolTip toolTip;
        private System.Windows.Forms.GroupBox groupBox5;
        private System.Windows.Forms.GroupBox groupBox4;
        private System.Windows.Forms.GroupBox groupBox3;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.CheckBox checkBox1;
        private System.Windows.Forms.ComboBox codePageComboBox;
        private System.Windows.Forms.Label modelLabel;
        private System.Windows.Forms.TextBox terminalModelTextBox;
        private System.Windows.Forms.TextBox terminalTypeTextBox;
        private System.Windows.Forms.Label typeLabel;
        private System.Windows.Forms.CheckBox customTerminalCheckBox;
        private System.Windows.Forms.ComboBox modelTypeComboBox;
        private System.Windows.Forms.Label ibmTerminalLabel;
        private System.Windows.Forms.CheckBox processHorizontalTabCheckBox;
        private System.Windows.Forms.CheckBox ignoreTransparentDataCheckBox;
        private System.Windows.Forms.CheckBox unbindEojCheckBox;
        private System.Windows.Forms.CheckBox hostCodePageCheckBox;
        private System.Windows.Forms.ComboBox hostAddressComboBox;

        #endregion
    }
}
