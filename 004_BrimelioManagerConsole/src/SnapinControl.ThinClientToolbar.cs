/*
 * Handles the thin-client toolbar of the snap-in control: agent install, firmware update,
 * configuration pull and push, power-on, logoff, reboot, shutdown, scheduled tasks, reports,
 * recovery, image deployment and search. The handlers that send remote operations first pick their
 * targets the same way. When the tree has focus, every client in the list view is a candidate;
 * otherwise only the list view's selected clients are. They then filter by platform, ownership
 * (Authorized) and liveness (Alive). After a confirmation dialog they pass the clients to
 * BeginRemoteOperation or call the rem service directly, and the recovery and firmware paths first
 * check rem.Recovery_CanRecover.
 */
using Microsoft.ManagementConsole;
using Brimelio.Controls;
using Brimelio.Manager.Client;
using Brimelio.Manager.Common;
using Brimelio.Manager.Console.ClientConfiguration;
using Brimelio.Manager.Console.Properties;
using Brimelio.Manager.Console.Recovery;
using Brimelio.Manager.Console.TaskWizard;
using Brimelio.Manager.Settings;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.ServiceModel;
using System.Windows.Forms;
using Newtonsoft.Json;
using Screen = System.Windows.Forms.Screen;
using System.Linq;
using Microsoft.VisualBasic;

namespace Brimelio.Manager.Console
{
    public partial class SnapinControl : UserControl, IFormViewControl
    {
        /// <summary>
        /// Installs the newest agent reported by the service. A single client gets its own prompt
        /// and ownership message, while a group or multi-selection is filtered and confirmed in one
        /// prompt.
        /// </summary>
        private void tcXtaInstallLatestToolStripButton_Click(object sender, EventArgs e)
        {
            IEnumerable<ThinClient> tcs = null;
            DialogResult result = DialogResult.None;

            Version latestXtaVersion = null;
            try
            {
                // Any exception here, from the service call or from Version rejecting an
                // unparsable string, leaves the version null, and the handler then exits without a
                // message.
                latestXtaVersion = new Version(rem.Xta_GetLatestVersion());
            }
            catch
            {
                latestXtaVersion = null;
            }
            if (null == latestXtaVersion)
            {
                return;
            }

            if (tcTreeView.Focused)
            {
                // The query is deferred, so Any, Count and the later enumeration in
                // BeginRemoteOperation each re-run it against the list view's current contents.
                tcs = from tc in tcObjectListView.Objects.Cast<ThinClient>() where tc.Platform == ClientPlatform.Windows && tc.Authorized && tc.Alive select tc;
            }
            else if (tcObjectListView.SelectedObjects.Count > 0)
            {
                if (tcObjectListView.SelectedObject != null)
                {
                    // Only ownership is checked on this single-client path; platform and liveness
                    // are not filtered here, unlike the multi-client query further down.
                    ThinClient tc = tcObjectListView.SelectedObject as ThinClient;
                    if (!tc.Authorized)
                    {
                        MmcMessageBox.Show("You currently do not have ownership of this thin client and therefore cannot update its agent.", "XTC Agent Update", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                        return;
                    }

                    if (tc.Version >= latestXtaVersion)
                    {
                        result = MmcMessageBox.Show(
                                    string.Format("XTC Agent version {0} is currently installed on '{1}'.\r\n", tc.Version, tc.Name) +
                                    string.Format("Are you sure you want to install version {0}?\r\n\r\n", latestXtaVersion) +
                                    "NOTE: The client will be rebooted after the installation has completed.",
                                    "Confirm Installing Latest XTC Agent",
                                    MessageBoxButtons.OKCancel,
                                    MessageBoxIcon.Question,
                                    MessageBoxDefaultButton.Button1);
                    }
                    else
                    {
                        result = MmcMessageBox.Show(
                                  string.Format("Are you sure you want to install XTC Agent version {0} on '{1}'?\r\n\r\n", latestXtaVersion, tc.Name) +
                                   "NOTE: The client will be rebooted after the installation has completed.",
                                   "Confirm Installing Latest XTC Agent",
                                   MessageBoxButtons.OKCancel,
                                   MessageBoxIcon.Question,
                                   MessageBoxDefaultButton.Button1);
                    }
                    // Because of short-circuit evaluation, CheckEWFCommit runs only after the user
                    // pressed OK, and a Cancel from it stops the install.
                    if (DialogResult.OK == result && DialogResult.Cancel != CheckEWFCommit(tc))
                    {
                        BeginRemoteOperation(tc.Id, ThinClientOperationType.INSTALL_LATEST_XTA);
                        // The list is repopulated only after an install was actually started;
                        // every other branch of this path returns without refreshing.
                        RequestTcPopulate(false);
                    }
                    return;
                }

                // Unowned, offline or non-Windows clients in the selection are dropped silently
                // here, without the ownership message used for a single client.
                tcs = (from tc in tcObjectListView.SelectedObjects.Cast<ThinClient>() where tc.Platform == ClientPlatform.Windows && tc.Authorized && tc.Alive select tc);
            }

            if (tcs == null || !tcs.Any())
            {
                return;
            }

            // The count shown is that of the filtered set. For example, five selected clients of
            // which two are offline gives "these 3 clients".
            result = MmcMessageBox.Show(
                       string.Format("Are you sure you want to install XTC Agent version {0} on these {1} clients?\r\n\r\n", latestXtaVersion, tcs.Count()) +
                        "NOTE: The clients will be rebooted after the installation has completed.",
                        "Confirm Installing Latest XTC Agent",
                        MessageBoxButtons.OKCancel,
                        MessageBoxIcon.Question,
                        MessageBoxDefaultButton.Button1);

            if (DialogResult.OK == result)
            {
                // The EWF check covers the whole set, and a Cancel aborts the operation for every
                // client.
                if (DialogResult.Cancel == CheckEWFCommit(tcs))
                {
                    return;
                }
                BeginRemoteOperation(tcs, ThinClientOperationType.INSTALL_LATEST_XTA);
                RequestTcPopulate(false);
            }
        }

        /// <summary>
        /// Sends a firmware update to WyseX and Linux clients using the options chosen in
        /// FirmwareDialog, either as an immediate update or as a deferrable one.
        /// </summary>
        private void tcFirmwareUpdateToolStripButton_Click(object sender, EventArgs e)
        {
            List<ThinClient> tcs = null;
            string firmwareName = string.Empty;
            bool canDefer = false;
            bool onReboot = false;
            bool doFactory = false;
            bool doPeer = false;
            int acceptTimeout = 0;
            int idlePeriod = 0;
            int maxDeferral = 0;
            string hostId = string.Empty;

            // Firmware updates need the recovery image store, so the handler stops with an error
            // before any client is selected.
            if (!rem.Recovery_CanRecover())
            {
                ShowImageStoreError();
                return;
            }

            if (tcTreeView.Focused)
            {
                // Materialised with ToList because the list goes into FirmwareDialog and is then
                // enumerated several more times; it stays a fixed snapshot from this point.
                tcs = (from tc in tcObjectListView.Objects.Cast<ThinClient>() where (tc.Platform == ClientPlatform.WyseX || tc.Platform == ClientPlatform.Linux) && tc.Authorized && tc.Alive select tc).ToList();
            }
            else if (tcObjectListView.SelectedObjects.Count > 0)
            {
                tcs = (from tc in tcObjectListView.SelectedObjects.Cast<ThinClient>() where (tc.Platform == ClientPlatform.WyseX || tc.Platform == ClientPlatform.Linux) && tc.Authorized && tc.Alive select tc).ToList();
            }

            if (tcs == null || tcs.Count == 0)
            {
                return;
            }

            using (FirmwareDialog formFirmware = new FirmwareDialog(tcs))
            {
                if (ShowDialog(formFirmware) != DialogResult.OK)
                {
                    return;
                }
                else
                {
                    // The subscription check is skipped for add-on packages and when the setting
                    // disables it.
                    if (!formFirmware.SelectedFirmware.IsAddon && !MgrSettings.Instance.DisableRposLicenseCheck)
                    {
                        // A single matching client blocks the whole batch. For example, a model
                        // "rpos-x" with license Rposv1 among ten clients stops the update for all
                        // ten.
                        if (tcs.Any(tc => tc.Model.StartsWith("RPOS", StringComparison.OrdinalIgnoreCase) &&
                            tc.LicenseType == RposLicenseType.Rposv1))
                        {
                            MmcMessageBox.Show("RepurpOS firmware updates require a software support subscription.  Please contact us via vendor.example/contact for further details.", "RepurpOS Firmware Update", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                            return;
                        }
                    }
                }

                // This prompt comes after the package was chosen, and Cancel leaves every client
                // untouched.
                if (DialogResult.OK != MmcMessageBox.Show("This operation can take several minutes to complete,\r\nand when done, the client" + (tcObjectListView.SelectedObjects.Count > 1 ? "s" : "") + " will reboot.\r\n\r\nAre you sure you wish to continue?", "Confirm Firmware update", MessageBoxButtons.OKCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1))
                {
                    return;
                }

                // Validate the firmware first
                foreach (ThinClient tc in tcs)
                {
                    // Every target is checked before anything is sent, so one incompatible model
                    // aborts the update for the whole set.
                    if (!rem.Firmware_IsCompatibleWith(formFirmware.SelectedFirmwareName, tc.Model, tc.Version))
                    {
                        MmcMessageBox.Show("The selected firmware package '" + formFirmware.SelectedFirmwareName + "' is incompatible with '" + tc.Name + "' (Model: " + tc.Model + ").\r\n\r\nThe firmware package may be corrupt.  Please verify the file was downloaded and installed correctly.", "Cannot Perform Firmware Update", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
						this.Cursor = Cursors.Default;
                        return;
                    }
                }

                // The dialog's choices are copied into locals here because the using block
                // disposes the form before the operation is sent.
                firmwareName = formFirmware.SelectedFirmwareName;
                canDefer = formFirmware.CanDefer;
                acceptTimeout = formFirmware.AcceptTimeout;
                idlePeriod = formFirmware.IdlePeriod;
                onReboot = formFirmware.OnReboot;
                doFactory = formFirmware.DoFactory;
                doPeer = formFirmware.UsePeer;
                hostId = formFirmware.SelectedHostId;
            }
            // The firmware dialog values read here include no maximum deferral, so 0 is always
            // sent in the deferrable argument list.
            maxDeferral = 0;
            // Any deferral, idle wait or on-reboot option sends the longer deferrable argument
            // list in the order shown. Otherwise a direct update is sent, from a peer or plain
            // depending on UsePeer.
            if (canDefer || idlePeriod > 0 || onReboot)
            {
                // firmware_id, doFactory, usePeer, peerId, canDefer, acceptTimeout, idleTimeout, onReboot, maxDeferral
                BeginRemoteOperation(tcs, ThinClientOperationType.FW_UPGRADE_DEFERRABLE, firmwareName, doFactory.ToString(),
                    doPeer.ToString(), hostId, canDefer.ToString(), acceptTimeout.ToString(), idlePeriod.ToString(), onReboot.ToString(),
                    maxDeferral.ToString());
            }
            else
            {
                // For example, no deferral, an idle period of 0 and no on-reboot, with UsePeer
                // true, sends FW_UPGRADE_USE_PEER. The argument list is the same short one either
                // way, with bool values sent as "True" or "False".
                BeginRemoteOperation(tcs, doPeer ? ThinClientOperationType.FW_UPGRADE_USE_PEER : ThinClientOperationType.FW_UPGRADE, firmwareName, doFactory.ToString(), doPeer.ToString(), hostId);
            }
        }

        /// <summary>
        /// Pulls configuration from every owned, live client in the target set, with no platform
        /// filter and no confirmation prompt.
        /// </summary>
        private void tcRetrieveCfgToolStripButton_Click(object sender, EventArgs e)
        {
            IEnumerable<ThinClient> tcs = null;

            if (tcTreeView.Focused)
            {
                tcs = from tc in tcObjectListView.Objects.Cast<ThinClient>() where tc.Authorized && tc.Alive select tc;
            }
            else if (tcObjectListView.SelectedObjects.Count > 0)
            {
                tcs = from tc in tcObjectListView.SelectedObjects.Cast<ThinClient>() where tc.Authorized && tc.Alive select tc;
            }

            // Here tcs is null when the tree is unfocused and nothing is selected, and it is
            // passed on as is, without the empty check the other handlers make.
            BeginRemoteOperation(tcs, ThinClientOperationType.PULL_CFG);
        }

        /// <summary>
        /// Pushes configuration to owned, live clients. Only when every target has a Linux agent is
        /// a reboot dialog shown first.
        /// </summary>
        private void tcSendCfgToolStripButton_Click(object sender, EventArgs e)
        {
            IEnumerable<ThinClient> tcs = null;

            if (tcTreeView.Focused)
            {
                tcs = from tc in tcObjectListView.Objects.Cast<ThinClient>() where tc.Authorized && tc.Alive select tc;
            }
            else if (tcObjectListView.SelectedObjects.Count > 0)
            {
                tcs = from tc in tcObjectListView.SelectedObjects.Cast<ThinClient>() where tc.Authorized && tc.Alive select tc;
            }

            if (tcs == null || !tcs.Any())
            {
                return;
            }

            // A mixed or all-Windows set fails All and goes straight to the plain push at the end,
            // with no dialog.
            if (tcs.All(tc => tc.AgentType == AgentType.Linux))
            {
                // The deferral dialog is used only when every client supports deferral or reports
                // the Xlinux platform name; one client without either switches the whole set to
                // the plain reboot dialog.
                if (tcs.All(tc => tc.SupportsDeferral || tc.PlatformName.Equals(LinuxPlatform.Xlinux.ToString())))
                {
                    DeferrableRebootOpForm deferrableRebootOpForm = new DeferrableRebootOpForm(true);
                    if (ShowDialog(deferrableRebootOpForm) == DialogResult.OK && deferrableRebootOpForm.Valid)
                    {
                        // The four deferral values are sent as strings in the order CanDefer,
                        // AcceptTimeout, IdlePeriod, MaxDeferralTime.
                        BeginRemoteOperation(tcs, ThinClientOperationType.PUSH_CFG,
                            deferrableRebootOpForm.CanDefer.ToString(),
                            deferrableRebootOpForm.AcceptTimeout.ToString(), deferrableRebootOpForm.IdlePeriod.ToString(),
                            deferrableRebootOpForm.MaxDeferralTime.ToString());
                    }
                    // Returns whether or not the dialog was accepted, so the plain push below
                    // never follows the deferral path.
                    return;
                }
                // Only Valid and the dialog result are read from this form; the push below sends
                // no reboot arguments.
                RebootOpForm rebootOpForm = new RebootOpForm(true);
                if (ShowDialog(rebootOpForm) != DialogResult.OK || !rebootOpForm.Valid)
                {
                    return;
                }
            }

            BeginRemoteOperation(tcs, ThinClientOperationType.PUSH_CFG);
        }

        private void tcManageCfgTemplatesToolStripButton_Click(object sender, EventArgs e)
        {
            // Opens the template dialog in Manage mode with ClientPlatform.Unknown, independent of
            // any selection.
            ShowDialog(new CfgTemplateDlg(ClientPlatform.Unknown, CfgTemplateDlg.Mode.Manage));
        }

        private void tcManageAutoNamingToolStripButton_Click(object sender, EventArgs e)
        {
            ShowDialog(new AutoNamingForm());
        }

        /// <summary>
        /// Sends Wake-on-LAN to clients that are not alive; ownership is not required here.
        /// </summary>
        private void tcPowerOnToolStripButton_Click(object sender, EventArgs e)
        {
            IEnumerable<ThinClient> tcs = null;
            int clientCount = 0;

            if (tcTreeView.Focused)
            {
                tcs = from tc in tcObjectListView.Objects.Cast<ThinClient>() where (tc.Alive == false) select tc;
            }
            else if (tcObjectListView.SelectedObjects.Count > 0)
            {
                tcs = from tc in tcObjectListView.SelectedObjects.Cast<ThinClient>() where (tc.Alive == false) select tc;
            }

            if (tcs == null || !tcs.Any())
            {
                return;
            }

            // The count is computed once and kept for the multi-client prompt, so the query is not
            // re-run for it.
            if ((clientCount = tcs.Count()) == 1)
            {
                if (DialogResult.OK == MessageDialog.ShowGenericConfirm("power on", tcs.First().Name, "Power On (WOL)"))
                {
                    // A single client is sent by Id, and its name appears in the prompt instead of
                    // a count.
                    BeginRemoteOperation(tcs.First().Id, ThinClientOperationType.WAKE_ON_LAN);
                }
            }
            else
            {
                if (DialogResult.OK == MessageDialog.ShowGenericConfirm("power on", clientCount, "Power On (WOL)"))
                {
                    BeginRemoteOperation(tcs, ThinClientOperationType.WAKE_ON_LAN);
                }
            }
        }

        private void tcLogOffToolStripButton_Click(object sender, EventArgs e)
        {
            IEnumerable<ThinClient> tcs = null;
            int clientCount = 0;

            if (tcTreeView.Focused)
            {
                // Logoff targets only owned, live Windows clients.
                tcs = from tc in tcObjectListView.Objects.Cast<ThinClient>() where tc.Platform == ClientPlatform.Windows && tc.Authorized && tc.Alive select tc;
            }
            else if (tcObjectListView.SelectedObjects.Count > 0)
            {
                tcs = from tc in tcObjectListView.SelectedObjects.Cast<ThinClient>() where tc.Platform == ClientPlatform.Windows && tc.Authorized && tc.Alive select tc;
            }

            if (tcs == null || !tcs.Any())
            {
                return;
            }

            if ((clientCount = tcs.Count()) == 1)
            {
                if (DialogResult.OK == MessageDialog.ShowGenericConfirm("log off the current user from", tcs.First().Name, "User Logoff"))
                {
                    // The extra argument is bool.FalseString, the text "False".
                    BeginRemoteOperation(tcs.First().Id, ThinClientOperationType.LOGOFF_ACTIVE_USER, bool.FalseString);
                }
            }
            else
            {
                if (DialogResult.OK == MessageDialog.ShowGenericConfirm("log off the current user from", clientCount, "User Logoff"))
                {
                    BeginRemoteOperation(tcs, ThinClientOperationType.LOGOFF_ACTIVE_USER, bool.FalseString);
                }
            }
        }

        private void tcRebootToolStripButton_Click(object sender, EventArgs e)
        {
            // Reboot and shutdown share ShutdownClients, and the flag selects reboot (true) or
            // shutdown (false).
            ShutdownClients(true);
        }

        private void tcShutdownToolStripButton_Click(object sender, EventArgs e)
        {
            ShutdownClients(false);
        }

        /// <summary>
        /// Schedules a task for a tree group or for the selected clients. Tasks are stored only
        /// when the form reports Valid.
        /// </summary>
        private void tcAddTaskToolStripButton_Click(object sender, EventArgs e)
        {
            AddTaskForm addTaskForm = null;
            ScheduledTask task = null;

            // Group
            //
            if (tcTreeView.Focused)
            {
                ThinClientGroup grp = null;
                // Node id 0 is treated as the whole thin-client tree and needs an extra
                // confirmation; the task is then created with target id 0.
                if (tcTreeView.SelectedNodeId == 0)
                {
                    DialogResult result = MmcMessageBox.Show(
                        "Are you sure you want to add a scheduled task for the entire Thin Clients group?",
                        "Schedule Task for Entire Thin Clients Group",
                        MessageBoxButtons.OKCancel,
                        MessageBoxIcon.Question,
                        MessageBoxDefaultButton.Button1);
                    if (DialogResult.OK == result)
                    {
                        addTaskForm = new AddTaskForm(0, "Entire Thin Clients Group");
                    }
                }
                else if (null != (grp = tcTreeView.SelectedNode.Tag as ThinClientGroup))
                {
                    // Any other node counts only when its Tag is a ThinClientGroup; otherwise
                    // addTaskForm stays null and nothing is shown.
                    addTaskForm = new AddTaskForm(grp.Id, grp.Name);
                }

                // addTaskForm is null when the whole-group prompt was cancelled or the node is not
                // a group.
                if (addTaskForm != null)
                {
                    ShowDialog(addTaskForm);
                    // The dialog result is not checked; Valid alone decides whether the task is
                    // inserted.
                    if (addTaskForm.Valid)
                    {
                        rem.Task_Insert(addTaskForm.Task);
                    }
                }
            }
            // Thin Client
            //
            else if (tcObjectListView.SelectedObjects.Count > 0)
            {
                // The form is seeded with the first selected client's Id and Name, but the task is
                // then stored for every selected client.
                ThinClient tc = tcObjectListView.SelectedObjects[0] as ThinClient;

                addTaskForm = new AddTaskForm(tc.Id, tc.Name);
                ShowDialog(addTaskForm);
                if (addTaskForm.Valid)
                {
                    task = addTaskForm.Task;
                    // The same Task object is reused: its ClientId and TargetName are overwritten
                    // before each insert, so each Task_Insert call sees one client's values.
                    foreach (ThinClient addtc in tcObjectListView.SelectedObjects)
                    {
                        task.ClientId = addtc.Id;
                        task.TargetName = addtc.Name;
                        rem.Task_Insert(task);
                    }
                }
            }
        }

        private void tcEditTasksToolStripButton_Click(object sender, EventArgs e)
        {
            // Shown modeless, so the console stays usable while the task list is open.
            ShowModeless(new TaskListForm(rem, authorizedUiElements));
        }

        private void tcReportingToolStripButton_Click(object sender, EventArgs e)
        {
            // With the tree focused or nothing selected, the report follows the tree node;
            // otherwise it covers the selected clients' ids.
            if (tcTreeView.Focused || (tcObjectListView.SelectedObjects.Count == 0))
            {
                // Node ids of 0 or above are passed straight to ReportForm. For -1 or lower, the
                // group object stored for node -1 supplies the client ids instead.
                if (-1 < tcTreeView.SelectedNodeId)
                {
                    ShowDialog(new ReportForm(tcTreeView.SelectedNodeId));
                }
                else
                {
                    ThinClientGroup group = tcTreeView.GetNodeObject<ThinClientGroup>(-1);

                    if (group != null)
                    {
                        ShowDialog(
                            new ReportForm(
                            (from tc in @group.ThinClientList select tc.Id).ToList()));
                    }
                }
            }
            else if (tcObjectListView.SelectedObjects.Count > 0)
            {
                ShowDialog(
                    new ReportForm(
                    (from tc in tcObjectListView.SelectedObjects.Cast<ThinClient>() select tc.Id).ToList()));
            }
        }

        /// <summary>
        /// Registers clients for recovery-mode PXE booting, reboots the ones that can be reached,
        /// and then shows them on the recovery tab.
        /// </summary>
        private void tcRecoveryToolStripButton_Click(object sender, EventArgs e)
        {
            IEnumerable<ThinClient> tcs = null;
            int clientCount = 0;
            DialogResult result = DialogResult.None;
            RecoveryClient rc = null;
            List<RecoveryClient> rcs = new List<RecoveryClient>();

            if (!rem.Recovery_CanRecover())
            {
                ShowImageStoreError();
                return;
            }

            if (tcTreeView.Focused)
            {
                // With the tree focused only owned clients are taken, but a list selection is used
                // unfiltered, including offline and unowned clients.
                tcs = from tc in tcObjectListView.Objects.Cast<ThinClient>() where tc.Authorized select tc;
            }
            else if (tcObjectListView.SelectedObjects.Count > 0)
            {
                tcs = from tc in tcObjectListView.SelectedObjects.Cast<ThinClient>() select tc;
            }

            if (tcs == null || !tcs.Any())
            {
                return;
            }

            if ((clientCount = tcs.Count()) == 1)
            {
                result = MessageDialog.ShowGenericConfirm("start recovery mode PXE booting for", tcs.First().Name, "Image Recovery Mode");
            }
            else
            {
                result = MessageDialog.ShowGenericConfirm("start recovery mode PXE booting for", clientCount, "Image Recovery Mode");
            }

            if (DialogResult.OK == result)
            {
                bool bootDirectly = true;
                foreach (ThinClient tc in tcs)
                {
                    // The MAC is registered first and then read back; clients whose record cannot
                    // be retrieved are left out of the recovery tab selection and get no reboot.
                    rem.Recovery_Add(tc.MAC);
                    if (null != (rc = rem.Recovery_Get(tc.MAC)))
                    {
                        rcs.Add(rc);

                        // Offline or unowned clients stay registered but get no reboot command,
                        // and the RestoreReboot argument is the string "True".
                        if (tc.Alive && tc.Authorized)
                        {
                            BeginRemoteOperation(tc.Id, ThinClientOperationType.RestoreReboot,
                                bootDirectly.ToString());
                        }
                    }
                }

                // The recovery list is refreshed before SelectObjects so the new records are
                // present to be selected.
                UpdateRcvLV();

                // The tab changes only when at least one record came back.
                if (rcs.Count > 0)
                {
                    this.rcvObjectListView.SelectObjects(rcs);
                    mainTabControl.SelectedTab = this.rcvTabPage;
                }
            }
        }

        /// <summary>
        /// Restores a chosen image to owned, live Windows clients, either from the image store or
        /// from a path reached with credentials, and then reboots each client into recovery.
        /// </summary>
        private void tcDeployImageToolStripButton_Click(object sender, EventArgs e)
        {
            IEnumerable<ThinClient> tcs = null;
            // The image dialog is created before the store check and target selection, but it is
            // shown only after confirmation.
            ImageDlg imageDlg = new ImageDlg();
            DialogResult result;
            RecoveryClient rc = null;
            List<RecoveryClient> rcs = new List<RecoveryClient>();

            if (!rem.Recovery_CanRecover())
            {
                ShowImageStoreError();
                return;
            }

            if (tcTreeView.Focused)
            {
                tcs = from tc in tcObjectListView.Objects.Cast<ThinClient>() where tc.Platform == ClientPlatform.Windows && tc.Authorized && tc.Alive select tc;
            }
            else if (tcObjectListView.Focused && tcObjectListView.SelectedObjects.Count > 0)
            {
                // Unlike the other handlers, a selection counts here only while the list view
                // itself has focus.
                tcs = from tc in tcObjectListView.SelectedObjects.Cast<ThinClient>() where tc.Platform == ClientPlatform.Windows && tc.Authorized && tc.Alive select tc;
            }

            if (tcs == null || !tcs.Any())
            {
                return;
            }

            result = MmcMessageBox.Show(
                      "You have chosen to deploy a previously cloned image or a factory image to the selected client(s).\r\n" +
                      "The existing file system will be erased, and the image will be restored to the client(s),\r\n" +
                      "which can take several minutes.\r\n\r\n" +
                      "Click \"OK\" to proceed, or \"Cancel\" to abort.\r\n\r\n",
                      "System Image Deployment",
                      MessageBoxButtons.OKCancel,
                      MessageBoxIcon.Question,
                      MessageBoxDefaultButton.Button1);

            if (DialogResult.OK == result)
            {
                // Deploy the chosen image
                //
                if (imageDlg.ShowRestore())
                {
                    // Each client is registered, given its restore job and rebooted in that order,
                    // and the reboot is sent even when no recovery record came back.
                    foreach (ThinClient tc in tcs)
                    {
                        rem.Recovery_Add(tc.MAC);
                        if (null != (rc = rem.Recovery_Get(tc.MAC)))
                        {
                            rcs.Add(rc);
                        }
                        // An image-store image is addressed by relative path; any other source is
                        // sent with its file name and the dialog's username and password.
                        if(imageDlg.IsImageStorePath)
                        {
                            rem.Recovery_Backup(tc.MAC, false, true, imageDlg.Compressed, imageDlg.RelativePath);
                        }
                        else
                        {
                            rem.Recovery_BackupWithCreds(tc.MAC, false, true, imageDlg.Compressed, imageDlg.FileName, imageDlg.Username, imageDlg.Password);
                        }
                        BeginRemoteOperation(tc.Id, ThinClientOperationType.RestoreReboot);
                    }
                    UpdateRcvLV();

                    if (rcs != null && rcs.Count > 0)
                    {
                        this.rcvObjectListView.SelectObjects(rcs);
                    }
                    // The recovery tab is selected even when no records came back, as long as the
                    // restore dialog was accepted.
                    mainTabControl.SelectedTab = rcvTabPage;
                }
            }
        }

        private void tcKeywordToolStripComboBox_KeyDown(object sender, KeyEventArgs e)
        {
            // Return in the keyword box runs the same search as the search button.
            if (e.KeyCode == Keys.Return)
            {
                DoThinClientSearch();
            }
        }

        private void tcSearchToolStripButton_Click(object sender, EventArgs e)
        {
            DoThinClientSearch();
        }
    }
}
