using System;

namespace Brimelio.Manager.Plugins.Linux_v9_Plugin.SecurityConfig
{
	partial class ObderenSecurityForm
	{
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ObderenSecurityForm));
            this.okButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            this.needAuthGroupBox = new System.Windows.Forms.GroupBox();
            this.passwordTextBox = new System.Windows.Forms.TextBox();
            this.confirmTextBox = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.userAuthGroupBox = new System.Windows.Forms.GroupBox();
            this.remoteAuthRadioButton = new System.Windows.Forms.RadioButton();
            this.remoteAuthGroupBox = new System.Windows.Forms.GroupBox();
            this.serverTypeComboBox = new System.Windows.Forms.ComboBox();
            this.domainTextBox = new System.Windows.Forms.TextBox();
            this.label8 = new System.Windows.Forms.Label();
            this.configServerTextBox = new System.Windows.Forms.TextBox();
            this.label7 = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.localAuthRadioButton = new System.Windows.Forms.RadioButton();
            this.localAuthGroupBox = new System.Windows.Forms.GroupBox();
            this.userConfirmTextBox = new System.Windows.Forms.TextBox();
            this.userPasswordTextBox = new System.Windows.Forms.TextBox();
            this.enablePassChangeCheckBox = new System.Windows.Forms.CheckBox();
            this.label5 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.needAuthCheckBox = new System.Windows.Forms.CheckBox();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.userAuthCheckBox = new System.Windows.Forms.CheckBox();
            this.label1 = new System.Windows.Forms.Label();
            this.hideConnConfigCheckBox = new System.Windows.Forms.CheckBox();
            this.enableSSHCheckBox = new System.Windows.Forms.CheckBox();
            this.enableHotplugCheckBox = new System.Windows.Forms.CheckBox();
            this.enableHotplugInstallCheckBox = new System.Windows.Forms.CheckBox();
            this.needAuthGroupBox.SuspendLayout();
            this.userAuthGroupBox.SuspendLayout();
            this.remoteAuthGroupBox.SuspendLayout();
            this.localAuthGroupBox.SuspendLayout();
            this.SuspendLayout();
            // 
            // okButton
            // 
            this.okButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.okButton.Location = new System.Drawing.Point(336, 427);
            this.okButton.Name = "okButton";
            this.okButton.Size = new System.Drawing.Size(75, 23);
            this.okButton.TabIndex = 7;
            this.okButton.Text = "&OK";
            this.okButton.UseVisualStyleBackColor = true;
            this.okButton.Click += new System.EventHandler(this.okButton_Click);
            // 
            // cancelButton
            // 
            this.cancelButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Location = new System.Drawing.Point(417, 427);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(75, 23);
            this.cancelButton.TabIndex = 8;
            this.cancelButton.Text = "&Cancel";
            this.cancelButton.UseVisualStyleBackColor = true;
            this.cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
            // 
            // needAuthGroupBox
            // 
            this.needAuthGroupBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.needAuthGroupBox.Controls.Add(this.passwordTextBox);
            this.needAuthGroupBox.Controls.Add(this.confirmTextBox);
            this.needAuthGroupBox.Controls.Add(this.label3);
            this.needAuthGroupBox.Controls.Add(this.label2);
            this.needAuthGroupBox.Location = new System.Drawing.Point(12, 90);
            this.needAuthGroupBox.Margin = new System.Windows.Forms.Padding(3, 8, 3, 6);
            this.needAuthGroupBox.Name = "needAuthGroupBox";
            this.needAuthGroupBox.Size = new System.Drawing.Size(480, 57);
            this.needAuthGroupBox.TabIndex = 4;
            this.needAuthGroupBox.TabStop = false;
            // 
            // passwordTextBox
            // 
            this.passwordTextBox.Location = new System.Drawing.Point(75, 24);
            this.passwordTextBox.Name = "passwordTextBox";
            this.passwordTextBox.Size = new System.Drawing.Size(154, 20);
            this.passwordTextBox.TabIndex = 1;
            this.passwordTextBox.UseSystemPasswordChar = true;
            // 
            // confirmTextBox
            // 
            this.confirmTextBox.Location = new System.Drawing.Point(302, 24);
            this.confirmTextBox.Name = "confirmTextBox";
            this.confirmTextBox.Size = new System.Drawing.Size(154, 20);
            this.confirmTextBox.TabIndex = 3;
            this.confirmTextBox.UseSystemPasswordChar = true;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(247, 27);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(45, 13);
            this.label3.TabIndex = 2;
            this.label3.Text = "Confirm:";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(13, 27);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(56, 13);
            this.label2.TabIndex = 0;
            this.label2.Text = "Password:";
            // 
            // userAuthGroupBox
            // 
            this.userAuthGroupBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.userAuthGroupBox.Controls.Add(this.remoteAuthRadioButton);
            this.userAuthGroupBox.Controls.Add(this.remoteAuthGroupBox);
            this.userAuthGroupBox.Controls.Add(this.localAuthRadioButton);
            this.userAuthGroupBox.Controls.Add(this.localAuthGroupBox);
            this.userAuthGroupBox.Location = new System.Drawing.Point(12, 161);
            this.userAuthGroupBox.Margin = new System.Windows.Forms.Padding(3, 8, 3, 8);
            this.userAuthGroupBox.Name = "userAuthGroupBox";
            this.userAuthGroupBox.Size = new System.Drawing.Size(480, 238);
            this.userAuthGroupBox.TabIndex = 6;
            this.userAuthGroupBox.TabStop = false;
            // 
            // remoteAuthRadioButton
            // 
            this.remoteAuthRadioButton.AutoSize = true;
            this.remoteAuthRadioButton.Location = new System.Drawing.Point(32, 128);
            this.remoteAuthRadioButton.Name = "remoteAuthRadioButton";
            this.remoteAuthRadioButton.Size = new System.Drawing.Size(133, 17);
            this.remoteAuthRadioButton.TabIndex = 2;
            this.remoteAuthRadioButton.TabStop = true;
            this.remoteAuthRadioButton.Text = "Remote Authentication";
            this.remoteAuthRadioButton.UseVisualStyleBackColor = true;
            // 
            // remoteAuthGroupBox
            // 
            this.remoteAuthGroupBox.Controls.Add(this.serverTypeComboBox);
            this.remoteAuthGroupBox.Controls.Add(this.domainTextBox);
            this.remoteAuthGroupBox.Controls.Add(this.label8);
            this.remoteAuthGroupBox.Controls.Add(this.configServerTextBox);
            this.remoteAuthGroupBox.Controls.Add(this.label7);
            this.remoteAuthGroupBox.Controls.Add(this.label6);
            this.remoteAuthGroupBox.Location = new System.Drawing.Point(6, 130);
            this.remoteAuthGroupBox.Name = "remoteAuthGroupBox";
            this.remoteAuthGroupBox.Size = new System.Drawing.Size(468, 95);
            this.remoteAuthGroupBox.TabIndex = 3;
            this.remoteAuthGroupBox.TabStop = false;
            // 
            // serverTypeComboBox
            // 
            this.serverTypeComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.serverTypeComboBox.FormattingEnabled = true;
            this.serverTypeComboBox.Location = new System.Drawing.Point(69, 26);
            this.serverTypeComboBox.Name = "serverTypeComboBox";
            this.serverTypeComboBox.Size = new System.Drawing.Size(158, 21);
            this.serverTypeComboBox.TabIndex = 1;
            // 
            // domainTextBox
            // 
            this.domainTextBox.Location = new System.Drawing.Point(69, 58);
            this.domainTextBox.Name = "domainTextBox";
            this.domainTextBox.Size = new System.Drawing.Size(381, 20);
            this.domainTextBox.TabIndex = 5;
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Location = new System.Drawing.Point(17, 61);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(46, 13);
            this.label8.TabIndex = 4;
            this.label8.Text = "Domain:";
            // 
            // configServerTextBox
            // 
            this.configServerTextBox.Location = new System.Drawing.Point(292, 26);
            this.configServerTextBox.Name = "configServerTextBox";
            this.configServerTextBox.Size = new System.Drawing.Size(158, 20);
            this.configServerTextBox.TabIndex = 3;
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(245, 29);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(41, 13);
            this.label7.TabIndex = 2;
            this.label7.Text = "Server:";
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(29, 29);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(34, 13);
            this.label6.TabIndex = 0;
            this.label6.Text = "Type:";
            // 
            // localAuthRadioButton
            // 
            this.localAuthRadioButton.AutoSize = true;
            this.localAuthRadioButton.Location = new System.Drawing.Point(32, 23);
            this.localAuthRadioButton.Name = "localAuthRadioButton";
            this.localAuthRadioButton.Size = new System.Drawing.Size(122, 17);
            this.localAuthRadioButton.TabIndex = 0;
            this.localAuthRadioButton.TabStop = true;
            this.localAuthRadioButton.Text = "Local Authentication";
            this.localAuthRadioButton.UseVisualStyleBackColor = true;
            // 
            // localAuthGroupBox
            // 
            this.localAuthGroupBox.Controls.Add(this.userConfirmTextBox);
            this.localAuthGroupBox.Controls.Add(this.userPasswordTextBox);
            this.localAuthGroupBox.Controls.Add(this.enablePassChangeCheckBox);
            this.localAuthGroupBox.Controls.Add(this.label5);
            this.localAuthGroupBox.Controls.Add(this.label4);
            this.localAuthGroupBox.Location = new System.Drawing.Point(6, 25);
            this.localAuthGroupBox.Name = "localAuthGroupBox";
            this.localAuthGroupBox.Size = new System.Drawing.Size(468, 90);
            this.localAuthGroupBox.TabIndex = 1;
            this.localAuthGroupBox.TabStop = false;
            // 
            // userConfirmTextBox
            // 
            this.userConfirmTextBox.Location = new System.Drawing.Point(296, 26);
            this.userConfirmTextBox.Name = "userConfirmTextBox";
            this.userConfirmTextBox.Size = new System.Drawing.Size(154, 20);
            this.userConfirmTextBox.TabIndex = 3;
            this.userConfirmTextBox.UseSystemPasswordChar = true;
            // 
            // userPasswordTextBox
            // 
            this.userPasswordTextBox.Location = new System.Drawing.Point(69, 26);
            this.userPasswordTextBox.Name = "userPasswordTextBox";
            this.userPasswordTextBox.Size = new System.Drawing.Size(154, 20);
            this.userPasswordTextBox.TabIndex = 1;
            this.userPasswordTextBox.UseSystemPasswordChar = true;
            // 
            // enablePassChangeCheckBox
            // 
            this.enablePassChangeCheckBox.AutoSize = true;
            this.enablePassChangeCheckBox.Location = new System.Drawing.Point(26, 59);
            this.enablePassChangeCheckBox.Name = "enablePassChangeCheckBox";
            this.enablePassChangeCheckBox.Size = new System.Drawing.Size(170, 17);
            this.enablePassChangeCheckBox.TabIndex = 4;
            this.enablePassChangeCheckBox.Text = "Allow user to modify password.";
            this.enablePassChangeCheckBox.UseVisualStyleBackColor = true;
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(241, 29);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(45, 13);
            this.label5.TabIndex = 2;
            this.label5.Text = "Confirm:";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(7, 29);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(56, 13);
            this.label4.TabIndex = 0;
            this.label4.Text = "Password:";
            // 
            // needAuthCheckBox
            // 
            this.needAuthCheckBox.AutoSize = true;
            this.needAuthCheckBox.Location = new System.Drawing.Point(28, 88);
            this.needAuthCheckBox.Margin = new System.Windows.Forms.Padding(3, 6, 3, 3);
            this.needAuthCheckBox.Name = "needAuthCheckBox";
            this.needAuthCheckBox.Size = new System.Drawing.Size(277, 17);
            this.needAuthCheckBox.TabIndex = 3;
            this.needAuthCheckBox.Text = "Require password to modify the terminal configuration";
            this.toolTip1.SetToolTip(this.needAuthCheckBox, "Specifies whether to prompt the local user to accept incoming connections.");
            this.needAuthCheckBox.UseVisualStyleBackColor = true;
            // 
            // userAuthCheckBox
            // 
            this.userAuthCheckBox.AutoSize = true;
            this.userAuthCheckBox.Location = new System.Drawing.Point(28, 160);
            this.userAuthCheckBox.Margin = new System.Windows.Forms.Padding(3, 6, 3, 3);
            this.userAuthCheckBox.Name = "userAuthCheckBox";
            this.userAuthCheckBox.Size = new System.Drawing.Size(119, 17);
            this.userAuthCheckBox.TabIndex = 5;
            this.userAuthCheckBox.Text = "User Authentication";
            this.toolTip1.SetToolTip(this.userAuthCheckBox, "Specifies whether or not to use VNC password authentication for incoming connecti" +
        "ons.");
            this.userAuthCheckBox.UseVisualStyleBackColor = true;
            // 
            // label1
            // 
            this.label1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.label1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.label1.Location = new System.Drawing.Point(0, 416);
            this.label1.Margin = new System.Windows.Forms.Padding(1, 12, 1, 6);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(504, 2);
            this.label1.TabIndex = 9;
            this.label1.Text = "-----";
            // 
            // hideConnConfigCheckBox
            // 
            this.hideConnConfigCheckBox.AutoSize = true;
            this.hideConnConfigCheckBox.Location = new System.Drawing.Point(28, 13);
            this.hideConnConfigCheckBox.Name = "hideConnConfigCheckBox";
            this.hideConnConfigCheckBox.Size = new System.Drawing.Size(195, 17);
            this.hideConnConfigCheckBox.TabIndex = 0;
            this.hideConnConfigCheckBox.Text = "Hide connections configuration Tab";
            this.hideConnConfigCheckBox.UseVisualStyleBackColor = true;
            // 
            // enableSSHCheckBox
            // 
            this.enableSSHCheckBox.AutoSize = true;
            this.enableSSHCheckBox.Location = new System.Drawing.Point(336, 13);
            this.enableSSHCheckBox.Name = "enableSSHCheckBox";
            this.enableSSHCheckBox.Size = new System.Drawing.Size(84, 17);
            this.enableSSHCheckBox.TabIndex = 1;
            this.enableSSHCheckBox.Text = "Enable SSH";
            this.enableSSHCheckBox.UseVisualStyleBackColor = true;
            // 
            // enableHotplugCheckBox
            // 
            this.enableHotplugCheckBox.AutoSize = true;
            this.enableHotplugCheckBox.Location = new System.Drawing.Point(28, 36);
            this.enableHotplugCheckBox.Name = "enableHotplugCheckBox";
            this.enableHotplugCheckBox.Size = new System.Drawing.Size(152, 17);
            this.enableHotplugCheckBox.TabIndex = 2;
            this.enableHotplugCheckBox.Text = "Enable USB Mass Storage";
            this.enableHotplugCheckBox.UseVisualStyleBackColor = true;
            // 
            // enableHotplugInstallCheckBox
            // 
            this.enableHotplugInstallCheckBox.AutoSize = true;
            this.enableHotplugInstallCheckBox.Location = new System.Drawing.Point(44, 59);
            this.enableHotplugInstallCheckBox.Name = "enableHotplugInstallCheckBox";
            this.enableHotplugInstallCheckBox.Size = new System.Drawing.Size(220, 17);
            this.enableHotplugInstallCheckBox.TabIndex = 10;
            this.enableHotplugInstallCheckBox.Text = "Allow Installation from USB Mass Storage";
            this.enableHotplugInstallCheckBox.UseVisualStyleBackColor = true;
            // 
            // ObderenSecurityForm
            // 
            this.AcceptButton = this.okButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.cancelButton;
            this.ClientSize = new System.Drawing.Size(504, 462);
            this.Controls.Add(this.enableHotplugInstallCheckBox);
            this.Controls.Add(this.enableHotplugCheckBox);
            this.Controls.Add(this.enableSSHCheckBox);
            this.Controls.Add(this.hideConnConfigCheckBox);
            this.Controls.Add(this.needAuthCheckBox);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.userAuthCheckBox);
            this.Controls.Add(this.needAuthGroupBox);
            this.Controls.Add(this.userAuthGroupBox);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.cancelButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ObderenSecurityForm";
            this.Text = "Security";
            this.Load += new System.EventHandler(this.ObderenSecurityConfigForm_Load);
            this.needAuthGroupBox.ResumeLayout(false);
            this.needAuthGroupBox.PerformLayout();
            this.userAuthGroupBox.ResumeLayout(false);
            this.userAuthGroupBox.PerformLayout();
            this.remoteAuthGroupBox.ResumeLayout(false);
            this.remoteAuthGroupBox.PerformLayout();
            this.localAuthGroupBox.ResumeLayout(false);
            this.localAuthGroupBox.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

		}

		#endregion
	}
}
