namespace Brimelio.Manager.Plugins.Linux_v10_Plugin.DisplayConfig
{
partial class ObderenDpmsSettingsForm
{
	private System.ComponentModel.IContainer components = null;

	protected override void Dispose(bool disposing)
	{
		if (disposing && (components != null))
		{
			components.Dispose();
		}
		base.Dispose(disposing);
	}

	private void InitializeComponent()
	{
		this.cancelButton = new System.Windows.Forms.Button();
		this.dividerPanel = new Brimelio.Controls.DividerPanel();
		this.powerSettingsGroupBox = new System.Windows.Forms.GroupBox();
		this.poweroffMinutesLabel = new System.Windows.Forms.Label();
		this.poweroffNumericUpDown = new System.Windows.Forms.NumericUpDown();
		this.poweroffLabel = new System.Windows.Forms.Label();
		this.suspendMinutesLabel = new System.Windows.Forms.Label();
		this.suspendNumericUpDown = new System.Windows.Forms.NumericUpDown();
		this.suspendLabel = new System.Windows.Forms.Label();
		this.standbyMinutesLabel = new System.Windows.Forms.Label();
		this.standbyNumericUpDown = new System.Windows.Forms.NumericUpDown();
		this.standbyLabel = new System.Windows.Forms.Label();
		this.enableCheckBox = new System.Windows.Forms.CheckBox();
		this.okButton = new System.Windows.Forms.Button();
		this.applyButton = new System.Windows.Forms.Button();
		this.dividerPanel.SuspendLayout();
		this.powerSettingsGroupBox.SuspendLayout();
		((System.ComponentModel.ISupportInitialize)(this.poweroffNumericUpDown)).BeginInit();
		((System.ComponentModel.ISupportInitialize)(this.suspendNumericUpDown)).BeginInit();
		((System.ComponentModel.ISupportInitialize)(this.standbyNumericUpDown)).BeginInit();
		this.SuspendLayout();
		// 
		// cancelButton
		// 
		this.cancelButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
		this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
		this.cancelButton.Location = new System.Drawing.Point(191, 317);
		this.cancelButton.Margin = new System.Windows.Forms.Padding(3, 0, 3, 6);
		this.cancelButton.Name = "cancelButton";
		this.cancelButton.Size = new System.Drawing.Size(75, 23);
		this.cancelButton.TabIndex = 2;
		this.cancelButton.Text = "&Cancel";
		this.cancelButton.UseVisualStyleBackColor = true;
		// 
		// dividerPanel
		// 
		this.dividerPanel.BorderSide = System.Windows.Forms.Border3DSide.Bottom;
		this.dividerPanel.Controls.Add(this.powerSettingsGroupBox);
		this.dividerPanel.Location = new System.Drawing.Point(0, 0);
		this.dividerPanel.Margin = new System.Windows.Forms.Padding(3, 0, 3, 3);
		this.dividerPanel.Name = "dividerPanel";
		this.dividerPanel.Size = new System.Drawing.Size(359, 311);
		this.dividerPanel.TabIndex = 0;
		// 
		// powerSettingsGroupBox
		// 
		this.powerSettingsGroupBox.Controls.Add(this.poweroffMinutesLabel);
		this.powerSettingsGroupBox.Controls.Add(this.poweroffNumericUpDown);
		this.powerSettingsGroupBox.Controls.Add(this.poweroffLabel);
		this.powerSettingsGroupBox.Controls.Add(this.suspendMinutesLabel);
		this.powerSettingsGroupBox.Controls.Add(this.suspendNumericUpDown);
		this.powerSettingsGroupBox.Controls.Add(this.suspendLabel);
		this.powerSettingsGroupBox.Controls.Add(this.standbyMinutesLabel);
		this.powerSettingsGroupBox.Controls.Add(this.standbyNumericUpDown);
		this.powerSettingsGroupBox.Controls.Add(this.standbyLabel);
		this.powerSettingsGroupBox.Controls.Add(this.enableCheckBox);
		this.powerSettingsGroupBox.Location = new System.Drawing.Point(12, 24);
		this.powerSettingsGroupBox.Name = "powerSettingsGroupBox";
		this.powerSettingsGroupBox.Size = new System.Drawing.Size(335, 174);
		this.powerSettingsGroupBox.TabIndex = 0;
		this.powerSettingsGroupBox.TabStop = false;
		this.powerSettingsGroupBox.Text = "Power Saving - DPMS";
		// 
		// poweroffMinutesLabel
		// 
		this.poweroffMinutesLabel.AutoSize = true;
		this.poweroffMinutesLabel.Enabled = false;
		this.poweroffMinutesLabel.Location = new System.Drawing.Point(197, 125);
		this.poweroffMinutesLabel.Name = "poweroffMinutesLabel";
		this.poweroffMinutesLabel.Size = new System.Drawing.Size(43, 13);
		this.poweroffMinutesLabel.TabIndex = 9;
		this.poweroffMinutesLabel.Text = "minutes";
		// 
		// poweroffNumericUpDown
		// 
		this.poweroffNumericUpDown.Enabled = false;
		this.poweroffNumericUpDown.Location = new System.Drawing.Point(126, 123);
		this.poweroffNumericUpDown.Maximum = new decimal(new int[] { 600, 0, 0, 0 });
		this.poweroffNumericUpDown.Name = "poweroffNumericUpDown";
		this.poweroffNumericUpDown.Size = new System.Drawing.Size(65, 20);
		this.poweroffNumericUpDown.TabIndex = 8;
		// 
		// poweroffLabel
		// 
		this.poweroffLabel.AutoSize = true;
		this.poweroffLabel.Enabled = false;
		this.poweroffLabel.Location = new System.Drawing.Point(41, 125);
		this.poweroffLabel.Name = "poweroffLabel";
		this.poweroffLabel.Size = new System.Drawing.Size(79, 13);
		this.poweroffLabel.TabIndex = 7;
		this.poweroffLabel.Text = "Power off after:";
		// 
		// suspendMinutesLabel
		// 
		this.suspendMinutesLabel.AutoSize = true;
		this.suspendMinutesLabel.Enabled = false;
		this.suspendMinutesLabel.Location = new System.Drawing.Point(197, 91);
		this.suspendMinutesLabel.Name = "suspendMinutesLabel";
		this.suspendMinutesLabel.Size = new System.Drawing.Size(43, 13);
		this.suspendMinutesLabel.TabIndex = 6;
		this.suspendMinutesLabel.Text = "minutes";
		// 
		// suspendNumericUpDown
		// 
		this.suspendNumericUpDown.Enabled = false;
		this.suspendNumericUpDown.Location = new System.Drawing.Point(126, 89);
		this.suspendNumericUpDown.Maximum = new decimal(new int[] { 600, 0, 0, 0 });
		this.suspendNumericUpDown.Name = "suspendNumericUpDown";
		this.suspendNumericUpDown.Size = new System.Drawing.Size(65, 20);
		this.suspendNumericUpDown.TabIndex = 5;
		// 
		// suspendLabel
		// 
		this.suspendLabel.AutoSize = true;
		this.suspendLabel.Enabled = false;
		this.suspendLabel.Location = new System.Drawing.Point(41, 91);
		this.suspendLabel.Name = "suspendLabel";
		this.suspendLabel.Size = new System.Drawing.Size(76, 13);
		this.suspendLabel.TabIndex = 4;
		this.suspendLabel.Text = "Suspend after:";
		// 
		// standbyMinutesLabel
		// 
		this.standbyMinutesLabel.AutoSize = true;
		this.standbyMinutesLabel.Enabled = false;
		this.standbyMinutesLabel.Location = new System.Drawing.Point(197, 57);
		this.standbyMinutesLabel.Name = "standbyMinutesLabel";
		this.standbyMinutesLabel.Size = new System.Drawing.Size(43, 13);
		this.standbyMinutesLabel.TabIndex = 3;
		this.standbyMinutesLabel.Text = "minutes";
		// 
		// standbyNumericUpDown
		// 
		this.standbyNumericUpDown.Enabled = false;
		this.standbyNumericUpDown.Location = new System.Drawing.Point(126, 55);
		this.standbyNumericUpDown.Maximum = new decimal(new int[] { 600, 0, 0, 0 });
		this.standbyNumericUpDown.Name = "standbyNumericUpDown";
		this.standbyNumericUpDown.Size = new System.Drawing.Size(65, 20);
		this.standbyNumericUpDown.TabIndex = 2;
		// 
		// standbyLabel
		// 
		this.standbyLabel.AutoSize = true;
		this.standbyLabel.Enabled = false;
		this.standbyLabel.Location = new System.Drawing.Point(41, 57);
		this.standbyLabel.Name = "standbyLabel";
		this.standbyLabel.Size = new System.Drawing.Size(73, 13);
		this.standbyLabel.TabIndex = 1;
		this.standbyLabel.Text = "Standby after:";
		// 
		// enableCheckBox
		// 
		this.enableCheckBox.AutoSize = true;
		this.enableCheckBox.Location = new System.Drawing.Point(24, 24);
		this.enableCheckBox.Name = "enableCheckBox";
		this.enableCheckBox.Size = new System.Drawing.Size(125, 17);
		this.enableCheckBox.TabIndex = 0;
		this.enableCheckBox.Text = "Enable power saving";
		this.enableCheckBox.UseVisualStyleBackColor = true;
		this.enableCheckBox.CheckedChanged += new System.EventHandler(this.enableCheckBox_CheckedChanged);
		// 
		// okButton
		// 
		this.okButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
		this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
		this.okButton.Location = new System.Drawing.Point(110, 317);
		this.okButton.Margin = new System.Windows.Forms.Padding(3, 0, 3, 6);
		this.okButton.Name = "okButton";
		this.okButton.Size = new System.Drawing.Size(75, 23);
		this.okButton.TabIndex = 1;
		this.okButton.Text = "&OK";
		this.okButton.UseVisualStyleBackColor = true;
		this.okButton.Click += new System.EventHandler(this.okButton_Click);
		// 
		// applyButton
		// 
		this.applyButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
		this.applyButton.Location = new System.Drawing.Point(272, 317);
		this.applyButton.Name = "applyButton";
		this.applyButton.Size = new System.Drawing.Size(75, 23);
		this.applyButton.TabIndex = 3;
		this.applyButton.Text = "&Apply";
		this.applyButton.UseVisualStyleBackColor = true;
		this.applyButton.Click += new System.EventHandler(this.applyButton_Click);
		// 
		// ObderenDpmsSettingsForm
		// 
		this.AcceptButton = this.okButton;
		this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
		this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
		this.CancelButton = this.cancelButton;
		this.ClientSize = new System.Drawing.Size(359, 352);
		this.Controls.Add(this.cancelButton);
		this.Controls.Add(this.dividerPanel);
		this.Controls.Add(this.okButton);
		this.Controls.Add(this.applyButton);
		this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
		this.MaximizeBox = false;
		this.MinimizeBox = false;
		this.Name = "ObderenDpmsSettingsForm";
		this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
		this.Text = "Advanced Display Settings";
		this.Load += new System.EventHandler(this.DpmsSettingsForm_Load);
		this.dividerPanel.ResumeLayout(false);
		this.powerSettingsGroupBox.ResumeLayout(false);
		this.powerSettingsGroupBox.PerformLayout();
		((System.ComponentModel.ISupportInitialize)(this.poweroffNumericUpDown)).EndInit();
		((System.ComponentModel.ISupportInitialize)(this.suspendNumericUpDown)).EndInit();
		((System.ComponentModel.ISupportInitialize)(this.standbyNumericUpDown)).EndInit();
		this.ResumeLayout(false);
	}

	private System.Windows.Forms.Button cancelButton;
	private Brimelio.Controls.DividerPanel dividerPanel;
	private System.Windows.Forms.Button okButton;
	private System.Windows.Forms.Button applyButton;
	private System.Windows.Forms.GroupBox powerSettingsGroupBox;
	private System.Windows.Forms.Label poweroffMinutesLabel;
	private System.Windows.Forms.NumericUpDown poweroffNumericUpDown;
	private System.Windows.Forms.Label poweroffLabel;
	private System.Windows.Forms.Label suspendMinutesLabel;
	private System.Windows.Forms.NumericUpDown suspendNumericUpDown;
	private System.Windows.Forms.Label suspendLabel;
	private System.Windows.Forms.Label standbyMinutesLabel;
	private System.Windows.Forms.NumericUpDown standbyNumericUpDown;
	private System.Windows.Forms.Label standbyLabel;
	private System.Windows.Forms.CheckBox enableCheckBox;
}
}
