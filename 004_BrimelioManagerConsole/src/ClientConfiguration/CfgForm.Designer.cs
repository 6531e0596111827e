namespace Brimelio.Manager.Console.ClientConfiguration
{
    partial class CfgForm
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose( bool disposing )
        {
            if ( disposing && ( components != null ) )
            {
                components.Dispose();
            }
            base.Dispose( disposing );
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager( typeof( CfgForm ) );
            this.toolStripContainer = new System.Windows.Forms.ToolStripContainer();
            this.statusStrip = new System.Windows.Forms.StatusStrip();
            this.springToolStripStatusLabel = new System.Windows.Forms.ToolStripStatusLabel();
            this.statusToolStripStatusLabel = new System.Windows.Forms.ToolStripStatusLabel();
            this.toolStripProgressBar = new System.Windows.Forms.ToolStripProgressBar();
            this.appsListView = new System.Windows.Forms.ListView();
            this.cfgImageList = new System.Windows.Forms.ImageList( this.components );
            this.okButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            this.connToolStrip = new System.Windows.Forms.ToolStrip();
            this.backToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.grpUpToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.addToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.deleteToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.copyToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.pasteToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.retrieveToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.sendToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.browseToolStripSeparator = new System.Windows.Forms.ToolStripSeparator();
            this.browseToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.connContextMenuStrip = new System.Windows.Forms.ContextMenuStrip( this.components );
            this.addToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.pasteToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.editToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.customizeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.copyToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.deleteToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.timer = new System.Windows.Forms.Timer( this.components );
            this.toolStripContainer.BottomToolStripPanel.SuspendLayout();
            this.toolStripContainer.ContentPanel.SuspendLayout();
            this.toolStripContainer.TopToolStripPanel.SuspendLayout();
            this.toolStripContainer.SuspendLayout();
            this.statusStrip.SuspendLayout();
            this.connToolStrip.SuspendLayout();
            this.connContextMenuStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // toolStripContainer
            // 
            this.toolStripContainer.BottomToolStripPanel.Controls.Add( this.statusStrip );
            this.toolStripContainer.ContentPanel.Controls.Add( this.appsListView );
            this.toolStripContainer.ContentPanel.Controls.Add( this.okButton );
            this.toolStripContainer.ContentPanel.Controls.Add( this.cancelButton );
            this.toolStripContainer.ContentPanel.Size = new System.Drawing.Size( 392, 219 );
            this.toolStripContainer.Dock = System.Windows.Forms.DockStyle.Fill;
            this.toolStripContainer.Location = new System.Drawing.Point( 0, 0 );
            this.toolStripContainer.Name = "toolStripContainer";
            this.toolStripContainer.Size = new System.Drawing.Size( 392, 266 );
            this.toolStripContainer.TabIndex = 0;
            this.toolStripContainer.Text = "toolStripContainer";
            this.toolStripContainer.TopToolStripPanel.Controls.Add( this.connToolStrip );
            // 
            // statusStrip
            // 
            this.statusStrip.Dock = System.Windows.Forms.DockStyle.None;
            this.statusStrip.Items.AddRange( new System.Windows.Forms.ToolStripItem[] {
            this.springToolStripStatusLabel,
            this.statusToolStripStatusLabel,
            this.toolStripProgressBar} );
            this.statusStrip.Location = new System.Drawing.Point( 0, 0 );
            this.statusStrip.Name = "statusStrip";
            this.statusStrip.Size = new System.Drawing.Size( 392, 22 );
            this.statusStrip.TabIndex = 0;
            // 
            // springToolStripStatusLabel
            // 
            this.springToolStripStatusLabel.Name = "springToolStripStatusLabel";
            this.springToolStripStatusLabel.Size = new System.Drawing.Size( 377, 17 );
            this.springToolStripStatusLabel.Spring = true;
            // 
            // statusToolStripStatusLabel
            // 
            this.statusToolStripStatusLabel.Name = "statusToolStripStatusLabel";
            this.statusToolStripStatusLabel.Size = new System.Drawing.Size( 0, 17 );
            // 
            // toolStripProgressBar
            // 
            this.toolStripProgressBar.Name = "toolStripProgressBar";
            this.toolStripProgressBar.Size = new System.Drawing.Size( 100, 16 );
            this.toolStripProgressBar.Style = System.Windows.Forms.ProgressBarStyle.Marquee;
            this.toolStripProgressBar.Visible = false;
            // 
            // appsListView
            // 
            this.appsListView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.appsListView.HideSelection = false;
            this.appsListView.LargeImageList = this.cfgImageList;
            this.appsListView.Location = new System.Drawing.Point( 0, 0 );
            this.appsListView.MinimumSize = new System.Drawing.Size( 392, 180 );
            this.appsListView.Name = "appsListView";
            this.appsListView.Size = new System.Drawing.Size( 392, 219 );
            this.appsListView.SmallImageList = this.cfgImageList;
            this.appsListView.Sorting = System.Windows.Forms.SortOrder.Ascending;
            this.appsListView.TabIndex = 0;
            this.appsListView.UseCompatibleStateImageBehavior = false;
            this.appsListView.ItemSelectionChanged += new System.Windows.Forms.ListViewItemSelectionChangedEventHandler( this.appListView_ItemSelectionChanged );
            this.appsListView.KeyUp += new System.Windows.Forms.KeyEventHandler( this.appListView_KeyUp );
            this.appsListView.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler( this.appListView_MouseDoubleClick );
            this.appsListView.MouseUp += new System.Windows.Forms.MouseEventHandler( this.appListView_MouseUp );
            // 
            // cfgImageList
            // 
            this.cfgImageList.ImageStream = ( (System.Windows.Forms.ImageListStreamer)( resources.GetObject( "cfgImageList.ImageStream" ) ) );
            this.cfgImageList.TransparentColor = System.Drawing.Color.Transparent;
            // The resources are blank placeholders: one blank image per key set below.
            this.cfgImageList.Images.AddRange(new System.Drawing.Image[] { new System.Drawing.Bitmap(16, 16), new System.Drawing.Bitmap(16, 16) });
            this.cfgImageList.Images.SetKeyName( 0, "cconn.png" );
            this.cfgImageList.Images.SetKeyName( 1, "pconn.png" );
            // 
            // okButton
            // 
            this.okButton.Anchor = ( (System.Windows.Forms.AnchorStyles)( ( System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right ) ) );
            this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.okButton.Location = new System.Drawing.Point( 224, 186 );
            this.okButton.Name = "okButton";
            this.okButton.Size = new System.Drawing.Size( 75, 23 );
            this.okButton.TabIndex = 2;
            this.okButton.Text = "&OK";
            this.okButton.UseVisualStyleBackColor = true;
            // 
            // cancelButton
            // 
            this.cancelButton.Anchor = ( (System.Windows.Forms.AnchorStyles)( ( System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right ) ) );
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Location = new System.Drawing.Point( 305, 186 );
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size( 75, 23 );
            this.cancelButton.TabIndex = 1;
            this.cancelButton.Text = "&Cancel";
            this.cancelButton.UseVisualStyleBackColor = true;
            // 
            // connToolStrip
            // 
            this.connToolStrip.Dock = System.Windows.Forms.DockStyle.None;
            this.connToolStrip.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.connToolStrip.Items.AddRange( new System.Windows.Forms.ToolStripItem[] {
            this.backToolStripButton,
            this.grpUpToolStripButton,
            this.toolStripSeparator1,
            this.addToolStripButton,
            this.deleteToolStripButton,
            this.copyToolStripButton,
            this.pasteToolStripButton,
            this.toolStripSeparator2,
            this.retrieveToolStripButton,
            this.sendToolStripButton,
            this.browseToolStripSeparator,
            this.browseToolStripButton} );
            this.connToolStrip.Location = new System.Drawing.Point( 0, 0 );
            this.connToolStrip.Name = "connToolStrip";
            this.connToolStrip.Size = new System.Drawing.Size( 392, 25 );
            this.connToolStrip.Stretch = true;
            this.connToolStrip.TabIndex = 0;
            this.connToolStrip.Text = "connToolStrip";
            // 
            // backToolStripButton
            // 
            this.backToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.backToolStripButton.Image = ( (System.Drawing.Image)( resources.GetObject( "backToolStripButton.Image" ) ) );
            this.backToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.backToolStripButton.Name = "backToolStripButton";
            this.backToolStripButton.Size = new System.Drawing.Size( 23, 22 );
            this.backToolStripButton.Text = "Back";
            this.backToolStripButton.Click += new System.EventHandler( this.backToolStripButton_Click );
            // 
            // grpUpToolStripButton
            // 
            this.grpUpToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.grpUpToolStripButton.Image = ( (System.Drawing.Image)( resources.GetObject( "grpUpToolStripButton.Image" ) ) );
            this.grpUpToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.grpUpToolStripButton.Name = "grpUpToolStripButton";
            this.grpUpToolStripButton.Size = new System.Drawing.Size( 23, 22 );
            this.grpUpToolStripButton.Text = "Up";
            this.grpUpToolStripButton.Click += new System.EventHandler( this.grpUpToolStripButton_Click );
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size( 6, 25 );
            // 
            // addToolStripButton
            // 
            this.addToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.addToolStripButton.Image = ( (System.Drawing.Image)( resources.GetObject( "addToolStripButton.Image" ) ) );
            this.addToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.addToolStripButton.Name = "addToolStripButton";
            this.addToolStripButton.Size = new System.Drawing.Size( 23, 22 );
            this.addToolStripButton.Text = "Add connection";
            this.addToolStripButton.Click += new System.EventHandler( this.addToolStripButton_Click );
            // 
            // deleteToolStripButton
            // 
            this.deleteToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.deleteToolStripButton.Image = ( (System.Drawing.Image)( resources.GetObject( "deleteToolStripButton.Image" ) ) );
            this.deleteToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.deleteToolStripButton.Name = "deleteToolStripButton";
            this.deleteToolStripButton.Size = new System.Drawing.Size( 23, 22 );
            this.deleteToolStripButton.Text = "Remove connection(s)";
            this.deleteToolStripButton.Click += new System.EventHandler( this.deleteToolStripButton_Click );
            // 
            // copyToolStripButton
            // 
            this.copyToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.copyToolStripButton.Image = ( (System.Drawing.Image)( resources.GetObject( "copyToolStripButton.Image" ) ) );
            this.copyToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.copyToolStripButton.Name = "copyToolStripButton";
            this.copyToolStripButton.Size = new System.Drawing.Size( 23, 22 );
            this.copyToolStripButton.Text = "Copy connection(s)";
            this.copyToolStripButton.Click += new System.EventHandler( this.copyToolStripButton_Click );
            // 
            // pasteToolStripButton
            // 
            this.pasteToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.pasteToolStripButton.Image = ( (System.Drawing.Image)( resources.GetObject( "pasteToolStripButton.Image" ) ) );
            this.pasteToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.pasteToolStripButton.Name = "pasteToolStripButton";
            this.pasteToolStripButton.Size = new System.Drawing.Size( 23, 22 );
            this.pasteToolStripButton.Text = "Paste connection(s)";
            this.pasteToolStripButton.Click += new System.EventHandler( this.pasteToolStripButton_Click );
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size( 6, 25 );
            this.toolStripSeparator2.Visible = false;
            // 
            // retrieveToolStripButton
            // 
            this.retrieveToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.retrieveToolStripButton.Enabled = false;
            this.retrieveToolStripButton.Image = ( (System.Drawing.Image)( resources.GetObject( "retrieveToolStripButton.Image" ) ) );
            this.retrieveToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.retrieveToolStripButton.Name = "retrieveToolStripButton";
            this.retrieveToolStripButton.Size = new System.Drawing.Size( 23, 22 );
            this.retrieveToolStripButton.Text = "Retrieve configuration";
            this.retrieveToolStripButton.Visible = false;
            this.retrieveToolStripButton.Click += new System.EventHandler( this.retrieveToolStripButton_Click );
            // 
            // sendToolStripButton
            // 
            this.sendToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.sendToolStripButton.Enabled = false;
            this.sendToolStripButton.Image = ( (System.Drawing.Image)( resources.GetObject( "sendToolStripButton.Image" ) ) );
            this.sendToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.sendToolStripButton.Name = "sendToolStripButton";
            this.sendToolStripButton.Size = new System.Drawing.Size( 23, 22 );
            this.sendToolStripButton.Text = "Send configuration";
            this.sendToolStripButton.Visible = false;
            this.sendToolStripButton.Click += new System.EventHandler( this.sendToolStripButton_Click );
            // 
            // browseToolStripSeparator
            // 
            this.browseToolStripSeparator.Name = "browseToolStripSeparator";
            this.browseToolStripSeparator.Size = new System.Drawing.Size( 6, 25 );
            this.browseToolStripSeparator.Visible = false;
            // 
            // browseToolStripButton
            // 
            this.browseToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.browseToolStripButton.Image = ( (System.Drawing.Image)( resources.GetObject( "browseToolStripButton.Image" ) ) );
            this.browseToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.browseToolStripButton.Name = "browseToolStripButton";
            this.browseToolStripButton.Size = new System.Drawing.Size( 23, 22 );
            this.browseToolStripButton.Text = "Browse repository folder...";
            this.browseToolStripButton.Visible = false;
            this.browseToolStripButton.Click += new System.EventHandler( this.browseToolStripButton_Click );
            // 
            // connContextMenuStrip
            // 
            this.connContextMenuStrip.Items.AddRange( new System.Windows.Forms.ToolStripItem[] {
            this.addToolStripMenuItem,
            this.pasteToolStripMenuItem,
            this.editToolStripMenuItem,
            this.customizeToolStripMenuItem,
            this.copyToolStripMenuItem,
            this.deleteToolStripMenuItem} );
            this.connContextMenuStrip.Name = "connContextMenuStrip";
            this.connContextMenuStrip.Size = new System.Drawing.Size( 131, 136 );
            this.connContextMenuStrip.Opening += new System.ComponentModel.CancelEventHandler( this.connContextMenuStrip_Opening );
            // 
            // addToolStripMenuItem
            // 
            this.addToolStripMenuItem.Name = "addToolStripMenuItem";
            this.addToolStripMenuItem.Size = new System.Drawing.Size( 130, 22 );
            this.addToolStripMenuItem.Text = "Add ...";
            this.addToolStripMenuItem.Click += new System.EventHandler( this.addToolStripMenuItem_Click );
            // 
            // pasteToolStripMenuItem
            // 
            this.pasteToolStripMenuItem.Name = "pasteToolStripMenuItem";
            this.pasteToolStripMenuItem.Size = new System.Drawing.Size( 130, 22 );
            this.pasteToolStripMenuItem.Text = "Paste";
            this.pasteToolStripMenuItem.Click += new System.EventHandler( this.pasteToolStripMenuItem_Click );
            // 
            // editToolStripMenuItem
            // 
            this.editToolStripMenuItem.Name = "editToolStripMenuItem";
            this.editToolStripMenuItem.Size = new System.Drawing.Size( 130, 22 );
            this.editToolStripMenuItem.Text = "Edit ...";
            this.editToolStripMenuItem.Click += new System.EventHandler( this.editToolStripMenuItem_Click );
            // 
            // customizeToolStripMenuItem
            // 
            this.customizeToolStripMenuItem.Name = "customizeToolStripMenuItem";
            this.customizeToolStripMenuItem.Size = new System.Drawing.Size( 130, 22 );
            this.customizeToolStripMenuItem.Text = "Customize";
            this.customizeToolStripMenuItem.Click += new System.EventHandler( this.customizeToolStripMenuItem_Click );
            // 
            // copyToolStripMenuItem
            // 
            this.copyToolStripMenuItem.Name = "copyToolStripMenuItem";
            this.copyToolStripMenuItem.Size = new System.Drawing.Size( 130, 22 );
            this.copyToolStripMenuItem.Text = "Copy";
            this.copyToolStripMenuItem.Click += new System.EventHandler( this.copyToolStripMenuItem_Click );
            // 
            // deleteToolStripMenuItem
            // 
            this.deleteToolStripMenuItem.Name = "deleteToolStripMenuItem";
            this.deleteToolStripMenuItem.Size = new System.Drawing.Size( 130, 22 );
            this.deleteToolStripMenuItem.Text = "Remove";
            this.deleteToolStripMenuItem.Click += new System.EventHandler( this.deleteToolStripMenuItem_Click );
            // 
            // timer
            // 
            this.timer.Interval = 500;
            this.timer.Tick += new System.EventHandler( this.timer_Tick );
            // 
            // CfgForm
            // 
            this.AcceptButton = this.okButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF( 6F, 13F );
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.cancelButton;
            this.ClientSize = new System.Drawing.Size( 480, 340 );
            this.ContextMenuStrip = this.connContextMenuStrip;
            this.Controls.Add( this.toolStripContainer );
            this.DoubleBuffered = true;
            this.Icon = ( (System.Drawing.Icon)( resources.GetObject( "$this.Icon" ) ) );
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size( 408, 304 );
            this.Name = "CfgForm";
            this.ShowIcon = false;
            this.Text = "Configuration";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler( this.CfgForm_FormClosing );
            this.Load += new System.EventHandler( this.CfgForm_Load );
            this.toolStripContainer.BottomToolStripPanel.ResumeLayout( false );
            this.toolStripContainer.BottomToolStripPanel.PerformLayout();
            this.toolStripContainer.ContentPanel.ResumeLayout( false );
            this.toolStripContainer.TopToolStripPanel.ResumeLayout( false );
            this.toolStripContainer.TopToolStripPanel.PerformLayout();
            this.toolStripContainer.ResumeLayout( false );
            this.toolStripContainer.PerformLayout();
            this.statusStrip.ResumeLayout( false );
            this.statusStrip.PerformLayout();
            this.connToolStrip.ResumeLayout( false );
            this.connToolStrip.PerformLayout();
            this.connContextMenuStrip.ResumeLayout( false );
            this.ResumeLayout( false );
        }

        #endregion

        private System.Windows.Forms.ToolStripContainer toolStripContainer;
        private System.Windows.Forms.ListView appsListView;
        private System.Windows.Forms.ToolStrip connToolStrip;
        private System.Windows.Forms.ToolStripButton addToolStripButton;
        private System.Windows.Forms.ToolStripButton pasteToolStripButton;
        private System.Windows.Forms.ToolStripButton grpUpToolStripButton;
        private System.Windows.Forms.ImageList cfgImageList;
        private System.Windows.Forms.ContextMenuStrip connContextMenuStrip;
        private System.Windows.Forms.ToolStripMenuItem addToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem pasteToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem editToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem customizeToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem copyToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem deleteToolStripMenuItem;
        private System.Windows.Forms.ToolStripButton copyToolStripButton;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.ToolStripButton retrieveToolStripButton;
        private System.Windows.Forms.ToolStripButton sendToolStripButton;
        private System.Windows.Forms.ToolStripButton deleteToolStripButton;
        private System.Windows.Forms.StatusStrip statusStrip;
        private System.Windows.Forms.ToolStripStatusLabel springToolStripStatusLabel;
        private System.Windows.Forms.ToolStripStatusLabel statusToolStripStatusLabel;
        private System.Windows.Forms.ToolStripProgressBar toolStripProgressBar;
        private System.Windows.Forms.ToolStripButton backToolStripButton;
        private System.Windows.Forms.Timer timer;
        private System.Windows.Forms.Button okButton;
        private System.Windows.Forms.Button cancelButton;
        private System.Windows.Forms.ToolStripSeparator browseToolStripSeparator;
        private System.Windows.Forms.ToolStripButton browseToolStripButton;
    }
}
