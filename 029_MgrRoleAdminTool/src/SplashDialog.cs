/*
 * Runs a borderless splash and progress window that owns a background worker: each Show or
 * ShowDialog call starts the worker, and the worker's DoWork, ProgressChanged and
 * RunWorkerCompleted callbacks are passed on to subscribers before the dialog acts on them itself.
 * Progress reports are routed by the type of their UserState: null means a percentage, a string
 * means a message, a ProgressState means a value and maximum, and a ProgressMessageBoxParams means
 * a message box. FormClosing refuses to close while the worker is busy, so the window normally
 * closes from the completion handler or after an abort. ProgressMessageBoxParams collects the
 * arguments for a MessageBox.Show call.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

namespace MgrRoleAdminTool
{
	public class SplashDialog : System.Windows.Forms.Form
	{
		/// <summary>
		/// Used as the initial window text; because the Title setter ignores null, static Show
		/// overloads that pass a null caption keep this title.
		/// </summary>
		const string DEFAULT_TITLE = "telveNia Manager Console";

		System.Windows.Forms.Panel bannerPanel;
		System.Windows.Forms.Label titleLabel;
		System.Windows.Forms.PictureBox logoPictureBox;
		/// <summary>
		/// Screen distance from the form's top-left corner to the cursor, captured on mouse-down so
		/// the form keeps that offset while dragged.
		/// </summary>
		private Point draggingOffset = Point.Empty;
		private bool dragging;
		System.Windows.Forms.Panel bodyPanel;
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Label statusLabel;
		private System.Windows.Forms.ProgressBar workProgressBar;
		private System.Windows.Forms.Button cancelButton;
		/// <summary>
		/// Set by Complete and by every cancel path; the built-in DoWork loop waits on it when no
		/// DoWork subscriber exists.
		/// </summary>
		System.Threading.ManualResetEvent doneEvent = new System.Threading.ManualResetEvent(false);
		/// <summary>
		/// Its token is handed to the tasks started by the ShowDialogAsync overloads.
		/// </summary>
		System.Threading.CancellationTokenSource cancelSource = new System.Threading.CancellationTokenSource();
		/// <summary>
		/// None and CancelAsync both take the default branch of the cancel handler; AbortWorker and
		/// ExitApplication have their own branches.
		/// </summary>
		public enum CancelType { None, CancelAsync, AbortWorker, ExitApplication }
		CancelType actionOnCancel = CancelType.None;
		AbortableBackgroundWorker worker = new AbortableBackgroundWorker();

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SplashDialog));
			this.statusLabel = new System.Windows.Forms.Label();
			this.workProgressBar = new System.Windows.Forms.ProgressBar();
			this.cancelButton = new System.Windows.Forms.Button();
			this.bannerPanel = new System.Windows.Forms.Panel();
			this.titleLabel = new System.Windows.Forms.Label();
			this.logoPictureBox = new System.Windows.Forms.PictureBox();
			this.bodyPanel = new System.Windows.Forms.Panel();
			this.bannerPanel.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.logoPictureBox)).BeginInit();
			this.bodyPanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// statusLabel
			// 
			this.statusLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.statusLabel.AutoEllipsis = true;
			this.statusLabel.AutoSize = true;
			this.statusLabel.Font = new System.Drawing.Font("Segoe UI Semibold", 12F, System.Drawing.FontStyle.Bold);
			this.statusLabel.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(242)))), ((int)(((byte)(242)))), ((int)(((byte)(242)))));
			this.statusLabel.Location = new System.Drawing.Point(31, 32);
			this.statusLabel.Name = "statusLabel";
			this.statusLabel.Size = new System.Drawing.Size(100, 21);
			this.statusLabel.TabIndex = 0;
			this.statusLabel.Text = "Status text...";
			// 
			// workProgressBar
			// 
			this.workProgressBar.Location = new System.Drawing.Point(31, 60);
			this.workProgressBar.MarqueeAnimationSpeed = 25;
			this.workProgressBar.Name = "workProgressBar";
			this.workProgressBar.Size = new System.Drawing.Size(430, 30);
			this.workProgressBar.Step = 1;
			this.workProgressBar.Style = System.Windows.Forms.ProgressBarStyle.Marquee;
			this.workProgressBar.TabIndex = 1;
			// 
			// cancelButton
			// 
			this.cancelButton.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(221)))), ((int)(((byte)(221)))), ((int)(((byte)(221)))));
			this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancelButton.Enabled = false;
			this.cancelButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.cancelButton.Font = new System.Drawing.Font("Segoe UI Semibold", 12F, System.Drawing.FontStyle.Bold);
			this.cancelButton.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(85)))), ((int)(((byte)(85)))), ((int)(((byte)(85)))));
			this.cancelButton.Location = new System.Drawing.Point(205, 112);
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.Size = new System.Drawing.Size(85, 32);
			this.cancelButton.TabIndex = 2;
			this.cancelButton.Text = "&Cancel";
			this.cancelButton.UseVisualStyleBackColor = false;
			this.cancelButton.Visible = false;
			this.cancelButton.Click += ProgressDialogBox_Cancel;
			// 
			// bannerPanel
			// 
			this.bannerPanel.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(34)))), ((int)(((byte)(34)))), ((int)(((byte)(34)))));
			this.bannerPanel.Controls.Add(this.titleLabel);
			this.bannerPanel.Controls.Add(this.logoPictureBox);
			this.bannerPanel.Dock = System.Windows.Forms.DockStyle.Top;
			this.bannerPanel.Location = new System.Drawing.Point(0, 0);
			this.bannerPanel.Margin = new System.Windows.Forms.Padding(0);
			this.bannerPanel.Name = "bannerPanel";
			this.bannerPanel.Size = new System.Drawing.Size(492, 60);
			this.bannerPanel.TabIndex = 3;
			this.bannerPanel.MouseDown += new System.Windows.Forms.MouseEventHandler(this.bannerPanel_MouseDown);
			this.bannerPanel.MouseMove += new System.Windows.Forms.MouseEventHandler(this.bannerPanel_MouseMove);
			this.bannerPanel.MouseUp += new System.Windows.Forms.MouseEventHandler(this.bannerPanel_MouseUp);
			// 
			// titleLabel
			// 
			this.titleLabel.AutoSize = true;
			this.titleLabel.BackColor = System.Drawing.Color.Transparent;
			this.titleLabel.Font = new System.Drawing.Font("Segoe UI Semibold", 16F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.titleLabel.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(242)))), ((int)(((byte)(242)))), ((int)(((byte)(242)))));
			this.titleLabel.Location = new System.Drawing.Point(140, 15);
			this.titleLabel.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
			this.titleLabel.Name = "titleLabel";
			this.titleLabel.Size = new System.Drawing.Size(212, 30);
			this.titleLabel.TabIndex = 12;
			this.titleLabel.Text = "Role Administration";
			this.titleLabel.UseWaitCursor = true;
			this.titleLabel.MouseDown += new System.Windows.Forms.MouseEventHandler(this.bannerPanel_MouseDown);
			this.titleLabel.MouseMove += new System.Windows.Forms.MouseEventHandler(this.bannerPanel_MouseMove);
			this.titleLabel.MouseUp += new System.Windows.Forms.MouseEventHandler(this.bannerPanel_MouseUp);
			// 
			// logoPictureBox
			// 
			this.logoPictureBox.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(34)))), ((int)(((byte)(34)))), ((int)(((byte)(34)))));
			this.logoPictureBox.Image = global::MgrRoleAdminTool.Properties.Resources.small_logo_white_letters_transparent;
			this.logoPictureBox.Location = new System.Drawing.Point(7, 0);
			this.logoPictureBox.Name = "logoPictureBox";
			this.logoPictureBox.Size = new System.Drawing.Size(84, 60);
			this.logoPictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.logoPictureBox.TabIndex = 11;
			this.logoPictureBox.TabStop = false;
			this.logoPictureBox.UseWaitCursor = true;
			this.logoPictureBox.MouseDown += new System.Windows.Forms.MouseEventHandler(this.bannerPanel_MouseDown);
			this.logoPictureBox.MouseMove += new System.Windows.Forms.MouseEventHandler(this.bannerPanel_MouseMove);
			this.logoPictureBox.MouseUp += new System.Windows.Forms.MouseEventHandler(this.bannerPanel_MouseUp);
			// 
			// bodyPanel
			// 
			this.bodyPanel.Controls.Add(this.workProgressBar);
			this.bodyPanel.Controls.Add(this.statusLabel);
			this.bodyPanel.Controls.Add(this.cancelButton);
			this.bodyPanel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.bodyPanel.Location = new System.Drawing.Point(0, 60);
			this.bodyPanel.Name = "bodyPanel";
			this.bodyPanel.Size = new System.Drawing.Size(492, 173);
			this.bodyPanel.TabIndex = 4;
			// 
			// SplashDialog
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(90)))), ((int)(((byte)(90)))), ((int)(((byte)(90)))));
			this.ClientSize = new System.Drawing.Size(492, 233);
			this.Controls.Add(this.bodyPanel);
			this.Controls.Add(this.bannerPanel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "SplashDialog";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = DEFAULT_TITLE;
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(ProgressDialogBox_FormClosing);
			this.bannerPanel.ResumeLayout(false);
			this.bannerPanel.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.logoPictureBox)).EndInit();
			this.bodyPanel.ResumeLayout(false);
			this.bodyPanel.PerformLayout();
			this.ResumeLayout(false);

		}

		/// <summary>
		/// The setter ties worker cancellation support to the button's Enabled and Visible state
		/// and resets ActionOnCancel, so ActionOnCancel must be assigned after CanCancel or it is
		/// overwritten.
		/// </summary>
		public bool CanCancel
		{
			get { return worker.WorkerSupportsCancellation; }
			set { worker.WorkerSupportsCancellation = cancelButton.Enabled = cancelButton.Visible = value; ActionOnCancel = value ? CancelType.CancelAsync : CancelType.None; }
		}

		public CancelType ActionOnCancel
		{
			get { return actionOnCancel; }
			set { actionOnCancel = value; }
		}

		public string StatusText
		{
			get { return statusLabel.Text; }
			// Null is ignored, which lets UpdateMessage(null) repaint without changing the text.
			set { if (value != null) statusLabel.Text = value; }
		}

		public string Title
		{
			get { return this.Text; }
			set { if (value != null) this.Text = value; }
		}

		public ProgressBarStyle Style
		{
			get { return workProgressBar.Style; }
			set { workProgressBar.Style = value; }
		}

		public int Maximum
		{
			get { return workProgressBar.Maximum; }
			set { workProgressBar.Maximum = value; }
		}
		public int Minimum
		{
			get { return workProgressBar.Minimum; }
			set { workProgressBar.Minimum = value; }
		}
		public int Step
		{
			get { return workProgressBar.Step; }
			set { workProgressBar.Step = value; }
		}
		public int Value
		{
			get { return workProgressBar.Value; }
			// A value above the current Maximum raises Maximum first, e.g. Value = 150 with
			// Maximum 100 makes Maximum 150 and fills the bar.
			set { if (value > Maximum) Maximum = value; workProgressBar.Value = value; }
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				worker.Dispose();
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		static SplashDialog()
		{
			// Turns off the Windows Forms cross-thread check for every form, so worker threads can
			// touch these controls without the debugger exception.
			CheckForIllegalCrossThreadCalls = false;
		}

		public SplashDialog()
		{
			//
			// The InitializeComponent() call is required for Windows Forms designer support.
			//
			InitializeComponent();
			// Must be true for ReportProgress calls to reach ProgressDialogBox_ProgressChanged.
			worker.WorkerReportsProgress = true;
			worker.DoWork += ProgressDialogBox_DoWork;
			worker.ProgressChanged += ProgressDialogBox_ProgressChanged;
			worker.RunWorkerCompleted += ProgressDialogBox_RunWorkerCompleted;

			// Starts with the cancel button hidden and disabled, and ActionOnCancel set to None.
			CanCancel = false;
		}

		public SplashDialog(string statusText)
			: this()
		{
			StatusText = statusText;
		}

		public SplashDialog(string title, string statusText, params object[] formatArgs)
			: this()
		{
			Title = title;
			// Formats only when arguments are given, so ("Title", "Step {0}", 3) shows "Step 3"
			// while text without arguments is shown as is, braces included.
			StatusText = (formatArgs == null || formatArgs.Length == 0 ? statusText : string.Format(statusText, formatArgs));
		}

		#region Event-related definitions
		public event DoWorkEventHandler DoWork;
		public event EventHandler CancelWork;
		public event ProgressChangedEventHandler ProgressChanged;
		public event RunWorkerCompletedEventHandler RunWorkerCompleted;
		#endregion

		/// <summary>
		/// A DoWork subscriber receives the same event args, so it can set e.Result or e.Cancel.
		/// Without one, the worker idles in half-second waits until Complete or a cancel sets
		/// doneEvent (a normal finish) or until cancellation is pending without that signal (marked
		/// cancelled).
		/// </summary>
		private void ProgressDialogBox_DoWork(object sender, DoWorkEventArgs e)		// DO TO BACKGROUND WORKER
		{
			BackgroundWorker bgWorker = sender as BackgroundWorker;

			if (DoWork != null)
				DoWork(sender, e);			// INVOKE DO WORK FUNCTION FOR SUBSCRIBER  (CALLER)
			else
			{
				while (!bgWorker.CancellationPending)
					if (doneEvent.WaitOne(500))						// 0.5 SECS
						return;
				e.Cancel = true;
			}
		}

		/// <summary>
		/// Subscribers see every report first. A positive percentage with a string or ProgressState
		/// is applied before the state is handled, and a percentage of 0 with a string changes only
		/// the message.
		/// </summary>
		private void ProgressDialogBox_ProgressChanged(object sender, ProgressChangedEventArgs e)
		{
			if (ProgressChanged != null)
				ProgressChanged(sender, e);			// INVOKE PROGRESS CHANGED FUNCTION FOR SUBSCRIBER (CALLER)

			if (e.UserState == null)
			{
				UpdatePercentage(e.ProgressPercentage);
				return;
			}
			if (e.ProgressPercentage > 0)
				UpdatePercentage(e.ProgressPercentage, e.UserState as string);

			string text = e.UserState as string;

			if (text != null)
			{
				UpdateMessage(text);
				return;
			}

			ProgressState state = e.UserState as ProgressState;

			if (state != null)
			{
				// A maximum of zero or less keeps the current Maximum; Increment adds Value to the
				// bar, otherwise Value is set outright and clamped.
				if (state.Maximum > 0)
					Maximum = state.Maximum;

				if (state.Increment)
				{
					Increment(state.Value, state.Text);
				}
				else
				{
					UpdateProgress(state.Value, state.Maximum, state.Text);
				}
			}
			else
			{
				ProgressMessageBoxParams messageBoxParams = e.UserState as ProgressMessageBoxParams;
				if (messageBoxParams != null)
					messageBoxParams.ShowDialog();
			}
		}

		/// <summary>
		/// The error box appears only when nobody handles RunWorkerCompleted. When the run was not
		/// cancelled, the bar is filled and the UI thread pauses 250 ms so the full bar is visible
		/// before the window closes.
		/// </summary>
		private void ProgressDialogBox_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)		// RUN WORK COMPLETED
		{
			if (RunWorkerCompleted != null)
				RunWorkerCompleted(sender, e);			//INVOKE RUN WORKER COMPLETED FUNCTION FOR SUBSCRIBER (CALLER)
			else if (e.Error != null)
			{
				MessageBox.Show(this, e.Error.Message, "telveNia Manager Console Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}

			if (!e.Cancelled)
			{
				Value = Maximum;
				System.Threading.Thread.Sleep(250);
			}
			Close();		// REMOVE PROGRESS BOX
		}

		/// <summary>
		/// CancelWork subscribers are told first, and doneEvent is set before the switch so the
		/// built-in DoWork loop ends on its next wait.
		/// </summary>
		private void ProgressDialogBox_Cancel(object sender, EventArgs e)
		{
			if (CancelWork != null)
				CancelWork(sender, e);

			doneEvent.Set();

			switch (ActionOnCancel)
			{
				// Closes without waiting for a completion event after calling the worker's Abort.
				case CancelType.AbortWorker:
					if (worker.IsBusy)
						worker.Abort();
					Close();
					break;

				case CancelType.ExitApplication:
					// Ends the whole process with exit code 0, and no completion handler runs.
					Environment.Exit(0);
					break;

				// Covers None and CancelAsync: a busy worker that supports cancellation is asked
				// to stop and the window closes from the completion handler; otherwise Close is
				// tried, and FormClosing still refuses it while the worker is busy.
				default:
					if (worker.IsBusy && worker.WorkerSupportsCancellation)
						worker.CancelAsync();
					else
						Close();
					break;
			}
		}

		private void ProgressDialogBox_FormClosing(object sender, FormClosingEventArgs e)
		{
			// Keeps the window open while the worker runs, so user close attempts are ignored
			// until it finishes.
			if (worker != null && worker.IsBusy)
			{
				e.Cancel = true;
			}
		}

		/// <summary>
		/// Abort and Cancel reuse the button handler with null arguments, so CancelWork subscribers
		/// get a null sender and null args.
		/// </summary>
		public void Abort()
		{
			ActionOnCancel = CancelType.AbortWorker;
			ProgressDialogBox_Cancel(null, null);
		}

		public void Cancel()
		{
			ActionOnCancel = CancelType.CancelAsync;
			ProgressDialogBox_Cancel(null, null);
		}

		/// <summary>
		/// Only ends the built-in wait loop; a DoWork subscriber is not signalled by it.
		/// </summary>
		public void Complete()
		{
			doneEvent.Set();
		}

		public void UpdateMessage(string text)
		{
			StatusText = text;
			// Forces an immediate repaint so the new text shows even while the UI thread is busy.
			this.Update();
		}

		public void PerformStep()
		{
			// Marquee style ignores Value, so stepping switches the bar to Continuous to make the
			// change visible.
			if (Style != ProgressBarStyle.Continuous)
				Style = ProgressBarStyle.Continuous;

            workProgressBar.PerformStep();
			UpdateMessage(null);
		}

        public void PerformStep(string text)
		{
			if (Style != ProgressBarStyle.Continuous)
				Style = ProgressBarStyle.Continuous;

			workProgressBar.PerformStep();
			UpdateMessage(text);
		}

		public void Increment(int value)
		{
			if (Style != ProgressBarStyle.Continuous)
				Style = ProgressBarStyle.Continuous;

			workProgressBar.Increment(value);
			UpdateMessage(null);
		}

		public void Increment(int value, string text)
		{
			if (Style != ProgressBarStyle.Continuous)
				Style = ProgressBarStyle.Continuous;

			workProgressBar.Increment(value);
			UpdateMessage(text);
		}

		/// <summary>
		/// Fixes Maximum at 100: a negative percent shows the marquee and keeps Value, and values
		/// over 100 are clamped, e.g. 130 becomes 100.
		/// </summary>
		public void UpdatePercentage(int percentValue)
		{
			Maximum = 100;

			if (percentValue < 0)
				Style = ProgressBarStyle.Marquee;
			else
			{
				if (Style != ProgressBarStyle.Continuous)
					Style = ProgressBarStyle.Continuous;
				Value = (percentValue < 100 ? percentValue : 100);
			}

			UpdateMessage(null);
		}

		public void UpdatePercentage(int percentValue, string text)
		{
			Maximum = 100;

			if (percentValue < 0)
				Style = ProgressBarStyle.Marquee;
			else
			{
				if (Style != ProgressBarStyle.Continuous)
					Style = ProgressBarStyle.Continuous;
				Value = (percentValue < 100 ? percentValue : 100);
			}

			UpdateMessage(text);
		}

		/// <summary>
		/// A maximum of zero or less keeps the current one, and value is clamped, e.g. (15, 0, "x")
		/// with Maximum 10 shows 10 of 10; a negative value switches to marquee.
		/// </summary>
		public void UpdateProgress(int value, int maximum, string text)
		{
			if (maximum > 0)
				Maximum = maximum;

			if (value < 0)
				Style = ProgressBarStyle.Marquee;
			else
			{
				if (Style != ProgressBarStyle.Continuous)
					Style = ProgressBarStyle.Continuous;
				Value = (value < Maximum ? value : Maximum);
			}

			UpdateMessage(text);
		}

		public void UpdateProgress(int value, string text)
		{
			UpdateProgress(value, 0, text);
		}

		public void UpdateProgress(int value)
		{
			UpdateProgress(value, 0, null);
		}

		/// <summary>
		/// Each Show or ShowDialog overload starts the worker before the window appears.
		/// </summary>
		public new void Show()
		{
			worker.RunWorkerAsync();
			base.Show();
		}

		public new void Show(IWin32Window owner)
		{
			worker.RunWorkerAsync();

			if (owner != null)
				base.Show(owner);
			else
				base.Show();
		}

		public new DialogResult ShowDialog()
		{
			worker.RunWorkerAsync();
			return base.ShowDialog();
		}

		public new DialogResult ShowDialog(IWin32Window owner)
		{
			worker.RunWorkerAsync();

			if (owner != null)
				return base.ShowDialog(owner);
			else
			{
				// CenterParent needs an owner, so an ownerless dialog is centered on the screen.
				this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
				return base.ShowDialog();
			}
		}

		public DialogResult ShowDialog(IWin32Window owner, object argument)
		{
			// The argument reaches DoWork as e.Argument.
			worker.RunWorkerAsync(argument);

			if (owner != null)
				return base.ShowDialog(owner);
			else
			{
				this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
				return base.ShowDialog();
			}
		}

		/// <summary>
		/// Typed delegates let Invoke call the ShowDialog overloads on the thread that owns the
		/// handle.
		/// </summary>
		private delegate DialogResult ShowDelegate();
		private delegate DialogResult OwnerShowDelegate(IWin32Window owner);

		/// <summary>
		/// Returns true once the task is queued, not once the dialog is shown. If the handle
		/// belongs to another thread the call is marshalled there; otherwise ShowDialog runs its
		/// modal loop on the pool thread itself.
		/// </summary>
		public bool ShowDialogAsync()
		{
			try
			{
				System.Threading.Tasks.Task.Factory.StartNew(() =>
				{
					if (this.InvokeRequired)
						this.Invoke(new ShowDelegate(this.ShowDialog));
					else
						ShowDialog();
				}, this.cancelSource.Token);
				return true;
			}
			catch { }
			return false;
		}

		public bool ShowDialogAsync(IWin32Window owner)
		{
			try
			{
				System.Threading.Tasks.Task.Factory.StartNew(() =>
				{
					if (this.InvokeRequired)
						this.Invoke(new OwnerShowDelegate(this.ShowDialog), owner);
					else
						ShowDialog(owner);
				}, this.cancelSource.Token);
				return true;
			}
			catch (Exception ex)
			{
				string text = ex.Message;
			}
			return false;
		}

		public static SplashDialog Show(IWin32Window owner, string text, string caption, int progressValue, int progressMaximum, int progressStep, bool canCancel, CancelType actionOnCancel)
		{
			// The initializer assigns CanCancel before ActionOnCancel, so the requested action is
			// not reset to CancelAsync or None; null is returned when the task could not be
			// queued.
			SplashDialog dialog = new SplashDialog(caption, text) { Value = progressValue, Maximum = progressMaximum, Step = progressStep, CanCancel = canCancel, ActionOnCancel = actionOnCancel };
			return (dialog.ShowDialogAsync(owner) ? dialog : null);
		}

		public static SplashDialog Show(string text, string caption, int progressValue, int progressMaximum, int progressStep, bool canCancel, CancelType actionOnCancel)
		{
			return Show(null, text, caption, progressValue, progressMaximum, progressStep, canCancel, actionOnCancel);
		}

		public static SplashDialog Show(IWin32Window owner, string text, string caption, int progressValue, int progressMaximum, int progressStep)
		{
			SplashDialog dialog = new SplashDialog(caption, text) { Value = progressValue, Maximum = progressMaximum, Step = progressStep };
			return (dialog.ShowDialogAsync(owner) ? dialog : null);
		}

		public static SplashDialog Show(string text, string caption, int progressValue, int progressMaximum, int progressStep)
		{
			return Show(null, text, caption, progressValue, progressMaximum, progressStep);
		}

		public static SplashDialog Show(IWin32Window owner, string text, string caption, bool canCancel, CancelType actionOnCancel)
		{
			SplashDialog dialog = new SplashDialog(caption, text) { CanCancel = canCancel, ActionOnCancel = actionOnCancel };
			return (dialog.ShowDialogAsync(owner) ? dialog : null);
		}

		public static SplashDialog Show(string text, string caption, bool canCancel, CancelType actionOnCancel)
		{
			return Show(null, text, caption, canCancel, actionOnCancel);
		}

		public static SplashDialog Show(IWin32Window owner, string text, string caption, bool canCancel)
		{
			SplashDialog dialog = new SplashDialog(caption, text) { CanCancel = canCancel };
			return (dialog.ShowDialogAsync(owner) ? dialog : null);
		}


		public static SplashDialog Show(string text, string caption, bool canCancel)
		{
			return Show(null, text, caption, canCancel);
		}

		public static SplashDialog Show(IWin32Window owner, string text, string caption)
		{
			// The shorter overloads pass canCancel false, and a null caption keeps DEFAULT_TITLE.
			return Show(owner, text, caption, false);
		}

		public static SplashDialog Show(string text, string caption)
		{
			return Show(null, text, caption, false);
		}

		public static SplashDialog Show(IWin32Window owner, string text)
		{
			return Show(owner, text, null, false);
		}

		public static SplashDialog Show(string text)
		{
			return Show(null, text, null, false);
		}

		/// <summary>
		/// Banner, title and logo share these handlers. For a form at (100,100) and a cursor at
		/// (130,110) the offset is (30,10); moving the cursor to (200,150) puts the form at
		/// (170,140).
		/// </summary>
		private void bannerPanel_MouseDown(object sender, MouseEventArgs e)
		{
			Cursor.Current = Cursors.SizeAll;
			dragging = true;
			draggingOffset = Cursor.Position - (new Size(this.Location));
		}

		private void bannerPanel_MouseMove(object sender, MouseEventArgs e)
		{
			if (dragging == true)
			{
				this.Location = Cursor.Position - (new Size(draggingOffset));
			}
		}

		private void bannerPanel_MouseUp(object sender, MouseEventArgs e)
		{
			Cursor.Current = Cursors.Default;
			dragging = false;
		}
	}


	//
	// PROGRESS MESSAGE BOX CLASS
	//
	public sealed class ProgressMessageBoxParams
	{
		private string text = string.Empty;
		private string caption = string.Empty;
		private MessageBoxButtons buttons;
		private MessageBoxIcon icon;
		private MessageBoxDefaultButton defaultButton;
		/// <summary>
		/// Messages default to DefaultDesktopOnly options and show no help button.
		/// </summary>
		private MessageBoxOptions options = MessageBoxOptions.DefaultDesktopOnly;
		private bool showHelp;
		private string helpFilePath = string.Empty;
		private HelpNavigator navigator = HelpNavigator.TableOfContents;
		private object helpTopicId;
		private DialogResult dialogResult;

		public ProgressMessageBoxParams()
		{
		}

		public ProgressMessageBoxParams(string text) : this()
		{
			this.Text = text;
		}

		public ProgressMessageBoxParams(string text, string caption) : this(text)
		{
			this.Caption = caption;
		}

		public ProgressMessageBoxParams(string text, string caption, MessageBoxButtons buttons) : this(text, caption)
		{
			this.Buttons = buttons;
		}

		public ProgressMessageBoxParams(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon) : this(text, caption, buttons)
		{
			this.Icon = icon;
		}

		public ProgressMessageBoxParams(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton defaultButton) : this(text, caption, buttons, icon)
		{
			this.DefaultButton = defaultButton;
		}

		public ProgressMessageBoxParams(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton defaultButton, MessageBoxOptions options) : this(text, caption, buttons, icon, defaultButton)
		{
			this.Options = options;
		}

		public ProgressMessageBoxParams(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton defaultButton, MessageBoxOptions options, bool displayHelpButton) : this(text, caption, buttons, icon, defaultButton, options)
		{
			this.ShowHelp = displayHelpButton;
		}

		/// <summary>
		/// The help button is shown only when a non-whitespace help file path is given.
		/// </summary>
		public ProgressMessageBoxParams(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton defaultButton, MessageBoxOptions options, string helpFilePath) : this(text, caption, buttons, icon, defaultButton, options, !string.IsNullOrWhiteSpace(helpFilePath))
		{
			this.HelpFilePath = helpFilePath;
		}

		public ProgressMessageBoxParams(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton defaultButton, MessageBoxOptions options, string helpFilePath, HelpNavigator navigator) : this(text, caption, buttons, icon, defaultButton, options, helpFilePath)
		{
			this.Navigator = navigator;
		}

		/// <summary>
		/// A keyword selects the KeywordIndex navigator, with the keyword as the help topic.
		/// </summary>
		public ProgressMessageBoxParams(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton defaultButton, MessageBoxOptions options, string helpFilePath, string keyword) : this(text, caption, buttons, icon, defaultButton, options, helpFilePath, HelpNavigator.KeywordIndex)
		{
			this.HelpTopicId = keyword;
		}

		public ProgressMessageBoxParams(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton defaultButton, MessageBoxOptions options, string helpFilePath, HelpNavigator navigator, object param) : this(text, caption, buttons, icon, defaultButton, options, helpFilePath, navigator)
		{
			this.HelpTopicId = param;
		}

		public string Text { get { return text; } set { text = value; } }

		public string Caption { get { return caption; } set { caption = value; } }

		public MessageBoxButtons Buttons { get { return buttons; } set { buttons = value; } }

		public MessageBoxIcon Icon { get { return icon; } set { icon = value; } }

		public MessageBoxDefaultButton DefaultButton { get { return defaultButton; } set { defaultButton = value; } }

		public MessageBoxOptions Options { get { return options; } set { options = value; } }

		public bool ShowHelp { get { return showHelp; } set { showHelp = value; } }

		public string HelpFilePath { get { return helpFilePath; } set { helpFilePath = value; } }

		public HelpNavigator Navigator { get { return navigator; } set { navigator = value; } }

		public object HelpTopicId { get { return helpTopicId; } set { helpTopicId = value; } }

		public DialogResult DialogResult { get { return dialogResult; } }

		/// <summary>
		/// Chooses the help overload only when ShowHelp is true; no owner is passed, and any
		/// exception from MessageBox.Show returns DialogResult.None.
		/// </summary>
		public DialogResult ShowDialog()
		{
			try
			{
				if (!this.ShowHelp)
					return MessageBox.Show(this.Text, this.Caption, this.Buttons, this.Icon, this.DefaultButton, this.Options);
				else
					return MessageBox.Show(this.Text, this.Caption, this.Buttons, this.Icon, this.DefaultButton, this.Options, this.HelpFilePath, this.Navigator, this.HelpTopicId);
			}
			catch
			{ }
			return System.Windows.Forms.DialogResult.None;
		}
	}
}
