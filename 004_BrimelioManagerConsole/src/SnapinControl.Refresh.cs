/*
 * Keeps the thin-client, configuration and rcv views of this snap-in control up to date, and
 * handles its toolbar and status-bar events. A background pipeline loop waits on _refreshSignal,
 * collapses pending signals into one run, and awaits RunRefreshAsync. RunRefreshAsync fetches the
 * group map on the thread pool and then queues the tree and list update to the UI thread.
 * EnableAutoRefreshTask and DisableAutoRefreshTask start and stop the loop together with the two
 * view timers, and search pauses auto-refresh around its own list update. The code shares
 * refreshCancelSource, refreshTask, _refreshPipelineCts, tcViewOpDoneEvent and currentGroupId,
 * where -1 selects the all-clients view.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Reflection;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

using Microsoft.ManagementConsole;
using Microsoft.ManagementConsole.Advanced;

using Brimelio.Controls;
using Brimelio.Manager.Common;
using Brimelio.Manager.Client;
using Brimelio.Manager.Logging;
using Brimelio.Manager.Toolkit;
using Brimelio.Manager.Console.Properties;

namespace Brimelio.Manager.Console
{
    public partial class SnapinControl : UserControl, Microsoft.ManagementConsole.IFormViewControl
    {
        #region Pipeline
        /// <summary>
        /// Runs on a thread-pool thread until ct is cancelled and handles one refresh per wake-up
        /// of _refreshSignal. Signals that pile up while the loop waits or while a run is in
        /// progress are collapsed into one run, so three signals before the wait returns still
        /// produce a single RunRefreshAsync call. Each run is awaited before the next wait, so runs
        /// started by one loop never overlap.
        /// </summary>
        private async Task RefreshPipelineLoop(CancellationToken ct)
        {
            try
            {
                while (!ct.IsCancellationRequested)
                {
                    // Wait for a refresh signal
                    await _refreshSignal.WaitAsync(ct).ConfigureAwait(false);

                    // Consume any pending flag immediately
                    Interlocked.Exchange(ref _refreshPending, 0);

                    // Drain extra signals
                    while (_refreshSignal.CurrentCount > 0)
                    {
                        // Wait(0) takes one count without blocking. Looping while CurrentCount is
                        // above zero empties the semaphore, so the next WaitAsync blocks until a
                        // new signal arrives.
                        _refreshSignal.Wait(0);
                    }

                    // Failures and cancellations of a single run are caught inside the loop, so
                    // they do not end it. Only a cancellation of ct raised by the wait reaches the
                    // outer catch and stops the loop.
                    try
                    {
                        // A new source is made for each run and stored in the field, so
                        // CancelRefreshTask can stop just this run and leave the loop running.
                        // RunRefreshAsync disposes it and clears the field in its finally.
                        refreshCancelSource = new CancellationTokenSource();
                        // The linked token also fires when the loop's own token is cancelled, so
                        // DisableAutoRefreshTask stops a run that is in progress as well as the
                        // loop.
                        var token = CancellationTokenSource
                            .CreateLinkedTokenSource(ct, refreshCancelSource.Token)
                            .Token;

                        // Cancelling the UI source cancels this run too
                        await (refreshTask = RunRefreshAsync(token)).ConfigureAwait(false);
                    }
                    catch (OperationCanceledException) { }
                    catch (Exception ex)
                    {
                        // Errors other than cancellation are only written to the debug log, and
                        // only when debug logging is on. Nothing is shown to the user from here.
                        if (ConsoleLog.DebugLogging)
                            ConsoleLog.LogDebug(Logging.Level.Error, $"AutoRefresh pipeline error: {ex}");
                    }
                }
            }
            catch (OperationCanceledException)
            {
                // DisableAutoRefreshTask cancelled while we were waiting
            }
            finally
            {
                // Releasing once on exit leaves a count in the semaphore, so a loop started later
                // by EnableAutoRefreshTask runs one refresh as soon as it waits. Exceptions from
                // Release, for example when the semaphore is already at its maximum, are ignored.
                try { _refreshSignal.Release(); } catch { }

                // If DisableAutoRefreshTask already cancelled, free the CTS now
                try
                {
                    // The source is disposed only if it was cancelled, which is what
                    // DisableAutoRefreshTask does. A new, uncancelled source set by
                    // EnableAutoRefreshTask fails this check and is left alone.
                    if (_refreshPipelineCts != null && _refreshPipelineCts.IsCancellationRequested)
                    {
                        _refreshPipelineCts.Dispose();
                        _refreshPipelineCts = null;
                    }
                }
                catch { }
            }
        }
        #endregion

        #region Refresh Task

        /// <summary>
        /// Performs one refresh of the thin-client tab. Task.Run fetches the group map and, for a
        /// group id of 0 or above, replaces that group's entry with a detailed copy that includes
        /// its client list. The tree and list view are then updated in a delegate queued with
        /// BeginInvoke. This method returns once the delegate is queued, not once it has run.
        /// </summary>
        private async Task RunRefreshAsync(CancellationToken token)
        {
            // Only the thin-client tab is refreshed. On any other tab the run ends at once and
            // nothing is fetched.
            if (mainTabControl.SelectedTab != tcTabPage)
            {
                return;
            }
            if (Disposing || IsDisposed)
            {
                return;
            }

            if (ConsoleLog.DebugLogging)
            {
                ConsoleLog.LogDebug(Logging.Level.Info, "RefreshTask initiated.");
            }

            // The icon is hidden in two places. This method's finally covers early exits such as
            // cancellation or a failed fetch. The delegate's finally runs after the UI update,
            // which can be later than this method's return.
            SetRefreshIconVisible(true);

            try
            {
                // Getting tclist might take a while.
                var groupMap = await Task.Run(() =>
                {
                    if (ConsoleLog.DebugLogging)
                    {
                        ConsoleLog.LogDebug(Logging.Level.Info, "Getting thin client group map...");
                    }

                    // One stopwatch times both calls. Start after Stop resumes rather than resets,
                    // so the second logged time is the total of both fetches.
                    var timer = Stopwatch.StartNew();

                    // Get lightweight list of current groups;
                    Dictionary<int, ThinClientGroup> map = rem?.ThinClientGroup_GetGroups();

                    timer.Stop();

                    if (ConsoleLog.DebugLogging)
                    {
                        ConsoleLog.LogDebug(Logging.Level.Info, $"Get thin client group map finished. ({timer.Elapsed})");
                    }

                    // currentGroupId -1 is the all-clients view and gets no extra fetch. Any id of
                    // 0 or above gets its own detailed fetch. Values below -1 skip both this fetch
                    // and the column changes further down.
                    if (currentGroupId >= 0)
                    {
                        if (ConsoleLog.DebugLogging)
                        {
                            ConsoleLog.LogDebug(Logging.Level.Info, $"Getting thin client list ({currentGroupId}) '{map[currentGroupId].Name}'...");
                        }

                        timer.Start();

                        // Get detailed list of clients in current group.
                        map[currentGroupId] = rem?.ThinClientGroup_GetWithClientList(currentGroupId);

                        timer.Stop();

                        if (ConsoleLog.DebugLogging)
                        {
                            ConsoleLog.LogDebug(Logging.Level.Info,
                                $"Getting thin client list ({currentGroupId}) '{map[currentGroupId].Name}' finished. ({timer.Elapsed})");
                        }
                    }

                    return map;

                }, token).ConfigureAwait(false);

                // A cancellation that arrives during the fetch ends the run here, before anything
                // is queued to the UI thread. The OperationCanceledException then goes to the
                // pipeline loop, which ignores it.
                token.ThrowIfCancellationRequested();

                if (IsDisposed)
                {
                    return;
                }

                // BeginInvoke does not wait, so this method's finally usually runs before the
                // update. The delegate therefore re-checks IsDisposed and the token itself.
                BeginInvoke(new MethodInvoker(() =>
                {
                    if (IsDisposed)
                    {
                        return;
                    }

                    // Only exceptions thrown inside this delegate reach the handlers below. Errors
                    // from the background fetch propagate out of RunRefreshAsync instead and are
                    // only debug-logged by the pipeline loop.
                    try
                    {
                        token.ThrowIfCancellationRequested();

                        // The ancestor ids are read before RefreshTcTreeViewFromMap rebuilds the
                        // tree. If the rebuild removes the current group's node, the fallback
                        // below still has that group's former ancestors to try.
                        var ancestorIds = tcTreeView.GetNodeAncestorIds(currentGroupId);

                        RefreshTcTreeViewFromMap(groupMap);

                        token.ThrowIfCancellationRequested();

                        // The group column is inserted at index 2 of AllColumns and shown for the
                        // all-clients view, and hidden and removed for a single group.
                        // RebuildColumns is called only when visibility actually changes.
                        if (currentGroupId == -1)
                        {
                            // All-clients group

                            if (!tcObjectListView.AllColumns.Contains(tcGroupOlvColumn))
                            {
                                tcObjectListView.AllColumns.Insert(2, tcGroupOlvColumn);
                            }

                            if (!tcGroupOlvColumn.IsVisible)
                            {
                                tcGroupOlvColumn.IsVisible = true;
                                tcObjectListView.RebuildColumns();
                            }

                            UpdateTcGroupNode(-1);
                        }
                        else if (currentGroupId >= 0)
                        {
                            // Selected thin-client group

                            // Remove group-name column

                            if (tcGroupOlvColumn.IsVisible)
                            {
                                tcGroupOlvColumn.IsVisible = false;
                                tcObjectListView.RebuildColumns();
                            }

                            if (tcObjectListView.AllColumns.Contains(tcGroupOlvColumn))
                            {
                                tcObjectListView.AllColumns.Remove(tcGroupOlvColumn);
                            }
                        }

                        // The node is looked up again after the rebuild. When it exists and has a
                        // Tag, that group's ThinClientList is pushed into the list with
                        // UpdateObjects, with drawing suspended between BeginUpdate and EndUpdate.
                        var node = tcTreeView.FindNode(currentGroupId);
                        if (node != null && node.Tag != null)
                        {
                            tcObjectListView.BeginUpdate();
                            tcObjectListView.UpdateObjects((node.Tag as ThinClientGroup).ThinClientList);
                            tcObjectListView.EndUpdate();
                        }
                        else if (ancestorIds != null)
                        {
                            // Find nearest existing ancestor to restore selected node

                            foreach (var ancestorId in ancestorIds)
                            {
                                // Ids are tried in the order GetNodeAncestorIds returned them, and
                                // the first one found with a Tag is used. For example, if group 7
                                // was deleted, its ancestors came back as [3, 1] and 3 is also
                                // gone, then node 1 is selected, its clients are shown and
                                // currentGroupId becomes 1. If no ancestor is found,
                                // currentGroupId keeps the removed id.
                                node = tcTreeView.FindNode(ancestorId);
                                if (node != null && node.Tag != null)
                                {
                                    tcObjectListView.BeginUpdate();
                                    tcObjectListView.UpdateObjects((node.Tag as ThinClientGroup).ThinClientList);
                                    tcObjectListView.EndUpdate();

                                    if (!node.IsSelected)
                                    {
                                        tcTreeView.SelectedNode = node;
                                    }

                                    // With currentGroupId updated, the next run fetches the
                                    // detailed list for this ancestor instead of the removed
                                    // group.
                                    currentGroupId = ancestorId;
                                    break;
                                }
                            }
                        }
                    }
                    catch (ObjectDisposedException) { } // do nothing if cancelled
                    catch (OperationCanceledException) { } // the run was cancelled while this was queued
                    catch (IndexOutOfRangeException) { } // in case tclist changes while refreshing happens.
                    catch (InvalidOperationException) { } // shouldn't happen.
                    catch (ThreadAbortException) { } // shouldn't happen
                    catch (SocketException ex)
                    {
                        // Most likely cannot connect to the manager 
                        MmcMessageBox.Show("Error updating thin clients view. (" + ex.Message + ")", "Server Connection Error", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
                    }
                    catch (Exception e)
                    {
                        // The exception itself is formatted, not just its message, so the dialog
                        // shows the full ToString text, including the stack trace.
                        MmcMessageBox.Show(string.Format("Error updating thin clients view. ({0})", e), "Thin Clients View Error", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
                    }
                    finally
                    {
                        SetRefreshIconVisible(false);

                        if (ConsoleLog.DebugLogging)
                        {
                            ConsoleLog.LogDebug(Logging.Level.Info, "RefreshTask finished.");
                        }
                    }
                }));
            }
            finally
            {
                // The per-run source is disposed as soon as the UI update is queued, and the field
                // is cleared. After that, CancelRefreshTask finds null and its ?. call does
                // nothing.
                refreshCancelSource?.Dispose();
                refreshCancelSource = null;

                SetRefreshIconVisible(false);
            }
        }

        /// <summary>
        /// True while the last run stored by the pipeline loop is still in progress. Because
        /// RunRefreshAsync returns once the update is queued, this can be false before the list
        /// view has actually changed.
        /// </summary>
        public bool IsRefreshTaskActive()
        {
            return refreshTask != null && !refreshTask.IsCompleted;
        }

        /// <summary>
        /// Resets tcViewOpDoneEvent and cancels only the current run through refreshCancelSource.
        /// The pipeline loop keeps going and starts another run on the next signal. The event is
        /// reset even when no run is active.
        /// </summary>
        public void CancelRefreshTask()
        {
            tcViewOpDoneEvent.Reset();

            if (refreshTask != null && !refreshTask.IsCompleted)
            {
                refreshCancelSource?.Cancel();
                // Clearing refreshTask makes IsRefreshTaskActive report false at once, even though
                // the cancelled run may still be finishing on another thread.
                refreshTask = null;

                if (ConsoleLog.DebugLogging)
                {
                    ConsoleLog.LogDebug(Logging.Level.Info, "RefreshTask cancelled.");
                }
            }
        }

        /// <summary>
        /// Starts both view timers on the UI thread and starts a new pipeline loop. A pipeline
        /// source that DisableAutoRefreshTask cancelled is replaced with a new one here.
        /// </summary>
        public void EnableAutoRefreshTask()
        {
            // This Set pairs with the Reset calls in CancelRefreshTask and DisableAutoRefreshTask.
            tcViewOpDoneEvent.Set();

            // Timers are started only on the UI thread. When called from another thread, the start
            // is queued with BeginInvoke and may happen after this method returns.
            if (InvokeRequired)
            {
                BeginInvoke(new MethodInvoker(() =>
                {
                    if (!tcViewRefreshTimer.Enabled)
                    {
                        tcViewRefreshTimer.Start();
                    }

                    if (!rcvViewRefreshTimer.Enabled)
                    {
                        rcvViewRefreshTimer.Start();
                    }
                }));

            }
            else
            {
                if (!tcViewRefreshTimer.Enabled)
                {
                    tcViewRefreshTimer.Start();
                }

                if (!rcvViewRefreshTimer.Enabled)
                {
                    rcvViewRefreshTimer.Start();
                }
            }

            // An uncancelled source is reused. A cancelled one is replaced here, and the loop that
            // owned it disposes it in its finally.
            if (_refreshPipelineCts == null || _refreshPipelineCts.IsCancellationRequested)
            {
                _refreshPipelineCts = new CancellationTokenSource();
            }

            // Task.Run with an async lambda unwraps the inner task, so _refreshPipelineTask
            // completes only when the loop itself ends.
            _refreshPipelineTask = Task.Run(() =>
            {
                return RefreshPipelineLoop(_refreshPipelineCts.Token);
            });
        }

        /// <summary>
        /// Stops things in order. It first cancels the pipeline token so no new run starts, then
        /// cancels a run in progress, then stops both timers. The pipeline source is not disposed
        /// here; RefreshPipelineLoop's finally does that when the loop exits.
        /// </summary>
        public void DisableAutoRefreshTask()
        {
            _refreshPipelineCts?.Cancel();

            if (IsRefreshTaskActive())
            {
                CancelRefreshTask();
            }

            // The event is reset here as well because CancelRefreshTask, which also resets it, is
            // called only when a run is active.
            tcViewOpDoneEvent.Reset();

            if (InvokeRequired)
            {
                BeginInvoke(new MethodInvoker(() =>
                {
                    if (tcViewRefreshTimer.Enabled)
                    {
                        tcViewRefreshTimer.Stop();
                    }

                    if (rcvViewRefreshTimer.Enabled)
                    {
                        rcvViewRefreshTimer.Stop();
                    }
                }));
            }
            else
            {
                if (tcViewRefreshTimer.Enabled)
                {
                    tcViewRefreshTimer.Stop();
                }

                if (rcvViewRefreshTimer.Enabled)
                {
                    rcvViewRefreshTimer.Stop();
                }
            }
        }
        #endregion

        #region Refresh Task

        /// <summary>
        /// Shows or hides the manual-refresh image on the status label. When called off the UI
        /// thread, the change is queued with BeginInvoke.
        /// </summary>
        private void SetManualRefreshIconVisible(bool visible = true)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new MethodInvoker(() =>
                {
                    refreshingToolStripStatusLabel.Image = visible ? Resources.manual_refresh : null;
                }));
            }
            else
            {
                refreshingToolStripStatusLabel.Image = visible ? Resources.manual_refresh : null;
            }
        }

        /// <summary>
        /// The task's only work is a synchronous Invoke, so the whole body runs on the UI thread
        /// while a pool thread blocks until it finishes. ManualRefreshTask therefore stays
        /// incomplete while any progress dialog opened here is still open, and that is what
        /// IsManuallyRefreshing reports.
        /// </summary>
        public void ManualRefresh(bool doReregister = false)
        {
            ManualRefreshTask = Task.Factory.StartNew(() => Invoke(new MethodInvoker(() =>
            {
                ProgressDialogBox pdlg = null;

                try
                {
                    SetManualRefreshIconVisible(true);

                    if (mainTabControl.SelectedTab == tcTabPage)
                    {
                        ThinClientGroup group = tcTreeView.SelectedNode?.Tag as ThinClientGroup;

                        // Selected clients come first, but only when currentTcControl has the list
                        // view's name and something is selected. The format is filled with
                        // "Refreshing" or "Reregistering" and with "s" when more than one client
                        // is selected. For example, three selected clients and a refresh give
                        // "Refreshing selected clients...".
                        if (currentTcControl != null && currentTcControl.Name == tcObjectListView.Name &&
                            tcObjectListView.SelectedObjects.Count > 0)
                        {
                            pdlg = new ProgressDialogBox(null, "{0} selected client{1}...", doReregister ? "Reregistering" : "Refreshing",
                                tcObjectListView.SelectedObjects.Count > 1 ? "s" : string.Empty);
                            // Distinct drops duplicate ids before the list is captured by the
                            // DoWork closure, so each client is sent once.
                            var ids = tcObjectListView.SelectedObjects.Cast<ThinClient>().Select(tc => tc.Id).Distinct().ToList();

                            pdlg.DoWork += new DoWorkEventHandler((workSender, workArgs) => {
                                if (doReregister)
                                {
                                    rem?.ThinClient_ReregisterClients(ids);

                                }
                                else
                                {
                                    rem?.ThinClient_RefreshClients(ids);
                                }
                            });
                        }
                        else if (tcTreeView.SelectedNodeId > -1 && group != null)
                        {
                            // Requiring SelectedNodeId above -1 excludes the all-clients node, so
                            // a group-wide refresh or reregister is never sent for it. If there is
                            // neither a selection nor such a group, no dialog is made and nothing
                            // is sent.
                            pdlg = new ProgressDialogBox(null, "{0} '{1}'...", doReregister ? "Reregistering clients in" : "Refreshing", group.Name);
                            // The id is copied into a local now, so the worker uses the node that
                            // was selected when the dialog was built.
                            int groupId = tcTreeView.SelectedNodeId;
                            pdlg.DoWork += new DoWorkEventHandler((workSender, workArgs) => {
                                if (doReregister)
                                {
                                    rem?.ThinClientGroup_Reregister(groupId);
                                }
                                else
                                {
                                    rem?.ThinClientGroup_Refresh(groupId);
                                }
                            });
                        }


                        if (pdlg != null)
                        {
                            // RunWorkerCompleted fires whether or not the work failed, so the view
                            // is always queued for an automatic refresh afterwards.
                            pdlg.RunWorkerCompleted += new RunWorkerCompletedEventHandler((doneSender, doneArgs) => {
                                // refresh view
                                RequestRefresh();
                            });

                            // With a parent, the dialog is owned by this control's form. Without
                            // one, it is shown unowned.
                            if (Parent != null)
                            {
                                pdlg.ShowDialog(FindForm());
                            }
                            else
                            {
                                pdlg.ShowDialog();
                            }
                        }
                    }
                    else if (mainTabControl.SelectedTab == cfgTabPage)
                    {
                        // The configuration and rcv tabs update directly on the UI thread, with no
                        // progress dialog and no server refresh call.
                        UpdateCfgView();
                    }
                    else if (mainTabControl.SelectedTab == rcvTabPage)
                    {
                        UpdateRcvLV(false);
                    }
                }
                catch
                {
                    // Any exception is swallowed. The finally still hides the manual-refresh icon.
                    return;
                }
                finally
                {
                    SetManualRefreshIconVisible(false);
                }
            })));
        }

        public bool IsManuallyRefreshing()
        {
            return ManualRefreshTask != null && !ManualRefreshTask.IsCompleted;
        }

        public void CancelManualRefresh()
        {

        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// Each tick stops and restarts _tcDebounceTimer, so its interval is counted again from the
        /// latest tick.
        /// </summary>
        private void tcViewRefreshTimer_Tick(object sender, EventArgs e)
        {
            _tcDebounceTimer.Stop();
            _tcDebounceTimer.Start();
        }

        private void rcvViewRefreshTimer_Tick(object sender, EventArgs e)
        {
            // The rcv view is updated on every tick, with no debounce.
            AutoUpdateRcvLV();
        }

        private void discoveryToolStripButton_Click(object sender, EventArgs e)
        {
            ManualDiscovery();
        }

        private void refreshToolStripButton_Click(object sender, EventArgs e)
        {
            ManualRefresh();
        }

        private void reregisterToolStripButton_Click(object sender, EventArgs e)
        {
            // Same path as refresh, but selected clients or the selected group are reregistered.
            ManualRefresh(true);
        }

        /// <summary>
        /// Opens the share path reported by the server in Explorer. A local path opens directly. A
        /// remote path is first checked, and connected interactively if needed, on a worker behind
        /// a progress dialog.
        /// </summary>
        private void imageStoreToolStripButton_Click(object sender, EventArgs e)
        {
            try
            {
                var shareUncPath = rem?.Share_GetUncPath();
                if (shareUncPath.IsEmpty())
                {
                    MmcMessageBox.Show("Failed to retrieve ImageStore path.", "ImageStore Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }

                if (!NetPath.IsLocal(shareUncPath))
                {
                    var connectProgDialog = new ProgressDialogBox("ImageStore", "Connecting to ImageStore share...");

                    connectProgDialog.DoWork += new DoWorkEventHandler((workSender, workArgs) => {

                        // Result starts as true, so a directory that already exists opens without
                        // connecting. Otherwise the interactive connection's result decides
                        // whether Explorer starts.
                        workArgs.Result = true;

                        if (!new DirectoryInfo(shareUncPath).Exists)
                        {
                            var conn = new WNetConnection(shareUncPath);

                            workArgs.Result = conn.ConnectInteractive(connectProgDialog);
                        }

                    });

                    connectProgDialog.RunWorkerCompleted += new RunWorkerCompletedEventHandler((doneSender, doneArgs) => {

                        // The dialog is closed by hand before any message box is shown.
                        connectProgDialog.Close();

                        if (doneArgs.Error != null)
                        {
                            // This is an exact type match, so subclasses of Win32Exception get the
                            // generic message below. A Win32Exception with native code 1223 shows
                            // no message; any other code shows its type and message.
                            if (doneArgs.Error.GetType() == typeof(Win32Exception))
                            {
                                var w32e = doneArgs.Error as Win32Exception;
                                if (w32e.NativeErrorCode != 1223)
                                {
                                    MmcMessageBox.Show(string.Format("Unable to browse the ImageStore share.\r\n({0} : {1}).", w32e.GetType(), w32e.Message),
                                        "ImageStore Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                }
                            }
                            else
                            {
                                MmcMessageBox.Show(string.Format("Unable to browse the ImageStore share.\r\n({0} : {1}).", doneArgs.Error.GetType(), doneArgs.Error.Message),
                                            "ImageStore Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                            }
                        }
                        else if ((bool)doneArgs.Result)
                        {
                            Process.Start("explorer", shareUncPath);
                        }

                    });

                    connectProgDialog.ShowDialog();
                }
                else
                {
                    Process.Start("explorer.exe", shareUncPath);
                }
            }
            catch (Exception ex)
            {
                MmcMessageBox.Show(string.Format("Unable to browse the ImageStore share.\r\n({0} : {1}).", ex.GetType(), ex.Message),
                                            "ImageStore Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// A restart happens only when the dialog returns OK and asks for a reload. ScanNow is
        /// checked in every other case, including a cancelled dialog.
        /// </summary>
        public void settingsToolStripButton_Click(object sender, EventArgs e)
        {
            SettingsForm settingsDlg = new SettingsForm(true);

            if (ShowDialog(settingsDlg) == System.Windows.Forms.DialogResult.OK && settingsDlg.ReloadConsole)
            {
                RestartConsole();
            }
            else if (settingsDlg.ScanNow)
            {
                ManualDiscovery();
            }
        }

        private void jobListToolStripButton_Click(object sender, EventArgs e)
        {
            ExpandJobsList();  
        }

        public void aboutToolStripButton_Click(object sender, EventArgs e)
        {
            ShowDialog(new MgrAboutDlg());
        }

        private void helpToolStripButton_Click(object sender, EventArgs e)
        {
            // The help file is found relative to CurrentPath. UseShellExecute lets the shell open
            // the .chm with its registered handler.
            Process.Start(new ProcessStartInfo { FileName = Path.Combine(CurrentPath, @"Help\TzMgrHelp.chm"), UseShellExecute = true });
        }

        private void messageToolStripStatusLabel_VisibleChanged(object sender, EventArgs e)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new MethodInvoker(() =>
                {
                    // The spring label's text is aligned right while the message label is visible
                    // and left otherwise.
                    springToolStripStatusLabel.TextAlign = messageToolStripStatusLabel.Visible ? ContentAlignment.MiddleRight : ContentAlignment.MiddleLeft;
                }));
            }
            else
            {
                springToolStripStatusLabel.TextAlign = messageToolStripStatusLabel.Visible ? ContentAlignment.MiddleRight : ContentAlignment.MiddleLeft;
            }   
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Expands the jobs list before starting the call and returns whatever RPC_BeginCall gives
        /// back.
        /// </summary>
        public int BeginRemoteOperation(string tcid, ThinClientOperationType opType, params string[] args)
        {
            ExpandJobsList();

            return rem.RPC_BeginCall(tcid, opType, args);
        }

        /// <summary>
        /// A null sequence does nothing. Null entries are skipped, and the lazy id query runs once
        /// in ToList. An empty sequence still expands the jobs list and passes an empty id list.
        /// </summary>
        public void BeginRemoteOperation(IEnumerable<ThinClient> clients, ThinClientOperationType opType, params string[] args)
        {
            if (clients != null)
            {
                var tcids = clients.Where(tc => tc != null).Select(tc => tc.Id);

                if (tcids != null)
                {
                    ExpandJobsList();

                    rem?.RPC_BeginMultiple(tcids.ToList(), opType, args);
                }
            }
        }
        #endregion
        #region Private Methods

        /// <summary>
        /// Runs a keyword search on the server and shows the matches in the all-clients view.
        /// Auto-refresh is disabled first and re-enabled in finally, so no pipeline run changes the
        /// list while the search dialog is open.
        /// </summary>
        private void DoThinClientSearch()
        {
            ThinClientGroup group = null;

            // The box text is stored in the searchString field within this condition. Blank or
            // whitespace-only text returns before auto-refresh is touched.
            if (string.IsNullOrWhiteSpace(searchString = tcKeywordToolStripComboBox.Text))
            {
                return;
            }

            DisableAutoRefreshTask();

            if (IsSelectiveRefreshing())
                CancelSelectiveRefresh();
            if (IsManuallyRefreshing())
                CancelManualRefresh();

            try
            {
                if(!searchString.IsEmpty() && !tcKeywordToolStripComboBox.Items.Contains(searchString))
                {
                    tcKeywordToolStripComboBox.Items.Insert(0, searchString);

                    // A new term goes in at index 0 and anything from index 10 onward is removed.
                    // With 10 items already listed, adding an 11th drops the oldest. A term
                    // already in the list is not moved.
                    while (tcKeywordToolStripComboBox.Items.Count > 10)
                    {
                        tcKeywordToolStripComboBox.Items.RemoveAt(10);
                    }

                    try
                    {
                        // The history is assigned to the setting here, and any failure doing so is
                        // ignored.
                        Brimelio.Manager.Console.Properties.Settings.Default.SearchHistory = new ArrayList(tcKeywordToolStripComboBox.Items);
                    }
                    catch { }
                }

                var searchDlg = new ProgressDialogBox("Searching...");

                searchDlg.DoWork += new DoWorkEventHandler((workSender, workArgs) => {
               
                    group = rem?.ThinClientGroup_GetWithClientListWhere(searchString);                
                });

                searchDlg.ShowDialog();


                // In one expression, currentGroupId is set to -1 and the all-clients node is
                // selected. The search result is then stored as that node's object, so the next
                // refresh takes the all-clients branch.
                tcTreeView.SelectNode(currentGroupId= -1);
                tcTreeView.SetNodeObject(-1, group);

                if (!tcObjectListView.AllColumns.Contains(tcGroupOlvColumn))
                {
                    tcObjectListView.AllColumns.Insert(2, tcGroupOlvColumn);
                }

                if (!tcGroupOlvColumn.IsVisible)
                {
                    tcGroupOlvColumn.IsVisible = true;
                    tcObjectListView.RebuildColumns();
                }   

                // SetObjects replaces the list's contents, whereas the refresh path uses
                // UpdateObjects.
                tcObjectListView.BeginUpdate();
                tcObjectListView.SetObjects(group.ThinClientList);
                tcObjectListView.EndUpdate();
            }
            catch (Exception se)
            {
                // Failures are only written to the debug log, and the user sees no message.
                Brimelio.Manager.Logging.ConsoleLog.LogDebug(se.ToString());
            }
            finally
            {
                EnableAutoRefreshTask();
            }
        }

        /// <summary>
        /// Starts remote viewing of one client. A background worker waits for the server to answer
        /// START_SHADOWING, and on a true result the bundled viewer is launched at the endpoint the
        /// server reports, or at the client's IP when that is empty. An unknown id returns before
        /// the jobs list opens.
        /// </summary>
        private void StartShadowing(string tcId)
        {
            var tc = rem.ThinClient_Get(tcId);
            if (tc == null)
            {
                return;
            }

            ExpandJobsList();
            
            var vncWorker = new BackgroundWorker();

            vncWorker.DoWork += new DoWorkEventHandler((workSender, workArgs) =>
            {
                workArgs.Result = rem.RPC_CallAndWait(tcId, ThinClientOperationType.START_SHADOWING);
            });

            vncWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler((doneSender, doneArgs) =>
            {
                if (doneArgs.Error == null && (bool)doneArgs.Result)
                {
                    var vnc = new Process();

                    vnc.StartInfo.FileName = Path.Combine(CurrentPath, VNCVIEWER_SUBPATH);
                    vnc.StartInfo.Arguments = rem?.ThinClient_GetVncEndPoint(tc.Id); 

                    if (vnc.StartInfo.Arguments.IsEmpty())
                    {
                        vnc.StartInfo.Arguments = tc.IP;
                    }

                    var vi = FileVersionInfo.GetVersionInfo(vnc.StartInfo.FileName);
                    // If the viewer's file description contains either marker, two options are
                    // appended: one sets the unencrypted warning off and the other sets the
                    // security notification timeout to 0.
                    if (vi.FileDescription.Contains("RealVNC") || vi.FileDescription.Contains("VNC®"))
                    {
                        vnc.StartInfo.Arguments += " -WarnUnencrypted=FALSE -SecurityNotificationTimeout=0";
                    }

                    vnc.StartInfo.CreateNoWindow = true;
                    // Exited is raised only when EnableRaisingEvents is true. On exit,
                    // STOP_SHADOWING is sent without waiting for a reply.
                    vnc.EnableRaisingEvents = true;

                    vnc.Exited += new EventHandler((sender, e) =>
                    {
                        // dispatch an op (don't bother waiting for a reply)
                        rem.RPC_BeginCall(tcId, ThinClientOperationType.STOP_SHADOWING);
                    });
                    vnc.Start();
                }

            });

            vncWorker.RunWorkerAsync();
        }

        /// <summary>
        /// Acts only on selected clients that are both authorized and alive. With none, no dialog
        /// is shown.
        /// </summary>
        private void ShutdownClients(bool reboot)
        {
            IEnumerable<ThinClient> tclist = null;

            if (tcObjectListView.SelectedObjects.Count > 0)
            {
                // Where is lazy, so the filter runs again on the current selection in Any, All and
                // BeginRemoteOperation.
                tclist = tcObjectListView.SelectedObjects.Cast<ThinClient>().Where(
                    tc => tc.Authorized && tc.Alive);
            }

            if (tclist == null || !tclist.Any())
            {
                return;
            }

            // Prompt for operation

            if (tclist.All(tc => (tc.AgentType == AgentType.Windows) && 
                                 (tc.SupportsDeferral || tc.PlatformName.Equals(LinuxPlatform.Ubuntu.ToString()))))
            {
                // The deferrable dialog is used only when every eligible client is a Windows agent
                // that either supports deferral or reports the Ubuntu platform name. If any one
                // client fails this test, the whole set goes through the plain dialog, which
                // passes only the reboot flag and a timeout.
                var deferDlg = new DeferrableRebootOpForm(reboot);

                if (ShowDialog(deferDlg) == System.Windows.Forms.DialogResult.OK &&
                    deferDlg.Valid)
                {
                    BeginRemoteOperation(tclist, ThinClientOperationType.Shutdown, reboot.ToString(), deferDlg.AcceptTimeout.ToString(), deferDlg.CanDefer.ToString(), deferDlg.IdlePeriod.ToString());
                    RequestTcPopulate(false);
                }
            }
            else
            {
                var rebootDlg = new RebootOpForm(reboot);

                if (ShowDialog(rebootDlg) == System.Windows.Forms.DialogResult.OK &&
                    rebootDlg.Valid)
                {
                    BeginRemoteOperation(tclist, ThinClientOperationType.Shutdown, reboot.ToString(), rebootDlg.Timeout.ToString());
                    RequestTcPopulate(false);
                }
            }
        }

        /// <summary>
        /// Returns Abort for a null client, and Ignore, with no prompt, when EWF is not Enabled.
        /// Otherwise it returns the result of the EWF disable dialog, with allowIgnore passed on to
        /// it.
        /// </summary>
        private DialogResult CheckEWFState(ThinClient tc, bool allowIgnore = false)
        {
            if (tc == null)
            {
                return DialogResult.Abort;
            }

            if (tc.EWFState != EWFState.Enabled)
            {
                return DialogResult.Ignore;
            }

            return ShowDialog(new EWFDisableForm(tc, allowIgnore));
        }
        #endregion
    }
}
