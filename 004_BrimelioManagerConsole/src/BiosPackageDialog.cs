/*
 * Lets the user list, install and remove BIOS packages held on the server, and in apply mode pick
 * one package (or several, if AllowMultiSelect is set) for a client, a client list or a group.
 * Each long task runs on a BackgroundWorker whose DoWork calls the RemotingClient singleton, while
 * the progress helpers move label and bar updates back to the UI thread through Invoke. Install
 * and removal both end by calling PopulateListView, which enumerates the packages again, filters
 * them against the target client's BIOS model when applying, and reselects any name stored through
 * the SelectedBiosName setter. After the dialog closes with OK, the caller reads
 * SelectedBiosPackage or SelectedBiosNames.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.IO;
using Brimelio.Manager.Client;
using Brimelio.Manager.Common;
using Brimelio.Manager.Settings;
using Brimelio.Manager.Toolkit;
using Brimelio.Manager.Logging;
using Brimelio.Controls;
using MVBFileSystem = Microsoft.VisualBasic.FileIO.FileSystem;
using MVBUIOption = Microsoft.VisualBasic.FileIO.UIOption;
using MVBUICancelOption = Microsoft.VisualBasic.FileIO.UICancelOption;

namespace Brimelio.Manager.Console
{
    /// <summary>
    /// Dialog for managing BIOS packages.
    /// </summary>
    public partial class BiosPackageDialog : Form
    {
        /// <summary>
        /// True only in apply mode. It turns on the compatibility filter and group collapsing in
        /// PopulateListView and keeps the apply controls visible.
        /// </summary>
        private bool applying;
        /// <summary>
        /// Holds the list passed to the IEnumerable constructor, copied with ToList; null when that
        /// constructor got null or another constructor was used.
        /// </summary>
        private List<ThinClient> clientList;
        /// <summary>
        /// Target client for the compatibility filter. The tcId constructor fetches it, and the
        /// list constructor takes the first element; it stays null for the group constructor or an
        /// empty list, and then no filtering happens.
        /// </summary>
        private ThinClient client;
        private ThinClientGroup tcGroup;
        /// <summary>
        /// Filled by the enumeration worker and then pruned in place on the UI thread before it is
        /// handed to the list view.
        /// </summary>
        private List<BiosInfo> biosPackageList;
        /// <summary>
        /// A name waiting to be selected. PopulateListView consumes it once and sets it back to
        /// null, whether or not a matching package was found.
        /// </summary>
        private string setBiosNameValue;
        private RemotingClient rem = RemotingClient.Instance;
        /// <summary>
        /// Starts true, so the property reports true until BiosPackageDialog_Load replaces it with
        /// the server's answer.
        /// </summary>
        private bool hasManageBiosPackagesPrivilege = true;

        /// <summary>
        /// Empty constructor used by visual studio.
        /// </summary>
        public BiosPackageDialog(bool apply = false)
        {
            // Designer controls must exist before the block below changes their visibility and
            // size.
            this.InitializeComponent();

            // Assigns the field and tests it in one step. In browse mode the apply-only controls
            // are hidden, and the list grows from 320 to 373 pixels high, so its bottom moves from
            // 349 to 402, just above the buttons at 411.
            if (!(this.applying = apply)) {
                this.headerLabel.Visible = false;
                this.applyBiosPackageButton.Visible = false;
                this.cancelButton.Text = "Close";
                this.selectedBiosPackageLabel.Visible = false;
                this.selectedBiosPackageTextBox.Visible = false;
                this.biosPackageObjectListView.Size = new System.Drawing.Size(599, 373);
            }
        }

        /// <summary>
        /// Create a new instance of the BiosPackageDialog.
        /// </summary>
        /// <param name="tcId">The id of the <see cref="ThinClient"/>.</param>
        public BiosPackageDialog(string tcId, bool apply = false) : this(apply)
        {
            // Makes a remoting call during construction, so the client is known before Load starts
            // the enumeration.
            this.client = this.rem.ThinClient_Get(tcId);
        }

        /// <summary>
        /// Create a new instance of the BiosPackageDialog.
        /// </summary>
        /// <param name="grp">The <see cref="ThinClientGroup"/> to update.</param>
        public BiosPackageDialog(ThinClientGroup grp, bool apply = false) : this(apply)
        {
            // Only the group is stored; client stays null, so the list is not filtered by model
            // for a group.
            this.tcGroup = grp;
        }

        /// <summary>
        /// Create a new instance of the BiosPackageDialog.
        /// </summary>
        /// <param name="clients">The <see cref="ThinClient"/>s to update.</param>
        public BiosPackageDialog(IEnumerable<ThinClient> clients, bool apply = false) : this(apply)
        {
            // A null sequence leaves both fields null. An empty one gives an empty list and a null
            // client.
            this.clientList = clients != null ? clients.ToList() : null;
            // Only the first client's BIOS model decides which packages are shown as compatible.
            this.client = this.clientList != null ? this.clientList.FirstOrDefault() : null;
        }

        /// <summary>
        /// Returns a value indicating whether the user has privilege to manage BIOS packages.
        /// </summary>
        public bool HasManageBiosPackagesPrivilege { get { return this.hasManageBiosPackagesPrivilege; } }
        /// <summary>
        /// The <see cref="BiosInfo"/> selected by the user; Null if none is selected.
        /// </summary>
        public BiosInfo SelectedBiosPackage { get { return this.biosPackageObjectListView.SelectedObject as BiosInfo; } }
        /// <summary>
        /// The name of <see cref="SelectedBiosPackage"/>; or <see cref="String.Empty"/> if none is selected.
        /// </summary>
        public string SelectedBiosName
        {
            // Reads the live selection, while the setter only stores a pending name; a value that
            // was set is not returned here until PopulateListView has selected it.
            get { return this.SelectedBiosPackage == null ? String.Empty : this.SelectedBiosPackage.Name; }
            set { this.setBiosNameValue = value; }
        }
        /// <summary>
        /// Returns a list of the names of all selected <see cref="BiosInfo"/>.
        /// </summary>
        public List<string> SelectedBiosNames { get { return this.biosPackageObjectListView.SelectedObjects.Cast<BiosInfo>().Select(i => { return i.Name;  }).ToList(); } }
        /// <summary>
        /// Get/Set whether the user can select more than one <see cref="BiosInfo"/>.
        /// </summary>
        public bool AllowMultiSelect { get; set; }
        /// <summary>
        /// Get/Set the text for the 'OK/Select/etc' button.
        /// </summary>
        public string AcceptButtonText
        {
            // The setter marshals onto the UI thread because it can be called from a worker
            // thread.
            get { return this.applyBiosPackageButton.Text; }
            set
            {
                if (this.InvokeRequired) {
                    this.Invoke(new MethodInvoker(() => { this.applyBiosPackageButton.Text = value; }));
                } else {
                    this.applyBiosPackageButton.Text = value;
                }
            }
        }

        /// <summary>
        /// Populate the list view with the current list of BIOS packages.
        /// </summary>
        private void PopulateListView()
        {
            // Runs the whole method again on the UI thread, so the progress panel and worker are
            // always set up from there.
            if (this.biosPackageObjectListView.InvokeRequired) {
                this.Invoke(new MethodInvoker(() => { this.PopulateListView(); }));
                return;
            }

            this.UpdateProgressMessage("Enumerating BIOS packages...");
            // The panel stays up until the finally block in RunWorkerCompleted hides it, on both
            // success and failure.
            this.SetProgressVisibility(true, ProgressBarStyle.Marquee);

            BackgroundWorker worker = new BackgroundWorker();
            worker.DoWork += (o, e) =>
            {
                // Runs on a pool thread. A null result from the server becomes an empty list, so
                // later steps never see null from this path.
                this.biosPackageList = this.rem.Bios_EnumInstalled() ?? new List<BiosInfo>();
            };
            worker.RunWorkerCompleted += (o, e) =>
            {
                try {
                    // A failed or null enumeration returns early, but the finally block
                    // still ends the update and hides the progress panel, so the list view keeps
                    // whatever objects it showed before.
                    if (e.Error != null || this.biosPackageList == null) { return; }

                    // filter out incompatible BIOS packages...
                    if (this.applying && this.client != null) {
                        // A client with no BIOS model empties the whole list, so nothing can be
                        // applied to it. Otherwise only packages that report IsCompatibleWith for
                        // that model are kept.
                        if (StringExtensions.IsEmpty(this.client.BiosModel)) {
                            this.biosPackageList.Clear();
                        } else {
                            this.biosPackageList.RemoveAll(b => { return !b.IsCompatibleWith(this.client.BiosModel); });
                        } // END else...
                    } // END if...

                    // update the list view...
                    this.biosPackageObjectListView.BeginUpdate();
                    // Shows the already-filtered list. In browse mode or without a client, every
                    // installed package is listed.
                    this.biosPackageObjectListView.SetObjects(this.biosPackageList, preserveState: true);

                    // select the installed BIOS...
                    if (!StringExtensions.IsEmpty(this.setBiosNameValue)) {
                        // Matches names without regard to case, and the first match wins. For
                        // example, a stored "ABC" would select a package named "abc".
                        BiosInfo info = this.biosPackageObjectListView.Objects.Cast<BiosInfo>().FirstOrDefault(i => { return i.Name.EqualsIgnoreCase(this.setBiosNameValue); });
                        if (info != null) {
                            this.biosPackageObjectListView.SelectObject(info);
                            this.biosPackageObjectListView.EnsureModelVisible(info);
                        }
                        // Cleared even when no match was found, so a stale name is never applied
                        // on a later refresh.
                        this.setBiosNameValue = null;
                    } // END if...

                    // expand the group that matches the client's BIOS model...
                    BiosModel model;
                    // Groups exist because Load sets the model column as AlwaysGroupByColumn. The
                    // groups are walked only in apply mode with a known client.
                    if (this.applying && this.client != null && this.biosPackageObjectListView.OLVGroups != null && this.biosPackageObjectListView.OLVGroups.Count > 0) {
                        foreach (OLVGroup group in this.biosPackageObjectListView.OLVGroups) {
                            // Only group keys that parse as a BiosModel are touched; other groups
                            // keep their collapsed state.
                            if (group.Key != null && BiosModel.TryParse(group.Key as string, out model) && model != null) {
                                // Expands only the groups whose model matches the client. The
                                // client's BIOS model is used when it is set, otherwise its
                                // general Model.
                                group.Collapsed = !model.Matches(!StringExtensions.IsEmpty(this.client.BiosModel) ? this.client.BiosModel : this.client.Model);
                            } // END if...
                        } // END for...
                    } // END if...
                    this.biosPackageObjectListView.Update();
                } catch (Exception ex) {
                    // A failure while filling the list is logged and not rethrown, so the finally
                    // block still restores the UI.
                    ConsoleLog.LogException(ex, true);
                } finally {
                    this.biosPackageObjectListView.EndUpdate();
                    this.UpdateProgressMessage("Enumerating BIOS packages complete.");
                    this.SetProgressVisibility(false, ProgressBarStyle.Marquee);
                    // Resets any wait cursor left by install or removal, which call this method
                    // from their completed handlers.
                    this.Cursor = Cursors.Default;
                }
            };
            worker.RunWorkerAsync();
        }

        /// <summary>
        /// Copy the specified file to the image repository.
        /// </summary>
        /// <param name="filepath">The path to the file to copy into the repository.</param>
        /// <returns>The local path to the copied file in the repository.</returns>
        private string CopyFileToRep(string filepath, string repSubfolder = "")
        {
            // Shares its copy rules with CopyFilesToRep but handles one file, can target a
            // subfolder, and returns a path relative to the repository.
            try {
                bool isLocalHost = ConsoleSettings.Instance.IsLocalHost;
                // The UNC share path with the subfolder added is what source directories are
                // compared against, so files already on the share are not copied again.
                string shareRoot = Path.Combine(this.rem.Share_GetUncPath(), repSubfolder);
                // On the server machine itself, files go straight into the local share folder;
                // anywhere else, they go through the UNC path.
                string localRoot = !isLocalHost ? shareRoot : Path.Combine(ShareSettings.Instance.SharePath, repSubfolder);

                // Checked after the roots are built, so an empty path still costs the remoting
                // call. The ArgumentException is logged and rethrown by the outer catch.
                if (filepath.IsEmpty()) { throw new ArgumentException("The specified filepath is either null or empty.", "filepath"); }
                if (!Directory.Exists(localRoot)) { Directory.CreateDirectory(localRoot); }

                FileInfo source = new FileInfo(filepath);
                // The copy is skipped when the file already sits in the share root or, on the
                // server machine, in the local root; only its name is returned then.
                if (!source.DirectoryName.EqualsIgnoreCase(shareRoot)) {
                    if (!isLocalHost || (isLocalHost && !source.DirectoryName.EqualsIgnoreCase(localRoot))) {
                        FileInfo dest = new FileInfo(Path.Combine(localRoot, source.Name));
                        try {
                            // An existing destination is overwritten when either creation time
                            // or length differs; a file matching on both is treated as
                            // already present and left alone.
                            if (!dest.Exists || (dest.Exists && (source.CreationTime != dest.CreationTime || source.Length != dest.Length))) {
                                // Uses the Visual Basic copy with all shell dialogs, so the user
                                // sees progress and can cancel. A cancel raises
                                // OperationCanceledException, which the install worker turns into
                                // a cancelled run.
                                MVBFileSystem.CopyFile(source.FullName, dest.FullName, MVBUIOption.AllDialogs, MVBUICancelOption.ThrowException);
                            }
                        } catch (System.OperationCanceledException ex) {
                            // Each failure is reported in a message box here, logged again by the
                            // outer catch, and then passed on to the caller.
                            MessageBox.Show(this, string.Format("Copy {0} to ImageStore ({1}) canceled.", Path.GetFileName(filepath), localRoot), "Copy File Canceled", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation);
                            throw ex;
                        } catch (Exception ex) {
                            MessageBox.Show(this, string.Format("Error occurred while copying file to server repository. ({0})", ex.Message), "File Copy Error", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
                            throw ex;
                        } // END try/catch...
                    } // END if...
                } // END if...

                // The return value is relative to the repository. With the default empty
                // subfolder, "C:\x\bios.zip" gives "bios.zip"; with subfolder "sub" it gives
                // "sub\bios.zip".
                return Path.Combine(repSubfolder, source.Name);
            } catch (Exception ex) {
                ConsoleLog.LogException(ex, true, messageOrFormat: "Failed to copy file to server repository.");
                throw ex;
            }
        }

        /// <summary>
        /// Copy the specified files to the image repository.
        /// </summary>
        /// <param name="filepaths">An array of paths to the files to copy into the repository.</param>
        /// <returns>An array of local paths to the copied files in the repository.</returns>
        private string[] CopyFilesToRep(params string[] filepaths)
        {
            // Gathers the bare file names, without folders, in input order, one for each non-empty
            // path.
            List<string> favorites = new List<string>();
            try {
                bool isLocalHost = ConsoleSettings.Instance.IsLocalHost;
                string shareRoot = this.rem.Share_GetUncPath();
                string localRoot = !isLocalHost ? shareRoot : ShareSettings.Instance.SharePath;

                // A null or empty array skips the loop and returns an empty array.
                for (int i = 0; filepaths != null && filepaths.Length > 0 && i < filepaths.Length; i++) {
                    // Empty entries are skipped and add nothing to the result, so the output can
                    // be shorter than the input.
                    if (filepaths[i].IsEmpty()) { continue; }
                    // Checked on every pass, so the folder is created only when the first real
                    // file needs it.
                    if (!Directory.Exists(localRoot)) { Directory.CreateDirectory(localRoot); }

                    FileInfo source = new FileInfo(filepaths[i]);
                    if (!(source.DirectoryName.EqualsIgnoreCase(shareRoot))) {
                        if (!isLocalHost || (isLocalHost && !source.DirectoryName.EqualsIgnoreCase(localRoot))) {
                            FileInfo dest = new FileInfo(Path.Combine(localRoot, source.Name));
                            try {
                                // Same overwrite rule as in CopyFileToRep: creation time and
                                // length must both match for the copy to be skipped.
                                if (!dest.Exists || (dest.Exists && (source.CreationTime != dest.CreationTime || source.Length != dest.Length))) {
                                    MVBFileSystem.CopyFile(source.FullName, dest.FullName, MVBUIOption.AllDialogs, MVBUICancelOption.ThrowException);
                                }
                            } catch (System.OperationCanceledException ex) {
                                MessageBox.Show(string.Format("Copy {0} to ImageStore ({1}) canceled.", Path.GetFileName(filepaths[i]), localRoot), "Copy File Canceled", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation);
                                throw ex;
                            } catch (Exception ex) {
                                MessageBox.Show(string.Format("Error occurred while copying file to server repository. ({0})", ex.Message), "File Copy Error", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
                                throw ex;
                            }
                        } // END if...
                    } // END if...

                    // Added whether the file was copied, skipped as already present, or already in
                    // the share.
                    favorites.Add(source.Name);
                } // END for...

                return favorites.ToArray();
            } catch (Exception ex) {
                ConsoleLog.LogException(ex, true, messageOrFormat: "Failed to copy file to server repository.");
                throw ex;
            }
        }

        /// <summary>
        /// Called when the dialog is loading.
        /// </summary>
        private void BiosPackageDialog_Load(object sender, EventArgs e)
        {
            // Asks the server once per load. The install and remove buttons below follow this
            // answer.
            this.hasManageBiosPackagesPrivilege = this.rem.HasPrivilege(Brimelio.Manager.Remoting.AccessControl.Privilege.ManageBiosPackages, 0);
            this.installBiosPackageButton.Enabled = this.HasManageBiosPackagesPrivilege;
            this.removeBiosPackageButton.Enabled = this.HasManageBiosPackagesPrivilege;

            // Must be set before PopulateListView, because the group collapsing there depends on
            // groups keyed by model.
            this.biosPackageObjectListView.AlwaysGroupByColumn = this.olvBiosModelColumn;
            this.PopulateListView();

            this.biosPackageObjectListView.Focus();
        }

        /// <summary>
        /// Called when the user is pressing a key while overall dialog has focus.
        /// </summary>
        private void BiosPackageDialog_KeyDown(object sender, KeyEventArgs e)
        {
            // The designer sets KeyPreview, so the form sees keys before the list does. Delete
            // counts only while the list has focus, and Handled stops the list from also handling
            // the key.
            if (this.biosPackageObjectListView.Focused && e.KeyCode == Keys.Delete) {
                e.Handled = true;
                // Goes through the same confirmation prompt as the Remove button. Null arguments
                // are fine because the handler does not read them.
                this.removeButton_Click(null, null); // delete the currently selected BIOS package(s)...
            } // END if...
        }

        /// <summary>
        /// Called when an image item is double clicked.
        /// </summary>
        private void biosPackageObjectListView_MouseDoubleClick(object sender, MouseEventArgs e)
        {
                // Only a double click on an actual row closes the dialog; a click on empty space
                // does nothing.
                ListViewHitTestInfo info = this.biosPackageObjectListView.HitTest(e.Location);
                if (info != null && info.Item != null) {
                    // Selects the clicked row, so SelectedBiosPackage reads that package once the
                    // dialog has closed with OK.
                    info.Item.Selected = true;
                    this.DialogResult = DialogResult.OK;
                    this.Close();
                } // END if...
        }

        /// <summary>
        /// Called when the BIOS package list's selection changes.
        /// </summary>
        private void fbiosPackageObjectListView_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (this.InvokeRequired) {
                this.Invoke(new MethodInvoker(() => { this.fbiosPackageObjectListView_SelectedIndexChanged(sender, e); }));
                return;
            }

            // With multi-select, any selection enables Apply. Otherwise Apply needs
            // SelectedBiosPackage to be non-null.
            if (this.AllowMultiSelect) {
                this.applyBiosPackageButton.Enabled = this.biosPackageObjectListView.SelectedObjects.Count > 0;
            } else {
                this.applyBiosPackageButton.Enabled = this.SelectedBiosPackage != null;
            } // END else...

            // Shows an empty string when nothing is selected, following the SelectedBiosName
            // getter.
            this.selectedBiosPackageTextBox.Text = this.SelectedBiosName;
        }

        #region-- Progress Helper Methods --

        /// <summary>
        /// Set whether the progress panel is visible or not.
        /// </summary>
        private void SetProgressVisibility(bool visible, ProgressBarStyle barStyle = ProgressBarStyle.Marquee)
        {
            if (this.InvokeRequired) {
                this.Invoke(new MethodInvoker(() => { this.SetProgressVisibility(visible, barStyle); }));
            } else {
                // The style is set before the panel is shown, so it does not appear first with the
                // old style.
                this.workProgressBar.Style = barStyle;
                this.progressPanel.Visible = visible;
                // Forces a repaint right away, because callers change the panel between steps of
                // blocking work.
                this.Update();
            } // END if...
        }

        /// <summary>
        /// Update the progress title.
        /// </summary>
        /// <param name="title">The new title text.</param>
        private void SetProgressTitle(string title)
        {
            // Blank or whitespace titles are ignored, and the previous title stays.
            if (!string.IsNullOrWhiteSpace(title)) {
                if (this.InvokeRequired) {
                    this.Invoke(new MethodInvoker(() => { this.SetProgressTitle(title); }));
                } else {
                    this.progTitleLabel.Text = title;
                    this.Update();
                } // END if...
            } // END if...
        }

        /// <summary>
        /// Update thep progress message.
        /// </summary>
        private void UpdateProgressMessage(string formatOrText, params object[] args)
        {
            if (this.InvokeRequired) {
                this.Invoke(new MethodInvoker(() => { this.UpdateProgressMessage(formatOrText, args); }));
                return;
            }

            // Formats only when arguments are given. For example, "Step {0}" with 2 shows "Step
            // 2", while text without arguments is shown as is, braces included. Empty text clears
            // the label.
            this.progStatusLabel.Text = !StringExtensions.IsEmpty(formatOrText) ? ((args != null && args.Length > 0) ? string.Format(formatOrText, args) : formatOrText) : string.Empty;
            this.Update();
        }

        /// <summary>
        /// Update the progress bar percentage and optionally the current task text.
        /// </summary>
        private void UpdateProgressPercentage(int percentValue, string formatOrText, params object[] args)
        {
            if (this.InvokeRequired) {
                this.Invoke(new MethodInvoker(() => { this.UpdateProgressPercentage(percentValue, formatOrText, args); }));
                return;
            }
            // Maximum is reset to 100 on every call, so percentValue is always read as a
            // percentage.
            this.workProgressBar.Maximum = 100;
            // Zero or more switches the bar to Continuous and clamps the value at 100; a negative
            // value switches back to Marquee.
            if (percentValue >= 0) {
                if (this.workProgressBar.Style != ProgressBarStyle.Continuous) { this.workProgressBar.Style = ProgressBarStyle.Continuous; }
                this.workProgressBar.Value = percentValue < 100 ? percentValue : 100;
            } else {
                this.workProgressBar.Style = ProgressBarStyle.Marquee;
            }
            this.Update();
            // The message is always updated too; an empty text clears the status label.
            this.UpdateProgressMessage(formatOrText, args);
        }

        #endregion-- Progress Helper Methods --

        /// <summary>
        /// Install a new firmware package.
        /// </summary>
        private void installButton_Click(object sender, EventArgs e)
        {
            // Hides any progress panel that is still showing before the repository check and the
            // file prompt.
            this.SetProgressVisibility(false, ProgressBarStyle.Marquee);

            // Nothing is installed unless the server reports it can recover; otherwise the user is
            // warned and the method returns.
            if (!this.rem.Recovery_CanRecover()) {
                MessageBox.Show("Unable to perform this action, please verify that the share \"ImageStore\" is available on your server.", "Image repository", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation);
                return;
            } // END if...

            // prompt the user to for the BIOS package to install...
            using (OpenFileDialog dialog = new OpenFileDialog() {
                Title = "Select BIOS Package To Install",
                InitialDirectory = this.rem.Share_GetUncPath(),
                Multiselect = true,
                Filter = "All Files (*.*)|*.*",
                FilterIndex = 1,
                CheckFileExists = true,
                CheckPathExists = true
            }) {
                // An empty result returns here, which also means the step size below never divides
                // by zero.
                if (DialogResult.OK != dialog.ShowDialog() || dialog.FileNames.Length < 1) { return; }

                this.Cursor = Cursors.WaitCursor;
                string lastBiosFile = null;
                BackgroundWorker worker = new BackgroundWorker();
                worker.DoWork += (o, a) =>
                {
                    BackgroundWorker wrkr = o as BackgroundWorker;
                    try {
                        this.SetProgressTitle("BIOS Package Install");
                        this.UpdateProgressMessage((dialog.FileNames.Length == 1) ? "Installing BIOS package '" + dialog.SafeFileNames[0] + "'..." : "Installing BIOS packages...");
                        this.SetProgressVisibility(true, ProgressBarStyle.Marquee);

                        // The step size is 100 divided by the file count, with integer division.
                        // For 3 files the step is 33, and each file adds 6, 13 and 13, so p
                        // reaches 32, 64 and 96. The final update then jumps to 100.
                        for (int f = 0, p = 0, i = (100/dialog.FileNames.Length); f < dialog.FileNames.Length; f++) {
                            FileInfo fInfo = new FileInfo(dialog.FileNames[f]);
                            // Holds the full path of the file being handled, so an error message
                            // can name it.
                            a.Result = lastBiosFile = fInfo.FullName;

                            this.UpdateProgressPercentage(p, "Installing BIOS \"" + fInfo.Name + "\"...");
                            if (wrkr.CancellationPending) {
                                a.Cancel = true;
                                return;
                            }

                            if (this.rem.Bios_IsInstalled(fInfo.Name)) {
                                // Yes overwrites the package, No skips this file, and Cancel ends
                                // the loop.
                                DialogResult result = Brimelio.Controls.MmcMessageBox.Show("The selected BIOS package '" + fInfo.Name + "' has already been installed into the repository.\r\n\r\nDo you wish to overwrite the existing files?", "Overwrite Existing BIOS Package", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
                                if (result == DialogResult.No) {
                                    // A skipped file still moves the bar forward by one whole
                                    // step, so later files start at their usual place.
                                    p += i; continue;
                                } else if (result == DialogResult.Cancel) {
                                    // Returns without setting Cancel, so Result still holds this
                                    // file's path. The completed handler then stores that path as
                                    // the name to select.
                                    return;
                                }
                            }
                            if (wrkr.CancellationPending) {
                                a.Cancel = true;
                                return;
                            }

                            this.UpdateProgressPercentage(p += (int)(i * .20), "Preparing \"" + fInfo.Name + "\"...");
                            // A failed or cancelled copy throws out of the loop. Cancellation is
                            // caught below and marks the run cancelled; other errors reach the
                            // completed handler through Error.
                            string localFav = this.CopyFileToRep(dialog.FileNames[f]);
                            if (wrkr.CancellationPending) {
                                a.Cancel = true;
                                return;
                            }

                            // The extension changes only the status text; Bios_Install gets the
                            // same relative path either way.
                            if (fInfo.Extension.Equals(".tar", StringComparison.OrdinalIgnoreCase) || fInfo.Extension.Equals(".gz", StringComparison.OrdinalIgnoreCase) || fInfo.Extension.Equals(".zip", StringComparison.OrdinalIgnoreCase)) {
                                this.UpdateProgressPercentage(p += (int)(i * .40), "Extracting \"" + fInfo.Name + "\" to repository...");
                            } else {
                                this.UpdateProgressPercentage(p += (int)(i * .40), "Copying \"" + fInfo.Name + "\" to repository...");
                            }
                            // Receives the repository-relative name returned by CopyFileToRep, not
                            // the local path the user picked.
                            this.rem.Bios_Install(localFav); // will be extracted and installed to the appropriate control class...
                            if (wrkr.CancellationPending) {
                                a.Cancel = true;
                                return;
                            }
                            this.UpdateProgressPercentage(p += (int)(i * .40), "Install \"" + fInfo.Name + "\" complete.");
                        } // END for...

                        // Jumps the bar to 100, covering the points lost to integer rounding.
                        this.UpdateProgressPercentage(this.workProgressBar.Maximum, ((dialog.FileNames.Length > 1) ? "Finished installing BIOS pacakages." : "Finished installing BIOS package."));
                        // Overwrites the path, so a normal run ends with true and nothing is
                        // preselected.
                        a.Result = true;
                    } catch (System.OperationCanceledException) { a.Cancel = true; }
                };
                worker.RunWorkerCompleted += (o, a) =>
                {
                    // The cursor is reset whatever the outcome, on the UI thread.
                    if (this.InvokeRequired) {
                        this.Invoke(new MethodInvoker(() => { this.Cursor = Cursors.Default; }));
                    } else {
                        this.Cursor = Cursors.Default;
                    } // END if...

                    if (!a.Cancelled) {
                        if (a.Error != null) {
                            // a.Error carries any exception except OperationCanceledException;
                            // lastBiosFile names the file being handled when it failed.
                            MmcMessageBox.Show(string.Format("Failed to install the BIOS package '{0}'.\r\n\r\n({1})", lastBiosFile, a.Error), "Cannot Install BIOS Package", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                        } else if (a.Result != null) {
                            if (a.Result is bool) {
                                if (!(bool)a.Result) { MmcMessageBox.Show("Failed to install BIOS package(s).", "Cannot Install BIOS Package", MessageBoxButtons.OK, MessageBoxIcon.Exclamation); }
                            } else if (a.Result is string) {
                                this.SelectedBiosName = (a.Result as string); // remember the last BIOS installed by default...
                            }
                        }
                    } // END if...
                    this.SetProgressVisibility(false, ProgressBarStyle.Marquee);
                    // Always refreshes, even after a cancel or an error, so the list shows what
                    // the server now has.
                    this.PopulateListView();
                };
                worker.RunWorkerAsync();
                // RunWorkerAsync returns at once, so this runs while the worker is still going;
                // the completed handler sets the cursor again when it ends.
                this.Cursor = Cursors.Default;
            } // END using dialog...
        }

        /// <summary>
        /// Remove the selected firmware package.
        /// </summary>
        private void removeButton_Click(object sender, EventArgs e)
        {
            // Returns quietly with nothing selected, so the step size below never divides by zero.
            if (this.biosPackageObjectListView.SelectedObjects.Count == 0) { return; }
            // The prompt text and title become plural when more than one package is selected.
            if (DialogResult.OK == MessageBox.Show(this, "Are you certain you wish to remove the selected BIOS package" + ((this.biosPackageObjectListView.SelectedObjects.Count > 1) ? "s?" : "?"), "Remove BIOS Package" + ((this.biosPackageObjectListView.SelectedObjects.Count > 1) ? "s" : string.Empty), MessageBoxButtons.OKCancel, MessageBoxIcon.Warning)) {
                this.Cursor = Cursors.WaitCursor;
                string lastBiosName = null;
                List<BiosInfo> selected = this.biosPackageObjectListView.SelectedObjects.Cast<BiosInfo>().ToList();
                BackgroundWorker worker = new BackgroundWorker();
                worker.DoWork += (o, a) =>
                {
                    BackgroundWorker wrkr = o as BackgroundWorker;
                    try {
                        this.SetProgressTitle("BIOS Package Removal");
                        this.UpdateProgressMessage((selected.Count > 1) ? "Removing BIOS packages..." : "Removing BIOS package...");
                        this.SetProgressVisibility(true, ProgressBarStyle.Marquee);

                        // The selection is captured on the UI thread before the worker starts, so
                        // changing the selection while removal runs does not change which items
                        // the loop reaches. With one item i is 100.
                        for (int f = 0, p = 0, i = (100/selected.Count); f < selected.Count; f++) {
                            BiosInfo info = selected[f];
                            // Remembered before the remoting call, so an error message names the
                            // package that failed.
                            a.Result = lastBiosName = info.Name;
                            
                            if (wrkr.CancellationPending) {
                                a.Cancel = true;
                                return;
                            }

                            this.UpdateProgressPercentage(p, "Removing \"" + info.Name + "\"...");
                            // Removes packages one by one. If one throws, the rest are not tried,
                            // but packages already removed stay removed.
                            this.rem.Bios_Remove(info.Name);
                            // Each package adds one whole step. For 3 packages p goes 33, 66, 99,
                            // and the line after the loop sets it to 100.
                            this.UpdateProgressPercentage(p += (int)(i * 1.00), "Removed \"" + info.Name + "\".");
                        } // END for...

                        this.UpdateProgressPercentage(this.workProgressBar.Maximum, "Finished removing BIOS pacakage(s).");
                        // Replaces the last name with true, so a completed removal leaves nothing
                        // to reselect.
                        a.Result = true;
                    } catch (System.OperationCanceledException) { a.Cancel = true; }
                };
                worker.RunWorkerCompleted += (o, a) =>
                {
                    if (this.InvokeRequired) {
                        this.Invoke(new MethodInvoker(() => { this.Cursor = Cursors.Default; }));
                    } else {
                        this.Cursor = Cursors.Default;
                    } // END if...

                    if (!a.Cancelled) {
                        if (a.Error != null) {
                            MmcMessageBox.Show(string.Format("Failed to remove the BIOS package '{0}'.\r\n\r\n({1})", lastBiosName, a.Error), "Cannot Remove BIOS Package", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                        } else if (a.Result != null) {
                            if (a.Result is bool) {
                                if (!(bool)a.Result) { MmcMessageBox.Show("Failed to remove BIOS package(s).", "Cannot remove BIOS Package", MessageBoxButtons.OK, MessageBoxIcon.Exclamation); }
                            } else if (a.Result is string) {
                                // Reached only when the run stopped before setting true, so the
                                // name of the last package handled is stored for reselection.
                                this.SelectedBiosName = (a.Result as string); // remember the last BIOS removed by default...
                            }
                        }
                    } // END if...

                    this.SetProgressVisibility(false, ProgressBarStyle.Marquee);
                    // Refreshes the list so removed packages disappear, whatever the outcome.
                    this.PopulateListView();
                };
                worker.RunWorkerAsync();
                this.Cursor = Cursors.Default;
            } // END ask for confirmation...
        }

        /// <summary>
        /// Process the selected item(s).
        /// </summary>
        private void okButton_Click(object sender, EventArgs e)
        {
            // Warns and keeps the dialog open with nothing selected; Enter can reach here because
            // this button is the AcceptButton.
            if (this.biosPackageObjectListView.SelectedObjects.Count == 0) {
                MessageBox.Show(this, "You have not selected a BIOS package to apply.\r\nPlease select a BIOS before proceeding.", "Invalid Selection", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
                return;
            }
            // Without multi-select, exactly one package must be selected before the dialog can
            // close.
            if (!this.AllowMultiSelect && this.biosPackageObjectListView.SelectedObjects.Count > 1) {
                MessageBox.Show(this, "You have selected more than one BIOS package to apply.\r\nPlease select only one BIOS before proceeding.", "Invalid Selection", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
                return;
            }
            // Closes with OK, leaving the selection for the caller to read through the public
            // properties.
            this.DialogResult = DialogResult.OK;
            this.Close();
        }
    }
}
