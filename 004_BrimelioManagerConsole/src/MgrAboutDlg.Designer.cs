using System.Windows.Forms;

namespace Brimelio.Manager.Console
{
    partial class MgrAboutDlg
    {
        private System.ComponentModel.IContainer components = null;
        private PictureBox logoPictureBox;
        private TextBox textBox1;
        private TextBox versionTextBox;
        private TextBox textBox3;
        private Button okButton;
        private ListView modulesListView;
        private ColumnHeader name;
        private ColumnHeader version;
        private ContextMenuStrip modulesContextMenu;
        private ToolStripMenuItem copyToolStripMenuItem;
        private TextBox x64TextBox;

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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MgrAboutDlg));
            this.logoPictureBox = new PictureBox();
            this.textBox1 = new TextBox();
            this.versionTextBox = new TextBox();
            this.textBox3 = new TextBox();
            this.okButton = new Button();
            this.modulesListView = new ListView();
            this.name = new ColumnHeader();
            this.version = new ColumnHeader();
            this.modulesContextMenu = new ContextMenuStrip();
            this.copyToolStripMenuItem = new ToolStripMenuItem();
            this.x64TextBox = new TextBox();
            ((System.ComponentModel.ISupportInitialize)(this.logoPictureBox)).BeginInit();
            this.modulesContextMenu.SuspendLayout();
            this.SuspendLayout();
            // 
            // logoPictureBox
            // 
            this.logoPictureBox.BackColor = System.Drawing.Color.White;
            this.logoPictureBox.BorderStyle = BorderStyle.FixedSingle;
            this.logoPictureBox.Image = Properties.Resources._telvenia_side_8bit;
            this.logoPictureBox.Location = new System.Drawing.Point(14, 14);
            this.logoPictureBox.Margin = new Padding(5);
            this.logoPictureBox.Name = "logoPictureBox";
            this.logoPictureBox.Size = new System.Drawing.Size(165, 120);
            this.logoPictureBox.TabIndex = 0;
            this.logoPictureBox.TabStop = false;
            // 
            // textBox1
            // 
            this.textBox1.BackColor = System.Drawing.SystemColors.ControlLight;
            this.textBox1.BorderStyle = BorderStyle.None;
            this.textBox1.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.textBox1.Location = new System.Drawing.Point(14, 145);
            this.textBox1.Margin = new Padding(5);
            this.textBox1.Name = "textBox1";
            this.textBox1.ReadOnly = true;
            this.textBox1.Size = new System.Drawing.Size(173, 15);
            this.textBox1.TabIndex = 1;
            this.textBox1.TabStop = false;
            this.textBox1.Text = "telveNia Manager Console";
            // 
            // versionTextBox
            // 
            this.versionTextBox.BackColor = System.Drawing.SystemColors.ControlLight;
            this.versionTextBox.BorderStyle = BorderStyle.None;
            this.versionTextBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.versionTextBox.Location = new System.Drawing.Point(77, 170);
            this.versionTextBox.Margin = new Padding(0, 5, 5, 5);
            this.versionTextBox.Name = "versionTextBox";
            this.versionTextBox.ReadOnly = true;
            this.versionTextBox.Size = new System.Drawing.Size(110, 15);
            this.versionTextBox.TabIndex = 3;
            this.versionTextBox.TabStop = false;
            this.versionTextBox.Text = "2.x.x.x";
            // 
            // textBox3
            // 
            this.textBox3.BackColor = System.Drawing.SystemColors.ControlLight;
            this.textBox3.BorderStyle = BorderStyle.None;
            this.textBox3.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.textBox3.Location = new System.Drawing.Point(14, 170);
            this.textBox3.Margin = new Padding(0, 5, 1, 5);
            this.textBox3.Name = "textBox3";
            this.textBox3.ReadOnly = true;
            this.textBox3.Size = new System.Drawing.Size(62, 15);
            this.textBox3.TabIndex = 2;
            this.textBox3.TabStop = false;
            this.textBox3.Text = "Version:";
            // 
            // okButton
            // 
            this.okButton.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Right)));
            this.okButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.okButton.Location = new System.Drawing.Point(342, 231);
            this.okButton.Name = "okButton";
            this.okButton.Size = new System.Drawing.Size(75, 23);
            this.okButton.TabIndex = 0;
            this.okButton.Text = "&OK";
            this.okButton.UseVisualStyleBackColor = true;
            this.okButton.Click += new System.EventHandler(this.okButton_Click);
            // 
            // modulesListView
            // 
            this.modulesListView.Anchor = ((AnchorStyles)((((AnchorStyles.Top | AnchorStyles.Bottom)
            | AnchorStyles.Left)
            | AnchorStyles.Right)));
            this.modulesListView.Columns.AddRange(new ColumnHeader[] {
            this.name,
            this.version});
            this.modulesListView.ContextMenuStrip = this.modulesContextMenu;
            this.modulesListView.FullRowSelect = true;
            this.modulesListView.HideSelection = false;
            this.modulesListView.Location = new System.Drawing.Point(196, 14);
            this.modulesListView.Name = "modulesListView";
            this.modulesListView.Size = new System.Drawing.Size(221, 211);
            this.modulesListView.TabIndex = 4;
            this.modulesListView.TabStop = false;
            this.modulesListView.UseCompatibleStateImageBehavior = false;
            this.modulesListView.View = View.Details;
            this.modulesListView.KeyUp += new KeyEventHandler(this.modulesListView_KeyUp);
            // 
            // name
            // 
            this.name.Text = "Module Name";
            this.name.Width = 120;
            // 
            // version
            // 
            this.version.Text = "Version";
            this.version.Width = 80;
            // 
            // modulesContextMenu
            // 
            this.modulesContextMenu.Items.AddRange(new ToolStripItem[] {
            this.copyToolStripMenuItem});
            this.modulesContextMenu.Name = "cmsModules";
            this.modulesContextMenu.Size = new System.Drawing.Size(103, 26);
            this.modulesContextMenu.Opening += new System.ComponentModel.CancelEventHandler(this.modulesContextMenu_Opening);
            // 
            // copyToolStripMenuItem
            // 
            this.copyToolStripMenuItem.Name = "copyToolStripMenuItem";
            this.copyToolStripMenuItem.Size = new System.Drawing.Size(102, 22);
            this.copyToolStripMenuItem.Text = "Copy";
            this.copyToolStripMenuItem.Click += new System.EventHandler(this.copyToolStripMenuItem_Click);
            // 
            // x64TextBox
            // 
            this.x64TextBox.BackColor = System.Drawing.SystemColors.ControlLight;
            this.x64TextBox.BorderStyle = BorderStyle.None;
            this.x64TextBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.x64TextBox.Location = new System.Drawing.Point(14, 195);
            this.x64TextBox.Margin = new Padding(0, 5, 5, 5);
            this.x64TextBox.Name = "x64TextBox";
            this.x64TextBox.ReadOnly = true;
            this.x64TextBox.Size = new System.Drawing.Size(62, 15);
            this.x64TextBox.TabIndex = 5;
            this.x64TextBox.TabStop = false;
            this.x64TextBox.Text = "64-bit";
            this.x64TextBox.Visible = false;
            // 
            // MgrAboutDlg
            // 
            this.AcceptButton = this.okButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.ControlLight;
            this.CancelButton = this.okButton;
            this.ClientSize = new System.Drawing.Size(432, 266);
            this.Controls.Add(this.x64TextBox);
            this.Controls.Add(this.modulesListView);
            this.Controls.Add(this.textBox3);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.versionTextBox);
            this.Controls.Add(this.textBox1);
            this.Controls.Add(this.logoPictureBox);
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "MgrAboutDlg";
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "telveNia Manager Console";
            this.Load += new System.EventHandler(this.MgrAboutDlg_Load);
            ((System.ComponentModel.ISupportInitialize)(this.logoPictureBox)).EndInit();
            this.modulesContextMenu.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
