/*
 * Lets the user edit a set of terminal security options on a working copy of an
 * ObderenSecuritySettings object. Assigning Settings stores the given object and clones it, and
 * the Load handler binds most controls to that clone so edits reach it as they are made. Group
 * boxes are enabled through bindings to their check boxes or radio buttons, and the change
 * handlers are attached only after initial values are set. OK runs ApplySettings, which validates
 * but writes nothing, and closes with DialogResult.OK only on success. ValuesChanged compares the
 * edited clone with the stored original.
 */
using System;
using System.Windows.Forms;
using Brimelio.Manager.Plugins.Linux_v9_Plugin.Properties;
using Brimelio.Manager.Toolkit;

namespace Brimelio.Manager.Plugins.Linux_v9_Plugin.SecurityConfig
{
	public partial class ObderenSecurityForm : Form
	{
		#region Private Data
		private const string PW_PLACEHOLDER = "********";
		/// <summary>
		/// The object given to the Settings setter, kept apart from the edited copy so
		/// ValuesChanged has something to compare against.
		/// </summary>
		private ObderenSecuritySettings originalSettings = default(ObderenSecuritySettings);
		/// <summary>
		/// The copy the controls are bound to; Settings returns this one, not the original.
		/// </summary>
		private ObderenSecuritySettings settings = default(ObderenSecuritySettings);
		private System.ComponentModel.IContainer components;
		private Button okButton;
		private Button cancelButton;
		private GroupBox needAuthGroupBox;
		private GroupBox userAuthGroupBox;
		private CheckBox needAuthCheckBox;
		private ToolTip toolTip1;
		private System.Windows.Forms.CheckBox userAuthCheckBox;
		private System.Windows.Forms.Label label1;
		private Label label2;
		private CheckBox hideConnConfigCheckBox;
		private CheckBox enableSSHCheckBox;
		private System.Windows.Forms.CheckBox enableHotplugCheckBox;
		private System.Windows.Forms.TextBox passwordTextBox;
		private System.Windows.Forms.TextBox confirmTextBox;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.GroupBox localAuthGroupBox;
		private System.Windows.Forms.RadioButton localAuthRadioButton;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.TextBox userPasswordTextBox;
		private System.Windows.Forms.TextBox userConfirmTextBox;
		private System.Windows.Forms.RadioButton remoteAuthRadioButton;
		private System.Windows.Forms.GroupBox remoteAuthGroupBox;
		private System.Windows.Forms.TextBox domainTextBox;
		private System.Windows.Forms.Label label8;
		private System.Windows.Forms.TextBox configServerTextBox;
		private System.Windows.Forms.Label label7;
		private System.Windows.Forms.Label label6;
		private CheckBox enablePassChangeCheckBox;
		private ComboBox serverTypeComboBox;
		private CheckBox enableHotplugInstallCheckBox;
		#endregion

		#region Public API members
		public ObderenSecuritySettings Settings
		{
			get { return settings; }
			set
			{
				// A null value becomes a new default settings object, so both fields end up set
				// before any binding.
				originalSettings = (value != null) ? value : new ObderenSecuritySettings();
				settings = (ObderenSecuritySettings)originalSettings.Clone();
			}
		}
		/// <summary>
		/// True when the edited copy no longer equals the original by Equals; a null copy against a
		/// non-null original also counts as a change.
		/// </summary>
		public bool ValuesChanged
		{
			get
			{
				if (originalSettings != null)
					return (settings == null) || !originalSettings.Equals(settings);
				return (settings != null);
			}
		}
		#endregion Public API members

		#region Constructor
		public ObderenSecurityForm()
		{
			// This is required to support the Windows Form designer.
			InitializeComponent();

			// Gives Load an object to bind if the caller never assigns Settings. Assign Settings
			// before the form is shown: bindings attach to whatever object settings holds at Load,
			// and a later assignment leaves the controls on the old one.
			Settings = new ObderenSecuritySettings();
		}
		#endregion Constructor

		#region Form Event Handlers / Callbacks
		/// <summary>
		/// Checks the values that have already reached settings through the bindings, shows a
		/// message and focuses the field to correct on the first failure, and returns false; true
		/// means the dialog may close.
		/// </summary>
		private bool ApplySettings()
		{
			if (needAuthCheckBox.Checked && !passwordTextBox.Text.Equals(confirmTextBox.Text))
			{
				MessageBox.Show(this,
								"The specified passwords do not match.\r\n" +
								"Please enter the same password into both password fields to confirm before proceeding.",
								"Passwords Do Not Match",
								MessageBoxButtons.OK, MessageBoxIcon.Exclamation);

				// Focus goes to the first box if it is empty, else to the confirm box; for example
				// an empty password with "abc" in confirm focuses the password box.
				if (passwordTextBox.Text.IsEmpty())
				{
					passwordTextBox.SelectAll();
					passwordTextBox.Focus();
				}
				else
				{
					confirmTextBox.SelectAll();
					confirmTextBox.Focus();
				}
				return false;
			}

			if (userAuthCheckBox.Checked)
			{
				// A matching local password falls out of this chain and reaches the final return
				// true.
				if (localAuthRadioButton.Checked && !userPasswordTextBox.Text.Equals(userConfirmTextBox.Text))
				{
					MessageBox.Show(this,
									"The specified passwords do not match.\r\n" +
									"Please enter the same password into both password fields to confirm before proceeding.",
									"Passwords Do Not Match",
									MessageBoxButtons.OK, MessageBoxIcon.Exclamation);

					if (userPasswordTextBox.Text.IsEmpty())
					{
						userPasswordTextBox.SelectAll();
						userPasswordTextBox.Focus();
					}
					else
					{
						userConfirmTextBox.SelectAll();
						userConfirmTextBox.Focus();
					}
					return false;
				}
				else if (remoteAuthRadioButton.Checked)
				{
					// The server is checked before the domain, so with both empty only the server
					// message is shown.
					if (configServerTextBox.Text.IsEmpty())
					{
						MessageBox.Show(this,
										"Please specify the authentication server name or IP address before proceeding.",
										"Invalid Authentication Server",
										MessageBoxButtons.OK, MessageBoxIcon.Exclamation);

						configServerTextBox.SelectAll();
						configServerTextBox.Focus();
						return false;
					}
					else if (domainTextBox.Text.IsEmpty())
					{
						MessageBox.Show(this,
										"Please specify the authentication domain name before proceeding.",
										"Invalid Authentication Domain",
										MessageBoxButtons.OK, MessageBoxIcon.Exclamation);

						domainTextBox.SelectAll();
						domainTextBox.Focus();
						return false;
					}
				}
			}
			return true;
		}
		#endregion Form Event Handlers / Callbacks

		#region Control Event Handlers / Callbacks
		private void ObderenSecurityConfigForm_Load(object sender, EventArgs e)
		{
			// OnPropertyChanged pushes each toggle into settings at once instead of waiting for
			// validation.
			hideConnConfigCheckBox.DataBindings.Add("Checked", settings, "HideConnConfig", true, DataSourceUpdateMode.OnPropertyChanged);
			enableSSHCheckBox.DataBindings.Add("Checked", settings, "EnableSSH", true, DataSourceUpdateMode.OnPropertyChanged);
			enableHotplugCheckBox.DataBindings.Add("Checked", settings, "EnableHotplug", true, DataSourceUpdateMode.OnPropertyChanged);
			enableHotplugInstallCheckBox.DataBindings.Add("Checked", settings, "EnableHotplugInstall", true, DataSourceUpdateMode.OnPropertyChanged);

			// The group box follows the check box; Never stops the Enabled state from being
			// written back.
			needAuthGroupBox.DataBindings.Add("Enabled", needAuthCheckBox, "Checked", true, DataSourceUpdateMode.Never);
			needAuthCheckBox.DataBindings.Add("Checked", settings, "RequirePassword", true, DataSourceUpdateMode.OnPropertyChanged);
			passwordTextBox.DataBindings.Add("Text", settings, "NewPassword", true, DataSourceUpdateMode.OnPropertyChanged);
			// The confirm box is not bound; seeding it with the stored password lets an unchanged
			// password pass the match check in ApplySettings.
			confirmTextBox.Text = settings.NewPassword;

			userAuthGroupBox.DataBindings.Add("Enabled", userAuthCheckBox, "Checked", true, DataSourceUpdateMode.Never);
			userAuthCheckBox.DataBindings.Add("Checked", settings, "EnableUserAuthentication", true, DataSourceUpdateMode.OnPropertyChanged);

			localAuthGroupBox.DataBindings.Add("Enabled", localAuthRadioButton, "Checked", true, DataSourceUpdateMode.Never);
			remoteAuthGroupBox.DataBindings.Add("Enabled", remoteAuthRadioButton, "Checked", true, DataSourceUpdateMode.Never);
			// Set by hand while the radio handlers are not yet attached, so these assignments do
			// not write UserAuthType back. Neither radio ends up checked if the type is neither
			// Local nor Remote.
			localAuthRadioButton.Checked = (settings.UserAuthType == UserAuthType.Local);
			remoteAuthRadioButton.Checked = (settings.UserAuthType == UserAuthType.Remote);

			serverTypeComboBox.DataSource = EnumHelper.GetBindingList<ConfigServerType>();
			serverTypeComboBox.DisplayMember = "Display";
			serverTypeComboBox.ValueMember = "Value";
			// This binding uses the default update mode, so the SelectedIndexChanged handler also
			// writes the choice into settings directly.
			serverTypeComboBox.DataBindings.Add("SelectedValue", settings, "ConfigServerType");
			userPasswordTextBox.DataBindings.Add("Text", settings, "NewLocalUserPassword", true, DataSourceUpdateMode.OnPropertyChanged);
			userConfirmTextBox.Text = settings.NewLocalUserPassword;

			enablePassChangeCheckBox.DataBindings.Add("Checked", settings, "AllowUserChangePassword", true, DataSourceUpdateMode.OnPropertyChanged);

			serverTypeComboBox.SelectedValue = settings.ConfigServerType;
			configServerTextBox.DataBindings.Add("Text", settings, "ConfigServer", true, DataSourceUpdateMode.OnPropertyChanged);
			domainTextBox.DataBindings.Add("Text", settings, "BaseDomainName", true, DataSourceUpdateMode.OnPropertyChanged);

			// Runs once so the install box starts enabled or disabled to match the hotplug box
			// before the handler is subscribed.
			enableHotplugCheckBox_CheckedChanged(null, null);
			enableHotplugCheckBox.CheckedChanged += new EventHandler(enableHotplugCheckBox_CheckedChanged);
			userAuthCheckBox.CheckedChanged += new EventHandler(userAuthCheckBox_CheckedChanged);
			localAuthRadioButton.CheckedChanged += new EventHandler(AuthRadioButton_CheckChanged);
			remoteAuthRadioButton.CheckedChanged += new EventHandler(AuthRadioButton_CheckChanged);
			serverTypeComboBox.SelectedIndexChanged += new EventHandler(serverTypeComboBox_SelectedIndexChanged);
		}

		private void enableHotplugCheckBox_CheckedChanged(object sender, EventArgs e)
		{
			// The assignment inside the condition enables the install box exactly when hotplug is
			// checked; when it is not, the install box is also unchecked, which its binding writes
			// to EnableHotplugInstall.
			if (!(enableHotplugInstallCheckBox.Enabled = enableHotplugCheckBox.Checked))
			{
				enableHotplugInstallCheckBox.Checked = false;
			}
		}

		private void userAuthCheckBox_CheckedChanged(object sender, EventArgs e)
		{
			// Turning user authentication on with no type chosen selects local.
			if (userAuthCheckBox.Checked && !localAuthRadioButton.Checked && !remoteAuthRadioButton.Checked)
			{
				localAuthRadioButton.Checked = true;
			}
		}

		private void AuthRadioButton_CheckChanged(object sender, EventArgs e)
		{
			// Fires for both radios, including the one being unchecked; the result depends only on
			// the local button, so neither checked yields Remote.
			settings.UserAuthType = localAuthRadioButton.Checked ? UserAuthType.Local : UserAuthType.Remote;
		}

		private void serverTypeComboBox_SelectedIndexChanged(object sender, EventArgs e)
		{
			// SelectedValue is the Value member of the enum binding list, so the cast recovers the
			// ConfigServerType.
			settings.ConfigServerType = (ConfigServerType)serverTypeComboBox.SelectedValue;
		}

		private void okButton_Click(object sender, EventArgs e)
		{
			if (ApplySettings())
			{
				// On a failed check the form stays open with the offending field focused.
				DialogResult = DialogResult.OK;
				Close();
			}
		}

		private void cancelButton_Click(object sender, EventArgs e)
		{
			// The designer gives this button DialogResult.Cancel, so the caller sees Cancel and
			// the edited copy can be ignored.
			Close();
		}
		#endregion Control Event Handlers / Callbacks
	}
}
