namespace Brimelio.Manager.Plugins.Linux_v9_Plugin.VncShadowingConfig
{
	partial class ObderenVncShadowingForm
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
		/// Required method for Designer support.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ObderenVncShadowingForm));
			this.okButton = new System.Windows.Forms.Button();
			this.cancelButton = new System.Windows.Forms.Button();
			this.startGroupBox = new System.Windows.Forms.GroupBox();
			this.onDemandRadioButton = new System.Windows.Forms.RadioButton();
			this.onBootRadioButton = new System.Windows.Forms.RadioButton();
			this.promptGroupBox = new System.Windows.Forms.GroupBox();
			this.label2 = new System.Windows.Forms.Label();
			this.timeoutNumericUpDown = new System.Windows.Forms.NumericUpDown();
			this.autoAcceptCheckBox = new System.Windows.Forms.CheckBox();
			this.authGroupBox = new System.Windows.Forms.GroupBox();
			this.confirmTextBox = new System.Windows.Forms.TextBox();
			this.passwordTextBox = new System.Windows.Forms.TextBox();
			this.label4 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.showAcceptCheckBox = new System.Windows.Forms.CheckBox();
			this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
			this.protectedCheckBox = new System.Windows.Forms.CheckBox();
			this.label1 = new System.Windows.Forms.Label();
			this.startGroupBox.SuspendLayout();
			this.promptGroupBox.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.timeoutNumericUpDown)).BeginInit();
			this.authGroupBox.SuspendLayout();
			this.SuspendLayout();
			// 
			// okButton
			// 
			this.okButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.okButton.Location = new System.Drawing.Point(186, 287);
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
			this.cancelButton.Location = new System.Drawing.Point(267, 287);
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.Size = new System.Drawing.Size(75, 23);
			this.cancelButton.TabIndex = 9;
			this.cancelButton.Text = "&Cancel";
			this.cancelButton.UseVisualStyleBackColor = true;
			this.cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
			// 
			// startGroupBox
			// 
			this.startGroupBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			this.startGroupBox.Controls.Add(this.onDemandRadioButton);
			this.startGroupBox.Controls.Add(this.onBootRadioButton);
			this.startGroupBox.Location = new System.Drawing.Point(12, 12);
			this.startGroupBox.Margin = new System.Windows.Forms.Padding(3, 3, 3, 6);
			this.startGroupBox.Name = "startGroupBox";
			this.startGroupBox.Size = new System.Drawing.Size(330, 54);
			this.startGroupBox.TabIndex = 11;
			this.startGroupBox.TabStop = false;
			this.startGroupBox.Text = "Start VNC Server";
			this.toolTip1.SetToolTip(this.startGroupBox, "Specifies how the VNC server is started.");
			// 
			// onDemandRadioButton
			// 
			this.onDemandRadioButton.AutoSize = true;
			this.onDemandRadioButton.Location = new System.Drawing.Point(150, 20);
			this.onDemandRadioButton.Name = "onDemandRadioButton";
			this.onDemandRadioButton.Size = new System.Drawing.Size(82, 17);
			this.onDemandRadioButton.TabIndex = 1;
			this.onDemandRadioButton.TabStop = true;
			this.onDemandRadioButton.Text = "On Demand";
			this.toolTip1.SetToolTip(this.onDemandRadioButton, "Specifies that the VNC server will be started only when a connection attempt is made the telveNia Manager Console.");
			this.onDemandRadioButton.UseVisualStyleBackColor = true;
			// 
			// onBootRadioButton
			// 
			this.onBootRadioButton.AutoSize = true;
			this.onBootRadioButton.Location = new System.Drawing.Point(32, 20);
			this.onBootRadioButton.Name = "onBootRadioButton";
			this.onBootRadioButton.Size = new System.Drawing.Size(64, 17);
			this.onBootRadioButton.TabIndex = 0;
			this.onBootRadioButton.TabStop = true;
			this.onBootRadioButton.Text = "On Boot";
			this.toolTip1.SetToolTip(this.onBootRadioButton, "Specifies whether to start the VNC server when the thin client boots up.");
			this.onBootRadioButton.UseVisualStyleBackColor = true;
			// 
			// promptGroupBox
			// 
			this.promptGroupBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			this.promptGroupBox.Controls.Add(this.label2);
			this.promptGroupBox.Controls.Add(this.timeoutNumericUpDown);
			this.promptGroupBox.Controls.Add(this.autoAcceptCheckBox);
			this.promptGroupBox.Location = new System.Drawing.Point(12, 80);
			this.promptGroupBox.Margin = new System.Windows.Forms.Padding(3, 8, 3, 6);
			this.promptGroupBox.Name = "promptGroupBox";
			this.promptGroupBox.Size = new System.Drawing.Size(330, 57);
			this.promptGroupBox.TabIndex = 0;
			this.promptGroupBox.TabStop = false;
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.Location = new System.Drawing.Point(238, 26);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(24, 13);
			this.label2.TabIndex = 3;
			this.label2.Text = "sec";
			this.toolTip1.SetToolTip(this.label2, "Specifies the amount of time in seconds before the prompt dialog expires.");
			// 
			// timeoutNumericUpDown
			// 
			this.timeoutNumericUpDown.Location = new System.Drawing.Point(182, 24);
			this.timeoutNumericUpDown.Maximum = new decimal(new int[] {
			3600,
			0,
			0,
			0});
			this.timeoutNumericUpDown.Name = "timeoutNumericUpDown";
			this.timeoutNumericUpDown.Size = new System.Drawing.Size(50, 20);
			this.timeoutNumericUpDown.TabIndex = 2;
			this.toolTip1.SetToolTip(this.timeoutNumericUpDown, "Specifies the amount of time in seconds before the prompt dialog expires.");
			// 
			// autoAcceptCheckBox
			// 
			this.autoAcceptCheckBox.AutoSize = true;
			this.autoAcceptCheckBox.Location = new System.Drawing.Point(28, 25);
			this.autoAcceptCheckBox.Name = "autoAcceptCheckBox";
			this.autoAcceptCheckBox.Size = new System.Drawing.Size(148, 17);
			this.autoAcceptCheckBox.TabIndex = 0;
			this.autoAcceptCheckBox.Text = "Automatically accept after";
			this.toolTip1.SetToolTip(this.autoAcceptCheckBox, "Specifies whether to automatically accept conections or not when the prompt dialog expires.");
			this.autoAcceptCheckBox.UseVisualStyleBackColor = true;
			this.autoAcceptCheckBox.CheckedChanged += new System.EventHandler(this.autoAcceptCheckBox_CheckedChanged);
			// 
			// authGroupBox
			// 
			this.authGroupBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			this.authGroupBox.Controls.Add(this.confirmTextBox);
			this.authGroupBox.Controls.Add(this.passwordTextBox);
			this.authGroupBox.Controls.Add(this.label4);
			this.authGroupBox.Controls.Add(this.label3);
			this.authGroupBox.Location = new System.Drawing.Point(12, 151);
			this.authGroupBox.Margin = new System.Windows.Forms.Padding(3, 8, 3, 8);
			this.authGroupBox.Name = "authGroupBox";
			this.authGroupBox.Size = new System.Drawing.Size(330, 105);
			this.authGroupBox.TabIndex = 0;
			this.authGroupBox.TabStop = false;
			// 
			// confirmTextBox
			// 
			this.confirmTextBox.Location = new System.Drawing.Point(87, 63);
			this.confirmTextBox.Name = "confirmTextBox";
			this.confirmTextBox.Size = new System.Drawing.Size(220, 20);
			this.confirmTextBox.TabIndex = 3;
			this.toolTip1.SetToolTip(this.confirmTextBox, "Re-enter to confirm the VNC authentication password.");
			this.confirmTextBox.UseSystemPasswordChar = true;
			// 
			// passwordTextBox
			// 
			this.passwordTextBox.Location = new System.Drawing.Point(87, 27);
			this.passwordTextBox.Name = "passwordTextBox";
			this.passwordTextBox.Size = new System.Drawing.Size(220, 20);
			this.passwordTextBox.TabIndex = 2;
			this.toolTip1.SetToolTip(this.passwordTextBox, "Enter the VNC authentication password.");
			this.passwordTextBox.UseSystemPasswordChar = true;
			this.passwordTextBox.TextChanged += new System.EventHandler(this.passwordTextBox_TextChanged);
			// 
			// label4
			// 
			this.label4.AutoSize = true;
			this.label4.Location = new System.Drawing.Point(36, 66);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(45, 13);
			this.label4.TabIndex = 1;
			this.label4.Text = "Confirm:";
			this.toolTip1.SetToolTip(this.label4, "Confirm the VNC authentication password.");
			// 
			// label3
			// 
			this.label3.AutoSize = true;
			this.label3.Location = new System.Drawing.Point(25, 30);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(56, 13);
			this.label3.TabIndex = 0;
			this.label3.Text = "Password:";
			this.toolTip1.SetToolTip(this.label3, "Specifies the VNC authentication password.");
			// 
			// showAcceptCheckBox
			// 
			this.showAcceptCheckBox.AutoSize = true;
			this.showAcceptCheckBox.Location = new System.Drawing.Point(18, 78);
			this.showAcceptCheckBox.Margin = new System.Windows.Forms.Padding(3, 6, 3, 3);
			this.showAcceptCheckBox.Name = "showAcceptCheckBox";
			this.showAcceptCheckBox.Size = new System.Drawing.Size(177, 17);
			this.showAcceptCheckBox.TabIndex = 0;
			this.showAcceptCheckBox.Text = "Show Accept/Reject DialogBox";
			this.toolTip1.SetToolTip(this.showAcceptCheckBox, "Specifies whether to prompt the local user to accept incoming connections.");
			this.showAcceptCheckBox.UseVisualStyleBackColor = true;
			this.showAcceptCheckBox.CheckedChanged += new System.EventHandler(this.showAcceptCheckBox_CheckedChanged);
			// 
			// protectedCheckBox
			// 
			this.protectedCheckBox.AutoSize = true;
			this.protectedCheckBox.Location = new System.Drawing.Point(18, 149);
			this.protectedCheckBox.Margin = new System.Windows.Forms.Padding(3, 6, 3, 3);
			this.protectedCheckBox.Name = "protectedCheckBox";
			this.protectedCheckBox.Size = new System.Drawing.Size(105, 17);
			this.protectedCheckBox.TabIndex = 12;
			this.protectedCheckBox.Text = "Protected Logon";
			this.toolTip1.SetToolTip(this.protectedCheckBox, "Specifies whether or not to use VNC password authentication for incoming connections.");
			this.protectedCheckBox.UseVisualStyleBackColor = true;
			this.protectedCheckBox.CheckedChanged += new System.EventHandler(this.protectedCheckBox_CheckedChanged);
			// 
			// label1
			// 
			this.label1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			this.label1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.label1.Location = new System.Drawing.Point(0, 276);
			this.label1.Margin = new System.Windows.Forms.Padding(1, 12, 1, 6);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(354, 2);
			this.label1.TabIndex = 18;
			this.label1.Text = "-----";
			// 
			// ObderenVncShadowingForm
			// 
			this.AcceptButton = this.okButton;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.cancelButton;
			this.ClientSize = new System.Drawing.Size(354, 322);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.protectedCheckBox);
			this.Controls.Add(this.showAcceptCheckBox);
			this.Controls.Add(this.promptGroupBox);
			this.Controls.Add(this.authGroupBox);
			this.Controls.Add(this.startGroupBox);
			this.Controls.Add(this.okButton);
			this.Controls.Add(this.cancelButton);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ObderenVncShadowingForm";
			this.Text = "VNC Shadowing";
			this.Load += new System.EventHandler(this.ObderenVncServerConfigForm_Load);
			this.startGroupBox.ResumeLayout(false);
			this.startGroupBox.PerformLayout();
			this.promptGroupBox.ResumeLayout(false);
			this.promptGroupBox.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.timeoutNumericUpDown)).EndInit();
			this.authGroupBox.ResumeLayout(false);
			this.authGroupBox.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion

		private System.Windows.Forms.Button okButton;
		private System.Windows.Forms.Button cancelButton;
		private System.Windows.Forms.GroupBox startGroupBox;
		private System.Windows.Forms.RadioButton onDemandRadioButton;
		private System.Windows.Forms.RadioButton onBootRadioButton;
		private System.Windows.Forms.GroupBox promptGroupBox;
		private System.Windows.Forms.GroupBox authGroupBox;
		private System.Windows.Forms.CheckBox autoAcceptCheckBox;
		private System.Windows.Forms.CheckBox showAcceptCheckBox;
		private System.Windows.Forms.ToolTip toolTip1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.NumericUpDown timeoutNumericUpDown;
		private System.Windows.Forms.CheckBox protectedCheckBox;
		private System.Windows.Forms.TextBox confirmTextBox;
		private System.Windows.Forms.TextBox passwordTextBox;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label label1;
	}
}
