using System.Windows.Forms;
namespace Brimelio.Manager.Plugins.BlueZonePlugin.Console {
    partial class AutoDeviceNameForm {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing) {
            if(disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AutoDeviceNameForm));
            this.cancelButton = new System.Windows.Forms.Button();
            this.okButton = new System.Windows.Forms.Button();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.compBaseCheckBox = new System.Windows.Forms.CheckBox();
            this.customBaseCheckBox = new System.Windows.Forms.CheckBox();
            this.customBaseTextBox = new System.Windows.Forms.TextBox();
            this.appendTypeCheckBox = new System.Windows.Forms.CheckBox();
            this.appendIndexCheckBox = new System.Windows.Forms.CheckBox();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.sampleTextBox = new System.Windows.Forms.TextBox();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // cancelButton
            // 
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Location = new System.Drawing.Point(347, 201);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(75, 23);
            this.cancelButton.TabIndex = 5;
            this.cancelButton.Text = "&Cancel";
            this.cancelButton.UseVisualStyleBackColor = true;
            // 
            // okButton
            // 
            this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.okButton.Location = new System.Drawing.Point(266, 201);
            this.okButton.Name = "okButton";
            this.okButton.Size = new System.Drawing.Size(75, 23);
            this.okButton.TabIndex = 4;
            this.okButton.Text = "&OK";
            this.okButton.UseVisualStyleBackColor = true;
            this.okButton.Click += new System.EventHandler(this.okButton_Click);
            // 
            // compBaseCheckBox
            // 
            this.compBaseCheckBox.AutoSize = true;
            this.compBaseCheckBox.Location = new System.Drawing.Point(12, 46);
            this.compBaseCheckBox.Name = "compBaseCheckBox";
            this.compBaseCheckBox.Size = new System.Drawing.Size(196, 17);
            this.compBaseCheckBox.TabIndex = 2;
            this.compBaseCheckBox.Text = "Use Computer Name as Base Name";
            this.toolTip.SetToolTip(this.compBaseCheckBox, "Uses the first seven characters of the computer name as the base device name.");
            this.compBaseCheckBox.UseVisualStyleBackColor = true;
            this.compBaseCheckBox.CheckedChanged += new System.EventHandler(this.compBaseCheckBox_CheckedChanged);
            // 
            // customBaseCheckBox
            // 
            this.customBaseCheckBox.AutoSize = true;
            this.customBaseCheckBox.Location = new System.Drawing.Point(12, 23);
            this.customBaseCheckBox.Name = "customBaseCheckBox";
            this.customBaseCheckBox.Size = new System.Drawing.Size(182, 17);
            this.customBaseCheckBox.TabIndex = 0;
            this.customBaseCheckBox.Text = "Use specified text as Base Name";
            this.toolTip.SetToolTip(this.customBaseCheckBox, "Use the specified text string for the base device name. (8 Characters Max)");
            this.customBaseCheckBox.UseVisualStyleBackColor = true;
            this.customBaseCheckBox.CheckedChanged += new System.EventHandler(this.customBaseCheckBox_CheckedChanged);
            // 
            // customBaseTextBox
            // 
            this.customBaseTextBox.CharacterCasing = System.Windows.Forms.CharacterCasing.Upper;
            this.customBaseTextBox.Enabled = false;
            this.customBaseTextBox.Location = new System.Drawing.Point(214, 21);
            this.customBaseTextBox.MaxLength = 8;
            this.customBaseTextBox.Name = "customBaseTextBox";
            this.customBaseTextBox.Size = new System.Drawing.Size(100, 20);
            this.customBaseTextBox.TabIndex = 1;
            this.toolTip.SetToolTip(this.customBaseTextBox, "Specify a custom base device name of 8 characters max.\r\nNote: If the append gener" +
        "ated index and type options are\r\nselected, the custom text will be shortened ac" +
        "cordingly.");
            this.customBaseTextBox.TextChanged += new System.EventHandler(this.customBaseTextBox_TextChanged);
            // 
            // appendTypeCheckBox
            // 
            this.appendTypeCheckBox.AutoSize = true;
            this.appendTypeCheckBox.Location = new System.Drawing.Point(12, 69);
            this.appendTypeCheckBox.Name = "appendTypeCheckBox";
            this.appendTypeCheckBox.Size = new System.Drawing.Size(177, 17);
            this.appendTypeCheckBox.TabIndex = 3;
            this.appendTypeCheckBox.Text = "Append D or P for session types";
            this.toolTip.SetToolTip(this.appendTypeCheckBox, "Appends a D for display sessions or P for printer sessions.");
            this.appendTypeCheckBox.UseVisualStyleBackColor = true;
            this.appendTypeCheckBox.CheckedChanged += new System.EventHandler(this.appendTypeCheckBox_CheckedChanged);
            // 
            // appendIndexCheckBox
            // 
            this.appendIndexCheckBox.AutoSize = true;
            this.appendIndexCheckBox.Checked = true;
            this.appendIndexCheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
            this.appendIndexCheckBox.Enabled = false;
            this.appendIndexCheckBox.Location = new System.Drawing.Point(12, 92);
            this.appendIndexCheckBox.Name = "appendIndexCheckBox";
            this.appendIndexCheckBox.Size = new System.Drawing.Size(206, 17);
            this.appendIndexCheckBox.TabIndex = 4;
            this.appendIndexCheckBox.Text = "Append automatically generated index";
            this.toolTip.SetToolTip(this.appendIndexCheckBox, "Appends an automatically incrementing index from 00 to 99.");
            this.appendIndexCheckBox.UseVisualStyleBackColor = true;
            this.appendIndexCheckBox.CheckedChanged += new System.EventHandler(this.appendIndexCheckBox_CheckedChanged);
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.appendIndexCheckBox);
            this.groupBox1.Controls.Add(this.appendTypeCheckBox);
            this.groupBox1.Controls.Add(this.customBaseTextBox);
            this.groupBox1.Controls.Add(this.customBaseCheckBox);
            this.groupBox1.Controls.Add(this.compBaseCheckBox);
            this.groupBox1.Location = new System.Drawing.Point(13, 68);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Padding = new System.Windows.Forms.Padding(7);
            this.groupBox1.Size = new System.Drawing.Size(409, 120);
            this.groupBox1.TabIndex = 1;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Name Generation Options";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(12, 15);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(400, 39);
            this.label1.TabIndex = 0;
            this.label1.Text = resources.GetString("label1.Text");
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(20, 206);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(113, 13);
            this.label2.TabIndex = 2;
            this.label2.Text = "Sample Device Name:";
            // 
            // sampleTextBox
            // 
            this.sampleTextBox.Location = new System.Drawing.Point(139, 203);
            this.sampleTextBox.MaxLength = 10;
            this.sampleTextBox.Name = "sampleTextBox";
            this.sampleTextBox.ReadOnly = true;
            this.sampleTextBox.Size = new System.Drawing.Size(100, 20);
            this.sampleTextBox.TabIndex = 3;
            this.sampleTextBox.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // AutoDeviceNameForm
            // 
            this.AcceptButton = this.okButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.cancelButton;
            this.ClientSize = new System.Drawing.Size(434, 236);
            this.Controls.Add(this.sampleTextBox);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.cancelButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "AutoDeviceNameForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Automatic Device Name Generation";
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
        private System.Windows.Forms.Button cancelButton;
        private System.Windows.Forms.Button okButton;
        private ToolTip toolTip;
        private GroupBox groupBox1;
        private CheckBox compBaseCheckBox;
        private CheckBox customBaseCheckBox;
        private TextBox customBaseTextBox;
        private Label label1;
        private CheckBox appendIndexCheckBox;
        private CheckBox appendTypeCheckBox;
        private Label label2;
        private TextBox sampleTextBox;
    }
}
