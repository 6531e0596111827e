namespace Brimelio.Manager.Console.XtaUpdate
{
    /// <summary>
    /// Form to select installer package configuration.
    /// </summary>
    public partial class XtaPackagesForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;

        private System.Windows.Forms.Button cancelButton;
        private System.Windows.Forms.ToolTip toolTip;
        private System.Windows.Forms.TextBox commentLabel;
        private System.Windows.Forms.Button addButton;
        private System.Windows.Forms.Button deleteButton;
        private System.Windows.Forms.OpenFileDialog addFileDialog;
        private Controls.ObjectListView xtcPkgObjectListView;
        private Controls.OLVColumn nameOlvColumn;
        private Controls.OLVColumn versionOlvColumn;
        private System.Windows.Forms.Button okButton;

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

        #region - - - - - - Windows Form Designer generated code - - - - - -

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(XtaPackagesForm));
            this.cancelButton = new System.Windows.Forms.Button();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.commentLabel = new System.Windows.Forms.TextBox();
            this.addButton = new System.Windows.Forms.Button();
            this.deleteButton = new System.Windows.Forms.Button();
            this.addFileDialog = new System.Windows.Forms.OpenFileDialog();
            this.okButton = new System.Windows.Forms.Button();
            this.xtcPkgObjectListView = new Brimelio.Controls.ObjectListView();
            this.nameOlvColumn = new Brimelio.Controls.OLVColumn();
            this.versionOlvColumn = new Brimelio.Controls.OLVColumn();
            ((System.ComponentModel.ISupportInitialize)(this.xtcPkgObjectListView)).BeginInit();
            this.SuspendLayout();
            // 
            // cancelButton
            // 
            this.cancelButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Location = new System.Drawing.Point(240, 239);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(75, 23);
            this.cancelButton.TabIndex = 11;
            this.cancelButton.Text = "E&xit";
            this.cancelButton.UseVisualStyleBackColor = true;
            // 
            // commentLabel
            // 
            this.commentLabel.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.commentLabel.Location = new System.Drawing.Point(12, 12);
            this.commentLabel.Multiline = true;
            this.commentLabel.Name = "commentLabel";
            this.commentLabel.ReadOnly = true;
            this.commentLabel.Size = new System.Drawing.Size(303, 13);
            this.commentLabel.TabIndex = 6;
            this.commentLabel.TabStop = false;
            this.commentLabel.Text = "Manage XTC Agent installer packages within the repository.";
            // 
            // addButton
            // 
            this.addButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.addButton.Location = new System.Drawing.Point(12, 239);
            this.addButton.Name = "addButton";
            this.addButton.Size = new System.Drawing.Size(75, 23);
            this.addButton.TabIndex = 13;
            this.addButton.Text = "&Add";
            this.addButton.UseVisualStyleBackColor = true;
            this.addButton.Click += new System.EventHandler(this.addButton_Click);
            // 
            // deleteButton
            // 
            this.deleteButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.deleteButton.Location = new System.Drawing.Point(93, 239);
            this.deleteButton.Name = "deleteButton";
            this.deleteButton.Size = new System.Drawing.Size(75, 23);
            this.deleteButton.TabIndex = 14;
            this.deleteButton.Text = "&Delete";
            this.deleteButton.UseVisualStyleBackColor = true;
            this.deleteButton.Click += new System.EventHandler(this.deleteButton_Click);
            // 
            // addFileDialog
            // 
            this.addFileDialog.Filter = "XTC Agent Installer (*.exe)|*.exe|All Files (*.*)|*.*";
            this.addFileDialog.Multiselect = true;
            this.addFileDialog.Title = "Select XTC Agent Installer Package(s) To Add";
            // 
            // okButton
            // 
            this.okButton.Location = new System.Drawing.Point(159, 239);
            this.okButton.Name = "okButton";
            this.okButton.Size = new System.Drawing.Size(75, 23);
            this.okButton.TabIndex = 15;
            this.okButton.Text = "&OK";
            this.okButton.UseVisualStyleBackColor = true;
            this.okButton.Visible = false;
            this.okButton.Click += new System.EventHandler(this.okButton_Click);
            // 
            // xtcPkgObjectListView
            // 
            this.xtcPkgObjectListView.AllColumns.Add(this.nameOlvColumn);
            this.xtcPkgObjectListView.AllColumns.Add(this.versionOlvColumn);
            this.xtcPkgObjectListView.AlternateRowBackColor = System.Drawing.Color.LightGray;
            this.xtcPkgObjectListView.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.xtcPkgObjectListView.CellEditUseWholeCell = false;
            this.xtcPkgObjectListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.nameOlvColumn,
            this.versionOlvColumn});
            this.xtcPkgObjectListView.Cursor = System.Windows.Forms.Cursors.Default;
            this.xtcPkgObjectListView.FullRowSelect = true;
            this.xtcPkgObjectListView.HideSelection = false;
            this.xtcPkgObjectListView.Location = new System.Drawing.Point(12, 31);
            this.xtcPkgObjectListView.Name = "xtcPkgObjectListView";
            this.xtcPkgObjectListView.ShowGroups = false;
            this.xtcPkgObjectListView.Size = new System.Drawing.Size(303, 202);
            this.xtcPkgObjectListView.Sorting = System.Windows.Forms.SortOrder.Ascending;
            this.xtcPkgObjectListView.TabIndex = 16;
            this.xtcPkgObjectListView.UseAlternatingBackColors = true;
            this.xtcPkgObjectListView.UseCompatibleStateImageBehavior = false;
            this.xtcPkgObjectListView.View = System.Windows.Forms.View.Details;
            // 
            // nameOlvColumn
            // 
            this.nameOlvColumn.AspectName = "FileName";
            this.nameOlvColumn.FillsFreeSpace = true;
            this.nameOlvColumn.Text = "Package Name";
            this.nameOlvColumn.Width = 200;
            // 
            // versionOlvColumn
            // 
            this.versionOlvColumn.AspectName = "Version";
            this.versionOlvColumn.Text = "Version";
            this.versionOlvColumn.Width = 80;
            // 
            // XtaPackagesForm
            // 
            this.AcceptButton = this.okButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.cancelButton;
            this.ClientSize = new System.Drawing.Size(327, 274);
            this.Controls.Add(this.xtcPkgObjectListView);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.deleteButton);
            this.Controls.Add(this.addButton);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.commentLabel);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(335, 300);
            this.Name = "XtaPackagesForm";
            this.ShowIcon = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "XTC Agent Packages";
            this.Load += new System.EventHandler(this.XtaPackagesForm_Load);
            ((System.ComponentModel.ISupportInitialize)(this.xtcPkgObjectListView)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion - - - - - - Windows Form Designer generated code - - - - - -
    }
}
