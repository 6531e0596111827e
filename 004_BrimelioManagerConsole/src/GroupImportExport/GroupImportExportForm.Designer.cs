namespace Brimelio.Manager.Console.GroupImportExport
{
    partial class GroupImportExportForm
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(GroupImportExportForm));
            this.tcGroupImageList = new System.Windows.Forms.ImageList(this.components);
            this.openImportFileDialog = new System.Windows.Forms.OpenFileDialog();
            this.saveEportFileDialog = new System.Windows.Forms.SaveFileDialog();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.toolStripContainer = new System.Windows.Forms.ToolStripContainer();
            this.statusStrip1 = new System.Windows.Forms.StatusStrip();
            this.toolStripStatusLabel = new System.Windows.Forms.ToolStripStatusLabel();
            this.bodyPanel = new System.Windows.Forms.Panel();
            this.bodySplitContainer = new System.Windows.Forms.SplitContainer();
            this.groupTreeView = new System.Windows.Forms.TreeView();
            this.exportJsonTextBox = new System.Windows.Forms.TextBox();
            this.importJsonTextBox = new System.Windows.Forms.TextBox();
            this.bottomPanel = new System.Windows.Forms.Panel();
            this.exportButton = new System.Windows.Forms.Button();
            this.saveFileButton = new System.Windows.Forms.Button();
            this.openFileButton = new System.Windows.Forms.Button();
            this.previewButton = new System.Windows.Forms.Button();
            this.importButton = new System.Windows.Forms.Button();
            this.exitButton = new System.Windows.Forms.Button();
            this.headerPanel = new System.Windows.Forms.Panel();
            this.headerTextLabel = new System.Windows.Forms.Label();
            this.headerTitleLabel = new System.Windows.Forms.Label();
            this.mainToolStrip = new System.Windows.Forms.ToolStrip();
            this.exportToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.importToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.backgroundWorker = new System.ComponentModel.BackgroundWorker();
            this.toolStripContainer.BottomToolStripPanel.SuspendLayout();
            this.toolStripContainer.ContentPanel.SuspendLayout();
            this.toolStripContainer.TopToolStripPanel.SuspendLayout();
            this.toolStripContainer.SuspendLayout();
            this.statusStrip1.SuspendLayout();
            this.bodyPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.bodySplitContainer)).BeginInit();
            this.bodySplitContainer.Panel1.SuspendLayout();
            this.bodySplitContainer.Panel2.SuspendLayout();
            this.bodySplitContainer.SuspendLayout();
            this.bottomPanel.SuspendLayout();
            this.headerPanel.SuspendLayout();
            this.mainToolStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // tcGroupImageList
            // 
            this.tcGroupImageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("tcGroupImageList.ImageStream")));
            this.tcGroupImageList.TransparentColor = System.Drawing.Color.Transparent;
            // The resources are blank placeholders: one blank image per key set below.
            this.tcGroupImageList.Images.AddRange(new System.Drawing.Image[] { new System.Drawing.Bitmap(16, 16), new System.Drawing.Bitmap(16, 16), new System.Drawing.Bitmap(16, 16), new System.Drawing.Bitmap(16, 16) });
            this.tcGroupImageList.Images.SetKeyName(0, "group.png");
            this.tcGroupImageList.Images.SetKeyName(1, "auto_group.png");
            this.tcGroupImageList.Images.SetKeyName(2, "autoconfig_group.png");
            this.tcGroupImageList.Images.SetKeyName(3, "tc_search.png");
            // 
            // openImportFileDialog
            // 
            this.openImportFileDialog.Filter = "JSON file (*.json)|*.json|All Files (*.*)|*.*";
            // 
            // saveEportFileDialog
            // 
            this.saveEportFileDialog.DefaultExt = "json";
            this.saveEportFileDialog.Filter = "JSON file (*.json)|*.json|All Files (*.*)|*.*";
            // 
            // toolStripContainer
            // 
            // 
            // toolStripContainer.BottomToolStripPanel
            // 
            // Mono's ToolStripPanel refuses a transparent back colour; unset, it paints its parent's colour.
            // this.toolStripContainer.BottomToolStripPanel.BackColor = System.Drawing.Color.Transparent;
            this.toolStripContainer.BottomToolStripPanel.Controls.Add(this.statusStrip1);
            // 
            // toolStripContainer.ContentPanel
            // 
            this.toolStripContainer.ContentPanel.AutoScroll = true;
            this.toolStripContainer.ContentPanel.Controls.Add(this.bodyPanel);
            this.toolStripContainer.ContentPanel.Controls.Add(this.bottomPanel);
            this.toolStripContainer.ContentPanel.Controls.Add(this.headerPanel);
            this.toolStripContainer.ContentPanel.Size = new System.Drawing.Size(784, 509);
            this.toolStripContainer.Dock = System.Windows.Forms.DockStyle.Fill;
            this.toolStripContainer.LeftToolStripPanelVisible = false;
            this.toolStripContainer.Location = new System.Drawing.Point(0, 0);
            this.toolStripContainer.Name = "toolStripContainer";
            this.toolStripContainer.RightToolStripPanelVisible = false;
            this.toolStripContainer.Size = new System.Drawing.Size(784, 561);
            this.toolStripContainer.TabIndex = 4;
            this.toolStripContainer.Text = "toolStripContainer1";
            // 
            // toolStripContainer.TopToolStripPanel
            // 
            this.toolStripContainer.TopToolStripPanel.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
            this.toolStripContainer.TopToolStripPanel.Controls.Add(this.mainToolStrip);
            // 
            // statusStrip1
            // 
            this.statusStrip1.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
            this.statusStrip1.Dock = System.Windows.Forms.DockStyle.None;
            this.statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripStatusLabel});
            this.statusStrip1.Location = new System.Drawing.Point(0, 0);
            this.statusStrip1.Name = "statusStrip1";
            this.statusStrip1.Size = new System.Drawing.Size(784, 22);
            this.statusStrip1.TabIndex = 0;
            // 
            // toolStripStatusLabel
            // 
            this.toolStripStatusLabel.ForeColor = System.Drawing.Color.WhiteSmoke;
            this.toolStripStatusLabel.Name = "toolStripStatusLabel";
            this.toolStripStatusLabel.Size = new System.Drawing.Size(0, 17);
            // 
            // bodyPanel
            // 
            this.bodyPanel.Controls.Add(this.bodySplitContainer);
            this.bodyPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.bodyPanel.Location = new System.Drawing.Point(0, 70);
            this.bodyPanel.Name = "bodyPanel";
            this.bodyPanel.Size = new System.Drawing.Size(784, 389);
            this.bodyPanel.TabIndex = 3;
            // 
            // bodySplitContainer
            // 
            this.bodySplitContainer.Dock = System.Windows.Forms.DockStyle.Fill;
            this.bodySplitContainer.Location = new System.Drawing.Point(0, 0);
            this.bodySplitContainer.Name = "bodySplitContainer";
            // 
            // bodySplitContainer.Panel1
            // 
            this.bodySplitContainer.Panel1.Controls.Add(this.groupTreeView);
            // 
            // bodySplitContainer.Panel2
            // 
            this.bodySplitContainer.Panel2.Controls.Add(this.exportJsonTextBox);
            this.bodySplitContainer.Panel2.Controls.Add(this.importJsonTextBox);
            this.bodySplitContainer.Size = new System.Drawing.Size(784, 389);
            this.bodySplitContainer.SplitterDistance = 260;
            this.bodySplitContainer.TabIndex = 0;
            // 
            // groupTreeView
            // 
            this.groupTreeView.BackColor = System.Drawing.Color.WhiteSmoke;
            this.groupTreeView.CheckBoxes = true;
            this.groupTreeView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.groupTreeView.ImageIndex = 0;
            this.groupTreeView.ImageList = this.tcGroupImageList;
            this.groupTreeView.Location = new System.Drawing.Point(0, 0);
            this.groupTreeView.Name = "groupTreeView";
            this.groupTreeView.SelectedImageIndex = 0;
            this.groupTreeView.Size = new System.Drawing.Size(260, 389);
            this.groupTreeView.TabIndex = 0;
            this.groupTreeView.AfterCheck += new System.Windows.Forms.TreeViewEventHandler(this.groupTreeView_AfterCheck);
            // 
            // exportJsonTextBox
            // 
            this.exportJsonTextBox.BackColor = System.Drawing.Color.WhiteSmoke;
            this.exportJsonTextBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.exportJsonTextBox.Font = new System.Drawing.Font("Consolas", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.exportJsonTextBox.Location = new System.Drawing.Point(0, 0);
            this.exportJsonTextBox.Multiline = true;
            this.exportJsonTextBox.Name = "exportJsonTextBox";
            this.exportJsonTextBox.ReadOnly = true;
            this.exportJsonTextBox.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.exportJsonTextBox.Size = new System.Drawing.Size(520, 389);
            this.exportJsonTextBox.TabIndex = 1;
            this.exportJsonTextBox.Visible = false;
            // 
            // importJsonTextBox
            // 
            this.importJsonTextBox.BackColor = System.Drawing.Color.WhiteSmoke;
            this.importJsonTextBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.importJsonTextBox.Font = new System.Drawing.Font("Consolas", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.importJsonTextBox.Location = new System.Drawing.Point(0, 0);
            this.importJsonTextBox.Multiline = true;
            this.importJsonTextBox.Name = "importJsonTextBox";
            this.importJsonTextBox.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.importJsonTextBox.Size = new System.Drawing.Size(520, 389);
            this.importJsonTextBox.TabIndex = 0;
            this.importJsonTextBox.Visible = false;
            this.importJsonTextBox.TextChanged += new System.EventHandler(this.importJsonTextBox_TextChanged);
            // 
            // bottomPanel
            // 
            this.bottomPanel.Controls.Add(this.exportButton);
            this.bottomPanel.Controls.Add(this.saveFileButton);
            this.bottomPanel.Controls.Add(this.openFileButton);
            this.bottomPanel.Controls.Add(this.previewButton);
            this.bottomPanel.Controls.Add(this.importButton);
            this.bottomPanel.Controls.Add(this.exitButton);
            this.bottomPanel.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.bottomPanel.Location = new System.Drawing.Point(0, 459);
            this.bottomPanel.Name = "bottomPanel";
            this.bottomPanel.Size = new System.Drawing.Size(784, 50);
            this.bottomPanel.TabIndex = 2;
            // 
            // exportButton
            // 
            this.exportButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.exportButton.Location = new System.Drawing.Point(616, 15);
            this.exportButton.Name = "exportButton";
            this.exportButton.Size = new System.Drawing.Size(75, 23);
            this.exportButton.TabIndex = 5;
            this.exportButton.Text = EXPORT_BUTTON_TEXT;
            this.exportButton.UseVisualStyleBackColor = true;
            this.exportButton.Visible = false;
            this.exportButton.Click += new System.EventHandler(this.exportButton_Click);
            // 
            // saveFileButton
            // 
            this.saveFileButton.Location = new System.Drawing.Point(12, 15);
            this.saveFileButton.Name = "saveFileButton";
            this.saveFileButton.Size = new System.Drawing.Size(110, 23);
            this.saveFileButton.TabIndex = 4;
            this.saveFileButton.Text = "&Choose export file...";
            this.saveFileButton.UseVisualStyleBackColor = true;
            this.saveFileButton.Visible = false;
            this.saveFileButton.Click += new System.EventHandler(this.saveFileButton_Click);
            // 
            // openFileButton
            // 
            this.openFileButton.Location = new System.Drawing.Point(12, 15);
            this.openFileButton.Name = "openFileButton";
            this.openFileButton.Size = new System.Drawing.Size(110, 23);
            this.openFileButton.TabIndex = 3;
            this.openFileButton.Text = "&Open import file...";
            this.openFileButton.UseVisualStyleBackColor = true;
            this.openFileButton.Visible = false;
            this.openFileButton.Click += new System.EventHandler(this.openFileButton_Click);
            // 
            // previewButton
            // 
            this.previewButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.previewButton.Location = new System.Drawing.Point(535, 15);
            this.previewButton.Name = "previewButton";
            this.previewButton.Size = new System.Drawing.Size(75, 23);
            this.previewButton.TabIndex = 2;
            this.previewButton.Text = "&Preview";
            this.previewButton.UseVisualStyleBackColor = true;
            this.previewButton.Visible = false;
            this.previewButton.Click += new System.EventHandler(this.previewButton_Click);
            // 
            // importButton
            // 
            this.importButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.importButton.Location = new System.Drawing.Point(616, 15);
            this.importButton.Name = "importButton";
            this.importButton.Size = new System.Drawing.Size(75, 23);
            this.importButton.TabIndex = 1;
            this.importButton.Text = IMPORT_BUTTON_TEXT;
            this.importButton.UseVisualStyleBackColor = true;
            this.importButton.Visible = false;
            this.importButton.Click += new System.EventHandler(this.importButton_Click);
            // 
            // exitButton
            // 
            this.exitButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.exitButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.exitButton.Location = new System.Drawing.Point(697, 15);
            this.exitButton.Name = "exitButton";
            this.exitButton.Size = new System.Drawing.Size(75, 23);
            this.exitButton.TabIndex = 0;
            this.exitButton.Text = "E&xit";
            this.exitButton.UseVisualStyleBackColor = true;
            this.exitButton.Click += new System.EventHandler(this.exitButton_Click);
            // 
            // headerPanel
            // 
            this.headerPanel.BackColor = System.Drawing.Color.DimGray;
            this.headerPanel.Controls.Add(this.headerTextLabel);
            this.headerPanel.Controls.Add(this.headerTitleLabel);
            this.headerPanel.Dock = System.Windows.Forms.DockStyle.Top;
            this.headerPanel.Location = new System.Drawing.Point(0, 0);
            this.headerPanel.Name = "headerPanel";
            this.headerPanel.Size = new System.Drawing.Size(784, 70);
            this.headerPanel.TabIndex = 1;
            // 
            // headerTextLabel
            // 
            this.headerTextLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.headerTextLabel.ForeColor = System.Drawing.Color.White;
            this.headerTextLabel.Location = new System.Drawing.Point(24, 29);
            this.headerTextLabel.Name = "headerTextLabel";
            this.headerTextLabel.Size = new System.Drawing.Size(748, 38);
            this.headerTextLabel.TabIndex = 1;
            this.headerTextLabel.Text = resources.GetString("headerTextLabel.Text");
            // 
            // headerTitleLabel
            // 
            this.headerTitleLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.headerTitleLabel.AutoSize = true;
            this.headerTitleLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.headerTitleLabel.ForeColor = System.Drawing.Color.White;
            this.headerTitleLabel.Location = new System.Drawing.Point(12, 9);
            this.headerTitleLabel.Name = "headerTitleLabel";
            this.headerTitleLabel.Size = new System.Drawing.Size(145, 16);
            this.headerTitleLabel.TabIndex = 0;
            this.headerTitleLabel.Text = "Group Import/Export";
            // 
            // mainToolStrip
            // 
            this.mainToolStrip.AutoSize = false;
            this.mainToolStrip.Dock = System.Windows.Forms.DockStyle.None;
            this.mainToolStrip.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.mainToolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.exportToolStripButton,
            this.importToolStripButton});
            this.mainToolStrip.Location = new System.Drawing.Point(3, 0);
            this.mainToolStrip.Name = "mainToolStrip";
            this.mainToolStrip.Size = new System.Drawing.Size(126, 30);
            this.mainToolStrip.TabIndex = 0;
            // 
            // exportToolStripButton
            // 
            this.exportToolStripButton.BackColor = System.Drawing.Color.Transparent;
            this.exportToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.exportToolStripButton.ForeColor = System.Drawing.Color.White;
            this.exportToolStripButton.Image = ((System.Drawing.Image)(resources.GetObject("exportToolStripButton.Image")));
            this.exportToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.exportToolStripButton.Name = "exportToolStripButton";
            this.exportToolStripButton.Size = new System.Drawing.Size(45, 27);
            this.exportToolStripButton.Text = "Export";
            this.exportToolStripButton.ToolTipText = "Export selected group(s) to JSON definition file.";
            this.exportToolStripButton.Click += new System.EventHandler(this.exportToolStripButton_Click);
            // 
            // importToolStripButton
            // 
            this.importToolStripButton.BackColor = System.Drawing.Color.Transparent;
            this.importToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.importToolStripButton.ForeColor = System.Drawing.Color.White;
            this.importToolStripButton.Image = ((System.Drawing.Image)(resources.GetObject("importToolStripButton.Image")));
            this.importToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.importToolStripButton.Name = "importToolStripButton";
            this.importToolStripButton.Size = new System.Drawing.Size(47, 27);
            this.importToolStripButton.Text = "Import";
            this.importToolStripButton.ToolTipText = "Import group(s) from JSON definition file.";
            this.importToolStripButton.Click += new System.EventHandler(this.importToolStripButton_Click);
            // 
            // GroupImportExportForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.DimGray;
            this.CancelButton = this.exitButton;
            this.ClientSize = new System.Drawing.Size(784, 561);
            this.Controls.Add(this.toolStripContainer);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "GroupImportExportForm";
            this.ShowIcon = false;
            this.Text = "Orbix Manager Group Import/Export";
            this.Load += new System.EventHandler(this.GroupImportExportForm_Load);
            this.toolStripContainer.BottomToolStripPanel.ResumeLayout(false);
            this.toolStripContainer.BottomToolStripPanel.PerformLayout();
            this.toolStripContainer.ContentPanel.ResumeLayout(false);
            this.toolStripContainer.TopToolStripPanel.ResumeLayout(false);
            this.toolStripContainer.ResumeLayout(false);
            this.toolStripContainer.PerformLayout();
            this.statusStrip1.ResumeLayout(false);
            this.statusStrip1.PerformLayout();
            this.bodyPanel.ResumeLayout(false);
            this.bodySplitContainer.Panel1.ResumeLayout(false);
            this.bodySplitContainer.Panel2.ResumeLayout(false);
            this.bodySplitContainer.Panel2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.bodySplitContainer)).EndInit();
            this.bodySplitContainer.ResumeLayout(false);
            this.bottomPanel.ResumeLayout(false);
            this.headerPanel.ResumeLayout(false);
            this.headerPanel.PerformLayout();
            this.mainToolStrip.ResumeLayout(false);
            this.mainToolStrip.PerformLayout();
            this.ResumeLayout(false);

        }
        #endregion

        private System.Windows.Forms.OpenFileDialog openImportFileDialog;
        private System.Windows.Forms.SaveFileDialog saveEportFileDialog;
        private System.Windows.Forms.ImageList tcGroupImageList;
        private System.Windows.Forms.ToolTip toolTip;
        private System.Windows.Forms.ToolStripContainer toolStripContainer;
        private System.Windows.Forms.StatusStrip statusStrip1;
        private System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabel;
        private System.ComponentModel.BackgroundWorker backgroundWorker;
        private System.Windows.Forms.Panel bodyPanel;
        private System.Windows.Forms.SplitContainer bodySplitContainer;
        private System.Windows.Forms.TreeView groupTreeView;
        private System.Windows.Forms.TextBox importJsonTextBox;
        private System.Windows.Forms.Panel bottomPanel;
        private System.Windows.Forms.Button saveFileButton;
        private System.Windows.Forms.Button openFileButton;
        private System.Windows.Forms.Button previewButton;
        private System.Windows.Forms.Button importButton;
        private System.Windows.Forms.Button exitButton;
        private System.Windows.Forms.Panel headerPanel;
        private System.Windows.Forms.Label headerTextLabel;
        private System.Windows.Forms.Label headerTitleLabel;
        private System.Windows.Forms.ToolStrip mainToolStrip;
        private System.Windows.Forms.ToolStripButton importToolStripButton;
        private System.Windows.Forms.ToolStripButton exportToolStripButton;
        private System.Windows.Forms.Button exportButton;
        private System.Windows.Forms.TextBox exportJsonTextBox;
    }
}
