/*
 * Edits a remote desktop connection's settings in a tabbed dialog and writes the chosen values
 * back into an ObderenRdpSettings object. On Load the form opens its registry key under
 * HKEY_LOCAL_MACHINE, then PopulateFields fills every control from the settings and fills the
 * server drop-down from a recently-used list stored in the registry. Save runs ValidateFields and,
 * only if that passes, CommitSettings, which copies the controls back into the settings, saves the
 * server list and closes the form with DialogResult.OK. The caller reads the edited values from
 * the same settings object it passed in.
 */
using System;
using System.Windows.Forms;
using Microsoft.Win32;
using Brimelio.Manager.Console.Plugins.ObderenRdpPlugin.Properties;

namespace Brimelio.Manager.Console.Plugins.ObderenRdpPlugin
{
	public partial class ObderenRdpCfgForm : Form
	{
		/// <summary>
		/// Opened in RdpCfgForm_Load; if opening fails it stays null and both registry blocks fall
		/// into their empty catch, so the server list is neither loaded nor saved.
		/// </summary>
		RegistryKey _rKey;
		private string _connName = "";
		private bool _valid = true;
		private ObderenRdpSettings _settings;

		public ObderenRdpCfgForm()
		{
			InitializeComponent();
		}

		/// <summary>
		/// The settings reference is kept and edited in place by CommitSettings, so changes reach
		/// the caller without a return value.
		/// </summary>
		public ObderenRdpCfgForm(ObderenRdpSettings settings)
			: this()
		{
			_settings = settings;
		}

		public string ConnectionName
		{
			get { return _connName; }
			set { _connName = value; }
		}

		/// <summary>
		/// Holds the result of the most recent ValidateFields call; true until a save attempt
		/// fails.
		/// </summary>
		public bool Valid
		{
			get { return _valid; }
		}

		#region PRIVATE METHODS

		private void PopulateFields()
		{
			RegistryKey regKey = null;
			string serverEntry = "";
			string[] names = null;

			if (_settings == null)
			{
				// With no settings supplied, the form starts from a fresh default object, which
				// CommitSettings later fills.
				_settings = new ObderenRdpSettings();
			}

			try
			{
				// CreateSubKey opens the servers subkey, or creates it if it does not exist yet.
				regKey = _rKey.CreateSubKey(Resources.SERVERS_SUBKEY);
				serverComboBox.Items.Clear();

				if (regKey.ValueCount > 0)
				{
					names = regKey.GetValueNames();

					foreach (string name in names)
					{
						// Empty or missing values are skipped, so only non-empty server entries
						// reach the drop-down.
						if (!string.IsNullOrEmpty(serverEntry = (string)regKey.GetValue(name)))
						{
							serverComboBox.Items.Add(serverEntry);
						}
					}
				}

				useCredsCheckBox.Checked = _settings.UseCredentials;
			}
			catch { }

			// General
			if (string.IsNullOrEmpty(_settings.Server))
			{
				serverComboBox.Text = "";
			}
			else
			{
				if (string.IsNullOrEmpty(_settings.Port))
				{
					serverComboBox.Text = _settings.Server;
				}
				else
				{
					// Server and port are shown together as "server:port", for example
					// "srv01:3390", the form CommitSettings splits on the colon.
					serverComboBox.Text = string.Format("{0}:{1}", _settings.Server, _settings.Port);
				}

				// Add server setting to the MRU list
				if (!serverComboBox.Items.Contains(serverComboBox.Text))
				{
					serverComboBox.Items.Add(serverComboBox.Text);
				}
			}

			// Auto-complete is switched to the combo box's own items after they are loaded, so
			// suggestions come from the stored server list.
			serverComboBox.AutoCompleteMode = AutoCompleteMode.SuggestAppend;
			serverComboBox.AutoCompleteSource = AutoCompleteSource.ListItems;

			useCredsCheckBox.Checked = _settings.UseCredentials;

			// Enablement is set here as well as in the CheckedChanged handler, because that
			// handler only runs when Checked actually changes from its designer default of false.
			usernameLabel.Enabled = useCredsCheckBox.Checked;
			usernameTextBox.Enabled = useCredsCheckBox.Checked;
			usernameTextBox.Text = _settings.Username;

			passwordLabel.Enabled = useCredsCheckBox.Checked;
			passwordTextBox.Enabled = useCredsCheckBox.Checked;
			passwordTextBox.Text = _settings.Password;

			domainLabel.Enabled = useCredsCheckBox.Checked;
			domainTextBox.Enabled = useCredsCheckBox.Checked;
			domainTextBox.Text = _settings.Domain;

			connNameTextBox.Text = _settings.Connection;

			// Display
			resolutionTrackBar.Value = ObderenRdpSettings.DisplaySizes.IndexOf(_settings.DisplaySize);
			// Setting Value in code does not raise Scroll, so the handler is called directly to
			// refresh the resolution label.
			resolutionTrackBar_Scroll(null, null);
			
			// Setting SelectedIndex raises SelectedIndexChanged, which updates the colour strip
			// image to match.
			colorsComboBox.SelectedIndex = ObderenRdpSettings.ColorDepths.IndexOf(_settings.ColorDepth);
			
			// Local Resources
			soundComboBox.SelectedIndex = ObderenRdpSettings.SoundBehavior.IndexOf(_settings.Sound);
			keyboardComboBox.SelectedIndex = ObderenRdpSettings.KeyboardBehavior.IndexOf(_settings.Keyboard);

			printersCheckBox.Checked = _settings.MapPrinters;
			serialPortsCheckBox.Checked = _settings.MapComPorts;
			parallelPortsCheckBox.Checked = _settings.MapLPTPorts;
			drivesCheckBox.Checked = _settings.MapDrives;
			smartCardsCheckBox.Checked = _settings.MapSmartCards;

			// Programs
			startProgramCheckBox.Checked = _settings.UseProgram;
			programPathTextBox.Text = _settings.CommandLine;
			startupPathTextBox.Text = _settings.WorkingDirectory;

			// Experience
			performanceComboBox.SelectedIndex = ObderenRdpSettings.ExperienceType.IndexOf(_settings.Experience);
			enableCompressionCheckBox.Checked = _settings.Compression;
			disableEncryptionCheckBox.Checked = _settings.DisableEncryption;
			bitmapCachingCheckBox.Checked = _settings.BmpCaching;

			rdp5RadioButton.Checked = _settings.RDP5;
			rdp4RadioButton.Checked = !_settings.RDP5;

			reconnectCheckBox.Checked = _settings.AutoReconnect;
		}

		// Prompt the user with an error if any values are incorrect. 
		// Return false if any errors are found.
		private bool ValidateFields()
		{
			// The server name is REQUIRED.
			if (string.IsNullOrEmpty(serverComboBox.Text))
			{
				MessageBox.Show(
					this,
					"A valid remote computer name or IP address must be specified.",
					"Remote Desktop Connection",
					MessageBoxButtons.OK,
					MessageBoxIcon.Error);

				generalTabPage.Show();
				serverComboBox.SelectAll();
				serverComboBox.Focus();
				// The assignment records the failure in _valid and returns false, so
				// saveButton_Click leaves the dialog open.
				return (_valid = false);
			}

			// If a connection name wasn't specified, use the server name
			if (string.IsNullOrEmpty(connNameTextBox.Text))
			{
				connNameTextBox.Text = serverComboBox.Text;
			}

			// Add server setting to the MRU list
			if (!serverComboBox.Items.Contains(serverComboBox.Text))
			{
				// A new server goes to the front of the list so it lands in the first slot written
				// to the registry.
				serverComboBox.Items.Insert(0, serverComboBox.Text);
			}

			// All field validations pass, return true.
			return (_valid = true);
		}

		// Store the new settings and save the server list to the registry
		private void CommitSettings()
		{
			// ValidateFields has already ensured the text is not empty; "srv01:3390" splits to
			// Server "srv01" and Port "3390", while "srv01" alone gives an empty port.
			string[] names = serverComboBox.Text.Split(":".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
			_settings.Server = names[0];
			_settings.Port = names.Length > 1 ? names[1] : "";

			// Save the server list
			try
			{
				RegistryKey regKey = _rKey.CreateSubKey(Resources.SERVERS_SUBKEY);

				// Writes up to ten values named MRU_PREFIX plus 0 to 9. With three items, slots 0
				// to 2 are written, Items[3] throws, and the empty catch ends the loop.
				for (int i = 0; i < 10; i++)
				{
					regKey.SetValue(Resources.MRU_PREFIX + i, serverComboBox.Items[i], RegistryValueKind.String);
				}
			}
			catch { }

			// The assignment stores the checkbox state, and the text fields are copied only when
			// it is checked; otherwise the previous username, password and domain stay in the
			// settings.
			if (_settings.UseCredentials = useCredsCheckBox.Checked)
			{
				_settings.Username = usernameTextBox.Text;
				_settings.Password = passwordTextBox.Text;
				_settings.Domain = domainTextBox.Text;
			}

			_settings.Connection = connNameTextBox.Text;

			// Display
			_settings.DisplaySize = ObderenRdpSettings.DisplaySizes[resolutionTrackBar.Value];
			_settings.ColorDepth = ObderenRdpSettings.ColorDepths[colorsComboBox.SelectedIndex];

			// Local Resources
			_settings.Sound = ObderenRdpSettings.SoundBehavior[soundComboBox.SelectedIndex];
			_settings.Keyboard = ObderenRdpSettings.KeyboardBehavior[keyboardComboBox.SelectedIndex];

			_settings.MapPrinters = printersCheckBox.Checked;
			_settings.MapComPorts = serialPortsCheckBox.Checked;
			_settings.MapLPTPorts = parallelPortsCheckBox.Checked;
			_settings.MapDrives = drivesCheckBox.Checked;
			_settings.MapSmartCards = smartCardsCheckBox.Checked;

			// Programs
			_settings.UseProgram = startProgramCheckBox.Checked;
			_settings.CommandLine = programPathTextBox.Text;
			_settings.WorkingDirectory = startupPathTextBox.Text;

			// Experience
			_settings.Experience = ObderenRdpSettings.ExperienceType[performanceComboBox.SelectedIndex];
			_settings.Compression = enableCompressionCheckBox.Checked;
			_settings.DisableEncryption = disableEncryptionCheckBox.Checked;
			_settings.BmpCaching = bitmapCachingCheckBox.Checked;
			// Only the RDP 5 button is read; RDP 4 being checked is stored as RDP5 false.
			_settings.RDP5 = rdp5RadioButton.Checked;
		}

		#endregion

		#region FORM EVENTS

		private void RdpCfgForm_Load(object sender, EventArgs e)
		{
			try
			{
				// CreateSubKey under LocalMachine opens the key or creates it; on an exception the
				// user sees the message and loading continues with _rKey left null.
				_rKey = Registry.LocalMachine.CreateSubKey(Resources.REG_MAIN_KEY_PATH);
			}
			catch (Exception ex)
			{
				MessageBox.Show("Exception occurred loading registry data. (" + ex.Message + ")", "Linux RDP Configuration Plugin Error");
			}

			PopulateFields();
		}

		private void RdpCfgForm_Shown(object sender, EventArgs e)
		{
			// Focus is set on Shown rather than Load, because the controls are not yet visible
			// during Load.
			serverComboBox.Focus();
		}

		private void saveButton_Click(object sender, EventArgs e)
		{
			if (ValidateFields())
			{
				CommitSettings();

				DialogResult = DialogResult.OK;
				Close();
			}
		}

		private void helpButton_Click(object sender, EventArgs e)
		{
		}

		private void serverComboBox_Validated(object sender, EventArgs e)
		{
		}

		private void useCredsCheckBox_CheckedChanged(object sender, EventArgs e)
		{
			usernameLabel.Enabled = useCredsCheckBox.Checked;
			usernameTextBox.Enabled = useCredsCheckBox.Checked;
			
			passwordLabel.Enabled = useCredsCheckBox.Checked;
			passwordTextBox.Enabled = useCredsCheckBox.Checked;

			domainLabel.Enabled = useCredsCheckBox.Checked;
			domainTextBox.Enabled = useCredsCheckBox.Checked;
		}

		#region DISPLAY TAB

		private void resolutionTrackBar_Scroll(object sender, EventArgs e)
		{
			// The rightmost position means full screen. For example, Value 13 equals Maximum 13
			// and shows "Full Screen", while any lower value shows the matching DisplaySizes entry
			// followed by " pixels".
			if (resolutionTrackBar.Value == resolutionTrackBar.Maximum)
			{
				resolutionLabel.Text = "Full Screen";
			}
			else
			{
				resolutionLabel.Text = ObderenRdpSettings.DisplaySizes[resolutionTrackBar.Value] + " pixels";
			}
		}

		private void colorsComboBox_SelectedIndexChanged(object sender, EventArgs e)
		{
			// The five images in the image list are in the same order as the five combo items, so
			// index 3, "True Color (24 bit)", shows the image keyed "colors24bit.bmp".
			colorStripPictureBox.Image = colorStripImageList.Images[colorsComboBox.SelectedIndex];
		}

		#endregion

		#region PROGRAMS TAB

		private void startProgramCheckBox_CheckedChanged(object sender, EventArgs e)
		{
			// The program path and start folder controls are editable only while the program
			// option is checked; their text is committed either way.
			programPathLabel.Enabled = startProgramCheckBox.Checked;
			programPathTextBox.Enabled = startProgramCheckBox.Checked;

			startupPathLabel.Enabled = startProgramCheckBox.Checked;
			startupPathTextBox.Enabled = startProgramCheckBox.Checked;
		}

		#endregion

		#region EXPERIENCE TAB

		private void performanceComboBox_SelectedIndexChanged(object sender, EventArgs e)
		{
		}

		#endregion

		#endregion
	}
}
