namespace Brimelio.Manager.Console.ClientConfiguration {
  partial class AddCfgTemplateDlg {
    private System.ComponentModel.IContainer components = null;

    protected override void Dispose(bool disposing) {
      if (disposing && (components != null)) {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    #region Windows Form Designer generated code

    private void InitializeComponent() {
      this.components = new System.ComponentModel.Container();
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AddCfgTemplateDlg));
      this.smallImageList = new System.Windows.Forms.ImageList(this.components);
      this.cancelButton = new System.Windows.Forms.Button();
      this.okButton = new System.Windows.Forms.Button();
      this.mainToolStrip = new System.Windows.Forms.ToolStrip();
      this.importToolStripButton = new System.Windows.Forms.ToolStripButton();
      this.mainToolStripContainer = new System.Windows.Forms.ToolStripContainer();
      this.templatesObjectListView = new Brimelio.Controls.ObjectListView();
      this.tmplNameOlvColumn = new Brimelio.Controls.OLVColumn();
      this.tmplDescriptionOlvColumn = new Brimelio.Controls.OLVColumn();
      this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
      this.openFileDlg = new System.Windows.Forms.OpenFileDialog();
      this.mainToolStrip.SuspendLayout();
      this.mainToolStripContainer.ContentPanel.SuspendLayout();
      this.mainToolStripContainer.TopToolStripPanel.SuspendLayout();
      this.mainToolStripContainer.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.templatesObjectListView)).BeginInit();
      this.SuspendLayout();
      // 
      // smallImageList
      // 
      this.smallImageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("smallImageList.ImageStream")));
      this.smallImageList.TransparentColor = System.Drawing.Color.Transparent;
      // The resources are blank placeholders: one blank image per key set below.
      this.smallImageList.Images.AddRange(new System.Drawing.Image[] { new System.Drawing.Bitmap(16, 16), new System.Drawing.Bitmap(16, 16) });
      this.smallImageList.Images.SetKeyName(0, "database_table.png");
      this.smallImageList.Images.SetKeyName(1, "XmlRegEdit_16.png");
      // 
      // cancelButton
      // 
      this.cancelButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
      this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      this.cancelButton.Location = new System.Drawing.Point(497, 308);
      this.cancelButton.Name = "cancelButton";
      this.cancelButton.Size = new System.Drawing.Size(75, 23);
      this.cancelButton.TabIndex = 5;
      this.cancelButton.Text = "&Cancel";
      this.cancelButton.UseVisualStyleBackColor = true;
      // 
      // okButton
      // 
      this.okButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
      this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
      this.okButton.Location = new System.Drawing.Point(416, 308);
      this.okButton.Name = "okButton";
      this.okButton.Size = new System.Drawing.Size(75, 23);
      this.okButton.TabIndex = 4;
      this.okButton.Text = "&OK";
      this.okButton.UseVisualStyleBackColor = true;
      // 
      // mainToolStrip
      // 
      this.mainToolStrip.Dock = System.Windows.Forms.DockStyle.None;
      this.mainToolStrip.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
      this.mainToolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.importToolStripButton});
      this.mainToolStrip.Location = new System.Drawing.Point(0, 0);
      this.mainToolStrip.Name = "mainToolStrip";
      this.mainToolStrip.Size = new System.Drawing.Size(584, 25);
      this.mainToolStrip.Stretch = true;
      this.mainToolStrip.TabIndex = 0;
      this.mainToolStrip.Text = "toolStrip1";
      // 
      // importToolStripButton
      // 
      this.importToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      this.importToolStripButton.Image = ((System.Drawing.Image)(resources.GetObject("importToolStripButton.Image")));
      this.importToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
      this.importToolStripButton.Name = "importToolStripButton";
      this.importToolStripButton.Size = new System.Drawing.Size(23, 22);
      this.importToolStripButton.Text = "Import Template";
      this.importToolStripButton.Click += new System.EventHandler(this.importToolStripButton_Click);
      // 
      // mainToolStripContainer
      // 
      this.mainToolStripContainer.BottomToolStripPanelVisible = false;
      // 
      // mainToolStripContainer.ContentPanel
      // 
      this.mainToolStripContainer.ContentPanel.Controls.Add(this.templatesObjectListView);
      this.mainToolStripContainer.ContentPanel.Controls.Add(this.okButton);
      this.mainToolStripContainer.ContentPanel.Controls.Add(this.cancelButton);
      this.mainToolStripContainer.ContentPanel.Size = new System.Drawing.Size(584, 341);
      this.mainToolStripContainer.Dock = System.Windows.Forms.DockStyle.Fill;
      this.mainToolStripContainer.LeftToolStripPanelVisible = false;
      this.mainToolStripContainer.Location = new System.Drawing.Point(0, 0);
      this.mainToolStripContainer.Margin = new System.Windows.Forms.Padding(0);
      this.mainToolStripContainer.Name = "mainToolStripContainer";
      this.mainToolStripContainer.RightToolStripPanelVisible = false;
      this.mainToolStripContainer.Size = new System.Drawing.Size(584, 366);
      this.mainToolStripContainer.TabIndex = 1;
      this.mainToolStripContainer.Text = "mainToolStripContainer";
      // 
      // mainToolStripContainer.TopToolStripPanel
      // 
      this.mainToolStripContainer.TopToolStripPanel.Controls.Add(this.mainToolStrip);
      // 
      // templatesObjectListView
      // 
      this.templatesObjectListView.AllColumns.Add(this.tmplNameOlvColumn);
      this.templatesObjectListView.AllColumns.Add(this.tmplDescriptionOlvColumn);
      this.templatesObjectListView.AlternateRowBackColor = System.Drawing.Color.WhiteSmoke;
      this.templatesObjectListView.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this.templatesObjectListView.CellEditActivation = Brimelio.Controls.ObjectListView.CellEditActivateMode.SingleClick;
      this.templatesObjectListView.CellEditUseWholeCell = false;
      this.templatesObjectListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.tmplNameOlvColumn,
            this.tmplDescriptionOlvColumn});
      this.templatesObjectListView.Cursor = System.Windows.Forms.Cursors.Default;
      this.templatesObjectListView.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      this.templatesObjectListView.FullRowSelect = true;
      this.templatesObjectListView.HideSelection = false;
      this.templatesObjectListView.Location = new System.Drawing.Point(0, 0);
      this.templatesObjectListView.Name = "templatesObjectListView";
      this.templatesObjectListView.RowHeight = 22;
      this.templatesObjectListView.ShowGroups = false;
      this.templatesObjectListView.Size = new System.Drawing.Size(584, 302);
      this.templatesObjectListView.SmallImageList = this.smallImageList;
      this.templatesObjectListView.Sorting = System.Windows.Forms.SortOrder.Ascending;
      this.templatesObjectListView.TabIndex = 1;
      this.templatesObjectListView.UseAlternatingBackColors = true;
      this.templatesObjectListView.UseCompatibleStateImageBehavior = false;
      this.templatesObjectListView.View = System.Windows.Forms.View.Details;
      this.templatesObjectListView.CellEditFinishing += new Brimelio.Controls.CellEditEventHandler(this.templatesObjectListView_CellEditFinishing);
      this.templatesObjectListView.SelectedIndexChanged += new System.EventHandler(this.templatesObjectListView_SelectedIndexChanged);
      this.templatesObjectListView.KeyUp += new System.Windows.Forms.KeyEventHandler(this.templatesObjectListView_KeyUp);
      // 
      // tmplNameOlvColumn
      // 
      this.tmplNameOlvColumn.AspectName = "Name";
      this.tmplNameOlvColumn.CellEditUseWholeCell = true;
      this.tmplNameOlvColumn.Text = "Name";
      this.tmplNameOlvColumn.Width = 240;
      // 
      // tmplDescriptionOlvColumn
      // 
      this.tmplDescriptionOlvColumn.AspectName = "Description";
      this.tmplDescriptionOlvColumn.CellEditUseWholeCell = true;
      this.tmplDescriptionOlvColumn.FillsFreeSpace = true;
      this.tmplDescriptionOlvColumn.Text = "Description/Comment";
      this.tmplDescriptionOlvColumn.Width = 220;
      // 
      // openFileDlg
      // 
      this.openFileDlg.Filter = "Tar or Zip Files (*.tar, *.zip)|*.tar;*.zip|All Files (*.*)|*.*";
      this.openFileDlg.RestoreDirectory = true;
      this.openFileDlg.Title = "Select a template file to import";
      // 
      // AddCfgTemplateDlg
      // 
      this.AcceptButton = this.okButton;
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.CancelButton = this.cancelButton;
      this.ClientSize = new System.Drawing.Size(584, 366);
      this.Controls.Add(this.mainToolStripContainer);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
      this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.MinimumSize = new System.Drawing.Size(408, 363);
      this.Name = "AddCfgTemplateDlg";
      this.ShowIcon = false;
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
      this.Text = "Select Templates to Add";
      this.Load += new System.EventHandler(this.AddCfgTemplateDlg_Load);
      this.mainToolStrip.ResumeLayout(false);
      this.mainToolStrip.PerformLayout();
      this.mainToolStripContainer.ContentPanel.ResumeLayout(false);
      this.mainToolStripContainer.TopToolStripPanel.ResumeLayout(false);
      this.mainToolStripContainer.TopToolStripPanel.PerformLayout();
      this.mainToolStripContainer.ResumeLayout(false);
      this.mainToolStripContainer.PerformLayout();
      ((System.ComponentModel.ISupportInitialize)(this.templatesObjectListView)).EndInit();
      this.ResumeLayout(false);

    }

    #endregion

    private Brimelio.Controls.ObjectListView templatesObjectListView;
    private Brimelio.Controls.OLVColumn tmplNameOlvColumn;
    private Brimelio.Controls.OLVColumn tmplDescriptionOlvColumn;
    private System.Windows.Forms.Button cancelButton;
    private System.Windows.Forms.Button okButton;
    private System.Windows.Forms.ToolStrip mainToolStrip;
    private System.Windows.Forms.ToolStripContainer mainToolStripContainer;
    private System.Windows.Forms.ToolTip toolTip1;
    private System.Windows.Forms.ToolStripButton importToolStripButton;
    private System.Windows.Forms.OpenFileDialog openFileDlg;
    private System.Windows.Forms.ImageList smallImageList;
  }
}
