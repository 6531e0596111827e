/*
 * Asks whether to refresh or reregister and offers a "do not prompt again" checkbox. The caller
 * sets MessageText, shows the dialog, then reads Mode and DoNotPromptAgain. Both buttons carry
 * DialogResult OK, so the dialog result does not tell the two choices apart; only Mode does. Both
 * getters and setters run on the UI thread through Invoke when called from another thread.
 */
using System;
using System.Windows.Forms;

namespace Brimelio.Manager.Console
{
    public class ReregisterDialog : Form
    {
        #region Members

        public enum RefreshMode
        {
            Refresh,
            Reregister
        }

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.Button refreshButton;
        private System.Windows.Forms.Button reregisterButton;
        private System.Windows.Forms.CheckBox saveResponseCheckBox;
        private System.Windows.Forms.Label messageLabel;


        public bool DoNotPromptAgain
        {
            get
            {
                // The lambda writes the captured retVal, and Invoke waits for the delegate to
                // finish, so retVal holds the checkbox state by the time it is returned.
                bool retVal = false;

                if (this.InvokeRequired)
                {
                    this.Invoke(new System.Windows.Forms.MethodInvoker(
                        () =>
                        {
                            retVal = this.saveResponseCheckBox.Checked;
                        }));
                }
                else
                {
                    retVal = this.saveResponseCheckBox.Checked;
                }

                return retVal;
            }
            set
            {
                if (this.InvokeRequired)
                {
                    this.Invoke(new System.Windows.Forms.MethodInvoker(
                        () =>
                        {
                            this.saveResponseCheckBox.Checked = value;
                        }));
                }
                else
                {
                    this.saveResponseCheckBox.Checked = value;
                }
            }

        }

        /// <summary>
        /// Defaults to Refresh, the enum's first value, so closing the window from the title bar
        /// reads back as Refresh.
        /// </summary>
        public RefreshMode Mode { get; private set; }

        /// <summary>
        /// Setting this replaces the message text the designer loads from resources.
        /// </summary>
        public string MessageText
        {
            get
            {
                string retVal = "";

                if (this.InvokeRequired)
                {
                    this.Invoke(new System.Windows.Forms.MethodInvoker(
                        () =>
                        {
                            retVal = this.messageLabel.Text;
                        }));
                }
                else
                {
                    retVal = this.messageLabel.Text;
                }

                return retVal;
            }
            set
            {
                if (this.InvokeRequired)
                {
                    this.Invoke(new System.Windows.Forms.MethodInvoker(
                        () =>
                        {
                            this.messageLabel.Text = value;
                        }));
                }
                else
                {
                    this.messageLabel.Text = value;
                }
            }
        }

        #endregion
        #region Constructors and Destroctors

        public ReregisterDialog()
        {
            InitializeComponent();

        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion
        #region Event Handlers

        private void refreshButton_Click(object sender, EventArgs e)
        {
            // Enter also reaches this handler when no other button has focus, because the designer
            // makes this button the form's AcceptButton.
            this.Mode = RefreshMode.Refresh;
            this.Close();
        }

        private void reregisterButton_Click(object sender, EventArgs e)
        {
            // Escape also reaches this handler, because the designer makes this button the form's
            // CancelButton, so dismissing with the keyboard chooses Reregister.
            this.Mode = RefreshMode.Reregister;
            this.Close();
        }

        #endregion
        #region Windows Form Designer generated code

        /// <summary>
        /// Designer layout. The checkbox starts unchecked, so DoNotPromptAgain reads false unless
        /// the user or caller sets it.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ReregisterDialog));
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.refreshButton = new System.Windows.Forms.Button();
            this.reregisterButton = new System.Windows.Forms.Button();
            this.saveResponseCheckBox = new System.Windows.Forms.CheckBox();
            this.messageLabel = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.SuspendLayout();
            //
            // pictureBox1
            //
            this.pictureBox1.Image = (System.Drawing.Image)resources.GetObject("pictureBox1.Image");
            this.pictureBox1.Location = new System.Drawing.Point(17, 16);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(32, 32);
            this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.pictureBox1.TabIndex = 9;
            this.pictureBox1.TabStop = false;
            //
            // refreshButton
            //
            this.refreshButton.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            this.refreshButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.refreshButton.Location = new System.Drawing.Point(274, 107);
            this.refreshButton.Name = "refreshButton";
            this.refreshButton.Size = new System.Drawing.Size(75, 23);
            this.refreshButton.TabIndex = 8;
            this.refreshButton.Text = "&Refresh";
            this.refreshButton.UseVisualStyleBackColor = true;
            this.refreshButton.Click += new System.EventHandler(this.refreshButton_Click);
            //
            // reregisterButton
            //
            this.reregisterButton.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            this.reregisterButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.reregisterButton.Location = new System.Drawing.Point(357, 107);
            this.reregisterButton.Name = "reregisterButton";
            this.reregisterButton.Size = new System.Drawing.Size(75, 23);
            this.reregisterButton.TabIndex = 7;
            this.reregisterButton.Text = "Re&gister";
            this.reregisterButton.UseVisualStyleBackColor = true;
            this.reregisterButton.Click += new System.EventHandler(this.reregisterButton_Click);
            //
            // saveResponseCheckBox
            //
            this.saveResponseCheckBox.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            this.saveResponseCheckBox.AutoSize = true;
            this.saveResponseCheckBox.Location = new System.Drawing.Point(17, 111);
            this.saveResponseCheckBox.Margin = new System.Windows.Forms.Padding(3, 3, 12, 3);
            this.saveResponseCheckBox.Name = "saveResponseCheckBox";
            this.saveResponseCheckBox.Size = new System.Drawing.Size(241, 17);
            this.saveResponseCheckBox.TabIndex = 6;
            this.saveResponseCheckBox.Text = "Remember response and do not prompt again";
            this.saveResponseCheckBox.UseVisualStyleBackColor = true;
            //
            // messageLabel
            //
            this.messageLabel.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.messageLabel.Location = new System.Drawing.Point(62, 16);
            this.messageLabel.Margin = new System.Windows.Forms.Padding(3, 3, 12, 3);
            this.messageLabel.Name = "messageLabel";
            this.messageLabel.Size = new System.Drawing.Size(361, 85);
            this.messageLabel.TabIndex = 5;
            this.messageLabel.Text = resources.GetString("messageLabel.Text");
            //
            // ReregisterDialog
            //
            this.AcceptButton = this.refreshButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.reregisterButton;
            this.ClientSize = new System.Drawing.Size(444, 142);
            this.Controls.Add(this.pictureBox1);
            this.Controls.Add(this.refreshButton);
            this.Controls.Add(this.reregisterButton);
            this.Controls.Add(this.saveResponseCheckBox);
            this.Controls.Add(this.messageLabel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "ReregisterDialog";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Refresh Or Reregistration?";
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
