namespace Brimelio.Manager.Console
{
    partial class WinComputerNameForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(WinComputerNameForm));
            this.label1 = new System.Windows.Forms.Label();
            this.nameTextBox = new System.Windows.Forms.TextBox();
            this.cancelButton = new System.Windows.Forms.Button();
            this.okButton = new System.Windows.Forms.Button();
            this.rebootCheckBox = new System.Windows.Forms.CheckBox();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.replaceCheckBox = new System.Windows.Forms.CheckBox();
            this.label2 = new System.Windows.Forms.Label();
            this.memberOfGroupBox = new System.Windows.Forms.GroupBox();
            this.workgroupTextBox = new System.Windows.Forms.TextBox();
            this.workgroupRadioButton = new System.Windows.Forms.RadioButton();
            this.domainTextBox = new System.Windows.Forms.TextBox();
            this.domainRadioButton = new System.Windows.Forms.RadioButton();
            this.rebootPictureBox = new System.Windows.Forms.PictureBox();
            this.rebootNoteLabel = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.credentialsGroupBox = new System.Windows.Forms.GroupBox();
            this.descriptionLabel = new System.Windows.Forms.Label();
            this.domainLabel = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.passwordTextBox = new System.Windows.Forms.TextBox();
            this.usernameTextBox = new System.Windows.Forms.TextBox();
            this.label5 = new System.Windows.Forms.Label();
            this.label7 = new System.Windows.Forms.Label();
            this.removeCheckBox = new System.Windows.Forms.CheckBox();
            this.label3 = new System.Windows.Forms.Label();
            this.memberOfGroupBox.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.rebootPictureBox)).BeginInit();
            this.credentialsGroupBox.SuspendLayout();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.label1.Location = new System.Drawing.Point(10, 12);
            this.label1.Margin = new System.Windows.Forms.Padding(3);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(612, 26);
            this.label1.TabIndex = 0;
            this.label1.Text = "Specify a new name and/or membership for this Windows thin client.";
            // 
            // nameTextBox
            // 
            this.nameTextBox.Location = new System.Drawing.Point(10, 64);
            this.nameTextBox.Margin = new System.Windows.Forms.Padding(5);
            this.nameTextBox.MaxLength = 15;
            this.nameTextBox.Name = "nameTextBox";
            this.nameTextBox.Size = new System.Drawing.Size(300, 20);
            this.nameTextBox.TabIndex = 2;
            this.toolTip.SetToolTip(this.nameTextBox, "Specify the new computer name.");
            this.nameTextBox.TextChanged += new System.EventHandler(this.nameTextBox_TextChanged);
            this.nameTextBox.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.nameTextBox_KeyPress);
            // 
            // cancelButton
            // 
            this.cancelButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Location = new System.Drawing.Point(547, 311);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(75, 23);
            this.cancelButton.TabIndex = 11;
            this.cancelButton.Text = "&Cancel";
            this.cancelButton.UseVisualStyleBackColor = true;
            // 
            // okButton
            // 
            this.okButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.okButton.Enabled = false;
            this.okButton.Location = new System.Drawing.Point(466, 311);
            this.okButton.Name = "okButton";
            this.okButton.Size = new System.Drawing.Size(75, 23);
            this.okButton.TabIndex = 10;
            this.okButton.Text = "&OK";
            this.okButton.UseVisualStyleBackColor = true;
            this.okButton.Click += new System.EventHandler(this.okButton_Click);
            // 
            // rebootCheckBox
            // 
            this.rebootCheckBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.rebootCheckBox.AutoSize = true;
            this.rebootCheckBox.Checked = true;
            this.rebootCheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
            this.rebootCheckBox.Location = new System.Drawing.Point(38, 275);
            this.rebootCheckBox.Name = "rebootCheckBox";
            this.rebootCheckBox.Size = new System.Drawing.Size(152, 17);
            this.rebootCheckBox.TabIndex = 8;
            this.rebootCheckBox.Text = "Reboot client after change";
            this.toolTip.SetToolTip(this.rebootCheckBox, "In order for the change of computer name, domain or workgroup membership to take effect,\r\nthe client must be rebooted. Check this option to automatically reboot the client.");
            this.rebootCheckBox.UseVisualStyleBackColor = true;
            // 
            // replaceCheckBox
            // 
            this.replaceCheckBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.replaceCheckBox.AutoSize = true;
            this.replaceCheckBox.Enabled = false;
            this.replaceCheckBox.Location = new System.Drawing.Point(331, 251);
            this.replaceCheckBox.Name = "replaceCheckBox";
            this.replaceCheckBox.Size = new System.Drawing.Size(193, 17);
            this.replaceCheckBox.TabIndex = 5;
            this.replaceCheckBox.Text = "Replace existing computer account";
            this.toolTip.SetToolTip(this.replaceCheckBox, "If this option is enabled and a computer account with the same name already exists in the domain,\r\nthe thin client will be renamed to use the existing account.");
            this.replaceCheckBox.UseVisualStyleBackColor = true;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(10, 46);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(84, 13);
            this.label2.TabIndex = 1;
            this.label2.Text = "Computer name:";
            // 
            // memberOfGroupBox
            // 
            this.memberOfGroupBox.Controls.Add(this.label3);
            this.memberOfGroupBox.Controls.Add(this.workgroupTextBox);
            this.memberOfGroupBox.Controls.Add(this.workgroupRadioButton);
            this.memberOfGroupBox.Controls.Add(this.domainTextBox);
            this.memberOfGroupBox.Controls.Add(this.domainRadioButton);
            this.memberOfGroupBox.Enabled = false;
            this.memberOfGroupBox.Location = new System.Drawing.Point(10, 92);
            this.memberOfGroupBox.Name = "memberOfGroupBox";
            this.memberOfGroupBox.Size = new System.Drawing.Size(300, 142);
            this.memberOfGroupBox.TabIndex = 3;
            this.memberOfGroupBox.TabStop = false;
            this.memberOfGroupBox.Text = "Member of";
            // 
            // workgroupTextBox
            // 
            this.workgroupTextBox.Enabled = false;
            this.workgroupTextBox.Location = new System.Drawing.Point(32, 107);
            this.workgroupTextBox.Name = "workgroupTextBox";
            this.workgroupTextBox.Size = new System.Drawing.Size(246, 20);
            this.workgroupTextBox.TabIndex = 3;
            this.toolTip.SetToolTip(this.workgroupTextBox, "Specify the workgroup name.");
            this.workgroupTextBox.TextChanged += new System.EventHandler(this.workgroupTextBox_TextChanged);
            // 
            // workgroupRadioButton
            // 
            this.workgroupRadioButton.AutoSize = true;
            this.workgroupRadioButton.Location = new System.Drawing.Point(15, 89);
            this.workgroupRadioButton.Name = "workgroupRadioButton";
            this.workgroupRadioButton.Size = new System.Drawing.Size(81, 17);
            this.workgroupRadioButton.TabIndex = 2;
            this.workgroupRadioButton.TabStop = true;
            this.workgroupRadioButton.Text = "Workgroup:";
            this.workgroupRadioButton.UseVisualStyleBackColor = true;
            // 
            // domainTextBox
            // 
            this.domainTextBox.Enabled = false;
            this.domainTextBox.Location = new System.Drawing.Point(32, 37);
            this.domainTextBox.Name = "domainTextBox";
            this.domainTextBox.Size = new System.Drawing.Size(246, 20);
            this.domainTextBox.TabIndex = 1;
            this.toolTip.SetToolTip(this.domainTextBox, "Specify the fully qualified domain name.");
            this.domainTextBox.TextChanged += new System.EventHandler(this.domainTextBox_TextChanged);
            // 
            // domainRadioButton
            // 
            this.domainRadioButton.AutoSize = true;
            this.domainRadioButton.Location = new System.Drawing.Point(15, 19);
            this.domainRadioButton.Name = "domainRadioButton";
            this.domainRadioButton.Size = new System.Drawing.Size(64, 17);
            this.domainRadioButton.TabIndex = 0;
            this.domainRadioButton.TabStop = true;
            this.domainRadioButton.Text = "Domain:";
            this.domainRadioButton.UseVisualStyleBackColor = true;
            this.domainRadioButton.CheckedChanged += new System.EventHandler(this.domainRadioButton_CheckedChanged);
            // 
            // rebootPictureBox
            // 
            this.rebootPictureBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.rebootPictureBox.Image = global::Brimelio.Manager.Console.Properties.Resources.error;
            this.rebootPictureBox.Location = new System.Drawing.Point(13, 253);
            this.rebootPictureBox.Name = "rebootPictureBox";
            this.rebootPictureBox.Size = new System.Drawing.Size(16, 16);
            this.rebootPictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.rebootPictureBox.TabIndex = 6;
            this.rebootPictureBox.TabStop = false;
            // 
            // rebootNoteLabel
            // 
            this.rebootNoteLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.rebootNoteLabel.AutoSize = true;
            this.rebootNoteLabel.Location = new System.Drawing.Point(35, 255);
            this.rebootNoteLabel.Name = "rebootNoteLabel";
            this.rebootNoteLabel.Size = new System.Drawing.Size(268, 13);
            this.rebootNoteLabel.TabIndex = 7;
            this.rebootNoteLabel.Text = "Changes will take effect after the thin client is rebooted.";
            // 
            // label4
            // 
            this.label4.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.label4.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.label4.Location = new System.Drawing.Point(5, 302);
            this.label4.Margin = new System.Windows.Forms.Padding(3);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(623, 2);
            this.label4.TabIndex = 9;
            this.label4.Text = "-";
            // 
            // credentialsGroupBox
            // 
            this.credentialsGroupBox.Controls.Add(this.descriptionLabel);
            this.credentialsGroupBox.Controls.Add(this.domainLabel);
            this.credentialsGroupBox.Controls.Add(this.label6);
            this.credentialsGroupBox.Controls.Add(this.passwordTextBox);
            this.credentialsGroupBox.Controls.Add(this.usernameTextBox);
            this.credentialsGroupBox.Controls.Add(this.label5);
            this.credentialsGroupBox.Controls.Add(this.label7);
            this.credentialsGroupBox.Enabled = false;
            this.credentialsGroupBox.Location = new System.Drawing.Point(322, 92);
            this.credentialsGroupBox.Name = "credentialsGroupBox";
            this.credentialsGroupBox.Size = new System.Drawing.Size(300, 142);
            this.credentialsGroupBox.TabIndex = 4;
            this.credentialsGroupBox.TabStop = false;
            this.credentialsGroupBox.Text = "Credentials:";
            // 
            // descriptionLabel
            // 
            this.descriptionLabel.Location = new System.Drawing.Point(17, 20);
            this.descriptionLabel.Name = "descriptionLabel";
            this.descriptionLabel.Size = new System.Drawing.Size(263, 29);
            this.descriptionLabel.TabIndex = 0;
            this.descriptionLabel.Text = "Enter the username and password of an account with permission to make the changes within the domain.";
            // 
            // domainLabel
            // 
            this.domainLabel.Location = new System.Drawing.Point(119, 118);
            this.domainLabel.Margin = new System.Windows.Forms.Padding(0, 0, 3, 0);
            this.domainLabel.Name = "domainLabel";
            this.domainLabel.Size = new System.Drawing.Size(161, 13);
            this.domainLabel.TabIndex = 6;
            // 
            // label6
            // 
            this.label6.Location = new System.Drawing.Point(73, 118);
            this.label6.Margin = new System.Windows.Forms.Padding(3, 0, 0, 1);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(46, 13);
            this.label6.TabIndex = 5;
            this.label6.Text = "Domain:";
            this.label6.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // passwordTextBox
            // 
            this.passwordTextBox.Location = new System.Drawing.Point(76, 91);
            this.passwordTextBox.Name = "passwordTextBox";
            this.passwordTextBox.Size = new System.Drawing.Size(204, 20);
            this.passwordTextBox.TabIndex = 4;
            this.toolTip.SetToolTip(this.passwordTextBox, "Enter the password for the specified domain administrator.");
            this.passwordTextBox.UseSystemPasswordChar = true;
            // 
            // usernameTextBox
            // 
            this.usernameTextBox.Location = new System.Drawing.Point(76, 61);
            this.usernameTextBox.Name = "usernameTextBox";
            this.usernameTextBox.Size = new System.Drawing.Size(204, 20);
            this.usernameTextBox.TabIndex = 2;
            this.toolTip.SetToolTip(this.usernameTextBox, "Specify a domain administrator user name.");
            this.usernameTextBox.TextChanged += new System.EventHandler(this.usernameTextBox_TextChanged);
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(14, 94);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(56, 13);
            this.label5.TabIndex = 3;
            this.label5.Text = "Password:";
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(12, 64);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(58, 13);
            this.label7.TabIndex = 1;
            this.label7.Text = "Username:";
            // 
            // removeCheckBox
            // 
            this.removeCheckBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.removeCheckBox.AutoSize = true;
            this.removeCheckBox.Enabled = false;
            this.removeCheckBox.Location = new System.Drawing.Point(331, 275);
            this.removeCheckBox.Name = "removeCheckBox";
            this.removeCheckBox.Size = new System.Drawing.Size(211, 17);
            this.removeCheckBox.TabIndex = 6;
            this.removeCheckBox.Text = "Remove account from previous domain";
            this.toolTip.SetToolTip(this.removeCheckBox, "Check this option to remove the computer account from its previous domain.");
            this.removeCheckBox.UseVisualStyleBackColor = true;
            this.removeCheckBox.Visible = false;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.ForeColor = System.Drawing.SystemColors.GrayText;
            this.label3.Location = new System.Drawing.Point(28, 61);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(255, 13);
            this.label3.TabIndex = 4;
            this.label3.Text = "(Fully Qualified Domain Name, e.g. \"mydomain.com\")";
            // 
            // WinComputerNameForm
            // 
            this.AcceptButton = this.okButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.cancelButton;
            this.ClientSize = new System.Drawing.Size(634, 346);
            this.Controls.Add(this.removeCheckBox);
            this.Controls.Add(this.credentialsGroupBox);
            this.Controls.Add(this.replaceCheckBox);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.rebootNoteLabel);
            this.Controls.Add(this.rebootPictureBox);
            this.Controls.Add(this.memberOfGroupBox);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.rebootCheckBox);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.nameTextBox);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "WinComputerNameForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Client Computer Name/Domain Changes";
            this.Load += new System.EventHandler(this.ComputerNameForm_Load);
            this.memberOfGroupBox.ResumeLayout(false);
            this.memberOfGroupBox.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.rebootPictureBox)).EndInit();
            this.credentialsGroupBox.ResumeLayout(false);
            this.credentialsGroupBox.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox nameTextBox;
        private System.Windows.Forms.Button cancelButton;
        private System.Windows.Forms.Button okButton;
        private System.Windows.Forms.CheckBox rebootCheckBox;
        private System.Windows.Forms.ToolTip toolTip;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.GroupBox memberOfGroupBox;
        private System.Windows.Forms.RadioButton domainRadioButton;
        private System.Windows.Forms.TextBox workgroupTextBox;
        private System.Windows.Forms.RadioButton workgroupRadioButton;
        private System.Windows.Forms.TextBox domainTextBox;
        private System.Windows.Forms.PictureBox rebootPictureBox;
        private System.Windows.Forms.Label rebootNoteLabel;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.GroupBox credentialsGroupBox;
        private System.Windows.Forms.Label domainLabel;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.TextBox passwordTextBox;
        private System.Windows.Forms.TextBox usernameTextBox;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.Label descriptionLabel;
        private System.Windows.Forms.CheckBox replaceCheckBox;
        private System.Windows.Forms.CheckBox removeCheckBox;
        private System.Windows.Forms.Label label3;
    }
}
