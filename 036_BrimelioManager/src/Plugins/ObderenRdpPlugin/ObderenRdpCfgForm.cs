/*
 * A modal Windows Forms dialog that edits one ObderenRdpSettings object and keeps a list of
 * recently used servers in the registry. The Load handler opens the registry key, fills the server
 * list from it, and copies every setting into the tabbed controls. The Save button first runs
 * ValidateFields, which needs a server and fills in defaults. CommitSettings then copies the
 * controls back into the same settings object and writes the server list out. The combo boxes and
 * the track bar map to the static ObderenRdpSettings lists by position, so Load and CommitSettings
 * must keep the same order.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Win32;
using Brimelio.Manager.Toolkit;

namespace Brimelio.Manager.Plugins.ObderenRdpPlugin {
	/// <summary>
	/// Summary description for ObderenRdpCfgForm.
	/// </summary>
	public class ObderenRdpCfgForm : Form {
		#region Private Fields
		/// <summary>
		/// Opened in Load and used again in CommitSettings to write the server list. It is null
		/// when Load could not open or create the key.
		/// </summary>
		private RegistryKey regKey;
		/// <summary>
		/// Edited in place: CommitSettings writes straight into this object, so a caller that
		/// passed it in sees the changes after Save.
		/// </summary>
		private ObderenRdpSettings settings;
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.ImageList colorStripImageList;
		private System.Windows.Forms.PictureBox bannerPictureBox;
		private System.Windows.Forms.Button saveButton;
		private System.Windows.Forms.Button cancelButton;
		private System.Windows.Forms.Button helpButton;
		private System.Windows.Forms.ToolTip toolTip1;
		private System.Windows.Forms.FolderBrowserDialog folderBrowserDialog1;
		private System.Windows.Forms.TabPage experieanceTabPage;
		private System.Windows.Forms.GroupBox performanceGroupBox;
		private System.Windows.Forms.CheckBox bitmapCachingCheckBox;
		private System.Windows.Forms.CheckBox compressionCheckBox;
		private System.Windows.Forms.ComboBox performanceComboBox;
		private System.Windows.Forms.Label label14;
		private System.Windows.Forms.PictureBox pictureBox1;
		private System.Windows.Forms.TabPage programsTabPage;
		private System.Windows.Forms.GroupBox startProgramGroupBox;
		private System.Windows.Forms.TextBox startupPathTextBox;
		private System.Windows.Forms.Label startupPathLabel;
		private System.Windows.Forms.TextBox programPathTextBox;
		private System.Windows.Forms.Label programPathLabel;
		private System.Windows.Forms.CheckBox startProgramCheckBox;
		private System.Windows.Forms.PictureBox programsPictureBox;
		private System.Windows.Forms.TabPage localResourcesTabPage;
		private System.Windows.Forms.GroupBox resourcesGroupBox;
		private System.Windows.Forms.CheckBox serialPortsCheckBox;
		private System.Windows.Forms.CheckBox drivesCheckBox;
		private System.Windows.Forms.CheckBox smartCardsCheckBox;
		private System.Windows.Forms.CheckBox parallelPortsCheckBox;
		private System.Windows.Forms.CheckBox printersCheckBox;
		private System.Windows.Forms.Label label11;
		private System.Windows.Forms.PictureBox devicesPictureBox;
		private System.Windows.Forms.GroupBox keyboardGroupBox;
		private System.Windows.Forms.ComboBox keyboardComboBox;
		private System.Windows.Forms.Label label10;
		private System.Windows.Forms.PictureBox keyboardPictureBox;
		private System.Windows.Forms.GroupBox soundGroupBox;
		private System.Windows.Forms.ComboBox soundComboBox;
		private System.Windows.Forms.PictureBox soundPictureBox;
		private System.Windows.Forms.TabPage displayTabPage;
		private System.Windows.Forms.GroupBox colorsGroupBox;
		private System.Windows.Forms.Label label9;
		private System.Windows.Forms.PictureBox colorStripPictureBox;
		private System.Windows.Forms.ComboBox colorsComboBox;
		private System.Windows.Forms.PictureBox colorsPictureBox;
		private System.Windows.Forms.GroupBox deskSizeGroupBox;
		private System.Windows.Forms.Label resolutionLabel;
		private System.Windows.Forms.Label label8;
		private System.Windows.Forms.Label label7;
		private System.Windows.Forms.TrackBar resolutionTrackBar;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.PictureBox deskPictureBox;
		private System.Windows.Forms.TabPage generalTabPage;
		private System.Windows.Forms.GroupBox connectionGroupBox;
		private System.Windows.Forms.TextBox connNameTextBox;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.PictureBox connPictureBox;
		private System.Windows.Forms.GroupBox logonGroupBox;
		private System.Windows.Forms.TextBox domainTextBox;
		private System.Windows.Forms.Label domainLabel;
		private System.Windows.Forms.TextBox passwordTextBox;
		private System.Windows.Forms.Label passwordLabel;
		private System.Windows.Forms.CheckBox useCredsCheckBox;
		private System.Windows.Forms.TextBox usernameTextBox;
		private System.Windows.Forms.Label usernameLabel;
		private System.Windows.Forms.ComboBox serverComboBox;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.PictureBox logonPictureBox;
		private TabControl rdpTabControl;
		private CheckBox localDrivesCheckBox;
		private string connectionName = "";
		/// <summary>
		/// Starts true and is reset by every call to ValidateFields. Valid exposes the result.
		/// </summary>
		private bool valid = true;
		private CheckBox visualStylesCheckBox;
		private CheckBox menuAnimationsCheckBox;
		private CheckBox fullWindowDragCheckBox;
		private CheckBox desktopBackgroudCheckBox;
		private CheckBox desktopCompositionCheckBox;
		private CheckBox useHwRenderingCheckBox;
		private CheckBox remoteFxCheckBox;
        private CheckBox forceNlaCheckBox;
        private CheckBox fontSmoothingCheckBox;
        #endregion

        #region Contructors
        /// <summary>
        /// Leaves settings null. Load then replaces it with a default ObderenRdpSettings.
        /// </summary>
        public ObderenRdpCfgForm() {
            InitializeComponent();
        }
        /// <summary>
        /// Initializes a new <see cref="ObderenRdpCfgForm"/> object for the specified <see cref="ObderenRdpSettings"/>.
        /// </summary>
        /// <param name="settings"></param>
        public ObderenRdpCfgForm(ObderenRdpSettings settings)
            : this() {
            // Runs after InitializeComponent through this(), so the controls exist before any
            // settings are stored.
            this.settings = settings;
        } 
        #endregion

        #region Public Properties
        /// <summary>
        /// Gets/Sets the name to used when saving the settings.
        /// </summary>
        public string ConnectionName { get { return connectionName; } set { connectionName = value; } }
        /// <summary>
        /// Determines if the configuration is valid.
        /// </summary>
        public bool Valid { get { return valid; } }
        #endregion

        #region Member Functions
        /// <summary>
        /// Make certain we got all our required data from the user (ie. Server).
        /// </summary>
        private bool ValidateFields() {
            // Without a server there is nothing to connect to, so Save stops here and the dialog
            // stays open.
            if (serverComboBox.Text.IsEmpty()) {
                System.Windows.Forms.MessageBox.Show(this,
                                                     "A valid remote computer name or IP address must be specified.",
                                                     "Remote Desktop Connection",
                                                     System.Windows.Forms.MessageBoxButtons.OK,
                                                     System.Windows.Forms.MessageBoxIcon.Hand);
                // Make this is showing and do all the setup necessary to get it there.
                generalTabPage.Show();
                serverComboBox.SelectAll();
                serverComboBox.Focus();
                // Records the failure in valid and returns it in one step.
                return (valid = false);
            }
            // Replace empty connection name with the server name.
            if (connNameTextBox.Text.IsEmpty()) { connNameTextBox.Text = serverComboBox.Text; }
            // Make sure our Server name/address is in our MRU list.
            if (!serverComboBox.Items.Contains(serverComboBox.Text)) {
                // A new server is put at the head of the list, so it falls within the first ten
                // entries that CommitSettings saves.
                serverComboBox.Items.Insert(0, serverComboBox.Text);
            }
            return (valid = true);
        }
        /// <summary> 
        /// Copy the control values into the settings and save the MRU list to the registry.
        /// </summary>
        private void CommitSettings() {
            // Runs only after ValidateFields succeeds, so the server text is known to be
            // non-empty.
            RegistryKey subKey;
            // Split the server name/address off from the port if there is one.
            var v = serverComboBox.Text.Split(new char[] { ':' }, StringSplitOptions.RemoveEmptyEntries);
            // For example, "host:3389" gives Server "host" and Port "3389". Plain "host" gives a
            // one-element array, so Port becomes "".
            settings.Server = v[0];
            settings.Port = (v.Length > 1) ? v[1] : "";
            // Save the MRU list off to the registry.
            try {
                // If regKey is null or any write throws, the empty catch swallows it, and the rest
                // of the settings are still copied.
                subKey = regKey.CreateSubKey(Properties.Resources.SERVERS_SUBKEY);
                // Writes values named from the MRU prefix with the suffixes 0 to 9, in combo-box
                // order, so earlier items are kept first.
                for (int j = 0; j < 10; j++) {
                    subKey.SetValue(Properties.Resources.MRU_PREFIX + j
                                                                , serverComboBox.Items[j]
                                                                , RegistryValueKind.String);
                }
            }catch {}

            // Stores the checkbox state and branches on it at the same time. When it is unchecked,
            // the username, password and domain keep whatever values the settings already held.
            if (settings.UseCredentials = useCredsCheckBox.Checked){
                settings.Username = usernameTextBox.Text;
                settings.Password = passwordTextBox.Text;
                settings.Domain = domainTextBox.Text;
            }
            settings.Connection = connNameTextBox.Text;
            settings.ForceNla = forceNlaCheckBox.Checked;
            // Each of these lookups uses the control position as a list index, so the items in the
            // combo boxes and the track bar range must stay in the same order and count as the
            // matching ObderenRdpSettings lists. A SelectedIndex of -1 throws here.
            settings.DisplaySize = ObderenRdpSettings.DisplaySizes[resolutionTrackBar.Value];
            settings.ColorDepth = ObderenRdpSettings.ColorDepths[colorsComboBox.SelectedIndex];
            settings.Sound = ObderenRdpSettings.SoundBehavior[soundComboBox.SelectedIndex];
            settings.Keyboard = ObderenRdpSettings.KeyboardBehavior[keyboardComboBox.SelectedIndex];
            settings.MapPrinters = printersCheckBox.Checked;
            settings.MapComPorts = serialPortsCheckBox.Checked;
            settings.MapLPTPorts = parallelPortsCheckBox.Checked;
            settings.MapDrives = drivesCheckBox.Checked;
            settings.MapSmartCards = smartCardsCheckBox.Checked;
            settings.MapLocalDrive = localDrivesCheckBox.Checked;
            settings.UseProgram = startProgramCheckBox.Checked;
            settings.CommandLine = programPathTextBox.Text;
            settings.WorkingDirectory = startupPathTextBox.Text;
            // SelectedValue holds an RdpExperience only because Load bound this combo to the enum
            // binding list with ValueMember "Value".
            settings.Experience = (RdpExperience)performanceComboBox.SelectedValue;
            settings.ShowDesktopBackground = desktopBackgroudCheckBox.Checked;
            settings.EnableFontSmoothing = fontSmoothingCheckBox.Checked;
            settings.ShowDesktopComposition = desktopCompositionCheckBox.Checked;
            settings.ShowDragContents = fullWindowDragCheckBox.Checked;
            settings.ShowAnimations = menuAnimationsCheckBox.Checked;
            settings.EnableVisualStyles = visualStylesCheckBox.Checked;
            settings.EnableCompression = compressionCheckBox.Checked;
            settings.EnableBitmapCaching = bitmapCachingCheckBox.Checked;
            settings.EnableRemoteFx = remoteFxCheckBox.Checked;
            settings.UseHwRendering = useHwRenderingCheckBox.Checked;
        } 
        #endregion

        #region Event Handlers
        /// <summary>
        /// Copies the settings into the controls. Any exception not caught locally ends the copy at
        /// that point, and the controls after it keep their designer defaults.
        /// </summary>
        private void RdpCfgForm_Load(object sender, System.EventArgs e) {
            try {
                // Uses the 32-bit registry view, so on 64-bit Windows the key is found under the
                // WOW6432Node redirection. CreateSubKey under LocalMachine needs write access
                // there. Without it, regKey stays null, the MRU list is left empty and the
                // controls below are still filled in.
                var hklm = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32);
                try {
                    // CreateSubKey opens the key if it exists and creates it otherwise. Only
                    // access failures are caught here, so the form still loads without a registry
                    // key.
                    regKey = hklm.CreateSubKey(Properties.Resources.REG_MAIN_KEY_PATH);
                } catch (UnauthorizedAccessException) {
                    regKey = null;
                } catch (System.Security.SecurityException) {
                    regKey = null;
                }
                RegistryKey subKey = null;
                string serverName = "";
                // Covers the parameterless constructor, so the code below can read settings
                // without null checks.
                if (settings == null) { settings = new ObderenRdpSettings(); }
				#region Populate the MRU list
				try {
					// With a null regKey this throws, and the empty catch leaves the server list
					// in whatever state it had reached.
					subKey = regKey.CreateSubKey(Properties.Resources.SERVERS_SUBKEY);
					serverComboBox.Items.Clear();
					if (subKey.ValueCount > 0) {
						foreach(string valueName in subKey.GetValueNames()) {
							// Values that are blank or whitespace are skipped. The items are added
							// in the order GetValueNames returns.
							if (!string.IsNullOrWhiteSpace(serverName = (string)subKey.GetValue(valueName))) { serverComboBox.Items.Add(serverName); }
						}
					}
					useCredsCheckBox.Checked = settings.UseCredentials;
					forceNlaCheckBox.Checked = settings.ForceNla;
				}catch{}; 
					
				#endregion
					
				// Shows the saved server in the form it was stored, "server" or "server:port".
				// CommitSettings splits that form apart again.
				if (settings.Server.IsEmpty()) {
					serverComboBox.Text = "";
				} else {
					if (settings.Port.IsEmpty()) { serverComboBox.Text = settings.Server; }
					else                         { serverComboBox.Text = string.Format("{0}:{1}", settings.Server, settings.Port); }
					// Appends the current server if the stored list lacks it, so the autocomplete
					// below can suggest it.
					if (!serverComboBox.Items.Contains(serverComboBox.Text)) { serverComboBox.Items.Add(serverComboBox.Text); }
				}
				// Replaces the RecentlyUsedList source set in the designer, so suggestions come
				// from the items just loaded.
				serverComboBox.AutoCompleteMode = AutoCompleteMode.SuggestAppend;
				serverComboBox.AutoCompleteSource = AutoCompleteSource.ListItems;
				// Logon...
				useCredsCheckBox.Checked = settings.UseCredentials;
				forceNlaCheckBox.Checked = settings.ForceNla;
				// Sets the same enabled state that useCredsCheckBox_CheckedChanged applies. This
				// keeps the fields right even when assigning Checked raised no change event.
				usernameLabel.Enabled = useCredsCheckBox.Checked;
				usernameTextBox.Enabled = useCredsCheckBox.Checked;
				usernameTextBox.Text = settings.Username;
				passwordLabel.Enabled = useCredsCheckBox.Checked;
				passwordTextBox.Enabled = useCredsCheckBox.Checked;
				passwordTextBox.Text= settings.Password;
				domainLabel.Enabled = useCredsCheckBox.Checked;
				domainTextBox.Enabled = useCredsCheckBox.Checked;
				domainTextBox.Text = settings.Domain;
				// Connection...
				connNameTextBox.Text = settings.Connection;
				// Display...
				resolutionTrackBar.Value = ObderenRdpSettings.DisplaySizes.IndexOf(settings.DisplaySize);
				// Assigning Value in code does not raise Scroll, so the handler is called directly
				// to update the size label. IndexOf returns -1 for a size not in the list, and the
				// track bar rejects that value, which sends control to the outer catch.
				resolutionTrackBar_Scroll(null, null);
				// Setting SelectedIndex raises colorsComboBox_SelectedIndexChanged, which swaps
				// the color strip image to match.
				colorsComboBox.SelectedIndex = ObderenRdpSettings.ColorDepths.IndexOf(settings.ColorDepth);
				// Sound...
				soundComboBox.SelectedIndex = ObderenRdpSettings.SoundBehavior.IndexOf(settings.Sound);
				// Keyboard...
				keyboardComboBox.SelectedIndex = ObderenRdpSettings.KeyboardBehavior.IndexOf(settings.Keyboard);
				// Local Devices...
				printersCheckBox.Checked = settings.MapPrinters;
				serialPortsCheckBox.Checked = settings.MapComPorts;
				parallelPortsCheckBox.Checked = settings.MapLPTPorts;
				drivesCheckBox.Checked = settings.MapDrives;
				smartCardsCheckBox.Checked = settings.MapSmartCards;
				localDrivesCheckBox.Checked = settings.MapLocalDrive;
				// Programs...
				startProgramCheckBox.Checked = settings.UseProgram;
				programPathTextBox.Text = settings.CommandLine;
				startupPathTextBox.Text = settings.WorkingDirectory;
				// Experience...
				performanceComboBox.DataSource = EnumHelper.GetBindingList<RdpExperience>();
				// Each item in the binding list shows its Display member and yields its Value
				// member as SelectedValue.
				performanceComboBox.DisplayMember = "Display";
				performanceComboBox.ValueMember = "Value";
				// The handler is attached after DataSource is set, so binding the list does not
				// overwrite any checkboxes.
				performanceComboBox.SelectedIndexChanged += new EventHandler(performanceComboBox_SelectedIndexChanged);
				// This assignment runs the handler, which sets the six experience checkboxes to
				// presets. The lines after it then put back the saved values, so their order must
				// stay after this line.
				performanceComboBox.SelectedValue = settings.Experience;
				desktopBackgroudCheckBox.Checked = settings.ShowDesktopBackground;
				fontSmoothingCheckBox.Checked = settings.EnableFontSmoothing;
				desktopCompositionCheckBox.Checked = settings.ShowDesktopComposition;
				fullWindowDragCheckBox.Checked = settings.ShowDragContents;
				menuAnimationsCheckBox.Checked = settings.ShowAnimations;
				visualStylesCheckBox.Checked = settings.EnableVisualStyles;

				// These four options are not touched by the performance handler, so their order
				// relative to it does not matter.
				compressionCheckBox.Checked = settings.EnableCompression;
				bitmapCachingCheckBox.Checked = settings.EnableBitmapCaching;
				remoteFxCheckBox.Checked = settings.EnableRemoteFx;
				useHwRenderingCheckBox.Checked = settings.UseHwRendering;
			} catch (Exception ex) {
				// The whole fill-in is wrapped so that a bad registry entry or an unmatched index
				// is reported to the user instead of failing the dialog.
				MessageBox.Show("Exception occurred loading registry data. (" + ex.Message + ")", "Linux RDP Configuration Plugin Error");
			}
		}

		/// <summary>
		/// Focus is moved here rather than in Load, because a control cannot take focus before the
		/// form is visible.
		/// </summary>
		private void RdpCfgForm_Shown(object sender, EventArgs e) {
			serverComboBox.Focus();
		}
		/// <summary>
		/// Make sure we got good stuff and save it off.
		/// </summary>
		/// <param name="sender">Standard as sender.</param>
		/// <param name="e">Standard event arguments.</param>
		private void saveButton_Click(object sender, System.EventArgs e) {
			// Validation must come first: CommitSettings reads the server text and assumes it is
			// not empty. On failure the dialog stays open with valid set to false.
			if (ValidateFields()) {
				CommitSettings();
				// Only Save sets OK. The designer binds the Cancel button to DialogResult.Cancel,
				// which closes the dialog without calling CommitSettings.
				this.DialogResult = DialogResult.OK;
				this.Close();
			}
		}
		private void helpButton_Click(object sender, System.EventArgs e) {
		}
		private void serverComboBox_Validated(object sender, EventArgs e) {
		}

		/// <summary>
		/// The username, password and domain fields are editable only while saved credentials are
		/// in use.
		/// </summary>
		private void useCredsCheckBox_CheckedChanged(object sender, EventArgs e) {
			usernameLabel.Enabled = useCredsCheckBox.Checked;
			usernameTextBox.Enabled = useCredsCheckBox.Checked;
			passwordLabel.Enabled = useCredsCheckBox.Checked;
			passwordTextBox.Enabled = useCredsCheckBox.Checked;
			domainLabel.Enabled = useCredsCheckBox.Checked;
			domainTextBox.Enabled = useCredsCheckBox.Checked;
		}

		private void resolutionTrackBar_Scroll(object sender, EventArgs e) {
			// The track bar maximum is 13, so positions 0 to 12 show a size from DisplaySizes and
			// position 13 shows "Full Screen".
			if (resolutionTrackBar.Value == resolutionTrackBar.Maximum) {
				resolutionLabel.Text = "Full Screen";
			} else {
				resolutionLabel.Text = ObderenRdpSettings.DisplaySizes[resolutionTrackBar.Value] + " pixels";
			}
		}

		private void colorsComboBox_SelectedIndexChanged(object sender, EventArgs e) {
			// The image list holds five strips keyed in the same order as the five color items.
			// For example, index 2, "High Color (16 bit)", shows colors16bit.bmp.
			colorStripPictureBox.Image = colorStripImageList.Images[colorsComboBox.SelectedIndex];
		}

		private void startProgramCheckBox_CheckedChanged(object sender, EventArgs e) {
			programPathLabel.Enabled = startProgramCheckBox.Checked;
			programPathTextBox.Enabled = startProgramCheckBox.Checked;
			startupPathLabel.Enabled = startProgramCheckBox.Checked;
			startupPathTextBox.Enabled = startProgramCheckBox.Checked;
		}

		/// <summary>
		/// Choosing LAN checks background, font smoothing, drag contents and animations, and any
		/// other choice clears them. Composition and visual styles depend on the enum's numeric
		/// value instead: they are checked for 1 and above, so a value of 0 leaves both cleared.
		/// </summary>
		private void performanceComboBox_SelectedIndexChanged(object sender, EventArgs e) {
            RdpExperience exp = (RdpExperience)performanceComboBox.SelectedValue;
            desktopBackgroudCheckBox.Checked = exp == RdpExperience.LAN;
			fontSmoothingCheckBox.Checked = exp == RdpExperience.LAN;
			desktopCompositionCheckBox.Checked = (int)exp >= 1;
            fullWindowDragCheckBox.Checked = exp == RdpExperience.LAN;
            menuAnimationsCheckBox.Checked = exp == RdpExperience.LAN;
            visualStylesCheckBox.Checked = (int)exp >= 1;
        }
        #endregion

        #region Private methods
        /// <summary>
        /// Disposes the designer container, which owns the image list and the tooltip, before base
        /// Dispose releases the form's controls.
        /// </summary>
        protected override void Dispose( bool disposing ) {
			if( disposing && null != components) {
				components.Dispose();
			}
			base.Dispose( disposing );
		}
		#region Generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ObderenRdpCfgForm));
			this.colorStripImageList = new System.Windows.Forms.ImageList(this.components);
			this.bannerPictureBox = new System.Windows.Forms.PictureBox();
			this.saveButton = new System.Windows.Forms.Button();
			this.cancelButton = new System.Windows.Forms.Button();
			this.helpButton = new System.Windows.Forms.Button();
			this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
			this.serverComboBox = new System.Windows.Forms.ComboBox();
			this.usernameTextBox = new System.Windows.Forms.TextBox();
			this.passwordTextBox = new System.Windows.Forms.TextBox();
			this.domainTextBox = new System.Windows.Forms.TextBox();
			this.connNameTextBox = new System.Windows.Forms.TextBox();
			this.folderBrowserDialog1 = new System.Windows.Forms.FolderBrowserDialog();
			this.experieanceTabPage = new System.Windows.Forms.TabPage();
			this.performanceGroupBox = new System.Windows.Forms.GroupBox();
			this.fontSmoothingCheckBox = new System.Windows.Forms.CheckBox();
			this.visualStylesCheckBox = new System.Windows.Forms.CheckBox();
			this.menuAnimationsCheckBox = new System.Windows.Forms.CheckBox();
			this.fullWindowDragCheckBox = new System.Windows.Forms.CheckBox();
			this.desktopBackgroudCheckBox = new System.Windows.Forms.CheckBox();
			this.desktopCompositionCheckBox = new System.Windows.Forms.CheckBox();
			this.performanceComboBox = new System.Windows.Forms.ComboBox();
			this.label14 = new System.Windows.Forms.Label();
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.remoteFxCheckBox = new System.Windows.Forms.CheckBox();
			this.useHwRenderingCheckBox = new System.Windows.Forms.CheckBox();
			this.bitmapCachingCheckBox = new System.Windows.Forms.CheckBox();
			this.compressionCheckBox = new System.Windows.Forms.CheckBox();
			this.programsTabPage = new System.Windows.Forms.TabPage();
			this.startProgramGroupBox = new System.Windows.Forms.GroupBox();
			this.startupPathTextBox = new System.Windows.Forms.TextBox();
			this.startupPathLabel = new System.Windows.Forms.Label();
			this.programPathTextBox = new System.Windows.Forms.TextBox();
			this.programPathLabel = new System.Windows.Forms.Label();
			this.startProgramCheckBox = new System.Windows.Forms.CheckBox();
			this.programsPictureBox = new System.Windows.Forms.PictureBox();
			this.localResourcesTabPage = new System.Windows.Forms.TabPage();
			this.resourcesGroupBox = new System.Windows.Forms.GroupBox();
			this.localDrivesCheckBox = new System.Windows.Forms.CheckBox();
			this.serialPortsCheckBox = new System.Windows.Forms.CheckBox();
			this.drivesCheckBox = new System.Windows.Forms.CheckBox();
			this.smartCardsCheckBox = new System.Windows.Forms.CheckBox();
			this.parallelPortsCheckBox = new System.Windows.Forms.CheckBox();
			this.printersCheckBox = new System.Windows.Forms.CheckBox();
			this.label11 = new System.Windows.Forms.Label();
			this.devicesPictureBox = new System.Windows.Forms.PictureBox();
			this.keyboardGroupBox = new System.Windows.Forms.GroupBox();
			this.keyboardComboBox = new System.Windows.Forms.ComboBox();
			this.label10 = new System.Windows.Forms.Label();
			this.keyboardPictureBox = new System.Windows.Forms.PictureBox();
			this.soundGroupBox = new System.Windows.Forms.GroupBox();
			this.soundComboBox = new System.Windows.Forms.ComboBox();
			this.soundPictureBox = new System.Windows.Forms.PictureBox();
			this.displayTabPage = new System.Windows.Forms.TabPage();
			this.colorsGroupBox = new System.Windows.Forms.GroupBox();
			this.label9 = new System.Windows.Forms.Label();
			this.colorStripPictureBox = new System.Windows.Forms.PictureBox();
			this.colorsComboBox = new System.Windows.Forms.ComboBox();
			this.colorsPictureBox = new System.Windows.Forms.PictureBox();
			this.deskSizeGroupBox = new System.Windows.Forms.GroupBox();
			this.resolutionLabel = new System.Windows.Forms.Label();
			this.label8 = new System.Windows.Forms.Label();
			this.label7 = new System.Windows.Forms.Label();
			this.resolutionTrackBar = new System.Windows.Forms.TrackBar();
			this.label6 = new System.Windows.Forms.Label();
			this.deskPictureBox = new System.Windows.Forms.PictureBox();
			this.generalTabPage = new System.Windows.Forms.TabPage();
			this.connectionGroupBox = new System.Windows.Forms.GroupBox();
			this.forceNlaCheckBox = new System.Windows.Forms.CheckBox();
			this.label5 = new System.Windows.Forms.Label();
			this.label4 = new System.Windows.Forms.Label();
			this.connPictureBox = new System.Windows.Forms.PictureBox();
			this.logonGroupBox = new System.Windows.Forms.GroupBox();
			this.domainLabel = new System.Windows.Forms.Label();
			this.passwordLabel = new System.Windows.Forms.Label();
			this.useCredsCheckBox = new System.Windows.Forms.CheckBox();
			this.usernameLabel = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			this.logonPictureBox = new System.Windows.Forms.PictureBox();
			this.rdpTabControl = new System.Windows.Forms.TabControl();
			((System.ComponentModel.ISupportInitialize)(this.bannerPictureBox)).BeginInit();
			this.experieanceTabPage.SuspendLayout();
			this.performanceGroupBox.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
			this.programsTabPage.SuspendLayout();
			this.startProgramGroupBox.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.programsPictureBox)).BeginInit();
			this.localResourcesTabPage.SuspendLayout();
			this.resourcesGroupBox.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.devicesPictureBox)).BeginInit();
			this.keyboardGroupBox.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.keyboardPictureBox)).BeginInit();
			this.soundGroupBox.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.soundPictureBox)).BeginInit();
			this.displayTabPage.SuspendLayout();
			this.colorsGroupBox.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.colorStripPictureBox)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.colorsPictureBox)).BeginInit();
			this.deskSizeGroupBox.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.resolutionTrackBar)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.deskPictureBox)).BeginInit();
			this.generalTabPage.SuspendLayout();
			this.connectionGroupBox.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.connPictureBox)).BeginInit();
			this.logonGroupBox.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.logonPictureBox)).BeginInit();
			this.rdpTabControl.SuspendLayout();
			this.SuspendLayout();
			// 
			// colorStripImageList
			// 
			this.colorStripImageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("colorStripImageList.ImageStream")));
			this.colorStripImageList.TransparentColor = System.Drawing.Color.Transparent;
			this.colorStripImageList.Images.SetKeyName(0, "colors256.bmp");
			this.colorStripImageList.Images.SetKeyName(1, "colors15bit.bmp");
			this.colorStripImageList.Images.SetKeyName(2, "colors16bit.bmp");
			this.colorStripImageList.Images.SetKeyName(3, "colors24bit.bmp");
			this.colorStripImageList.Images.SetKeyName(4, "colors32bit.bmp");
			// 
			// bannerPictureBox
			// 
			this.bannerPictureBox.Image = global::Brimelio.Manager.Plugins.ObderenRdpPlugin.Properties.Resources.rdp_banner;
			this.bannerPictureBox.Location = new System.Drawing.Point(0, 0);
			this.bannerPictureBox.Name = "bannerPictureBox";
			this.bannerPictureBox.Size = new System.Drawing.Size(405, 72);
			this.bannerPictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.bannerPictureBox.TabIndex = 0;
			this.bannerPictureBox.TabStop = false;
			// 
			// saveButton
			// 
			this.saveButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.saveButton.Location = new System.Drawing.Point(161, 433);
			this.saveButton.Name = "saveButton";
			this.saveButton.Size = new System.Drawing.Size(75, 23);
			this.saveButton.TabIndex = 1;
			this.saveButton.Text = "&Save";
			this.saveButton.UseVisualStyleBackColor = true;
			this.saveButton.Click += new System.EventHandler(this.saveButton_Click);
			// 
			// cancelButton
			// 
			this.cancelButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancelButton.Location = new System.Drawing.Point(242, 433);
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.Size = new System.Drawing.Size(75, 23);
			this.cancelButton.TabIndex = 2;
			this.cancelButton.Text = "&Cancel";
			this.cancelButton.UseVisualStyleBackColor = true;
			// 
			// helpButton
			// 
			this.helpButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.helpButton.Location = new System.Drawing.Point(323, 433);
			this.helpButton.Name = "helpButton";
			this.helpButton.Size = new System.Drawing.Size(75, 23);
			this.helpButton.TabIndex = 3;
			this.helpButton.Text = "&Help";
			this.helpButton.UseVisualStyleBackColor = true;
			this.helpButton.Click += new System.EventHandler(this.helpButton_Click);
			// 
			// serverComboBox
			// 
			this.serverComboBox.AutoCompleteSource = System.Windows.Forms.AutoCompleteSource.RecentlyUsedList;
			this.serverComboBox.FormattingEnabled = true;
			this.serverComboBox.Location = new System.Drawing.Point(128, 42);
			this.serverComboBox.Name = "serverComboBox";
			this.serverComboBox.Size = new System.Drawing.Size(219, 21);
			this.serverComboBox.TabIndex = 2;
			this.toolTip1.SetToolTip(this.serverComboBox, "Enter the name or IP address of the remote computer.");
			this.serverComboBox.Validated += new System.EventHandler(this.serverComboBox_Validated);
			// 
			// usernameTextBox
			// 
			this.usernameTextBox.Enabled = false;
			this.usernameTextBox.Location = new System.Drawing.Point(128, 98);
			this.usernameTextBox.Name = "usernameTextBox";
			this.usernameTextBox.Size = new System.Drawing.Size(219, 20);
			this.usernameTextBox.TabIndex = 5;
			this.toolTip1.SetToolTip(this.usernameTextBox, "Specify the default user name to use for this connection. Make certain\r\nto includ" +
        "e the domain or computer name.  i.e. domain\\user");
			// 
			// passwordTextBox
			// 
			this.passwordTextBox.Enabled = false;
			this.passwordTextBox.Location = new System.Drawing.Point(128, 124);
			this.passwordTextBox.Name = "passwordTextBox";
			this.passwordTextBox.Size = new System.Drawing.Size(219, 20);
			this.passwordTextBox.TabIndex = 7;
			this.toolTip1.SetToolTip(this.passwordTextBox, "Specify the default user name to use for this connection. Make certain\r\nto includ" +
        "e the domain or computer name.  i.e. domain\\user");
			this.passwordTextBox.UseSystemPasswordChar = true;
			// 
			// domainTextBox
			// 
			this.domainTextBox.Enabled = false;
			this.domainTextBox.Location = new System.Drawing.Point(128, 150);
			this.domainTextBox.Name = "domainTextBox";
			this.domainTextBox.Size = new System.Drawing.Size(219, 20);
			this.domainTextBox.TabIndex = 9;
			this.toolTip1.SetToolTip(this.domainTextBox, "Specify the default user name to use for this connection. Make certain\r\nto includ" +
        "e the domain or computer name.  i.e. domain\\user");
			// 
			// connNameTextBox
			// 
			this.connNameTextBox.Location = new System.Drawing.Point(128, 43);
			this.connNameTextBox.Name = "connNameTextBox";
			this.connNameTextBox.Size = new System.Drawing.Size(219, 20);
			this.connNameTextBox.TabIndex = 2;
			this.toolTip1.SetToolTip(this.connNameTextBox, "Specify the name to save the connection as.");
			// 
			// experieanceTabPage
			// 
			this.experieanceTabPage.BackColor = System.Drawing.SystemColors.ControlLightLight;
			this.experieanceTabPage.Controls.Add(this.performanceGroupBox);
			this.experieanceTabPage.Controls.Add(this.remoteFxCheckBox);
			this.experieanceTabPage.Controls.Add(this.useHwRenderingCheckBox);
			this.experieanceTabPage.Controls.Add(this.bitmapCachingCheckBox);
			this.experieanceTabPage.Controls.Add(this.compressionCheckBox);
			this.experieanceTabPage.Location = new System.Drawing.Point(4, 22);
			this.experieanceTabPage.Name = "experieanceTabPage";
			this.experieanceTabPage.Padding = new System.Windows.Forms.Padding(3);
			this.experieanceTabPage.Size = new System.Drawing.Size(384, 321);
			this.experieanceTabPage.TabIndex = 4;
			this.experieanceTabPage.Text = "Experience";
			// 
			// performanceGroupBox
			// 
			this.performanceGroupBox.Controls.Add(this.fontSmoothingCheckBox);
			this.performanceGroupBox.Controls.Add(this.visualStylesCheckBox);
			this.performanceGroupBox.Controls.Add(this.menuAnimationsCheckBox);
			this.performanceGroupBox.Controls.Add(this.fullWindowDragCheckBox);
			this.performanceGroupBox.Controls.Add(this.desktopBackgroudCheckBox);
			this.performanceGroupBox.Controls.Add(this.desktopCompositionCheckBox);
			this.performanceGroupBox.Controls.Add(this.performanceComboBox);
			this.performanceGroupBox.Controls.Add(this.label14);
			this.performanceGroupBox.Controls.Add(this.pictureBox1);
			this.performanceGroupBox.Location = new System.Drawing.Point(5, 6);
			this.performanceGroupBox.Name = "performanceGroupBox";
			this.performanceGroupBox.Size = new System.Drawing.Size(375, 213);
			this.performanceGroupBox.TabIndex = 0;
			this.performanceGroupBox.TabStop = false;
			this.performanceGroupBox.Text = "&Performance";
			// 
			// fontSmoothingCheckBox
			// 
			this.fontSmoothingCheckBox.AutoSize = true;
			this.fontSmoothingCheckBox.Location = new System.Drawing.Point(67, 94);
			this.fontSmoothingCheckBox.Name = "fontSmoothingCheckBox";
			this.fontSmoothingCheckBox.Size = new System.Drawing.Size(98, 17);
			this.fontSmoothingCheckBox.TabIndex = 14;
			this.fontSmoothingCheckBox.Text = "Font smoothing";
			this.fontSmoothingCheckBox.UseVisualStyleBackColor = true;
			// 
			// visualStylesCheckBox
			// 
			this.visualStylesCheckBox.AutoSize = true;
			this.visualStylesCheckBox.Location = new System.Drawing.Point(67, 186);
			this.visualStylesCheckBox.Name = "visualStylesCheckBox";
			this.visualStylesCheckBox.Size = new System.Drawing.Size(83, 17);
			this.visualStylesCheckBox.TabIndex = 10;
			this.visualStylesCheckBox.Text = "Visual styles";
			this.visualStylesCheckBox.UseVisualStyleBackColor = true;
			// 
			// menuAnimationsCheckBox
			// 
			this.menuAnimationsCheckBox.AutoSize = true;
			this.menuAnimationsCheckBox.Location = new System.Drawing.Point(67, 163);
			this.menuAnimationsCheckBox.Name = "menuAnimationsCheckBox";
			this.menuAnimationsCheckBox.Size = new System.Drawing.Size(161, 17);
			this.menuAnimationsCheckBox.TabIndex = 9;
			this.menuAnimationsCheckBox.Text = "Menu and window animation";
			this.menuAnimationsCheckBox.UseVisualStyleBackColor = true;
			// 
			// fullWindowDragCheckBox
			// 
			this.fullWindowDragCheckBox.AutoSize = true;
			this.fullWindowDragCheckBox.Location = new System.Drawing.Point(67, 140);
			this.fullWindowDragCheckBox.Name = "fullWindowDragCheckBox";
			this.fullWindowDragCheckBox.Size = new System.Drawing.Size(207, 17);
			this.fullWindowDragCheckBox.TabIndex = 8;
			this.fullWindowDragCheckBox.Text = "Show window contents while dragging";
			this.fullWindowDragCheckBox.UseVisualStyleBackColor = true;
			// 
			// desktopBackgroudCheckBox
			// 
			this.desktopBackgroudCheckBox.AutoSize = true;
			this.desktopBackgroudCheckBox.Location = new System.Drawing.Point(67, 71);
			this.desktopBackgroudCheckBox.Name = "desktopBackgroudCheckBox";
			this.desktopBackgroudCheckBox.Size = new System.Drawing.Size(126, 17);
			this.desktopBackgroudCheckBox.TabIndex = 7;
			this.desktopBackgroudCheckBox.Text = "Desktop background";
			this.desktopBackgroudCheckBox.UseVisualStyleBackColor = true;
			// 
			// desktopCompositionCheckBox
			// 
			this.desktopCompositionCheckBox.AutoSize = true;
			this.desktopCompositionCheckBox.Location = new System.Drawing.Point(67, 117);
			this.desktopCompositionCheckBox.Name = "desktopCompositionCheckBox";
			this.desktopCompositionCheckBox.Size = new System.Drawing.Size(125, 17);
			this.desktopCompositionCheckBox.TabIndex = 6;
			this.desktopCompositionCheckBox.Text = "Desktop composition";
			this.desktopCompositionCheckBox.UseVisualStyleBackColor = true;
			// 
			// performanceComboBox
			// 
			this.performanceComboBox.FormattingEnabled = true;
			this.performanceComboBox.Location = new System.Drawing.Point(67, 38);
			this.performanceComboBox.Name = "performanceComboBox";
			this.performanceComboBox.Size = new System.Drawing.Size(237, 21);
			this.performanceComboBox.TabIndex = 1;
			// 
			// label14
			// 
			this.label14.AutoSize = true;
			this.label14.Location = new System.Drawing.Point(64, 18);
			this.label14.Name = "label14";
			this.label14.Size = new System.Drawing.Size(267, 13);
			this.label14.TabIndex = 0;
			this.label14.Text = "Choose the connection speed to optimize performance.";
			// 
			// pictureBox1
			// 
			this.pictureBox1.Image = global::Brimelio.Manager.Plugins.ObderenRdpPlugin.Properties.Resources.performance;
			this.pictureBox1.Location = new System.Drawing.Point(18, 20);
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.Size = new System.Drawing.Size(32, 32);
			this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.pictureBox1.TabIndex = 0;
			this.pictureBox1.TabStop = false;
			// 
			// remoteFxCheckBox
			// 
			this.remoteFxCheckBox.AutoSize = true;
			this.remoteFxCheckBox.Location = new System.Drawing.Point(23, 271);
			this.remoteFxCheckBox.Name = "remoteFxCheckBox";
			this.remoteFxCheckBox.Size = new System.Drawing.Size(112, 17);
			this.remoteFxCheckBox.TabIndex = 11;
			this.remoteFxCheckBox.Text = "Enable RemoteFX";
			this.remoteFxCheckBox.UseVisualStyleBackColor = true;
			// 
			// useHwRenderingCheckBox
			// 
			this.useHwRenderingCheckBox.AutoSize = true;
			this.useHwRenderingCheckBox.Location = new System.Drawing.Point(23, 294);
			this.useHwRenderingCheckBox.Name = "useHwRenderingCheckBox";
			this.useHwRenderingCheckBox.Size = new System.Drawing.Size(191, 17);
			this.useHwRenderingCheckBox.TabIndex = 12;
			this.useHwRenderingCheckBox.Text = "Use Hardware Graphics Rendering";
			this.useHwRenderingCheckBox.UseVisualStyleBackColor = true;
			// 
			// bitmapCachingCheckBox
			// 
			this.bitmapCachingCheckBox.AutoSize = true;
			this.bitmapCachingCheckBox.Location = new System.Drawing.Point(23, 248);
			this.bitmapCachingCheckBox.Name = "bitmapCachingCheckBox";
			this.bitmapCachingCheckBox.Size = new System.Drawing.Size(136, 17);
			this.bitmapCachingCheckBox.TabIndex = 5;
			this.bitmapCachingCheckBox.Text = "Enable Bitm&ap Caching";
			this.bitmapCachingCheckBox.UseVisualStyleBackColor = true;
			// 
			// compressionCheckBox
			// 
			this.compressionCheckBox.AutoSize = true;
			this.compressionCheckBox.Location = new System.Drawing.Point(23, 225);
			this.compressionCheckBox.Name = "compressionCheckBox";
			this.compressionCheckBox.Size = new System.Drawing.Size(122, 17);
			this.compressionCheckBox.TabIndex = 3;
			this.compressionCheckBox.Text = "Enable &Compression";
			this.compressionCheckBox.UseVisualStyleBackColor = true;
			// 
			// programsTabPage
			// 
			this.programsTabPage.BackColor = System.Drawing.SystemColors.ControlLightLight;
			this.programsTabPage.Controls.Add(this.startProgramGroupBox);
			this.programsTabPage.Location = new System.Drawing.Point(4, 22);
			this.programsTabPage.Name = "programsTabPage";
			this.programsTabPage.Padding = new System.Windows.Forms.Padding(3);
			this.programsTabPage.Size = new System.Drawing.Size(384, 321);
			this.programsTabPage.TabIndex = 3;
			this.programsTabPage.Text = "Programs";
			// 
			// startProgramGroupBox
			// 
			this.startProgramGroupBox.Controls.Add(this.startupPathTextBox);
			this.startProgramGroupBox.Controls.Add(this.startupPathLabel);
			this.startProgramGroupBox.Controls.Add(this.programPathTextBox);
			this.startProgramGroupBox.Controls.Add(this.programPathLabel);
			this.startProgramGroupBox.Controls.Add(this.startProgramCheckBox);
			this.startProgramGroupBox.Controls.Add(this.programsPictureBox);
			this.startProgramGroupBox.Location = new System.Drawing.Point(5, 6);
			this.startProgramGroupBox.Name = "startProgramGroupBox";
			this.startProgramGroupBox.Size = new System.Drawing.Size(375, 151);
			this.startProgramGroupBox.TabIndex = 0;
			this.startProgramGroupBox.TabStop = false;
			this.startProgramGroupBox.Text = "Start a program";
			// 
			// startupPathTextBox
			// 
			this.startupPathTextBox.Enabled = false;
			this.startupPathTextBox.Location = new System.Drawing.Point(67, 110);
			this.startupPathTextBox.Name = "startupPathTextBox";
			this.startupPathTextBox.Size = new System.Drawing.Size(280, 20);
			this.startupPathTextBox.TabIndex = 4;
			// 
			// startupPathLabel
			// 
			this.startupPathLabel.AutoSize = true;
			this.startupPathLabel.Enabled = false;
			this.startupPathLabel.Location = new System.Drawing.Point(64, 94);
			this.startupPathLabel.Name = "startupPathLabel";
			this.startupPathLabel.Size = new System.Drawing.Size(134, 13);
			this.startupPathLabel.TabIndex = 3;
			this.startupPathLabel.Text = "S&tart in the following folder:";
			// 
			// programPathTextBox
			// 
			this.programPathTextBox.Enabled = false;
			this.programPathTextBox.Location = new System.Drawing.Point(67, 62);
			this.programPathTextBox.Name = "programPathTextBox";
			this.programPathTextBox.Size = new System.Drawing.Size(280, 20);
			this.programPathTextBox.TabIndex = 2;
			// 
			// programPathLabel
			// 
			this.programPathLabel.AutoSize = true;
			this.programPathLabel.Enabled = false;
			this.programPathLabel.Location = new System.Drawing.Point(64, 46);
			this.programPathLabel.Name = "programPathLabel";
			this.programPathLabel.Size = new System.Drawing.Size(139, 13);
			this.programPathLabel.TabIndex = 1;
			this.programPathLabel.Text = "&Program path and file name:";
			// 
			// startProgramCheckBox
			// 
			this.startProgramCheckBox.AutoSize = true;
			this.startProgramCheckBox.Location = new System.Drawing.Point(67, 20);
			this.startProgramCheckBox.Name = "startProgramCheckBox";
			this.startProgramCheckBox.Size = new System.Drawing.Size(222, 17);
			this.startProgramCheckBox.TabIndex = 0;
			this.startProgramCheckBox.Text = "St&art the following program on connection";
			this.startProgramCheckBox.UseVisualStyleBackColor = true;
			this.startProgramCheckBox.CheckedChanged += new System.EventHandler(this.startProgramCheckBox_CheckedChanged);
			// 
			// programsPictureBox
			// 
			this.programsPictureBox.Image = global::Brimelio.Manager.Plugins.ObderenRdpPlugin.Properties.Resources.programs;
			this.programsPictureBox.Location = new System.Drawing.Point(18, 20);
			this.programsPictureBox.Name = "programsPictureBox";
			this.programsPictureBox.Size = new System.Drawing.Size(32, 32);
			this.programsPictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.programsPictureBox.TabIndex = 0;
			this.programsPictureBox.TabStop = false;
			// 
			// localResourcesTabPage
			// 
			this.localResourcesTabPage.BackColor = System.Drawing.SystemColors.ControlLightLight;
			this.localResourcesTabPage.Controls.Add(this.resourcesGroupBox);
			this.localResourcesTabPage.Controls.Add(this.keyboardGroupBox);
			this.localResourcesTabPage.Controls.Add(this.soundGroupBox);
			this.localResourcesTabPage.Location = new System.Drawing.Point(4, 22);
			this.localResourcesTabPage.Name = "localResourcesTabPage";
			this.localResourcesTabPage.Padding = new System.Windows.Forms.Padding(3);
			this.localResourcesTabPage.Size = new System.Drawing.Size(384, 321);
			this.localResourcesTabPage.TabIndex = 2;
			this.localResourcesTabPage.Text = "Local Resources";
			// 
			// resourcesGroupBox
			// 
			this.resourcesGroupBox.Controls.Add(this.localDrivesCheckBox);
			this.resourcesGroupBox.Controls.Add(this.serialPortsCheckBox);
			this.resourcesGroupBox.Controls.Add(this.drivesCheckBox);
			this.resourcesGroupBox.Controls.Add(this.smartCardsCheckBox);
			this.resourcesGroupBox.Controls.Add(this.parallelPortsCheckBox);
			this.resourcesGroupBox.Controls.Add(this.printersCheckBox);
			this.resourcesGroupBox.Controls.Add(this.label11);
			this.resourcesGroupBox.Controls.Add(this.devicesPictureBox);
			this.resourcesGroupBox.Location = new System.Drawing.Point(5, 159);
			this.resourcesGroupBox.Name = "resourcesGroupBox";
			this.resourcesGroupBox.Size = new System.Drawing.Size(375, 128);
			this.resourcesGroupBox.TabIndex = 2;
			this.resourcesGroupBox.TabStop = false;
			this.resourcesGroupBox.Text = "Local devices and resources";
			// 
			// localDrivesCheckBox
			// 
			this.localDrivesCheckBox.AutoSize = true;
			this.localDrivesCheckBox.Location = new System.Drawing.Point(170, 101);
			this.localDrivesCheckBox.Name = "localDrivesCheckBox";
			this.localDrivesCheckBox.Size = new System.Drawing.Size(85, 17);
			this.localDrivesCheckBox.TabIndex = 6;
			this.localDrivesCheckBox.Text = "&Local Drives";
			this.localDrivesCheckBox.UseVisualStyleBackColor = true;
			// 
			// serialPortsCheckBox
			// 
			this.serialPortsCheckBox.AutoSize = true;
			this.serialPortsCheckBox.Location = new System.Drawing.Point(170, 54);
			this.serialPortsCheckBox.Name = "serialPortsCheckBox";
			this.serialPortsCheckBox.Size = new System.Drawing.Size(78, 17);
			this.serialPortsCheckBox.TabIndex = 3;
			this.serialPortsCheckBox.Text = "Serial po&rts";
			this.serialPortsCheckBox.UseVisualStyleBackColor = true;
			// 
			// drivesCheckBox
			// 
			this.drivesCheckBox.AutoSize = true;
			this.drivesCheckBox.Location = new System.Drawing.Point(67, 78);
			this.drivesCheckBox.Name = "drivesCheckBox";
			this.drivesCheckBox.Size = new System.Drawing.Size(56, 17);
			this.drivesCheckBox.TabIndex = 2;
			this.drivesCheckBox.Text = "&Drives";
			this.drivesCheckBox.UseVisualStyleBackColor = true;
			// 
			// smartCardsCheckBox
			// 
			this.smartCardsCheckBox.AutoSize = true;
			this.smartCardsCheckBox.Location = new System.Drawing.Point(67, 101);
			this.smartCardsCheckBox.Name = "smartCardsCheckBox";
			this.smartCardsCheckBox.Size = new System.Drawing.Size(82, 17);
			this.smartCardsCheckBox.TabIndex = 5;
			this.smartCardsCheckBox.Text = "S&mart cards";
			this.smartCardsCheckBox.UseVisualStyleBackColor = true;
			// 
			// parallelPortsCheckBox
			// 
			this.parallelPortsCheckBox.AutoSize = true;
			this.parallelPortsCheckBox.Location = new System.Drawing.Point(170, 78);
			this.parallelPortsCheckBox.Name = "parallelPortsCheckBox";
			this.parallelPortsCheckBox.Size = new System.Drawing.Size(86, 17);
			this.parallelPortsCheckBox.TabIndex = 4;
			this.parallelPortsCheckBox.Text = "P&arallel ports";
			this.parallelPortsCheckBox.UseVisualStyleBackColor = true;
			// 
			// printersCheckBox
			// 
			this.printersCheckBox.AutoSize = true;
			this.printersCheckBox.Location = new System.Drawing.Point(67, 54);
			this.printersCheckBox.Name = "printersCheckBox";
			this.printersCheckBox.Size = new System.Drawing.Size(61, 17);
			this.printersCheckBox.TabIndex = 1;
			this.printersCheckBox.Text = "Prin&ters";
			this.printersCheckBox.UseVisualStyleBackColor = true;
			// 
			// label11
			// 
			this.label11.AutoSize = true;
			this.label11.Location = new System.Drawing.Point(64, 16);
			this.label11.Name = "label11";
			this.label11.Size = new System.Drawing.Size(280, 26);
			this.label11.TabIndex = 0;
			this.label11.Text = "Select the devices and resources you want to use in your \r\nremote session:";
			// 
			// devicesPictureBox
			// 
			this.devicesPictureBox.Image = global::Brimelio.Manager.Plugins.ObderenRdpPlugin.Properties.Resources.devices;
			this.devicesPictureBox.Location = new System.Drawing.Point(18, 20);
			this.devicesPictureBox.Name = "devicesPictureBox";
			this.devicesPictureBox.Size = new System.Drawing.Size(32, 32);
			this.devicesPictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.devicesPictureBox.TabIndex = 0;
			this.devicesPictureBox.TabStop = false;
			// 
			// keyboardGroupBox
			// 
			this.keyboardGroupBox.Controls.Add(this.keyboardComboBox);
			this.keyboardGroupBox.Controls.Add(this.label10);
			this.keyboardGroupBox.Controls.Add(this.keyboardPictureBox);
			this.keyboardGroupBox.Location = new System.Drawing.Point(5, 72);
			this.keyboardGroupBox.Name = "keyboardGroupBox";
			this.keyboardGroupBox.Size = new System.Drawing.Size(375, 81);
			this.keyboardGroupBox.TabIndex = 1;
			this.keyboardGroupBox.TabStop = false;
			this.keyboardGroupBox.Text = "&Keyboard";
			// 
			// keyboardComboBox
			// 
			this.keyboardComboBox.FormattingEnabled = true;
			this.keyboardComboBox.Items.AddRange(new object[] {
            "On the local computer",
            "On the remote computer",
            "In full screen mode only"});
			this.keyboardComboBox.Location = new System.Drawing.Point(67, 51);
			this.keyboardComboBox.Name = "keyboardComboBox";
			this.keyboardComboBox.Size = new System.Drawing.Size(246, 21);
			this.keyboardComboBox.TabIndex = 1;
			// 
			// label10
			// 
			this.label10.AutoSize = true;
			this.label10.Location = new System.Drawing.Point(64, 16);
			this.label10.Name = "label10";
			this.label10.Size = new System.Drawing.Size(165, 26);
			this.label10.TabIndex = 0;
			this.label10.Text = "Apply Windows key combinations\r\n(for example ALT+TAB)";
			// 
			// keyboardPictureBox
			// 
			this.keyboardPictureBox.Image = global::Brimelio.Manager.Plugins.ObderenRdpPlugin.Properties.Resources.keyboard;
			this.keyboardPictureBox.Location = new System.Drawing.Point(18, 20);
			this.keyboardPictureBox.Name = "keyboardPictureBox";
			this.keyboardPictureBox.Size = new System.Drawing.Size(32, 32);
			this.keyboardPictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.keyboardPictureBox.TabIndex = 0;
			this.keyboardPictureBox.TabStop = false;
			// 
			// soundGroupBox
			// 
			this.soundGroupBox.Controls.Add(this.soundComboBox);
			this.soundGroupBox.Controls.Add(this.soundPictureBox);
			this.soundGroupBox.Location = new System.Drawing.Point(5, 6);
			this.soundGroupBox.Name = "soundGroupBox";
			this.soundGroupBox.Size = new System.Drawing.Size(375, 60);
			this.soundGroupBox.TabIndex = 0;
			this.soundGroupBox.TabStop = false;
			this.soundGroupBox.Text = "Remote com&puter sound";
			// 
			// soundComboBox
			// 
			this.soundComboBox.FormattingEnabled = true;
			this.soundComboBox.Items.AddRange(new object[] {
            "Bring to local computer",
            "Do not play",
            "Leave at remote computer"});
			this.soundComboBox.Location = new System.Drawing.Point(67, 22);
			this.soundComboBox.Name = "soundComboBox";
			this.soundComboBox.Size = new System.Drawing.Size(246, 21);
			this.soundComboBox.TabIndex = 0;
			// 
			// soundPictureBox
			// 
			this.soundPictureBox.Image = global::Brimelio.Manager.Plugins.ObderenRdpPlugin.Properties.Resources.sound;
			this.soundPictureBox.Location = new System.Drawing.Point(18, 20);
			this.soundPictureBox.Name = "soundPictureBox";
			this.soundPictureBox.Size = new System.Drawing.Size(32, 32);
			this.soundPictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.soundPictureBox.TabIndex = 0;
			this.soundPictureBox.TabStop = false;
			// 
			// displayTabPage
			// 
			this.displayTabPage.BackColor = System.Drawing.SystemColors.ControlLightLight;
			this.displayTabPage.Controls.Add(this.colorsGroupBox);
			this.displayTabPage.Controls.Add(this.deskSizeGroupBox);
			this.displayTabPage.Location = new System.Drawing.Point(4, 22);
			this.displayTabPage.Name = "displayTabPage";
			this.displayTabPage.Padding = new System.Windows.Forms.Padding(3);
			this.displayTabPage.Size = new System.Drawing.Size(384, 321);
			this.displayTabPage.TabIndex = 1;
			this.displayTabPage.Text = "Display";
			// 
			// colorsGroupBox
			// 
			this.colorsGroupBox.Controls.Add(this.label9);
			this.colorsGroupBox.Controls.Add(this.colorStripPictureBox);
			this.colorsGroupBox.Controls.Add(this.colorsComboBox);
			this.colorsGroupBox.Controls.Add(this.colorsPictureBox);
			this.colorsGroupBox.Location = new System.Drawing.Point(5, 127);
			this.colorsGroupBox.Name = "colorsGroupBox";
			this.colorsGroupBox.Size = new System.Drawing.Size(375, 117);
			this.colorsGroupBox.TabIndex = 1;
			this.colorsGroupBox.TabStop = false;
			this.colorsGroupBox.Text = "&Colors";
			// 
			// label9
			// 
			this.label9.AutoSize = true;
			this.label9.Location = new System.Drawing.Point(64, 72);
			this.label9.Name = "label9";
			this.label9.Size = new System.Drawing.Size(280, 26);
			this.label9.TabIndex = 1;
			this.label9.Text = "Note: Settings on the remote computer might override this \r\nsetting.";
			// 
			// colorStripPictureBox
			// 
			this.colorStripPictureBox.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.colorStripPictureBox.Image = global::Brimelio.Manager.Plugins.ObderenRdpPlugin.Properties.Resources.colors256;
			this.colorStripPictureBox.Location = new System.Drawing.Point(67, 47);
			this.colorStripPictureBox.Name = "colorStripPictureBox";
			this.colorStripPictureBox.Size = new System.Drawing.Size(170, 19);
			this.colorStripPictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.colorStripPictureBox.TabIndex = 3;
			this.colorStripPictureBox.TabStop = false;
			// 
			// colorsComboBox
			// 
			this.colorsComboBox.FormattingEnabled = true;
			this.colorsComboBox.Items.AddRange(new object[] {
            "256 Colors",
            "High Color (15 bit)",
            "High Color (16 bit)",
            "True Color (24 bit)",
            "Highest Quality (32 bit)"});
			this.colorsComboBox.Location = new System.Drawing.Point(67, 20);
			this.colorsComboBox.Name = "colorsComboBox";
			this.colorsComboBox.Size = new System.Drawing.Size(170, 21);
			this.colorsComboBox.TabIndex = 0;
			this.colorsComboBox.Text = "256 Colors";
			this.colorsComboBox.SelectedIndexChanged += new System.EventHandler(this.colorsComboBox_SelectedIndexChanged);
			// 
			// colorsPictureBox
			// 
			this.colorsPictureBox.Image = global::Brimelio.Manager.Plugins.ObderenRdpPlugin.Properties.Resources.colors;
			this.colorsPictureBox.Location = new System.Drawing.Point(18, 20);
			this.colorsPictureBox.Name = "colorsPictureBox";
			this.colorsPictureBox.Size = new System.Drawing.Size(32, 32);
			this.colorsPictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.colorsPictureBox.TabIndex = 1;
			this.colorsPictureBox.TabStop = false;
			// 
			// deskSizeGroupBox
			// 
			this.deskSizeGroupBox.Controls.Add(this.resolutionLabel);
			this.deskSizeGroupBox.Controls.Add(this.label8);
			this.deskSizeGroupBox.Controls.Add(this.label7);
			this.deskSizeGroupBox.Controls.Add(this.resolutionTrackBar);
			this.deskSizeGroupBox.Controls.Add(this.label6);
			this.deskSizeGroupBox.Controls.Add(this.deskPictureBox);
			this.deskSizeGroupBox.Location = new System.Drawing.Point(5, 6);
			this.deskSizeGroupBox.Name = "deskSizeGroupBox";
			this.deskSizeGroupBox.Size = new System.Drawing.Size(375, 115);
			this.deskSizeGroupBox.TabIndex = 0;
			this.deskSizeGroupBox.TabStop = false;
			this.deskSizeGroupBox.Text = "&Remote desktop size";
			// 
			// resolutionLabel
			// 
			this.resolutionLabel.Location = new System.Drawing.Point(109, 89);
			this.resolutionLabel.Name = "resolutionLabel";
			this.resolutionLabel.Size = new System.Drawing.Size(157, 13);
			this.resolutionLabel.TabIndex = 4;
			this.resolutionLabel.Text = "640 by 480 pixels";
			this.resolutionLabel.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			// 
			// label8
			// 
			this.label8.AutoSize = true;
			this.label8.Location = new System.Drawing.Point(272, 58);
			this.label8.Name = "label8";
			this.label8.Size = new System.Drawing.Size(31, 13);
			this.label8.TabIndex = 3;
			this.label8.Text = "More";
			// 
			// label7
			// 
			this.label7.AutoSize = true;
			this.label7.Location = new System.Drawing.Point(74, 58);
			this.label7.Name = "label7";
			this.label7.Size = new System.Drawing.Size(29, 13);
			this.label7.TabIndex = 2;
			this.label7.Text = "Less";
			// 
			// resolutionTrackBar
			// 
			this.resolutionTrackBar.BackColor = System.Drawing.SystemColors.ControlLightLight;
			this.resolutionTrackBar.Location = new System.Drawing.Point(109, 53);
			this.resolutionTrackBar.Maximum = 13;
			this.resolutionTrackBar.Name = "resolutionTrackBar";
			this.resolutionTrackBar.Size = new System.Drawing.Size(157, 45);
			this.resolutionTrackBar.TabIndex = 1;
			this.resolutionTrackBar.Scroll += new System.EventHandler(this.resolutionTrackBar_Scroll);
			// 
			// label6
			// 
			this.label6.AutoSize = true;
			this.label6.Location = new System.Drawing.Point(64, 20);
			this.label6.Name = "label6";
			this.label6.Size = new System.Drawing.Size(298, 26);
			this.label6.TabIndex = 0;
			this.label6.Text = "Choose the size of your remote desktop. Drag the slider all the\r\nway to the right" +
    " to go fullscreen.";
			// 
			// deskPictureBox
			// 
			this.deskPictureBox.Image = global::Brimelio.Manager.Plugins.ObderenRdpPlugin.Properties.Resources.desktop;
			this.deskPictureBox.Location = new System.Drawing.Point(18, 20);
			this.deskPictureBox.Name = "deskPictureBox";
			this.deskPictureBox.Size = new System.Drawing.Size(32, 32);
			this.deskPictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.deskPictureBox.TabIndex = 0;
			this.deskPictureBox.TabStop = false;
			// 
			// generalTabPage
			// 
			this.generalTabPage.BackColor = System.Drawing.SystemColors.ControlLightLight;
			this.generalTabPage.Controls.Add(this.connectionGroupBox);
			this.generalTabPage.Controls.Add(this.logonGroupBox);
			this.generalTabPage.Location = new System.Drawing.Point(4, 22);
			this.generalTabPage.Name = "generalTabPage";
			this.generalTabPage.Padding = new System.Windows.Forms.Padding(3);
			this.generalTabPage.Size = new System.Drawing.Size(384, 321);
			this.generalTabPage.TabIndex = 0;
			this.generalTabPage.Text = "General";
			// 
			// connectionGroupBox
			// 
			this.connectionGroupBox.Controls.Add(this.forceNlaCheckBox);
			this.connectionGroupBox.Controls.Add(this.connNameTextBox);
			this.connectionGroupBox.Controls.Add(this.label5);
			this.connectionGroupBox.Controls.Add(this.label4);
			this.connectionGroupBox.Controls.Add(this.connPictureBox);
			this.connectionGroupBox.Location = new System.Drawing.Point(5, 190);
			this.connectionGroupBox.Name = "connectionGroupBox";
			this.connectionGroupBox.Size = new System.Drawing.Size(375, 100);
			this.connectionGroupBox.TabIndex = 1;
			this.connectionGroupBox.TabStop = false;
			this.connectionGroupBox.Text = "Connection settings";
			// 
			// forceNlaCheckBox
			// 
			this.forceNlaCheckBox.AutoSize = true;
			this.forceNlaCheckBox.Location = new System.Drawing.Point(128, 73);
			this.forceNlaCheckBox.Name = "forceNlaCheckBox";
			this.forceNlaCheckBox.Size = new System.Drawing.Size(77, 17);
			this.forceNlaCheckBox.TabIndex = 4;
			this.forceNlaCheckBox.Text = "Force NLA";
			this.forceNlaCheckBox.UseVisualStyleBackColor = true;
			// 
			// label5
			// 
			this.label5.AutoSize = true;
			this.label5.Location = new System.Drawing.Point(64, 46);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(38, 13);
			this.label5.TabIndex = 1;
			this.label5.Text = "Name:";
			// 
			// label4
			// 
			this.label4.AutoSize = true;
			this.label4.Location = new System.Drawing.Point(64, 22);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(256, 13);
			this.label4.TabIndex = 0;
			this.label4.Text = "Specify the name for the current connection settings.";
			// 
			// connPictureBox
			// 
			this.connPictureBox.Image = global::Brimelio.Manager.Plugins.ObderenRdpPlugin.Properties.Resources.conn_settings;
			this.connPictureBox.Location = new System.Drawing.Point(18, 20);
			this.connPictureBox.Name = "connPictureBox";
			this.connPictureBox.Size = new System.Drawing.Size(32, 32);
			this.connPictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.connPictureBox.TabIndex = 0;
			this.connPictureBox.TabStop = false;
			// 
			// logonGroupBox
			// 
			this.logonGroupBox.Controls.Add(this.domainTextBox);
			this.logonGroupBox.Controls.Add(this.domainLabel);
			this.logonGroupBox.Controls.Add(this.passwordTextBox);
			this.logonGroupBox.Controls.Add(this.passwordLabel);
			this.logonGroupBox.Controls.Add(this.useCredsCheckBox);
			this.logonGroupBox.Controls.Add(this.usernameTextBox);
			this.logonGroupBox.Controls.Add(this.usernameLabel);
			this.logonGroupBox.Controls.Add(this.serverComboBox);
			this.logonGroupBox.Controls.Add(this.label2);
			this.logonGroupBox.Controls.Add(this.label1);
			this.logonGroupBox.Controls.Add(this.logonPictureBox);
			this.logonGroupBox.Location = new System.Drawing.Point(5, 6);
			this.logonGroupBox.Name = "logonGroupBox";
			this.logonGroupBox.Size = new System.Drawing.Size(375, 178);
			this.logonGroupBox.TabIndex = 0;
			this.logonGroupBox.TabStop = false;
			this.logonGroupBox.Text = "Logon settings";
			// 
			// domainLabel
			// 
			this.domainLabel.AutoSize = true;
			this.domainLabel.Enabled = false;
			this.domainLabel.Location = new System.Drawing.Point(64, 153);
			this.domainLabel.Name = "domainLabel";
			this.domainLabel.Size = new System.Drawing.Size(46, 13);
			this.domainLabel.TabIndex = 8;
			this.domainLabel.Text = "Domain:";
			// 
			// passwordLabel
			// 
			this.passwordLabel.AutoSize = true;
			this.passwordLabel.Enabled = false;
			this.passwordLabel.Location = new System.Drawing.Point(64, 127);
			this.passwordLabel.Name = "passwordLabel";
			this.passwordLabel.Size = new System.Drawing.Size(56, 13);
			this.passwordLabel.TabIndex = 6;
			this.passwordLabel.Text = "Password:";
			// 
			// useCredsCheckBox
			// 
			this.useCredsCheckBox.AutoSize = true;
			this.useCredsCheckBox.Location = new System.Drawing.Point(67, 75);
			this.useCredsCheckBox.Name = "useCredsCheckBox";
			this.useCredsCheckBox.Size = new System.Drawing.Size(131, 17);
			this.useCredsCheckBox.TabIndex = 3;
			this.useCredsCheckBox.Text = "Use saved credentials";
			this.useCredsCheckBox.UseVisualStyleBackColor = true;
			this.useCredsCheckBox.CheckedChanged += new System.EventHandler(this.useCredsCheckBox_CheckedChanged);
			// 
			// usernameLabel
			// 
			this.usernameLabel.AutoSize = true;
			this.usernameLabel.Enabled = false;
			this.usernameLabel.Location = new System.Drawing.Point(64, 101);
			this.usernameLabel.Name = "usernameLabel";
			this.usernameLabel.Size = new System.Drawing.Size(61, 13);
			this.usernameLabel.TabIndex = 4;
			this.usernameLabel.Text = "User name:";
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.Location = new System.Drawing.Point(64, 45);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(55, 13);
			this.label2.TabIndex = 1;
			this.label2.Text = "&Computer:";
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(64, 20);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(259, 13);
			this.label1.TabIndex = 0;
			this.label1.Text = "Enter the name or IP address of the remote computer.";
			// 
			// logonPictureBox
			// 
			this.logonPictureBox.Image = global::Brimelio.Manager.Plugins.ObderenRdpPlugin.Properties.Resources.logon;
			this.logonPictureBox.Location = new System.Drawing.Point(18, 20);
			this.logonPictureBox.Name = "logonPictureBox";
			this.logonPictureBox.Size = new System.Drawing.Size(32, 32);
			this.logonPictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.logonPictureBox.TabIndex = 0;
			this.logonPictureBox.TabStop = false;
			// 
			// rdpTabControl
			// 
			this.rdpTabControl.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.rdpTabControl.Controls.Add(this.generalTabPage);
			this.rdpTabControl.Controls.Add(this.displayTabPage);
			this.rdpTabControl.Controls.Add(this.localResourcesTabPage);
			this.rdpTabControl.Controls.Add(this.programsTabPage);
			this.rdpTabControl.Controls.Add(this.experieanceTabPage);
			this.rdpTabControl.Location = new System.Drawing.Point(6, 80);
			this.rdpTabControl.Name = "rdpTabControl";
			this.rdpTabControl.SelectedIndex = 0;
			this.rdpTabControl.Size = new System.Drawing.Size(392, 347);
			this.rdpTabControl.TabIndex = 0;
			// 
			// ObderenRdpCfgForm
			// 
			this.AcceptButton = this.saveButton;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.cancelButton;
			this.ClientSize = new System.Drawing.Size(405, 464);
			this.Controls.Add(this.helpButton);
			this.Controls.Add(this.cancelButton);
			this.Controls.Add(this.saveButton);
			this.Controls.Add(this.rdpTabControl);
			this.Controls.Add(this.bannerPictureBox);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.Name = "ObderenRdpCfgForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Linux RDP Configuration";
			this.Load += new System.EventHandler(this.RdpCfgForm_Load);
			this.Shown += new System.EventHandler(this.RdpCfgForm_Shown);
			((System.ComponentModel.ISupportInitialize)(this.bannerPictureBox)).EndInit();
			this.experieanceTabPage.ResumeLayout(false);
			this.experieanceTabPage.PerformLayout();
			this.performanceGroupBox.ResumeLayout(false);
			this.performanceGroupBox.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
			this.programsTabPage.ResumeLayout(false);
			this.startProgramGroupBox.ResumeLayout(false);
			this.startProgramGroupBox.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.programsPictureBox)).EndInit();
			this.localResourcesTabPage.ResumeLayout(false);
			this.resourcesGroupBox.ResumeLayout(false);
			this.resourcesGroupBox.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.devicesPictureBox)).EndInit();
			this.keyboardGroupBox.ResumeLayout(false);
			this.keyboardGroupBox.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.keyboardPictureBox)).EndInit();
			this.soundGroupBox.ResumeLayout(false);
			this.soundGroupBox.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.soundPictureBox)).EndInit();
			this.displayTabPage.ResumeLayout(false);
			this.colorsGroupBox.ResumeLayout(false);
			this.colorsGroupBox.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.colorStripPictureBox)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.colorsPictureBox)).EndInit();
			this.deskSizeGroupBox.ResumeLayout(false);
			this.deskSizeGroupBox.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.resolutionTrackBar)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.deskPictureBox)).EndInit();
			this.generalTabPage.ResumeLayout(false);
			this.connectionGroupBox.ResumeLayout(false);
			this.connectionGroupBox.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.connPictureBox)).EndInit();
			this.logonGroupBox.ResumeLayout(false);
			this.logonGroupBox.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.logonPictureBox)).EndInit();
			this.rdpTabControl.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion Generated code
		#endregion
	}
}
