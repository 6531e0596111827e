namespace Brimelio.Manager.Plugins.NxcDesktopPlugin
{
	partial class DesktopForm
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DesktopForm));
			this.tab = new System.Windows.Forms.TabControl();
			this.tabLnF = new System.Windows.Forms.TabPage();
			this.cbTheme = new System.Windows.Forms.ComboBox();
			this.label3 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.cbPosition = new System.Windows.Forms.ComboBox();
			this.bColor = new System.Windows.Forms.Button();
			this.bImport = new System.Windows.Forms.Button();
			this.pbPreview = new System.Windows.Forms.PictureBox();
			this.label1 = new System.Windows.Forms.Label();
			this.lbBg = new System.Windows.Forms.ListBox();
			this.tabDesktop = new System.Windows.Forms.TabPage();
			this.gbDesktop = new System.Windows.Forms.GroupBox();
			this.cbPermWrite = new System.Windows.Forms.CheckBox();
			this.cbUserPart = new System.Windows.Forms.CheckBox();
			this.cbExplorer = new System.Windows.Forms.CheckBox();
			this.cbIUSB = new System.Windows.Forms.CheckBox();
			this.cbIConnMgr = new System.Windows.Forms.CheckBox();
			this.cbICtrlPanel = new System.Windows.Forms.CheckBox();
			this.gbTaskbar = new System.Windows.Forms.GroupBox();
			this.label5 = new System.Windows.Forms.Label();
			this.cbTBPos = new System.Windows.Forms.ComboBox();
			this.cbOnTop = new System.Windows.Forms.CheckBox();
			this.cbVirtualDesk = new System.Windows.Forms.CheckBox();
			this.cbShowClock = new System.Windows.Forms.CheckBox();
			this.cbAutoHide = new System.Windows.Forms.CheckBox();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.cbHotKeys = new System.Windows.Forms.ComboBox();
			this.label4 = new System.Windows.Forms.Label();
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.rbXDM = new System.Windows.Forms.RadioButton();
			this.rbFull = new System.Windows.Forms.RadioButton();
			this.rbTBT = new System.Windows.Forms.RadioButton();
			this.rbWBT = new System.Windows.Forms.RadioButton();
			this.rbKiosk = new System.Windows.Forms.RadioButton();
			this.bOk = new System.Windows.Forms.Button();
			this.bCancel = new System.Windows.Forms.Button();
			this.tab.SuspendLayout();
			this.tabLnF.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.pbPreview)).BeginInit();
			this.tabDesktop.SuspendLayout();
			this.gbDesktop.SuspendLayout();
			this.gbTaskbar.SuspendLayout();
			this.groupBox1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
			this.SuspendLayout();
			// 
			// tab
			// 
			this.tab.Controls.Add(this.tabLnF);
			this.tab.Controls.Add(this.tabDesktop);
			this.tab.Location = new System.Drawing.Point(12, 12);
			this.tab.Name = "tab";
			this.tab.SelectedIndex = 0;
			this.tab.Size = new System.Drawing.Size(512, 380);
			this.tab.TabIndex = 0;
			// 
			// tabLnF
			// 
			this.tabLnF.Controls.Add(this.cbTheme);
			this.tabLnF.Controls.Add(this.label3);
			this.tabLnF.Controls.Add(this.label2);
			this.tabLnF.Controls.Add(this.cbPosition);
			this.tabLnF.Controls.Add(this.bColor);
			this.tabLnF.Controls.Add(this.bImport);
			this.tabLnF.Controls.Add(this.pbPreview);
			this.tabLnF.Controls.Add(this.label1);
			this.tabLnF.Controls.Add(this.lbBg);
			this.tabLnF.Location = new System.Drawing.Point(4, 22);
			this.tabLnF.Name = "tabLnF";
			this.tabLnF.Padding = new System.Windows.Forms.Padding(3);
			this.tabLnF.Size = new System.Drawing.Size(504, 354);
			this.tabLnF.TabIndex = 0;
			this.tabLnF.Text = "Appearance";
			this.tabLnF.UseVisualStyleBackColor = true;
			// 
			// cbTheme
			// 
			this.cbTheme.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbTheme.FormattingEnabled = true;
			this.cbTheme.Location = new System.Drawing.Point(338, 290);
			this.cbTheme.Name = "cbTheme";
			this.cbTheme.Size = new System.Drawing.Size(149, 21);
			this.cbTheme.TabIndex = 8;
			// 
			// label3
			// 
			this.label3.AutoSize = true;
			this.label3.Location = new System.Drawing.Point(286, 293);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(46, 13);
			this.label3.TabIndex = 7;
			this.label3.Text = "Theme :";
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.Location = new System.Drawing.Point(282, 246);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(50, 13);
			this.label2.TabIndex = 6;
			this.label2.Text = "Position :";
			// 
			// cbPosition
			// 
			this.cbPosition.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbPosition.FormattingEnabled = true;
			this.cbPosition.Items.AddRange(new object[] {
            "Center",
            "Tile",
            "Strech"});
			this.cbPosition.Location = new System.Drawing.Point(338, 243);
			this.cbPosition.Name = "cbPosition";
			this.cbPosition.Size = new System.Drawing.Size(95, 21);
			this.cbPosition.TabIndex = 5;
			// 
			// bColor
			// 
			this.bColor.Location = new System.Drawing.Point(141, 288);
			this.bColor.Name = "bColor";
			this.bColor.Size = new System.Drawing.Size(75, 23);
			this.bColor.TabIndex = 4;
			this.bColor.Text = "Color";
			this.bColor.UseVisualStyleBackColor = true;
			this.bColor.Click += new System.EventHandler(this.bColor_Click);
			// 
			// bImport
			// 
			this.bImport.Location = new System.Drawing.Point(18, 288);
			this.bImport.Name = "bImport";
			this.bImport.Size = new System.Drawing.Size(75, 23);
			this.bImport.TabIndex = 3;
			this.bImport.Text = "Import...";
			this.bImport.UseVisualStyleBackColor = true;
			this.bImport.Click += new System.EventHandler(this.bImport_Click);
			// 
			// pbPreview
			// 
			this.pbPreview.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.pbPreview.InitialImage = ((System.Drawing.Image)(resources.GetObject("pbPreview.InitialImage")));
			this.pbPreview.Location = new System.Drawing.Point(231, 26);
			this.pbPreview.Name = "pbPreview";
			this.pbPreview.Size = new System.Drawing.Size(256, 192);
			this.pbPreview.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.pbPreview.TabIndex = 2;
			this.pbPreview.TabStop = false;
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(15, 26);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(71, 13);
			this.label1.TabIndex = 1;
			this.label1.Text = "Background :";
			// 
			// lbBg
			// 
			this.lbBg.FormattingEnabled = true;
			this.lbBg.Location = new System.Drawing.Point(18, 45);
			this.lbBg.Name = "lbBg";
			this.lbBg.Size = new System.Drawing.Size(198, 225);
			this.lbBg.TabIndex = 0;
			this.lbBg.SelectedIndexChanged += new System.EventHandler(this.lbBg_SelectedIndexChanged);
			// 
			// tabDesktop
			// 
			this.tabDesktop.Controls.Add(this.gbDesktop);
			this.tabDesktop.Controls.Add(this.gbTaskbar);
			this.tabDesktop.Controls.Add(this.groupBox1);
			this.tabDesktop.Location = new System.Drawing.Point(4, 22);
			this.tabDesktop.Name = "tabDesktop";
			this.tabDesktop.Padding = new System.Windows.Forms.Padding(3);
			this.tabDesktop.Size = new System.Drawing.Size(504, 354);
			this.tabDesktop.TabIndex = 1;
			this.tabDesktop.Text = "Desktop";
			this.tabDesktop.UseVisualStyleBackColor = true;
			// 
			// gbDesktop
			// 
			this.gbDesktop.Controls.Add(this.cbPermWrite);
			this.gbDesktop.Controls.Add(this.cbUserPart);
			this.gbDesktop.Controls.Add(this.cbExplorer);
			this.gbDesktop.Controls.Add(this.cbIUSB);
			this.gbDesktop.Controls.Add(this.cbIConnMgr);
			this.gbDesktop.Controls.Add(this.cbICtrlPanel);
			this.gbDesktop.Location = new System.Drawing.Point(216, 159);
			this.gbDesktop.Name = "gbDesktop";
			this.gbDesktop.Size = new System.Drawing.Size(270, 177);
			this.gbDesktop.TabIndex = 9;
			this.gbDesktop.TabStop = false;
			this.gbDesktop.Text = "Desktop Icons";
			// 
			// cbPermWrite
			// 
			this.cbPermWrite.AutoSize = true;
			this.cbPermWrite.Location = new System.Drawing.Point(22, 148);
			this.cbPermWrite.Name = "cbPermWrite";
			this.cbPermWrite.Size = new System.Drawing.Size(95, 17);
			this.cbPermWrite.TabIndex = 5;
			this.cbPermWrite.Text = "Permit to Write";
			this.cbPermWrite.UseVisualStyleBackColor = true;
			// 
			// cbUserPart
			// 
			this.cbUserPart.AutoSize = true;
			this.cbUserPart.Location = new System.Drawing.Point(22, 124);
			this.cbUserPart.Name = "cbUserPart";
			this.cbUserPart.Size = new System.Drawing.Size(119, 17);
			this.cbUserPart.TabIndex = 4;
			this.cbUserPart.Text = "Show User Partition";
			this.cbUserPart.UseVisualStyleBackColor = true;
			// 
			// cbExplorer
			// 
			this.cbExplorer.AutoSize = true;
			this.cbExplorer.Location = new System.Drawing.Point(22, 100);
			this.cbExplorer.Name = "cbExplorer";
			this.cbExplorer.Size = new System.Drawing.Size(195, 17);
			this.cbExplorer.TabIndex = 3;
			this.cbExplorer.Text = "Popup Explorer on Hotplug Devices";
			this.cbExplorer.UseVisualStyleBackColor = true;
			// 
			// cbIUSB
			// 
			this.cbIUSB.AutoSize = true;
			this.cbIUSB.Location = new System.Drawing.Point(22, 76);
			this.cbIUSB.Name = "cbIUSB";
			this.cbIUSB.Size = new System.Drawing.Size(120, 17);
			this.cbIUSB.TabIndex = 2;
			this.cbIUSB.Text = "Show USB Devices";
			this.cbIUSB.UseVisualStyleBackColor = true;
			// 
			// cbIConnMgr
			// 
			this.cbIConnMgr.AutoSize = true;
			this.cbIConnMgr.Location = new System.Drawing.Point(22, 52);
			this.cbIConnMgr.Name = "cbIConnMgr";
			this.cbIConnMgr.Size = new System.Drawing.Size(125, 17);
			this.cbIConnMgr.TabIndex = 1;
			this.cbIConnMgr.Text = "Connection Manager";
			this.cbIConnMgr.UseVisualStyleBackColor = true;
			// 
			// cbICtrlPanel
			// 
			this.cbICtrlPanel.AutoSize = true;
			this.cbICtrlPanel.Location = new System.Drawing.Point(22, 28);
			this.cbICtrlPanel.Name = "cbICtrlPanel";
			this.cbICtrlPanel.Size = new System.Drawing.Size(89, 17);
			this.cbICtrlPanel.TabIndex = 0;
			this.cbICtrlPanel.Text = "Control Panel";
			this.cbICtrlPanel.UseVisualStyleBackColor = true;
			// 
			// gbTaskbar
			// 
			this.gbTaskbar.Controls.Add(this.label5);
			this.gbTaskbar.Controls.Add(this.cbTBPos);
			this.gbTaskbar.Controls.Add(this.cbOnTop);
			this.gbTaskbar.Controls.Add(this.cbVirtualDesk);
			this.gbTaskbar.Controls.Add(this.cbShowClock);
			this.gbTaskbar.Controls.Add(this.cbAutoHide);
			this.gbTaskbar.Location = new System.Drawing.Point(216, 17);
			this.gbTaskbar.Name = "gbTaskbar";
			this.gbTaskbar.Size = new System.Drawing.Size(270, 135);
			this.gbTaskbar.TabIndex = 8;
			this.gbTaskbar.TabStop = false;
			this.gbTaskbar.Text = "Taskbar";
			// 
			// label5
			// 
			this.label5.AutoSize = true;
			this.label5.Location = new System.Drawing.Point(19, 89);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(50, 13);
			this.label5.TabIndex = 5;
			this.label5.Text = "Position :";
			// 
			// cbTBPos
			// 
			this.cbTBPos.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbTBPos.FormattingEnabled = true;
			this.cbTBPos.Items.AddRange(new object[] {
            "Bottom",
            "Top"});
			this.cbTBPos.Location = new System.Drawing.Point(75, 86);
			this.cbTBPos.Name = "cbTBPos";
			this.cbTBPos.Size = new System.Drawing.Size(121, 21);
			this.cbTBPos.TabIndex = 4;
			// 
			// cbOnTop
			// 
			this.cbOnTop.AutoSize = true;
			this.cbOnTop.Location = new System.Drawing.Point(166, 28);
			this.cbOnTop.Name = "cbOnTop";
			this.cbOnTop.Size = new System.Drawing.Size(98, 17);
			this.cbOnTop.TabIndex = 3;
			this.cbOnTop.Text = "Always On Top";
			this.cbOnTop.UseVisualStyleBackColor = true;
			// 
			// cbVirtualDesk
			// 
			this.cbVirtualDesk.AutoSize = true;
			this.cbVirtualDesk.Location = new System.Drawing.Point(22, 51);
			this.cbVirtualDesk.Name = "cbVirtualDesk";
			this.cbVirtualDesk.Size = new System.Drawing.Size(133, 17);
			this.cbVirtualDesk.TabIndex = 2;
			this.cbVirtualDesk.Text = "Show Virtual Desktops";
			this.cbVirtualDesk.UseVisualStyleBackColor = true;
			// 
			// cbShowClock
			// 
			this.cbShowClock.AutoSize = true;
			this.cbShowClock.Location = new System.Drawing.Point(166, 51);
			this.cbShowClock.Name = "cbShowClock";
			this.cbShowClock.Size = new System.Drawing.Size(83, 17);
			this.cbShowClock.TabIndex = 1;
			this.cbShowClock.Text = "Show Clock";
			this.cbShowClock.UseVisualStyleBackColor = true;
			// 
			// cbAutoHide
			// 
			this.cbAutoHide.AutoSize = true;
			this.cbAutoHide.Location = new System.Drawing.Point(22, 28);
			this.cbAutoHide.Name = "cbAutoHide";
			this.cbAutoHide.Size = new System.Drawing.Size(73, 17);
			this.cbAutoHide.TabIndex = 0;
			this.cbAutoHide.Text = "Auto Hide";
			this.cbAutoHide.UseVisualStyleBackColor = true;
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.cbHotKeys);
			this.groupBox1.Controls.Add(this.label4);
			this.groupBox1.Controls.Add(this.pictureBox1);
			this.groupBox1.Controls.Add(this.rbXDM);
			this.groupBox1.Controls.Add(this.rbFull);
			this.groupBox1.Controls.Add(this.rbTBT);
			this.groupBox1.Controls.Add(this.rbWBT);
			this.groupBox1.Controls.Add(this.rbKiosk);
			this.groupBox1.Location = new System.Drawing.Point(15, 17);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(195, 319);
			this.groupBox1.TabIndex = 7;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "Terminal modality";
			// 
			// cbHotKeys
			// 
			this.cbHotKeys.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbHotKeys.FormattingEnabled = true;
			this.cbHotKeys.Items.AddRange(new object[] {
            "WBT Mode",
            "Alt-Tab list",
            "Alt-Tab",
            "Ctrl-Tab",
            "Shift-PageUp"});
			this.cbHotKeys.Location = new System.Drawing.Point(73, 275);
			this.cbHotKeys.Name = "cbHotKeys";
			this.cbHotKeys.Size = new System.Drawing.Size(102, 21);
			this.cbHotKeys.TabIndex = 7;
			// 
			// label4
			// 
			this.label4.AutoSize = true;
			this.label4.Location = new System.Drawing.Point(12, 278);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(56, 13);
			this.label4.TabIndex = 6;
			this.label4.Text = "Hot Keys :";
			// 
			// pictureBox1
			// 
			this.pictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox1.Image")));
			this.pictureBox1.Location = new System.Drawing.Point(15, 28);
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.Size = new System.Drawing.Size(70, 230);
			this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.pictureBox1.TabIndex = 0;
			this.pictureBox1.TabStop = false;
			// 
			// rbXDM
			// 
			this.rbXDM.AutoSize = true;
			this.rbXDM.Location = new System.Drawing.Point(92, 229);
			this.rbXDM.Name = "rbXDM";
			this.rbXDM.Size = new System.Drawing.Size(49, 17);
			this.rbXDM.TabIndex = 5;
			this.rbXDM.Text = "XDM";
			this.rbXDM.UseVisualStyleBackColor = true;
			this.rbXDM.CheckedChanged += new System.EventHandler(this.rbXDM_CheckedChanged);
			// 
			// rbFull
			// 
			this.rbFull.AutoSize = true;
			this.rbFull.Checked = true;
			this.rbFull.Location = new System.Drawing.Point(91, 66);
			this.rbFull.Name = "rbFull";
			this.rbFull.Size = new System.Drawing.Size(84, 17);
			this.rbFull.TabIndex = 1;
			this.rbFull.TabStop = true;
			this.rbFull.Text = "Full Desktop";
			this.rbFull.UseVisualStyleBackColor = true;
			this.rbFull.CheckedChanged += new System.EventHandler(this.rbFull_CheckedChanged);
			// 
			// rbTBT
			// 
			this.rbTBT.AutoSize = true;
			this.rbTBT.Location = new System.Drawing.Point(92, 187);
			this.rbTBT.Name = "rbTBT";
			this.rbTBT.Size = new System.Drawing.Size(76, 17);
			this.rbTBT.TabIndex = 4;
			this.rbTBT.Text = "TBT Mode";
			this.rbTBT.UseVisualStyleBackColor = true;
			this.rbTBT.CheckedChanged += new System.EventHandler(this.rbTBT_CheckedChanged);
			// 
			// rbWBT
			// 
			this.rbWBT.AutoSize = true;
			this.rbWBT.Location = new System.Drawing.Point(91, 104);
			this.rbWBT.Name = "rbWBT";
			this.rbWBT.Size = new System.Drawing.Size(80, 17);
			this.rbWBT.TabIndex = 2;
			this.rbWBT.Text = "WBT Mode";
			this.rbWBT.UseVisualStyleBackColor = true;
			this.rbWBT.CheckedChanged += new System.EventHandler(this.rbWBT_CheckedChanged);
			// 
			// rbKiosk
			// 
			this.rbKiosk.AutoSize = true;
			this.rbKiosk.Location = new System.Drawing.Point(91, 146);
			this.rbKiosk.Name = "rbKiosk";
			this.rbKiosk.Size = new System.Drawing.Size(81, 17);
			this.rbKiosk.TabIndex = 3;
			this.rbKiosk.Text = "Kiosk Mode";
			this.rbKiosk.UseVisualStyleBackColor = true;
			this.rbKiosk.CheckedChanged += new System.EventHandler(this.rbKiosk_CheckedChanged);
			// 
			// bOk
			// 
			this.bOk.Location = new System.Drawing.Point(368, 398);
			this.bOk.Name = "bOk";
			this.bOk.Size = new System.Drawing.Size(75, 23);
			this.bOk.TabIndex = 8;
			this.bOk.Text = "&OK";
			this.bOk.UseVisualStyleBackColor = true;
			this.bOk.Click += new System.EventHandler(this.bOk_Click);
			// 
			// bCancel
			// 
			this.bCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.bCancel.Location = new System.Drawing.Point(449, 398);
			this.bCancel.Name = "bCancel";
			this.bCancel.Size = new System.Drawing.Size(75, 23);
			this.bCancel.TabIndex = 7;
			this.bCancel.Text = "&Cancel";
			this.bCancel.UseVisualStyleBackColor = true;
			this.bCancel.Click += new System.EventHandler(this.bCancel_Click);
			// 
			// DesktopForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(536, 433);
			this.Controls.Add(this.bOk);
			this.Controls.Add(this.bCancel);
			this.Controls.Add(this.tab);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "DesktopForm";
			this.Text = "Desktop Properties";
			this.Load += new System.EventHandler(this.DisplayForm_Load);
			this.tab.ResumeLayout(false);
			this.tabLnF.ResumeLayout(false);
			this.tabLnF.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.pbPreview)).EndInit();
			this.tabDesktop.ResumeLayout(false);
			this.gbDesktop.ResumeLayout(false);
			this.gbDesktop.PerformLayout();
			this.gbTaskbar.ResumeLayout(false);
			this.gbTaskbar.PerformLayout();
			this.groupBox1.ResumeLayout(false);
			this.groupBox1.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
			this.ResumeLayout(false);

		}

		#endregion
	}
}
