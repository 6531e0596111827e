namespace Brimelio.Manager.Controller
{
  partial class AboutDialog
  {
    private System.ComponentModel.IContainer components;
    private System.Windows.Forms.ContextMenuStrip cmSystray;
    private System.Windows.Forms.ToolStripMenuItem miSettings;
    private System.Windows.Forms.ToolStripMenuItem miHelp;
    private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
    private System.Windows.Forms.ToolStripMenuItem miExec;
    private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
    private System.Windows.Forms.ToolStripMenuItem miExit;
    private System.Windows.Forms.NotifyIcon niMgr;
    private System.Windows.Forms.Timer tWatch;
    private System.Windows.Forms.PictureBox pictureBox1;
    private System.Windows.Forms.Button bOK;
    private System.Windows.Forms.ToolStripMenuItem miShare;
    private System.Windows.Forms.ToolStripMenuItem miAbout;
    private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
    private System.Windows.Forms.ToolStripMenuItem miStopExit;

    #region Windows Form Designer generated code
    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AboutDialog));
      this.cmSystray = new System.Windows.Forms.ContextMenuStrip(this.components);
      this.miAbout = new System.Windows.Forms.ToolStripMenuItem();
      this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
      this.miSettings = new System.Windows.Forms.ToolStripMenuItem();
      this.miShare = new System.Windows.Forms.ToolStripMenuItem();
      this.miHelp = new System.Windows.Forms.ToolStripMenuItem();
      this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
      this.miExec = new System.Windows.Forms.ToolStripMenuItem();
      this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
      this.miExit = new System.Windows.Forms.ToolStripMenuItem();
      this.niMgr = new System.Windows.Forms.NotifyIcon(this.components);
      this.tWatch = new System.Windows.Forms.Timer(this.components);
      this.pictureBox1 = new System.Windows.Forms.PictureBox();
      this.bOK = new System.Windows.Forms.Button();
      this.miStopExit = new System.Windows.Forms.ToolStripMenuItem();
      this.cmSystray.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
      this.SuspendLayout();
      //
      // cmSystray
      //
      this.cmSystray.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
        this.miAbout,
        this.toolStripSeparator3,
        this.miSettings,
        this.miShare,
        this.miHelp,
        this.toolStripSeparator1,
        this.miExec,
        this.miStopExit,
        this.toolStripSeparator2,
        this.miExit});
      this.cmSystray.Name = "cmSystray";
      this.cmSystray.Size = new System.Drawing.Size(156, 198);
      //
      // miAbout
      //
      this.miAbout.Name = "miAbout";
      this.miAbout.Size = new System.Drawing.Size(155, 22);
      this.miAbout.Text = "&About";
      this.miAbout.Click += new System.EventHandler(this.miAbout_Click);
      //
      // toolStripSeparator3
      //
      this.toolStripSeparator3.Name = "toolStripSeparator3";
      this.toolStripSeparator3.Size = new System.Drawing.Size(152, 6);
      //
      // miSettings
      //
      this.miSettings.Name = "miSettings";
      this.miSettings.Size = new System.Drawing.Size(155, 22);
      this.miSettings.Text = "&Settings ...";
      this.miSettings.Click += new System.EventHandler(this.miSettings_Click);
      //
      // miShare
      //
      this.miShare.Name = "miShare";
      this.miShare.Size = new System.Drawing.Size(155, 22);
      this.miShare.Text = "&Image store...";
      this.miShare.Click += new System.EventHandler(this.miShare_Click);
      //
      // miHelp
      //
      this.miHelp.Name = "miHelp";
      this.miHelp.Size = new System.Drawing.Size(155, 22);
      this.miHelp.Text = "&Help";
      this.miHelp.Click += new System.EventHandler(this.miHelp_Click);
      //
      // toolStripSeparator1
      //
      this.toolStripSeparator1.Name = "toolStripSeparator1";
      this.toolStripSeparator1.Size = new System.Drawing.Size(152, 6);
      //
      // miExec
      //
      this.miExec.Name = "miExec";
      this.miExec.Size = new System.Drawing.Size(155, 22);
      this.miExec.Text = "...";
      this.miExec.Click += new System.EventHandler(this.miExec_Click);
      //
      // toolStripSeparator2
      //
      this.toolStripSeparator2.Name = "toolStripSeparator2";
      this.toolStripSeparator2.Size = new System.Drawing.Size(152, 6);
      //
      // miExit
      //
      this.miExit.Name = "miExit";
      this.miExit.Size = new System.Drawing.Size(155, 22);
      this.miExit.Text = "E&xit";
      this.miExit.Click += new System.EventHandler(this.miExit_Click);
      //
      // niMgr
      //
      this.niMgr.ContextMenuStrip = this.cmSystray;
      this.niMgr.Text = "telveNia Manager Server";
      this.niMgr.Visible = true;
      this.niMgr.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.niMgr_MouseDoubleClick);
      //
      // tWatch
      //
      this.tWatch.Enabled = true;
      this.tWatch.Interval = 1000;
      this.tWatch.Tick += new System.EventHandler(this.tWatch_Tick);
      //
      // pictureBox1
      //
      this.pictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox1.Image")));
      this.pictureBox1.Location = new System.Drawing.Point(19, 18);
      this.pictureBox1.Name = "pictureBox1";
      this.pictureBox1.Size = new System.Drawing.Size(181, 132);
      this.pictureBox1.TabIndex = 1;
      this.pictureBox1.TabStop = false;
      //
      // bOK
      //
      this.bOK.BackColor = System.Drawing.SystemColors.Control;
      this.bOK.Location = new System.Drawing.Point(114, 156);
      this.bOK.Name = "bOK";
      this.bOK.Size = new System.Drawing.Size(93, 23);
      this.bOK.TabIndex = 2;
      this.bOK.Text = "Ok";
      this.bOK.UseVisualStyleBackColor = false;
      this.bOK.Click += new System.EventHandler(this.bOK_Click);
      //
      // miStopExit
      //
      this.miStopExit.Name = "miStopExit";
      this.miStopExit.Size = new System.Drawing.Size(155, 22);
      this.miStopExit.Text = "Sto&p and exit";
      this.miStopExit.Click += new System.EventHandler(this.miStopExit_Click);
      //
      // AboutDialog
      //
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.BackColor = System.Drawing.Color.White;
      this.ClientSize = new System.Drawing.Size(219, 191);
      this.ControlBox = false;
      this.Controls.Add(this.pictureBox1);
      this.Controls.Add(this.bOK);
      this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
      this.Name = "AboutDialog";
      this.ShowInTaskbar = false;
      this.Text = "telveNia Manager Service Controller";
      this.cmSystray.ResumeLayout(false);
      ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
      this.ResumeLayout(false);
    }
    #endregion
  }
}
