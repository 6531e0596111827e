namespace MgrRoleAdminTool
{
    partial class AuditLogForm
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AuditLogForm));
            this.mainTableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this.mainToolStrip = new System.Windows.Forms.ToolStrip();
            this.reloadToolStripSeparator = new Brimelio.Controls.TzToolBarSeparator(this.components);
            this.searchToolStripTextBox = new System.Windows.Forms.ToolStripTextBox();
            this.toolStripSeparator = new Brimelio.Controls.TzToolBarSeparator(this.components);
            this.statusStrip1 = new System.Windows.Forms.StatusStrip();
            this.toolStripStatusLabel = new System.Windows.Forms.ToolStripStatusLabel();
            this.mainSplitContainer = new System.Windows.Forms.SplitContainer();
            this.auditLogTreeListView = new Brimelio.Controls.TreeListView();
            this.auditLogDateOlvColumn = new Brimelio.Controls.OLVColumn();
            this.auditLogFillOlvColumn = new Brimelio.Controls.OLVColumn();
            this.rolesHeaderLabel = new System.Windows.Forms.Label();
            this.auditEntriesSplitContainer = new System.Windows.Forms.SplitContainer();
            this.auditEntryTreeListView = new Brimelio.Controls.TreeListView();
            this.olvColumnTimestamp = new Brimelio.Controls.OLVColumn();
            this.olvColumnType = new Brimelio.Controls.OLVColumn();
            this.olvColumnRole = new Brimelio.Controls.OLVColumn();
            this.olvColumnAction = new Brimelio.Controls.OLVColumn();
            this.olvColumnActor = new Brimelio.Controls.OLVColumn();
            this.olvColumnFillSpace = new Brimelio.Controls.OLVColumn();
            this.auditEntryDataPanel = new System.Windows.Forms.Panel();
            this.changedDataTextBox = new System.Windows.Forms.TextBox();
            this.changedDataLabel = new System.Windows.Forms.Label();
            this.privilegeHeaderLabel = new System.Windows.Forms.Label();
            this.reloadToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.searchToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.clearSearchToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.settingsToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.logoPictureBox = new System.Windows.Forms.PictureBox();
            this.searchToolStripLabel = new System.Windows.Forms.ToolStripLabel();
            this.mainTableLayoutPanel.SuspendLayout();
            this.mainToolStrip.SuspendLayout();
            this.statusStrip1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.mainSplitContainer)).BeginInit();
            this.mainSplitContainer.Panel1.SuspendLayout();
            this.mainSplitContainer.Panel2.SuspendLayout();
            this.mainSplitContainer.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.auditLogTreeListView)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.auditEntriesSplitContainer)).BeginInit();
            this.auditEntriesSplitContainer.Panel1.SuspendLayout();
            this.auditEntriesSplitContainer.Panel2.SuspendLayout();
            this.auditEntriesSplitContainer.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.auditEntryTreeListView)).BeginInit();
            this.auditEntryDataPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.logoPictureBox)).BeginInit();
            this.SuspendLayout();
            // 
            // mainTableLayoutPanel
            // 
            this.mainTableLayoutPanel.ColumnCount = 2;
            this.mainTableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.mainTableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.mainTableLayoutPanel.Controls.Add(this.mainToolStrip, 0, 0);
            this.mainTableLayoutPanel.Controls.Add(this.statusStrip1, 0, 2);
            this.mainTableLayoutPanel.Controls.Add(this.mainSplitContainer, 0, 1);
            this.mainTableLayoutPanel.Controls.Add(this.logoPictureBox, 1, 0);
            this.mainTableLayoutPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.mainTableLayoutPanel.Location = new System.Drawing.Point(0, 0);
            this.mainTableLayoutPanel.Name = "mainTableLayoutPanel";
            this.mainTableLayoutPanel.RowCount = 3;
            this.mainTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.mainTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.mainTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 24F));
            this.mainTableLayoutPanel.Size = new System.Drawing.Size(1064, 729);
            this.mainTableLayoutPanel.TabIndex = 0;
            // 
            // mainToolStrip
            // 
            this.mainToolStrip.BackColor = System.Drawing.Color.Transparent;
            this.mainToolStrip.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.mainToolStrip.ImageScalingSize = new System.Drawing.Size(32, 32);
            this.mainToolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.reloadToolStripButton,
            this.reloadToolStripSeparator,
            this.searchToolStripLabel,
            this.searchToolStripTextBox,
            this.searchToolStripButton,
            this.clearSearchToolStripButton,
            this.toolStripSeparator,
            this.settingsToolStripButton});
            this.mainToolStrip.Location = new System.Drawing.Point(0, 0);
            this.mainToolStrip.Name = "mainToolStrip";
            this.mainToolStrip.RenderMode = System.Windows.Forms.ToolStripRenderMode.Professional;
            this.mainToolStrip.Size = new System.Drawing.Size(960, 56);
            this.mainToolStrip.TabIndex = 5;
            this.mainToolStrip.Text = "mainToolStrip";
            // 
            // reloadToolStripSeparator
            // 
            this.reloadToolStripSeparator.AutoSize = false;
            this.reloadToolStripSeparator.BackColor = System.Drawing.Color.DimGray;
            this.reloadToolStripSeparator.ForeColor = System.Drawing.Color.DimGray;
            this.reloadToolStripSeparator.Margin = new System.Windows.Forms.Padding(5);
            this.reloadToolStripSeparator.Name = "reloadToolStripSeparator";
            this.reloadToolStripSeparator.Padding = new System.Windows.Forms.Padding(5);
            this.reloadToolStripSeparator.Size = new System.Drawing.Size(2, 46);
            // 
            // searchToolStripTextBox
            // 
            this.searchToolStripTextBox.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.searchToolStripTextBox.Margin = new System.Windows.Forms.Padding(5, 0, 5, 0);
            this.searchToolStripTextBox.Name = "searchToolStripTextBox";
            this.searchToolStripTextBox.Size = new System.Drawing.Size(300, 56);
            this.searchToolStripTextBox.KeyUp += new System.Windows.Forms.KeyEventHandler(this.searchToolStripTextBox_KeyUp);
            // 
            // toolStripSeparator
            // 
            this.toolStripSeparator.AutoSize = false;
            this.toolStripSeparator.BackColor = System.Drawing.Color.DimGray;
            this.toolStripSeparator.ForeColor = System.Drawing.Color.DimGray;
            this.toolStripSeparator.Margin = new System.Windows.Forms.Padding(5);
            this.toolStripSeparator.Name = "toolStripSeparator";
            this.toolStripSeparator.Padding = new System.Windows.Forms.Padding(5);
            this.toolStripSeparator.Size = new System.Drawing.Size(2, 46);
            this.toolStripSeparator.Visible = false;
            // 
            // statusStrip1
            // 
            this.statusStrip1.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(34)))), ((int)(((byte)(34)))), ((int)(((byte)(34)))));
            this.mainTableLayoutPanel.SetColumnSpan(this.statusStrip1, 2);
            this.statusStrip1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripStatusLabel});
            this.statusStrip1.Location = new System.Drawing.Point(0, 705);
            this.statusStrip1.Name = "statusStrip1";
            this.statusStrip1.Size = new System.Drawing.Size(1064, 24);
            this.statusStrip1.TabIndex = 4;
            this.statusStrip1.Text = "statusStrip1";
            // 
            // toolStripStatusLabel
            // 
            this.toolStripStatusLabel.Enabled = false;
            this.toolStripStatusLabel.Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.toolStripStatusLabel.ForeColor = System.Drawing.Color.WhiteSmoke;
            this.toolStripStatusLabel.Margin = new System.Windows.Forms.Padding(0, 3, 20, 2);
            this.toolStripStatusLabel.Name = "toolStripStatusLabel";
            this.toolStripStatusLabel.Size = new System.Drawing.Size(1029, 19);
            this.toolStripStatusLabel.Spring = true;
            this.toolStripStatusLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // mainSplitContainer
            // 
            this.mainTableLayoutPanel.SetColumnSpan(this.mainSplitContainer, 2);
            this.mainSplitContainer.Dock = System.Windows.Forms.DockStyle.Fill;
            this.mainSplitContainer.FixedPanel = System.Windows.Forms.FixedPanel.Panel2;
            this.mainSplitContainer.ForeColor = System.Drawing.Color.WhiteSmoke;
            this.mainSplitContainer.Location = new System.Drawing.Point(3, 60);
            this.mainSplitContainer.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.mainSplitContainer.Name = "mainSplitContainer";
            // 
            // mainSplitContainer.Panel1
            // 
            this.mainSplitContainer.Panel1.Controls.Add(this.auditLogTreeListView);
            this.mainSplitContainer.Panel1.Controls.Add(this.rolesHeaderLabel);
            this.mainSplitContainer.Panel1.ForeColor = System.Drawing.Color.WhiteSmoke;
            this.mainSplitContainer.Panel1Collapsed = true;
            this.mainSplitContainer.Panel1MinSize = 237;
            // 
            // mainSplitContainer.Panel2
            // 
            this.mainSplitContainer.Panel2.Controls.Add(this.auditEntriesSplitContainer);
            this.mainSplitContainer.Panel2.Controls.Add(this.privilegeHeaderLabel);
            this.mainSplitContainer.Panel2.ForeColor = System.Drawing.Color.WhiteSmoke;
            this.mainSplitContainer.Size = new System.Drawing.Size(1058, 641);
            this.mainSplitContainer.SplitterDistance = 300;
            this.mainSplitContainer.SplitterWidth = 5;
            this.mainSplitContainer.TabIndex = 2;
            // 
            // auditLogTreeListView
            // 
            this.auditLogTreeListView.AllColumns.Add(this.auditLogDateOlvColumn);
            this.auditLogTreeListView.AllColumns.Add(this.auditLogFillOlvColumn);
            this.auditLogTreeListView.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(55)))), ((int)(((byte)(55)))), ((int)(((byte)(55)))));
            this.auditLogTreeListView.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.auditLogTreeListView.CellEditUseWholeCell = false;
            this.auditLogTreeListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.auditLogDateOlvColumn,
            this.auditLogFillOlvColumn});
            this.auditLogTreeListView.Cursor = System.Windows.Forms.Cursors.Default;
            this.auditLogTreeListView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.auditLogTreeListView.Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.auditLogTreeListView.ForeColor = System.Drawing.Color.WhiteSmoke;
            this.auditLogTreeListView.FullRowSelect = true;
            this.auditLogTreeListView.HideSelection = false;
            this.auditLogTreeListView.Location = new System.Drawing.Point(0, 0);
            this.auditLogTreeListView.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.auditLogTreeListView.Name = "auditLogTreeListView";
            this.auditLogTreeListView.RowHeight = 32;
            this.auditLogTreeListView.ShowGroups = false;
            this.auditLogTreeListView.Size = new System.Drawing.Size(300, 100);
            this.auditLogTreeListView.TabIndex = 0;
            this.auditLogTreeListView.UseCompatibleStateImageBehavior = false;
            this.auditLogTreeListView.UseHotItem = true;
            this.auditLogTreeListView.View = System.Windows.Forms.View.Details;
            this.auditLogTreeListView.VirtualMode = true;
            // 
            // auditLogDateOlvColumn
            // 
            this.auditLogDateOlvColumn.FillsFreeSpace = true;
            this.auditLogDateOlvColumn.HeaderTextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.auditLogDateOlvColumn.Text = "Date";
            this.auditLogDateOlvColumn.Width = 180;
            // 
            // auditLogFillOlvColumn
            // 
            this.auditLogFillOlvColumn.FillsFreeSpace = true;
            this.auditLogFillOlvColumn.Text = "";
            // 
            // rolesHeaderLabel
            // 
            this.rolesHeaderLabel.BackColor = System.Drawing.Color.DimGray;
            this.rolesHeaderLabel.Font = new System.Drawing.Font("Segoe UI Semibold", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.rolesHeaderLabel.Location = new System.Drawing.Point(0, 0);
            this.rolesHeaderLabel.Name = "rolesHeaderLabel";
            this.rolesHeaderLabel.Size = new System.Drawing.Size(300, 30);
            this.rolesHeaderLabel.TabIndex = 2;
            this.rolesHeaderLabel.Text = "Roles";
            this.rolesHeaderLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // auditEntriesSplitContainer
            // 
            this.auditEntriesSplitContainer.Dock = System.Windows.Forms.DockStyle.Fill;
            this.auditEntriesSplitContainer.Location = new System.Drawing.Point(0, 0);
            this.auditEntriesSplitContainer.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.auditEntriesSplitContainer.Name = "auditEntriesSplitContainer";
            this.auditEntriesSplitContainer.Orientation = System.Windows.Forms.Orientation.Horizontal;
            // 
            // auditEntriesSplitContainer.Panel1
            // 
            this.auditEntriesSplitContainer.Panel1.Controls.Add(this.auditEntryTreeListView);
            // 
            // auditEntriesSplitContainer.Panel2
            // 
            this.auditEntriesSplitContainer.Panel2.Controls.Add(this.auditEntryDataPanel);
            this.auditEntriesSplitContainer.Panel2MinSize = 100;
            this.auditEntriesSplitContainer.Size = new System.Drawing.Size(1058, 641);
            this.auditEntriesSplitContainer.SplitterDistance = 420;
            this.auditEntriesSplitContainer.TabIndex = 4;
            // 
            // auditEntryTreeListView
            // 
            this.auditEntryTreeListView.AllColumns.Add(this.olvColumnTimestamp);
            this.auditEntryTreeListView.AllColumns.Add(this.olvColumnType);
            this.auditEntryTreeListView.AllColumns.Add(this.olvColumnRole);
            this.auditEntryTreeListView.AllColumns.Add(this.olvColumnAction);
            this.auditEntryTreeListView.AllColumns.Add(this.olvColumnActor);
            this.auditEntryTreeListView.AllColumns.Add(this.olvColumnFillSpace);
            this.auditEntryTreeListView.AlternateRowBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(75)))), ((int)(((byte)(75)))), ((int)(((byte)(75)))));
            this.auditEntryTreeListView.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(55)))), ((int)(((byte)(55)))), ((int)(((byte)(55)))));
            this.auditEntryTreeListView.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.auditEntryTreeListView.CellEditUseWholeCell = false;
            this.auditEntryTreeListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.olvColumnTimestamp,
            this.olvColumnType,
            this.olvColumnRole,
            this.olvColumnAction,
            this.olvColumnActor,
            this.olvColumnFillSpace});
            this.auditEntryTreeListView.Cursor = System.Windows.Forms.Cursors.Default;
            this.auditEntryTreeListView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.auditEntryTreeListView.Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.auditEntryTreeListView.ForeColor = System.Drawing.Color.WhiteSmoke;
            this.auditEntryTreeListView.FullRowSelect = true;
            this.auditEntryTreeListView.HideSelection = false;
            this.auditEntryTreeListView.Location = new System.Drawing.Point(0, 0);
            this.auditEntryTreeListView.Name = "auditEntryTreeListView";
            this.auditEntryTreeListView.RowHeight = 32;
            this.auditEntryTreeListView.ShowGroups = false;
            this.auditEntryTreeListView.ShowImagesOnSubItems = true;
            this.auditEntryTreeListView.ShowItemToolTips = true;
            this.auditEntryTreeListView.Size = new System.Drawing.Size(1058, 420);
            this.auditEntryTreeListView.Sorting = System.Windows.Forms.SortOrder.Descending;
            this.auditEntryTreeListView.TabIndex = 1;
            this.auditEntryTreeListView.UseAlternatingBackColors = true;
            this.auditEntryTreeListView.UseCompatibleStateImageBehavior = false;
            this.auditEntryTreeListView.UseFiltering = true;
            this.auditEntryTreeListView.UseHotItem = true;
            this.auditEntryTreeListView.View = System.Windows.Forms.View.Details;
            this.auditEntryTreeListView.VirtualMode = true;
            this.auditEntryTreeListView.SelectedIndexChanged += new System.EventHandler(this.auditEntryTreeListView_SelectedIndexChanged);
            // 
            // olvColumnTimestamp
            // 
            this.olvColumnTimestamp.AspectName = "TimeStamp";
            this.olvColumnTimestamp.CellPadding = new System.Drawing.Rectangle(0, 0, 0, 0);
            this.olvColumnTimestamp.Hideable = false;
            this.olvColumnTimestamp.IsEditable = false;
            this.olvColumnTimestamp.MinimumWidth = 100;
            this.olvColumnTimestamp.Text = "TimeStamp";
            this.olvColumnTimestamp.Width = 180;
            // 
            // olvColumnType
            // 
            this.olvColumnType.AspectName = "ObjectType";
            this.olvColumnType.AspectToStringFormat = "";
            this.olvColumnType.Hideable = false;
            this.olvColumnType.Text = "Type";
            this.olvColumnType.Width = 80;
            // 
            // olvColumnRole
            // 
            this.olvColumnRole.AspectName = "";
            this.olvColumnRole.Text = "Role";
            this.olvColumnRole.Width = 440;
            // 
            // olvColumnAction
            // 
            this.olvColumnAction.AspectName = "Action";
            this.olvColumnAction.Text = "Action";
            this.olvColumnAction.Width = 80;
            // 
            // olvColumnActor
            // 
            this.olvColumnActor.AspectName = "Actor";
            this.olvColumnActor.Text = "Modified By";
            this.olvColumnActor.Width = 170;
            // 
            // olvColumnFillSpace
            // 
            this.olvColumnFillSpace.FillsFreeSpace = true;
            this.olvColumnFillSpace.Groupable = false;
            this.olvColumnFillSpace.Sortable = false;
            this.olvColumnFillSpace.Text = "";
            // 
            // auditEntryDataPanel
            // 
            this.auditEntryDataPanel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.auditEntryDataPanel.Controls.Add(this.changedDataTextBox);
            this.auditEntryDataPanel.Controls.Add(this.changedDataLabel);
            this.auditEntryDataPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.auditEntryDataPanel.Location = new System.Drawing.Point(0, 0);
            this.auditEntryDataPanel.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.auditEntryDataPanel.Name = "auditEntryDataPanel";
            this.auditEntryDataPanel.Size = new System.Drawing.Size(1058, 217);
            this.auditEntryDataPanel.TabIndex = 0;
            // 
            // changedDataTextBox
            // 
            this.changedDataTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.changedDataTextBox.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(34)))), ((int)(((byte)(34)))), ((int)(((byte)(34)))));
            this.changedDataTextBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.changedDataTextBox.ForeColor = System.Drawing.Color.Gainsboro;
            this.changedDataTextBox.Location = new System.Drawing.Point(36, 27);
            this.changedDataTextBox.Multiline = true;
            this.changedDataTextBox.Name = "changedDataTextBox";
            this.changedDataTextBox.ReadOnly = true;
            this.changedDataTextBox.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.changedDataTextBox.Size = new System.Drawing.Size(1012, 183);
            this.changedDataTextBox.TabIndex = 2;
            // 
            // changedDataLabel
            // 
            this.changedDataLabel.AutoSize = true;
            this.changedDataLabel.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.changedDataLabel.Location = new System.Drawing.Point(12, 11);
            this.changedDataLabel.Name = "changedDataLabel";
            this.changedDataLabel.Size = new System.Drawing.Size(85, 15);
            this.changedDataLabel.TabIndex = 0;
            this.changedDataLabel.Text = "Changed data:";
            // 
            // privilegeHeaderLabel
            // 
            this.privilegeHeaderLabel.BackColor = System.Drawing.Color.DimGray;
            this.privilegeHeaderLabel.Font = new System.Drawing.Font("Segoe UI Semibold", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.privilegeHeaderLabel.Location = new System.Drawing.Point(0, 0);
            this.privilegeHeaderLabel.Name = "privilegeHeaderLabel";
            this.privilegeHeaderLabel.Size = new System.Drawing.Size(697, 30);
            this.privilegeHeaderLabel.TabIndex = 3;
            this.privilegeHeaderLabel.Text = "Privileges";
            this.privilegeHeaderLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // reloadToolStripButton
            // 
            this.reloadToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.reloadToolStripButton.Image = global::MgrRoleAdminTool.Properties.Resources.data_reset;
            this.reloadToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.reloadToolStripButton.Margin = new System.Windows.Forms.Padding(5);
            this.reloadToolStripButton.Name = "reloadToolStripButton";
            this.reloadToolStripButton.Padding = new System.Windows.Forms.Padding(5);
            this.reloadToolStripButton.Size = new System.Drawing.Size(46, 46);
            this.reloadToolStripButton.Text = "Reload";
            this.reloadToolStripButton.ToolTipText = "Reload from database";
            this.reloadToolStripButton.Click += new System.EventHandler(this.reloadToolStripButton_Click);
            // 
            // searchToolStripButton
            // 
            this.searchToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.searchToolStripButton.Image = global::MgrRoleAdminTool.Properties.Resources.search_log;
            this.searchToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.searchToolStripButton.Name = "searchToolStripButton";
            this.searchToolStripButton.Size = new System.Drawing.Size(36, 53);
            this.searchToolStripButton.Text = "Search";
            this.searchToolStripButton.ToolTipText = "Search";
            this.searchToolStripButton.Click += new System.EventHandler(this.searchToolStripButton_Click);
            // 
            // clearSearchToolStripButton
            // 
            this.clearSearchToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.clearSearchToolStripButton.Image = global::MgrRoleAdminTool.Properties.Resources.clear_search;
            this.clearSearchToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.clearSearchToolStripButton.Name = "clearSearchToolStripButton";
            this.clearSearchToolStripButton.Size = new System.Drawing.Size(36, 53);
            this.clearSearchToolStripButton.Text = "Clear search";
            this.clearSearchToolStripButton.ToolTipText = "Clear search";
            this.clearSearchToolStripButton.Click += new System.EventHandler(this.clearSearchToolStripButton_Click);
            // 
            // settingsToolStripButton
            // 
            this.settingsToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.settingsToolStripButton.Image = global::MgrRoleAdminTool.Properties.Resources.gear;
            this.settingsToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.settingsToolStripButton.Name = "settingsToolStripButton";
            this.settingsToolStripButton.Padding = new System.Windows.Forms.Padding(5);
            this.settingsToolStripButton.Size = new System.Drawing.Size(46, 53);
            this.settingsToolStripButton.Text = "Settings...";
            this.settingsToolStripButton.Visible = false;
            // 
            // logoPictureBox
            // 
            this.logoPictureBox.Image = global::MgrRoleAdminTool.Properties.Resources.small_logo_white_letters_transparent;
            this.logoPictureBox.Location = new System.Drawing.Point(960, 0);
            this.logoPictureBox.Margin = new System.Windows.Forms.Padding(0);
            this.logoPictureBox.Name = "logoPictureBox";
            this.logoPictureBox.Padding = new System.Windows.Forms.Padding(10, 0, 10, 0);
            this.logoPictureBox.Size = new System.Drawing.Size(104, 56);
            this.logoPictureBox.TabIndex = 1;
            this.logoPictureBox.TabStop = false;
            // 
            // searchToolStripLabel
            // 
            this.searchToolStripLabel.Font = new System.Drawing.Font("Segoe UI", 11F, System.Drawing.FontStyle.Bold);
            this.searchToolStripLabel.ForeColor = System.Drawing.Color.Gainsboro;
            this.searchToolStripLabel.Name = "searchToolStripLabel";
            this.searchToolStripLabel.Size = new System.Drawing.Size(59, 53);
            this.searchToolStripLabel.Text = "Search:";
            // 
            // AuditLogForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(34)))), ((int)(((byte)(34)))), ((int)(((byte)(34)))));
            this.ClientSize = new System.Drawing.Size(1064, 729);
            this.Controls.Add(this.mainTableLayoutPanel);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.KeyPreview = true;
            this.MinimumSize = new System.Drawing.Size(640, 480);
            this.Name = "AuditLogForm";
            this.Text = "telveNia Role Administration Audit Log";
            this.Load += new System.EventHandler(this.AuditLogForm_Load);
            this.KeyUp += new System.Windows.Forms.KeyEventHandler(this.AuditLogForm_KeyUp);
            this.mainTableLayoutPanel.ResumeLayout(false);
            this.mainTableLayoutPanel.PerformLayout();
            this.mainToolStrip.ResumeLayout(false);
            this.mainToolStrip.PerformLayout();
            this.statusStrip1.ResumeLayout(false);
            this.statusStrip1.PerformLayout();
            this.mainSplitContainer.Panel1.ResumeLayout(false);
            this.mainSplitContainer.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.mainSplitContainer)).EndInit();
            this.mainSplitContainer.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.auditLogTreeListView)).EndInit();
            this.auditEntriesSplitContainer.Panel1.ResumeLayout(false);
            this.auditEntriesSplitContainer.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.auditEntriesSplitContainer)).EndInit();
            this.auditEntriesSplitContainer.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.auditEntryTreeListView)).EndInit();
            this.auditEntryDataPanel.ResumeLayout(false);
            this.auditEntryDataPanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.logoPictureBox)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.TableLayoutPanel mainTableLayoutPanel;
        private System.Windows.Forms.PictureBox logoPictureBox;
        private System.Windows.Forms.SplitContainer mainSplitContainer;
        private Brimelio.Controls.TreeListView auditLogTreeListView;
        private Brimelio.Controls.OLVColumn auditLogDateOlvColumn;
        private System.Windows.Forms.Label rolesHeaderLabel;
        private System.Windows.Forms.SplitContainer auditEntriesSplitContainer;
        private Brimelio.Controls.TreeListView auditEntryTreeListView;
        private Brimelio.Controls.OLVColumn olvColumnTimestamp;
        private Brimelio.Controls.OLVColumn olvColumnType;
        private System.Windows.Forms.Panel auditEntryDataPanel;
        private System.Windows.Forms.Label changedDataLabel;
        private System.Windows.Forms.Label privilegeHeaderLabel;
        private System.Windows.Forms.StatusStrip statusStrip1;
        private System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabel;
        private Brimelio.Controls.OLVColumn olvColumnRole;
        private Brimelio.Controls.OLVColumn olvColumnAction;
        private Brimelio.Controls.OLVColumn olvColumnActor;
        private System.Windows.Forms.ToolStrip mainToolStrip;
        private System.Windows.Forms.ToolStripButton reloadToolStripButton;
        private Brimelio.Controls.TzToolBarSeparator reloadToolStripSeparator;
        private System.Windows.Forms.ToolStripButton settingsToolStripButton;
        private Brimelio.Controls.TzToolBarSeparator toolStripSeparator;
        private Brimelio.Controls.OLVColumn olvColumnFillSpace;
        private Brimelio.Controls.OLVColumn auditLogFillOlvColumn;
        private System.Windows.Forms.TextBox changedDataTextBox;
        private System.Windows.Forms.ToolStripTextBox searchToolStripTextBox;
        private System.Windows.Forms.ToolStripButton searchToolStripButton;
        private System.Windows.Forms.ToolStripButton clearSearchToolStripButton;
        private System.Windows.Forms.ToolStripLabel searchToolStripLabel;
    }
}
