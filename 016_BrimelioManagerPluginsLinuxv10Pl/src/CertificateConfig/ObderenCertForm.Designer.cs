namespace Brimelio.Manager.Plugins.Linux_v10_Plugin.CertificateConfig
{
    partial class ObderenCertForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Button cancelButton;
        private System.Windows.Forms.Button okButton;
        private System.Windows.Forms.PictureBox bannerPictureBox;
        private System.Windows.Forms.Label bannerLabel;
        private System.Windows.Forms.Panel bannerPanel;
        private System.Windows.Forms.Button importButton;
        private System.Windows.Forms.Label separatorLabel2;
        private System.Windows.Forms.Label separatorLabel1;
        private System.Windows.Forms.ImageList treeImageList;
        private Brimelio.Controls.ObjectListView filesObjectListView;
        private Brimelio.Controls.OLVColumn fileNameOlvColumn;
        private System.Windows.Forms.OpenFileDialog installFileDialog;
        private System.Windows.Forms.ImageList filesImageList;
        private System.Windows.Forms.ContextMenuStrip filesContextMenuStrip;
        private System.Windows.Forms.ToolStripMenuItem addToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem removeToolStripMenuItem;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button deleteButton;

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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ObderenCertForm));
            this.cancelButton = new System.Windows.Forms.Button();
            this.okButton = new System.Windows.Forms.Button();
            this.treeImageList = new System.Windows.Forms.ImageList(this.components);
            this.filesObjectListView = new Brimelio.Controls.ObjectListView();
            this.fileNameOlvColumn = new Brimelio.Controls.OLVColumn();
            this.filesContextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.addToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.removeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.filesImageList = new System.Windows.Forms.ImageList(this.components);
            this.importButton = new System.Windows.Forms.Button();
            this.bannerPictureBox = new System.Windows.Forms.PictureBox();
            this.bannerLabel = new System.Windows.Forms.Label();
            this.bannerPanel = new System.Windows.Forms.Panel();
            this.label1 = new System.Windows.Forms.Label();
            this.separatorLabel2 = new System.Windows.Forms.Label();
            this.separatorLabel1 = new System.Windows.Forms.Label();
            this.installFileDialog = new System.Windows.Forms.OpenFileDialog();
            this.deleteButton = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.filesObjectListView)).BeginInit();
            this.filesContextMenuStrip.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.bannerPictureBox)).BeginInit();
            this.bannerPanel.SuspendLayout();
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
            // treeImageList
            // 
            this.treeImageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("treeImageList.ImageStream")));
            this.treeImageList.TransparentColor = System.Drawing.Color.Transparent;
            this.treeImageList.Images.SetKeyName(0, "cert.png");
            this.treeImageList.Images.SetKeyName(1, "ppd.png");
            this.treeImageList.Images.SetKeyName(2, "wallpaper.png");
            // 
            // filesObjectListView
            // 
            this.filesObjectListView.AllColumns.Add(this.fileNameOlvColumn);
            this.filesObjectListView.AllowDrop = true;
            this.filesObjectListView.AlternateRowBackColor = System.Drawing.SystemColors.ControlLight;
            this.filesObjectListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.fileNameOlvColumn});
            this.filesObjectListView.ContextMenuStrip = this.filesContextMenuStrip;
            this.filesObjectListView.FullRowSelect = true;
            this.filesObjectListView.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
            this.filesObjectListView.HideSelection = false;
            this.filesObjectListView.LargeImageList = this.treeImageList;
            this.filesObjectListView.Location = new System.Drawing.Point(12, 76);
            this.filesObjectListView.Name = "filesObjectListView";
            this.filesObjectListView.ShowGroups = false;
            this.filesObjectListView.Size = new System.Drawing.Size(470, 247);
            this.filesObjectListView.SmallImageList = this.filesImageList;
            this.filesObjectListView.Sorting = System.Windows.Forms.SortOrder.Ascending;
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
            this.addToolStripMenuItem.Click += new System.EventHandler(this.importButton_Click);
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
            // importButton
            // 
            this.importButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.importButton.Location = new System.Drawing.Point(93, 337);
            this.importButton.Name = "importButton";
            this.importButton.Size = new System.Drawing.Size(75, 23);
            this.importButton.TabIndex = 2;
            this.importButton.Text = "&Import...";
            this.importButton.UseVisualStyleBackColor = true;
            this.importButton.Click += new System.EventHandler(this.importButton_Click);
            // 
            // bannerPictureBox
            // 
            this.bannerPictureBox.BackColor = System.Drawing.Color.Transparent;
            this.bannerPictureBox.Image = global::Brimelio.Manager.Plugins.Linux_v10_Plugin.Properties.Resources.cert32;
            this.bannerPictureBox.Location = new System.Drawing.Point(30, 17);
            this.bannerPictureBox.Name = "bannerPictureBox";
            this.bannerPictureBox.Size = new System.Drawing.Size(32, 32);
            this.bannerPictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.bannerPictureBox.TabIndex = 7;
            this.bannerPictureBox.TabStop = false;
            // 
            // bannerLabel
            // 
            this.bannerLabel.AutoSize = true;
            this.bannerLabel.BackColor = System.Drawing.Color.Transparent;
            this.bannerLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.bannerLabel.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.bannerLabel.Location = new System.Drawing.Point(80, 17);
            this.bannerLabel.Name = "bannerLabel";
            this.bannerLabel.Size = new System.Drawing.Size(86, 16);
            this.bannerLabel.TabIndex = 0;
            this.bannerLabel.Text = "Certificates";
            this.bannerLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // bannerPanel
            // 
            this.bannerPanel.Controls.Add(this.label1);
            this.bannerPanel.Controls.Add(this.bannerLabel);
            this.bannerPanel.Controls.Add(this.bannerPictureBox);
            this.bannerPanel.Dock = System.Windows.Forms.DockStyle.Top;
            this.bannerPanel.Location = new System.Drawing.Point(0, 0);
            this.bannerPanel.Margin = new System.Windows.Forms.Padding(3, 3, 3, 0);
            this.bannerPanel.Name = "bannerPanel";
            this.bannerPanel.Size = new System.Drawing.Size(494, 67);
            this.bannerPanel.TabIndex = 0;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.BackColor = System.Drawing.Color.Transparent;
            this.label1.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.label1.Location = new System.Drawing.Point(100, 36);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(167, 13);
            this.label1.TabIndex = 8;
            this.label1.Text = "Manage Imported SSL certificates";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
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
            // deleteButton
            // 
            this.deleteButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.deleteButton.Location = new System.Drawing.Point(12, 337);
            this.deleteButton.Name = "deleteButton";
            this.deleteButton.Size = new System.Drawing.Size(75, 23);
            this.deleteButton.TabIndex = 5;
            this.deleteButton.Text = "&Delete";
            this.deleteButton.UseVisualStyleBackColor = true;
            this.deleteButton.Click += new System.EventHandler(this.deleteButton_Click);
            // 
            // ObderenCertForm
            // 
            this.AcceptButton = this.okButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.cancelButton;
            this.ClientSize = new System.Drawing.Size(494, 372);
            this.Controls.Add(this.deleteButton);
            this.Controls.Add(this.filesObjectListView);
            this.Controls.Add(this.separatorLabel1);
            this.Controls.Add(this.importButton);
            this.Controls.Add(this.separatorLabel2);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.bannerPanel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(480, 400);
            this.Name = "ObderenCertForm";
            this.Text = "Certificates";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.ObderenCertForm_FormClosed);
            this.Load += new System.EventHandler(this.ResourceInstallerForm_Load);
            ((System.ComponentModel.ISupportInitialize)(this.filesObjectListView)).EndInit();
            this.filesContextMenuStrip.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.bannerPictureBox)).EndInit();
            this.bannerPanel.ResumeLayout(false);
            this.bannerPanel.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion
    }
}
