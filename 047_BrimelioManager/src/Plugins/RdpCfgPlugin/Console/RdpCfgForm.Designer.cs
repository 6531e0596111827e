namespace Brimelio.Manager.Plugins.RdpCfgPlugin.Console
{
    partial class RdpCfgForm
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RdpCfgForm));
            this.bannerPictureBox = new System.Windows.Forms.PictureBox();
            this.rdpTabControl = new System.Windows.Forms.TabControl();
            this.generalTabPage = new System.Windows.Forms.TabPage();
            this.connectionGroupBox = new System.Windows.Forms.GroupBox();
            this.windowsStartupShortcutCheckBox = new System.Windows.Forms.CheckBox();
            this.startMenuShortcutCheckBox = new System.Windows.Forms.CheckBox();
            this.desktopShortcutCheckBox = new System.Windows.Forms.CheckBox();
            this.connNameTextBox = new System.Windows.Forms.TextBox();
            this.label5 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.connPictureBox = new System.Windows.Forms.PictureBox();
            this.logonGroupBox = new System.Windows.Forms.GroupBox();
            this.promptForCredsCheckBox = new System.Windows.Forms.CheckBox();
            this.usernameTextBox = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.computerComboBox = new System.Windows.Forms.ComboBox();
            this.label2 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.logonPictureBox = new System.Windows.Forms.PictureBox();
            this.displayTabPage = new System.Windows.Forms.TabPage();
            this.connBarCheckBox = new System.Windows.Forms.CheckBox();
            this.colorsGroupBox = new System.Windows.Forms.GroupBox();
            this.label9 = new System.Windows.Forms.Label();
            this.colorsComboBox = new System.Windows.Forms.ComboBox();
            this.colorsPictureBox = new System.Windows.Forms.PictureBox();
            this.deskSizeGroupBox = new System.Windows.Forms.GroupBox();
            this.useAllMonitorsCheckBox = new System.Windows.Forms.CheckBox();
            this.resolutionLabel = new System.Windows.Forms.Label();
            this.label8 = new System.Windows.Forms.Label();
            this.label7 = new System.Windows.Forms.Label();
            this.resolutionTrackBar = new System.Windows.Forms.TrackBar();
            this.label6 = new System.Windows.Forms.Label();
            this.deskPictureBox = new System.Windows.Forms.PictureBox();
            this.localResourcesTabPage = new System.Windows.Forms.TabPage();
            this.resourcesGroupBox = new System.Windows.Forms.GroupBox();
            this.deviceSettingsButton = new System.Windows.Forms.Button();
            this.clipboardCheckBox = new System.Windows.Forms.CheckBox();
            this.printersCheckBox = new System.Windows.Forms.CheckBox();
            this.label11 = new System.Windows.Forms.Label();
            this.devicesPictureBox = new System.Windows.Forms.PictureBox();
            this.keyboardGroupBox = new System.Windows.Forms.GroupBox();
            this.label12 = new System.Windows.Forms.Label();
            this.keyboardComboBox = new System.Windows.Forms.ComboBox();
            this.label10 = new System.Windows.Forms.Label();
            this.keyboardPictureBox = new System.Windows.Forms.PictureBox();
            this.soundGroupBox = new System.Windows.Forms.GroupBox();
            this.audioSettingsButton = new System.Windows.Forms.Button();
            this.label13 = new System.Windows.Forms.Label();
            this.soundPictureBox = new System.Windows.Forms.PictureBox();
            this.programsTabPage = new System.Windows.Forms.TabPage();
            this.startProgramGroupBox = new System.Windows.Forms.GroupBox();
            this.startupPathTextBox = new System.Windows.Forms.TextBox();
            this.startupPathLabel = new System.Windows.Forms.Label();
            this.programPathTextBox = new System.Windows.Forms.TextBox();
            this.programPathLabel = new System.Windows.Forms.Label();
            this.startProgramCheckBox = new System.Windows.Forms.CheckBox();
            this.programsPictureBox = new System.Windows.Forms.PictureBox();
            this.experieanceTabPage = new System.Windows.Forms.TabPage();
            this.bitmapCachingCheckBox = new System.Windows.Forms.CheckBox();
            this.reconnectCheckBox = new System.Windows.Forms.CheckBox();
            this.performanceGroupBox = new System.Windows.Forms.GroupBox();
            this.visualStylesCheckBox = new System.Windows.Forms.CheckBox();
            this.menuAnimsCheckBox = new System.Windows.Forms.CheckBox();
            this.fullWindowDragCheckBox = new System.Windows.Forms.CheckBox();
            this.desktopCompositionCheckBox = new System.Windows.Forms.CheckBox();
            this.featureLabel = new System.Windows.Forms.Label();
            this.performanceComboBox = new System.Windows.Forms.ComboBox();
            this.label14 = new System.Windows.Forms.Label();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.wallpaperCheckBox = new System.Windows.Forms.CheckBox();
            this.fontSmoothingCheckBox = new System.Windows.Forms.CheckBox();
            this.visualStylesLabel = new System.Windows.Forms.Label();
            this.menuAnimsLabel = new System.Windows.Forms.Label();
            this.fullWindowDragLabel = new System.Windows.Forms.Label();
            this.desktopCompositionLabel = new System.Windows.Forms.Label();
            this.wallpaperLabel = new System.Windows.Forms.Label();
            this.fontSmoothingLabel = new System.Windows.Forms.Label();
            this.advancedTabPage = new System.Windows.Forms.TabPage();
            this.fromAnywhereGroupBox = new System.Windows.Forms.GroupBox();
            this.gatewaySettingsButton = new System.Windows.Forms.Button();
            this.label18 = new System.Windows.Forms.Label();
            this.pictureBox3 = new System.Windows.Forms.PictureBox();
            this.authenticationGroupBox = new System.Windows.Forms.GroupBox();
            this.promptForCredsOnClientCheckBox = new System.Windows.Forms.CheckBox();
            this.authenticationComboBox = new System.Windows.Forms.ComboBox();
            this.label17 = new System.Windows.Forms.Label();
            this.label16 = new System.Windows.Forms.Label();
            this.pictureBox2 = new System.Windows.Forms.PictureBox();
            this.additionalSettingsTabPage = new System.Windows.Forms.TabPage();
            this.additionalSettingsTextBox = new System.Windows.Forms.TextBox();
            this.label15 = new System.Windows.Forms.Label();
            this.saveButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.importButton = new System.Windows.Forms.Button();
            this.folderBrowserDialog1 = new System.Windows.Forms.FolderBrowserDialog();
            this.importOpenFileDialog = new System.Windows.Forms.OpenFileDialog();
            ((System.ComponentModel.ISupportInitialize)(this.bannerPictureBox)).BeginInit();
            this.rdpTabControl.SuspendLayout();
            this.generalTabPage.SuspendLayout();
            this.connectionGroupBox.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.connPictureBox)).BeginInit();
            this.logonGroupBox.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.logonPictureBox)).BeginInit();
            this.displayTabPage.SuspendLayout();
            this.colorsGroupBox.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.colorsPictureBox)).BeginInit();
            this.deskSizeGroupBox.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.resolutionTrackBar)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.deskPictureBox)).BeginInit();
            this.localResourcesTabPage.SuspendLayout();
            this.resourcesGroupBox.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.devicesPictureBox)).BeginInit();
            this.keyboardGroupBox.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.keyboardPictureBox)).BeginInit();
            this.soundGroupBox.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.soundPictureBox)).BeginInit();
            this.programsTabPage.SuspendLayout();
            this.startProgramGroupBox.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.programsPictureBox)).BeginInit();
            this.experieanceTabPage.SuspendLayout();
            this.performanceGroupBox.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.advancedTabPage.SuspendLayout();
            this.fromAnywhereGroupBox.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox3)).BeginInit();
            this.authenticationGroupBox.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).BeginInit();
            this.additionalSettingsTabPage.SuspendLayout();
            this.SuspendLayout();
            // 
            // bannerPictureBox
            // 
            this.bannerPictureBox.Image = global::Brimelio.Manager.Plugins.RdpCfgPlugin.Properties.Resources.rdp_banner;
            this.bannerPictureBox.Location = new System.Drawing.Point(0, 0);
            this.bannerPictureBox.Name = "bannerPictureBox";
            this.bannerPictureBox.Size = new System.Drawing.Size(405, 72);
            this.bannerPictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.bannerPictureBox.TabIndex = 0;
            this.bannerPictureBox.TabStop = false;
            // 
            // rdpTabControl
            // 
            this.rdpTabControl.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.rdpTabControl.Controls.Add(this.generalTabPage);
            this.rdpTabControl.Controls.Add(this.displayTabPage);
            this.rdpTabControl.Controls.Add(this.localResourcesTabPage);
            this.rdpTabControl.Controls.Add(this.programsTabPage);
            this.rdpTabControl.Controls.Add(this.experieanceTabPage);
            this.rdpTabControl.Controls.Add(this.advancedTabPage);
            this.rdpTabControl.Controls.Add(this.additionalSettingsTabPage);
            this.rdpTabControl.Location = new System.Drawing.Point(6, 80);
            this.rdpTabControl.Name = "rdpTabControl";
            this.rdpTabControl.SelectedIndex = 0;
            this.rdpTabControl.Size = new System.Drawing.Size(392, 323);
            this.rdpTabControl.TabIndex = 0;
            // 
            // generalTabPage
            // 
            this.generalTabPage.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.generalTabPage.Controls.Add(this.connectionGroupBox);
            this.generalTabPage.Controls.Add(this.logonGroupBox);
            this.generalTabPage.Location = new System.Drawing.Point(4, 22);
            this.generalTabPage.Name = "generalTabPage";
            this.generalTabPage.Padding = new System.Windows.Forms.Padding(3);
            this.generalTabPage.Size = new System.Drawing.Size(384, 297);
            this.generalTabPage.TabIndex = 0;
            this.generalTabPage.Text = "General";
            // 
            // connectionGroupBox
            // 
            this.connectionGroupBox.Controls.Add(this.windowsStartupShortcutCheckBox);
            this.connectionGroupBox.Controls.Add(this.startMenuShortcutCheckBox);
            this.connectionGroupBox.Controls.Add(this.desktopShortcutCheckBox);
            this.connectionGroupBox.Controls.Add(this.connNameTextBox);
            this.connectionGroupBox.Controls.Add(this.label5);
            this.connectionGroupBox.Controls.Add(this.label4);
            this.connectionGroupBox.Controls.Add(this.connPictureBox);
            this.connectionGroupBox.Location = new System.Drawing.Point(5, 142);
            this.connectionGroupBox.Name = "connectionGroupBox";
            this.connectionGroupBox.Size = new System.Drawing.Size(375, 149);
            this.connectionGroupBox.TabIndex = 1;
            this.connectionGroupBox.TabStop = false;
            this.connectionGroupBox.Text = "Connection settings";
            // 
            // windowsStartupShortcutCheckBox
            // 
            this.windowsStartupShortcutCheckBox.AutoSize = true;
            this.windowsStartupShortcutCheckBox.Location = new System.Drawing.Point(210, 95);
            this.windowsStartupShortcutCheckBox.Name = "windowsStartupShortcutCheckBox";
            this.windowsStartupShortcutCheckBox.Size = new System.Drawing.Size(149, 17);
            this.windowsStartupShortcutCheckBox.TabIndex = 3;
            this.windowsStartupShortcutCheckBox.Text = "Launch on Windows Start";
            this.toolTip1.SetToolTip(this.windowsStartupShortcutCheckBox, "Automatically launch the connection when a user logs into Windows.");
            this.windowsStartupShortcutCheckBox.UseVisualStyleBackColor = true;
            // 
            // startMenuShortcutCheckBox
            // 
            this.startMenuShortcutCheckBox.AutoSize = true;
            this.startMenuShortcutCheckBox.Location = new System.Drawing.Point(18, 118);
            this.startMenuShortcutCheckBox.Name = "startMenuShortcutCheckBox";
            this.startMenuShortcutCheckBox.Size = new System.Drawing.Size(180, 17);
            this.startMenuShortcutCheckBox.TabIndex = 1;
            this.startMenuShortcutCheckBox.Text = "Shortcut on All Users Start Menu";
            this.toolTip1.SetToolTip(this.startMenuShortcutCheckBox, "Create a shortcut to the connection on the Start menu for all users.");
            this.startMenuShortcutCheckBox.UseVisualStyleBackColor = true;
            // 
            // desktopShortcutCheckBox
            // 
            this.desktopShortcutCheckBox.AutoSize = true;
            this.desktopShortcutCheckBox.Location = new System.Drawing.Point(18, 95);
            this.desktopShortcutCheckBox.Name = "desktopShortcutCheckBox";
            this.desktopShortcutCheckBox.Size = new System.Drawing.Size(168, 17);
            this.desktopShortcutCheckBox.TabIndex = 0;
            this.desktopShortcutCheckBox.Text = "Shortcut on All Users Desktop";
            this.toolTip1.SetToolTip(this.desktopShortcutCheckBox, "Create a shortcut to the connection on the desktop for all users.");
            this.desktopShortcutCheckBox.UseVisualStyleBackColor = true;
            // 
            // connNameTextBox
            // 
            this.connNameTextBox.Location = new System.Drawing.Point(128, 55);
            this.connNameTextBox.Name = "connNameTextBox";
            this.connNameTextBox.Size = new System.Drawing.Size(219, 20);
            this.connNameTextBox.TabIndex = 2;
            this.toolTip1.SetToolTip(this.connNameTextBox, "Specify the name to save the connection as.");
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(64, 58);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(38, 13);
            this.label5.TabIndex = 1;
            this.label5.Text = "Name:";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(64, 20);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(274, 26);
            this.label4.TabIndex = 0;
            this.label4.Text = "Specify the name for the current connection settings and\r\nselect where to create shortcuts for the connection.";
            // 
            // connPictureBox
            // 
            this.connPictureBox.Image = global::Brimelio.Manager.Plugins.RdpCfgPlugin.Properties.Resources.conn_settings;
            this.connPictureBox.Location = new System.Drawing.Point(18, 20);
            this.connPictureBox.Name = "connPictureBox";
            this.connPictureBox.Size = new System.Drawing.Size(32, 32);
            this.connPictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.connPictureBox.TabIndex = 0;
            this.connPictureBox.TabStop = false;
            // 
            // logonGroupBox
            // 
            this.logonGroupBox.Controls.Add(this.promptForCredsCheckBox);
            this.logonGroupBox.Controls.Add(this.usernameTextBox);
            this.logonGroupBox.Controls.Add(this.label3);
            this.logonGroupBox.Controls.Add(this.computerComboBox);
            this.logonGroupBox.Controls.Add(this.label2);
            this.logonGroupBox.Controls.Add(this.label1);
            this.logonGroupBox.Controls.Add(this.logonPictureBox);
            this.logonGroupBox.Location = new System.Drawing.Point(5, 6);
            this.logonGroupBox.Name = "logonGroupBox";
            this.logonGroupBox.Size = new System.Drawing.Size(375, 130);
            this.logonGroupBox.TabIndex = 0;
            this.logonGroupBox.TabStop = false;
            this.logonGroupBox.Text = "Logon settings";
            // 
            // promptForCredsCheckBox
            // 
            this.promptForCredsCheckBox.AutoSize = true;
            this.promptForCredsCheckBox.Location = new System.Drawing.Point(128, 104);
            this.promptForCredsCheckBox.Name = "promptForCredsCheckBox";
            this.promptForCredsCheckBox.Size = new System.Drawing.Size(128, 17);
            this.promptForCredsCheckBox.TabIndex = 5;
            this.promptForCredsCheckBox.Text = "Prompt for credentials";
            this.toolTip1.SetToolTip(this.promptForCredsCheckBox, "Specifies whether Remote Desktop Connection will prompt for credentials when connecting to a remote computer for which the credentials have been previously saved.");
            this.promptForCredsCheckBox.UseVisualStyleBackColor = true;
            // 
            // usernameTextBox
            // 
            this.usernameTextBox.Location = new System.Drawing.Point(128, 75);
            this.usernameTextBox.Name = "usernameTextBox";
            this.usernameTextBox.Size = new System.Drawing.Size(219, 20);
            this.usernameTextBox.TabIndex = 4;
            this.toolTip1.SetToolTip(this.usernameTextBox, "Specify the default user name to use for this connection. Make certain\r\nto include the domain or computer name.  i.e. domain\\user");
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(64, 78);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(61, 13);
            this.label3.TabIndex = 3;
            this.label3.Text = "User name:";
            // 
            // computerComboBox
            // 
            this.computerComboBox.AutoCompleteSource = System.Windows.Forms.AutoCompleteSource.RecentlyUsedList;
            this.computerComboBox.FormattingEnabled = true;
            this.computerComboBox.Location = new System.Drawing.Point(128, 42);
            this.computerComboBox.Name = "computerComboBox";
            this.computerComboBox.Size = new System.Drawing.Size(219, 21);
            this.computerComboBox.TabIndex = 2;
            this.toolTip1.SetToolTip(this.computerComboBox, "Enter the name or IP address of the remote computer.");
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(64, 45);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(55, 13);
            this.label2.TabIndex = 1;
            this.label2.Text = "&Computer:";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(64, 20);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(259, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "Enter the name or IP address of the remote computer.";
            // 
            // logonPictureBox
            // 
            this.logonPictureBox.Image = global::Brimelio.Manager.Plugins.RdpCfgPlugin.Properties.Resources.logon;
            this.logonPictureBox.Location = new System.Drawing.Point(18, 20);
            this.logonPictureBox.Name = "logonPictureBox";
            this.logonPictureBox.Size = new System.Drawing.Size(32, 32);
            this.logonPictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.logonPictureBox.TabIndex = 0;
            this.logonPictureBox.TabStop = false;
            // 
            // displayTabPage
            // 
            this.displayTabPage.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.displayTabPage.Controls.Add(this.connBarCheckBox);
            this.displayTabPage.Controls.Add(this.colorsGroupBox);
            this.displayTabPage.Controls.Add(this.deskSizeGroupBox);
            this.displayTabPage.Location = new System.Drawing.Point(4, 22);
            this.displayTabPage.Name = "displayTabPage";
            this.displayTabPage.Padding = new System.Windows.Forms.Padding(3);
            this.displayTabPage.Size = new System.Drawing.Size(384, 297);
            this.displayTabPage.TabIndex = 1;
            this.displayTabPage.Text = "Display";
            // 
            // connBarCheckBox
            // 
            this.connBarCheckBox.AutoSize = true;
            this.connBarCheckBox.Location = new System.Drawing.Point(6, 237);
            this.connBarCheckBox.Name = "connBarCheckBox";
            this.connBarCheckBox.Size = new System.Drawing.Size(272, 17);
            this.connBarCheckBox.TabIndex = 2;
            this.connBarCheckBox.Text = "&Display the connection bar when in full screen mode";
            this.connBarCheckBox.UseVisualStyleBackColor = true;
            // 
            // colorsGroupBox
            // 
            this.colorsGroupBox.Controls.Add(this.label9);
            this.colorsGroupBox.Controls.Add(this.colorsComboBox);
            this.colorsGroupBox.Controls.Add(this.colorsPictureBox);
            this.colorsGroupBox.Location = new System.Drawing.Point(5, 149);
            this.colorsGroupBox.Name = "colorsGroupBox";
            this.colorsGroupBox.Size = new System.Drawing.Size(375, 78);
            this.colorsGroupBox.TabIndex = 1;
            this.colorsGroupBox.TabStop = false;
            this.colorsGroupBox.Text = "&Colors";
            // 
            // label9
            // 
            this.label9.AutoSize = true;
            this.label9.Location = new System.Drawing.Point(64, 20);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(223, 13);
            this.label9.TabIndex = 0;
            this.label9.Text = "Choose the color depth of the remote session.";
            // 
            // colorsComboBox
            // 
            this.colorsComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.colorsComboBox.FormattingEnabled = true;
            this.colorsComboBox.Location = new System.Drawing.Point(67, 40);
            this.colorsComboBox.Name = "colorsComboBox";
            this.colorsComboBox.Size = new System.Drawing.Size(170, 21);
            this.colorsComboBox.TabIndex = 1;
            // 
            // colorsPictureBox
            // 
            this.colorsPictureBox.Image = global::Brimelio.Manager.Plugins.RdpCfgPlugin.Properties.Resources.colors;
            this.colorsPictureBox.Location = new System.Drawing.Point(18, 20);
            this.colorsPictureBox.Name = "colorsPictureBox";
            this.colorsPictureBox.Size = new System.Drawing.Size(32, 32);
            this.colorsPictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.colorsPictureBox.TabIndex = 1;
            this.colorsPictureBox.TabStop = false;
            // 
            // deskSizeGroupBox
            // 
            this.deskSizeGroupBox.Controls.Add(this.useAllMonitorsCheckBox);
            this.deskSizeGroupBox.Controls.Add(this.resolutionLabel);
            this.deskSizeGroupBox.Controls.Add(this.label8);
            this.deskSizeGroupBox.Controls.Add(this.label7);
            this.deskSizeGroupBox.Controls.Add(this.resolutionTrackBar);
            this.deskSizeGroupBox.Controls.Add(this.label6);
            this.deskSizeGroupBox.Controls.Add(this.deskPictureBox);
            this.deskSizeGroupBox.Location = new System.Drawing.Point(5, 6);
            this.deskSizeGroupBox.Name = "deskSizeGroupBox";
            this.deskSizeGroupBox.Size = new System.Drawing.Size(375, 137);
            this.deskSizeGroupBox.TabIndex = 0;
            this.deskSizeGroupBox.TabStop = false;
            this.deskSizeGroupBox.Text = "&Remote desktop size";
            // 
            // useAllMonitorsCheckBox
            // 
            this.useAllMonitorsCheckBox.AutoSize = true;
            this.useAllMonitorsCheckBox.Location = new System.Drawing.Point(77, 111);
            this.useAllMonitorsCheckBox.Name = "useAllMonitorsCheckBox";
            this.useAllMonitorsCheckBox.Size = new System.Drawing.Size(206, 17);
            this.useAllMonitorsCheckBox.TabIndex = 5;
            this.useAllMonitorsCheckBox.Text = "Use all monitors for the remote session";
            this.useAllMonitorsCheckBox.UseVisualStyleBackColor = true;
            // 
            // resolutionLabel
            // 
            this.resolutionLabel.Location = new System.Drawing.Point(109, 89);
            this.resolutionLabel.Name = "resolutionLabel";
            this.resolutionLabel.Size = new System.Drawing.Size(157, 13);
            this.resolutionLabel.TabIndex = 4;
            this.resolutionLabel.Text = "640 by 480 pixels";
            this.resolutionLabel.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Location = new System.Drawing.Point(272, 58);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(34, 13);
            this.label8.TabIndex = 3;
            this.label8.Text = "Large";
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(74, 58);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(32, 13);
            this.label7.TabIndex = 1;
            this.label7.Text = "Small";
            // 
            // resolutionTrackBar
            // 
            this.resolutionTrackBar.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.resolutionTrackBar.Location = new System.Drawing.Point(109, 53);
            this.resolutionTrackBar.Name = "resolutionTrackBar";
            this.resolutionTrackBar.Size = new System.Drawing.Size(157, 45);
            this.resolutionTrackBar.TabIndex = 2;
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(64, 20);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(298, 26);
            this.label6.TabIndex = 0;
            this.label6.Text = "Choose the size of your remote desktop. Drag the slider all the\r\nway to the right to to use the full screen.";
            // 
            // deskPictureBox
            // 
            this.deskPictureBox.Image = global::Brimelio.Manager.Plugins.RdpCfgPlugin.Properties.Resources.desktop;
            this.deskPictureBox.Location = new System.Drawing.Point(18, 20);
            this.deskPictureBox.Name = "deskPictureBox";
            this.deskPictureBox.Size = new System.Drawing.Size(32, 32);
            this.deskPictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.deskPictureBox.TabIndex = 0;
            this.deskPictureBox.TabStop = false;
            // 
            // localResourcesTabPage
            // 
            this.localResourcesTabPage.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.localResourcesTabPage.Controls.Add(this.resourcesGroupBox);
            this.localResourcesTabPage.Controls.Add(this.keyboardGroupBox);
            this.localResourcesTabPage.Controls.Add(this.soundGroupBox);
            this.localResourcesTabPage.Location = new System.Drawing.Point(4, 22);
            this.localResourcesTabPage.Name = "localResourcesTabPage";
            this.localResourcesTabPage.Padding = new System.Windows.Forms.Padding(3);
            this.localResourcesTabPage.Size = new System.Drawing.Size(384, 297);
            this.localResourcesTabPage.TabIndex = 2;
            this.localResourcesTabPage.Text = "Local Resources";
            // 
            // resourcesGroupBox
            // 
            this.resourcesGroupBox.Controls.Add(this.deviceSettingsButton);
            this.resourcesGroupBox.Controls.Add(this.clipboardCheckBox);
            this.resourcesGroupBox.Controls.Add(this.printersCheckBox);
            this.resourcesGroupBox.Controls.Add(this.label11);
            this.resourcesGroupBox.Controls.Add(this.devicesPictureBox);
            this.resourcesGroupBox.Location = new System.Drawing.Point(5, 173);
            this.resourcesGroupBox.Name = "resourcesGroupBox";
            this.resourcesGroupBox.Size = new System.Drawing.Size(375, 114);
            this.resourcesGroupBox.TabIndex = 2;
            this.resourcesGroupBox.TabStop = false;
            this.resourcesGroupBox.Text = "Local devices and resources";
            // 
            // deviceSettingsButton
            // 
            this.deviceSettingsButton.Location = new System.Drawing.Point(67, 78);
            this.deviceSettingsButton.Name = "deviceSettingsButton";
            this.deviceSettingsButton.Size = new System.Drawing.Size(98, 23);
            this.deviceSettingsButton.TabIndex = 4;
            this.deviceSettingsButton.Text = "&More...";
            this.deviceSettingsButton.UseVisualStyleBackColor = true;
            this.deviceSettingsButton.Click += new System.EventHandler(this.deviceSettingsButton_Click);
            // 
            // clipboardCheckBox
            // 
            this.clipboardCheckBox.AutoSize = true;
            this.clipboardCheckBox.Location = new System.Drawing.Point(201, 51);
            this.clipboardCheckBox.Name = "clipboardCheckBox";
            this.clipboardCheckBox.Size = new System.Drawing.Size(70, 17);
            this.clipboardCheckBox.TabIndex = 3;
            this.clipboardCheckBox.Text = "C&lipboard";
            this.clipboardCheckBox.UseVisualStyleBackColor = true;
            // 
            // printersCheckBox
            // 
            this.printersCheckBox.AutoSize = true;
            this.printersCheckBox.Location = new System.Drawing.Point(67, 51);
            this.printersCheckBox.Name = "printersCheckBox";
            this.printersCheckBox.Size = new System.Drawing.Size(61, 17);
            this.printersCheckBox.TabIndex = 2;
            this.printersCheckBox.Text = "Prin&ters";
            this.printersCheckBox.UseVisualStyleBackColor = true;
            // 
            // label11
            // 
            this.label11.AutoSize = true;
            this.label11.Location = new System.Drawing.Point(64, 16);
            this.label11.Name = "label11";
            this.label11.Size = new System.Drawing.Size(281, 26);
            this.label11.TabIndex = 1;
            this.label11.Text = "Choose the devices and resources that you want to use in\r\nthe remote session.";
            // 
            // devicesPictureBox
            // 
            this.devicesPictureBox.Image = global::Brimelio.Manager.Plugins.RdpCfgPlugin.Properties.Resources.devices;
            this.devicesPictureBox.Location = new System.Drawing.Point(18, 20);
            this.devicesPictureBox.Name = "devicesPictureBox";
            this.devicesPictureBox.Size = new System.Drawing.Size(32, 32);
            this.devicesPictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.devicesPictureBox.TabIndex = 0;
            this.devicesPictureBox.TabStop = false;
            // 
            // keyboardGroupBox
            // 
            this.keyboardGroupBox.Controls.Add(this.label12);
            this.keyboardGroupBox.Controls.Add(this.keyboardComboBox);
            this.keyboardGroupBox.Controls.Add(this.label10);
            this.keyboardGroupBox.Controls.Add(this.keyboardPictureBox);
            this.keyboardGroupBox.Location = new System.Drawing.Point(5, 84);
            this.keyboardGroupBox.Name = "keyboardGroupBox";
            this.keyboardGroupBox.Size = new System.Drawing.Size(375, 83);
            this.keyboardGroupBox.TabIndex = 1;
            this.keyboardGroupBox.TabStop = false;
            this.keyboardGroupBox.Text = "&Keyboard";
            // 
            // label12
            // 
            this.label12.AutoSize = true;
            this.label12.Location = new System.Drawing.Point(64, 60);
            this.label12.Name = "label12";
            this.label12.Size = new System.Drawing.Size(100, 13);
            this.label12.TabIndex = 3;
            this.label12.Text = "Example: ALT+TAB";
            // 
            // keyboardComboBox
            // 
            this.keyboardComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.keyboardComboBox.FormattingEnabled = true;
            this.keyboardComboBox.Location = new System.Drawing.Point(67, 34);
            this.keyboardComboBox.Name = "keyboardComboBox";
            this.keyboardComboBox.Size = new System.Drawing.Size(246, 21);
            this.keyboardComboBox.TabIndex = 2;
            // 
            // label10
            // 
            this.label10.AutoSize = true;
            this.label10.Location = new System.Drawing.Point(64, 16);
            this.label10.Name = "label10";
            this.label10.Size = new System.Drawing.Size(168, 13);
            this.label10.TabIndex = 1;
            this.label10.Text = "Apply Windows key combinations:";
            // 
            // keyboardPictureBox
            // 
            this.keyboardPictureBox.Image = global::Brimelio.Manager.Plugins.RdpCfgPlugin.Properties.Resources.keyboard;
            this.keyboardPictureBox.Location = new System.Drawing.Point(18, 20);
            this.keyboardPictureBox.Name = "keyboardPictureBox";
            this.keyboardPictureBox.Size = new System.Drawing.Size(32, 32);
            this.keyboardPictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.keyboardPictureBox.TabIndex = 0;
            this.keyboardPictureBox.TabStop = false;
            // 
            // soundGroupBox
            // 
            this.soundGroupBox.Controls.Add(this.audioSettingsButton);
            this.soundGroupBox.Controls.Add(this.label13);
            this.soundGroupBox.Controls.Add(this.soundPictureBox);
            this.soundGroupBox.Location = new System.Drawing.Point(5, 6);
            this.soundGroupBox.Name = "soundGroupBox";
            this.soundGroupBox.Size = new System.Drawing.Size(375, 72);
            this.soundGroupBox.TabIndex = 0;
            this.soundGroupBox.TabStop = false;
            this.soundGroupBox.Text = "Remote com&puter sound";
            // 
            // audioSettingsButton
            // 
            this.audioSettingsButton.Location = new System.Drawing.Point(67, 38);
            this.audioSettingsButton.Name = "audioSettingsButton";
            this.audioSettingsButton.Size = new System.Drawing.Size(98, 23);
            this.audioSettingsButton.TabIndex = 6;
            this.audioSettingsButton.Text = "S&ettings...";
            this.audioSettingsButton.UseVisualStyleBackColor = true;
            this.audioSettingsButton.Click += new System.EventHandler(this.audioSettingsButton_Click);
            // 
            // label13
            // 
            this.label13.AutoSize = true;
            this.label13.Location = new System.Drawing.Point(64, 20);
            this.label13.Name = "label13";
            this.label13.Size = new System.Drawing.Size(155, 13);
            this.label13.TabIndex = 5;
            this.label13.Text = "Configure remote audio settings";
            // 
            // soundPictureBox
            // 
            this.soundPictureBox.Image = global::Brimelio.Manager.Plugins.RdpCfgPlugin.Properties.Resources.sound;
            this.soundPictureBox.Location = new System.Drawing.Point(18, 20);
            this.soundPictureBox.Name = "soundPictureBox";
            this.soundPictureBox.Size = new System.Drawing.Size(32, 32);
            this.soundPictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.soundPictureBox.TabIndex = 0;
            this.soundPictureBox.TabStop = false;
            // 
            // programsTabPage
            // 
            this.programsTabPage.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.programsTabPage.Controls.Add(this.startProgramGroupBox);
            this.programsTabPage.Location = new System.Drawing.Point(4, 22);
            this.programsTabPage.Name = "programsTabPage";
            this.programsTabPage.Padding = new System.Windows.Forms.Padding(3);
            this.programsTabPage.Size = new System.Drawing.Size(384, 297);
            this.programsTabPage.TabIndex = 3;
            this.programsTabPage.Text = "Programs";
            // 
            // startProgramGroupBox
            // 
            this.startProgramGroupBox.Controls.Add(this.startupPathTextBox);
            this.startProgramGroupBox.Controls.Add(this.startupPathLabel);
            this.startProgramGroupBox.Controls.Add(this.programPathTextBox);
            this.startProgramGroupBox.Controls.Add(this.programPathLabel);
            this.startProgramGroupBox.Controls.Add(this.startProgramCheckBox);
            this.startProgramGroupBox.Controls.Add(this.programsPictureBox);
            this.startProgramGroupBox.Location = new System.Drawing.Point(5, 6);
            this.startProgramGroupBox.Name = "startProgramGroupBox";
            this.startProgramGroupBox.Size = new System.Drawing.Size(375, 151);
            this.startProgramGroupBox.TabIndex = 0;
            this.startProgramGroupBox.TabStop = false;
            this.startProgramGroupBox.Text = "Start a program";
            // 
            // startupPathTextBox
            // 
            this.startupPathTextBox.Enabled = false;
            this.startupPathTextBox.Location = new System.Drawing.Point(67, 110);
            this.startupPathTextBox.Name = "startupPathTextBox";
            this.startupPathTextBox.Size = new System.Drawing.Size(280, 20);
            this.startupPathTextBox.TabIndex = 5;
            // 
            // startupPathLabel
            // 
            this.startupPathLabel.AutoSize = true;
            this.startupPathLabel.Enabled = false;
            this.startupPathLabel.Location = new System.Drawing.Point(64, 94);
            this.startupPathLabel.Name = "startupPathLabel";
            this.startupPathLabel.Size = new System.Drawing.Size(134, 13);
            this.startupPathLabel.TabIndex = 4;
            this.startupPathLabel.Text = "S&tart in the following folder:";
            // 
            // programPathTextBox
            // 
            this.programPathTextBox.Enabled = false;
            this.programPathTextBox.Location = new System.Drawing.Point(67, 62);
            this.programPathTextBox.Name = "programPathTextBox";
            this.programPathTextBox.Size = new System.Drawing.Size(280, 20);
            this.programPathTextBox.TabIndex = 3;
            // 
            // programPathLabel
            // 
            this.programPathLabel.AutoSize = true;
            this.programPathLabel.Enabled = false;
            this.programPathLabel.Location = new System.Drawing.Point(64, 46);
            this.programPathLabel.Name = "programPathLabel";
            this.programPathLabel.Size = new System.Drawing.Size(139, 13);
            this.programPathLabel.TabIndex = 2;
            this.programPathLabel.Text = "&Program path and file name:";
            // 
            // startProgramCheckBox
            // 
            this.startProgramCheckBox.AutoSize = true;
            this.startProgramCheckBox.Location = new System.Drawing.Point(67, 20);
            this.startProgramCheckBox.Name = "startProgramCheckBox";
            this.startProgramCheckBox.Size = new System.Drawing.Size(222, 17);
            this.startProgramCheckBox.TabIndex = 1;
            this.startProgramCheckBox.Text = "St&art the following program on connection";
            this.startProgramCheckBox.UseVisualStyleBackColor = true;
            this.startProgramCheckBox.CheckedChanged += new System.EventHandler(this.startProgramCheckBox_CheckedChanged);
            // 
            // programsPictureBox
            // 
            this.programsPictureBox.Image = global::Brimelio.Manager.Plugins.RdpCfgPlugin.Properties.Resources.programs;
            this.programsPictureBox.Location = new System.Drawing.Point(18, 20);
            this.programsPictureBox.Name = "programsPictureBox";
            this.programsPictureBox.Size = new System.Drawing.Size(32, 32);
            this.programsPictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.programsPictureBox.TabIndex = 0;
            this.programsPictureBox.TabStop = false;
            // 
            // experieanceTabPage
            // 
            this.experieanceTabPage.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.experieanceTabPage.Controls.Add(this.bitmapCachingCheckBox);
            this.experieanceTabPage.Controls.Add(this.reconnectCheckBox);
            this.experieanceTabPage.Controls.Add(this.performanceGroupBox);
            this.experieanceTabPage.Location = new System.Drawing.Point(4, 22);
            this.experieanceTabPage.Name = "experieanceTabPage";
            this.experieanceTabPage.Padding = new System.Windows.Forms.Padding(3);
            this.experieanceTabPage.Size = new System.Drawing.Size(384, 297);
            this.experieanceTabPage.TabIndex = 4;
            this.experieanceTabPage.Text = "Experience";
            // 
            // bitmapCachingCheckBox
            // 
            this.bitmapCachingCheckBox.AutoSize = true;
            this.bitmapCachingCheckBox.Location = new System.Drawing.Point(5, 243);
            this.bitmapCachingCheckBox.Name = "bitmapCachingCheckBox";
            this.bitmapCachingCheckBox.Size = new System.Drawing.Size(147, 17);
            this.bitmapCachingCheckBox.TabIndex = 10;
            this.bitmapCachingCheckBox.Text = "Persistent bitm&ap caching";
            this.bitmapCachingCheckBox.UseVisualStyleBackColor = true;
            // 
            // reconnectCheckBox
            // 
            this.reconnectCheckBox.AutoSize = true;
            this.reconnectCheckBox.Location = new System.Drawing.Point(5, 266);
            this.reconnectCheckBox.Name = "reconnectCheckBox";
            this.reconnectCheckBox.Size = new System.Drawing.Size(213, 17);
            this.reconnectCheckBox.TabIndex = 1;
            this.reconnectCheckBox.Text = "R&econnect if the connection is dropped";
            this.reconnectCheckBox.UseVisualStyleBackColor = true;
            // 
            // performanceGroupBox
            // 
            this.performanceGroupBox.Controls.Add(this.visualStylesCheckBox);
            this.performanceGroupBox.Controls.Add(this.menuAnimsCheckBox);
            this.performanceGroupBox.Controls.Add(this.fullWindowDragCheckBox);
            this.performanceGroupBox.Controls.Add(this.desktopCompositionCheckBox);
            this.performanceGroupBox.Controls.Add(this.featureLabel);
            this.performanceGroupBox.Controls.Add(this.performanceComboBox);
            this.performanceGroupBox.Controls.Add(this.label14);
            this.performanceGroupBox.Controls.Add(this.pictureBox1);
            this.performanceGroupBox.Controls.Add(this.wallpaperCheckBox);
            this.performanceGroupBox.Controls.Add(this.fontSmoothingCheckBox);
            this.performanceGroupBox.Controls.Add(this.visualStylesLabel);
            this.performanceGroupBox.Controls.Add(this.menuAnimsLabel);
            this.performanceGroupBox.Controls.Add(this.fullWindowDragLabel);
            this.performanceGroupBox.Controls.Add(this.desktopCompositionLabel);
            this.performanceGroupBox.Controls.Add(this.wallpaperLabel);
            this.performanceGroupBox.Controls.Add(this.fontSmoothingLabel);
            this.performanceGroupBox.Location = new System.Drawing.Point(5, 6);
            this.performanceGroupBox.Name = "performanceGroupBox";
            this.performanceGroupBox.Size = new System.Drawing.Size(375, 227);
            this.performanceGroupBox.TabIndex = 0;
            this.performanceGroupBox.TabStop = false;
            this.performanceGroupBox.Text = "&Performance";
            // 
            // visualStylesCheckBox
            // 
            this.visualStylesCheckBox.AutoSize = true;
            this.visualStylesCheckBox.Location = new System.Drawing.Point(67, 199);
            this.visualStylesCheckBox.Name = "visualStylesCheckBox";
            this.visualStylesCheckBox.Size = new System.Drawing.Size(83, 17);
            this.visualStylesCheckBox.TabIndex = 9;
            this.visualStylesCheckBox.Text = "&Visual styles";
            this.visualStylesCheckBox.UseVisualStyleBackColor = true;
            // 
            // menuAnimsCheckBox
            // 
            this.menuAnimsCheckBox.AutoSize = true;
            this.menuAnimsCheckBox.Location = new System.Drawing.Point(67, 177);
            this.menuAnimsCheckBox.Name = "menuAnimsCheckBox";
            this.menuAnimsCheckBox.Size = new System.Drawing.Size(161, 17);
            this.menuAnimsCheckBox.TabIndex = 8;
            this.menuAnimsCheckBox.Text = "&Menu and window animation";
            this.menuAnimsCheckBox.UseVisualStyleBackColor = true;
            // 
            // fullWindowDragCheckBox
            // 
            this.fullWindowDragCheckBox.AutoSize = true;
            this.fullWindowDragCheckBox.Location = new System.Drawing.Point(67, 155);
            this.fullWindowDragCheckBox.Name = "fullWindowDragCheckBox";
            this.fullWindowDragCheckBox.Size = new System.Drawing.Size(207, 17);
            this.fullWindowDragCheckBox.TabIndex = 7;
            this.fullWindowDragCheckBox.Text = "Show &window contents while dragging";
            this.fullWindowDragCheckBox.UseVisualStyleBackColor = true;
            // 
            // desktopCompositionCheckBox
            // 
            this.desktopCompositionCheckBox.AutoSize = true;
            this.desktopCompositionCheckBox.Location = new System.Drawing.Point(67, 133);
            this.desktopCompositionCheckBox.Name = "desktopCompositionCheckBox";
            this.desktopCompositionCheckBox.Size = new System.Drawing.Size(125, 17);
            this.desktopCompositionCheckBox.TabIndex = 6;
            this.desktopCompositionCheckBox.Text = "&Desktop composition";
            this.desktopCompositionCheckBox.UseVisualStyleBackColor = true;
            // 
            // featureLabel
            // 
            this.featureLabel.AutoSize = true;
            this.featureLabel.Location = new System.Drawing.Point(64, 70);
            this.featureLabel.Name = "featureLabel";
            this.featureLabel.Size = new System.Drawing.Size(97, 13);
            this.featureLabel.TabIndex = 3;
            this.featureLabel.Text = "Allow the following:";
            // 
            // performanceComboBox
            // 
            this.performanceComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.performanceComboBox.FormattingEnabled = true;
            this.performanceComboBox.Location = new System.Drawing.Point(67, 40);
            this.performanceComboBox.Name = "performanceComboBox";
            this.performanceComboBox.Size = new System.Drawing.Size(237, 21);
            this.performanceComboBox.TabIndex = 2;
            // 
            // label14
            // 
            this.label14.AutoSize = true;
            this.label14.Location = new System.Drawing.Point(64, 20);
            this.label14.Name = "label14";
            this.label14.Size = new System.Drawing.Size(267, 13);
            this.label14.TabIndex = 1;
            this.label14.Text = "Choose the connection speed to optimize performance.";
            // 
            // pictureBox1
            // 
            this.pictureBox1.Image = global::Brimelio.Manager.Plugins.RdpCfgPlugin.Properties.Resources.performance;
            this.pictureBox1.Location = new System.Drawing.Point(18, 20);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(32, 32);
            this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.pictureBox1.TabIndex = 0;
            this.pictureBox1.TabStop = false;
            // 
            // wallpaperCheckBox
            // 
            this.wallpaperCheckBox.AutoSize = true;
            this.wallpaperCheckBox.Location = new System.Drawing.Point(67, 89);
            this.wallpaperCheckBox.Name = "wallpaperCheckBox";
            this.wallpaperCheckBox.Size = new System.Drawing.Size(126, 17);
            this.wallpaperCheckBox.TabIndex = 4;
            this.wallpaperCheckBox.Text = "Desktop &background";
            this.wallpaperCheckBox.UseVisualStyleBackColor = true;
            // 
            // fontSmoothingCheckBox
            // 
            this.fontSmoothingCheckBox.AutoSize = true;
            this.fontSmoothingCheckBox.Location = new System.Drawing.Point(67, 111);
            this.fontSmoothingCheckBox.Name = "fontSmoothingCheckBox";
            this.fontSmoothingCheckBox.Size = new System.Drawing.Size(98, 17);
            this.fontSmoothingCheckBox.TabIndex = 5;
            this.fontSmoothingCheckBox.Text = "&Font smoothing";
            this.fontSmoothingCheckBox.UseVisualStyleBackColor = true;
            // 
            // visualStylesLabel
            // 
            this.visualStylesLabel.AutoSize = true;
            this.visualStylesLabel.Location = new System.Drawing.Point(83, 200);
            this.visualStylesLabel.Name = "visualStylesLabel";
            this.visualStylesLabel.Size = new System.Drawing.Size(64, 13);
            this.visualStylesLabel.TabIndex = 15;
            this.visualStylesLabel.Text = "Visual styles";
            // 
            // menuAnimsLabel
            // 
            this.menuAnimsLabel.AutoSize = true;
            this.menuAnimsLabel.Location = new System.Drawing.Point(83, 178);
            this.menuAnimsLabel.Name = "menuAnimsLabel";
            this.menuAnimsLabel.Size = new System.Drawing.Size(142, 13);
            this.menuAnimsLabel.TabIndex = 14;
            this.menuAnimsLabel.Text = "Menu and window animation";
            // 
            // fullWindowDragLabel
            // 
            this.fullWindowDragLabel.AutoSize = true;
            this.fullWindowDragLabel.Location = new System.Drawing.Point(83, 156);
            this.fullWindowDragLabel.Name = "fullWindowDragLabel";
            this.fullWindowDragLabel.Size = new System.Drawing.Size(188, 13);
            this.fullWindowDragLabel.TabIndex = 13;
            this.fullWindowDragLabel.Text = "Show window contents while dragging";
            // 
            // desktopCompositionLabel
            // 
            this.desktopCompositionLabel.AutoSize = true;
            this.desktopCompositionLabel.Location = new System.Drawing.Point(83, 134);
            this.desktopCompositionLabel.Name = "desktopCompositionLabel";
            this.desktopCompositionLabel.Size = new System.Drawing.Size(106, 13);
            this.desktopCompositionLabel.TabIndex = 12;
            this.desktopCompositionLabel.Text = "Desktop composition";
            // 
            // wallpaperLabel
            // 
            this.wallpaperLabel.AutoSize = true;
            this.wallpaperLabel.Location = new System.Drawing.Point(83, 90);
            this.wallpaperLabel.Name = "wallpaperLabel";
            this.wallpaperLabel.Size = new System.Drawing.Size(107, 13);
            this.wallpaperLabel.TabIndex = 10;
            this.wallpaperLabel.Text = "Desktop background";
            // 
            // fontSmoothingLabel
            // 
            this.fontSmoothingLabel.AutoSize = true;
            this.fontSmoothingLabel.Location = new System.Drawing.Point(83, 112);
            this.fontSmoothingLabel.Name = "fontSmoothingLabel";
            this.fontSmoothingLabel.Size = new System.Drawing.Size(79, 13);
            this.fontSmoothingLabel.TabIndex = 11;
            this.fontSmoothingLabel.Text = "Font smoothing";
            // 
            // advancedTabPage
            // 
            this.advancedTabPage.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.advancedTabPage.Controls.Add(this.fromAnywhereGroupBox);
            this.advancedTabPage.Controls.Add(this.authenticationGroupBox);
            this.advancedTabPage.Location = new System.Drawing.Point(4, 22);
            this.advancedTabPage.Name = "advancedTabPage";
            this.advancedTabPage.Padding = new System.Windows.Forms.Padding(3);
            this.advancedTabPage.Size = new System.Drawing.Size(384, 297);
            this.advancedTabPage.TabIndex = 5;
            this.advancedTabPage.Text = "Advanced";
            // 
            // fromAnywhereGroupBox
            // 
            this.fromAnywhereGroupBox.Controls.Add(this.gatewaySettingsButton);
            this.fromAnywhereGroupBox.Controls.Add(this.label18);
            this.fromAnywhereGroupBox.Controls.Add(this.pictureBox3);
            this.fromAnywhereGroupBox.Location = new System.Drawing.Point(5, 182);
            this.fromAnywhereGroupBox.Name = "fromAnywhereGroupBox";
            this.fromAnywhereGroupBox.Size = new System.Drawing.Size(375, 88);
            this.fromAnywhereGroupBox.TabIndex = 1;
            this.fromAnywhereGroupBox.TabStop = false;
            this.fromAnywhereGroupBox.Text = "Connect from anywhere";
            // 
            // gatewaySettingsButton
            // 
            this.gatewaySettingsButton.Location = new System.Drawing.Point(67, 52);
            this.gatewaySettingsButton.Name = "gatewaySettingsButton";
            this.gatewaySettingsButton.Size = new System.Drawing.Size(98, 23);
            this.gatewaySettingsButton.TabIndex = 2;
            this.gatewaySettingsButton.Text = "S&ettings...";
            this.gatewaySettingsButton.UseVisualStyleBackColor = true;
            this.gatewaySettingsButton.Click += new System.EventHandler(this.gatewaySettingsButton_Click);
            // 
            // label18
            // 
            this.label18.AutoSize = true;
            this.label18.Location = new System.Drawing.Point(64, 20);
            this.label18.Name = "label18";
            this.label18.Size = new System.Drawing.Size(267, 26);
            this.label18.TabIndex = 1;
            this.label18.Text = "Configure settings to connect through Remote Desktop\r\nGateway when working remotely.";
            // 
            // pictureBox3
            // 
            this.pictureBox3.Image = global::Brimelio.Manager.Plugins.RdpCfgPlugin.Properties.Resources.gateway;
            this.pictureBox3.Location = new System.Drawing.Point(18, 20);
            this.pictureBox3.Name = "pictureBox3";
            this.pictureBox3.Size = new System.Drawing.Size(32, 32);
            this.pictureBox3.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.pictureBox3.TabIndex = 0;
            this.pictureBox3.TabStop = false;
            // 
            // authenticationGroupBox
            // 
            this.authenticationGroupBox.Controls.Add(this.promptForCredsOnClientCheckBox);
            this.authenticationGroupBox.Controls.Add(this.authenticationComboBox);
            this.authenticationGroupBox.Controls.Add(this.label17);
            this.authenticationGroupBox.Controls.Add(this.label16);
            this.authenticationGroupBox.Controls.Add(this.pictureBox2);
            this.authenticationGroupBox.Location = new System.Drawing.Point(5, 6);
            this.authenticationGroupBox.Name = "authenticationGroupBox";
            this.authenticationGroupBox.Size = new System.Drawing.Size(375, 170);
            this.authenticationGroupBox.TabIndex = 0;
            this.authenticationGroupBox.TabStop = false;
            this.authenticationGroupBox.Text = "Server authentication";
            // 
            // promptForCredsOnClientCheckBox
            // 
            this.promptForCredsOnClientCheckBox.AutoSize = true;
            this.promptForCredsOnClientCheckBox.Location = new System.Drawing.Point(67, 142);
            this.promptForCredsOnClientCheckBox.Name = "promptForCredsOnClientCheckBox";
            this.promptForCredsOnClientCheckBox.Size = new System.Drawing.Size(171, 17);
            this.promptForCredsOnClientCheckBox.TabIndex = 4;
            this.promptForCredsOnClientCheckBox.Text = "Prompt for credentials on client";
            this.toolTip1.SetToolTip(this.promptForCredsOnClientCheckBox, "Specifies whether Remote Desktop Connection will prompt for credentials when connecting to a server that does not support server authentication.");
            this.promptForCredsOnClientCheckBox.UseVisualStyleBackColor = true;
            // 
            // authenticationComboBox
            // 
            this.authenticationComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.authenticationComboBox.FormattingEnabled = true;
            this.authenticationComboBox.Location = new System.Drawing.Point(67, 107);
            this.authenticationComboBox.Name = "authenticationComboBox";
            this.authenticationComboBox.Size = new System.Drawing.Size(289, 21);
            this.authenticationComboBox.TabIndex = 3;
            // 
            // label17
            // 
            this.label17.AutoSize = true;
            this.label17.Location = new System.Drawing.Point(64, 87);
            this.label17.Name = "label17";
            this.label17.Size = new System.Drawing.Size(139, 13);
            this.label17.TabIndex = 2;
            this.label17.Text = "If server authentication fails:";
            // 
            // label16
            // 
            this.label16.AutoSize = true;
            this.label16.Location = new System.Drawing.Point(64, 20);
            this.label16.Name = "label16";
            this.label16.Size = new System.Drawing.Size(292, 52);
            this.label16.TabIndex = 1;
            this.label16.Text = "Server authentication verifies that you are connecting to the \r\nintended remote computer. The strength of the verification \r\nrequired to connect is determined by your system security \r\npolicy.";
            // 
            // pictureBox2
            // 
            this.pictureBox2.Image = global::Brimelio.Manager.Plugins.RdpCfgPlugin.Properties.Resources.authentication;
            this.pictureBox2.Location = new System.Drawing.Point(18, 20);
            this.pictureBox2.Name = "pictureBox2";
            this.pictureBox2.Size = new System.Drawing.Size(32, 32);
            this.pictureBox2.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.pictureBox2.TabIndex = 0;
            this.pictureBox2.TabStop = false;
            // 
            // additionalSettingsTabPage
            // 
            this.additionalSettingsTabPage.Controls.Add(this.additionalSettingsTextBox);
            this.additionalSettingsTabPage.Controls.Add(this.label15);
            this.additionalSettingsTabPage.Location = new System.Drawing.Point(4, 22);
            this.additionalSettingsTabPage.Name = "additionalSettingsTabPage";
            this.additionalSettingsTabPage.Padding = new System.Windows.Forms.Padding(3);
            this.additionalSettingsTabPage.Size = new System.Drawing.Size(384, 297);
            this.additionalSettingsTabPage.TabIndex = 6;
            this.additionalSettingsTabPage.Text = "Additional Settings";
            this.additionalSettingsTabPage.UseVisualStyleBackColor = true;
            // 
            // additionalSettingsTextBox
            // 
            this.additionalSettingsTextBox.Location = new System.Drawing.Point(6, 25);
            this.additionalSettingsTextBox.Multiline = true;
            this.additionalSettingsTextBox.Name = "additionalSettingsTextBox";
            this.additionalSettingsTextBox.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.additionalSettingsTextBox.Size = new System.Drawing.Size(372, 266);
            this.additionalSettingsTextBox.TabIndex = 1;
            // 
            // label15
            // 
            this.label15.AutoSize = true;
            this.label15.Location = new System.Drawing.Point(6, 9);
            this.label15.Name = "label15";
            this.label15.Size = new System.Drawing.Size(97, 13);
            this.label15.TabIndex = 0;
            this.label15.Text = "Additional Settings:";
            // 
            // saveButton
            // 
            this.saveButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.saveButton.Location = new System.Drawing.Point(238, 411);
            this.saveButton.Margin = new System.Windows.Forms.Padding(3, 5, 3, 3);
            this.saveButton.Name = "saveButton";
            this.saveButton.Size = new System.Drawing.Size(75, 23);
            this.saveButton.TabIndex = 1;
            this.saveButton.Text = "&Save";
            this.saveButton.UseVisualStyleBackColor = true;
            this.saveButton.Click += new System.EventHandler(this.saveButton_Click);
            // 
            // cancelButton
            // 
            this.cancelButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Location = new System.Drawing.Point(319, 411);
            this.cancelButton.Margin = new System.Windows.Forms.Padding(3, 5, 3, 3);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(75, 23);
            this.cancelButton.TabIndex = 2;
            this.cancelButton.Text = "&Cancel";
            this.cancelButton.UseVisualStyleBackColor = true;
            // 
            // importButton
            // 
            this.importButton.Location = new System.Drawing.Point(10, 411);
            this.importButton.Name = "importButton";
            this.importButton.Size = new System.Drawing.Size(75, 23);
            this.importButton.TabIndex = 3;
            this.importButton.Text = "&Import";
            this.toolTip1.SetToolTip(this.importButton, "Import settings from an RDP file.");
            this.importButton.UseVisualStyleBackColor = true;
            this.importButton.Click += new System.EventHandler(this.importButton_Click);
            // 
            // importOpenFileDialog
            // 
            this.importOpenFileDialog.DefaultExt = "rdp";
            // 
            // RdpCfgForm
            // 
            this.AcceptButton = this.saveButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.cancelButton;
            this.ClientSize = new System.Drawing.Size(405, 442);
            this.Controls.Add(this.importButton);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.saveButton);
            this.Controls.Add(this.rdpTabControl);
            this.Controls.Add(this.bannerPictureBox);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.Name = "RdpCfgForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Remote Desktop Connection Configuration";
            this.Load += new System.EventHandler(this.RdpCfgForm_Load);
            ((System.ComponentModel.ISupportInitialize)(this.bannerPictureBox)).EndInit();
            this.rdpTabControl.ResumeLayout(false);
            this.generalTabPage.ResumeLayout(false);
            this.connectionGroupBox.ResumeLayout(false);
            this.connectionGroupBox.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.connPictureBox)).EndInit();
            this.logonGroupBox.ResumeLayout(false);
            this.logonGroupBox.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.logonPictureBox)).EndInit();
            this.displayTabPage.ResumeLayout(false);
            this.displayTabPage.PerformLayout();
            this.colorsGroupBox.ResumeLayout(false);
            this.colorsGroupBox.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.colorsPictureBox)).EndInit();
            this.deskSizeGroupBox.ResumeLayout(false);
            this.deskSizeGroupBox.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.resolutionTrackBar)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.deskPictureBox)).EndInit();
            this.localResourcesTabPage.ResumeLayout(false);
            this.resourcesGroupBox.ResumeLayout(false);
            this.resourcesGroupBox.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.devicesPictureBox)).EndInit();
            this.keyboardGroupBox.ResumeLayout(false);
            this.keyboardGroupBox.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.keyboardPictureBox)).EndInit();
            this.soundGroupBox.ResumeLayout(false);
            this.soundGroupBox.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.soundPictureBox)).EndInit();
            this.programsTabPage.ResumeLayout(false);
            this.startProgramGroupBox.ResumeLayout(false);
            this.startProgramGroupBox.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.programsPictureBox)).EndInit();
            this.experieanceTabPage.ResumeLayout(false);
            this.experieanceTabPage.PerformLayout();
            this.performanceGroupBox.ResumeLayout(false);
            this.performanceGroupBox.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.advancedTabPage.ResumeLayout(false);
            this.fromAnywhereGroupBox.ResumeLayout(false);
            this.fromAnywhereGroupBox.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox3)).EndInit();
            this.authenticationGroupBox.ResumeLayout(false);
            this.authenticationGroupBox.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).EndInit();
            this.additionalSettingsTabPage.ResumeLayout(false);
            this.additionalSettingsTabPage.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.PictureBox bannerPictureBox;
        private System.Windows.Forms.TabControl rdpTabControl;
        private System.Windows.Forms.TabPage generalTabPage;
        private System.Windows.Forms.TabPage displayTabPage;
        private System.Windows.Forms.Button saveButton;
        private System.Windows.Forms.Button cancelButton;
        private System.Windows.Forms.GroupBox logonGroupBox;
        private System.Windows.Forms.PictureBox logonPictureBox;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox usernameTextBox;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.ComboBox computerComboBox;
        private System.Windows.Forms.ToolTip toolTip1;
        private System.Windows.Forms.GroupBox connectionGroupBox;
        private System.Windows.Forms.PictureBox connPictureBox;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.FolderBrowserDialog folderBrowserDialog1;
        private System.Windows.Forms.TextBox connNameTextBox;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.CheckBox startMenuShortcutCheckBox;
        private System.Windows.Forms.CheckBox desktopShortcutCheckBox;
        private System.Windows.Forms.GroupBox deskSizeGroupBox;
        private System.Windows.Forms.GroupBox colorsGroupBox;
        private System.Windows.Forms.CheckBox connBarCheckBox;
        private System.Windows.Forms.PictureBox deskPictureBox;
        private System.Windows.Forms.PictureBox colorsPictureBox;
        private System.Windows.Forms.TabPage localResourcesTabPage;
        private System.Windows.Forms.TabPage programsTabPage;
        private System.Windows.Forms.TabPage experieanceTabPage;
        private System.Windows.Forms.TabPage advancedTabPage;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.TrackBar resolutionTrackBar;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.Label resolutionLabel;
        private System.Windows.Forms.ComboBox colorsComboBox;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.GroupBox soundGroupBox;
        private System.Windows.Forms.GroupBox keyboardGroupBox;
        private System.Windows.Forms.GroupBox resourcesGroupBox;
        private System.Windows.Forms.PictureBox soundPictureBox;
        private System.Windows.Forms.PictureBox keyboardPictureBox;
        private System.Windows.Forms.ComboBox keyboardComboBox;
        private System.Windows.Forms.Label label10;
        private System.Windows.Forms.PictureBox devicesPictureBox;
        private System.Windows.Forms.Label label11;
        private System.Windows.Forms.CheckBox clipboardCheckBox;
        private System.Windows.Forms.CheckBox printersCheckBox;
        private System.Windows.Forms.GroupBox startProgramGroupBox;
        private System.Windows.Forms.PictureBox programsPictureBox;
        private System.Windows.Forms.CheckBox startProgramCheckBox;
        private System.Windows.Forms.Label startupPathLabel;
        private System.Windows.Forms.TextBox programPathTextBox;
        private System.Windows.Forms.Label programPathLabel;
        private System.Windows.Forms.TextBox startupPathTextBox;
        private System.Windows.Forms.GroupBox performanceGroupBox;
        private System.Windows.Forms.CheckBox reconnectCheckBox;
        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.ComboBox performanceComboBox;
        private System.Windows.Forms.Label label14;
        private System.Windows.Forms.Label featureLabel;
        private System.Windows.Forms.GroupBox authenticationGroupBox;
        private System.Windows.Forms.GroupBox fromAnywhereGroupBox;
        private System.Windows.Forms.PictureBox pictureBox3;
        private System.Windows.Forms.PictureBox pictureBox2;
        private System.Windows.Forms.ComboBox authenticationComboBox;
        private System.Windows.Forms.Label label17;
        private System.Windows.Forms.Label label16;
        private System.Windows.Forms.Button gatewaySettingsButton;
        private System.Windows.Forms.Label label18;
        private System.Windows.Forms.CheckBox bitmapCachingCheckBox;
        private System.Windows.Forms.CheckBox visualStylesCheckBox;
        private System.Windows.Forms.CheckBox menuAnimsCheckBox;
        private System.Windows.Forms.CheckBox fullWindowDragCheckBox;
        private System.Windows.Forms.CheckBox desktopCompositionCheckBox;
        private System.Windows.Forms.CheckBox fontSmoothingCheckBox;
        private System.Windows.Forms.CheckBox wallpaperCheckBox;
        private System.Windows.Forms.CheckBox useAllMonitorsCheckBox;
        private System.Windows.Forms.Button deviceSettingsButton;
        private System.Windows.Forms.Label label12;
        private System.Windows.Forms.Button audioSettingsButton;
        private System.Windows.Forms.Label label13;
        private System.Windows.Forms.Label wallpaperLabel;
        private System.Windows.Forms.Label fontSmoothingLabel;
        private System.Windows.Forms.Label desktopCompositionLabel;
        private System.Windows.Forms.Label visualStylesLabel;
        private System.Windows.Forms.Label menuAnimsLabel;
        private System.Windows.Forms.Label fullWindowDragLabel;
        private System.Windows.Forms.CheckBox windowsStartupShortcutCheckBox;
        private System.Windows.Forms.CheckBox promptForCredsCheckBox;
        private System.Windows.Forms.CheckBox promptForCredsOnClientCheckBox;
        private System.Windows.Forms.TabPage additionalSettingsTabPage;
        private System.Windows.Forms.TextBox additionalSettingsTextBox;
        private System.Windows.Forms.Label label15;
        private System.Windows.Forms.Button importButton;
        private System.Windows.Forms.OpenFileDialog importOpenFileDialog;
    }
}
