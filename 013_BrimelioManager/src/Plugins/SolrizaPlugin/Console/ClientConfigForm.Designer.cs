namespace Brimelio.Manager.Plugins.SolrizaPlugin.Console {
    partial class ClientConfigForm {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            System.Windows.Forms.TreeNode treeNode1 = new System.Windows.Forms.TreeNode("Basic");
            System.Windows.Forms.TreeNode treeNode2 = new System.Windows.Forms.TreeNode("Advanced");
            System.Windows.Forms.TreeNode treeNode3 = new System.Windows.Forms.TreeNode("TCP/IP", new System.Windows.Forms.TreeNode[] {
            treeNode1,
            treeNode2});
            System.Windows.Forms.TreeNode treeNode4 = new System.Windows.Forms.TreeNode("Emulation Configuration");
            System.Windows.Forms.TreeNode treeNode5 = new System.Windows.Forms.TreeNode("Session Naming");
            System.Windows.Forms.TreeNode treeNode6 = new System.Windows.Forms.TreeNode("Client Policies");
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ClientConfigForm));
            this.configPanel = new System.Windows.Forms.Panel();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.configTreeView = new System.Windows.Forms.TreeView();
            this.okButton = new System.Windows.Forms.Button();
            this.applyButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            this.splitContainer = new System.Windows.Forms.SplitContainer();
            this.panelManager = new Brimelio.Controls.PanelManager();
            this.tcpipBasicPanel = new Brimelio.Controls.ManagedPanel();
            this.hostsGroupBox = new System.Windows.Forms.GroupBox();
            this.addButton = new System.Windows.Forms.Button();
            this.editButton = new System.Windows.Forms.Button();
            this.removeButton = new System.Windows.Forms.Button();
            this.hostListView = new System.Windows.Forms.ListView();
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader3 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader4 = new System.Windows.Forms.ColumnHeader();
            this.userIdGroupBox = new System.Windows.Forms.GroupBox();
            this.caseSensitiveCheckBox = new System.Windows.Forms.CheckBox();
            this.confirmPasswordLabel = new System.Windows.Forms.Label();
            this.confirmPasswordTextBox = new Brimelio.Controls.FilteredTextBox(this.components);
            this.passwordLabel = new System.Windows.Forms.Label();
            this.passwordTextBox = new Brimelio.Controls.FilteredTextBox(this.components);
            this.userIdTextBox = new System.Windows.Forms.TextBox();
            this.userIdLabel = new System.Windows.Forms.Label();
            this.tcpipAdvancedPanel = new Brimelio.Controls.ManagedPanel();
            this.keepAliveGroupBox = new System.Windows.Forms.GroupBox();
            this.kaSecndsLabel = new System.Windows.Forms.Label();
            this.kaIntervalNumUpDown = new System.Windows.Forms.NumericUpDown();
            this.kaIntervalLabel = new System.Windows.Forms.Label();
            this.kaModeComboBox = new System.Windows.Forms.ComboBox();
            this.ftpGroupBox = new System.Windows.Forms.GroupBox();
            this.ftpEnabledCheckBox = new System.Windows.Forms.CheckBox();
            this.ftpAddressLabel = new System.Windows.Forms.Label();
            this.ftpAddressTextBox = new System.Windows.Forms.TextBox();
            this.ftpPortLabel = new System.Windows.Forms.Label();
            this.ftpPortTextBox = new Brimelio.Controls.FilteredTextBox(this.components);
            this.socksGroupBox = new System.Windows.Forms.GroupBox();
            this.skEnabledCheckBox = new System.Windows.Forms.CheckBox();
            this.sk4RadioButton = new System.Windows.Forms.RadioButton();
            this.sk5RadioButton = new System.Windows.Forms.RadioButton();
            this.skAddressLabel = new System.Windows.Forms.Label();
            this.sk4AddressTextBox = new System.Windows.Forms.TextBox();
            this.sk5AddressTextBox = new System.Windows.Forms.TextBox();
            this.skPortLabel = new System.Windows.Forms.Label();
            this.sk4PortTextBox = new Brimelio.Controls.FilteredTextBox(this.components);
            this.sk5PortTextBox = new Brimelio.Controls.FilteredTextBox(this.components);
            this.sk5ClearTextCheckBox = new System.Windows.Forms.CheckBox();
            this.sk4UsernameLabel = new System.Windows.Forms.Label();
            this.sk4UsernameTextBox = new System.Windows.Forms.TextBox();
            this.sk5UsernameLabel = new System.Windows.Forms.Label();
            this.sk5UsernameTextBox = new System.Windows.Forms.TextBox();
            this.sk5PasswordLabel = new System.Windows.Forms.Label();
            this.sk5PasswordTextBox = new System.Windows.Forms.TextBox();
            this.lpdGroupBox = new System.Windows.Forms.GroupBox();
            this.lpdPortLabel = new System.Windows.Forms.Label();
            this.lpdPortTextBox = new Brimelio.Controls.FilteredTextBox(this.components);
            this.telnetGroupBox = new System.Windows.Forms.GroupBox();
            this.tnEnabledCheckBox = new System.Windows.Forms.CheckBox();
            this.tnAddressLabel = new System.Windows.Forms.Label();
            this.tnAddressTextBox = new System.Windows.Forms.TextBox();
            this.tnPortLabel = new System.Windows.Forms.Label();
            this.tnPortTextBox = new Brimelio.Controls.FilteredTextBox(this.components);
            this.emulConfigPanel = new Brimelio.Controls.ManagedPanel();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.launchButton = new System.Windows.Forms.Button();
            this.textBox1 = new System.Windows.Forms.TextBox();
            this.sessionNamingPanel = new Brimelio.Controls.ManagedPanel();
            this.namingGroupBox = new System.Windows.Forms.GroupBox();
            this.namingOptionsGroupBox = new System.Windows.Forms.GroupBox();
            this.namingOptionFlowLayoutPanel = new System.Windows.Forms.FlowLayoutPanel();
            this.nameP1Panel = new System.Windows.Forms.Panel();
            this.nameP1SubPanel = new System.Windows.Forms.Panel();
            this.p1CharactersLabel = new System.Windows.Forms.Label();
            this.p1UpDown = new System.Windows.Forms.NumericUpDown();
            this.p1TextBox = new System.Windows.Forms.TextBox();
            this.p1TextLabel = new System.Windows.Forms.Label();
            this.p1Label = new System.Windows.Forms.Label();
            this.p1ComboBox = new System.Windows.Forms.ComboBox();
            this.nameP2Panel = new System.Windows.Forms.Panel();
            this.p2Label = new System.Windows.Forms.Label();
            this.p2ComboBox = new System.Windows.Forms.ComboBox();
            this.p2CharactersLabel = new System.Windows.Forms.Label();
            this.p2TextLabel = new System.Windows.Forms.Label();
            this.p2UpDown = new System.Windows.Forms.NumericUpDown();
            this.p2TextBox = new System.Windows.Forms.TextBox();
            this.nameIndexPanel = new System.Windows.Forms.Panel();
            this.indexLabel = new System.Windows.Forms.Label();
            this.indexComboBox = new System.Windows.Forms.ComboBox();
            this.nameDynamicIndexPanel = new System.Windows.Forms.Panel();
            this.dynamicIndexCheckBox = new System.Windows.Forms.CheckBox();
            this.nameFormatPanel = new System.Windows.Forms.Panel();
            this.label16 = new System.Windows.Forms.Label();
            this.formatTextBox = new System.Windows.Forms.TextBox();
            this.sampleTextBox = new System.Windows.Forms.TextBox();
            this.label17 = new System.Windows.Forms.Label();
            this.threePartRadioButton = new System.Windows.Forms.RadioButton();
            this.idBasedRadioButton = new System.Windows.Forms.RadioButton();
            this.fixedNameRadioButton = new System.Windows.Forms.RadioButton();
            this.policiesPanel = new Brimelio.Controls.ManagedPanel();
            this.policiesGroupBox = new System.Windows.Forms.GroupBox();
            this.policyTreeView = new Brimelio.Controls.TriStateTreeView();
            this.restoreDefaultsButton = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer)).BeginInit();
            this.splitContainer.Panel1.SuspendLayout();
            this.splitContainer.Panel2.SuspendLayout();
            this.splitContainer.SuspendLayout();
            this.panelManager.SuspendLayout();
            this.tcpipBasicPanel.SuspendLayout();
            this.hostsGroupBox.SuspendLayout();
            this.userIdGroupBox.SuspendLayout();
            this.tcpipAdvancedPanel.SuspendLayout();
            this.keepAliveGroupBox.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.kaIntervalNumUpDown)).BeginInit();
            this.ftpGroupBox.SuspendLayout();
            this.socksGroupBox.SuspendLayout();
            this.lpdGroupBox.SuspendLayout();
            this.telnetGroupBox.SuspendLayout();
            this.emulConfigPanel.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.sessionNamingPanel.SuspendLayout();
            this.namingGroupBox.SuspendLayout();
            this.namingOptionsGroupBox.SuspendLayout();
            this.namingOptionFlowLayoutPanel.SuspendLayout();
            this.nameP1Panel.SuspendLayout();
            this.nameP1SubPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.p1UpDown)).BeginInit();
            this.nameP2Panel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.p2UpDown)).BeginInit();
            this.nameIndexPanel.SuspendLayout();
            this.nameDynamicIndexPanel.SuspendLayout();
            this.nameFormatPanel.SuspendLayout();
            this.policiesPanel.SuspendLayout();
            this.policiesGroupBox.SuspendLayout();
            this.SuspendLayout();
            // 
            // configPanel
            // 
            this.configPanel.Location = new System.Drawing.Point(224, 13);
            this.configPanel.Name = "configPanel";
            this.configPanel.Size = new System.Drawing.Size(398, 384);
            this.configPanel.TabIndex = 11;
            // 
            // configTreeView
            // 
            this.configTreeView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.configTreeView.HideSelection = false;
            this.configTreeView.HotTracking = true;
            this.configTreeView.Location = new System.Drawing.Point(0, 0);
            this.configTreeView.Name = "configTreeView";
            treeNode1.Name = "tcpipBasicNode";
            treeNode1.Tag = "tcpipBasicPanel";
            treeNode1.Text = "Basic";
            treeNode2.Name = "tcpipAdvancedNode";
            treeNode2.Tag = "tcpipAdvancedPanel";
            treeNode2.Text = "Advanced";
            treeNode3.Name = "tcpipNode";
            treeNode3.Tag = "tcpipBasicPanel";
            treeNode3.Text = "TCP/IP";
            treeNode4.Name = "emulNode";
            treeNode4.Tag = "emulConfigPanel";
            treeNode4.Text = "Emulation Configuration";
            treeNode5.Name = "sessionNamingNode";
            treeNode5.Tag = "sessionNamingPanel";
            treeNode5.Text = "Session Naming";
            treeNode6.Name = "policiesNode";
            treeNode6.Tag = "policiesPanel";
            treeNode6.Text = "Client Policies";
            this.configTreeView.Nodes.AddRange(new System.Windows.Forms.TreeNode[] {
            treeNode3,
            treeNode4,
            treeNode5,
            treeNode6});
            this.configTreeView.ShowNodeToolTips = true;
            this.configTreeView.Size = new System.Drawing.Size(203, 390);
            this.configTreeView.TabIndex = 0;
            this.configTreeView.Tag = "";
            this.configTreeView.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.configTreeView_AfterSelect);
            // 
            // okButton
            // 
            this.okButton.Location = new System.Drawing.Point(385, 413);
            this.okButton.Name = "okButton";
            this.okButton.Size = new System.Drawing.Size(75, 23);
            this.okButton.TabIndex = 1;
            this.okButton.Text = "&OK";
            this.okButton.UseVisualStyleBackColor = true;
            this.okButton.Click += new System.EventHandler(this.okButton_Click);
            // 
            // applyButton
            // 
            this.applyButton.Location = new System.Drawing.Point(466, 413);
            this.applyButton.Name = "applyButton";
            this.applyButton.Size = new System.Drawing.Size(75, 23);
            this.applyButton.TabIndex = 2;
            this.applyButton.Text = "&Apply";
            this.applyButton.UseVisualStyleBackColor = true;
            this.applyButton.Click += new System.EventHandler(this.applyButton_Click);
            // 
            // cancelButton
            // 
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Location = new System.Drawing.Point(547, 413);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(75, 23);
            this.cancelButton.TabIndex = 3;
            this.cancelButton.Text = "&Cancel";
            this.cancelButton.UseVisualStyleBackColor = true;
            // 
            // splitContainer
            // 
            this.splitContainer.Location = new System.Drawing.Point(12, 12);
            this.splitContainer.Name = "splitContainer";
            // 
            // splitContainer.Panel1
            // 
            this.splitContainer.Panel1.Controls.Add(this.configTreeView);
            // 
            // splitContainer.Panel2
            // 
            this.splitContainer.Panel2.Controls.Add(this.panelManager);
            this.splitContainer.Size = new System.Drawing.Size(610, 390);
            this.splitContainer.SplitterDistance = 203;
            this.splitContainer.TabIndex = 0;
            // 
            // panelManager
            // 
            this.panelManager.BorderSides = Brimelio.Controls.BorderSide.Left | Brimelio.Controls.BorderSide.Top | Brimelio.Controls.BorderSide.Right | Brimelio.Controls.BorderSide.Bottom;
            this.panelManager.Controls.Add(this.tcpipBasicPanel);
            this.panelManager.Controls.Add(this.tcpipAdvancedPanel);
            this.panelManager.Controls.Add(this.emulConfigPanel);
            this.panelManager.Controls.Add(this.sessionNamingPanel);
            this.panelManager.Controls.Add(this.policiesPanel);
            this.panelManager.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelManager.Location = new System.Drawing.Point(0, 0);
            this.panelManager.Name = "panelManager";
            this.panelManager.SelectedIndex = 4;
            this.panelManager.SelectedPanel = this.policiesPanel;
            this.panelManager.Size = new System.Drawing.Size(403, 390);
            this.panelManager.TabIndex = 0;
            // 
            // tcpipBasicPanel
            // 
            this.tcpipBasicPanel.Controls.Add(this.hostsGroupBox);
            this.tcpipBasicPanel.Controls.Add(this.userIdGroupBox);
            this.tcpipBasicPanel.Location = new System.Drawing.Point(0, 0);
            this.tcpipBasicPanel.Name = "tcpipBasicPanel";
            this.tcpipBasicPanel.Size = new System.Drawing.Size(0, 0);
            this.tcpipBasicPanel.Text = "Basic";
            // 
            // hostsGroupBox
            // 
            this.hostsGroupBox.Controls.Add(this.addButton);
            this.hostsGroupBox.Controls.Add(this.editButton);
            this.hostsGroupBox.Controls.Add(this.removeButton);
            this.hostsGroupBox.Controls.Add(this.hostListView);
            this.hostsGroupBox.Location = new System.Drawing.Point(8, 118);
            this.hostsGroupBox.Name = "hostsGroupBox";
            this.hostsGroupBox.Size = new System.Drawing.Size(387, 262);
            this.hostsGroupBox.TabIndex = 1;
            this.hostsGroupBox.TabStop = false;
            this.hostsGroupBox.Text = "Host Systems";
            // 
            // addButton
            // 
            this.addButton.Location = new System.Drawing.Point(144, 233);
            this.addButton.Name = "addButton";
            this.addButton.Size = new System.Drawing.Size(75, 23);
            this.addButton.TabIndex = 1;
            this.addButton.Text = "&Add";
            this.addButton.UseVisualStyleBackColor = true;
            this.addButton.Click += new System.EventHandler(this.addButton_Click);
            // 
            // editButton
            // 
            this.editButton.Enabled = false;
            this.editButton.Location = new System.Drawing.Point(225, 233);
            this.editButton.Name = "editButton";
            this.editButton.Size = new System.Drawing.Size(75, 23);
            this.editButton.TabIndex = 2;
            this.editButton.Text = "&Edit";
            this.editButton.UseVisualStyleBackColor = true;
            this.editButton.Click += new System.EventHandler(this.editButton_Click);
            // 
            // removeButton
            // 
            this.removeButton.Enabled = false;
            this.removeButton.Location = new System.Drawing.Point(306, 233);
            this.removeButton.Name = "removeButton";
            this.removeButton.Size = new System.Drawing.Size(75, 23);
            this.removeButton.TabIndex = 3;
            this.removeButton.Text = "&Remove";
            this.removeButton.UseVisualStyleBackColor = true;
            this.removeButton.Click += new System.EventHandler(this.removeButton_Click);
            // 
            // hostListView
            // 
            this.hostListView.CheckBoxes = true;
            this.hostListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1,
            this.columnHeader2,
            this.columnHeader3,
            this.columnHeader4});
            this.hostListView.FullRowSelect = true;
            this.hostListView.GridLines = true;
            this.hostListView.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this.hostListView.HideSelection = false;
            this.hostListView.Location = new System.Drawing.Point(3, 16);
            this.hostListView.Name = "hostListView";
            this.hostListView.Size = new System.Drawing.Size(381, 211);
            this.hostListView.TabIndex = 0;
            this.hostListView.UseCompatibleStateImageBehavior = false;
            this.hostListView.View = System.Windows.Forms.View.Details;
            this.hostListView.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(this.hostListView_ItemCheck);
            this.hostListView.SelectedIndexChanged += new System.EventHandler(this.hostListView_SelectedIndexChanged);
            // 
            // columnHeader1
            // 
            this.columnHeader1.Text = "Default";
            this.columnHeader1.Width = 50;
            // 
            // columnHeader2
            // 
            this.columnHeader2.Text = "System Name";
            this.columnHeader2.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.columnHeader2.Width = 90;
            // 
            // columnHeader3
            // 
            this.columnHeader3.Text = "DNS Name/IP Address";
            this.columnHeader3.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.columnHeader3.Width = 132;
            // 
            // columnHeader4
            // 
            this.columnHeader4.Text = "User ID";
            this.columnHeader4.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.columnHeader4.Width = 90;
            // 
            // userIdGroupBox
            // 
            this.userIdGroupBox.Controls.Add(this.caseSensitiveCheckBox);
            this.userIdGroupBox.Controls.Add(this.confirmPasswordLabel);
            this.userIdGroupBox.Controls.Add(this.confirmPasswordTextBox);
            this.userIdGroupBox.Controls.Add(this.passwordLabel);
            this.userIdGroupBox.Controls.Add(this.passwordTextBox);
            this.userIdGroupBox.Controls.Add(this.userIdTextBox);
            this.userIdGroupBox.Controls.Add(this.userIdLabel);
            this.userIdGroupBox.Location = new System.Drawing.Point(8, 11);
            this.userIdGroupBox.Name = "userIdGroupBox";
            this.userIdGroupBox.Size = new System.Drawing.Size(387, 100);
            this.userIdGroupBox.TabIndex = 0;
            this.userIdGroupBox.TabStop = false;
            this.userIdGroupBox.Text = "User ID";
            // 
            // caseSensitiveCheckBox
            // 
            this.caseSensitiveCheckBox.AutoSize = true;
            this.caseSensitiveCheckBox.Location = new System.Drawing.Point(252, 46);
            this.caseSensitiveCheckBox.Name = "caseSensitiveCheckBox";
            this.caseSensitiveCheckBox.Size = new System.Drawing.Size(94, 17);
            this.caseSensitiveCheckBox.TabIndex = 6;
            this.caseSensitiveCheckBox.Text = "Case-sensitive";
            this.caseSensitiveCheckBox.UseVisualStyleBackColor = true;
            // 
            // confirmPasswordLabel
            // 
            this.confirmPasswordLabel.AutoSize = true;
            this.confirmPasswordLabel.Location = new System.Drawing.Point(7, 72);
            this.confirmPasswordLabel.Name = "confirmPasswordLabel";
            this.confirmPasswordLabel.Size = new System.Drawing.Size(94, 13);
            this.confirmPasswordLabel.TabIndex = 4;
            this.confirmPasswordLabel.Text = "Confirm Password:";
            // 
            // confirmPasswordTextBox
            // 
            this.confirmPasswordTextBox.Enabled = false;
            this.confirmPasswordTextBox.Filter = Brimelio.Controls.FilteredTextBox.FilterStyle.Alphanumeric;
            this.confirmPasswordTextBox.InvalidChars = ((System.Collections.Generic.List<char>)(resources.GetObject("confirmPasswordTextBox.InvalidChars")));
            this.confirmPasswordTextBox.InvalidKeys = ((System.Collections.Generic.List<System.Windows.Forms.Keys>)(resources.GetObject("confirmPasswordTextBox.InvalidKeys")));
            this.confirmPasswordTextBox.Location = new System.Drawing.Point(107, 69);
            this.confirmPasswordTextBox.MaxLength = 10;
            this.confirmPasswordTextBox.Name = "confirmPasswordTextBox";
            this.confirmPasswordTextBox.Size = new System.Drawing.Size(130, 20);
            this.confirmPasswordTextBox.TabIndex = 5;
            this.confirmPasswordTextBox.UseSystemPasswordChar = true;
            this.confirmPasswordTextBox.WarningCaption = "";
            this.confirmPasswordTextBox.WarningText = "";
            this.confirmPasswordTextBox.EnabledChanged += new System.EventHandler(this.passwordTextBox2_EnabledChanged);
            // 
            // passwordLabel
            // 
            this.passwordLabel.AutoSize = true;
            this.passwordLabel.Location = new System.Drawing.Point(7, 46);
            this.passwordLabel.Name = "passwordLabel";
            this.passwordLabel.Size = new System.Drawing.Size(56, 13);
            this.passwordLabel.TabIndex = 2;
            this.passwordLabel.Text = "Password:";
            // 
            // passwordTextBox
            // 
            this.passwordTextBox.Filter = Brimelio.Controls.FilteredTextBox.FilterStyle.Alphanumeric;
            this.passwordTextBox.InvalidChars = ((System.Collections.Generic.List<char>)(resources.GetObject("passwordTextBox.InvalidChars")));
            this.passwordTextBox.InvalidKeys = ((System.Collections.Generic.List<System.Windows.Forms.Keys>)(resources.GetObject("passwordTextBox.InvalidKeys")));
            this.passwordTextBox.Location = new System.Drawing.Point(107, 43);
            this.passwordTextBox.MaxLength = 10;
            this.passwordTextBox.Name = "passwordTextBox";
            this.passwordTextBox.Size = new System.Drawing.Size(130, 20);
            this.passwordTextBox.TabIndex = 3;
            this.passwordTextBox.UseSystemPasswordChar = true;
            this.passwordTextBox.WarningCaption = "";
            this.passwordTextBox.WarningText = "The password can only contain numbers and letters. (0-9, a-z, and A-Z)";
            this.passwordTextBox.EnabledChanged += new System.EventHandler(this.passwordTextBox1_EnabledChanged);
            // 
            // userIdTextBox
            // 
            this.userIdTextBox.Location = new System.Drawing.Point(107, 17);
            this.userIdTextBox.Name = "userIdTextBox";
            this.userIdTextBox.Size = new System.Drawing.Size(130, 20);
            this.userIdTextBox.TabIndex = 1;
            // 
            // userIdLabel
            // 
            this.userIdLabel.AutoSize = true;
            this.userIdLabel.Location = new System.Drawing.Point(7, 20);
            this.userIdLabel.Name = "userIdLabel";
            this.userIdLabel.Size = new System.Drawing.Size(83, 13);
            this.userIdLabel.TabIndex = 0;
            this.userIdLabel.Text = "Default User ID:";
            // 
            // tcpipAdvancedPanel
            // 
            this.tcpipAdvancedPanel.Controls.Add(this.keepAliveGroupBox);
            this.tcpipAdvancedPanel.Controls.Add(this.ftpGroupBox);
            this.tcpipAdvancedPanel.Controls.Add(this.socksGroupBox);
            this.tcpipAdvancedPanel.Controls.Add(this.lpdGroupBox);
            this.tcpipAdvancedPanel.Controls.Add(this.telnetGroupBox);
            this.tcpipAdvancedPanel.Location = new System.Drawing.Point(0, 0);
            this.tcpipAdvancedPanel.Name = "tcpipAdvancedPanel";
            this.tcpipAdvancedPanel.Size = new System.Drawing.Size(0, 0);
            this.tcpipAdvancedPanel.Text = "Advanced";
            // 
            // keepAliveGroupBox
            // 
            this.keepAliveGroupBox.Controls.Add(this.kaSecndsLabel);
            this.keepAliveGroupBox.Controls.Add(this.kaIntervalNumUpDown);
            this.keepAliveGroupBox.Controls.Add(this.kaIntervalLabel);
            this.keepAliveGroupBox.Controls.Add(this.kaModeComboBox);
            this.keepAliveGroupBox.Location = new System.Drawing.Point(8, 307);
            this.keepAliveGroupBox.Name = "keepAliveGroupBox";
            this.keepAliveGroupBox.Size = new System.Drawing.Size(387, 72);
            this.keepAliveGroupBox.TabIndex = 4;
            this.keepAliveGroupBox.TabStop = false;
            this.keepAliveGroupBox.Text = "Keep-Alive Mode";
            // 
            // kaSecndsLabel
            // 
            this.kaSecndsLabel.AutoSize = true;
            this.kaSecndsLabel.Location = new System.Drawing.Point(313, 25);
            this.kaSecndsLabel.Name = "kaSecndsLabel";
            this.kaSecndsLabel.Size = new System.Drawing.Size(47, 13);
            this.kaSecndsLabel.TabIndex = 3;
            this.kaSecndsLabel.Text = "seconds";
            // 
            // kaIntervalNumUpDown
            // 
            this.kaIntervalNumUpDown.Location = new System.Drawing.Point(231, 23);
            this.kaIntervalNumUpDown.Maximum = new decimal(new int[] {
            1000000,
            0,
            0,
            0});
            this.kaIntervalNumUpDown.Name = "kaIntervalNumUpDown";
            this.kaIntervalNumUpDown.Size = new System.Drawing.Size(76, 20);
            this.kaIntervalNumUpDown.TabIndex = 2;
            // 
            // kaIntervalLabel
            // 
            this.kaIntervalLabel.AutoSize = true;
            this.kaIntervalLabel.Location = new System.Drawing.Point(180, 25);
            this.kaIntervalLabel.Name = "kaIntervalLabel";
            this.kaIntervalLabel.Size = new System.Drawing.Size(45, 13);
            this.kaIntervalLabel.TabIndex = 1;
            this.kaIntervalLabel.Text = "Interval:";
            // 
            // kaModeComboBox
            // 
            this.kaModeComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.kaModeComboBox.FormattingEnabled = true;
            this.kaModeComboBox.Location = new System.Drawing.Point(10, 22);
            this.kaModeComboBox.Name = "kaModeComboBox";
            this.kaModeComboBox.Size = new System.Drawing.Size(121, 21);
            this.kaModeComboBox.TabIndex = 0;
            // 
            // ftpGroupBox
            // 
            this.ftpGroupBox.Controls.Add(this.ftpEnabledCheckBox);
            this.ftpGroupBox.Controls.Add(this.ftpAddressLabel);
            this.ftpGroupBox.Controls.Add(this.ftpAddressTextBox);
            this.ftpGroupBox.Controls.Add(this.ftpPortLabel);
            this.ftpGroupBox.Controls.Add(this.ftpPortTextBox);
            this.ftpGroupBox.Location = new System.Drawing.Point(8, 197);
            this.ftpGroupBox.Name = "ftpGroupBox";
            this.ftpGroupBox.Size = new System.Drawing.Size(387, 49);
            this.ftpGroupBox.TabIndex = 2;
            this.ftpGroupBox.TabStop = false;
            this.ftpGroupBox.Text = "FTP Proxy Server";
            // 
            // ftpEnabledCheckBox
            // 
            this.ftpEnabledCheckBox.AutoSize = true;
            this.ftpEnabledCheckBox.Location = new System.Drawing.Point(10, 19);
            this.ftpEnabledCheckBox.Name = "ftpEnabledCheckBox";
            this.ftpEnabledCheckBox.Size = new System.Drawing.Size(65, 17);
            this.ftpEnabledCheckBox.TabIndex = 0;
            this.ftpEnabledCheckBox.Text = "Enabled";
            this.ftpEnabledCheckBox.UseVisualStyleBackColor = true;
            // 
            // ftpAddressLabel
            // 
            this.ftpAddressLabel.AutoSize = true;
            this.ftpAddressLabel.Enabled = false;
            this.ftpAddressLabel.Location = new System.Drawing.Point(99, 20);
            this.ftpAddressLabel.Name = "ftpAddressLabel";
            this.ftpAddressLabel.Size = new System.Drawing.Size(82, 13);
            this.ftpAddressLabel.TabIndex = 1;
            this.ftpAddressLabel.Text = "Server Address:";
            // 
            // ftpAddressTextBox
            // 
            this.ftpAddressTextBox.Enabled = false;
            this.ftpAddressTextBox.Location = new System.Drawing.Point(187, 17);
            this.ftpAddressTextBox.Name = "ftpAddressTextBox";
            this.ftpAddressTextBox.Size = new System.Drawing.Size(90, 20);
            this.ftpAddressTextBox.TabIndex = 2;
            // 
            // ftpPortLabel
            // 
            this.ftpPortLabel.AutoSize = true;
            this.ftpPortLabel.Enabled = false;
            this.ftpPortLabel.Location = new System.Drawing.Point(283, 20);
            this.ftpPortLabel.Name = "ftpPortLabel";
            this.ftpPortLabel.Size = new System.Drawing.Size(29, 13);
            this.ftpPortLabel.TabIndex = 3;
            this.ftpPortLabel.Text = "Port:";
            // 
            // ftpPortTextBox
            // 
            this.ftpPortTextBox.Enabled = false;
            this.ftpPortTextBox.InvalidChars = ((System.Collections.Generic.List<char>)(resources.GetObject("ftpPortTextBox.InvalidChars")));
            this.ftpPortTextBox.InvalidKeys = ((System.Collections.Generic.List<System.Windows.Forms.Keys>)(resources.GetObject("ftpPortTextBox.InvalidKeys")));
            this.ftpPortTextBox.Location = new System.Drawing.Point(318, 17);
            this.ftpPortTextBox.MaximumValue = 65535;
            this.ftpPortTextBox.Name = "ftpPortTextBox";
            this.ftpPortTextBox.Size = new System.Drawing.Size(50, 20);
            this.ftpPortTextBox.TabIndex = 4;
            this.ftpPortTextBox.WarningCaption = "";
            this.ftpPortTextBox.WarningText = "";
            // 
            // socksGroupBox
            // 
            this.socksGroupBox.Controls.Add(this.skEnabledCheckBox);
            this.socksGroupBox.Controls.Add(this.sk4RadioButton);
            this.socksGroupBox.Controls.Add(this.sk5RadioButton);
            this.socksGroupBox.Controls.Add(this.skAddressLabel);
            this.socksGroupBox.Controls.Add(this.sk4AddressTextBox);
            this.socksGroupBox.Controls.Add(this.sk5AddressTextBox);
            this.socksGroupBox.Controls.Add(this.skPortLabel);
            this.socksGroupBox.Controls.Add(this.sk4PortTextBox);
            this.socksGroupBox.Controls.Add(this.sk5PortTextBox);
            this.socksGroupBox.Controls.Add(this.sk5ClearTextCheckBox);
            this.socksGroupBox.Controls.Add(this.sk4UsernameLabel);
            this.socksGroupBox.Controls.Add(this.sk4UsernameTextBox);
            this.socksGroupBox.Controls.Add(this.sk5UsernameLabel);
            this.socksGroupBox.Controls.Add(this.sk5UsernameTextBox);
            this.socksGroupBox.Controls.Add(this.sk5PasswordLabel);
            this.socksGroupBox.Controls.Add(this.sk5PasswordTextBox);
            this.socksGroupBox.Location = new System.Drawing.Point(8, 65);
            this.socksGroupBox.Name = "socksGroupBox";
            this.socksGroupBox.Size = new System.Drawing.Size(387, 126);
            this.socksGroupBox.TabIndex = 1;
            this.socksGroupBox.TabStop = false;
            this.socksGroupBox.Text = "SOCKS Proxy Server";
            // 
            // skEnabledCheckBox
            // 
            this.skEnabledCheckBox.AutoSize = true;
            this.skEnabledCheckBox.Location = new System.Drawing.Point(10, 19);
            this.skEnabledCheckBox.Name = "skEnabledCheckBox";
            this.skEnabledCheckBox.Size = new System.Drawing.Size(65, 17);
            this.skEnabledCheckBox.TabIndex = 0;
            this.skEnabledCheckBox.Text = "Enabled";
            this.skEnabledCheckBox.UseVisualStyleBackColor = true;
            // 
            // sk4RadioButton
            // 
            this.sk4RadioButton.AutoSize = true;
            this.sk4RadioButton.Enabled = false;
            this.sk4RadioButton.Location = new System.Drawing.Point(30, 42);
            this.sk4RadioButton.Name = "sk4RadioButton";
            this.sk4RadioButton.Size = new System.Drawing.Size(67, 17);
            this.sk4RadioButton.TabIndex = 5;
            this.sk4RadioButton.TabStop = true;
            this.sk4RadioButton.Text = "SOCKS4";
            this.sk4RadioButton.UseVisualStyleBackColor = true;
            // 
            // sk5RadioButton
            // 
            this.sk5RadioButton.AutoSize = true;
            this.sk5RadioButton.Enabled = false;
            this.sk5RadioButton.Location = new System.Drawing.Point(30, 65);
            this.sk5RadioButton.Name = "sk5RadioButton";
            this.sk5RadioButton.Size = new System.Drawing.Size(67, 17);
            this.sk5RadioButton.TabIndex = 6;
            this.sk5RadioButton.TabStop = true;
            this.sk5RadioButton.Text = "SOCKS5";
            this.sk5RadioButton.UseVisualStyleBackColor = true;
            // 
            // skAddressLabel
            // 
            this.skAddressLabel.AutoSize = true;
            this.skAddressLabel.Enabled = false;
            this.skAddressLabel.Location = new System.Drawing.Point(99, 20);
            this.skAddressLabel.Name = "skAddressLabel";
            this.skAddressLabel.Size = new System.Drawing.Size(82, 13);
            this.skAddressLabel.TabIndex = 1;
            this.skAddressLabel.Text = "Server Address:";
            // 
            // sk4AddressTextBox
            // 
            this.sk4AddressTextBox.Enabled = false;
            this.sk4AddressTextBox.Location = new System.Drawing.Point(187, 17);
            this.sk4AddressTextBox.Name = "sk4AddressTextBox";
            this.sk4AddressTextBox.Size = new System.Drawing.Size(90, 20);
            this.sk4AddressTextBox.TabIndex = 2;
            // 
            // sk5AddressTextBox
            // 
            this.sk5AddressTextBox.Enabled = false;
            this.sk5AddressTextBox.Location = new System.Drawing.Point(187, 17);
            this.sk5AddressTextBox.Name = "sk5AddressTextBox";
            this.sk5AddressTextBox.Size = new System.Drawing.Size(90, 20);
            this.sk5AddressTextBox.TabIndex = 2;
            // 
            // skPortLabel
            // 
            this.skPortLabel.AutoSize = true;
            this.skPortLabel.Enabled = false;
            this.skPortLabel.Location = new System.Drawing.Point(283, 20);
            this.skPortLabel.Name = "skPortLabel";
            this.skPortLabel.Size = new System.Drawing.Size(29, 13);
            this.skPortLabel.TabIndex = 3;
            this.skPortLabel.Text = "Port:";
            // 
            // sk4PortTextBox
            // 
            this.sk4PortTextBox.Enabled = false;
            this.sk4PortTextBox.InvalidChars = ((System.Collections.Generic.List<char>)(resources.GetObject("sk4PortTextBox.InvalidChars")));
            this.sk4PortTextBox.InvalidKeys = ((System.Collections.Generic.List<System.Windows.Forms.Keys>)(resources.GetObject("sk4PortTextBox.InvalidKeys")));
            this.sk4PortTextBox.Location = new System.Drawing.Point(318, 17);
            this.sk4PortTextBox.MaximumValue = 65535;
            this.sk4PortTextBox.Name = "sk4PortTextBox";
            this.sk4PortTextBox.Size = new System.Drawing.Size(50, 20);
            this.sk4PortTextBox.TabIndex = 4;
            this.sk4PortTextBox.WarningCaption = "";
            this.sk4PortTextBox.WarningText = "";
            // 
            // sk5PortTextBox
            // 
            this.sk5PortTextBox.Enabled = false;
            this.sk5PortTextBox.InvalidChars = ((System.Collections.Generic.List<char>)(resources.GetObject("sk5PortTextBox.InvalidChars")));
            this.sk5PortTextBox.InvalidKeys = ((System.Collections.Generic.List<System.Windows.Forms.Keys>)(resources.GetObject("sk5PortTextBox.InvalidKeys")));
            this.sk5PortTextBox.Location = new System.Drawing.Point(318, 17);
            this.sk5PortTextBox.Name = "sk5PortTextBox";
            this.sk5PortTextBox.Size = new System.Drawing.Size(50, 20);
            this.sk5PortTextBox.TabIndex = 4;
            this.sk5PortTextBox.WarningCaption = "";
            this.sk5PortTextBox.WarningText = "";
            // 
            // sk5ClearTextCheckBox
            // 
            this.sk5ClearTextCheckBox.AutoSize = true;
            this.sk5ClearTextCheckBox.Enabled = false;
            this.sk5ClearTextCheckBox.Location = new System.Drawing.Point(121, 45);
            this.sk5ClearTextCheckBox.Name = "sk5ClearTextCheckBox";
            this.sk5ClearTextCheckBox.Size = new System.Drawing.Size(167, 17);
            this.sk5ClearTextCheckBox.TabIndex = 7;
            this.sk5ClearTextCheckBox.Text = "Use Clear-Text Authentication";
            this.sk5ClearTextCheckBox.UseVisualStyleBackColor = true;
            this.sk5ClearTextCheckBox.Visible = false;
            // 
            // sk4UsernameLabel
            // 
            this.sk4UsernameLabel.AutoSize = true;
            this.sk4UsernameLabel.Enabled = false;
            this.sk4UsernameLabel.Location = new System.Drawing.Point(118, 46);
            this.sk4UsernameLabel.Name = "sk4UsernameLabel";
            this.sk4UsernameLabel.Size = new System.Drawing.Size(63, 13);
            this.sk4UsernameLabel.TabIndex = 7;
            this.sk4UsernameLabel.Text = "User Name:";
            // 
            // sk4UsernameTextBox
            // 
            this.sk4UsernameTextBox.Enabled = false;
            this.sk4UsernameTextBox.Location = new System.Drawing.Point(187, 43);
            this.sk4UsernameTextBox.Name = "sk4UsernameTextBox";
            this.sk4UsernameTextBox.Size = new System.Drawing.Size(120, 20);
            this.sk4UsernameTextBox.TabIndex = 8;
            // 
            // sk5UsernameLabel
            // 
            this.sk5UsernameLabel.AutoSize = true;
            this.sk5UsernameLabel.Enabled = false;
            this.sk5UsernameLabel.Location = new System.Drawing.Point(118, 72);
            this.sk5UsernameLabel.Name = "sk5UsernameLabel";
            this.sk5UsernameLabel.Size = new System.Drawing.Size(63, 13);
            this.sk5UsernameLabel.TabIndex = 8;
            this.sk5UsernameLabel.Text = "User Name:";
            this.sk5UsernameLabel.Visible = false;
            // 
            // sk5UsernameTextBox
            // 
            this.sk5UsernameTextBox.Enabled = false;
            this.sk5UsernameTextBox.Location = new System.Drawing.Point(187, 69);
            this.sk5UsernameTextBox.Name = "sk5UsernameTextBox";
            this.sk5UsernameTextBox.Size = new System.Drawing.Size(120, 20);
            this.sk5UsernameTextBox.TabIndex = 9;
            this.sk5UsernameTextBox.Visible = false;
            // 
            // sk5PasswordLabel
            // 
            this.sk5PasswordLabel.AutoSize = true;
            this.sk5PasswordLabel.Enabled = false;
            this.sk5PasswordLabel.Location = new System.Drawing.Point(125, 98);
            this.sk5PasswordLabel.Name = "sk5PasswordLabel";
            this.sk5PasswordLabel.Size = new System.Drawing.Size(56, 13);
            this.sk5PasswordLabel.TabIndex = 10;
            this.sk5PasswordLabel.Text = "Password:";
            this.sk5PasswordLabel.Visible = false;
            // 
            // sk5PasswordTextBox
            // 
            this.sk5PasswordTextBox.Enabled = false;
            this.sk5PasswordTextBox.Location = new System.Drawing.Point(187, 95);
            this.sk5PasswordTextBox.Name = "sk5PasswordTextBox";
            this.sk5PasswordTextBox.Size = new System.Drawing.Size(120, 20);
            this.sk5PasswordTextBox.TabIndex = 11;
            this.sk5PasswordTextBox.UseSystemPasswordChar = true;
            this.sk5PasswordTextBox.Visible = false;
            // 
            // lpdGroupBox
            // 
            this.lpdGroupBox.Controls.Add(this.lpdPortLabel);
            this.lpdGroupBox.Controls.Add(this.lpdPortTextBox);
            this.lpdGroupBox.Location = new System.Drawing.Point(8, 252);
            this.lpdGroupBox.Name = "lpdGroupBox";
            this.lpdGroupBox.Size = new System.Drawing.Size(387, 49);
            this.lpdGroupBox.TabIndex = 3;
            this.lpdGroupBox.TabStop = false;
            this.lpdGroupBox.Text = "LPD";
            // 
            // lpdPortLabel
            // 
            this.lpdPortLabel.AutoSize = true;
            this.lpdPortLabel.Location = new System.Drawing.Point(27, 22);
            this.lpdPortLabel.Name = "lpdPortLabel";
            this.lpdPortLabel.Size = new System.Drawing.Size(29, 13);
            this.lpdPortLabel.TabIndex = 0;
            this.lpdPortLabel.Text = "Port:";
            // 
            // lpdPortTextBox
            // 
            this.lpdPortTextBox.InvalidChars = ((System.Collections.Generic.List<char>)(resources.GetObject("lpdPortTextBox.InvalidChars")));
            this.lpdPortTextBox.InvalidKeys = ((System.Collections.Generic.List<System.Windows.Forms.Keys>)(resources.GetObject("lpdPortTextBox.InvalidKeys")));
            this.lpdPortTextBox.Location = new System.Drawing.Point(61, 19);
            this.lpdPortTextBox.MaximumValue = 65535;
            this.lpdPortTextBox.Name = "lpdPortTextBox";
            this.lpdPortTextBox.Size = new System.Drawing.Size(120, 20);
            this.lpdPortTextBox.TabIndex = 1;
            this.lpdPortTextBox.WarningCaption = "";
            this.lpdPortTextBox.WarningText = "";
            // 
            // telnetGroupBox
            // 
            this.telnetGroupBox.Controls.Add(this.tnEnabledCheckBox);
            this.telnetGroupBox.Controls.Add(this.tnAddressLabel);
            this.telnetGroupBox.Controls.Add(this.tnAddressTextBox);
            this.telnetGroupBox.Controls.Add(this.tnPortLabel);
            this.telnetGroupBox.Controls.Add(this.tnPortTextBox);
            this.telnetGroupBox.Location = new System.Drawing.Point(8, 10);
            this.telnetGroupBox.Name = "telnetGroupBox";
            this.telnetGroupBox.Size = new System.Drawing.Size(387, 49);
            this.telnetGroupBox.TabIndex = 0;
            this.telnetGroupBox.TabStop = false;
            this.telnetGroupBox.Text = "Telnet Proxy Server";
            // 
            // tnEnabledCheckBox
            // 
            this.tnEnabledCheckBox.AutoSize = true;
            this.tnEnabledCheckBox.Location = new System.Drawing.Point(10, 19);
            this.tnEnabledCheckBox.Name = "tnEnabledCheckBox";
            this.tnEnabledCheckBox.Size = new System.Drawing.Size(65, 17);
            this.tnEnabledCheckBox.TabIndex = 0;
            this.tnEnabledCheckBox.Text = "Enabled";
            this.tnEnabledCheckBox.UseVisualStyleBackColor = true;
            // 
            // tnAddressLabel
            // 
            this.tnAddressLabel.AutoSize = true;
            this.tnAddressLabel.Enabled = false;
            this.tnAddressLabel.Location = new System.Drawing.Point(99, 20);
            this.tnAddressLabel.Name = "tnAddressLabel";
            this.tnAddressLabel.Size = new System.Drawing.Size(82, 13);
            this.tnAddressLabel.TabIndex = 1;
            this.tnAddressLabel.Text = "Server Address:";
            // 
            // tnAddressTextBox
            // 
            this.tnAddressTextBox.Enabled = false;
            this.tnAddressTextBox.Location = new System.Drawing.Point(187, 17);
            this.tnAddressTextBox.Name = "tnAddressTextBox";
            this.tnAddressTextBox.Size = new System.Drawing.Size(90, 20);
            this.tnAddressTextBox.TabIndex = 2;
            // 
            // tnPortLabel
            // 
            this.tnPortLabel.AutoSize = true;
            this.tnPortLabel.Enabled = false;
            this.tnPortLabel.Location = new System.Drawing.Point(283, 20);
            this.tnPortLabel.Name = "tnPortLabel";
            this.tnPortLabel.Size = new System.Drawing.Size(29, 13);
            this.tnPortLabel.TabIndex = 3;
            this.tnPortLabel.Text = "Port:";
            // 
            // tnPortTextBox
            // 
            this.tnPortTextBox.Enabled = false;
            this.tnPortTextBox.InvalidChars = ((System.Collections.Generic.List<char>)(resources.GetObject("tnPortTextBox.InvalidChars")));
            this.tnPortTextBox.InvalidKeys = ((System.Collections.Generic.List<System.Windows.Forms.Keys>)(resources.GetObject("tnPortTextBox.InvalidKeys")));
            this.tnPortTextBox.Location = new System.Drawing.Point(318, 17);
            this.tnPortTextBox.MaximumValue = 65535;
            this.tnPortTextBox.Name = "tnPortTextBox";
            this.tnPortTextBox.Size = new System.Drawing.Size(50, 20);
            this.tnPortTextBox.TabIndex = 4;
            this.tnPortTextBox.WarningCaption = "";
            this.tnPortTextBox.WarningText = "";
            // 
            // emulConfigPanel
            // 
            this.emulConfigPanel.Controls.Add(this.groupBox1);
            this.emulConfigPanel.Location = new System.Drawing.Point(0, 0);
            this.emulConfigPanel.Name = "emulConfigPanel";
            this.emulConfigPanel.Size = new System.Drawing.Size(0, 0);
            this.emulConfigPanel.Text = "EmulationConfig";
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.launchButton);
            this.groupBox1.Controls.Add(this.textBox1);
            this.groupBox1.Location = new System.Drawing.Point(7, 9);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Padding = new System.Windows.Forms.Padding(5);
            this.groupBox1.Size = new System.Drawing.Size(388, 370);
            this.groupBox1.TabIndex = 0;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Emulation Configuration";
            // 
            // launchButton
            // 
            this.launchButton.Location = new System.Drawing.Point(8, 70);
            this.launchButton.Name = "launchButton";
            this.launchButton.Size = new System.Drawing.Size(183, 23);
            this.launchButton.TabIndex = 1;
            this.launchButton.Text = "SolriZa Emulation &Configurator";
            this.launchButton.UseVisualStyleBackColor = true;
            this.launchButton.Click += new System.EventHandler(this.launchButton_Click);
            // 
            // textBox1
            // 
            this.textBox1.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.textBox1.Location = new System.Drawing.Point(8, 21);
            this.textBox1.Multiline = true;
            this.textBox1.Name = "textBox1";
            this.textBox1.ReadOnly = true;
            this.textBox1.Size = new System.Drawing.Size(372, 43);
            this.textBox1.TabIndex = 0;
            this.textBox1.Text = "Solriza Emulation properties and settings are configured via the\r\nSolriza Emulation Configurator Utility.  Click the button to launch\r\nthe Utility.";
            // 
            // sessionNamingPanel
            // 
            this.sessionNamingPanel.Controls.Add(this.namingGroupBox);
            this.sessionNamingPanel.Location = new System.Drawing.Point(0, 0);
            this.sessionNamingPanel.Name = "sessionNamingPanel";
            this.sessionNamingPanel.Size = new System.Drawing.Size(403, 390);
            this.sessionNamingPanel.Text = "SessionNaming";
            // 
            // namingGroupBox
            // 
            this.namingGroupBox.Controls.Add(this.namingOptionsGroupBox);
            this.namingGroupBox.Controls.Add(this.threePartRadioButton);
            this.namingGroupBox.Controls.Add(this.idBasedRadioButton);
            this.namingGroupBox.Controls.Add(this.fixedNameRadioButton);
            this.namingGroupBox.Location = new System.Drawing.Point(4, 6);
            this.namingGroupBox.Name = "namingGroupBox";
            this.namingGroupBox.Size = new System.Drawing.Size(394, 376);
            this.namingGroupBox.TabIndex = 1;
            this.namingGroupBox.TabStop = false;
            this.namingGroupBox.Text = "Session Naming";
            // 
            // namingOptionsGroupBox
            // 
            this.namingOptionsGroupBox.Controls.Add(this.namingOptionFlowLayoutPanel);
            this.namingOptionsGroupBox.Location = new System.Drawing.Point(6, 103);
            this.namingOptionsGroupBox.Name = "namingOptionsGroupBox";
            this.namingOptionsGroupBox.Size = new System.Drawing.Size(382, 267);
            this.namingOptionsGroupBox.TabIndex = 3;
            this.namingOptionsGroupBox.TabStop = false;
            this.namingOptionsGroupBox.Text = "Options";
            // 
            // namingOptionFlowLayoutPanel
            // 
            this.namingOptionFlowLayoutPanel.Controls.Add(this.nameP1Panel);
            this.namingOptionFlowLayoutPanel.Controls.Add(this.nameP2Panel);
            this.namingOptionFlowLayoutPanel.Controls.Add(this.nameIndexPanel);
            this.namingOptionFlowLayoutPanel.Controls.Add(this.nameDynamicIndexPanel);
            this.namingOptionFlowLayoutPanel.Controls.Add(this.nameFormatPanel);
            this.namingOptionFlowLayoutPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.namingOptionFlowLayoutPanel.FlowDirection = System.Windows.Forms.FlowDirection.TopDown;
            this.namingOptionFlowLayoutPanel.Location = new System.Drawing.Point(3, 16);
            this.namingOptionFlowLayoutPanel.Name = "namingOptionFlowLayoutPanel";
            this.namingOptionFlowLayoutPanel.Size = new System.Drawing.Size(376, 248);
            this.namingOptionFlowLayoutPanel.TabIndex = 0;
            // 
            // nameP1Panel
            // 
            this.nameP1Panel.Controls.Add(this.nameP1SubPanel);
            this.nameP1Panel.Controls.Add(this.p1Label);
            this.nameP1Panel.Controls.Add(this.p1ComboBox);
            this.nameP1Panel.Location = new System.Drawing.Point(0, 0);
            this.nameP1Panel.Margin = new System.Windows.Forms.Padding(0);
            this.nameP1Panel.Name = "nameP1Panel";
            this.nameP1Panel.Size = new System.Drawing.Size(376, 36);
            this.nameP1Panel.TabIndex = 0;
            // 
            // nameP1SubPanel
            // 
            this.nameP1SubPanel.Controls.Add(this.p1CharactersLabel);
            this.nameP1SubPanel.Controls.Add(this.p1UpDown);
            this.nameP1SubPanel.Controls.Add(this.p1TextBox);
            this.nameP1SubPanel.Controls.Add(this.p1TextLabel);
            this.nameP1SubPanel.Location = new System.Drawing.Point(255, 0);
            this.nameP1SubPanel.Margin = new System.Windows.Forms.Padding(0);
            this.nameP1SubPanel.Name = "nameP1SubPanel";
            this.nameP1SubPanel.Size = new System.Drawing.Size(121, 36);
            this.nameP1SubPanel.TabIndex = 3;
            // 
            // p1CharactersLabel
            // 
            this.p1CharactersLabel.AutoSize = true;
            this.p1CharactersLabel.Location = new System.Drawing.Point(6, 11);
            this.p1CharactersLabel.Name = "p1CharactersLabel";
            this.p1CharactersLabel.Size = new System.Drawing.Size(61, 13);
            this.p1CharactersLabel.TabIndex = 3;
            this.p1CharactersLabel.Text = "Characters:";
            this.p1CharactersLabel.Visible = false;
            // 
            // p1UpDown
            // 
            this.p1UpDown.Location = new System.Drawing.Point(72, 8);
            this.p1UpDown.Maximum = new decimal(new int[] {
            8,
            0,
            0,
            0});
            this.p1UpDown.Name = "p1UpDown";
            this.p1UpDown.Size = new System.Drawing.Size(32, 20);
            this.p1UpDown.TabIndex = 4;
            this.p1UpDown.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.p1UpDown.Visible = false;
            this.p1UpDown.ValueChanged += new System.EventHandler(this.p1UpDown_ValueChanged);
            // 
            // p1TextBox
            // 
            this.p1TextBox.CharacterCasing = System.Windows.Forms.CharacterCasing.Upper;
            this.p1TextBox.Location = new System.Drawing.Point(40, 8);
            this.p1TextBox.MaxLength = 8;
            this.p1TextBox.Name = "p1TextBox";
            this.p1TextBox.Size = new System.Drawing.Size(70, 20);
            this.p1TextBox.TabIndex = 4;
            this.p1TextBox.Visible = false;
            this.p1TextBox.TextChanged += new System.EventHandler(this.p1TextBox_TextChanged);
            this.p1TextBox.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.p1TextBox_KeyPress);
            // 
            // p1TextLabel
            // 
            this.p1TextLabel.AutoSize = true;
            this.p1TextLabel.Location = new System.Drawing.Point(3, 11);
            this.p1TextLabel.Name = "p1TextLabel";
            this.p1TextLabel.Size = new System.Drawing.Size(31, 13);
            this.p1TextLabel.TabIndex = 4;
            this.p1TextLabel.Text = "Text:";
            this.p1TextLabel.Visible = false;
            // 
            // p1Label
            // 
            this.p1Label.AutoSize = true;
            this.p1Label.Location = new System.Drawing.Point(12, 11);
            this.p1Label.Name = "p1Label";
            this.p1Label.Size = new System.Drawing.Size(38, 13);
            this.p1Label.TabIndex = 1;
            this.p1Label.Text = "Part 1:";
            // 
            // p1ComboBox
            // 
            this.p1ComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.p1ComboBox.FormattingEnabled = true;
            this.p1ComboBox.Location = new System.Drawing.Point(56, 8);
            this.p1ComboBox.Name = "p1ComboBox";
            this.p1ComboBox.Size = new System.Drawing.Size(196, 21);
            this.p1ComboBox.TabIndex = 2;
            // 
            // nameP2Panel
            // 
            this.nameP2Panel.Controls.Add(this.p2Label);
            this.nameP2Panel.Controls.Add(this.p2ComboBox);
            this.nameP2Panel.Controls.Add(this.p2CharactersLabel);
            this.nameP2Panel.Controls.Add(this.p2TextLabel);
            this.nameP2Panel.Controls.Add(this.p2UpDown);
            this.nameP2Panel.Controls.Add(this.p2TextBox);
            this.nameP2Panel.Location = new System.Drawing.Point(0, 36);
            this.nameP2Panel.Margin = new System.Windows.Forms.Padding(0);
            this.nameP2Panel.Name = "nameP2Panel";
            this.nameP2Panel.Size = new System.Drawing.Size(376, 36);
            this.nameP2Panel.TabIndex = 1;
            // 
            // p2Label
            // 
            this.p2Label.AutoSize = true;
            this.p2Label.Location = new System.Drawing.Point(12, 11);
            this.p2Label.Name = "p2Label";
            this.p2Label.Size = new System.Drawing.Size(38, 13);
            this.p2Label.TabIndex = 5;
            this.p2Label.Text = "Part 2:";
            // 
            // p2ComboBox
            // 
            this.p2ComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.p2ComboBox.FormattingEnabled = true;
            this.p2ComboBox.Location = new System.Drawing.Point(56, 8);
            this.p2ComboBox.Name = "p2ComboBox";
            this.p2ComboBox.Size = new System.Drawing.Size(196, 21);
            this.p2ComboBox.TabIndex = 6;
            // 
            // p2CharactersLabel
            // 
            this.p2CharactersLabel.AutoSize = true;
            this.p2CharactersLabel.Location = new System.Drawing.Point(261, 11);
            this.p2CharactersLabel.Name = "p2CharactersLabel";
            this.p2CharactersLabel.Size = new System.Drawing.Size(61, 13);
            this.p2CharactersLabel.TabIndex = 7;
            this.p2CharactersLabel.Text = "Characters:";
            this.p2CharactersLabel.Visible = false;
            // 
            // p2TextLabel
            // 
            this.p2TextLabel.AutoSize = true;
            this.p2TextLabel.Location = new System.Drawing.Point(258, 10);
            this.p2TextLabel.Name = "p2TextLabel";
            this.p2TextLabel.Size = new System.Drawing.Size(31, 13);
            this.p2TextLabel.TabIndex = 10;
            this.p2TextLabel.Text = "Text:";
            this.p2TextLabel.Visible = false;
            // 
            // p2UpDown
            // 
            this.p2UpDown.Location = new System.Drawing.Point(327, 8);
            this.p2UpDown.Maximum = new decimal(new int[] {
            8,
            0,
            0,
            0});
            this.p2UpDown.Name = "p2UpDown";
            this.p2UpDown.Size = new System.Drawing.Size(32, 20);
            this.p2UpDown.TabIndex = 8;
            this.p2UpDown.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.p2UpDown.Visible = false;
            this.p2UpDown.ValueChanged += new System.EventHandler(this.p2UpDown_ValueChanged);
            // 
            // p2TextBox
            // 
            this.p2TextBox.CharacterCasing = System.Windows.Forms.CharacterCasing.Upper;
            this.p2TextBox.Location = new System.Drawing.Point(295, 8);
            this.p2TextBox.MaxLength = 8;
            this.p2TextBox.Name = "p2TextBox";
            this.p2TextBox.Size = new System.Drawing.Size(70, 20);
            this.p2TextBox.TabIndex = 8;
            this.p2TextBox.Visible = false;
            this.p2TextBox.TextChanged += new System.EventHandler(this.p2TextBox_TextChanged);
            this.p2TextBox.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.p2TextBox_KeyPress);
            // 
            // nameIndexPanel
            // 
            this.nameIndexPanel.Controls.Add(this.indexLabel);
            this.nameIndexPanel.Controls.Add(this.indexComboBox);
            this.nameIndexPanel.Location = new System.Drawing.Point(0, 72);
            this.nameIndexPanel.Margin = new System.Windows.Forms.Padding(0);
            this.nameIndexPanel.Name = "nameIndexPanel";
            this.nameIndexPanel.Size = new System.Drawing.Size(376, 36);
            this.nameIndexPanel.TabIndex = 2;
            // 
            // indexLabel
            // 
            this.indexLabel.AutoSize = true;
            this.indexLabel.Location = new System.Drawing.Point(12, 11);
            this.indexLabel.Name = "indexLabel";
            this.indexLabel.Size = new System.Drawing.Size(36, 13);
            this.indexLabel.TabIndex = 9;
            this.indexLabel.Text = "Index:";
            // 
            // indexComboBox
            // 
            this.indexComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.indexComboBox.FormattingEnabled = true;
            this.indexComboBox.Location = new System.Drawing.Point(56, 8);
            this.indexComboBox.Name = "indexComboBox";
            this.indexComboBox.Size = new System.Drawing.Size(196, 21);
            this.indexComboBox.TabIndex = 10;
            // 
            // nameDynamicIndexPanel
            // 
            this.nameDynamicIndexPanel.Controls.Add(this.dynamicIndexCheckBox);
            this.nameDynamicIndexPanel.Location = new System.Drawing.Point(0, 108);
            this.nameDynamicIndexPanel.Margin = new System.Windows.Forms.Padding(0);
            this.nameDynamicIndexPanel.Name = "nameDynamicIndexPanel";
            this.nameDynamicIndexPanel.Size = new System.Drawing.Size(376, 36);
            this.nameDynamicIndexPanel.TabIndex = 3;
            // 
            // dynamicIndexCheckBox
            // 
            this.dynamicIndexCheckBox.AutoSize = true;
            this.dynamicIndexCheckBox.Location = new System.Drawing.Point(56, 7);
            this.dynamicIndexCheckBox.Name = "dynamicIndexCheckBox";
            this.dynamicIndexCheckBox.Size = new System.Drawing.Size(167, 17);
            this.dynamicIndexCheckBox.TabIndex = 11;
            this.dynamicIndexCheckBox.Text = "Enable Server-assigned Index";
            this.dynamicIndexCheckBox.UseVisualStyleBackColor = true;
            // 
            // nameFormatPanel
            // 
            this.nameFormatPanel.Controls.Add(this.label16);
            this.nameFormatPanel.Controls.Add(this.formatTextBox);
            this.nameFormatPanel.Controls.Add(this.sampleTextBox);
            this.nameFormatPanel.Controls.Add(this.label17);
            this.nameFormatPanel.Location = new System.Drawing.Point(0, 144);
            this.nameFormatPanel.Margin = new System.Windows.Forms.Padding(0);
            this.nameFormatPanel.Name = "nameFormatPanel";
            this.nameFormatPanel.Size = new System.Drawing.Size(376, 70);
            this.nameFormatPanel.TabIndex = 4;
            // 
            // label16
            // 
            this.label16.AutoSize = true;
            this.label16.Location = new System.Drawing.Point(45, 17);
            this.label16.Name = "label16";
            this.label16.Size = new System.Drawing.Size(72, 13);
            this.label16.TabIndex = 12;
            this.label16.Text = "Format String:";
            // 
            // formatTextBox
            // 
            this.formatTextBox.Location = new System.Drawing.Point(48, 33);
            this.formatTextBox.MaxLength = 10;
            this.formatTextBox.Name = "formatTextBox";
            this.formatTextBox.ReadOnly = true;
            this.formatTextBox.Size = new System.Drawing.Size(120, 20);
            this.formatTextBox.TabIndex = 13;
            // 
            // sampleTextBox
            // 
            this.sampleTextBox.Location = new System.Drawing.Point(212, 33);
            this.sampleTextBox.MaxLength = 10;
            this.sampleTextBox.Name = "sampleTextBox";
            this.sampleTextBox.ReadOnly = true;
            this.sampleTextBox.Size = new System.Drawing.Size(120, 20);
            this.sampleTextBox.TabIndex = 15;
            // 
            // label17
            // 
            this.label17.AutoSize = true;
            this.label17.Location = new System.Drawing.Point(209, 17);
            this.label17.Name = "label17";
            this.label17.Size = new System.Drawing.Size(116, 13);
            this.label17.TabIndex = 14;
            this.label17.Text = "Sample Session Name:";
            // 
            // threePartRadioButton
            // 
            this.threePartRadioButton.AutoSize = true;
            this.threePartRadioButton.Location = new System.Drawing.Point(20, 70);
            this.threePartRadioButton.Name = "threePartRadioButton";
            this.threePartRadioButton.Size = new System.Drawing.Size(246, 17);
            this.threePartRadioButton.TabIndex = 2;
            this.threePartRadioButton.TabStop = true;
            this.threePartRadioButton.Text = "Generate session names using a three-part rule";
            this.threePartRadioButton.UseVisualStyleBackColor = true;
            // 
            // idBasedRadioButton
            // 
            this.idBasedRadioButton.AutoSize = true;
            this.idBasedRadioButton.Location = new System.Drawing.Point(20, 47);
            this.idBasedRadioButton.Name = "idBasedRadioButton";
            this.idBasedRadioButton.Size = new System.Drawing.Size(293, 17);
            this.idBasedRadioButton.TabIndex = 1;
            this.idBasedRadioButton.TabStop = true;
            this.idBasedRadioButton.Text = "Generate session names from the user or computer name";
            this.idBasedRadioButton.UseVisualStyleBackColor = true;
            // 
            // fixedNameRadioButton
            // 
            this.fixedNameRadioButton.AutoSize = true;
            this.fixedNameRadioButton.Location = new System.Drawing.Point(20, 24);
            this.fixedNameRadioButton.Name = "fixedNameRadioButton";
            this.fixedNameRadioButton.Size = new System.Drawing.Size(299, 17);
            this.fixedNameRadioButton.TabIndex = 0;
            this.fixedNameRadioButton.TabStop = true;
            this.fixedNameRadioButton.Text = "Use session names specified in the Emulation Configurator";
            this.fixedNameRadioButton.UseVisualStyleBackColor = true;
            // 
            // policiesPanel
            // 
            this.policiesPanel.Controls.Add(this.policiesGroupBox);
            this.policiesPanel.Controls.Add(this.restoreDefaultsButton);
            this.policiesPanel.Location = new System.Drawing.Point(0, 0);
            this.policiesPanel.Name = "policiesPanel";
            this.policiesPanel.Size = new System.Drawing.Size(403, 390);
            this.policiesPanel.Text = "Policies";
            // 
            // policiesGroupBox
            // 
            this.policiesGroupBox.Controls.Add(this.policyTreeView);
            this.policiesGroupBox.Location = new System.Drawing.Point(8, 10);
            this.policiesGroupBox.Name = "policiesGroupBox";
            this.policiesGroupBox.Size = new System.Drawing.Size(387, 340);
            this.policiesGroupBox.TabIndex = 0;
            this.policiesGroupBox.TabStop = false;
            this.policiesGroupBox.Text = "Client Policies";
            // 
            // policyTreeView
            // 
            this.policyTreeView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.policyTreeView.ImageIndex = 1;
            this.policyTreeView.Location = new System.Drawing.Point(3, 16);
            this.policyTreeView.Name = "policyTreeView";
            this.policyTreeView.SelectedImageIndex = 1;
            this.policyTreeView.Size = new System.Drawing.Size(381, 321);
            this.policyTreeView.TabIndex = 0;
            this.policyTreeView.MouseMove += new System.Windows.Forms.MouseEventHandler(this.policyTreeView_MouseMove);
            // 
            // restoreDefaultsButton
            // 
            this.restoreDefaultsButton.Location = new System.Drawing.Point(294, 356);
            this.restoreDefaultsButton.Name = "restoreDefaultsButton";
            this.restoreDefaultsButton.Size = new System.Drawing.Size(97, 23);
            this.restoreDefaultsButton.TabIndex = 1;
            this.restoreDefaultsButton.Text = "Restore &Defaults";
            this.restoreDefaultsButton.UseVisualStyleBackColor = true;
            this.restoreDefaultsButton.Click += new System.EventHandler(this.restoreDefaultsButton_Click);
            // 
            // ClientConfigForm
            // 
            this.AcceptButton = this.okButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.cancelButton;
            this.ClientSize = new System.Drawing.Size(634, 448);
            this.Controls.Add(this.splitContainer);
            this.Controls.Add(this.configPanel);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.applyButton);
            this.Controls.Add(this.cancelButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ClientConfigForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "SolriZa 5250 Emulation Configuration";
            this.Load += new System.EventHandler(this.ClientConfigForm_Load);
            this.splitContainer.Panel1.ResumeLayout(false);
            this.splitContainer.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer)).EndInit();
            this.splitContainer.ResumeLayout(false);
            this.panelManager.ResumeLayout(false);
            this.tcpipBasicPanel.ResumeLayout(false);
            this.hostsGroupBox.ResumeLayout(false);
            this.userIdGroupBox.ResumeLayout(false);
            this.userIdGroupBox.PerformLayout();
            this.tcpipAdvancedPanel.ResumeLayout(false);
            this.keepAliveGroupBox.ResumeLayout(false);
            this.keepAliveGroupBox.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.kaIntervalNumUpDown)).EndInit();
            this.ftpGroupBox.ResumeLayout(false);
            this.ftpGroupBox.PerformLayout();
            this.socksGroupBox.ResumeLayout(false);
            this.socksGroupBox.PerformLayout();
            this.lpdGroupBox.ResumeLayout(false);
            this.lpdGroupBox.PerformLayout();
            this.telnetGroupBox.ResumeLayout(false);
            this.telnetGroupBox.PerformLayout();
            this.emulConfigPanel.ResumeLayout(false);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.sessionNamingPanel.ResumeLayout(false);
            this.namingGroupBox.ResumeLayout(false);
            this.namingGroupBox.PerformLayout();
            this.namingOptionsGroupBox.ResumeLayout(false);
            this.namingOptionFlowLayoutPanel.ResumeLayout(false);
            this.nameP1Panel.ResumeLayout(false);
            this.nameP1Panel.PerformLayout();
            this.nameP1SubPanel.ResumeLayout(false);
            this.nameP1SubPanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.p1UpDown)).EndInit();
            this.nameP2Panel.ResumeLayout(false);
            this.nameP2Panel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.p2UpDown)).EndInit();
            this.nameIndexPanel.ResumeLayout(false);
            this.nameIndexPanel.PerformLayout();
            this.nameDynamicIndexPanel.ResumeLayout(false);
            this.nameDynamicIndexPanel.PerformLayout();
            this.nameFormatPanel.ResumeLayout(false);
            this.nameFormatPanel.PerformLayout();
            this.policiesPanel.ResumeLayout(false);
            this.policiesGroupBox.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.Panel configPanel;
        private System.Windows.Forms.ToolTip toolTip;
        private System.Windows.Forms.TreeView configTreeView;
        private System.Windows.Forms.Button okButton;
        private System.Windows.Forms.Button applyButton;
        private System.Windows.Forms.Button cancelButton;
        private System.Windows.Forms.SplitContainer splitContainer;
        private Brimelio.Controls.PanelManager panelManager;
        private Brimelio.Controls.ManagedPanel tcpipBasicPanel;
        private Brimelio.Controls.ManagedPanel tcpipAdvancedPanel;
        private Brimelio.Controls.ManagedPanel emulConfigPanel;
        private Brimelio.Controls.ManagedPanel sessionNamingPanel;
        private Brimelio.Controls.ManagedPanel policiesPanel;
        private System.Windows.Forms.GroupBox hostsGroupBox;
        private System.Windows.Forms.Button addButton;
        private System.Windows.Forms.Button editButton;
        private System.Windows.Forms.Button removeButton;
        private System.Windows.Forms.ListView hostListView;
        private System.Windows.Forms.ColumnHeader columnHeader1;
        private System.Windows.Forms.ColumnHeader columnHeader2;
        private System.Windows.Forms.ColumnHeader columnHeader3;
        private System.Windows.Forms.ColumnHeader columnHeader4;
        private System.Windows.Forms.GroupBox userIdGroupBox;
        private System.Windows.Forms.CheckBox caseSensitiveCheckBox;
        private System.Windows.Forms.Label confirmPasswordLabel;
        private Brimelio.Controls.FilteredTextBox confirmPasswordTextBox;
        private System.Windows.Forms.Label passwordLabel;
        private Brimelio.Controls.FilteredTextBox passwordTextBox;
        private System.Windows.Forms.TextBox userIdTextBox;
        private System.Windows.Forms.Label userIdLabel;
        private System.Windows.Forms.GroupBox keepAliveGroupBox;
        private System.Windows.Forms.Label kaSecndsLabel;
        private System.Windows.Forms.NumericUpDown kaIntervalNumUpDown;
        private System.Windows.Forms.Label kaIntervalLabel;
        private System.Windows.Forms.ComboBox kaModeComboBox;
        private System.Windows.Forms.GroupBox ftpGroupBox;
        private System.Windows.Forms.CheckBox ftpEnabledCheckBox;
        private System.Windows.Forms.Label ftpAddressLabel;
        private System.Windows.Forms.TextBox ftpAddressTextBox;
        private System.Windows.Forms.Label ftpPortLabel;
        private Brimelio.Controls.FilteredTextBox ftpPortTextBox;
        private System.Windows.Forms.GroupBox socksGroupBox;
        private System.Windows.Forms.CheckBox skEnabledCheckBox;
        private System.Windows.Forms.RadioButton sk4RadioButton;
        private System.Windows.Forms.RadioButton sk5RadioButton;
        private System.Windows.Forms.Label skAddressLabel;
        private System.Windows.Forms.TextBox sk4AddressTextBox;
        private System.Windows.Forms.TextBox sk5AddressTextBox;
        private System.Windows.Forms.Label skPortLabel;
        private Brimelio.Controls.FilteredTextBox sk4PortTextBox;
        private Brimelio.Controls.FilteredTextBox sk5PortTextBox;
        private System.Windows.Forms.CheckBox sk5ClearTextCheckBox;
        private System.Windows.Forms.Label sk4UsernameLabel;
        private System.Windows.Forms.TextBox sk4UsernameTextBox;
        private System.Windows.Forms.Label sk5UsernameLabel;
        private System.Windows.Forms.TextBox sk5UsernameTextBox;
        private System.Windows.Forms.Label sk5PasswordLabel;
        private System.Windows.Forms.TextBox sk5PasswordTextBox;
        private System.Windows.Forms.GroupBox lpdGroupBox;
        private System.Windows.Forms.Label lpdPortLabel;
        private Brimelio.Controls.FilteredTextBox lpdPortTextBox;
        private System.Windows.Forms.GroupBox telnetGroupBox;
        private System.Windows.Forms.CheckBox tnEnabledCheckBox;
        private System.Windows.Forms.Label tnAddressLabel;
        private System.Windows.Forms.TextBox tnAddressTextBox;
        private System.Windows.Forms.Label tnPortLabel;
        private Brimelio.Controls.FilteredTextBox tnPortTextBox;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Button launchButton;
        private System.Windows.Forms.TextBox textBox1;
        private System.Windows.Forms.Label p1Label;
        private System.Windows.Forms.ComboBox p1ComboBox;
        private System.Windows.Forms.Label p1CharactersLabel;
        private System.Windows.Forms.NumericUpDown p1UpDown;
        private System.Windows.Forms.Label p1TextLabel;
        private System.Windows.Forms.TextBox p1TextBox;
        private System.Windows.Forms.Label p2Label;
        private System.Windows.Forms.ComboBox p2ComboBox;
        private System.Windows.Forms.Label p2CharactersLabel;
        private System.Windows.Forms.NumericUpDown p2UpDown;
        private System.Windows.Forms.Label p2TextLabel;
        private System.Windows.Forms.TextBox p2TextBox;
        private System.Windows.Forms.Label indexLabel;
        private System.Windows.Forms.ComboBox indexComboBox;
        private System.Windows.Forms.CheckBox dynamicIndexCheckBox;
        private System.Windows.Forms.Label label16;
        private System.Windows.Forms.TextBox formatTextBox;
        private System.Windows.Forms.Label label17;
        private System.Windows.Forms.TextBox sampleTextBox;
        private System.Windows.Forms.GroupBox policiesGroupBox;
        private Brimelio.Controls.TriStateTreeView policyTreeView;
        private System.Windows.Forms.Button restoreDefaultsButton;
        private System.Windows.Forms.GroupBox namingGroupBox;
        private System.Windows.Forms.RadioButton fixedNameRadioButton;
        private System.Windows.Forms.GroupBox namingOptionsGroupBox;
        private System.Windows.Forms.RadioButton threePartRadioButton;
        private System.Windows.Forms.RadioButton idBasedRadioButton;
        private System.Windows.Forms.FlowLayoutPanel namingOptionFlowLayoutPanel;
        private System.Windows.Forms.Panel nameP1Panel;
        private System.Windows.Forms.Panel nameP2Panel;
        private System.Windows.Forms.Panel nameIndexPanel;
        private System.Windows.Forms.Panel nameDynamicIndexPanel;
        private System.Windows.Forms.Panel nameFormatPanel;
        private System.Windows.Forms.Panel nameP1SubPanel;
    }
}
