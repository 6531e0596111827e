/*
 * Shows a modal warning that write protection is enabled on one or more thin clients and, if the
 * user agrees, asks the server to turn it off and waits for the outcome. Load checks the remoting
 * connection and narrows the targets to clients whose EWFState is Enabled. The Disable button
 * opens an EWF or UWF options dialog, starts one SET_EWF_STATE call per client, and hands an
 * operation id to a BackgroundWorker that polls it and can wait for the client to come back
 * online. The worker's completion handler sets DialogResult and closes the form, while the Stop
 * Waiting button cancels the worker through bEwfDisabled, bRebooting and CancelAsync.
 */
using System;
using System.Windows.Forms;
using Brimelio.Manager.Client;
using Brimelio.Manager.Common;
using System.Threading;
using System.ComponentModel;
using System.Collections.Generic;
using System.Linq;

namespace Brimelio.Manager.Console
{
	public class EWFDisableForm : System.Windows.Forms.Form
	{
		#region EWF Warning Constants
		protected const string UWF_TITLE_TEXT  = "UWF Write Protection Enabled";
		protected const string UWF_MAIN_TEXT   = "UWF write protection is currently enabled on the selected thin client. For any changes to persist, you will need to disable UWF before continuing.";
		protected const string UWF_PROMPT_TEXT = "Do you wish to disable UWF now?";
		protected const string UWF_NOTE_TEXT   = "The client will be rebooted to disable UWF and rebooted again to re-enable it after the operation completes.";
		#endregion

		#region EWF Warning Type
		public enum EWFWarningType
		{
			Image,
			File
		}
		#endregion

		#region Private variables
		/// <summary>
		/// Taken from RemotingClient.Instance in Load and used by the Disable handler and the
		/// worker thread.
		/// </summary>
		private RemotingClient      rem;

		/// <summary>
		/// Each non-default constructor sets exactly one of these three targets, and Load checks
		/// them in the order tc, tcList, idList.
		/// </summary>
		private Common.ThinClient   tc;
		private List<string>        idList;
		private List<Common.ThinClient> tcList;

		private BackgroundWorker    worker;

		/// <summary>
		/// Set by the worker once the operation has finished without failing, so Stop Waiting can
		/// restate that disabling already happened.
		/// </summary>
		private bool bEwfDisabled = false;
		/// <summary>
		/// Copied from the options dialog's Reboot choice; when true the worker keeps going after
		/// the operation and waits for the client to come online.
		/// </summary>
		private bool bRebooting   = false;

		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Button bIgnore;
		private System.Windows.Forms.Button bDisable;
		private System.Windows.Forms.PictureBox pictureBox1;
		private System.Windows.Forms.ToolTip toolTip;
		private System.Windows.Forms.TextBox mainTextLabel;
		private System.Windows.Forms.Label promptLabel;
		private System.Windows.Forms.Panel mainPanel;
		private System.Windows.Forms.Panel progPanel;
		private System.Windows.Forms.ProgressBar progressBar;
		private System.Windows.Forms.Button bAbort;
		private System.Windows.Forms.Button bAbortWait;
		private System.Windows.Forms.Label lStatus;
		private System.Windows.Forms.Label noteTextLabel;
		private System.Windows.Forms.Label noteLabel;

		/// <summary>
		/// When false, Load hides the Ignore button and rewords the prompt so the only choices are
		/// Disable or Cancel.
		/// </summary>
		private bool bAllowIgnore = true;
		#endregion

		#region Constructor
		public EWFDisableForm()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		public EWFDisableForm(Common.ThinClient tc, bool allowIgnore)
			: this()
		{
			this.tc = tc;
			bAllowIgnore = allowIgnore;

			// Only the single-client constructor switches to the UWF wording, and only for clients
			// reporting WE8 or later.
			if(this.tc != null && this.tc.WindowsVersion.IsWE8OrLater)
			{
				this.Text                = UWF_TITLE_TEXT;
				this.mainTextLabel.Text  = UWF_MAIN_TEXT;
				this.promptLabel.Text    = UWF_PROMPT_TEXT;
				this.noteTextLabel.Text  = UWF_NOTE_TEXT;
			}
		}

		public EWFDisableForm(List<string> idList, bool allowIgnore)
			: this()
		{
			this.idList = idList;
			bAllowIgnore = allowIgnore;
			mainTextLabel.Text = "Write protection is currently enabled on the selected thin client(s). For any changes to persist, you will need to disable it before continuing.";
		}

		public EWFDisableForm(List<Common.ThinClient> tcList, bool allowIgnore)
			: this()
		{
			this.tcList = tcList;
			bAllowIgnore = allowIgnore;
			mainTextLabel.Text = "Write protection is currently enabled on the selected thin client(s). For any changes to persist, you will need to disable it before continuing.";
		}

		#endregion

		#region Status setting delegate
		public delegate void SetStatusTextDelegate(string text, bool append);
		/// <summary>
		/// With append the text is joined after a space, e.g. "Write protection has been disabled."
		/// becomes "Write protection has been disabled. Waiting for client to reboot...". It
		/// touches a control, so the worker reaches it through Invoke.
		/// </summary>
		private void SetStatusText(string text, bool append = false)
		{
			if (append)
			{
				lStatus.Text += " " + text;
			}
			else
			{
				lStatus.Text = text;
			}
		}
		#endregion

		#region EWF form loaded
		private void EWFWarningForm_Load(object sender, System.EventArgs e)
		{
			Cursor = Cursors.WaitCursor;

			// Without a running remoting client nothing can be queried or changed, so the form
			// closes with Abort.
			if ((rem = RemotingClient.Instance) == null ||
				!rem.Running)
			{
				MessageBox.Show("Unable to contact the Brimelio Manager server at '" + Settings.ConsoleSettings.Instance.Host + ":" + Settings.ConsoleSettings.Instance.Port.ToString() + "'.\r\n\r\nPlease verify that the Brimelio Manager service is running and\r\nthe correct host address has been specified in the console settings.",
					"Brimelio Manager Connection error",
					MessageBoxButtons.OK,
					MessageBoxIcon.Error,
					MessageBoxDefaultButton.Button1,
					MessageBoxOptions.ServiceNotification);
				DialogResult = DialogResult.Abort;
				Close();
				return;
			}

			if(this.tc != null)
			{
				Text = Text + " - " + tc.Name;
			}
			else if(tcList != null && tcList.Count > 0)
			{
				// Clients that are null or not Enabled need no change; if none remain the form
				// closes with Ignore, the same result the Ignore button gives.
				tcList.RemoveAll(tc => tc == null || tc.EWFState != EWFState.Enabled);
				if (tcList.Count < 1)
				{
					DialogResult = DialogResult.Ignore;
					Close();
				}
			}
			else if(idList != null && idList.Count > 0)
			{
				// Each id is looked up on the server; ids that return null or a client that is not
				// Enabled are dropped.
				tcList = idList
					.Select(id => rem.ThinClient_Get(id))
					.Where(tc => tc != null && tc.EWFState == EWFState.Enabled)
					.ToList();
				if (tcList.Count < 1)
				{
					DialogResult = DialogResult.Ignore;
					Close();
				}
			}
			else
			{
				DialogResult = DialogResult.Abort;
				Close();
			}
			
			if(!bAllowIgnore)
			{
				this.mainTextLabel.Text = "Write Protection is currently enabled on the selected thin client(s). You will need to disable write protection before continuing with the operation.";
				// With Ignore hidden, the two remaining 79-pixel buttons are placed at 155 and
				// 240, so they span 155 to 319 on the 474-pixel panel.
				this.promptLabel.Location = new System.Drawing.Point(97, 59);
				this.promptLabel.Text = "Do you wish to disable Protection now or cancel the operation?";
				this.bDisable.Location = new System.Drawing.Point(155, 121);
				this.bIgnore.Visible = false;
				this.bAbort.Location = new System.Drawing.Point(240, 121);
			}

			// Set up background worker to disable EWF
			worker = new BackgroundWorker();
			// Required for the CancelAsync call in bAbortWait_Click; without it BackgroundWorker
			// throws InvalidOperationException there.
			worker.WorkerSupportsCancellation = true;
			worker.DoWork += new DoWorkEventHandler(_worker_DoWork);
			worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(_worker_RunWorkerCompleted);

			Cursor = Cursors.Default;
		}
		#endregion

		#region Background worker
		/// <summary>
		/// Runs after DoWork returns and maps its outcome to DialogResult: Abort on cancel or
		/// failure, OK on success, and then closes the form after a short pause.
		/// </summary>
		private void _worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			if (e.Cancelled == true)
			{
				this.Invoke(new SetStatusTextDelegate(SetStatusText), new Object[] { "Operation cancelled.", false });
				Thread.Sleep(1500);
				DialogResult = DialogResult.Abort;
			}
			else if (e.Error != null || !(bool)e.Result)
			{
				this.Invoke(new SetStatusTextDelegate(SetStatusText), new Object[] { "Failed to disable EWF.", false });
				Thread.Sleep(1500);
				DialogResult = DialogResult.Abort;
			}
			else
			{
				this.Invoke(new SetStatusTextDelegate(SetStatusText), new Object[] { "Write protection has been successfully disabled.", false });
				Thread.Sleep(500);
				DialogResult = DialogResult.OK;
			}
			Close();
		}

		/// <summary>
		/// Runs on the worker thread with the operation id as argument. It re-reads the operation
		/// every 2 seconds while it is IN_PROGRESS and checks for cancellation before each sleep.
		/// </summary>
		private void _worker_DoWork(object sender, DoWorkEventArgs e)
		{
			BackgroundWorker worker = sender as BackgroundWorker;
			ThinClientOperation op = rem.RPC_GetOp((int)e.Argument);

			// Wait until the operation has completed
			while (op.Status == ThinClientOperationStatus.IN_PROGRESS)
			{
				if (worker.CancellationPending)
				{
					e.Cancel = true;
					e.Result = false;
					return;
				}

				Thread.Sleep(2000);
				op = rem.RPC_GetOp((int)e.Argument);
			}

			// Check result
			if (op.Status == ThinClientOperationStatus.FAILED)
			{
				e.Result = false;
				return;
			}

			// Invoke is needed because this runs off the UI thread.
			this.Invoke(new SetStatusTextDelegate(SetStatusText), new Object[] { "Write protection has been disabled.", false });
			bEwfDisabled = true;

			// A second cancellation check, so a Stop Waiting request made during the last poll is
			// honoured before any reboot wait starts.
			if (worker.CancellationPending)
			{
				e.Cancel = true;
				e.Result = false;
				return;
			}

			if (bRebooting)
			{
				this.Invoke(new SetStatusTextDelegate(SetStatusText), new Object[] { "Waiting for client to reboot...", true });

				// Wait until the client has rebooted
				while (!rem.ThinClient_WaitForOnline(op.ThinClientId, 5))
				{
					if (worker.CancellationPending)
					{
						e.Cancel = true;
						e.Result = false;
						return;
					}
				}
			}

			e.Result = true;
		}
		#endregion

		#region UI Control handlers
		private void bDisable_Click(object sender, System.EventArgs e)
		{
			// Stays 0 when the client is not Enabled or the options dialog is not confirmed, which
			// leaves the main panel showing.
			int opId = 0; // holds ID of op being executed

			if (tc != null &&
				tc.EWFState == EWFState.Enabled)
			{
				if (tc.WindowsVersion.IsWE8OrLater)
				{
					// Open up the UWF Op form
					UWFOpForm uwfForm = new UWFOpForm(UWFOpForm.Mode.Disable);
					if (DialogResult.OK == uwfForm.ShowDialog(this))
					{
						bRebooting = uwfForm.Reboot;
						opId = rem.RPC_BeginCall(
							tc.Id,
							ThinClientOperationType.SET_EWF_STATE,
							new string[] { bool.FalseString, bool.FalseString, bool.FalseString, uwfForm.Reboot.ToString() });
					}
				}
				else
				{
					// Open up the EWF Op form
					EWFOpForm ewfForm = new EWFOpForm(EWFOpForm.Mode.Disable);
					if (DialogResult.OK == ewfForm.ShowDialog(this))
					{
						bRebooting = ewfForm.Reboot;
						// The second argument is true only when FlushReboot is chosen and the
						// client is older than Windows 10. The third is true here, while the UWF
						// call passes false.
						opId = rem.RPC_BeginCall(
							tc.Id,
							ThinClientOperationType.SET_EWF_STATE,
							new string[] { bool.FalseString, (ewfForm.FlushReboot && !tc.WindowsVersion.IsWin10OrLater).ToString(), bool.TrueString, ewfForm.Reboot.ToString() });
					}
				}
			}
			else if (tcList != null && tcList.Count > 0)
			{
				// The UWF dialog is used only when every client is WE8 or later; a mixed list gets
				// the EWF dialog for all of them.
				if (tcList.All(c => c.WindowsVersion.IsWE8OrLater))
				{
					// Open up the UWF Op form
					UWFOpForm uwfForm = new UWFOpForm(UWFOpForm.Mode.Disable);
					if (DialogResult.OK == uwfForm.ShowDialog(this))
					{
						bRebooting = uwfForm.Reboot;
						// Do update
						foreach (ThinClient client in tcList)
						{
							// opId is overwritten on each pass, so the worker watches only the
							// operation started last.
							opId = rem.RPC_BeginCall(
								client.Id,
								ThinClientOperationType.SET_EWF_STATE,
								new string[] { bool.FalseString, bool.FalseString, bool.FalseString, uwfForm.Reboot.ToString() });
						}
					}
				}
				else
				{
					// Open up the EWF Op form
					EWFOpForm ewfForm = new EWFOpForm(EWFOpForm.Mode.Disable);
					if (DialogResult.OK == ewfForm.ShowDialog(this))
					{
						bRebooting = ewfForm.Reboot;
						// Do update
						foreach (ThinClient client in tcList)
						{
							opId = rem.RPC_BeginCall(
								client.Id,
								ThinClientOperationType.SET_EWF_STATE,
								new string[] { bool.FalseString, (ewfForm.FlushReboot && !client.WindowsVersion.IsWin10OrLater).ToString(), bool.TrueString, ewfForm.Reboot.ToString() });
						}
					}
				}
			}

			// Switching panels raises the VisibleChanged handlers, which resize the form to suit
			// the panel now shown.
			if (opId > 0)
			{
				mainPanel.Visible = false;
				progPanel.Visible = true;

				// the worker waits until the operation has completed
				worker.RunWorkerAsync(opId);
			}
			else
			{
				mainPanel.Visible = true;
				progPanel.Visible = false;
			}
		}

		/// <summary>
		/// Only requests cancellation. The worker notices at its next check, and its completion
		/// handler then shows "Operation cancelled." and closes with Abort.
		/// </summary>
		private void bAbortWait_Click(object sender, EventArgs e)
		{
			if (bEwfDisabled)
			{
				SetStatusText("Write protection has been disabled.");
			}

			if (bRebooting)
			{
				SetStatusText("Aborting wait for client reboot and cancelling operation...", true);
			}
			else
			{
				SetStatusText("Cancelling operation...", true);
			}
			// Disabled so a second click cannot call CancelAsync again while the worker winds
			// down.
			bAbortWait.Enabled = false;

			Cursor = Cursors.WaitCursor;
			worker.CancelAsync();
		}
		#endregion

		#region Panel visibility events
		private void mainPanel_VisibleChanged(object sender, EventArgs e)
		{
			// 480 by 188 for the prompt layout; the progress layout below uses 480 by 116.
			if (mainPanel.Visible)
				Size = new System.Drawing.Size(480, 188);
		}

		private void progPanel_VisibleChanged(object sender, EventArgs e)
		{
			if (progPanel.Visible)
				Size = new System.Drawing.Size(480, 116);
		}
		#endregion

		#region Dispose
		/// <summary>
		/// components owns the ToolTip created in InitializeComponent, so disposing it releases the
		/// tooltip.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}
		#endregion

		#region Windows Form Designer generated code
		/// <summary>
		/// bIgnore and bAbort carry DialogResult values, so clicking either closes the modal form
		/// with Ignore or Abort without a handler. Enter triggers Disable and Escape triggers
		/// Cancel through AcceptButton and CancelButton.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EWFDisableForm));
			this.bIgnore = new System.Windows.Forms.Button();
			this.bDisable = new System.Windows.Forms.Button();
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.toolTip = new System.Windows.Forms.ToolTip(this.components);
			this.bAbort = new System.Windows.Forms.Button();
			this.bAbortWait = new System.Windows.Forms.Button();
			this.mainTextLabel = new System.Windows.Forms.TextBox();
			this.promptLabel = new System.Windows.Forms.Label();
			this.mainPanel = new System.Windows.Forms.Panel();
			this.noteTextLabel = new System.Windows.Forms.Label();
			this.noteLabel = new System.Windows.Forms.Label();
			this.progPanel = new System.Windows.Forms.Panel();
			this.lStatus = new System.Windows.Forms.Label();
			this.progressBar = new System.Windows.Forms.ProgressBar();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
			this.mainPanel.SuspendLayout();
			this.progPanel.SuspendLayout();
			this.SuspendLayout();
			//
			// bIgnore
			//
			this.bIgnore.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
			this.bIgnore.DialogResult = System.Windows.Forms.DialogResult.Ignore;
			this.bIgnore.Location = new System.Drawing.Point(198, 121);
			this.bIgnore.Name = "bIgnore";
			this.bIgnore.Size = new System.Drawing.Size(79, 23);
			this.bIgnore.TabIndex = 3;
			this.bIgnore.Text = "&Ignore";
			this.toolTip.SetToolTip(this.bIgnore, "Ignore EWF and continue with the operation.\r\nChanges will need to be committed afterwards.");
			this.bIgnore.UseVisualStyleBackColor = true;
			//
			// bDisable
			//
			this.bDisable.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
			this.bDisable.Location = new System.Drawing.Point(113, 121);
			this.bDisable.Name = "bDisable";
			this.bDisable.Size = new System.Drawing.Size(79, 23);
			this.bDisable.TabIndex = 2;
			this.bDisable.Text = "&Disable";
			this.toolTip.SetToolTip(this.bDisable, "Disable EWF before continuing with the operation.");
			this.bDisable.UseVisualStyleBackColor = true;
			this.bDisable.Click += new System.EventHandler(this.bDisable_Click);
			//
			// pictureBox1
			//
			this.pictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox1.Image")));
			this.pictureBox1.Location = new System.Drawing.Point(14, 14);
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.Size = new System.Drawing.Size(32, 32);
			this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.pictureBox1.TabIndex = 10;
			this.pictureBox1.TabStop = false;
			//
			// bAbort
			//
			this.bAbort.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
			this.bAbort.DialogResult = System.Windows.Forms.DialogResult.Abort;
			this.bAbort.Location = new System.Drawing.Point(283, 121);
			this.bAbort.Name = "bAbort";
			this.bAbort.Size = new System.Drawing.Size(79, 23);
			this.bAbort.TabIndex = 11;
			this.bAbort.Text = "&Cancel";
			this.toolTip.SetToolTip(this.bAbort, "Cancel the operation.");
			this.bAbort.UseVisualStyleBackColor = true;
			//
			// bAbortWait
			//
			this.bAbortWait.Location = new System.Drawing.Point(197, 49);
			this.bAbortWait.Name = "bAbortWait";
			this.bAbortWait.Size = new System.Drawing.Size(80, 23);
			this.bAbortWait.TabIndex = 2;
			this.bAbortWait.Text = "&Stop Waiting";
			this.toolTip.SetToolTip(this.bAbortWait, "Stop waiting for the thin client to reboot and cancel the operation.\r\nNOTE: EWF will still have been disabled.");
			this.bAbortWait.UseVisualStyleBackColor = true;
			this.bAbortWait.Click += new System.EventHandler(this.bAbortWait_Click);
			//
			// mainTextLabel
			//
			this.mainTextLabel.BackColor = System.Drawing.SystemColors.Control;
			this.mainTextLabel.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.mainTextLabel.Location = new System.Drawing.Point(61, 12);
			this.mainTextLabel.Margin = new System.Windows.Forms.Padding(12, 3, 9, 3);
			this.mainTextLabel.Multiline = true;
			this.mainTextLabel.Name = "mainTextLabel";
			this.mainTextLabel.Size = new System.Drawing.Size(395, 39);
			this.mainTextLabel.TabIndex = 0;
			this.mainTextLabel.TabStop = false;
			this.mainTextLabel.Text = "Write Protection is currently enabled on the selected thin client. For any changes to persist, you will need to disable the write filter before continuing or commit the changes afterwards.";
			//
			// promptLabel
			//
			this.promptLabel.Anchor = System.Windows.Forms.AnchorStyles.None;
			this.promptLabel.AutoSize = true;
			this.promptLabel.Location = new System.Drawing.Point(61, 61);
			this.promptLabel.Margin = new System.Windows.Forms.Padding(12, 9, 9, 3);
			this.promptLabel.Name = "promptLabel";
			this.promptLabel.Size = new System.Drawing.Size(217, 13);
			this.promptLabel.TabIndex = 1;
			this.promptLabel.Text = "Do you wish to disable write protection now?";
			//
			// mainPanel
			//
			this.mainPanel.Controls.Add(this.noteTextLabel);
			this.mainPanel.Controls.Add(this.noteLabel);
			this.mainPanel.Controls.Add(this.bAbort);
			this.mainPanel.Controls.Add(this.promptLabel);
			this.mainPanel.Controls.Add(this.pictureBox1);
			this.mainPanel.Controls.Add(this.bIgnore);
			this.mainPanel.Controls.Add(this.bDisable);
			this.mainPanel.Controls.Add(this.mainTextLabel);
			this.mainPanel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.mainPanel.Location = new System.Drawing.Point(0, 0);
			this.mainPanel.Name = "mainPanel";
			this.mainPanel.Size = new System.Drawing.Size(474, 156);
			this.mainPanel.TabIndex = 11;
			this.mainPanel.VisibleChanged += new System.EventHandler(this.mainPanel_VisibleChanged);
			//
			// noteTextLabel
			//
			this.noteTextLabel.Location = new System.Drawing.Point(104, 81);
			this.noteTextLabel.Name = "noteTextLabel";
			this.noteTextLabel.Size = new System.Drawing.Size(352, 30);
			this.noteTextLabel.TabIndex = 13;
			this.noteTextLabel.Text = "Write protection will be disabled after the client(s) reboot and remain so until you choose to re-enable it.";
			//
			// noteLabel
			//
			this.noteLabel.AutoSize = true;
			this.noteLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.noteLabel.Location = new System.Drawing.Point(61, 81);
			this.noteLabel.Name = "noteLabel";
			this.noteLabel.Size = new System.Drawing.Size(45, 13);
			this.noteLabel.TabIndex = 12;
			this.noteLabel.Text = "NOTE:";
			//
			// progPanel
			//
			this.progPanel.Controls.Add(this.bAbortWait);
			this.progPanel.Controls.Add(this.lStatus);
			this.progPanel.Controls.Add(this.progressBar);
			this.progPanel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.progPanel.Location = new System.Drawing.Point(0, 0);
			this.progPanel.Name = "progPanel";
			this.progPanel.Size = new System.Drawing.Size(474, 156);
			this.progPanel.TabIndex = 11;
			this.progPanel.Visible = false;
			this.progPanel.VisibleChanged += new System.EventHandler(this.progPanel_VisibleChanged);
			//
			// lStatus
			//
			this.lStatus.AutoSize = true;
			this.lStatus.Location = new System.Drawing.Point(24, 9);
			this.lStatus.Name = "lStatus";
			this.lStatus.Size = new System.Drawing.Size(86, 13);
			this.lStatus.TabIndex = 1;
			this.lStatus.Text = "Disabling EWF...";
			//
			// progressBar
			//
			this.progressBar.Location = new System.Drawing.Point(16, 25);
			this.progressBar.Name = "progressBar";
			this.progressBar.Size = new System.Drawing.Size(442, 18);
			this.progressBar.Style = System.Windows.Forms.ProgressBarStyle.Marquee;
			this.progressBar.TabIndex = 0;
			//
			// EWFDisableForm
			//
			this.AcceptButton = this.bDisable;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.bAbort;
			this.ClientSize = new System.Drawing.Size(474, 156);
			this.Controls.Add(this.mainPanel);
			this.Controls.Add(this.progPanel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.KeyPreview = true;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "EWFDisableForm";
			this.ShowIcon = false;
			this.Text = "Write Protection Enabled";
			this.Load += new System.EventHandler(this.EWFWarningForm_Load);
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
			this.mainPanel.ResumeLayout(false);
			this.mainPanel.PerformLayout();
			this.progPanel.ResumeLayout(false);
			this.progPanel.PerformLayout();
			this.ResumeLayout(false);
		}
		#endregion
	}
}
