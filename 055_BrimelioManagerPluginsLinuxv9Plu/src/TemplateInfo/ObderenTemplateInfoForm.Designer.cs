namespace Brimelio.Manager.Plugins.Linux_v9_Plugin.TemplateInfo
{
    partial class ObderenTemplateInfoForm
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ObderenTemplateInfoForm));
            this.separatorLabel = new System.Windows.Forms.Label();
            this.dateAppliedTextBox = new System.Windows.Forms.TextBox();
            this.templateNameTextBox = new System.Windows.Forms.TextBox();
            this.appliedLabel = new System.Windows.Forms.Label();
            this.nameLabel = new System.Windows.Forms.Label();
            this.okButton = new System.Windows.Forms.Button();
            this.templateManagerVersionTextBox = new System.Windows.Forms.TextBox();
            this.generatedLabel = new System.Windows.Forms.Label();
            this.templateUuidTextBox = new System.Windows.Forms.TextBox();
            this.uuidLabel = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // separatorLabel
            // 
            this.separatorLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.separatorLabel.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.separatorLabel.Location = new System.Drawing.Point(0, 173);
            this.separatorLabel.Margin = new System.Windows.Forms.Padding(1, 12, 1, 6);
            this.separatorLabel.Name = "separatorLabel";
            this.separatorLabel.Size = new System.Drawing.Size(374, 2);
            this.separatorLabel.TabIndex = 8;
            this.separatorLabel.Text = "-----";
            // 
            // dateAppliedTextBox
            // 
            this.dateAppliedTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.dateAppliedTextBox.Location = new System.Drawing.Point(113, 130);
            this.dateAppliedTextBox.Name = "dateAppliedTextBox";
            this.dateAppliedTextBox.ReadOnly = true;
            this.dateAppliedTextBox.Size = new System.Drawing.Size(243, 20);
            this.dateAppliedTextBox.TabIndex = 7;
            // 
            // templateNameTextBox
            // 
            this.templateNameTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.templateNameTextBox.Location = new System.Drawing.Point(113, 25);
            this.templateNameTextBox.Name = "templateNameTextBox";
            this.templateNameTextBox.ReadOnly = true;
            this.templateNameTextBox.Size = new System.Drawing.Size(243, 20);
            this.templateNameTextBox.TabIndex = 1;
            // 
            // appliedLabel
            // 
            this.appliedLabel.AutoSize = true;
            this.appliedLabel.Location = new System.Drawing.Point(17, 133);
            this.appliedLabel.Name = "appliedLabel";
            this.appliedLabel.Size = new System.Drawing.Size(71, 13);
            this.appliedLabel.TabIndex = 6;
            this.appliedLabel.Text = "Date Applied:";
            // 
            // nameLabel
            // 
            this.nameLabel.AutoSize = true;
            this.nameLabel.Location = new System.Drawing.Point(15, 28);
            this.nameLabel.Name = "nameLabel";
            this.nameLabel.Size = new System.Drawing.Size(85, 13);
            this.nameLabel.TabIndex = 0;
            this.nameLabel.Text = "Template Name:";
            // 
            // okButton
            // 
            this.okButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.okButton.Location = new System.Drawing.Point(287, 184);
            this.okButton.Name = "okButton";
            this.okButton.Size = new System.Drawing.Size(75, 23);
            this.okButton.TabIndex = 9;
            this.okButton.Text = "&OK";
            this.okButton.UseVisualStyleBackColor = true;
            this.okButton.Click += new System.EventHandler(this.okButton_Click);
            // 
            // templateManagerVersionTextBox
            // 
            this.templateManagerVersionTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.templateManagerVersionTextBox.Location = new System.Drawing.Point(113, 95);
            this.templateManagerVersionTextBox.Name = "templateManagerVersionTextBox";
            this.templateManagerVersionTextBox.ReadOnly = true;
            this.templateManagerVersionTextBox.Size = new System.Drawing.Size(245, 20);
            this.templateManagerVersionTextBox.TabIndex = 5;
            // 
            // generatedLabel
            // 
            this.generatedLabel.Location = new System.Drawing.Point(17, 91);
            this.generatedLabel.Name = "generatedLabel";
            this.generatedLabel.Size = new System.Drawing.Size(90, 26);
            this.generatedLabel.TabIndex = 4;
            this.generatedLabel.Text = "Generated with Manager Version:";
            this.generatedLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // templateUuidTextBox
            // 
            this.templateUuidTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.templateUuidTextBox.Location = new System.Drawing.Point(113, 60);
            this.templateUuidTextBox.Name = "templateUuidTextBox";
            this.templateUuidTextBox.ReadOnly = true;
            this.templateUuidTextBox.Size = new System.Drawing.Size(243, 20);
            this.templateUuidTextBox.TabIndex = 3;
            // 
            // uuidLabel
            // 
            this.uuidLabel.AutoSize = true;
            this.uuidLabel.Location = new System.Drawing.Point(15, 63);
            this.uuidLabel.Name = "uuidLabel";
            this.uuidLabel.Size = new System.Drawing.Size(84, 13);
            this.uuidLabel.TabIndex = 2;
            this.uuidLabel.Text = "Template UUID:";
            // 
            // ObderenTemplateInfoForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(374, 227);
            this.Controls.Add(this.templateUuidTextBox);
            this.Controls.Add(this.uuidLabel);
            this.Controls.Add(this.templateManagerVersionTextBox);
            this.Controls.Add(this.generatedLabel);
            this.Controls.Add(this.separatorLabel);
            this.Controls.Add(this.dateAppliedTextBox);
            this.Controls.Add(this.templateNameTextBox);
            this.Controls.Add(this.appliedLabel);
            this.Controls.Add(this.nameLabel);
            this.Controls.Add(this.okButton);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "ObderenTemplateInfoForm";
            this.Text = "Template Configuration";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label separatorLabel;
        private System.Windows.Forms.TextBox dateAppliedTextBox;
        private System.Windows.Forms.TextBox templateNameTextBox;
        private System.Windows.Forms.Label appliedLabel;
        private System.Windows.Forms.Label nameLabel;
        private System.Windows.Forms.Button okButton;
        private System.Windows.Forms.TextBox templateManagerVersionTextBox;
        private System.Windows.Forms.Label generatedLabel;
        private System.Windows.Forms.TextBox templateUuidTextBox;
        private System.Windows.Forms.Label uuidLabel;
    }
}
