namespace Brimelio.Manager.Plugins.Linux_v10_Plugin.ResourceInstaller
{
    partial class ResourceInstallerForm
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ResourceInstallerForm));
            this.cancelButton = new System.Windows.Forms.Button();
            this.okButton = new System.Windows.Forms.Button();
            this.splitContainer = new System.Windows.Forms.SplitContainer();
            this.treeView = new System.Windows.Forms.TreeView();
            this.treeImageList = new System.Windows.Forms.ImageList(this.components);
            this.filesContextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.addToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.removeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.filesImageList = new System.Windows.Forms.ImageList(this.components);
            this.addButton = new System.Windows.Forms.Button();
            this.bannerPictureBox = new System.Windows.Forms.PictureBox();
            this.headerTitleLabel = new System.Windows.Forms.Label();
            this.bannerPanel = new System.Windows.Forms.Panel();
            this.headerDescriptionLabel = new System.Windows.Forms.Label();
            this.separatorLabel2 = new System.Windows.Forms.Label();
            this.separatorLabel1 = new System.Windows.Forms.Label();
            this.installFileDialog = new System.Windows.Forms.OpenFileDialog();
            this.filesObjectListView = new Brimelio.Controls.ObjectListView();
            this.fileNameOlvColumn = new Brimelio.Controls.OLVColumn();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer)).BeginInit();
            this.splitContainer.Panel1.SuspendLayout();
            this.splitContainer.Panel2.SuspendLayout();
            this.splitContainer.SuspendLayout();
            this.filesContextMenuStrip.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.bannerPictureBox)).BeginInit();
            this.bannerPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.filesObjectListView)).BeginInit();
            this.SuspendLayout();
            // 
            // cancelButton
            // 
            this.cancelButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Location = new System.Drawing.Point(407, 337);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(75, 23);
            this.cancelButton.TabIndex = 2;
            this.cancelButton.Text = "&Cancel";
            this.cancelButton.UseVisualStyleBackColor = true;
            this.cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
            // 
            // okButton
            // 
            this.okButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.okButton.Location = new System.Drawing.Point(326, 337);
            this.okButton.Name = "okButton";
            this.okButton.Size = new System.Drawing.Size(75, 23);
            this.okButton.TabIndex = 1;
            this.okButton.Text = "&OK";
            this.okButton.UseVisualStyleBackColor = true;
            this.okButton.Click += new System.EventHandler(this.okButton_Click);
            // 
            // splitContainer
            // 
            this.splitContainer.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.splitContainer.Location = new System.Drawing.Point(8, 76);
            this.splitContainer.Margin = new System.Windows.Forms.Padding(1, 3, 1, 3);
            this.splitContainer.Name = "splitContainer";
            // 
            // splitContainer.Panel1
            // 
            this.splitContainer.Panel1.Controls.Add(this.treeView);
            this.splitContainer.Panel1.Paint += new System.Windows.Forms.PaintEventHandler(this.splitContainer_Panel1_Paint);
            // 
            // splitContainer.Panel2
            // 
            this.splitContainer.Panel2.Controls.Add(this.filesObjectListView);
            this.splitContainer.Panel2.Controls.Add(this.addButton);
            this.splitContainer.Size = new System.Drawing.Size(478, 247);
            this.splitContainer.SplitterDistance = 131;
            this.splitContainer.SplitterWidth = 6;
            this.splitContainer.TabIndex = 1;
            this.splitContainer.TabStop = false;
            // 
            // treeView
            // 
            this.treeView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.treeView.FullRowSelect = true;
            this.treeView.HideSelection = false;
            this.treeView.ImageIndex = 0;
            this.treeView.ImageList = this.treeImageList;
            this.treeView.ItemHeight = 30;
            this.treeView.Location = new System.Drawing.Point(0, 0);
            this.treeView.Name = "treeView";
            this.treeView.SelectedImageIndex = 0;
            this.treeView.ShowLines = false;
            this.treeView.ShowRootLines = false;
            this.treeView.Size = new System.Drawing.Size(131, 247);
            this.treeView.TabIndex = 0;
            this.treeView.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.treeView_AfterSelect);
            // 
            // treeImageList
            // 
            this.treeImageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("treeImageList.ImageStream")));
            this.treeImageList.TransparentColor = System.Drawing.Color.Transparent;
            this.treeImageList.Images.SetKeyName(0, "cert.png");
            this.treeImageList.Images.SetKeyName(1, "ppd.png");
            this.treeImageList.Images.SetKeyName(2, "wallpaper.png");
            this.treeImageList.Images.SetKeyName(3, "desktop_image.png");
            // 
            // filesContextMenuStrip
            // 
            this.filesContextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.addToolStripMenuItem,
            this.removeToolStripMenuItem});
            this.filesContextMenuStrip.Name = "filesContextMenuStrip";
            this.filesContextMenuStrip.Size = new System.Drawing.Size(118, 48);
            this.filesContextMenuStrip.Opening += new System.ComponentModel.CancelEventHandler(this.filesContextMenuStrip_Opening);
            // 
            // addToolStripMenuItem
            // 
            this.addToolStripMenuItem.Name = "addToolStripMenuItem";
            this.addToolStripMenuItem.Size = new System.Drawing.Size(117, 22);
            this.addToolStripMenuItem.Text = "&Add...";
            this.addToolStripMenuItem.Click += new System.EventHandler(this.addButton_Click);
            // 
            // removeToolStripMenuItem
            // 
            this.removeToolStripMenuItem.Name = "removeToolStripMenuItem";
            this.removeToolStripMenuItem.Size = new System.Drawing.Size(117, 22);
            this.removeToolStripMenuItem.Text = "&Remove";
            this.removeToolStripMenuItem.Click += new System.EventHandler(this.removeToolStripMenuItem_Click);
            // 
            // filesImageList
            // 
            this.filesImageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("filesImageList.ImageStream")));
            this.filesImageList.TransparentColor = System.Drawing.Color.Transparent;
            this.filesImageList.Images.SetKeyName(0, "cert16.png");
            this.filesImageList.Images.SetKeyName(1, "ppd16.png");
            this.filesImageList.Images.SetKeyName(2, "wallpaper16.png");
            // 
            // addButton
            // 
            this.addButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.addButton.Location = new System.Drawing.Point(227, 224);
            this.addButton.Name = "addButton";
            this.addButton.Size = new System.Drawing.Size(110, 23);
            this.addButton.TabIndex = 2;
            this.addButton.Text = "&Add Resource...";
            this.addButton.UseVisualStyleBackColor = true;
            this.addButton.Click += new System.EventHandler(this.addButton_Click);
            // 
            // bannerPictureBox
            // 
            this.bannerPictureBox.BackColor = System.Drawing.Color.Transparent;
            this.bannerPictureBox.Image = global::Brimelio.Manager.Plugins.Linux_v10_Plugin.Properties.Resources.resource48;
            this.bannerPictureBox.Location = new System.Drawing.Point(24, 9);
            this.bannerPictureBox.Name = "bannerPictureBox";
            this.bannerPictureBox.Size = new System.Drawing.Size(48, 48);
            this.bannerPictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.bannerPictureBox.TabIndex = 7;
            this.bannerPictureBox.TabStop = false;
            // 
            // headerTitleLabel
            // 
            this.headerTitleLabel.AutoSize = true;
            this.headerTitleLabel.BackColor = System.Drawing.Color.Transparent;
            this.headerTitleLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.headerTitleLabel.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.headerTitleLabel.Location = new System.Drawing.Point(82, 17);
            this.headerTitleLabel.Name = "headerTitleLabel";
            this.headerTitleLabel.Size = new System.Drawing.Size(250, 16);
            this.headerTitleLabel.TabIndex = 0;
            this.headerTitleLabel.Text = "Linux Thin Client Resource Installer";
            this.headerTitleLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // bannerPanel
            // 
            this.bannerPanel.Controls.Add(this.headerDescriptionLabel);
            this.bannerPanel.Controls.Add(this.headerTitleLabel);
            this.bannerPanel.Controls.Add(this.bannerPictureBox);
            this.bannerPanel.Dock = System.Windows.Forms.DockStyle.Top;
            this.bannerPanel.Location = new System.Drawing.Point(0, 0);
            this.bannerPanel.Margin = new System.Windows.Forms.Padding(3, 3, 3, 0);
            this.bannerPanel.Name = "bannerPanel";
            this.bannerPanel.Size = new System.Drawing.Size(494, 67);
            this.bannerPanel.TabIndex = 0;
            // 
            // headerDescriptionLabel
            // 
            this.headerDescriptionLabel.BackColor = System.Drawing.Color.Transparent;
            this.headerDescriptionLabel.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.headerDescriptionLabel.Location = new System.Drawing.Point(100, 36);
            this.headerDescriptionLabel.Name = "headerDescriptionLabel";
            this.headerDescriptionLabel.Size = new System.Drawing.Size(386, 31);
            this.headerDescriptionLabel.TabIndex = 8;
            this.headerDescriptionLabel.Text = "Add certificate, printer driver or wallpaper files to install onto the thin clien" +
    "t.";
            // 
            // separatorLabel2
            // 
            this.separatorLabel2.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.separatorLabel2.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.separatorLabel2.Location = new System.Drawing.Point(0, 329);
            this.separatorLabel2.Margin = new System.Windows.Forms.Padding(0, 3, 0, 3);
            this.separatorLabel2.Name = "separatorLabel2";
            this.separatorLabel2.Size = new System.Drawing.Size(494, 2);
            this.separatorLabel2.TabIndex = 3;
            this.separatorLabel2.Text = "-----";
            // 
            // separatorLabel1
            // 
            this.separatorLabel1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.separatorLabel1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.separatorLabel1.Location = new System.Drawing.Point(0, 68);
            this.separatorLabel1.Margin = new System.Windows.Forms.Padding(0, 1, 0, 3);
            this.separatorLabel1.Name = "separatorLabel1";
            this.separatorLabel1.Size = new System.Drawing.Size(494, 2);
            this.separatorLabel1.TabIndex = 4;
            this.separatorLabel1.Text = "-----";
            // 
            // installFileDialog
            // 
            this.installFileDialog.RestoreDirectory = true;
            // 
            // filesObjectListView
            // 
            this.filesObjectListView.AllColumns.Add(this.fileNameOlvColumn);
            this.filesObjectListView.AllowDrop = true;
            this.filesObjectListView.AlternateRowBackColor = System.Drawing.SystemColors.ControlLight;
            this.filesObjectListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.fileNameOlvColumn});
            this.filesObjectListView.ContextMenuStrip = this.filesContextMenuStrip;
            this.filesObjectListView.Dock = System.Windows.Forms.DockStyle.Top;
            this.filesObjectListView.FullRowSelect = true;
            this.filesObjectListView.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
            this.filesObjectListView.HideSelection = false;
            this.filesObjectListView.LargeImageList = this.treeImageList;
            this.filesObjectListView.Location = new System.Drawing.Point(0, 0);
            this.filesObjectListView.Name = "filesObjectListView";
            this.filesObjectListView.ShowGroups = false;
            this.filesObjectListView.Size = new System.Drawing.Size(341, 218);
            this.filesObjectListView.SmallImageList = this.filesImageList;
            this.filesObjectListView.TabIndex = 3;
            this.filesObjectListView.UseCompatibleStateImageBehavior = false;
            this.filesObjectListView.View = System.Windows.Forms.View.Details;
            this.filesObjectListView.DragDrop += new System.Windows.Forms.DragEventHandler(this.filesObjectListView_DragDrop);
            this.filesObjectListView.DragEnter += new System.Windows.Forms.DragEventHandler(this.filesObjectListView_DragEnter);
            this.filesObjectListView.KeyDown += new System.Windows.Forms.KeyEventHandler(this.filesObjectListView_KeyDown);
            // 
            // fileNameOlvColumn
            // 
            this.fileNameOlvColumn.AspectName = "Name";
            this.fileNameOlvColumn.CellPadding = null;
            this.fileNameOlvColumn.FillsFreeSpace = true;
            // 
            // ResourceInstallerForm
            // 
            this.AcceptButton = this.okButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.cancelButton;
            this.ClientSize = new System.Drawing.Size(494, 372);
            this.Controls.Add(this.separatorLabel1);
            this.Controls.Add(this.separatorLabel2);
            this.Controls.Add(this.splitContainer);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.bannerPanel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(480, 400);
            this.Name = "ResourceInstallerForm";
            this.Text = "OBDEREN Resource Installer";
            this.Load += new System.EventHandler(this.ResourceInstallerForm_Load);
            this.splitContainer.Panel1.ResumeLayout(false);
            this.splitContainer.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer)).EndInit();
            this.splitContainer.ResumeLayout(false);
            this.filesContextMenuStrip.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.bannerPictureBox)).EndInit();
            this.bannerPanel.ResumeLayout(false);
            this.bannerPanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.filesObjectListView)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Button cancelButton;
        private System.Windows.Forms.Button okButton;
        private System.Windows.Forms.SplitContainer splitContainer;
        private System.Windows.Forms.PictureBox bannerPictureBox;
        private System.Windows.Forms.Label headerTitleLabel;
        private System.Windows.Forms.Panel bannerPanel;
        private System.Windows.Forms.Button addButton;
        private System.Windows.Forms.Label separatorLabel2;
        private System.Windows.Forms.Label separatorLabel1;
        private System.Windows.Forms.ImageList treeImageList;
        private System.Windows.Forms.TreeView treeView;
        private Controls.ObjectListView filesObjectListView;
        private Controls.OLVColumn fileNameOlvColumn;
        private System.Windows.Forms.OpenFileDialog installFileDialog;
        private System.Windows.Forms.ImageList filesImageList;
        private System.Windows.Forms.ContextMenuStrip filesContextMenuStrip;
        private System.Windows.Forms.ToolStripMenuItem addToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem removeToolStripMenuItem;
        private System.Windows.Forms.Label headerDescriptionLabel;


    }
}
