/*
 * Edits a Horizon View connection settings object through two-way WinForms data binding. A caller
 * passes settings through the constructor or the Settings setter; the form keeps that instance and
 * binds every control to a deep copy, and Changed compares the two. On Load the current server URL
 * is added to a persisted history list, each control is bound with OnPropertyChanged updates, and
 * three checkbox handlers run once and are then subscribed, so dependent controls start in a
 * consistent state. OK validates the name and server URL, updates the history, saves application
 * settings and closes with DialogResult.OK, while Cancel closes through the designer's
 * DialogResult.Cancel.
 */
using System;
using System.Linq;
using System.Security;
using System.Security.Cryptography;
using System.Windows.Forms;

using Brimelio.Manager.Plugins;
using Brimelio.Manager.Plugins.HorizonViewPlugin.Properties;
using Brimelio.Manager.Toolkit;

namespace Brimelio.Manager.Plugins.HorizonViewPlugin.Console
{
    public partial class HorizonConnectionForm : Form
    {
        /// <summary>
        /// Both fields start as distinct default instances, so the form can be shown and bound even
        /// if Settings is never assigned.
        /// </summary>
        private HorizonConnectionSettings originalSettings = new HorizonConnectionSettings();
        private HorizonConnectionSettings settings = new HorizonConnectionSettings();

        /// <summary>
        /// Returns the instance last passed to the Settings setter, which the form never edits.
        /// </summary>
        public HorizonConnectionSettings OriginalSettings
        {
            get
            {
                return originalSettings;
            }
        }

        /// <summary>
        /// The getter returns the edited working copy, not the object the caller supplied. Assign
        /// it before the form loads: Load binds controls to whatever object settings holds at that
        /// moment, and a later assignment leaves the controls bound to the old copy.
        /// </summary>
        public HorizonConnectionSettings Settings
        {
            get
            {
                return settings;
            }
            set
            {
                originalSettings = value;
                // The form edits a copy and keeps the caller's instance as originalSettings, so
                // Cancel leaves the caller's object untouched and Changed can compare the two. A
                // null value throws here on DeepCopy().
                settings = value.DeepCopy<HorizonConnectionSettings>();
            }
        }

        /// <summary>
        /// False when either side is null; otherwise the result depends entirely on
        /// HorizonConnectionSettings.Equals, so which fields count as a change is decided there.
        /// </summary>
        public bool Changed
        {
            get
            {
                return originalSettings != null && settings != null && !originalSettings.Equals(settings);
            }
        }

        /// <summary>
        /// Builds the controls, then replaces designer texts and tooltips. ToolTip keeps one string
        /// per control, so the server URL tooltip set here overrides the one assigned in
        /// InitializeComponent.
        /// </summary>
        public HorizonConnectionForm()
        {
            InitializeComponent();

            // Set the ToolTip strings.
            toolTip.SetToolTip(connectionNameTextBox, "Specifies the name of the configured Horizon View Client connection.");
            toolTip.SetToolTip(serverURLComboBox, "Specifies the URL, IP address, or FQDN of the Horizon View Connection Server instance.");

            toolTip.SetToolTip(singleAutoConnectCheckBox, "Automatically connect to the desktop or app if it is the only one entitled for the login user.");
            toolTip.SetToolTip(applicationNameTextBox, "Specifies the name of the application launched by the client.\r\n\r\nThis is the display name that was specified for the application pool in the pool creation wizard. (Available for Horizon Client 3.0 and later)");
            toolTip.SetToolTip(desktopNameTextBox, "Specifies the name of the default desktop used by the client during login.\r\n\r\nIMPORTANT: Do not specify this option for clients in kiosk mode. This option has no effect when in the desktop is run in kiosk mode. For kiosk mode, the connection is made to the first desktop in the list of entitled desktops.");
            toolTip.SetToolTip(desktopLayoutComboBox, "Specifies how to display the window for the desktop.");

            toolTip.SetToolTip(logInAsCurrentUserCheckBox, "Specifies whether to use the credentials of the logged-on user to log in to Horizon View Connection Server and desktop.\r\nDisabled by default.");
            toolTip.SetToolTip(domainTextBox, "Specifies the domain used by Horizon Client during login.");
            toolTip.SetToolTip(usernameTextBox, "Specifies the username used by Horizon Client during login.");
            toolTip.SetToolTip(passwordTextBox, "Specifies the password used by Horizon Client during login.\r\n\r\nWarning: this password is stored in plain text on the system.");
            toolTip.SetToolTip(smartCardPINTextBox, "Specifies the PIN when an end user inserts a smart card to login.");

            toolTip.SetToolTip(desktopShortcutCheckBox, "Create a shortcut for the connection on the Windows desktop for all users.");
            toolTip.SetToolTip(startMenuShortcutCheckBox, "Create a shortcut for the connection on Start Memu/Screen for all users.");
            toolTip.SetToolTip(windowsStartupShortcutCheckBox, "Automatically launch the connection when a user logs into Windows.");
            
            toolTip.SetToolTip(desktopProtocolComboBox, "Specifies the desktop protocol used by the client.\r\nThe protocol can be PCOIP or RDP.");
            toolTip.SetToolTip(languageIdTextBox, "Provides localization support for different languages in Horizon Client.\r\nIf a resource library is available, specify the Locale ID (LCID) to use. For US English, enter the value 0x409.");
            hideClientAfterLaunchCheckBox.Text = "Hide Client After Session Launch (Horizon Client 3.1 and later)";
            toolTip.SetToolTip(hideClientAfterLaunchCheckBox, "Hides the remote desktop and application selector window after launching a remote session. (Available for Horizon Client 3.1 and later)");

            unattendedCheckBox.Text = "Unattended";
            toolTip.SetToolTip(unattendedCheckBox, "Runs Horizon Client in a noninteractive mode that is suitable for clients in kiosk mode.\r\n\r\nYou must also specify:\r\n- The account name of the client, if you did not generate the account name from the MAC address of the client device. The name must begin with the string “custom-” or an alternate prefix that you have configured in ADAM.\r\n- The password of the client, if you did not generate a password automatically when you set up the account for the client.\r\n\r\nThis option implicitly sets the NonInteractive, ConnectUSBOnStartup, ConnectUSBOnInsert, and DesktopLayout multimonitor options.");
            nonInteractiveCheckBox.Text = "Suppress error messages";
            toolTip.SetToolTip(nonInteractiveCheckBox, "Specifies if error messages are displayed during login.\r\n\r\nNote: This property is only applied when the login process is fully scripted, that is, when all the requisite login information has been pre-populated beforehand through scripting or policy.\r\n\r\nNote: If the login fails on account of incorrect login information being entered, the user is not notified and the Horizon View Client wswc.exe process will continue to run in the background.");
            connectUSBOnStartupCheckBox.Text = "Connect all USB devices on launch";
            toolTip.SetToolTip(connectUSBOnStartupCheckBox, "Automatically connects all available USB devices on the host to a desktop when that desktop is launched.\r\nThis option is implicitly enabled by the \"Unattended\" option. Disabled by default if not defined in policies.");
            connectUSBOnInsertCheckBox.Text = "Connect USB devices when plugged in";
            toolTip.SetToolTip(connectUSBOnInsertCheckBox, "Automatically connects USB devices when they are plugged into the host to the desktop with which the user is currently working.\r\nThis option is implicitly enabled by the \"Unattended\" option. Disabled by default if not defined in policies.");
            noVMwareAddinsCheckBox.Text = "Disable VMware-specific virtual channels";
            toolTip.SetToolTip(noVMwareAddinsCheckBox, "Prevents loading of VMware-specific virtual channels such as virtual printing.");
        }

        /// <summary>
        /// Chaining to this() creates the controls first. Binding waits until Load, so this
        /// assignment only chooses the objects that Load will bind to.
        /// </summary>
        public HorizonConnectionForm(HorizonConnectionSettings settings) : this()
        {
            this.Settings = settings;
        }

        /// <summary>
        /// Checks run in order and stop at the first failure: a warning is shown, the Connection
        /// tab is selected, and the offending field is selected and focused. If the name is blank
        /// and the URL is also empty, only the name message appears.
        /// </summary>
        private Boolean ValidateForm()
        {
            if (string.IsNullOrWhiteSpace(connectionNameTextBox.Text.Trim()))
            {
                MessageBox.Show(this, "Please specify a name to use to store these connection settings.", "No Connection Name Specified", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                tabControl.SelectedTab = connectionTabPage;
                connectionNameTextBox.SelectAll();
                connectionNameTextBox.Focus();
                return false;
            }

            if (string.IsNullOrWhiteSpace(serverURLComboBox.Text.Trim()))
            {

                MessageBox.Show(this, "Please specify the Horizon View Connection Server host name or IP address.", "No Connection Name Specified", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                tabControl.SelectedTab = connectionTabPage;
                serverURLComboBox.SelectAll();
                serverURLComboBox.Focus();
                return false;
            }
            
            return true;
        }

        /// <summary>
        /// Runs once when the form is first shown. It must finish binding before the checkbox
        /// handlers are attached at the end.
        /// </summary>
        private void HorizonViewConnectionForm_Load(object sender, EventArgs e)
        {
            // Initialize ServerHistory if first run
            if (Properties.Settings.Default.ServerHistory == null)
            {
                // A missing collection is created in memory here; it is persisted only when
                // okButton_Click calls Save.
                Properties.Settings.Default.ServerHistory = new System.Collections.Specialized.StringCollection();
            }

            // Add the current ServerURL to the server history as necessary.
            if (!settings.ServerURL.IsEmpty() && !Properties.Settings.Default.ServerHistory.Cast<String>().Contains(settings.ServerURL, StringComparer.OrdinalIgnoreCase))
            {
                // The lookup is case-insensitive. If the history holds "HV01" and the URL is
                // "hv01", nothing is added. A new URL goes to index 0 so it heads the drop-down
                // list.
                Properties.Settings.Default.ServerHistory.Insert(0, settings.ServerURL);
            }

            /* Bind the different controls to the HorizonConnectionSettings properties. */

            // Horizon View Connection Tab
            connectionNameTextBox.DataBindings.Add("Text", settings, "ConnectionName", true, DataSourceUpdateMode.OnPropertyChanged);
            // DataSource is assigned before the Text binding. The binding then sets the box's text
            // to settings.ServerURL, whichever history item the list would otherwise show.
            serverURLComboBox.DataSource = Properties.Settings.Default.ServerHistory;
            serverURLComboBox.DataBindings.Add("Text", settings, "ServerURL", true, DataSourceUpdateMode.OnPropertyChanged);
            singleAutoConnectCheckBox.DataBindings.Add("Checked", settings, "SingleAutoConnect", true, DataSourceUpdateMode.OnPropertyChanged);
            applicationNameTextBox.DataBindings.Add("Text", settings, "ApplicationName", true, DataSourceUpdateMode.OnPropertyChanged);
            desktopNameTextBox.DataBindings.Add("Text", settings, "DesktopName", true, DataSourceUpdateMode.OnPropertyChanged);

            // The enabled state is set before the handlers are attached.
            // unattendedCheckBox_CheckedChanged applies the same rule again at the end of Load.
            desktopLayoutLabel.Enabled = desktopLayoutComboBox.Enabled = !settings.Unattended;
            // DisplayMember and ValueMember below assume each list item exposes Display and Value
            // properties; binding SelectedValue then maps the combo box to the DesktopLayout enum.
            desktopLayoutComboBox.DataSource = EnumHelper.GetBindingList<DesktopLayout>();
            desktopLayoutComboBox.DisplayMember = "Display";
            desktopLayoutComboBox.ValueMember = "Value";
            desktopLayoutComboBox.DataBindings.Add("SelectedValue", settings, "DesktopLayout", true, DataSourceUpdateMode.OnPropertyChanged);
            // In unattended mode the layout is forced to MultiMonitor even if the stored value
            // differs, matching what the unattended handler enforces.
            if (settings.Unattended)
            {
                desktopLayoutComboBox.SelectedValue = DesktopLayout.MultiMonitor;
            }

            logInAsCurrentUserCheckBox.DataBindings.Add("Checked", settings, "LogInAsCurrentUser", true, DataSourceUpdateMode.OnPropertyChanged);
            domainTextBox.DataBindings.Add("Text", settings, "DomainName", true, DataSourceUpdateMode.OnPropertyChanged);
            usernameTextBox.DataBindings.Add("Text", settings, "UserName", true, DataSourceUpdateMode.OnPropertyChanged);
            passwordTextBox.DataBindings.Add("Text", settings, "Password", true, DataSourceUpdateMode.OnPropertyChanged);
            smartCardPINTextBox.DataBindings.Add("Text", settings, "SmartCardPIN", true, DataSourceUpdateMode.OnPropertyChanged);

            desktopShortcutCheckBox.DataBindings.Add("Checked", settings, "DesktopShortcut", true, DataSourceUpdateMode.OnPropertyChanged);
            startMenuShortcutCheckBox.DataBindings.Add("Checked", settings, "StartMenuShortcut", true, DataSourceUpdateMode.OnPropertyChanged);
            windowsStartupShortcutCheckBox.DataBindings.Add("Checked", settings, "WindowsStartupShortcut", true, DataSourceUpdateMode.OnPropertyChanged);

            // Advanced Tab
            desktopProtocolComboBox.DataSource = EnumHelper.GetBindingList<DesktopProtocol>();
            desktopProtocolComboBox.DisplayMember = "Display";
            desktopProtocolComboBox.ValueMember = "Value";
            // Same pattern as the layout combo box: enum items expose Display and Value, and
            // SelectedValue is bound to the DesktopProtocol property.
            desktopProtocolComboBox.DataBindings.Add("SelectedValue", settings, "DesktopProtocol", true, DataSourceUpdateMode.OnPropertyChanged);
            languageIdTextBox.DataBindings.Add("Text", settings, "LanguageId", true, DataSourceUpdateMode.OnPropertyChanged);
            hideClientAfterLaunchCheckBox.DataBindings.Add("Checked", settings, "HideClientAfterLaunchSession", true, DataSourceUpdateMode.OnPropertyChanged);

            unattendedCheckBox.DataBindings.Add("Checked", settings, "Unattended", true, DataSourceUpdateMode.OnPropertyChanged);
            nonInteractiveCheckBox.DataBindings.Add("Checked", settings, "NonInteractive", true, DataSourceUpdateMode.OnPropertyChanged);
            connectUSBOnStartupCheckBox.DataBindings.Add("Checked", settings, "ConnectUSBOnStartup", true, DataSourceUpdateMode.OnPropertyChanged);
            connectUSBOnInsertCheckBox.DataBindings.Add("Checked", settings, "ConnectUSBOnInsert", true, DataSourceUpdateMode.OnPropertyChanged);
            noVMwareAddinsCheckBox.DataBindings.Add("Checked", settings, "NoVMwareAddins", true, DataSourceUpdateMode.OnPropertyChanged);

            // Override default behaviors based on the current settings.
            singleAutoConnectCheckBox_CheckedChanged(null, null);
            singleAutoConnectCheckBox.CheckedChanged += singleAutoConnectCheckBox_CheckedChanged;

            // If the loaded settings have LogInAsCurrentUser set, this call empties the user name,
            // password and domain boxes. Through the bindings that also clears those values in the
            // working copy.
            logInAsCurrentUserCheckBox_CheckedChanged(null, null);
            logInAsCurrentUserCheckBox.CheckedChanged += logInAsCurrentUserCheckBox_CheckedChanged;

            unattendedCheckBox_CheckedChanged(null, null);
            unattendedCheckBox.CheckedChanged += unattendedCheckBox_CheckedChanged;
        }

        // Called when the singleAutoConnectCheckBox is checked or unchecked.
        private void singleAutoConnectCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            // Clearing the text pushes empty strings into ApplicationName and DesktopName through
            // the bindings. Unchecking re-enables the fields but does not restore the cleared
            // values.
            if (singleAutoConnectCheckBox.Checked)
            {
                applicationNameTextBox.Text = desktopNameTextBox.Text = "";
            }

            applicationNameLabel.Enabled = applicationNameTextBox.Enabled = desktopNameLabel.Enabled = desktopNameTextBox.Enabled = !singleAutoConnectCheckBox.Checked;
        }

        // Called when the logInAsCurrentUserCheckBox is checked or unchecked.
        private void logInAsCurrentUserCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            // Clearing propagates through the bindings into UserName, Password and DomainName. The
            // smart card PIN is neither cleared nor disabled.
            if (logInAsCurrentUserCheckBox.Checked)
            {
                usernameTextBox.Text = passwordTextBox.Text = domainTextBox.Text = "";
            }

            domainLabel.Enabled = domainTextBox.Enabled = usernameLabel.Enabled = usernameTextBox.Enabled = passwordLabel.Enabled = passwordTextBox.Enabled = !logInAsCurrentUserCheckBox.Checked;
        }

        // Called when the unattendedCheckBox is checked or unchecked.
        private void unattendedCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            // When in unattended mode, clear the individual "automated" options (they are implied) and set the DesktopLayout to MultiMonitor.
            if (settings.Unattended = unattendedCheckBox.Checked)
            {
                // The if condition above writes the checkbox state into settings.Unattended
                // directly, without waiting for the binding. When it is true, each implied option
                // is set false on both the control and the property, so the pair stays consistent
                // in whatever order the binding updates run.
                nonInteractiveCheckBox.Checked = settings.NonInteractive = connectUSBOnStartupCheckBox.Checked = settings.ConnectUSBOnStartup = connectUSBOnInsertCheckBox.Checked = settings.ConnectUSBOnInsert = false;
                // MultiMonitor is written to the combo box and to settings together, so the value
                // holds even though the control is disabled on the next line.
                desktopLayoutComboBox.SelectedValue = settings.DesktopLayout = DesktopLayout.MultiMonitor;
            }

            // Unchecking only re-enables these controls. The options cleared while unattended stay
            // false, and the layout stays MultiMonitor until the user changes them.
            desktopLayoutLabel.Enabled = desktopLayoutComboBox.Enabled = !unattendedCheckBox.Checked;
            connectUSBOnStartupCheckBox.Enabled = connectUSBOnInsertCheckBox.Enabled = nonInteractiveCheckBox.Enabled = !unattendedCheckBox.Checked;
        }

        /// <summary>
        /// The designer gives okButton no DialogResult, so the dialog closes only here, and only
        /// after validation passes; on failure the form stays open with focus on the bad field.
        /// </summary>
        private void okButton_Click(object sender, EventArgs e)
        {
            if (ValidateForm())
            {
                // Add the current ServerURL to the top of the server history as necessary.
                if (!settings.ServerURL.IsEmpty() && !Properties.Settings.Default.ServerHistory.Contains(settings.ServerURL))
                {
                    // This check relies on ServerHistory having been created in Load. Unlike Load,
                    // StringCollection.Contains is case-sensitive: with "HV01" already stored and
                    // the URL "hv01", a second entry is inserted at index 0.
                    Properties.Settings.Default.ServerHistory.Insert(0, settings.ServerURL);
                }

                // Persists the server history, including any URL added during Load, which
                // otherwise stays in memory only. The history is saved only on OK.
                Properties.Settings.Default.Save();
                this.DialogResult = System.Windows.Forms.DialogResult.OK;
                this.Close();
            }
        }
    }
}
