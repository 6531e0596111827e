/*
 * Collects reboot or shutdown options through a dialog. The constructor picks the wording, and the
 * caller may preset values through the public properties. After the dialog closes, the caller
 * reads Valid and the same properties back. Property setters move onto the UI thread with Invoke
 * when called from another thread, while getters read the controls directly. The two checkbox
 * handlers keep each option's input enabled only while its checkbox is checked, and they zero the
 * value when it is unchecked, so a switched-off option reads back as 0.
 */
using System;
using System.Windows.Forms;

namespace Brimelio.Manager.Console
{
    public class DeferrableRebootOpForm : Form
    {
        /// <summary>
        /// True only after the accept button was clicked. It stays false for Cancel or for closing
        /// the window any other way, because the field starts false and only acceptButton_Click
        /// sets it to true.
        /// </summary>
        public bool Valid
        {
            get
            {
                return valid;
            }
        }

        public string AcceptButtonText
        {
            get
            {
                return this.acceptButton.Text;
            }
            set
            {
                if (this.InvokeRequired)
                {
                    this.Invoke(new System.Windows.Forms.MethodInvoker(
                        () =>
                        {
                            this.acceptButton.Text = value;
                        }));
                }
                else
                {
                    this.acceptButton.Text = value;
                }
            }
        }

        public bool CanDefer
        {
            get
            {
                return this.canDeferCheckBox.Checked;
            }
            set
            {
                if (this.InvokeRequired)
                {
                    this.Invoke(new System.Windows.Forms.MethodInvoker(
                        () =>
                        {
                            this.canDeferCheckBox.Checked = value;
                        }));
                }
                else
                {
                    this.canDeferCheckBox.Checked = value;
                }
            }
        }

        /// <summary>
        /// Whole seconds from 0 to 120, the control's Maximum. Like the other numeric setters, a
        /// value outside the control's range makes NumericUpDown throw ArgumentOutOfRangeException.
        /// </summary>
        public int AcceptTimeout
        {
            get
            {
                return (int) this.acceptTimeoutNumericUpDown.Value;
            }
            set
            {
                if (this.InvokeRequired)
                {
                    this.Invoke(new System.Windows.Forms.MethodInvoker(
                        () =>
                        {
                            this.acceptTimeoutNumericUpDown.Value = value;
                        }));
                }
                else
                {
                    this.acceptTimeoutNumericUpDown.Value = value;
                }
            }
        }

        /// <summary>
        /// Minutes, from 0 to 1440.
        /// </summary>
        public int IdlePeriod
        {
            get
            {
                return (int) this.idlePeriodNumericUpDown.Value;
            }
            set
            {
                if (this.InvokeRequired)
                {
                    this.Invoke(new System.Windows.Forms.MethodInvoker(
                        () =>
                        {
                            // Assigning a positive value also ticks the idle checkbox, whose
                            // handler then enables the idle inputs; for example, IdlePeriod = 15
                            // shows 15 and enables the field. Assigning 0 leaves the checkbox as
                            // it was, which lets idleCheckBox_CheckedChanged write 0 here without
                            // ticking the box again.
                            if ((this.idlePeriodNumericUpDown.Value = value) > 0)
                            {
                                this.idleCheckBox.Checked = true;
                            }
                        }));
                }
                else
                {
                    if ((this.idlePeriodNumericUpDown.Value = value) > 0)
                    {
                        this.idleCheckBox.Checked = true;
                    }
                }
            }
        }

        /// <summary>
        /// The designer leaves this control hidden and disabled, so the user cannot change it, but
        /// the value can still be set and read here, up to 1440.
        /// </summary>
        public int MaxDeferralTime
        {
            get
            {
                return (int)this.maxDeferralNumericUpDown.Value;
            }
            set
            {
                if (this.InvokeRequired)
                {
                    this.Invoke(new System.Windows.Forms.MethodInvoker(
                        () =>
                        {
                            this.maxDeferralNumericUpDown.Value = value;
                        }));
                }
                else
                {
                    this.maxDeferralNumericUpDown.Value = value;
                }
            }
        }

        private bool valid = false;

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Button cancelButton;
        private System.Windows.Forms.Button acceptButton;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Label messageLabel;
        private System.Windows.Forms.Label dividerLabel;
        private System.Windows.Forms.CheckBox idleCheckBox;
        private System.Windows.Forms.Label idleMinutesLabel;
        private System.Windows.Forms.NumericUpDown idlePeriodNumericUpDown;
        private System.Windows.Forms.Label acceptTimeoutSecondsLabel;
        private System.Windows.Forms.NumericUpDown acceptTimeoutNumericUpDown;
        private System.Windows.Forms.Label acceptTimeoutLabel;
        private System.Windows.Forms.CheckBox canDeferCheckBox;
        private System.Windows.Forms.ToolTip toolTip1;
        private System.Windows.Forms.GroupBox deferrableGroupBox;
        private System.Windows.Forms.Label maxDeferralMinutesLabel;
        private System.Windows.Forms.NumericUpDown maxDeferralNumericUpDown;
        private System.Windows.Forms.Label maxDeferralLabel;


        #region Constructors and Disposal

        /// <summary>
        /// The reboot flag chooses "Reboot" or "Shutdown" for the title and message. These lines
        /// must run after InitializeComponent, which writes the generic designer text.
        /// </summary>
        public DeferrableRebootOpForm(bool reboot)
        {
            InitializeComponent();

            this.Text = reboot ? "Reboot" : "Shutdown";
            this.messageLabel.Text = "Choose to " + (reboot ? "reboot" : "shutdown") + " immediately or set options to best suit the convenience of the user.";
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

        /// <summary>
        /// The button's DialogResult of OK also closes a modal dialog. Valid is set before Close,
        /// so it already reads true when ShowDialog returns.
        /// </summary>
        private void acceptButton_Click(object sender, EventArgs e)
        {
            this.valid = true;
            this.Close();
        }

        private void cancelButton_Click(object sender, EventArgs e)
        {
            this.valid = false;
            this.Close();
        }

        private void canDeferCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            // The chained assignment gives all three controls the checkbox's current state.
            this.acceptTimeoutLabel.Enabled = this.acceptTimeoutSecondsLabel.Enabled = this.acceptTimeoutNumericUpDown.Enabled = this.CanDefer;

            if (!this.CanDefer)
            {
                // Reset to zero if option is disabled
                //
                this.AcceptTimeout = 0;
            }
        }

        /// <summary>
        /// Mirrors canDeferCheckBox_CheckedChanged for the idle option, and it also runs when the
        /// IdlePeriod setter ticks the box.
        /// </summary>
        private void idleCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            this.idleMinutesLabel.Enabled = this.idlePeriodNumericUpDown.Enabled = this.idleCheckBox.Checked;

            if (!this.idleCheckBox.Checked)
            {
                // Reset to zero if option is disabled
                //
                this.IdlePeriod = 0;
            }
        }
        #endregion

        #region Windows Form Designer generated code

        /// <summary>
        /// In the designer's starting state, deferral is unchecked with its timeout disabled at 30,
        /// idle is unchecked and disabled at 0, and the maximum deferral row is hidden. The accept
        /// and cancel buttons are the form's Enter and Escape buttons.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DeferrableRebootOpForm));
            this.cancelButton = new System.Windows.Forms.Button();
            this.acceptButton = new System.Windows.Forms.Button();
            this.panel1 = new System.Windows.Forms.Panel();
            this.deferrableGroupBox = new System.Windows.Forms.GroupBox();
            this.maxDeferralLabel = new System.Windows.Forms.Label();
            this.maxDeferralMinutesLabel = new System.Windows.Forms.Label();
            this.maxDeferralNumericUpDown = new System.Windows.Forms.NumericUpDown();
            this.canDeferCheckBox = new System.Windows.Forms.CheckBox();
            this.idleCheckBox = new System.Windows.Forms.CheckBox();
            this.acceptTimeoutLabel = new System.Windows.Forms.Label();
            this.idleMinutesLabel = new System.Windows.Forms.Label();
            this.acceptTimeoutNumericUpDown = new System.Windows.Forms.NumericUpDown();
            this.idlePeriodNumericUpDown = new System.Windows.Forms.NumericUpDown();
            this.acceptTimeoutSecondsLabel = new System.Windows.Forms.Label();
            this.messageLabel = new System.Windows.Forms.Label();
            this.dividerLabel = new System.Windows.Forms.Label();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.panel1.SuspendLayout();
            this.deferrableGroupBox.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.maxDeferralNumericUpDown)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.acceptTimeoutNumericUpDown)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.idlePeriodNumericUpDown)).BeginInit();
            this.SuspendLayout();
            //
            // cancelButton
            //
            this.cancelButton.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Location = new System.Drawing.Point(273, 232);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(67, 23);
            this.cancelButton.TabIndex = 10;
            this.cancelButton.Text = "&Cancel";
            this.cancelButton.UseVisualStyleBackColor = true;
            this.cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
            //
            // acceptButton
            //
            this.acceptButton.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            this.acceptButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.acceptButton.Location = new System.Drawing.Point(202, 232);
            this.acceptButton.Name = "acceptButton";
            this.acceptButton.Size = new System.Drawing.Size(65, 23);
            this.acceptButton.TabIndex = 9;
            this.acceptButton.Text = "&Proceed";
            this.acceptButton.UseVisualStyleBackColor = true;
            this.acceptButton.Click += new System.EventHandler(this.acceptButton_Click);
            //
            // panel1
            //
            this.panel1.Controls.Add(this.deferrableGroupBox);
            this.panel1.Controls.Add(this.messageLabel);
            this.panel1.Location = new System.Drawing.Point(0, 9);
            this.panel1.Margin = new System.Windows.Forms.Padding(0, 9, 0, 9);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(352, 211);
            this.panel1.TabIndex = 15;
            //
            // deferrableGroupBox
            //
            this.deferrableGroupBox.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.deferrableGroupBox.Controls.Add(this.maxDeferralLabel);
            this.deferrableGroupBox.Controls.Add(this.maxDeferralMinutesLabel);
            this.deferrableGroupBox.Controls.Add(this.maxDeferralNumericUpDown);
            this.deferrableGroupBox.Controls.Add(this.canDeferCheckBox);
            this.deferrableGroupBox.Controls.Add(this.idleCheckBox);
            this.deferrableGroupBox.Controls.Add(this.acceptTimeoutLabel);
            this.deferrableGroupBox.Controls.Add(this.idleMinutesLabel);
            this.deferrableGroupBox.Controls.Add(this.acceptTimeoutNumericUpDown);
            this.deferrableGroupBox.Controls.Add(this.idlePeriodNumericUpDown);
            this.deferrableGroupBox.Controls.Add(this.acceptTimeoutSecondsLabel);
            this.deferrableGroupBox.Location = new System.Drawing.Point(12, 51);
            this.deferrableGroupBox.Name = "deferrableGroupBox";
            this.deferrableGroupBox.Size = new System.Drawing.Size(328, 150);
            this.deferrableGroupBox.TabIndex = 34;
            this.deferrableGroupBox.TabStop = false;
            this.deferrableGroupBox.Text = "Deferral Options";
            //
            // maxDeferralLabel
            //
            this.maxDeferralLabel.AutoSize = true;
            this.maxDeferralLabel.Location = new System.Drawing.Point(26, 115);
            this.maxDeferralLabel.Name = "maxDeferralLabel";
            this.maxDeferralLabel.Size = new System.Drawing.Size(120, 13);
            this.maxDeferralLabel.TabIndex = 52;
            this.maxDeferralLabel.Text = "Maximum Deferral Time:";
            this.toolTip1.SetToolTip(this.maxDeferralLabel, resources.GetString("maxDeferralLabel.ToolTip"));
            this.maxDeferralLabel.Visible = false;
            //
            // maxDeferralMinutesLabel
            //
            this.maxDeferralMinutesLabel.AutoSize = true;
            this.maxDeferralMinutesLabel.Enabled = false;
            this.maxDeferralMinutesLabel.Location = new System.Drawing.Point(214, 115);
            this.maxDeferralMinutesLabel.Name = "maxDeferralMinutesLabel";
            this.maxDeferralMinutesLabel.Size = new System.Drawing.Size(43, 13);
            this.maxDeferralMinutesLabel.TabIndex = 36;
            this.maxDeferralMinutesLabel.Text = "minutes";
            this.maxDeferralMinutesLabel.Visible = false;
            //
            // maxDeferralNumericUpDown
            //
            this.maxDeferralNumericUpDown.Enabled = false;
            this.maxDeferralNumericUpDown.Location = new System.Drawing.Point(152, 113);
            this.maxDeferralNumericUpDown.Margin = new System.Windows.Forms.Padding(3, 12, 3, 3);
            this.maxDeferralNumericUpDown.Maximum = new decimal(new int[] { 1440, 0, 0, 0 });
            this.maxDeferralNumericUpDown.Name = "maxDeferralNumericUpDown";
            this.maxDeferralNumericUpDown.Size = new System.Drawing.Size(56, 20);
            this.maxDeferralNumericUpDown.TabIndex = 35;
            this.toolTip1.SetToolTip(this.maxDeferralNumericUpDown, resources.GetString("maxDeferralNumericUpDown.ToolTip"));
            this.maxDeferralNumericUpDown.Visible = false;
            //
            // canDeferCheckBox
            //
            this.canDeferCheckBox.AutoSize = true;
            this.canDeferCheckBox.Location = new System.Drawing.Point(29, 25);
            this.canDeferCheckBox.Margin = new System.Windows.Forms.Padding(3, 9, 3, 3);
            this.canDeferCheckBox.Name = "canDeferCheckBox";
            this.canDeferCheckBox.Size = new System.Drawing.Size(217, 17);
            this.canDeferCheckBox.TabIndex = 27;
            this.canDeferCheckBox.Text = "Allow user to postpone shutdown/reboot";
            this.toolTip1.SetToolTip(this.canDeferCheckBox, "Enable this option to allow the user to postpone the shutdown/reboot until a more convenient time.");
            this.canDeferCheckBox.UseVisualStyleBackColor = true;
            this.canDeferCheckBox.CheckedChanged += new System.EventHandler(this.canDeferCheckBox_CheckedChanged);
            //
            // idleCheckBox
            //
            this.idleCheckBox.AutoSize = true;
            this.idleCheckBox.Location = new System.Drawing.Point(29, 79);
            this.idleCheckBox.Name = "idleCheckBox";
            this.idleCheckBox.Size = new System.Drawing.Size(162, 17);
            this.idleCheckBox.TabIndex = 33;
            this.idleCheckBox.Text = "Proceed after device idle for:";
            this.toolTip1.SetToolTip(this.idleCheckBox, resources.GetString("idleCheckBox.ToolTip"));
            this.idleCheckBox.UseVisualStyleBackColor = true;
            this.idleCheckBox.CheckedChanged += new System.EventHandler(this.idleCheckBox_CheckedChanged);
            //
            // acceptTimeoutLabel
            //
            this.acceptTimeoutLabel.AutoSize = true;
            this.acceptTimeoutLabel.Location = new System.Drawing.Point(46, 47);
            this.acceptTimeoutLabel.Name = "acceptTimeoutLabel";
            this.acceptTimeoutLabel.Size = new System.Drawing.Size(92, 13);
            this.acceptTimeoutLabel.TabIndex = 28;
            this.acceptTimeoutLabel.Text = "Auto-accept after:";
            this.toolTip1.SetToolTip(this.acceptTimeoutLabel, "Specify the amount of time to wait for user response before the prompt is automatically accepted,\r\nand the system proceeds with the shutdown.  Default: 30 seconds, Maximum: 120 seconds");
            //
            // idleMinutesLabel
            //
            this.idleMinutesLabel.AutoSize = true;
            this.idleMinutesLabel.Enabled = false;
            this.idleMinutesLabel.Location = new System.Drawing.Point(259, 80);
            this.idleMinutesLabel.Name = "idleMinutesLabel";
            this.idleMinutesLabel.Size = new System.Drawing.Size(43, 13);
            this.idleMinutesLabel.TabIndex = 32;
            this.idleMinutesLabel.Text = "minutes";
            //
            // acceptTimeoutNumericUpDown
            //
            this.acceptTimeoutNumericUpDown.Enabled = false;
            this.acceptTimeoutNumericUpDown.Location = new System.Drawing.Point(144, 45);
            this.acceptTimeoutNumericUpDown.Margin = new System.Windows.Forms.Padding(3, 6, 3, 3);
            this.acceptTimeoutNumericUpDown.Maximum = new decimal(new int[] { 120, 0, 0, 0 });
            this.acceptTimeoutNumericUpDown.Name = "acceptTimeoutNumericUpDown";
            this.acceptTimeoutNumericUpDown.Size = new System.Drawing.Size(56, 20);
            this.acceptTimeoutNumericUpDown.TabIndex = 29;
            this.toolTip1.SetToolTip(this.acceptTimeoutNumericUpDown, "Specify the amount of time to wait for user response before the prompt is automatically accepted,\r\nand the system proceeds with the shutdown.  Default: 30 seconds, Maximum: 120 seconds");
            this.acceptTimeoutNumericUpDown.Value = new decimal(new int[] { 30, 0, 0, 0 });
            //
            // idlePeriodNumericUpDown
            //
            this.idlePeriodNumericUpDown.Enabled = false;
            this.idlePeriodNumericUpDown.Location = new System.Drawing.Point(197, 78);
            this.idlePeriodNumericUpDown.Margin = new System.Windows.Forms.Padding(3, 12, 3, 3);
            this.idlePeriodNumericUpDown.Maximum = new decimal(new int[] { 1440, 0, 0, 0 });
            this.idlePeriodNumericUpDown.Name = "idlePeriodNumericUpDown";
            this.idlePeriodNumericUpDown.Size = new System.Drawing.Size(56, 20);
            this.idlePeriodNumericUpDown.TabIndex = 31;
            this.toolTip1.SetToolTip(this.idlePeriodNumericUpDown, "Specify an idle timeout period in minutes.  The shutdown will only proceed\r\nif or after the device has not received any user input for the specified length of time.\r\nMaximum: 1440 minutes (24 hours)");
            //
            // acceptTimeoutSecondsLabel
            //
            this.acceptTimeoutSecondsLabel.AutoSize = true;
            this.acceptTimeoutSecondsLabel.Location = new System.Drawing.Point(206, 47);
            this.acceptTimeoutSecondsLabel.Name = "acceptTimeoutSecondsLabel";
            this.acceptTimeoutSecondsLabel.Size = new System.Drawing.Size(47, 13);
            this.acceptTimeoutSecondsLabel.TabIndex = 30;
            this.acceptTimeoutSecondsLabel.Text = "seconds";
            //
            // messageLabel
            //
            this.messageLabel.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.messageLabel.Location = new System.Drawing.Point(12, 10);
            this.messageLabel.Name = "messageLabel";
            this.messageLabel.Size = new System.Drawing.Size(328, 29);
            this.messageLabel.TabIndex = 15;
            this.messageLabel.Text = "Choose to shutdown/reboot immediately or set options to best suit the convenience of the user.";
            //
            // dividerLabel
            //
            this.dividerLabel.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.dividerLabel.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.dividerLabel.Location = new System.Drawing.Point(0, 220);
            this.dividerLabel.Margin = new System.Windows.Forms.Padding(0);
            this.dividerLabel.Name = "dividerLabel";
            this.dividerLabel.Size = new System.Drawing.Size(352, 2);
            this.dividerLabel.TabIndex = 16;
            this.dividerLabel.Text = "label3";
            //
            // DeferrableRebootOpForm
            //
            this.AcceptButton = this.acceptButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.cancelButton;
            this.ClientSize = new System.Drawing.Size(352, 265);
            this.Controls.Add(this.dividerLabel);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.acceptButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = (System.Drawing.Icon)resources.GetObject("$this.Icon");
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "DeferrableRebootOpForm";
            this.ShowIcon = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Shutdown/Reboot";
            this.panel1.ResumeLayout(false);
            this.deferrableGroupBox.ResumeLayout(false);
            this.deferrableGroupBox.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.maxDeferralNumericUpDown)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.acceptTimeoutNumericUpDown)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.idlePeriodNumericUpDown)).EndInit();
            this.ResumeLayout(false);
        }
        #endregion
    }
}
