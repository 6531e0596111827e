namespace Brimelio.Manager.Plugins.SolrizaPlugin.Console
{
    partial class TcpipHostForm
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
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.caseSensitiveCheckBox = new System.Windows.Forms.CheckBox();
            this.useWindCredCheckBox = new System.Windows.Forms.CheckBox();
            this.doSSOCheckBox = new System.Windows.Forms.CheckBox();
            this.secureGroupBox = new System.Windows.Forms.GroupBox();
            this.telnetSslPortTextBox = new System.Windows.Forms.TextBox();
            this.label9 = new System.Windows.Forms.Label();
            this.useSslCheckBox = new System.Windows.Forms.CheckBox();
            this.label8 = new System.Windows.Forms.Label();
            this.securityGroupBox = new System.Windows.Forms.GroupBox();
            this.passwordTextBox2 = new System.Windows.Forms.TextBox();
            this.label7 = new System.Windows.Forms.Label();
            this.passwordTextBox1 = new System.Windows.Forms.TextBox();
            this.userIdTextBox = new System.Windows.Forms.TextBox();
            this.label6 = new System.Windows.Forms.Label();
            this.cancelButton = new System.Windows.Forms.Button();
            this.okButton = new System.Windows.Forms.Button();
            this.systemNameTextBox = new System.Windows.Forms.TextBox();
            this.svrMapPortTextBox = new System.Windows.Forms.TextBox();
            this.label5 = new System.Windows.Forms.Label();
            this.hostGroupBox = new System.Windows.Forms.GroupBox();
            this.ftpPortTextBox = new System.Windows.Forms.TextBox();
            this.label4 = new System.Windows.Forms.Label();
            this.telnetPortTextBox = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.addressTextBox = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.testButton = new System.Windows.Forms.Button();
            this.secureGroupBox.SuspendLayout();
            this.securityGroupBox.SuspendLayout();
            this.hostGroupBox.SuspendLayout();
            this.SuspendLayout();
            // 
            // caseSensitiveCheckBox
            // 
            this.caseSensitiveCheckBox.AutoSize = true;
            this.caseSensitiveCheckBox.Location = new System.Drawing.Point(261, 45);
            this.caseSensitiveCheckBox.Name = "caseSensitiveCheckBox";
            this.caseSensitiveCheckBox.Size = new System.Drawing.Size(94, 17);
            this.caseSensitiveCheckBox.TabIndex = 14;
            this.caseSensitiveCheckBox.Text = "Case-sensitive";
            this.toolTip.SetToolTip(this.caseSensitiveCheckBox, "Enable/Disable case-sensitivity for password.");
            this.caseSensitiveCheckBox.UseVisualStyleBackColor = true;
            // 
            // useWindCredCheckBox
            // 
            this.useWindCredCheckBox.AutoSize = true;
            this.useWindCredCheckBox.Location = new System.Drawing.Point(32, 73);
            this.useWindCredCheckBox.Name = "useWindCredCheckBox";
            this.useWindCredCheckBox.Size = new System.Drawing.Size(186, 17);
            this.useWindCredCheckBox.TabIndex = 4;
            this.useWindCredCheckBox.Text = "Use Windows credentials for SSO";
            this.useWindCredCheckBox.UseVisualStyleBackColor = true;
            // 
            // doSSOCheckBox
            // 
            this.doSSOCheckBox.AutoSize = true;
            this.doSSOCheckBox.Location = new System.Drawing.Point(13, 50);
            this.doSSOCheckBox.Name = "doSSOCheckBox";
            this.doSSOCheckBox.Size = new System.Drawing.Size(205, 17);
            this.doSSOCheckBox.TabIndex = 3;
            this.doSSOCheckBox.Text = "Use Kerberos for Single sign-on (SSO)";
            this.doSSOCheckBox.UseVisualStyleBackColor = true;
            this.doSSOCheckBox.CheckedChanged += new System.EventHandler(this.kerberosCheckBox_CheckedChanged);
            // 
            // secureGroupBox
            // 
            this.secureGroupBox.Controls.Add(this.useWindCredCheckBox);
            this.secureGroupBox.Controls.Add(this.doSSOCheckBox);
            this.secureGroupBox.Controls.Add(this.telnetSslPortTextBox);
            this.secureGroupBox.Controls.Add(this.label9);
            this.secureGroupBox.Controls.Add(this.useSslCheckBox);
            this.secureGroupBox.Location = new System.Drawing.Point(12, 272);
            this.secureGroupBox.Name = "secureGroupBox";
            this.secureGroupBox.Size = new System.Drawing.Size(370, 100);
            this.secureGroupBox.TabIndex = 10;
            this.secureGroupBox.TabStop = false;
            this.secureGroupBox.Text = "SolriZa Secure Options";
            // 
            // telnetSslPortTextBox
            // 
            this.telnetSslPortTextBox.Location = new System.Drawing.Point(187, 18);
            this.telnetSslPortTextBox.Name = "telnetSslPortTextBox";
            this.telnetSslPortTextBox.Size = new System.Drawing.Size(65, 20);
            this.telnetSslPortTextBox.TabIndex = 2;
            // 
            // label9
            // 
            this.label9.AutoSize = true;
            this.label9.Location = new System.Drawing.Point(96, 21);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(85, 13);
            this.label9.TabIndex = 1;
            this.label9.Text = "SSL Telnet Port:";
            // 
            // useSslCheckBox
            // 
            this.useSslCheckBox.AutoSize = true;
            this.useSslCheckBox.Location = new System.Drawing.Point(13, 20);
            this.useSslCheckBox.Name = "useSslCheckBox";
            this.useSslCheckBox.Size = new System.Drawing.Size(68, 17);
            this.useSslCheckBox.TabIndex = 0;
            this.useSslCheckBox.Text = "Use SSL";
            this.useSslCheckBox.UseVisualStyleBackColor = true;
            this.useSslCheckBox.CheckedChanged += new System.EventHandler(this.useSslCheckBox_CheckedChanged);
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Location = new System.Drawing.Point(10, 71);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(94, 13);
            this.label8.TabIndex = 13;
            this.label8.Text = "Confirm Password:";
            // 
            // securityGroupBox
            // 
            this.securityGroupBox.Controls.Add(this.caseSensitiveCheckBox);
            this.securityGroupBox.Controls.Add(this.label8);
            this.securityGroupBox.Controls.Add(this.passwordTextBox2);
            this.securityGroupBox.Controls.Add(this.label7);
            this.securityGroupBox.Controls.Add(this.passwordTextBox1);
            this.securityGroupBox.Controls.Add(this.userIdTextBox);
            this.securityGroupBox.Controls.Add(this.label6);
            this.securityGroupBox.Location = new System.Drawing.Point(12, 166);
            this.securityGroupBox.Name = "securityGroupBox";
            this.securityGroupBox.Size = new System.Drawing.Size(370, 100);
            this.securityGroupBox.TabIndex = 9;
            this.securityGroupBox.TabStop = false;
            this.securityGroupBox.Text = "Security";
            // 
            // passwordTextBox2
            // 
            this.passwordTextBox2.Enabled = false;
            this.passwordTextBox2.Location = new System.Drawing.Point(116, 68);
            this.passwordTextBox2.Name = "passwordTextBox2";
            this.passwordTextBox2.Size = new System.Drawing.Size(130, 20);
            this.passwordTextBox2.TabIndex = 12;
            this.passwordTextBox2.Text = "password";
            this.passwordTextBox2.UseSystemPasswordChar = true;
            this.passwordTextBox2.Leave += new System.EventHandler(this.passwordTextBox2_Leave);
            this.passwordTextBox2.EnabledChanged += new System.EventHandler(this.passwordTextBox2_EnabledChanged);
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(10, 45);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(56, 13);
            this.label7.TabIndex = 11;
            this.label7.Text = "Password:";
            // 
            // passwordTextBox1
            // 
            this.passwordTextBox1.Location = new System.Drawing.Point(116, 42);
            this.passwordTextBox1.Name = "passwordTextBox1";
            this.passwordTextBox1.Size = new System.Drawing.Size(130, 20);
            this.passwordTextBox1.TabIndex = 10;
            this.passwordTextBox1.Text = "password";
            this.passwordTextBox1.UseSystemPasswordChar = true;
            this.passwordTextBox1.TextChanged += new System.EventHandler(this.passwordTextBox1_TextChanged);
            this.passwordTextBox1.EnabledChanged += new System.EventHandler(this.passwordTextBox1_EnabledChanged);
            this.passwordTextBox1.Validating += new System.ComponentModel.CancelEventHandler(this.passwordTextBox1_Validating);
            // 
            // userIdTextBox
            // 
            this.userIdTextBox.Location = new System.Drawing.Point(116, 16);
            this.userIdTextBox.Name = "userIdTextBox";
            this.userIdTextBox.Size = new System.Drawing.Size(130, 20);
            this.userIdTextBox.TabIndex = 9;
            this.userIdTextBox.TextChanged += new System.EventHandler(this.userIdTextBox_TextChanged);
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(10, 19);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(46, 13);
            this.label6.TabIndex = 8;
            this.label6.Text = "User ID:";
            // 
            // cancelButton
            // 
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Location = new System.Drawing.Point(307, 378);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(75, 23);
            this.cancelButton.TabIndex = 11;
            this.cancelButton.Text = "&Cancel";
            this.cancelButton.UseVisualStyleBackColor = true;
            this.cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
            // 
            // okButton
            // 
            this.okButton.Location = new System.Drawing.Point(226, 378);
            this.okButton.Name = "okButton";
            this.okButton.Size = new System.Drawing.Size(75, 23);
            this.okButton.TabIndex = 12;
            this.okButton.Text = "&OK";
            this.okButton.UseVisualStyleBackColor = true;
            this.okButton.Click += new System.EventHandler(this.okButton_Click);
            // 
            // systemNameTextBox
            // 
            this.systemNameTextBox.Location = new System.Drawing.Point(116, 13);
            this.systemNameTextBox.Name = "systemNameTextBox";
            this.systemNameTextBox.Size = new System.Drawing.Size(140, 20);
            this.systemNameTextBox.TabIndex = 1;
            // 
            // svrMapPortTextBox
            // 
            this.svrMapPortTextBox.Location = new System.Drawing.Point(116, 120);
            this.svrMapPortTextBox.Name = "svrMapPortTextBox";
            this.svrMapPortTextBox.Size = new System.Drawing.Size(65, 20);
            this.svrMapPortTextBox.TabIndex = 9;
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(10, 123);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(102, 13);
            this.label5.TabIndex = 8;
            this.label5.Text = "Server Mapper Port:";
            // 
            // hostGroupBox
            // 
            this.hostGroupBox.Controls.Add(this.svrMapPortTextBox);
            this.hostGroupBox.Controls.Add(this.label5);
            this.hostGroupBox.Controls.Add(this.ftpPortTextBox);
            this.hostGroupBox.Controls.Add(this.label4);
            this.hostGroupBox.Controls.Add(this.telnetPortTextBox);
            this.hostGroupBox.Controls.Add(this.label3);
            this.hostGroupBox.Controls.Add(this.addressTextBox);
            this.hostGroupBox.Controls.Add(this.label2);
            this.hostGroupBox.Controls.Add(this.label1);
            this.hostGroupBox.Controls.Add(this.systemNameTextBox);
            this.hostGroupBox.Location = new System.Drawing.Point(12, 11);
            this.hostGroupBox.Name = "hostGroupBox";
            this.hostGroupBox.Size = new System.Drawing.Size(370, 149);
            this.hostGroupBox.TabIndex = 8;
            this.hostGroupBox.TabStop = false;
            // 
            // ftpPortTextBox
            // 
            this.ftpPortTextBox.Location = new System.Drawing.Point(116, 93);
            this.ftpPortTextBox.Name = "ftpPortTextBox";
            this.ftpPortTextBox.Size = new System.Drawing.Size(65, 20);
            this.ftpPortTextBox.TabIndex = 7;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(10, 96);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(52, 13);
            this.label4.TabIndex = 6;
            this.label4.Text = "FTP Port:";
            // 
            // telnetPortTextBox
            // 
            this.telnetPortTextBox.Location = new System.Drawing.Point(116, 66);
            this.telnetPortTextBox.Name = "telnetPortTextBox";
            this.telnetPortTextBox.Size = new System.Drawing.Size(65, 20);
            this.telnetPortTextBox.TabIndex = 5;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(10, 69);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(62, 13);
            this.label3.TabIndex = 4;
            this.label3.Text = "Telnet Port:";
            // 
            // addressTextBox
            // 
            this.addressTextBox.Location = new System.Drawing.Point(116, 39);
            this.addressTextBox.Name = "addressTextBox";
            this.addressTextBox.Size = new System.Drawing.Size(140, 20);
            this.addressTextBox.TabIndex = 3;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(10, 42);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(73, 13);
            this.label2.TabIndex = 2;
            this.label2.Text = "Host Address:";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(10, 16);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(100, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "Host System Name:";
            // 
            // testButton
            // 
            this.testButton.Location = new System.Drawing.Point(12, 377);
            this.testButton.Name = "testButton";
            this.testButton.Size = new System.Drawing.Size(104, 23);
            this.testButton.TabIndex = 13;
            this.testButton.Text = "&Test Connection";
            this.testButton.UseVisualStyleBackColor = true;
            this.testButton.Visible = false;
            this.testButton.Click += new System.EventHandler(this.testButton_Click);
            // 
            // TcpipHostForm
            // 
            this.AcceptButton = this.okButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.cancelButton;
            this.ClientSize = new System.Drawing.Size(394, 413);
            this.Controls.Add(this.secureGroupBox);
            this.Controls.Add(this.securityGroupBox);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.hostGroupBox);
            this.Controls.Add(this.testButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "TcpipHostForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Text = "TCP/IP Host System";
            this.secureGroupBox.ResumeLayout(false);
            this.secureGroupBox.PerformLayout();
            this.securityGroupBox.ResumeLayout(false);
            this.securityGroupBox.PerformLayout();
            this.hostGroupBox.ResumeLayout(false);
            this.hostGroupBox.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.ToolTip toolTip;
        private System.Windows.Forms.CheckBox caseSensitiveCheckBox;
        private System.Windows.Forms.CheckBox useWindCredCheckBox;
        private System.Windows.Forms.CheckBox doSSOCheckBox;
        private System.Windows.Forms.GroupBox secureGroupBox;
        private System.Windows.Forms.TextBox telnetSslPortTextBox;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.CheckBox useSslCheckBox;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.GroupBox securityGroupBox;
        private System.Windows.Forms.TextBox passwordTextBox2;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.TextBox passwordTextBox1;
        private System.Windows.Forms.TextBox userIdTextBox;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Button cancelButton;
        private System.Windows.Forms.Button okButton;
        private System.Windows.Forms.TextBox systemNameTextBox;
        private System.Windows.Forms.TextBox svrMapPortTextBox;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.GroupBox hostGroupBox;
        private System.Windows.Forms.TextBox ftpPortTextBox;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.TextBox telnetPortTextBox;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.TextBox addressTextBox;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button testButton;
    }
}
