/*
 * Handles the toolbar and menu events for the recovery-client list, plus two debug handlers. Each
 * recovery handler reads the selection from rcvObjectListView and usually asks for confirmation
 * through MessageDialog.ShowGenericConfirm. The prompt names one upper-cased MAC when
 * SelectedObject is non-null and gives a count otherwise. The handler then calls a Recovery_
 * method on rem once for each selected client, keyed by its MAC. Image and firmware operations
 * first check rem.Recovery_CanRecover, skip clients for which Recovery_IsAlive is false, and mark
 * each remaining client busy and refresh its row before the remote call starts. Bulk PXE changes
 * and MAC imports run inside a ProgressDialogBox worker and rebuild the list through UpdateRcvLV
 * once the worker completes.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using System.ComponentModel;
using System.Threading.Tasks;

using Microsoft.ManagementConsole;
using Microsoft.ManagementConsole.Advanced;
using Brimelio.Manager.Client;
using Brimelio.Manager.Common;
using Brimelio.Manager.Console.Recovery;
using Brimelio.Manager.Toolkit;
using Brimelio.Manager.Logging;
using Brimelio.Controls;

namespace Brimelio.Manager.Console
{
	public partial class SnapinControl : UserControl, IFormViewControl
	{
        #region Recovery Management Events

        /// <summary>
        /// Starts an image backup from the selected recovery client. It acts only when
        /// SelectedObject is non-null, so it works on one client at a time, unlike the deploy
        /// handlers, which loop over SelectedObjects.
        /// </summary>
        private void rcvCloneWinImageToolStripMenuItem_Click(object sender, EventArgs ea)
        {
            if (rcvObjectListView.SelectedObject != null)
            {
                // The image-store check comes before any dialog, so the user never picks a target
                // that cannot be used. On failure an error is shown and nothing else happens.
                if (!rem.Recovery_CanRecover())
                {
                    ShowImageStoreError();
                    return;
                }

                RecoveryClient rcv = rcvObjectListView.SelectedObject as RecoveryClient;

                // A client that is not alive is skipped without any message to the user.
                if (rem.Recovery_IsAlive(rcv.MAC))
                {
                    using (ImageDlg ib = new ImageDlg())
                    {
                        // ShowBackup returns true only when the user confirms a target. Cancelling
                        // leaves the client untouched.
                        if (ib.ShowBackup(true))
                        {
                            // The busy flag is set and Task and Status are cleared before the
                            // remote call, so the row shows the new operation instead of a stale
                            // result from an earlier one.
                            rcv.IsBusy = true;
                            rcv.Task = string.Empty;
                            rcv.Status = string.Empty;
                            rcvObjectListView.RefreshObject(rcv);

                            // A path inside the image store is sent as RelativePath. Any other
                            // location is sent as the full FileName along with the username and
                            // password entered in the dialog.
                            if (ib.IsImageStorePath)
                            {
                                // The second boolean is false here and true in the deploy handler.
                                // The other two flags are the same in both.
                                rem.Recovery_Backup(rcv.MAC, true, false, true, ib.RelativePath);
                            }
                            else
                            {
                                rem.Recovery_BackupWithCreds(rcv.MAC, true, false, true, ib.FileName, ib.Username, ib.Password);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Restores an image to every selected client that is alive. The work is wrapped in
        /// try/finally so that any exception is logged and the cursor is always reset.
        /// </summary>
        private void rcvDeployWinImageToolStripMenuItem_Click(object sender, EventArgs ea)
        {
            if (!rem.Recovery_CanRecover())
            {
                ShowImageStoreError();
                return;
            }

            try
            {
                using (ImageDlg ib = new ImageDlg())
                {
                    // The && short-circuits, so with nothing selected the restore dialog is never
                    // shown.
                    if ((rcvObjectListView.SelectedObjects.Count > 0) && ib.ShowRestore(true))
                    {
                        // Clients that are not alive are skipped silently. Live ones are marked
                        // busy with a starting status of "0 percent complete" before the call goes
                        // out.
                        foreach (RecoveryClient rcv in rcvObjectListView.SelectedObjects)
                        {
                            if (rem.Recovery_IsAlive(rcv.MAC))
                            {
                                rcv.IsBusy = true;
                                rcv.Task = string.Empty;
                                rcv.Status = "0 percent complete";
                                rcvObjectListView.RefreshObject(rcv);

                                if (ib.IsImageStorePath)
                                {
                                    // This is the same call as the clone handler except that the
                                    // second flag is true. The image-store path and the
                                    // credentials path are chosen as they are there.
                                    rem.Recovery_Backup(rcv.MAC, true, true, true, ib.RelativePath);
                                }
                                else
                                {
                                    rem.Recovery_BackupWithCreds(rcv.MAC, true, true, true, ib.FileName, ib.Username, ib.Password);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The exception is logged and then swallowed. Clients already started earlier in
                // the loop keep their busy state.
                ConsoleLog.LogException(ex, true);
            }
            finally
            {
                this.Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// Deploys a full firmware package to every selected live client. Each deployment is
        /// started on a thread-pool task so the handler returns without waiting.
        /// </summary>
        private void rcvDeployFirmwareToolStripMenuItem_Click(object sender, EventArgs ea)
        {
            if (!rem.Recovery_CanRecover())
            {
                ShowImageStoreError();
                return;
            }

            // Returns before any dialog is shown when nothing is selected.
            if (rcvObjectListView.SelectedObjects.Count < 1)
            {
                return;
            }

            try
            {
                // Addons, deferral, factory and peer options are turned off because this dialog
                // serves only recovery-mode restores.
                using (FirmwareDialog fd = new FirmwareDialog()
                {
                    ShowAddons = false,
                    EnableDeferral = false,
                    EnableDoFactory = false,
                    EnableUsePeer = false
                })
                {
                    if (ShowDialog(fd) != DialogResult.OK)
                        return;
                    
                    // Keeps re-showing the dialog until a non-addon package is chosen. If the user
                    // cancels at any point, the handler returns and nothing is deployed.
                    while (fd.SelectedFirmware.IsAddon)
                    {
                        MmcMessageBox.Show("Only complete firmware packages can restored to clients in recovery mode.  Please select a complete firmware package from the dialog.", "Restore from Firmware (.tar)", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                        if (ShowDialog(fd) != DialogResult.OK)
                            return;
                    }

                    // The name is read once into a local, so every task below captures the same
                    // value.
                    string fwName = fd.SelectedFirmwareName;
                    foreach (RecoveryClient rcv in rcvObjectListView.SelectedObjects)
                    {
                        if (rem.Recovery_IsAlive(rcv.MAC))
                        {
                            // Fire and forget so the base can show status and we don't wait for the entire operation to complete
                            Task.Run(() =>
                            {
                                // An empty name makes the task do nothing, so the client is never
                                // marked busy. The row update and the deploy call both run on the
                                // thread-pool thread, and exceptions thrown there are not caught
                                // by the surrounding catch block.
                                if (!fwName.IsEmpty())
                                {
                                    rcv.IsBusy = true;
                                    rcv.Task = string.Empty;
                                    rcv.Status = "0 percent complete";
                                    rcvObjectListView.RefreshObject(rcv);

                                    rem.Recovery_DeployFirmwarePackage(rcv.MAC, fwName, true);
                                }
                            });
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ConsoleLog.LogException(ex, true);
            }
            finally
            {
                Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// Asks the user to confirm, then cancels the running image operation on every selected
        /// client.
        /// </summary>
        private void rcvCancelTaskToolStripMenuItem_Click(object sender, EventArgs e)
        {
            DialogResult ret = DialogResult.None;

            if (rcvObjectListView.SelectedObjects.Count <= 0)
                return;

            // A non-null SelectedObject means the prompt names a single MAC. Otherwise it reports
            // how many clients are selected.
            if (rcvObjectListView.SelectedObject != null)
            {
                ret = MessageDialog.ShowGenericConfirm("to cancel the current image operation on", 
                    ((RecoveryClient)rcvObjectListView.SelectedObject).MAC.ToUpper(), "Cancel Recovery Task");
            }
            else
            {
                ret = MessageDialog.ShowGenericConfirm("to cancel the current image operations on", 
                    rcvObjectListView.SelectedObjects.Count, "Cancel Recovery Task");
            }

            if (ret == DialogResult.OK)
            {
                foreach (RecoveryClient rcv in rcvObjectListView.SelectedObjects)
                {
                    rem.Recovery_CancelTask(rcv.MAC);
                }
            }

            // The list is refreshed whether or not the user confirmed.
            UpdateRcvLV();
        }

        /// <summary>
        /// Explains the accepted CSV format, then lets the user choose a file and adds each MAC in
        /// it as a recovery client. Choosing Cancel on the explanation ends the handler.
        /// </summary>
        private void rcvImportToolStripButton_Click(object sender, EventArgs e)
        {
            if(DialogResult.OK == MmcMessageBox.Show("Supported MAC address import files are CSV text files that use\r\n" +
                "commas or semicolons to separate addresses. The entries can be\r\n" +
                "on a single line or mulitple lines.\r\n\r\n" +
                "e.g.\r\n\r\n     001122334455, 112233445566, 223344556677\r\n\r\n" +
                "or\r\n\r\n     001122334455;\r\n     112233445566;\r\n     223344556677\r\n\r\n" +
                "Select OK to proceed.",
                "Import Recovery MAC List", MessageBoxButtons.OKCancel, MessageBoxIcon.None, MessageBoxDefaultButton.Button1))
            {
                using (RcvImportForm form = new RcvImportForm())
                {
                    if (DialogResult.OK == ShowDialog(form))
                    {
                        // An empty parsed list skips the progress dialog entirely.
                        if (form.MacList.Count > 0)
                        {
                            ProgressDialogBox progDialog = new ProgressDialogBox("Import Recovery MAC Addresses", "Importing MAC addresses...");
                            // The worker sets the progress range to the list size and advances by
                            // one after each add. For example, with three MACs the bar moves from
                            // 0 of 3 to 3 of 3.
                            progDialog.DoWork += new DoWorkEventHandler(
                                (workSender, workArgs) =>
                                {
                                    progDialog.UpdateProgress(0, form.MacList.Count, null);
                                    foreach (string macAddress in form.MacList)
                                    {
                                        rem.Recovery_Add(macAddress);
                                        progDialog.Increment(1);
                                    }
                                });
                            // The list is rebuilt only after the worker finishes, so it is not
                            // refreshed partway through an import.
                            progDialog.RunWorkerCompleted += new RunWorkerCompletedEventHandler(
                                (doneSender, doneArgs) =>
                                {
                                    UpdateRcvLV();
                                });
                            progDialog.ShowDialog(this, null);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Adds one MAC entered by the user and offers earlier MACs as history.
        /// </summary>
        private void rcvAddToolStripButton_Click(object sender, EventArgs args)
        {
            // The ?. passes null to the form when there is no history instead of calling ToArray
            // on null.
            var macHistory = rem.Recovery_GetMacHistory();
            using (AddMACForm form = new AddMACForm(macHistory?.ToArray()))
            {
                if (DialogResult.OK == ShowDialog(form))
                {
                    // Nothing is added unless the form reports its MAC as valid, even after OK.
                    if (form.Valid)
                    {
                        rem.Recovery_Add(form.MAC);
                        UpdateRcvLV();
                    }
                }
            }
        }

        /// <summary>
        /// The toolbar button reuses the menu item's delete logic, passing null for both the sender
        /// and the event args.
        /// </summary>
        private void rcvDeleteToolStripButton_Click(object sender, EventArgs args)
        {
            rcvDeleteToolStripMenuItem_Click(null, null);
        }

        /// <summary>
        /// Turns on PXE booting into recovery mode for every selected client, with one confirmation
        /// for the whole selection.
        /// </summary>
        private void rcvEnablePXEToolStripButton_Click(object sender, EventArgs args)
        {
            DialogResult ret = DialogResult.None;

            if (rcvObjectListView.SelectedObjects.Count <= 0)
                return;

            if (rcvObjectListView.SelectedObject != null)
            {
                ret = MessageDialog.ShowGenericConfirm("to enable PXE booting into recovery mode for",
                    ((RecoveryClient)rcvObjectListView.SelectedObject).MAC.ToUpper(), "Enable Recovery Mode");
            }
            else
            {
                ret = MessageDialog.ShowGenericConfirm("to enable PXE booting into recovery mode for",
                    rcvObjectListView.SelectedObjects.Count, "Enable Recovery Mode");
            }

            if (ret == DialogResult.OK)
            {
                ProgressDialogBox progDialog = new ProgressDialogBox("Enabling PXE Booting", "Enabling PXE booting...");
                progDialog.DoWork += new DoWorkEventHandler(
                    (workSender, workArgs) =>
                    {
                        // The selection is read again inside the worker, so the progress total
                        // equals the number of clients it actually processes.
                        progDialog.UpdateProgress(0, rcvObjectListView.SelectedObjects.Count, null);
                        foreach (RecoveryClient rcv in rcvObjectListView.SelectedObjects)
                        {
                            // Passing true enables PXE. The disable handler makes the same call
                            // with false.
                            rem.Recovery_EnablePXE(rcv.MAC, true);
                            progDialog.Increment(1);
                        }
                    });
                progDialog.RunWorkerCompleted += new RunWorkerCompletedEventHandler(
                    (doneSender, doneArgs) =>
                    {
                        UpdateRcvLV();
                    });
                progDialog.ShowDialog(this, null);
            }
        }

        /// <summary>
        /// Mirrors the enable handler but passes false, and uses its own dialog titles.
        /// </summary>
        private void rcvDisablePXEToolStripButton_Click(object sender, EventArgs args)
        {
            DialogResult ret = DialogResult.None;

            if (rcvObjectListView.SelectedObjects.Count <= 0)
                return;

            if (rcvObjectListView.SelectedObject != null)
            {
                ret = MessageDialog.ShowGenericConfirm("to disable recovery mode PXE booting for",
                    ((RecoveryClient)rcvObjectListView.SelectedObject).MAC.ToUpper(), "Disable Recovery Mode");
            }
            else
            {
                ret = MessageDialog.ShowGenericConfirm("to disable recovery mode PXE booting for",
                    rcvObjectListView.SelectedObjects.Count, "Disable Recovery Mode");
            }

            if (ret == DialogResult.OK)
            {
                ProgressDialogBox progDialog = new ProgressDialogBox("Disabling PXE Booting", "Disabling PXE booting...");
                progDialog.DoWork += new DoWorkEventHandler(
                    (workSender, workArgs) =>
                    {
                        progDialog.UpdateProgress(0, rcvObjectListView.SelectedObjects.Count, null);
                        foreach (RecoveryClient rcv in rcvObjectListView.SelectedObjects)
                        {
                            rem.Recovery_EnablePXE(rcv.MAC, false);
                            progDialog.Increment(1);
                        }
                    });
                progDialog.RunWorkerCompleted += new RunWorkerCompletedEventHandler(
                    (doneSender, doneArgs) =>
                    {
                        UpdateRcvLV();
                    });
                progDialog.ShowDialog(this, null);
            }
        }

        /// <summary>
        /// Sends Wake-on-LAN to the selected recovery clients, using the thin-client records that
        /// match each one's MAC.
        /// </summary>
        private void rcvWOLToolStripButton_Click(object sender, EventArgs e)
        {
            DialogResult ret = DialogResult.None;
            List<ThinClient> markedAsNotFound = null;

            if (rcvObjectListView.SelectedObjects.Count <= 0)
                return;

            if (rcvObjectListView.SelectedObject != null)
            {
                ret = MessageDialog.ShowGenericConfirm("power on", 
                    ((RecoveryClient)rcvObjectListView.SelectedObject).MAC.ToUpper(), "Power On (WOL)");
            }
            else
            {
                ret = MessageDialog.ShowGenericConfirm("power on", 
                    rcvObjectListView.SelectedObjects.Count, "Power On (WOL)");
            }

            if (ret == DialogResult.OK)
            {
                foreach (RecoveryClient rcv in rcvObjectListView.SelectedObjects)
                {
                    // Each matching ThinClient is woken with its own MAC and its last known IP. A
                    // client with no matching record gets no packet, and no message is shown for
                    // it.
                    markedAsNotFound = rem.ThinClient_GetClientListWhere(rcv.MAC);
                    if ((markedAsNotFound != null) && (markedAsNotFound.Count > 0))
                    {
                        foreach (ThinClient tc in markedAsNotFound)
                        {
                            rem.Recovery_WakeOnLANWithIp(tc.MAC, tc.LastIP);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reboots the selected clients after confirmation, by calling Recovery_Shutdown with true.
        /// </summary>
        private void rcvRebootToolStripButton_Click(object sender, EventArgs e)
        {
            DialogResult ret = DialogResult.None;

            if (rcvObjectListView.SelectedObjects.Count <= 0)
                return;

            if (rcvObjectListView.SelectedObject != null)
            {
                ret = MessageDialog.ShowGenericConfirm("reboot", 
                    ((RecoveryClient)rcvObjectListView.SelectedObject).MAC.ToUpper(), "Reboot");
            }
            else
            {
                ret = MessageDialog.ShowGenericConfirm("reboot", 
                    rcvObjectListView.SelectedObjects.Count, "Reboot");
            }

            if (ret == DialogResult.OK)
            {
                foreach (RecoveryClient rcv in rcvObjectListView.SelectedObjects)
                {
                    rem.Recovery_Shutdown(rcv.MAC, true);
                }
                // The list is refreshed only when the user confirmed.
                UpdateRcvLV();
            }
        }

        /// <summary>
        /// Powers off the selected clients using the same call as reboot, but with false.
        /// </summary>
        private void rcvShutdownToolStripButton_Click(object sender, EventArgs e)
        {
            DialogResult ret = DialogResult.None;

            if (rcvObjectListView.SelectedObjects.Count <= 0)
                return;

            if (rcvObjectListView.SelectedObject != null)
            {
                ret = MessageDialog.ShowGenericConfirm("shutdown", 
                    ((RecoveryClient)rcvObjectListView.SelectedObject).MAC.ToUpper(), "Shutdown");
            }
            else
            {
                ret = MessageDialog.ShowGenericConfirm("shutdown", 
                    rcvObjectListView.SelectedObjects.Count, "Shutdown");
            }

            if (ret == DialogResult.OK)
            {
                foreach (RecoveryClient rcv in rcvObjectListView.SelectedObjects)
                {
                    rem.Recovery_Shutdown(rcv.MAC, false);
                }
                UpdateRcvLV();
            }
        }

        private void rcvSelectAllToolStripButton_Click(object sender, EventArgs e)
        {
            rcvObjectListView.SelectAll();
        }

        /// <summary>
        /// Flips the Selected state of every item. For example, with three items where 0 and 2 are
        /// selected, only item 1 is selected afterwards.
        /// </summary>
        private void rcvInvertSelectionToolStripButton_Click(object sender, EventArgs e)
        {
            for (int lcv = 0; lcv < rcvObjectListView.Items.Count; ++lcv)
            {
                rcvObjectListView.Items[lcv].Selected = !rcvObjectListView.Items[lcv].Selected;
            }
        }
        #endregion Recovery Management Events

        #region Debug
        /// <summary>
        /// Double-clicking the status strip offers to start and attach a debugger to the running
        /// process.
        /// </summary>
        private void mainStatusStrip_MouseDoubleClick(object sender, MouseEventArgs args)
        {
            if (MessageBox.Show(this, "Do you want to launch the debugger?", "Launch Debugger",
                MessageBoxButtons.OKCancel, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1) == DialogResult.OK)
            {
                System.Diagnostics.Debugger.Launch();
            }
        }

        /// <summary>
        /// Paints a sample ListView group background in a fixed 50 by 50 rectangle at (10, 50),
        /// with a label at (10, 10). If the current visual style does not define that element, a
        /// fallback message is drawn instead.
        /// </summary>
        private void tcListViewToolStripContainer_ContentPanel_Paint(object sender, PaintEventArgs e)
        {
            // Continue only if the current visual style supports this element.
            if (VisualStyleRenderer.IsElementDefined(VisualStyleElement.ListView.Group.Normal))
            {
                // Create the visual style renderer for a normal listview group.
                VisualStyleRenderer renderer = new VisualStyleRenderer(VisualStyleElement.ListView.Group.Normal);

                // Create a rectangle.
                Rectangle rect = new Rectangle(10, 50, 50, 50);

                // Draw the rectangle.
                renderer.DrawBackground(e.Graphics, rect);

                // Draw information about this visual style element.
                e.Graphics.DrawString("VisualStyleElement.ListView.Group.Normal",
                    this.Font, Brushes.Black, new Point(10, 10));
            }
            else
            {
                // The current visual style does not support this element.
                e.Graphics.DrawString("This element is not defined in the current visual style.",
                    this.Font, Brushes.Black, new Point(10, 10));
            }
        }
        #endregion Debug
    }
}
