namespace Brimelio.Manager.Plugins.Linux_v9_Plugin.DesktopConfig
{
    partial class ObderenDesktopForm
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ObderenDesktopForm));
            this.tabControl = new System.Windows.Forms.TabControl();
            this.themesTabPage = new System.Windows.Forms.TabPage();
            this.themeSamplePictureBox = new System.Windows.Forms.PictureBox();
            this.themeSampleLabel = new System.Windows.Forms.Label();
            this.themeComboBox = new System.Windows.Forms.ComboBox();
            this.themeLabel = new System.Windows.Forms.Label();
            this.desktopTabPage = new System.Windows.Forms.TabPage();
            this.backgroundColorPictureBox = new System.Windows.Forms.PictureBox();
            this.backgroudColorLabel = new System.Windows.Forms.Label();
            this.wallpaperComboBox = new System.Windows.Forms.ComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this.wallpaperPositionLabel = new System.Windows.Forms.Label();
            this.wallpaperPositionComboBox = new System.Windows.Forms.ComboBox();
            this.backgroundColorButton = new System.Windows.Forms.Button();
            this.wallpaperPictureBox = new System.Windows.Forms.PictureBox();
            this.importWallpaperButton = new System.Windows.Forms.Button();
            this.wallpaperLabel = new System.Windows.Forms.Label();
            this.appearanceTabPage = new System.Windows.Forms.TabPage();
            this.desktopGroupBox = new System.Windows.Forms.GroupBox();
            this.allowWriteCheckBox = new System.Windows.Forms.CheckBox();
            this.userPartCheckBox = new System.Windows.Forms.CheckBox();
            this.popupHotplugCheckBox = new System.Windows.Forms.CheckBox();
            this.usbDevicesCheckBox = new System.Windows.Forms.CheckBox();
            this.connMgrCheckBox = new System.Windows.Forms.CheckBox();
            this.controlPanelCheckBox = new System.Windows.Forms.CheckBox();
            this.taskbarGroupBox = new System.Windows.Forms.GroupBox();
            this.taskbarPositionLabel = new System.Windows.Forms.Label();
            this.taskbarPositionComboBox = new System.Windows.Forms.ComboBox();
            this.onTopCheckBox = new System.Windows.Forms.CheckBox();
            this.virtualDeskCheckBox = new System.Windows.Forms.CheckBox();
            this.showClockCheckBox = new System.Windows.Forms.CheckBox();
            this.autoHideCheckBox = new System.Windows.Forms.CheckBox();
            this.wmModeGroupBox = new System.Windows.Forms.GroupBox();
            this.hotkeysComboBox = new System.Windows.Forms.ComboBox();
            this.hotkeysLabel = new System.Windows.Forms.Label();
            this.wmModePictureBox = new System.Windows.Forms.PictureBox();
            this.fullRadioButton = new System.Windows.Forms.RadioButton();
            this.wbtRadioButton = new System.Windows.Forms.RadioButton();
            this.kioskRadioButton = new System.Windows.Forms.RadioButton();
            this.screenSaverTabPage = new System.Windows.Forms.TabPage();
            this.okButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            this.tabControl.SuspendLayout();
            this.themesTabPage.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.themeSamplePictureBox)).BeginInit();
            this.desktopTabPage.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.backgroundColorPictureBox)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.wallpaperPictureBox)).BeginInit();
            this.appearanceTabPage.SuspendLayout();
            this.desktopGroupBox.SuspendLayout();
            this.taskbarGroupBox.SuspendLayout();
            this.wmModeGroupBox.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.wmModePictureBox)).BeginInit();
            this.SuspendLayout();
            // 
            // tabControl
            // 
            this.tabControl.Controls.Add(this.themesTabPage);
            this.tabControl.Controls.Add(this.desktopTabPage);
            this.tabControl.Controls.Add(this.appearanceTabPage);
            this.tabControl.Location = new System.Drawing.Point(12, 12);
            this.tabControl.Name = "tabControl";
            this.tabControl.SelectedIndex = 0;
            this.tabControl.Size = new System.Drawing.Size(512, 380);
            this.tabControl.TabIndex = 1;
            this.tabControl.Tag = "";
            // 
            // themesTabPage
            // 
            this.themesTabPage.Controls.Add(this.themeSamplePictureBox);
            this.themesTabPage.Controls.Add(this.themeSampleLabel);
            this.themesTabPage.Controls.Add(this.themeComboBox);
            this.themesTabPage.Controls.Add(this.themeLabel);
            this.themesTabPage.Location = new System.Drawing.Point(4, 22);
            this.themesTabPage.Name = "themesTabPage";
            this.themesTabPage.Padding = new System.Windows.Forms.Padding(3);
            this.themesTabPage.Size = new System.Drawing.Size(504, 354);
            this.themesTabPage.TabIndex = 0;
            this.themesTabPage.Text = "Themes";
            this.themesTabPage.UseVisualStyleBackColor = true;
            // 
            // themeSamplePictureBox
            // 
            this.themeSamplePictureBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.themeSamplePictureBox.Location = new System.Drawing.Point(27, 99);
            this.themeSamplePictureBox.Name = "themeSamplePictureBox";
            this.themeSamplePictureBox.Size = new System.Drawing.Size(400, 200);
            this.themeSamplePictureBox.TabIndex = 3;
            this.themeSamplePictureBox.TabStop = false;
            // 
            // themeSampleLabel
            // 
            this.themeSampleLabel.AutoSize = true;
            this.themeSampleLabel.Location = new System.Drawing.Point(24, 82);
            this.themeSampleLabel.Margin = new System.Windows.Forms.Padding(3, 18, 3, 0);
            this.themeSampleLabel.Name = "themeSampleLabel";
            this.themeSampleLabel.Size = new System.Drawing.Size(45, 13);
            this.themeSampleLabel.TabIndex = 2;
            this.themeSampleLabel.Text = "Sample:";
            // 
            // themeComboBox
            // 
            this.themeComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.themeComboBox.FormattingEnabled = true;
            this.themeComboBox.Location = new System.Drawing.Point(27, 40);
            this.themeComboBox.Name = "themeComboBox";
            this.themeComboBox.Size = new System.Drawing.Size(160, 21);
            this.themeComboBox.TabIndex = 1;
            // 
            // themeLabel
            // 
            this.themeLabel.AutoSize = true;
            this.themeLabel.Location = new System.Drawing.Point(24, 24);
            this.themeLabel.Name = "themeLabel";
            this.themeLabel.Size = new System.Drawing.Size(43, 13);
            this.themeLabel.TabIndex = 0;
            this.themeLabel.Text = "Theme:";
            // 
            // desktopTabPage
            // 
            this.desktopTabPage.Controls.Add(this.backgroundColorPictureBox);
            this.desktopTabPage.Controls.Add(this.backgroudColorLabel);
            this.desktopTabPage.Controls.Add(this.wallpaperComboBox);
            this.desktopTabPage.Controls.Add(this.label1);
            this.desktopTabPage.Controls.Add(this.wallpaperPositionLabel);
            this.desktopTabPage.Controls.Add(this.wallpaperPositionComboBox);
            this.desktopTabPage.Controls.Add(this.backgroundColorButton);
            this.desktopTabPage.Controls.Add(this.wallpaperPictureBox);
            this.desktopTabPage.Controls.Add(this.importWallpaperButton);
            this.desktopTabPage.Controls.Add(this.wallpaperLabel);
            this.desktopTabPage.Location = new System.Drawing.Point(4, 22);
            this.desktopTabPage.Name = "desktopTabPage";
            this.desktopTabPage.Padding = new System.Windows.Forms.Padding(3);
            this.desktopTabPage.Size = new System.Drawing.Size(504, 354);
            this.desktopTabPage.TabIndex = 1;
            this.desktopTabPage.Text = "Desktop";
            this.desktopTabPage.UseVisualStyleBackColor = true;
            // 
            // backgroundColorPictureBox
            // 
            this.backgroundColorPictureBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.backgroundColorPictureBox.Location = new System.Drawing.Point(323, 141);
            this.backgroundColorPictureBox.Name = "backgroundColorPictureBox";
            this.backgroundColorPictureBox.Size = new System.Drawing.Size(18, 18);
            this.backgroundColorPictureBox.TabIndex = 10;
            this.backgroundColorPictureBox.TabStop = false;
            // 
            // backgroudColorLabel
            // 
            this.backgroudColorLabel.AutoSize = true;
            this.backgroudColorLabel.Location = new System.Drawing.Point(310, 121);
            this.backgroudColorLabel.Margin = new System.Windows.Forms.Padding(24, 24, 3, 0);
            this.backgroudColorLabel.Name = "backgroudColorLabel";
            this.backgroudColorLabel.Size = new System.Drawing.Size(34, 13);
            this.backgroudColorLabel.TabIndex = 6;
            this.backgroudColorLabel.Text = "Color:";
            // 
            // wallpaperComboBox
            // 
            this.wallpaperComboBox.FormattingEnabled = true;
            this.wallpaperComboBox.Location = new System.Drawing.Point(27, 253);
            this.wallpaperComboBox.Name = "wallpaperComboBox";
            this.wallpaperComboBox.Size = new System.Drawing.Size(256, 21);
            this.wallpaperComboBox.TabIndex = 2;
            // 
            // label1
            // 
            this.label1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.label1.Location = new System.Drawing.Point(15, 43);
            this.label1.Margin = new System.Windows.Forms.Padding(12, 6, 12, 6);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(474, 2);
            this.label1.TabIndex = 1;
            this.label1.Text = "-----";
            // 
            // wallpaperPositionLabel
            // 
            this.wallpaperPositionLabel.AutoSize = true;
            this.wallpaperPositionLabel.Location = new System.Drawing.Point(310, 57);
            this.wallpaperPositionLabel.Margin = new System.Windows.Forms.Padding(24, 6, 3, 0);
            this.wallpaperPositionLabel.Name = "wallpaperPositionLabel";
            this.wallpaperPositionLabel.Size = new System.Drawing.Size(47, 13);
            this.wallpaperPositionLabel.TabIndex = 4;
            this.wallpaperPositionLabel.Text = "Position:";
            // 
            // wallpaperPositionComboBox
            // 
            this.wallpaperPositionComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.wallpaperPositionComboBox.FormattingEnabled = true;
            this.wallpaperPositionComboBox.Items.AddRange(new object[] {
            "Center",
            "Tile",
            "Strech"});
            this.wallpaperPositionComboBox.Location = new System.Drawing.Point(313, 73);
            this.wallpaperPositionComboBox.Name = "wallpaperPositionComboBox";
            this.wallpaperPositionComboBox.Size = new System.Drawing.Size(160, 21);
            this.wallpaperPositionComboBox.TabIndex = 5;
            // 
            // backgroundColorButton
            // 
            this.backgroundColorButton.Location = new System.Drawing.Point(313, 137);
            this.backgroundColorButton.Name = "backgroundColorButton";
            this.backgroundColorButton.Size = new System.Drawing.Size(160, 26);
            this.backgroundColorButton.TabIndex = 0;
            this.backgroundColorButton.Text = "Color";
            this.backgroundColorButton.UseVisualStyleBackColor = true;
            this.backgroundColorButton.Click += new System.EventHandler(this.backgroundColorButton_Click);
            // 
            // wallpaperPictureBox
            // 
            this.wallpaperPictureBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.wallpaperPictureBox.InitialImage = ((System.Drawing.Image)(resources.GetObject("wallpaperPictureBox.InitialImage")));
            this.wallpaperPictureBox.Location = new System.Drawing.Point(27, 54);
            this.wallpaperPictureBox.Name = "wallpaperPictureBox";
            this.wallpaperPictureBox.Size = new System.Drawing.Size(256, 192);
            this.wallpaperPictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.wallpaperPictureBox.TabIndex = 2;
            this.wallpaperPictureBox.TabStop = false;
            // 
            // importWallpaperButton
            // 
            this.importWallpaperButton.Location = new System.Drawing.Point(208, 280);
            this.importWallpaperButton.Name = "importWallpaperButton";
            this.importWallpaperButton.Size = new System.Drawing.Size(75, 23);
            this.importWallpaperButton.TabIndex = 3;
            this.importWallpaperButton.Text = "Import...";
            this.importWallpaperButton.UseVisualStyleBackColor = true;
            this.importWallpaperButton.Click += new System.EventHandler(this.importWallpaperButton_Click);
            // 
            // wallpaperLabel
            // 
            this.wallpaperLabel.AutoSize = true;
            this.wallpaperLabel.Location = new System.Drawing.Point(24, 24);
            this.wallpaperLabel.Name = "wallpaperLabel";
            this.wallpaperLabel.Size = new System.Drawing.Size(164, 13);
            this.wallpaperLabel.TabIndex = 0;
            this.wallpaperLabel.Text = "Wallpaper and Background Color";
            // 
            // appearanceTabPage
            // 
            this.appearanceTabPage.Controls.Add(this.desktopGroupBox);
            this.appearanceTabPage.Controls.Add(this.taskbarGroupBox);
            this.appearanceTabPage.Controls.Add(this.wmModeGroupBox);
            this.appearanceTabPage.Location = new System.Drawing.Point(4, 22);
            this.appearanceTabPage.Name = "appearanceTabPage";
            this.appearanceTabPage.Padding = new System.Windows.Forms.Padding(3);
            this.appearanceTabPage.Size = new System.Drawing.Size(504, 354);
            this.appearanceTabPage.TabIndex = 3;
            this.appearanceTabPage.Text = "Appearance";
            this.appearanceTabPage.UseVisualStyleBackColor = true;
            // 
            // desktopGroupBox
            // 
            this.desktopGroupBox.Controls.Add(this.allowWriteCheckBox);
            this.desktopGroupBox.Controls.Add(this.userPartCheckBox);
            this.desktopGroupBox.Controls.Add(this.popupHotplugCheckBox);
            this.desktopGroupBox.Controls.Add(this.usbDevicesCheckBox);
            this.desktopGroupBox.Controls.Add(this.connMgrCheckBox);
            this.desktopGroupBox.Controls.Add(this.controlPanelCheckBox);
            this.desktopGroupBox.Location = new System.Drawing.Point(216, 159);
            this.desktopGroupBox.Name = "desktopGroupBox";
            this.desktopGroupBox.Size = new System.Drawing.Size(270, 177);
            this.desktopGroupBox.TabIndex = 0;
            this.desktopGroupBox.TabStop = false;
            this.desktopGroupBox.Text = "Desktop Icons";
            // 
            // allowWriteCheckBox
            // 
            this.allowWriteCheckBox.AutoSize = true;
            this.allowWriteCheckBox.Location = new System.Drawing.Point(22, 148);
            this.allowWriteCheckBox.Name = "allowWriteCheckBox";
            this.allowWriteCheckBox.Size = new System.Drawing.Size(83, 17);
            this.allowWriteCheckBox.TabIndex = 5;
            this.allowWriteCheckBox.Text = "Permit Write";
            this.allowWriteCheckBox.UseVisualStyleBackColor = true;
            // 
            // userPartCheckBox
            // 
            this.userPartCheckBox.AutoSize = true;
            this.userPartCheckBox.Location = new System.Drawing.Point(22, 124);
            this.userPartCheckBox.Name = "userPartCheckBox";
            this.userPartCheckBox.Size = new System.Drawing.Size(119, 17);
            this.userPartCheckBox.TabIndex = 4;
            this.userPartCheckBox.Text = "Show User Partition";
            this.userPartCheckBox.UseVisualStyleBackColor = true;
            // 
            // popupHotplugCheckBox
            // 
            this.popupHotplugCheckBox.AutoSize = true;
            this.popupHotplugCheckBox.Location = new System.Drawing.Point(22, 100);
            this.popupHotplugCheckBox.Name = "popupHotplugCheckBox";
            this.popupHotplugCheckBox.Size = new System.Drawing.Size(195, 17);
            this.popupHotplugCheckBox.TabIndex = 3;
            this.popupHotplugCheckBox.Text = "Popup Explorer on Hotplug Devices";
            this.popupHotplugCheckBox.UseVisualStyleBackColor = true;
            // 
            // usbDevicesCheckBox
            // 
            this.usbDevicesCheckBox.AutoSize = true;
            this.usbDevicesCheckBox.Location = new System.Drawing.Point(22, 76);
            this.usbDevicesCheckBox.Name = "usbDevicesCheckBox";
            this.usbDevicesCheckBox.Size = new System.Drawing.Size(120, 17);
            this.usbDevicesCheckBox.TabIndex = 2;
            this.usbDevicesCheckBox.Text = "Show USB Devices";
            this.usbDevicesCheckBox.UseVisualStyleBackColor = true;
            // 
            // connMgrCheckBox
            // 
            this.connMgrCheckBox.AutoSize = true;
            this.connMgrCheckBox.Location = new System.Drawing.Point(22, 52);
            this.connMgrCheckBox.Name = "connMgrCheckBox";
            this.connMgrCheckBox.Size = new System.Drawing.Size(125, 17);
            this.connMgrCheckBox.TabIndex = 1;
            this.connMgrCheckBox.Text = "Connection Manager";
            this.connMgrCheckBox.UseVisualStyleBackColor = true;
            // 
            // controlPanelCheckBox
            // 
            this.controlPanelCheckBox.AutoSize = true;
            this.controlPanelCheckBox.Location = new System.Drawing.Point(22, 28);
            this.controlPanelCheckBox.Name = "controlPanelCheckBox";
            this.controlPanelCheckBox.Size = new System.Drawing.Size(89, 17);
            this.controlPanelCheckBox.TabIndex = 0;
            this.controlPanelCheckBox.Text = "Control Panel";
            this.controlPanelCheckBox.UseVisualStyleBackColor = true;
            // 
            // taskbarGroupBox
            // 
            this.taskbarGroupBox.Controls.Add(this.taskbarPositionLabel);
            this.taskbarGroupBox.Controls.Add(this.taskbarPositionComboBox);
            this.taskbarGroupBox.Controls.Add(this.onTopCheckBox);
            this.taskbarGroupBox.Controls.Add(this.virtualDeskCheckBox);
            this.taskbarGroupBox.Controls.Add(this.showClockCheckBox);
            this.taskbarGroupBox.Controls.Add(this.autoHideCheckBox);
            this.taskbarGroupBox.Location = new System.Drawing.Point(216, 17);
            this.taskbarGroupBox.Name = "taskbarGroupBox";
            this.taskbarGroupBox.Size = new System.Drawing.Size(270, 135);
            this.taskbarGroupBox.TabIndex = 2;
            this.taskbarGroupBox.TabStop = false;
            this.taskbarGroupBox.Text = "Taskbar";
            // 
            // taskbarPositionLabel
            // 
            this.taskbarPositionLabel.AutoSize = true;
            this.taskbarPositionLabel.Location = new System.Drawing.Point(19, 89);
            this.taskbarPositionLabel.Name = "taskbarPositionLabel";
            this.taskbarPositionLabel.Size = new System.Drawing.Size(47, 13);
            this.taskbarPositionLabel.TabIndex = 4;
            this.taskbarPositionLabel.Text = "Position:";
            // 
            // taskbarPositionComboBox
            // 
            this.taskbarPositionComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.taskbarPositionComboBox.FormattingEnabled = true;
            this.taskbarPositionComboBox.Location = new System.Drawing.Point(75, 86);
            this.taskbarPositionComboBox.Name = "taskbarPositionComboBox";
            this.taskbarPositionComboBox.Size = new System.Drawing.Size(121, 21);
            this.taskbarPositionComboBox.TabIndex = 5;
            // 
            // onTopCheckBox
            // 
            this.onTopCheckBox.AutoSize = true;
            this.onTopCheckBox.Location = new System.Drawing.Point(166, 28);
            this.onTopCheckBox.Name = "onTopCheckBox";
            this.onTopCheckBox.Size = new System.Drawing.Size(98, 17);
            this.onTopCheckBox.TabIndex = 2;
            this.onTopCheckBox.Text = "Always On Top";
            this.onTopCheckBox.UseVisualStyleBackColor = true;
            // 
            // virtualDeskCheckBox
            // 
            this.virtualDeskCheckBox.AutoSize = true;
            this.virtualDeskCheckBox.Location = new System.Drawing.Point(22, 51);
            this.virtualDeskCheckBox.Name = "virtualDeskCheckBox";
            this.virtualDeskCheckBox.Size = new System.Drawing.Size(133, 17);
            this.virtualDeskCheckBox.TabIndex = 1;
            this.virtualDeskCheckBox.Text = "Show Virtual Desktops";
            this.virtualDeskCheckBox.UseVisualStyleBackColor = true;
            // 
            // showClockCheckBox
            // 
            this.showClockCheckBox.AutoSize = true;
            this.showClockCheckBox.Location = new System.Drawing.Point(166, 51);
            this.showClockCheckBox.Name = "showClockCheckBox";
            this.showClockCheckBox.Size = new System.Drawing.Size(83, 17);
            this.showClockCheckBox.TabIndex = 3;
            this.showClockCheckBox.Text = "Show Clock";
            this.showClockCheckBox.UseVisualStyleBackColor = true;
            // 
            // autoHideCheckBox
            // 
            this.autoHideCheckBox.AutoSize = true;
            this.autoHideCheckBox.Location = new System.Drawing.Point(22, 28);
            this.autoHideCheckBox.Name = "autoHideCheckBox";
            this.autoHideCheckBox.Size = new System.Drawing.Size(73, 17);
            this.autoHideCheckBox.TabIndex = 0;
            this.autoHideCheckBox.Text = "Auto Hide";
            this.autoHideCheckBox.UseVisualStyleBackColor = true;
            // 
            // wmModeGroupBox
            // 
            this.wmModeGroupBox.Controls.Add(this.hotkeysComboBox);
            this.wmModeGroupBox.Controls.Add(this.hotkeysLabel);
            this.wmModeGroupBox.Controls.Add(this.wmModePictureBox);
            this.wmModeGroupBox.Controls.Add(this.fullRadioButton);
            this.wmModeGroupBox.Controls.Add(this.wbtRadioButton);
            this.wmModeGroupBox.Controls.Add(this.kioskRadioButton);
            this.wmModeGroupBox.Location = new System.Drawing.Point(15, 17);
            this.wmModeGroupBox.Name = "wmModeGroupBox";
            this.wmModeGroupBox.Size = new System.Drawing.Size(195, 319);
            this.wmModeGroupBox.TabIndex = 1;
            this.wmModeGroupBox.TabStop = false;
            this.wmModeGroupBox.Text = "Terminal modality";
            // 
            // hotkeysComboBox
            // 
            this.hotkeysComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.hotkeysComboBox.FormattingEnabled = true;
            this.hotkeysComboBox.Location = new System.Drawing.Point(77, 214);
            this.hotkeysComboBox.Name = "hotkeysComboBox";
            this.hotkeysComboBox.Size = new System.Drawing.Size(102, 21);
            this.hotkeysComboBox.TabIndex = 4;
            // 
            // hotkeysLabel
            // 
            this.hotkeysLabel.AutoSize = true;
            this.hotkeysLabel.Location = new System.Drawing.Point(16, 217);
            this.hotkeysLabel.Name = "hotkeysLabel";
            this.hotkeysLabel.Size = new System.Drawing.Size(53, 13);
            this.hotkeysLabel.TabIndex = 3;
            this.hotkeysLabel.Text = "Hot Keys:";
            // 
            // wmModePictureBox
            // 
            this.wmModePictureBox.Image = global::Brimelio.Manager.Plugins.Linux_v9_Plugin.Properties.Resources.wm_mode;
            this.wmModePictureBox.Location = new System.Drawing.Point(15, 49);
            this.wmModePictureBox.Name = "wmModePictureBox";
            this.wmModePictureBox.Size = new System.Drawing.Size(70, 127);
            this.wmModePictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.wmModePictureBox.TabIndex = 0;
            this.wmModePictureBox.TabStop = false;
            // 
            // fullRadioButton
            // 
            this.fullRadioButton.AutoSize = true;
            this.fullRadioButton.Checked = true;
            this.fullRadioButton.Location = new System.Drawing.Point(91, 66);
            this.fullRadioButton.Name = "fullRadioButton";
            this.fullRadioButton.Size = new System.Drawing.Size(84, 17);
            this.fullRadioButton.TabIndex = 0;
            this.fullRadioButton.TabStop = true;
            this.fullRadioButton.Tag = global::Brimelio.Manager.Plugins.Linux_v9_Plugin.DesktopConfig.DesktopMode.Full;
            this.fullRadioButton.Text = "Full Desktop";
            this.fullRadioButton.UseVisualStyleBackColor = true;
            this.fullRadioButton.CheckedChanged += new System.EventHandler(this.DesktopModeRadioButton_CheckedChanged);
            // 
            // wbtRadioButton
            // 
            this.wbtRadioButton.AutoSize = true;
            this.wbtRadioButton.Location = new System.Drawing.Point(91, 104);
            this.wbtRadioButton.Name = "wbtRadioButton";
            this.wbtRadioButton.Size = new System.Drawing.Size(80, 17);
            this.wbtRadioButton.TabIndex = 1;
            this.wbtRadioButton.Tag = global::Brimelio.Manager.Plugins.Linux_v9_Plugin.DesktopConfig.DesktopMode.Kiosk;
            this.wbtRadioButton.Text = "WBT Mode";
            this.wbtRadioButton.UseVisualStyleBackColor = true;
            this.wbtRadioButton.CheckedChanged += new System.EventHandler(this.DesktopModeRadioButton_CheckedChanged);
            // 
            // kioskRadioButton
            // 
            this.kioskRadioButton.AutoSize = true;
            this.kioskRadioButton.Location = new System.Drawing.Point(91, 146);
            this.kioskRadioButton.Name = "kioskRadioButton";
            this.kioskRadioButton.Size = new System.Drawing.Size(81, 17);
            this.kioskRadioButton.TabIndex = 2;
            this.kioskRadioButton.Tag = global::Brimelio.Manager.Plugins.Linux_v9_Plugin.DesktopConfig.DesktopMode.Kiosk2;
            this.kioskRadioButton.Text = "Kiosk Mode";
            this.kioskRadioButton.UseVisualStyleBackColor = true;
            this.kioskRadioButton.CheckedChanged += new System.EventHandler(this.DesktopModeRadioButton_CheckedChanged);
            // 
            // screenSaverTabPage
            // 
            this.screenSaverTabPage.Location = new System.Drawing.Point(4, 22);
            this.screenSaverTabPage.Name = "screenSaverTabPage";
            this.screenSaverTabPage.Size = new System.Drawing.Size(504, 354);
            this.screenSaverTabPage.TabIndex = 2;
            this.screenSaverTabPage.Text = "Screen Saver";
            this.screenSaverTabPage.UseVisualStyleBackColor = true;
            // 
            // okButton
            // 
            this.okButton.Location = new System.Drawing.Point(368, 398);
            this.okButton.Name = "okButton";
            this.okButton.Size = new System.Drawing.Size(75, 23);
            this.okButton.TabIndex = 1;
            this.okButton.Text = "&OK";
            this.okButton.UseVisualStyleBackColor = true;
            this.okButton.Click += new System.EventHandler(this.okButton_Click);
            // 
            // cancelButton
            // 
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Location = new System.Drawing.Point(449, 398);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(75, 23);
            this.cancelButton.TabIndex = 2;
            this.cancelButton.Text = "&Cancel";
            this.cancelButton.UseVisualStyleBackColor = true;
            // 
            // ObderenDesktopForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.cancelButton;
            this.ClientSize = new System.Drawing.Size(536, 433);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.tabControl);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "ObderenDesktopForm";
            this.ShowIcon = false;
            this.Text = "Desktop Properties";
            this.Load += new System.EventHandler(this.ObderenDesktopForm_Load);
            this.tabControl.ResumeLayout(false);
            this.themesTabPage.ResumeLayout(false);
            this.themesTabPage.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.themeSamplePictureBox)).EndInit();
            this.desktopTabPage.ResumeLayout(false);
            this.desktopTabPage.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.backgroundColorPictureBox)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.wallpaperPictureBox)).EndInit();
            this.appearanceTabPage.ResumeLayout(false);
            this.desktopGroupBox.ResumeLayout(false);
            this.desktopGroupBox.PerformLayout();
            this.taskbarGroupBox.ResumeLayout(false);
            this.taskbarGroupBox.PerformLayout();
            this.wmModeGroupBox.ResumeLayout(false);
            this.wmModeGroupBox.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.wmModePictureBox)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.TabControl tabControl;
        private System.Windows.Forms.TabPage desktopTabPage;
        private System.Windows.Forms.Label wallpaperLabel;
        private System.Windows.Forms.PictureBox wallpaperPictureBox;
        private System.Windows.Forms.Button okButton;
        private System.Windows.Forms.Button cancelButton;
        private System.Windows.Forms.Button importWallpaperButton;
        private System.Windows.Forms.Button backgroundColorButton;
        private System.Windows.Forms.Label wallpaperPositionLabel;
        private System.Windows.Forms.ComboBox wallpaperPositionComboBox;
        private System.Windows.Forms.TabPage appearanceTabPage;
        private System.Windows.Forms.RadioButton kioskRadioButton;
        private System.Windows.Forms.RadioButton wbtRadioButton;
        private System.Windows.Forms.RadioButton fullRadioButton;
        private System.Windows.Forms.PictureBox wmModePictureBox;
        private System.Windows.Forms.GroupBox taskbarGroupBox;
        private System.Windows.Forms.GroupBox wmModeGroupBox;
        private System.Windows.Forms.ComboBox hotkeysComboBox;
        private System.Windows.Forms.Label hotkeysLabel;
        private System.Windows.Forms.CheckBox onTopCheckBox;
        private System.Windows.Forms.CheckBox virtualDeskCheckBox;
        private System.Windows.Forms.CheckBox showClockCheckBox;
        private System.Windows.Forms.CheckBox autoHideCheckBox;
        private System.Windows.Forms.GroupBox desktopGroupBox;
        private System.Windows.Forms.CheckBox allowWriteCheckBox;
        private System.Windows.Forms.CheckBox userPartCheckBox;
        private System.Windows.Forms.CheckBox popupHotplugCheckBox;
        private System.Windows.Forms.CheckBox usbDevicesCheckBox;
        private System.Windows.Forms.CheckBox connMgrCheckBox;
        private System.Windows.Forms.CheckBox controlPanelCheckBox;
        private System.Windows.Forms.Label taskbarPositionLabel;
        private System.Windows.Forms.ComboBox taskbarPositionComboBox;
        private System.Windows.Forms.TabPage themesTabPage;
        private System.Windows.Forms.Label themeSampleLabel;
        private System.Windows.Forms.ComboBox themeComboBox;
        private System.Windows.Forms.Label themeLabel;
        private System.Windows.Forms.PictureBox themeSamplePictureBox;
        private System.Windows.Forms.ComboBox wallpaperComboBox;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.PictureBox backgroundColorPictureBox;
        private System.Windows.Forms.Label backgroudColorLabel;
        private System.Windows.Forms.TabPage screenSaverTabPage;
    }
}
