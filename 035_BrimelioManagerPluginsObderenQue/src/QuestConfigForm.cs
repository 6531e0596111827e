/*
 * Lets the user edit one set of VworkspaceSettings in a tabbed dialog. Assigning Settings keeps
 * the given object as a baseline and puts a Clone of it in a working copy. The Load handler binds
 * the controls to that working copy, so Settings must be assigned before the form loads. OK runs
 * ValidateForm, which checks the connection name and server, confirms renames and overwrites, and
 * copies the port. ValuesChanged compares the working copy with the baseline so the caller can
 * tell whether anything was edited.
 */
using System;
using System.Windows.Forms;
using Brimelio.Manager.Toolkit;

namespace Brimelio.Manager.Plugins.ObderenQuestPlugin {
    public partial class QuestConfigForm : Form {
        /// <summary>
        /// The unedited settings object, used as the baseline for ValuesChanged and for the rename
        /// and duplicate-name checks in ValidateForm.
        /// </summary>
        private VworkspaceSettings originalSettings;

        /// <summary>
        /// Getter returns the working copy that the controls edit. Setter turns null into a new
        /// default object and clones it. If this is assigned after Load, the controls stay bound to
        /// the previous copy.
        /// </summary>
        public VworkspaceSettings Settings {
            get { return settings; }
            set {
                originalSettings = (null == value) ? new VworkspaceSettings() : value;
                settings = (VworkspaceSettings) originalSettings.Clone();
            }
        }

        private VworkspaceSettings settings;
        private ObderenQuestConfig _config;
        /// <summary>
        /// The duplicate-name check in ValidateForm runs only when this is greater than zero, so
        /// the default of -1 skips it.
        /// </summary>
        private int _uid = -1;

        /// <summary>
        /// Both fields are null only when the protected constructor is used alone, which gives
        /// false. Otherwise the answer is true when the working copy is null or differs from the
        /// baseline by Equals.
        /// </summary>
        public bool ValuesChanged {
            get {
                if (null == originalSettings) {
                    return (null != settings);
                } else {
                    return ((null == settings) || !originalSettings.Equals(settings));
                }
            }
        }

        /// <summary>
        /// Builds the designer controls and attaches the same Format handler to all seven enum
        /// combo boxes.
        /// </summary>
        protected QuestConfigForm() {
            InitializeComponent();

            // Hook up a manual formatting handler for the enums. This is required since the enums have display names with spaces
            protocolComboBox.Format += ComboBox_Format;
            colorComboBox.Format += ComboBox_Format;
            audioComboBox.Format += ComboBox_Format;
            downModeComboBox.Format += ComboBox_Format;
            downQualityComboBox.Format += ComboBox_Format;
            upModeComboBox.Format += ComboBox_Format;
            experienceComboBox.Format += ComboBox_Format;

        }

        /// <summary>
        /// Assigning null through the Settings setter creates default settings, so this form edits
        /// a new connection.
        /// </summary>
        public QuestConfigForm(ObderenQuestConfig config, int uid) : this() {
            _config = config;
            _uid = uid;
            Settings = null;
        }

        /// <summary>
        /// Chains through the constructor above, so default settings are created first and then
        /// replaced by the given ones.
        /// </summary>
        public QuestConfigForm(ObderenQuestConfig config, int uid, VworkspaceSettings settings) : this(config, uid) {
            Settings = settings;
        }

        /// <summary>
        /// Checks run in order and stop at the first failure. Each failure shows the Connection
        /// tab, selects the name or server box and returns false, which keeps the dialog open.
        /// </summary>
        private bool ValidateForm() {
            if (settings.ConnectionName.IsEmpty()) {
                MessageBox.Show(this,
                    "You have not specified a connection name. Please enter a valid connection name before proceeding.",
                    "Invalid Connection Name",
                    MessageBoxButtons.OK, MessageBoxIcon.Warning);

                tabControl.SelectedTab = connectionTabPage;
                nameTextBox.SelectAll();
                nameTextBox.Focus();
                return false;
            }

            if (settings.Server.IsEmpty()) {
                MessageBox.Show(this,
                    "You have not specified the broker server address or name. Please enter a valid server address or name before proceeding.",
                    "Invalid Broker Server Address/Name",
                    MessageBoxButtons.OK, MessageBoxIcon.Warning);

                tabControl.SelectedTab = connectionTabPage;
                serverTextBox.SelectAll();
                serverTextBox.Focus();
                return false;
            }

            // Check if the connection name has changed
            if (!originalSettings.ConnectionName.IsEmpty() && !originalSettings.ConnectionName.Equals(settings.ConnectionName)) {
                if (DialogResult.OK != MessageBox.Show(this,
                    String.Format("Are you certain you wish to rename the connection settings to '{0}'?", settings.ConnectionName),
                    "Connection Name Changed",
                    MessageBoxButtons.OKCancel, MessageBoxIcon.Question)) {

                    tabControl.SelectedTab = connectionTabPage;
                    nameTextBox.SelectAll();
                    nameTextBox.Focus();
                    return false;
                }
            }

            // Case-insensitive comparison, so the "Lab" to "lab" rename above does not reach the
            // Exists check. A new connection with an empty original name always reaches it.
            if (originalSettings.ConnectionName.IsEmpty() || !originalSettings.ConnectionName.EqualsIgnoreCase(settings.ConnectionName)) {
                // Check if the connection name already exists in the current config
                if ((null != _config) && (0 < _uid) && _config.Exists(_uid, settings.ConnectionName)) {
                    if (DialogResult.OK != MessageBox.Show(this,
                        String.Format("The connection named '{0}' already exists. Do you wish to overwrite the existing settings?\r\n\r\nIf not, specify a different connection name before proceeding.", settings.ConnectionName),
                        "Connection Name Exists",
                        MessageBoxButtons.OKCancel, MessageBoxIcon.Question)) {

                        tabControl.SelectedTab = connectionTabPage;
                        nameTextBox.SelectAll();
                        nameTextBox.Focus();
                        return false;
                    }
                }
            }

            // The port box is filled with SetIntegerValue rather than data binding, so its value
            // reaches the settings only here, after every check has passed.
            settings.Port = portFilteredTextBox.Value;
            return true;
        }

        /// <summary>
        /// Replaces each enum item's text with EnumHelper's display name. Null values are left as
        /// they are.
        /// </summary>
        private void ComboBox_Format(object sender, ListControlConvertEventArgs e) {
            if (null != e.Value) {
                e.Value = EnumHelper.GetDisplayName(e.Value as Enum);
            }
        }

        private void QuestConfigForm_Load(object sender, EventArgs e) {
            // Connection settings
            nameTextBox.DataBindings.Add("Text", settings, "ConnectionName");
            serverTextBox.DataBindings.Add("Text", settings, "Server");
            protocolComboBox.DataSource = Enum.GetValues(typeof(Protocol));
            protocolComboBox.DataBindings.Add("SelectedItem", settings, "Protocol");
            // The port is set once from the settings and copied back in ValidateForm, not bound.
            portFilteredTextBox.SetIntegerValue(settings.Port);
            autoReconnectCheckBox.DataBindings.Add("Checked", settings, "AutoReconnect");
            // The handler is attached only after the protocol binding is in place, so loading the
            // form does not replace the saved port with the protocol's value.
            protocolComboBox.SelectedIndexChanged += protocolComboBox_SelectedIndexChanged;

            // FW / Proxy settings
            natCheckBox.DataBindings.Add("Checked", settings, "NAT");
            sslCheckBox.DataBindings.Add("Checked", settings, "SSL");
            gatewayTextBox.DataBindings.Add("Text", settings, "SslGateway");

            // Credential settings
            usernameTextBox.DataBindings.Add("Text", settings, "Username");
            passwordTextBox.DataBindings.Add("Text", settings, "Password");
            domainTextBox.DataBindings.Add("Text", settings, "Domain");

            // Display settings
            if (!settings.DisplaySize.IsEmpty()) {
                // Positions on the track bar are indexes into RESOLUTION_MAP. An empty DisplaySize
                // means full screen, which is the last position (Maximum, 19).
                resolutionTrackBar.Value = VworkspaceSettings.RESOLUTION_MAP.IndexOf(settings.DisplaySize);
            } else {
                resolutionTrackBar.Value = resolutionTrackBar.Maximum;
            }
            // Called directly to set the label and DisplaySize from the starting position. The
            // handler does not use its arguments.
            resolutionTrackBar_Scroll(null, null);
            colorComboBox.DataSource = Enum.GetValues(typeof(ColorDepth));
            colorComboBox.DataBindings.Add("SelectedItem", settings, "ColorDepth");

            // Resource settings
            printersCheckBox.Enabled = false;
            printersCheckBox.DataBindings.Add("Checked", settings, "MapPrinters");
            drivesCheckBox.DataBindings.Add("Checked", settings, "MapDrives");
            serialCheckBox.Enabled = false;
            serialCheckBox.DataBindings.Add("Checked", settings, "MapComPorts");
            usbCheckBox.DataBindings.Add("Checked", settings, "RedirectUSB");
            clipboardCheckBox.DataBindings.Add("Checked", settings, "RedirectClipboard");

            // Audio settings
            audioComboBox.DataSource = Enum.GetValues(typeof(AudioRedirection));
            audioComboBox.DataBindings.Add("SelectedItem", settings, "AudioRedirection");

            downAudioCheckBox.DataBindings.Add("Checked", settings, "DownstreamAudioEnabled");
            // The group box's Enabled is bound to the same flag as its check box. The
            // CheckedChanged handler also sets it directly.
            downAudioGroupBox.DataBindings.Add("Enabled", settings, "DownstreamAudioEnabled");
            downModeComboBox.DataSource = Enum.GetValues(typeof(DownAudioMode));
            downModeComboBox.DataBindings.Add("SelectedItem", settings, "DaMode");
            downQualityComboBox.DataSource = Enum.GetValues(typeof(DownAudioQuality));
            downQualityComboBox.DataBindings.Add("SelectedItem", settings, "DaQuality");
            downBufferingFilteredTextBox.DataBindings.Add("Text", settings, "DaBuffering");
            downCustomFilteredTextBox.DataBindings.Add("Text", settings, "DaCustomQuality");

            upAudioCheckBox.DataBindings.Add("Checked", settings, "UpstreamAudioEnabled");
            upAudioGroupBox.DataBindings.Add("Enabled", settings, "UpstreamAudioEnabled");
            upModeComboBox.DataSource = Enum.GetValues(typeof(UpAudioMode));
            upModeComboBox.DataBindings.Add("SelectedItem", settings, "UaMode");
            upQualityFilteredTextBox.DataBindings.Add("Text", settings, "UaQuality");
            upComplexityFilteredTextBox.DataBindings.Add("Text", settings, "UaComplexity");
            enhancedCompressionCheckBox.DataBindings.Add("Checked", settings, "UaEnhancedCompression");
            
            // Experience settings
            experienceComboBox.DataSource = Enum.GetValues(typeof(Experience));
            experienceComboBox.DataBindings.Add("SelectedItem", settings, "Experience");
            bitmapCachingCheckBox.DataBindings.Add("Checked", settings, "BitmapCaching");
            accelCheckBox.DataBindings.Add("Checked", settings, "GraphicsAcceleration");
            flashCheckBox.DataBindings.Add("Checked", settings, "FlashRedirection");
            mmrCheckBox.DataBindings.Add("Checked", settings, "MultimediaRedirection");

            applicationTextBox.DataBindings.Add("Text", settings, "Application");

            this.ActiveControl = nameTextBox;
        }
        
        /// <summary>
        /// The dialog closes with OK only after validation passes, so the caller can then read
        /// Settings.
        /// </summary>
        private void okButton_Click(object sender, EventArgs e) {
            if (ValidateForm()) {
                DialogResult = DialogResult.OK;
                Close();
            }
        }
        
        private void cancelButton_Click(object sender, EventArgs e) {

            // The designer sets this button's DialogResult to Cancel, so closing here reports
            // Cancel.
            Close();
        }
        
        private void protocolComboBox_SelectedIndexChanged(object sender, EventArgs e) {
            // The selected Protocol value is cast to int and shown as the port, so each protocol's
            // numeric value acts as its default port.
            portFilteredTextBox.SetIntegerValue((int) protocolComboBox.SelectedItem);
        }
        
        private void resolutionTrackBar_Scroll(object sender, EventArgs e) {
            // The label always shows the map entry at the current position. The last position
            // stores an empty DisplaySize and any other position stores the label text. For
            // example, a Value of 19 (Maximum) stores "".
            resolutionLabel.Text = VworkspaceSettings.RESOLUTION_MAP[resolutionTrackBar.Value];
            if (resolutionTrackBar.Value < resolutionTrackBar.Maximum) {
                settings.DisplaySize = resolutionLabel.Text;
            }
            else {
                settings.DisplaySize = "";
            }
        }
        
        private void downAudioCheckBox_CheckedChanged(object sender, EventArgs e) {
            // Keeps the downstream controls usable only while downstream audio is checked.
            downAudioGroupBox.Enabled = downAudioCheckBox.Checked;
        }
        
        private void upAudioCheckBox_CheckedChanged(object sender, EventArgs e) {
            upAudioGroupBox.Enabled = upAudioCheckBox.Checked;
        }
    }
}
