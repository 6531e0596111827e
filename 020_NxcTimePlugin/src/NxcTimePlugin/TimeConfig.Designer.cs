namespace NxcTimePlugin
{
    partial class TimeConfig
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TimeConfig));
            this.cbTZ = new System.Windows.Forms.ComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.cbNTP = new System.Windows.Forms.CheckBox();
            this.tbServer = new System.Windows.Forms.TextBox();
            this.nupRefresh = new System.Windows.Forms.NumericUpDown();
            this.bOk = new System.Windows.Forms.Button();
            this.bCancel = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.nupRefresh)).BeginInit();
            this.SuspendLayout();
            // 
            // cbTZ
            // 
            this.cbTZ.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbTZ.FormattingEnabled = true;
            this.cbTZ.Location = new System.Drawing.Point(97, 140);
            this.cbTZ.Name = "cbTZ";
            this.cbTZ.Size = new System.Drawing.Size(260, 21);
            this.cbTZ.TabIndex = 0;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(24, 58);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(71, 13);
            this.label1.TabIndex = 1;
            this.label1.Text = "Time server : ";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(12, 91);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(83, 13);
            this.label2.TabIndex = 2;
            this.label2.Text = "Refresh (hour) : ";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(30, 143);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(62, 13);
            this.label3.TabIndex = 3;
            this.label3.Text = "Time zone :";
            // 
            // cbNTP
            // 
            this.cbNTP.AutoSize = true;
            this.cbNTP.Location = new System.Drawing.Point(33, 22);
            this.cbNTP.Name = "cbNTP";
            this.cbNTP.Size = new System.Drawing.Size(126, 17);
            this.cbNTP.TabIndex = 4;
            this.cbNTP.Text = "Enable NTP/RDATE";
            this.cbNTP.UseVisualStyleBackColor = true;
            this.cbNTP.CheckedChanged += new System.EventHandler(this.cbNTP_CheckedChanged);
            // 
            // tbServer
            // 
            this.tbServer.Location = new System.Drawing.Point(97, 55);
            this.tbServer.Name = "tbServer";
            this.tbServer.Size = new System.Drawing.Size(202, 20);
            this.tbServer.TabIndex = 5;
            // 
            // nupRefresh
            // 
            this.nupRefresh.Location = new System.Drawing.Point(97, 89);
            this.nupRefresh.Name = "nupRefresh";
            this.nupRefresh.Size = new System.Drawing.Size(120, 20);
            this.nupRefresh.TabIndex = 6;
            // 
            // bOk
            // 
            this.bOk.Location = new System.Drawing.Point(201, 186);
            this.bOk.Name = "bOk";
            this.bOk.Size = new System.Drawing.Size(75, 23);
            this.bOk.TabIndex = 10;
            this.bOk.Text = "&Ok";
            this.bOk.UseVisualStyleBackColor = true;
            this.bOk.Click += new System.EventHandler(this.bOk_Click);
            // 
            // bCancel
            // 
            this.bCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.bCancel.Location = new System.Drawing.Point(282, 186);
            this.bCancel.Name = "bCancel";
            this.bCancel.Size = new System.Drawing.Size(75, 23);
            this.bCancel.TabIndex = 9;
            this.bCancel.Text = "&Cancel";
            this.bCancel.UseVisualStyleBackColor = true;
            this.bCancel.Click += new System.EventHandler(this.bCancel_Click);
            // 
            // TimeConfig
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(369, 221);
            this.Controls.Add(this.bOk);
            this.Controls.Add(this.bCancel);
            this.Controls.Add(this.nupRefresh);
            this.Controls.Add(this.tbServer);
            this.Controls.Add(this.cbNTP);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.cbTZ);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "TimeConfig";
            this.Text = "Time Configuration";
            ((System.ComponentModel.ISupportInitialize)(this.nupRefresh)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.ComboBox cbTZ;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.CheckBox cbNTP;
        private System.Windows.Forms.TextBox tbServer;
        private System.Windows.Forms.NumericUpDown nupRefresh;
        private System.Windows.Forms.Button bOk;
        private System.Windows.Forms.Button bCancel;
    }
}
