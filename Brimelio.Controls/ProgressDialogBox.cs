using System;
using System.ComponentModel;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

namespace Brimelio.Controls
{
    /// <summary>
    /// A progress report a worker passes to ReportProgress: a message, and/or a value that is set
    /// or added to the bar.
    /// </summary>
    public sealed class ProgressState
    {
        public ProgressBarStyle ProgressBarStyle { get; set; } = ProgressBarStyle.Continuous;
        public int Value { get; set; } = -1;
        public int Maximum { get; set; }
        public bool Increment { get; set; }
        public string Text { get; set; }

        public ProgressState() { }

        public ProgressState(string messageOrFormat, params object[] args)
        {
            Text = args == null || args.Length == 0 ? messageOrFormat : string.Format(messageOrFormat, args);
        }

        public ProgressState(int value, bool increment = true)
        {
            Value = value;
            Increment = increment;
        }
    }

    /// <summary>
    /// A small modal box with a status line, a progress bar and an optional Cancel button that
    /// runs its DoWork handlers on a background worker and closes itself when the work ends.
    /// Without DoWork handlers it stays up until Complete() is called.
    /// </summary>
    public class ProgressDialogBox : Form
    {
        public enum CancelType { None, Cancel, PreemptiveCancel, Abort, Exit }

        private readonly Label statusLabel = new Label { AutoEllipsis = true, Location = new Point(12, 14), Size = new Size(376, 34) };
        private readonly ProgressBar progressBar = new ProgressBar { Location = new Point(12, 52), Size = new Size(376, 20), Style = ProgressBarStyle.Marquee, MarqueeAnimationSpeed = 25, Step = 1 };
        private readonly Button cancelButton = new Button { Text = "&Cancel", Location = new Point(313, 82), Size = new Size(75, 24), Visible = false };
        private readonly ManualResetEvent doneEvent = new ManualResetEvent(false);
        private readonly AbortableWorker worker = new AbortableWorker { WorkerReportsProgress = true };
        private bool preempted;
        private object workArgument;

        public event DoWorkEventHandler DoWork;
        public event ProgressChangedEventHandler ProgressChanged;
        public event RunWorkerCompletedEventHandler RunWorkerCompleted;

        static ProgressDialogBox()
        {
            // Workers still use other controls from their own thread (lists, message boxes over a form);
            // the box's own changes go through OnBoxThread.
            CheckForIllegalCrossThreadCalls = false;
        }

        public ProgressDialogBox()
        {
            Text = Application.ProductName;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            ControlBox = MaximizeBox = MinimizeBox = ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(400, 84);
            Controls.AddRange(new Control[] { statusLabel, progressBar, cancelButton });
            cancelButton.Click += (s, e) => OnCancel();
            worker.DoWork += Worker_DoWork;
            worker.ProgressChanged += Worker_ProgressChanged;
            worker.RunWorkerCompleted += Worker_RunWorkerCompleted;
            FormClosing += (s, e) => { if (worker.IsBusy && !preempted) e.Cancel = true; };
            // The work starts once the box is up, so its completion comes back on the box's thread.
            Shown += (s, e) => { if (!worker.IsBusy) worker.RunWorkerAsync(workArgument); };
        }

        public ProgressDialogBox(string statusText, params object[] formatArgs) : this()
        {
            StatusText = formatArgs == null || formatArgs.Length == 0 ? statusText : string.Format(statusText, formatArgs);
        }

        public ProgressDialogBox(string title, string statusText, params object[] formatArgs) : this()
        {
            Title = title;
            StatusText = formatArgs == null || formatArgs.Length == 0 ? statusText : string.Format(statusText, formatArgs);
        }

        public bool AllowCancel
        {
            get { return worker.WorkerSupportsCancellation; }
            set
            {
                worker.WorkerSupportsCancellation = cancelButton.Visible = value;
                ClientSize = new Size(400, value ? 116 : 84);
                if (value && ActionOnCancel == CancelType.None) ActionOnCancel = CancelType.Cancel;
            }
        }

        public CancelType ActionOnCancel { get; set; }

        public string StatusText
        {
            get { return statusLabel.Text; }
            set { if (value != null) statusLabel.Text = value; }
        }

        public string Title
        {
            get { return Text; }
            set { if (value != null) Text = value; }
        }

        public ProgressBarStyle Style { get { return progressBar.Style; } set { progressBar.Style = value; } }
        public int Maximum { get { return progressBar.Maximum; } set { progressBar.Maximum = value; } }
        public int Step { get { return progressBar.Step; } set { progressBar.Step = value; } }
        public int Value
        {
            get { return progressBar.Value; }
            set { if (value > Maximum) Maximum = value; progressBar.Value = Math.Max(value, progressBar.Minimum); }
        }

        private void Worker_DoWork(object sender, DoWorkEventArgs e)
        {
            if (DoWork != null)
                DoWork(sender, e);
            else
            {
                while (!worker.CancellationPending)
                    if (doneEvent.WaitOne(500))
                        return;
                e.Cancel = true;
            }
        }

        private void Worker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            ProgressChanged?.Invoke(sender, e);
            if (e.UserState is ProgressState state)
            {
                if (state.Maximum > 0) Maximum = state.Maximum;
                if (state.Value >= 0)
                {
                    if (state.Increment) Increment(state.Value);
                    else UpdateProgress(state.Value, state.Maximum);
                }
                UpdateMessage(state.Text);
            }
            else if (e.UserState is string text)
            {
                if (e.ProgressPercentage > 0) UpdatePercentage(e.ProgressPercentage);
                UpdateMessage(text);
            }
            else if (e.UserState == null)
                UpdatePercentage(e.ProgressPercentage);
        }

        private void Worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (RunWorkerCompleted != null)
                RunWorkerCompleted(sender, e);
            else if (e.Error != null)
                MessageBox.Show(this, e.Error.Message, Title, MessageBoxButtons.OK, MessageBoxIcon.Error);

            // A modal box ends through its result: Mono drops the WM_CLOSE of Close() while a modal
            // dialog of another thread has disabled the box, which then stays up, and so do the
            // forms it disabled.
            if (!IsDisposed && Visible)
            {
                if (Modal) DialogResult = DialogResult.OK; else Close();
            }
        }

        private void OnCancel()
        {
            doneEvent.Set();
            switch (ActionOnCancel)
            {
                case CancelType.Abort:
                    if (worker.IsBusy) worker.Abort();
                    Close();
                    break;
                case CancelType.Exit:
                    Environment.Exit(0);
                    break;
                case CancelType.PreemptiveCancel:
                    // The box goes away at once; the work carries on and its completion still runs.
                    preempted = true;
                    if (worker.WorkerSupportsCancellation) worker.CancelAsync();
                    Close();
                    break;
                default:
                    if (worker.IsBusy && worker.WorkerSupportsCancellation)
                        worker.CancelAsync();
                    else
                        Close();
                    break;
            }
        }

        /// <summary>Ends a box shown without DoWork handlers (e.g. by the static Show).</summary>
        public void Complete()
        {
            doneEvent.Set();
        }

        /// <summary>
        /// Runs a change of the box on the box's own thread. Workers report from theirs, and Mono's
        /// Windows Forms is not thread-safe: a bar's style set there stops the marquee timer in the
        /// timer list that the box's thread walks at the same moment ("Collection was modified").
        /// </summary>
        private void OnBoxThread(Action change)
        {
            if (InvokeRequired && IsHandleCreated) Invoke(change); else change();
        }

        public void UpdateMessage(string format, params object[] args) => OnBoxThread(() =>
        {
            StatusText = format == null || args == null || args.Length == 0 ? format : string.Format(format, args);
            Update();
        });

        private void Continuous()
        {
            if (progressBar.Style != ProgressBarStyle.Continuous)
                progressBar.Style = ProgressBarStyle.Continuous;
        }

        public void PerformStep() => OnBoxThread(() =>
        {
            Continuous();
            progressBar.PerformStep();
            Update();
        });

        public void PerformStep(string format, params object[] args) => OnBoxThread(() =>
        {
            Continuous();
            progressBar.PerformStep();
            UpdateMessage(format, args);
        });

        public void Increment(int value = 1) => OnBoxThread(() =>
        {
            Continuous();
            if (progressBar.Value + value > Maximum) Maximum = progressBar.Value + value;
            progressBar.Increment(value);
            Update();
        });

        /// <summary>A 0–100 percentage; a negative value switches to marquee.</summary>
        public void UpdatePercentage(int percentValue, string format, params object[] args)
        {
            UpdatePercentage(percentValue);
            UpdateMessage(format, args);
        }

        public void UpdatePercentage(int percentValue) => OnBoxThread(() =>
        {
            Maximum = 100;
            if (percentValue < 0)
                progressBar.Style = ProgressBarStyle.Marquee;
            else
            {
                Continuous();
                Value = Math.Min(percentValue, 100);
            }
            Update();
        });

        /// <summary>A maximum of 0 or less keeps the current one; a negative value switches to marquee.</summary>
        public void UpdateProgress(int value, string format, params object[] args)
        {
            UpdateProgress(value, 0, null);
            UpdateMessage(format, args);
        }

        public void UpdateProgress(int value, int maximum, string text = null) => OnBoxThread(() =>
        {
            if (maximum > 0) Maximum = maximum;
            if (value < 0)
                progressBar.Style = ProgressBarStyle.Marquee;
            else
            {
                Continuous();
                Value = Math.Min(value, Maximum);
            }
            UpdateMessage(text);
        });

        public new void Show()
        {
            base.Show();
        }

        public new DialogResult ShowDialog()
        {
            return ShowDialog(null);
        }

        /// <summary>Shows the box; the work gets the argument in DoWorkEventArgs.Argument.</summary>
        public DialogResult ShowDialog(IWin32Window owner, object argument)
        {
            workArgument = argument;
            return ShowDialog(owner);
        }

        public new DialogResult ShowDialog(IWin32Window owner)
        {
            if (owner == null)
                StartPosition = FormStartPosition.CenterScreen;
            return base.ShowDialog(owner);
        }

        /// <summary>
        /// Shows the box on its own thread and returns at once, so the caller can keep working and
        /// call Complete() when done.
        /// </summary>
        public bool ShowDialogAsync(IWin32Window owner = null)
        {
            try
            {
                Thread t = new Thread(() => ShowDialog(null)) { IsBackground = true };
                t.SetApartmentState(ApartmentState.STA);
                t.Start();
                return true;
            }
            catch { }
            return false;
        }

        public static ProgressDialogBox Show(IWin32Window owner, string text, string caption, bool canCancel, CancelType actionOnCancel)
        {
            ProgressDialogBox dialog = new ProgressDialogBox(caption, text) { AllowCancel = canCancel, ActionOnCancel = actionOnCancel };
            return dialog.ShowDialogAsync(owner) ? dialog : null;
        }

        public static ProgressDialogBox Show(IWin32Window owner, string text, string caption = null)
        {
            return Show(owner, text, caption, false, CancelType.None);
        }

        public static ProgressDialogBox Show(string text, string caption = null)
        {
            return Show(null, text, caption, false, CancelType.None);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing) worker.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>A BackgroundWorker whose thread can be aborted.</summary>
        private class AbortableWorker : BackgroundWorker
        {
            private Thread thread;

            protected override void OnDoWork(DoWorkEventArgs e)
            {
                thread = Thread.CurrentThread;
                try
                {
                    base.OnDoWork(e);
                }
                catch (ThreadAbortException)
                {
                    e.Cancel = true;
                    Thread.ResetAbort();
                }
            }

            public void Abort()
            {
                if (thread != null)
                {
                    thread.Abort();
                    thread.Join();
                }
            }
        }
    }
}
