namespace Brimelio.Manager.Console.UserExplorer
{
	partial class CfgForm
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CfgForm));
			this.toolStripContainer1 = new System.Windows.Forms.ToolStripContainer();
			this.statusStrip = new System.Windows.Forms.StatusStrip();
			this.tsslSpring = new System.Windows.Forms.ToolStripStatusLabel();
			this.tsslStatus = new System.Windows.Forms.ToolStripStatusLabel();
			this.tssProgress = new System.Windows.Forms.ToolStripProgressBar();
			this.lvApps = new System.Windows.Forms.ListView();
			this.ilCfg = new System.Windows.Forms.ImageList(this.components);
			this.tsConn = new System.Windows.Forms.ToolStrip();
			this.tsbBack = new System.Windows.Forms.ToolStripButton();
			this.tsbGrpUp = new System.Windows.Forms.ToolStripButton();
			this.tsSeparator1 = new System.Windows.Forms.ToolStripSeparator();
			this.tsbAddConn = new System.Windows.Forms.ToolStripButton();
			this.tsbDeleteConn = new System.Windows.Forms.ToolStripButton();
			this.tsbCopyConn = new System.Windows.Forms.ToolStripButton();
			this.tsbPasteConn = new System.Windows.Forms.ToolStripButton();
			this.tsSeparator2 = new System.Windows.Forms.ToolStripSeparator();
			this.tsbRetrieveCfg = new System.Windows.Forms.ToolStripButton();
			this.tsbSendCfg = new System.Windows.Forms.ToolStripButton();
			this.cmsConn = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.miAddConn = new System.Windows.Forms.ToolStripMenuItem();
			this.miPasteConn = new System.Windows.Forms.ToolStripMenuItem();
			this.miEditConn = new System.Windows.Forms.ToolStripMenuItem();
			this.miCustomizeConn = new System.Windows.Forms.ToolStripMenuItem();
			this.miCopyConn = new System.Windows.Forms.ToolStripMenuItem();
			this.miDeleteConn = new System.Windows.Forms.ToolStripMenuItem();
			this.timer = new System.Windows.Forms.Timer(this.components);
			this.toolStripContainer1.BottomToolStripPanel.SuspendLayout();
			this.toolStripContainer1.ContentPanel.SuspendLayout();
			this.toolStripContainer1.TopToolStripPanel.SuspendLayout();
			this.toolStripContainer1.SuspendLayout();
			this.statusStrip.SuspendLayout();
			this.tsConn.SuspendLayout();
			this.cmsConn.SuspendLayout();
			this.SuspendLayout();
			// 
			// toolStripContainer1
			// 
			this.toolStripContainer1.BottomToolStripPanel.Controls.Add(this.statusStrip);
			this.toolStripContainer1.ContentPanel.Controls.Add(this.lvApps);
			this.toolStripContainer1.ContentPanel.Size = new System.Drawing.Size(392, 219);
			this.toolStripContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.toolStripContainer1.Location = new System.Drawing.Point(0, 0);
			this.toolStripContainer1.Name = "toolStripContainer1";
			this.toolStripContainer1.Size = new System.Drawing.Size(392, 266);
			this.toolStripContainer1.TabIndex = 0;
			this.toolStripContainer1.Text = "toolStripContainer1";
			this.toolStripContainer1.TopToolStripPanel.Controls.Add(this.tsConn);
			// 
			// statusStrip
			// 
			this.statusStrip.Dock = System.Windows.Forms.DockStyle.None;
			this.statusStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.tsslSpring,
			this.tsslStatus,
			this.tssProgress});
			this.statusStrip.Location = new System.Drawing.Point(0, 0);
			this.statusStrip.Name = "statusStrip";
			this.statusStrip.Size = new System.Drawing.Size(392, 22);
			this.statusStrip.TabIndex = 0;
			// 
			// tsslSpring
			// 
			this.tsslSpring.Name = "tsslSpring";
			this.tsslSpring.Size = new System.Drawing.Size(377, 17);
			this.tsslSpring.Spring = true;
			// 
			// tsslStatus
			// 
			this.tsslStatus.Name = "tsslStatus";
			this.tsslStatus.Size = new System.Drawing.Size(0, 17);
			// 
			// tssProgress
			// 
			this.tssProgress.Name = "tssProgress";
			this.tssProgress.Size = new System.Drawing.Size(100, 16);
			this.tssProgress.Style = System.Windows.Forms.ProgressBarStyle.Marquee;
			this.tssProgress.Visible = false;
			// 
			// lvApps
			// 
			this.lvApps.Dock = System.Windows.Forms.DockStyle.Fill;
			this.lvApps.HideSelection = false;
			this.lvApps.LargeImageList = this.ilCfg;
			this.lvApps.Location = new System.Drawing.Point(0, 0);
			this.lvApps.Name = "lvApps";
			this.lvApps.Size = new System.Drawing.Size(392, 219);
			this.lvApps.SmallImageList = this.ilCfg;
			this.lvApps.Sorting = System.Windows.Forms.SortOrder.Ascending;
			this.lvApps.TabIndex = 0;
			this.lvApps.UseCompatibleStateImageBehavior = false;
			this.lvApps.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.lvApps_MouseDoubleClick);
			this.lvApps.MouseUp += new System.Windows.Forms.MouseEventHandler(this.lvApps_MouseUp);
			this.lvApps.ItemSelectionChanged += new System.Windows.Forms.ListViewItemSelectionChangedEventHandler(this.lvApps_ItemSelectionChanged);
			this.lvApps.KeyUp += new System.Windows.Forms.KeyEventHandler(this.appListView_KeyUp);
			// 
			// ilCfg
			// 
			this.ilCfg.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("ilCfg.ImageStream")));
			this.ilCfg.TransparentColor = System.Drawing.Color.Transparent;
			this.ilCfg.Images.SetKeyName(0, "cconn.png");
			this.ilCfg.Images.SetKeyName(1, "pconn.png");
			// 
			// tsConn
			// 
			this.tsConn.Dock = System.Windows.Forms.DockStyle.None;
			this.tsConn.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
			this.tsConn.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.tsbBack,
			this.tsbGrpUp,
			this.tsSeparator1,
			this.tsbAddConn,
			this.tsbDeleteConn,
			this.tsbCopyConn,
			this.tsbPasteConn,
			this.tsSeparator2,
			this.tsbRetrieveCfg,
			this.tsbSendCfg});
			this.tsConn.Location = new System.Drawing.Point(0, 0);
			this.tsConn.Name = "tsConn";
			this.tsConn.Size = new System.Drawing.Size(392, 25);
			this.tsConn.Stretch = true;
			this.tsConn.TabIndex = 0;
			this.tsConn.Text = "toolStrip1";
			// 
			// tsbBack
			// 
			this.tsbBack.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.tsbBack.Image = ((System.Drawing.Image)(resources.GetObject("tsbBack.Image")));
			this.tsbBack.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.tsbBack.Name = "tsbBack";
			this.tsbBack.Size = new System.Drawing.Size(23, 22);
			this.tsbBack.Text = "Back";
			this.tsbBack.Click += new System.EventHandler(this.tsbBack_Click);
			// 
			// tsbGrpUp
			// 
			this.tsbGrpUp.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.tsbGrpUp.Image = ((System.Drawing.Image)(resources.GetObject("tsbGrpUp.Image")));
			this.tsbGrpUp.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.tsbGrpUp.Name = "tsbGrpUp";
			this.tsbGrpUp.Size = new System.Drawing.Size(23, 22);
			this.tsbGrpUp.Text = "Up";
			this.tsbGrpUp.Click += new System.EventHandler(this.tsbGrpUp_Click);
			// 
			// tsSeparator1
			// 
			this.tsSeparator1.Name = "tsSeparator1";
			this.tsSeparator1.Size = new System.Drawing.Size(6, 25);
			// 
			// tsbAddConn
			// 
			this.tsbAddConn.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.tsbAddConn.Image = ((System.Drawing.Image)(resources.GetObject("tsbAddConn.Image")));
			this.tsbAddConn.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.tsbAddConn.Name = "tsbAddConn";
			this.tsbAddConn.Size = new System.Drawing.Size(23, 22);
			this.tsbAddConn.Text = "Add connection";
			this.tsbAddConn.Click += new System.EventHandler(this.tsbAddConn_Click);
			// 
			// tsbDeleteConn
			// 
			this.tsbDeleteConn.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.tsbDeleteConn.Image = ((System.Drawing.Image)(resources.GetObject("tsbDeleteConn.Image")));
			this.tsbDeleteConn.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.tsbDeleteConn.Name = "tsbDeleteConn";
			this.tsbDeleteConn.Size = new System.Drawing.Size(23, 22);
			this.tsbDeleteConn.Text = "Remove connection(s)";
			this.tsbDeleteConn.Click += new System.EventHandler(this.tsbDeleteConn_Click);
			// 
			// tsbCopyConn
			// 
			this.tsbCopyConn.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.tsbCopyConn.Image = ((System.Drawing.Image)(resources.GetObject("tsbCopyConn.Image")));
			this.tsbCopyConn.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.tsbCopyConn.Name = "tsbCopyConn";
			this.tsbCopyConn.Size = new System.Drawing.Size(23, 22);
			this.tsbCopyConn.Text = "Copy connection(s)";
			this.tsbCopyConn.Click += new System.EventHandler(this.tsbCopyConn_Click);
			// 
			// tsbPasteConn
			// 
			this.tsbPasteConn.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.tsbPasteConn.Image = ((System.Drawing.Image)(resources.GetObject("tsbPasteConn.Image")));
			this.tsbPasteConn.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.tsbPasteConn.Name = "tsbPasteConn";
			this.tsbPasteConn.Size = new System.Drawing.Size(23, 22);
			this.tsbPasteConn.Text = "Paste connection(s)";
			this.tsbPasteConn.Click += new System.EventHandler(this.tsbPasteConn_Click);
			// 
			// tsSeparator2
			// 
			this.tsSeparator2.Name = "tsSeparator2";
			this.tsSeparator2.Size = new System.Drawing.Size(6, 25);
			this.tsSeparator2.Visible = false;
			// 
			// tsbRetrieveCfg
			// 
			this.tsbRetrieveCfg.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.tsbRetrieveCfg.Enabled = false;
			this.tsbRetrieveCfg.Image = ((System.Drawing.Image)(resources.GetObject("tsbRetrieveCfg.Image")));
			this.tsbRetrieveCfg.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.tsbRetrieveCfg.Name = "tsbRetrieveCfg";
			this.tsbRetrieveCfg.Size = new System.Drawing.Size(23, 22);
			this.tsbRetrieveCfg.Text = "Retrieve configuration";
			this.tsbRetrieveCfg.Visible = false;
			this.tsbRetrieveCfg.Click += new System.EventHandler(this.tsbRetrieveCfg_Click);
			// 
			// tsbSendCfg
			// 
			this.tsbSendCfg.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.tsbSendCfg.Enabled = false;
			this.tsbSendCfg.Image = ((System.Drawing.Image)(resources.GetObject("tsbSendCfg.Image")));
			this.tsbSendCfg.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.tsbSendCfg.Name = "tsbSendCfg";
			this.tsbSendCfg.Size = new System.Drawing.Size(23, 22);
			this.tsbSendCfg.Text = "Send configuration";
			this.tsbSendCfg.Visible = false;
			this.tsbSendCfg.Click += new System.EventHandler(this.tsbSendCfg_Click);
			// 
			// cmsConn
			// 
			this.cmsConn.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.miAddConn,
			this.miPasteConn,
			this.miEditConn,
			this.miCustomizeConn,
			this.miCopyConn,
			this.miDeleteConn});
			this.cmsConn.Name = "pmsConn";
			this.cmsConn.Size = new System.Drawing.Size(131, 136);
			// 
			// miAddConn
			// 
			this.miAddConn.Name = "miAddConn";
			this.miAddConn.Size = new System.Drawing.Size(130, 22);
			this.miAddConn.Text = "Add ...";
			this.miAddConn.Click += new System.EventHandler(this.miAddConn_Click);
			// 
			// miPasteConn
			// 
			this.miPasteConn.Name = "miPasteConn";
			this.miPasteConn.Size = new System.Drawing.Size(130, 22);
			this.miPasteConn.Text = "Paste";
			this.miPasteConn.Click += new System.EventHandler(this.miPasteConn_Click);
			// 
			// miEditConn
			// 
			this.miEditConn.Name = "miEditConn";
			this.miEditConn.Size = new System.Drawing.Size(130, 22);
			this.miEditConn.Text = "Edit ...";
			this.miEditConn.Click += new System.EventHandler(this.miEditConn_Click);
			// 
			// miCustomizeConn
			// 
			this.miCustomizeConn.Name = "miCustomizeConn";
			this.miCustomizeConn.Size = new System.Drawing.Size(130, 22);
			this.miCustomizeConn.Text = "Customize";
			this.miCustomizeConn.Click += new System.EventHandler(this.miCustomizeConn_Click);
			// 
			// miCopyConn
			// 
			this.miCopyConn.Name = "miCopyConn";
			this.miCopyConn.Size = new System.Drawing.Size(130, 22);
			this.miCopyConn.Text = "Copy";
			this.miCopyConn.Click += new System.EventHandler(this.miCopyConn_Click);
			// 
			// miDeleteConn
			// 
			this.miDeleteConn.Name = "miDeleteConn";
			this.miDeleteConn.Size = new System.Drawing.Size(130, 22);
			this.miDeleteConn.Text = "Remove";
			this.miDeleteConn.Click += new System.EventHandler(this.miDeleteConn_Click);
			// 
			// timer
			// 
			this.timer.Interval = 500;
			this.timer.Tick += new System.EventHandler(this.timer_Tick);
			// 
			// CfgForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(392, 266);
			this.Controls.Add(this.toolStripContainer1);
			this.DoubleBuffered = true;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "CfgForm";
			this.ShowIcon = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Configuration";
			this.Load += new System.EventHandler(this.CfgForm_Load);
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.CfgForm_FormClosing);
			this.toolStripContainer1.BottomToolStripPanel.ResumeLayout(false);
			this.toolStripContainer1.BottomToolStripPanel.PerformLayout();
			this.toolStripContainer1.ContentPanel.ResumeLayout(false);
			this.toolStripContainer1.TopToolStripPanel.ResumeLayout(false);
			this.toolStripContainer1.TopToolStripPanel.PerformLayout();
			this.toolStripContainer1.ResumeLayout(false);
			this.toolStripContainer1.PerformLayout();
			this.statusStrip.ResumeLayout(false);
			this.statusStrip.PerformLayout();
			this.tsConn.ResumeLayout(false);
			this.tsConn.PerformLayout();
			this.cmsConn.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion

		private System.Windows.Forms.ToolStripContainer toolStripContainer1;
		private System.Windows.Forms.ListView lvApps;
		private System.Windows.Forms.ToolStrip tsConn;
		private System.Windows.Forms.ToolStripButton tsbAddConn;
		private System.Windows.Forms.ToolStripButton tsbPasteConn;
		private System.Windows.Forms.ToolStripButton tsbGrpUp;
		private System.Windows.Forms.ImageList ilCfg;
		private System.Windows.Forms.ContextMenuStrip cmsConn;
		private System.Windows.Forms.ToolStripMenuItem miAddConn;
		private System.Windows.Forms.ToolStripMenuItem miPasteConn;
		private System.Windows.Forms.ToolStripMenuItem miEditConn;
		private System.Windows.Forms.ToolStripMenuItem miCustomizeConn;
		private System.Windows.Forms.ToolStripMenuItem miCopyConn;
		private System.Windows.Forms.ToolStripMenuItem miDeleteConn;
		private System.Windows.Forms.ToolStripButton tsbCopyConn;
		private System.Windows.Forms.ToolStripSeparator tsSeparator1;
		private System.Windows.Forms.ToolStripSeparator tsSeparator2;
		private System.Windows.Forms.ToolStripButton tsbRetrieveCfg;
		private System.Windows.Forms.ToolStripButton tsbSendCfg;
		private System.Windows.Forms.ToolStripButton tsbDeleteConn;
		private System.Windows.Forms.StatusStrip statusStrip;
		private System.Windows.Forms.ToolStripStatusLabel tsslSpring;
		private System.Windows.Forms.ToolStripStatusLabel tsslStatus;
		private System.Windows.Forms.ToolStripProgressBar tssProgress;
		private System.Windows.Forms.ToolStripButton tsbBack;
		private System.Windows.Forms.Timer timer;
	}
}
