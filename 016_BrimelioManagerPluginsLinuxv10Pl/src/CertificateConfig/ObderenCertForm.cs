/*
 * Lets the user view and edit the certificate files stored under tmp\config\files\cacerts in one
 * server configuration archive, chosen by the group ID in uid. On load the form asks the server
 * for its share path and for the archive's current certificate list, which becomes
 * settings.FileList and is shown in the list view. Imports from the file dialog or from drag-drop
 * convert each certificate chain to PEM .crt files in a per-form temp folder and queue them in
 * addFileList. Removals drop rows and queue archive entries in removeFileList. Nothing reaches the
 * server until OK, where CopyFilesToRep copies the queued files to the share and sends the removal
 * list; the temp folder is deleted when the form closes, after that copy.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Brimelio.Controls;
using Brimelio.Manager.Client;
using Brimelio.Manager.Common;
using Brimelio.Manager.Logging;
using Brimelio.Manager.Toolkit;

namespace Brimelio.Manager.Plugins.Linux_v10_Plugin.CertificateConfig
{
    public partial class ObderenCertForm : Form
    {
        /// <summary>
        /// Set on load from the server; if that query throws, it falls back to false together with
        /// an empty uncPath.
        /// </summary>
        private bool shareExists = false;
        /// <summary>
        /// Configuration group ID used for every server lookup; -1 until the constructor or UID
        /// sets it, which must happen before the form loads.
        /// </summary>
        private int uid = -1;
        /// <summary>
        /// Root of the server share; CopyFilesToRep builds the ConfigImport destination under it.
        /// </summary>
        private string uncPath = "";
        /// <summary>
        /// Temp folder holding converted .crt files; stays empty until the first conversion, is
        /// then reused for the form's lifetime and is deleted on close.
        /// </summary>
        private string tempPath = "";
        /// <summary>
        /// Matches one whitespace character; each match in a base name becomes an underscore, so
        /// "Root CA 2" becomes "Root_CA_2".
        /// </summary>
        private readonly Regex rxWhiteSpace = new Regex(@"\s");

        /// <summary>
        /// Its FileList backs the list view and mixes archive entries, which have relative paths,
        /// with locally converted temp files.
        /// </summary>
        private ObderenCertSettings settings = new ObderenCertSettings();
        /// <summary>
        /// Converted files waiting to be copied on OK. Equality is by FullName, so converting the
        /// same source again yields a new FileInfo with the same path, and the set ignores it.
        /// </summary>
        private readonly HashSet<FileInfo> addFileList = new HashSet<FileInfo>(ProjectionEqualityComparer<FileInfo>.Create(fi => fi.FullName));
        /// <summary>
        /// Archive-relative paths to delete on OK, compared case-insensitively so the same entry
        /// queued twice is kept once.
        /// </summary>
        private readonly HashSet<string> removeFileList = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        #region CTORS

        public ObderenCertForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Runs the designer setup and then stores the group ID.
        /// </summary>
        public ObderenCertForm(int uid)
            : this()
        {
            UID = uid;
        }

        #endregion

        #region METHODS

        /// <summary>
        /// Retrieve the list of certs present in the selected client configuration.
        /// </summary>
        /// <returns></returns>
        private bool GetExistingCertFiles()
        {
            ConfigGroup grp = null;

            try
            {
                // A missing group stops here with a warning before any progress dialog is shown.
                if (null == (grp = RemotingClient.Instance.ConfigGroup_Get(uid)))
                {
                    MessageBox.Show(this, "Failed retrieve configuration group.", "Invalid Config ID", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    return (false);
                }

                ProgressDialogBox dlg = new ProgressDialogBox("Retrieving certificate list from client configuration...");
                dlg.DoWork += (workSender, workArgs) =>
                {
                    // Each settings filter is prefixed with the archive's cacerts folder, so a
                    // filter f becomes tmp\config\files\cacerts\f and only that folder is listed.
                    var extensionFilters = (from f in ObderenCertSettings.ExtensionFilters select Path.Combine(@"tmp\config\files\cacerts", f)).ToArray();
                    // Template groups live under _templates\ in the archive, so a template named
                    // Base is addressed as _templates\Base and any other group by its bare name.
                    // Returned paths have '/' turned into the platform separator. The result
                    // replaces FileList rather than adding to it.
                    settings.FileList = new HashSet<FileInfo>(from p in RemotingClient.Instance.ClientCfg_GetConfigArchiveFileList(((grp.Type == ConfigGroupType.Template) ? @"_templates\" : "") + grp.Name, extensionFilters) select new FileInfo(p.Replace(Path.AltDirectorySeparatorChar, Path.DirectorySeparatorChar)));
                };
                dlg.ShowDialog(this);
                // True means the group was found and the dialog ran; the listing inside does not
                // report back whether it succeeded.
                return (true);
            }
            catch (Exception ex)
            {
                // Failures are logged and reported as false; Load ignores the result and binds
                // whatever FileList holds.
                ConsoleLog.LogException(ex, true, "Failed to retrieve certificate list from client configuration.");
            }

            return (false);
        }

        /// <summary>
        /// Copy the certificate files to the server's repository.
        /// </summary>
        /// <returns>True if the files copied successfully; False otherwise.</returns>
        private bool CopyFilesToRep()
        {
            // Starts true only when nothing is queued, so OK with no changes closes without a
            // server call; otherwise the DoWork lambda decides it.
            bool result = false;
            string uncRepPath = "";
            try
            {
                // With nothing pending, no server call is made and result is true.
                result = (addFileList.Count == 0 && removeFileList.Count == 0);
                if (addFileList.Count > 0 || removeFileList.Count > 0)
                {
                    ProgressDialogBox dlg = new ProgressDialogBox("Updating files in client configuration...");
                    dlg.DoWork += (workSender, workArgs) =>
                    {
                        ConfigGroup grp = RemotingClient.Instance.ConfigGroup_Get(uid);
                        if (grp == null)
                        {
                            // Setting result to false and returning leaves the form open after OK.
                            MessageBox.Show(this, "Failed retrieve configuration group.", "Invalid Config ID", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                            result = false;
                            return;
                        }

                        // Client configs are imported under ConfigImport\<name> and templates
                        // under ConfigImport\_templates\<name>, mirroring the archive naming used
                        // in GetExistingCertFiles.
                        if (grp.Type == ConfigGroupType.XmlConfigClient)
                        {
                            uncRepPath = Path.Combine(uncPath, @"ConfigImport", grp.Name);
                        }
                        else if (grp.Type == ConfigGroupType.Template)
                        {
                            uncRepPath = Path.Combine(uncPath, @"ConfigImport", @"_templates\" + grp.Name);
                        }

                        // The destination mirrors the archive layout, so files copied here appear
                        // under tmp\config\files\cacerts on the server. A share of this machine is
                        // reached at its local folder.
                        string cluFolder = NetPath.GetLocalPath(Path.Combine(uncRepPath, @"tmp\config\files\cacerts"));

                        // The folder is created only when there is something to copy; a
                        // removal-only change goes straight to the server call.
                        if (addFileList.Count > 0)
                        {
                            // Create the certificate folder structure on the server configuration.
                            if (!Directory.Exists(cluFolder))
                            {
                                Directory.CreateDirectory(cluFolder);
                            }

                            // Copy the certificate files to the server.
                            foreach (FileInfo file in addFileList.Where(fi => fi.Exists))
                            {
                                // Files keep their names and land flat in the cacerts folder.
                                FileInfo dest = new FileInfo(Path.Combine(cluFolder, file.Name));

                                try
                                {
                                    // AllDialogs shows the shell copy progress and any overwrite
                                    // prompt; ThrowException turns a user cancel into the
                                    // OperationCanceledException caught below.
                                    Microsoft.VisualBasic.FileIO.FileSystem.CopyFile(file.FullName, dest.FullName,
                                        Microsoft.VisualBasic.FileIO.UIOption.AllDialogs,
                                        Microsoft.VisualBasic.FileIO.UICancelOption.ThrowException);
                                }
                                catch (OperationCanceledException)
                                {
                                    MessageBox.Show(string.Format("Copy '{0}' to '{1}' canceled.", file.Name, dest.DirectoryName), "Copy File Canceled", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                                    // The first cancel or error stops the loop. Files already
                                    // copied stay in the folder, the server call is skipped, and
                                    // addFileList is left intact for another OK.
                                    result = false;
                                    return;
                                }
                                catch (Exception ex)
                                {
                                    MessageBox.Show(string.Format("Error occurred while copying file to server. ({0})", ex.Message), "Config File Copy Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                    result = false;
                                    return;
                                }
                            }
                        }

                        // Called after the copies, and also when only removals are queued; it
                        // passes the archive name, the import root and the removal list.
                        RemotingClient.Instance.ClientCfg_AddRemoveConfigFiles(((grp.Type == ConfigGroupType.Template) ? @"_templates\" : "") + grp.Name, null, uncRepPath, removeFileList.ToList());
                        result = true;
                    };

                    dlg.ShowDialog(this);
                }
            }
            catch (Exception ex)
            {
                // An exception outside the worker is logged and returns false, which keeps the
                // dialog open.
                ConsoleLog.LogException(ex, true, "Failed to copy certificate import file(s) to server repository.");
                return (false);
            }

            return (result);
        }
        
        /// <summary>
        /// Initializes the object list view.
        /// </summary>
        private void InitObjectListView()
        {
            // Add image getter
            fileNameOlvColumn.ImageGetter = delegate (object rowObject) { return 0; };
        }

        #endregion

        #region PROPERTIES

        public int UID
        {
            get { return (uid); }
            set { uid = value; }
        }

        /// <summary>
        /// Gets whether the attributes on the form has changed.
        /// </summary>
        public bool ValuesChanged { get; protected set; }

        #endregion

        #region EVENT HANDLERS

        /// <summary>
        /// Order matters here. The share path must be known before CopyFilesToRep runs,
        /// InitObjectListView sets the image getter before rows are bound, and the list is bound
        /// only after GetExistingCertFiles has replaced FileList.
        /// </summary>
        private void ResourceInstallerForm_Load(object sender, EventArgs e)
        {
            // Any server failure here leaves an empty share path rather than aborting the load.
            try
            {
                shareExists = RemotingClient.Instance.Share_Exists();
                uncPath = RemotingClient.Instance.Share_GetUncPath();
            }
            catch
            {
                shareExists = false;
                uncPath = "";
            }

            InitObjectListView();
            GetExistingCertFiles();

            filesObjectListView.Objects = settings.FileList;
        }

        private void deleteButton_Click(object sender, EventArgs e)
        {
            // The Delete button, the context-menu Remove item and the Delete key all share one
            // removal path.
            removeToolStripMenuItem_Click(sender, e);
        }

        /// <summary>
        /// Prompts the user for a password for specifed file.
        /// </summary>
        /// <param name="certFileName">Name of the certificate file.</param>
        /// <param name="password">The password.</param>
        private bool PromptForPassword(string certFileName, out string password)
        {
            // Returns true with the entered text on OK; any other result returns false with an
            // empty password so callers can abort.
            PasswordDialog dlg = new PasswordDialog("Certificate Password", "Enter the password for the certificate \"{0}\" to proceed:", certFileName);
            if (DialogResult.OK == dlg.ShowDialog(this))
            {
                password = dlg.Password;
                return (true);
            }

            password = "";
            return (false);
        }

        private bool ConvertCertToPem(FileInfo certFile, out List<FileInfo> convertedCerts, string pass = "")
        {
            // Stays null unless at least one certificate loads, so callers check both the result
            // and the list.
            convertedCerts = null;
            // Loading errors such as a wrong password are not caught here; they leave through the
            // caller's worker.
            var certChain = CertTool.LoadCertChainFromFile(certFile.FullName, pass);

            // Only continue if a certificate previously loaded...
            if (certChain != null && certChain.Count > 0)
            {
                convertedCerts = new List<FileInfo>();

                // Ensure certificate temp destination folder...
                if (tempPath.IsEmpty())
                {
                    // Created lazily from a random name in the system temp folder, so separate
                    // forms do not share files.
                    tempPath = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
                }

                if (!Directory.Exists(tempPath))
                {
                    Directory.CreateDirectory(tempPath);
                }

                // Prep name base...
                string certBaseName = rxWhiteSpace.Replace(Path.GetFileNameWithoutExtension(certFile.Name), "_");

                for (int i = 0; i < certChain.Count; i++)
                {
                    // The first certificate keeps the base name and later ones get a 1-based
                    // suffix: a three-certificate Corp Chain.pfx gives Corp_Chain.crt,
                    // Corp_Chain_2.crt and Corp_Chain_3.crt.
                    string fileName = (i == 0) ? (certBaseName + ".crt") : string.Format("{0}_{1}.crt", certBaseName, (i + 1));
                    FileInfo c = new FileInfo(Path.Combine(tempPath, fileName));

                    // Each chain element is written as its own PEM file, and the list keeps chain
                    // order.
                    CertTool.ExportCertPemFile(certChain[i], c.FullName, X509ContentType.Cert, true);
                    convertedCerts.Add(c);
                }

                return (true);
            }

            return (false);
        }

        /// <summary>
        /// Imports one picked file: it asks for a password where needed, converts on a progress
        /// dialog and retries on a wrong password. Null or missing files are skipped without a
        /// message.
        /// </summary>
        private void ImportCertFile(FileInfo certFile)
        {
            string pass = "";

            // Only continue if the requested file exists...
            if (certFile != null)
            {
                // Refresh re-reads the file system so Exists reflects the file now, not when the
                // FileInfo was made.
                certFile.Refresh();
                if (certFile.Exists)
                {
                    // Based on the target extension, request the certificate password (if necessary)...
                    if ((certFile.Extension.Equals(".pfx", StringComparison.OrdinalIgnoreCase) || certFile.Extension.Equals(".p7d", StringComparison.OrdinalIgnoreCase)))
                    {
                        // Only .pfx and .p7d files get a password prompt. Cancelling it aborts
                        // this file, while other types load with an empty password.
                        if (!PromptForPassword(certFile.Name, out pass))
                        {
                            return;
                        }
                    }

                    var dlg = new ProgressDialogBox("", "Importing certificate file {0}...", certFile.Name);
                    dlg.DoWork += (workSender, workArgs) =>
                    {
                        List<FileInfo> certFiles = null;
                        // A file that yields no certificates adds nothing but still refreshes the
                        // list.
                        if (ConvertCertToPem(certFile, out certFiles, pass) && certFiles != null && certFiles.Count > 0)
                        {
                            addFileList.AddRange(certFiles);
                        }

                        // The whole pending set is merged into the displayed list, not just this
                        // file's results.
                        settings.FileList.AddRange(addFileList);
                        // Invoke runs the rebinding on the thread that owns the list view.
                        filesObjectListView.Invoke((MethodInvoker)(() => filesObjectListView.Objects = settings.FileList));
                    };

                    // Errors from the conversion are read from doneArgs.Error here.
                    dlg.RunWorkerCompleted += (doneSender, doneArgs) =>
                    {
                        BackgroundWorker bgWorker = doneSender as BackgroundWorker;

                        // Handle any reported errors...
                        if (doneArgs.Error != null)
                        {
                            // If the error is pertaining to a invalid password...
                            CryptographicException cryptoEx = doneArgs.Error as CryptographicException;
                            if (cryptoEx != null)
                            {
                                // A wrong password is recognised only by this text in the
                                // exception message.
                                if (cryptoEx.Message.Contains("password is not correct"))
                                {
                                    // Display the warning message...
                                    MessageBox.Show(this, cryptoEx.Message, "Incorrect Password", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);

                                    // Re-prompt the user for the password...
                                    if (PromptForPassword(certFile.Name, out pass))
                                    {
                                        // Re-run the background task...
                                        bgWorker.RunWorkerAsync(pass);
                                        // The re-run picks up the new password because
                                        // PromptForPassword wrote to the same captured pass
                                        // variable that the DoWork lambda reads; returning skips
                                        // the remaining error handling. If the user cancels the
                                        // new prompt, nothing more is shown.
                                        return;
                                    }
                                }
                            }
                            // Else normal error...
                            else
                            {
                                Exception ex = doneArgs.Error;
                                // Other errors show the full path plus the exception type and
                                // message.
                                MessageBox.Show(this, string.Format("Failed to load certificate from file \"{0}\".\r\n\r\n({1}: {2})",
                                    certFile.FullName, ex.GetType().Name, ex.Message.Trim()),
                                    "Error Loading Certificate", MessageBoxButtons.OK, MessageBoxIcon.Error);
                            }
                        }
                    };

                    // Shown without an owner window.
                    dlg.ShowDialog(null);
                }
            }
        }

        /// <summary>
        /// Also handles the context menu's Add item. Files are imported one at a time, each with
        /// its own progress dialog and, for .pfx or .p7d files, its own password prompt.
        /// </summary>
        private void importButton_Click(object sender, EventArgs e)
        {
            try
            {
                installFileDialog.Title = "Select the certificate file(s) to install";
                installFileDialog.Filter = "Certificate Files (*.cer;*.crt;*.der,*.pem;*.p12;*.pfx)|*.cer;*.crt;*.der;*.pem;*.p12;*.pfx|All Files (*.*)|*.*";
                installFileDialog.Multiselect = true;

                if ((DialogResult.OK == installFileDialog.ShowDialog()) && (installFileDialog.FileNames.Length > 0))
                {
                    Cursor = Cursors.WaitCursor;

                    // Blank names are dropped; the query is lazy, so Count() and the foreach each
                    // evaluate it again.
                    IEnumerable<FileInfo> files = from n in installFileDialog.FileNames where !n.IsEmpty() select new FileInfo(n);
                    if (files != null && files.Count() > 0)
                    {
                        foreach (FileInfo f in files)
                        {
                            ImportCertFile(f);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, string.Format("Failed to import certificate(s).\r\n\r\n({0}: {1})", ex.GetType().Name, ex.Message.Trim()),
                    "Error Importing Certificate", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                // The wait cursor is reset even when an import throws.
                Cursor = Cursors.Default;
            }
        }

        private void cancelButton_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void okButton_Click(object sender, EventArgs e)
        {
            // A failed or cancelled copy keeps the dialog open with the pending lists unchanged.
            if (CopyFilesToRep())
            {
                // Reports whether anything was queued, not whether the final set of files differs
                // from the original.
                ValuesChanged = (addFileList.Count > 0 || removeFileList.Count > 0);
                // The OK button has no DialogResult in the designer, so it is set here before
                // closing.
                DialogResult = DialogResult.OK;
                Close();
            }
        }

        private void filesObjectListView_DragEnter(object sender, DragEventArgs e)
        {
            // Only file drops show the copy cursor; anything else is refused.
            if (e.Data.GetDataPresent(DataFormats.FileDrop, false))
            {
                e.Effect = DragDropEffects.Copy;
            }
            else
            {
                e.Effect = DragDropEffects.None;
            }
        }

        private void filesObjectListView_DragDrop(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(DataFormats.FileDrop, false))
            {
                Cursor = Cursors.WaitCursor;

                // Get the list of drag drop-ed files...
                IEnumerable<FileInfo> certFiles = (from n in e.Data.GetData(DataFormats.FileDrop) as string[] where !n.IsEmpty() && ObderenCertSettings.Extensions.Contains(Path.GetExtension(n)) select new FileInfo(n));
                // Dropped names are kept only if they are non-blank and have an extension in
                // ObderenCertSettings.Extensions; other files are skipped without notice.
                if (certFiles != null && certFiles.Count() > 0)
                {
                    // One dialog covers the whole drop, and the count shown is that of accepted
                    // files.
                    var dlg = new ProgressDialogBox(null, "Importing {0} certificate files...", certFiles.Count());
                    dlg.DoWork += (workSender, workArgs) =>
                    {
                        foreach (FileInfo file in certFiles)
                        {
                            List<FileInfo> convertedFiles = null;
                            // Dropped files are converted with the default empty password, with no
                            // prompt and no retry.
                            if (ConvertCertToPem(file, out convertedFiles) && convertedFiles != null && convertedFiles.Count > 0)
                            {
                                addFileList.AddRange(convertedFiles);
                            }
                        }

                        settings.FileList.AddRange(addFileList);
                        filesObjectListView.Invoke((MethodInvoker)(() => filesObjectListView.Objects = settings.FileList));
                    };

                    dlg.ShowDialog(null);
                }

                Cursor = Cursors.Default;
            }
        }

        private void filesContextMenuStrip_Opening(object sender, CancelEventArgs e)
        {
            // With a selection the menu shows Remove only; with none it shows Add only. The inner
            // assignment sets Remove first, and Add takes its negation.
            addToolStripMenuItem.Visible = !(removeToolStripMenuItem.Visible = (filesObjectListView.SelectedObjects.Count > 0));
        }

        private void filesObjectListView_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Delete)
            {
                removeToolStripMenuItem_Click(sender, e);
            }
        }

        private void removeToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Nothing happens with an empty selection.
            if (filesObjectListView.SelectedObjects.Count > 0)
            {
                // Get the confirmation from the user...
                if (filesObjectListView.SelectedObject != null)
                {
                    FileInfo file = filesObjectListView.SelectedObject as FileInfo;
                    // A non-null SelectedObject gets a prompt naming the file; otherwise the
                    // prompt gives the selection count.
                    if (DialogResult.Yes != MessageBox.Show(string.Format("Are you certain you wish to remove '{0}' from the list?", file.Name), "Remove Item", MessageBoxButtons.YesNo, MessageBoxIcon.Question))
                    {
                        return;
                    }
                }
                else
                {
                    if (DialogResult.Yes != MessageBox.Show(string.Format("Are you certain you wish to remove these {0} items from the list?", filesObjectListView.SelectedObjects.Count), "Remove Items", MessageBoxButtons.YesNo, MessageBoxIcon.Question))
                    {
                        return;
                    }
                }

                // Each selected entry leaves both the displayed list and the pending imports; a
                // locally converted file stays in the temp folder until the form closes.
                foreach (FileInfo fileInfo in filesObjectListView.SelectedObjects)
                {
                    settings.FileList.Remove(fileInfo);
                    addFileList.Remove(fileInfo);
                    #region Certificate file

                    // Entries read from the server archive carry relative paths under
                    // tmp\config\files. Only those are queued for removal on the server. Locally
                    // imported temp files are dropped from the displayed list and the pending imports. The archive's
                    // paths keep '/' where that is the directory separator (Mono).
                    if (fileInfo.ToString().Replace('/', '\\').StartsWith(@"tmp\config\files"))
                    {
                        removeFileList.Add(fileInfo.ToString());
                    }

                    #endregion
                }

                // Refresh the list view...
                filesObjectListView.Objects = settings.FileList;
            }
        }

        private void ObderenCertForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            try
            {
                // Runs on every close, whether OK or Cancel. On OK, CopyFilesToRep has already
                // run, so the converted files are no longer needed.
                if (!tempPath.IsEmpty() && Directory.Exists(tempPath))
                {
                    // DeleteAllContents removes the folder along with every converted file in it.
                    Microsoft.VisualBasic.FileIO.FileSystem.DeleteDirectory(tempPath, Microsoft.VisualBasic.FileIO.DeleteDirectoryOption.DeleteAllContents);
                }
            }
            catch { /* Temporary folder cleanup failures are ignored. */ }
        }

        #endregion
    }
}
