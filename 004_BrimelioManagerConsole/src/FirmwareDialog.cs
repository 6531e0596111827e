/*
 * Shows the firmware packages installed in the server repository and lets the user install new
 * package files, remove packages, and pick one or more packages to apply along with deferral,
 * factory-reset and peer-download options. The constructors record a single thin client, a group
 * or a list of clients. The Load handler reads the manage-firmware privilege, decides which option
 * controls are enabled and fills the list through PopulateListView. Installing runs on a
 * BackgroundWorker: each chosen file is copied to the repository share by CopyFileToRep, the
 * server is asked to install it, and progress is drawn on an overlay panel before the list is
 * refreshed. Each selection change re-decides which deferral options are allowed and clears any
 * chosen peer host.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Collections;

using Microsoft.VisualBasic.FileIO;

using Brimelio.Controls;

using Brimelio.Manager.Client;
using Brimelio.Manager.Common;
using Brimelio.Manager.Logging;
using Brimelio.Manager.Settings;
using Brimelio.Manager.Remoting.AccessControl;
using Brimelio.Manager.Toolkit;

namespace Brimelio.Manager.Console
{
    public class FirmwareDialog : Form
    {
        #region Private Members
        /// <summary>
        /// Singleton used for every server call here: listing, installing and removing firmware,
        /// privilege checks, the share path and the IP range list.
        /// </summary>
        private RemotingClient rem = RemotingClient.Instance;
        /// <summary>
        /// Set only by the constructor that takes a sequence; the first element of that sequence
        /// also becomes client.
        /// </summary>
        private List<ThinClient> clientList = null;
        /// <summary>
        /// The target client; when non-null it shows the host selection controls, collapses list
        /// groups of other models and takes part in the deferral decision.
        /// </summary>
        private ThinClient client = null;
        private ThinClientGroup tcGroup = null;
        /// <summary>
        /// Last list fetched by PopulateListView; it holds no add-on packages when ShowAddons is
        /// false.
        /// </summary>
        private List<FirmwareInfo> fwList = null;
        /// <summary>
        /// Pending name for PopulateListView to select on its next run; it is cleared after one
        /// attempt whether or not a match was found.
        /// </summary>
        private string setFirmwareNameValue = null;
        /// <summary>
        /// Last positive accept timeout, saved when the numeric box is disabled so that re-enabling
        /// it can restore the value.
        /// </summary>
        private int prevAcceptTimeout = 0;
        /// <summary>
        /// Last positive idle period, saved and restored the same way as prevAcceptTimeout.
        /// </summary>
        private int prevIdlePeriod = 0;
        #endregion

        #region Protected Members
        /// <summary>
        /// Backing field for SelectedHost; assign through the property so the host text box stays
        /// in step.
        /// </summary>
        protected ThinClient selectedHost = null;
        #endregion

        #region Public Properties
        /// <summary>
        /// Starts as true and is replaced in FirmwareDialog_Load by the server's answer.
        /// </summary>
        bool hasManageFirmwarePrivilege = true;
        public bool HasManageFirmwarePrivilege
        {
            get { return hasManageFirmwarePrivilege; }
        }

        /// <summary>
        /// Read by PopulateListView; when false, packages whose IsAddon is set are filtered out of
        /// the list.
        /// </summary>
        public bool ShowAddons { get; set; } = true;
        public FirmwareInfo SelectedFirmware
        {
            get { return fwObjectListView.SelectedObject as FirmwareInfo; }
        }
        /// <summary>
        /// The getter reads the live selection, while the setter only queues a name for the next
        /// PopulateListView. So after SelectedFirmwareName = "x" the getter still returns the old
        /// selection until the list is refreshed. With no selection the getter returns an empty
        /// string, not null.
        /// </summary>
        public string SelectedFirmwareName
        {
            get { return SelectedFirmware?.Name ?? string.Empty; }
            set { setFirmwareNameValue = value; }
        }

        /// <summary>
        /// Names come in the order of the list's SelectedObjects; the cast assumes every row is a
        /// FirmwareInfo, which holds because PopulateListView only loads FirmwareInfo objects.
        /// </summary>
        public List<string> SelectedFirmwareNames
        {
            get
            {
                return fwObjectListView.SelectedObjects.Cast<FirmwareInfo>().Select(fw => fw.Name).ToList();
            }
        }

        /// <summary>
        /// Applied to the deferral check boxes in Load and tested again on every selection change.
        /// </summary>
        public bool EnableDeferral { get; set; } = true;

        /// <summary>
        /// Every setter of this kind marshals onto the UI thread with Invoke when called from
        /// another thread, so callers may set options from a worker.
        /// </summary>
        public bool CanDefer
        {
            get { return canDeferCheckBox.Checked; }
            set
            {
                if (InvokeRequired)
                {
                    Invoke((MethodInvoker)delegate
                    {
                        canDeferCheckBox.Checked = value;
                    });
                }
                else
                {
                    canDeferCheckBox.Checked = value;
                }
            }
        }

        /// <summary>
        /// Value in seconds. The designer limits the box to 0..120, and NumericUpDown throws
        /// ArgumentOutOfRangeException for values outside its Minimum..Maximum. The box is forced
        /// to 0 whenever it is disabled.
        /// </summary>
        public int AcceptTimeout
        {
            get { return (int)acceptTimeoutNumericUpDown.Value; }
            set
            {
                if (InvokeRequired)
                {
                    Invoke((MethodInvoker)delegate
                    {
                        acceptTimeoutNumericUpDown.Value = value;
                    });
                }
                else
                {
                    acceptTimeoutNumericUpDown.Value = value;
                }
            }
        }

        /// <summary>
        /// Minutes, 0..1440. The value is assigned first, and its test against zero then drives
        /// both Enabled and the idle check box. For example IdlePeriod = 15 stores 15, enables the
        /// box and checks idleCheckBox, while IdlePeriod = 0 disables and unchecks them.
        /// </summary>
        public int IdlePeriod
        {
            get { return (int)idlePeriodNumericUpDown.Value; }
            set
            {
                if (InvokeRequired)
                {
                    Invoke((MethodInvoker)delegate
                    {
                        idleCheckBox.Checked = idlePeriodNumericUpDown.Enabled = (idlePeriodNumericUpDown.Value = value) > 0;
                    });
                }
                else
                {
                    idleCheckBox.Checked = idlePeriodNumericUpDown.Enabled = (idlePeriodNumericUpDown.Value = value) > 0;
                }
            }
        }

        public bool OnReboot
        {
            get { return onRebootCheckBox.Checked; }
            set
            {
                if (InvokeRequired)
                {
                    Invoke((MethodInvoker)delegate
                    {
                        onRebootCheckBox.Checked = value;
                    });
                }
                else
                {
                    onRebootCheckBox.Checked = value;
                }
            }
        }

        /// <summary>
        /// A plain stored value; it is not bound to any control in this dialog.
        /// </summary>
        public int MaxDeferralTime { get; set; }

        /// <summary>
        /// Copied to doFactoryCheckBox.Enabled in Load; setting it after the dialog has loaded has
        /// no effect on the box.
        /// </summary>
        public bool EnableDoFactory { get; set; } = true;
        public bool DoFactory
        {
            get { return doFactoryCheckBox.Checked; }
            set
            {
                if (InvokeRequired)
                {
                    Invoke((MethodInvoker)delegate
                    {
                        doFactoryCheckBox.Checked = value;
                    });
                }
                else
                {
                    doFactoryCheckBox.Checked = value;
                }
            }
        }

        /// <summary>
        /// Copied to usePeerCheckBox.Enabled in Load.
        /// </summary>
        public bool EnableUsePeer { get; set; } = true;
        public bool UsePeer
        {
            get { return usePeerCheckBox.Checked; }
            set
            {
                if (InvokeRequired)
                {
                    Invoke((MethodInvoker)delegate
                    {
                        usePeerCheckBox.Checked = value;
                    });
                }
                else
                {
                    usePeerCheckBox.Checked = value;
                }
            }
        }

        /// <summary>
        /// Decides whether Apply needs exactly one selected row or at least one, and whether
        /// okButton_Click rejects several rows. The list's own MultiSelect is left at its default,
        /// so users can always select several rows.
        /// </summary>
        public bool AllowMultiSelect { get; set; }

        /// <summary>
        /// The setter stores the host, then shows it as "Name (LastIP)", or clears the text box
        /// when the host is null.
        /// </summary>
        protected ThinClient SelectedHost
        {
            get { return selectedHost; }
            set
            {
                selectedHost = value;
                if (InvokeRequired)
                {
                    Invoke((MethodInvoker)delegate
                    {
                        selectedHostTextBox.Text = (selectedHost != null) ? $"{selectedHost.Name} ({selectedHost.LastIP})" : string.Empty;
                    });
                }
                else
                {
                    selectedHostTextBox.Text = (selectedHost != null) ? $"{selectedHost.Name} ({selectedHost.LastIP})" : string.Empty;
                }
            }
        }
        /// <summary>
        /// Empty string, not null, when no host has been chosen.
        /// </summary>
        public string SelectedHostId
        {
            get { return SelectedHost != null ? SelectedHost.Id : string.Empty; }
        }

        public string AcceptButtonText
        {
            get { return applyFirmwareButton.Text; }
            set
            {
                if (InvokeRequired)
                {
                    Invoke((MethodInvoker)delegate
                    {
                        applyFirmwareButton.Text = value;
                    });
                }
                else
                {
                    applyFirmwareButton.Text = value;
                }
            }
        }
        #endregion

        /// <summary>
        /// Groups list rows by the package's ModelString so that each model gets its own group.
        /// Because the peer box starts unchecked, UsePeer = false raises no CheckedChanged here.
        /// </summary>
        public FirmwareDialog()
        {
            InitializeComponent();

            // Non-FirmwareInfo rows, and any exception while reading the key, fall back to the
            // empty-string group; the exception is logged.
            olvItemColumn.GroupKeyGetter = delegate (object row)
            {
                try
                {
                    FirmwareInfo fw = row as FirmwareInfo;
                    if (fw != null)
                    {
                        return fw.ModelString;
                    }
                }
                catch (Exception ex)
                {
                    ConsoleLog.LogException(ex, true);
                }
                return string.Empty;
            };
            UsePeer = false;
        }

        /// <summary>
        /// Looks the client up on the server by its id before Load runs.
        /// </summary>
        public FirmwareDialog(string tcId) : this()
        {
            client = rem.ThinClient_Get(tcId);
        }

        public FirmwareDialog(ThinClientGroup grp) : this()
        {
            tcGroup = grp;
        }

        /// <summary>
        /// A null sequence leaves both clientList and client null.
        /// </summary>
        public FirmwareDialog(IEnumerable<ThinClient> clients) : this()
        {
            clientList = clients?.ToList();
            client = clientList?.FirstOrDefault();
        }

        /// <summary>
        /// Reloads the list from the server. If it is called off the UI thread it re-enters itself
        /// through Invoke and returns. The wait cursor and EndUpdate are restored in finally, and
        /// errors are logged rather than thrown, so a failed refresh leaves the dialog usable.
        /// </summary>
        private void PopulateListView()
        {
            if (fwObjectListView.InvokeRequired)
            {
                Invoke((MethodInvoker)delegate
                {
                    PopulateListView();
                });
                return;
            }

            try
            {
                Cursor = Cursors.WaitCursor;

                // A null answer from the server becomes an empty list in both branches, so
                // SetObjects never receives null.
                if (ShowAddons)
                {
                    fwList = rem.Firmware_EnumInstalled() ?? new List<FirmwareInfo>();
                }
                else
                {
                    fwList = rem.Firmware_EnumInstalled()?.Where(f => !f.IsAddon)?.ToList() ?? new List<FirmwareInfo>();
                }
                fwObjectListView.BeginUpdate();

                // The second argument asks ObjectListView to keep list state such as the selection
                // where it can.
                fwObjectListView.SetObjects(fwList, true);

                // The pending name is matched case-insensitively, then selected and scrolled into
                // view.
                if (!setFirmwareNameValue.IsEmpty())
                {
                    FirmwareInfo fw = fwObjectListView.Objects?.Cast<FirmwareInfo>()?.FirstOrDefault(f => f.Name.EqualsIgnoreCase(setFirmwareNameValue));
                    if (fw != null)
                    {
                        fwObjectListView.SelectObject(fw);
                        fwObjectListView.EnsureModelVisible(fw);
                    }
                    setFirmwareNameValue = null;
                }

                // focus on the object's model group
                if (client != null)
                {
                    // Collapses every group whose key does not Equals client.Model; groups with a
                    // null key stay expanded.
                    if ((fwObjectListView.OLVGroups != null) && (fwObjectListView.OLVGroups.Count > 0))
                    {
                        foreach (OLVGroup grp in fwObjectListView.OLVGroups)
                        {
                            if ((grp.Key != null) && (!grp.Key.Equals(client.Model)))
                            {
                                grp.Collapsed = true;
                            }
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
                fwObjectListView.EndUpdate();
                Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// Both paths go through GetFullPath, lose trailing separators and are upper-cased before a
        /// prefix test. For example, base "C:\Share\" and path "c:\share\fw\a.tar" both normalize,
        /// and the result is true. A path equal to the base also returns true.
        /// </summary>
        public static bool IsSubpathOf(string basePath, string path)
        {
            string normalizedBasePath = Path.GetFullPath(basePath).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar).ToUpperInvariant();
            string normalizedPath = Path.GetFullPath(path).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar).ToUpperInvariant();

            return normalizedPath.StartsWith(normalizedBasePath, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Returns the path to hand to Firmware_Install. A file already under the share is returned
        /// unchanged; otherwise it is copied and repSubfolder joined with the file name is
        /// returned. The destination is the UNC share for a remote server, or
        /// ShareSettings.SharePath when the console runs on the server itself. Any failure is
        /// logged and rethrown to the caller.
        /// </summary>
        private string CopyFileToRep(string filepath, string repSubfolder = "")
        {
            try
            {
                bool isLocalHost = ConsoleSettings.Instance.IsLocalHost;
                // Share_GetUncPath is called before filepath is validated, so an empty filepath
                // still makes that server call first.
                string serverUncPath = Path.Combine(rem.Share_GetUncPath(), repSubfolder);
                string serverRepPath = !isLocalHost ? serverUncPath : Path.Combine(ShareSettings.Instance.SharePath, repSubfolder);

                if (filepath.IsEmpty())
                {
                    throw new ArgumentException($"The specified filepath is either null or empty.", nameof(filepath));
                }

                // Creates the repository folder if it is missing, so the first install into an
                // empty share still has a destination.
                if (!Directory.Exists(serverRepPath))
                {
                    Directory.CreateDirectory(serverRepPath);
                }

                // Files picked from inside the share are used in place, which is the usual case
                // because the install file dialog opens at the UNC path. Nothing is copied and the
                // full path is returned.
                if (IsSubpathOf(serverUncPath, filepath) ||
                    IsSubpathOf(serverRepPath, filepath))
                {
                    return filepath;
                }

                FileInfo srcInfo = new FileInfo(filepath);

                if (!srcInfo.DirectoryName.EqualsIgnoreCase(serverUncPath))
                {
                    if (!isLocalHost || (isLocalHost && !srcInfo.DirectoryName.EqualsIgnoreCase(serverRepPath)))
                    {
                        FileInfo dstInfo = new FileInfo(Path.Combine(serverRepPath, srcInfo.Name));
                        try
                        {
                            // A copy is made when the destination is missing, or when either its
                            // creation time or its length differs from the source. For example, a
                            // file with the same length but a different creation time is copied
                            // again.
                            if (!dstInfo.Exists || (dstInfo.Exists && (srcInfo.CreationTime != dstInfo.CreationTime || srcInfo.Length != dstInfo.Length)))
                            {
                                // With AllDialogs the Visual Basic copy shows the Windows progress
                                // and overwrite prompts. UICancelOption.ThrowException turns a
                                // user cancel into the OperationCanceledException caught below.
                                Microsoft.VisualBasic.FileIO.FileSystem.CopyFile(srcInfo.FullName, dstInfo.FullName, Microsoft.VisualBasic.FileIO.UIOption.AllDialogs, Microsoft.VisualBasic.FileIO.UICancelOption.ThrowException);
                            }
                        }
                        catch (OperationCanceledException ocex)
                        {
                            // After the message the exception is rethrown; the outer catch logs it
                            // and throws again, and installButton_Click's worker treats it as a
                            // cancellation.
                            MessageBox.Show($"Copy {Path.GetFileName(filepath)} to ImageStore ({serverRepPath}) canceled.", "Copy File Canceled", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                            throw ocex;
                        }
                        catch (Exception ex)
                        {
                            MessageBox.Show($"Error occurred while copying file to server repository. ({ex.Message})", "File Copy Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                            throw ex;
                        }
                    }
                }
                // For example, "D:\pkgs\fw.tar" with the default repSubfolder returns "fw.tar", a
                // name relative to the share.
                return Path.Combine(repSubfolder, srcInfo.Name);
            }
            catch (Exception ex)
            {
                ConsoleLog.LogException(ex, showCallStack: true, $"Failed to copy file to server repository.");
                throw ex;
            }
        }

        /// <summary>
        /// Batch form without a subfolder and without the IsSubpathOf shortcut. A null array
        /// returns an empty array, and null or empty entries are skipped. For example, {"a\x.tar",
        /// "", "b\y.tar"} returns {"x.tar", "y.tar"}. Errors are logged and rethrown.
        /// </summary>
        private string[] CopyFilesToRep(params string[] filepaths)
        {
            List<string> copied = new List<string>();
            try
            {
                bool isLocalHost;
                isLocalHost = ConsoleSettings.Instance.IsLocalHost;
                string serverUncPath = rem.Share_GetUncPath();
                string serverRepPath = !isLocalHost ? serverUncPath : ShareSettings.Instance.SharePath;

                // copy the files
                for (int i = 0; (filepaths != null) && (filepaths.Length > 0) && (i < filepaths.Length); i++)
                {
                    if (!filepaths[i].IsEmpty())
                    {
                        if (!Directory.Exists(serverRepPath))
                        {
                            Directory.CreateDirectory(serverRepPath);
                        }

                        FileInfo srcInfo = new FileInfo(filepaths[i]);

                        // A file already in the share folder, or in the local share path when
                        // running on the server, is not copied, but its name is still added to the
                        // result.
                        if (!srcInfo.DirectoryName.EqualsIgnoreCase(serverUncPath))
                        {
                            if (!isLocalHost || (isLocalHost && !srcInfo.DirectoryName.EqualsIgnoreCase(serverRepPath)))
                            {
                                FileInfo dstInfo = new FileInfo(Path.Combine(serverRepPath, srcInfo.Name));
                                try
                                {
                                    // Same copy rule as CopyFileToRep: copy when the destination
                                    // is missing or differs in creation time or length.
                                    if (!dstInfo.Exists || (dstInfo.Exists && (srcInfo.CreationTime != dstInfo.CreationTime || srcInfo.Length != dstInfo.Length)))
                                    {
                                        Microsoft.VisualBasic.FileIO.FileSystem.CopyFile(srcInfo.FullName, dstInfo.FullName, Microsoft.VisualBasic.FileIO.UIOption.AllDialogs, Microsoft.VisualBasic.FileIO.UICancelOption.ThrowException);
                                    }
                                }
                                catch (OperationCanceledException ocex)
                                {
                                    MessageBox.Show($"Copy {Path.GetFileName(filepaths[i])} to ImageStore ({serverRepPath}) canceled.", "Copy File Canceled", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                                    throw ocex;
                                }
                                catch (Exception ex)
                                {
                                    MessageBox.Show($"Error occurred while copying file to server repository. ({ex.Message})", "File Copy Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                    throw ex;
                                }
                            }
                        }

                        copied.Add(srcInfo.Name);
                    }
                }
                return copied.ToArray();
            }
            catch (Exception ex)
            {
                ConsoleLog.LogException(ex, showCallStack: true, $"Failed to copy file to server repository.");
                throw ex;
            }
        }

        /// <summary>
        /// Runs once before the dialog is shown; the Enable* properties and the chosen client must
        /// be set before then to take effect.
        /// </summary>
        private void FirmwareDialog_Load(object sender, EventArgs e)
        {
            hasManageFirmwarePrivilege = rem.HasPrivilege(Privilege.ManageFirmwarePackages);

            installFirmwareButton.Enabled = HasManageFirmwarePrivilege;
            removeFirmwareButton.Enabled = HasManageFirmwarePrivilege;

            // The DFV separator and the peer check box are shown in every case, while the host
            // controls appear only when there is a target client.
            dfvSeparatorLabel.Visible = usePeerCheckBox.Visible = true;
            selectedHostTextBox.Visible = selectHostButton.Visible = (client != null);
            // UsePeer is false at this point unless a caller set it after construction, so the
            // host button normally starts disabled.
            selectHostButton.Enabled = (client != null) && UsePeer;

            // deferral can only be changed if passed in
            canDeferCheckBox.Enabled = idleCheckBox.Enabled = onRebootCheckBox.Enabled = EnableDeferral;
            doFactoryCheckBox.Enabled = EnableDoFactory;
            usePeerCheckBox.Enabled = EnableUsePeer;

            PopulateListView();
            fwObjectListView.Focus();
        }

        #region event-handlers
        /// <summary>
        /// KeyPreview is on, so the form sees Delete before the list does; e.Handled keeps the list
        /// from also processing the key.
        /// </summary>
        private void FirmwareDialog_KeyDown(object sender, KeyEventArgs e)
        {
            if (fwObjectListView.Focused && e.KeyCode == Keys.Delete)
            {
                e.Handled = true;
                removeButton_Click(null, null);
            }
        }

        /// <summary>
        /// A double-click on a row selects it and closes the dialog with OK directly, without
        /// calling okButton_Click.
        /// </summary>
        private void fwObjectListView_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            ListViewHitTestInfo item = fwObjectListView.HitTest(e.Location);
            if ((item != null) && (item.Item != null))
            {
                item.Item.Selected = true;

                DialogResult = DialogResult.OK;
                Close();
            }
        }

        /// <summary>
        /// Each selection change re-derives Apply, the selected-name box, the deferral options and
        /// the host button, and then discards any chosen peer host.
        /// </summary>
        private void fwObjectListView_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (InvokeRequired)
            {
                Invoke((MethodInvoker)delegate
                {
                    fwObjectListView_SelectedIndexChanged(sender, e);
                });
                return;
            }

            if (AllowMultiSelect)
            {
                applyFirmwareButton.Enabled = fwObjectListView.SelectedObjects.Count > 0;
            }
            else
            {
                applyFirmwareButton.Enabled = SelectedFirmware != null;
            }

            selectedFirmwareTextBox.Text = this.SelectedFirmwareName;

            // Deferral is offered when EnableDeferral is set and the package is a Linux_v2 or
            // Android generation. Otherwise both the package and the target client must report
            // SupportsDeferral, so with no client only those two generations qualify.
            if ((EnableDeferral) &&
                (SelectedFirmware != null) &&
                ((SelectedFirmware.Generation == FirmwareGeneration.Linux_v2) ||
                 (SelectedFirmware.Generation == FirmwareGeneration.Android) ||
                  ((SelectedFirmware.SupportsDeferral) && (client != null) && client.SupportsDeferral)))
            {
                canDeferCheckBox.Enabled = true;
                idleCheckBox.Enabled = true;
                onRebootCheckBox.Enabled = true;
            }
            else
            {
                canDeferCheckBox.Enabled = false;
                // Unchecking canDefer disables the accept timeout box, whose EnabledChanged
                // handler saves its value and sets it to 0; unchecking the idle box does the same
                // for the idle period.
                canDeferCheckBox.Checked = false;

                idleCheckBox.Enabled = false;
                idleCheckBox.Checked = false;

                onRebootCheckBox.Enabled = false;
                onRebootCheckBox.Checked = false;
            }

            // The host button needs a target client, peer download and a valid selection for
            // Apply.
            selectHostButton.Enabled = (client != null) && UsePeer && (applyFirmwareButton.Enabled);
            // The warning appears only when the host controls are visible and a host had been
            // chosen. The host is then cleared on every selection change, even when the same
            // package is selected again.
            if ((this.selectHostButton.Visible) && (this.SelectedHost != null))
            {
                MessageBox.Show(this, "You will need to select a different hosting thin client for the selected firmware.", "Firmware Selection Changed", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                selectHostButton.Focus();
            }
            this.SelectedHost = null;
        }

        /// <summary>
        /// Enabling or disabling the timeout box fires acceptTimeoutNumericUpDown_EnabledChanged,
        /// which saves or restores the value.
        /// </summary>
        private void canDeferCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            acceptTimeoutLabel.Enabled = acceptTimeoutSecondsLabel.Enabled = acceptTimeoutNumericUpDown.Enabled = canDeferCheckBox.Checked;
        }

        /// <summary>
        /// For example, with value 45, unchecking canDefer saves 45 and shows 0, and checking it
        /// again restores 45. The designer sets Enabled and the value of 30 before attaching this
        /// handler, so the box starts disabled at 30 with nothing saved. The first enable then
        /// keeps 30.
        /// </summary>
        private void acceptTimeoutNumericUpDown_EnabledChanged(object sender, EventArgs e)
        {
            if (acceptTimeoutNumericUpDown.Enabled)
            {
                if (prevAcceptTimeout > 0)
                {
                    acceptTimeoutNumericUpDown.Value = prevAcceptTimeout;
                }
            }
            else
            {
                if (acceptTimeoutNumericUpDown.Value > 0)
                {
                    prevAcceptTimeout = (int)acceptTimeoutNumericUpDown.Value;
                }
                acceptTimeoutNumericUpDown.Value = 0;
            }
        }

        /// <summary>
        /// Enabling or disabling the idle box triggers idlePeriodNumericUpDown_EnabledChanged.
        /// </summary>
        private void idleCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            idleMinutesLabel.Enabled = idlePeriodNumericUpDown.Enabled = idleCheckBox.Checked;
        }

        /// <summary>
        /// Same save-and-restore rule as the accept timeout, in minutes. The designer leaves this
        /// box at 0, so nothing is saved until the user enters a positive value.
        /// </summary>
        private void idlePeriodNumericUpDown_EnabledChanged(object sender, EventArgs e)
        {
            if (idlePeriodNumericUpDown.Enabled)
            {
                if (prevIdlePeriod > 0)
                {
                    idlePeriodNumericUpDown.Value = prevIdlePeriod;
                }
            }
            else
            {
                if (idlePeriodNumericUpDown.Value > 0)
                {
                    prevIdlePeriod = (int)idlePeriodNumericUpDown.Value;
                }
                idlePeriodNumericUpDown.Value = 0;
            }
        }

        /// <summary>
        /// If peer download is switched on with no IP ranges defined, it is switched back off. That
        /// re-enters this handler with UsePeer false, which only updates the host button.
        /// </summary>
        private void usePeerCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            if (UsePeer && (rem.IPRange_GetList().Count < 1))
            {
                MessageBox.Show(this, "Distributed Firmware Versioning (DFV) requires that client IP address ranges be defined to work correctly.\r\n\r\nPlease define at least one IP range before proceeding.", "No IP Address Ranges Defined", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                UsePeer = false;
            }
            selectHostButton.Enabled = (client != null) && UsePeer && applyFirmwareButton.Enabled;
        }

        /// <summary>
        /// Checks the IP ranges again because the button can be clicked after ranges were removed.
        /// A host is stored only when the picker returns OK with a non-null host.
        /// </summary>
        private void selectHostButton_Click(object sender, EventArgs e)
        {
            if (rem.IPRange_GetList().Count < 1)
            {
                MessageBox.Show(this, "Distributed Firmware Versioning (DFV) requires that client IP address ranges be defined to work correctly.\r\n\r\nPlease define at least one IP range before proceeding.", "No IP Address Ranges Defined", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }

            if (client != null)
            {
                using (SelectFwHostForm dialog = new SelectFwHostForm(client, SelectedFirmwareName))
                {
                    if ((dialog.ShowDialog(this) == DialogResult.OK) && (dialog.SelectedHost != null))
                    {
                        this.SelectedHost = dialog.SelectedHost;
                    }
                }
            }
        }

        /// <summary>
        /// Update forces an immediate repaint so the panel appears even while the UI thread is busy
        /// with work that follows.
        /// </summary>
        private void ShowHideProgressPanel(bool visible)
        {
            if (InvokeRequired)
            {
                Invoke((MethodInvoker)delegate
                {
                    progressPanel.Visible = visible;
                    Update();
                });
            }
            else
            {
                progressPanel.Visible = visible;
                Update();
            }
        }

        /// <summary>
        /// Blank or whitespace titles are ignored and leave the previous title in place.
        /// </summary>
        private void SetProgressTitle(string title)
        {
            if (!string.IsNullOrWhiteSpace(title))
            {
                if (InvokeRequired)
                {
                    Invoke((MethodInvoker)delegate
                    {
                        progTitleLabel.Text = title;
                        Update();
                    });
                }
                else
                {
                    progTitleLabel.Text = title;
                    Update();
                }
            }
        }

        /// <summary>
        /// String.Format runs only when arguments are given, so text containing braces, such as
        /// file names, is shown literally. For example, ("Installing {0}", "a.tar") shows
        /// "Installing a.tar", and null or empty text clears the label.
        /// </summary>
        private void UpdateProgressMessage(string formatOrText, params object[] args)
        {
            if (InvokeRequired)
            {
                Invoke((MethodInvoker)delegate
                {
                    progStatusLabel.Text = !formatOrText.IsEmpty() ? (args != null && args.Length > 0) ? String.Format(formatOrText, args) : formatOrText : string.Empty;
                    Update();
                });
            }
            else
            {
                progStatusLabel.Text = !formatOrText.IsEmpty() ? (args != null && args.Length > 0) ? String.Format(formatOrText, args) : formatOrText : string.Empty;
                Update();
            }
        }

        /// <summary>
        /// Negative values switch to marquee style and leave Value as it was; other values use
        /// continuous style, clamped so 120 shows as 100. The message is updated afterwards in both
        /// cases.
        /// </summary>
        private void UpdateProgressPercentage(int percentValue, string formatOrText, params object[] args)
        {
            if (InvokeRequired)
            {
                Invoke((MethodInvoker)delegate
                {
                    workProgressBar.Maximum = 100;
                    if (percentValue >= 0)
                    {
                        if (workProgressBar.Style != ProgressBarStyle.Continuous)
                        {
                            workProgressBar.Style = ProgressBarStyle.Continuous;
                        }
                        workProgressBar.Value = (percentValue < 100) ? percentValue : 100;
                    }
                    else
                    {
                        workProgressBar.Style = ProgressBarStyle.Marquee;
                    }
                    Update();
                });
            }
            else
            {
                workProgressBar.Maximum = 100;
                if (percentValue >= 0)
                {
                    if (workProgressBar.Style != ProgressBarStyle.Continuous)
                    {
                        workProgressBar.Style = ProgressBarStyle.Continuous;
                    }
                    workProgressBar.Value = (percentValue < 100) ? percentValue : 100;
                }
                else
                {
                    workProgressBar.Style = ProgressBarStyle.Marquee;
                }
                Update();
            }
            UpdateProgressMessage(formatOrText, args);
        }

        /// <summary>
        /// The progress panel is shown before the repository check and the file dialog, and hidden
        /// again on every early exit.
        /// </summary>
        private void installButton_Click(object sender, EventArgs e)
        {
            ShowHideProgressPanel(true);

            if (!rem.Recovery_CanRecover())
            {
                MessageBox.Show("Unable to perform this action, please verify that the share \"ImageStore\" is available on your server.", "Image repository", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                ShowHideProgressPanel(false);
                return;
            }

            using (OpenFileDialog dialog = new OpenFileDialog()
            {
                Title = "Select Firmware Update Package To Install",
                InitialDirectory = rem.Share_GetUncPath(),
                Multiselect = true,
                Filter = "Linux Firmware Update Packages (*.tar)|*.tar|WinCE 5.0 Firmware Update Packages (*.cmcefp)|*.cmcefp|WinCE Firmware Update Packages (*.zip)|*.zip|All Files (*.*)|*.*",
                FilterIndex = 4,
                CheckFileExists = true,
                CheckPathExists = true
            })
            {
                // FilterIndex is 1-based: 1 .tar, 2 .cmcefp, 3 .zip, 4 all files; it is chosen
                // from the target client's platform and agent type.
                if (client != null)
                {
                    if (client.Platform == ClientPlatform.Linux)
                    {
                        dialog.FilterIndex = 1;
                    }
                    else
                    {
                        if (client.AgentType == AgentType.WinCE50)
                        {
                            dialog.FilterIndex = 2;
                        }
                        else if (client.AgentType == AgentType.WinCE60)
                        {
                            dialog.FilterIndex = 3;
                        }
                        else
                        {
                            dialog.FilterIndex = 4;
                        }
                    }
                }

                if ((DialogResult.OK != dialog.ShowDialog()) || (dialog.FileNames.Length < 1))
                {
                    ShowHideProgressPanel(false);
                    return;
                }

                // The wait cursor covers only the moment of starting the worker; it is reset right
                // after RunWorkerAsync, and the worker switches to AppStarting.
                Cursor = Cursors.WaitCursor;
                BackgroundWorker worker = new BackgroundWorker();
                // DoWork runs on a pool thread, so all UI changes go through the Invoke-aware
                // helpers and the cursor is set through Invoke.
                worker.DoWork += new DoWorkEventHandler((workSender, workArgs) =>
                {
                    BackgroundWorker bg = workSender as BackgroundWorker;
                    try
                    {
                        if (InvokeRequired)
                        {
                            Invoke((MethodInvoker)delegate
                            {
                                this.Cursor = Cursors.AppStarting;
                            });
                        }
                        else
                        {
                            this.Cursor = Cursors.AppStarting;
                        }

                        SetProgressTitle("Firmware Package Install");
                        UpdateProgressMessage((dialog.FileNames.Length == 1) ? "Installing firmware package '" + dialog.SafeFileNames[0] + "'..." : "Installing firmware packages...");
                        ShowHideProgressPanel(true);

                        int i = 0;
                        int progress = 0;
                        // Integer share per file. With 3 files each gets 33, and the steps add 6,
                        // 13 and 13 (20% and twice 40%, truncated), so progress reaches 96 before
                        // the final call sets 100. With 1 file the steps reach exactly 100.
                        int progPer = (int)(100 / dialog.FileNames.Length);

                        for (; i < dialog.FileNames.Length; i++)
                        {
                            UpdateProgressPercentage(progress, "Installing firmware \"" + dialog.SafeFileNames[i] + "\"...");
                            // Cancellation is checked between every step so that a pending cancel
                            // ends the batch before the next copy or server call.
                            if (bg.CancellationPending)
                            {
                                workArgs.Cancel = true;
                                return;
                            }

                            // An invalid name ends the whole batch with a return, so later files
                            // are not installed and the completion handler sees neither an error
                            // nor a cancel.
                            if (!FirmwareInfo.IsValidFileName(dialog.SafeFileNames[i]))
                            {
                                MmcMessageBox.Show("The selected firmware package '" + dialog.SafeFileNames[i] + "' has an invalid name.  It cannot be installed.", "Invalid Firmware Package Name", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                                return;
                            }

                            if (bg.CancellationPending)
                            {
                                workArgs.Cancel = true;
                                return;
                            }

                            // On the overwrite prompt, No skips this file but still advances
                            // progress by its full share, Cancel ends the batch, and Yes goes on
                            // to reinstall.
                            if (rem.Firmware_IsInstalled(dialog.SafeFileNames[i]))
                            {
                                DialogResult bResult = MmcMessageBox.Show("The selected firmware package '" + dialog.SafeFileNames[i] + "' has already been installed into the repository.\r\n\r\nDo you wish to overwrite the existing files?", "Overwrite Existing Firmware Package", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
                                if (bResult == DialogResult.No)
                                {
                                    progress += progPer;
                                    continue;
                                }
                                else if (bResult == DialogResult.Cancel)
                                {
                                    return;
                                }
                            }

                            if (bg.CancellationPending)
                            {
                                workArgs.Cancel = true;
                                return;
                            }

                            UpdateProgressPercentage(progress = progress + (int)(progPer * 0.2), "Preparing \"" + dialog.SafeFileNames[i] + "\"...");
                            // The copy can show Windows copy dialogs; a user cancel there surfaces
                            // as OperationCanceledException and is caught at the bottom.
                            string firmwareNewLocation = CopyFileToRep(dialog.FileNames[i]);

                            if (bg.CancellationPending)
                            {
                                workArgs.Cancel = true;
                                return;
                            }

                            UpdateProgressPercentage(progress = progress + (int)(progPer * 0.4), "Extracting \"" + dialog.SafeFileNames[i] + "\" to repository...");
                            // Receives CopyFileToRep's result: a name relative to the share, or
                            // the full path when the file was already inside it.
                            rem.Firmware_Install(firmwareNewLocation);

                            if (bg.CancellationPending)
                            {
                                workArgs.Cancel = true;
                                return;
                            }

                            UpdateProgressPercentage(progress = progress + (int)(progPer * 0.4), "Installing \"" + dialog.SafeFileNames[i] + "\" complete.");
                        }
                        UpdateProgressPercentage(workProgressBar.Maximum, (dialog.FileNames.Length > 1) ? "Finished installing firmware pacakages." : "Finished installing firmware package.");
                    }
                    catch (OperationCanceledException)
                    {
                        workArgs.Cancel = true;
                    }
                });
                // Runs on the thread that started the worker, the UI thread here, so the Invoke
                // branch is a fallback.
                worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler((doneSender, doneArgs) =>
                {
                    if (InvokeRequired)
                    {
                        Invoke((MethodInvoker)delegate
                        {
                            Cursor = Cursors.Default;
                        });
                    }
                    else
                    {
                        Cursor = Cursors.Default;
                    }

                    if (!doneArgs.Cancelled)
                    {
                        if (doneArgs.Error != null)
                        {
                            // The message lists every chosen file, for example 'a.tar', 'b.tar',
                            // even if some of them were installed before the failure.
                            string firmwareName = string.Join("', '", dialog.SafeFileNames);
                            MmcMessageBox.Show($"Failed to install the firmware package '{firmwareName}'.\r\n\r\n({doneArgs.Error})", "Cannot Install Firmware Package", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        }
                        else if (doneArgs.Result != null)
                        {
                            // A false bool result reports failure; a string result becomes the
                            // pending selection for the PopulateListView call below.
                            if (doneArgs.Result is bool)
                            {
                                if (!(bool)doneArgs.Result)
                                {
                                    MmcMessageBox.Show("Failed to install firmware package(s).", "Cannot Install Firmware Package", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                                }
                            }
                            else if (doneArgs.Result is string)
                            {
                                SelectedFirmwareName = doneArgs.Result as string;
                            }
                        }
                    }

                    // The panel is hidden and the list reloaded in every outcome, including cancel
                    // and error.
                    ShowHideProgressPanel(false);
                    PopulateListView();
                });

                worker.RunWorkerAsync();
                Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// Removal stops at the first package the server refuses; later packages are kept and the
        /// list is not refreshed in that case.
        /// </summary>
        private void removeButton_Click(object sender, EventArgs e)
        {
            ProgressDialogBox progress = null;
            if (fwObjectListView.SelectedObjects.Count == 0)
            {
                return;
            }

            // The prompt and its title are pluralized by the current selection count.
            if (DialogResult.OK == MessageBox.Show(this, "Are you certain you wish to remove the selected firmware package" + ((fwObjectListView.SelectedObjects.Count > 1) ? "s?" : "?"), "Remove Firmware Package" + ((fwObjectListView.SelectedObjects.Count > 1) ? "s" : string.Empty), MessageBoxButtons.OKCancel, MessageBoxIcon.Exclamation))
            {
                progress = ProgressDialogBox.Show("Removing firmware package" + ((fwObjectListView.SelectedObjects.Count > 1) ? "s..." : "..."));
                try
                {
                    Cursor = Cursors.WaitCursor;
                    foreach (FirmwareInfo fw in fwObjectListView.SelectedObjects)
                    {
                        progress.UpdateMessage("Removing '" + fw.Name + "'...");
                        if (!rem.Firmware_Remove(fw.Name))
                        {
                            progress.Complete();
                            Cursor = Cursors.Default;
                            MmcMessageBox.Show("Failed to remove firmware package '" + fw.Name + "'.", "Cannot Remove Firmware Package", MessageBoxButtons.OK, MessageBoxIcon.Error);

                            return;
                        }
                    }
                    // The list is refreshed only after every selected package has been removed.
                    PopulateListView();
                }
                catch (Exception ex)
                {
                    ConsoleLog.LogException(ex, true);
                    progress.Complete();
                    Cursor = Cursors.Default;
                    // Exceptions are logged and reported, but not rethrown, so the dialog stays
                    // open.
                    MmcMessageBox.Show("Failed to remove firmware package" + ((fwObjectListView.SelectedObjects.Count > 1) ? "s" : "") + ". (" + ex.Message + ")", "Cannot Remove Firmware Package", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                finally
                {
                    progress.Complete();
                    Cursor = Cursors.Default;
                }
            }
        }

        /// <summary>
        /// Requires at least one selected package, and exactly one unless AllowMultiSelect is set;
        /// only then does the dialog close with OK.
        /// </summary>
        private void okButton_Click(object sender, EventArgs e)
        {
            if (fwObjectListView.SelectedObjects.Count == 0)
            {
                MessageBox.Show(this, "You have not selected a firmware package to apply.\r\nPlease select package before proceeding.", "Invalid Selection", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }
            else if (!AllowMultiSelect && fwObjectListView.SelectedObjects.Count > 1)
            {
                MessageBox.Show(this, "You have selected more than one firmware package to apply.\r\nPlease select only one package before proceeding.", "Invalid Selection", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }

            DialogResult = DialogResult.OK;
            Close();
        }
        #endregion

        #region windows-generated-code
        /// <summary>
        /// Disposes the designer's component container, which owns the tool tip.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout. Handlers are attached after initial values such as Enabled = false and
        /// Value = 30 are set, so those assignments call no handlers. progressPanel is added to
        /// Controls first, which puts it on top of the other controls when shown. AcceptButton and
        /// CancelButton map Enter and Esc to Apply and Cancel.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            cancelButton = new Button();
            applyFirmwareButton = new Button();
            installFirmwareButton = new Button();
            headerLabel = new Label();
            removeFirmwareButton = new Button();
            toolTip = new ToolTip(components);
            doFactoryCheckBox = new CheckBox();
            usePeerCheckBox = new CheckBox();
            selectHostButton = new Button();
            canDeferCheckBox = new CheckBox();
            acceptTimeoutLabel = new Label();
            acceptTimeoutNumericUpDown = new NumericUpDown();
            idlePeriodNumericUpDown = new NumericUpDown();
            onRebootCheckBox = new CheckBox();
            idleCheckBox = new CheckBox();
            selectedHostTextBox = new TextBox();
            optionsSeparatorLabel = new Label();
            optionsLabel = new Label();
            dfvSeparatorLabel = new Label();
            selectedFirmwareLabel = new Label();
            selectedFirmwareTextBox = new TextBox();
            acceptTimeoutSecondsLabel = new Label();
            idleMinutesLabel = new Label();
            progressPanel = new Panel();
            bannerPanel = new Panel();
            bodyPanel = new Panel();
            progTitleLabel = new Label();
            logoPictureBox = new PictureBox();
            workProgressBar = new ProgressBar();
            progStatusLabel = new Label();
            progCancelButton = new Button();
            fwObjectListView = new ObjectListView();
            olvItemColumn = new OLVColumn();
            ((ISupportInitialize)acceptTimeoutNumericUpDown).BeginInit();
            ((ISupportInitialize)idlePeriodNumericUpDown).BeginInit();
            progressPanel.SuspendLayout();
            bannerPanel.SuspendLayout();
            bodyPanel.SuspendLayout();
            ((ISupportInitialize)logoPictureBox).BeginInit();
            ((ISupportInitialize)fwObjectListView).BeginInit();
            SuspendLayout();
            // 
            // cancelButton
            // 
            cancelButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            cancelButton.DialogResult = DialogResult.Cancel;
            cancelButton.Location = new System.Drawing.Point(537, 411);
            cancelButton.Name = "cancelButton";
            cancelButton.Size = new System.Drawing.Size(75, 23);
            cancelButton.TabIndex = 1;
            cancelButton.Text = "&Cancel";
            cancelButton.UseVisualStyleBackColor = true;
            // 
            // applyFirmwareButton
            // 
            applyFirmwareButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            applyFirmwareButton.Enabled = false;
            applyFirmwareButton.Location = new System.Drawing.Point(456, 411);
            applyFirmwareButton.Name = "applyFirmwareButton";
            applyFirmwareButton.Size = new System.Drawing.Size(75, 23);
            applyFirmwareButton.TabIndex = 2;
            applyFirmwareButton.Text = "&Apply";
            toolTip.SetToolTip(applyFirmwareButton, "Apply the selected firmware update package to the device(s).");
            applyFirmwareButton.UseVisualStyleBackColor = true;
            applyFirmwareButton.Click += new EventHandler(okButton_Click);
            // 
            // installFirmwareButton
            // 
            installFirmwareButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            installFirmwareButton.Location = new System.Drawing.Point(12, 411);
            installFirmwareButton.Name = "installFirmwareButton";
            installFirmwareButton.Size = new System.Drawing.Size(75, 23);
            installFirmwareButton.TabIndex = 3;
            installFirmwareButton.Text = "&Install...";
            toolTip.SetToolTip(installFirmwareButton, "Install a new firmware package or update an existing package.");
            installFirmwareButton.UseVisualStyleBackColor = true;
            installFirmwareButton.Click += new EventHandler(installButton_Click);
            // 
            // headerLabel
            // 
            headerLabel.AutoSize = true;
            headerLabel.Location = new System.Drawing.Point(13, 13);
            headerLabel.Name = "headerLabel";
            headerLabel.Size = new System.Drawing.Size(223, 13);
            headerLabel.TabIndex = 4;
            headerLabel.Text = "Select an installed firmware package to apply.";
            // 
            // removeFirmwareButton
            // 
            removeFirmwareButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            removeFirmwareButton.Location = new System.Drawing.Point(93, 411);
            removeFirmwareButton.Name = "removeFirmwareButton";
            removeFirmwareButton.Size = new System.Drawing.Size(75, 23);
            removeFirmwareButton.TabIndex = 5;
            removeFirmwareButton.Text = "&Remove";
            toolTip.SetToolTip(removeFirmwareButton, "Remove an existing firmware package.");
            removeFirmwareButton.UseVisualStyleBackColor = true;
            removeFirmwareButton.Click += new EventHandler(removeButton_Click);
            // 
            // doFactoryCheckBox
            // 
            doFactoryCheckBox.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            doFactoryCheckBox.AutoSize = true;
            doFactoryCheckBox.Location = new System.Drawing.Point(388, 197);
            doFactoryCheckBox.Margin = new Padding(3, 12, 3, 3);
            doFactoryCheckBox.Name = "doFactoryCheckBox";
            doFactoryCheckBox.Size = new System.Drawing.Size(200, 17);
            doFactoryCheckBox.TabIndex = 6;
            doFactoryCheckBox.Text = "Reset to factory default configuration";
            toolTip.SetToolTip(doFactoryCheckBox, "Enable this option to reset the device to factory default configuration while updating the firmware.");
            doFactoryCheckBox.UseVisualStyleBackColor = true;
            // 
            // usePeerCheckBox
            // 
            usePeerCheckBox.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            usePeerCheckBox.AutoSize = true;
            usePeerCheckBox.Location = new System.Drawing.Point(388, 229);
            usePeerCheckBox.Margin = new Padding(3, 12, 3, 3);
            usePeerCheckBox.Name = "usePeerCheckBox";
            usePeerCheckBox.Size = new System.Drawing.Size(121, 17);
            usePeerCheckBox.TabIndex = 7;
            usePeerCheckBox.Text = "Download from peer";
            toolTip.SetToolTip(usePeerCheckBox, @"Enabling this option allows the thin client(s) to download the appropriate firmware files from another thin client on the same network.");
            usePeerCheckBox.UseVisualStyleBackColor = true;
            usePeerCheckBox.CheckedChanged += new EventHandler(usePeerCheckBox_CheckedChanged);
            // 
            // selectHostButton
            // 
            selectHostButton.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            selectHostButton.Enabled = false;
            selectHostButton.Location = new System.Drawing.Point(408, 255);
            selectHostButton.Margin = new Padding(3, 6, 3, 3);
            selectHostButton.Name = "selectHostButton";
            selectHostButton.Size = new System.Drawing.Size(81, 23);
            selectHostButton.TabIndex = 8;
            selectHostButton.Text = "Select host...";
            toolTip.SetToolTip(selectHostButton, "Select a specific host from the target network.  All target client devices will download the firmware files from the selected host.");
            selectHostButton.UseVisualStyleBackColor = true;
            selectHostButton.Click += new EventHandler(selectHostButton_Click);
            // 
            // canDeferCheckBox
            // 
            canDeferCheckBox.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            canDeferCheckBox.AutoSize = true;
            canDeferCheckBox.Enabled = false;
            canDeferCheckBox.Location = new System.Drawing.Point(388, 69);
            canDeferCheckBox.Margin = new Padding(3, 9, 3, 3);
            canDeferCheckBox.Name = "canDeferCheckBox";
            canDeferCheckBox.Size = new System.Drawing.Size(193, 17);
            canDeferCheckBox.TabIndex = 18;
            canDeferCheckBox.Text = "Allow user to postpone the upgrade";
            toolTip.SetToolTip(canDeferCheckBox, "Enable this to allow the user to postpone the firmware upgrade.");
            canDeferCheckBox.UseVisualStyleBackColor = true;
            canDeferCheckBox.CheckedChanged += new EventHandler(canDeferCheckBox_CheckedChanged);
            // 
            // acceptTimeoutLabel
            // 
            acceptTimeoutLabel.AutoSize = true;
            acceptTimeoutLabel.Enabled = false;
            acceptTimeoutLabel.Location = new System.Drawing.Point(405, 97);
            acceptTimeoutLabel.Name = "acceptTimeoutLabel";
            acceptTimeoutLabel.Size = new System.Drawing.Size(92, 13);
            acceptTimeoutLabel.TabIndex = 19;
            acceptTimeoutLabel.Text = "Auto-accept after:";
            toolTip.SetToolTip(acceptTimeoutLabel, "Amount of time in seconds before the prompt is automatically accepted and the upgrade proceeds\r\nunless the user postpones.  (Default: 30 seconds, Max: 120 seconds)");
            // 
            // acceptTimeoutNumericUpDown
            // 
            acceptTimeoutNumericUpDown.Enabled = false;
            acceptTimeoutNumericUpDown.Location = new System.Drawing.Point(503, 95);
            acceptTimeoutNumericUpDown.Margin = new Padding(3, 6, 3, 3);
            acceptTimeoutNumericUpDown.Maximum = new decimal(new int[] { 120, 0, 0, 0 });
            acceptTimeoutNumericUpDown.Name = "acceptTimeoutNumericUpDown";
            acceptTimeoutNumericUpDown.Size = new System.Drawing.Size(56, 20);
            acceptTimeoutNumericUpDown.TabIndex = 20;
            toolTip.SetToolTip(acceptTimeoutNumericUpDown, "Amount of time in seconds before the prompt is automatically accepted and the upgrade proceeds\r\nunless the user postpones.  (Default: 30 seconds, Max: 120 seconds)");
            acceptTimeoutNumericUpDown.Value = new decimal(new int[] { 30, 0, 0, 0 });
            acceptTimeoutNumericUpDown.EnabledChanged += new EventHandler(acceptTimeoutNumericUpDown_EnabledChanged);
            // 
            // idlePeriodNumericUpDown
            // 
            idlePeriodNumericUpDown.Enabled = false;
            idlePeriodNumericUpDown.Location = new System.Drawing.Point(485, 130);
            idlePeriodNumericUpDown.Margin = new Padding(3, 12, 3, 3);
            idlePeriodNumericUpDown.Maximum = new decimal(new int[] { 1440, 0, 0, 0 });
            idlePeriodNumericUpDown.Name = "idlePeriodNumericUpDown";
            idlePeriodNumericUpDown.Size = new System.Drawing.Size(56, 20);
            idlePeriodNumericUpDown.TabIndex = 23;
            toolTip.SetToolTip(idlePeriodNumericUpDown, "Wait until the device has not received user input (no mouse or keyboard activity) for the specified number\r\nof minutes before proceeding with upgrade. (Default: 0, Max: 1440)");
            idlePeriodNumericUpDown.EnabledChanged += new EventHandler(idlePeriodNumericUpDown_EnabledChanged);
            // 
            // onRebootCheckBox
            // 
            onRebootCheckBox.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            onRebootCheckBox.AutoSize = true;
            onRebootCheckBox.Enabled = false;
            onRebootCheckBox.Location = new System.Drawing.Point(388, 165);
            onRebootCheckBox.Margin = new Padding(3, 12, 3, 3);
            onRebootCheckBox.Name = "onRebootCheckBox";
            onRebootCheckBox.Size = new System.Drawing.Size(175, 17);
            onRebootCheckBox.TabIndex = 25;
            onRebootCheckBox.Text = "Perform upgrade on next reboot";
            toolTip.SetToolTip(onRebootCheckBox, "Enable this to perform the update on the next reboot.");
            onRebootCheckBox.UseVisualStyleBackColor = true;
            // 
            // idleCheckBox
            // 
            idleCheckBox.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            idleCheckBox.AutoSize = true;
            idleCheckBox.Enabled = false;
            idleCheckBox.Location = new System.Drawing.Point(388, 131);
            idleCheckBox.Name = "idleCheckBox";
            idleCheckBox.Size = new System.Drawing.Size(91, 17);
            idleCheckBox.TabIndex = 26;
            idleCheckBox.Text = "Run if idle for:";
            toolTip.SetToolTip(idleCheckBox, "Enable this to wait until the device has not received user input (no mouse or keyboard activity) for the specified number\r\nof minutes before proceeding with upgrade. (Default: 0, Max: 1440)");
            idleCheckBox.UseVisualStyleBackColor = true;
            idleCheckBox.CheckedChanged += new EventHandler(idleCheckBox_CheckedChanged);
            // 
            // selectedHostTextBox
            // 
            selectedHostTextBox.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            selectedHostTextBox.BorderStyle = BorderStyle.FixedSingle;
            selectedHostTextBox.Location = new System.Drawing.Point(408, 284);
            selectedHostTextBox.Name = "selectedHostTextBox";
            selectedHostTextBox.ReadOnly = true;
            selectedHostTextBox.Size = new System.Drawing.Size(184, 20);
            selectedHostTextBox.TabIndex = 10;
            // 
            // optionsSeparatorLabel
            // 
            optionsSeparatorLabel.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            optionsSeparatorLabel.BorderStyle = BorderStyle.Fixed3D;
            optionsSeparatorLabel.Location = new System.Drawing.Point(382, 55);
            optionsSeparatorLabel.Margin = new Padding(3);
            optionsSeparatorLabel.Name = "optionsSeparatorLabel";
            optionsSeparatorLabel.Size = new System.Drawing.Size(234, 2);
            optionsSeparatorLabel.TabIndex = 11;
            optionsSeparatorLabel.Text = "-----";
            // 
            // optionsLabel
            // 
            optionsLabel.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            optionsLabel.AutoSize = true;
            optionsLabel.Location = new System.Drawing.Point(385, 39);
            optionsLabel.Name = "optionsLabel";
            optionsLabel.Size = new System.Drawing.Size(43, 13);
            optionsLabel.TabIndex = 13;
            optionsLabel.Text = "Options";
            // 
            // dfvSeparatorLabel
            // 
            dfvSeparatorLabel.BorderStyle = BorderStyle.Fixed3D;
            dfvSeparatorLabel.Location = new System.Drawing.Point(382, 316);
            dfvSeparatorLabel.Margin = new Padding(3, 12, 3, 3);
            dfvSeparatorLabel.Name = "dfvSeparatorLabel";
            dfvSeparatorLabel.Size = new System.Drawing.Size(234, 2);
            dfvSeparatorLabel.TabIndex = 14;
            dfvSeparatorLabel.Text = "-----";
            // 
            // selectedFirmwareLabel
            // 
            selectedFirmwareLabel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            selectedFirmwareLabel.AutoSize = true;
            selectedFirmwareLabel.Location = new System.Drawing.Point(385, 351);
            selectedFirmwareLabel.Name = "selectedFirmwareLabel";
            selectedFirmwareLabel.Size = new System.Drawing.Size(91, 13);
            selectedFirmwareLabel.TabIndex = 15;
            selectedFirmwareLabel.Text = "Selected firmware";
            // 
            // selectedFirmwareTextBox
            // 
            selectedFirmwareTextBox.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            selectedFirmwareTextBox.BorderStyle = BorderStyle.FixedSingle;
            selectedFirmwareTextBox.HideSelection = false;
            selectedFirmwareTextBox.Location = new System.Drawing.Point(388, 367);
            selectedFirmwareTextBox.Name = "selectedFirmwareTextBox";
            selectedFirmwareTextBox.ReadOnly = true;
            selectedFirmwareTextBox.Size = new System.Drawing.Size(218, 20);
            selectedFirmwareTextBox.TabIndex = 16;
            // 
            // acceptTimeoutSecondsLabel
            // 
            acceptTimeoutSecondsLabel.AutoSize = true;
            acceptTimeoutSecondsLabel.Enabled = false;
            acceptTimeoutSecondsLabel.Location = new System.Drawing.Point(565, 97);
            acceptTimeoutSecondsLabel.Name = "acceptTimeoutSecondsLabel";
            acceptTimeoutSecondsLabel.Size = new System.Drawing.Size(47, 13);
            acceptTimeoutSecondsLabel.TabIndex = 21;
            acceptTimeoutSecondsLabel.Text = "seconds";
            // 
            // idleMinutesLabel
            // 
            idleMinutesLabel.AutoSize = true;
            idleMinutesLabel.Enabled = false;
            idleMinutesLabel.Location = new System.Drawing.Point(547, 134);
            idleMinutesLabel.Name = "idleMinutesLabel";
            idleMinutesLabel.Size = new System.Drawing.Size(43, 13);
            idleMinutesLabel.TabIndex = 24;
            idleMinutesLabel.Text = "minutes";
            // 
            // progressPanel
            // 
            progressPanel.Controls.Add(bodyPanel);
            progressPanel.Controls.Add(bannerPanel);
            progressPanel.Location = new System.Drawing.Point(66, 107);
            progressPanel.Name = "progressPanel";
            progressPanel.Size = new System.Drawing.Size(492, 233);
            progressPanel.TabIndex = 27;
            progressPanel.Visible = false;
            // 
            // bannerPanel
            // 
            bannerPanel.BackColor = System.Drawing.Color.FromArgb(34, 34, 34);
            bannerPanel.Controls.Add(logoPictureBox);
            bannerPanel.Controls.Add(progTitleLabel);
            bannerPanel.Dock = DockStyle.Top;
            bannerPanel.Location = new System.Drawing.Point(0, 0);
            bannerPanel.Name = "bannerPanel";
            bannerPanel.Size = new System.Drawing.Size(492, 60);
            bannerPanel.TabIndex = 0;
            // 
            // bodyPanel
            // 
            bodyPanel.BackColor = System.Drawing.Color.FromArgb(90, 90, 90);
            bodyPanel.Controls.Add(workProgressBar);
            bodyPanel.Controls.Add(progStatusLabel);
            bodyPanel.Controls.Add(progCancelButton);
            bodyPanel.Dock = DockStyle.Bottom;
            bodyPanel.Location = new System.Drawing.Point(0, 60);
            bodyPanel.Name = "bodyPanel";
            bodyPanel.Size = new System.Drawing.Size(492, 173);
            bodyPanel.TabIndex = 1;
            // 
            // progTitleLabel
            // 
            progTitleLabel.BackColor = System.Drawing.Color.Transparent;
            progTitleLabel.Dock = DockStyle.Fill;
            progTitleLabel.Font = new Font("Segoe UI Semibold", 16F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            progTitleLabel.ForeColor = System.Drawing.Color.FromArgb(242, 242, 242);
            progTitleLabel.Location = new System.Drawing.Point(0, 0);
            progTitleLabel.Margin = new Padding(2, 0, 2, 0);
            progTitleLabel.Name = "progTitleLabel";
            progTitleLabel.Size = new System.Drawing.Size(492, 60);
            progTitleLabel.TabIndex = 13;
            progTitleLabel.Text = "Fleet Console";
            progTitleLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            progTitleLabel.UseWaitCursor = true;
            // 
            // logoPictureBox
            // 
            logoPictureBox.BackColor = System.Drawing.Color.FromArgb(34, 34, 34);
            logoPictureBox.Image = Properties.Resources.small_logo_white_letters_transparent;
            logoPictureBox.Location = new System.Drawing.Point(7, 0);
            logoPictureBox.Name = "logoPictureBox";
            logoPictureBox.Size = new System.Drawing.Size(80, 60);
            logoPictureBox.SizeMode = PictureBoxSizeMode.AutoSize;
            logoPictureBox.TabIndex = 14;
            logoPictureBox.TabStop = false;
            logoPictureBox.UseWaitCursor = true;
            // 
            // workProgressBar
            // 
            workProgressBar.Location = new System.Drawing.Point(31, 58);
            workProgressBar.MarqueeAnimationSpeed = 25;
            workProgressBar.Name = "workProgressBar";
            workProgressBar.Size = new System.Drawing.Size(430, 30);
            workProgressBar.Step = 1;
            workProgressBar.Style = ProgressBarStyle.Marquee;
            workProgressBar.TabIndex = 4;
            // 
            // progStatusLabel
            // 
            progStatusLabel.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            progStatusLabel.AutoEllipsis = true;
            progStatusLabel.AutoSize = true;
            progStatusLabel.Font = new Font("Segoe UI Semibold", 12F, FontStyle.Bold);
            progStatusLabel.ForeColor = System.Drawing.Color.FromArgb(242, 242, 242);
            progStatusLabel.Location = new System.Drawing.Point(31, 30);
            progStatusLabel.Name = "progStatusLabel";
            progStatusLabel.Size = new System.Drawing.Size(100, 21);
            progStatusLabel.TabIndex = 3;
            progStatusLabel.Text = "Status text...";
            // 
            // progCancelButton
            // 
            progCancelButton.BackColor = System.Drawing.Color.FromArgb(221, 221, 221);
            progCancelButton.Enabled = false;
            progCancelButton.FlatStyle = FlatStyle.Flat;
            progCancelButton.Font = new Font("Segoe UI Semibold", 12F, FontStyle.Bold);
            progCancelButton.ForeColor = System.Drawing.Color.FromArgb(85, 85, 85);
            progCancelButton.Location = new System.Drawing.Point(205, 110);
            progCancelButton.Name = "progCancelButton";
            progCancelButton.Size = new System.Drawing.Size(85, 32);
            progCancelButton.TabIndex = 5;
            progCancelButton.Text = "&Cancel";
            progCancelButton.UseVisualStyleBackColor = false;
            progCancelButton.Visible = false;
            // 
            // fwObjectListView
            // 
            fwObjectListView.AllColumns.Add(olvItemColumn);
            fwObjectListView.AlternateRowBackColor = System.Drawing.Color.Silver;
            fwObjectListView.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left;
            fwObjectListView.BackColor = System.Drawing.Color.Gainsboro;
            fwObjectListView.CellEditUseWholeCell = false;
            fwObjectListView.Columns.AddRange(new ColumnHeader[] { olvItemColumn });
            fwObjectListView.Cursor = Cursors.Default;
            fwObjectListView.FullRowSelect = true;
            fwObjectListView.HideSelection = false;
            fwObjectListView.Location = new System.Drawing.Point(13, 29);
            fwObjectListView.Margin = new Padding(3, 3, 3, 6);
            fwObjectListView.Name = "fwObjectListView";
            fwObjectListView.Size = new System.Drawing.Size(359, 370);
            fwObjectListView.TabIndex = 9;
            fwObjectListView.UseAlternatingBackColors = true;
            fwObjectListView.UseCompatibleStateImageBehavior = false;
            fwObjectListView.View = View.Details;
            fwObjectListView.SelectedIndexChanged += new EventHandler(fwObjectListView_SelectedIndexChanged);
            fwObjectListView.MouseDoubleClick += new MouseEventHandler(fwObjectListView_MouseDoubleClick);
            // 
            // olvItemColumn
            // 
            olvItemColumn.AspectName = nameof(FirmwareInfo.Name);
            olvItemColumn.FillsFreeSpace = true;
            olvItemColumn.Text = "Firmware";
            olvItemColumn.Width = 330;
            // 
            // FirmwareDialog
            // 
            AcceptButton = applyFirmwareButton;
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            CancelButton = cancelButton;
            ClientSize = new System.Drawing.Size(624, 446);
            Controls.Add(progressPanel);
            Controls.Add(idleCheckBox);
            Controls.Add(onRebootCheckBox);
            Controls.Add(idleMinutesLabel);
            Controls.Add(idlePeriodNumericUpDown);
            Controls.Add(acceptTimeoutSecondsLabel);
            Controls.Add(acceptTimeoutNumericUpDown);
            Controls.Add(acceptTimeoutLabel);
            Controls.Add(canDeferCheckBox);
            Controls.Add(selectedFirmwareTextBox);
            Controls.Add(selectedFirmwareLabel);
            Controls.Add(fwObjectListView);
            Controls.Add(dfvSeparatorLabel);
            Controls.Add(optionsLabel);
            Controls.Add(optionsSeparatorLabel);
            Controls.Add(selectedHostTextBox);
            Controls.Add(selectHostButton);
            Controls.Add(usePeerCheckBox);
            Controls.Add(doFactoryCheckBox);
            Controls.Add(removeFirmwareButton);
            Controls.Add(headerLabel);
            Controls.Add(installFirmwareButton);
            Controls.Add(applyFirmwareButton);
            Controls.Add(cancelButton);
            FormBorderStyle = FormBorderStyle.SizableToolWindow;
            KeyPreview = true;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "FirmwareDialog";
            Text = "Firmware Packages";
            Load += new EventHandler(FirmwareDialog_Load);
            KeyDown += new KeyEventHandler(FirmwareDialog_KeyDown);
            ((ISupportInitialize)acceptTimeoutNumericUpDown).EndInit();
            ((ISupportInitialize)idlePeriodNumericUpDown).EndInit();
            progressPanel.ResumeLayout(false);
            bannerPanel.ResumeLayout(false);
            bannerPanel.PerformLayout();
            bodyPanel.ResumeLayout(false);
            bodyPanel.PerformLayout();
            ((ISupportInitialize)logoPictureBox).EndInit();
            ((ISupportInitialize)fwObjectListView).EndInit();
            ResumeLayout(false);
            PerformLayout();

        }
        #endregion

        /// <summary>
        /// Owns the tool tip and is disposed in Dispose.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private Button cancelButton;
        private Button applyFirmwareButton;
        private Button installFirmwareButton;
        private Label headerLabel;
        private Button removeFirmwareButton;
        private ToolTip toolTip;
        private CheckBox doFactoryCheckBox;
        private CheckBox usePeerCheckBox;
        private Button selectHostButton;
        /// <summary>
        /// Holds FirmwareInfo rows grouped by model; its selection drives Apply, the deferral
        /// options and the host button.
        /// </summary>
        private ObjectListView fwObjectListView;
        private OLVColumn olvItemColumn;
        private TextBox selectedHostTextBox;
        private Label optionsSeparatorLabel;
        private Label optionsLabel;
        private Label dfvSeparatorLabel;
        private Label selectedFirmwareLabel;
        private System.Windows.Forms.TextBox selectedFirmwareTextBox;
        private CheckBox canDeferCheckBox;
        private Label acceptTimeoutLabel;
        private NumericUpDown acceptTimeoutNumericUpDown;
        private Label acceptTimeoutSecondsLabel;
        private Label idleMinutesLabel;
        private NumericUpDown idlePeriodNumericUpDown;
        private CheckBox onRebootCheckBox;
        private CheckBox idleCheckBox;
        /// <summary>
        /// Overlay used only during installs; its title, status and progress bar are changed
        /// through the helper methods above.
        /// </summary>
        private System.Windows.Forms.Panel progressPanel;
        private System.Windows.Forms.Panel bodyPanel;
        private System.Windows.Forms.Panel bannerPanel;
        private System.Windows.Forms.Label progTitleLabel;
        private System.Windows.Forms.PictureBox logoPictureBox;
        /// <summary>
        /// Starts in marquee style until UpdateProgressPercentage receives a non-negative value.
        /// </summary>
        private ProgressBar workProgressBar;
        private System.Windows.Forms.Label progStatusLabel;
        private System.Windows.Forms.Button progCancelButton;
    }
}
