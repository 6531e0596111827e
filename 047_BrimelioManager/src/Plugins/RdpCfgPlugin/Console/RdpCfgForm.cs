/*
 * Edits one RdpSettings object through a single BindingSource and keeps a list of recently used
 * server names in the registry. Load opens a key under the 32-bit view of HKLM and fills the
 * computer list from it. It then binds each settings control to a Settings property and attaches
 * the change handlers only after the first values are in place. Save checks the computer name,
 * writes up to ten list entries back to the registry, and closes the form with OK. The audio,
 * device and gateway dialogs are given the same Settings reference.
 */
#region Using Directives

using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Brimelio.Manager.Plugins.RdpCfgPlugin.Properties;
using ToolkitStringHelper = Brimelio.Manager.Toolkit.StringExtensions;

#endregion

namespace Brimelio.Manager.Plugins.RdpCfgPlugin.Console
{
    public partial class RdpCfgForm : Form
    {
        /// <summary>
        /// Opened in Load and used again by Save to rewrite the server list. It stays null if
        /// opening it in Load fails.
        /// </summary>
        private RegistryKey regKey;
        private string sessionName = "";
        /// <summary>
        /// Holds the slider index from before "use all monitors" forced the slider to its maximum,
        /// so that unchecking can put it back.
        /// </summary>
        private int prevResolutionIndex;
        /// <summary>
        /// Every control binding goes through this source, not through Settings directly. Its
        /// DataSource is set either in the settings constructor or in Load.
        /// </summary>
        private BindingSource bindingSource = new BindingSource();

        public string SessionName
        {
            get { return sessionName; }
            set { sessionName = value; }
        }

        /// <summary>
        /// Set as a side effect of ValidateFields, so it reflects the result of the last save
        /// attempt.
        /// </summary>
        public bool Valid { get; set; }
        public RdpSettings Settings { get; protected set; }

        public RdpCfgForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The chained assignment makes Settings and the binding source the same object, so Load
        /// does not create a new RdpSettings.
        /// </summary>
        public RdpCfgForm(RdpSettings settings) : this()
        {
            bindingSource.DataSource = Settings = settings;
        }

        /// <summary>
        /// Rejects an empty computer name and refocuses that field. When the name is present, it
        /// fills in a missing connection name and adds the computer to the top of the list.
        /// </summary>
        private bool ValidateFields()
        {
            if (ToolkitStringHelper.IsEmpty(computerComboBox.Text))
            {
                MessageBox.Show(this, "A valid remote computer name or IP address must be specified.", 
                    "Remote Desktop Connection", MessageBoxButtons.OK, MessageBoxIcon.Error);
                generalTabPage.Show();
                computerComboBox.SelectAll();
                computerComboBox.Focus();
                return Valid = false;
            }
            if (ToolkitStringHelper.IsEmpty(connNameTextBox.Text))
            {
                // For example, with computer "srv01" and an empty name, the name becomes "srv01".
                // Because the binding updates on property change, ConnectionName receives it as
                // well.
                connNameTextBox.Text = computerComboBox.Text;
            }
            if (!computerComboBox.Items.Contains(computerComboBox.Text))
            {
                // Inserting at index 0 makes the new entry the first value that Save writes to the
                // registry.
                computerComboBox.Items.Insert(0, computerComboBox.Text);
            }
            return Valid = true;
        }

        private void RdpCfgForm_Load(object sender, EventArgs e)
        {
            try
            {
                // RegistryView.Registry32 selects the 32-bit registry view whatever the bitness of
                // the process. CreateSubKey opens the key, creating it if needed. If this fails,
                // Load returns before any binding is made.
                regKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32)
					     .CreateSubKey(Resources.RegMainKeyPath);
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, "Exception occurred loading registry data. (" + ex.Message + ")",
                    "RDP Configuration Plugin Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            // Attempt to populate connection servers
            try
            {
                RegistryKey serversKey = null;
                string[] servers = null;
                // A form built with the parameterless constructor gets a fresh RdpSettings here,
                // before any control is bound.
                if (Settings == null)
                {
                    bindingSource.DataSource = Settings = new RdpSettings();
                }

                // Errors here are swallowed so binding can continue. A failure after Clear,
                // including a non-string value at the cast, leaves the list empty because AddRange
                // is never reached.
                try
                {
                    serversKey = regKey.CreateSubKey(Resources.ServersSubkey);
                    computerComboBox.Items.Clear();
                    if (serversKey.ValueCount > 0)
                    {
                        servers = serversKey.GetValueNames()
                            .Select(name => (string)serversKey.GetValue(name, ""))
                            .Where(s => !ToolkitStringHelper.IsEmpty(s))
                            .ToArray();
                        computerComboBox.Items.AddRange(servers);
                    }
                }
                catch { }

                // Places the current address at the top when it is missing, so the bound text
                // matches a list entry.
                if (!ToolkitStringHelper.IsEmpty(Settings.FullAddress) && !computerComboBox.Items.Contains(Settings.FullAddress))
                {
                    computerComboBox.Items.Insert(0, Settings.FullAddress);
                }
                computerComboBox.AutoCompleteMode = AutoCompleteMode.SuggestAppend;
                // Replaces the designer's RecentlyUsedList source, so suggestions come from the
                // servers just loaded.
                computerComboBox.AutoCompleteSource = AutoCompleteSource.ListItems;
                computerComboBox.DataBindings.Add("Text", bindingSource, "FullAddress", true, DataSourceUpdateMode.OnPropertyChanged);
                usernameTextBox.DataBindings.Add("Text", bindingSource, "Username", true, DataSourceUpdateMode.OnPropertyChanged);
                promptForCredsCheckBox.DataBindings.Add("Checked", bindingSource, "PromptForCreds", true, DataSourceUpdateMode.OnPropertyChanged);
                connNameTextBox.DataBindings.Add("Text", bindingSource, "ConnectionName", true, DataSourceUpdateMode.OnPropertyChanged);
                desktopShortcutCheckBox.DataBindings.Add("Checked", bindingSource, "DesktopShortcut", true, DataSourceUpdateMode.OnPropertyChanged);
                startMenuShortcutCheckBox.DataBindings.Add("Checked", bindingSource, "StartMenuShortcut", true, DataSourceUpdateMode.OnPropertyChanged);
                windowsStartupShortcutCheckBox.DataBindings.Add("Checked", bindingSource, "WindowsStartupShortcut", true, DataSourceUpdateMode.OnPropertyChanged);
                // The slider must span exactly the DesktopRect indices before Value is bound. For
                // example, five entries give a range of 0 to 4.
                resolutionTrackBar.Maximum = DesktopRect.List.Count - 1;
                resolutionTrackBar.DataBindings.Add("Value", bindingSource, "ResolutionIndex", false, DataSourceUpdateMode.OnPropertyChanged);
                resolutionTrackBar.Enabled = !Settings.UseAllMonitors;
                resolutionLabel.DataBindings.Add("Text", bindingSource, "DesktopRect.DisplayText");
                // Never stops the checkbox from writing UseAllMonitors itself.
                // useAllMonitorsCheckBox_CheckedChanged assigns the setting after it adjusts the
                // slider.
                useAllMonitorsCheckBox.DataBindings.Add("Checked", bindingSource, "UseAllMonitors", true, DataSourceUpdateMode.Never);
                // Both branches store the saved index before moving the slider. Since the slider
                // is bound with OnPropertyChanged, setting Value also writes ResolutionIndex.
                if (useAllMonitorsCheckBox.Checked)
                {
                    prevResolutionIndex = Settings.ResolutionIndex;
                    resolutionTrackBar.Value = resolutionTrackBar.Maximum;
                }
                else
                {
                    prevResolutionIndex = Settings.ResolutionIndex;
                    if (prevResolutionIndex < resolutionTrackBar.Maximum)
                    {
                        resolutionTrackBar.Value = prevResolutionIndex;
                    }
                }
                // Attached after the initial Checked value has come from the binding, so loading
                // does not run the handler.
                useAllMonitorsCheckBox.CheckedChanged += useAllMonitorsCheckBox_CheckedChanged;
                colorsComboBox.DataSource = Toolkit.EnumHelper.GetBindingList<ColorDepth>();
                colorsComboBox.DisplayMember = "Display";
                colorsComboBox.ValueMember = "Value";
                colorsComboBox.DataBindings.Add("SelectedValue", bindingSource, "SessionBpp", true, DataSourceUpdateMode.OnPropertyChanged);
                connBarCheckBox.DataBindings.Add("Checked", bindingSource, "DisplayConnectionBar", true, DataSourceUpdateMode.OnPropertyChanged);
                keyboardComboBox.DataSource = Toolkit.EnumHelper.GetBindingList<KeyboardHook>();
                keyboardComboBox.DisplayMember = "Display";
                keyboardComboBox.ValueMember = "Value";
                // Bound by SelectedIndex with formatting off, so KeyboardHook is read and written
                // as the item's position in the list.
                keyboardComboBox.DataBindings.Add("SelectedIndex", bindingSource, "KeyboardHook", false, DataSourceUpdateMode.OnPropertyChanged);
                printersCheckBox.DataBindings.Add("Checked", bindingSource, "RedirectPrinters", true, DataSourceUpdateMode.OnPropertyChanged);
                clipboardCheckBox.DataBindings.Add("Checked", bindingSource, "RedirectClipboard", true, DataSourceUpdateMode.OnPropertyChanged);
                programPathTextBox.DataBindings.Add("Text", bindingSource, "AlternateShell", true, DataSourceUpdateMode.OnPropertyChanged);
                startupPathTextBox.DataBindings.Add("Text", bindingSource, "ShellWorkingDir", true, DataSourceUpdateMode.OnPropertyChanged);

                // Each Tag lists the connection types under which that feature is checked by
                // default. The four checkboxes that share bothList are checked only for LAN and
                // WAN.
                List<ConnectionType> bothList = new List<ConnectionType> {ConnectionType.LAN, ConnectionType.WAN};
                wallpaperCheckBox.Tag = bothList;
                fontSmoothingCheckBox.Tag = bothList;
                desktopCompositionCheckBox.Tag = new List<ConnectionType>
                    {ConnectionType.LAN, ConnectionType.WAN, ConnectionType.HighBroadband, ConnectionType.Satellite};
                fullWindowDragCheckBox.Tag = bothList;
                menuAnimsCheckBox.Tag = bothList;
                visualStylesCheckBox.Tag = new List<ConnectionType>
                    {ConnectionType.LAN, ConnectionType.WAN, ConnectionType.HighBroadband, ConnectionType.Satellite,
                    ConnectionType.LowBroadband };

                performanceComboBox.DataSource = Toolkit.EnumHelper.GetBindingList<ConnectionType>();
                performanceComboBox.DisplayMember = "Display";
                performanceComboBox.ValueMember = "Value";
                // Run once by hand for whatever item is selected at this point. The feature
                // bindings added below then replace its Checked values, so the saved flags win
                // over these defaults.
                performanceComboBox_SelectedIndexChanged(null, null);
                performanceComboBox.DataBindings.Add("SelectedValue", bindingSource, "ConnectionType", true, DataSourceUpdateMode.OnPropertyChanged);
                // Attached after the binding has set the stored type, so only later changes reset
                // the feature checkboxes to their defaults.
                performanceComboBox.SelectedIndexChanged += performanceComboBox_SelectedIndexChanged;
                wallpaperCheckBox.DataBindings.Add("Checked", bindingSource, "EnableWallpaper", true, DataSourceUpdateMode.OnPropertyChanged);
                fontSmoothingCheckBox.DataBindings.Add("Checked", bindingSource, "AllowFontSmoothing", true, DataSourceUpdateMode.OnPropertyChanged);
                desktopCompositionCheckBox.DataBindings.Add("Checked", bindingSource, "AllowDeskComposition", true, DataSourceUpdateMode.OnPropertyChanged);
                fullWindowDragCheckBox.DataBindings.Add("Checked", bindingSource, "EnableFullWindowDrag", true, DataSourceUpdateMode.OnPropertyChanged);
                menuAnimsCheckBox.DataBindings.Add("Checked", bindingSource, "EnableMenuAnims", true, DataSourceUpdateMode.OnPropertyChanged);
                visualStylesCheckBox.DataBindings.Add("Checked", bindingSource, "EnableThemes", true, DataSourceUpdateMode.OnPropertyChanged);
                bitmapCachingCheckBox.DataBindings.Add("Checked", bindingSource, "BitmapCachePersist", true, DataSourceUpdateMode.OnPropertyChanged);
                reconnectCheckBox.DataBindings.Add("Checked", bindingSource, "AutoReconnect", true, DataSourceUpdateMode.OnPropertyChanged);
                authenticationComboBox.DataSource = Toolkit.EnumHelper.GetBindingList<AuthenticationLevel>();
                authenticationComboBox.DisplayMember = "Display";
                authenticationComboBox.ValueMember = "Value";
                authenticationComboBox.DataBindings.Add("SelectedValue", bindingSource, "AuthLevel", true, DataSourceUpdateMode.OnPropertyChanged);
                promptForCredsOnClientCheckBox.DataBindings.Add("Checked", bindingSource, "PromptForCredsOnClient", true, DataSourceUpdateMode.OnPropertyChanged);
                additionalSettingsTextBox.DataBindings.Add("Lines", bindingSource, "AdditionalSettings", true, DataSourceUpdateMode.OnPropertyChanged);
                computerComboBox.Focus();
                // Set after the bindings and through the designer-wired handler, so the path
                // fields are enabled only when an alternate shell is stored.
                startProgramCheckBox.Checked = !ToolkitStringHelper.IsEmpty(Settings.AlternateShell);
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, "Error populating connection settings. ("+ex.Message+")",
                    "RDP Configuration Plugin Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
        }

        /// <summary>
        /// The inner assignment stores UseAllMonitors and disables the slider while it is checked.
        /// For example, with index 2, checking moves the slider to its maximum and unchecking
        /// returns it to 2. If the stored index equals the maximum, the slider stays where it is.
        /// </summary>
        private void useAllMonitorsCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            resolutionTrackBar.Enabled = !(Settings.UseAllMonitors = useAllMonitorsCheckBox.Checked);
            if (useAllMonitorsCheckBox.Checked)
            {
                prevResolutionIndex = Settings.ResolutionIndex;
                resolutionTrackBar.Value = resolutionTrackBar.Maximum;
            }
            else
            {
                if (prevResolutionIndex < resolutionTrackBar.Maximum)
                {
                    resolutionTrackBar.Value = prevResolutionIndex;
                }
            }
        }

        /// <summary>
        /// Every CheckBox in the performance group must carry a List&lt;ConnectionType&gt; Tag,
        /// because the cast yields null otherwise. For example, LowBroadband shows all the
        /// checkboxes but checks only visual styles. Detect hides them all.
        /// </summary>
        private void performanceComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            var type = (ConnectionType)performanceComboBox.SelectedValue;
            if (type != ConnectionType.Detect)
            {
                featureLabel.Text = "Allow the following:";
                foreach (CheckBox cb in performanceGroupBox.Controls.OfType<CheckBox>())
                {
                    cb.Visible = true;
                	cb.Checked = (cb.Tag as List<ConnectionType>).Contains(type);
                }
            }
            else
            {
                featureLabel.Text = "Connection quality-dependent features:";
                foreach (CheckBox cb in performanceGroupBox.Controls.OfType<CheckBox>())
                {
                    cb.Visible = false;
                }
            }
        }

        /// <summary>
        /// The dialog result is ignored, and the form is disposed when the using block ends.
        /// </summary>
        private void audioSettingsButton_Click(object sender, EventArgs e)
        {
            using (RemoteAudioForm form = new RemoteAudioForm(Settings))
            {
                form.ShowDialog(this);
            }
        }

        /// <summary>
        /// Opened modally on the shared Settings object and disposed when the using block ends.
        /// </summary>
        private void deviceSettingsButton_Click(object sender, EventArgs e)
        {
            using (LocalResourcesForm form = new LocalResourcesForm(Settings))
            {
                form.ShowDialog(this);
            }
        }

        /// <summary>
        /// Enables or disables both path labels and text boxes together according to the checkbox.
        /// </summary>
        private void startProgramCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            programPathLabel.Enabled = programPathTextBox.Enabled =
                startupPathLabel.Enabled = startupPathTextBox.Enabled = startProgramCheckBox.Checked;
        }

        /// <summary>
        /// Opened modally on the shared Settings object; its result is ignored.
        /// </summary>
        private void gatewaySettingsButton_Click(object sender, EventArgs e)
        {
            using (GatewayForm form = new GatewayForm(Settings))
            {
                form.ShowDialog(this);
            }
        }

        private void importButton_Click(object sender, EventArgs e)
        {
            if (importOpenFileDialog.ShowDialog(this) == DialogResult.OK)
            {
                // The whole file is read, and Settings.Parse receives its lines.
                var lines = System.IO.File.ReadAllLines(importOpenFileDialog.FileName);
                Settings.Parse(lines);
            }
        }

        private void saveButton_Click(object sender, EventArgs e)
        {
            if (ValidateFields())
            {
                // Attempt to save connection servers
                if (!ToolkitStringHelper.IsEmpty(computerComboBox.Text) && !computerComboBox.Items.Contains(computerComboBox.Text))
                    computerComboBox.Items.Insert(0, computerComboBox.Text);

                try
                {
                    // Deleting the subkey first removes old entries beyond the current count. The
                    // false argument means a missing subkey raises no error.
                    regKey.DeleteSubKey(Resources.ServersSubkey, false);
                    RegistryKey serversKey = regKey.CreateSubKey(Resources.ServersSubkey);
                    // Writes at most ten values, MruPrefix plus 0 through 9. With twelve items,
                    // the last two are dropped.
                    for (int i = 0; i < computerComboBox.Items.Count && i < 10; i++)
                    {
                        serversKey.SetValue(Resources.MruPrefix + i, computerComboBox.Items[i], RegistryValueKind.String);
                    }
                }
                catch { }

                // Clearing the text pushes an empty AlternateShell through the binding, so the
                // checkbox starts unchecked next time.
                if (!startProgramCheckBox.Checked) programPathTextBox.Text = "";
                // Setting DialogResult tells the caller that the settings were accepted.
                DialogResult = DialogResult.OK;
                Close();
            }
        }
    }
}
