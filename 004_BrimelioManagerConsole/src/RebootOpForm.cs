/*
 * Modal dialog that asks for a wait, in seconds, before a remote reboot or halt. The constructor
 * flag only changes the title. After the dialog closes, the caller reads `Valid` to learn whether
 * Proceed was pressed and reads `Timeout` for the delay.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Brimelio.Manager.Common;

namespace Brimelio.Manager.Console
{
	public class RebootOpForm : Form
	{
		private Label label1;
		private NumericUpDown nudTimeout;
		private TextBox textBox1;
		private Button bCancel;
		private Button bProceed;
		private Label label2;
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Only `bProceed_Click` sets this true. Closing from the title bar leaves it false.
		/// </summary>
		bool valid = false;
		public bool Valid { get { return valid; } }

		/// <summary>
		/// Truncates the decimal spinner value, which stays between the default minimum of 0 and
		/// the designer maximum of 360.
		/// </summary>
		public int Timeout { get { return (int)nudTimeout.Value; } }

		public RebootOpForm(bool reboot)
		{
			InitializeComponent();
			if(reboot) this.Text = "System shutdown : Reboot";
			else this.Text = "System shutdown : Halt";
		}

		private void bProceed_Click(object sender, EventArgs e)
		{
			valid = true;
			Close();
		}

		private void bCancel_Click(object sender, EventArgs e)
		{
			valid = false;
			Close();
		}
		
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RebootOpForm));
			this.label1 = new System.Windows.Forms.Label();
			this.nudTimeout = new System.Windows.Forms.NumericUpDown();
			this.textBox1 = new System.Windows.Forms.TextBox();
			this.bCancel = new System.Windows.Forms.Button();
			this.bProceed = new System.Windows.Forms.Button();
			this.label2 = new System.Windows.Forms.Label();
			((System.ComponentModel.ISupportInitialize)(this.nudTimeout)).BeginInit();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(12, 61);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(54, 13);
			this.label1.TabIndex = 13;
			this.label1.Text = "Timeout : ";
			// 
			// nudTimeout
			// 
			this.nudTimeout.Location = new System.Drawing.Point(72, 59);
			this.nudTimeout.Maximum = new decimal(new int[] {
            360,
            0,
            0,
            0});
			this.nudTimeout.Name = "nudTimeout";
			this.nudTimeout.Size = new System.Drawing.Size(120, 20);
			this.nudTimeout.TabIndex = 12;
			// 
			// textBox1
			// 
			this.textBox1.BackColor = System.Drawing.SystemColors.Control;
			this.textBox1.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.textBox1.Location = new System.Drawing.Point(12, 12);
			this.textBox1.Multiline = true;
			this.textBox1.Name = "textBox1";
			this.textBox1.Size = new System.Drawing.Size(282, 46);
			this.textBox1.TabIndex = 11;
			this.textBox1.Text = "Remotely shutdown the client(s).\r\n\r\nSpecify an optional wait period before the sh" +
    "utdown.";
			// 
			// bCancel
			// 
			this.bCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.bCancel.Location = new System.Drawing.Point(227, 100);
			this.bCancel.Name = "bCancel";
			this.bCancel.Size = new System.Drawing.Size(67, 23);
			this.bCancel.TabIndex = 10;
			this.bCancel.Text = "&Cancel";
			this.bCancel.UseVisualStyleBackColor = true;
			this.bCancel.Click += new System.EventHandler(this.bCancel_Click);
			// 
			// bProceed
			// 
			this.bProceed.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.bProceed.Location = new System.Drawing.Point(156, 100);
			this.bProceed.Name = "bProceed";
			this.bProceed.Size = new System.Drawing.Size(65, 23);
			this.bProceed.TabIndex = 9;
			this.bProceed.Text = "&Proceed";
			this.bProceed.UseVisualStyleBackColor = true;
			this.bProceed.Click += new System.EventHandler(this.bProceed_Click);
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.Location = new System.Drawing.Point(198, 61);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(47, 13);
			this.label2.TabIndex = 14;
			this.label2.Text = "seconds";
			// 
			// RebootOpForm
			// 
			this.AcceptButton = this.bProceed;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.bCancel;
			this.ClientSize = new System.Drawing.Size(306, 133);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.nudTimeout);
			this.Controls.Add(this.textBox1);
			this.Controls.Add(this.bCancel);
			this.Controls.Add(this.bProceed);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.KeyPreview = true;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "RebootOpForm";
			this.ShowIcon = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "System shutdown";
			((System.ComponentModel.ISupportInitialize)(this.nudTimeout)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion
	}
}
