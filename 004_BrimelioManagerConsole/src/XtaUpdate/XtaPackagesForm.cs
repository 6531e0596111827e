/*
 * Lists the installer packages kept in an "XtaPackages" folder under the server's image share, and
 * works in two modes. In manage mode the user adds or deletes package files. In select mode the
 * user picks one package, whose path and version are then read back through SelectedFile and
 * SelectedVersion. Each load, add and delete rebuilds the list through PopulatePackages. That
 * method checks the share, resolves and if needed creates the folder, and reads version data from
 * every file. The add and delete handlers depend on repositoryPath, which is set only by a
 * successful run of PopulatePackages.
 */
namespace Brimelio.Manager.Console.XtaUpdate
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Windows.Forms;

    /// <summary>
    /// XTA packages dialog box.
    /// </summary>
    public partial class XtaPackagesForm : Form
    {
        /// <summary>
        /// XTC agent packages subdirectory path
        /// </summary>
        private const String PACKAGES_SUBPATH = "XtaPackages";

        /// <summary>
        /// The remoting client instance.
        /// </summary>
        private Client.RemotingClient rem = Client.RemotingClient.Instance;

        /// <summary>
        /// The UNC path to update repository.
        /// </summary>
        private String uncPath = "";

        /// <summary>
        /// The repository username.
        /// </summary>
        private String username = "";

        /// <summary>
        /// The repository password.
        /// </summary>
        private String password = "";

        /// <summary>
        /// The XTC agent packages repository folder.
        /// </summary>
        private String repositoryPath = "";

        /// <summary>
        /// Packages found in repository directory.
        /// </summary>
        private List<XtcPackageInfo> packageList = new List<XtcPackageInfo>();

        /// <summary>
        /// Selected file.
        /// </summary>
        private String selectedFile = "";

        /// <summary>
        /// Selected file version.
        /// </summary>
        private String selectedVersion = "";

        /// <summary>
        /// Builds the dialog in manage mode, with the add-file dialog starting in the user's
        /// documents folder.
        /// </summary>
        public XtaPackagesForm()
        {
            this.InitializeComponent();

            this.addFileDialog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="XtaPackagesForm" /> class.
        /// </summary>
        /// <param name="selectInstaller">if set to <c>true</c> [select installer].</param>
        public XtaPackagesForm(Boolean selectInstaller)
            : this()
        {
            // Select mode allows only one selection, hides Add and Delete, shows OK, and relabels
            // Exit as Cancel.
            if (selectInstaller)
            {
                this.commentLabel.Text = "Select the XTC Agent package to install.";
                this.xtcPkgObjectListView.MultiSelect = false;
                this.addButton.Visible = false;
                this.deleteButton.Visible = false;
                this.okButton.Visible = true;
                this.cancelButton.Text = "&Cancel";
            }
        }

        /// <summary>
        /// Gets the selected file.
        /// </summary>
        /// <value>The selected file.</value>
        public String SelectedFile
        {
            get
            {
                // Stays empty until OK is pressed with a package selected.
                return this.selectedFile;
            }
        }

        /// <summary>
        /// Gets the selected version.
        /// </summary>
        /// <value>The selected version.</value>
        public Version SelectedVersion
        {
            get
            {
                try
                {
                    return new Version(this.selectedVersion);
                }
                catch
                {
                }
                // 0.0.0 is returned when nothing was selected or the version string could not be
                // parsed.
                return new Version(0, 0, 0);
            }
        }

        /// <summary>
        /// Method to populate packages.
        /// </summary>
        private Boolean PopulatePackages()
        {
            // Stays false unless the completion handler copies a true Result from the work
            // delegate.
            Boolean result = false;
            Boolean reachable = false;

            this.Cursor = Cursors.AppStarting;

            // The enumeration runs in the DoWork delegate below, and the completion handler turns
            // its workArgs.Result into this method's return value.
            Controls.ProgressDialogBox progDialog = new Controls.ProgressDialogBox("Loading...", "Enumerating XTC Agent packages...");
            progDialog.DoWork += delegate (Object workSender, DoWorkEventArgs workArgs)
            {
                try
                {
                    // Without the share there is nothing to list, so the work reports false, which
                    // makes Load close the form.
                    if (!this.rem.Share_Exists())
                    {
                        MessageBox.Show(this, "Unable to enumerate XTC Agent packages.  The network share may not exist." +
                                        "\r\nPlease verify the Manager server's \"Image store\" settings have been properly configured.",
                                        "Failed To Enumerate XTC Agent Packages", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        workArgs.Result = false;
                        return;
                    }
                    // The credentials fetched here are used only by the second reachability
                    // attempt.
                    this.uncPath = this.rem.Share_GetUncPath();
                    this.username = this.rem.Share_GetUsername();
                    this.password = rem.Share_GetPassword();
                    try
                    {
                        // First tries the share with the current logon; a Win32Exception leads to
                        // a retry with the share's stored username and password.
                        reachable = Toolkit.NetPath.IsReachable(this.uncPath);
                    }
                    catch (Win32Exception)
                    {
                        try
                        {
                            // If the retry also fails, the native error code and message are shown
                            // and enumeration stops.
                            reachable = Toolkit.NetPath.IsReachable(this.uncPath, this.username, this.password, true);
                        }
                        catch (Win32Exception ex)
                        {
                            MessageBox.Show(this, "Unable to connect to the network share to enumerate XTC Agent packages." +
                                            String.Format("\r\n({0} : {1})", ex.NativeErrorCode, ex.Message),
                                            "Failed To Enumerate XTC Agent Packages", MessageBoxButtons.OK, MessageBoxIcon.Error);
                            workArgs.Result = false;
                            return;
                        }
                    }
                    // Appends the subfolder to the UNC path (share S becomes S\XtaPackages) and
                    // maps that through GetLocalPath.
                    this.repositoryPath = Toolkit.NetPath.GetLocalPath(Path.Combine(this.uncPath, PACKAGES_SUBPATH));
                    // A missing folder is created here. Any failure reports the path, exception
                    // type and message, then stops.
                    if (!Directory.Exists(this.repositoryPath))
                    {
                        try
                        {
                            Directory.CreateDirectory(this.repositoryPath);
                            reachable = Toolkit.NetPath.IsReachable(this.repositoryPath);
                        }
                        catch (Exception ex)
                        {
                            MessageBox.Show(this, "The XTC Agent package repository '" + this.repositoryPath + "' does not exist and could not be created." +
                                            "\r\nPlease ensure the ImageStore share is accessible and the 'XtaPackages' subdirectory exists." +
                                            "\r\n(" + ex.GetType().Name + " : " + ex.Message + ")",
                                            "Failed To Enumerate XTC Agent Packages", MessageBoxButtons.OK, MessageBoxIcon.Error);
                            workArgs.Result = false;
                            return;
                        }
                    }
                    this.rem.Xta_EnumeratePackages();
                    // Lists every file in the folder itself, not only .exe files, and not its
                    // subfolders.
                    String[] fileNames = Directory.GetFiles(this.repositoryPath);
                    // With no files the list is emptied, so after deleting the last package the
                    // view shows no entries.
                    this.packageList = new List<XtcPackageInfo>();
                    if ((fileNames != null) && (fileNames.Length > 0))
                    {
                        // Wraps each file's version resource in an XtcPackageInfo, giving one list
                        // entry per file.
                        this.packageList = (from s
                                            in fileNames
                                            select new XtcPackageInfo(FileVersionInfo.GetVersionInfo(s))).ToList();
                    }
                    // Replaces the whole view content, so deleted files drop out and added files
                    // appear after each refresh.
                    this.xtcPkgObjectListView.SetObjects(this.packageList);
                }
                catch (Exception ex)
                {
                    // Any other failure during enumeration is shown to the user and ends the run
                    // with false.
                    MessageBox.Show(this, "Error occurred enumerating XTC Agent packages. (" + ex.Message + ")", "Failed To Enumerate XTC Agent Packages",
                                    MessageBoxButtons.OK, MessageBoxIcon.Error);
                    workArgs.Result = false;
                    return;
                }
                // Reached only when every step above succeeded.
                workArgs.Result = true;
            };
            progDialog.RunWorkerCompleted += delegate (Object doneSender, RunWorkerCompletedEventArgs doneArgs)
            {
                // Every exit from the work delegate sets Result to a Boolean first, so this cast
                // yields true or false.
                result = (Boolean)doneArgs.Result;
            };
            progDialog.ShowDialog(null, null);

            // Restores the cursor set at the start, after the progress dialog call returns.
            this.Cursor = Cursors.Default;

            return result;
        }

        /// <summary>
        /// Event handler for Load Event of the XtaPackagesForm control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void XtaPackagesForm_Load(Object sender, EventArgs e)
        {
            // Sorts by version, then by file name for packages with the same version, both
            // ascending.
            this.xtcPkgObjectListView.PrimarySortColumn = this.versionOlvColumn;
            this.xtcPkgObjectListView.PrimarySortOrder = SortOrder.Ascending;
            this.xtcPkgObjectListView.SecondarySortColumn = this.nameOlvColumn;
            this.xtcPkgObjectListView.SecondarySortOrder = SortOrder.Ascending;

            // Closing a modal dialog from Load leaves its DialogResult as Cancel, so the caller
            // sees no selection.
            if (!PopulatePackages())
            {
                this.Close();
            }
        }

        /// <summary>
        /// Event handler for Click event of the okButton control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void okButton_Click(Object sender, EventArgs e)
        {
            // In select mode MultiSelect is off, so at most one object is selected and index 0 is
            // it.
            if (this.xtcPkgObjectListView.SelectedObjects.Count > 0)
            {
                XtcPackageInfo info = this.xtcPkgObjectListView.SelectedObjects[0] as XtcPackageInfo;
                // Stores the full repository path and the raw version string; SelectedVersion
                // parses the string when it is read.
                this.selectedFile = info.FullName;
                this.selectedVersion = info.VersionInfo.FileVersion;

                this.DialogResult = DialogResult.OK;
                this.Close();
                return;
            }
            // Without a selection the dialog stays open so the user can pick again.
            MessageBox.Show(this, "No XTC Agent installation package has been selected." +
                            "\r\nPlease select a package before proceeding.",
                            "No XTC Agent Package Selected", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        /// <summary>
        /// Event handler for Click event of the addButton control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void addButton_Click(Object sender, EventArgs e)
        {
            String fileName = "";
            String filePath = "";

            try
            {
                // Nothing happens unless the user confirms at least one file in the multi-select
                // dialog.
                if ((DialogResult.OK == this.addFileDialog.ShowDialog(this)) &&
                    (this.addFileDialog.FileNames.Length > 0))
                {
                    Cursor.Current = Cursors.WaitCursor;
                    foreach (String addFilePath in addFileDialog.FileNames)
                    {
                        fileName = Path.GetFileName(addFilePath);
                        filePath = Path.Combine(this.repositoryPath, fileName);
                        // Copies each file into the repository under its own name. AllDialogs
                        // shows the shell's progress and overwrite prompts, and with DoNothing a
                        // user cancel skips that file without throwing.
                        Microsoft.VisualBasic.FileIO.FileSystem.CopyFile(addFilePath, filePath,
                            Microsoft.VisualBasic.FileIO.UIOption.AllDialogs, Microsoft.VisualBasic.FileIO.UICancelOption.DoNothing);
                    }
                    // Rereads the folder so the new files show with their versions.
                    this.PopulatePackages();
                    Cursor.Current = Cursors.Default;
                }
            }
            catch (IOException ex)
            {
                // Only IOException is caught here; other exceptions leave the handler.
                MessageBox.Show(this, "Error occurred adding XTC Agent package. (" + ex.Message + ")", "Failed To Add XTC Agent Package",
                                MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Event handler for Click event of the deleteButton control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void deleteButton_Click(Object sender, EventArgs e)
        {
            try
            {
                Cursor.Current = Cursors.WaitCursor;
                // The first branch handles one selected item through SelectedObject. The second
                // runs only when that is null and more than one object is selected.
                if (this.xtcPkgObjectListView.SelectedObject != null)
                {
                    XtcPackageInfo info = this.xtcPkgObjectListView.SelectedObject as XtcPackageInfo;
                    // Asks for confirmation by file name before removing the file from the
                    // repository.
                    if (DialogResult.OK == Brimelio.Controls.MessageDialog.ShowDeleteItem(this, info.FileName))
                    {
                        // Deletes from disk, then rebuilds the list from the folder rather than
                        // removing the row.
                        File.Delete(info.FullName);
                        this.PopulatePackages();
                    }
                }
                else if (this.xtcPkgObjectListView.SelectedObjects.Count > 1)
                {
                    if (DialogResult.OK == Brimelio.Controls.MessageDialog.ShowDeleteItems(this, this.xtcPkgObjectListView.SelectedObjects.Count))
                    {
                        // An IOException part way through stops the loop, and the list is not
                        // refreshed for the files already deleted.
                        foreach (XtcPackageInfo info in this.xtcPkgObjectListView.SelectedObjects)
                        {
                            File.Delete(info.FullName);
                        }
                        this.PopulatePackages();
                    }
                }
                Cursor.Current = Cursors.Default;
            }
            catch (IOException ex)
            {
                // Reports the I/O error; files removed before the failure stay deleted.
                MessageBox.Show(this, "Error occurred deleting XTC Agent package. (" + ex.Message + ")", "Failed To Delete XTC Agent Package",
                                MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
    }
}
