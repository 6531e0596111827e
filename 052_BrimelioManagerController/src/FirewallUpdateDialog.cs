/*
 * Runs a firewall rule update on a background worker behind a small modal progress dialog.
 * DoFirewallUpdate shows the dialog only when the firewall helper reports support. Loading the
 * form starts the worker with the settings as its argument. The worker reports a percentage and a
 * status string for each step, and the progress handler applies them to the bar and label. Any
 * exception thrown in the worker arrives in the completed handler as e.Error, which shows a
 * message box and closes; success starts a timer that closes the dialog.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Threading;
using Brimelio.Manager.Settings;
using Brimelio.Manager.Toolkit;

namespace Brimelio.Manager.Controller
{
    /// <summary>
    /// Provides a user interface dialog thread for updating the Manager Windows Firewall Rules if the AdvFirewallHelper is supported.
    /// </summary>
    public class FirewallUpdateDialog : Form
    {
        private MgrSettings _settings = null;

        #region Controls

        private System.ComponentModel.IContainer components;
        private Label statusLabel;
        private ProgressBar progressBar1;
        private Button okButton;
        private BackgroundWorker fwUpdateWorker;
        private System.Windows.Forms.Timer autoCloseTimer;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes instance of FirewallUpdateDialog.
        /// </summary>
        public FirewallUpdateDialog()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Initializes instance of FirewallUpdateDialog.
        /// </summary>
        /// <param name="settings"></param>
        public FirewallUpdateDialog(MgrSettings settings)
            : this()
        {
            // With the parameterless constructor this stays null, and the worker then fails with
            // its null-settings exception.
            _settings = settings;
        }

        #endregion // Constructors

        #region Events

        private void FirewallUpdateDialog_Load(object sender, EventArgs e)
        {
            // Settings reach the worker through e.Argument, so DoWork does not read form fields
            // from the worker thread.
            fwUpdateWorker.RunWorkerAsync(_settings);
        }

        private void fwUpdateWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            const string INIT_FW_API = "Initializing Firewall API...";
            const string FW_M2_RULE_UPDATED = "Successfully updated firewall rules for telveNia Manager.";

            BackgroundWorker bgWorker = sender as BackgroundWorker;
            MgrSettings settings = (e.Argument as MgrSettings);
            AdvFirewallHelper advFWHelper = null;
            MgrFirewallHelper fwHelper = MgrFirewallHelper.Instance;

            int updatePercent = 0;
            bgWorker.ReportProgress(updatePercent, INIT_FW_API);

            Thread.Sleep(75);

            // This check runs after the first progress report, so the label may briefly show the
            // initializing text before the error is reported.
            if (null == settings)
                throw new NullReferenceException("Invalid telveNia Manager settings provided.");

            try
            {
                // InitFirewallRules must succeed before the helper instance is fetched. A false
                // result or a null instance throws inside the try, and the catch wraps that
                // exception too, so the error box also shows it as the inner exception.
                if (!fwHelper.InitFirewallRules()
                    || null == (advFWHelper = AdvFirewallHelper.Instance))
                    throw new ApplicationException("Failed to initialize Firewall API.");
            }
            catch (Exception ex)
            {
                throw new ApplicationException("Failed to initialize Firewall API.", ex);
            }

            // Example: with three rules the bar reads 10, then 15 through 40 in steps of 5, then
            // 100 at completion.
            bgWorker.ReportProgress(updatePercent += 10, "Firewall API initialized.");

            Thread.Sleep(75);

            foreach (NetFwTypeLib.INetFwRule rule in fwHelper.FWRules)
            {
                // Each rule adds 5 before and 5 after its update, so with 9 or more rules the
                // running total passes 100; the progress handler caps the bar at its maximum.
                bgWorker.ReportProgress(updatePercent += 5, string.Format("Updating '{0}' rule...", rule.Name));
                
                Thread.Sleep(75);

                try 
	            {	        
		            advFWHelper.UpdateRule(rule);
	            }
	            catch (Exception ex)
	            {
		            // The first failing rule ends the loop, so later rules are not updated.
		            throw new ApplicationException(string.Format("Failed to update '{0}' rule.", rule.Name), ex);
	            }
		        
                bgWorker.ReportProgress(updatePercent += 5, string.Format("Successfully updated '{0}' rule.", rule.Name));
                
                Thread.Sleep(75);
            }            

            // Complete.
            bgWorker.ReportProgress(100, FW_M2_RULE_UPDATED);
            
            Thread.Sleep(75);
            
            e.Result = FW_M2_RULE_UPDATED;
        }

        // Applies progress updates on the main (UI) thread.
        private void fwUpdateWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // Setting ProgressBar.Value above Maximum throws ArgumentOutOfRangeException, so the
            // value is capped here.
            progressBar1.Value = Math.Min(e.ProgressPercentage, progressBar1.Maximum);
            // Every ReportProgress call in DoWork passes a string, so UserState is never null
            // here.
            statusLabel.Text = e.UserState.ToString();
        }

        // Notifies dialog when background work is complete.
        private void fwUpdateWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Check error/abort first.
            if (null != e.Error)
            {
                // Display error/abort condition with detail.
                statusLabel.Text = e.Error.Message;
                
                // The inner exception's full ToString, including its stack trace, is appended in
                // parentheses.
                MessageBox.Show(this,
                                e.Error.Message + (null != e.Error.InnerException ? "\r\n(" + e.Error.InnerException.ToString() + ")" : ""),
                                "Error Updating telveNia Manager Firewall Rules",
                                MessageBoxButtons.OK,
                                MessageBoxIcon.Error);

                Close();

                return;
            }

            // Show success status.
            statusLabel.Text = e.Result.ToString();
            progressBar1.Value = progressBar1.Maximum;

            // Make autoclose more immediate (750msec).            
            autoCloseTimer.Interval = 750;
            // The timer fires once, and its Close ends the modal ShowDialog call.
            autoCloseTimer.Start();
        }

        /// <summary>
        /// This should be called to initiate manager firewall rule update call.
        /// </summary>
        /// <param name="settings"></param>
        public static void DoFirewallUpdate(MgrSettings settings)
        {
            // When firewall support is absent, the method returns without showing anything.
            if (AdvFirewallHelper.IsSupported())
            {
                FirewallUpdateDialog dialog = new FirewallUpdateDialog(settings);
                try
                {
                    // This call blocks until the dialog closes. Any exception escaping it is
                    // discarded, so the caller gets no success or failure result.
                    dialog.ShowDialog();
                }
                catch
                {
                }
            }
        }

        #endregion // Events

        private void autoCloseTimer_Tick(object sender, EventArgs e)
        {
            Close();
        }

        private void okButton_Click(object sender, EventArgs e)
        {
            Close();
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// The components container owns the auto-close timer, which was created with it, so
        /// disposing the container also disposes the timer.
        /// </summary>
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
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FirewallUpdateDialog));
            this.statusLabel = new System.Windows.Forms.Label();
            this.progressBar1 = new System.Windows.Forms.ProgressBar();
            this.okButton = new System.Windows.Forms.Button();
            this.fwUpdateWorker = new System.ComponentModel.BackgroundWorker();
            this.autoCloseTimer = new System.Windows.Forms.Timer(this.components);
            this.SuspendLayout();
            // 
            // statusLabel
            // 
            this.statusLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.statusLabel.AutoSize = true;
            this.statusLabel.Location = new System.Drawing.Point(27, 15);
            this.statusLabel.Margin = new System.Windows.Forms.Padding(3);
            this.statusLabel.Name = "statusLabel";
            this.statusLabel.Size = new System.Drawing.Size(46, 13);
            this.statusLabel.TabIndex = 0;
            this.statusLabel.Text = "Status...";
            // 
            // progressBar1
            // 
            this.progressBar1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.progressBar1.Location = new System.Drawing.Point(28, 34);
            this.progressBar1.Margin = new System.Windows.Forms.Padding(3, 3, 3, 9);
            this.progressBar1.Name = "progressBar1";
            this.progressBar1.Size = new System.Drawing.Size(340, 18);
            this.progressBar1.Style = System.Windows.Forms.ProgressBarStyle.Continuous;
            this.progressBar1.TabIndex = 1;
            // 
            // okButton
            // 
            this.okButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.okButton.Location = new System.Drawing.Point(160, 64);
            this.okButton.Name = "okButton";
            this.okButton.Size = new System.Drawing.Size(75, 23);
            this.okButton.TabIndex = 2;
            this.okButton.Text = "&OK";
            this.okButton.UseVisualStyleBackColor = true;
            this.okButton.Visible = false;
            this.okButton.Click += new System.EventHandler(this.okButton_Click);
            // 
            // fwUpdateWorker
            // 
            this.fwUpdateWorker.WorkerReportsProgress = true;
            this.fwUpdateWorker.DoWork += new System.ComponentModel.DoWorkEventHandler(this.fwUpdateWorker_DoWork);
            this.fwUpdateWorker.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(this.fwUpdateWorker_ProgressChanged);
            this.fwUpdateWorker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.fwUpdateWorker_RunWorkerCompleted);
            // 
            // autoCloseTimer
            // 
            this.autoCloseTimer.Interval = 1000;
            this.autoCloseTimer.Tick += new System.EventHandler(this.autoCloseTimer_Tick);
            // 
            // FirewallUpdateDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(394, 102);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.progressBar1);
            this.Controls.Add(this.statusLabel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FirewallUpdateDialog";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Updating/Adding telveNia Manager Windows Firewall Rules...";
            this.Load += new System.EventHandler(this.FirewallUpdateDialog_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
} //namespace Brimelio.Manager.Controller
