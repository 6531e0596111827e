namespace Brimelio.Manager.Console
{
    partial class BiosPackageDialog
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
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.cancelButton = new System.Windows.Forms.Button();
            this.applyBiosPackageButton = new System.Windows.Forms.Button();
            this.installBiosPackageButton = new System.Windows.Forms.Button();
            this.headerLabel = new System.Windows.Forms.Label();
            this.removeBiosPackageButton = new System.Windows.Forms.Button();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.selectedBiosPackageLabel = new System.Windows.Forms.Label();
            this.selectedBiosPackageTextBox = new System.Windows.Forms.TextBox();
            this.progressPanel = new System.Windows.Forms.Panel();
            this.bodyPanel = new System.Windows.Forms.Panel();
            this.workProgressBar = new System.Windows.Forms.ProgressBar();
            this.progStatusLabel = new System.Windows.Forms.Label();
            this.progCancelButton = new System.Windows.Forms.Button();
            this.bannerPanel = new System.Windows.Forms.Panel();
            this.logoPictureBox = new System.Windows.Forms.PictureBox();
            this.progTitleLabel = new System.Windows.Forms.Label();
            this.biosPackageObjectListView = new Brimelio.Controls.ObjectListView();
            this.olvBiosNameColumn = new Brimelio.Controls.OLVColumn();
            this.olvBiosModelColumn = new Brimelio.Controls.OLVColumn();
            this.olvBiosVersionColumn = new Brimelio.Controls.OLVColumn();
            this.olvBiosMd5Column = new Brimelio.Controls.OLVColumn();
            this.progressPanel.SuspendLayout();
            this.bodyPanel.SuspendLayout();
            this.bannerPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.logoPictureBox)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.biosPackageObjectListView)).BeginInit();
            this.SuspendLayout();
            // 
            // cancelButton
            // 
            this.cancelButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Location = new System.Drawing.Point(537, 411);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(75, 23);
            this.cancelButton.TabIndex = 1;
            this.cancelButton.Text = "&Cancel";
            this.cancelButton.UseVisualStyleBackColor = true;
            // 
            // applyBiosPackageButton
            // 
            this.applyBiosPackageButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.applyBiosPackageButton.Enabled = false;
            this.applyBiosPackageButton.Location = new System.Drawing.Point(456, 411);
            this.applyBiosPackageButton.Name = "applyBiosPackageButton";
            this.applyBiosPackageButton.Size = new System.Drawing.Size(75, 23);
            this.applyBiosPackageButton.TabIndex = 2;
            this.applyBiosPackageButton.Text = "&Apply";
            this.toolTip.SetToolTip(this.applyBiosPackageButton, "Apply the selected firmware update package to the device(s).");
            this.applyBiosPackageButton.UseVisualStyleBackColor = true;
            this.applyBiosPackageButton.Click += new System.EventHandler(this.okButton_Click);
            // 
            // installBiosPackageButton
            // 
            this.installBiosPackageButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.installBiosPackageButton.Location = new System.Drawing.Point(12, 411);
            this.installBiosPackageButton.Name = "installBiosPackageButton";
            this.installBiosPackageButton.Size = new System.Drawing.Size(75, 23);
            this.installBiosPackageButton.TabIndex = 3;
            this.installBiosPackageButton.Text = "&Install...";
            this.toolTip.SetToolTip(this.installBiosPackageButton, "Install a new firmware package or update an existing package.");
            this.installBiosPackageButton.UseVisualStyleBackColor = true;
            this.installBiosPackageButton.Click += new System.EventHandler(this.installButton_Click);
            // 
            // headerLabel
            // 
            this.headerLabel.AutoSize = true;
            this.headerLabel.Location = new System.Drawing.Point(13, 13);
            this.headerLabel.Name = "headerLabel";
            this.headerLabel.Size = new System.Drawing.Size(209, 13);
            this.headerLabel.TabIndex = 4;
            this.headerLabel.Text = "Select an installed BIOS package to apply.";
            // 
            // removeBiosPackageButton
            // 
            this.removeBiosPackageButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.removeBiosPackageButton.Location = new System.Drawing.Point(93, 411);
            this.removeBiosPackageButton.Name = "removeBiosPackageButton";
            this.removeBiosPackageButton.Size = new System.Drawing.Size(75, 23);
            this.removeBiosPackageButton.TabIndex = 5;
            this.removeBiosPackageButton.Text = "&Remove";
            this.toolTip.SetToolTip(this.removeBiosPackageButton, "Remove an existing firmware package.");
            this.removeBiosPackageButton.UseVisualStyleBackColor = true;
            this.removeBiosPackageButton.Click += new System.EventHandler(this.removeButton_Click);
            // 
            // selectedBiosPackageLabel
            // 
            this.selectedBiosPackageLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.selectedBiosPackageLabel.AutoSize = true;
            this.selectedBiosPackageLabel.Location = new System.Drawing.Point(385, 351);
            this.selectedBiosPackageLabel.Name = "selectedBiosPackageLabel";
            this.selectedBiosPackageLabel.Size = new System.Drawing.Size(80, 13);
            this.selectedBiosPackageLabel.TabIndex = 15;
            this.selectedBiosPackageLabel.Text = "Selected BIOS:";
            // 
            // selectedBiosPackageTextBox
            // 
            this.selectedBiosPackageTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.selectedBiosPackageTextBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.selectedBiosPackageTextBox.HideSelection = false;
            this.selectedBiosPackageTextBox.Location = new System.Drawing.Point(388, 367);
            this.selectedBiosPackageTextBox.Name = "selectedBiosPackageTextBox";
            this.selectedBiosPackageTextBox.ReadOnly = true;
            this.selectedBiosPackageTextBox.Size = new System.Drawing.Size(218, 20);
            this.selectedBiosPackageTextBox.TabIndex = 16;
            // 
            // progressPanel
            // 
            this.progressPanel.Controls.Add(this.bodyPanel);
            this.progressPanel.Controls.Add(this.bannerPanel);
            this.progressPanel.Location = new System.Drawing.Point(66, 107);
            this.progressPanel.Name = "progressPanel";
            this.progressPanel.Size = new System.Drawing.Size(492, 233);
            this.progressPanel.TabIndex = 27;
            this.progressPanel.Visible = false;
            // 
            // bodyPanel
            // 
            this.bodyPanel.BackColor = System.Drawing.Color.FromArgb(90, 90, 90);
            this.bodyPanel.Controls.Add(this.workProgressBar);
            this.bodyPanel.Controls.Add(this.progStatusLabel);
            this.bodyPanel.Controls.Add(this.progCancelButton);
            this.bodyPanel.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.bodyPanel.Location = new System.Drawing.Point(0, 60);
            this.bodyPanel.Name = "bodyPanel";
            this.bodyPanel.Size = new System.Drawing.Size(492, 173);
            this.bodyPanel.TabIndex = 1;
            // 
            // workProgressBar
            // 
            this.workProgressBar.Location = new System.Drawing.Point(31, 58);
            this.workProgressBar.MarqueeAnimationSpeed = 25;
            this.workProgressBar.Name = "workProgressBar";
            this.workProgressBar.Size = new System.Drawing.Size(430, 30);
            this.workProgressBar.Step = 1;
            this.workProgressBar.Style = System.Windows.Forms.ProgressBarStyle.Marquee;
            this.workProgressBar.TabIndex = 4;
            // 
            // progStatusLabel
            // 
            this.progStatusLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.progStatusLabel.AutoEllipsis = true;
            this.progStatusLabel.AutoSize = true;
            this.progStatusLabel.Font = new System.Drawing.Font("Segoe UI Semibold", 12F, System.Drawing.FontStyle.Bold);
            this.progStatusLabel.ForeColor = System.Drawing.Color.FromArgb(242, 242, 242);
            this.progStatusLabel.Location = new System.Drawing.Point(31, 30);
            this.progStatusLabel.Name = "progStatusLabel";
            this.progStatusLabel.Size = new System.Drawing.Size(100, 21);
            this.progStatusLabel.TabIndex = 3;
            this.progStatusLabel.Text = "Status text...";
            // 
            // progCancelButton
            // 
            this.progCancelButton.BackColor = System.Drawing.Color.FromArgb(221, 221, 221);
            this.progCancelButton.Enabled = false;
            this.progCancelButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.progCancelButton.Font = new System.Drawing.Font("Segoe UI Semibold", 12F, System.Drawing.FontStyle.Bold);
            this.progCancelButton.ForeColor = System.Drawing.Color.FromArgb(85, 85, 85);
            this.progCancelButton.Location = new System.Drawing.Point(205, 110);
            this.progCancelButton.Name = "progCancelButton";
            this.progCancelButton.Size = new System.Drawing.Size(85, 32);
            this.progCancelButton.TabIndex = 5;
            this.progCancelButton.Text = "&Cancel";
            this.progCancelButton.UseVisualStyleBackColor = false;
            this.progCancelButton.Visible = false;
            // 
            // bannerPanel
            // 
            this.bannerPanel.BackColor = System.Drawing.Color.FromArgb(34, 34, 34);
            this.bannerPanel.Controls.Add(this.logoPictureBox);
            this.bannerPanel.Controls.Add(this.progTitleLabel);
            this.bannerPanel.Dock = System.Windows.Forms.DockStyle.Top;
            this.bannerPanel.Location = new System.Drawing.Point(0, 0);
            this.bannerPanel.Name = "bannerPanel";
            this.bannerPanel.Size = new System.Drawing.Size(492, 60);
            this.bannerPanel.TabIndex = 0;
            // 
            // logoPictureBox
            // 
            this.logoPictureBox.BackColor = System.Drawing.Color.FromArgb(34, 34, 34);
            this.logoPictureBox.Image = global::Brimelio.Manager.Console.Properties.Resources.small_logo_white_letters_transparent;
            this.logoPictureBox.Location = new System.Drawing.Point(7, 0);
            this.logoPictureBox.Name = "logoPictureBox";
            this.logoPictureBox.Size = new System.Drawing.Size(80, 60);
            this.logoPictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.logoPictureBox.TabIndex = 14;
            this.logoPictureBox.TabStop = false;
            this.logoPictureBox.UseWaitCursor = true;
            // 
            // progTitleLabel
            // 
            this.progTitleLabel.BackColor = System.Drawing.Color.Transparent;
            this.progTitleLabel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.progTitleLabel.Font = new System.Drawing.Font("Segoe UI Semibold", 16F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.progTitleLabel.ForeColor = System.Drawing.Color.FromArgb(242, 242, 242);
            this.progTitleLabel.Location = new System.Drawing.Point(0, 0);
            this.progTitleLabel.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.progTitleLabel.Name = "progTitleLabel";
            this.progTitleLabel.Size = new System.Drawing.Size(492, 60);
            this.progTitleLabel.TabIndex = 13;
            this.progTitleLabel.Text = "Fleet Console";
            this.progTitleLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.progTitleLabel.UseWaitCursor = true;
            // 
            // biosPackageObjectListView
            // 
            this.biosPackageObjectListView.AllColumns.Add(this.olvBiosNameColumn);
            this.biosPackageObjectListView.AllColumns.Add(this.olvBiosModelColumn);
            this.biosPackageObjectListView.AllColumns.Add(this.olvBiosVersionColumn);
            this.biosPackageObjectListView.AllColumns.Add(this.olvBiosMd5Column);
            this.biosPackageObjectListView.AlternateRowBackColor = System.Drawing.Color.Silver;
            this.biosPackageObjectListView.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left)));
            this.biosPackageObjectListView.BackColor = System.Drawing.Color.Gainsboro;
            this.biosPackageObjectListView.CellEditUseWholeCell = false;
            this.biosPackageObjectListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.olvBiosNameColumn,
            this.olvBiosModelColumn,
            this.olvBiosVersionColumn,
            this.olvBiosMd5Column});
            this.biosPackageObjectListView.Cursor = System.Windows.Forms.Cursors.Default;
            this.biosPackageObjectListView.FullRowSelect = true;
            this.biosPackageObjectListView.HideSelection = false;
            this.biosPackageObjectListView.Location = new System.Drawing.Point(13, 29);
            this.biosPackageObjectListView.Margin = new System.Windows.Forms.Padding(3, 3, 3, 6);
            this.biosPackageObjectListView.Name = "biosPackageObjectListView";
            this.biosPackageObjectListView.Size = new System.Drawing.Size(599, 320);
            this.biosPackageObjectListView.TabIndex = 9;
            this.biosPackageObjectListView.UseAlternatingBackColors = true;
            this.biosPackageObjectListView.UseCompatibleStateImageBehavior = false;
            this.biosPackageObjectListView.View = System.Windows.Forms.View.Details;
            this.biosPackageObjectListView.SelectedIndexChanged += new System.EventHandler(this.fbiosPackageObjectListView_SelectedIndexChanged);
            this.biosPackageObjectListView.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.biosPackageObjectListView_MouseDoubleClick);
            // 
            // olvBiosNameColumn
            // 
            this.olvBiosNameColumn.AspectName = "Name";
            this.olvBiosNameColumn.Groupable = false;
            this.olvBiosNameColumn.Text = "BIOS Name";
            this.olvBiosNameColumn.Width = 120;
            // 
            // olvBiosModelColumn
            // 
            this.olvBiosModelColumn.AspectName = "ModelString";
            this.olvBiosModelColumn.Text = "Model";
            this.olvBiosModelColumn.Width = 120;
            // 
            // olvBiosVersionColumn
            // 
            this.olvBiosVersionColumn.AspectName = "VersionString";
            this.olvBiosVersionColumn.Groupable = false;
            this.olvBiosVersionColumn.Text = "Version";
            this.olvBiosVersionColumn.Width = 140;
            // 
            // olvBiosMd5Column
            // 
            this.olvBiosMd5Column.AspectName = "Md5Checksum";
            this.olvBiosMd5Column.FillsFreeSpace = true;
            this.olvBiosMd5Column.Groupable = false;
            this.olvBiosMd5Column.Text = "Checksum";
            this.olvBiosMd5Column.Width = 260;
            // 
            // BiosPackageDialog
            // 
            this.AcceptButton = this.applyBiosPackageButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.cancelButton;
            this.ClientSize = new System.Drawing.Size(624, 446);
            this.Controls.Add(this.progressPanel);
            this.Controls.Add(this.selectedBiosPackageTextBox);
            this.Controls.Add(this.selectedBiosPackageLabel);
            this.Controls.Add(this.removeBiosPackageButton);
            this.Controls.Add(this.headerLabel);
            this.Controls.Add(this.installBiosPackageButton);
            this.Controls.Add(this.applyBiosPackageButton);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.biosPackageObjectListView);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "BiosPackageDialog";
            this.Text = "Client BIOS Packages";
            this.Load += new System.EventHandler(this.BiosPackageDialog_Load);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.BiosPackageDialog_KeyDown);
            this.progressPanel.ResumeLayout(false);
            this.bodyPanel.ResumeLayout(false);
            this.bodyPanel.PerformLayout();
            this.bannerPanel.ResumeLayout(false);
            this.bannerPanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.logoPictureBox)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.biosPackageObjectListView)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.Button cancelButton;
        private System.Windows.Forms.Button applyBiosPackageButton;
        private System.Windows.Forms.Button installBiosPackageButton;
        private System.Windows.Forms.Label headerLabel;
        private System.Windows.Forms.Button removeBiosPackageButton;
        private System.Windows.Forms.ToolTip toolTip;
        private Brimelio.Controls.ObjectListView biosPackageObjectListView;
        private Brimelio.Controls.OLVColumn olvBiosNameColumn;
        private System.Windows.Forms.Label selectedBiosPackageLabel;
        private System.Windows.Forms.TextBox selectedBiosPackageTextBox;
        private System.Windows.Forms.Panel progressPanel;
        private System.Windows.Forms.Panel bodyPanel;
        private System.Windows.Forms.Panel bannerPanel;
        private System.Windows.Forms.Label progTitleLabel;
        private System.Windows.Forms.PictureBox logoPictureBox;
        private System.Windows.Forms.ProgressBar workProgressBar;
        private System.Windows.Forms.Label progStatusLabel;
        private System.Windows.Forms.Button progCancelButton;
        private Brimelio.Controls.OLVColumn olvBiosModelColumn;
        private Brimelio.Controls.OLVColumn olvBiosMd5Column;
        private Brimelio.Controls.OLVColumn olvBiosVersionColumn;
    }
}
