/*
 * Edits one ImprivataSettings record through a dialog. The Settings setter keeps the given object
 * as a baseline and works on a clone of it. On load, the form fills that clone from the database
 * when UID is positive, binds the controls to it, and syncs the server-address box with the enable
 * checkbox. OK compares the clone against the baseline and writes to the database only on a
 * difference, staying open if the write fails. The two expand buttons share the Expanded flag and
 * show one of two group boxes that overlap at the same spot.
 */
using System.Windows.Forms;
using Brimelio.Manager.Plugins.ObderenImprivataPlugin.Properties;
using Brimelio.Manager.Toolkit;
using Brimelio.Manager.Toolkit.CustomAttributes;

namespace Brimelio.Manager.Plugins.ObderenImprivataPlugin
{
	public partial class ObderenImprivataForm : Form
	{
		/// <summary>
		/// The default -1 skips the database read in Load, because only values above zero trigger
		/// it.
		/// </summary>
		public int UID { get; set; } = -1;

		public ImprivataSettings Settings
		{
			get { return this.settings; }
			set
			{
				// A null value becomes a fresh object, so originalSettings is never null once
				// Settings has been set. The working copy is a clone, so bound edits leave the
				// baseline intact for ValuesChanged. Set this before Load: the bindings capture
				// the settings object present at that moment.
				this.originalSettings = value ?? new ImprivataSettings();
				this.settings = (ImprivataSettings)this.originalSettings.Clone();
			}
		}

		public bool ValuesChanged
		{
			get 
			{
				// The two fields are only ever assigned together, so both being null (Settings
				// never set) yields false.
				if (this.originalSettings == null)
					return this.settings != null;
				else
					return this.settings == null || (!this.originalSettings.Equals(this.settings));
			}
		}
       
        /// <summary>
        /// True while the form is at MaximumSize and one of the group boxes is showing.
        /// </summary>
        public bool Expanded { get; private set; }

		public ObderenImprivataForm()
		{
			InitializeComponent();
			this.advancedGroupBox.Visible = false;
            this.guiCustomizationGroupBox.Visible = false;
			// Starts collapsed at 430x289, below the group boxes' position.
			this.Size = this.MinimumSize;
		}
        

        public ObderenImprivataForm(int uid)
            : this()
        {
        	UID = uid;
        }


        private bool SaveSettings()
        {
            // Its bool result decides in okButton_Click whether the dialog closes.
            return this.settings.SaveToDatabase(this.UID);
        }


		private void ObderenImprivataForm_Load(object sender, System.EventArgs e)
		{
			if (this.UID > 0)
				Settings = ImprivataSettings.LoadFromDatabase(this.UID) ?? new ImprivataSettings(UID);

			// This binding uses the default update mode, so the CheckedChanged handler also writes
			// StartOnBoot immediately.
			this.startOnBootCheckBox.DataBindings.Add("Checked", this.settings, "StartOnBoot");
			this.bootstrapUrlTextBox.DataBindings.Add("Text", this.settings, "BootstrapUrl", true, DataSourceUpdateMode.OnPropertyChanged);
			this.rejectUnauthorizedCheckBox.DataBindings.Add("Checked", this.settings, "RejectUnauthorized", false, DataSourceUpdateMode.OnPropertyChanged);

			this.useScAsPxCheckBox.DataBindings.Add("Checked", this.settings, "UseScAsPx", false, DataSourceUpdateMode.OnPropertyChanged);
            this.virtualChannelCheckBox.DataBindings.Add("Checked", this.settings, "VirtualChannel", false, DataSourceUpdateMode.OnPropertyChanged);
            this.useInternalCitrixBrowseCheckBox.DataBindings.Add("Checked", this.settings, "UseInternalCitrixBrowse", false, DataSourceUpdateMode.OnPropertyChanged);
            this.debugCheckBox.DataBindings.Add("Checked", this.settings, "Debug", false, DataSourceUpdateMode.OnPropertyChanged);

            // Each item's Value is the string "default", "0" or "1", and the SelectedValue binding
            // passes that string on to RFIDeasTPBCount. LPBC below uses the same list.
            this.rfIDeasTPBCountComboBox.DataSource = new System.Collections.Generic.List<Brimelio.Manager.Toolkit.EnumComboBoxItem>()
			{
				new Brimelio.Manager.Toolkit.EnumComboBoxItem("default", "Default")
				, new Brimelio.Manager.Toolkit.EnumComboBoxItem("0", "0")
				, new Brimelio.Manager.Toolkit.EnumComboBoxItem("1", "1")
			};
			this.rfIDeasTPBCountComboBox.DisplayMember = "Display";
			this.rfIDeasTPBCountComboBox.ValueMember = "Value";
			this.rfIDeasTPBCountComboBox.DataBindings.Add("SelectedValue", this.settings, "RFIDeasTPBCount", true, DataSourceUpdateMode.OnPropertyChanged);
            
            this.rfIDeasLPBCountComboBox.DataSource = new System.Collections.Generic.List<Brimelio.Manager.Toolkit.EnumComboBoxItem>()
			{
				new Brimelio.Manager.Toolkit.EnumComboBoxItem("default", "Default")
				, new Brimelio.Manager.Toolkit.EnumComboBoxItem("0", "0")
				, new Brimelio.Manager.Toolkit.EnumComboBoxItem("1", "1")
			};
			this.rfIDeasLPBCountComboBox.DisplayMember = "Display";
			this.rfIDeasLPBCountComboBox.ValueMember = "Value";
			this.rfIDeasLPBCountComboBox.DataBindings.Add("SelectedValue", this.settings, "RFIDeasLPBCount", true, DataSourceUpdateMode.OnPropertyChanged);

            this.passwordTextTextBox.DataBindings.Add("Text", this.settings, "PasswordText", true, DataSourceUpdateMode.OnPropertyChanged);
            this.passwordHelpTextBox.DataBindings.Add("Text", this.settings, "PasswordHelp", true, DataSourceUpdateMode.OnPropertyChanged);
            this.proxCardTextTextBox.DataBindings.Add("Text", this.settings, "ProxCardText", true, DataSourceUpdateMode.OnPropertyChanged);
            this.proxCardImageTextBox.DataBindings.Add("Text", this.settings, "ProxCardImage", true, DataSourceUpdateMode.OnPropertyChanged);
            this.coBrandingTextBox.DataBindings.Add("Text", this.settings, "CoBranding", true, DataSourceUpdateMode.OnPropertyChanged);
            this.backgroundTextBox.DataBindings.Add("Text", this.settings, "Background", true, DataSourceUpdateMode.OnPropertyChanged);

            // Applies the loaded StartOnBoot to the textbox's Enabled state before the user acts.
            startOnBootCheckBox_CheckedChanged(sender, e);
		}


		private void startOnBootCheckBox_CheckedChanged(object sender, System.EventArgs e)
		{
			// Re-enters on the UI thread when called from another thread.
			if (this.InvokeRequired)
			{
				this.Invoke(new MethodInvoker(() => startOnBootCheckBox_CheckedChanged(sender, e)));
				return;
			}

			bool enabled;
			// The chained assignment copies Checked into both StartOnBoot and the textbox's
			// Enabled state.
			this.bootstrapUrlTextBox.Enabled = enabled = this.settings.StartOnBoot = this.startOnBootCheckBox.Checked;
			if (enabled)
			{
				if (this.originalSettings != null)
				{
					// Unchecking clears the box, and the binding then empties BootstrapUrl.
					// Re-checking refills it from the baseline, so uncheck then check restores the
					// loaded URL.
					if (this.bootstrapUrlTextBox.Text.IsEmpty())
						this.bootstrapUrlTextBox.Text = this.originalSettings.BootstrapUrl;
				}
				else this.settings.ResetPropertyValue("BootstrapUrl");
			}
			else this.bootstrapUrlTextBox.Clear();
		}


        private void guiSettingsButton_Click(object sender, System.EventArgs e)
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new MethodInvoker(() => guiSettingsButton_Click(sender, e)));
                return;
            }

            // Both boxes sit at (12,140): clicking GUI while Advanced is open hides Advanced and,
            // since Expanded stays true, shows GUI without resizing. A second GUI click collapses
            // the form.
            this.advancedGroupBox.Visible = false;
            this.advancedButton.Image = Resources.panel_expand;

            if (this.Expanded)
            {
                if (this.guiCustomizationGroupBox.Visible)
                {
                    this.guiCustomizationGroupBox.Visible = false;
					this.Size = this.MinimumSize;
                    this.guiSettingsButton.Image = Resources.panel_expand;
                    Expanded = false;
                }
                else
                {
                    this.guiCustomizationGroupBox.Visible = true;
                    this.guiSettingsButton.Image = Resources.panel_close;
                }
            }
            else
            {
                this.Size = this.MaximumSize;
                this.guiCustomizationGroupBox.Visible = true;
                this.guiSettingsButton.Image = Resources.panel_close;
            	Expanded = true;
            }
            this.Refresh();
        }

		private void advancedButton_Click(object sender, System.EventArgs e)
		{
			if (this.InvokeRequired)
			{
				this.Invoke(new MethodInvoker(() => advancedButton_Click(sender, e)));
				return;
			}

            // Mirrors guiSettingsButton_Click with the roles of the two group boxes swapped.
            this.guiCustomizationGroupBox.Visible = false;
            this.guiSettingsButton.Image = Resources.panel_expand;

            if (this.Expanded)
			{
				if (this.advancedGroupBox.Visible)
				{
					this.advancedGroupBox.Visible = false;
					this.Size = this.MinimumSize;
					this.advancedButton.Image = Resources.panel_expand;
					this.Expanded = false;
				}
				else
				{
					this.advancedGroupBox.Visible = true;
					this.advancedButton.Image = Resources.panel_close;
				}
			}
			else
			{
				this.Size = this.MaximumSize;
				this.advancedGroupBox.Visible = true;
				this.advancedButton.Image = Resources.panel_close;
				this.Expanded = true;
			}
			this.Refresh();
		}


		private void cancelButton_Click(object sender, System.EventArgs e)
		{
			// The designer gives this button DialogResult.Cancel, so the caller sees Cancel.
			this.Close();
		}


		private void okButton_Click(object sender, System.EventArgs e)
		{
			// Unchanged values close with OK and no database write. A failed save returns here and
			// keeps the dialog open.
			if (this.ValuesChanged)
			{
				if (!SaveSettings())
					return;
            }
            this.DialogResult = DialogResult.OK;
            this.Close();
		}


		/// <summary>
		/// The baseline from Settings or Load, compared by ValuesChanged and used to refill the
		/// server address.
		/// </summary>
		private ImprivataSettings originalSettings = null;
		/// <summary>
		/// The working clone that every control binds to and that SaveSettings writes.
		/// </summary>
		private ImprivataSettings settings = null;
	}
}
