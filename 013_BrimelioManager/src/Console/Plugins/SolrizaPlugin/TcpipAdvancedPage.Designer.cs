namespace Brimelio.Manager.Console.Plugins.SolrizaPlugin
{
    partial class TcpipAdvancedPage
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

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.ftpEnabledCheckBox = new System.Windows.Forms.CheckBox();
            this.skEnabledCheckBox = new System.Windows.Forms.CheckBox();
            this.label8 = new System.Windows.Forms.Label();
            this.ftpAddressTextBox = new System.Windows.Forms.TextBox();
            this.sk5RadioButton = new System.Windows.Forms.RadioButton();
            this.label3 = new System.Windows.Forms.Label();
            this.label9 = new System.Windows.Forms.Label();
            this.ftpPortTextBox = new System.Windows.Forms.TextBox();
            this.sk4RadioButton = new System.Windows.Forms.RadioButton();
            this.sk4AddressTextBox = new System.Windows.Forms.TextBox();
            this.lpdGroupBox = new System.Windows.Forms.GroupBox();
            this.label10 = new System.Windows.Forms.Label();
            this.lpdPortTextBox = new System.Windows.Forms.TextBox();
            this.label12 = new System.Windows.Forms.Label();
            this.sk5AddressTextBox = new System.Windows.Forms.TextBox();
            this.kaIntervalNumUpDown = new System.Windows.Forms.NumericUpDown();
            this.label11 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.sk4PortTextBox = new System.Windows.Forms.TextBox();
            this.keepAliveGroupBox = new System.Windows.Forms.GroupBox();
            this.kaModeComboBox = new System.Windows.Forms.ComboBox();
            this.sk5PortTextBox = new System.Windows.Forms.TextBox();
            this.ftpGroupBox = new System.Windows.Forms.GroupBox();
            this.sk5ClearTextCheckBox = new System.Windows.Forms.CheckBox();
            this.label1 = new System.Windows.Forms.Label();
            this.tnAddressTextBox = new System.Windows.Forms.TextBox();
            this.sk5PasswordTextBox = new System.Windows.Forms.TextBox();
            this.tnEnabledCheckBox = new System.Windows.Forms.CheckBox();
            this.label2 = new System.Windows.Forms.Label();
            this.tnPortTextBox = new System.Windows.Forms.TextBox();
            this.socksGroupBox = new System.Windows.Forms.GroupBox();
            this.label5 = new System.Windows.Forms.Label();
            this.sk4UserNameTextBox = new System.Windows.Forms.TextBox();
            this.label6 = new System.Windows.Forms.Label();
            this.sk5UserNameTextBox = new System.Windows.Forms.TextBox();
            this.label7 = new System.Windows.Forms.Label();
            this.telnetGroupBox = new System.Windows.Forms.GroupBox();
            this.lpdGroupBox.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.kaIntervalNumUpDown)).BeginInit();
            this.keepAliveGroupBox.SuspendLayout();
            this.ftpGroupBox.SuspendLayout();
            this.socksGroupBox.SuspendLayout();
            this.telnetGroupBox.SuspendLayout();
            this.SuspendLayout();
            // 
            // ftpEnabledCheckBox
            // 
            this.ftpEnabledCheckBox.AutoSize = true;
            this.ftpEnabledCheckBox.Location = new System.Drawing.Point(10, 19);
            this.ftpEnabledCheckBox.Name = "ftpEnabledCheckBox";
            this.ftpEnabledCheckBox.Size = new System.Drawing.Size(65, 17);
            this.ftpEnabledCheckBox.TabIndex = 0;
            this.ftpEnabledCheckBox.Text = "Enabled";
            this.ftpEnabledCheckBox.UseVisualStyleBackColor = true;
            this.ftpEnabledCheckBox.CheckedChanged += new System.EventHandler(this.ftpEnabledCheckBox_CheckedChanged);
            // 
            // skEnabledCheckBox
            // 
            this.skEnabledCheckBox.AutoSize = true;
            this.skEnabledCheckBox.Location = new System.Drawing.Point(10, 19);
            this.skEnabledCheckBox.Name = "skEnabledCheckBox";
            this.skEnabledCheckBox.Size = new System.Drawing.Size(65, 17);
            this.skEnabledCheckBox.TabIndex = 1;
            this.skEnabledCheckBox.Text = "Enabled";
            this.skEnabledCheckBox.UseVisualStyleBackColor = true;
            this.skEnabledCheckBox.CheckedChanged += new System.EventHandler(this.skEnabledCheckBox_CheckedChanged);
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Location = new System.Drawing.Point(99, 20);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(82, 13);
            this.label8.TabIndex = 7;
            this.label8.Text = "Server Address:";
            // 
            // ftpAddressTextBox
            // 
            this.ftpAddressTextBox.Location = new System.Drawing.Point(187, 17);
            this.ftpAddressTextBox.Name = "ftpAddressTextBox";
            this.ftpAddressTextBox.Size = new System.Drawing.Size(90, 20);
            this.ftpAddressTextBox.TabIndex = 2;
            // 
            // sk5RadioButton
            // 
            this.sk5RadioButton.AutoSize = true;
            this.sk5RadioButton.Location = new System.Drawing.Point(30, 65);
            this.sk5RadioButton.Name = "sk5RadioButton";
            this.sk5RadioButton.Size = new System.Drawing.Size(67, 17);
            this.sk5RadioButton.TabIndex = 3;
            this.sk5RadioButton.TabStop = true;
            this.sk5RadioButton.Text = "SOCKS5";
            this.sk5RadioButton.UseVisualStyleBackColor = true;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(99, 20);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(82, 13);
            this.label3.TabIndex = 1;
            this.label3.Text = "Server Address:";
            // 
            // label9
            // 
            this.label9.AutoSize = true;
            this.label9.Location = new System.Drawing.Point(283, 20);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(29, 13);
            this.label9.TabIndex = 12;
            this.label9.Text = "Port:";
            // 
            // ftpPortTextBox
            // 
            this.ftpPortTextBox.Location = new System.Drawing.Point(318, 17);
            this.ftpPortTextBox.Name = "ftpPortTextBox";
            this.ftpPortTextBox.Size = new System.Drawing.Size(50, 20);
            this.ftpPortTextBox.TabIndex = 4;
            // 
            // sk4RadioButton
            // 
            this.sk4RadioButton.AutoSize = true;
            this.sk4RadioButton.Location = new System.Drawing.Point(30, 42);
            this.sk4RadioButton.Name = "sk4RadioButton";
            this.sk4RadioButton.Size = new System.Drawing.Size(67, 17);
            this.sk4RadioButton.TabIndex = 2;
            this.sk4RadioButton.TabStop = true;
            this.sk4RadioButton.Text = "SOCKS4";
            this.sk4RadioButton.UseVisualStyleBackColor = true;
            this.sk4RadioButton.CheckedChanged += new System.EventHandler(this.sk4RadioButton_CheckedChanged);
            // 
            // sk4AddressTextBox
            // 
            this.sk4AddressTextBox.Location = new System.Drawing.Point(187, 17);
            this.sk4AddressTextBox.Name = "sk4AddressTextBox";
            this.sk4AddressTextBox.Size = new System.Drawing.Size(90, 20);
            this.sk4AddressTextBox.TabIndex = 6;
            // 
            // lpdGroupBox
            // 
            this.lpdGroupBox.Controls.Add(this.label10);
            this.lpdGroupBox.Controls.Add(this.lpdPortTextBox);
            this.lpdGroupBox.Location = new System.Drawing.Point(4, 246);
            this.lpdGroupBox.Name = "lpdGroupBox";
            this.lpdGroupBox.Size = new System.Drawing.Size(387, 49);
            this.lpdGroupBox.TabIndex = 12;
            this.lpdGroupBox.TabStop = false;
            this.lpdGroupBox.Text = "LPD";
            // 
            // label10
            // 
            this.label10.AutoSize = true;
            this.label10.Location = new System.Drawing.Point(27, 22);
            this.label10.Name = "label10";
            this.label10.Size = new System.Drawing.Size(29, 13);
            this.label10.TabIndex = 14;
            this.label10.Text = "Port:";
            // 
            // lpdPortTextBox
            // 
            this.lpdPortTextBox.Location = new System.Drawing.Point(61, 19);
            this.lpdPortTextBox.Name = "lpdPortTextBox";
            this.lpdPortTextBox.Size = new System.Drawing.Size(120, 20);
            this.lpdPortTextBox.TabIndex = 10;
            // 
            // label12
            // 
            this.label12.AutoSize = true;
            this.label12.Location = new System.Drawing.Point(313, 22);
            this.label12.Name = "label12";
            this.label12.Size = new System.Drawing.Size(47, 13);
            this.label12.TabIndex = 3;
            this.label12.Text = "seconds";
            // 
            // sk5AddressTextBox
            // 
            this.sk5AddressTextBox.Location = new System.Drawing.Point(187, 17);
            this.sk5AddressTextBox.Name = "sk5AddressTextBox";
            this.sk5AddressTextBox.Size = new System.Drawing.Size(90, 20);
            this.sk5AddressTextBox.TabIndex = 6;
            // 
            // kaIntervalNumUpDown
            // 
            this.kaIntervalNumUpDown.Location = new System.Drawing.Point(231, 20);
            this.kaIntervalNumUpDown.Maximum = new decimal(new int[] {
            1000000,
            0,
            0,
            0});
            this.kaIntervalNumUpDown.Name = "kaIntervalNumUpDown";
            this.kaIntervalNumUpDown.Size = new System.Drawing.Size(76, 20);
            this.kaIntervalNumUpDown.TabIndex = 2;
            // 
            // label11
            // 
            this.label11.AutoSize = true;
            this.label11.Location = new System.Drawing.Point(180, 22);
            this.label11.Name = "label11";
            this.label11.Size = new System.Drawing.Size(45, 13);
            this.label11.TabIndex = 1;
            this.label11.Text = "Interval:";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(283, 20);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(29, 13);
            this.label4.TabIndex = 3;
            this.label4.Text = "Port:";
            // 
            // sk4PortTextBox
            // 
            this.sk4PortTextBox.Location = new System.Drawing.Point(318, 17);
            this.sk4PortTextBox.Name = "sk4PortTextBox";
            this.sk4PortTextBox.Size = new System.Drawing.Size(50, 20);
            this.sk4PortTextBox.TabIndex = 8;
            // 
            // keepAliveGroupBox
            // 
            this.keepAliveGroupBox.Controls.Add(this.label12);
            this.keepAliveGroupBox.Controls.Add(this.kaIntervalNumUpDown);
            this.keepAliveGroupBox.Controls.Add(this.label11);
            this.keepAliveGroupBox.Controls.Add(this.kaModeComboBox);
            this.keepAliveGroupBox.Location = new System.Drawing.Point(4, 301);
            this.keepAliveGroupBox.Name = "keepAliveGroupBox";
            this.keepAliveGroupBox.Size = new System.Drawing.Size(387, 72);
            this.keepAliveGroupBox.TabIndex = 11;
            this.keepAliveGroupBox.TabStop = false;
            this.keepAliveGroupBox.Text = "Keep-Alive Mode";
            // 
            // kaModeComboBox
            // 
            this.kaModeComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.kaModeComboBox.FormattingEnabled = true;
            this.kaModeComboBox.Items.AddRange(new object[] {
            "None",
            "Time-Mark",
            "No-op"});
            this.kaModeComboBox.Location = new System.Drawing.Point(10, 19);
            this.kaModeComboBox.Name = "kaModeComboBox";
            this.kaModeComboBox.Size = new System.Drawing.Size(121, 21);
            this.kaModeComboBox.TabIndex = 0;
            this.kaModeComboBox.SelectedIndexChanged += new System.EventHandler(this.kaModeComboBox_SelectedIndexChanged);
            // 
            // sk5PortTextBox
            // 
            this.sk5PortTextBox.Location = new System.Drawing.Point(318, 17);
            this.sk5PortTextBox.Name = "sk5PortTextBox";
            this.sk5PortTextBox.Size = new System.Drawing.Size(50, 20);
            this.sk5PortTextBox.TabIndex = 8;
            // 
            // ftpGroupBox
            // 
            this.ftpGroupBox.Controls.Add(this.ftpEnabledCheckBox);
            this.ftpGroupBox.Controls.Add(this.label8);
            this.ftpGroupBox.Controls.Add(this.ftpAddressTextBox);
            this.ftpGroupBox.Controls.Add(this.label9);
            this.ftpGroupBox.Controls.Add(this.ftpPortTextBox);
            this.ftpGroupBox.Location = new System.Drawing.Point(4, 191);
            this.ftpGroupBox.Name = "ftpGroupBox";
            this.ftpGroupBox.Size = new System.Drawing.Size(387, 49);
            this.ftpGroupBox.TabIndex = 10;
            this.ftpGroupBox.TabStop = false;
            this.ftpGroupBox.Text = "FTP Proxy Server";
            // 
            // sk5ClearTextCheckBox
            // 
            this.sk5ClearTextCheckBox.AutoSize = true;
            this.sk5ClearTextCheckBox.Location = new System.Drawing.Point(121, 45);
            this.sk5ClearTextCheckBox.Name = "sk5ClearTextCheckBox";
            this.sk5ClearTextCheckBox.Size = new System.Drawing.Size(167, 17);
            this.sk5ClearTextCheckBox.TabIndex = 11;
            this.sk5ClearTextCheckBox.Text = "Use Clear-Text Authentication";
            this.sk5ClearTextCheckBox.UseVisualStyleBackColor = true;
            this.sk5ClearTextCheckBox.Visible = false;
            this.sk5ClearTextCheckBox.CheckedChanged += new System.EventHandler(this.sk5ClearTextCheckBox_CheckedChanged);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(99, 20);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(82, 13);
            this.label1.TabIndex = 1;
            this.label1.Text = "Server Address:";
            // 
            // tnAddressTextBox
            // 
            this.tnAddressTextBox.Location = new System.Drawing.Point(187, 17);
            this.tnAddressTextBox.Name = "tnAddressTextBox";
            this.tnAddressTextBox.Size = new System.Drawing.Size(90, 20);
            this.tnAddressTextBox.TabIndex = 2;
            // 
            // sk5PasswordTextBox
            // 
            this.sk5PasswordTextBox.Location = new System.Drawing.Point(187, 95);
            this.sk5PasswordTextBox.Name = "sk5PasswordTextBox";
            this.sk5PasswordTextBox.Size = new System.Drawing.Size(120, 20);
            this.sk5PasswordTextBox.TabIndex = 9;
            this.sk5PasswordTextBox.UseSystemPasswordChar = true;
            this.sk5PasswordTextBox.Visible = false;
            // 
            // tnEnabledCheckBox
            // 
            this.tnEnabledCheckBox.AutoSize = true;
            this.tnEnabledCheckBox.Location = new System.Drawing.Point(10, 19);
            this.tnEnabledCheckBox.Name = "tnEnabledCheckBox";
            this.tnEnabledCheckBox.Size = new System.Drawing.Size(65, 17);
            this.tnEnabledCheckBox.TabIndex = 0;
            this.tnEnabledCheckBox.Text = "Enabled";
            this.tnEnabledCheckBox.UseVisualStyleBackColor = true;
            this.tnEnabledCheckBox.CheckedChanged += new System.EventHandler(this.tnEnabledCheckBox_CheckedChanged);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(283, 20);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(29, 13);
            this.label2.TabIndex = 3;
            this.label2.Text = "Port:";
            // 
            // tnPortTextBox
            // 
            this.tnPortTextBox.Location = new System.Drawing.Point(318, 17);
            this.tnPortTextBox.Name = "tnPortTextBox";
            this.tnPortTextBox.Size = new System.Drawing.Size(50, 20);
            this.tnPortTextBox.TabIndex = 4;
            // 
            // socksGroupBox
            // 
            this.socksGroupBox.Controls.Add(this.skEnabledCheckBox);
            this.socksGroupBox.Controls.Add(this.sk4RadioButton);
            this.socksGroupBox.Controls.Add(this.sk5RadioButton);
            this.socksGroupBox.Controls.Add(this.label3);
            this.socksGroupBox.Controls.Add(this.sk4AddressTextBox);
            this.socksGroupBox.Controls.Add(this.sk5AddressTextBox);
            this.socksGroupBox.Controls.Add(this.label4);
            this.socksGroupBox.Controls.Add(this.sk4PortTextBox);
            this.socksGroupBox.Controls.Add(this.sk5PortTextBox);
            this.socksGroupBox.Controls.Add(this.sk5ClearTextCheckBox);
            this.socksGroupBox.Controls.Add(this.label5);
            this.socksGroupBox.Controls.Add(this.sk4UserNameTextBox);
            this.socksGroupBox.Controls.Add(this.label6);
            this.socksGroupBox.Controls.Add(this.sk5UserNameTextBox);
            this.socksGroupBox.Controls.Add(this.label7);
            this.socksGroupBox.Controls.Add(this.sk5PasswordTextBox);
            this.socksGroupBox.Location = new System.Drawing.Point(4, 59);
            this.socksGroupBox.Name = "socksGroupBox";
            this.socksGroupBox.Size = new System.Drawing.Size(387, 126);
            this.socksGroupBox.TabIndex = 9;
            this.socksGroupBox.TabStop = false;
            this.socksGroupBox.Text = "SOCKS Proxy Server";
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(118, 46);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(63, 13);
            this.label5.TabIndex = 5;
            this.label5.Text = "User Name:";
            // 
            // sk4UserNameTextBox
            // 
            this.sk4UserNameTextBox.Location = new System.Drawing.Point(187, 43);
            this.sk4UserNameTextBox.Name = "sk4UserNameTextBox";
            this.sk4UserNameTextBox.Size = new System.Drawing.Size(120, 20);
            this.sk4UserNameTextBox.TabIndex = 6;
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(118, 72);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(63, 13);
            this.label6.TabIndex = 5;
            this.label6.Text = "User Name:";
            this.label6.Visible = false;
            // 
            // sk5UserNameTextBox
            // 
            this.sk5UserNameTextBox.Location = new System.Drawing.Point(187, 69);
            this.sk5UserNameTextBox.Name = "sk5UserNameTextBox";
            this.sk5UserNameTextBox.Size = new System.Drawing.Size(120, 20);
            this.sk5UserNameTextBox.TabIndex = 6;
            this.sk5UserNameTextBox.Visible = false;
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(125, 98);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(56, 13);
            this.label7.TabIndex = 5;
            this.label7.Text = "Password:";
            this.label7.Visible = false;
            // 
            // telnetGroupBox
            // 
            this.telnetGroupBox.Controls.Add(this.tnEnabledCheckBox);
            this.telnetGroupBox.Controls.Add(this.label1);
            this.telnetGroupBox.Controls.Add(this.tnAddressTextBox);
            this.telnetGroupBox.Controls.Add(this.label2);
            this.telnetGroupBox.Controls.Add(this.tnPortTextBox);
            this.telnetGroupBox.Location = new System.Drawing.Point(4, 4);
            this.telnetGroupBox.Name = "telnetGroupBox";
            this.telnetGroupBox.Size = new System.Drawing.Size(387, 49);
            this.telnetGroupBox.TabIndex = 8;
            this.telnetGroupBox.TabStop = false;
            this.telnetGroupBox.Text = "Telnet Proxy Server";
            // 
            // TcpipAdvancedPage
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.lpdGroupBox);
            this.Controls.Add(this.keepAliveGroupBox);
            this.Controls.Add(this.ftpGroupBox);
            this.Controls.Add(this.socksGroupBox);
            this.Controls.Add(this.telnetGroupBox);
            this.Name = "TcpipAdvancedPage";
            this.Load += new System.EventHandler(this.TcpipAdvancedPage_Load);
            this.lpdGroupBox.ResumeLayout(false);
            this.lpdGroupBox.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.kaIntervalNumUpDown)).EndInit();
            this.keepAliveGroupBox.ResumeLayout(false);
            this.keepAliveGroupBox.PerformLayout();
            this.ftpGroupBox.ResumeLayout(false);
            this.ftpGroupBox.PerformLayout();
            this.socksGroupBox.ResumeLayout(false);
            this.socksGroupBox.PerformLayout();
            this.telnetGroupBox.ResumeLayout(false);
            this.telnetGroupBox.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.ToolTip toolTip1;
        private System.Windows.Forms.CheckBox ftpEnabledCheckBox;
        private System.Windows.Forms.CheckBox skEnabledCheckBox;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.TextBox ftpAddressTextBox;
        private System.Windows.Forms.RadioButton sk5RadioButton;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.TextBox ftpPortTextBox;
        private System.Windows.Forms.RadioButton sk4RadioButton;
        private System.Windows.Forms.TextBox sk4AddressTextBox;
        private System.Windows.Forms.GroupBox lpdGroupBox;
        private System.Windows.Forms.Label label10;
        private System.Windows.Forms.TextBox lpdPortTextBox;
        private System.Windows.Forms.Label label12;
        private System.Windows.Forms.TextBox sk5AddressTextBox;
        private System.Windows.Forms.NumericUpDown kaIntervalNumUpDown;
        private System.Windows.Forms.Label label11;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.TextBox sk4PortTextBox;
        private System.Windows.Forms.GroupBox keepAliveGroupBox;
        private System.Windows.Forms.ComboBox kaModeComboBox;
        private System.Windows.Forms.TextBox sk5PortTextBox;
        private System.Windows.Forms.GroupBox ftpGroupBox;
        private System.Windows.Forms.CheckBox sk5ClearTextCheckBox;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox tnAddressTextBox;
        private System.Windows.Forms.TextBox sk5PasswordTextBox;
        private System.Windows.Forms.CheckBox tnEnabledCheckBox;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox tnPortTextBox;
        private System.Windows.Forms.GroupBox socksGroupBox;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.TextBox sk4UserNameTextBox;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.TextBox sk5UserNameTextBox;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.GroupBox telnetGroupBox;
    }
}
