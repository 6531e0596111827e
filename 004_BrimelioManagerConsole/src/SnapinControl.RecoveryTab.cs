/*
 * Runs the Recovery tab of the snap-in control. It sets up an ObjectListView of recovery clients
 * (grouping, sorting, status icons, PXE toggling) and refills it from the rem object. It also
 * drives backup, restore, delete, search and context-menu actions against those clients.
 * InitOlvRcvClient must run before the list is filled, since it installs the data source and
 * column delegates the list depends on. A right-click stores the row in olvRcvClicked, which the
 * menu-opening handler and most item handlers then read. Refreshes are coordinated through
 * rcvViewMutex, and a pending re-sort in rcvResortColumn is applied once by the next refresh.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;

using Microsoft.ManagementConsole;
using Microsoft.VisualBasic.FileIO;

using Brimelio.Controls;
using Brimelio.Manager.Common;
using Brimelio.Manager.Toolkit;
using Brimelio.Manager.Console.Recovery;
using Brimelio.Manager.Logging;

namespace Brimelio.Manager.Console
{
    public partial class SnapinControl : UserControl, IFormViewControl
    {
        #region Recovery Mode

        /// <summary>
        /// Restores the saved list layout from settings, falls back to default grouping and sorting
        /// when none applies, then installs the data source, group title formats and column
        /// delegates. Returns true when all of this succeeds, or false after logging any exception.
        /// </summary>
        bool InitOlvRcvClient()
        {
            try
            {
                if (Properties.Settings.Default.RcvOlvState != null)
                {
                    // The saved layout is held in settings as a collection, which is converted to
                    // a byte array before it is handed to RestoreState.
                    byte[] byteStream = (byte[])Properties.Settings.Default.RcvOlvState.ToArray(typeof(byte));
                    rcvObjectListView.RestoreState(byteStream);

                    // A restored layout may lack a grouping column. In that case the view groups
                    // by the status icon column and sorts rows by PXE state, then by IP.
                    if (rcvObjectListView.AlwaysGroupByColumn == null)
                    {
                        rcvObjectListView.AlwaysGroupByColumn = rcvIconOlvColumn;
                        rcvObjectListView.AlwaysGroupBySortOrder = SortOrder.Ascending;
                        rcvObjectListView.ShowGroups = true;

                        rcvObjectListView.PrimarySortColumn = rcvPxeOlvColumn;
                        rcvObjectListView.PrimarySortOrder = SortOrder.Descending;

                        rcvObjectListView.SecondarySortColumn = rcvIpOlvColumn;
                        rcvObjectListView.SecondarySortOrder = SortOrder.Ascending;
                    }
                }
                else
                {
                    // With no saved layout, the same defaults as the restored case are applied, so
                    // the first run gets the same view.
                    if (rcvObjectListView.AlwaysGroupByColumn == null)
                    {
                        rcvObjectListView.AlwaysGroupByColumn = rcvIconOlvColumn;
                        rcvObjectListView.AlwaysGroupBySortOrder = SortOrder.Ascending;
                        rcvObjectListView.ShowGroups = true;

                        rcvObjectListView.PrimarySortColumn = rcvPxeOlvColumn;
                        rcvObjectListView.PrimarySortOrder = SortOrder.Descending;

                        rcvObjectListView.SecondarySortColumn = rcvIpOlvColumn;
                        rcvObjectListView.SecondarySortOrder = SortOrder.Ascending;
                    }
                }

                rcvObjectListView.VirtualListDataSource = new CustomSortingDataSource(rcvObjectListView);

                // {0} is the group title and {1} the item count, so a group of three online
                // clients reads "Online   (3 devices)". The singular format drops the count, so a
                // one-device group shows only its title.
                rcvObjectListView.GroupWithItemCountFormat = "{0}   ({1} devices)";
                rcvObjectListView.GroupWithItemCountSingularFormat = "{0}";

                // Status code: 0 for busy, 1 for alive and idle, 2 for offline. This value also
                // serves as the group key, so ascending grouping orders the groups Busy, Online,
                // Offline.
                rcvIconOlvColumn.AspectGetter = rowObject =>
                {
                    RecoveryClient rcv = rowObject as RecoveryClient;
                    if (rcv.Alive)
                    {
                        return rcv.IsBusy ? 0 : 1;
                    }
                    return 2;
                };

                // The numeric status is hidden as text, so the column shows only the image.
                rcvIconOlvColumn.AspectToStringConverter = rowObject => { return string.Empty; };

                // Returns the same 0/1/2 code as the aspect getter, used as the image index. The
                // list's images at indexes 0, 1 and 2 must therefore match busy, online and
                // offline.
                rcvIconOlvColumn.ImageGetter = rowObject =>
                {
                    RecoveryClient rcv = rowObject as RecoveryClient;
                    if (rcv.Alive)
                    {
                        return rcv.IsBusy ? 0 : 1;
                    }
                    return 2;
                };

                // Maps the status group key to a header. Any key other than 0, 1 or 2 gets
                // "Unknown".
                rcvIconOlvColumn.GroupKeyToTitleConverter = groupKey =>
                {
                    switch ((int)groupKey)
                    { 
                        case 0:
                            return "Busy";
                        case 1:
                            return "Online";
                        case 2:
                            return "Offline";
                    }
                    return "Unknown";
                };

                // Runs when the user edits the PXE cell. After a Yes confirmation, the remote PXE
                // change runs on the progress dialog's worker and the list refreshes when it
                // completes. The client's PXE value is not set here; the refreshed list shows the
                // new state. If the user answers No, nothing changes.
                rcvPxeOlvColumn.AspectPutter = (row, newValue) =>
                {
                    RecoveryClient rcv = row as RecoveryClient;
                    bool enable = (bool)newValue;

                    if (rcv != null)
                    {
                        if (DialogResult.Yes == MessageDialog.ShowGenericConfirm("to " + (enable ? "enable" : "disable") + " PXE booting for", rcv.MAC.ToUpper(), (enable ? "Enable" : "Disable") + " Recovery Mode"))
                        {
                            ProgressDialogBox pdb = new ProgressDialogBox((enable ? "Enabling" : "Disabling") + " PXE Booting", (enable ? "Enabling" : "Disabling") + " PXE booting for " + rcv.MAC.ToUpper() + "...");
                            pdb.DoWork += (workSender, workArgs) =>
                            {
                                rem.Recovery_EnablePXE(rcv.MAC, enable);
                            };
                            pdb.RunWorkerCompleted += (doneSender, doneArgs) =>
                            {
                                UpdateRcvLV();
                            };
                            pdb.ShowDialog(this, null);
                        }
                    }
                };

                // Key 0 for PXE on and 1 for off, so ascending grouping puts "PXE Enabled" first.
                rcvPxeOlvColumn.GroupKeyGetter = rowObject =>
                {
                    RecoveryClient rcv = rowObject as RecoveryClient;
                    return rcv.PXE ? 0 : 1;
                };

                rcvPxeOlvColumn.GroupKeyToTitleConverter = groupKey =>
                {
                    switch ((int)groupKey)
                    {
                        case 0:
                            return "PXE Enabled";
                        case 1:
                            return "PXE Disabled";
                    }
                    // Any other key gets an empty group title.
                    return string.Empty;
                };

                rcvStatusOlvColumn.Renderer = new RcvProgressBarRenderer();

                return true;
            }
            catch (Exception ex)
            {
                ConsoleLog.LogException(ex);
            }
            return false;
        }

        /// <summary>
        /// Fetches the current client list from rem and loads it into the view between BeginUpdate
        /// and EndUpdate. When bClear is true, both the cached list and the view are emptied first.
        /// This overload does not take rcvViewMutex itself.
        /// </summary>
        void UpdateRcvLV(bool bClear)
        {
            if (bClear)
            {
                rcvClientList.Clear();
                rcvObjectListView.ClearObjects();
            }

            // The cached list is replaced by the fresh one, not merged with it.
            rcvClientList = rem.Recovery_GetClientList();

            rcvObjectListView.BeginUpdate();

            // Passing true asks the list to keep its current view state while the objects are
            // swapped.
            rcvObjectListView.SetObjects(rcvClientList, true);

            // A re-sort request is used once and then cleared, so later refreshes keep whatever
            // order the user has since chosen.
            if (rcvResortColumn != null)
            {
                rcvObjectListView.Sort(rcvResortColumn, rcvResortOrder);
                rcvResortColumn = null;
                rcvResortOrder = SortOrder.None;
            }
            
            rcvObjectListView.EndUpdate();
        }

        /// <summary>
        /// Refreshes while holding rcvViewMutex. The release is wrapped so that a failed release
        /// does not escape to the caller.
        /// </summary>
        void UpdateRcvLV()
        {
            if (rcvViewMutex.WaitOne())
            {
                try
                {
                    UpdateRcvLV(false);
                }
                finally
                {
                    try { rcvViewMutex.ReleaseMutex(); } catch { }
                }
            }
        }

        /// <summary>
        /// Does nothing unless the Recovery tab is showing. It waits on the mutex and releases it
        /// at once, so it only waits for a guarded refresh in progress to finish. Its own refresh
        /// then runs without holding the mutex.
        /// </summary>
        void AutoUpdateRcvLV()
        {
            if (mainTabControl.SelectedTab != rcvTabPage)
                return;

            if (rcvViewMutex.WaitOne())
            {
                try { rcvViewMutex.ReleaseMutex(); } catch { }
                UpdateRcvLV(false);
            }
        }

        /// <summary>
        /// bRestore picks restore or backup, and bCompressed is passed to both the image dialog and
        /// the remote call. Both paths act only on selected clients that rem reports alive; offline
        /// ones are skipped without notice. Restore uses the same remote backup calls as backup,
        /// with the third argument true instead of false.
        /// </summary>
        private void BackupRestore(bool bRestore, bool bCompressed)
        {
            // Nothing is attempted when rem reports that recovery cannot run. The user gets the
            // image store error instead.
            if (!rem.Recovery_CanRecover())
            {
                ShowImageStoreError();
                return;
            }

            try
            {
                using (ImageDlg dlg = new ImageDlg())
                {
                    if (bRestore)
                    {
                        if (rcvObjectListView.SelectedObjects.Count > 0)
                        {
                            // For restore, one file dialog is shown for all selected clients
                            // together.
                            if (dlg.ShowRestore(bCompressed))
                            {
                                // A file named NK.bin, in any letter case, is copied to each live
                                // client's drive share instead of being sent as a remote restore.
                                if (dlg.SafeFileName.EqualsIgnoreCase("NK.bin"))
                                {
                                    Cursor = Cursors.WaitCursor;
                                    
                                    foreach (RecoveryClient rcv in rcvObjectListView.SelectedObjects)
                                    {
                                        if (rem.Recovery_IsAlive(rcv.MAC))
                                        {
                                            // Share paths on the client are tried in this order,
                                            // and the first one that exists is used.
                                            string[] clientShare = new string[] { "\\\\" + rcv.IP + "\\hda\\p1", "\\\\" + rcv.IP + "\\sda\\p1", "\\\\" + rcv.IP + "\\mmcblk0p\\p1" };

                                            string dstPath = string.Empty;
                                            var progDialog = new ProgressDialogBox("Connecting to client drive...");
                                            progDialog.DoWork += (doSender, doArgs) =>
                                            {
                                                // dstPath is written on the worker and read in the
                                                // completion handler. FirstOrDefault yields null
                                                // when none of the shares exist.
                                                dstPath = clientShare.FirstOrDefault(s => { return Directory.Exists(s); });

                                                // The copy goes ahead only if the chosen share
                                                // already holds loadcepc.exe in its root.
                                                doArgs.Result = dstPath != null && File.Exists(Path.Combine(dstPath, "loadcepc.exe"));
                                            };
                                            progDialog.RunWorkerCompleted += (doneSender, doneArgs) =>
                                            {
                                                progDialog.Close();

                                                if (doneArgs.Error != null)
                                                    throw doneArgs.Error;

                                                if ((bool)doneArgs.Result)
                                                {
                                                    Cursor = Cursors.Default;
                                                    try
                                                    {
                                                        // AllDialogs shows the Windows copy progress and any
                                                        // overwrite prompt. ThrowException turns a user
                                                        // cancel into an exception, which the catch below
                                                        // logs.
                                                        FileSystem.CopyFile(dlg.FileName, Path.Combine(dstPath, "NK.bin"), UIOption.AllDialogs, UICancelOption.ThrowException);
                                                        Thread.Sleep(1500);
                                                        MmcMessageBox.Show("Successfully copied '" + dlg.FileName + "' to '" + dstPath + "'.", "Copy NK.bin to Device", MessageBoxButtons.OK, MessageBoxIcon.Information);
                                                    }
                                                    catch (Exception ex)
                                                    {
                                                        ConsoleLog.LogException(ex);
                                                    }
                                                }
                                            };
                                            progDialog.ShowDialogAsync();
                                        }
                                    }
                                }
                                else
                                {
                                    foreach (RecoveryClient rcv in rcvObjectListView.SelectedObjects)
                                    {
                                        if (rem.Recovery_IsAlive(rcv.MAC))
                                        {
                                            // The row is marked busy and redrawn before the remote
                                            // call, so the user sees it at once. The next refresh
                                            // replaces this local state with what rem reports.
                                            rcv.IsBusy = true;
                                            rcv.Task = string.Empty;
                                            rcv.Status = "0 percent complete";
                                            rcvObjectListView.RefreshObject(rcv);

                                            // Image store paths go by relative path. Any other
                                            // location sends the full path together with the
                                            // username and password from the dialog.
                                            if (dlg.IsImageStorePath)
                                                rem.Recovery_Backup(rcv.MAC, false, true, bCompressed, dlg.RelativePath);
                                            else
                                                rem.Recovery_BackupWithCreds(rcv.MAC, false, true, bCompressed, dlg.FileName, dlg.Username, dlg.Password);
                                        }
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        foreach (RecoveryClient rcv in rcvObjectListView.SelectedObjects)
                        {
                            if (rem.Recovery_IsAlive(rcv.MAC))
                            {
                                // For backup, the dialog opens once per live client, so two
                                // selected live clients mean two dialogs. Cancelling one skips
                                // only that client.
                                if (dlg.ShowBackup(bCompressed))
                                {
                                    rcv.IsBusy = true;
                                    rcv.Task = string.Empty;
                                    rcv.Status = string.Empty;
                                    rcvObjectListView.RefreshObject(rcv);
                                    
                                    if (dlg.IsImageStorePath)
                                        rem.Recovery_Backup(rcv.MAC, false, false, bCompressed, dlg.RelativePath);
                                    else
                                        rem.Recovery_BackupWithCreds(rcv.MAC, false, false, bCompressed, dlg.FileName, dlg.Username, dlg.Password);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ConsoleLog.LogException(ex);
            }
            finally
            {
                // The wait cursor set by the NK.bin path is reset when this method returns.
                Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// Sets up the menu for the right-clicked client in olvRcvClicked. Each item needs
        /// authorization plus a matching client state. Imaging, reboot and shutdown need the client
        /// alive and idle. Cancel needs it alive and busy. Wake-on-LAN needs it offline. Cloning
        /// also needs a single selected row. Nothing is updated when no client was clicked.
        /// </summary>
        private void rcvContextMenuStrip_Opening(object sender, CancelEventArgs e)
        {
            if (olvRcvClicked != null)
            {
                rcvWebToolStripMenuItem.Visible = false;
                rcvCmpBackupToolStripMenuItem.Enabled = IsAuthorizedControl(rcvCmpBackupToolStripMenuItem.Name) && olvRcvClicked.Alive && !olvRcvClicked.IsBusy;
                rcvCmpRestoreToolStripMenuItem.Enabled = IsAuthorizedControl(rcvCmpRestoreToolStripMenuItem.Name) && olvRcvClicked.Alive && !olvRcvClicked.IsBusy;
                rcvBinBackupToolStripMenuItem.Enabled = IsAuthorizedControl(rcvBinBackupToolStripMenuItem.Name) && olvRcvClicked.Alive && !olvRcvClicked.IsBusy;
                rcvBinRestoreToolStripMenuItem.Enabled = IsAuthorizedControl(rcvBinRestoreToolStripMenuItem.Name) && olvRcvClicked.Alive && !olvRcvClicked.IsBusy;
                rcvCloneWinImageToolStripMenuItem.Enabled = IsAuthorizedControl(rcvCloneWinImageToolStripMenuItem.Name) && rcvObjectListView.SelectedObject != null && olvRcvClicked.Alive && !olvRcvClicked.IsBusy;
                rcvDeployWinImageToolStripMenuItem.Enabled = IsAuthorizedControl(rcvDeployWinImageToolStripMenuItem.Name) && olvRcvClicked.Alive && !olvRcvClicked.IsBusy;
                rcvCancelTaskToolStripMenuItem.Enabled = IsAuthorizedControl(rcvCancelTaskToolStripMenuItem.Name) && olvRcvClicked.Alive && olvRcvClicked.IsBusy;
                rcvPuttyToolStripMenuItem.Enabled = IsAuthorizedControl(rcvPuttyToolStripMenuItem.Name) && olvRcvClicked.Alive;
                rcvDriveToolStripMenuItem.Enabled = IsAuthorizedControl(rcvDriveToolStripMenuItem.Name) && olvRcvClicked.Alive;
                rcvSetPXEToolStripMenuItem.Checked = olvRcvClicked.PXE;
                rcvPxeToolsToolStripMenuItem.Visible = bPxeToolsExist;
                rcvPxeToolsToolStripMenuItem.Enabled = olvRcvClicked.Alive;
                rcvWOLToolStripMenuItem.Enabled = IsAuthorizedControl(rcvWOLToolStripMenuItem.Name) && !olvRcvClicked.Alive;
                rcvRebootToolStripMenuItem.Enabled = IsAuthorizedControl(rcvRebootToolStripMenuItem.Name) && olvRcvClicked.Alive && !olvRcvClicked.IsBusy;
                rcvShutdownToolStripMenuItem.Enabled = IsAuthorizedControl(rcvShutdownToolStripMenuItem.Name) && olvRcvClicked.Alive && !olvRcvClicked.IsBusy;
            }
        }

        /// <summary>
        /// The secondary sort depends on the grouping column. Grouped by status, rows are ordered
        /// by PXE state, enabled first. Grouped by any other column, rows are ordered by status:
        /// busy, online, then offline.
        /// </summary>
        private void rcvObjectListView_BeforeCreatingGroups(object sender, CreateGroupsEventArgs e)
        {
            if (e.Parameters.GroupByColumn == rcvIconOlvColumn)
            {
                rcvObjectListView.SecondarySortColumn = rcvPxeOlvColumn;
                rcvObjectListView.SecondarySortOrder = SortOrder.Descending;
            }
            else
            {
                rcvObjectListView.SecondarySortColumn = rcvIconOlvColumn;
                rcvObjectListView.SecondarySortOrder = SortOrder.Ascending;
            }
        }

        private void rcvObjectListView_AfterCreatingGroups(object sender, CreateGroupsEventArgs e)
        {
            // Only the setting value is updated here; saving the settings is left to other code.
            Properties.Settings.Default.RcvGroupByColumn = e.Parameters.GroupByColumn.Name;
        }

        private void rcvObjectListView_ItemsChanged(object sender, ItemsChangedEventArgs e)
        {
            // Reuses the selection handler to refresh the status bar count. That handler ignores
            // its arguments, so nulls are fine.
            rcvObjectListView_SelectionChanged(null, null);
        }

        /// <summary>
        /// Delete removes the selection, Ctrl+F opens the MAC search and F3 repeats it. F5
        /// refreshes, and Alt+F5 switches auto-refresh on or off. The search worker is created on
        /// every key press but runs only for Ctrl+F and F3.
        /// </summary>
        private void rcvObjectListView_KeyUp(object sender, KeyEventArgs e)
        {
            BackgroundWorker bw = new BackgroundWorker();
            bw.DoWork += (workSender, workArgs) =>
            {
                // The whole search is marshalled onto the UI thread because it reads and changes
                // list items and the selection.
                Invoke((MethodInvoker)(() =>
                {
                // The search starts one row after the selection. It wraps to row 0 when nothing is
                // selected or the last row is selected. With 10 rows and row 4 selected it starts
                // at 5; with row 9 selected it starts at 0.
                int endIndex = rcvObjectListView.SelectedIndex >= 0 && rcvObjectListView.SelectedIndex < rcvObjectListView.Items.Count - 1 ? rcvObjectListView.SelectedIndex + 1 : 0;
                for (int x = endIndex; x < rcvObjectListView.Items.Count; x++)
                {
                    ListViewItem lvi = rcvObjectListView.Items[x];
                    // A row matches when its text or any subitem contains the search text,
                    // ignoring case.
                    if (lvi.Text.Contains(macSearchForm.MAC, StringComparison.OrdinalIgnoreCase) || lvi.SubItems.Cast<OLVListSubItem>().Any(sub => sub.Text.Contains(macSearchForm.MAC, StringComparison.OrdinalIgnoreCase)))
                    {
                        // Setting Result marks a hit. A null result makes the completion handler
                        // show the not-found message.
                        workArgs.Result = lvi;
                        rcvObjectListView.SelectedIndex = lvi.Index;
                        rcvObjectListView.EnsureVisible(lvi.Index);
                        rcvObjectListView.FocusedItem = lvi;
                        break;
                    }
                    else
                    {
                        // A search that began at row 0 stops after one pass. Otherwise reaching
                        // the last row sets x to -1, so the loop goes on from 0 and stops at the
                        // selected row. With 10 rows and row 4 selected, rows 5 to 9 are checked,
                        // then 0 to 4.
                        if (endIndex == 0 && x == rcvObjectListView.Items.Count - 1)
                            break;
                        else if (x == rcvObjectListView.Items.Count - 1)
                            x = -1;
                        else
                        {
                            if (x == rcvObjectListView.SelectedIndex)
                                break;
                        }
                    }
                }
                }));
            };
            bw.RunWorkerCompleted += (doneSender, doneArgs) =>
            {
                if (doneArgs.Result == null)
                {
                    MmcMessageBox.Show("No MAC address found matching or containing the search text.", "MAC Not Found", MessageBoxButtons.OK);
                }
            };

            if (e.KeyCode == Keys.Delete)
            {
                rcvDeleteToolStripMenuItem_Click(null, null);
            }
            else if (e.Control && e.KeyCode == Keys.F)
            {
                // The search form is created once and kept, so F3 can reuse the last search text.
                if (macSearchForm == null)
                    macSearchForm = new AddMACForm() { FindMode = true };

                if (DialogResult.OK == ShowDialog(macSearchForm))
                {
                    bw.RunWorkerAsync();
                }
            }
            else if (e.KeyCode == Keys.F3)
            {
                // F3 searches only when an earlier search left some text.
                if (macSearchForm != null && !macSearchForm.MAC.IsEmpty())
                {
                    bw.RunWorkerAsync();
                }
            }
            else if (e.KeyCode == Keys.F5)
            {
                if (e.Alt)
                {
                    // The refresh timer is always toggled on the UI thread, whichever thread
                    // raised the key event.
                    if (InvokeRequired)
                    {
                        BeginInvoke((MethodInvoker)(() =>
                        {
                            if (rcvViewRefreshTimer.Enabled)
                            {
                                rcvViewRefreshTimer.Stop();
                            }
                            else
                            {
                                rcvViewRefreshTimer.Start();
                            }
                        }));
                    }
                    else
                    {
                        if (rcvViewRefreshTimer.Enabled)
                        {
                            rcvViewRefreshTimer.Stop();
                        }
                        else
                        {
                            rcvViewRefreshTimer.Start();
                        }
                    }

                    ConsoleLog.LogWarning("Recovery view auto-refresh {0}", rcvViewRefreshTimer.Enabled ? "enabled" : "disabled");
                }
                else
                    UpdateRcvLV();
            }
        }

        /// <summary>
        /// On a right-click, the row under the pointer is stored in olvRcvClicked, or null over
        /// empty space, and the matching menu is shown. The stored client stays in place for the
        /// menu item handlers that follow.
        /// </summary>
        private void rcvObjectListView_MouseUp(object sender, MouseEventArgs e)
        {
            OlvListViewHitTestInfo hit = rcvObjectListView.OlvHitTest(e.X, e.Y);

            if (e.Button == MouseButtons.Right)
            {
                if (null == (olvRcvClicked = hit.RowObject as RecoveryClient))
                {
                    rcvEmptyContextMenuStrip.Show(rcvObjectListView, e.Location);
                }
                else
                {
                    rcvContextMenuStrip.Show(rcvObjectListView, e.Location);
                }
            }
        }

        /// <summary>
        /// Updates the status bar only while the list is visible. No selection shows the row count,
        /// or nothing for an empty list. One selected row shows its MAC, and several show how many
        /// are selected.
        /// </summary>
        private void rcvObjectListView_SelectionChanged(object sender, EventArgs e)
        {
            try
            {
                if (rcvObjectListView.Visible)
                {
                    if (rcvObjectListView.SelectedObjects.Count == 0)
                    {
                        if (rcvObjectListView.Items.Count > 0)
                            clientCountToolStripStatusLabel.Text = string.Format("{0} items", rcvObjectListView.Items.Count);
                        else
                            clientCountToolStripStatusLabel.Text = string.Empty;
                    }
                    else if (rcvObjectListView.SelectedObject != null)
                        clientCountToolStripStatusLabel.Text = (rcvObjectListView.SelectedObject as RecoveryClient).MAC;
                    else
                        clientCountToolStripStatusLabel.Text = string.Format("{0} items selected", rcvObjectListView.SelectedObjects.Count);
                }
            }
            catch (Exception ex)
            {
                ConsoleLog.LogException(ex);
            }
        }

        private void rcvWebToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Opens a web page on the clicked client's IP in the default handler.
            if (olvRcvClicked != null)
                Process.Start("http://" + olvRcvClicked.IP + "/cgi-bin/methods.cgi");
        }

        private void rcvPuttyToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (olvRcvClicked != null)
            {
                // Starts PuTTY with the clicked client's IP as its argument.
                Brimelio.Manager.Toolkit.ProcessExtensions.ProcessHelper.CreateProcess("putty.exe", olvRcvClicked.IP, false);
            }
        }

        private void rcvDriveBrowseToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Opens Explorer at the UNC root of the clicked client.
            if (olvRcvClicked != null)
                Process.Start("explorer", "\\\\" + olvRcvClicked.IP);
        }

        private void rcvDriveInfoToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Runs the drive info CGI on the client through rem. LF line endings become CRLF so
            // the message box breaks lines.
            if (olvRcvClicked != null && olvRcvClicked.Alive)
                MmcMessageBox.Show(rem.Recovery_ExecCGI(olvRcvClicked.MAC, "hdinfo.cgi").Replace("\n", "\r\n"), "(" + olvRcvClicked.MAC + ") Hard Drive Info");
        }

        private void rcvLogToolStripMenuItem_Click(object sender, EventArgs e)
        {
            RcvLogForm log = null;

            if (olvRcvClicked != null)
            {
                // A separate log window per click, shown modeless so the console stays usable.
                log = new RcvLogForm(olvRcvClicked.MAC);
                ShowModeless(log);
            }
        }

        private void rcvSetPXEToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (olvRcvClicked != null)
            {
                // Picks the opposite of the client's current PXE state and calls the matching
                // toolbar handler.
                if (olvRcvClicked.PXE)
                    rcvDisablePXEToolStripButton_Click(null, null);
                else
                    rcvEnablePXEToolStripButton_Click(null, null);
            }
        }

        private void rcvPxeToolsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (olvRcvClicked != null)
            {
                try
                {
                    // Runs the external PXE tool with the MAC as its argument. Any launch failure
                    // is ignored; the menu shows this item only when bPxeToolsExist is set.
                    Process.Start(pxeToolsPath, olvRcvClicked.MAC);
                }
                catch { }
            }
        }

        /// <summary>
        /// Handles a single selection and a multiple selection separately. For each client, PXE is
        /// turned off if the client is alive, then the client is removed through rem on the
        /// progress worker. The view is then updated on the UI thread. The cursor is restored in
        /// finally even when a remote call throws.
        /// </summary>
        private void rcvDeleteToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (rcvObjectListView.SelectedObject != null)
            {
                RecoveryClient rcv = rcvObjectListView.SelectedObject as RecoveryClient;
                if (DialogResult.OK == MessageDialog.ShowDeleteItem(rcv.MAC.ToUpper()))
                {
                    Cursor = Cursors.WaitCursor;

                    ProgressDialogBox progDialog = new ProgressDialogBox(null, "Removing MAC '{0}' from recovery list...", rcv.MAC.ToUpper());
                    progDialog.DoWork += (workSender, workArgs) =>
                    {
                        try
                        {
                            if (rcv.Alive)
                                rem.Recovery_EnablePXE(rcv.MAC, false);

                            rem.Recovery_Remove(rcv.MAC);

                            Invoke((MethodInvoker)(() =>
                            {
                                rcvObjectListView.RemoveObject(rcvObjectListView.SelectedObject);

                                // Called on the UI thread, so this refresh takes rcvViewMutex
                                // there.
                                UpdateRcvLV();
                            }));
                        }
                        finally
                        {
                            Invoke((MethodInvoker)(() => Cursor = Cursors.Default));
                        }
                    };
                    progDialog.ShowDialog(null, null);
                }
            }
            else if (rcvObjectListView.SelectedObjects.Count > 1)
            {
                if (DialogResult.OK == MessageDialog.ShowDeleteItems(rcvObjectListView.SelectedObjects.Count))
                {
                    Cursor = Cursors.WaitCursor;

                    // The selection is kept in a local so the worker loops over the clients chosen
                    // at confirm time.
                    var selectedRcvs = rcvObjectListView.SelectedObjects;
                    ProgressDialogBox progDialog = new ProgressDialogBox(null, "Removing {0} MAC addresses from recovery list...", rcvObjectListView.SelectedObjects.Count);
                    progDialog.DoWork += (workSender, workArgs) =>
                    {
                        try
                        {
                            foreach (RecoveryClient rcv in selectedRcvs)
                            {
                                // The progress text names each client as it is removed.
                                progDialog.UpdateMessage("Removing '{0}'...", rcv.MAC.ToUpper());

                                if (rcv.Alive)
                                    rem.Recovery_EnablePXE(rcv.MAC, false);

                                rem.Recovery_Remove(rcv.MAC);
                            }

                            Invoke((MethodInvoker)(() =>
                            {
                                rcvObjectListView.RemoveObjects(selectedRcvs);

                                UpdateRcvLV();
                            }));
                        }
                        finally
                        {
                            Invoke((MethodInvoker)(() => Cursor = Cursors.Default));
                        }
                    };
                    progDialog.ShowDialog(null, null);
                }
            }
        }

        private void rcvRefreshToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Calls the unguarded overload directly, without waiting on rcvViewMutex.
            UpdateRcvLV(false);
        }

        private void rcvPropertiesToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (olvRcvClicked != null)
                ShowDialog(new RcvInfoForm(olvRcvClicked));
        }

        private void rcvCmpBackupToolStripButton_Click(object sender, EventArgs e)
        {
            // Compressed backup: restore false, compressed true.
            BackupRestore(false, true);
        }

        private void rcvCmpRestoreToolStripButton_Click(object sender, EventArgs e)
        {
            // Compressed restore: restore true, compressed true.
            BackupRestore(true, true);
        }

        private void rcvBinBackupToolStripButton_Click(object sender, EventArgs e)
        {
            // Uncompressed backup: restore false, compressed false.
            BackupRestore(false, false);
        }

        private void rcvBinRestoreToolStripButton_Click(object sender, EventArgs e)
        {
            // Uncompressed restore: restore true, compressed false. Picking an NK.bin file here
            // copies it to the device instead.
            BackupRestore(true, false);
        }

        #endregion
    }
}
