namespace Brimelio.Manager.Plugins.Linux_v10_Plugin.KeyboardConfig
{
    partial class ObderenKeyboardForm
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ObderenKeyboardForm));
            this.modelComboBox = new System.Windows.Forms.ComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this.okButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            this.layoutTextBox = new System.Windows.Forms.TextBox();
            this.layoutTreeListView = new Brimelio.Controls.TreeListView();
            this.layoutNameOlvColumn = new Brimelio.Controls.OLVColumn();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.layoutTreeListView)).BeginInit();
            this.SuspendLayout();
            // 
            // modelComboBox
            // 
            this.modelComboBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.modelComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.modelComboBox.FormattingEnabled = true;
            this.modelComboBox.Location = new System.Drawing.Point(18, 37);
            this.modelComboBox.Name = "modelComboBox";
            this.modelComboBox.Size = new System.Drawing.Size(337, 21);
            this.modelComboBox.TabIndex = 0;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(15, 21);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(87, 13);
            this.label1.TabIndex = 3;
            this.label1.Text = "Keyboard Model:";
            // 
            // okButton
            // 
            this.okButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.okButton.Location = new System.Drawing.Point(206, 337);
            this.okButton.Name = "okButton";
            this.okButton.Size = new System.Drawing.Size(75, 23);
            this.okButton.TabIndex = 10;
            this.okButton.Text = "&OK";
            this.okButton.UseVisualStyleBackColor = true;
            this.okButton.Click += new System.EventHandler(this.okButton_Click);
            // 
            // cancelButton
            // 
            this.cancelButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Location = new System.Drawing.Point(287, 337);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(75, 23);
            this.cancelButton.TabIndex = 9;
            this.cancelButton.Text = "&Cancel";
            this.cancelButton.UseVisualStyleBackColor = true;
            this.cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
            // 
            // layoutTextBox
            // 
            this.layoutTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.layoutTextBox.Location = new System.Drawing.Point(110, 291);
            this.layoutTextBox.Name = "layoutTextBox";
            this.layoutTextBox.ReadOnly = true;
            this.layoutTextBox.Size = new System.Drawing.Size(245, 20);
            this.layoutTextBox.TabIndex = 13;
            // 
            // layoutTreeListView
            // 
            this.layoutTreeListView.AllColumns.Add(this.layoutNameOlvColumn);
            this.layoutTreeListView.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.layoutTreeListView.CheckBoxes = false;
            this.layoutTreeListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.layoutNameOlvColumn});
            this.layoutTreeListView.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
            this.layoutTreeListView.HideSelection = false;
            this.layoutTreeListView.Location = new System.Drawing.Point(18, 90);
            this.layoutTreeListView.MultiSelect = false;
            this.layoutTreeListView.Name = "layoutTreeListView";
            this.layoutTreeListView.OwnerDraw = true;
            this.layoutTreeListView.ShowGroups = false;
            this.layoutTreeListView.Size = new System.Drawing.Size(337, 195);
            this.layoutTreeListView.Sorting = System.Windows.Forms.SortOrder.Ascending;
            this.layoutTreeListView.TabIndex = 14;
            this.layoutTreeListView.UseCompatibleStateImageBehavior = false;
            this.layoutTreeListView.UseOverlays = false;
            this.layoutTreeListView.View = System.Windows.Forms.View.Details;
            this.layoutTreeListView.VirtualMode = true;
            this.layoutTreeListView.SelectionChanged += new System.EventHandler(this.layoutTreeListView_SelectionChanged);
            // 
            // layoutNameOlvColumn
            // 
            this.layoutNameOlvColumn.AspectName = "DisplayName";
            this.layoutNameOlvColumn.FillsFreeSpace = true;
            this.layoutNameOlvColumn.MinimumWidth = 320;
            this.layoutNameOlvColumn.Text = "Keyboard Layout:";
            this.layoutNameOlvColumn.Width = 320;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(15, 74);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(90, 13);
            this.label2.TabIndex = 15;
            this.label2.Text = "Keyboard Layout:";
            // 
            // label3
            // 
            this.label3.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(17, 294);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(87, 13);
            this.label3.TabIndex = 16;
            this.label3.Text = "Selected Layout:";
            // 
            // label4
            // 
            this.label4.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.label4.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.label4.Location = new System.Drawing.Point(0, 326);
            this.label4.Margin = new System.Windows.Forms.Padding(1, 12, 1, 6);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(376, 2);
            this.label4.TabIndex = 17;
            this.label4.Text = "-----";
            // 
            // ObderenKeyboardForm
            // 
            this.AcceptButton = this.okButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.cancelButton;
            this.ClientSize = new System.Drawing.Size(374, 372);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.layoutTreeListView);
            this.Controls.Add(this.layoutTextBox);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.modelComboBox);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ObderenKeyboardForm";
            this.Text = "Keyboard Settings";
            this.Load += new System.EventHandler(this.ObderenKeyboardForm_Load);
            ((System.ComponentModel.ISupportInitialize)(this.layoutTreeListView)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.ComboBox modelComboBox;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button okButton;
        private System.Windows.Forms.Button cancelButton;
        private System.Windows.Forms.TextBox layoutTextBox;
        private Brimelio.Controls.TreeListView layoutTreeListView;
        private Brimelio.Controls.OLVColumn layoutNameOlvColumn;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label4;

    }
}
