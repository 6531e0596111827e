using COMM = Brimelio.Manager.Common;
using CONT = Brimelio.Controls;
using MGRCM = Brimelio.Manager.Client;
using MGRCON = Brimelio.Manager.Console;
using MGRCONFG = Brimelio.Manager.Console.ClientConfiguration;
using MGRLIB = Brimelio.Manager.Toolkit;
using Brimelio.Manager.Toolkit;
using Brimelio.Controls;
using smt = Microsoft.ManagementConsole.Advanced;
using p = Brimelio.Manager.Toolkit.ProcessExtensions.ProcessHelper;
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.IO.Ports;
using System.Linq;
using System.Windows.Forms;
using static System.Windows.Forms.AxHost;

namespace Brimelio.Manager.Console
{
    /// <summary>
    /// Manages main interface for Thininstaller Manager snap-in.
    /// </summary>
    public partial class SnapinControl : UserControl, Microsoft.ManagementConsole.IFormViewControl
    {


        #region ==================================== Local Event Handlers: Thin Clients =======================================

        private void tcEditAutoNamingEntryToolStripMenuItem_Click(object sender, EventArgs e)
        {
            COMM.AutoNamingSettings ans;

            // If a single thin client is selected
            if (tcObjectListView.SelectedObject != null)
            {
                // Cast selected thin client
                COMM.ThinClient tc = tcObjectListView.SelectedObject as COMM.ThinClient;

                // Retrieve any existing settings for this thin client
                ans = rem.AutoNaming_Get(tc.MAC);

                EditAutoNamingEntryForm dlgEditAns;

                // If an entry already exists
                if (ans != null)
                {
                    // Bring up edit dialog populated with existing data
                    dlgEditAns
                        = new EditAutoNamingEntryForm(tc.Platform, ans,
                            (tc.DomainMembership == COMM.DomainMembership.Domain && !tc.DomainName.IsEmpty()) ? tc.DomainName : string.Empty);
                    if (ShowDialog(dlgEditAns) == DialogResult.OK)
                    {
                        // The settings are written back only when the dialog changed them, which
                        // avoids a server call when OK is pressed without edits.
                        if (!ans.Equals(dlgEditAns.Settings))
                        {
                            rem.AutoNaming_AddSettings(dlgEditAns.Settings);
                        }
                    }
                }
                else
                {
                    // Bring up edit dialog populated with thin client data
                    dlgEditAns
                        = new EditAutoNamingEntryForm(tc.Platform, tc.MAC, tc.Name,
                            (tc.DomainMembership == COMM.DomainMembership.Domain && !tc.DomainName.IsEmpty()) ? tc.DomainName : string.Empty);
                    if (ShowDialog(dlgEditAns) == DialogResult.OK)
                    {
                        rem.AutoNaming_AddSettings(dlgEditAns.Settings);
                    }
                }
            }
                // Else if multiple thin clients are selected
            else if (tcObjectListView.SelectedObjects.Count > 1)
            {
                // Ask whether or not to add entries for these clients 
                // based on their existing names
                if (DialogResult.Yes == MmcMessageBox.Show(
                    string.Format("Do you wish to add auto-naming entries for these {0} clients using their existing names?",
                        tcObjectListView.SelectedObjects.Count),
                    "Add Auto-Naming Settings",
                    MessageBoxButtons.YesNo,
                    MessageBoxIcon.Question))
                {
                    // Setup progress dialog box
                    var progDialog
                        = new CONT.ProgressDialogBox("Adding auto-naming entries...")
                        {
                            Value = 0,
                            Maximum = tcObjectListView.SelectedObjects.Count,
                            Step = 1,
                        };

                    // Setup background work
                    progDialog.DoWork += (workSender, workArgs) =>
                    {
                        // For each thin client selected
                        foreach (COMM.ThinClient tc in tcObjectListView.SelectedObjects)
                        {
                            // Check for existing entry
                            ans = rem.AutoNaming_Get(tc.MAC);

                            // If entry found
                            if (ans != null)
                            {
                                // An existing entry keeps its other settings and only its new name
                                // is overwritten with the client's current name.
                                ans.NewName = tc.Name;
                            }
                            else
                            {
                                // This shared ans variable is captured from the outer method and
                                // reassigned on every iteration of the background loop.
                                ans = new COMM.AutoNamingSettings(tc.MAC, tc.Name);
                                // Domain join settings are copied only for new entries; an
                                // existing entry keeps whatever domain settings it already had.
                                if (tc.DomainMembership == COMM.DomainMembership.Domain)
                                {
                                    ans.JoinDomain = true;
                                    ans.DomainName = tc.DomainName;
                                }
                            }

                            // Set progress information
                            progDialog
                                .PerformStep("Adding auto-naming entry for {0} - '{1}'...",
                                    tc.MAC.ToUpper(), tc.Name);

                            // Add/Update settings
                            rem.AutoNaming_AddSettings(ans);
                        }
                    };
                    // The loop runs inside the progress dialog's DoWork handler, so the entries
                    // are written while this modal dialog is open.
                    progDialog.ShowDialog();
                }
            }
        }

        private void tcXtaInstallSpecificToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Return immediately if multiple clients are not selected
            if (tcObjectListView.SelectedObjects.Count <= 0) return;
            var dr = DialogResult.None;

            // Select the XTA package to install
            var frm = new XtaUpdate.XtaPackagesForm(true);
            // The package is chosen before the selection is split into single and multiple cases,
            // so both paths use the same SelectedVersion and SelectedFile.
            if (ShowDialog(frm) != DialogResult.OK) return;

            if (tcObjectListView.SelectedObject != null)
            {
                // Attempt to get the queried thin client from the tcHash
                var tc = tcObjectListView.SelectedObject as COMM.ThinClient;

                // If ownership is required to update and not currently owned
                if (!tc.Authorized)
                {
                    MmcMessageBox.Show(
                        $"You currently do not have ownership of this thin client and therefore cannot update its agent.",
                        "XTC Agent Update", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }

                // If the new version is older than what is currently installed
                if (tc.Version >= frm.SelectedVersion)
                {
                    // Warn the user and offer them a chance to back out
                    dr = MmcMessageBox.Show(
                        $@"XTC Agent version {tc.VersionString} is currently instaled on '{tc.Name}'." + "\r\n" +
                        $"Are you sure you want to install version {frm.SelectedVersion}?" + "\r\n\r\n" +
                        "NOTE: The client will be rebooted after the installation has completed.",
                        $"Confirm Installing XTC Agent v{frm.SelectedVersion}",
                        MessageBoxButtons.OKCancel, MessageBoxIcon.Question,
                        MessageBoxDefaultButton.Button1);
                }
                else
                {
                    // Confirm installation
                    dr = MmcMessageBox.Show(
                        $"Are you sure you want to install XTC Agent version {frm.SelectedVersion} " +
                        $"on {tc.Name}?" + "\r\n\r\n" +
                        "NOTE: The client will be rebooted after the installation has completed.",
                        $"Confirm Installing XTC Agent v{frm.SelectedVersion}",
                        MessageBoxButtons.OKCancel, MessageBoxIcon.Question,
                        MessageBoxDefaultButton.Button1);
                }

                // If the user confirmed to start the version download, and did not cancel the EWF committing
                if (DialogResult.OK != dr ||
                    DialogResult.Cancel == CheckEWFCommit(tc)) return;

                // Send the download command
                BeginRemoteOperation(tc.Id, COMM.ThinClientOperationType.INSTALL_XTA, frm.SelectedFile);
                // The list is repopulated so the pending upgrade state shows without waiting for
                // the next refresh.
                RequestTcPopulate(false);
            }

                // Else if multiple thin clients are selected
            else
            {
                if(DialogResult.OK != MmcMessageBox.Show(
                    $"Are you sure you want to install XTC Agent version {frm.SelectedVersion} " +
                    $"on these {tcObjectListView.SelectedObjects.Count} clients?\r\n\r\n" +
                    "NOTE: The clients will be rebooted after the installation has completed.",
                    $"Confirm Installing XTC Agent v{frm.SelectedVersion}",
                    MessageBoxButtons.OKCancel, MessageBoxIcon.Question,
                    MessageBoxDefaultButton.Button1)) return;
                // The EWF check runs over every selected client, including ones that the filter
                // below then excludes as unowned or offline.
                if(DialogResult.Cancel == CheckEWFCommit(tcObjectListView.SelectedObjects.Cast<COMM.ThinClient>())) return;

                // Get the list of thin clients
                var tcs = tcObjectListView.SelectedObjects.Cast<COMM.ThinClient>()
                    .Where(tc => tc.Authorized && tc.Alive);

                // Batch update the client since it's simply the same thing to do as a group
                BeginRemoteOperation(tcs, COMM.ThinClientOperationType.INSTALL_XTA, frm.SelectedFile);
                RequestTcPopulate(false);
            }
        }

        private void tcBiosManagePackagesToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // If a single thin client is selected
            if (tcObjectListView.SelectedObject != null)
            {
                // Manage the BIOS package list for this client
                ShowDialog(new BiosPackageDialog(olvTcClicked.Id, false));
            }
                // else if multiple thin clients are selected
            else if (tcObjectListView.SelectedObjects.Count > 1)
            {
                IEnumerable<COMM.ThinClient> tc = null;

                // Get list of platform containers
                tc = tcObjectListView.SelectedObjects
                    .Cast<COMM.ThinClient>()
                    .Where(cif => 
                        (cif.Platform == COMM.ClientPlatform.Advantage || cif.Platform == COMM.ClientPlatform.Select)
                        && cif.Authorized && cif.Alive
                    );

                // Manage packages, supplying target thin clients
                ShowDialog(new BiosPackageDialog(tc, false));
            }
        }


        private void tcBiosFlashToolStripMenuItem_Click(object sender, EventArgs e)
        {
            BiosPackageDialog dlg = null;

            // If a single thin client is selected
            if (tcObjectListView.SelectedObjects.Count == 1)
            {
                // Prompt for package selection
                dlg = new BiosPackageDialog(olvTcClicked.Id, true);
            }
                // else if multiple thin clients are selected
            else if (tcObjectListView.SelectedObjects.Count > 1)
            {
                // Prompt for package selection supplying target thin clients
                dlg = new BiosPackageDialog(
                    tcObjectListView.SelectedObjects
                     .Cast<COMM.ThinClient>()
                     .Where(lfi => (lfi.Platform == COMM.ClientPlatform.Select && lfi.Authorized && lfi.Alive))
                    , true);
            }

            // Verify dialog exists
            if (dlg != null)
            {
                // If user selected a package to send
                if (DialogResult.OK == ShowDialog(dlg))
                {
                    var biosPkg = dlg.SelectedBiosPackage;
                    if (biosPkg != null)
                    {
                        // Confirm flashing
                        if (DialogResult.OK == MmcMessageBox.Show(
                            "Flashing an incorrect or corrupted BIOS can be dangerous and cause your device(s) to no longer be usable.\r\n" +
                            "Please be certain that you have selected the appropriate BIOS package before proceeding.\r\n" +
                            biosPkg.ModelString + " " + biosPkg.VersionString + " \"" + biosPkg.Name + "\"\r\n" +
                            "\r\nNOTE: This operation can take several minutes, and the client will reboot when completed." +
                            "\r\n\r\nAre you certain you wish to continue?",
                            "Confirm BIOS flash", MessageBoxButtons.OKCancel, MessageBoxIcon.Warning
                        ))
                        {
                            // Issue flash package operation to each thin client
                            foreach (var tc in tcObjectListView.SelectedObjects.OfType<COMM.ThinClient>())
                            {
                                // Verify thin client is compatible
                                if (!biosPkg.IsCompatibleWith(tc.BiosModel))
                                {
                                    // The warning is shown once for each incompatible client, and
                                    // those clients are skipped while the rest are still flashed.
                                    MmcMessageBox.Show(
                                        "The selected BIOS package \"" + biosPkg.Name + "\" ("
                                        + biosPkg.ModelString + " " + biosPkg.VersionString
                                        + ") is incompatible with the selected client" + (tcObjectListView.SelectedObjects.Count > 1 ? "s" : "")
                                        + ".\r\n",
                                        "Incompatible BIOS", MessageBoxButtons.OK, MessageBoxIcon.Warning
                                    );
                                    continue;
                                }

                                // Issue operation command with BIOS package name as the first operation param
                                BeginRemoteOperation(tc.Id, COMM.ThinClientOperationType.FLASH_CLIENT_BIOS, biosPkg.Name);
                            }
                        }
                    }
                }
            }
        }


        private void tcDownloadLogsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Must have exactly one thin client selected
            if (tcObjectListView.SelectedObject == null || tcObjectListView.SelectedObjects.Count != 1) return;

            var tc = tcObjectListView.SelectedObject as COMM.ThinClient;

            // The default file name combines the lower-cased client name with the current local
            // time, for example logs_room12_03142024_0915.zip for a client named Room12 at 09:15.
            var dlgLogs = new Logs.DownloadLogsForm("logs_" + tc.Name.ToLower() + "_" + DateTime.Now.ToString("MMddyyyy_HHmm") + ".zip");
            if (ShowDialog(dlgLogs) != DialogResult.OK) return;

            // Issue operation
            BeginRemoteOperation(tc.Id, COMM.ThinClientOperationType.DOWNLOAD_LOGS, dlgLogs.Filename);
        }

        private void StartVncViewer(string host)
        {
            string targetHost = host;
            // The viewer version info is read from CurrentPath joined with the subpath, but the
            // process below is started with the bare relative subpath, so both only resolve to the
            // same file when the working directory matches CurrentPath.
            var vncviewerInfo = FileVersionInfo.GetVersionInfo(Path.Combine(CurrentPath, VNCVIEWER_SUBPATH));

            // Suppress the viewer's encryption warning and security notification for RealVNC viewers
            if (vncviewerInfo.FileDescription.Contains("RealVNC") || vncviewerInfo.FileDescription.Contains("VNC®"))
            {
                // The options are appended to the host string because the whole string is passed
                // as the process argument; they apply only when the file description names RealVNC
                // or carries the VNC® mark, and other viewers receive the host alone.
                targetHost += " -WarnUnencrypted=FALSE -SecurityNotificationTimeout=0";
            }

            p.CreateProcess(VNCVIEWER_SUBPATH, targetHost, false);
        }

        private void DoVncShadowing(COMM.ThinClient tc)
        {
            var isOnBoot = false;

            var reg = -1;
            var group = -1;

            if (tc != null)
            {
                // Get the last known VNC source's IP
                var targetIP = rem.ThinClient_GetVncEndPoint(tc.Id);
                // Falls back to the last reported IP when the server has no VNC endpoint on
                // record, or when the client is not alive, since a stored endpoint may then be
                // stale.
                if (targetIP.IsEmpty() || !tc.Alive) targetIP = tc.LastIP;

                // Current method for starting vncviewer.exe on demand
                if (tc.Platform == COMM.ClientPlatform.Linux || tc.AgentType == COMM.AgentType.AgentX86)
                {
                    // Linux clients and AgentX86 agents always get a direct viewer connection,
                    // without checking the group configuration for a boot-time VNC server.
                    StartVncViewer(targetIP);
                    return;
                }

                // Attempt to manually start the vncviewer.exe file when the client's VNC server runs on boot
                if ((group = rem.ConfigGroup_FindThinClientGroupId(tc.Id)) > 0)
                {
                    // Get the reg file and respective path for the appropriate Thin OS version
                    switch (tc.AgentType)
                    {
                        // CE v3.x
                        case COMM.AgentType.WinCE:
                            // Each registry handle is checked for a positive value before reading,
                            // so a missing key leaves isOnBoot false and leads to the shadowing
                            // fallback.
                            reg = rem.Reg_OpenKey(rem.Reg_OpenRoot(group), @"registry.reg\HKEY_CURRENT_USER\Software\PrinoTec\VNCCE");
                            if (0 < reg) isOnBoot = rem.Reg_GetValue(reg, "OnBoot").Boolean;
                            break;

                        // CeSelect v4.x, CeXP v5.x
                        case COMM.AgentType.Xp:
                        case COMM.AgentType.Select:
                            // Major versions up to 9 and version 12 keep the VNC switch in
                            // sessions.conf, while 10, 11 and 16 use registry.ini; any other major
                            // version finds no key and falls back to shadowing.
                            if (tc.Version.Major <= 9 || tc.Version.Major == 12)
                            {
                                reg = rem.Reg_OpenKey(rem.Reg_OpenRoot(group), @"sessions.conf\HKEY_LOCAL_MACHINE\Software\PrinoTec\Term");
                                if (0 < reg) isOnBoot = rem.Reg_GetValue(reg, "VNCEnable").Boolean;
                            }
                            else if (tc.Version.IsMajor(10, 11, 16))
                            {
                                reg = rem.Reg_OpenKey(rem.Reg_OpenRoot(group), @"registry.ini\system\vnc.cfg");
                                if (0 < reg) isOnBoot = rem.Reg_GetValue(reg, "on_boot").Boolean;
                            }
                            break;
                    }

                    // The viewer is started directly only when the group configuration says the
                    // client's VNC server starts on boot; otherwise nothing would be listening.
                    if (isOnBoot)
                    {
                        StartVncViewer(targetIP);
                        return;
                    }
                }

                // Fall back to NVDA VNC Shadowing
                StartShadowing(tc.Id);
            }
        }

        private void tcVNCToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (tcObjectListView.SelectedObject != null) DoVncShadowing(tcObjectListView.SelectedObject as COMM.ThinClient);
        }

        private void tcSSHToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (tcObjectListView.SelectedObject != null)
            {
                var tc = tcObjectListView.SelectedObject as COMM.ThinClient;

                // Start PuTTy
                p.CreateProcess("putty.exe", tc.LastIP, false);
            }

                // Else if multiple thin clients are selected
            else if (tcObjectListView.SelectedObjects.Count > 1)
            {
                foreach (COMM.ThinClient tc in tcObjectListView.SelectedObjects)
                {
                    // Start putty
                    p.CreateProcess("putty.exe", tc.LastIP, false);
                }
            }
        }

        private void tcWebCgiToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (tcObjectListView.SelectedObject != null)
            {
                var tc = tcObjectListView.SelectedObject as COMM.ThinClient;

                // Start web browser to the client's HTTP address (not the HTTPS) to open the session
                System.Diagnostics.Process.Start("http://" + (tc.UsingWsRelay ? tc.IpEndPoint.ToString() : tc.IP) + "/cgi-bin/methods.cgi");
            }

                // Else if multiple thin clients are selected
            else if (tcObjectListView.SelectedObjects.Count > 1)
            {
                foreach (COMM.ThinClient tc in tcObjectListView.SelectedObjects)
                {
                    // Start web browser to the client's HTTP address (not the default HTTPS) to open the session
                    System.Diagnostics.Process.Start("http://" + (tc.UsingWsRelay ? tc.IpEndPoint.ToString() : tc.IP) + "/cgi-bin/methods.cgi");
                }
            }
        }

        private void tcReportingToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // If multiple thin clients are selected
            if (tcObjectListView.SelectedObjects.Count > 0)
            {
                // Show thin client report
                ShowDialog(new ReportForm(tcObjectListView.SelectedObjects.Cast<COMM.ThinClient>()
                    .Select(tc => tc.Id).ToList()));
            }
        }

        #endregion


        #region ========================================= Local Event Handlers: Thin Client Groups =========================================

        private void tcGroupContextMenuStrip_Opening(object sender, CancelEventArgs e)
        {
            // If no node was right clicked then just return immediately 
            // (tree-view will revert itself)
            if (tcTreeView.RightClickedNode == null)
            {
                // Cancelling stops an empty menu from opening when the click did not land on a
                // node.
                e.Cancel = true;
                return;
            }

            var tcg = tcTreeView.GetRightClickedObject<COMM.ThinClientGroup>();

            // Find out whether or not the paste menu items should be visible/enabled
            var clipboardHasGroup = Clipboard.ContainsData(typeof(COMM.ThinClientGroup).ToString());

            // Initialize menu item defaults ...
            tcGroupEditConfigToolStripMenuItem.Visible = false;
            tcGroupForceAutoConfigToolStripMenuItem.Visible = false;

            tcGroupReportingToolStripMenuItem.Visible = false;

            tcGroupToolStripSeparator1.Visible = false;
            tcGroupCutToolStripMenuItem.Visible = false;
            tcGroupCopyToolStripMenuItem.Visible = false;
            tcGroupPasteToolStripMenuItem.Visible = false;

            tcGroupToolStripSeparator2.Visible = false;
            tcGroupDeleteToolStripMenuItem.Visible = false;
            tcGroupRenameToolStripMenuItem.Visible = false;

            tcGroupToolStripSeparator3.Visible = false;
            tcGroupNewSubMenuToolStripMenuItem.Visible = false;
            tcGroupNewGroupToolStripMenuItem.Visible = false;
            tcGroupNewTaskToolStripMenuItem.Visible = false;

            tcGroupToolStripSeparator4.Visible = true;
            tcGroupRepopulateToolStripMenuItem.Visible = false;
            tcGroupRefreshToolStripMenuItem.Visible = true;
            tcGroupReregisterToolStripMenuItem.Visible = true;

            tcGroupToolStripSeparator5.Visible = false;
            tcGroupPropertiesToolStripMenuItem.Visible = false;

            // If this group is not null (not the scope node)
            if (tcg != null)
            {
                // If this is the root thin client group
                if (tcg.Id == 0)
                {
                    // Show certain menu items for root thin client group
                    tcGroupReportingToolStripMenuItem.Visible = true;
                    tcGroupReportingToolStripMenuItem.Enabled = IsAuthorizedControl(tcGroupReportingToolStripMenuItem.Name);

                    tcGroupToolStripSeparator1.Visible = clipboardHasGroup;
                    tcGroupCutToolStripMenuItem.Visible = false;
                    tcGroupCopyToolStripMenuItem.Visible = false;
                    tcGroupPasteToolStripMenuItem.Visible = clipboardHasGroup;

                    tcGroupToolStripSeparator2.Visible = false;
                    tcGroupDeleteToolStripMenuItem.Visible = false;
                    tcGroupRenameToolStripMenuItem.Visible = false;

                    tcGroupToolStripSeparator3.Visible = true;
                    tcGroupNewSubMenuToolStripMenuItem.Visible = true;
                    tcGroupNewGroupToolStripMenuItem.Visible = true;
                    tcGroupNewGroupToolStripMenuItem.Enabled = IsAuthorizedControl(tcGroupNewGroupToolStripMenuItem.Name);
                    tcGroupNewTaskToolStripMenuItem.Visible = true;
                    tcGroupNewTaskToolStripMenuItem.Enabled = IsAuthorizedControl(tcGroupNewTaskToolStripMenuItem.Name);

                    tcGroupRepopulateToolStripMenuItem.Text = "Repopulate all groups...";
                    tcGroupRepopulateToolStripMenuItem.Visible = true;
                    tcGroupRepopulateToolStripMenuItem.Enabled = IsAuthorizedControl(tcGroupRepopulateToolStripMenuItem.Name);
                    tcGroupRefreshToolStripMenuItem.Text = "Refresh all groups...";
                    tcGroupRefreshToolStripMenuItem.Enabled = IsAuthorizedControl(tcGroupRefreshToolStripMenuItem.Name);
                    tcGroupReregisterToolStripMenuItem.Visible = true;
                    tcGroupReregisterToolStripMenuItem.Enabled = IsAuthorizedControl(tcGroupReregisterToolStripMenuItem.Name);

                    tcGroupToolStripSeparator5.Visible = false;
                    tcGroupPropertiesToolStripMenuItem.Visible = false;
                }
                else if (tcg.Id > 0)
                {
                    // Edit and force-configuration apply only to auto-populating groups, and they
                    // are enabled only when the group has at least one configuration group or XML
                    // configuration object.
                    tcGroupEditConfigToolStripMenuItem.Visible
                        = tcg.GroupType == COMM.ThinClientGroupType.AutoConfig;
                    tcGroupEditConfigToolStripMenuItem.Enabled
                        = IsAuthorizedControl(tcGroupEditConfigToolStripMenuItem.Name)
                            && (tcg.ConfigGroupIds.Count > 0 || tcg.XmlConfigObjectIds.Count > 0);

                    tcGroupForceAutoConfigToolStripMenuItem.Visible
                        = tcg.GroupType == COMM.ThinClientGroupType.AutoConfig;
                    tcGroupForceAutoConfigToolStripMenuItem.Enabled
                        = IsAuthorizedControl(tcGroupForceAutoConfigToolStripMenuItem.Name)
                            && tcg.GroupType == COMM.ThinClientGroupType.AutoConfig
                            && (tcg.ConfigGroupIds.Count > 0 || tcg.XmlConfigObjectIds.Count > 0);
                    
                    tcGroupReportingToolStripMenuItem.Visible = true;
                    tcGroupReportingToolStripMenuItem.Enabled = IsAuthorizedControl(tcGroupReportingToolStripMenuItem.Name);

                    tcGroupCutToolStripMenuItem.Visible = true;
                    tcGroupCutToolStripMenuItem.Enabled = IsAuthorizedControl(tcGroupCutToolStripMenuItem.Name);
                    tcGroupCopyToolStripMenuItem.Visible = true;
                    tcGroupCopyToolStripMenuItem.Enabled = IsAuthorizedControl(tcGroupCopyToolStripMenuItem.Name);

                    tcGroupToolStripSeparator1.Visible = true;
                    tcGroupPasteToolStripMenuItem.Visible = clipboardHasGroup;
                    tcGroupPasteToolStripMenuItem.Enabled = clipboardHasGroup && IsAuthorizedControl(tcGroupPasteToolStripMenuItem.Name);

                    tcGroupToolStripSeparator2.Visible = true;
                    tcGroupDeleteToolStripMenuItem.Visible = true;
                    tcGroupDeleteToolStripMenuItem.Enabled = IsAuthorizedControl(tcGroupDeleteToolStripMenuItem.Name);
                    // Rename stays hidden for ordinary groups even though its enabled state is
                    // still computed.
                    tcGroupRenameToolStripMenuItem.Visible = false;
                    tcGroupRenameToolStripMenuItem.Enabled = IsAuthorizedControl(tcGroupRenameToolStripMenuItem.Name);

                    tcGroupToolStripSeparator3.Visible = true;
                    tcGroupNewSubMenuToolStripMenuItem.Visible = true;
                    tcGroupNewGroupToolStripMenuItem.Visible = true;
                    tcGroupNewGroupToolStripMenuItem.Enabled = IsAuthorizedControl(tcGroupNewGroupToolStripMenuItem.Name);
                    tcGroupNewTaskToolStripMenuItem.Visible = true;
                    tcGroupNewTaskToolStripMenuItem.Enabled = IsAuthorizedControl(tcGroupNewTaskToolStripMenuItem.Name);

                    tcGroupRepopulateToolStripMenuItem.Text = "Repopulate...";
                    // Repopulate and refresh make sense only for groups that are auto-populated or
                    // have subgroups.
                    tcGroupRepopulateToolStripMenuItem.Visible =
                        tcg.IsAutoPopulated || tcg.SubGroupIds.Count > 0;
                    tcGroupRepopulateToolStripMenuItem.Enabled =
                        IsAuthorizedControl(tcGroupRepopulateToolStripMenuItem.Name);
                    tcGroupRefreshToolStripMenuItem.Text = "Refresh";
                    tcGroupRefreshToolStripMenuItem.Enabled =
                        IsAuthorizedControl(tcGroupRefreshToolStripMenuItem.Name)
                        && (tcg.IsAutoPopulated || tcg.SubGroupIds.Count > 0);
                    tcGroupReregisterToolStripMenuItem.Visible = true;
                    tcGroupReregisterToolStripMenuItem.Enabled = IsAuthorizedControl(tcGroupReregisterToolStripMenuItem.Name);

                    tcGroupToolStripSeparator5.Visible = true;
                    tcGroupPropertiesToolStripMenuItem.Visible = true;
                }
            }
        }

        private void tcGroupContextMenuStrip_Closed(object sender, ToolStripDropDownClosedEventArgs e)
        {
            // If the menu item was not clicked on
            if (e.CloseReason != ToolStripDropDownCloseReason.ItemClicked
                && e.CloseReason != ToolStripDropDownCloseReason.AppFocusChange)
            {
                tcTreeView.RevertSelectedNode();
            }
        }

        private void tcGroupEditConfigToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // If no node was right-clicked, just return immediately
            if (tcTreeView.RightClickedNode == null) return;

            var result = DialogResult.None;

            // Attempt to find the selected ThinClientGroup
            var tcg = tcTreeView.GetRightClickedObject<COMM.ThinClientGroup>();

            // If the group was found and the group is a physical one (not a logical one)
            if (tcg != null && tcg.GroupType == COMM.ThinClientGroupType.AutoConfig)
            {
                // If a physical configuration exists
                if (tcg.ConfigGroupIds.Count > 0 || tcg.XmlConfigObjectIds.Count > 0)
                {
                    // Refresh the configuration and the group
                    if ((tcg = rem.ThinClientGroup_Get(tcg.Id)) != null)
                    {
                        // Produce our configuration template selection window for Select and Advantage clients
                        if (tcg.Platform == COMM.ClientPlatform.Select || tcg.Platform == COMM.ClientPlatform.Advantage)
                        {
                            var dlgSelectModel = new MGRCONFG.AutoCfgTemplateDlg(tcg);
                            result = ShowDialog(dlgSelectModel);
                            if (DialogResult.OK == result)
                            {
                                // Update our group file list ids, changes were made
                                tcg.ConfigGroupIds = dlgSelectModel.Group.ConfigGroupIds;
                                tcg.XmlConfigObjectIds = dlgSelectModel.Group.XmlConfigObjectIds;
                            }
                        }

                        // Produce our interactive configuration control interface for Linux clients
                        else if (tcg.Platform == COMM.ClientPlatform.Linux && tcg.ConfigGroupIds.Count > 0)
                        {
                            // A Linux group edits only its first configuration group; this branch
                            // is taken only when at least one configuration group exists.
                            result = EditConfiguration(tcg.ConfigGroupIds[0], true);
                        }
                    }

                    // If the resultion was Ok, then update thinclients in this group
                    if (DialogResult.OK == result)
                    {
                        // The group is written back only after an OK result from either editor,
                        // and a failed refetch leaves result as None.
                        rem.ThinClientGroup_Update(tcg);
                    }
                }
            }

            // The tree selection is reverted in every case, including early exits after the
            // right-clicked node check.
            tcTreeView.RevertSelectedNode();
        }

        private void tcGroupForceAutoConfigToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // If no node was right-clicked, just return immediately
            if (tcTreeView.RightClickedNode == null) return;

            // Attempt to find the selected ThinClientGroup
            var group = tcTreeView.GetRightClickedObject<COMM.ThinClientGroup>();

            // If the group was found and the group is a physical one (not a logical one)
            if (group != null && group.GroupType == COMM.ThinClientGroupType.AutoConfig)
            {
                // Verify user understands consequence of this operation
                if ((group = rem.ThinClientGroup_Get(group.Id)) != null)
                {
                    // This confirmation uses the standard message box owned by this control, not
                    // MmcMessageBox as the other prompts do.
                    if (DialogResult.Yes == MessageBox.Show(this,
                        "Are you certain you want to force the automatic configuration of all thin clients within this group?\r\n\r\nWARNING: All thin clients in this group will reboot after receiving the automatic configuration.",
                        "Confirm Force Automatic Configuration",
                        MessageBoxButtons.YesNo, MessageBoxIcon.Question))
                    {
                        // Clear configured list so they will recieve the configuration again
                        // upon re-registering.
                        group.ConfiguredClientIds.Clear();
                        rem.ThinClientGroup_Update(group);

                        // Set thin clients within this group to be unconfigured
                        rem.ThinClientGroup_RebuildClientList(group.Id);

                        // Re-register client (pull config) immediately
                        tcGroupReregisterToolStripMenuItem_Click(sender, e);
                    }
                }
            }

            // Revert node selection because node operation was handled by user/server
            tcTreeView.RevertSelectedNode();
        }

        #endregion

        /// <summary>
        /// Base folder for the VNC viewer used when reading its version information; it is static,
        /// so all instances share it.
        /// </summary>
        private static string CurrentPath = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
    }
}
