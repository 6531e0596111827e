namespace Brimelio.Manager.Console
{
    partial class SettingsForm
    {
        private System.ComponentModel.IContainer components;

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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SettingsForm));
            this.okButton = new System.Windows.Forms.Button();
            this.applyButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            this.settingsTabControl = new System.Windows.Forms.TabControl();
            this.generalTabPage = new System.Windows.Forms.TabPage();
            this.showConfigViewCheckBox = new System.Windows.Forms.CheckBox();
            this.showAllWarningsCheckBox = new System.Windows.Forms.CheckBox();
            this.intervalGroupBox = new System.Windows.Forms.GroupBox();
            this.label11 = new System.Windows.Forms.Label();
            this.intervalNumericUpDown = new System.Windows.Forms.NumericUpDown();
            this.label3 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.connectionGroupBox = new System.Windows.Forms.GroupBox();
            this.hostComboBox = new System.Windows.Forms.ComboBox();
            this.label6 = new System.Windows.Forms.Label();
            this.label12 = new System.Windows.Forms.Label();
            this.label10 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.portTextBox = new Brimelio.Controls.FilteredTextBox(this.components);
            this.label1 = new System.Windows.Forms.Label();
            this.label7 = new System.Windows.Forms.Label();
            this.discoveryTabPage = new System.Windows.Forms.TabPage();
            this.ipRangePanel = new System.Windows.Forms.Panel();
            this.addRangePanel = new System.Windows.Forms.Panel();
            this.addCancelButton = new System.Windows.Forms.Button();
            this.addRangeHeaderPanel = new System.Windows.Forms.Panel();
            this.label15 = new System.Windows.Forms.Label();
            this.label8 = new System.Windows.Forms.Label();
            this.netMaskTextBox = new Brimelio.Controls.IPAddressControl();
            this.endRangeTextBox = new Brimelio.Controls.IPAddressControl();
            this.label9 = new System.Windows.Forms.Label();
            this.startRangeTextBox = new Brimelio.Controls.IPAddressControl();
            this.label4 = new System.Windows.Forms.Label();
            this.saveButton = new System.Windows.Forms.Button();
            this.ipRangeToolStripContainer = new System.Windows.Forms.ToolStripContainer();
            this.ipRangeObjectListView = new Brimelio.Controls.ObjectListView();
            this.checkedOlvColumn = new Brimelio.Controls.OLVColumn();
            this.startOlvColumn = new Brimelio.Controls.OLVColumn();
            this.endOlvColumn = new Brimelio.Controls.OLVColumn();
            this.maskOlvColumn = new Brimelio.Controls.OLVColumn();
            this.ipRangeContextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.importToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.exportToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.importExportToolStripSeparator = new System.Windows.Forms.ToolStripSeparator();
            this.addToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.editToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.deleteToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.editToolStripSeparator = new System.Windows.Forms.ToolStripSeparator();
            this.scanSelectedToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.scanAllToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.scanToolStripSeparator = new System.Windows.Forms.ToolStripSeparator();
            this.enableAllToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.disableAllToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.ipRangeToolStrip = new System.Windows.Forms.ToolStrip();
            this.importToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.exportToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator = new System.Windows.Forms.ToolStripSeparator();
            this.addToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.editToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.deleteToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.scanSelectedToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.scanAllToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.enableAllToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.disableAllToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.ipRangeHeaderPanel = new System.Windows.Forms.Panel();
            this.label14 = new System.Windows.Forms.Label();
            this.advancedTabPage = new System.Windows.Forms.TabPage();
            this.groupImportExportGroupBox = new System.Windows.Forms.GroupBox();
            this.groupImportButton = new System.Windows.Forms.Button();
            this.label18 = new System.Windows.Forms.Label();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.reloadButton = new System.Windows.Forms.Button();
            this.importFileDialog = new System.Windows.Forms.OpenFileDialog();
            this.exportFileDialog = new System.Windows.Forms.SaveFileDialog();
            this.settingsTabControl.SuspendLayout();
            this.generalTabPage.SuspendLayout();
            this.intervalGroupBox.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.intervalNumericUpDown)).BeginInit();
            this.connectionGroupBox.SuspendLayout();
            this.discoveryTabPage.SuspendLayout();
            this.ipRangePanel.SuspendLayout();
            this.addRangePanel.SuspendLayout();
            this.addRangeHeaderPanel.SuspendLayout();
            this.ipRangeToolStripContainer.ContentPanel.SuspendLayout();
            this.ipRangeToolStripContainer.TopToolStripPanel.SuspendLayout();
            this.ipRangeToolStripContainer.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ipRangeObjectListView)).BeginInit();
            this.ipRangeContextMenuStrip.SuspendLayout();
            this.ipRangeToolStrip.SuspendLayout();
            this.ipRangeHeaderPanel.SuspendLayout();
            this.advancedTabPage.SuspendLayout();
            this.groupImportExportGroupBox.SuspendLayout();
            this.SuspendLayout();
            // 
            // okButton
            // 
            this.okButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.okButton.Location = new System.Drawing.Point(275, 349);
            this.okButton.Name = "okButton";
            this.okButton.Size = new System.Drawing.Size(75, 23);
            this.okButton.TabIndex = 1;
            this.okButton.Text = "&OK";
            this.okButton.UseVisualStyleBackColor = true;
            this.okButton.Click += new System.EventHandler(this.okButton_Click);
            // 
            // applyButton
            // 
            this.applyButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.applyButton.Enabled = false;
            this.applyButton.Location = new System.Drawing.Point(356, 349);
            this.applyButton.Name = "applyButton";
            this.applyButton.Size = new System.Drawing.Size(75, 23);
            this.applyButton.TabIndex = 2;
            this.applyButton.Text = "&Apply";
            this.applyButton.UseVisualStyleBackColor = true;
            this.applyButton.Click += new System.EventHandler(this.applyButton_Click);
            // 
            // cancelButton
            // 
            this.cancelButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Location = new System.Drawing.Point(437, 349);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(75, 23);
            this.cancelButton.TabIndex = 3;
            this.cancelButton.Text = "&Cancel";
            this.cancelButton.UseVisualStyleBackColor = true;
            this.cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
            // 
            // settingsTabControl
            // 
            this.settingsTabControl.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.settingsTabControl.Controls.Add(this.generalTabPage);
            this.settingsTabControl.Controls.Add(this.discoveryTabPage);
            this.settingsTabControl.Controls.Add(this.advancedTabPage);
            this.settingsTabControl.Location = new System.Drawing.Point(12, 12);
            this.settingsTabControl.Name = "settingsTabControl";
            this.settingsTabControl.SelectedIndex = 0;
            this.settingsTabControl.Size = new System.Drawing.Size(500, 331);
            this.settingsTabControl.TabIndex = 0;
            this.settingsTabControl.SelectedIndexChanged += new System.EventHandler(this.settingsTabControl_SelectedIndexChanged);
            // 
            // generalTabPage
            // 
            this.generalTabPage.Controls.Add(this.showConfigViewCheckBox);
            this.generalTabPage.Controls.Add(this.showAllWarningsCheckBox);
            this.generalTabPage.Controls.Add(this.intervalGroupBox);
            this.generalTabPage.Controls.Add(this.connectionGroupBox);
            this.generalTabPage.Location = new System.Drawing.Point(4, 22);
            this.generalTabPage.Name = "generalTabPage";
            this.generalTabPage.Padding = new System.Windows.Forms.Padding(3);
            this.generalTabPage.Size = new System.Drawing.Size(492, 305);
            this.generalTabPage.TabIndex = 0;
            this.generalTabPage.Text = "General";
            // 
            // showConfigViewCheckBox
            // 
            this.showConfigViewCheckBox.AutoSize = true;
            this.showConfigViewCheckBox.Location = new System.Drawing.Point(18, 239);
            this.showConfigViewCheckBox.Name = "showConfigViewCheckBox";
            this.showConfigViewCheckBox.Size = new System.Drawing.Size(403, 17);
            this.showConfigViewCheckBox.TabIndex = 0;
            this.showConfigViewCheckBox.Text = "Show Client Configuration Tab    (Hidden by default to minimize resource usage.)";
            this.toolTip.SetToolTip(this.showConfigViewCheckBox, "Show/hide the \"Client configuration\" tab within the Manager Console.");
            this.showConfigViewCheckBox.UseVisualStyleBackColor = true;
            this.showConfigViewCheckBox.CheckedChanged += new System.EventHandler(this.showConfigViewCheckBox_CheckedChanged);
            // 
            // showAllWarningsCheckBox
            // 
            this.showAllWarningsCheckBox.AutoSize = true;
            this.showAllWarningsCheckBox.Checked = true;
            this.showAllWarningsCheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
            this.showAllWarningsCheckBox.Location = new System.Drawing.Point(18, 272);
            this.showAllWarningsCheckBox.Name = "showAllWarningsCheckBox";
            this.showAllWarningsCheckBox.Size = new System.Drawing.Size(203, 17);
            this.showAllWarningsCheckBox.TabIndex = 3;
            this.showAllWarningsCheckBox.Text = "Show all warning dialogs and prompts";
            this.toolTip.SetToolTip(this.showAllWarningsCheckBox, "Re-enable any warning dialogs or prompts that have been hidden.");
            this.showAllWarningsCheckBox.UseVisualStyleBackColor = true;
            // 
            // intervalGroupBox
            // 
            this.intervalGroupBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.intervalGroupBox.Controls.Add(this.label11);
            this.intervalGroupBox.Controls.Add(this.intervalNumericUpDown);
            this.intervalGroupBox.Controls.Add(this.label3);
            this.intervalGroupBox.Controls.Add(this.label2);
            this.intervalGroupBox.Location = new System.Drawing.Point(6, 158);
            this.intervalGroupBox.Name = "intervalGroupBox";
            this.intervalGroupBox.Size = new System.Drawing.Size(480, 71);
            this.intervalGroupBox.TabIndex = 1;
            this.intervalGroupBox.TabStop = false;
            this.intervalGroupBox.Text = "Console refresh interval";
            // 
            // label11
            // 
            this.label11.AutoSize = true;
            this.label11.Location = new System.Drawing.Point(9, 22);
            this.label11.Margin = new System.Windows.Forms.Padding(6, 6, 3, 0);
            this.label11.Name = "label11";
            this.label11.Size = new System.Drawing.Size(386, 13);
            this.label11.TabIndex = 0;
            this.label11.Text = "Specify the interval in seconds for automatically refreshing the Manager Console.\r\n";
            // 
            // intervalNumericUpDown
            // 
            this.intervalNumericUpDown.Location = new System.Drawing.Point(67, 41);
            this.intervalNumericUpDown.Margin = new System.Windows.Forms.Padding(3, 6, 0, 3);
            this.intervalNumericUpDown.Maximum = new decimal(new int[] {
            1200,
            0,
            0,
            0});
            this.intervalNumericUpDown.Minimum = new decimal(new int[] {
            60,
            0,
            0,
            0});
            this.intervalNumericUpDown.Name = "intervalNumericUpDown";
            this.intervalNumericUpDown.Size = new System.Drawing.Size(100, 20);
            this.intervalNumericUpDown.TabIndex = 2;
            this.toolTip.SetToolTip(this.intervalNumericUpDown, "The interval in seconds for automatically refreshing the Manager Console.\r\n(Minimum: 60 sec)");
            this.intervalNumericUpDown.Value = new decimal(new int[] {
            10,
            0,
            0,
            0});
            this.intervalNumericUpDown.ValueChanged += new System.EventHandler(this.intervalNumericUpDown_ValueChanged);
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(170, 43);
            this.label3.Margin = new System.Windows.Forms.Padding(3, 6, 0, 3);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(47, 13);
            this.label3.TabIndex = 3;
            this.label3.Text = "seconds";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(19, 43);
            this.label2.Margin = new System.Windows.Forms.Padding(3, 6, 0, 3);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(45, 13);
            this.label2.TabIndex = 1;
            this.label2.Text = "&Interval:";
            // 
            // connectionGroupBox
            // 
            this.connectionGroupBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.connectionGroupBox.Controls.Add(this.hostComboBox);
            this.connectionGroupBox.Controls.Add(this.label6);
            this.connectionGroupBox.Controls.Add(this.label12);
            this.connectionGroupBox.Controls.Add(this.label10);
            this.connectionGroupBox.Controls.Add(this.label5);
            this.connectionGroupBox.Controls.Add(this.portTextBox);
            this.connectionGroupBox.Controls.Add(this.label1);
            this.connectionGroupBox.Controls.Add(this.label7);
            this.connectionGroupBox.Location = new System.Drawing.Point(6, 6);
            this.connectionGroupBox.Name = "connectionGroupBox";
            this.connectionGroupBox.Size = new System.Drawing.Size(480, 146);
            this.connectionGroupBox.TabIndex = 0;
            this.connectionGroupBox.TabStop = false;
            this.connectionGroupBox.Text = "Manager connection";
            // 
            // hostComboBox
            // 
            this.hostComboBox.AutoCompleteMode = System.Windows.Forms.AutoCompleteMode.Suggest;
            this.hostComboBox.AutoCompleteSource = System.Windows.Forms.AutoCompleteSource.ListItems;
            this.hostComboBox.FormattingEnabled = true;
            this.hostComboBox.Location = new System.Drawing.Point(57, 41);
            this.hostComboBox.Name = "hostComboBox";
            this.hostComboBox.Size = new System.Drawing.Size(240, 21);
            this.hostComboBox.TabIndex = 2;
            this.toolTip.SetToolTip(this.hostComboBox, "The host name or IP address of the Manager Server.\r\n(Default: localhost)");
            this.hostComboBox.KeyUp += new System.Windows.Forms.KeyEventHandler(this.hostComboBox_KeyUp);
            // 
            // label6
            // 
            this.label6.Location = new System.Drawing.Point(217, 97);
            this.label6.Margin = new System.Windows.Forms.Padding(3, 3, 3, 0);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(254, 43);
            this.label6.TabIndex = 7;
            this.label6.Text = "Only change this value if the port conflicts with another service. This should be the same value as configured on the Manager Server.";
            // 
            // label12
            // 
            this.label12.AutoSize = true;
            this.label12.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label12.Location = new System.Drawing.Point(177, 97);
            this.label12.Name = "label12";
            this.label12.Size = new System.Drawing.Size(38, 13);
            this.label12.TabIndex = 6;
            this.label12.Text = "Note:";
            // 
            // label10
            // 
            this.label10.AutoSize = true;
            this.label10.Location = new System.Drawing.Point(9, 74);
            this.label10.Margin = new System.Windows.Forms.Padding(3, 6, 3, 0);
            this.label10.Name = "label10";
            this.label10.Size = new System.Drawing.Size(443, 13);
            this.label10.TabIndex = 3;
            this.label10.Text = "The TCP remoting port is used for communicaton between the Manager Console and Server.";
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(9, 22);
            this.label5.Margin = new System.Windows.Forms.Padding(6, 6, 3, 0);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(289, 13);
            this.label5.TabIndex = 0;
            this.label5.Text = "Specify the host name or IP address of the Manager Server.";
            // 
            // portTextBox
            // 
            this.portTextBox.InvalidChars = ((System.Collections.Generic.List<char>)(resources.GetObject("portTextBox.InvalidChars")));
            this.portTextBox.InvalidKeys = ((System.Collections.Generic.List<System.Windows.Forms.Keys>)(resources.GetObject("portTextBox.InvalidKeys")));
            this.portTextBox.Location = new System.Drawing.Point(57, 94);
            this.portTextBox.MaximumValue = 65535;
            this.portTextBox.Name = "portTextBox";
            this.portTextBox.Size = new System.Drawing.Size(100, 20);
            this.portTextBox.TabIndex = 5;
            this.portTextBox.Text = "11132";
            this.toolTip.SetToolTip(this.portTextBox, "The TCP port on which to communicate with the Manager Server.\r\n(Default: 11132)");
            this.portTextBox.WarningCaption = "";
            this.portTextBox.WarningText = "";
            this.portTextBox.TextChanged += new System.EventHandler(this.portTextBox_TextChanged);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(19, 97);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(29, 13);
            this.label1.TabIndex = 4;
            this.label1.Text = "&Port:";
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(19, 44);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(32, 13);
            this.label7.TabIndex = 1;
            this.label7.Text = "&Host:";
            // 
            // discoveryTabPage
            // 
            this.discoveryTabPage.Controls.Add(this.ipRangePanel);
            this.discoveryTabPage.Location = new System.Drawing.Point(4, 22);
            this.discoveryTabPage.Name = "discoveryTabPage";
            this.discoveryTabPage.Padding = new System.Windows.Forms.Padding(3);
            this.discoveryTabPage.Size = new System.Drawing.Size(492, 305);
            this.discoveryTabPage.TabIndex = 1;
            this.discoveryTabPage.Text = "Discovery";
            this.discoveryTabPage.UseVisualStyleBackColor = true;
            // 
            // ipRangePanel
            // 
            this.ipRangePanel.BackColor = System.Drawing.Color.Gray;
            this.ipRangePanel.Controls.Add(this.addRangePanel);
            this.ipRangePanel.Controls.Add(this.ipRangeToolStripContainer);
            this.ipRangePanel.Controls.Add(this.ipRangeHeaderPanel);
            this.ipRangePanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ipRangePanel.ForeColor = System.Drawing.Color.WhiteSmoke;
            this.ipRangePanel.Location = new System.Drawing.Point(3, 3);
            this.ipRangePanel.Name = "ipRangePanel";
            this.ipRangePanel.Size = new System.Drawing.Size(486, 299);
            this.ipRangePanel.TabIndex = 0;
            // 
            // addRangePanel
            // 
            this.addRangePanel.BackColor = System.Drawing.Color.Gray;
            this.addRangePanel.Controls.Add(this.addCancelButton);
            this.addRangePanel.Controls.Add(this.addRangeHeaderPanel);
            this.addRangePanel.Controls.Add(this.label8);
            this.addRangePanel.Controls.Add(this.netMaskTextBox);
            this.addRangePanel.Controls.Add(this.endRangeTextBox);
            this.addRangePanel.Controls.Add(this.label9);
            this.addRangePanel.Controls.Add(this.startRangeTextBox);
            this.addRangePanel.Controls.Add(this.label4);
            this.addRangePanel.Controls.Add(this.saveButton);
            this.addRangePanel.Location = new System.Drawing.Point(231, 30);
            this.addRangePanel.Name = "addRangePanel";
            this.addRangePanel.Size = new System.Drawing.Size(251, 169);
            this.addRangePanel.TabIndex = 8;
            this.addRangePanel.Visible = false;
            // 
            // addCancelButton
            // 
            this.addCancelButton.ForeColor = System.Drawing.Color.Black;
            this.addCancelButton.Location = new System.Drawing.Point(160, 133);
            this.addCancelButton.Name = "addCancelButton";
            this.addCancelButton.Size = new System.Drawing.Size(75, 23);
            this.addCancelButton.TabIndex = 8;
            this.addCancelButton.Text = "&Cancel";
            this.addCancelButton.UseVisualStyleBackColor = true;
            this.addCancelButton.Click += new System.EventHandler(this.addCancelButton_Click);
            // 
            // addRangeHeaderPanel
            // 
            this.addRangeHeaderPanel.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
            this.addRangeHeaderPanel.Controls.Add(this.label15);
            this.addRangeHeaderPanel.Dock = System.Windows.Forms.DockStyle.Top;
            this.addRangeHeaderPanel.ForeColor = System.Drawing.Color.WhiteSmoke;
            this.addRangeHeaderPanel.Location = new System.Drawing.Point(0, 0);
            this.addRangeHeaderPanel.Margin = new System.Windows.Forms.Padding(0);
            this.addRangeHeaderPanel.Name = "addRangeHeaderPanel";
            this.addRangeHeaderPanel.Size = new System.Drawing.Size(251, 24);
            this.addRangeHeaderPanel.TabIndex = 1;
            // 
            // label15
            // 
            this.label15.AutoSize = true;
            this.label15.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label15.Location = new System.Drawing.Point(12, 5);
            this.label15.Name = "label15";
            this.label15.Size = new System.Drawing.Size(94, 15);
            this.label15.TabIndex = 1;
            this.label15.Text = "Add IP Range";
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.ForeColor = System.Drawing.Color.WhiteSmoke;
            this.label8.Location = new System.Drawing.Point(12, 36);
            this.label8.Margin = new System.Windows.Forms.Padding(12, 12, 3, 0);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(45, 13);
            this.label8.TabIndex = 1;
            this.label8.Text = "Start IP:";
            // 
            // netMaskTextBox
            // 
            this.netMaskTextBox.AllowInternalTab = false;
            this.netMaskTextBox.AutoHeight = true;
            this.netMaskTextBox.BackColor = System.Drawing.SystemColors.Window;
            this.netMaskTextBox.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.netMaskTextBox.Cursor = System.Windows.Forms.Cursors.IBeam;
            this.netMaskTextBox.ForeColor = System.Drawing.Color.Black;
            this.netMaskTextBox.Location = new System.Drawing.Point(91, 101);
            this.netMaskTextBox.MinimumSize = new System.Drawing.Size(87, 20);
            this.netMaskTextBox.Name = "netMaskTextBox";
            this.netMaskTextBox.ReadOnly = false;
            this.netMaskTextBox.Size = new System.Drawing.Size(144, 20);
            this.netMaskTextBox.TabIndex = 6;
            this.netMaskTextBox.Text = "255.255.255.0";
            this.netMaskTextBox.Enter += new System.EventHandler(this.IPAddressControl_Enter);
            this.netMaskTextBox.KeyDown += new System.Windows.Forms.KeyEventHandler(this.IPAddressControl_KeyDown);
            this.netMaskTextBox.Leave += new System.EventHandler(this.IPAddressControl_Leave);
            // 
            // endRangeTextBox
            // 
            this.endRangeTextBox.AllowInternalTab = false;
            this.endRangeTextBox.AutoHeight = true;
            this.endRangeTextBox.BackColor = System.Drawing.SystemColors.Window;
            this.endRangeTextBox.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.endRangeTextBox.Cursor = System.Windows.Forms.Cursors.IBeam;
            this.endRangeTextBox.ForeColor = System.Drawing.Color.Black;
            this.endRangeTextBox.Location = new System.Drawing.Point(91, 67);
            this.endRangeTextBox.MinimumSize = new System.Drawing.Size(87, 20);
            this.endRangeTextBox.Name = "endRangeTextBox";
            this.endRangeTextBox.ReadOnly = false;
            this.endRangeTextBox.Size = new System.Drawing.Size(144, 20);
            this.endRangeTextBox.TabIndex = 4;
            this.endRangeTextBox.Text = "0.0.0.0";
            this.endRangeTextBox.Enter += new System.EventHandler(this.IPAddressControl_Enter);
            this.endRangeTextBox.KeyDown += new System.Windows.Forms.KeyEventHandler(this.IPAddressControl_KeyDown);
            this.endRangeTextBox.Leave += new System.EventHandler(this.IPAddressControl_Leave);
            // 
            // label9
            // 
            this.label9.AutoSize = true;
            this.label9.ForeColor = System.Drawing.Color.WhiteSmoke;
            this.label9.Location = new System.Drawing.Point(12, 70);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(42, 13);
            this.label9.TabIndex = 3;
            this.label9.Text = "End IP:";
            // 
            // startRangeTextBox
            // 
            this.startRangeTextBox.AllowInternalTab = false;
            this.startRangeTextBox.AutoHeight = true;
            this.startRangeTextBox.BackColor = System.Drawing.SystemColors.Window;
            this.startRangeTextBox.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.startRangeTextBox.Cursor = System.Windows.Forms.Cursors.IBeam;
            this.startRangeTextBox.ForeColor = System.Drawing.Color.Black;
            this.startRangeTextBox.Location = new System.Drawing.Point(91, 33);
            this.startRangeTextBox.MinimumSize = new System.Drawing.Size(87, 20);
            this.startRangeTextBox.Name = "startRangeTextBox";
            this.startRangeTextBox.ReadOnly = false;
            this.startRangeTextBox.Size = new System.Drawing.Size(144, 20);
            this.startRangeTextBox.TabIndex = 2;
            this.startRangeTextBox.Text = "0.0.0.0";
            this.startRangeTextBox.TextChanged += new System.EventHandler(this.startRangeTextBox_TextChanged);
            this.startRangeTextBox.Enter += new System.EventHandler(this.IPAddressControl_Enter);
            this.startRangeTextBox.KeyDown += new System.Windows.Forms.KeyEventHandler(this.IPAddressControl_KeyDown);
            this.startRangeTextBox.Leave += new System.EventHandler(this.IPAddressControl_Leave);
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.ForeColor = System.Drawing.Color.WhiteSmoke;
            this.label4.Location = new System.Drawing.Point(12, 104);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(73, 13);
            this.label4.TabIndex = 5;
            this.label4.Text = "Subnet Mask:";
            // 
            // saveButton
            // 
            this.saveButton.Enabled = false;
            this.saveButton.ForeColor = System.Drawing.Color.Black;
            this.saveButton.Location = new System.Drawing.Point(79, 133);
            this.saveButton.Name = "saveButton";
            this.saveButton.Size = new System.Drawing.Size(75, 23);
            this.saveButton.TabIndex = 7;
            this.saveButton.Text = "&Save";
            this.saveButton.UseVisualStyleBackColor = true;
            this.saveButton.Click += new System.EventHandler(this.saveButton_Click);
            // 
            // ipRangeToolStripContainer
            // 
            this.ipRangeToolStripContainer.BottomToolStripPanelVisible = false;
            // 
            // ipRangeToolStripContainer.ContentPanel
            // 
            this.ipRangeToolStripContainer.ContentPanel.Controls.Add(this.ipRangeObjectListView);
            this.ipRangeToolStripContainer.ContentPanel.Size = new System.Drawing.Size(486, 250);
            this.ipRangeToolStripContainer.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ipRangeToolStripContainer.LeftToolStripPanelVisible = false;
            this.ipRangeToolStripContainer.Location = new System.Drawing.Point(0, 24);
            this.ipRangeToolStripContainer.Name = "ipRangeToolStripContainer";
            this.ipRangeToolStripContainer.RightToolStripPanelVisible = false;
            this.ipRangeToolStripContainer.Size = new System.Drawing.Size(486, 275);
            this.ipRangeToolStripContainer.TabIndex = 15;
            this.ipRangeToolStripContainer.Text = "mainToolStripContainer";
            // 
            // ipRangeToolStripContainer.TopToolStripPanel
            // 
            this.ipRangeToolStripContainer.TopToolStripPanel.Controls.Add(this.ipRangeToolStrip);
            // 
            // ipRangeObjectListView
            // 
            this.ipRangeObjectListView.AllColumns.Add(this.checkedOlvColumn);
            this.ipRangeObjectListView.AllColumns.Add(this.startOlvColumn);
            this.ipRangeObjectListView.AllColumns.Add(this.endOlvColumn);
            this.ipRangeObjectListView.AllColumns.Add(this.maskOlvColumn);
            this.ipRangeObjectListView.AlternateRowBackColor = System.Drawing.Color.WhiteSmoke;
            this.ipRangeObjectListView.CellEditActivation = Brimelio.Controls.ObjectListView.CellEditActivateMode.DoubleClick;
            this.ipRangeObjectListView.CellEditTabChangesRows = true;
            this.ipRangeObjectListView.CellEditUseWholeCell = false;
            this.ipRangeObjectListView.CheckBoxes = true;
            this.ipRangeObjectListView.CheckedAspectName = "Enabled";
            this.ipRangeObjectListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.checkedOlvColumn,
            this.startOlvColumn,
            this.endOlvColumn,
            this.maskOlvColumn});
            this.ipRangeObjectListView.ContextMenuStrip = this.ipRangeContextMenuStrip;
            this.ipRangeObjectListView.Cursor = System.Windows.Forms.Cursors.Default;
            this.ipRangeObjectListView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ipRangeObjectListView.FullRowSelect = true;
            this.ipRangeObjectListView.GridLines = true;
            this.ipRangeObjectListView.HideSelection = false;
            this.ipRangeObjectListView.LabelEdit = true;
            this.ipRangeObjectListView.Location = new System.Drawing.Point(0, 0);
            this.ipRangeObjectListView.Name = "ipRangeObjectListView";
            this.ipRangeObjectListView.SelectColumnsOnRightClick = false;
            this.ipRangeObjectListView.SelectColumnsOnRightClickBehaviour = Brimelio.Controls.ObjectListView.ColumnSelectBehaviour.None;
            this.ipRangeObjectListView.ShowGroups = false;
            this.ipRangeObjectListView.Size = new System.Drawing.Size(486, 250);
            this.ipRangeObjectListView.Sorting = System.Windows.Forms.SortOrder.Ascending;
            this.ipRangeObjectListView.TabIndex = 0;
            this.ipRangeObjectListView.UseAlternatingBackColors = true;
            this.ipRangeObjectListView.UseCompatibleStateImageBehavior = false;
            this.ipRangeObjectListView.UseOverlays = false;
            this.ipRangeObjectListView.View = System.Windows.Forms.View.Details;
            this.ipRangeObjectListView.CellEditFinishing += new Brimelio.Controls.CellEditEventHandler(this.ipRangeObjectListView_CellEditFinishing);
            this.ipRangeObjectListView.CellEditValidating += new Brimelio.Controls.CellEditEventHandler(this.ipRangeObjectListView_CellEditValidating);
            this.ipRangeObjectListView.ItemsChanged += new System.EventHandler<Brimelio.Controls.ItemsChangedEventArgs>(this.ipRangeObjectListView_ItemsChanged);
            this.ipRangeObjectListView.ItemChecked += new System.Windows.Forms.ItemCheckedEventHandler(this.ipRangeObjectListView_ItemChecked);
            this.ipRangeObjectListView.SelectedIndexChanged += new System.EventHandler(this.ipRangeObjectListView_SelectedIndexChanged);
            this.ipRangeObjectListView.KeyDown += new System.Windows.Forms.KeyEventHandler(this.ipRangeObjectListView_KeyDown);
            // 
            // checkedOlvColumn
            // 
            this.checkedOlvColumn.IsEditable = false;
            this.checkedOlvColumn.Text = "";
            this.checkedOlvColumn.Width = 24;
            // 
            // startOlvColumn
            // 
            this.startOlvColumn.AspectName = "Start";
            this.startOlvColumn.Text = "Start";
            this.startOlvColumn.Width = 110;
            // 
            // endOlvColumn
            // 
            this.endOlvColumn.AspectName = "End";
            this.endOlvColumn.Text = "End";
            this.endOlvColumn.Width = 110;
            // 
            // maskOlvColumn
            // 
            this.maskOlvColumn.AspectName = "SubnetMask";
            this.maskOlvColumn.Text = "Subnet Mask";
            this.maskOlvColumn.Width = 110;
            // 
            // ipRangeContextMenuStrip
            // 
            this.ipRangeContextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.importToolStripMenuItem,
            this.exportToolStripMenuItem,
            this.importExportToolStripSeparator,
            this.addToolStripMenuItem,
            this.editToolStripMenuItem,
            this.deleteToolStripMenuItem,
            this.editToolStripSeparator,
            this.scanSelectedToolStripMenuItem,
            this.scanAllToolStripMenuItem,
            this.scanToolStripSeparator,
            this.enableAllToolStripMenuItem,
            this.disableAllToolStripMenuItem});
            this.ipRangeContextMenuStrip.Name = "ipRangeContextMenuStrip";
            this.ipRangeContextMenuStrip.Size = new System.Drawing.Size(128, 220);
            this.ipRangeContextMenuStrip.Opening += new System.ComponentModel.CancelEventHandler(this.ipRangeContextMenuStrip_Opening);
            // 
            // importToolStripMenuItem
            // 
            this.importToolStripMenuItem.Name = "importToolStripMenuItem";
            this.importToolStripMenuItem.Size = new System.Drawing.Size(127, 22);
            this.importToolStripMenuItem.Text = "Import...";
            this.importToolStripMenuItem.ToolTipText = "Import IP ranges from CSV file";
            this.importToolStripMenuItem.Click += new System.EventHandler(this.importToolStripButton_Click);
            // 
            // exportToolStripMenuItem
            // 
            this.exportToolStripMenuItem.Enabled = false;
            this.exportToolStripMenuItem.Name = "exportToolStripMenuItem";
            this.exportToolStripMenuItem.Size = new System.Drawing.Size(127, 22);
            this.exportToolStripMenuItem.Text = "E&xport...";
            this.exportToolStripMenuItem.ToolTipText = "Export IP ranges to CSV file";
            this.exportToolStripMenuItem.Click += new System.EventHandler(this.exportToolStripButton_Click);
            // 
            // importExportToolStripSeparator
            // 
            this.importExportToolStripSeparator.Name = "importExportToolStripSeparator";
            this.importExportToolStripSeparator.Size = new System.Drawing.Size(124, 6);
            // 
            // addToolStripMenuItem
            // 
            this.addToolStripMenuItem.Name = "addToolStripMenuItem";
            this.addToolStripMenuItem.Size = new System.Drawing.Size(127, 22);
            this.addToolStripMenuItem.Text = "&Add";
            this.addToolStripMenuItem.ToolTipText = "Add IP Range";
            this.addToolStripMenuItem.Click += new System.EventHandler(this.addToolStripButton_Click);
            // 
            // editToolStripMenuItem
            // 
            this.editToolStripMenuItem.Enabled = false;
            this.editToolStripMenuItem.Name = "editToolStripMenuItem";
            this.editToolStripMenuItem.Size = new System.Drawing.Size(127, 22);
            this.editToolStripMenuItem.Text = "&Edit";
            this.editToolStripMenuItem.ToolTipText = "Edit selected IP range";
            this.editToolStripMenuItem.Click += new System.EventHandler(this.editToolStripMenuItem_Click);
            // 
            // deleteToolStripMenuItem
            // 
            this.deleteToolStripMenuItem.Enabled = false;
            this.deleteToolStripMenuItem.Name = "deleteToolStripMenuItem";
            this.deleteToolStripMenuItem.Size = new System.Drawing.Size(127, 22);
            this.deleteToolStripMenuItem.Text = "&Delete";
            this.deleteToolStripMenuItem.ToolTipText = "Delete selected IP range(s)";
            this.deleteToolStripMenuItem.Click += new System.EventHandler(this.deleteToolStripButton_Click);
            // 
            // editToolStripSeparator
            // 
            this.editToolStripSeparator.Name = "editToolStripSeparator";
            this.editToolStripSeparator.Size = new System.Drawing.Size(124, 6);
            // 
            // scanSelectedToolStripMenuItem
            // 
            this.scanSelectedToolStripMenuItem.Enabled = false;
            this.scanSelectedToolStripMenuItem.Name = "scanSelectedToolStripMenuItem";
            this.scanSelectedToolStripMenuItem.Size = new System.Drawing.Size(127, 22);
            this.scanSelectedToolStripMenuItem.Text = "&Scan...";
            this.scanSelectedToolStripMenuItem.ToolTipText = "Scan selected IP range(s)";
            this.scanSelectedToolStripMenuItem.Click += new System.EventHandler(this.scanSelectedToolStripButton_Click);
            // 
            // scanAllToolStripMenuItem
            // 
            this.scanAllToolStripMenuItem.Name = "scanAllToolStripMenuItem";
            this.scanAllToolStripMenuItem.Size = new System.Drawing.Size(127, 22);
            this.scanAllToolStripMenuItem.Text = "Scan a&ll...";
            this.scanAllToolStripMenuItem.ToolTipText = "Scan all enabled IP ranges";
            this.scanAllToolStripMenuItem.Click += new System.EventHandler(this.scanAllToolStripButton_Click);
            // 
            // scanToolStripSeparator
            // 
            this.scanToolStripSeparator.Name = "scanToolStripSeparator";
            this.scanToolStripSeparator.Size = new System.Drawing.Size(124, 6);
            // 
            // enableAllToolStripMenuItem
            // 
            this.enableAllToolStripMenuItem.Enabled = false;
            this.enableAllToolStripMenuItem.Name = "enableAllToolStripMenuItem";
            this.enableAllToolStripMenuItem.Size = new System.Drawing.Size(127, 22);
            this.enableAllToolStripMenuItem.Text = "Ena&ble all";
            this.enableAllToolStripMenuItem.ToolTipText = "Enable all IP ranges for auto-discovery";
            this.enableAllToolStripMenuItem.Click += new System.EventHandler(this.enableAllToolStripButton_Click);
            // 
            // disableAllToolStripMenuItem
            // 
            this.disableAllToolStripMenuItem.Enabled = false;
            this.disableAllToolStripMenuItem.Name = "disableAllToolStripMenuItem";
            this.disableAllToolStripMenuItem.Size = new System.Drawing.Size(127, 22);
            this.disableAllToolStripMenuItem.Text = "Di&sable all";
            this.disableAllToolStripMenuItem.ToolTipText = "Disable all IP ranges";
            this.disableAllToolStripMenuItem.Click += new System.EventHandler(this.disableAllToolStripButton_Click);
            // 
            // ipRangeToolStrip
            // 
            this.ipRangeToolStrip.Dock = System.Windows.Forms.DockStyle.None;
            this.ipRangeToolStrip.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.ipRangeToolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.importToolStripButton,
            this.exportToolStripButton,
            this.toolStripSeparator,
            this.addToolStripButton,
            this.editToolStripButton,
            this.deleteToolStripButton,
            this.toolStripSeparator3,
            this.scanSelectedToolStripButton,
            this.scanAllToolStripButton,
            this.toolStripSeparator1,
            this.enableAllToolStripButton,
            this.disableAllToolStripButton});
            this.ipRangeToolStrip.Location = new System.Drawing.Point(0, 0);
            this.ipRangeToolStrip.Name = "ipRangeToolStrip";
            this.ipRangeToolStrip.Size = new System.Drawing.Size(486, 25);
            this.ipRangeToolStrip.Stretch = true;
            this.ipRangeToolStrip.TabIndex = 0;
            // 
            // importToolStripButton
            // 
            this.importToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.importToolStripButton.Image = ((System.Drawing.Image)(resources.GetObject("importToolStripButton.Image")));
            this.importToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.importToolStripButton.Name = "importToolStripButton";
            this.importToolStripButton.Size = new System.Drawing.Size(23, 22);
            this.importToolStripButton.Text = "&Import";
            this.importToolStripButton.ToolTipText = "Import IP ranges from CSV file";
            this.importToolStripButton.Click += new System.EventHandler(this.importToolStripButton_Click);
            // 
            // exportToolStripButton
            // 
            this.exportToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.exportToolStripButton.Image = ((System.Drawing.Image)(resources.GetObject("exportToolStripButton.Image")));
            this.exportToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.exportToolStripButton.Name = "exportToolStripButton";
            this.exportToolStripButton.Size = new System.Drawing.Size(23, 22);
            this.exportToolStripButton.Text = "E&xport";
            this.exportToolStripButton.ToolTipText = "Export IP ranges to CSV file";
            this.exportToolStripButton.Click += new System.EventHandler(this.exportToolStripButton_Click);
            // 
            // toolStripSeparator
            // 
            this.toolStripSeparator.Name = "toolStripSeparator";
            this.toolStripSeparator.Size = new System.Drawing.Size(6, 25);
            // 
            // addToolStripButton
            // 
            this.addToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.addToolStripButton.Image = ((System.Drawing.Image)(resources.GetObject("addToolStripButton.Image")));
            this.addToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.addToolStripButton.Name = "addToolStripButton";
            this.addToolStripButton.Size = new System.Drawing.Size(23, 22);
            this.addToolStripButton.Text = "&Add";
            this.addToolStripButton.ToolTipText = "Add IP Range";
            this.addToolStripButton.Click += new System.EventHandler(this.addToolStripButton_Click);
            // 
            // editToolStripButton
            // 
            this.editToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.editToolStripButton.Image = ((System.Drawing.Image)(resources.GetObject("editToolStripButton.Image")));
            this.editToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.editToolStripButton.Name = "editToolStripButton";
            this.editToolStripButton.Size = new System.Drawing.Size(23, 22);
            this.editToolStripButton.Text = "&Edit";
            this.editToolStripButton.ToolTipText = "Edit selected IP range";
            this.editToolStripButton.Click += new System.EventHandler(this.editToolStripButton_Click);
            // 
            // deleteToolStripButton
            // 
            this.deleteToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.deleteToolStripButton.Image = ((System.Drawing.Image)(resources.GetObject("deleteToolStripButton.Image")));
            this.deleteToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.deleteToolStripButton.Name = "deleteToolStripButton";
            this.deleteToolStripButton.Size = new System.Drawing.Size(23, 22);
            this.deleteToolStripButton.Text = "&Delete";
            this.deleteToolStripButton.ToolTipText = "Delete selected IP range(s)";
            this.deleteToolStripButton.Click += new System.EventHandler(this.deleteToolStripButton_Click);
            // 
            // toolStripSeparator3
            // 
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            this.toolStripSeparator3.Size = new System.Drawing.Size(6, 25);
            // 
            // scanSelectedToolStripButton
            // 
            this.scanSelectedToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.scanSelectedToolStripButton.Image = ((System.Drawing.Image)(resources.GetObject("scanSelectedToolStripButton.Image")));
            this.scanSelectedToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.scanSelectedToolStripButton.Name = "scanSelectedToolStripButton";
            this.scanSelectedToolStripButton.Size = new System.Drawing.Size(23, 22);
            this.scanSelectedToolStripButton.Text = "&Scan selected";
            this.scanSelectedToolStripButton.ToolTipText = "Scan selected IP range(s)";
            this.scanSelectedToolStripButton.Click += new System.EventHandler(this.scanSelectedToolStripButton_Click);
            // 
            // scanAllToolStripButton
            // 
            this.scanAllToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.scanAllToolStripButton.Image = ((System.Drawing.Image)(resources.GetObject("scanAllToolStripButton.Image")));
            this.scanAllToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.scanAllToolStripButton.Name = "scanAllToolStripButton";
            this.scanAllToolStripButton.Size = new System.Drawing.Size(23, 22);
            this.scanAllToolStripButton.Text = "Scan a&ll";
            this.scanAllToolStripButton.ToolTipText = "Scan all enabled IP ranges";
            this.scanAllToolStripButton.Click += new System.EventHandler(this.scanAllToolStripButton_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(6, 25);
            // 
            // enableAllToolStripButton
            // 
            this.enableAllToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.enableAllToolStripButton.Image = ((System.Drawing.Image)(resources.GetObject("enableAllToolStripButton.Image")));
            this.enableAllToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.enableAllToolStripButton.Name = "enableAllToolStripButton";
            this.enableAllToolStripButton.Size = new System.Drawing.Size(23, 22);
            this.enableAllToolStripButton.Text = "Ena&ble all";
            this.enableAllToolStripButton.ToolTipText = "Enable all IP ranges for auto-discovery";
            this.enableAllToolStripButton.Click += new System.EventHandler(this.enableAllToolStripButton_Click);
            // 
            // disableAllToolStripButton
            // 
            this.disableAllToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.disableAllToolStripButton.Image = ((System.Drawing.Image)(resources.GetObject("disableAllToolStripButton.Image")));
            this.disableAllToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.disableAllToolStripButton.Name = "disableAllToolStripButton";
            this.disableAllToolStripButton.Size = new System.Drawing.Size(23, 22);
            this.disableAllToolStripButton.Text = "Di&sable all";
            this.disableAllToolStripButton.ToolTipText = "Disable all IP ranges";
            this.disableAllToolStripButton.Click += new System.EventHandler(this.disableAllToolStripButton_Click);
            // 
            // ipRangeHeaderPanel
            // 
            this.ipRangeHeaderPanel.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
            this.ipRangeHeaderPanel.Controls.Add(this.label14);
            this.ipRangeHeaderPanel.Dock = System.Windows.Forms.DockStyle.Top;
            this.ipRangeHeaderPanel.Location = new System.Drawing.Point(0, 0);
            this.ipRangeHeaderPanel.Margin = new System.Windows.Forms.Padding(0);
            this.ipRangeHeaderPanel.Name = "ipRangeHeaderPanel";
            this.ipRangeHeaderPanel.Size = new System.Drawing.Size(486, 24);
            this.ipRangeHeaderPanel.TabIndex = 0;
            // 
            // label14
            // 
            this.label14.AutoSize = true;
            this.label14.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label14.Location = new System.Drawing.Point(3, 5);
            this.label14.Name = "label14";
            this.label14.Size = new System.Drawing.Size(128, 15);
            this.label14.TabIndex = 0;
            this.label14.Text = "IP Address Ranges";
            // 
            // advancedTabPage
            // 
            this.advancedTabPage.BackColor = System.Drawing.SystemColors.Control;
            this.advancedTabPage.Controls.Add(this.groupImportExportGroupBox);
            this.advancedTabPage.Location = new System.Drawing.Point(4, 22);
            this.advancedTabPage.Name = "advancedTabPage";
            this.advancedTabPage.Padding = new System.Windows.Forms.Padding(3);
            this.advancedTabPage.Size = new System.Drawing.Size(492, 305);
            this.advancedTabPage.TabIndex = 2;
            this.advancedTabPage.Text = "Advanced";
            // 
            // groupImportExportGroupBox
            // 
            this.groupImportExportGroupBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupImportExportGroupBox.Controls.Add(this.groupImportButton);
            this.groupImportExportGroupBox.Controls.Add(this.label18);
            this.groupImportExportGroupBox.Location = new System.Drawing.Point(6, 6);
            this.groupImportExportGroupBox.Name = "groupImportExportGroupBox";
            this.groupImportExportGroupBox.Size = new System.Drawing.Size(480, 76);
            this.groupImportExportGroupBox.TabIndex = 1;
            this.groupImportExportGroupBox.TabStop = false;
            this.groupImportExportGroupBox.Text = "Group Import/Export";
            // 
            // groupImportButton
            // 
            this.groupImportButton.Location = new System.Drawing.Point(14, 38);
            this.groupImportButton.Name = "groupImportButton";
            this.groupImportButton.Size = new System.Drawing.Size(85, 23);
            this.groupImportButton.TabIndex = 4;
            this.groupImportButton.Text = "&Import/Export";
            this.groupImportButton.UseVisualStyleBackColor = true;
            this.groupImportButton.Click += new System.EventHandler(this.groupImportButton_Click);
            // 
            // label18
            // 
            this.label18.AutoSize = true;
            this.label18.Location = new System.Drawing.Point(9, 22);
            this.label18.Margin = new System.Windows.Forms.Padding(6, 6, 3, 0);
            this.label18.Name = "label18";
            this.label18.Size = new System.Drawing.Size(366, 13);
            this.label18.TabIndex = 0;
            this.label18.Text = "Import and create group(s) from, or export existing group(s) to JSON data file.";
            // 
            // reloadButton
            // 
            this.reloadButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.reloadButton.Location = new System.Drawing.Point(12, 349);
            this.reloadButton.Name = "reloadButton";
            this.reloadButton.Size = new System.Drawing.Size(99, 23);
            this.reloadButton.TabIndex = 4;
            this.reloadButton.Text = "&Reload Console";
            this.toolTip.SetToolTip(this.reloadButton, "Reconnect to manager server and reload the console.");
            this.reloadButton.UseVisualStyleBackColor = true;
            this.reloadButton.Visible = false;
            this.reloadButton.Click += new System.EventHandler(this.reloadButton_Click);
            // 
            // importFileDialog
            // 
            this.importFileDialog.DefaultExt = "csv";
            this.importFileDialog.Filter = "CSV (Comma-delimited) (*.csv)|*.csv|All Files (*.*)|*.*";
            this.importFileDialog.RestoreDirectory = true;
            this.importFileDialog.Title = "Select the IP range file to import";
            // 
            // exportFileDialog
            // 
            this.exportFileDialog.DefaultExt = "csv";
            this.exportFileDialog.Filter = "CSV (Comma-delimited) (*.csv)|*.csv|All Files (*.*)|*.*";
            this.exportFileDialog.Title = "Specify the path to which to export the IP ranges";
            // 
            // SettingsForm
            // 
            this.AcceptButton = this.okButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.cancelButton;
            this.ClientSize = new System.Drawing.Size(524, 382);
            this.Controls.Add(this.reloadButton);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.applyButton);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.settingsTabControl);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SettingsForm";
            this.Text = "telveNia Manager Console Settings";
            this.Load += new System.EventHandler(this.SettingsForm_Load);
            this.settingsTabControl.ResumeLayout(false);
            this.generalTabPage.ResumeLayout(false);
            this.generalTabPage.PerformLayout();
            this.intervalGroupBox.ResumeLayout(false);
            this.intervalGroupBox.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.intervalNumericUpDown)).EndInit();
            this.connectionGroupBox.ResumeLayout(false);
            this.connectionGroupBox.PerformLayout();
            this.discoveryTabPage.ResumeLayout(false);
            this.ipRangePanel.ResumeLayout(false);
            this.addRangePanel.ResumeLayout(false);
            this.addRangePanel.PerformLayout();
            this.addRangeHeaderPanel.ResumeLayout(false);
            this.addRangeHeaderPanel.PerformLayout();
            this.ipRangeToolStripContainer.ContentPanel.ResumeLayout(false);
            this.ipRangeToolStripContainer.TopToolStripPanel.ResumeLayout(false);
            this.ipRangeToolStripContainer.TopToolStripPanel.PerformLayout();
            this.ipRangeToolStripContainer.ResumeLayout(false);
            this.ipRangeToolStripContainer.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ipRangeObjectListView)).EndInit();
            this.ipRangeContextMenuStrip.ResumeLayout(false);
            this.ipRangeToolStrip.ResumeLayout(false);
            this.ipRangeToolStrip.PerformLayout();
            this.ipRangeHeaderPanel.ResumeLayout(false);
            this.ipRangeHeaderPanel.PerformLayout();
            this.advancedTabPage.ResumeLayout(false);
            this.groupImportExportGroupBox.ResumeLayout(false);
            this.groupImportExportGroupBox.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Button okButton;
        private System.Windows.Forms.Button applyButton;
        private System.Windows.Forms.Button cancelButton;
        private System.Windows.Forms.TabControl settingsTabControl;
        private System.Windows.Forms.TabPage generalTabPage;
        private System.Windows.Forms.GroupBox connectionGroupBox;
        private Brimelio.Controls.FilteredTextBox portTextBox;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.TabPage discoveryTabPage;
        private System.Windows.Forms.Button saveButton;
        private System.Windows.Forms.Label label9;
        private Brimelio.Controls.IPAddressControl endRangeTextBox;
        private System.Windows.Forms.Label label8;
        private Brimelio.Controls.IPAddressControl startRangeTextBox;
        private System.Windows.Forms.ToolTip toolTip;
        private System.Windows.Forms.GroupBox intervalGroupBox;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.NumericUpDown intervalNumericUpDown;
        private System.Windows.Forms.Label label4;
        private Brimelio.Controls.IPAddressControl netMaskTextBox;
        private System.Windows.Forms.Button reloadButton;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label label11;
        private System.Windows.Forms.Label label10;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Label label12;
        private System.Windows.Forms.ComboBox hostComboBox;
        private System.Windows.Forms.ContextMenuStrip ipRangeContextMenuStrip;
        private System.Windows.Forms.ToolStripMenuItem deleteToolStripMenuItem;
        private System.Windows.Forms.CheckBox showConfigViewCheckBox;
        private System.Windows.Forms.ToolStripMenuItem editToolStripMenuItem;
        private System.Windows.Forms.OpenFileDialog importFileDialog;
        private System.Windows.Forms.SaveFileDialog exportFileDialog;
        private System.Windows.Forms.ToolStripMenuItem scanSelectedToolStripMenuItem;
        private System.Windows.Forms.CheckBox showAllWarningsCheckBox;
        private System.Windows.Forms.ToolStripMenuItem enableAllToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem disableAllToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator editToolStripSeparator;
        private System.Windows.Forms.Panel ipRangeHeaderPanel;
        private System.Windows.Forms.Label label14;
        private System.Windows.Forms.Panel addRangeHeaderPanel;
        private System.Windows.Forms.Label label15;
        private System.Windows.Forms.ToolStripContainer ipRangeToolStripContainer;
        private Brimelio.Controls.ObjectListView ipRangeObjectListView;
        private Brimelio.Controls.OLVColumn checkedOlvColumn;
        private Brimelio.Controls.OLVColumn startOlvColumn;
        private Brimelio.Controls.OLVColumn endOlvColumn;
        private Brimelio.Controls.OLVColumn maskOlvColumn;
        private System.Windows.Forms.ToolStrip ipRangeToolStrip;
        private System.Windows.Forms.ToolStripButton importToolStripButton;
        private System.Windows.Forms.ToolStripButton exportToolStripButton;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator;
        private System.Windows.Forms.ToolStripButton addToolStripButton;
        private System.Windows.Forms.ToolStripButton deleteToolStripButton;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
        private System.Windows.Forms.ToolStripButton scanSelectedToolStripButton;
        private System.Windows.Forms.ToolStripButton scanAllToolStripButton;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripButton enableAllToolStripButton;
        private System.Windows.Forms.ToolStripButton disableAllToolStripButton;
        private System.Windows.Forms.Panel addRangePanel;
        private System.Windows.Forms.Panel ipRangePanel;
        private System.Windows.Forms.Button addCancelButton;
        private System.Windows.Forms.ToolStripMenuItem importToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem exportToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator importExportToolStripSeparator;
        private System.Windows.Forms.ToolStripSeparator scanToolStripSeparator;
        private System.Windows.Forms.ToolStripMenuItem addToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem scanAllToolStripMenuItem;
        private System.Windows.Forms.ToolStripButton editToolStripButton;
        private System.Windows.Forms.TabPage advancedTabPage;
        private System.Windows.Forms.GroupBox groupImportExportGroupBox;
        private System.Windows.Forms.Label label18;
        private System.Windows.Forms.Button groupImportButton;
    }
}
