/*
 * Runs the main log viewer window. It opens a log file (from the constructor path, the open
 * dialog, drag and drop, or a default file next to the executable) and parses it into a LogParser
 * on a BackgroundWorker. It then hands the parser's string list and script to the LogView control.
 * Between loads the form keeps one open StreamReader and one parser, so a refresh reads only text
 * appended since the last read. A FileSystemWatcher, armed after each successful load and disarmed
 * by CloseLogFile, drives reload, update and close when the AutoRefresh setting is on. Window
 * placement, filter history and the last file are saved through application settings when the form
 * closes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Brimelio.LogViewer.LogUtils;
using System.Runtime.InteropServices;

namespace Brimelio.LogViewer
{
    public partial class LogViewerForm : Form
    {
        /// <summary>
        /// Raw Win32 call: a non-zero window handle suspends painting of that window, and
        /// IntPtr.Zero releases the lock; every lock taken in this class is released in a finally
        /// block.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "LockWindowUpdate")]
        static extern bool LockWindowUpdateWin32(IntPtr hWndLock);
        // user32 exists only on Windows; elsewhere painting is not locked.
        public static bool LockWindowUpdate(IntPtr hWndLock) => Environment.OSVersion.Platform == PlatformID.Win32NT && LockWindowUpdateWin32(hWndLock);
        /// <summary>
        /// Captured on the thread that constructs the form, so watcher callbacks, which arrive on
        /// another thread, can run their work on the UI thread through Send.
        /// </summary>
        private SynchronizationContext syncContext;
        /// <summary>
        /// Used only when no path has been set; LoadLogFile combines it with the directory of the
        /// executing assembly.
        /// </summary>
        private const string DEFAULT_LOG_FILENAME = "log.txt";
        /// <summary>
        /// The current log file; null means none chosen yet. It survives CloseLogFile, so the same
        /// file can be reopened later.
        /// </summary>
        private FileInfo fileInfo;
        /// <summary>
        /// Kept open after a load, positioned at the end of what was read, so UpdateLogView
        /// continues from there and parses only appended lines.
        /// </summary>
        private StreamReader logReader;
        /// <summary>
        /// Built fresh in DoWork, reused and extended by UpdateLogView, and emptied and dropped by
        /// CloseLogFile; null when nothing has been parsed.
        /// </summary>
        private LogParser parser;
        /// <summary>
        /// Copied onto a parser's FilterString at parse time; empty or whitespace leaves the
        /// parser's own default in place.
        /// </summary>
        private string filterString = "";
        /// <summary>
        /// Returns "" when no file is set. Setting null, empty or whitespace clears fileInfo; any
        /// other text becomes a FileInfo without checking existence, which LoadLogFile does later.
        /// Setting does not load anything by itself.
        /// </summary>
        public string LogPath
        {
            get {
                if (fileInfo == null)
                    return "";

                return fileInfo.FullName;
            }
            set {
                if (string.IsNullOrWhiteSpace(value))
                {
                    fileInfo = null;
                    return;
                }

                fileInfo = new FileInfo(value);
            }
        }
        /// <summary>
        /// Changing this only affects the next parse, so callers reload the file afterwards for the
        /// filter to show.
        /// </summary>
        public string FilterString
        {
            get {
                return filterString;
            }
            set {
                filterString = value;
            }
        }

        #region Unit Conversion Type
        /// <summary>
        /// The order matters: the size loops step to the next larger unit with ++unit. Example:
        /// 3,500,000 bytes / 1024 = 3417.97 (KB), / 1024 = 3.34, shown as "3.34" "MB".
        /// </summary>
        public enum SizeUnits
        {
            Bytes, KB, MB, GB, TB
        }
        #endregion

        public LogViewerForm()
        {
            syncContext = SynchronizationContext.Current;
            this.InitializeComponent();
        }

        /// <summary>
        /// Only records the path; the Load handler starts loading because fileInfo is then
        /// non-null.
        /// </summary>
        public LogViewerForm(string logPath) : this()
        {
            LogPath = logPath;
        }

        /// <summary>
        /// One watcher for the form's lifetime. Path, filter and handlers are set on each
        /// successful load and the handlers are removed in CloseLogFile, so a reload does not
        /// attach them twice.
        /// </summary>
        FileSystemWatcher fsWatcher = new FileSystemWatcher();
        /// <summary>
        /// Search state shared by Find, FindNext and FindPrevious, so F3 and Ctrl+F3 continue the
        /// last search.
        /// </summary>
        FindData findData = new FindData();

        const int SnapDist = 15;
        /// <summary>
        /// Callers order the arguments so a positive diff means the window is inside the working
        /// area. It returns true when the window sticks out (diff &lt; 0) or is 1 to 15 pixels in.
        /// Example: Top 10 with area top 0 gives diff 10 and snaps; Top 40 does not; Top -5 snaps;
        /// exactly on the edge gives false, as there is nothing to move.
        /// </summary>
        bool ShouldSnap(int pos, int edge)
        {
            int diff = pos - edge;
            return diff < 0 || (diff > 0 && diff <= SnapDist);
        }
        /// <summary>
        /// Runs when the user finishes moving or resizing, and only if SnapToEdges is set. It moves
        /// the window and never resizes it. Bottom and right are checked after top and left, so a
        /// window taller than the working area ends up bottom-aligned.
        /// </summary>
        protected override void OnResizeEnd(EventArgs e)
        {
            base.OnResizeEnd(e);

            if (Properties.Settings.Default.SnapToEdges)
            {
                // The display holding the largest part of the form, so on several monitors the
                // edges of the right screen are used.
                Screen screen = Screen.FromControl(this);

                if (ShouldSnap(this.Top, screen.WorkingArea.Top))
                {
                    this.Top = screen.WorkingArea.Top;
                }

                if (ShouldSnap(screen.WorkingArea.Bottom, this.Bottom))
                {
                    // Sets Top so that the window's bottom edge lands on the working area's
                    // bottom.
                    this.Top = screen.WorkingArea.Bottom - this.Height;
                }

                if (ShouldSnap(this.Left, screen.WorkingArea.Left))
                {
                    this.Left = screen.WorkingArea.Left;
                }

                if (ShouldSnap(screen.WorkingArea.Right, this.Right))
                {
                    this.Left = screen.WorkingArea.Right - this.Width;
                }
            }
        }

        /// <summary>
        /// Releases the reader, empties and drops the parser, stops the watcher and clears the
        /// view, but keeps fileInfo. Every step checks for null or can be repeated, so calling it
        /// with nothing open does no harm.
        /// </summary>
        private void CloseLogFile()
        {
            if (logReader != null)
            {
                logReader.Close();
                logReader = null;
            }
            if (parser != null)
            {
                parser.StringList.Clear();
                parser.Script.Clear();
                parser = null;
            }

            // Events are turned off before the handlers detach, so no change notification arrives
            // for a file that is being closed.
            fsWatcher.EnableRaisingEvents = false;
            fsWatcher.Created -= this.fsWatcher_Changed;
            fsWatcher.Deleted -= this.fsWatcher_Changed;
            fsWatcher.Changed -= this.fsWatcher_Changed;

            logView.Clear();
        }

        /// <summary>
        /// Opens fileInfo afresh and parses it from the start. With bBackground it runs on the
        /// worker; otherwise it calls DoWork and RunWorkerCompleted directly with null arguments,
        /// which those handlers treat as not cancellable and successful. The size is shown at once,
        /// while the line count and modified time come from RunWorkerCompleted.
        /// </summary>
        private void LoadLogFile(bool bBackground)
        {
            string directory = "";
            double size = 0;
            SizeUnits unit = SizeUnits.Bytes;

            try
            {
                if (fileInfo == null)
                {
                    directory = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                    fileInfo = new FileInfo(Path.Combine(directory, DEFAULT_LOG_FILENAME));
                }

                // A missing file returns before CloseLogFile, so the reader, parser and view from
                // the previous file stay as they were while the status bar reports the failure.
                if (!fileInfo.Exists)
                {
                    filenameToolStripStatusLabel.Text = string.Format("Failed to open file \"{0}\".", fileInfo.FullName);
                    linesToolStripStatusLabel.Text = "0";
                    modifiedToolStripStatusLabel.Text = "";
                    sizeToolStripStatusLabel.Text = "0";
                    unitsToolStripStatusLabel.Text = SizeUnits.KB.ToString();
                    this.Update();

                    MessageBox.Show(this, "Error locating log file '" + fileInfo.FullName + "'."
                        , "File Not Found"
                        , MessageBoxButtons.OK
                        , MessageBoxIcon.Error
                        , MessageBoxDefaultButton.Button1
                    );

                    return;
                }

                this.Cursor = Cursors.WaitCursor;
                // The previous file is closed only after the new one is known to exist.
                CloseLogFile();

                // FileShare.ReadWrite lets the log open while another process holds it for
                // writing; with detection on, a byte-order mark overrides Encoding.Default.
                logReader = new StreamReader(new FileStream(fileInfo.FullName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite), System.Text.Encoding.Default, true);
                size = logReader.BaseStream.Length;
                unit = SizeUnits.Bytes;

                // Example: 1536 bytes becomes 1.50 KB; 500 bytes stays "500.00" "Bytes".
                while (size >= 1024)
                {
                    size /= 1024;
                    ++unit;
                }

                sizeToolStripStatusLabel.Text = size.ToString("f2");
                unitsToolStripStatusLabel.Text = unit.ToString();

                // Marquee style because the reading loop calls no ReportProgress;
                // RunWorkerCompleted hides the bar again.
                loadProgressBar.Style = ProgressBarStyle.Marquee;
                loadProgressBar.Visible = true;

                filenameToolStripStatusLabel.Text = "Loading log \"" + fileInfo.FullName + "\" ...";
                this.Update();

                if (bBackground)
                {
                    // Both toolbars stay disabled until RunWorkerCompleted's finally turns them
                    // back on. If a load is already running, no new one starts and that load's
                    // completion re-enables them.
                    toolStrip.Enabled = filterToolStrip.Enabled = false;

                    if (!loadLogBackgroundWorker.IsBusy)
                        loadLogBackgroundWorker.RunWorkerAsync();
                }
                else
                {
                    loadLogBackgroundWorker_DoWork(null, null);
                    loadLogBackgroundWorker_RunWorkerCompleted(null, null);
                }
            }
            catch (Exception ex)
            {
                filenameToolStripStatusLabel.Text = string.Format("Failed to open file \"{0}\".", fileInfo.FullName);
                linesToolStripStatusLabel.Text = "0";
                modifiedToolStripStatusLabel.Text = "";
                sizeToolStripStatusLabel.Text = "0";
                unitsToolStripStatusLabel.Text = SizeUnits.KB.ToString();

                MessageBox.Show(this, "Error reading log file '" + fileInfo.FullName + "'. (" + ex?.ToString() + ")"
                    , "Error Reading Log"
                    , MessageBoxButtons.OK
                    , MessageBoxIcon.Warning
                    , MessageBoxDefaultButton.Button1
                );
            }
            finally
            {
                LockWindowUpdate(IntPtr.Zero);
                this.Cursor = Cursors.Default;
                this.Update();
            }
        }

        /// <summary>
        /// Groups lines into entries: a line matching LogParser.RxEntry flushes the group collected
        /// so far through AddEntry and starts a new one. Other lines join the current group, and
        /// lines before the first match start a group of their own. Cancellation is checked before,
        /// during and after the loop; the partial parser is then discarded by RunWorkerCompleted
        /// through CloseLogFile.
        /// </summary>
        private void loadLogBackgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            BackgroundWorker worker = sender as BackgroundWorker;
            List<string> subItems = null;

            if (e != null && worker != null)
            {
                if (worker.CancellationPending)
                {
                    e.Cancel = true;
                    return;
                }
            }

            // An empty file or a reader already at its end leaves parser null, which
            // RunWorkerCompleted handles by clearing the view.
            if (logReader == null || logReader.EndOfStream)
                return;

            parser = new LogParser();
            if (!string.IsNullOrWhiteSpace(FilterString))
                parser.FilterString = FilterString;

            while (!logReader.EndOfStream)
            {
                if (e != null && worker != null)
                {
                    if (worker.CancellationPending)
                    {
                        e.Cancel = true;
                        return;
                    }
                }

                // TrimEnd drops trailing spaces and any stray '\r'. Blank lines are skipped
                // completely, so they neither start nor extend an entry.
                string logEntry = logReader.ReadLine().TrimEnd();
                if (!string.IsNullOrWhiteSpace(logEntry))
                {
                    if (LogParser.RxEntry.IsMatch(logEntry))
                    {
                        // Before the first matching line the argument is still null.
                        parser.AddEntry(subItems);
                        subItems = new List<string>() { logEntry };
                    }
                    else if (subItems != null)
                    {
                        subItems.Add(logEntry);
                    }
                    else
                    {
                        subItems = new List<string>() { logEntry };
                    }

                }

                // Peek below zero means the last line has been read. The final group is flushed
                // here because a group otherwise goes out only when the next header appears.
                // Example: lines H1, x, H2 flush [H1, x] when H2 is read and [H2] here.
                if (logReader.Peek() < 0)
                {
                    parser.AddEntry(subItems);
                    break;
                }
            }

            // Catches a cancel requested while the last lines were being read, so the result is
            // reported as cancelled.
            if (e != null && worker != null)
            {
                if (worker.CancellationPending)
                {
                    e.Cancel = true;
                    return;
                }
            }
        }

        /// <summary>
        /// Switches the bar from marquee to a percentage bar on the first report.
        /// </summary>
        private void loadLogBackgroundWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            if (loadProgressBar.Style != ProgressBarStyle.Continuous)
                loadProgressBar.Style = ProgressBarStyle.Continuous;

            loadProgressBar.Value = e.ProgressPercentage;
        }

        /// <summary>
        /// Runs on the UI thread, or directly from LoadLogFile with null e. A cancel or error
        /// closes the file and resets the status bar. On success it gives the parser's lists to the
        /// view, scrolls to the end, fills the status bar, points the watcher at this file and
        /// stores it as LastLogFileName. The finally re-enables the toolbars that LoadLogFile
        /// disabled.
        /// </summary>
        private void loadLogBackgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                loadProgressBar.Style = ProgressBarStyle.Continuous;
                loadProgressBar.Value = loadProgressBar.Maximum;
                loadProgressBar.Visible = false;

                // A null e comes from the synchronous path and counts as success.
                if (e != null && (e.Cancelled || e.Error != null))
                {
                    CloseLogFile();
                    if (e.Error != null)
                    {
                        filenameToolStripStatusLabel.Text = string.Format("Failed to open file \"{0}\".", fileInfo.FullName);
                        MessageBox.Show(this, "Error reading log file '" + fileInfo.FullName + "'. (" + e.Error?.ToString() + ")"
                            , "Error Reading Log"
                            , MessageBoxButtons.OK
                            , MessageBoxIcon.Warning
                            , MessageBoxDefaultButton.Button1
                        );
                    }
                    else
                    {
                        filenameToolStripStatusLabel.Text = "";
                    }
                    linesToolStripStatusLabel.Text = "0";
                    modifiedToolStripStatusLabel.Text = "";
                    sizeToolStripStatusLabel.Text = "0";
                    unitsToolStripStatusLabel.Text = SizeUnits.KB.ToString();
                }
                else
                {
                    //Avoiding darn color shifting
                    LockWindowUpdate(logView.Handle);

                    // Parser is null when DoWork found nothing to read.
                    if (parser == null)
                    {
                        logView.Clear();
                    }
                    else
                    {
                        logView.SetData(parser.StringList, parser.Script);
                        // Logs grow at the end, so the view opens on the newest lines.
                        logView.GoToLastLine();
                    }

                    filenameToolStripStatusLabel.Text = "\"" + fileInfo.FullName + "\"";
                    linesToolStripStatusLabel.Text = logView.LineCount.ToString();
                    modifiedToolStripStatusLabel.Text = File.GetLastWriteTime(fileInfo.FullName).ToString();

                    // The watcher covers the file's directory but filters on this one file name.
                    fsWatcher.Path = fileInfo.DirectoryName;
                    fsWatcher.Filter = fileInfo.Name;
                    fsWatcher.NotifyFilter = NotifyFilters.Size | NotifyFilters.LastWrite;
                    fsWatcher.Created += fsWatcher_Changed;
                    fsWatcher.Deleted += fsWatcher_Changed;
                    fsWatcher.Changed += fsWatcher_Changed;
                    fsWatcher.EnableRaisingEvents = true;

                    // Read back by the Load handler to start the open dialog in this file's folder
                    // next time.
                    Properties.Settings.Default.LastLogFileName = fileInfo.FullName;
                }
            }
            catch (Exception ex)
            {
                filenameToolStripStatusLabel.Text = string.Format("Failed to open file \"{0}\".", fileInfo.FullName);
                linesToolStripStatusLabel.Text = "0";
                modifiedToolStripStatusLabel.Text = "";
                sizeToolStripStatusLabel.Text = "0";
                unitsToolStripStatusLabel.Text = SizeUnits.KB.ToString();

                MessageBox.Show(this, "Error reading log file '" + fileInfo.FullName + "'. (" + ex?.ToString() + ")"
                    , "Error Reading Log"
                    , MessageBoxButtons.OK
                    , MessageBoxIcon.Warning
                    , MessageBoxDefaultButton.Button1
                );
            }
            finally
            {
                LockWindowUpdate(IntPtr.Zero);
                toolStrip.Enabled = filterToolStrip.Enabled = true;
                this.Cursor = Cursors.Default;
                this.Update();
            }
        }

        /// <summary>
        /// Incremental refresh on the UI thread, called by F5 and by the watcher through
        /// syncContext.Send. With no reader open it shows the open dialog instead. If the file is
        /// now empty or shorter than the reader's position, it does a full background reload.
        /// Otherwise it parses appended lines into the existing parser and gives the view the full
        /// lists again.
        /// </summary>
        private void UpdateLogView()
        {
            double size = 0;
            SizeUnits unit = SizeUnits.Bytes;
            List<string> subItems = null;

            try
            {
                this.Cursor = Cursors.AppStarting;

                if (logReader == null)
                {
                    openToolStripButton_Click(null, null);
                    return;
                }

                if (parser == null)
                    parser = new LogParser();

                if (!string.IsNullOrWhiteSpace(FilterString))
                    parser.FilterString = FilterString;

                // Example: the reader sits at 5000 and the file was cut to 1200 bytes, so Position
                // > Length and the file is reloaded from the start.
                if (logReader.BaseStream.Length == 0 || logReader.BaseStream.Position > logReader.BaseStream.Length)
                {
                    LoadLogFile(true);
                    return;
                }

                // Same grouping as DoWork, but subItems starts null on each refresh, so
                // continuation lines appended below an entry flushed earlier begin a group of
                // their own.
                while (!logReader.EndOfStream)
                {
                    string logEntry = logReader.ReadLine().TrimEnd();
                    if (!string.IsNullOrWhiteSpace(logEntry))
                    {
                        if (LogParser.RxEntry.IsMatch(logEntry))
                        {
                            parser.AddEntry(subItems);
                            subItems = new List<string>() { logEntry };
                        }
                        else if (subItems != null)
                        {
                            subItems.Add(logEntry);
                        }
                        else
                        {
                            subItems = new List<string>() { logEntry };
                        }
                    }

                    if (logReader.Peek() < 0)
                    {
                        parser.AddEntry(subItems);
                        break;
                    }
                }

                //Avoiding darn color shifting
                LockWindowUpdate(logView.Handle);

                logView.SetData(parser.StringList, parser.Script);
                logView.GoToLastLine();

                linesToolStripStatusLabel.Text = logView.LineCount.ToString();
                modifiedToolStripStatusLabel.Text = File.GetLastWriteTime(fileInfo.FullName).ToString();

                // Recomputed from the current length, since the file has grown since the last
                // load.
                size = logReader.BaseStream.Length;
                unit = SizeUnits.Bytes;

                while (size >= 1024)
                {
                    size /= 1024;
                    ++unit;
                }

                sizeToolStripStatusLabel.Text = size.ToString("f2");
                unitsToolStripStatusLabel.Text = unit.ToString();
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                LockWindowUpdate(IntPtr.Zero);
                // AppStarting was shown during the read; this puts the normal cursor back even
                // when an exception is rethrown.
                this.Cursor = Cursors.Default;
            }
        }

        private void CopyTextToClipboard()
        {
            // Clipboard.SetText throws on an empty string, so only a selection with visible text
            // is copied.
            if (!string.IsNullOrWhiteSpace(logView.SelectedText))
            {
                Clipboard.SetText(logView.SelectedText);
            }
        }

        /// <summary>
        /// Restores the window from settings. The saved size applies only when the saved state is
        /// not Maximized, and a window closed while Minimized reopens in the normal state. It then
        /// fills the filter list from the saved history and loads a file only if one came through
        /// the constructor.
        /// </summary>
        private void LogViewerForm_Load(object sender, EventArgs e)
        {
            var windowLocation = Properties.Settings.Default.WindowLocation;
            this.Location = Properties.Settings.Default.WindowLocation;

            var windowSize = Properties.Settings.Default.WindowSize;
            if (Properties.Settings.Default.WindowState != FormWindowState.Maximized)
                this.Size = Properties.Settings.Default.WindowSize;

            if (Properties.Settings.Default.WindowState != FormWindowState.Minimized)
                this.WindowState = Properties.Settings.Default.WindowState;

            if (!string.IsNullOrWhiteSpace(Properties.Settings.Default.LastLogFileName))
                openFileDialog.InitialDirectory = Path.GetDirectoryName(Properties.Settings.Default.LastLogFileName);

            // The history is null until it has been saved once; an empty list lets AddRange and
            // the save on closing work.
            if (Properties.Settings.Default.FilterHistory == null)
                Properties.Settings.Default.FilterHistory = new System.Collections.ArrayList();

            filterToolStripComboBox.Items.AddRange(Properties.Settings.Default.FilterHistory.ToArray());

            if (fileInfo != null)
                this.LoadLogFile(true);
        }

        /// <summary>
        /// KeyPreview is on, so these shortcuts reach the form before the focused control. Ctrl
        /// combinations run commands, Alt+F5 toggles auto refresh, and plain F3 and F5 run
        /// find-next and refresh.
        /// </summary>
        private void LogViewerForm_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Control)
            {
                switch (e.KeyCode)
                {
                    case Keys.O:
                        openToolStripButton_Click(null, null);
                        break;

                    case Keys.U:
                        autoRefreshToolStripButton_Click(null, null);
                        break;

                    case Keys.F:
                        findToolStripMenuItem_Click(null, null);
                        break;

                    case Keys.F3:
                        findPreviousToolStripMenuItem_Click(null, null);
                        break;

                    case Keys.G:
                        goToLineToolStripMenuItem_Click(null, null);
                        break;

                    case Keys.M:
                        emailToolStripButton_Click(null, null);
                        break;

                    case Keys.R:
                        preferencesToolStripButton_Click(null, null);
                        break;

                    case Keys.I:
                        filterToolStripComboBox.SelectAll();
                        filterToolStripComboBox.Focus();
                        break;

                    case Keys.L:
                        filterClearToolStripButton_Click(null, null);
                        break;

                    case Keys.Y:
                        filterApplyToolStripButton_Click(null, null);
                        break;

                    case Keys.H:
                        filterClearHistoryToolStripButton_Click(null, null);
                        break;

                    case Keys.W:
                        // Closing keeps fileInfo but drops the reader, so a later refresh opens
                        // the file dialog.
                        if (!loadLogBackgroundWorker.IsBusy)
                            CloseLogFile();
                        break;
                }
            }
            else if (e.Alt)
            {
                if (e.KeyCode == Keys.F5)
                    autoRefreshToolStripButton_Click(null, null);
            }
            else
            {
                switch (e.KeyCode)
                {
                    case Keys.F3:
                        findNextToolStripMenuItem_Click(null, null);
                        break;

                    case Keys.F5:
                        refreshToolStripButton_Click(null, null);
                        break;
                }
            }
        }

        /// <summary>
        /// Raised on a watcher thread. It does nothing when AutoRefresh is off or a load is
        /// running. Delete and change are run on the UI thread through syncContext.Send, which
        /// blocks this thread until they finish. A created file gets a full reload, a deleted one
        /// is closed, and a changed one gets an incremental update.
        /// </summary>
        private void fsWatcher_Changed(object sender, FileSystemEventArgs e)
        {
            if (!Properties.Settings.Default.AutoRefresh || loadLogBackgroundWorker.IsBusy)
                return;

            try
            {
                if (e.ChangeType == WatcherChangeTypes.Created)
                {
                    LoadLogFile(true);
                }
                else if (e.ChangeType == WatcherChangeTypes.Deleted)
                {
                    syncContext.Send(
                            new SendOrPostCallback((object state) =>
                            {
                                CloseLogFile();
                            })
                        , null
                    );
                }
                else if (e.ChangeType == WatcherChangeTypes.Changed)
                {
                    syncContext.Send(
                            new SendOrPostCallback((object state) =>
                            {
                                UpdateLogView();
                            })
                        , null
                    );
                }
            }
            catch (Exception ex)
            {
                ex.ToString();
            }
        }

        /// <summary>
        /// Cancelling the dialog leaves the current file open; on OK the old file is closed before
        /// LogPath changes.
        /// </summary>
        private void openToolStripButton_Click(object sender, EventArgs e)
        {
            if (loadLogBackgroundWorker.IsBusy)
                return;

            if (DialogResult.OK == openFileDialog.ShowDialog())
            {
                CloseLogFile();
                LogPath = openFileDialog.FileName;
                LoadLogFile(true);
            }
        }

        private void refreshToolStripButton_Click(object sender, EventArgs e)
        {
            if (loadLogBackgroundWorker.IsBusy)
                return;

            // An incremental update, not a full reload; see UpdateLogView.
            UpdateLogView();
        }

        private void autoRefreshToolStripButton_Click(object sender, EventArgs e)
        {
            // The setting and the button change together. fsWatcher_Changed reads the setting on
            // every event, so the toggle takes effect at once, and it is saved on closing.
            autoRefreshToolStripButton.Checked = Properties.Settings.Default.AutoRefresh = !Properties.Settings.Default.AutoRefresh;
        }

        private void copyToolStripButton_Click(object sender, EventArgs e)
        {
            CopyTextToClipboard();
        }

        /// <summary>
        /// Truncates the log on disk to zero length. The form's own reader is closed first so its
        /// handle is released before the write.
        /// </summary>
        private void clearToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (loadLogBackgroundWorker.IsBusy)
                return;

            CloseLogFile();

            if (fileInfo != null)
            {
                try
                {
                    // An IOException here, when another process blocks writing, shows a message
                    // and leaves the view empty with no reload.
                    File.WriteAllText(fileInfo.FullName, string.Empty);
                }
                catch (IOException)
                {
                    MessageBox.Show(this, "The process cannot clear the file '" + fileInfo.FullName + "' because it is being used by another process."
                        , "Cannot Clear Log"
                        , MessageBoxButtons.OK
                        , MessageBoxIcon.Warning
                    );
                    return;
                }

                // Reloading the now-empty file arms the watcher again for new writes.
                if (!loadLogBackgroundWorker.IsBusy)
                    LoadLogFile(true);
            }
        }

        private void findToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (loadLogBackgroundWorker.IsBusy)
                return;

            // A non-blank selection becomes the search text; otherwise the previous search text is
            // kept.
            if (!string.IsNullOrWhiteSpace(logView.SelectedText))
                findData.Text = logView.SelectedText;

            logView.Find(findData);
        }

        private void findNextToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (loadLogBackgroundWorker.IsBusy)
                return;

            logView.FindNext(findData);
        }

        private void findPreviousToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (loadLogBackgroundWorker.IsBusy)
                return;

            logView.FindPrevious(findData);
        }

        private void goToLineToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (loadLogBackgroundWorker.IsBusy)
                return;

            logView.GoToLine();
        }

        /// <summary>
        /// Does nothing without a file. Otherwise it attaches the current log through MAPI and
        /// opens a compose window with the file name in the subject and the full path in the body.
        /// </summary>
        private void emailToolStripButton_Click(object sender, EventArgs e)
        {
            if (fileInfo == null)
                return;

            var mapi = new MAPI();
            mapi.AddAttachment(fileInfo.FullName);
            mapi.SendMailPopup("Emailing: " + fileInfo.Name, "Attached: Northwind Manager log file.\r\n\r\n" + fileInfo.FullName);
        }

        private void preferencesToolStripButton_Click(object sender, EventArgs e)
        {
            if (loadLogBackgroundWorker.IsBusy)
                return;

            // On OK the background colour is applied directly to the view and any open file is
            // parsed and shown again, so the saved preferences show at once.
            if (DialogResult.OK == new PreferencesForm().ShowDialog(this))
            {
                logView.BackColor = Properties.Settings.Default.LogViewBackgroundColor;
                logView.Update();
                logView.Refresh();

                if (fileInfo != null)
                    LoadLogFile(true);
            }
        }

        private void aboutToolStripMenuItem_Click(object sender, EventArgs e)
        {
            new AboutForm().ShowDialog(this);
        }

        /// <summary>
        /// The menu does not open during a load. Copy is enabled only with a visible selection, and
        /// Clear only when a file with content is open.
        /// </summary>
        private void contextMenuStrip_Opening(object sender, CancelEventArgs e)
        {
            if (loadLogBackgroundWorker.IsBusy)
            {
                e.Cancel = true;
                return;
            }

            copyToolStripMenuItem.Enabled = !string.IsNullOrWhiteSpace(logView.SelectedText);
            clearToolStripMenuItem.Enabled = logReader != null && logReader.BaseStream.Length > 0;
        }

        /// <summary>
        /// Acts only when a filter is set. Filters are applied at parse time, so removing one needs
        /// a full reload.
        /// </summary>
        private void filterClearToolStripButton_Click(object sender, EventArgs e)
        {
            if (loadLogBackgroundWorker.IsBusy)
                return;

            if (!string.IsNullOrWhiteSpace(FilterString))
            {
                FilterString = "";
                filterToolStripComboBox.Text = "";

                if (fileInfo != null)
                    LoadLogFile(true);
            }
        }

        /// <summary>
        /// Takes the combo text even when blank, so applying empty text removes the filter. A new
        /// non-blank filter is placed at the top of the history; a string already in the list is
        /// not added again.
        /// </summary>
        private void filterApplyToolStripButton_Click(object sender, EventArgs e)
        {
            if (loadLogBackgroundWorker.IsBusy)
                return;

            FilterString = filterToolStripComboBox.Text;

            if (!string.IsNullOrWhiteSpace(FilterString))
            {
                if (!filterToolStripComboBox.Items.Contains(FilterString))
                    filterToolStripComboBox.Items.Insert(0, FilterString);
            }

            if (fileInfo != null)
                LoadLogFile(true);
        }

        /// <summary>
        /// Clears only the drop-down list; on closing the saved history is overwritten from this
        /// list, so the clearing is saved too.
        /// </summary>
        private void filterClearHistoryToolStripButton_Click(object sender, EventArgs e)
        {
            filterToolStripComboBox.Items.Clear();
        }

        /// <summary>
        /// Enter in the filter box applies it like the Apply button.
        /// </summary>
        private void filterToolStripComboBox_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Return)
            {
                filterApplyToolStripButton_Click(null, null);
            }
        }

        /// <summary>
        /// Picking a history entry applies it at once.
        /// </summary>
        private void filterToolStripComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            filterApplyToolStripButton_Click(null, null);
        }

        /// <summary>
        /// Wired to both the form and the log view. It accepts a drop only when files are dragged,
        /// copy is allowed and the first path is not blank.
        /// </summary>
        private void LogViewerForm_DragEnter(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(DataFormats.FileDrop) && e.AllowedEffect.HasFlag(DragDropEffects.Copy))
            {
                string[] formats = e.Data.GetData("FileDrop") as string[];
                if (formats != null)
                {
                    if (formats.Length >= 1 && !string.IsNullOrWhiteSpace(formats.GetValue(0) as string))
                    {
                        e.Effect = DragDropEffects.Copy;
                        return;
                    }
                }
            }

            e.Effect = DragDropEffects.None;
        }

        /// <summary>
        /// Only the first dropped path is opened, and nothing happens while a load is running.
        /// </summary>
        private void LogViewerForm_DragDrop(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(DataFormats.FileDrop) && e.Effect.HasFlag(DragDropEffects.Copy))
            {
                string[] formats = e.Data.GetData("FileDrop") as string[];
                if (formats != null)
                {
                    if (formats.Length >= 1)
                    {
                        string pathName = formats.GetValue(0) as string;
                        if (!string.IsNullOrWhiteSpace(pathName) && !loadLogBackgroundWorker.IsBusy)
                        {
                            CloseLogFile();
                            LogPath = pathName;
                            LoadLogFile(true);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Asks a running load to cancel without waiting, then saves settings. When maximized or
        /// minimized, RestoreBounds stores the normal-window rectangle, so the Load handler can
        /// restore a sensible size. Save also persists AutoRefresh, LastLogFileName and the filter
        /// toolbar location bound in the designer.
        /// </summary>
        private void LogViewerForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (loadLogBackgroundWorker.IsBusy)
                loadLogBackgroundWorker.CancelAsync();

            Properties.Settings.Default.FilterHistory = new System.Collections.ArrayList(filterToolStripComboBox.Items);

            if (this.WindowState == FormWindowState.Normal)
            {
                Properties.Settings.Default.WindowLocation = this.Location;
                Properties.Settings.Default.WindowSize = this.Size;
            }
            else
            {
                Properties.Settings.Default.WindowLocation = this.RestoreBounds.Location;
                Properties.Settings.Default.WindowSize = this.RestoreBounds.Size;
            }

            Properties.Settings.Default.WindowState = this.WindowState;

            Properties.Settings.Default.Save();
        }
    }
}
