/*
 * Dialog that edits the RD Gateway fields of an RdpSettings object in place. Load binds the
 * logon-method list to the GatewayCredentialsSource values and then copies the settings into the
 * controls. OK validates the input, writes the controls back and closes with DialogResult.OK;
 * Cancel closes without writing anything. The three radio buttons map to a pair of
 * GatewayProfileUsage and GatewayUsageMethod values, and the define button's CheckedChanged
 * handler enables or disables the dependent fields.
 */
using Brimelio.Controls;
using Brimelio.Manager.Toolkit;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Brimelio.Manager.Plugins.RdpCfgPlugin.Console
{
    public class GatewayForm : Form
    {
        /// <summary>
        /// Shared with the caller and changed directly by CommitSettings, which runs only on a
        /// validated OK.
        /// </summary>
        private RdpSettings settings;

        private IContainer components = null;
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
        /// Leaves settings null, and PopulateSettings dereferences it on Load, so a form shown
        /// through this constructor fails there.
        /// </summary>
        public GatewayForm()
        {
            InitializeComponent();
        }

        public GatewayForm(RdpSettings settings)
            : this()
        {
            this.settings = settings;
        }

        private void GatewayForm_Load(object sender, EventArgs e)
        {
            // The data source must be in place before PopulateSettings sets SelectedValue, or that
            // value has no item to match.
            logonMethodComboBox.DataSource = EnumHelper.GetBindingList<GatewayCredentialsSource>();
            logonMethodComboBox.DisplayMember = "Display";
            logonMethodComboBox.ValueMember = "Value";

            PopulateSettings();
        }

        private void PopulateSettings()
        {
            // If GatewayProfileUsage is neither UseDefault nor Override, no radio button is
            // checked and the dependent fields stay disabled.
            detectSettingsRadioButton.Checked = (settings.GatewayProfileUsage == GatewayProfileUsage.UseDefault);

            if (settings.GatewayProfileUsage == GatewayProfileUsage.Override)
            {
                // The range test relies on the numeric order of GatewayUsageMethod: a value above
                // zero and below DirectBypassGateway counts as a defined gateway, and any other
                // value selects the no-gateway option.
                if ((settings.GatewayUsage > 0) && (settings.GatewayUsage < GatewayUsageMethod.DirectBypassGateway))
                {
                    // Setting Checked here fires defineSettingsRadioButton_CheckedChanged, which
                    // enables the server, logon-method and logon-group controls.
                    defineSettingsRadioButton.Checked = true;
                }
                else
                {
                    noSettingsRadioButton.Checked = true;
                }
            }

            serverNameTextBox.Text = settings.GatewayHostname;
            logonMethodComboBox.SelectedValue = settings.GateCredSource;
            // Ticked for any GatewayUsageMethod value ordered after DirectToRdgError, which is the
            // value CommitSettings writes when the box is clear.
            bypassIfLocalCheckBox.Checked = (settings.GatewayUsage > GatewayUsageMethod.DirectToRdgError);
            useGatewayCredsCheckBox.Checked = settings.PromptCredOnce;
        }

        private bool ValidateFields()
        {
            // Only the define option needs a server name; on failure the text is selected and
            // focused, and the dialog stays open.
            if (defineSettingsRadioButton.Checked && serverNameTextBox.Text.IsEmpty())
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
            // Choosing no gateway still records Override, and the bypass box then picks between
            // DirectBypassGateway and DoNotUse.
            if (noSettingsRadioButton.Checked)
            {
                settings.GatewayProfileUsage = GatewayProfileUsage.Override;
                if (bypassIfLocalCheckBox.Checked)
                {
                    settings.GatewayUsage = GatewayUsageMethod.DirectBypassGateway;
                }
                else
                {
                    settings.GatewayUsage = GatewayUsageMethod.DoNotUse;
                }
            }
            else
            {
                if (detectSettingsRadioButton.Checked)
                {
                    settings.GatewayProfileUsage = GatewayProfileUsage.UseDefault;
                }
                else
                {
                    settings.GatewayProfileUsage = GatewayProfileUsage.Override;
                }

                // Detect and define share this mapping: bypass ticked gives UseGateway, and
                // cleared gives DirectToRdgError.
                if (bypassIfLocalCheckBox.Checked)
                {
                    settings.GatewayUsage = GatewayUsageMethod.UseGateway;
                }
                else
                {
                    settings.GatewayUsage = GatewayUsageMethod.DirectToRdgError;
                }
            }

            // These three fields are written in every branch, even when no gateway is chosen, so
            // whatever the disabled controls hold is saved.
            settings.GatewayHostname = serverNameTextBox.Text;
            settings.GateCredSource = (GatewayCredentialsSource)logonMethodComboBox.SelectedValue;
            settings.PromptCredOnce = useGatewayCredsCheckBox.Checked;
        }

        private void defineSettingsRadioButton_CheckedChanged(object sender, EventArgs e)
        {
            // Runs both when define becomes checked and when it becomes unchecked, so this one
            // handler keeps the dependent controls in step with that option.
            label1.Enabled = serverNameTextBox.Enabled = label2.Enabled = logonMethodComboBox.Enabled = bypassIfLocalCheckBox.Enabled = defineSettingsRadioButton.Checked;

            // Every child of the logon group, labels included, follows the define option.
            foreach (Control control in logonSettingsGroupBox.Controls)
            {
                control.Enabled = defineSettingsRadioButton.Checked;
            }
        }

        private void okButton_Click(object sender, EventArgs e)
        {
            if (ValidateFields())
            {
                CommitSettings();
                // Reached only after validation passes; Cancel closes through its designer-set
                // DialogResult and never calls CommitSettings.
                DialogResult = DialogResult.OK;
                Close();
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(GatewayForm));
            bannerPictureBox = new PictureBox();
            connSettingsGroupBox = new GroupBox();
            noSettingsRadioButton = new RadioButton();
            bypassIfLocalCheckBox = new CheckBox();
            logonMethodComboBox = new ComboBox();
            label2 = new Label();
            serverNameTextBox = new TextBox();
            label1 = new Label();
            defineSettingsRadioButton = new RadioButton();
            detectSettingsRadioButton = new RadioButton();
            logonSettingsGroupBox = new GroupBox();
            useGatewayCredsCheckBox = new CheckBox();
            label4 = new Label();
            userNameLabel = new Label();
            label3 = new Label();
            okButton = new Button();
            cancelButton = new Button();
            ((ISupportInitialize)(bannerPictureBox)).BeginInit();
            connSettingsGroupBox.SuspendLayout();
            logonSettingsGroupBox.SuspendLayout();
            SuspendLayout();
            // 
            // bannerPictureBox
            // 
            bannerPictureBox.Image = Properties.Resources.rdp_banner;
            bannerPictureBox.Location = new Point(0, 0);
            bannerPictureBox.Name = "bannerPictureBox";
            bannerPictureBox.Size = new Size(405, 72);
            bannerPictureBox.SizeMode = PictureBoxSizeMode.AutoSize;
            bannerPictureBox.TabIndex = 1;
            bannerPictureBox.TabStop = false;
            // 
            // connSettingsGroupBox
            // 
            connSettingsGroupBox.Controls.Add(noSettingsRadioButton);
            connSettingsGroupBox.Controls.Add(bypassIfLocalCheckBox);
            connSettingsGroupBox.Controls.Add(logonMethodComboBox);
            connSettingsGroupBox.Controls.Add(label2);
            connSettingsGroupBox.Controls.Add(serverNameTextBox);
            connSettingsGroupBox.Controls.Add(label1);
            connSettingsGroupBox.Controls.Add(defineSettingsRadioButton);
            connSettingsGroupBox.Controls.Add(detectSettingsRadioButton);
            connSettingsGroupBox.Location = new Point(7, 78);
            connSettingsGroupBox.Name = "connSettingsGroupBox";
            connSettingsGroupBox.Size = new Size(390, 179);
            connSettingsGroupBox.TabIndex = 3;
            connSettingsGroupBox.TabStop = false;
            connSettingsGroupBox.Text = "Connection settings";
            // 
            // noSettingsRadioButton
            // 
            noSettingsRadioButton.AutoSize = true;
            noSettingsRadioButton.Location = new Point(18, 151);
            noSettingsRadioButton.Name = "noSettingsRadioButton";
            noSettingsRadioButton.Size = new Size(188, 17);
            noSettingsRadioButton.TabIndex = 7;
            noSettingsRadioButton.TabStop = true;
            noSettingsRadioButton.Text = "Do not use an RD Gateway server";
            noSettingsRadioButton.UseVisualStyleBackColor = true;
            // 
            // bypassIfLocalCheckBox
            // 
            bypassIfLocalCheckBox.AutoSize = true;
            bypassIfLocalCheckBox.Enabled = false;
            bypassIfLocalCheckBox.Location = new Point(37, 126);
            bypassIfLocalCheckBox.Name = "bypassIfLocalCheckBox";
            bypassIfLocalCheckBox.Size = new Size(247, 17);
            bypassIfLocalCheckBox.TabIndex = 6;
            bypassIfLocalCheckBox.Text = "Bypass RD Gateway server for local addresses";
            bypassIfLocalCheckBox.UseVisualStyleBackColor = true;
            // 
            // logonMethodComboBox
            // 
            logonMethodComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            logonMethodComboBox.Enabled = false;
            logonMethodComboBox.FormattingEnabled = true;
            logonMethodComboBox.Location = new Point(118, 95);
            logonMethodComboBox.Name = "logonMethodComboBox";
            logonMethodComboBox.Size = new Size(221, 21);
            logonMethodComboBox.TabIndex = 5;
            // 
            // label2
            // 
            label2.AutoSize = true;
            label2.Enabled = false;
            label2.Location = new Point(34, 98);
            label2.Name = "label2";
            label2.Size = new Size(78, 13);
            label2.TabIndex = 4;
            label2.Text = "Logon method:";
            // 
            // serverNameTextBox
            // 
            serverNameTextBox.Enabled = false;
            serverNameTextBox.Location = new Point(118, 68);
            serverNameTextBox.Name = "serverNameTextBox";
            serverNameTextBox.Size = new Size(221, 20);
            serverNameTextBox.TabIndex = 3;
            // 
            // label1
            // 
            label1.AutoSize = true;
            label1.Enabled = false;
            label1.Location = new Point(34, 71);
            label1.Name = "label1";
            label1.Size = new Size(70, 13);
            label1.TabIndex = 2;
            label1.Text = "Server name:";
            // 
            // defineSettingsRadioButton
            // 
            defineSettingsRadioButton.AutoSize = true;
            defineSettingsRadioButton.Location = new Point(18, 44);
            defineSettingsRadioButton.Name = "defineSettingsRadioButton";
            defineSettingsRadioButton.Size = new Size(211, 17);
            defineSettingsRadioButton.TabIndex = 1;
            defineSettingsRadioButton.TabStop = true;
            defineSettingsRadioButton.Text = "Use these RD Gateway server settings:";
            defineSettingsRadioButton.UseVisualStyleBackColor = true;
            defineSettingsRadioButton.CheckedChanged += defineSettingsRadioButton_CheckedChanged;
            // 
            // detectSettingsRadioButton
            // 
            detectSettingsRadioButton.AutoSize = true;
            detectSettingsRadioButton.Location = new Point(18, 20);
            detectSettingsRadioButton.Name = "detectSettingsRadioButton";
            detectSettingsRadioButton.Size = new Size(255, 17);
            detectSettingsRadioButton.TabIndex = 0;
            detectSettingsRadioButton.TabStop = true;
            detectSettingsRadioButton.Text = "&Automatically detect RD Gateway server settings";
            detectSettingsRadioButton.UseVisualStyleBackColor = true;
            // 
            // logonSettingsGroupBox
            // 
            logonSettingsGroupBox.Controls.Add(useGatewayCredsCheckBox);
            logonSettingsGroupBox.Controls.Add(label4);
            logonSettingsGroupBox.Controls.Add(userNameLabel);
            logonSettingsGroupBox.Controls.Add(label3);
            logonSettingsGroupBox.Location = new Point(7, 263);
            logonSettingsGroupBox.Name = "logonSettingsGroupBox";
            logonSettingsGroupBox.Size = new Size(390, 107);
            logonSettingsGroupBox.TabIndex = 4;
            logonSettingsGroupBox.TabStop = false;
            logonSettingsGroupBox.Text = "Logon settings";
            // 
            // useGatewayCredsCheckBox
            // 
            useGatewayCredsCheckBox.AutoSize = true;
            useGatewayCredsCheckBox.Enabled = false;
            useGatewayCredsCheckBox.Location = new Point(18, 77);
            useGatewayCredsCheckBox.Name = "useGatewayCredsCheckBox";
            useGatewayCredsCheckBox.Size = new Size(294, 17);
            useGatewayCredsCheckBox.TabIndex = 3;
            useGatewayCredsCheckBox.Text = "Use my RD Gateway credentials for the remote computer";
            useGatewayCredsCheckBox.UseVisualStyleBackColor = true;
            // 
            // label4
            // 
            label4.AutoSize = true;
            label4.Enabled = false;
            label4.Location = new Point(15, 41);
            label4.Name = "label4";
            label4.Size = new Size(300, 26);
            label4.TabIndex = 2;
            label4.Text = "You will be asked for credentials when you connect to this RD\r\nGateway server.";
            // 
            // userNameLabel
            // 
            userNameLabel.AutoSize = true;
            userNameLabel.Enabled = false;
            userNameLabel.Location = new Point(96, 20);
            userNameLabel.Name = "userNameLabel";
            userNameLabel.Size = new Size(78, 13);
            userNameLabel.TabIndex = 1;
            userNameLabel.Text = "None specified";
            // 
            // label3
            // 
            label3.AutoSize = true;
            label3.Enabled = false;
            label3.Location = new Point(15, 20);
            label3.Name = "label3";
            label3.Size = new Size(61, 13);
            label3.TabIndex = 0;
            label3.Text = "User name:";
            // 
            // okButton
            // 
            okButton.Location = new Point(237, 396);
            okButton.Name = "okButton";
            okButton.Size = new Size(75, 23);
            okButton.TabIndex = 5;
            okButton.Text = "&OK";
            okButton.UseVisualStyleBackColor = true;
            okButton.Click += okButton_Click;
            // 
            // cancelButton
            // 
            cancelButton.DialogResult = DialogResult.Cancel;
            cancelButton.Location = new Point(318, 396);
            cancelButton.Name = "cancelButton";
            cancelButton.Size = new Size(75, 23);
            cancelButton.TabIndex = 6;
            cancelButton.Text = "&Cancel";
            cancelButton.UseVisualStyleBackColor = true;
            // 
            // GatewayForm
            // 
            AcceptButton = okButton;
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            BackgroundImageLayout = ImageLayout.Center;
            CancelButton = cancelButton;
            ClientSize = new Size(405, 431);
            Controls.Add(cancelButton);
            Controls.Add(okButton);
            Controls.Add(logonSettingsGroupBox);
            Controls.Add(connSettingsGroupBox);
            Controls.Add(bannerPictureBox);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            Icon = (Icon)resources.GetObject("$this.Icon");
            MaximizeBox = false;
            Name = "GatewayForm";
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "RD Gatewy Server Settings";
            Load += GatewayForm_Load;
            ((ISupportInitialize)(bannerPictureBox)).EndInit();
            connSettingsGroupBox.ResumeLayout(false);
            connSettingsGroupBox.PerformLayout();
            logonSettingsGroupBox.ResumeLayout(false);
            logonSettingsGroupBox.PerformLayout();
            ResumeLayout(false);
            PerformLayout();

        }

        #endregion
    }
}
