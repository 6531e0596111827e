/*
 * Lets the user pick where a drive image is saved, or which image or firmware package is opened,
 * and works out how the chosen path relates to the image store share. The constructor caches the
 * store's UNC and IP-based UNC roots from the remoting client and, for a local-host console, the
 * local share path, which also becomes the starting directory. Each public Show method sets Filter
 * (and sometimes Compressed) and then runs ShowSave or ShowOpen. Those fill FileName,
 * IsImageStorePath and RelativePath, or Username and Password for other network shares. Callers
 * read these properties after a true return; a call overwrites only the properties its own branch
 * sets.
 */
using System;
using System.Windows.Forms;
using System.IO;
using Brimelio.Manager.Common;
using Brimelio.Manager.Client;
using Brimelio.Manager.Settings;
using Brimelio.Manager.Toolkit;
using Brimelio.Manager.Logging;
using Brimelio.Controls;
using Microsoft.VisualBasic.FileIO;

namespace Brimelio.Manager.Console.Recovery
{
    public class ImageDlg : IDisposable
    {
        // file filter constants
        public const string COMPRESSED_IMG_EXTENSION = ".bim";
        public const string BINARY_IMG_EXTENSION = ".bin";
        public const string ALL_FILES_FILTER = "All Files (*.*)|*.*";
        public const string COMPRESSED_IMG_FILTER = "telveNia Drive Image (*.bim)|*.bim";
        /// <summary>
        /// The pattern *.bin.0?? also lists numbered parts such as disk.bin.001 alongside disk.bin.
        /// </summary>
        public const string BINARY_IMG_FILTER = "Binary Drive Image (*.bin, *.bin.0??)|*.bin;*.bin.0??";
        public const string ALL_IMG_FILTER = "telveNia Drive Image (*.bim)|*.bim|Binary Drive Image (*.bin, *.bin.0??)|*.bin;*.bin.0??|All Files (*.*)|*.*";
        public const string LINUX_FW_FILTER = "Linux Firmware Update Packages (*.tar)|*.tar";
        public const string WINCE_FW_FILTER = "WinCE Firmware Update Packages (*.cmcefp, *.zip)|*.cmcefp;*.zip";
        public const string ALL_FW_FILTER = "Linux Firmware Update Packages (*.tar)|*.tar|WinCE Firmware Update Packages (*.cmcefp, *.zip)|*.cmcefp;*.zip|All Files (*.*)|*.*";
        public const string NK_BIN_FILE = "NK.bin";

        /// <summary>
        /// Optional; when empty, the dialog keeps its default title.
        /// </summary>
        public string Title { get; set; }
        /// <summary>
        /// Set only by the Show methods, in the description|pattern pairs that the Windows file
        /// dialogs expect.
        /// </summary>
        public string Filter { get; private set; }
        /// <summary>
        /// This is the local share path on a local-host console, otherwise the store's UNC root;
        /// ShowOpen also copies outside files into it.
        /// </summary>
        public string InitialDirectory { get; private set; }
        /// <summary>
        /// After a save this may carry an appended extension, and a mapped-drive path may have been
        /// rewritten to its UNC form.
        /// </summary>
        public string FileName { get; private set; }
        public string SafeFileName
        {
            get { return Path.GetFileName(FileName); }
        }
        /// <summary>
        /// The part of FileName below the share root, with leading separators trimmed.
        /// </summary>
        public string RelativePath { get; private set; }
        /// <summary>
        /// ShowSave uses this to pick the default and enforced extension; ShowOpen overwrites it
        /// from the chosen file's extension.
        /// </summary>
        public bool Compressed { get; set; }
        public bool IsImageStorePath { get; private set; }
        /// <summary>
        /// Username and Password are filled only for network paths outside the store, after the
        /// credentials dialog returns OK.
        /// </summary>
        public string Username { get; private set; }
        public string Password { get; private set; }

        // For internal use
        private RemotingClient rem = RemotingClient.Instance;
        /// <summary>
        /// Stays empty on a remote console, which switches off the local-prefix checks in ShowSave
        /// and ShowOpen.
        /// </summary>
        private string localSharePath = "";
        private string imageStoreUnc = "";
        private string imageStoreIpUnc = "";

        public ImageDlg()
        {
            // Both roots are fetched once here; every later prefix check compares against these
            // cached values.
            imageStoreUnc = rem.Share_GetUncPath();
            imageStoreIpUnc = rem.Share_GetIpUncPath();

            if (ConsoleSettings.Instance.IsLocalHost)
            {
                // The chained assignment makes the local share both the prefix to match and the
                // folder the dialogs open in.
                localSharePath = InitialDirectory = ShareSettings.Instance.SharePath;
            }
            else
            {
                InitialDirectory = imageStoreUnc;
            }
        }

        /// <summary>
        /// Returns true for a store path or a network path with credentials entered. Returns false
        /// on cancel, on a local destination outside the store, or after a logged exception.
        /// </summary>
        private bool ShowSave()
        {
            try
            {
                Cursor.Current = Cursors.AppStarting;

                using (SaveFileDialog dlg = new SaveFileDialog())
                {
                    if (!Title.IsEmpty()) dlg.Title = Title;
                    if (!InitialDirectory.IsEmpty())
                    {
                        dlg.InitialDirectory = InitialDirectory;
                        // Makes the dialog put the process's current directory back when it
                        // closes.
                        dlg.RestoreDirectory = true;
                    }
                    if (!Filter.IsEmpty()) dlg.Filter = Filter;
                    dlg.DefaultExt = (Compressed ? COMPRESSED_IMG_EXTENSION : BINARY_IMG_EXTENSION);

                    if (DialogResult.OK == dlg.ShowDialog(new Win32WindowWrapper()))
                    {
                        string ext = Path.GetExtension(dlg.FileName);
                        // For example, with Compressed set, "disk" becomes "disk.bim" and
                        // "disk.img" becomes "disk.img.bim". The comparison is case-sensitive, so
                        // "disk.BIM" becomes "disk.BIM.bim".
                        if (ext.IsEmpty()) FileName = dlg.FileName + (Compressed ? COMPRESSED_IMG_EXTENSION : BINARY_IMG_EXTENSION);
                        else if (Compressed && !ext.Equals(COMPRESSED_IMG_EXTENSION)) FileName = dlg.FileName + COMPRESSED_IMG_EXTENSION;
                        else if (!Compressed && !ext.Equals(BINARY_IMG_EXTENSION)) FileName = dlg.FileName + BINARY_IMG_EXTENSION;
                        else FileName = dlg.FileName;

                        // This prefix test is case-sensitive. With share C:\Store, the file
                        // C:\Store\a\x.bim gives RelativePath "a\x.bim".
                        if (!localSharePath.IsEmpty() && FileName.StartsWith(localSharePath))
                        {
                            IsImageStorePath = true;
                            RelativePath = FileName.Remove(0, localSharePath.Length).TrimStart(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
                            return true;
                        }
                        else if (FileName.StartsWith(imageStoreUnc, StringComparison.OrdinalIgnoreCase) || FileName.StartsWith(imageStoreIpUnc, StringComparison.OrdinalIgnoreCase))
                        {
                            IsImageStorePath = true;
                            RelativePath = NetPath.RemovePathRoot(FileName).TrimStart(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
                            return true;
                        }

                        // Check if selected directory is a network path that needs credentials
                        if (NetPath.IsNetworkPath(FileName))
                        {
                            // If it's mapped path, convert to UNC path
                            if (!NetPath.IsUncPath(FileName))
                            {
                                string uncRoot = NetPath.GetMappedUncPath(Path.GetPathRoot(FileName));
                                FileName = Path.Combine(uncRoot, NetPath.RemovePathRoot(FileName));
                            }

                            // Try to get credentials
                            using (CredentialsDialog cred = new CredentialsDialog())
                            {
                                // Cancelling here falls through to the final return false.
                                if (DialogResult.OK == cred.ShowDialog(new Win32WindowWrapper()))
                                {
                                    Username = cred.Username;
                                    Password = cred.Password;
                                    return true;
                                }
                            }
                        }
                        else
                        {
                            // The busy cursor is reset first, so it does not show while the
                            // warning is open.
                            Cursor.Current = Cursors.Default;
                            MessageBox.Show("Cannot save to \"" + FileName + "\".  The file must be saved to the ImageStore or another accessible network share.",
                                "Invalid Destination Path", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The exception is logged and the method returns false.
                ConsoleLog.LogException(ex, true);
            }
            finally
            {
                Cursor.Current = Cursors.Default;
            }

            return false;
        }

        /// <summary>
        /// Same classification as ShowSave, with no extension rewriting. A local file outside the
        /// store is accepted only after it and its related files are copied into InitialDirectory.
        /// Exceptions show a message, are logged and give false.
        /// </summary>
        private bool ShowOpen()
        {
            try
            {
                Cursor.Current = Cursors.AppStarting;

                using (OpenFileDialog dlg = new OpenFileDialog())
                {
                    if (!Title.IsEmpty()) dlg.Title = Title;
                    if (!InitialDirectory.IsEmpty())
                    {
                        dlg.InitialDirectory = InitialDirectory;
                        dlg.RestoreDirectory = true;
                    }
                    if (!Filter.IsEmpty()) dlg.Filter = Filter;

                    if (DialogResult.OK == dlg.ShowDialog(new Win32WindowWrapper()))
                    {
                        FileName = dlg.FileName;
                        // Case-insensitive here, so "DISK.BIM" counts as compressed.
                        Compressed = Path.GetExtension(FileName).EqualsIgnoreCase(COMPRESSED_IMG_EXTENSION);
                        // The name part is kept for RelativePath in the copy branch.
                        string safe = SafeFileName;

                        if (!localSharePath.IsEmpty() && FileName.StartsWith(localSharePath))
                        {
                            IsImageStorePath = true;
                            RelativePath = FileName.Remove(0, localSharePath.Length).TrimStart(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
                            return true;
                        }

                        if (FileName.StartsWith(imageStoreUnc, StringComparison.OrdinalIgnoreCase) || FileName.StartsWith(imageStoreIpUnc, StringComparison.OrdinalIgnoreCase))
                        {
                            IsImageStorePath = true;
                            // As in the local branch and ShowSave, the leading separator is trimmed
                            // here.
                            RelativePath = NetPath.RemovePathRoot(FileName).TrimStart(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
                            return true;
                        }
                        else
                        {
                            // Check if selected directory is a network path that needs credentials
                            if (NetPath.IsNetworkPath(FileName))
                            {
                                // If it's mapped path, convert to UNC path
                                if (!NetPath.IsUncPath(FileName))
                                {
                                    string uncRoot = NetPath.GetMappedUncPath(Path.GetPathRoot(FileName));
                                    if (!uncRoot.IsEmpty()) FileName = Path.Combine(uncRoot, NetPath.RemovePathRoot(FileName));
                                }

                                // Try to get credentials
                                using (CredentialsDialog cred = new CredentialsDialog())
                                {
                                    if (DialogResult.OK == cred.ShowDialog(new Win32WindowWrapper()))
                                    {
                                        Username = cred.Username;
                                        Password = cred.Password;
                                        return true;
                                    }
                                }
                            }
                            else
                            {
                                // The wildcard for "disk.bim" is "disk.*", which catches every
                                // extension of that base name. For "disk.bin" it is "disk.bin.*",
                                // which catches numbered parts.
                                string[] relatedFiles = Directory.GetFiles(Path.GetDirectoryName(FileName), (Compressed ? Path.GetFileNameWithoutExtension(SafeFileName) : SafeFileName) + ".*");
                                // The prompt adds "and component files" when more than one file
                                // matched.
                                if (MessageBox.Show("\"" + FileName + "\"" + (relatedFiles.Length > 1 ? " and component files" : "") + " will be copied to the ImageStore folder.\r\nDo you wish to continue?",
                                    "Copy File(s)", MessageBoxButtons.OKCancel, MessageBoxIcon.Question) == DialogResult.OK)
                                {
                                    foreach (string f in relatedFiles)
                                    {
                                        // Each copy keeps its file name and lands directly in
                                        // InitialDirectory.
                                        string destFile = Path.Combine(InitialDirectory, Path.GetFileName(f));
                                        // AllDialogs shows the shell's progress and overwrite
                                        // prompts; a cancel in them surfaces as
                                        // OperationCanceledException.
                                        try { FileSystem.CopyFile(f, destFile, UIOption.AllDialogs, UICancelOption.ThrowException); }
                                        catch (OperationCanceledException)
                                        {
                                            MessageBox.Show("Copy \"" + f + "\" to \"" + destFile + "\" canceled.", "Copy File Canceled",
                                                MessageBoxButtons.OK, MessageBoxIcon.Warning);
                                            // Files already copied before the cancel stay in the
                                            // destination.
                                            return false;
                                        }
                                    }
                                    IsImageStorePath = true;
                                    // The copies sit at the top of the store folder, so the bare
                                    // file name is the relative path.
                                    RelativePath = safe;
                                    return true;
                                }
                            }
                            // Reached when the user declines the copy, or cancels the credentials
                            // dialog in the network branch; the pick is then refused.
                            return false;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The message is shown before logging, so the user sees the failure even if
                // logging is silent.
                MessageBox.Show("Failed to open \"" + FileName + "\". (" + ex.Message + ")", "Image File Error",
                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
                ConsoleLog.LogException(ex, true);
            }
            finally
            {
                Cursor.Current = Cursors.Default;
            }

            return false;
        }

        public bool ShowBackup(bool bCompressed)
        {
            // The assignment inside the condition both stores bCompressed and picks the matching
            // filter plus All Files.
            Filter = ((Compressed = bCompressed) ? COMPRESSED_IMG_FILTER + "|" + ALL_FILES_FILTER : BINARY_IMG_FILTER + "|" + ALL_FILES_FILTER);
            return ShowSave();
        }

        /// <summary>
        /// Offers every image type; ShowOpen then sets Compressed from the chosen extension.
        /// </summary>
        public bool ShowRestore()
        {
            Filter = ALL_IMG_FILTER;
            return ShowOpen();
        }

        public bool ShowRestore(bool bCompressed)
        {
            Filter = ((Compressed = bCompressed) ? COMPRESSED_IMG_FILTER + "|" + ALL_FILES_FILTER : BINARY_IMG_FILTER + "|" + ALL_FILES_FILTER);
            return ShowOpen();
        }

        /// <summary>
        /// Firmware packages go through the same open path, so an outside local package is also
        /// copied into the store folder.
        /// </summary>
        public bool ShowUpgrade()
        {
            Filter = ALL_FW_FILTER;
            return ShowOpen();
        }

        #region IDisposable Members

        public void Dispose()
        {
        }

        #endregion
    }
}
