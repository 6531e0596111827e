/*
 * Shows a read-only property sheet for a recovery client. The constructor copies its version, MAC,
 * IP and disk type into text boxes, and adds a size line when the disk capacity is positive.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using Brimelio.Manager.Common;

namespace Brimelio.Manager.Console.Recovery
{
	public class RcvInfoForm : System.Windows.Forms.Form
	{
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.TextBox tbVersion;
		private System.Windows.Forms.Label lbHdSize;
		private System.Windows.Forms.TextBox tbHdType;
		private System.Windows.Forms.Label lbHdType;
		private System.Windows.Forms.TextBox tbHdSize;
		private System.Windows.Forms.Label lbVersion;
		/// <summary>
		/// Besides its click handler, Close is the form's CancelButton with a Cancel result, so
		/// Escape also dismisses the form.
		/// </summary>
		private System.Windows.Forms.Button bClose;
		private System.Windows.Forms.TextBox tbMacAddress;
		private System.Windows.Forms.Label lbMacAddress;
		private System.Windows.Forms.TextBox tbIpAddress;
		private System.Windows.Forms.Label lbIpAddress;
		
		public RcvInfoForm(RecoveryClient rcv)
		{
            InitializeComponent();
			
			tbVersion.Text = rcv.Version;
			tbMacAddress.Text = rcv.MAC;
			tbIpAddress.Text = rcv.IP;
			tbHdType.Text = rcv.HDDType;
			// This is integer division by 2048 with any remainder dropped, so 4194304 shows "2048
			// MB". A capacity of zero or less leaves the box empty.
			if(rcv.HDDCapacity>0) tbHdSize.Text = ((rcv.HDDCapacity/2048L).ToString())+" MB";
		}

        private void bClose_Click(object sender, System.EventArgs e)
        {
            Close();
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		#endregion

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RcvInfoForm));
			this.tbVersion = new System.Windows.Forms.TextBox();
			this.lbHdSize = new System.Windows.Forms.Label();
			this.tbHdType = new System.Windows.Forms.TextBox();
			this.lbHdType = new System.Windows.Forms.Label();
			this.tbHdSize = new System.Windows.Forms.TextBox();
			this.lbVersion = new System.Windows.Forms.Label();
			this.bClose = new System.Windows.Forms.Button();
			this.tbMacAddress = new System.Windows.Forms.TextBox();
			this.lbMacAddress = new System.Windows.Forms.Label();
			this.tbIpAddress = new System.Windows.Forms.TextBox();
			this.lbIpAddress = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// tbVersion
			// 
			this.tbVersion.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.tbVersion.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.tbVersion.ForeColor = System.Drawing.SystemColors.WindowText;
			this.tbVersion.Location = new System.Drawing.Point(93, 9);
			this.tbVersion.Margin = new System.Windows.Forms.Padding(0, 4, 4, 4);
			this.tbVersion.Name = "tbVersion";
			this.tbVersion.ReadOnly = true;
			this.tbVersion.Size = new System.Drawing.Size(254, 13);
			this.tbVersion.TabIndex = 2;
			// 
			// lbHdSize
			// 
			this.lbHdSize.AutoSize = true;
			this.lbHdSize.Location = new System.Drawing.Point(14, 93);
			this.lbHdSize.Margin = new System.Windows.Forms.Padding(4, 4, 2, 4);
			this.lbHdSize.Name = "lbHdSize";
			this.lbHdSize.Size = new System.Drawing.Size(57, 13);
			this.lbHdSize.TabIndex = 9;
			this.lbHdSize.Text = "HDD Size:";
			// 
			// tbHdType
			// 
			this.tbHdType.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.tbHdType.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.tbHdType.ForeColor = System.Drawing.SystemColors.WindowText;
			this.tbHdType.Location = new System.Drawing.Point(93, 72);
			this.tbHdType.Margin = new System.Windows.Forms.Padding(0, 4, 4, 4);
			this.tbHdType.Name = "tbHdType";
			this.tbHdType.ReadOnly = true;
			this.tbHdType.Size = new System.Drawing.Size(254, 13);
			this.tbHdType.TabIndex = 8;
			// 
			// lbHdType
			// 
			this.lbHdType.AutoSize = true;
			this.lbHdType.Location = new System.Drawing.Point(14, 72);
			this.lbHdType.Margin = new System.Windows.Forms.Padding(4, 4, 2, 4);
			this.lbHdType.Name = "lbHdType";
			this.lbHdType.Size = new System.Drawing.Size(61, 13);
			this.lbHdType.TabIndex = 7;
			this.lbHdType.Text = "HDD Type:";
			// 
			// tbHdSize
			// 
			this.tbHdSize.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.tbHdSize.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.tbHdSize.ForeColor = System.Drawing.SystemColors.WindowText;
			this.tbHdSize.Location = new System.Drawing.Point(93, 93);
			this.tbHdSize.Margin = new System.Windows.Forms.Padding(0, 4, 4, 4);
			this.tbHdSize.Name = "tbHdSize";
			this.tbHdSize.ReadOnly = true;
			this.tbHdSize.Size = new System.Drawing.Size(254, 13);
			this.tbHdSize.TabIndex = 10;
			// 
			// lbVersion
			// 
			this.lbVersion.AutoSize = true;
			this.lbVersion.Location = new System.Drawing.Point(14, 9);
			this.lbVersion.Margin = new System.Windows.Forms.Padding(4, 4, 2, 4);
			this.lbVersion.Name = "lbVersion";
			this.lbVersion.Size = new System.Drawing.Size(51, 13);
			this.lbVersion.TabIndex = 1;
			this.lbVersion.Text = "Version : ";
			// 
			// bClose
			// 
			this.bClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.bClose.Location = new System.Drawing.Point(279, 116);
			this.bClose.Margin = new System.Windows.Forms.Padding(4);
			this.bClose.Name = "bClose";
			this.bClose.Size = new System.Drawing.Size(68, 23);
			this.bClose.TabIndex = 0;
			this.bClose.Text = "&Close";
			this.bClose.UseVisualStyleBackColor = true;
			this.bClose.Click += new System.EventHandler(this.bClose_Click);
			// 
			// tbMacAddress
			// 
			this.tbMacAddress.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.tbMacAddress.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.tbMacAddress.ForeColor = System.Drawing.SystemColors.WindowText;
			this.tbMacAddress.Location = new System.Drawing.Point(93, 30);
			this.tbMacAddress.Margin = new System.Windows.Forms.Padding(0, 4, 4, 4);
			this.tbMacAddress.Name = "tbMacAddress";
			this.tbMacAddress.ReadOnly = true;
			this.tbMacAddress.Size = new System.Drawing.Size(254, 13);
			this.tbMacAddress.TabIndex = 4;
			// 
			// lbMacAddress
			// 
			this.lbMacAddress.AutoSize = true;
			this.lbMacAddress.Location = new System.Drawing.Point(14, 30);
			this.lbMacAddress.Margin = new System.Windows.Forms.Padding(4, 4, 2, 4);
			this.lbMacAddress.Name = "lbMacAddress";
			this.lbMacAddress.Size = new System.Drawing.Size(77, 13);
			this.lbMacAddress.TabIndex = 3;
			this.lbMacAddress.Text = "MAC Address :";
			// 
			// tbIpAddress
			// 
			this.tbIpAddress.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.tbIpAddress.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.tbIpAddress.ForeColor = System.Drawing.SystemColors.WindowText;
			this.tbIpAddress.Location = new System.Drawing.Point(93, 51);
			this.tbIpAddress.Margin = new System.Windows.Forms.Padding(0, 4, 4, 4);
			this.tbIpAddress.Name = "tbIpAddress";
			this.tbIpAddress.ReadOnly = true;
			this.tbIpAddress.Size = new System.Drawing.Size(254, 13);
			this.tbIpAddress.TabIndex = 6;
			// 
			// lbIpAddress
			// 
			this.lbIpAddress.AutoSize = true;
			this.lbIpAddress.Location = new System.Drawing.Point(14, 51);
			this.lbIpAddress.Margin = new System.Windows.Forms.Padding(4, 4, 2, 4);
			this.lbIpAddress.Name = "lbIpAddress";
			this.lbIpAddress.Size = new System.Drawing.Size(64, 13);
			this.lbIpAddress.TabIndex = 5;
			this.lbIpAddress.Text = "IP Address :";
			// 
			// RcvInfoForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.bClose;
			this.ClientSize = new System.Drawing.Size(356, 148);
			this.Controls.Add(this.tbVersion);
			this.Controls.Add(this.tbHdType);
			this.Controls.Add(this.lbHdSize);
			this.Controls.Add(this.lbHdType);
			this.Controls.Add(this.lbVersion);
			this.Controls.Add(this.tbIpAddress);
			this.Controls.Add(this.tbMacAddress);
			this.Controls.Add(this.tbHdSize);
			this.Controls.Add(this.lbIpAddress);
			this.Controls.Add(this.lbMacAddress);
			this.Controls.Add(this.bClose);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "RcvInfoForm";
			this.Padding = new System.Windows.Forms.Padding(5);
			this.ShowIcon = false;
			this.Text = "Recovery Client Properties";
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion
	}
}
