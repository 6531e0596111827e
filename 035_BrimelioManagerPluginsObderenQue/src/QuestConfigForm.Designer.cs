namespace Brimelio.Manager.Plugins.ObderenQuestPlugin {
    partial class QuestConfigForm {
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
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(QuestConfigForm));
            this.okButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            this.tabControl = new System.Windows.Forms.TabControl();
            this.connectionTabPage = new System.Windows.Forms.TabPage();
            this.autoReconnectCheckBox = new System.Windows.Forms.CheckBox();
            this.nameTextBox = new System.Windows.Forms.TextBox();
            this.brokerGroupBox = new System.Windows.Forms.GroupBox();
            this.protocolComboBox = new System.Windows.Forms.ComboBox();
            this.portFilteredTextBox = new Brimelio.Controls.FilteredTextBox(this.components);
            this.label12 = new System.Windows.Forms.Label();
            this.label11 = new System.Windows.Forms.Label();
            this.serverTextBox = new System.Windows.Forms.TextBox();
            this.label10 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.firewallTabPage = new System.Windows.Forms.TabPage();
            this.gatewayTextBox = new System.Windows.Forms.TextBox();
            this.sslCheckBox = new System.Windows.Forms.CheckBox();
            this.natCheckBox = new System.Windows.Forms.CheckBox();
            this.label13 = new System.Windows.Forms.Label();
            this.credentialsTabPage = new System.Windows.Forms.TabPage();
            this.passwordTextBox = new System.Windows.Forms.TextBox();
            this.label4 = new System.Windows.Forms.Label();
            this.usernameTextBox = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.domainTextBox = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.displayTabPage = new System.Windows.Forms.TabPage();
            this.resolutionLabel = new System.Windows.Forms.Label();
            this.label15 = new System.Windows.Forms.Label();
            this.label14 = new System.Windows.Forms.Label();
            this.resolutionTrackBar = new System.Windows.Forms.TrackBar();
            this.label6 = new System.Windows.Forms.Label();
            this.colorComboBox = new System.Windows.Forms.ComboBox();
            this.label7 = new System.Windows.Forms.Label();
            this.resourcesTabPage = new System.Windows.Forms.TabPage();
            this.usbCheckBox = new System.Windows.Forms.CheckBox();
            this.clipboardCheckBox = new System.Windows.Forms.CheckBox();
            this.drivesCheckBox = new System.Windows.Forms.CheckBox();
            this.serialCheckBox = new System.Windows.Forms.CheckBox();
            this.printersCheckBox = new System.Windows.Forms.CheckBox();
            this.lbGrant = new System.Windows.Forms.Label();
            this.audioTabPage = new System.Windows.Forms.TabPage();
            this.upAudioCheckBox = new System.Windows.Forms.CheckBox();
            this.downAudioCheckBox = new System.Windows.Forms.CheckBox();
            this.upAudioGroupBox = new System.Windows.Forms.GroupBox();
            this.enhancedCompressionCheckBox = new System.Windows.Forms.CheckBox();
            this.upQualityFilteredTextBox = new Brimelio.Controls.FilteredTextBox(this.components);
            this.label20 = new System.Windows.Forms.Label();
            this.upComplexityFilteredTextBox = new Brimelio.Controls.FilteredTextBox(this.components);
            this.label19 = new System.Windows.Forms.Label();
            this.upModeComboBox = new System.Windows.Forms.ComboBox();
            this.label18 = new System.Windows.Forms.Label();
            this.downAudioGroupBox = new System.Windows.Forms.GroupBox();
            this.downCustomFilteredTextBox = new Brimelio.Controls.FilteredTextBox(this.components);
            this.downBufferingFilteredTextBox = new Brimelio.Controls.FilteredTextBox(this.components);
            this.label17 = new System.Windows.Forms.Label();
            this.label16 = new System.Windows.Forms.Label();
            this.downQualityComboBox = new System.Windows.Forms.ComboBox();
            this.label9 = new System.Windows.Forms.Label();
            this.downModeComboBox = new System.Windows.Forms.ComboBox();
            this.label8 = new System.Windows.Forms.Label();
            this.audioComboBox = new System.Windows.Forms.ComboBox();
            this.label5 = new System.Windows.Forms.Label();
            this.experienceTabPage = new System.Windows.Forms.TabPage();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.accelCheckBox = new System.Windows.Forms.CheckBox();
            this.flashCheckBox = new System.Windows.Forms.CheckBox();
            this.mmrCheckBox = new System.Windows.Forms.CheckBox();
            this.experienceComboBox = new System.Windows.Forms.ComboBox();
            this.label21 = new System.Windows.Forms.Label();
            this.bitmapCachingCheckBox = new System.Windows.Forms.CheckBox();
            this.applicationTabPage = new System.Windows.Forms.TabPage();
            this.applicationTextBox = new System.Windows.Forms.TextBox();
            this.label22 = new System.Windows.Forms.Label();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.headerSeparator = new System.Windows.Forms.Label();
            this.tabControl.SuspendLayout();
            this.connectionTabPage.SuspendLayout();
            this.brokerGroupBox.SuspendLayout();
            this.firewallTabPage.SuspendLayout();
            this.credentialsTabPage.SuspendLayout();
            this.displayTabPage.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.resolutionTrackBar)).BeginInit();
            this.resourcesTabPage.SuspendLayout();
            this.audioTabPage.SuspendLayout();
            this.upAudioGroupBox.SuspendLayout();
            this.downAudioGroupBox.SuspendLayout();
            this.experienceTabPage.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.applicationTabPage.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.SuspendLayout();
            // 
            // okButton
            // 
            this.okButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.okButton.Location = new System.Drawing.Point(232, 388);
            this.okButton.Name = "okButton";
            this.okButton.Size = new System.Drawing.Size(75, 23);
            this.okButton.TabIndex = 2;
            this.okButton.Text = "&OK";
            this.okButton.UseVisualStyleBackColor = true;
            this.okButton.Click += new System.EventHandler(this.okButton_Click);
            // 
            // cancelButton
            // 
            this.cancelButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Location = new System.Drawing.Point(313, 388);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(75, 23);
            this.cancelButton.TabIndex = 3;
            this.cancelButton.Text = "&Cancel";
            this.cancelButton.UseVisualStyleBackColor = true;
            this.cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
            // 
            // tabControl
            // 
            this.tabControl.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tabControl.Controls.Add(this.connectionTabPage);
            this.tabControl.Controls.Add(this.firewallTabPage);
            this.tabControl.Controls.Add(this.credentialsTabPage);
            this.tabControl.Controls.Add(this.displayTabPage);
            this.tabControl.Controls.Add(this.resourcesTabPage);
            this.tabControl.Controls.Add(this.audioTabPage);
            this.tabControl.Controls.Add(this.experienceTabPage);
            this.tabControl.Controls.Add(this.applicationTabPage);
            this.tabControl.Location = new System.Drawing.Point(9, 76);
            this.tabControl.Margin = new System.Windows.Forms.Padding(0);
            this.tabControl.Name = "tabControl";
            this.tabControl.SelectedIndex = 0;
            this.tabControl.Size = new System.Drawing.Size(382, 306);
            this.tabControl.TabIndex = 1;
            // 
            // connectionTabPage
            // 
            this.connectionTabPage.Controls.Add(this.autoReconnectCheckBox);
            this.connectionTabPage.Controls.Add(this.nameTextBox);
            this.connectionTabPage.Controls.Add(this.brokerGroupBox);
            this.connectionTabPage.Controls.Add(this.label1);
            this.connectionTabPage.Location = new System.Drawing.Point(4, 22);
            this.connectionTabPage.Name = "connectionTabPage";
            this.connectionTabPage.Padding = new System.Windows.Forms.Padding(3);
            this.connectionTabPage.Size = new System.Drawing.Size(374, 280);
            this.connectionTabPage.TabIndex = 0;
            this.connectionTabPage.Text = "Connection";
            this.connectionTabPage.UseVisualStyleBackColor = true;
            // 
            // autoReconnectCheckBox
            // 
            this.autoReconnectCheckBox.AutoSize = true;
            this.autoReconnectCheckBox.Location = new System.Drawing.Point(16, 210);
            this.autoReconnectCheckBox.Name = "autoReconnectCheckBox";
            this.autoReconnectCheckBox.Size = new System.Drawing.Size(99, 17);
            this.autoReconnectCheckBox.TabIndex = 3;
            this.autoReconnectCheckBox.Text = "Auto-reconnect";
            this.autoReconnectCheckBox.UseVisualStyleBackColor = true;
            // 
            // nameTextBox
            // 
            this.nameTextBox.ImeMode = System.Windows.Forms.ImeMode.Off;
            this.nameTextBox.Location = new System.Drawing.Point(16, 40);
            this.nameTextBox.Name = "nameTextBox";
            this.nameTextBox.Size = new System.Drawing.Size(342, 20);
            this.nameTextBox.TabIndex = 1;
            // 
            // brokerGroupBox
            // 
            this.brokerGroupBox.Controls.Add(this.protocolComboBox);
            this.brokerGroupBox.Controls.Add(this.portFilteredTextBox);
            this.brokerGroupBox.Controls.Add(this.label12);
            this.brokerGroupBox.Controls.Add(this.label11);
            this.brokerGroupBox.Controls.Add(this.serverTextBox);
            this.brokerGroupBox.Controls.Add(this.label10);
            this.brokerGroupBox.Location = new System.Drawing.Point(16, 76);
            this.brokerGroupBox.Name = "brokerGroupBox";
            this.brokerGroupBox.Size = new System.Drawing.Size(342, 115);
            this.brokerGroupBox.TabIndex = 2;
            this.brokerGroupBox.TabStop = false;
            this.brokerGroupBox.Text = "Broker Settings";
            // 
            // protocolComboBox
            // 
            this.protocolComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.protocolComboBox.FormattingEnabled = true;
            this.protocolComboBox.Location = new System.Drawing.Point(61, 74);
            this.protocolComboBox.Name = "protocolComboBox";
            this.protocolComboBox.Size = new System.Drawing.Size(106, 21);
            this.protocolComboBox.TabIndex = 3;
            // 
            // portFilteredTextBox
            // 
            this.portFilteredTextBox.InvalidChars = ((System.Collections.Generic.List<char>)(resources.GetObject("portFilteredTextBox.InvalidChars")));
            this.portFilteredTextBox.InvalidKeys = ((System.Collections.Generic.List<System.Windows.Forms.Keys>)(resources.GetObject("portFilteredTextBox.InvalidKeys")));
            this.portFilteredTextBox.Location = new System.Drawing.Point(233, 74);
            this.portFilteredTextBox.MaximumValue = 65535;
            this.portFilteredTextBox.MinimumValue = 1;
            this.portFilteredTextBox.Name = "portFilteredTextBox";
            this.portFilteredTextBox.Size = new System.Drawing.Size(100, 20);
            this.portFilteredTextBox.TabIndex = 5;
            // 
            // label12
            // 
            this.label12.AutoSize = true;
            this.label12.Location = new System.Drawing.Point(198, 77);
            this.label12.Name = "label12";
            this.label12.Size = new System.Drawing.Size(29, 13);
            this.label12.TabIndex = 4;
            this.label12.Text = "Port:";
            // 
            // label11
            // 
            this.label11.AutoSize = true;
            this.label11.Location = new System.Drawing.Point(6, 77);
            this.label11.Name = "label11";
            this.label11.Size = new System.Drawing.Size(49, 13);
            this.label11.TabIndex = 2;
            this.label11.Text = "Protocol:";
            // 
            // serverTextBox
            // 
            this.serverTextBox.Location = new System.Drawing.Point(9, 40);
            this.serverTextBox.Name = "serverTextBox";
            this.serverTextBox.Size = new System.Drawing.Size(324, 20);
            this.serverTextBox.TabIndex = 1;
            // 
            // label10
            // 
            this.label10.AutoSize = true;
            this.label10.Location = new System.Drawing.Point(6, 24);
            this.label10.Name = "label10";
            this.label10.Size = new System.Drawing.Size(159, 13);
            this.label10.TabIndex = 0;
            this.label10.Text = "Connection broker (IP or Name):";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(13, 24);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(98, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "Connection Name :";
            // 
            // firewallTabPage
            // 
            this.firewallTabPage.Controls.Add(this.gatewayTextBox);
            this.firewallTabPage.Controls.Add(this.sslCheckBox);
            this.firewallTabPage.Controls.Add(this.natCheckBox);
            this.firewallTabPage.Controls.Add(this.label13);
            this.firewallTabPage.Location = new System.Drawing.Point(4, 22);
            this.firewallTabPage.Name = "firewallTabPage";
            this.firewallTabPage.Padding = new System.Windows.Forms.Padding(3);
            this.firewallTabPage.Size = new System.Drawing.Size(374, 280);
            this.firewallTabPage.TabIndex = 1;
            this.firewallTabPage.Text = "Firewall/Proxy";
            this.firewallTabPage.UseVisualStyleBackColor = true;
            // 
            // gatewayTextBox
            // 
            this.gatewayTextBox.Location = new System.Drawing.Point(28, 108);
            this.gatewayTextBox.Name = "gatewayTextBox";
            this.gatewayTextBox.Size = new System.Drawing.Size(318, 20);
            this.gatewayTextBox.TabIndex = 3;
            // 
            // sslCheckBox
            // 
            this.sslCheckBox.AutoSize = true;
            this.sslCheckBox.Location = new System.Drawing.Point(28, 53);
            this.sslCheckBox.Name = "sslCheckBox";
            this.sslCheckBox.Size = new System.Drawing.Size(157, 17);
            this.sslCheckBox.TabIndex = 1;
            this.sslCheckBox.Text = "Enable RDP over SSL/TLS";
            this.sslCheckBox.UseVisualStyleBackColor = true;
            // 
            // natCheckBox
            // 
            this.natCheckBox.AutoSize = true;
            this.natCheckBox.Location = new System.Drawing.Point(28, 30);
            this.natCheckBox.Name = "natCheckBox";
            this.natCheckBox.Size = new System.Drawing.Size(318, 17);
            this.natCheckBox.TabIndex = 0;
            this.natCheckBox.Text = "Enable NAT support for firewall traversal (Terminal server only)";
            this.natCheckBox.UseVisualStyleBackColor = true;
            // 
            // label13
            // 
            this.label13.AutoSize = true;
            this.label13.Location = new System.Drawing.Point(25, 92);
            this.label13.Name = "label13";
            this.label13.Size = new System.Drawing.Size(75, 13);
            this.label13.TabIndex = 2;
            this.label13.Text = "SSL Gateway:";
            // 
            // credentialsTabPage
            // 
            this.credentialsTabPage.Controls.Add(this.passwordTextBox);
            this.credentialsTabPage.Controls.Add(this.label4);
            this.credentialsTabPage.Controls.Add(this.usernameTextBox);
            this.credentialsTabPage.Controls.Add(this.label3);
            this.credentialsTabPage.Controls.Add(this.domainTextBox);
            this.credentialsTabPage.Controls.Add(this.label2);
            this.credentialsTabPage.Location = new System.Drawing.Point(4, 22);
            this.credentialsTabPage.Name = "credentialsTabPage";
            this.credentialsTabPage.Padding = new System.Windows.Forms.Padding(3);
            this.credentialsTabPage.Size = new System.Drawing.Size(374, 280);
            this.credentialsTabPage.TabIndex = 2;
            this.credentialsTabPage.Text = "Credentials";
            this.credentialsTabPage.UseVisualStyleBackColor = true;
            // 
            // passwordTextBox
            // 
            this.passwordTextBox.ImeMode = System.Windows.Forms.ImeMode.Off;
            this.passwordTextBox.Location = new System.Drawing.Point(89, 64);
            this.passwordTextBox.Name = "passwordTextBox";
            this.passwordTextBox.Size = new System.Drawing.Size(220, 20);
            this.passwordTextBox.TabIndex = 3;
            this.passwordTextBox.UseSystemPasswordChar = true;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(22, 67);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(59, 13);
            this.label4.TabIndex = 2;
            this.label4.Text = "Password :";
            // 
            // usernameTextBox
            // 
            this.usernameTextBox.ImeMode = System.Windows.Forms.ImeMode.Off;
            this.usernameTextBox.Location = new System.Drawing.Point(89, 30);
            this.usernameTextBox.Name = "usernameTextBox";
            this.usernameTextBox.Size = new System.Drawing.Size(220, 20);
            this.usernameTextBox.TabIndex = 1;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(22, 33);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(61, 13);
            this.label3.TabIndex = 0;
            this.label3.Text = "Username :";
            // 
            // domainTextBox
            // 
            this.domainTextBox.ImeMode = System.Windows.Forms.ImeMode.Off;
            this.domainTextBox.Location = new System.Drawing.Point(89, 98);
            this.domainTextBox.Name = "domainTextBox";
            this.domainTextBox.Size = new System.Drawing.Size(220, 20);
            this.domainTextBox.TabIndex = 5;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(22, 101);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(49, 13);
            this.label2.TabIndex = 4;
            this.label2.Text = "Domain :";
            // 
            // displayTabPage
            // 
            this.displayTabPage.Controls.Add(this.resolutionLabel);
            this.displayTabPage.Controls.Add(this.label15);
            this.displayTabPage.Controls.Add(this.label14);
            this.displayTabPage.Controls.Add(this.resolutionTrackBar);
            this.displayTabPage.Controls.Add(this.label6);
            this.displayTabPage.Controls.Add(this.colorComboBox);
            this.displayTabPage.Controls.Add(this.label7);
            this.displayTabPage.Location = new System.Drawing.Point(4, 22);
            this.displayTabPage.Name = "displayTabPage";
            this.displayTabPage.Padding = new System.Windows.Forms.Padding(3);
            this.displayTabPage.Size = new System.Drawing.Size(374, 280);
            this.displayTabPage.TabIndex = 3;
            this.displayTabPage.Text = "Display";
            this.displayTabPage.UseVisualStyleBackColor = true;
            // 
            // resolutionLabel
            // 
            this.resolutionLabel.Location = new System.Drawing.Point(87, 104);
            this.resolutionLabel.Name = "resolutionLabel";
            this.resolutionLabel.Size = new System.Drawing.Size(200, 13);
            this.resolutionLabel.TabIndex = 4;
            this.resolutionLabel.Text = "Full screen";
            this.resolutionLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // label15
            // 
            this.label15.AutoSize = true;
            this.label15.Location = new System.Drawing.Point(293, 73);
            this.label15.Name = "label15";
            this.label15.Size = new System.Drawing.Size(31, 13);
            this.label15.TabIndex = 3;
            this.label15.Text = "More";
            // 
            // label14
            // 
            this.label14.AutoSize = true;
            this.label14.Location = new System.Drawing.Point(52, 73);
            this.label14.Name = "label14";
            this.label14.Size = new System.Drawing.Size(29, 13);
            this.label14.TabIndex = 1;
            this.label14.Text = "Less";
            // 
            // resolutionTrackBar
            // 
            this.resolutionTrackBar.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.resolutionTrackBar.Location = new System.Drawing.Point(87, 70);
            this.resolutionTrackBar.Maximum = 19;
            this.resolutionTrackBar.Name = "resolutionTrackBar";
            this.resolutionTrackBar.Size = new System.Drawing.Size(200, 45);
            this.resolutionTrackBar.TabIndex = 2;
            this.resolutionTrackBar.Value = 19;
            this.resolutionTrackBar.Scroll += new System.EventHandler(this.resolutionTrackBar_Scroll);
            // 
            // label6
            // 
            this.label6.Location = new System.Drawing.Point(30, 34);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(316, 26);
            this.label6.TabIndex = 0;
            this.label6.Text = "Choose the size for the remote desktop.  Drag the slider all the way to the right" +
                " for Fullscreen.";
            // 
            // colorComboBox
            // 
            this.colorComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.colorComboBox.FormattingEnabled = true;
            this.colorComboBox.Location = new System.Drawing.Point(105, 140);
            this.colorComboBox.Name = "colorComboBox";
            this.colorComboBox.Size = new System.Drawing.Size(197, 21);
            this.colorComboBox.TabIndex = 6;
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(30, 143);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(69, 13);
            this.label7.TabIndex = 5;
            this.label7.Text = "Color Quality:";
            // 
            // resourcesTabPage
            // 
            this.resourcesTabPage.Controls.Add(this.usbCheckBox);
            this.resourcesTabPage.Controls.Add(this.clipboardCheckBox);
            this.resourcesTabPage.Controls.Add(this.drivesCheckBox);
            this.resourcesTabPage.Controls.Add(this.serialCheckBox);
            this.resourcesTabPage.Controls.Add(this.printersCheckBox);
            this.resourcesTabPage.Controls.Add(this.lbGrant);
            this.resourcesTabPage.Location = new System.Drawing.Point(4, 22);
            this.resourcesTabPage.Name = "resourcesTabPage";
            this.resourcesTabPage.Padding = new System.Windows.Forms.Padding(3);
            this.resourcesTabPage.Size = new System.Drawing.Size(374, 280);
            this.resourcesTabPage.TabIndex = 4;
            this.resourcesTabPage.Text = "Local Resources";
            this.resourcesTabPage.UseVisualStyleBackColor = true;
            // 
            // usbCheckBox
            // 
            this.usbCheckBox.AutoSize = true;
            this.usbCheckBox.Location = new System.Drawing.Point(33, 115);
            this.usbCheckBox.Name = "usbCheckBox";
            this.usbCheckBox.Size = new System.Drawing.Size(90, 17);
            this.usbCheckBox.TabIndex = 5;
            this.usbCheckBox.Text = "USB Devices";
            this.usbCheckBox.UseVisualStyleBackColor = true;
            // 
            // clipboardCheckBox
            // 
            this.clipboardCheckBox.AutoSize = true;
            this.clipboardCheckBox.Location = new System.Drawing.Point(151, 92);
            this.clipboardCheckBox.Name = "clipboardCheckBox";
            this.clipboardCheckBox.Size = new System.Drawing.Size(70, 17);
            this.clipboardCheckBox.TabIndex = 4;
            this.clipboardCheckBox.Text = "Clipboard";
            this.clipboardCheckBox.UseVisualStyleBackColor = true;
            // 
            // drivesCheckBox
            // 
            this.drivesCheckBox.AutoSize = true;
            this.drivesCheckBox.Location = new System.Drawing.Point(33, 92);
            this.drivesCheckBox.Name = "drivesCheckBox";
            this.drivesCheckBox.Size = new System.Drawing.Size(80, 17);
            this.drivesCheckBox.TabIndex = 3;
            this.drivesCheckBox.Text = "Disk Drives";
            this.drivesCheckBox.UseVisualStyleBackColor = true;
            // 
            // serialCheckBox
            // 
            this.serialCheckBox.AutoSize = true;
            this.serialCheckBox.Location = new System.Drawing.Point(151, 69);
            this.serialCheckBox.Name = "serialCheckBox";
            this.serialCheckBox.Size = new System.Drawing.Size(78, 17);
            this.serialCheckBox.TabIndex = 2;
            this.serialCheckBox.Text = "Serial ports";
            this.serialCheckBox.UseVisualStyleBackColor = true;
            // 
            // printersCheckBox
            // 
            this.printersCheckBox.AutoSize = true;
            this.printersCheckBox.Location = new System.Drawing.Point(33, 69);
            this.printersCheckBox.Name = "printersCheckBox";
            this.printersCheckBox.Size = new System.Drawing.Size(61, 17);
            this.printersCheckBox.TabIndex = 1;
            this.printersCheckBox.Text = "Printers";
            this.printersCheckBox.UseVisualStyleBackColor = true;
            // 
            // lbGrant
            // 
            this.lbGrant.Location = new System.Drawing.Point(30, 34);
            this.lbGrant.Name = "lbGrant";
            this.lbGrant.Size = new System.Drawing.Size(327, 26);
            this.lbGrant.TabIndex = 0;
            this.lbGrant.Text = "Select the local devices and resources you wish to be available in the remote ses" +
                "sion.";
            // 
            // audioTabPage
            // 
            this.audioTabPage.Controls.Add(this.upAudioCheckBox);
            this.audioTabPage.Controls.Add(this.downAudioCheckBox);
            this.audioTabPage.Controls.Add(this.upAudioGroupBox);
            this.audioTabPage.Controls.Add(this.downAudioGroupBox);
            this.audioTabPage.Controls.Add(this.audioComboBox);
            this.audioTabPage.Controls.Add(this.label5);
            this.audioTabPage.Location = new System.Drawing.Point(4, 22);
            this.audioTabPage.Name = "audioTabPage";
            this.audioTabPage.Padding = new System.Windows.Forms.Padding(3);
            this.audioTabPage.Size = new System.Drawing.Size(374, 280);
            this.audioTabPage.TabIndex = 5;
            this.audioTabPage.Text = "Audio Redirection";
            this.audioTabPage.UseVisualStyleBackColor = true;
            // 
            // upAudioCheckBox
            // 
            this.upAudioCheckBox.AutoSize = true;
            this.upAudioCheckBox.Location = new System.Drawing.Point(31, 156);
            this.upAudioCheckBox.Name = "upAudioCheckBox";
            this.upAudioCheckBox.Size = new System.Drawing.Size(101, 17);
            this.upAudioCheckBox.TabIndex = 4;
            this.upAudioCheckBox.Text = "Upstream Audio";
            this.upAudioCheckBox.UseVisualStyleBackColor = true;
            this.upAudioCheckBox.CheckedChanged += new System.EventHandler(this.upAudioCheckBox_CheckedChanged);
            // 
            // downAudioCheckBox
            // 
            this.downAudioCheckBox.AutoSize = true;
            this.downAudioCheckBox.Location = new System.Drawing.Point(31, 52);
            this.downAudioCheckBox.Name = "downAudioCheckBox";
            this.downAudioCheckBox.Size = new System.Drawing.Size(115, 17);
            this.downAudioCheckBox.TabIndex = 2;
            this.downAudioCheckBox.Text = "Downstream Audio";
            this.downAudioCheckBox.UseVisualStyleBackColor = true;
            this.downAudioCheckBox.CheckedChanged += new System.EventHandler(this.downAudioCheckBox_CheckedChanged);
            // 
            // upAudioGroupBox
            // 
            this.upAudioGroupBox.Controls.Add(this.enhancedCompressionCheckBox);
            this.upAudioGroupBox.Controls.Add(this.upQualityFilteredTextBox);
            this.upAudioGroupBox.Controls.Add(this.label20);
            this.upAudioGroupBox.Controls.Add(this.upComplexityFilteredTextBox);
            this.upAudioGroupBox.Controls.Add(this.label19);
            this.upAudioGroupBox.Controls.Add(this.upModeComboBox);
            this.upAudioGroupBox.Controls.Add(this.label18);
            this.upAudioGroupBox.Location = new System.Drawing.Point(24, 158);
            this.upAudioGroupBox.Name = "upAudioGroupBox";
            this.upAudioGroupBox.Size = new System.Drawing.Size(324, 112);
            this.upAudioGroupBox.TabIndex = 5;
            this.upAudioGroupBox.TabStop = false;
            // 
            // enhancedCompressionCheckBox
            // 
            this.enhancedCompressionCheckBox.AutoSize = true;
            this.enhancedCompressionCheckBox.Location = new System.Drawing.Point(13, 84);
            this.enhancedCompressionCheckBox.Name = "enhancedCompressionCheckBox";
            this.enhancedCompressionCheckBox.Size = new System.Drawing.Size(172, 17);
            this.enhancedCompressionCheckBox.TabIndex = 6;
            this.enhancedCompressionCheckBox.Text = "Enable enhanced compression";
            this.enhancedCompressionCheckBox.UseVisualStyleBackColor = true;
            // 
            // upQualityFilteredTextBox
            // 
            this.upQualityFilteredTextBox.InvalidChars = ((System.Collections.Generic.List<char>)(resources.GetObject("upQualityFilteredTextBox.InvalidChars")));
            this.upQualityFilteredTextBox.InvalidKeys = ((System.Collections.Generic.List<System.Windows.Forms.Keys>)(resources.GetObject("upQualityFilteredTextBox.InvalidKeys")));
            this.upQualityFilteredTextBox.Location = new System.Drawing.Point(58, 54);
            this.upQualityFilteredTextBox.Name = "upQualityFilteredTextBox";
            this.upQualityFilteredTextBox.Size = new System.Drawing.Size(121, 20);
            this.upQualityFilteredTextBox.TabIndex = 3;
            // 
            // label20
            // 
            this.label20.AutoSize = true;
            this.label20.Location = new System.Drawing.Point(10, 57);
            this.label20.Name = "label20";
            this.label20.Size = new System.Drawing.Size(42, 13);
            this.label20.TabIndex = 2;
            this.label20.Text = "Quality:";
            // 
            // upComplexityFilteredTextBox
            // 
            this.upComplexityFilteredTextBox.InvalidChars = ((System.Collections.Generic.List<char>)(resources.GetObject("upComplexityFilteredTextBox.InvalidChars")));
            this.upComplexityFilteredTextBox.InvalidKeys = ((System.Collections.Generic.List<System.Windows.Forms.Keys>)(resources.GetObject("upComplexityFilteredTextBox.InvalidKeys")));
            this.upComplexityFilteredTextBox.Location = new System.Drawing.Point(256, 23);
            this.upComplexityFilteredTextBox.Name = "upComplexityFilteredTextBox";
            this.upComplexityFilteredTextBox.Size = new System.Drawing.Size(59, 20);
            this.upComplexityFilteredTextBox.TabIndex = 5;
            // 
            // label19
            // 
            this.label19.AutoSize = true;
            this.label19.Location = new System.Drawing.Point(190, 26);
            this.label19.Name = "label19";
            this.label19.Size = new System.Drawing.Size(60, 13);
            this.label19.TabIndex = 4;
            this.label19.Text = "Complexity:";
            // 
            // upModeComboBox
            // 
            this.upModeComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.upModeComboBox.FormattingEnabled = true;
            this.upModeComboBox.Location = new System.Drawing.Point(58, 23);
            this.upModeComboBox.Name = "upModeComboBox";
            this.upModeComboBox.Size = new System.Drawing.Size(121, 21);
            this.upModeComboBox.TabIndex = 1;
            // 
            // label18
            // 
            this.label18.AutoSize = true;
            this.label18.Location = new System.Drawing.Point(10, 26);
            this.label18.Name = "label18";
            this.label18.Size = new System.Drawing.Size(37, 13);
            this.label18.TabIndex = 0;
            this.label18.Text = "Mode:";
            // 
            // downAudioGroupBox
            // 
            this.downAudioGroupBox.Controls.Add(this.downCustomFilteredTextBox);
            this.downAudioGroupBox.Controls.Add(this.downBufferingFilteredTextBox);
            this.downAudioGroupBox.Controls.Add(this.label17);
            this.downAudioGroupBox.Controls.Add(this.label16);
            this.downAudioGroupBox.Controls.Add(this.downQualityComboBox);
            this.downAudioGroupBox.Controls.Add(this.label9);
            this.downAudioGroupBox.Controls.Add(this.downModeComboBox);
            this.downAudioGroupBox.Controls.Add(this.label8);
            this.downAudioGroupBox.Location = new System.Drawing.Point(24, 54);
            this.downAudioGroupBox.Name = "downAudioGroupBox";
            this.downAudioGroupBox.Size = new System.Drawing.Size(324, 90);
            this.downAudioGroupBox.TabIndex = 3;
            this.downAudioGroupBox.TabStop = false;
            // 
            // downCustomFilteredTextBox
            // 
            this.downCustomFilteredTextBox.InvalidChars = ((System.Collections.Generic.List<char>)(resources.GetObject("downCustomFilteredTextBox.InvalidChars")));
            this.downCustomFilteredTextBox.InvalidKeys = ((System.Collections.Generic.List<System.Windows.Forms.Keys>)(resources.GetObject("downCustomFilteredTextBox.InvalidKeys")));
            this.downCustomFilteredTextBox.Location = new System.Drawing.Point(248, 56);
            this.downCustomFilteredTextBox.Name = "downCustomFilteredTextBox";
            this.downCustomFilteredTextBox.Size = new System.Drawing.Size(67, 20);
            this.downCustomFilteredTextBox.TabIndex = 7;
            // 
            // downBufferingFilteredTextBox
            // 
            this.downBufferingFilteredTextBox.InvalidChars = ((System.Collections.Generic.List<char>)(resources.GetObject("downBufferingFilteredTextBox.InvalidChars")));
            this.downBufferingFilteredTextBox.InvalidKeys = ((System.Collections.Generic.List<System.Windows.Forms.Keys>)(resources.GetObject("downBufferingFilteredTextBox.InvalidKeys")));
            this.downBufferingFilteredTextBox.Location = new System.Drawing.Point(248, 23);
            this.downBufferingFilteredTextBox.Name = "downBufferingFilteredTextBox";
            this.downBufferingFilteredTextBox.Size = new System.Drawing.Size(67, 20);
            this.downBufferingFilteredTextBox.TabIndex = 5;
            // 
            // label17
            // 
            this.label17.AutoSize = true;
            this.label17.Location = new System.Drawing.Point(190, 59);
            this.label17.Name = "label17";
            this.label17.Size = new System.Drawing.Size(45, 13);
            this.label17.TabIndex = 6;
            this.label17.Text = "Custom:";
            // 
            // label16
            // 
            this.label16.AutoSize = true;
            this.label16.Location = new System.Drawing.Point(190, 26);
            this.label16.Name = "label16";
            this.label16.Size = new System.Drawing.Size(52, 13);
            this.label16.TabIndex = 4;
            this.label16.Text = "Buffering:";
            // 
            // downQualityComboBox
            // 
            this.downQualityComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.downQualityComboBox.FormattingEnabled = true;
            this.downQualityComboBox.Location = new System.Drawing.Point(58, 56);
            this.downQualityComboBox.Name = "downQualityComboBox";
            this.downQualityComboBox.Size = new System.Drawing.Size(121, 21);
            this.downQualityComboBox.TabIndex = 3;
            // 
            // label9
            // 
            this.label9.AutoSize = true;
            this.label9.Location = new System.Drawing.Point(10, 59);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(42, 13);
            this.label9.TabIndex = 2;
            this.label9.Text = "Quality:";
            // 
            // downModeComboBox
            // 
            this.downModeComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.downModeComboBox.FormattingEnabled = true;
            this.downModeComboBox.Location = new System.Drawing.Point(58, 23);
            this.downModeComboBox.Name = "downModeComboBox";
            this.downModeComboBox.Size = new System.Drawing.Size(121, 21);
            this.downModeComboBox.TabIndex = 1;
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Location = new System.Drawing.Point(10, 26);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(37, 13);
            this.label8.TabIndex = 0;
            this.label8.Text = "Mode:";
            // 
            // audioComboBox
            // 
            this.audioComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.audioComboBox.FormattingEnabled = true;
            this.audioComboBox.Location = new System.Drawing.Point(107, 18);
            this.audioComboBox.Name = "audioComboBox";
            this.audioComboBox.Size = new System.Drawing.Size(227, 21);
            this.audioComboBox.TabIndex = 1;
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(24, 21);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(77, 13);
            this.label5.TabIndex = 0;
            this.label5.Text = "Remote Audio:";
            // 
            // experienceTabPage
            // 
            this.experienceTabPage.Controls.Add(this.groupBox1);
            this.experienceTabPage.Controls.Add(this.experienceComboBox);
            this.experienceTabPage.Controls.Add(this.label21);
            this.experienceTabPage.Controls.Add(this.bitmapCachingCheckBox);
            this.experienceTabPage.Location = new System.Drawing.Point(4, 22);
            this.experienceTabPage.Name = "experienceTabPage";
            this.experienceTabPage.Padding = new System.Windows.Forms.Padding(3);
            this.experienceTabPage.Size = new System.Drawing.Size(374, 280);
            this.experienceTabPage.TabIndex = 6;
            this.experienceTabPage.Text = "Experience";
            this.experienceTabPage.UseVisualStyleBackColor = true;
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.accelCheckBox);
            this.groupBox1.Controls.Add(this.flashCheckBox);
            this.groupBox1.Controls.Add(this.mmrCheckBox);
            this.groupBox1.Location = new System.Drawing.Point(33, 135);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(264, 109);
            this.groupBox1.TabIndex = 3;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Experienced Optimized Protocol (EOP)";
            // 
            // accelCheckBox
            // 
            this.accelCheckBox.AutoSize = true;
            this.accelCheckBox.Location = new System.Drawing.Point(18, 25);
            this.accelCheckBox.Name = "accelCheckBox";
            this.accelCheckBox.Size = new System.Drawing.Size(166, 17);
            this.accelCheckBox.TabIndex = 0;
            this.accelCheckBox.Text = "Enable Graphics Acceleration";
            this.accelCheckBox.UseVisualStyleBackColor = true;
            // 
            // flashCheckBox
            // 
            this.flashCheckBox.AutoSize = true;
            this.flashCheckBox.Location = new System.Drawing.Point(18, 48);
            this.flashCheckBox.Name = "flashCheckBox";
            this.flashCheckBox.Size = new System.Drawing.Size(144, 17);
            this.flashCheckBox.TabIndex = 1;
            this.flashCheckBox.Text = "Enable Flash Redirection";
            this.flashCheckBox.UseVisualStyleBackColor = true;
            // 
            // mmrCheckBox
            // 
            this.mmrCheckBox.AutoSize = true;
            this.mmrCheckBox.Location = new System.Drawing.Point(18, 71);
            this.mmrCheckBox.Name = "mmrCheckBox";
            this.mmrCheckBox.Size = new System.Drawing.Size(169, 17);
            this.mmrCheckBox.TabIndex = 2;
            this.mmrCheckBox.Text = "Enable Multimedia Redirection";
            this.mmrCheckBox.UseVisualStyleBackColor = true;
            // 
            // experienceComboBox
            // 
            this.experienceComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.experienceComboBox.FormattingEnabled = true;
            this.experienceComboBox.Location = new System.Drawing.Point(33, 51);
            this.experienceComboBox.Name = "experienceComboBox";
            this.experienceComboBox.Size = new System.Drawing.Size(261, 21);
            this.experienceComboBox.TabIndex = 1;
            // 
            // label21
            // 
            this.label21.AutoSize = true;
            this.label21.Location = new System.Drawing.Point(30, 34);
            this.label21.Name = "label21";
            this.label21.Size = new System.Drawing.Size(267, 13);
            this.label21.TabIndex = 0;
            this.label21.Text = "Choose the connection speed to optimize performance:";
            // 
            // bitmapCachingCheckBox
            // 
            this.bitmapCachingCheckBox.AutoSize = true;
            this.bitmapCachingCheckBox.Location = new System.Drawing.Point(35, 95);
            this.bitmapCachingCheckBox.Name = "bitmapCachingCheckBox";
            this.bitmapCachingCheckBox.Size = new System.Drawing.Size(122, 17);
            this.bitmapCachingCheckBox.TabIndex = 2;
            this.bitmapCachingCheckBox.Text = "Use Bitmap Caching";
            this.bitmapCachingCheckBox.UseVisualStyleBackColor = true;
            // 
            // applicationTabPage
            // 
            this.applicationTabPage.Controls.Add(this.applicationTextBox);
            this.applicationTabPage.Controls.Add(this.label22);
            this.applicationTabPage.Location = new System.Drawing.Point(4, 22);
            this.applicationTabPage.Name = "applicationTabPage";
            this.applicationTabPage.Size = new System.Drawing.Size(374, 280);
            this.applicationTabPage.TabIndex = 7;
            this.applicationTabPage.Text = "Application/Desktop";
            this.applicationTabPage.UseVisualStyleBackColor = true;
            // 
            // applicationTextBox
            // 
            this.applicationTextBox.Location = new System.Drawing.Point(33, 51);
            this.applicationTextBox.Name = "applicationTextBox";
            this.applicationTextBox.Size = new System.Drawing.Size(308, 20);
            this.applicationTextBox.TabIndex = 1;
            // 
            // label22
            // 
            this.label22.Location = new System.Drawing.Point(30, 34);
            this.label22.Name = "label22";
            this.label22.Size = new System.Drawing.Size(327, 13);
            this.label22.TabIndex = 0;
            this.label22.Text = "Specify the application or desktop to start with:";
            // 
            // pictureBox1
            // 
            this.pictureBox1.Image = global::Brimelio.Manager.Plugins.ObderenQuestPlugin.Properties.Resources.vWorkspace_banner;
            this.pictureBox1.Location = new System.Drawing.Point(0, 0);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(400, 70);
            this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.pictureBox1.TabIndex = 10;
            this.pictureBox1.TabStop = false;
            // 
            // headerSeparator
            // 
            this.headerSeparator.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.headerSeparator.Location = new System.Drawing.Point(0, 70);
            this.headerSeparator.Name = "headerSeparator";
            this.headerSeparator.Size = new System.Drawing.Size(400, 2);
            this.headerSeparator.TabIndex = 0;
            this.headerSeparator.Text = "-----";
            // 
            // QuestConfigForm
            // 
            this.AcceptButton = this.okButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.cancelButton;
            this.ClientSize = new System.Drawing.Size(400, 421);
            this.Controls.Add(this.headerSeparator);
            this.Controls.Add(this.pictureBox1);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.tabControl);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "QuestConfigForm";
            this.Text = "vWorkspace Connection";
            this.Load += new System.EventHandler(this.QuestConfigForm_Load);
            this.tabControl.ResumeLayout(false);
            this.connectionTabPage.ResumeLayout(false);
            this.connectionTabPage.PerformLayout();
            this.brokerGroupBox.ResumeLayout(false);
            this.brokerGroupBox.PerformLayout();
            this.firewallTabPage.ResumeLayout(false);
            this.firewallTabPage.PerformLayout();
            this.credentialsTabPage.ResumeLayout(false);
            this.credentialsTabPage.PerformLayout();
            this.displayTabPage.ResumeLayout(false);
            this.displayTabPage.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.resolutionTrackBar)).EndInit();
            this.resourcesTabPage.ResumeLayout(false);
            this.resourcesTabPage.PerformLayout();
            this.audioTabPage.ResumeLayout(false);
            this.audioTabPage.PerformLayout();
            this.upAudioGroupBox.ResumeLayout(false);
            this.upAudioGroupBox.PerformLayout();
            this.downAudioGroupBox.ResumeLayout(false);
            this.downAudioGroupBox.PerformLayout();
            this.experienceTabPage.ResumeLayout(false);
            this.experienceTabPage.PerformLayout();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.applicationTabPage.ResumeLayout(false);
            this.applicationTabPage.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Button okButton;
        private System.Windows.Forms.Button cancelButton;
        private System.Windows.Forms.TabControl tabControl;
        private System.Windows.Forms.TabPage connectionTabPage;
        private System.Windows.Forms.TextBox nameTextBox;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TabPage credentialsTabPage;
        private System.Windows.Forms.TextBox passwordTextBox;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.TextBox usernameTextBox;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.TextBox domainTextBox;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TabPage firewallTabPage;
        private System.Windows.Forms.TabPage resourcesTabPage;
        private System.Windows.Forms.TabPage displayTabPage;
        private System.Windows.Forms.TabPage audioTabPage;
        private System.Windows.Forms.TabPage experienceTabPage;
        private System.Windows.Forms.CheckBox bitmapCachingCheckBox;
        private System.Windows.Forms.CheckBox mmrCheckBox;
        private System.Windows.Forms.CheckBox flashCheckBox;
        private System.Windows.Forms.CheckBox accelCheckBox;
        private System.Windows.Forms.ComboBox colorComboBox;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.Label lbGrant;
        private System.Windows.Forms.CheckBox serialCheckBox;
        private System.Windows.Forms.CheckBox printersCheckBox;
        private System.Windows.Forms.GroupBox brokerGroupBox;
        private System.Windows.Forms.TextBox gatewayTextBox;
        private System.Windows.Forms.CheckBox sslCheckBox;
        private System.Windows.Forms.CheckBox natCheckBox;
        private System.Windows.Forms.Label label13;
        private System.Windows.Forms.ComboBox protocolComboBox;
        private Brimelio.Controls.FilteredTextBox portFilteredTextBox;
        private System.Windows.Forms.Label label12;
        private System.Windows.Forms.Label label11;
        private System.Windows.Forms.TextBox serverTextBox;
        private System.Windows.Forms.Label label10;
        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.Label headerSeparator;
        private System.Windows.Forms.CheckBox autoReconnectCheckBox;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Label resolutionLabel;
        private System.Windows.Forms.Label label15;
        private System.Windows.Forms.Label label14;
        private System.Windows.Forms.TrackBar resolutionTrackBar;
        private System.Windows.Forms.CheckBox usbCheckBox;
        private System.Windows.Forms.CheckBox clipboardCheckBox;
        private System.Windows.Forms.CheckBox drivesCheckBox;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.GroupBox upAudioGroupBox;
        private System.Windows.Forms.GroupBox downAudioGroupBox;
        private System.Windows.Forms.ComboBox audioComboBox;
        private System.Windows.Forms.CheckBox upAudioCheckBox;
        private System.Windows.Forms.CheckBox downAudioCheckBox;
        private System.Windows.Forms.ComboBox downModeComboBox;
        private System.Windows.Forms.Label label8;
        private Brimelio.Controls.FilteredTextBox upComplexityFilteredTextBox;
        private System.Windows.Forms.Label label19;
        private System.Windows.Forms.ComboBox upModeComboBox;
        private System.Windows.Forms.Label label18;
        private Brimelio.Controls.FilteredTextBox downCustomFilteredTextBox;
        private Brimelio.Controls.FilteredTextBox downBufferingFilteredTextBox;
        private System.Windows.Forms.Label label17;
        private System.Windows.Forms.Label label16;
        private System.Windows.Forms.ComboBox downQualityComboBox;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.CheckBox enhancedCompressionCheckBox;
        private Brimelio.Controls.FilteredTextBox upQualityFilteredTextBox;
        private System.Windows.Forms.Label label20;
        private System.Windows.Forms.ComboBox experienceComboBox;
        private System.Windows.Forms.Label label21;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.TabPage applicationTabPage;
        private System.Windows.Forms.Label label22;
        private System.Windows.Forms.TextBox applicationTextBox;
    }
}
