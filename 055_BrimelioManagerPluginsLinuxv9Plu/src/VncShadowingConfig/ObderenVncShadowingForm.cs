using System;
using System.Windows.Forms;
using Brimelio.Manager.Plugins.Linux_v9_Plugin.Properties;

namespace Brimelio.Manager.Plugins.Linux_v9_Plugin.VncShadowingConfig
{
	/// <summary>
	/// Linux thin client VNC shadowing configuration form.
	/// </summary>
	public partial class ObderenVncShadowingForm : Form
	{
		/// <summary>
		/// Specifies the original ObderenVncShadowingSettings storage object, used for comparison.
		/// </summary>
		private ObderenVncShadowingSettings originalSettings;

		/// <summary>
		/// Specifies the internal ObderenVncShadowingSettings storage object, used to interact with the UI.
		/// </summary>
		private ObderenVncShadowingSettings settings;

		/// <summary>
		/// Gets or sets the ObderenVncShadowingSettings object.
		/// </summary>
		public ObderenVncShadowingSettings Settings
		{
			get
			{
				return settings;
			}
			set
			{
				// A null value is replaced by defaults, so the baseline and the working copy are
				// never null once set.
				originalSettings = (value != null) ? value : new ObderenVncShadowingSettings();
				// The form edits a clone so originalSettings stays untouched for the ValuesChanged
				// comparison.
				settings = (ObderenVncShadowingSettings)originalSettings.Clone();
			}
		}

		/// <summary>
		/// Gets a value indicating if the settings have changed since they were loaded.
		/// </summary>
		public bool ValuesChanged
		{
			get
			{
				if (originalSettings != null)
				{
					// With no baseline set, as in New, any existing working object counts as
					// changed.
					return ((settings == null) || (!originalSettings.Equals(settings)));
				}
				else if (settings != null)
				{
					return true;
				}
				return false;
			}
		}

		/// <summary>
		/// Applies this form's settings to the internal settings storage object.
		/// </summary>
		private bool ApplySettings()
		{
			// Passwords are compared only when protection is on; otherwise mismatched fields are
			// accepted.
			if (protectedCheckBox.Checked && !passwordTextBox.Text.Equals(confirmTextBox.Text))
			{
				MessageBox.Show("The specified passwords do not match.\r\nPlease enter the same password into both password fields before proceeding.", "Passwords Do Not Match", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
				passwordTextBox.SelectAll();
				passwordTextBox.Focus();

				return false;
			}

			settings.OnBoot = onBootRadioButton.Checked;
			// An unchecked prompt forces AutoAccept true and Timeout 0, the one pair that makes
			// ShowAccept read back as false.
			settings.AutoAccept = ((!showAcceptCheckBox.Checked) || (autoAcceptCheckBox.Checked == true));
			settings.Timeout = !showAcceptCheckBox.Checked ? 0 : (int)timeoutNumericUpDown.Value;
			settings.Protected = protectedCheckBox.Checked;
			// The password is saved even when protection is off.
			settings.Password = passwordTextBox.Text;

			return true;
		} // ApplySettings

		/// <summary>
		/// Instantiates a ObderenVncShadowingForm object.
		/// </summary>
		public ObderenVncShadowingForm()
		{
			InitializeComponent();
			settings = new ObderenVncShadowingSettings();
		}

		/// <summary>
		/// Handles form load events.
		/// </summary>
		private void ObderenVncServerConfigForm_Load(object sender, EventArgs e)
		{
			if (settings.OnBoot)
			{
				onBootRadioButton.Checked = true;
			}
			else
			{
				onDemandRadioButton.Checked = true;
			}

			// Assigning Checked here also fires showAcceptCheckBox_CheckedChanged before the group
			// state is set.
			promptGroupBox.Enabled = (showAcceptCheckBox.Checked = settings.ShowAccept);
			if (promptGroupBox.Enabled)
			{
				// Assignment inside the condition sets the checkbox and then tests it; the timeout
				// is loaded only when auto-accept is on.
				if (autoAcceptCheckBox.Checked = settings.AutoAccept)
				{
					timeoutNumericUpDown.Enabled = autoAcceptCheckBox.Checked;
					timeoutNumericUpDown.Value = settings.Timeout;
				}
			}
			authGroupBox.Enabled = protectedCheckBox.Checked = settings.Protected;
			passwordTextBox.Text = settings.Password;
			confirmTextBox.Text = settings.Password;
		} // ObderenVncServerConfigForm_Load

		/// <summary>
		/// Handles show accept checkbox check events.
		/// </summary>
		private void showAcceptCheckBox_CheckedChanged(object sender, EventArgs e)
		{
			timeoutNumericUpDown.Enabled = autoAcceptCheckBox.Checked;
			promptGroupBox.Enabled = showAcceptCheckBox.Checked;
		} // showAcceptCheckBox_CheckedChanged

		/// <summary>
		/// Handles auto accept checkbox check events.
		/// </summary>
		private void autoAcceptCheckBox_CheckedChanged(object sender, EventArgs e)
		{
			if ((timeoutNumericUpDown.Enabled = autoAcceptCheckBox.Checked) && (timeoutNumericUpDown.Value == 0))
			{
				// Re-enabling auto-accept with a zero timeout restores the loaded timeout, or
				// DEFAULT_TIMEOUT (10 seconds) if none was loaded.
				timeoutNumericUpDown.Value = (settings.Timeout > 0) ? settings.Timeout : (int)ObderenVncShadowingSettings.DEFAULT_TIMEOUT;
			}
		} // autoAcceptCheckBox_CheckedChanged

		/// <summary>
		/// Handles password checkbox check events.
		/// </summary>
		private void protectedCheckBox_CheckedChanged(object sender, EventArgs e)
		{
			authGroupBox.Enabled = protectedCheckBox.Checked;
		} // protectedCheckBox_CheckedChanged

		/// <summary>
		/// Handles password textbox change events.
		/// </summary>
		private void passwordTextBox_TextChanged(object sender, EventArgs e)
		{
			// The confirm box is disabled once both fields already match, as they do after loading
			// a stored password.
			confirmTextBox.Enabled = !passwordTextBox.Text.Equals(confirmTextBox.Text);
		} // passwordTextBox_TextChanged

		/// <summary>
		/// Handles ok button presses.
		/// </summary>
		private void okButton_Click(object sender, EventArgs e)
		{
			if (ApplySettings())
			{
				this.DialogResult = DialogResult.OK;
				this.Close();
			} // if
		} // okButton_Click

		/// <summary>
		/// Handles cancel button presses.
		/// </summary>
		private void cancelButton_Click(object sender, EventArgs e)
		{
			this.Close();
		} // cancelButton_Click
	} // ObderenVncShadowingForm
} // Brimelio
