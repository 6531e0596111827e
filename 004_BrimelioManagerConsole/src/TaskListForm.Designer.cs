namespace Brimelio.Manager.Console
{
    partial class TaskListForm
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
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TaskListForm));
            this.deleteTaskButton = new System.Windows.Forms.Button();
            this.editTaskButton = new System.Windows.Forms.Button();
            this.closeButton = new System.Windows.Forms.Button();
            this.refreshButton = new System.Windows.Forms.Button();
            this.tasksContextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.editTaskMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.copyTaskMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.separatorMenuItem = new System.Windows.Forms.ToolStripSeparator();
            this.deleteTaskMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripSeparator();
            this.refreshMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.showAllButton = new System.Windows.Forms.Button();
            this.tasksObjectListView = new Brimelio.Controls.ObjectListView();
            this.nameOlvColumn = new Brimelio.Controls.OLVColumn();
            this.targetOlvColumn = new Brimelio.Controls.OLVColumn();
            this.taskOlvColumn = new Brimelio.Controls.OLVColumn();
            this.nextRunOlvColumn = new Brimelio.Controls.OLVColumn();
            this.frequencyOlvColumn = new Brimelio.Controls.OLVColumn();
            this.lastRunOlvColumn = new Brimelio.Controls.OLVColumn();
            this.statusOlvColumn = new Brimelio.Controls.OLVColumn();
            this.detailsOlvColumn = new Brimelio.Controls.OLVColumn();
            this.tasksContextMenuStrip.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.tasksObjectListView)).BeginInit();
            this.SuspendLayout();
            // 
            // deleteTaskButton
            // 
            this.deleteTaskButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.deleteTaskButton.Location = new System.Drawing.Point(86, 339);
            this.deleteTaskButton.Name = "deleteTaskButton";
            this.deleteTaskButton.Size = new System.Drawing.Size(68, 23);
            this.deleteTaskButton.TabIndex = 13;
            this.deleteTaskButton.Text = "&Delete";
            this.deleteTaskButton.UseVisualStyleBackColor = true;
            this.deleteTaskButton.Click += new System.EventHandler(this.deleteTaskButton_Click);
            // 
            // editTaskButton
            // 
            this.editTaskButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.editTaskButton.Location = new System.Drawing.Point(12, 339);
            this.editTaskButton.Name = "editTaskButton";
            this.editTaskButton.Size = new System.Drawing.Size(68, 23);
            this.editTaskButton.TabIndex = 12;
            this.editTaskButton.Text = "&Edit";
            this.editTaskButton.UseVisualStyleBackColor = true;
            this.editTaskButton.Click += new System.EventHandler(this.editTaskButton_Click);
            // 
            // closeButton
            // 
            this.closeButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.closeButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.closeButton.Location = new System.Drawing.Point(712, 337);
            this.closeButton.Name = "closeButton";
            this.closeButton.Size = new System.Drawing.Size(68, 23);
            this.closeButton.TabIndex = 11;
            this.closeButton.Text = "&Close";
            this.closeButton.UseVisualStyleBackColor = true;
            this.closeButton.Click += new System.EventHandler(this.closeButton_Click);
            // 
            // refreshButton
            // 
            this.refreshButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.refreshButton.Location = new System.Drawing.Point(166, 339);
            this.refreshButton.Margin = new System.Windows.Forms.Padding(9, 3, 3, 3);
            this.refreshButton.Name = "refreshButton";
            this.refreshButton.Size = new System.Drawing.Size(68, 23);
            this.refreshButton.TabIndex = 14;
            this.refreshButton.Text = "&Refresh";
            this.refreshButton.UseVisualStyleBackColor = true;
            this.refreshButton.Click += new System.EventHandler(this.refreshButton_Click);
            // 
            // tasksContextMenuStrip
            // 
            this.tasksContextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.editTaskMenuItem,
            this.copyTaskMenuItem,
            this.separatorMenuItem,
            this.deleteTaskMenuItem,
            this.toolStripMenuItem1,
            this.refreshMenuItem});
            this.tasksContextMenuStrip.Name = "cmsTaskList";
            this.tasksContextMenuStrip.Size = new System.Drawing.Size(218, 126);
            this.tasksContextMenuStrip.Opening += new System.ComponentModel.CancelEventHandler(this.tasksContextMenuStrip_Opening);
            // 
            // editTaskMenuItem
            // 
            this.editTaskMenuItem.Name = "editTaskMenuItem";
            this.editTaskMenuItem.Size = new System.Drawing.Size(217, 22);
            this.editTaskMenuItem.Text = "&Edit";
            this.editTaskMenuItem.Click += new System.EventHandler(this.editTaskButton_Click);
            // 
            // copyTaskMenuItem
            // 
            this.copyTaskMenuItem.Name = "copyTaskMenuItem";
            this.copyTaskMenuItem.ShortcutKeyDisplayString = "Ctrl-C";
            this.copyTaskMenuItem.Size = new System.Drawing.Size(217, 22);
            this.copyTaskMenuItem.Text = "&Copy to clipboard...";
            this.copyTaskMenuItem.Click += new System.EventHandler(this.copyMenuItem_Click);
            // 
            // separatorMenuItem
            // 
            this.separatorMenuItem.Name = "separatorMenuItem";
            this.separatorMenuItem.Size = new System.Drawing.Size(214, 6);
            // 
            // deleteTaskMenuItem
            // 
            this.deleteTaskMenuItem.Name = "deleteTaskMenuItem";
            this.deleteTaskMenuItem.ShortcutKeyDisplayString = "Del";
            this.deleteTaskMenuItem.Size = new System.Drawing.Size(217, 22);
            this.deleteTaskMenuItem.Text = "&Delete";
            this.deleteTaskMenuItem.Click += new System.EventHandler(this.deleteTaskButton_Click);
            // 
            // toolStripMenuItem1
            // 
            this.toolStripMenuItem1.Name = "toolStripMenuItem1";
            this.toolStripMenuItem1.Size = new System.Drawing.Size(214, 6);
            // 
            // refreshMenuItem
            // 
            this.refreshMenuItem.Name = "refreshMenuItem";
            this.refreshMenuItem.ShortcutKeyDisplayString = "F5";
            this.refreshMenuItem.Size = new System.Drawing.Size(217, 22);
            this.refreshMenuItem.Text = "&Refresh";
            this.refreshMenuItem.Click += new System.EventHandler(this.refreshButton_Click);
            // 
            // showAllButton
            // 
            this.showAllButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.showAllButton.Location = new System.Drawing.Point(246, 339);
            this.showAllButton.Margin = new System.Windows.Forms.Padding(9, 3, 3, 3);
            this.showAllButton.Name = "showAllButton";
            this.showAllButton.Size = new System.Drawing.Size(68, 23);
            this.showAllButton.TabIndex = 15;
            this.showAllButton.Text = "Show &All";
            this.showAllButton.UseVisualStyleBackColor = true;
            this.showAllButton.Visible = false;
            this.showAllButton.Click += new System.EventHandler(this.showAllButton_Click);
            // 
            // tasksObjectListView
            // 
            this.tasksObjectListView.AllColumns.Add(this.nameOlvColumn);
            this.tasksObjectListView.AllColumns.Add(this.targetOlvColumn);
            this.tasksObjectListView.AllColumns.Add(this.taskOlvColumn);
            this.tasksObjectListView.AllColumns.Add(this.nextRunOlvColumn);
            this.tasksObjectListView.AllColumns.Add(this.frequencyOlvColumn);
            this.tasksObjectListView.AllColumns.Add(this.lastRunOlvColumn);
            this.tasksObjectListView.AllColumns.Add(this.statusOlvColumn);
            this.tasksObjectListView.AllColumns.Add(this.detailsOlvColumn);
            this.tasksObjectListView.AlternateRowBackColor = System.Drawing.SystemColors.ControlLight;
            this.tasksObjectListView.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tasksObjectListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.nameOlvColumn,
            this.targetOlvColumn,
            this.taskOlvColumn,
            this.nextRunOlvColumn,
            this.frequencyOlvColumn,
            this.lastRunOlvColumn,
            this.statusOlvColumn,
            this.detailsOlvColumn});
            this.tasksObjectListView.ContextMenuStrip = this.tasksContextMenuStrip;
            this.tasksObjectListView.FullRowSelect = true;
            this.tasksObjectListView.HideSelection = false;
            this.tasksObjectListView.Location = new System.Drawing.Point(12, 12);
            this.tasksObjectListView.Name = "tasksObjectListView";
            this.tasksObjectListView.OwnerDraw = true;
            this.tasksObjectListView.RowHeight = 20;
            this.tasksObjectListView.ShowGroups = false;
            this.tasksObjectListView.Size = new System.Drawing.Size(768, 319);
            this.tasksObjectListView.TabIndex = 16;
            this.tasksObjectListView.UseAlternatingBackColors = true;
            this.tasksObjectListView.UseCompatibleStateImageBehavior = false;
            this.tasksObjectListView.View = System.Windows.Forms.View.Details;
            this.tasksObjectListView.KeyUp += new System.Windows.Forms.KeyEventHandler(this.tasksObjectListView_KeyUp);
            this.tasksObjectListView.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.tasksObjectListView_MouseDoubleClick);
            // 
            // nameOlvColumn
            // 
            this.nameOlvColumn.CellPadding = null;
            this.nameOlvColumn.Text = "Task Name";
            this.nameOlvColumn.Width = 130;
            // 
            // targetOlvColumn
            // 
            this.targetOlvColumn.CellPadding = null;
            this.targetOlvColumn.Text = "Target";
            this.targetOlvColumn.Width = 100;
            // 
            // taskOlvColumn
            // 
            this.taskOlvColumn.CellPadding = null;
            this.taskOlvColumn.Text = "Task Action";
            this.taskOlvColumn.Width = 120;
            // 
            // nextRunOlvColumn
            // 
            this.nextRunOlvColumn.CellPadding = null;
            this.nextRunOlvColumn.Text = "Next Run Time";
            this.nextRunOlvColumn.Width = 130;
            // 
            // frequencyOlvColumn
            // 
            this.frequencyOlvColumn.CellPadding = null;
            this.frequencyOlvColumn.Text = "Frequency";
            this.frequencyOlvColumn.Width = 75;
            // 
            // lastRunOlvColumn
            // 
            this.lastRunOlvColumn.CellPadding = null;
            this.lastRunOlvColumn.Text = "Last Run Time";
            this.lastRunOlvColumn.Width = 130;
            // 
            // statusOlvColumn
            // 
            this.statusOlvColumn.CellPadding = null;
            this.statusOlvColumn.Text = "Status";
            this.statusOlvColumn.Width = 75;
            // 
            // detailsOlvColumn
            // 
            this.detailsOlvColumn.CellPadding = null;
            this.detailsOlvColumn.Text = "Details";
            this.detailsOlvColumn.Width = 150;
            // 
            // TaskListForm
            // 
            this.AcceptButton = this.editTaskButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.closeButton;
            this.ClientSize = new System.Drawing.Size(792, 374);
            this.Controls.Add(this.tasksObjectListView);
            this.Controls.Add(this.showAllButton);
            this.Controls.Add(this.refreshButton);
            this.Controls.Add(this.deleteTaskButton);
            this.Controls.Add(this.editTaskButton);
            this.Controls.Add(this.closeButton);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "TaskListForm";
            this.ShowIcon = false;
            this.Text = "Scheduled Tasks";
            this.Load += new System.EventHandler(this.TaskListForm_Load);
            this.tasksContextMenuStrip.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.tasksObjectListView)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Button deleteTaskButton;
        private System.Windows.Forms.Button editTaskButton;
        private System.Windows.Forms.Button closeButton;
        private System.Windows.Forms.Button refreshButton;
        private System.Windows.Forms.ContextMenuStrip tasksContextMenuStrip;
        private System.Windows.Forms.ToolStripMenuItem editTaskMenuItem;
        private System.Windows.Forms.ToolStripMenuItem copyTaskMenuItem;
        private System.Windows.Forms.ToolStripSeparator separatorMenuItem;
        private System.Windows.Forms.ToolStripMenuItem deleteTaskMenuItem;
        private System.Windows.Forms.Button showAllButton;
        private Brimelio.Controls.ObjectListView tasksObjectListView;
        private Brimelio.Controls.OLVColumn nameOlvColumn;
        private Brimelio.Controls.OLVColumn targetOlvColumn;
        private Brimelio.Controls.OLVColumn taskOlvColumn;
        private Brimelio.Controls.OLVColumn nextRunOlvColumn;
        private Brimelio.Controls.OLVColumn frequencyOlvColumn;
        private Brimelio.Controls.OLVColumn lastRunOlvColumn;
        private Brimelio.Controls.OLVColumn statusOlvColumn;
        private Brimelio.Controls.OLVColumn detailsOlvColumn;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem refreshMenuItem;
    }
}
