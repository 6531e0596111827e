namespace Brimelio.Manager.Plugins.ObderenImprivataPlugin
{
	partial class ObderenImprivataForm
	{
		private System.ComponentModel.IContainer components = null;

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.bannerPanel = new System.Windows.Forms.Panel();
			this.logoPictureBox = new System.Windows.Forms.PictureBox();
			this.label1 = new System.Windows.Forms.Label();
			this.bannerLabel = new System.Windows.Forms.Label();
			this.okButton = new System.Windows.Forms.Button();
			this.cancelButton = new System.Windows.Forms.Button();
			this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
			this.mainDividerPanel = new Brimelio.Controls.DividerPanel();
			this.advancedButton = new System.Windows.Forms.Button();
			this.guiSettingsButton = new System.Windows.Forms.Button();
			this.rejectUnauthorizedCheckBox = new System.Windows.Forms.CheckBox();
			this.bootstrapUrlTextBox = new System.Windows.Forms.TextBox();
			this.serveraAddressLabel = new System.Windows.Forms.Label();
			this.startOnBootCheckBox = new System.Windows.Forms.CheckBox();
			this.advancedGroupBox = new System.Windows.Forms.GroupBox();
			this.label3 = new System.Windows.Forms.Label();
			this.rfIDeasLPBCountComboBox = new System.Windows.Forms.ComboBox();
			this.label2 = new System.Windows.Forms.Label();
			this.rfIDeasTPBCountComboBox = new System.Windows.Forms.ComboBox();
			this.debugCheckBox = new System.Windows.Forms.CheckBox();
			this.useInternalCitrixBrowseCheckBox = new System.Windows.Forms.CheckBox();
			this.virtualChannelCheckBox = new System.Windows.Forms.CheckBox();
			this.useScAsPxCheckBox = new System.Windows.Forms.CheckBox();
			this.guiCustomizationGroupBox = new System.Windows.Forms.GroupBox();
			this.backgroundTextBox = new System.Windows.Forms.TextBox();
			this.label9 = new System.Windows.Forms.Label();
			this.coBrandingTextBox = new System.Windows.Forms.TextBox();
			this.label8 = new System.Windows.Forms.Label();
			this.proxCardImageTextBox = new System.Windows.Forms.TextBox();
			this.label7 = new System.Windows.Forms.Label();
			this.proxCardTextTextBox = new System.Windows.Forms.TextBox();
			this.label6 = new System.Windows.Forms.Label();
			this.passwordHelpTextBox = new System.Windows.Forms.TextBox();
			this.label5 = new System.Windows.Forms.Label();
			this.passwordTextTextBox = new System.Windows.Forms.TextBox();
			this.label4 = new System.Windows.Forms.Label();
			this.bannerPanel.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.logoPictureBox)).BeginInit();
			this.mainDividerPanel.SuspendLayout();
			this.advancedGroupBox.SuspendLayout();
			this.guiCustomizationGroupBox.SuspendLayout();
			this.SuspendLayout();
			// 
			// bannerPanel
			// 
			this.bannerPanel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
			| System.Windows.Forms.AnchorStyles.Right)));
			this.bannerPanel.Controls.Add(this.logoPictureBox);
			this.bannerPanel.Controls.Add(this.label1);
			this.bannerPanel.Controls.Add(this.bannerLabel);
			this.bannerPanel.Location = new System.Drawing.Point(0, 0);
			this.bannerPanel.Margin = new System.Windows.Forms.Padding(0);
			this.bannerPanel.Name = "bannerPanel";
			this.bannerPanel.Size = new System.Drawing.Size(414, 67);
			this.bannerPanel.TabIndex = 2;
			// 
			// logoPictureBox
			// 
			this.logoPictureBox.Image = global::Brimelio.Manager.Plugins.ObderenImprivataPlugin.Properties.Resources.Imprivata_logo;
			this.logoPictureBox.Location = new System.Drawing.Point(26, 9);
			this.logoPictureBox.Name = "logoPictureBox";
			this.logoPictureBox.Size = new System.Drawing.Size(48, 48);
			this.logoPictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.logoPictureBox.TabIndex = 9;
			this.logoPictureBox.TabStop = false;
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.BackColor = System.Drawing.Color.Transparent;
			this.label1.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.label1.Location = new System.Drawing.Point(100, 36);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(181, 13);
			this.label1.TabIndex = 8;
			this.label1.Text = "Configure Imprivata OneSign settings";
			this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// bannerLabel
			// 
			this.bannerLabel.AutoSize = true;
			this.bannerLabel.BackColor = System.Drawing.Color.Transparent;
			this.bannerLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.bannerLabel.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.bannerLabel.Location = new System.Drawing.Point(80, 17);
			this.bannerLabel.Name = "bannerLabel";
			this.bannerLabel.Size = new System.Drawing.Size(72, 16);
			this.bannerLabel.TabIndex = 0;
			this.bannerLabel.Text = "Imprivata";
			this.bannerLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// okButton
			// 
			this.okButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.okButton.Location = new System.Drawing.Point(246, 427);
			this.okButton.Name = "okButton";
			this.okButton.Size = new System.Drawing.Size(75, 23);
			this.okButton.TabIndex = 0;
			this.okButton.Text = "&OK";
			this.okButton.UseVisualStyleBackColor = true;
			this.okButton.Click += new System.EventHandler(this.okButton_Click);
			// 
			// cancelButton
			// 
			this.cancelButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancelButton.Location = new System.Drawing.Point(327, 427);
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.Size = new System.Drawing.Size(75, 23);
			this.cancelButton.TabIndex = 1;
			this.cancelButton.Text = "&Cancel";
			this.cancelButton.UseVisualStyleBackColor = true;
			this.cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
			// 
			// mainDividerPanel
			// 
			this.mainDividerPanel.Controls.Add(this.advancedButton);
			this.mainDividerPanel.Controls.Add(this.guiSettingsButton);
			this.mainDividerPanel.Controls.Add(this.rejectUnauthorizedCheckBox);
			this.mainDividerPanel.Controls.Add(this.bootstrapUrlTextBox);
			this.mainDividerPanel.Controls.Add(this.serveraAddressLabel);
			this.mainDividerPanel.Controls.Add(this.startOnBootCheckBox);
			this.mainDividerPanel.Controls.Add(this.advancedGroupBox);
			this.mainDividerPanel.Controls.Add(this.guiCustomizationGroupBox);
			this.mainDividerPanel.Location = new System.Drawing.Point(0, 67);
			this.mainDividerPanel.Name = "mainDividerPanel";
			this.mainDividerPanel.Size = new System.Drawing.Size(414, 351);
			this.mainDividerPanel.TabIndex = 3;
			// 
			// advancedButton
			// 
			this.advancedButton.Image = global::Brimelio.Manager.Plugins.ObderenImprivataPlugin.Properties.Resources.panel_expand;
			this.advancedButton.ImageAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.advancedButton.Location = new System.Drawing.Point(263, 104);
			this.advancedButton.Margin = new System.Windows.Forms.Padding(3, 10, 12, 3);
			this.advancedButton.Name = "advancedButton";
			this.advancedButton.Size = new System.Drawing.Size(130, 23);
			this.advancedButton.TabIndex = 3;
			this.advancedButton.Text = "Advanced...";
			this.advancedButton.UseVisualStyleBackColor = true;
			this.advancedButton.Click += new System.EventHandler(this.advancedButton_Click);
			// 
			// guiSettingsButton
			// 
			this.guiSettingsButton.Image = global::Brimelio.Manager.Plugins.ObderenImprivataPlugin.Properties.Resources.panel_expand;
			this.guiSettingsButton.ImageAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.guiSettingsButton.Location = new System.Drawing.Point(21, 104);
			this.guiSettingsButton.Margin = new System.Windows.Forms.Padding(12, 10, 3, 3);
			this.guiSettingsButton.Name = "guiSettingsButton";
			this.guiSettingsButton.Size = new System.Drawing.Size(130, 23);
			this.guiSettingsButton.TabIndex = 2;
			this.guiSettingsButton.Text = "GUI Customization...";
			this.guiSettingsButton.UseVisualStyleBackColor = true;
			this.guiSettingsButton.Click += new System.EventHandler(this.guiSettingsButton_Click);
			// 
			// rejectUnauthorizedCheckBox
			// 
			this.rejectUnauthorizedCheckBox.AutoSize = true;
			this.rejectUnauthorizedCheckBox.Location = new System.Drawing.Point(126, 74);
			this.rejectUnauthorizedCheckBox.Name = "rejectUnauthorizedCheckBox";
			this.rejectUnauthorizedCheckBox.Size = new System.Drawing.Size(155, 17);
			this.rejectUnauthorizedCheckBox.TabIndex = 1;
			this.rejectUnauthorizedCheckBox.Text = "Reject unverified certificate";
			this.rejectUnauthorizedCheckBox.UseVisualStyleBackColor = true;
			// 
			// bootstrapUrlTextBox
			// 
			this.bootstrapUrlTextBox.Location = new System.Drawing.Point(126, 42);
			this.bootstrapUrlTextBox.Margin = new System.Windows.Forms.Padding(3, 6, 3, 3);
			this.bootstrapUrlTextBox.Name = "bootstrapUrlTextBox";
			this.bootstrapUrlTextBox.Size = new System.Drawing.Size(240, 20);
			this.bootstrapUrlTextBox.TabIndex = 0;
			// 
			// serveraAddressLabel
			// 
			this.serveraAddressLabel.AutoSize = true;
			this.serveraAddressLabel.Location = new System.Drawing.Point(38, 45);
			this.serveraAddressLabel.Name = "serveraAddressLabel";
			this.serveraAddressLabel.Size = new System.Drawing.Size(82, 13);
			this.serveraAddressLabel.TabIndex = 7;
			this.serveraAddressLabel.Text = "Server Address:";
			// 
			// startOnBootCheckBox
			// 
			this.startOnBootCheckBox.AutoSize = true;
			this.startOnBootCheckBox.Location = new System.Drawing.Point(21, 16);
			this.startOnBootCheckBox.Margin = new System.Windows.Forms.Padding(12, 3, 3, 3);
			this.startOnBootCheckBox.Name = "startOnBootCheckBox";
			this.startOnBootCheckBox.Size = new System.Drawing.Size(149, 17);
			this.startOnBootCheckBox.TabIndex = 5;
			this.startOnBootCheckBox.Text = "Enable Imprivata OneSign";
			this.startOnBootCheckBox.UseVisualStyleBackColor = true;
			this.startOnBootCheckBox.CheckedChanged += new System.EventHandler(this.startOnBootCheckBox_CheckedChanged);
			// 
			// advancedGroupBox
			// 
			this.advancedGroupBox.Controls.Add(this.label3);
			this.advancedGroupBox.Controls.Add(this.rfIDeasLPBCountComboBox);
			this.advancedGroupBox.Controls.Add(this.label2);
			this.advancedGroupBox.Controls.Add(this.rfIDeasTPBCountComboBox);
			this.advancedGroupBox.Controls.Add(this.debugCheckBox);
			this.advancedGroupBox.Controls.Add(this.useInternalCitrixBrowseCheckBox);
			this.advancedGroupBox.Controls.Add(this.virtualChannelCheckBox);
			this.advancedGroupBox.Controls.Add(this.useScAsPxCheckBox);
			this.advancedGroupBox.Location = new System.Drawing.Point(12, 140);
			this.advancedGroupBox.Margin = new System.Windows.Forms.Padding(3, 10, 3, 3);
			this.advancedGroupBox.Name = "advancedGroupBox";
			this.advancedGroupBox.Size = new System.Drawing.Size(390, 200);
			this.advancedGroupBox.TabIndex = 4;
			this.advancedGroupBox.TabStop = false;
			this.advancedGroupBox.Text = "Advanced Options";
			this.advancedGroupBox.Visible = false;
			// 
			// label3
			// 
			this.label3.AutoSize = true;
			this.label3.Location = new System.Drawing.Point(28, 166);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(115, 13);
			this.label3.TabIndex = 7;
			this.label3.Text = "RFIDeas reader LPBC:";
			// 
			// rfIDeasLPBCountComboBox
			// 
			this.rfIDeasLPBCountComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.rfIDeasLPBCountComboBox.FormattingEnabled = true;
			this.rfIDeasLPBCountComboBox.Location = new System.Drawing.Point(150, 166);
			this.rfIDeasLPBCountComboBox.Margin = new System.Windows.Forms.Padding(3, 6, 3, 3);
			this.rfIDeasLPBCountComboBox.Name = "rfIDeasLPBCountComboBox";
			this.rfIDeasLPBCountComboBox.Size = new System.Drawing.Size(121, 21);
			this.rfIDeasLPBCountComboBox.TabIndex = 6;
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.Location = new System.Drawing.Point(28, 139);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(116, 13);
			this.label2.TabIndex = 5;
			this.label2.Text = "RFIDeas reader TPBC:";
			// 
			// rfIDeasTPBCountComboBox
			// 
			this.rfIDeasTPBCountComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.rfIDeasTPBCountComboBox.FormattingEnabled = true;
			this.rfIDeasTPBCountComboBox.Location = new System.Drawing.Point(150, 136);
			this.rfIDeasTPBCountComboBox.Margin = new System.Windows.Forms.Padding(3, 6, 3, 3);
			this.rfIDeasTPBCountComboBox.Name = "rfIDeasTPBCountComboBox";
			this.rfIDeasTPBCountComboBox.Size = new System.Drawing.Size(121, 21);
			this.rfIDeasTPBCountComboBox.TabIndex = 4;
			// 
			// debugCheckBox
			// 
			this.debugCheckBox.AutoSize = true;
			this.debugCheckBox.Location = new System.Drawing.Point(29, 110);
			this.debugCheckBox.Margin = new System.Windows.Forms.Padding(3, 8, 3, 3);
			this.debugCheckBox.Name = "debugCheckBox";
			this.debugCheckBox.Size = new System.Drawing.Size(127, 17);
			this.debugCheckBox.TabIndex = 3;
			this.debugCheckBox.Text = "Generate Debug logs";
			this.debugCheckBox.UseVisualStyleBackColor = true;
			// 
			// useInternalCitrixBrowseCheckBox
			// 
			this.useInternalCitrixBrowseCheckBox.AutoSize = true;
			this.useInternalCitrixBrowseCheckBox.Location = new System.Drawing.Point(29, 82);
			this.useInternalCitrixBrowseCheckBox.Margin = new System.Windows.Forms.Padding(3, 8, 3, 3);
			this.useInternalCitrixBrowseCheckBox.Name = "useInternalCitrixBrowseCheckBox";
			this.useInternalCitrixBrowseCheckBox.Size = new System.Drawing.Size(227, 17);
			this.useInternalCitrixBrowseCheckBox.TabIndex = 2;
			this.useInternalCitrixBrowseCheckBox.Text = "Use Internal Citrix StoreWeb/PNAgent API";
			this.useInternalCitrixBrowseCheckBox.UseVisualStyleBackColor = true;
			// 
			// virtualChannelCheckBox
			// 
			this.virtualChannelCheckBox.AutoSize = true;
			this.virtualChannelCheckBox.Location = new System.Drawing.Point(29, 54);
			this.virtualChannelCheckBox.Margin = new System.Windows.Forms.Padding(3, 8, 3, 3);
			this.virtualChannelCheckBox.Name = "virtualChannelCheckBox";
			this.virtualChannelCheckBox.Size = new System.Drawing.Size(179, 17);
			this.virtualChannelCheckBox.TabIndex = 1;
			this.virtualChannelCheckBox.Text = "Enable Imprivata Virtual Channel";
			this.virtualChannelCheckBox.UseVisualStyleBackColor = true;
			// 
			// useScAsPxCheckBox
			// 
			this.useScAsPxCheckBox.AutoSize = true;
			this.useScAsPxCheckBox.Location = new System.Drawing.Point(29, 26);
			this.useScAsPxCheckBox.Margin = new System.Windows.Forms.Padding(3, 10, 3, 3);
			this.useScAsPxCheckBox.Name = "useScAsPxCheckBox";
			this.useScAsPxCheckBox.Size = new System.Drawing.Size(181, 17);
			this.useScAsPxCheckBox.TabIndex = 0;
			this.useScAsPxCheckBox.Text = "Use Smart card as Proximity card";
			this.useScAsPxCheckBox.UseVisualStyleBackColor = true;
			// 
			// guiCustomizationGroupBox
			// 
			this.guiCustomizationGroupBox.Controls.Add(this.backgroundTextBox);
			this.guiCustomizationGroupBox.Controls.Add(this.label9);
			this.guiCustomizationGroupBox.Controls.Add(this.coBrandingTextBox);
			this.guiCustomizationGroupBox.Controls.Add(this.label8);
			this.guiCustomizationGroupBox.Controls.Add(this.proxCardImageTextBox);
			this.guiCustomizationGroupBox.Controls.Add(this.label7);
			this.guiCustomizationGroupBox.Controls.Add(this.proxCardTextTextBox);
			this.guiCustomizationGroupBox.Controls.Add(this.label6);
			this.guiCustomizationGroupBox.Controls.Add(this.passwordHelpTextBox);
			this.guiCustomizationGroupBox.Controls.Add(this.label5);
			this.guiCustomizationGroupBox.Controls.Add(this.passwordTextTextBox);
			this.guiCustomizationGroupBox.Controls.Add(this.label4);
			this.guiCustomizationGroupBox.Location = new System.Drawing.Point(12, 140);
			this.guiCustomizationGroupBox.Margin = new System.Windows.Forms.Padding(3, 10, 3, 3);
			this.guiCustomizationGroupBox.Name = "guiCustomizationGroupBox";
			this.guiCustomizationGroupBox.Size = new System.Drawing.Size(390, 200);
			this.guiCustomizationGroupBox.TabIndex = 19;
			this.guiCustomizationGroupBox.TabStop = false;
			this.guiCustomizationGroupBox.Text = "GUI Customization";
			this.guiCustomizationGroupBox.Visible = false;
			// 
			// backgroundTextBox
			// 
			this.backgroundTextBox.Location = new System.Drawing.Point(173, 171);
			this.backgroundTextBox.Margin = new System.Windows.Forms.Padding(3, 6, 3, 3);
			this.backgroundTextBox.Name = "backgroundTextBox";
			this.backgroundTextBox.Size = new System.Drawing.Size(208, 20);
			this.backgroundTextBox.TabIndex = 11;
			// 
			// label9
			// 
			this.label9.AutoSize = true;
			this.label9.Location = new System.Drawing.Point(6, 174);
			this.label9.Margin = new System.Windows.Forms.Padding(12, 0, 3, 0);
			this.label9.Name = "label9";
			this.label9.Size = new System.Drawing.Size(115, 13);
			this.label9.TabIndex = 10;
			this.label9.Text = "Wallpaper Image Path:";
			// 
			// coBrandingTextBox
			// 
			this.coBrandingTextBox.Location = new System.Drawing.Point(173, 142);
			this.coBrandingTextBox.Margin = new System.Windows.Forms.Padding(3, 6, 3, 3);
			this.coBrandingTextBox.Name = "coBrandingTextBox";
			this.coBrandingTextBox.Size = new System.Drawing.Size(208, 20);
			this.coBrandingTextBox.TabIndex = 9;
			// 
			// label8
			// 
			this.label8.AutoSize = true;
			this.label8.Location = new System.Drawing.Point(6, 145);
			this.label8.Margin = new System.Windows.Forms.Padding(12, 0, 3, 0);
			this.label8.Name = "label8";
			this.label8.Size = new System.Drawing.Size(129, 13);
			this.label8.TabIndex = 8;
			this.label8.Text = "Header Logo Image Path:";
			// 
			// proxCardImageTextBox
			// 
			this.proxCardImageTextBox.Location = new System.Drawing.Point(173, 113);
			this.proxCardImageTextBox.Margin = new System.Windows.Forms.Padding(3, 6, 3, 3);
			this.proxCardImageTextBox.Name = "proxCardImageTextBox";
			this.proxCardImageTextBox.Size = new System.Drawing.Size(208, 20);
			this.proxCardImageTextBox.TabIndex = 7;
			// 
			// label7
			// 
			this.label7.AutoSize = true;
			this.label7.Location = new System.Drawing.Point(6, 116);
			this.label7.Margin = new System.Windows.Forms.Padding(12, 0, 3, 0);
			this.label7.Name = "label7";
			this.label7.Size = new System.Drawing.Size(133, 13);
			this.label7.TabIndex = 6;
			this.label7.Text = "Proximity Card Image Path:";
			// 
			// proxCardTextTextBox
			// 
			this.proxCardTextTextBox.Location = new System.Drawing.Point(173, 84);
			this.proxCardTextTextBox.Margin = new System.Windows.Forms.Padding(3, 6, 3, 3);
			this.proxCardTextTextBox.Name = "proxCardTextTextBox";
			this.proxCardTextTextBox.Size = new System.Drawing.Size(208, 20);
			this.proxCardTextTextBox.TabIndex = 5;
			// 
			// label6
			// 
			this.label6.AutoSize = true;
			this.label6.Location = new System.Drawing.Point(6, 87);
			this.label6.Margin = new System.Windows.Forms.Padding(12, 0, 3, 0);
			this.label6.Name = "label6";
			this.label6.Size = new System.Drawing.Size(167, 13);
			this.label6.TabIndex = 4;
			this.label6.Text = "Proximity Card Text (max 32 char):";
			// 
			// passwordHelpTextBox
			// 
			this.passwordHelpTextBox.Location = new System.Drawing.Point(173, 55);
			this.passwordHelpTextBox.Margin = new System.Windows.Forms.Padding(3, 6, 3, 3);
			this.passwordHelpTextBox.Name = "passwordHelpTextBox";
			this.passwordHelpTextBox.Size = new System.Drawing.Size(208, 20);
			this.passwordHelpTextBox.TabIndex = 3;
			// 
			// label5
			// 
			this.label5.AutoSize = true;
			this.label5.Location = new System.Drawing.Point(6, 58);
			this.label5.Margin = new System.Windows.Forms.Padding(12, 0, 3, 0);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(153, 13);
			this.label5.TabIndex = 2;
			this.label5.Text = "Password Help (max 32 chars):";
			// 
			// passwordTextTextBox
			// 
			this.passwordTextTextBox.Location = new System.Drawing.Point(173, 26);
			this.passwordTextTextBox.Margin = new System.Windows.Forms.Padding(3, 10, 3, 3);
			this.passwordTextTextBox.Name = "passwordTextTextBox";
			this.passwordTextTextBox.Size = new System.Drawing.Size(208, 20);
			this.passwordTextTextBox.TabIndex = 1;
			// 
			// label4
			// 
			this.label4.AutoSize = true;
			this.label4.Location = new System.Drawing.Point(6, 27);
			this.label4.Margin = new System.Windows.Forms.Padding(12, 0, 3, 0);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(152, 13);
			this.label4.TabIndex = 0;
			this.label4.Text = "Password Text (max 32 chars):";
			// 
			// ObderenImprivataForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(414, 462);
			this.Controls.Add(this.okButton);
			this.Controls.Add(this.cancelButton);
			this.Controls.Add(this.mainDividerPanel);
			this.Controls.Add(this.bannerPanel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.MaximumSize = new System.Drawing.Size(430, 500);
			this.MinimumSize = new System.Drawing.Size(430, 289);
			this.Name = "ObderenImprivataForm";
			this.ShowIcon = false;
			this.Text = "Imprivata OneSign Settings";
			this.Load += new System.EventHandler(this.ObderenImprivataForm_Load);
			this.bannerPanel.ResumeLayout(false);
			this.bannerPanel.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.logoPictureBox)).EndInit();
			this.mainDividerPanel.ResumeLayout(false);
			this.mainDividerPanel.PerformLayout();
			this.advancedGroupBox.ResumeLayout(false);
			this.advancedGroupBox.PerformLayout();
			this.guiCustomizationGroupBox.ResumeLayout(false);
			this.guiCustomizationGroupBox.PerformLayout();
			this.ResumeLayout(false);

		}

		private System.Windows.Forms.Panel bannerPanel;
		private System.Windows.Forms.Label label1;
		private Brimelio.Controls.DividerPanel mainDividerPanel;
		private System.Windows.Forms.CheckBox rejectUnauthorizedCheckBox;
		private System.Windows.Forms.TextBox bootstrapUrlTextBox;
		private System.Windows.Forms.Label serveraAddressLabel;
		private System.Windows.Forms.CheckBox startOnBootCheckBox;
		private System.Windows.Forms.PictureBox logoPictureBox;
		private System.Windows.Forms.Label bannerLabel;
		private System.Windows.Forms.Button advancedButton;
		private System.Windows.Forms.Button guiSettingsButton;
		private System.Windows.Forms.Button okButton;
		private System.Windows.Forms.Button cancelButton;
		private System.Windows.Forms.GroupBox advancedGroupBox;
		private System.Windows.Forms.CheckBox useScAsPxCheckBox;
		private System.Windows.Forms.CheckBox virtualChannelCheckBox;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.ComboBox rfIDeasLPBCountComboBox;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.ComboBox rfIDeasTPBCountComboBox;
		private System.Windows.Forms.CheckBox debugCheckBox;
		private System.Windows.Forms.CheckBox useInternalCitrixBrowseCheckBox;
		private System.Windows.Forms.GroupBox guiCustomizationGroupBox;
		private System.Windows.Forms.TextBox passwordTextTextBox;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.TextBox passwordHelpTextBox;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.TextBox backgroundTextBox;
		private System.Windows.Forms.Label label9;
		private System.Windows.Forms.TextBox coBrandingTextBox;
		private System.Windows.Forms.Label label8;
		private System.Windows.Forms.TextBox proxCardImageTextBox;
		private System.Windows.Forms.Label label7;
		private System.Windows.Forms.TextBox proxCardTextTextBox;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.ToolTip toolTip1;
	}
}
