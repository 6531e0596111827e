namespace Brimelio.Manager.Plugins.Linux_v9_Plugin.NetworkConfig
{
	partial class ObderenNetworkForm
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ObderenNetworkForm));
			this.cancelButton = new System.Windows.Forms.Button();
			this.okButton = new System.Windows.Forms.Button();
			this.headerPanel = new System.Windows.Forms.Panel();
			this.label7 = new System.Windows.Forms.Label();
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.smallNetImageList = new System.Windows.Forms.ImageList(this.components);
			this.dividerPanel = new Brimelio.Controls.DividerPanel();
			this.defaultButton = new System.Windows.Forms.Button();
			this.connObjectListView = new Brimelio.Controls.ObjectListView();
			this.iconColumn = new Brimelio.Controls.OLVColumn();
			this.nameColumn = new Brimelio.Controls.OLVColumn();
			this.deleteButton = new System.Windows.Forms.Button();
			this.editButton = new System.Windows.Forms.Button();
			this.addButton = new System.Windows.Forms.Button();
			this.headerPanel.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
			this.dividerPanel.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.connObjectListView)).BeginInit();
			this.SuspendLayout();
			// 
			// cancelButton
			// 
			this.cancelButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancelButton.Location = new System.Drawing.Point(292, 327);
			this.cancelButton.Margin = new System.Windows.Forms.Padding(3, 0, 3, 6);
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.Size = new System.Drawing.Size(80, 23);
			this.cancelButton.TabIndex = 3;
			this.cancelButton.Text = "&Cancel";
			this.cancelButton.UseVisualStyleBackColor = true;
			// 
			// okButton
			// 
			this.okButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.okButton.Location = new System.Drawing.Point(206, 327);
			this.okButton.Margin = new System.Windows.Forms.Padding(3, 0, 3, 6);
			this.okButton.Name = "okButton";
			this.okButton.Size = new System.Drawing.Size(80, 23);
			this.okButton.TabIndex = 2;
			this.okButton.Text = "&OK";
			this.okButton.UseVisualStyleBackColor = true;
			this.okButton.Click += new System.EventHandler(this.okButton_Click);
			// 
			// headerPanel
			// 
			this.headerPanel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.headerPanel.Controls.Add(this.label7);
			this.headerPanel.Controls.Add(this.pictureBox1);
			this.headerPanel.Location = new System.Drawing.Point(0, 0);
			this.headerPanel.Margin = new System.Windows.Forms.Padding(3, 3, 3, 0);
			this.headerPanel.Name = "headerPanel";
			this.headerPanel.Size = new System.Drawing.Size(384, 65);
			this.headerPanel.TabIndex = 0;
			// 
			// label7
			// 
			this.label7.AutoSize = true;
			this.label7.Font = new System.Drawing.Font("Microsoft Sans Serif", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.label7.ForeColor = System.Drawing.Color.DarkBlue;
			this.label7.Location = new System.Drawing.Point(64, 23);
			this.label7.Name = "label7";
			this.label7.Size = new System.Drawing.Size(224, 18);
			this.label7.TabIndex = 0;
			this.label7.Text = "Change network adapter settings";
			// 
			// pictureBox1
			// 
			this.pictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox1.Image")));
			this.pictureBox1.Location = new System.Drawing.Point(19, 16);
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.Size = new System.Drawing.Size(32, 32);
			this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.pictureBox1.TabIndex = 0;
			this.pictureBox1.TabStop = false;
			// 
			// smallNetImageList
			// 
			this.smallNetImageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("smallNetImageList.ImageStream")));
			this.smallNetImageList.TransparentColor = System.Drawing.Color.Transparent;
			this.smallNetImageList.Images.SetKeyName(0, "plug_lan.png");
			this.smallNetImageList.Images.SetKeyName(1, "plug_lan_ok.png");
			this.smallNetImageList.Images.SetKeyName(2, "antenna.png");
			this.smallNetImageList.Images.SetKeyName(3, "antenna_ok.png");
			// 
			// dividerPanel
			// 
			this.dividerPanel.Controls.Add(this.defaultButton);
			this.dividerPanel.Controls.Add(this.connObjectListView);
			this.dividerPanel.Controls.Add(this.deleteButton);
			this.dividerPanel.Controls.Add(this.editButton);
			this.dividerPanel.Controls.Add(this.addButton);
			this.dividerPanel.Location = new System.Drawing.Point(0, 65);
			this.dividerPanel.Margin = new System.Windows.Forms.Padding(3, 0, 3, 3);
			this.dividerPanel.Name = "dividerPanel";
			this.dividerPanel.Size = new System.Drawing.Size(384, 256);
			this.dividerPanel.TabIndex = 1;
			// 
			// defaultButton
			// 
			this.defaultButton.Anchor = System.Windows.Forms.AnchorStyles.Right;
			this.defaultButton.Enabled = false;
			this.defaultButton.Location = new System.Drawing.Point(292, 95);
			this.defaultButton.Name = "defaultButton";
			this.defaultButton.Size = new System.Drawing.Size(80, 23);
			this.defaultButton.TabIndex = 9;
			this.defaultButton.Text = "Set as de&fault";
			this.defaultButton.UseVisualStyleBackColor = true;
			this.defaultButton.Click += new System.EventHandler(this.defaultButton_Click);
			// 
			// connObjectListView
			// 
			this.connObjectListView.AllColumns.Add(this.iconColumn);
			this.connObjectListView.AllColumns.Add(this.nameColumn);
			this.connObjectListView.AlternateRowBackColor = System.Drawing.SystemColors.ControlLight;
			this.connObjectListView.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.connObjectListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.iconColumn,
            this.nameColumn});
			this.connObjectListView.Cursor = System.Windows.Forms.Cursors.Default;
			this.connObjectListView.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.connObjectListView.FullRowSelect = true;
			this.connObjectListView.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
			this.connObjectListView.HideSelection = false;
			this.connObjectListView.Location = new System.Drawing.Point(8, 8);
			this.connObjectListView.Margin = new System.Windows.Forms.Padding(8);
			this.connObjectListView.Name = "connObjectListView";
			this.connObjectListView.RowHeight = 28;
			this.connObjectListView.ShowGroups = false;
			this.connObjectListView.Size = new System.Drawing.Size(273, 240);
			this.connObjectListView.SmallImageList = this.smallNetImageList;
			this.connObjectListView.TabIndex = 8;
			this.connObjectListView.UseCompatibleStateImageBehavior = false;
			this.connObjectListView.UseHotItem = true;
			this.connObjectListView.View = System.Windows.Forms.View.Details;
			this.connObjectListView.SelectedIndexChanged += new System.EventHandler(this.connObjectListView_SelectedIndexChanged);
			this.connObjectListView.DoubleClick += new System.EventHandler(this.connObjectListView_DoubleClick);
			// 
			// iconColumn
			// 
			this.iconColumn.CellPadding = null;
			this.iconColumn.ImageAspectName = "ImageIndex";
			this.iconColumn.MaximumWidth = 28;
			this.iconColumn.MinimumWidth = 28;
			this.iconColumn.Width = 28;
			// 
			// nameColumn
			// 
			this.nameColumn.AspectName = "DisplayName";
			this.nameColumn.CellPadding = null;
			this.nameColumn.FillsFreeSpace = true;
			this.nameColumn.ImageAspectName = "";
			this.nameColumn.Text = "Connection";
			// 
			// deleteButton
			// 
			this.deleteButton.Anchor = System.Windows.Forms.AnchorStyles.Right;
			this.deleteButton.Enabled = false;
			this.deleteButton.Location = new System.Drawing.Point(292, 66);
			this.deleteButton.Name = "deleteButton";
			this.deleteButton.Size = new System.Drawing.Size(80, 23);
			this.deleteButton.TabIndex = 7;
			this.deleteButton.Text = "&Delete";
			this.deleteButton.UseVisualStyleBackColor = true;
			this.deleteButton.Click += new System.EventHandler(this.deleteButton_Click);
			// 
			// editButton
			// 
			this.editButton.Anchor = System.Windows.Forms.AnchorStyles.Right;
			this.editButton.Enabled = false;
			this.editButton.Location = new System.Drawing.Point(292, 37);
			this.editButton.Name = "editButton";
			this.editButton.Size = new System.Drawing.Size(80, 23);
			this.editButton.TabIndex = 6;
			this.editButton.Text = "&Edit";
			this.editButton.UseVisualStyleBackColor = true;
			this.editButton.Click += new System.EventHandler(this.editButton_Click);
			// 
			// addButton
			// 
			this.addButton.Anchor = System.Windows.Forms.AnchorStyles.Right;
			this.addButton.Location = new System.Drawing.Point(292, 8);
			this.addButton.Name = "addButton";
			this.addButton.Size = new System.Drawing.Size(80, 23);
			this.addButton.TabIndex = 5;
			this.addButton.Text = "&Add";
			this.addButton.UseVisualStyleBackColor = true;
			this.addButton.Click += new System.EventHandler(this.addButton_Click);
			// 
			// ObderenNetworkForm
			// 
			this.AcceptButton = this.okButton;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.cancelButton;
			this.ClientSize = new System.Drawing.Size(384, 362);
			this.Controls.Add(this.headerPanel);
			this.Controls.Add(this.dividerPanel);
			this.Controls.Add(this.okButton);
			this.Controls.Add(this.cancelButton);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ObderenNetworkForm";
			this.Text = "Network Configuration";
			this.Load += new System.EventHandler(this.ObderenNetworkForm_Load);
			this.headerPanel.ResumeLayout(false);
			this.headerPanel.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
			this.dividerPanel.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.connObjectListView)).EndInit();
			this.ResumeLayout(false);

		}

		#endregion

		private System.Windows.Forms.Button cancelButton;
		private System.Windows.Forms.Button okButton;
		private Brimelio.Controls.DividerPanel dividerPanel;
		private System.Windows.Forms.Panel headerPanel;
		private System.Windows.Forms.PictureBox pictureBox1;
		private System.Windows.Forms.Label label7;
		private System.Windows.Forms.ImageList smallNetImageList;
		private System.Windows.Forms.Button deleteButton;
		private System.Windows.Forms.Button editButton;
		private System.Windows.Forms.Button addButton;
		private Brimelio.Controls.ObjectListView connObjectListView;
		private Brimelio.Controls.OLVColumn nameColumn;
		private Brimelio.Controls.OLVColumn iconColumn;
		private System.Windows.Forms.Button defaultButton;
	}
}
