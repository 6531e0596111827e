namespace Brimelio.Manager.Plugins.HorizonViewPlugin.Console
{
    partial class HorizonConnectionForm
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(HorizonConnectionForm));
            this.okButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            this.advancedTabPage = new System.Windows.Forms.TabPage();
            this.hideClientAfterLaunchCheckBox = new System.Windows.Forms.CheckBox();
            this.languageIdTextBox = new System.Windows.Forms.TextBox();
            this.label5 = new System.Windows.Forms.Label();
            this.noVMwareAddinsCheckBox = new System.Windows.Forms.CheckBox();
            this.connectUSBOnInsertCheckBox = new System.Windows.Forms.CheckBox();
            this.connectUSBOnStartupCheckBox = new System.Windows.Forms.CheckBox();
            this.unattendedCheckBox = new System.Windows.Forms.CheckBox();
            this.nonInteractiveCheckBox = new System.Windows.Forms.CheckBox();
            this.desktopProtocolComboBox = new System.Windows.Forms.ComboBox();
            this.label8 = new System.Windows.Forms.Label();
            this.connectionTabPage = new System.Windows.Forms.TabPage();
            this.windowsStartupShortcutCheckBox = new System.Windows.Forms.CheckBox();
            this.credentialsGroupBox = new System.Windows.Forms.GroupBox();
            this.logInAsCurrentUserCheckBox = new System.Windows.Forms.CheckBox();
            this.domainLabel = new System.Windows.Forms.Label();
            this.domainTextBox = new System.Windows.Forms.TextBox();
            this.smartCardPINTextBox = new System.Windows.Forms.TextBox();
            this.usernameLabel = new System.Windows.Forms.Label();
            this.smartCardPINLabel = new System.Windows.Forms.Label();
            this.usernameTextBox = new System.Windows.Forms.TextBox();
            this.passwordLabel = new System.Windows.Forms.Label();
            this.passwordTextBox = new System.Windows.Forms.TextBox();
            this.startMenuShortcutCheckBox = new System.Windows.Forms.CheckBox();
            this.desktopShortcutCheckBox = new System.Windows.Forms.CheckBox();
            this.singleAutoConnectCheckBox = new System.Windows.Forms.CheckBox();
            this.applicationNameTextBox = new System.Windows.Forms.TextBox();
            this.applicationNameLabel = new System.Windows.Forms.Label();
            this.desktopLayoutComboBox = new System.Windows.Forms.ComboBox();
            this.desktopLayoutLabel = new System.Windows.Forms.Label();
            this.desktopNameTextBox = new System.Windows.Forms.TextBox();
            this.desktopNameLabel = new System.Windows.Forms.Label();
            this.connectionNameTextBox = new System.Windows.Forms.TextBox();
            this.connectionNameLabel = new System.Windows.Forms.Label();
            this.serverURLComboBox = new System.Windows.Forms.ComboBox();
            this.serverURLLabel = new System.Windows.Forms.Label();
            this.tabControl = new System.Windows.Forms.TabControl();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.bannerPictureBox = new System.Windows.Forms.PictureBox();
            this.advancedTabPage.SuspendLayout();
            this.connectionTabPage.SuspendLayout();
            this.credentialsGroupBox.SuspendLayout();
            this.tabControl.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.bannerPictureBox)).BeginInit();
            this.SuspendLayout();
            // 
            // okButton
            // 
            this.okButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.okButton.Location = new System.Drawing.Point(325, 513);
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
            this.cancelButton.Location = new System.Drawing.Point(406, 513);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(75, 23);
            this.cancelButton.TabIndex = 2;
            this.cancelButton.Text = "&Cancel";
            this.cancelButton.UseVisualStyleBackColor = true;
            // 
            // advancedTabPage
            // 
            this.advancedTabPage.Controls.Add(this.hideClientAfterLaunchCheckBox);
            this.advancedTabPage.Controls.Add(this.languageIdTextBox);
            this.advancedTabPage.Controls.Add(this.label5);
            this.advancedTabPage.Controls.Add(this.noVMwareAddinsCheckBox);
            this.advancedTabPage.Controls.Add(this.connectUSBOnInsertCheckBox);
            this.advancedTabPage.Controls.Add(this.connectUSBOnStartupCheckBox);
            this.advancedTabPage.Controls.Add(this.unattendedCheckBox);
            this.advancedTabPage.Controls.Add(this.nonInteractiveCheckBox);
            this.advancedTabPage.Controls.Add(this.desktopProtocolComboBox);
            this.advancedTabPage.Controls.Add(this.label8);
            this.advancedTabPage.Location = new System.Drawing.Point(4, 22);
            this.advancedTabPage.Name = "advancedTabPage";
            this.advancedTabPage.Padding = new System.Windows.Forms.Padding(3);
            this.advancedTabPage.Size = new System.Drawing.Size(484, 419);
            this.advancedTabPage.TabIndex = 1;
            this.advancedTabPage.Text = "Advanced";
            this.advancedTabPage.UseVisualStyleBackColor = true;
            // 
            // hideClientAfterLaunchCheckBox
            // 
            this.hideClientAfterLaunchCheckBox.AutoSize = true;
            this.hideClientAfterLaunchCheckBox.Location = new System.Drawing.Point(21, 89);
            this.hideClientAfterLaunchCheckBox.Margin = new System.Windows.Forms.Padding(3, 9, 3, 6);
            this.hideClientAfterLaunchCheckBox.Name = "hideClientAfterLaunchCheckBox";
            this.hideClientAfterLaunchCheckBox.Size = new System.Drawing.Size(169, 17);
            this.hideClientAfterLaunchCheckBox.TabIndex = 9;
            this.hideClientAfterLaunchCheckBox.Text = "HideClientAfterLaunchSession";
            this.hideClientAfterLaunchCheckBox.UseVisualStyleBackColor = true;
            // 
            // languageIdTextBox
            // 
            this.languageIdTextBox.Location = new System.Drawing.Point(110, 54);
            this.languageIdTextBox.Margin = new System.Windows.Forms.Padding(3, 6, 9, 6);
            this.languageIdTextBox.Name = "languageIdTextBox";
            this.languageIdTextBox.Size = new System.Drawing.Size(192, 20);
            this.languageIdTextBox.TabIndex = 3;
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(18, 57);
            this.label5.Margin = new System.Windows.Forms.Padding(3);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(66, 13);
            this.label5.TabIndex = 2;
            this.label5.Text = "Langage ID:";
            // 
            // noVMwareAddinsCheckBox
            // 
            this.noVMwareAddinsCheckBox.AutoSize = true;
            this.noVMwareAddinsCheckBox.Location = new System.Drawing.Point(21, 237);
            this.noVMwareAddinsCheckBox.Margin = new System.Windows.Forms.Padding(3, 6, 3, 9);
            this.noVMwareAddinsCheckBox.Name = "noVMwareAddinsCheckBox";
            this.noVMwareAddinsCheckBox.Size = new System.Drawing.Size(111, 17);
            this.noVMwareAddinsCheckBox.TabIndex = 8;
            this.noVMwareAddinsCheckBox.Text = "NoVMwareAddins";
            this.noVMwareAddinsCheckBox.UseVisualStyleBackColor = true;
            // 
            // connectUSBOnInsertCheckBox
            // 
            this.connectUSBOnInsertCheckBox.AutoSize = true;
            this.connectUSBOnInsertCheckBox.Location = new System.Drawing.Point(21, 208);
            this.connectUSBOnInsertCheckBox.Margin = new System.Windows.Forms.Padding(3, 6, 3, 6);
            this.connectUSBOnInsertCheckBox.Name = "connectUSBOnInsertCheckBox";
            this.connectUSBOnInsertCheckBox.Size = new System.Drawing.Size(128, 17);
            this.connectUSBOnInsertCheckBox.TabIndex = 7;
            this.connectUSBOnInsertCheckBox.Text = "ConnectUSBOnInsert";
            this.connectUSBOnInsertCheckBox.UseVisualStyleBackColor = true;
            // 
            // connectUSBOnStartupCheckBox
            // 
            this.connectUSBOnStartupCheckBox.AutoSize = true;
            this.connectUSBOnStartupCheckBox.Location = new System.Drawing.Point(21, 179);
            this.connectUSBOnStartupCheckBox.Margin = new System.Windows.Forms.Padding(3, 6, 3, 6);
            this.connectUSBOnStartupCheckBox.Name = "connectUSBOnStartupCheckBox";
            this.connectUSBOnStartupCheckBox.Size = new System.Drawing.Size(136, 17);
            this.connectUSBOnStartupCheckBox.TabIndex = 6;
            this.connectUSBOnStartupCheckBox.Text = "ConnectUSBOnStartup";
            this.connectUSBOnStartupCheckBox.UseVisualStyleBackColor = true;
            // 
            // unattendedCheckBox
            // 
            this.unattendedCheckBox.AutoSize = true;
            this.unattendedCheckBox.Location = new System.Drawing.Point(21, 118);
            this.unattendedCheckBox.Margin = new System.Windows.Forms.Padding(3, 6, 3, 6);
            this.unattendedCheckBox.Name = "unattendedCheckBox";
            this.unattendedCheckBox.Size = new System.Drawing.Size(82, 17);
            this.unattendedCheckBox.TabIndex = 4;
            this.unattendedCheckBox.Text = "Unattended";
            this.unattendedCheckBox.UseVisualStyleBackColor = true;
            // 
            // nonInteractiveCheckBox
            // 
            this.nonInteractiveCheckBox.AutoSize = true;
            this.nonInteractiveCheckBox.Location = new System.Drawing.Point(21, 147);
            this.nonInteractiveCheckBox.Margin = new System.Windows.Forms.Padding(3, 6, 3, 9);
            this.nonInteractiveCheckBox.Name = "nonInteractiveCheckBox";
            this.nonInteractiveCheckBox.Size = new System.Drawing.Size(96, 17);
            this.nonInteractiveCheckBox.TabIndex = 5;
            this.nonInteractiveCheckBox.Text = "NonInteractive";
            this.nonInteractiveCheckBox.UseVisualStyleBackColor = true;
            // 
            // desktopProtocolComboBox
            // 
            this.desktopProtocolComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.desktopProtocolComboBox.FormattingEnabled = true;
            this.desktopProtocolComboBox.Location = new System.Drawing.Point(110, 18);
            this.desktopProtocolComboBox.Margin = new System.Windows.Forms.Padding(3, 3, 3, 9);
            this.desktopProtocolComboBox.Name = "desktopProtocolComboBox";
            this.desktopProtocolComboBox.Size = new System.Drawing.Size(192, 21);
            this.desktopProtocolComboBox.TabIndex = 1;
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Location = new System.Drawing.Point(18, 21);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(86, 13);
            this.label8.TabIndex = 0;
            this.label8.Text = "Display Protocol:";
            // 
            // connectionTabPage
            // 
            this.connectionTabPage.Controls.Add(this.windowsStartupShortcutCheckBox);
            this.connectionTabPage.Controls.Add(this.credentialsGroupBox);
            this.connectionTabPage.Controls.Add(this.startMenuShortcutCheckBox);
            this.connectionTabPage.Controls.Add(this.desktopShortcutCheckBox);
            this.connectionTabPage.Controls.Add(this.singleAutoConnectCheckBox);
            this.connectionTabPage.Controls.Add(this.applicationNameTextBox);
            this.connectionTabPage.Controls.Add(this.applicationNameLabel);
            this.connectionTabPage.Controls.Add(this.desktopLayoutComboBox);
            this.connectionTabPage.Controls.Add(this.desktopLayoutLabel);
            this.connectionTabPage.Controls.Add(this.desktopNameTextBox);
            this.connectionTabPage.Controls.Add(this.desktopNameLabel);
            this.connectionTabPage.Controls.Add(this.connectionNameTextBox);
            this.connectionTabPage.Controls.Add(this.connectionNameLabel);
            this.connectionTabPage.Controls.Add(this.serverURLComboBox);
            this.connectionTabPage.Controls.Add(this.serverURLLabel);
            this.connectionTabPage.Location = new System.Drawing.Point(4, 22);
            this.connectionTabPage.Name = "connectionTabPage";
            this.connectionTabPage.Padding = new System.Windows.Forms.Padding(3);
            this.connectionTabPage.Size = new System.Drawing.Size(484, 419);
            this.connectionTabPage.TabIndex = 0;
            this.connectionTabPage.Text = "Connection";
            this.connectionTabPage.UseVisualStyleBackColor = true;
            // 
            // windowsStartupShortcutCheckBox
            // 
            this.windowsStartupShortcutCheckBox.AutoSize = true;
            this.windowsStartupShortcutCheckBox.Location = new System.Drawing.Point(221, 370);
            this.windowsStartupShortcutCheckBox.Name = "windowsStartupShortcutCheckBox";
            this.windowsStartupShortcutCheckBox.Size = new System.Drawing.Size(149, 17);
            this.windowsStartupShortcutCheckBox.TabIndex = 23;
            this.windowsStartupShortcutCheckBox.Text = "Launch on Windows Start";
            this.windowsStartupShortcutCheckBox.UseVisualStyleBackColor = true;
            // 
            // credentialsGroupBox
            // 
            this.credentialsGroupBox.Controls.Add(this.logInAsCurrentUserCheckBox);
            this.credentialsGroupBox.Controls.Add(this.domainLabel);
            this.credentialsGroupBox.Controls.Add(this.domainTextBox);
            this.credentialsGroupBox.Controls.Add(this.smartCardPINTextBox);
            this.credentialsGroupBox.Controls.Add(this.usernameLabel);
            this.credentialsGroupBox.Controls.Add(this.smartCardPINLabel);
            this.credentialsGroupBox.Controls.Add(this.usernameTextBox);
            this.credentialsGroupBox.Controls.Add(this.passwordLabel);
            this.credentialsGroupBox.Controls.Add(this.passwordTextBox);
            this.credentialsGroupBox.Location = new System.Drawing.Point(15, 194);
            this.credentialsGroupBox.Name = "credentialsGroupBox";
            this.credentialsGroupBox.Size = new System.Drawing.Size(380, 166);
            this.credentialsGroupBox.TabIndex = 22;
            this.credentialsGroupBox.TabStop = false;
            // 
            // logInAsCurrentUserCheckBox
            // 
            this.logInAsCurrentUserCheckBox.AutoSize = true;
            this.logInAsCurrentUserCheckBox.Location = new System.Drawing.Point(16, 19);
            this.logInAsCurrentUserCheckBox.Name = "logInAsCurrentUserCheckBox";
            this.logInAsCurrentUserCheckBox.Size = new System.Drawing.Size(128, 17);
            this.logInAsCurrentUserCheckBox.TabIndex = 11;
            this.logInAsCurrentUserCheckBox.Text = "Log in as current user";
            this.logInAsCurrentUserCheckBox.UseVisualStyleBackColor = true;
            // 
            // domainLabel
            // 
            this.domainLabel.AutoSize = true;
            this.domainLabel.Location = new System.Drawing.Point(13, 108);
            this.domainLabel.Margin = new System.Windows.Forms.Padding(3);
            this.domainLabel.Name = "domainLabel";
            this.domainLabel.Size = new System.Drawing.Size(46, 13);
            this.domainLabel.TabIndex = 16;
            this.domainLabel.Text = "Domain:";
            // 
            // domainTextBox
            // 
            this.domainTextBox.Location = new System.Drawing.Point(99, 105);
            this.domainTextBox.Margin = new System.Windows.Forms.Padding(3, 4, 9, 6);
            this.domainTextBox.Name = "domainTextBox";
            this.domainTextBox.Size = new System.Drawing.Size(256, 20);
            this.domainTextBox.TabIndex = 17;
            // 
            // smartCardPINTextBox
            // 
            this.smartCardPINTextBox.Location = new System.Drawing.Point(99, 135);
            this.smartCardPINTextBox.Margin = new System.Windows.Forms.Padding(3, 4, 9, 9);
            this.smartCardPINTextBox.Name = "smartCardPINTextBox";
            this.smartCardPINTextBox.Size = new System.Drawing.Size(256, 20);
            this.smartCardPINTextBox.TabIndex = 19;
            this.smartCardPINTextBox.UseSystemPasswordChar = true;
            // 
            // usernameLabel
            // 
            this.usernameLabel.AutoSize = true;
            this.usernameLabel.Location = new System.Drawing.Point(13, 48);
            this.usernameLabel.Margin = new System.Windows.Forms.Padding(3);
            this.usernameLabel.Name = "usernameLabel";
            this.usernameLabel.Size = new System.Drawing.Size(61, 13);
            this.usernameLabel.TabIndex = 12;
            this.usernameLabel.Text = "User name:";
            // 
            // smartCardPINLabel
            // 
            this.smartCardPINLabel.AutoSize = true;
            this.smartCardPINLabel.Location = new System.Drawing.Point(13, 138);
            this.smartCardPINLabel.Margin = new System.Windows.Forms.Padding(3);
            this.smartCardPINLabel.Name = "smartCardPINLabel";
            this.smartCardPINLabel.Size = new System.Drawing.Size(80, 13);
            this.smartCardPINLabel.TabIndex = 18;
            this.smartCardPINLabel.Text = "SmartCard PIN:";
            // 
            // usernameTextBox
            // 
            this.usernameTextBox.Location = new System.Drawing.Point(99, 45);
            this.usernameTextBox.Margin = new System.Windows.Forms.Padding(3, 6, 9, 6);
            this.usernameTextBox.Name = "usernameTextBox";
            this.usernameTextBox.Size = new System.Drawing.Size(256, 20);
            this.usernameTextBox.TabIndex = 13;
            // 
            // passwordLabel
            // 
            this.passwordLabel.AutoSize = true;
            this.passwordLabel.Location = new System.Drawing.Point(13, 78);
            this.passwordLabel.Margin = new System.Windows.Forms.Padding(3);
            this.passwordLabel.Name = "passwordLabel";
            this.passwordLabel.Size = new System.Drawing.Size(56, 13);
            this.passwordLabel.TabIndex = 14;
            this.passwordLabel.Text = "Password:";
            // 
            // passwordTextBox
            // 
            this.passwordTextBox.Location = new System.Drawing.Point(99, 75);
            this.passwordTextBox.Margin = new System.Windows.Forms.Padding(3, 4, 9, 6);
            this.passwordTextBox.Name = "passwordTextBox";
            this.passwordTextBox.Size = new System.Drawing.Size(256, 20);
            this.passwordTextBox.TabIndex = 15;
            this.passwordTextBox.UseSystemPasswordChar = true;
            // 
            // startMenuShortcutCheckBox
            // 
            this.startMenuShortcutCheckBox.AutoSize = true;
            this.startMenuShortcutCheckBox.Location = new System.Drawing.Point(16, 393);
            this.startMenuShortcutCheckBox.Name = "startMenuShortcutCheckBox";
            this.startMenuShortcutCheckBox.Size = new System.Drawing.Size(177, 17);
            this.startMenuShortcutCheckBox.TabIndex = 21;
            this.startMenuShortcutCheckBox.Text = "Shortcut on AllUsers Start Menu";
            this.startMenuShortcutCheckBox.UseVisualStyleBackColor = true;
            // 
            // desktopShortcutCheckBox
            // 
            this.desktopShortcutCheckBox.AutoSize = true;
            this.desktopShortcutCheckBox.Location = new System.Drawing.Point(16, 370);
            this.desktopShortcutCheckBox.Name = "desktopShortcutCheckBox";
            this.desktopShortcutCheckBox.Size = new System.Drawing.Size(165, 17);
            this.desktopShortcutCheckBox.TabIndex = 20;
            this.desktopShortcutCheckBox.Text = "Shortcut on AllUsers Desktop";
            this.desktopShortcutCheckBox.UseVisualStyleBackColor = true;
            // 
            // singleAutoConnectCheckBox
            // 
            this.singleAutoConnectCheckBox.AutoSize = true;
            this.singleAutoConnectCheckBox.Location = new System.Drawing.Point(16, 74);
            this.singleAutoConnectCheckBox.Name = "singleAutoConnectCheckBox";
            this.singleAutoConnectCheckBox.Size = new System.Drawing.Size(238, 17);
            this.singleAutoConnectCheckBox.TabIndex = 4;
            this.singleAutoConnectCheckBox.Text = "Automatically connect if only one launch item";
            this.singleAutoConnectCheckBox.UseVisualStyleBackColor = true;
            // 
            // applicationNameTextBox
            // 
            this.applicationNameTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.applicationNameTextBox.Location = new System.Drawing.Point(114, 100);
            this.applicationNameTextBox.Margin = new System.Windows.Forms.Padding(3, 6, 9, 6);
            this.applicationNameTextBox.Name = "applicationNameTextBox";
            this.applicationNameTextBox.Size = new System.Drawing.Size(356, 20);
            this.applicationNameTextBox.TabIndex = 6;
            // 
            // applicationNameLabel
            // 
            this.applicationNameLabel.AutoSize = true;
            this.applicationNameLabel.Location = new System.Drawing.Point(13, 103);
            this.applicationNameLabel.Margin = new System.Windows.Forms.Padding(3);
            this.applicationNameLabel.Name = "applicationNameLabel";
            this.applicationNameLabel.Size = new System.Drawing.Size(93, 13);
            this.applicationNameLabel.TabIndex = 5;
            this.applicationNameLabel.Text = "Application Name:";
            // 
            // desktopLayoutComboBox
            // 
            this.desktopLayoutComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.desktopLayoutComboBox.FormattingEnabled = true;
            this.desktopLayoutComboBox.Location = new System.Drawing.Point(114, 164);
            this.desktopLayoutComboBox.Margin = new System.Windows.Forms.Padding(3, 6, 3, 6);
            this.desktopLayoutComboBox.Name = "desktopLayoutComboBox";
            this.desktopLayoutComboBox.Size = new System.Drawing.Size(165, 21);
            this.desktopLayoutComboBox.TabIndex = 10;
            // 
            // desktopLayoutLabel
            // 
            this.desktopLayoutLabel.AutoSize = true;
            this.desktopLayoutLabel.Location = new System.Drawing.Point(13, 167);
            this.desktopLayoutLabel.Margin = new System.Windows.Forms.Padding(3);
            this.desktopLayoutLabel.Name = "desktopLayoutLabel";
            this.desktopLayoutLabel.Size = new System.Drawing.Size(85, 13);
            this.desktopLayoutLabel.TabIndex = 9;
            this.desktopLayoutLabel.Text = "Desktop Layout:";
            // 
            // desktopNameTextBox
            // 
            this.desktopNameTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.desktopNameTextBox.Location = new System.Drawing.Point(114, 132);
            this.desktopNameTextBox.Margin = new System.Windows.Forms.Padding(3, 6, 9, 6);
            this.desktopNameTextBox.Name = "desktopNameTextBox";
            this.desktopNameTextBox.Size = new System.Drawing.Size(356, 20);
            this.desktopNameTextBox.TabIndex = 8;
            // 
            // desktopNameLabel
            // 
            this.desktopNameLabel.AutoSize = true;
            this.desktopNameLabel.Location = new System.Drawing.Point(13, 135);
            this.desktopNameLabel.Margin = new System.Windows.Forms.Padding(3);
            this.desktopNameLabel.Name = "desktopNameLabel";
            this.desktopNameLabel.Size = new System.Drawing.Size(81, 13);
            this.desktopNameLabel.TabIndex = 7;
            this.desktopNameLabel.Text = "Desktop Name:";
            // 
            // connectionNameTextBox
            // 
            this.connectionNameTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.connectionNameTextBox.Location = new System.Drawing.Point(114, 12);
            this.connectionNameTextBox.Margin = new System.Windows.Forms.Padding(3, 9, 9, 6);
            this.connectionNameTextBox.Name = "connectionNameTextBox";
            this.connectionNameTextBox.Size = new System.Drawing.Size(356, 20);
            this.connectionNameTextBox.TabIndex = 1;
            // 
            // connectionNameLabel
            // 
            this.connectionNameLabel.AutoSize = true;
            this.connectionNameLabel.Location = new System.Drawing.Point(13, 15);
            this.connectionNameLabel.Margin = new System.Windows.Forms.Padding(3);
            this.connectionNameLabel.Name = "connectionNameLabel";
            this.connectionNameLabel.Size = new System.Drawing.Size(95, 13);
            this.connectionNameLabel.TabIndex = 0;
            this.connectionNameLabel.Text = "Connection Name:";
            // 
            // serverURLComboBox
            // 
            this.serverURLComboBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.serverURLComboBox.FormattingEnabled = true;
            this.serverURLComboBox.Location = new System.Drawing.Point(114, 44);
            this.serverURLComboBox.Margin = new System.Windows.Forms.Padding(3, 6, 9, 6);
            this.serverURLComboBox.Name = "serverURLComboBox";
            this.serverURLComboBox.Size = new System.Drawing.Size(356, 21);
            this.serverURLComboBox.TabIndex = 3;
            this.toolTip.SetToolTip(this.serverURLComboBox, "Enter the host name or IP address of the View Connection Server.");
            // 
            // serverURLLabel
            // 
            this.serverURLLabel.AutoSize = true;
            this.serverURLLabel.Location = new System.Drawing.Point(13, 47);
            this.serverURLLabel.Margin = new System.Windows.Forms.Padding(3);
            this.serverURLLabel.Name = "serverURLLabel";
            this.serverURLLabel.Size = new System.Drawing.Size(66, 13);
            this.serverURLLabel.TabIndex = 2;
            this.serverURLLabel.Text = "Server URL:";
            // 
            // tabControl
            // 
            this.tabControl.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.tabControl.Controls.Add(this.connectionTabPage);
            this.tabControl.Controls.Add(this.advancedTabPage);
            this.tabControl.Location = new System.Drawing.Point(1, 62);
            this.tabControl.Margin = new System.Windows.Forms.Padding(0, 0, 0, 3);
            this.tabControl.Name = "tabControl";
            this.tabControl.SelectedIndex = 0;
            this.tabControl.Size = new System.Drawing.Size(492, 445);
            this.tabControl.TabIndex = 0;
            // 
            // bannerPictureBox
            // 
            this.bannerPictureBox.Dock = System.Windows.Forms.DockStyle.Top;
            this.bannerPictureBox.Image = global::Brimelio.Manager.Plugins.HorizonViewPlugin.Properties.Resources.header_login_pcoip;
            this.bannerPictureBox.Location = new System.Drawing.Point(0, 0);
            this.bannerPictureBox.Margin = new System.Windows.Forms.Padding(0, 0, 0, 4);
            this.bannerPictureBox.Name = "bannerPictureBox";
            this.bannerPictureBox.Size = new System.Drawing.Size(493, 58);
            this.bannerPictureBox.TabIndex = 11;
            this.bannerPictureBox.TabStop = false;
            // 
            // HorizonConnectionForm
            // 
            this.AcceptButton = this.okButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.cancelButton;
            this.ClientSize = new System.Drawing.Size(493, 542);
            this.Controls.Add(this.tabControl);
            this.Controls.Add(this.bannerPictureBox);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.cancelButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "HorizonConnectionForm";
            this.Text = "VMware Horizon View Connection Settings";
            this.Load += new System.EventHandler(this.HorizonViewConnectionForm_Load);
            this.advancedTabPage.ResumeLayout(false);
            this.advancedTabPage.PerformLayout();
            this.connectionTabPage.ResumeLayout(false);
            this.connectionTabPage.PerformLayout();
            this.credentialsGroupBox.ResumeLayout(false);
            this.credentialsGroupBox.PerformLayout();
            this.tabControl.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.bannerPictureBox)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Button okButton;
        private System.Windows.Forms.Button cancelButton;
        private System.Windows.Forms.TabPage advancedTabPage;
        private System.Windows.Forms.TabPage connectionTabPage;
        private System.Windows.Forms.TabControl tabControl;
        private System.Windows.Forms.ComboBox serverURLComboBox;
        private System.Windows.Forms.Label serverURLLabel;
        private System.Windows.Forms.TextBox connectionNameTextBox;
        private System.Windows.Forms.Label connectionNameLabel;
        private System.Windows.Forms.ToolTip toolTip;
        private System.Windows.Forms.CheckBox logInAsCurrentUserCheckBox;
        private System.Windows.Forms.TextBox passwordTextBox;
        private System.Windows.Forms.Label passwordLabel;
        private System.Windows.Forms.TextBox usernameTextBox;
        private System.Windows.Forms.Label usernameLabel;
        private System.Windows.Forms.TextBox domainTextBox;
        private System.Windows.Forms.Label domainLabel;
        private System.Windows.Forms.ComboBox desktopLayoutComboBox;
        private System.Windows.Forms.Label desktopLayoutLabel;
        private System.Windows.Forms.TextBox desktopNameTextBox;
        private System.Windows.Forms.Label desktopNameLabel;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.ComboBox desktopProtocolComboBox;
        private System.Windows.Forms.CheckBox nonInteractiveCheckBox;
        private System.Windows.Forms.CheckBox unattendedCheckBox;
        private System.Windows.Forms.CheckBox connectUSBOnStartupCheckBox;
        private System.Windows.Forms.CheckBox connectUSBOnInsertCheckBox;
        private System.Windows.Forms.CheckBox singleAutoConnectCheckBox;
        private System.Windows.Forms.TextBox applicationNameTextBox;
        private System.Windows.Forms.Label applicationNameLabel;
        private System.Windows.Forms.TextBox smartCardPINTextBox;
        private System.Windows.Forms.Label smartCardPINLabel;
        private System.Windows.Forms.CheckBox noVMwareAddinsCheckBox;
        private System.Windows.Forms.TextBox languageIdTextBox;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.CheckBox startMenuShortcutCheckBox;
        private System.Windows.Forms.CheckBox desktopShortcutCheckBox;
        private System.Windows.Forms.GroupBox credentialsGroupBox;
        private System.Windows.Forms.CheckBox hideClientAfterLaunchCheckBox;
        private System.Windows.Forms.PictureBox bannerPictureBox;
        private System.Windows.Forms.CheckBox windowsStartupShortcutCheckBox;
    }
}
