namespace Brimelio.Manager.Plugins.NxcVMwarePlugin {
  partial class VMwareConfigForm {
    /// <summary>
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components = null;

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
    protected override void Dispose(bool disposing) {
      if (disposing && (components != null)) {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    #region Windows Form Designer generated code

    /// <summary>
    /// Required method for Designer support.
    /// </summary>
    private void InitializeComponent() {
      this.components = new System.ComponentModel.Container();
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(VMwareConfigForm));
      this.okButton = new System.Windows.Forms.Button();
      this.cancelButton = new System.Windows.Forms.Button();
      this.label6 = new System.Windows.Forms.Label();
      this.desktopNameTextBox = new System.Windows.Forms.TextBox();
      this.label5 = new System.Windows.Forms.Label();
      this.connectionTextBox = new System.Windows.Forms.TextBox();
      this.label1 = new System.Windows.Forms.Label();
      this.toolTip = new System.Windows.Forms.ToolTip(this.components);
      this.useStoredCredentialsCheckBox = new System.Windows.Forms.CheckBox();
      this.passwordTextBox = new System.Windows.Forms.TextBox();
      this.usernameTextBox = new System.Windows.Forms.TextBox();
      this.domainTextBox = new System.Windows.Forms.TextBox();
      this.serverComboBox = new System.Windows.Forms.ComboBox();
      this.confirmPasswordTextBox = new System.Windows.Forms.TextBox();
      this.label4 = new System.Windows.Forms.Label();
      this.label3 = new System.Windows.Forms.Label();
      this.label2 = new System.Windows.Forms.Label();
      this.bannerPictureBox = new System.Windows.Forms.PictureBox();
      this.tabControl = new System.Windows.Forms.TabControl();
      this.generalTabPage = new System.Windows.Forms.TabPage();
      this.logonTabPage = new System.Windows.Forms.TabPage();
      this.label7 = new System.Windows.Forms.Label();
      this.preferencesTabPage = new System.Windows.Forms.TabPage();
      this.pcoipTabPage = new System.Windows.Forms.TabPage();
      this.rdpTabPage = new System.Windows.Forms.TabPage();
      this.label8 = new System.Windows.Forms.Label();
      this.displayModeComboBox = new System.Windows.Forms.ComboBox();
      this.label9 = new System.Windows.Forms.Label();
      this.protocolComboBox = new System.Windows.Forms.ComboBox();
      this.interactiveCheckBox = new System.Windows.Forms.CheckBox();
      this.menuBarCheckBox = new System.Windows.Forms.CheckBox();
      this.disconnectOnLogoffCheckBox = new System.Windows.Forms.CheckBox();
      this.logUsbCheckBox = new System.Windows.Forms.CheckBox();
      this.label10 = new System.Windows.Forms.Label();
      this.imageCacheNumericUpDown = new System.Windows.Forms.NumericUpDown();
      this.showCacheHitsCheckBox = new System.Windows.Forms.CheckBox();
      this.label11 = new System.Windows.Forms.Label();
      this.rdpExperienceComboBox = new System.Windows.Forms.ComboBox();
      this.rdpSoundRedirectionCheckBox = new System.Windows.Forms.CheckBox();
      this.rdpSmartCardCheckBox = new System.Windows.Forms.CheckBox();
      ((System.ComponentModel.ISupportInitialize)(this.bannerPictureBox)).BeginInit();
      this.tabControl.SuspendLayout();
      this.generalTabPage.SuspendLayout();
      this.logonTabPage.SuspendLayout();
      this.preferencesTabPage.SuspendLayout();
      this.pcoipTabPage.SuspendLayout();
      this.rdpTabPage.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.imageCacheNumericUpDown)).BeginInit();
      this.SuspendLayout();
      // 
      // okButton
      // 
      this.okButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
      this.okButton.Location = new System.Drawing.Point(238, 360);
      this.okButton.Name = "okButton";
      this.okButton.Size = new System.Drawing.Size(75, 23);
      this.okButton.TabIndex = 1;
      this.okButton.Text = "&OK";
      this.okButton.UseVisualStyleBackColor = true;
      this.okButton.Click += new System.EventHandler(this.okButton_Click);
      // 
      // cancelButton
      // 
      this.cancelButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
      this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      this.cancelButton.Location = new System.Drawing.Point(319, 360);
      this.cancelButton.Name = "cancelButton";
      this.cancelButton.Size = new System.Drawing.Size(75, 23);
      this.cancelButton.TabIndex = 2;
      this.cancelButton.Text = "&Cancel";
      this.cancelButton.UseVisualStyleBackColor = true;
      // 
      // label6
      // 
      this.label6.AutoSize = true;
      this.label6.Location = new System.Drawing.Point(49, 92);
      this.label6.Name = "label6";
      this.label6.Size = new System.Drawing.Size(66, 13);
      this.label6.TabIndex = 4;
      this.label6.Text = "Server URL:";
      // 
      // desktopNameTextBox
      // 
      this.desktopNameTextBox.ImeMode = System.Windows.Forms.ImeMode.Off;
      this.desktopNameTextBox.Location = new System.Drawing.Point(124, 57);
      this.desktopNameTextBox.Margin = new System.Windows.Forms.Padding(6);
      this.desktopNameTextBox.Name = "desktopNameTextBox";
      this.desktopNameTextBox.Size = new System.Drawing.Size(230, 20);
      this.desktopNameTextBox.TabIndex = 3;
      this.toolTip.SetToolTip(this.desktopNameTextBox, "Enter the name of the desktop to connect to.");
      // 
      // label5
      // 
      this.label5.AutoSize = true;
      this.label5.Location = new System.Drawing.Point(34, 60);
      this.label5.Name = "label5";
      this.label5.Size = new System.Drawing.Size(81, 13);
      this.label5.TabIndex = 2;
      this.label5.Text = "Desktop Name:";
      // 
      // connectionTextBox
      // 
      this.connectionTextBox.ImeMode = System.Windows.Forms.ImeMode.Off;
      this.connectionTextBox.Location = new System.Drawing.Point(124, 25);
      this.connectionTextBox.Margin = new System.Windows.Forms.Padding(6);
      this.connectionTextBox.Name = "connectionTextBox";
      this.connectionTextBox.Size = new System.Drawing.Size(230, 20);
      this.connectionTextBox.TabIndex = 1;
      this.toolTip.SetToolTip(this.connectionTextBox, "Enter a name for the VMware View connection.");
      // 
      // label1
      // 
      this.label1.AutoSize = true;
      this.label1.Location = new System.Drawing.Point(20, 28);
      this.label1.Name = "label1";
      this.label1.Size = new System.Drawing.Size(95, 13);
      this.label1.TabIndex = 0;
      this.label1.Text = "Connection Name:";
      // 
      // useStoredCredentialsCheckBox
      // 
      this.useStoredCredentialsCheckBox.AutoSize = true;
      this.useStoredCredentialsCheckBox.Location = new System.Drawing.Point(53, 25);
      this.useStoredCredentialsCheckBox.Margin = new System.Windows.Forms.Padding(6);
      this.useStoredCredentialsCheckBox.Name = "useStoredCredentialsCheckBox";
      this.useStoredCredentialsCheckBox.Size = new System.Drawing.Size(154, 17);
      this.useStoredCredentialsCheckBox.TabIndex = 0;
      this.useStoredCredentialsCheckBox.Text = "Use stored user credentials";
      this.toolTip.SetToolTip(this.useStoredCredentialsCheckBox, "If enabled, this View client connection will store and use the credentials specified below.");
      this.useStoredCredentialsCheckBox.UseVisualStyleBackColor = true;
      this.useStoredCredentialsCheckBox.CheckedChanged += new System.EventHandler(this.useStoredCredentialsCheckBox_CheckedChanged);
      // 
      // passwordTextBox
      // 
      this.passwordTextBox.Enabled = false;
      this.passwordTextBox.ImeMode = System.Windows.Forms.ImeMode.Off;
      this.passwordTextBox.Location = new System.Drawing.Point(120, 118);
      this.passwordTextBox.Margin = new System.Windows.Forms.Padding(6);
      this.passwordTextBox.Name = "passwordTextBox";
      this.passwordTextBox.Size = new System.Drawing.Size(205, 20);
      this.passwordTextBox.TabIndex = 6;
      this.toolTip.SetToolTip(this.passwordTextBox, "Enter the password.");
      this.passwordTextBox.UseSystemPasswordChar = true;
      this.passwordTextBox.TextChanged += new System.EventHandler(this.passwordTextBox_TextChanged);
      this.passwordTextBox.EnabledChanged += new System.EventHandler(this.passwordTextBox_EnabledChanged);
      // 
      // usernameTextBox
      // 
      this.usernameTextBox.Enabled = false;
      this.usernameTextBox.ImeMode = System.Windows.Forms.ImeMode.Off;
      this.usernameTextBox.Location = new System.Drawing.Point(120, 86);
      this.usernameTextBox.Margin = new System.Windows.Forms.Padding(6);
      this.usernameTextBox.Name = "usernameTextBox";
      this.usernameTextBox.Size = new System.Drawing.Size(205, 20);
      this.usernameTextBox.TabIndex = 4;
      this.toolTip.SetToolTip(this.usernameTextBox, "Enter the user name.");
      // 
      // domainTextBox
      // 
      this.domainTextBox.Enabled = false;
      this.domainTextBox.ImeMode = System.Windows.Forms.ImeMode.Off;
      this.domainTextBox.Location = new System.Drawing.Point(120, 54);
      this.domainTextBox.Margin = new System.Windows.Forms.Padding(6);
      this.domainTextBox.Name = "domainTextBox";
      this.domainTextBox.Size = new System.Drawing.Size(205, 20);
      this.domainTextBox.TabIndex = 2;
      this.toolTip.SetToolTip(this.domainTextBox, "Enter the domain name.");
      // 
      // serverComboBox
      // 
      this.serverComboBox.AutoCompleteMode = System.Windows.Forms.AutoCompleteMode.Suggest;
      this.serverComboBox.AutoCompleteSource = System.Windows.Forms.AutoCompleteSource.ListItems;
      this.serverComboBox.FormattingEnabled = true;
      this.serverComboBox.Location = new System.Drawing.Point(124, 89);
      this.serverComboBox.Margin = new System.Windows.Forms.Padding(6);
      this.serverComboBox.Name = "serverComboBox";
      this.serverComboBox.Size = new System.Drawing.Size(230, 21);
      this.serverComboBox.TabIndex = 5;
      this.toolTip.SetToolTip(this.serverComboBox, "Enter the URL of the View Connection Server.");
      // 
      // confirmPasswordTextBox
      // 
      this.confirmPasswordTextBox.Enabled = false;
      this.confirmPasswordTextBox.ImeMode = System.Windows.Forms.ImeMode.Off;
      this.confirmPasswordTextBox.Location = new System.Drawing.Point(120, 150);
      this.confirmPasswordTextBox.Margin = new System.Windows.Forms.Padding(6);
      this.confirmPasswordTextBox.Name = "confirmPasswordTextBox";
      this.confirmPasswordTextBox.Size = new System.Drawing.Size(205, 20);
      this.confirmPasswordTextBox.TabIndex = 8;
      this.toolTip.SetToolTip(this.confirmPasswordTextBox, "Enter the password.");
      this.confirmPasswordTextBox.UseSystemPasswordChar = true;
      // 
      // label4
      // 
      this.label4.AutoSize = true;
      this.label4.Location = new System.Drawing.Point(55, 121);
      this.label4.Name = "label4";
      this.label4.Size = new System.Drawing.Size(56, 13);
      this.label4.TabIndex = 5;
      this.label4.Text = "Password:";
      // 
      // label3
      // 
      this.label3.AutoSize = true;
      this.label3.Location = new System.Drawing.Point(53, 89);
      this.label3.Name = "label3";
      this.label3.Size = new System.Drawing.Size(58, 13);
      this.label3.TabIndex = 3;
      this.label3.Text = "Username:";
      // 
      // label2
      // 
      this.label2.AutoSize = true;
      this.label2.Location = new System.Drawing.Point(65, 57);
      this.label2.Name = "label2";
      this.label2.Size = new System.Drawing.Size(46, 13);
      this.label2.TabIndex = 1;
      this.label2.Text = "Domain:";
      // 
      // bannerPictureBox
      // 
      this.bannerPictureBox.Dock = System.Windows.Forms.DockStyle.Top;
      this.bannerPictureBox.Image = ((System.Drawing.Image)(resources.GetObject("bannerPictureBox.Image")));
      this.bannerPictureBox.Location = new System.Drawing.Point(0, 0);
      this.bannerPictureBox.Margin = new System.Windows.Forms.Padding(0, 0, 0, 6);
      this.bannerPictureBox.Name = "bannerPictureBox";
      this.bannerPictureBox.Size = new System.Drawing.Size(406, 60);
      this.bannerPictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
      this.bannerPictureBox.TabIndex = 7;
      this.bannerPictureBox.TabStop = false;
      // 
      // tabControl
      // 
      this.tabControl.Controls.Add(this.generalTabPage);
      this.tabControl.Controls.Add(this.logonTabPage);
      this.tabControl.Controls.Add(this.preferencesTabPage);
      this.tabControl.Controls.Add(this.pcoipTabPage);
      this.tabControl.Controls.Add(this.rdpTabPage);
      this.tabControl.Location = new System.Drawing.Point(8, 72);
      this.tabControl.Margin = new System.Windows.Forms.Padding(0, 6, 0, 6);
      this.tabControl.Name = "tabControl";
      this.tabControl.SelectedIndex = 0;
      this.tabControl.Size = new System.Drawing.Size(390, 279);
      this.tabControl.TabIndex = 0;
      // 
      // generalTabPage
      // 
      this.generalTabPage.BackColor = System.Drawing.Color.Transparent;
      this.generalTabPage.Controls.Add(this.connectionTextBox);
      this.generalTabPage.Controls.Add(this.serverComboBox);
      this.generalTabPage.Controls.Add(this.label1);
      this.generalTabPage.Controls.Add(this.label5);
      this.generalTabPage.Controls.Add(this.label6);
      this.generalTabPage.Controls.Add(this.desktopNameTextBox);
      this.generalTabPage.Location = new System.Drawing.Point(4, 22);
      this.generalTabPage.Name = "generalTabPage";
      this.generalTabPage.Padding = new System.Windows.Forms.Padding(3);
      this.generalTabPage.Size = new System.Drawing.Size(382, 253);
      this.generalTabPage.TabIndex = 0;
      this.generalTabPage.Text = "General";
      this.generalTabPage.UseVisualStyleBackColor = true;
      // 
      // logonTabPage
      // 
      this.logonTabPage.BackColor = System.Drawing.Color.Transparent;
      this.logonTabPage.Controls.Add(this.confirmPasswordTextBox);
      this.logonTabPage.Controls.Add(this.label7);
      this.logonTabPage.Controls.Add(this.domainTextBox);
      this.logonTabPage.Controls.Add(this.label2);
      this.logonTabPage.Controls.Add(this.useStoredCredentialsCheckBox);
      this.logonTabPage.Controls.Add(this.passwordTextBox);
      this.logonTabPage.Controls.Add(this.label3);
      this.logonTabPage.Controls.Add(this.label4);
      this.logonTabPage.Controls.Add(this.usernameTextBox);
      this.logonTabPage.Location = new System.Drawing.Point(4, 22);
      this.logonTabPage.Name = "logonTabPage";
      this.logonTabPage.Padding = new System.Windows.Forms.Padding(3);
      this.logonTabPage.Size = new System.Drawing.Size(382, 253);
      this.logonTabPage.TabIndex = 1;
      this.logonTabPage.Text = "Logon";
      this.logonTabPage.UseVisualStyleBackColor = true;
      // 
      // label7
      // 
      this.label7.AutoSize = true;
      this.label7.Location = new System.Drawing.Point(17, 153);
      this.label7.Name = "label7";
      this.label7.Size = new System.Drawing.Size(94, 13);
      this.label7.TabIndex = 7;
      this.label7.Text = "Confirm Password:";
      // 
      // preferencesTabPage
      // 
      this.preferencesTabPage.BackColor = System.Drawing.Color.Transparent;
      this.preferencesTabPage.Controls.Add(this.disconnectOnLogoffCheckBox);
      this.preferencesTabPage.Controls.Add(this.menuBarCheckBox);
      this.preferencesTabPage.Controls.Add(this.interactiveCheckBox);
      this.preferencesTabPage.Controls.Add(this.protocolComboBox);
      this.preferencesTabPage.Controls.Add(this.label9);
      this.preferencesTabPage.Controls.Add(this.displayModeComboBox);
      this.preferencesTabPage.Controls.Add(this.label8);
      this.preferencesTabPage.Location = new System.Drawing.Point(4, 22);
      this.preferencesTabPage.Name = "preferencesTabPage";
      this.preferencesTabPage.Size = new System.Drawing.Size(382, 253);
      this.preferencesTabPage.TabIndex = 2;
      this.preferencesTabPage.Text = "Preferences";
      this.preferencesTabPage.UseVisualStyleBackColor = true;
      // 
      // pcoipTabPage
      // 
      this.pcoipTabPage.BackColor = System.Drawing.Color.Transparent;
      this.pcoipTabPage.Controls.Add(this.showCacheHitsCheckBox);
      this.pcoipTabPage.Controls.Add(this.imageCacheNumericUpDown);
      this.pcoipTabPage.Controls.Add(this.label10);
      this.pcoipTabPage.Controls.Add(this.logUsbCheckBox);
      this.pcoipTabPage.Location = new System.Drawing.Point(4, 22);
      this.pcoipTabPage.Name = "pcoipTabPage";
      this.pcoipTabPage.Size = new System.Drawing.Size(382, 253);
      this.pcoipTabPage.TabIndex = 3;
      this.pcoipTabPage.Text = "PCoIP";
      this.pcoipTabPage.UseVisualStyleBackColor = true;
      // 
      // rdpTabPage
      // 
      this.rdpTabPage.BackColor = System.Drawing.Color.Transparent;
      this.rdpTabPage.Controls.Add(this.rdpSmartCardCheckBox);
      this.rdpTabPage.Controls.Add(this.rdpSoundRedirectionCheckBox);
      this.rdpTabPage.Controls.Add(this.rdpExperienceComboBox);
      this.rdpTabPage.Controls.Add(this.label11);
      this.rdpTabPage.Location = new System.Drawing.Point(4, 22);
      this.rdpTabPage.Name = "rdpTabPage";
      this.rdpTabPage.Size = new System.Drawing.Size(382, 253);
      this.rdpTabPage.TabIndex = 4;
      this.rdpTabPage.Text = "RDP";
      this.rdpTabPage.UseVisualStyleBackColor = true;
      // 
      // label8
      // 
      this.label8.AutoSize = true;
      this.label8.Location = new System.Drawing.Point(27, 28);
      this.label8.Name = "label8";
      this.label8.Size = new System.Drawing.Size(91, 26);
      this.label8.TabIndex = 0;
      this.label8.Text = "Display Mode:\r\n(Multiple monitors)";
      // 
      // displayModeComboBox
      // 
      this.displayModeComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.displayModeComboBox.FormattingEnabled = true;
      this.displayModeComboBox.Location = new System.Drawing.Point(124, 25);
      this.displayModeComboBox.Name = "displayModeComboBox";
      this.displayModeComboBox.Size = new System.Drawing.Size(140, 21);
      this.displayModeComboBox.TabIndex = 1;
      // 
      // label9
      // 
      this.label9.AutoSize = true;
      this.label9.Location = new System.Drawing.Point(23, 69);
      this.label9.Name = "label9";
      this.label9.Size = new System.Drawing.Size(95, 13);
      this.label9.TabIndex = 2;
      this.label9.Text = "Preferred Protocol:";
      // 
      // protocolComboBox
      // 
      this.protocolComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.protocolComboBox.FormattingEnabled = true;
      this.protocolComboBox.Location = new System.Drawing.Point(124, 66);
      this.protocolComboBox.Name = "protocolComboBox";
      this.protocolComboBox.Size = new System.Drawing.Size(140, 21);
      this.protocolComboBox.TabIndex = 3;
      // 
      // interactiveCheckBox
      // 
      this.interactiveCheckBox.AutoSize = true;
      this.interactiveCheckBox.Location = new System.Drawing.Point(30, 103);
      this.interactiveCheckBox.Margin = new System.Windows.Forms.Padding(3, 13, 3, 3);
      this.interactiveCheckBox.Name = "interactiveCheckBox";
      this.interactiveCheckBox.Size = new System.Drawing.Size(132, 17);
      this.interactiveCheckBox.TabIndex = 4;
      this.interactiveCheckBox.Text = "Interactive connection";
      this.interactiveCheckBox.UseVisualStyleBackColor = true;
      // 
      // menuBarCheckBox
      // 
      this.menuBarCheckBox.AutoSize = true;
      this.menuBarCheckBox.Location = new System.Drawing.Point(30, 133);
      this.menuBarCheckBox.Margin = new System.Windows.Forms.Padding(3, 10, 3, 3);
      this.menuBarCheckBox.Name = "menuBarCheckBox";
      this.menuBarCheckBox.Size = new System.Drawing.Size(107, 17);
      this.menuBarCheckBox.TabIndex = 5;
      this.menuBarCheckBox.Text = "Display menu bar";
      this.menuBarCheckBox.UseVisualStyleBackColor = true;
      // 
      // disconnectOnLogoffCheckBox
      // 
      this.disconnectOnLogoffCheckBox.AutoSize = true;
      this.disconnectOnLogoffCheckBox.Location = new System.Drawing.Point(30, 163);
      this.disconnectOnLogoffCheckBox.Margin = new System.Windows.Forms.Padding(3, 10, 3, 3);
      this.disconnectOnLogoffCheckBox.Name = "disconnectOnLogoffCheckBox";
      this.disconnectOnLogoffCheckBox.Size = new System.Drawing.Size(179, 17);
      this.disconnectOnLogoffCheckBox.TabIndex = 6;
      this.disconnectOnLogoffCheckBox.Text = "Disconnect from server on logoff";
      this.disconnectOnLogoffCheckBox.UseVisualStyleBackColor = true;
      // 
      // logUsbCheckBox
      // 
      this.logUsbCheckBox.AutoSize = true;
      this.logUsbCheckBox.Location = new System.Drawing.Point(20, 25);
      this.logUsbCheckBox.Name = "logUsbCheckBox";
      this.logUsbCheckBox.Size = new System.Drawing.Size(172, 17);
      this.logUsbCheckBox.TabIndex = 0;
      this.logUsbCheckBox.Text = "Log USB debugging messages";
      this.logUsbCheckBox.UseVisualStyleBackColor = true;
      // 
      // label10
      // 
      this.label10.AutoSize = true;
      this.label10.Location = new System.Drawing.Point(17, 64);
      this.label10.Name = "label10";
      this.label10.Size = new System.Drawing.Size(93, 13);
      this.label10.TabIndex = 1;
      this.label10.Text = "Image cache size:";
      // 
      // imageCacheNumericUpDown
      // 
      this.imageCacheNumericUpDown.Location = new System.Drawing.Point(116, 62);
      this.imageCacheNumericUpDown.Maximum = new decimal(new int[] { 300, 0, 0, 0 });
      this.imageCacheNumericUpDown.Minimum = new decimal(new int[] { 50, 0, 0, 0 });
      this.imageCacheNumericUpDown.Name = "imageCacheNumericUpDown";
      this.imageCacheNumericUpDown.Size = new System.Drawing.Size(76, 20);
      this.imageCacheNumericUpDown.TabIndex = 2;
      this.imageCacheNumericUpDown.Value = new decimal(new int[] { 50, 0, 0, 0 });
      // 
      // showCacheHitsCheckBox
      // 
      this.showCacheHitsCheckBox.AutoSize = true;
      this.showCacheHitsCheckBox.Location = new System.Drawing.Point(20, 97);
      this.showCacheHitsCheckBox.Name = "showCacheHitsCheckBox";
      this.showCacheHitsCheckBox.Size = new System.Drawing.Size(105, 17);
      this.showCacheHitsCheckBox.TabIndex = 3;
      this.showCacheHitsCheckBox.Text = "Show cache hits";
      this.showCacheHitsCheckBox.UseVisualStyleBackColor = true;
      // 
      // label11
      // 
      this.label11.AutoSize = true;
      this.label11.Location = new System.Drawing.Point(20, 28);
      this.label11.Name = "label11";
      this.label11.Size = new System.Drawing.Size(89, 13);
      this.label11.TabIndex = 0;
      this.label11.Text = "RDP Experience:";
      // 
      // rdpExperienceComboBox
      // 
      this.rdpExperienceComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.rdpExperienceComboBox.FormattingEnabled = true;
      this.rdpExperienceComboBox.Location = new System.Drawing.Point(115, 25);
      this.rdpExperienceComboBox.Name = "rdpExperienceComboBox";
      this.rdpExperienceComboBox.Size = new System.Drawing.Size(140, 21);
      this.rdpExperienceComboBox.TabIndex = 1;
      // 
      // rdpSoundRedirectionCheckBox
      // 
      this.rdpSoundRedirectionCheckBox.AutoSize = true;
      this.rdpSoundRedirectionCheckBox.Location = new System.Drawing.Point(23, 62);
      this.rdpSoundRedirectionCheckBox.Margin = new System.Windows.Forms.Padding(3, 13, 3, 3);
      this.rdpSoundRedirectionCheckBox.Name = "rdpSoundRedirectionCheckBox";
      this.rdpSoundRedirectionCheckBox.Size = new System.Drawing.Size(169, 17);
      this.rdpSoundRedirectionCheckBox.TabIndex = 5;
      this.rdpSoundRedirectionCheckBox.Text = "Enable RDP sound redirection";
      this.rdpSoundRedirectionCheckBox.UseVisualStyleBackColor = true;
      // 
      // rdpSmartCardCheckBox
      // 
      this.rdpSmartCardCheckBox.AutoSize = true;
      this.rdpSmartCardCheckBox.Location = new System.Drawing.Point(23, 92);
      this.rdpSmartCardCheckBox.Margin = new System.Windows.Forms.Padding(3, 10, 3, 3);
      this.rdpSmartCardCheckBox.Name = "rdpSmartCardCheckBox";
      this.rdpSmartCardCheckBox.Size = new System.Drawing.Size(149, 17);
      this.rdpSmartCardCheckBox.TabIndex = 6;
      this.rdpSmartCardCheckBox.Text = "Enable SmartCard support";
      this.rdpSmartCardCheckBox.UseVisualStyleBackColor = true;
      // 
      // VMwareConfigForm
      // 
      this.AcceptButton = this.okButton;
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.CancelButton = this.cancelButton;
      this.ClientSize = new System.Drawing.Size(406, 395);
      this.Controls.Add(this.tabControl);
      this.Controls.Add(this.bannerPictureBox);
      this.Controls.Add(this.okButton);
      this.Controls.Add(this.cancelButton);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
      this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
      this.KeyPreview = true;
      this.MaximizeBox = false;
      this.Name = "VMwareConfigForm";
      this.Text = "VMware View Connection Configuration";
      this.Load += new System.EventHandler(this.VMwareConfig_Load);
      ((System.ComponentModel.ISupportInitialize)(this.bannerPictureBox)).EndInit();
      this.tabControl.ResumeLayout(false);
      this.generalTabPage.ResumeLayout(false);
      this.generalTabPage.PerformLayout();
      this.logonTabPage.ResumeLayout(false);
      this.logonTabPage.PerformLayout();
      this.preferencesTabPage.ResumeLayout(false);
      this.preferencesTabPage.PerformLayout();
      this.pcoipTabPage.ResumeLayout(false);
      this.pcoipTabPage.PerformLayout();
      this.rdpTabPage.ResumeLayout(false);
      this.rdpTabPage.PerformLayout();
      ((System.ComponentModel.ISupportInitialize)(this.imageCacheNumericUpDown)).EndInit();
      this.ResumeLayout(false);
    }

    #endregion

    private System.Windows.Forms.Button okButton;
    private System.Windows.Forms.Button cancelButton;
    private System.Windows.Forms.PictureBox bannerPictureBox;
    private System.Windows.Forms.Label label6;
    private System.Windows.Forms.TextBox desktopNameTextBox;
    private System.Windows.Forms.Label label5;
    private System.Windows.Forms.TextBox connectionTextBox;
    private System.Windows.Forms.Label label1;
    private System.Windows.Forms.ToolTip toolTip;
    private System.Windows.Forms.CheckBox useStoredCredentialsCheckBox;
    private System.Windows.Forms.TextBox passwordTextBox;
    private System.Windows.Forms.Label label4;
    private System.Windows.Forms.TextBox usernameTextBox;
    private System.Windows.Forms.Label label3;
    private System.Windows.Forms.TextBox domainTextBox;
    private System.Windows.Forms.Label label2;
    private System.Windows.Forms.ComboBox serverComboBox;
    private System.Windows.Forms.TabControl tabControl;
    private System.Windows.Forms.TabPage generalTabPage;
    private System.Windows.Forms.TabPage logonTabPage;
    private System.Windows.Forms.TextBox confirmPasswordTextBox;
    private System.Windows.Forms.Label label7;
    private System.Windows.Forms.TabPage preferencesTabPage;
    private System.Windows.Forms.TabPage pcoipTabPage;
    private System.Windows.Forms.TabPage rdpTabPage;
    private System.Windows.Forms.ComboBox protocolComboBox;
    private System.Windows.Forms.Label label9;
    private System.Windows.Forms.ComboBox displayModeComboBox;
    private System.Windows.Forms.Label label8;
    private System.Windows.Forms.CheckBox interactiveCheckBox;
    private System.Windows.Forms.CheckBox menuBarCheckBox;
    private System.Windows.Forms.CheckBox disconnectOnLogoffCheckBox;
    private System.Windows.Forms.NumericUpDown imageCacheNumericUpDown;
    private System.Windows.Forms.Label label10;
    private System.Windows.Forms.CheckBox logUsbCheckBox;
    private System.Windows.Forms.CheckBox showCacheHitsCheckBox;
    private System.Windows.Forms.ComboBox rdpExperienceComboBox;
    private System.Windows.Forms.Label label11;
    private System.Windows.Forms.CheckBox rdpSmartCardCheckBox;
    private System.Windows.Forms.CheckBox rdpSoundRedirectionCheckBox;
  }
}
