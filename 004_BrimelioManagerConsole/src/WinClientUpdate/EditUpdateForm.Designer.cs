namespace Brimelio.Manager.Console.WinClientUpdate
{
    using System;
    using System.Collections.Generic;
    using System.Windows.Forms;
    using Brimelio.Manager.Toolkit;

    /// <summary>
    /// Provides an interface for editing Windows update settings.
    /// </summary>
    /// <seealso cref="System.Windows.Forms.Form" />
    public partial class EditUpdateForm : Form
    {
        #region - - - - - - Fields - - - - - -

        /// <summary>
        /// The remoting client instance.
        /// </summary>
        private Client.RemotingClient rem = Client.RemotingClient.Instance;

        /// <summary>
        /// Flag set if update repository exists.
        /// </summary>
        private Boolean shareExists = false;

        /// <summary>
        /// The UNC path to update repository.
        /// </summary>
        private String uncPath = "";

        /// <summary>
        /// The original update configuration.
        /// </summary>
        private Common.WinClientUpdate.WinUpdate original;

        /// <summary>
        /// The current update configuration.
        /// </summary>
        private Common.WinClientUpdate.WinUpdate settings = new Common.WinClientUpdate.WinUpdate();

        #endregion - - - - - - Fields - - - - - -

        #region - - - - - - Properties - - - - - -

        /// <summary>
        /// Gets or sets the update configuration instance to be modified.
        /// </summary>
        /// <value>The <see cref="Common.WinClientUpdate.WinUpdate"/> instance to be modified.</value>
        public Common.WinClientUpdate.WinUpdate Settings
        {
            get
            {
                return this.settings;
            }
            set
            {
                this.settings = (Common.WinClientUpdate.WinUpdate)value.Clone();
            }
        }

        /// <summary>
        /// Gets a value indicating whether the original update configuration has changed.
        /// </summary>
        /// <value><c>true</c> if the original update configuration has changed; otherwise, <c>false</c>.</value>
        public Boolean HasChanged
        {
            get
            {
                return !this.original.Equals(this.settings);
            }
        }

        #endregion - - - - - - Properties - - - - - -

        public EditUpdateForm()
        {
            this.InitializeComponent();
        }

        public EditUpdateForm(Common.WinClientUpdate.WinUpdate settings)
            : this()
        {
            this.original = settings;
            this.Settings = settings;
        }

        #region - - - - - - Methods - - - - - -

        /// <summary>
        /// Method to validate data entered into dialog box.
        /// </summary>
        /// <returns>true if data is valid, false otherwise.</returns>
        private Boolean ValidateData()
        {
            // Create INVALID system characters list
            List<Char> systemChars = new List<Char>(System.IO.Path.GetInvalidFileNameChars());

            if (this.settings.Name.IsEmpty())
            {
                MessageBox.Show(this, "No update name has been sepecified." +
                                "\r\nPlease specify a name for the update configuration before proceeding.", "Invalid Update Name",
                                MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }
            foreach (Char badChar in this.settings.Name)
            {
                if (systemChars.Contains(badChar))
                {
                    MessageBox.Show("The update name cannot contain '" + badChar.ToString() +
                                    "'.\r\nPlease correct the update name before proceeding.", "Invalid Character",
                                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return false;
                }
            }
            if (!this.original.Name.Equals(this.settings.Name))
            {
                if (rem.WinClientUpdate_Exists(settings.Name))
                {
                    if (MessageBox.Show(this, "An update configuration with the specified name already exists." +
                                    "\r\nDo you wish to overwrite it?", "Update Name Already Exists",
                                    MessageBoxButtons.OKCancel, MessageBoxIcon.Warning) != DialogResult.OK)
                    {
                        return false;
                    }
                }
            }
            if (this.settings.UpdateFile.IsEmpty() &&
                this.settings.CommandLine.IsEmpty())
            {
                MessageBox.Show(this, "No update file or command line string has been sepecified." +
                                "\r\nPlease specify the update file or command line string to execute before proceeding.",
                                "Invalid Update Configuration", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Method to copy update files to repository.
        /// </summary>
        /// <returns>true is update file copied successfully, false otherwise.</returns>
        private Boolean CopyUpdateFilesToRep()
        {
            String destPath = "";

            try
            {
                destPath = System.IO.Path.Combine(this.uncPath, "WinUpdates", this.settings.Name);

                // Is update to be copied?
                if (!this.settings.UpdateFile.IsEmpty())
                {
                    // Check whether update file path is an absolute path
                    if (System.IO.Path.IsPathRooted(this.settings.UpdateFile))
                    {
                        // Without the share, destPath is a relative local folder.
                        if (!this.shareExists)
                        {
                            MessageBox.Show(this, "Unable to perform this action, please verify that the share \"ImageStore\" is available on your server.", "Image repository", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                            return false;
                        }
                        // Yes, check whether destination directory needs to be created?
                        if (!System.IO.Directory.Exists(destPath))
                        {
                            // Yes, create update destination directory
                            System.IO.Directory.CreateDirectory(destPath);
                        }
                        // Get update file name
                        System.IO.FileInfo updateFile = new System.IO.FileInfo(this.settings.UpdateFile);
                        // Does destination file already exist?
                        System.IO.FileInfo destFile = new System.IO.FileInfo(System.IO.Path.Combine(destPath, updateFile.Name));
                        try
                        {
                            if (!destFile.Exists || (destFile.Exists &&
                                (updateFile.CreationTime != destFile.CreationTime) || (updateFile.Length != destFile.Length)))
                            {
                                // Copy update file to repository
                                Microsoft.VisualBasic.FileIO.FileSystem.CopyFile(updateFile.FullName, destFile.FullName,
                                    Microsoft.VisualBasic.FileIO.UIOption.AllDialogs, Microsoft.VisualBasic.FileIO.UICancelOption.ThrowException);
                            }
                        }
                        catch (OperationCanceledException)
                        {
                            MessageBox.Show(String.Format("Copy {0} to {1} canceled.", this.settings.UpdateFile,
                                destPath), "Copy File Canceled", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                            return false;
                        }
                        catch (Exception ex)
                        {
                            MessageBox.Show(String.Format("Error occurred while copying update file to server. ({0})",
                                ex.Message), "Update File Copy Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                            return false;
                        }
                        // Strip update file path and set file name
                        this.settings.UpdateFile = updateFile.Name;
                    }
                }

                // Are file operations defined?
                for (int i = 0; i < this.settings.FileOperations.Count; i++)
                {
                    // Perform only for file copies
                    if (this.settings.FileOperations[i].Operation == Common.WinClientUpdate.FileOperation.Copy)
                    {
                        // Check whether source path has been set?
                        if (!String.IsNullOrWhiteSpace(this.settings.FileOperations[i].SourcePath) &&
                            System.IO.Path.IsPathRooted(this.settings.FileOperations[i].SourcePath))
                        {
                            if (!this.shareExists)
                            {
                                MessageBox.Show(this, "Unable to perform this action, please verify that the share \"ImageStore\" is available on your server.", "Image repository", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                                return false;
                            }
                            // Yes, get source file name
                            System.IO.FileInfo sourceFile = new System.IO.FileInfo(this.settings.FileOperations[i].SourcePath);
                            // Does destination file already exist?
                            System.IO.FileInfo destFile = new System.IO.FileInfo(System.IO.Path.Combine(destPath, sourceFile.Name));
                            try
                            {
                                if (!destFile.Exists || (destFile.Exists &&
                                    ((sourceFile.CreationTime != destFile.CreationTime) || (sourceFile.Length != destFile.Length))))
                                {
                                    // Copy file to repository
                                    Microsoft.VisualBasic.FileIO.FileSystem.CopyFile(sourceFile.FullName, destFile.FullName,
                                        Microsoft.VisualBasic.FileIO.UIOption.AllDialogs, Microsoft.VisualBasic.FileIO.UICancelOption.ThrowException);
                                }
                            }
                            catch (OperationCanceledException)
                            {
                                MessageBox.Show(String.Format("Copy {0} to {1} canceled.", this.settings.FileOperations[i].SourcePath,
                                    destPath), "Copy File Canceled", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                                return false;
                            }
                            catch (Exception ex)
                            {
                                MessageBox.Show(String.Format("Error occurred while copying update file to server. ({0})",
                                    ex.Message), "Update File Copy Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                return false;
                            }
                            // Strip file path and set file name
                            this.settings.FileOperations[i].SourcePath = sourceFile.Name;
                        }
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                Logging.ConsoleLog.LogException(ex, true, "Failed to copy update file(s) to server repository.");
            }
            return false;
        }

        #endregion - - - - - - Methods - - - - - -

        #region - - - - - - Events - - - - - -

        /// <summary>
        /// Event handler for Load event.
        /// </summary>
        /// <param name="sender">Event sender object.</param>
        /// <param name="e">Event arguments.</param>
        private void EditUpdateForm_Load(Object sender, EventArgs e)
        {
            this.settingsPropertyGrid.SelectedObject = this.settings;

            try
            {
                this.shareExists = rem.Share_Exists();
                this.uncPath = rem.Share_GetUncPath();
            }
            catch
            {
                this.shareExists = false;
                this.uncPath = "";
            }
        }

        /// <summary>
        /// Event handler for PropertyValueChanged event.
        /// </summary>
        /// <param name="s">Event sender object.</param>
        /// <param name="e">Event arguments.</param>
        private void settingsPropertyGrid_PropertyValueChanged(Object s, PropertyValueChangedEventArgs e)
        {
            if (e.ChangedItem.PropertyDescriptor.Name.EqualsIgnoreCase("DisableEWF"))
            {
                if ((Boolean)e.ChangedItem.Value == true)
                {
                    this.Settings.CommitEWF = false;
                    this.Settings.FlushReboot = false;
                }
            }
            else if (e.ChangedItem.PropertyDescriptor.Name.EqualsIgnoreCase("EnableEWFAfter"))
            {
                if ((Boolean)e.ChangedItem.Value == true)
                {
                    this.Settings.WaitForExit = true;
                    this.Settings.CommitEWF = false;
                    this.Settings.FlushReboot = false;
                }
            }
            else if (e.ChangedItem.PropertyDescriptor.Name.EqualsIgnoreCase("CommitEWF"))
            {
                if ((Boolean)e.ChangedItem.Value == true)
                {
                    this.Settings.DisableEWF = false;
                    this.Settings.EnableEWFAfter = false;
                }
            }
            this.settingsPropertyGrid.SelectedObjects = this.settingsPropertyGrid.SelectedObjects;
        }

        /// <summary>
        /// Event handler for OK button Click event.
        /// </summary>
        /// <param name="sender">Event sender object.</param>
        /// <param name="e">Event arguments.</param>
        private void okButton_Click(Object sender, EventArgs e)
        {
            if (ValidateData())
            {
                if (this.HasChanged)
                {
                    // Only copy update files if the configuration has changed
                    if (!this.CopyUpdateFilesToRep())
                    {
                        return;
                    }

                    if (!this.original.Name.EqualsIgnoreCase(this.settings.Name))
                    {
                        // Name changed remove old config
                        rem.WinClientUpdate_Rename(this.original, this.settings.Name);
                    }
                    this.rem.WinClientUpdate_Save(this.settings);
                }
                this.DialogResult = DialogResult.OK;
                this.Close();
            }
        }

        #endregion Events
    }
}
