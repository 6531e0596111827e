using Brimelio.Controls;
namespace Brimelio.Manager.Controller
{
    partial class SettingDialog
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

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SettingDialog));
            this.label2 = new System.Windows.Forms.Label();
            this.okButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            this.adapterComboBox = new System.Windows.Forms.ComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this.tab = new System.Windows.Forms.TabControl();
            this.tabGeneral = new System.Windows.Forms.TabPage();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.exportWsRelayCodeButton = new System.Windows.Forms.Button();
            this.wsRelayTextBox = new System.Windows.Forms.TextBox();
            this.label9 = new System.Windows.Forms.Label();
            this.remotingGroupBox = new System.Windows.Forms.GroupBox();
            this.label7 = new System.Windows.Forms.Label();
            this.label8 = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.remotingPortTextBox = new FilteredTextBox(this.components);
            this.netAdapterGroupBox = new System.Windows.Forms.GroupBox();
            this.label5 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.tabDiscovery = new System.Windows.Forms.TabPage();
            this.discoveryOptionsGroupBox = new System.Windows.Forms.GroupBox();
            this.multicastGroupBox = new System.Windows.Forms.GroupBox();
            this.icmpCheckBox = new System.Windows.Forms.CheckBox();
            this.cmTcpCheckBox = new System.Windows.Forms.CheckBox();
            this.pingMillisecondsLabel = new System.Windows.Forms.Label();
            this.icmpTimeoutNumericUpDown = new System.Windows.Forms.NumericUpDown();
            this.pingTimeoutLabel = new System.Windows.Forms.Label();
            this.timeoutSecondsLabel = new System.Windows.Forms.Label();
            this.discoveryTimeoutLabel = new System.Windows.Forms.Label();
            this.dscvTimeoutNumericUpDown = new System.Windows.Forms.NumericUpDown();
            this.broadcastCheckBox = new System.Windows.Forms.CheckBox();
            this.autoDiscoveryGroupBox = new System.Windows.Forms.GroupBox();
            this.intervalSecondsLabel = new System.Windows.Forms.Label();
            this.autoDiscoveryCheckBox = new System.Windows.Forms.CheckBox();
            this.discoveryIntervalLabel = new System.Windows.Forms.Label();
            this.dscvIntervalNumericUpDown = new System.Windows.Forms.NumericUpDown();
            this.tabAdvanced = new System.Windows.Forms.TabPage();
            this.wolGroupBox = new System.Windows.Forms.GroupBox();
            this.wolDefaultLabel = new System.Windows.Forms.Label();
            this.wolPortNumericUpDown = new System.Windows.Forms.NumericUpDown();
            this.wolPortLabel = new System.Windows.Forms.Label();
            this.loggingGroupBox = new System.Windows.Forms.GroupBox();
            this.loggingLevelLabel = new System.Windows.Forms.Label();
            this.loggingLevelComboBox = new System.Windows.Forms.ComboBox();
            this.winClientGroupBox = new System.Windows.Forms.GroupBox();
            this.rpcSecondsLabel = new System.Windows.Forms.Label();
            this.rpcTimeoutNumericUpDown = new System.Windows.Forms.NumericUpDown();
            this.rpcTimeoutLabel = new System.Windows.Forms.Label();
            this.bootServerGroupBox = new System.Windows.Forms.GroupBox();
            this.mtuDefaultLabel = new System.Windows.Forms.Label();
            this.tftpMtuLabel = new System.Windows.Forms.Label();
            this.tftpMtuTextBox = new FilteredTextBox(this.components);
            this.tftpAllowOverwriteCheckBox = new System.Windows.Forms.CheckBox();
            this.tftpAllowWriteCheckBox = new System.Windows.Forms.CheckBox();
            this.tftpHostLabel = new System.Windows.Forms.Label();
            this.tftpHostTextBox = new System.Windows.Forms.TextBox();
            this.tftpSecondsLabel = new System.Windows.Forms.Label();
            this.tftpRootBrowseButton = new System.Windows.Forms.Button();
            this.tftpRootTextBox = new System.Windows.Forms.TextBox();
            this.tftpRootLabel = new System.Windows.Forms.Label();
            this.tftpTimeoutLabel = new System.Windows.Forms.Label();
            this.tftpTimeoutNumericUpDown = new System.Windows.Forms.NumericUpDown();
            this.enableTftpCheckBox = new System.Windows.Forms.CheckBox();
            this.enableBootServerCheckBox = new System.Windows.Forms.CheckBox();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.tftpFolderBrowserDialog = new System.Windows.Forms.FolderBrowserDialog();
            this.tab.SuspendLayout();
            this.tabGeneral.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.remotingGroupBox.SuspendLayout();
            this.netAdapterGroupBox.SuspendLayout();
            this.tabDiscovery.SuspendLayout();
            this.discoveryOptionsGroupBox.SuspendLayout();
            this.multicastGroupBox.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.icmpTimeoutNumericUpDown)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dscvTimeoutNumericUpDown)).BeginInit();
            this.autoDiscoveryGroupBox.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dscvIntervalNumericUpDown)).BeginInit();
            this.tabAdvanced.SuspendLayout();
            this.wolGroupBox.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.wolPortNumericUpDown)).BeginInit();
            this.loggingGroupBox.SuspendLayout();
            this.winClientGroupBox.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.rpcTimeoutNumericUpDown)).BeginInit();
            this.bootServerGroupBox.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.tftpTimeoutNumericUpDown)).BeginInit();
            this.SuspendLayout();
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(31, 54);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(29, 13);
            this.label2.TabIndex = 1;
            this.label2.Text = "Port:";
            // 
            // okButton
            // 
            this.okButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.okButton.Location = new System.Drawing.Point(226, 421);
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
            this.cancelButton.Location = new System.Drawing.Point(307, 421);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(75, 23);
            this.cancelButton.TabIndex = 2;
            this.cancelButton.Text = "&Cancel";
            this.cancelButton.UseVisualStyleBackColor = true;
            this.cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
            // 
            // adapterComboBox
            // 
            this.adapterComboBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.adapterComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.adapterComboBox.DropDownWidth = 350;
            this.adapterComboBox.FormattingEnabled = true;
            this.adapterComboBox.Location = new System.Drawing.Point(67, 50);
            this.adapterComboBox.Margin = new System.Windows.Forms.Padding(3, 6, 3, 3);
            this.adapterComboBox.Name = "adapterComboBox";
            this.adapterComboBox.Size = new System.Drawing.Size(261, 21);
            this.adapterComboBox.TabIndex = 2;
            this.toolTip.SetToolTip(this.adapterComboBox, "Select the network adapter to be used for all management communication.");
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(14, 53);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(47, 13);
            this.label1.TabIndex = 1;
            this.label1.Text = "Adapter:";
            // 
            // tab
            // 
            this.tab.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tab.Controls.Add(this.tabGeneral);
            this.tab.Controls.Add(this.tabDiscovery);
            this.tab.Controls.Add(this.tabAdvanced);
            this.tab.Location = new System.Drawing.Point(12, 12);
            this.tab.Name = "tab";
            this.tab.SelectedIndex = 0;
            this.tab.Size = new System.Drawing.Size(370, 403);
            this.tab.TabIndex = 0;
            this.tab.SelectedIndexChanged += new System.EventHandler(this.tab_SelectedIndexChanged);
            // 
            // tabGeneral
            // 
            this.tabGeneral.Controls.Add(this.groupBox1);
            this.tabGeneral.Controls.Add(this.remotingGroupBox);
            this.tabGeneral.Controls.Add(this.netAdapterGroupBox);
            this.tabGeneral.Location = new System.Drawing.Point(4, 22);
            this.tabGeneral.Name = "tabGeneral";
            this.tabGeneral.Padding = new System.Windows.Forms.Padding(3);
            this.tabGeneral.Size = new System.Drawing.Size(362, 377);
            this.tabGeneral.TabIndex = 0;
            this.tabGeneral.Text = "Network";
            this.tabGeneral.UseVisualStyleBackColor = true;
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.exportWsRelayCodeButton);
            this.groupBox1.Controls.Add(this.wsRelayTextBox);
            this.groupBox1.Controls.Add(this.label9);
            this.groupBox1.Location = new System.Drawing.Point(6, 285);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(350, 83);
            this.groupBox1.TabIndex = 2;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Secure Connector Authorization";
            // 
            // exportWsRelayCodeButton
            // 
            this.exportWsRelayCodeButton.Location = new System.Drawing.Point(77, 49);
            this.exportWsRelayCodeButton.Name = "exportWsRelayCodeButton";
            this.exportWsRelayCodeButton.Size = new System.Drawing.Size(75, 23);
            this.exportWsRelayCodeButton.TabIndex = 5;
            this.exportWsRelayCodeButton.Text = "Export";
            this.toolTip.SetToolTip(this.exportWsRelayCodeButton, "Generate a registry export file that can be installed on Secure Connector computers to authorize them.");
            this.exportWsRelayCodeButton.UseVisualStyleBackColor = true;
            this.exportWsRelayCodeButton.Click += new System.EventHandler(this.exportWsRelayCodeButton_Click);
            // 
            // wsRelayTextBox
            // 
            this.wsRelayTextBox.BackColor = System.Drawing.SystemColors.ControlLight;
            this.wsRelayTextBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.wsRelayTextBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.wsRelayTextBox.Location = new System.Drawing.Point(77, 22);
            this.wsRelayTextBox.Margin = new System.Windows.Forms.Padding(3, 6, 3, 3);
            this.wsRelayTextBox.Name = "wsRelayTextBox";
            this.wsRelayTextBox.ReadOnly = true;
            this.wsRelayTextBox.Size = new System.Drawing.Size(266, 21);
            this.wsRelayTextBox.TabIndex = 4;
            // 
            // label9
            // 
            this.label9.AutoSize = true;
            this.label9.Location = new System.Drawing.Point(6, 26);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(65, 13);
            this.label9.TabIndex = 3;
            this.label9.Text = "Relay Code:";
            // 
            // remotingGroupBox
            // 
            this.remotingGroupBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.remotingGroupBox.Controls.Add(this.label7);
            this.remotingGroupBox.Controls.Add(this.label8);
            this.remotingGroupBox.Controls.Add(this.label6);
            this.remotingGroupBox.Controls.Add(this.label2);
            this.remotingGroupBox.Controls.Add(this.remotingPortTextBox);
            this.remotingGroupBox.Location = new System.Drawing.Point(6, 143);
            this.remotingGroupBox.Margin = new System.Windows.Forms.Padding(6, 3, 6, 6);
            this.remotingGroupBox.Name = "remotingGroupBox";
            this.remotingGroupBox.Size = new System.Drawing.Size(350, 133);
            this.remotingGroupBox.TabIndex = 1;
            this.remotingGroupBox.TabStop = false;
            this.remotingGroupBox.Text = "Remoting Settings";
            // 
            // label7
            // 
            this.label7.Location = new System.Drawing.Point(63, 78);
            this.label7.Margin = new System.Windows.Forms.Padding(3, 6, 3, 0);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(260, 39);
            this.label7.TabIndex = 4;
            this.label7.Text = "Only change this value if the port conflicts with another service, make certain to configure your consoles to use the same port.";
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label8.Location = new System.Drawing.Point(22, 78);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(38, 13);
            this.label8.TabIndex = 3;
            this.label8.Text = "Note:";
            // 
            // label6
            // 
            this.label6.Location = new System.Drawing.Point(6, 19);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(337, 26);
            this.label6.TabIndex = 0;
            this.label6.Text = "The remoting port is used for communicaton with the telveNia\r\nManager Console. TCP port 11132 is the default value.";
            // 
            // remotingPortTextBox
            // 
            this.remotingPortTextBox.InvalidChars = ((System.Collections.Generic.List<char>)(resources.GetObject("remotingPortTextBox.InvalidChars")));
            this.remotingPortTextBox.InvalidKeys = ((System.Collections.Generic.List<System.Windows.Forms.Keys>)(resources.GetObject("remotingPortTextBox.InvalidKeys")));
            this.remotingPortTextBox.Location = new System.Drawing.Point(66, 51);
            this.remotingPortTextBox.Margin = new System.Windows.Forms.Padding(3, 6, 3, 3);
            this.remotingPortTextBox.Name = "remotingPortTextBox";
            this.remotingPortTextBox.Size = new System.Drawing.Size(100, 20);
            this.remotingPortTextBox.TabIndex = 2;
            this.toolTip.SetToolTip(this.remotingPortTextBox, "Specify the TCP port to use for console communication. (Default: 11132)");
            // 
            // netAdapterGroupBox
            // 
            this.netAdapterGroupBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.netAdapterGroupBox.Controls.Add(this.label5);
            this.netAdapterGroupBox.Controls.Add(this.label4);
            this.netAdapterGroupBox.Controls.Add(this.label3);
            this.netAdapterGroupBox.Controls.Add(this.label1);
            this.netAdapterGroupBox.Controls.Add(this.adapterComboBox);
            this.netAdapterGroupBox.Location = new System.Drawing.Point(6, 6);
            this.netAdapterGroupBox.Margin = new System.Windows.Forms.Padding(6, 6, 6, 3);
            this.netAdapterGroupBox.Name = "netAdapterGroupBox";
            this.netAdapterGroupBox.Size = new System.Drawing.Size(350, 131);
            this.netAdapterGroupBox.TabIndex = 0;
            this.netAdapterGroupBox.TabStop = false;
            this.netAdapterGroupBox.Text = "Network Adapter";
            // 
            // label5
            // 
            this.label5.Location = new System.Drawing.Point(64, 80);
            this.label5.Margin = new System.Windows.Forms.Padding(3, 6, 3, 0);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(260, 39);
            this.label5.TabIndex = 4;
            this.label5.Text = "If this computer has Windows Firewall enabled, make certain to add \"MgrService.exe\" to the exclusions.";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label4.Location = new System.Drawing.Point(23, 80);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(38, 13);
            this.label4.TabIndex = 3;
            this.label4.Text = "Note:";
            // 
            // label3
            // 
            this.label3.Location = new System.Drawing.Point(6, 18);
            this.label3.Margin = new System.Windows.Forms.Padding(3, 6, 3, 0);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(337, 26);
            this.label3.TabIndex = 0;
            this.label3.Text = "Select the appropriate adapter to use for all manager service network communication.";
            // 
            // tabDiscovery
            // 
            this.tabDiscovery.Controls.Add(this.discoveryOptionsGroupBox);
            this.tabDiscovery.Controls.Add(this.autoDiscoveryGroupBox);
            this.tabDiscovery.Location = new System.Drawing.Point(4, 22);
            this.tabDiscovery.Name = "tabDiscovery";
            this.tabDiscovery.Padding = new System.Windows.Forms.Padding(3);
            this.tabDiscovery.Size = new System.Drawing.Size(362, 377);
            this.tabDiscovery.TabIndex = 1;
            this.tabDiscovery.Text = "Discovery";
            this.tabDiscovery.UseVisualStyleBackColor = true;
            // 
            // discoveryOptionsGroupBox
            // 
            this.discoveryOptionsGroupBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.discoveryOptionsGroupBox.Controls.Add(this.multicastGroupBox);
            this.discoveryOptionsGroupBox.Controls.Add(this.timeoutSecondsLabel);
            this.discoveryOptionsGroupBox.Controls.Add(this.discoveryTimeoutLabel);
            this.discoveryOptionsGroupBox.Controls.Add(this.dscvTimeoutNumericUpDown);
            this.discoveryOptionsGroupBox.Controls.Add(this.broadcastCheckBox);
            this.discoveryOptionsGroupBox.Location = new System.Drawing.Point(6, 7);
            this.discoveryOptionsGroupBox.Margin = new System.Windows.Forms.Padding(6, 3, 6, 6);
            this.discoveryOptionsGroupBox.Name = "discoveryOptionsGroupBox";
            this.discoveryOptionsGroupBox.Size = new System.Drawing.Size(350, 183);
            this.discoveryOptionsGroupBox.TabIndex = 1;
            this.discoveryOptionsGroupBox.TabStop = false;
            this.discoveryOptionsGroupBox.Text = "Discovery Options";
            // 
            // multicastGroupBox
            // 
            this.multicastGroupBox.Controls.Add(this.icmpCheckBox);
            this.multicastGroupBox.Controls.Add(this.cmTcpCheckBox);
            this.multicastGroupBox.Controls.Add(this.pingMillisecondsLabel);
            this.multicastGroupBox.Controls.Add(this.icmpTimeoutNumericUpDown);
            this.multicastGroupBox.Controls.Add(this.pingTimeoutLabel);
            this.multicastGroupBox.Location = new System.Drawing.Point(16, 75);
            this.multicastGroupBox.Name = "multicastGroupBox";
            this.multicastGroupBox.Size = new System.Drawing.Size(318, 100);
            this.multicastGroupBox.TabIndex = 7;
            this.multicastGroupBox.TabStop = false;
            this.multicastGroupBox.Text = "Multicast";
            // 
            // icmpCheckBox
            // 
            this.icmpCheckBox.AutoSize = true;
            this.icmpCheckBox.Location = new System.Drawing.Point(16, 20);
            this.icmpCheckBox.Name = "icmpCheckBox";
            this.icmpCheckBox.Size = new System.Drawing.Size(119, 17);
            this.icmpCheckBox.TabIndex = 2;
            this.icmpCheckBox.Text = "Use Ping Discovery";
            this.toolTip.SetToolTip(this.icmpCheckBox, "If enabled, IP addresses are pinged before attempting to discover thin clients.\r\nClients are then considered offline if they can not be pinged. This option optimizes\r\nthin client discovery times.");
            this.icmpCheckBox.UseVisualStyleBackColor = true;
            // 
            // cmTcpCheckBox
            // 
            this.cmTcpCheckBox.AutoSize = true;
            this.cmTcpCheckBox.Location = new System.Drawing.Point(16, 73);
            this.cmTcpCheckBox.Name = "cmTcpCheckBox";
            this.cmTcpCheckBox.Size = new System.Drawing.Size(232, 17);
            this.cmTcpCheckBox.TabIndex = 6;
            this.cmTcpCheckBox.Text = "Use TCP Discovery (Linux and WinCE only)";
            this.toolTip.SetToolTip(this.cmTcpCheckBox, "Enable/disable using TCP connectivity to discover Linux and WinCE thin clients.");
            this.cmTcpCheckBox.UseVisualStyleBackColor = true;
            // 
            // pingMillisecondsLabel
            // 
            this.pingMillisecondsLabel.AutoSize = true;
            this.pingMillisecondsLabel.Location = new System.Drawing.Point(213, 47);
            this.pingMillisecondsLabel.Name = "pingMillisecondsLabel";
            this.pingMillisecondsLabel.Size = new System.Drawing.Size(63, 13);
            this.pingMillisecondsLabel.TabIndex = 5;
            this.pingMillisecondsLabel.Text = "milliseconds";
            // 
            // icmpTimeoutNumericUpDown
            // 
            this.icmpTimeoutNumericUpDown.Location = new System.Drawing.Point(107, 45);
            this.icmpTimeoutNumericUpDown.Maximum = new decimal(new int[] {
            3600,
            0,
            0,
            0});
            this.icmpTimeoutNumericUpDown.Minimum = new decimal(new int[] {
            250,
            0,
            0,
            0});
            this.icmpTimeoutNumericUpDown.Name = "icmpTimeoutNumericUpDown";
            this.icmpTimeoutNumericUpDown.Size = new System.Drawing.Size(100, 20);
            this.icmpTimeoutNumericUpDown.TabIndex = 4;
            this.toolTip.SetToolTip(this.icmpTimeoutNumericUpDown, resources.GetString("icmpTimeoutNumericUpDown.ToolTip"));
            this.icmpTimeoutNumericUpDown.Value = new decimal(new int[] {
            250,
            0,
            0,
            0});
            // 
            // pingTimeoutLabel
            // 
            this.pingTimeoutLabel.AutoSize = true;
            this.pingTimeoutLabel.Location = new System.Drawing.Point(33, 47);
            this.pingTimeoutLabel.Name = "pingTimeoutLabel";
            this.pingTimeoutLabel.Size = new System.Drawing.Size(68, 13);
            this.pingTimeoutLabel.TabIndex = 3;
            this.pingTimeoutLabel.Text = "Ping timeout:";
            // 
            // timeoutSecondsLabel
            // 
            this.timeoutSecondsLabel.AutoSize = true;
            this.timeoutSecondsLabel.Location = new System.Drawing.Point(223, 23);
            this.timeoutSecondsLabel.Name = "timeoutSecondsLabel";
            this.timeoutSecondsLabel.Size = new System.Drawing.Size(47, 13);
            this.timeoutSecondsLabel.TabIndex = 6;
            this.timeoutSecondsLabel.Text = "seconds";
            // 
            // discoveryTimeoutLabel
            // 
            this.discoveryTimeoutLabel.AutoSize = true;
            this.discoveryTimeoutLabel.Location = new System.Drawing.Point(13, 23);
            this.discoveryTimeoutLabel.Name = "discoveryTimeoutLabel";
            this.discoveryTimeoutLabel.Size = new System.Drawing.Size(98, 13);
            this.discoveryTimeoutLabel.TabIndex = 4;
            this.discoveryTimeoutLabel.Text = "Discovery Timeout:";
            // 
            // dscvTimeoutNumericUpDown
            // 
            this.dscvTimeoutNumericUpDown.Location = new System.Drawing.Point(117, 21);
            this.dscvTimeoutNumericUpDown.Maximum = new decimal(new int[] {
            3600,
            0,
            0,
            0});
            this.dscvTimeoutNumericUpDown.Minimum = new decimal(new int[] {
            5,
            0,
            0,
            0});
            this.dscvTimeoutNumericUpDown.Name = "dscvTimeoutNumericUpDown";
            this.dscvTimeoutNumericUpDown.Size = new System.Drawing.Size(100, 20);
            this.dscvTimeoutNumericUpDown.TabIndex = 5;
            this.toolTip.SetToolTip(this.dscvTimeoutNumericUpDown, "Specify the timeout period before a client is considered offline. (Default: 15 sec)");
            this.dscvTimeoutNumericUpDown.Value = new decimal(new int[] {
            15,
            0,
            0,
            0});
            // 
            // broadcastCheckBox
            // 
            this.broadcastCheckBox.AutoSize = true;
            this.broadcastCheckBox.Location = new System.Drawing.Point(16, 49);
            this.broadcastCheckBox.Name = "broadcastCheckBox";
            this.broadcastCheckBox.Size = new System.Drawing.Size(146, 17);
            this.broadcastCheckBox.TabIndex = 0;
            this.broadcastCheckBox.Text = "Use Broadcast Discovery";
            this.toolTip.SetToolTip(this.broadcastCheckBox, "Enable/disable broadcasting UDP packet to discover thin clients.");
            this.broadcastCheckBox.UseVisualStyleBackColor = true;
            // 
            // autoDiscoveryGroupBox
            // 
            this.autoDiscoveryGroupBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.autoDiscoveryGroupBox.Controls.Add(this.intervalSecondsLabel);
            this.autoDiscoveryGroupBox.Controls.Add(this.autoDiscoveryCheckBox);
            this.autoDiscoveryGroupBox.Controls.Add(this.discoveryIntervalLabel);
            this.autoDiscoveryGroupBox.Controls.Add(this.dscvIntervalNumericUpDown);
            this.autoDiscoveryGroupBox.Location = new System.Drawing.Point(6, 200);
            this.autoDiscoveryGroupBox.Margin = new System.Windows.Forms.Padding(6, 6, 6, 3);
            this.autoDiscoveryGroupBox.Name = "autoDiscoveryGroupBox";
            this.autoDiscoveryGroupBox.Size = new System.Drawing.Size(350, 81);
            this.autoDiscoveryGroupBox.TabIndex = 0;
            this.autoDiscoveryGroupBox.TabStop = false;
            this.autoDiscoveryGroupBox.Text = "Automatic Discovery";
            this.toolTip.SetToolTip(this.autoDiscoveryGroupBox, "Check to ");
            // 
            // intervalSecondsLabel
            // 
            this.intervalSecondsLabel.AutoSize = true;
            this.intervalSecondsLabel.Location = new System.Drawing.Point(253, 52);
            this.intervalSecondsLabel.Name = "intervalSecondsLabel";
            this.intervalSecondsLabel.Size = new System.Drawing.Size(47, 13);
            this.intervalSecondsLabel.TabIndex = 3;
            this.intervalSecondsLabel.Text = "seconds";
            // 
            // autoDiscoveryCheckBox
            // 
            this.autoDiscoveryCheckBox.AutoSize = true;
            this.autoDiscoveryCheckBox.Location = new System.Drawing.Point(16, 22);
            this.autoDiscoveryCheckBox.Name = "autoDiscoveryCheckBox";
            this.autoDiscoveryCheckBox.Size = new System.Drawing.Size(156, 17);
            this.autoDiscoveryCheckBox.TabIndex = 0;
            this.autoDiscoveryCheckBox.Text = "Enable automatic discovery";
            this.toolTip.SetToolTip(this.autoDiscoveryCheckBox, "Enable/disable performing automatic discovery of thin clients.  (Enabled by default)");
            this.autoDiscoveryCheckBox.UseVisualStyleBackColor = true;
            this.autoDiscoveryCheckBox.CheckedChanged += new System.EventHandler(this.autoDiscoveryCheckBox_CheckedChanged);
            // 
            // discoveryIntervalLabel
            // 
            this.discoveryIntervalLabel.AutoSize = true;
            this.discoveryIntervalLabel.Location = new System.Drawing.Point(45, 52);
            this.discoveryIntervalLabel.Name = "discoveryIntervalLabel";
            this.discoveryIntervalLabel.Size = new System.Drawing.Size(95, 13);
            this.discoveryIntervalLabel.TabIndex = 1;
            this.discoveryIntervalLabel.Text = "Discovery Interval:";
            // 
            // dscvIntervalNumericUpDown
            // 
            this.dscvIntervalNumericUpDown.Location = new System.Drawing.Point(147, 50);
            this.dscvIntervalNumericUpDown.Maximum = new decimal(new int[] {
            86400,
            0,
            0,
            0});
            this.dscvIntervalNumericUpDown.Minimum = new decimal(new int[] {
            15,
            0,
            0,
            0});
            this.dscvIntervalNumericUpDown.Name = "dscvIntervalNumericUpDown";
            this.dscvIntervalNumericUpDown.Size = new System.Drawing.Size(100, 20);
            this.dscvIntervalNumericUpDown.TabIndex = 2;
            this.toolTip.SetToolTip(this.dscvIntervalNumericUpDown, "Specify the interval in seconds between discovery jobs. (Default: 30 sec)");
            this.dscvIntervalNumericUpDown.Value = new decimal(new int[] {
            60,
            0,
            0,
            0});
            // 
            // tabAdvanced
            // 
            this.tabAdvanced.Controls.Add(this.wolGroupBox);
            this.tabAdvanced.Controls.Add(this.loggingGroupBox);
            this.tabAdvanced.Controls.Add(this.winClientGroupBox);
            this.tabAdvanced.Controls.Add(this.bootServerGroupBox);
            this.tabAdvanced.Location = new System.Drawing.Point(4, 22);
            this.tabAdvanced.Name = "tabAdvanced";
            this.tabAdvanced.Size = new System.Drawing.Size(362, 377);
            this.tabAdvanced.TabIndex = 2;
            this.tabAdvanced.Text = "Advanced";
            this.tabAdvanced.UseVisualStyleBackColor = true;
            // 
            // wolGroupBox
            // 
            this.wolGroupBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.wolGroupBox.Controls.Add(this.wolDefaultLabel);
            this.wolGroupBox.Controls.Add(this.wolPortNumericUpDown);
            this.wolGroupBox.Controls.Add(this.wolPortLabel);
            this.wolGroupBox.Location = new System.Drawing.Point(6, 66);
            this.wolGroupBox.Margin = new System.Windows.Forms.Padding(6, 6, 6, 3);
            this.wolGroupBox.Name = "wolGroupBox";
            this.wolGroupBox.Size = new System.Drawing.Size(350, 50);
            this.wolGroupBox.TabIndex = 3;
            this.wolGroupBox.TabStop = false;
            this.wolGroupBox.Text = "Wake-On-LAN";
            // 
            // wolDefaultLabel
            // 
            this.wolDefaultLabel.AutoSize = true;
            this.wolDefaultLabel.Location = new System.Drawing.Point(118, 21);
            this.wolDefaultLabel.Name = "wolDefaultLabel";
            this.wolDefaultLabel.Size = new System.Drawing.Size(59, 13);
            this.wolDefaultLabel.TabIndex = 4;
            this.wolDefaultLabel.Text = "(Default: 9)";
            // 
            // wolPortNumericUpDown
            // 
            this.wolPortNumericUpDown.Location = new System.Drawing.Point(52, 19);
            this.wolPortNumericUpDown.Margin = new System.Windows.Forms.Padding(3, 3, 3, 8);
            this.wolPortNumericUpDown.Maximum = new decimal(new int[] {
            65535,
            0,
            0,
            0});
            this.wolPortNumericUpDown.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.wolPortNumericUpDown.Name = "wolPortNumericUpDown";
            this.wolPortNumericUpDown.Size = new System.Drawing.Size(60, 20);
            this.wolPortNumericUpDown.TabIndex = 1;
            this.toolTip.SetToolTip(this.wolPortNumericUpDown, "Timeout period for remote management calls to Windows thin clients.\r\nIncrease this value if certain tasks are failing due to high latency.\r\nDefault: 45 seconds");
            this.wolPortNumericUpDown.Value = new decimal(new int[] {
            9,
            0,
            0,
            0});
            // 
            // wolPortLabel
            // 
            this.wolPortLabel.AutoSize = true;
            this.wolPortLabel.Location = new System.Drawing.Point(17, 21);
            this.wolPortLabel.Name = "wolPortLabel";
            this.wolPortLabel.Size = new System.Drawing.Size(29, 13);
            this.wolPortLabel.TabIndex = 0;
            this.wolPortLabel.Text = "Port:";
            // 
            // loggingGroupBox
            // 
            this.loggingGroupBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.loggingGroupBox.Controls.Add(this.loggingLevelLabel);
            this.loggingGroupBox.Controls.Add(this.loggingLevelComboBox);
            this.loggingGroupBox.Location = new System.Drawing.Point(6, 363);
            this.loggingGroupBox.Margin = new System.Windows.Forms.Padding(6, 3, 6, 6);
            this.loggingGroupBox.Name = "loggingGroupBox";
            this.loggingGroupBox.Size = new System.Drawing.Size(350, 51);
            this.loggingGroupBox.TabIndex = 2;
            this.loggingGroupBox.TabStop = false;
            this.loggingGroupBox.Text = "Logging";
            // 
            // loggingLevelLabel
            // 
            this.loggingLevelLabel.AutoSize = true;
            this.loggingLevelLabel.Location = new System.Drawing.Point(13, 22);
            this.loggingLevelLabel.Name = "loggingLevelLabel";
            this.loggingLevelLabel.Size = new System.Drawing.Size(77, 13);
            this.loggingLevelLabel.TabIndex = 0;
            this.loggingLevelLabel.Text = "Logging Level:";
            // 
            // loggingLevelComboBox
            // 
            this.loggingLevelComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.loggingLevelComboBox.FormattingEnabled = true;
            this.loggingLevelComboBox.Items.AddRange(new object[] {
            "Error",
            "Warning",
            "Info",
            "Debug"});
            this.loggingLevelComboBox.Location = new System.Drawing.Point(96, 19);
            this.loggingLevelComboBox.Margin = new System.Windows.Forms.Padding(3, 3, 3, 8);
            this.loggingLevelComboBox.Name = "loggingLevelComboBox";
            this.loggingLevelComboBox.Size = new System.Drawing.Size(140, 21);
            this.loggingLevelComboBox.TabIndex = 1;
            this.toolTip.SetToolTip(this.loggingLevelComboBox, "Specify the logging verbosity level.  Messages are filtered based on criticality.\r\nDefault: Warning");
            // 
            // winClientGroupBox
            // 
            this.winClientGroupBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.winClientGroupBox.Controls.Add(this.rpcSecondsLabel);
            this.winClientGroupBox.Controls.Add(this.rpcTimeoutNumericUpDown);
            this.winClientGroupBox.Controls.Add(this.rpcTimeoutLabel);
            this.winClientGroupBox.Location = new System.Drawing.Point(6, 7);
            this.winClientGroupBox.Margin = new System.Windows.Forms.Padding(6, 6, 6, 3);
            this.winClientGroupBox.Name = "winClientGroupBox";
            this.winClientGroupBox.Size = new System.Drawing.Size(350, 50);
            this.winClientGroupBox.TabIndex = 0;
            this.winClientGroupBox.TabStop = false;
            this.winClientGroupBox.Text = "Windows Client Connectivity";
            // 
            // rpcSecondsLabel
            // 
            this.rpcSecondsLabel.AutoSize = true;
            this.rpcSecondsLabel.Location = new System.Drawing.Point(162, 21);
            this.rpcSecondsLabel.Name = "rpcSecondsLabel";
            this.rpcSecondsLabel.Size = new System.Drawing.Size(47, 13);
            this.rpcSecondsLabel.TabIndex = 4;
            this.rpcSecondsLabel.Text = "seconds";
            // 
            // rpcTimeoutNumericUpDown
            // 
            this.rpcTimeoutNumericUpDown.Location = new System.Drawing.Point(96, 19);
            this.rpcTimeoutNumericUpDown.Margin = new System.Windows.Forms.Padding(3, 3, 3, 8);
            this.rpcTimeoutNumericUpDown.Maximum = new decimal(new int[] {
            300,
            0,
            0,
            0});
            this.rpcTimeoutNumericUpDown.Minimum = new decimal(new int[] {
            30,
            0,
            0,
            0});
            this.rpcTimeoutNumericUpDown.Name = "rpcTimeoutNumericUpDown";
            this.rpcTimeoutNumericUpDown.Size = new System.Drawing.Size(60, 20);
            this.rpcTimeoutNumericUpDown.TabIndex = 1;
            this.toolTip.SetToolTip(this.rpcTimeoutNumericUpDown, "Timeout period for remote management calls to Windows thin clients.\r\nIncrease this value if certain tasks are failing due to high latency.\r\nDefault: 45 seconds");
            this.rpcTimeoutNumericUpDown.Value = new decimal(new int[] {
            30,
            0,
            0,
            0});
            // 
            // rpcTimeoutLabel
            // 
            this.rpcTimeoutLabel.AutoSize = true;
            this.rpcTimeoutLabel.Location = new System.Drawing.Point(17, 21);
            this.rpcTimeoutLabel.Name = "rpcTimeoutLabel";
            this.rpcTimeoutLabel.Size = new System.Drawing.Size(73, 13);
            this.rpcTimeoutLabel.TabIndex = 0;
            this.rpcTimeoutLabel.Text = "RPC Timeout:";
            // 
            // bootServerGroupBox
            // 
            this.bootServerGroupBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.bootServerGroupBox.Controls.Add(this.mtuDefaultLabel);
            this.bootServerGroupBox.Controls.Add(this.tftpMtuLabel);
            this.bootServerGroupBox.Controls.Add(this.tftpMtuTextBox);
            this.bootServerGroupBox.Controls.Add(this.tftpAllowOverwriteCheckBox);
            this.bootServerGroupBox.Controls.Add(this.tftpAllowWriteCheckBox);
            this.bootServerGroupBox.Controls.Add(this.tftpHostLabel);
            this.bootServerGroupBox.Controls.Add(this.tftpHostTextBox);
            this.bootServerGroupBox.Controls.Add(this.tftpSecondsLabel);
            this.bootServerGroupBox.Controls.Add(this.tftpRootBrowseButton);
            this.bootServerGroupBox.Controls.Add(this.tftpRootTextBox);
            this.bootServerGroupBox.Controls.Add(this.tftpRootLabel);
            this.bootServerGroupBox.Controls.Add(this.tftpTimeoutLabel);
            this.bootServerGroupBox.Controls.Add(this.tftpTimeoutNumericUpDown);
            this.bootServerGroupBox.Controls.Add(this.enableTftpCheckBox);
            this.bootServerGroupBox.Controls.Add(this.enableBootServerCheckBox);
            this.bootServerGroupBox.Location = new System.Drawing.Point(6, 122);
            this.bootServerGroupBox.Margin = new System.Windows.Forms.Padding(6, 3, 6, 3);
            this.bootServerGroupBox.Name = "bootServerGroupBox";
            this.bootServerGroupBox.Size = new System.Drawing.Size(350, 235);
            this.bootServerGroupBox.TabIndex = 1;
            this.bootServerGroupBox.TabStop = false;
            this.bootServerGroupBox.Text = "Boot Server";
            // 
            // mtuDefaultLabel
            // 
            this.mtuDefaultLabel.AutoSize = true;
            this.mtuDefaultLabel.Location = new System.Drawing.Point(183, 157);
            this.mtuDefaultLabel.Name = "mtuDefaultLabel";
            this.mtuDefaultLabel.Size = new System.Drawing.Size(157, 13);
            this.mtuDefaultLabel.TabIndex = 14;
            this.mtuDefaultLabel.Text = "(Leave blank for system default)";
            // 
            // tftpMtuLabel
            // 
            this.tftpMtuLabel.AutoSize = true;
            this.tftpMtuLabel.Location = new System.Drawing.Point(51, 157);
            this.tftpMtuLabel.Name = "tftpMtuLabel";
            this.tftpMtuLabel.Size = new System.Drawing.Size(34, 13);
            this.tftpMtuLabel.TabIndex = 13;
            this.tftpMtuLabel.Text = "MTU:";
            // 
            // tftpMtuTextBox
            // 
            this.tftpMtuTextBox.InvalidChars = ((System.Collections.Generic.List<char>)(resources.GetObject("tftpMtuTextBox.InvalidChars")));
            this.tftpMtuTextBox.InvalidKeys = ((System.Collections.Generic.List<System.Windows.Forms.Keys>)(resources.GetObject("tftpMtuTextBox.InvalidKeys")));
            this.tftpMtuTextBox.Location = new System.Drawing.Point(115, 154);
            this.tftpMtuTextBox.Name = "tftpMtuTextBox";
            this.tftpMtuTextBox.Size = new System.Drawing.Size(62, 20);
            this.tftpMtuTextBox.TabIndex = 12;
            this.toolTip.SetToolTip(this.tftpMtuTextBox, resources.GetString("tftpMtuTextBox.ToolTip"));
            // 
            // tftpAllowOverwriteCheckBox
            // 
            this.tftpAllowOverwriteCheckBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.tftpAllowOverwriteCheckBox.AutoSize = true;
            this.tftpAllowOverwriteCheckBox.Location = new System.Drawing.Point(72, 204);
            this.tftpAllowOverwriteCheckBox.Name = "tftpAllowOverwriteCheckBox";
            this.tftpAllowOverwriteCheckBox.Size = new System.Drawing.Size(164, 17);
            this.tftpAllowOverwriteCheckBox.TabIndex = 11;
            this.tftpAllowOverwriteCheckBox.Text = "Allow overwriting existing files";
            this.toolTip.SetToolTip(this.tftpAllowOverwriteCheckBox, "Enable/disable overwriting files of the same name when uploading.\r\nDefault: Disabled");
            this.tftpAllowOverwriteCheckBox.UseVisualStyleBackColor = true;
            // 
            // tftpAllowWriteCheckBox
            // 
            this.tftpAllowWriteCheckBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.tftpAllowWriteCheckBox.AutoSize = true;
            this.tftpAllowWriteCheckBox.Location = new System.Drawing.Point(54, 181);
            this.tftpAllowWriteCheckBox.Name = "tftpAllowWriteCheckBox";
            this.tftpAllowWriteCheckBox.Size = new System.Drawing.Size(102, 17);
            this.tftpAllowWriteCheckBox.TabIndex = 10;
            this.tftpAllowWriteCheckBox.Text = "Allow file upload";
            this.toolTip.SetToolTip(this.tftpAllowWriteCheckBox, "Enable/disable uploading files to the TFTP server.\r\nDefault: Disabled");
            this.tftpAllowWriteCheckBox.UseVisualStyleBackColor = true;
            this.tftpAllowWriteCheckBox.CheckedChanged += new System.EventHandler(this.tftpAllowWriteCheckBox_CheckedChanged);
            // 
            // tftpHostLabel
            // 
            this.tftpHostLabel.AutoSize = true;
            this.tftpHostLabel.Location = new System.Drawing.Point(32, 45);
            this.tftpHostLabel.Name = "tftpHostLabel";
            this.tftpHostLabel.Size = new System.Drawing.Size(62, 13);
            this.tftpHostLabel.TabIndex = 9;
            this.tftpHostLabel.Text = "TFTP Host:";
            // 
            // tftpHostTextBox
            // 
            this.tftpHostTextBox.Location = new System.Drawing.Point(96, 42);
            this.tftpHostTextBox.Name = "tftpHostTextBox";
            this.tftpHostTextBox.Size = new System.Drawing.Size(216, 20);
            this.tftpHostTextBox.TabIndex = 8;
            this.toolTip.SetToolTip(this.tftpHostTextBox, "TFTP server address:\r\nSpecify localhost if the integrated TFTP server is to be used\r\nor the IP address of an existing TFTP server to use.\r\nDefault: localhost");
            // 
            // tftpSecondsLabel
            // 
            this.tftpSecondsLabel.AutoSize = true;
            this.tftpSecondsLabel.Location = new System.Drawing.Point(181, 125);
            this.tftpSecondsLabel.Name = "tftpSecondsLabel";
            this.tftpSecondsLabel.Size = new System.Drawing.Size(47, 13);
            this.tftpSecondsLabel.TabIndex = 7;
            this.tftpSecondsLabel.Text = "seconds";
            // 
            // tftpRootBrowseButton
            // 
            this.tftpRootBrowseButton.AutoSize = true;
            this.tftpRootBrowseButton.Location = new System.Drawing.Point(318, 95);
            this.tftpRootBrowseButton.Name = "tftpRootBrowseButton";
            this.tftpRootBrowseButton.Size = new System.Drawing.Size(26, 23);
            this.tftpRootBrowseButton.TabIndex = 4;
            this.tftpRootBrowseButton.Text = "...";
            this.tftpRootBrowseButton.UseVisualStyleBackColor = true;
            this.tftpRootBrowseButton.Click += new System.EventHandler(this.tftpRootBrowseButton_Click);
            // 
            // tftpRootTextBox
            // 
            this.tftpRootTextBox.Location = new System.Drawing.Point(115, 97);
            this.tftpRootTextBox.Name = "tftpRootTextBox";
            this.tftpRootTextBox.Size = new System.Drawing.Size(197, 20);
            this.tftpRootTextBox.TabIndex = 3;
            this.toolTip.SetToolTip(this.tftpRootTextBox, "The local file path where TFTP files are stored.");
            // 
            // tftpRootLabel
            // 
            this.tftpRootLabel.AutoSize = true;
            this.tftpRootLabel.Location = new System.Drawing.Point(51, 100);
            this.tftpRootLabel.Name = "tftpRootLabel";
            this.tftpRootLabel.Size = new System.Drawing.Size(58, 13);
            this.tftpRootLabel.TabIndex = 2;
            this.tftpRootLabel.Text = "Root Path:";
            // 
            // tftpTimeoutLabel
            // 
            this.tftpTimeoutLabel.AutoSize = true;
            this.tftpTimeoutLabel.Location = new System.Drawing.Point(51, 125);
            this.tftpTimeoutLabel.Name = "tftpTimeoutLabel";
            this.tftpTimeoutLabel.Size = new System.Drawing.Size(48, 13);
            this.tftpTimeoutLabel.TabIndex = 5;
            this.tftpTimeoutLabel.Text = "Timeout:";
            // 
            // tftpTimeoutNumericUpDown
            // 
            this.tftpTimeoutNumericUpDown.Location = new System.Drawing.Point(115, 123);
            this.tftpTimeoutNumericUpDown.Margin = new System.Windows.Forms.Padding(3, 3, 3, 8);
            this.tftpTimeoutNumericUpDown.Maximum = new decimal(new int[] {
            60,
            0,
            0,
            0});
            this.tftpTimeoutNumericUpDown.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.tftpTimeoutNumericUpDown.Name = "tftpTimeoutNumericUpDown";
            this.tftpTimeoutNumericUpDown.Size = new System.Drawing.Size(60, 20);
            this.tftpTimeoutNumericUpDown.TabIndex = 6;
            this.toolTip.SetToolTip(this.tftpTimeoutNumericUpDown, "Timeout period before TFTP transfers are cancelled if no acknowledgement is received from the client.\r\nDefault: 5 seconds");
            this.tftpTimeoutNumericUpDown.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            // 
            // enableTftpCheckBox
            // 
            this.enableTftpCheckBox.AutoSize = true;
            this.enableTftpCheckBox.Location = new System.Drawing.Point(35, 74);
            this.enableTftpCheckBox.Name = "enableTftpCheckBox";
            this.enableTftpCheckBox.Size = new System.Drawing.Size(123, 17);
            this.enableTftpCheckBox.TabIndex = 1;
            this.enableTftpCheckBox.Text = "Enable TFTP Server";
            this.toolTip.SetToolTip(this.enableTftpCheckBox, "Enable/disable integrated TFTP server.\r\nDefault: Enabled");
            this.enableTftpCheckBox.UseVisualStyleBackColor = true;
            this.enableTftpCheckBox.CheckedChanged += new System.EventHandler(this.enableTftpCheckBox_CheckedChanged);
            // 
            // enableBootServerCheckBox
            // 
            this.enableBootServerCheckBox.AutoSize = true;
            this.enableBootServerCheckBox.Location = new System.Drawing.Point(16, 19);
            this.enableBootServerCheckBox.Name = "enableBootServerCheckBox";
            this.enableBootServerCheckBox.Size = new System.Drawing.Size(118, 17);
            this.enableBootServerCheckBox.TabIndex = 0;
            this.enableBootServerCheckBox.Text = "Enable Boot Server";
            this.toolTip.SetToolTip(this.enableBootServerCheckBox, "Enable/disable integrated PXE boot server functionality.\r\nDefault: Enabled");
            this.enableBootServerCheckBox.UseVisualStyleBackColor = true;
            this.enableBootServerCheckBox.CheckedChanged += new System.EventHandler(this.enableBootServerCheckBox_CheckedChanged);
            // 
            // SettingDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.cancelButton;
            this.ClientSize = new System.Drawing.Size(384, 446);
            this.Controls.Add(this.tab);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.cancelButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximumSize = new System.Drawing.Size(400, 528);
            this.MinimumSize = new System.Drawing.Size(400, 480);
            this.Name = "SettingDialog";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "telveNia Manager Server Settings";
            this.TopMost = true;
            this.Load += new System.EventHandler(this.SettingDialog_Load);
            this.tab.ResumeLayout(false);
            this.tabGeneral.ResumeLayout(false);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.remotingGroupBox.ResumeLayout(false);
            this.remotingGroupBox.PerformLayout();
            this.netAdapterGroupBox.ResumeLayout(false);
            this.netAdapterGroupBox.PerformLayout();
            this.tabDiscovery.ResumeLayout(false);
            this.discoveryOptionsGroupBox.ResumeLayout(false);
            this.discoveryOptionsGroupBox.PerformLayout();
            this.multicastGroupBox.ResumeLayout(false);
            this.multicastGroupBox.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.icmpTimeoutNumericUpDown)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dscvTimeoutNumericUpDown)).EndInit();
            this.autoDiscoveryGroupBox.ResumeLayout(false);
            this.autoDiscoveryGroupBox.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dscvIntervalNumericUpDown)).EndInit();
            this.tabAdvanced.ResumeLayout(false);
            this.wolGroupBox.ResumeLayout(false);
            this.wolGroupBox.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.wolPortNumericUpDown)).EndInit();
            this.loggingGroupBox.ResumeLayout(false);
            this.loggingGroupBox.PerformLayout();
            this.winClientGroupBox.ResumeLayout(false);
            this.winClientGroupBox.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.rpcTimeoutNumericUpDown)).EndInit();
            this.bootServerGroupBox.ResumeLayout(false);
            this.bootServerGroupBox.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.tftpTimeoutNumericUpDown)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private FilteredTextBox remotingPortTextBox;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Button okButton;
        private System.Windows.Forms.Button cancelButton;
        private System.Windows.Forms.ComboBox adapterComboBox;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TabControl tab;
        private System.Windows.Forms.TabPage tabGeneral;
        private System.Windows.Forms.TabPage tabDiscovery;
        private System.Windows.Forms.CheckBox cmTcpCheckBox;
        private System.Windows.Forms.Label discoveryIntervalLabel;
        private System.Windows.Forms.Label discoveryTimeoutLabel;
        private System.Windows.Forms.NumericUpDown dscvIntervalNumericUpDown;
        private System.Windows.Forms.NumericUpDown dscvTimeoutNumericUpDown;
        private System.Windows.Forms.CheckBox broadcastCheckBox;
        private System.Windows.Forms.GroupBox discoveryOptionsGroupBox;
        private System.Windows.Forms.GroupBox autoDiscoveryGroupBox;
        private System.Windows.Forms.CheckBox autoDiscoveryCheckBox;
        private System.Windows.Forms.Label intervalSecondsLabel;
        private System.Windows.Forms.Label timeoutSecondsLabel;
        private System.Windows.Forms.GroupBox netAdapterGroupBox;
        private System.Windows.Forms.Label pingMillisecondsLabel;
        private System.Windows.Forms.Label pingTimeoutLabel;
        private System.Windows.Forms.NumericUpDown icmpTimeoutNumericUpDown;
        private System.Windows.Forms.CheckBox icmpCheckBox;
        private System.Windows.Forms.ToolTip toolTip;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.GroupBox remotingGroupBox;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.TabPage tabAdvanced;
        private System.Windows.Forms.GroupBox bootServerGroupBox;
        private System.Windows.Forms.GroupBox winClientGroupBox;
        private System.Windows.Forms.CheckBox enableBootServerCheckBox;
        private System.Windows.Forms.CheckBox enableTftpCheckBox;
        private System.Windows.Forms.GroupBox loggingGroupBox;
        private System.Windows.Forms.TextBox tftpRootTextBox;
        private System.Windows.Forms.Label tftpRootLabel;
        private System.Windows.Forms.Label tftpTimeoutLabel;
        private System.Windows.Forms.NumericUpDown tftpTimeoutNumericUpDown;
        private System.Windows.Forms.NumericUpDown rpcTimeoutNumericUpDown;
        private System.Windows.Forms.Label rpcTimeoutLabel;
        private System.Windows.Forms.Label loggingLevelLabel;
        private System.Windows.Forms.ComboBox loggingLevelComboBox;
        private System.Windows.Forms.Button tftpRootBrowseButton;
        private System.Windows.Forms.Label rpcSecondsLabel;
        private System.Windows.Forms.Label tftpSecondsLabel;
        private System.Windows.Forms.FolderBrowserDialog tftpFolderBrowserDialog;
        private System.Windows.Forms.Label tftpHostLabel;
        private System.Windows.Forms.TextBox tftpHostTextBox;
        private System.Windows.Forms.CheckBox tftpAllowWriteCheckBox;
        private System.Windows.Forms.CheckBox tftpAllowOverwriteCheckBox;
        private System.Windows.Forms.GroupBox wolGroupBox;
        private System.Windows.Forms.Label wolDefaultLabel;
        private System.Windows.Forms.NumericUpDown wolPortNumericUpDown;
        private System.Windows.Forms.Label wolPortLabel;
        private System.Windows.Forms.Label tftpMtuLabel;
        private FilteredTextBox tftpMtuTextBox;
        private System.Windows.Forms.Label mtuDefaultLabel;
        private System.Windows.Forms.GroupBox multicastGroupBox;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Button exportWsRelayCodeButton;
        private System.Windows.Forms.TextBox wsRelayTextBox;
        private System.Windows.Forms.Label label9;
    }
}
