namespace Brimelio.Manager.Plugins.ObderenKavizaPlugin
{
    partial class ObderenKavizaCfgForm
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ObderenKavizaCfgForm));
            this.cancelButton = new System.Windows.Forms.Button();
            this.saveButton = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.kioskCheckBox = new System.Windows.Forms.CheckBox();
            this.autoReconnectCheckBox = new System.Windows.Forms.CheckBox();
            this.interactiveCheckBox = new System.Windows.Forms.CheckBox();
            this.label5 = new System.Windows.Forms.Label();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.connNameTextBox = new System.Windows.Forms.TextBox();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.serverComboBox = new System.Windows.Forms.ComboBox();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // cancelButton
            // 
            this.cancelButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Location = new System.Drawing.Point(347, 290);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(75, 23);
            this.cancelButton.TabIndex = 4;
            this.cancelButton.Text = "&Cancel";
            this.cancelButton.UseVisualStyleBackColor = true;
            // 
            // saveButton
            // 
            this.saveButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.saveButton.Location = new System.Drawing.Point(263, 290);
            this.saveButton.Margin = new System.Windows.Forms.Padding(3, 3, 6, 3);
            this.saveButton.Name = "saveButton";
            this.saveButton.Size = new System.Drawing.Size(75, 23);
            this.saveButton.TabIndex = 3;
            this.saveButton.Text = "&Save";
            this.saveButton.UseVisualStyleBackColor = true;
            this.saveButton.Click += new System.EventHandler(this.saveButton_Click);
            // 
            // label1
            // 
            this.label1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.label1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.label1.Location = new System.Drawing.Point(0, 90);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(434, 2);
            this.label1.TabIndex = 5;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(12, 110);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(95, 13);
            this.label2.TabIndex = 6;
            this.label2.Text = "Connection Name:";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(20, 168);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(87, 13);
            this.label3.TabIndex = 8;
            this.label3.Text = "Kaviza Manager:";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(113, 149);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(129, 13);
            this.label4.TabIndex = 10;
            this.label4.Text = "(Host name or IP address)";
            // 
            // kioskCheckBox
            // 
            this.kioskCheckBox.AutoSize = true;
            this.kioskCheckBox.Location = new System.Drawing.Point(17, 19);
            this.kioskCheckBox.Name = "kioskCheckBox";
            this.kioskCheckBox.Size = new System.Drawing.Size(65, 17);
            this.kioskCheckBox.TabIndex = 11;
            this.kioskCheckBox.Text = "Enabled";
            this.toolTip.SetToolTip(this.kioskCheckBox, "Starts the Kaviza client in kiosk mode.");
            this.kioskCheckBox.UseVisualStyleBackColor = true;
            this.kioskCheckBox.CheckedChanged += new System.EventHandler(this.kioskCheckBox_CheckedChanged);
            // 
            // autoReconnectCheckBox
            // 
            this.autoReconnectCheckBox.AutoSize = true;
            this.autoReconnectCheckBox.Location = new System.Drawing.Point(126, 42);
            this.autoReconnectCheckBox.Name = "autoReconnectCheckBox";
            this.autoReconnectCheckBox.Size = new System.Drawing.Size(104, 17);
            this.autoReconnectCheckBox.TabIndex = 12;
            this.autoReconnectCheckBox.Text = "Auto-Reconnect";
            this.toolTip.SetToolTip(this.autoReconnectCheckBox, "While in kiosk mode, automatically restarts the Kaviza client.");
            this.autoReconnectCheckBox.UseVisualStyleBackColor = true;
            // 
            // interactiveCheckBox
            // 
            this.interactiveCheckBox.AutoSize = true;
            this.interactiveCheckBox.Location = new System.Drawing.Point(126, 19);
            this.interactiveCheckBox.Name = "interactiveCheckBox";
            this.interactiveCheckBox.Size = new System.Drawing.Size(133, 17);
            this.interactiveCheckBox.TabIndex = 13;
            this.interactiveCheckBox.Text = "Interactive Connection";
            this.toolTip.SetToolTip(this.interactiveCheckBox, "While in kiosk mode, show the login console when the Kaviza client connection starts.");
            this.interactiveCheckBox.UseVisualStyleBackColor = true;
            // 
            // label5
            // 
            this.label5.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.label5.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.label5.Location = new System.Drawing.Point(0, 282);
            this.label5.Margin = new System.Windows.Forms.Padding(3);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(434, 2);
            this.label5.TabIndex = 14;
            // 
            // connNameTextBox
            // 
            this.connNameTextBox.Location = new System.Drawing.Point(113, 107);
            this.connNameTextBox.Name = "connNameTextBox";
            this.connNameTextBox.Size = new System.Drawing.Size(309, 20);
            this.connNameTextBox.TabIndex = 7;
            this.toolTip.SetToolTip(this.connNameTextBox, "Specify the name the for this connection.");
            // 
            // pictureBox1
            // 
            this.pictureBox1.BackColor = System.Drawing.Color.White;
            this.pictureBox1.Dock = System.Windows.Forms.DockStyle.Top;
            this.pictureBox1.Image = global::Brimelio.Manager.Plugins.ObderenKavizaPlugin.Properties.Resources.header;
            this.pictureBox1.InitialImage = global::Brimelio.Manager.Plugins.ObderenKavizaPlugin.Properties.Resources.header;
            this.pictureBox1.Location = new System.Drawing.Point(0, 0);
            this.pictureBox1.Margin = new System.Windows.Forms.Padding(3, 3, 3, 0);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(434, 90);
            this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.pictureBox1.TabIndex = 0;
            this.pictureBox1.TabStop = false;
            // 
            // serverComboBox
            // 
            this.serverComboBox.FormattingEnabled = true;
            this.serverComboBox.Location = new System.Drawing.Point(113, 165);
            this.serverComboBox.Name = "serverComboBox";
            this.serverComboBox.Size = new System.Drawing.Size(309, 21);
            this.serverComboBox.TabIndex = 15;
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.kioskCheckBox);
            this.groupBox1.Controls.Add(this.autoReconnectCheckBox);
            this.groupBox1.Controls.Add(this.interactiveCheckBox);
            this.groupBox1.Location = new System.Drawing.Point(113, 198);
            this.groupBox1.Margin = new System.Windows.Forms.Padding(3, 9, 3, 9);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(309, 72);
            this.groupBox1.TabIndex = 16;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Kiosk mode";
            // 
            // ObderenKavizaCfgForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(434, 325);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.serverComboBox);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.connNameTextBox);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.saveButton);
            this.Controls.Add(this.pictureBox1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ObderenKavizaCfgForm";
            this.Text = "Kaviza Connection";
            this.Load += new System.EventHandler(this.ObderenKavizaCfgForm_Load);
            this.Shown += new System.EventHandler(this.ObderenKavizaCfgForm_Shown);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.Button cancelButton;
        private System.Windows.Forms.Button saveButton;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.ToolTip toolTip;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.CheckBox kioskCheckBox;
        private System.Windows.Forms.CheckBox autoReconnectCheckBox;
        private System.Windows.Forms.CheckBox interactiveCheckBox;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.TextBox connNameTextBox;
        private System.Windows.Forms.ComboBox serverComboBox;
        private System.Windows.Forms.GroupBox groupBox1;
    }
}
