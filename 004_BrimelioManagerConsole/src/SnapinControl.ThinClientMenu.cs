/*
 * Handles the thin-client list's menu commands in the snap-in control, turning a selection into
 * remote work for each client. Most handlers read the selection from tcObjectListView, with
 * olvTcClicked as a second source. They stop on the ownership (Authorized) and EWF checks, confirm
 * with a dialog, and then call rem directly or queue work through BeginRemoteOperation. Many
 * handlers branch the same way: a non-null SelectedObject takes a single-client path, and anything
 * else takes a multi-selection path that acts only on Authorized and Alive clients. Several
 * handlers end by calling DoSelectiveRefresh, RequestTcPopulate or UpdateRcvLV.
 */
using Microsoft.ManagementConsole;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Drawing.Text;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Timers;
using System.Windows.Forms;
using Brimelio.Controls;
using Brimelio.Manager.Client;
using Brimelio.Manager.Common;
using Brimelio.Manager.Console.ClientConfiguration;
using Brimelio.Manager.Console.Recovery;
using Brimelio.Manager.Console.Sysprep;
using Brimelio.Manager.Console.WinClientUpdate;
using Brimelio.Manager.Toolkit;
using Brimelio.Manager.Toolkit.ProcessExtensions;
using static System.String;

namespace Brimelio.Manager.Console
{
    public partial class SnapinControl : UserControl, IFormViewControl
    {
        private void tcRefreshToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The Refresh command passes true, while the Reregister handler below passes false to
            // the same routine.
            DoSelectiveRefresh(true);
        }

        private void tcReregisterToolStripMenuItem_Click(object sender, EventArgs e)
        {
            DoSelectiveRefresh(false);
        }

        private void tcPropertiesToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                // Every selected client is fetched again by Id through rem, so the dialog is built
                // from the data rem returns and not from the cached list row.
                if (tcObjectListView.SelectedObjects.Count > 0)
                {
                    foreach (Common.ThinClient selectedTc in tcObjectListView.SelectedObjects)
                    {
                        var tc = rem.ThinClient_Get(selectedTc.Id);
                        // A client that rem no longer returns is skipped, and the loop goes on to
                        // the next selection.
                        if (tc is object)
                        {
                            // Opens one modal InfoForm per selected client in turn, disposing each
                            // when done. An entry is written back only when the user clicks OK and
                            // the form reports Changed.
                            using (var frm = new InfoForm(tc))
                            {
                                if (ShowDialog(frm) == DialogResult.OK)
                                {
                                    if (frm.Changed)
                                        rem.ThinClient_UpdateEntry(frm.ThinClient);
                                }
                            }
                        }
                    }  // tc  
                }
            }
            finally
            {
                // Runs on every exit, including when rem throws, so the cursor is always reset to
                // the default.
                Cursor = Cursors.Default;
            }

        }

        private void tcTakeOwnershipToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Stays null unless the modifier-key path below shows the password dialog. Later code
            // uses that null to choose the call without a password.
            ConfigPasswordDlg dlg = null;

            // are the control and shift keys held down?
            if (ModifierKeys == (Keys.Control | Keys.Shift))
            {
                // Shown only when the modifiers equal exactly Control plus Shift, because the test
                // is equality and not a flag check. Cancelling this dialog ends the handler before
                // any client is touched.
                dlg = new ConfigPasswordDlg("Ownership Password", "Enter the password to take ownership:");
                if (ShowDialog(dlg) != DialogResult.OK)
                    return;
            }
            // Only Alive clients are considered, and each one must pass its own EWF commit check,
            // so one selection can produce a mix of sent and skipped operations.
            foreach (var clt in tcObjectListView.SelectedObjects.Cast<Common.ThinClient>().Where(tc => tc.Alive))
            {
                if (CheckEWFCommit(clt) == DialogResult.OK)
                {
                    // The password and "True" are sent only when the dialog was shown and a
                    // non-empty password was entered. Otherwise the plain TAKE_OWNERSHIP operation
                    // goes out.
                    if (dlg is object && dlg.Password.IsEmpty() == false)
                    {
                        BeginRemoteOperation(clt.Id, ThinClientOperationType.TAKE_OWNERSHIP, dlg.Password, bool.TrueString);
                    }
                    else
                    {
                        BeginRemoteOperation(clt.Id, ThinClientOperationType.TAKE_OWNERSHIP);
                    }
                }
            }

            // Runs even when no operation was sent, for example when no selected client was Alive.
            DoSelectiveRefresh(true);
        }

        private void tcEditTaskToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The form starts from the full task list and is then narrowed by one FilterClient
            // call per selected client Id.
            var frm = new TaskListForm(rem, authorizedUiElements);

            foreach (Common.ThinClient clt in tcObjectListView.SelectedObjects)
                frm.FilterClient(clt.Id);

            ShowDialog(frm);
        }

        private void tcCloneImageToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Remains null except on the Windows major version 6 or later path. The code after the
            // backup uses this to tell whether wizard settings exist.
            WinCloningWizard wiz = null;
            var frm = new ImageDlg();
            bool isValidDriveLabel = false;
            // If the recovery service reports it cannot recover, the image store error is shown
            // and none of the cloning steps run.
            if (rem.Recovery_CanRecover())
            {
                // Cloning uses olvTcClicked, not the list selection, and proceeds only for the
                // Windows and Windows10 agent types.
                if (olvTcClicked is object && olvTcClicked.AgentType == AgentType.Windows | olvTcClicked.AgentType == AgentType.Windows10)
                {
                    if (CheckEWFState(olvTcClicked, false) == DialogResult.Abort)
                        return;
                    DialogResult ret;
                    // Picks one of three ways to confirm: a message box for XPe, the cloning
                    // wizard for major version 6 or later, and a factory-reset message box for
                    // anything else.
                    if (olvTcClicked.WindowsVersion.IsXPe)
                    {
                        ret = MmcMessageBox.Show(@"The image cloning process involves resealing the selected Windows Windows client by resetting
its security ID (SID) and other identity related information. Once the reseal process has
completed, the client will reboot into recovery mode and backup the image to a specified
file name.

Please finalize the configuration of the template system before proceeding.

NOTE: The backup process may take 5-10 minutes to complete. Also, after deploying the image,
the target clients will require a few extra minutes when initially booting to generate new
identity information.

Click ""OK"" to proceed, or ""Cancel"" to abort.

", "System Image Cloning", MessageBoxButtons.OKCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);
                    }
                    else if (olvTcClicked.WindowsVersion.Major >= 6)
                    {
                        // The wizard's processor architecture follows IsWow64: true gives Amd64
                        // and false gives X86.
                        wiz = new WinCloningWizard(olvTcClicked.WindowsVersion.Version, olvTcClicked.WindowsVersion.IsWow64 ? ProcessorArchitecture.Amd64 : ProcessorArchitecture.X86);
                        ret = ShowDialog(wiz);
                    }
                    else
                    {
                        ret = MmcMessageBox.Show(@"The image cloning process involves resetting the selected client to factory default and
rebooting into recovery mode to backup the image to a specified file name.

NOTE: This process may take 5-10 minutes or possibly more to complete.

Click ""OK"" to proceed, or ""Cancel"" to abort.

", "System Image Cloning", MessageBoxButtons.OKCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);
                    }

                    if (ret == DialogResult.OK)
                    {
                        // Assigns and tests in one step. The backup dialog's result is kept in
                        // isValidDriveLabel, and a false result ends the handler before any
                        // recovery entry is added.
                        if (isValidDriveLabel = frm.ShowBackup(true))
                        {
                            // The client's MAC is registered for recovery first. The backup then
                            // uses either the image-store relative path or the entered file name
                            // with username and password, depending on the dialog's choice.
                            rem.Recovery_Add(olvTcClicked.MAC);
                            if (frm.IsImageStorePath)
                                rem.Recovery_Backup(olvTcClicked.MAC, false, false, true, frm.RelativePath);
                            else
                                rem.Recovery_BackupWithCreds(olvTcClicked.MAC, false, false, true, frm.FileName, frm.Username, frm.Password);
                        }
                        else
                        {
                            // truncates the function if the frm doesnt return a valid drive label
                            return;
                        }

                        // The reseal operation starts only after the backup has been queued. XPe
                        // gets SYSPREP with "True" and "0".
                        if (olvTcClicked.WindowsVersion.IsXPe)
                        {
                            BeginRemoteOperation(olvTcClicked.Id, ThinClientOperationType.SYSPREP, bool.TrueString, 0.ToString());
                        }
                        else if (wiz is object)
                        {
                            // A wizard client that is neither WES7-or-later nor Win10-or-later
                            // gets no reseal operation, although its backup has already been
                            // queued.
                            if (olvTcClicked.WindowsVersion.IsWes7OrLater || olvTcClicked.WindowsVersion.IsWin10OrLater)
                            {
                                BeginRemoteOperation(olvTcClicked.Id, ThinClientOperationType.SysPrep_Settings, wiz.Settings.ToString(), wiz.Username, wiz.Password, bool.TrueString);
                            }
                        }

                        if (isValidDriveLabel)
                        {
                            // Switches the view to the recovery tab so the queued backup can be
                            // followed there.
                            mainTabControl.SelectedTab = rcvTabPage;
                        }
                    }
                }
            }
            else
                ShowImageStoreError();
        }

        private void tcDisableRecoveryToolStripMenuItem_Click(object sender, EventArgs e)
        {
            IEnumerable<Common.ThinClient> selections = null;
            int iCount = 0;
            DialogResult ret = DialogResult.None;

            if (tcObjectListView.SelectedObjects.Count > 0)
            {
                // The Where result is deferred, so Any, Count, First and the foreach below each
                // run the Authorized filter again over the live selection.
                selections = tcObjectListView.SelectedObjects.Cast<Common.ThinClient>().Where(tc => tc.Authorized);
            }

            // Covers both an empty selection and a selection with no Authorized clients. In either
            // case nothing is shown.
            if (selections is null || !selections.Any())
            {
                return;
            }

            // Picks the confirmation wording: one client is named, while two or more are reported
            // by count.
            if ((iCount = selections.Count()) == 1)
            {
                ret = MessageDialog.ShowGenericConfirm("disable PXE recovery boot for the MAC address of", selections.First().Name, "Image Recovery Mode");
            }
            else
            {
                ret = MessageDialog.ShowGenericConfirm("disable PXE recovery boot for the MAC addresses of", iCount, "Image Recovery Mode");
            }

            if (ret == DialogResult.OK)
            {
                foreach (var tc in selections)
                {
                    // Turns PXE recovery boot off per MAC. The recovery list view is refreshed
                    // only after the whole loop finishes.
                    rem.Recovery_EnablePXE(tc.MAC, false);
                }         
                UpdateRcvLV();
            }
        }

        private void tcEnablePxeRelayToolStripMenuItem_Click(object sender, EventArgs e)
        {
            bool bEnable = true;
            if (tcObjectListView.SelectedObjects.Count > 0)
            {
                // A single selection is checked for ownership with a message. In the
                // multi-selection path, unowned clients are silently filtered out instead.
                if (tcObjectListView.SelectedObject is object)
                {
                    var tc = tcObjectListView.SelectedObject as Common.ThinClient;
                    if (!tc.Authorized)
                    {
                        _ = MmcMessageBox.Show("You currently do not have ownership of this thin client and therefore cannot change PXE relaying.", "Enable PXE Relay", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                        return;
                    }

                    if (CheckEWFState(tc) == DialogResult.Abort)
                        return;
                    // The single-client action toggles that client's current PXE relay state.
                    bEnable = !tc.PXERelayEnabled;
                    if (DialogResult.OK == MmcMessageBox.Show("Are you sure you want to " + (bEnable ? "enable" : "disable") + " relaying of PXE request packets by '" + tc.Name + "'?\r\n\r\nNOTE: The client will be rebooted for the change to take effect.", (bEnable ? "Enable" : "Disable") + " PXE Boot Packet Relaying", MessageBoxButtons.OKCancel, MessageBoxIcon.Exclamation))
                        BeginRemoteOperation(tc.Id, ThinClientOperationType.ENABLE_PXE_RELAY, bEnable.ToString());
                }
                else if (olvTcClicked is object)
                {
                    if (CheckEWFState(tcObjectListView.SelectedObjects.Cast<Common.ThinClient>()) == DialogResult.Abort)
                        return;
                    // For a multi-selection the target state is the inverse of olvTcClicked's
                    // state, and only Windows, Authorized and Alive clients not yet in that state
                    // are kept. For example, if olvTcClicked has relay enabled, bEnable becomes
                    // false, and only selected clients with relay enabled are disabled.
                    bEnable = !olvTcClicked.PXERelayEnabled;
                    var objects = tcObjectListView.SelectedObjects.Cast<Common.ThinClient>().Where(tc => tc.Platform == ClientPlatform.Windows && tc.Authorized && tc.Alive && (bEnable ? tc.PXERelayEnabled == false : tc.PXERelayEnabled));

                    // The count in the prompt comes from the filtered set, so it matches the
                    // number of clients that get the operation.
                    if (DialogResult.OK == MmcMessageBox.Show("Are you sure you want to " + (bEnable ? "enable" : "disable") + $" relaying of PXE request packets by these {objects.Count()} clients?" + "\r\n\r\n" + "NOTE: The clients will be rebooted for the change to take effect.", (bEnable ? "Enable" : "Disable") + " PXE Boot Packet Relaying", MessageBoxButtons.OKCancel, MessageBoxIcon.Exclamation))
                    {
                        // The wait cursor covers only the dispatch of the batch and is set back
                        // right after it.
                        Cursor.Current = Cursors.WaitCursor;
                        BeginRemoteOperation(objects, ThinClientOperationType.ENABLE_PXE_RELAY, bEnable.ToString());
                        Cursor.Current = Cursors.Default;
                    }
                }
            }
        }

        private void tcRenameToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (tcObjectListView.SelectedObjects.Count > 0)
            {
                if (tcObjectListView.SelectedObject is object)
                {
                    var tc = tcObjectListView.SelectedObject as Common.ThinClient;

                    if (!tc.Authorized)
                    {
                        _ = MmcMessageBox.Show("You currently do not have ownership of this thin client and therefore cannot rename it.", "Rename Client", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                        return;
                    }

                    // Windows clients go through WinComputerNameForm, which sends no operation
                    // from this handler. Linux clients, and Other-platform clients with a Linux
                    // agent, go through a hostname dialog here.
                    if (tc.Platform == ClientPlatform.Windows)
                    {
                        if (CheckEWFState(tc) == DialogResult.Abort)
                            return;
                        if (ShowDialog(new WinComputerNameForm(tc)) == DialogResult.OK)
                        {
                            // Runs only after the Windows dialog returns OK. The Linux path below
                            // does not refresh the lists.
                            ExpandJobsList();
                            RequestTcPopulate(false);
                        }
                    }
                    else if (tc.Platform == ClientPlatform.Linux || tc.Platform == ClientPlatform.Other && tc.AgentType == AgentType.Linux)
                    {
                        // Linux
                        using (var dlg = new LinuxHostnameForm(tc.Name))
                        {
                            if (ShowDialog(dlg) == DialogResult.OK)
                            {
                                // A name that differs only in letter case counts as unchanged, so
                                // no SET_COMPUTER_NAME operation is sent.
                                if (!tc.Name.EqualsIgnoreCase(dlg.Hostname))
                                    BeginRemoteOperation(tc.Id, ThinClientOperationType.SET_COMPUTER_NAME, dlg.Hostname, bool.FalseString);
                            }
                        }
                    }
                }
                else
                {
                    // same as above for each TC
                    if (CheckEWFState(tcObjectListView.SelectedObjects.Cast<Common.ThinClient>()) == DialogResult.Abort)
                        return;
                    // Opens one dialog per Authorized and Alive client, one after another.
                    // Cancelling any dialog stops the loop, and clients already handled keep their
                    // changes.
                    foreach (var tc in tcObjectListView.SelectedObjects.Cast<Common.ThinClient>().Where(tc => tc.Authorized && tc.Alive))
                    {
                        if (tc.Platform == ClientPlatform.Windows)
                        {
                            if (ShowDialog(new WinComputerNameForm(tc)) == DialogResult.Cancel)
                                break;
                        }
                        else if (tc.Platform == ClientPlatform.Linux || tc.Platform == ClientPlatform.Other && tc.AgentType == AgentType.Linux)
                        {
                            // Linux
                            using (var dlg = new LinuxHostnameForm(tc.Name))
                            {
                                if (ShowDialog(dlg) == DialogResult.OK)
                                {
                                    if (!tc.Name.EqualsIgnoreCase(dlg.Hostname))
                                        BeginRemoteOperation(tc.Id, ThinClientOperationType.SET_COMPUTER_NAME, dlg.Hostname, bool.FalseString);
                                }
                                else
                                    break;
                            }
                        }
                    }
                    // Runs after the loop however it ended, including when it was stopped by a
                    // cancel.
                    ExpandJobsList();
                    RequestTcPopulate(false);
                }
            }
        }

        private void tcWinSetAdminPassToolStripMenuItem_Click(object sender, EventArgs e)
        {
            AdminPasswordForm frm = null;
            DialogResult return_value = DialogResult.None;
            bool applyToAll = false;

            if (tcObjectListView.SelectedObjects.Count > 0)
            {
                if (tcObjectListView.SelectedObject is object)
                {
                    var tc = tcObjectListView.SelectedObject as Common.ThinClient;

                    if (!tc.Authorized)
                    {
                        _ = MmcMessageBox.Show("You currently do not have ownership of this thin client and therefore cannot set the local administrator password.", "Set Client Local Administrator Password", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                        return;
                    }

                    if (CheckEWFState(tc) == DialogResult.Abort)
                        return;

                    // Passing false keeps the dialog in single-client mode. The multi-selection
                    // path passes true.
                    frm = new AdminPasswordForm(tc.Name, false);
                    if (ShowDialog(frm) == DialogResult.OK)
                        BeginRemoteOperation(tc.Id, ThinClientOperationType.SET_ADMIN_PASSWORD, frm.Password);
                }
                else
                {
                    if (CheckEWFState(tcObjectListView.SelectedObjects.Cast<Common.ThinClient>()) == DialogResult.Abort)
                        return;
                    foreach (var tc in tcObjectListView.SelectedObjects.Cast<Common.ThinClient>().Where(tc => tc.Authorized && tc.Alive))
                    {
                        // A new dialog opens for each client until the user ticks ApplyToAll.
                        // After that, the last password and the last dialog result apply to every
                        // remaining client. For example, with three clients, choosing OK with
                        // ApplyToAll on the first sends that password to all three after one
                        // prompt. Choosing Cancel with ApplyToAll skips them all.
                        if (frm is null || !applyToAll)
                        {
                            frm = new AdminPasswordForm(tc.Name, true);
                            return_value = ShowDialog(frm);
                            applyToAll = frm.ApplyToAll;
                        }
                        if (return_value == DialogResult.OK)
                        {
                            BeginRemoteOperation(tc.Id, ThinClientOperationType.SET_ADMIN_PASSWORD, frm.Password);
                        }
                    }
                }
            }
        }

        private void tcWinAutologonToolStripMenuItem_Click(object sender, EventArgs e)
        {
            AutoLogonForm frm = null;
            DialogResult ret = DialogResult.None;
            bool applyToAll = false;
            bool autoLogonEnabled = false, forceAutoLogon = false;
            string strDomain = Empty, strUsername = Empty, strPassword = Empty;

            if (tcObjectListView.SelectedObjects.Count > 0)
            {
                if (tcObjectListView.SelectedObject is object)
                {
                    var tc = tcObjectListView.SelectedObject as Common.ThinClient;

                    if (!tc.Authorized)
                    {
                        _ = MmcMessageBox.Show("You currently do not have ownership of this thin client and therefore cannot set the AutoLogon properties.", "Set AutoLogon Properties", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                        return;
                    }

                    if (CheckEWFState(tc) == DialogResult.Abort)
                        return;

                    // The client's current AutoLogon settings are read through ref parameters so
                    // the dialog opens with those values filled in.
                    rem.Win_GetAutoLogonInfo(tc.Id, ref autoLogonEnabled, ref forceAutoLogon, ref strDomain, ref strUsername, ref strPassword);
                    frm = new AutoLogonForm(tc.Name, autoLogonEnabled, forceAutoLogon, strDomain, strUsername, strPassword);
                    if (ShowDialog(frm) == DialogResult.OK)
                        BeginRemoteOperation(tc.Id, ThinClientOperationType.SET_AUTO_LOGON_INFO, frm.EnableAutoLogon.ToString(), frm.ForceAutoLogon.ToString(), frm.Domain, frm.Username, frm.Password);
                }
                else
                {
                    if (CheckEWFState(tcObjectListView.SelectedObjects.Cast<Common.ThinClient>()) == DialogResult.Abort)
                        return;
                    foreach (var tc in tcObjectListView.SelectedObjects.Cast<Common.ThinClient>().Where(tc => tc.Authorized && tc.Alive))
                    {
                        if (frm is null || !applyToAll)
                        {
                            // The same ref variables are reused on each pass, so each new dialog
                            // starts from the current client's settings as read here.
                            rem.Win_GetAutoLogonInfo(tc.Id, ref autoLogonEnabled, ref forceAutoLogon, ref strDomain, ref strUsername, ref strPassword);

                            // An empty stored domain defaults to the client's own name.
                            frm = new AutoLogonForm(tc.Name, autoLogonEnabled, forceAutoLogon, !strDomain.IsEmpty() ? strDomain : tc.Name, strUsername, strPassword);
                            frm.Multiple = true;
                            ret = ShowDialog(frm);
                            applyToAll = frm.ApplyToAll;
                        }
                        if (ret == DialogResult.OK)
                        {
                            // Once ApplyToAll is set, each client is sent its own name as the
                            // domain, while enable, force, username and password come from the one
                            // dialog.
                            BeginRemoteOperation(tc.Id, ThinClientOperationType.SET_AUTO_LOGON_INFO, frm.EnableAutoLogon.ToString(), frm.ForceAutoLogon.ToString(), applyToAll ? tc.Name : frm.Domain, frm.Username, frm.Password);
                        }
                    }
                }
            }
        }

        private void tcWinVncPromptToolStripMenuItem_Click(object sender, EventArgs e)
        {
            bool bEnable = true;
            if (tcObjectListView.SelectedObjects.Count > 0)
            {
                if (tcObjectListView.SelectedObject is object)
                {
                    var tc = tcObjectListView.SelectedObject as Common.ThinClient;
                    if (!tc.Authorized)
                    {
                        _ = MmcMessageBox.Show("You currently do not have ownership of this thin client and therefore cannot change the VNC user prompting.", "Set VNC User Prompting", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                        return;
                    }

                    if (CheckEWFState(tc) == DialogResult.Abort)
                        return;
                    // Toggles the single client's current VNC prompt setting, matching the PXE
                    // relay handler.
                    bEnable = !tc.VNCPromptEnabled;
                    if (DialogResult.OK == MessageDialog.ShowGenericConfirm((bEnable ? "enable" : "disable") + " prompting the local user when VNC connects to", tc.Name, (bEnable ? "Enabling" : "Disabling") + " VNC User Prompting"))
                        BeginRemoteOperation(tc.Id, ThinClientOperationType.UserApprove, bEnable.ToString());
                }
                else if (olvTcClicked is object)
                {
                    if (CheckEWFState(tcObjectListView.SelectedObjects.Cast<Common.ThinClient>()) == DialogResult.Abort)
                        return;
                    // The target state is the inverse of olvTcClicked's VNC prompt setting. Only
                    // Windows, Authorized and Alive clients whose setting differs from that target
                    // are kept, and the confirmation shows their count.
                    bEnable = !olvTcClicked.VNCPromptEnabled;
                    var objects = tcObjectListView.SelectedObjects.Cast<Common.ThinClient>().Where(tc => tc.Platform == ClientPlatform.Windows && tc.Authorized && tc.Alive && (bEnable ? tc.VNCPromptEnabled == false : tc.VNCPromptEnabled));

                    if (DialogResult.OK == MessageDialog.ShowGenericConfirm((bEnable ? "enable" : "disable") + " prompting the local user when VNC connects to", objects.Count(), (bEnable ? "Enabling" : "Disabling") + " VNC User Prompting"))
                    {
                        Cursor.Current = Cursors.WaitCursor;
                        BeginRemoteOperation(objects, ThinClientOperationType.UserApprove, bEnable.ToString());
                        Cursor.Current = Cursors.Default;
                    }
                }
            }
        }

        private void tcWinUpdateManageToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Opens the update list in Manage mode, and the dialog's result is not used.
            _ = ShowDialog(new UpdateListForm(UpdateListForm.Mode.Manage));
        }

        private void tcWinUpdateInstallToolStripMenuItem_Click(object sender, EventArgs e)
        {
            DialogResult ret = DialogResult.None;
            var frm = new UpdateListForm(UpdateListForm.Mode.Select);

            if (tcObjectListView.SelectedObjects.Count > 0)
            {
                // The update is chosen before any ownership check. An unowned single client is
                // rejected only after the user has picked an update.
                if (ShowDialog(frm) == DialogResult.OK)
                {
                    if (tcObjectListView.SelectedObject is object)
                    {
                        var tc = tcObjectListView.SelectedObject as Common.ThinClient;
                        if (!tc.Authorized)
                        {
                            _ = MmcMessageBox.Show("You currently do not have ownership of this thin client and therefore cannot perform a remote update on it.", "Windows Client Update Execution", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                            return;
                        }
                        ret = MmcMessageBox.Show("Are you sure you want to run the update '" + frm.SelectedUpdate.Name + "' on '" + tc.Name + "'?", "Confirm Update Execution", MessageBoxButtons.OKCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);
                        if (ret == DialogResult.OK)
                        {
                            BeginRemoteOperation(tc.Id, ThinClientOperationType.Hotfix, frm.SelectedUpdate.Name);
                            RequestTcPopulate(false);
                        }
                    }
                    else if (MmcMessageBox.Show(string.Format("Are you sure you want to run the update '{0}' on these {1} clients?", frm.SelectedUpdate.Name, tcObjectListView.SelectedObjects.Count), "Confirm Update Execution", MessageBoxButtons.OKCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1) == DialogResult.OK)
                    {
                        var objects = tcObjectListView.SelectedObjects.Cast<Common.ThinClient>().Where(tc => tc.Authorized && tc.Alive);
                        BeginRemoteOperation(objects, ThinClientOperationType.Hotfix, frm.SelectedUpdate.Name);
                        RequestTcPopulate(false);
                    }
                }
            }
        }

        private void tcWinRdpConnectToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Common.ThinClient tc = null;
            // Works on olvTcClicked, not the list selection, and fetches it again through rem.
            // Nothing happens for a null fetch or a non-Windows client.
            if (olvTcClicked is object)
            {
                var return_value = rem.ThinClient_Get(olvTcClicked.Id);
                tc = return_value;
                if (return_value is object)
                {
                    if (tc.Platform == ClientPlatform.Windows)
                    {
                        // A client that does not use the relay is reached at its last known IP. A
                        // relayed client needs an endpoint from rem, and an empty endpoint
                        // produces an error box instead of launching the Remote Desktop client.
                        if (tc.UsingWsRelay == false)
                        {
                            _ = ProcessHelper.CreateProcess("mstsc.exe", "/v:" + tc.LastIP, hide_window: false);
                        }
                        else
                        {
                            string endpoint = rem.ThinClient_GetRdpEndPoint(tc.Id);
                            if (!endpoint.IsEmpty())
                                _ = ProcessHelper.CreateProcess("mstsc.exe", "/v:" + endpoint, hide_window: false);
                            else
                                _ = MmcMessageBox.Show("Failed to retrieve RDP endpoint information.", "RDP Endpoint Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        }
                    }
                }
            }
        }
    }
}
