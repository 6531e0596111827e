/*
 * Shows a modal dialog that edits the gateway fields of an RdpSettings object in place. On Load
 * the numeric settings are mapped onto radio buttons, a server text box, a logon-method combo box
 * and two check boxes. OK validates and then writes the controls back into the same object; Cancel
 * closes without writing anything. Toggling the define radio button enables or disables the
 * controls that depend on it. Load reads _settings, so the form has to be built with the
 * constructor that takes settings.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using Brimelio.Manager.Console.Plugins.RdpCfgPlugin.Properties;

namespace Brimelio.Manager.Console.Plugins.RdpCfgPlugin
{
    public class GatewayForm : Form 
	{
		private System.ComponentModel.IContainer components;
		private PictureBox bannerPictureBox;
		private GroupBox connSettingsGroupBox;
		private GroupBox logonSettingsGroupBox;
		private Button okButton;
		private Button cancelButton;
		private RadioButton detectSettingsRadioButton;
		private TextBox serverNameTextBox;
		private Label label1;
		private RadioButton defineSettingsRadioButton;
		private ComboBox logonMethodComboBox;
		private Label label2;
		private CheckBox bypassIfLocalCheckBox;
		private RadioButton noSettingsRadioButton;
		private Label userNameLabel;
		private Label label3;
		private CheckBox useGatewayCredsCheckBox;
		private Label label4;
		/// <summary>
		/// Shared with the caller, so after OK the caller sees the committed values through its own
		/// reference.
		/// </summary>
		private RdpSettings _settings;
		
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(GatewayForm));
            this.bannerPictureBox = new System.Windows.Forms.PictureBox();
            this.connSettingsGroupBox = new System.Windows.Forms.GroupBox();
            this.noSettingsRadioButton = new System.Windows.Forms.RadioButton();
            this.bypassIfLocalCheckBox = new System.Windows.Forms.CheckBox();
            this.logonMethodComboBox = new System.Windows.Forms.ComboBox();
            this.label2 = new System.Windows.Forms.Label();
            this.serverNameTextBox = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.defineSettingsRadioButton = new System.Windows.Forms.RadioButton();
            this.detectSettingsRadioButton = new System.Windows.Forms.RadioButton();
            this.logonSettingsGroupBox = new System.Windows.Forms.GroupBox();
            this.useGatewayCredsCheckBox = new System.Windows.Forms.CheckBox();
            this.label4 = new System.Windows.Forms.Label();
            this.userNameLabel = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.okButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.bannerPictureBox)).BeginInit();
            this.connSettingsGroupBox.SuspendLayout();
            this.logonSettingsGroupBox.SuspendLayout();
            this.SuspendLayout();
            // 
            // bannerPictureBox
            // 
            this.bannerPictureBox.Image = Resources.rdp_banner;
            this.bannerPictureBox.Location = new System.Drawing.Point(0, 0);
            this.bannerPictureBox.Name = "bannerPictureBox";
            this.bannerPictureBox.Size = new System.Drawing.Size(405, 72);
            this.bannerPictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.bannerPictureBox.TabIndex = 1;
            this.bannerPictureBox.TabStop = false;
            // 
            // connSettingsGroupBox
            // 
            this.connSettingsGroupBox.Controls.Add(this.noSettingsRadioButton);
            this.connSettingsGroupBox.Controls.Add(this.bypassIfLocalCheckBox);
            this.connSettingsGroupBox.Controls.Add(this.logonMethodComboBox);
            this.connSettingsGroupBox.Controls.Add(this.label2);
            this.connSettingsGroupBox.Controls.Add(this.serverNameTextBox);
            this.connSettingsGroupBox.Controls.Add(this.label1);
            this.connSettingsGroupBox.Controls.Add(this.defineSettingsRadioButton);
            this.connSettingsGroupBox.Controls.Add(this.detectSettingsRadioButton);
            this.connSettingsGroupBox.Location = new System.Drawing.Point(7, 78);
            this.connSettingsGroupBox.Name = "connSettingsGroupBox";
            this.connSettingsGroupBox.Size = new System.Drawing.Size(390, 190);
            this.connSettingsGroupBox.TabIndex = 3;
            this.connSettingsGroupBox.TabStop = false;
            this.connSettingsGroupBox.Text = "Connection settings";
            // 
            // noSettingsRadioButton
            // 
            this.noSettingsRadioButton.AutoSize = true;
            this.noSettingsRadioButton.Location = new System.Drawing.Point(32, 150);
            this.noSettingsRadioButton.Name = "noSettingsRadioButton";
            this.noSettingsRadioButton.Size = new System.Drawing.Size(180, 17);
            this.noSettingsRadioButton.TabIndex = 7;
            this.noSettingsRadioButton.TabStop = true;
            this.noSettingsRadioButton.Text = "Do not use a TS Gateway server";
            this.noSettingsRadioButton.UseVisualStyleBackColor = true;
            // 
            // bypassIfLocalCheckBox
            // 
            this.bypassIfLocalCheckBox.AutoSize = true;
            this.bypassIfLocalCheckBox.Enabled = false;
            this.bypassIfLocalCheckBox.Location = new System.Drawing.Point(51, 126);
            this.bypassIfLocalCheckBox.Name = "bypassIfLocalCheckBox";
            this.bypassIfLocalCheckBox.Size = new System.Drawing.Size(245, 17);
            this.bypassIfLocalCheckBox.TabIndex = 6;
            this.bypassIfLocalCheckBox.Text = "Bypass TS Gateway server for local addresses";
            this.bypassIfLocalCheckBox.UseVisualStyleBackColor = true;
            // 
            // logonMethodComboBox
            // 
            this.logonMethodComboBox.Enabled = false;
            this.logonMethodComboBox.FormattingEnabled = true;
            this.logonMethodComboBox.Items.AddRange(new object[] {
            "Allow me to select later",
            "Ask for password (NTLM)",
            "Smart card"});
            this.logonMethodComboBox.Location = new System.Drawing.Point(132, 95);
            this.logonMethodComboBox.Name = "logonMethodComboBox";
            this.logonMethodComboBox.Size = new System.Drawing.Size(221, 21);
            this.logonMethodComboBox.TabIndex = 5;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Enabled = false;
            this.label2.Location = new System.Drawing.Point(48, 98);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(78, 13);
            this.label2.TabIndex = 4;
            this.label2.Text = "Logon method:";
            // 
            // serverNameTextBox
            // 
            this.serverNameTextBox.Enabled = false;
            this.serverNameTextBox.Location = new System.Drawing.Point(132, 68);
            this.serverNameTextBox.Name = "serverNameTextBox";
            this.serverNameTextBox.Size = new System.Drawing.Size(221, 20);
            this.serverNameTextBox.TabIndex = 3;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Enabled = false;
            this.label1.Location = new System.Drawing.Point(48, 71);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(70, 13);
            this.label1.TabIndex = 2;
            this.label1.Text = "Server name:";
            // 
            // defineSettingsRadioButton
            // 
            this.defineSettingsRadioButton.AutoSize = true;
            this.defineSettingsRadioButton.Location = new System.Drawing.Point(32, 44);
            this.defineSettingsRadioButton.Name = "defineSettingsRadioButton";
            this.defineSettingsRadioButton.Size = new System.Drawing.Size(209, 17);
            this.defineSettingsRadioButton.TabIndex = 1;
            this.defineSettingsRadioButton.TabStop = true;
            this.defineSettingsRadioButton.Text = "Use these TS Gateway server settings:";
            this.defineSettingsRadioButton.UseVisualStyleBackColor = true;
            this.defineSettingsRadioButton.CheckedChanged += new System.EventHandler(this.defineSettingsRadioButton_CheckedChanged);
            // 
            // detectSettingsRadioButton
            // 
            this.detectSettingsRadioButton.AutoSize = true;
            this.detectSettingsRadioButton.Location = new System.Drawing.Point(32, 20);
            this.detectSettingsRadioButton.Name = "detectSettingsRadioButton";
            this.detectSettingsRadioButton.Size = new System.Drawing.Size(253, 17);
            this.detectSettingsRadioButton.TabIndex = 0;
            this.detectSettingsRadioButton.TabStop = true;
            this.detectSettingsRadioButton.Text = "&Automatically detect TS Gateway server settings";
            this.detectSettingsRadioButton.UseVisualStyleBackColor = true;
            // 
            // logonSettingsGroupBox
            // 
            this.logonSettingsGroupBox.Controls.Add(this.useGatewayCredsCheckBox);
            this.logonSettingsGroupBox.Controls.Add(this.label4);
            this.logonSettingsGroupBox.Controls.Add(this.userNameLabel);
            this.logonSettingsGroupBox.Controls.Add(this.label3);
            this.logonSettingsGroupBox.Location = new System.Drawing.Point(7, 275);
            this.logonSettingsGroupBox.Name = "logonSettingsGroupBox";
            this.logonSettingsGroupBox.Size = new System.Drawing.Size(390, 107);
            this.logonSettingsGroupBox.TabIndex = 4;
            this.logonSettingsGroupBox.TabStop = false;
            this.logonSettingsGroupBox.Text = "Logon settings";
            // 
            // useGatewayCredsCheckBox
            // 
            this.useGatewayCredsCheckBox.AutoSize = true;
            this.useGatewayCredsCheckBox.Enabled = false;
            this.useGatewayCredsCheckBox.Location = new System.Drawing.Point(51, 77);
            this.useGatewayCredsCheckBox.Name = "useGatewayCredsCheckBox";
            this.useGatewayCredsCheckBox.Size = new System.Drawing.Size(292, 17);
            this.useGatewayCredsCheckBox.TabIndex = 3;
            this.useGatewayCredsCheckBox.Text = "Use my TS Gateway credentials for the remote computer";
            this.useGatewayCredsCheckBox.UseVisualStyleBackColor = true;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Enabled = false;
            this.label4.Location = new System.Drawing.Point(48, 41);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(301, 26);
            this.label4.TabIndex = 2;
            this.label4.Text = "You will be asked for credentials when you connect to this TS \r\nGateway server.";
            // 
            // userNameLabel
            // 
            this.userNameLabel.AutoSize = true;
            this.userNameLabel.Enabled = false;
            this.userNameLabel.Location = new System.Drawing.Point(129, 20);
            this.userNameLabel.Name = "userNameLabel";
            this.userNameLabel.Size = new System.Drawing.Size(78, 13);
            this.userNameLabel.TabIndex = 1;
            this.userNameLabel.Text = "None specified";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Enabled = false;
            this.label3.Location = new System.Drawing.Point(48, 20);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(61, 13);
            this.label3.TabIndex = 0;
            this.label3.Text = "User name:";
            // 
            // okButton
            // 
            this.okButton.Location = new System.Drawing.Point(237, 396);
            this.okButton.Name = "okButton";
            this.okButton.Size = new System.Drawing.Size(75, 23);
            this.okButton.TabIndex = 5;
            this.okButton.Text = "&OK";
            this.okButton.UseVisualStyleBackColor = true;
            this.okButton.Click += new System.EventHandler(this.okButton_Click);
            // 
            // cancelButton
            // 
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Location = new System.Drawing.Point(318, 396);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(75, 23);
            this.cancelButton.TabIndex = 6;
            this.cancelButton.Text = "&Cancel";
            this.cancelButton.UseVisualStyleBackColor = true;
            // 
            // GatewayForm
            // 
            this.AcceptButton = this.okButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.CancelButton = this.cancelButton;
            this.ClientSize = new System.Drawing.Size(405, 431);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.logonSettingsGroupBox);
            this.Controls.Add(this.connSettingsGroupBox);
            this.Controls.Add(this.bannerPictureBox);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.Name = "GatewayForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "TS Gatewy Server Settings";
            this.Load += new System.EventHandler(this.GatewayForm_Load);
            ((System.ComponentModel.ISupportInitialize)(this.bannerPictureBox)).EndInit();
            this.connSettingsGroupBox.ResumeLayout(false);
            this.connSettingsGroupBox.PerformLayout();
            this.logonSettingsGroupBox.ResumeLayout(false);
            this.logonSettingsGroupBox.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

		public GatewayForm()
		{
			InitializeComponent();
		}

		public GatewayForm(RdpSettings settings)
            : this()
		{
			_settings = settings;
		}

		private void GatewayForm_Load(object sender, EventArgs e)
		{
			PopulateSettings();
        }

        private void PopulateSettings()
        {
            // A GatewayProfileUsage other than 0 or 1 leaves all three radio buttons unchecked.
            // Checking the define button fires its CheckedChanged handler, which enables the
            // dependent controls.
            if (_settings.GatewayProfileUsage == 0)
                detectSettingsRadioButton.Checked = true;
            else if (_settings.GatewayProfileUsage == 1)
            {
                // GatewayUsage 1 to 3 means a gateway is defined; 0 or 4 and above fall through to
                // the no-gateway button.
                if (_settings.GatewayUsage > 0 && _settings.GatewayUsage < 4)
                {
                    defineSettingsRadioButton.Checked = true;
                }
                else
                    noSettingsRadioButton.Checked = true;
            }
            serverNameTextBox.Text = _settings.GatewayHostname;
            // Maps the credential source to a combo index: 0 to 1, 1 to 2, anything else to 0. For
            // example, 4 loads as index 0, which CommitSettings writes back as 4.
            switch (_settings.GateCredSource)
            {
                case 0:
                    logonMethodComboBox.SelectedIndex = 1;
                    break;
                case 1:
                    logonMethodComboBox.SelectedIndex = 2;
                    break;
                default:
                    logonMethodComboBox.SelectedIndex = 0;
                    break;
            }
            // True for GatewayUsage 2, 3 and also 4, which CommitSettings writes for no-gateway
            // with bypass.
            bypassIfLocalCheckBox.Checked = (_settings.GatewayUsage > 1);
            useGatewayCredsCheckBox.Checked = _settings.PromptCredOnce == 1;
        }

        private bool ValidateFields()
        {
            // Only an empty string fails here; whitespace-only text passes.
            if (defineSettingsRadioButton.Checked && string.IsNullOrEmpty(serverNameTextBox.Text))
            {
                MessageBox.Show(this, "A valid gateway server address must be specified.", "Remote Desktop Connection", MessageBoxButtons.OK, MessageBoxIcon.Error);
                serverNameTextBox.SelectAll();
                serverNameTextBox.Focus();
                return false;
            }
            return true;
        }

        private void CommitSettings()
        {
            // Values are chosen so a reload restores the same choice. For example, define with
            // bypass gives profile 1 and usage 2, which reloads as define with bypass checked.
            // No-gateway gives profile 1 and usage 0 or 4, and both reload as no-gateway.
            if (noSettingsRadioButton.Checked)
            {
                _settings.GatewayProfileUsage = 1;
                _settings.GatewayUsage = bypassIfLocalCheckBox.Checked ? 4u : 0u;
            }
            else
            {
                _settings.GatewayProfileUsage = detectSettingsRadioButton.Checked ? 0u : 1u;
                _settings.GatewayUsage = bypassIfLocalCheckBox.Checked ? 2u : 1u;
            }
            _settings.GatewayHostname = serverNameTextBox.Text;
            // This reverses the mapping in PopulateSettings; no selection (index -1) also gives 4.
            switch (logonMethodComboBox.SelectedIndex)
            {
                case 1:
                    _settings.GateCredSource = 0;
                    break;

                case 2:
                    _settings.GateCredSource = 1;
                    break;

                default:
                    _settings.GateCredSource = 4;
                    break;
            }
            // PromptCredOnce follows the check box: 1 when checked, 0 when unchecked.
            if (useGatewayCredsCheckBox.Checked)
            {
                _settings.PromptCredOnce = 1;
            }
            else
            {
                _settings.PromptCredOnce = 0;
            }
        }
        private void defineSettingsRadioButton_CheckedChanged(object sender, EventArgs e)
        {
            label1.Enabled = defineSettingsRadioButton.Checked;
            serverNameTextBox.Enabled = defineSettingsRadioButton.Checked;
            label2.Enabled = defineSettingsRadioButton.Checked;
            logonMethodComboBox.Enabled = defineSettingsRadioButton.Checked;
            bypassIfLocalCheckBox.Enabled = defineSettingsRadioButton.Checked;
            // Every control in the logon group follows the define button, including the static
            // labels.
            foreach (Control child in logonSettingsGroupBox.Controls)
            {
                child.Enabled = defineSettingsRadioButton.Checked;
            }
        }

        private void okButton_Click(object sender, EventArgs e)
        {
            // On a validation failure the dialog stays open and _settings is left unchanged.
            if (ValidateFields())
            {
                CommitSettings();
                this.DialogResult = DialogResult.OK;
                this.Close();
            }
        }
	}
}
