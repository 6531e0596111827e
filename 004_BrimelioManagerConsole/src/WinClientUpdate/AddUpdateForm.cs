/*
 * Runs a six-panel wizard that builds a new Windows client update configuration in a WinUpdate
 * object, checks it, copies any rooted local files it names into a repository folder on the server
 * share, and saves it through the remoting client. Load asks the server for the share state and
 * UNC path. It then binds some controls to Settings and wires the rest through handlers that also
 * keep dependent options consistent. Next checks the name panel (index 1) and the update-settings
 * panel (index 2) before advancing. On the last panel it runs ValidateData, CopyUpdateFilesToRep
 * and WinClientUpdate_Save in that order, then closes with OK. Settings should be assigned before
 * the form loads, because Load binds to whatever object Settings holds at that moment.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Windows.Forms;
using Microsoft.VisualBasic.FileIO;
using Brimelio.Controls;
using Brimelio.Manager.Client;
using Brimelio.Manager.Common.WinClientUpdate;
using Brimelio.Manager.Logging;
using Brimelio.Manager.Toolkit;

namespace Brimelio.Manager.Console.WinClientUpdate
{
    /// <summary>
    /// The result is exposed through Settings, and DialogResult.OK is set only after the
    /// configuration has been copied and saved.
    /// </summary>
    public class AddUpdateForm : Form
    {
        #region Constants
        /// <summary>
        /// Header title for panels 0, 1, 2 and 5; panels 3 and 4 use their own titles.
        /// </summary>
        private const string DEFAULT_TITLE = "Windows Client Update";
        private const string DEFAULT_DESCRIPTION = "Configure a new Windows client update configuration.";

        // Button text constants
        private const string NEXT_BUTTON_TEXT = "&Next >>";
        /// <summary>
        /// Shown on the last panel, where Next stops advancing and instead validates, copies files
        /// and saves.
        /// </summary>
        private const string FINISH_BUTTON_TEXT = "&Finish";
        #endregion

        #region Variables
        // Remoting Client
        RemotingClient rem = RemotingClient.Instance;

        /// <summary>
        /// Set in Load from the server; while false, any rooted local file referenced by the
        /// settings makes the finish step stop with a warning.
        /// </summary>
        bool shareExists = false;
        /// <summary>
        /// Root of the repository; Path.Combine(uncPath, "WinUpdates", name) with share root R and
        /// name Patch1 gives R\WinUpdates\Patch1, and with an empty root it gives the relative
        /// WinUpdates\Patch1.
        /// </summary>
        string uncPath = string.Empty;

        // Data setting member to be bound to user inputs
        WinUpdate settings = new WinUpdate();

        // For placing and releasing designer-defined elements
        private IContainer components;

        // For adding tooltips
        private ToolTip toolTip;
        #endregion

        #region Default and Custom Constructors
        /// <summary>
        /// Creates a blank WinUpdate through the field initializer; assigning Settings afterwards
        /// replaces it with a clone.
        /// </summary>
        public AddUpdateForm()
        {
            // Must run before any control is touched, since it creates backButton and every other
            // control field.
            InitializeComponent();

            // Hidden the back button initially.
            this.backButton.Visible = false;
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// Working copy of the configuration that the bindings, the handlers and the copy step all
        /// read and modify.
        /// </summary>
        public WinUpdate Settings
        {
            get
            {
                // Returns the live instance rather than a copy, so edits made in the wizard are
                // visible through it.
                return this.settings;
            }

            // Cloning keeps the caller's object unchanged if the dialog is cancelled; a null value
            // throws when Clone is called.
            set
            {
                // Clone the passed-in object since this form maintains it's data until this dialog is accepted.
                this.settings = (WinUpdate)value.Clone();
            }
        }
        #endregion

        #region Private Methods
        // Validate user input
        private bool ValidateData()
        {
            // Check update name for empty
            if (this.nameFilteredTextBox.Text.IsEmpty())
            {
                // Repeats the per-panel checks of nextButton_Click at Finish time, but on failure
                // also switches back to the panel that holds the bad field.
                MessageBox.Show(this, "No name has been specified for this update configuration.\r\nYou must provide a name before proceeding.", "No Update Name", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                // Panels are looked up by the Name given to them in InitializeComponent.
                this.panelManager.SelectedPanel = this.panelManager.Panels["namePanel"];
                this.nameFilteredTextBox.SelectAll();
                this.nameFilteredTextBox.Focus();
                return false;
            }
            // Overwrites the untrimmed text written by the binding, so " Patch1 " becomes "Patch1"
            // for the duplicate check, the repository folder and the saved record.
            this.settings.Name = this.nameFilteredTextBox.Text.Trim();

            // Check update name for duplicate
            if (this.rem.WinClientUpdate_Exists(this.settings.Name))
            {
                // The server is queried again here, so the name is checked as it stands at Finish,
                // not only as it was when the name panel was left.
                MessageBox.Show(this, "An update configuration with the name \"" + this.settings.Name + "\" already exists.\r\nPlease specify a new name before proceeding.", "Update Name Already Exists", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                this.panelManager.SelectedPanel = this.panelManager.Panels["namePanel"];
                this.nameFilteredTextBox.SelectAll();
                this.nameFilteredTextBox.Focus();
                return false;
            }

            // Check that the update name had an update file
            if (this.updateFileTextBox.Text.IsEmpty() && this.commandLineTextBox.Text.IsEmpty())
            {
                // Either an installer file or a command line is enough; the check fails only when
                // both are empty.
                MessageBox.Show(this, "No installer file has been specified for this update configuration.\r\nYou must specify an installer filename or a command line string to execute before proceeding.", "No Update Installer or Command Line", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                this.panelManager.SelectedPanel = this.panelManager.Panels["updateSettingsPanel"];
                this.updateFileTextBox.SelectAll();
                this.updateFileTextBox.Focus();
                return false;
            }

            // On true, settings.Name holds the trimmed name, and CopyUpdateFilesToRep depends on
            // that for the folder name.
            return true;
        }

        // Copies the update files to the repository
        private bool CopyUpdateFilesToRep()
        {
            // Declared outside the try so the file operation loop below can reuse repPath, which
            // is built from uncPath and the trimmed name.
            string repPath = string.Empty;
            FileInfo srcFile = null;
            FileInfo destFile = null;
            try
            {
                // Get the path to the update configuration directory.
                repPath = Path.Combine(this.uncPath, "WinUpdates", this.settings.Name);

                // Copy the update file if it specified.
                if (!this.settings.UpdateFile.IsEmpty() && Path.IsPathRooted(this.settings.UpdateFile))
                {
                    // Without the share, repPath is a relative local folder.
                    if (!this.shareExists)
                    {
                        // Returns before anything is copied or rewritten, so settings.UpdateFile
                        // keeps its full path.
                        MessageBox.Show(this, "Unable to perform this action, please verify that the share \"ImageStore\" is available on your server.", "Image repository", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        return false;
                    }

                    // Create the directory if it doesn't exist.
                    if (!Directory.Exists(repPath))
                    {
                        // CreateDirectory also creates the intermediate WinUpdates folder when it
                        // is missing.
                        Directory.CreateDirectory(repPath);
                    }

                    // Get the file names and size
                    srcFile = new FileInfo(this.settings.UpdateFile);
                    // Only the file name is kept, so C:\pkg\x\setup.exe is copied to
                    // repPath\setup.exe.
                    destFile = new FileInfo(Path.Combine(repPath,srcFile.Name));

                    // Copy the file only if the file doesn't already exist or is different.
                    try
                    {
                        // The copy runs when the destination is missing, or when creation time or
                        // length differs.
                        if (!destFile.Exists 
                            || (destFile.Exists 
                            && ((srcFile.CreationTime != destFile.CreationTime)
                            || (srcFile.Length != destFile.Length))))
                        {
                            // AllDialogs shows the shell progress and conflict dialogs;
                            // UICancelOption.ThrowException turns a user cancel into the
                            // OperationCanceledException caught below.
                            FileSystem.CopyFile(srcFile.FullName, destFile.FullName,
                            UIOption.AllDialogs, UICancelOption.ThrowException);
                        }
                    }
                    catch (OperationCanceledException)
                    {
                        // On cancel, UpdateFile still holds the full local path, so pressing
                        // Finish again retries the copy.
                        MessageBox.Show("Copy " + this.settings.UpdateFile + " to " + repPath + " canceled.", "Copy File Canceled", 
                            MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                        return false;
                    }
                    catch (Exception e)
                    {
                        // Any other copy error is reported with its message, and returning false
                        // keeps the dialog open on the finish panel.
                        MessageBox.Show("Error occurred while copying update file to server. (" + e.Message + ")", "Update File Copy Error",
                            MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return false;
                    }

                    // Set the file name for saving to the db.
                    this.settings.UpdateFile = srcFile.Name;
                }

                // An index loop is used because SourcePath is rewritten in place after each copy.
                // Only Copy operations with a non-blank source path not yet copied are touched.
                for (int i = 0; i < this.settings.FileOperations.Count; i++)
                {
                    var fo = this.settings.FileOperations[i];
                    // Entries already rewritten to a bare name are no longer rooted and are
                    // skipped, so a repeated Finish after a partial failure copies only what
                    // remains.
                    if ((fo.Operation == FileOperation.Copy) && (!string.IsNullOrWhiteSpace(fo.SourcePath)) && Path.IsPathRooted(fo.SourcePath))
                    {
                        // Checked per entry, so a missing share blocks the finish step only when
                        // at least one Copy operation refers to a rooted local path.
                        if (!this.shareExists)
                        {
                            MessageBox.Show(this, "Unable to perform this action, please verify that the share \"ImageStore\" is available on your server.", "Image repository", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                            return false;
                        }

                        // Get the file names and size
                        srcFile = new FileInfo(this.settings.FileOperations[i].SourcePath);
                        // Every copied source goes into the same repPath folder and is keyed by
                        // its file name alone.
                        destFile = new FileInfo(Path.Combine(repPath, srcFile.Name));

                        // Copy the file only if the file doesn't already exist or is different.
                        try
                        {
                            if (!destFile.Exists 
                                || (destFile.Exists
                                && ((srcFile.CreationTime != destFile.CreationTime)
                                || (srcFile.Length != destFile.Length))))
                            {
                                // Uses the same skip rule and dialog options as the update file
                                // copy above.
                                FileSystem.CopyFile(srcFile.FullName, destFile.FullName,
                                UIOption.AllDialogs, UICancelOption.ThrowException);
                            }
                        }
                        catch (OperationCanceledException)
                        {
                            // Entry i keeps its full path on cancel, while entries copied earlier
                            // have already been reduced to bare names.
                            MessageBox.Show("Copy " + this.settings.FileOperations[i].SourcePath + " to " + repPath + " canceled.", "Copy File Canceled", 
                                MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                            return false;
                        }
                        catch (Exception e)
                        {
                            // Returning false here leaves the settings partly rewritten, which the
                            // rooted-path test in the loop is designed to cope with.
                            MessageBox.Show("Error occurred while copying update file to server. (" + e.Message + ")", "Update File Copy Error",
                                MessageBoxButtons.OK, MessageBoxIcon.Error);
                            return false;
                        }

                        // Set the file name for saving to the db.
                        this.settings.FileOperations[i].SourcePath = srcFile.Name;
                    }
                }

                // If it made it here, then everything was copied successfully.
                return true;
            }
            catch (Exception ex)
            {
                // Catches failures outside the inner copy blocks, such as directory creation or an
                // invalid path passed to FileInfo, and logs them through ConsoleLog.
                ConsoleLog.LogException(ex, true, "Failed to copy update file(s) to server repository.");
            }

            // Copy failed.
            return false;
        }
        #endregion

        #region Event Handlers
        // Populate the controls on the update form when it has been loaded and finished painting.
        private void AddUpdateForm_Load(object sender, EventArgs e)
        {
            // Get the network share path
            try
            {
                // Any remoting failure counts as no share, and the copy step then refuses files
                // to copy.
                this.shareExists = this.rem.Share_Exists();
                // Both remoting calls share one try block, so if either one throws, both fields
                // fall back together in the catch.
                this.uncPath = this.rem.Share_GetUncPath();
            }
            catch
            {
                // Treats an unreachable server like a missing share, so the wizard still works for
                // configurations that name no local files.
                this.shareExists = false;
                this.uncPath = string.Empty;
            }

            // Populate the execution level combobox
            this.execLevelComboBox.DataSource = EnumHelper.GetBindingList<ExecutionLevel>();
            // These name the display and value properties of the items returned by GetBindingList,
            // so SelectedValue can be compared with ExecutionLevel values in
            // execLevelComboBox_SelectedIndexChanged.
            this.execLevelComboBox.DisplayMember = "Display";
            this.execLevelComboBox.ValueMember = "Value";

            // Bind command settings to the controls
            this.nameFilteredTextBox.DataBindings.Add("Text", this.Settings, "Name", true, DataSourceUpdateMode.OnPropertyChanged);
            // OnPropertyChanged pushes each keystroke into Settings, so the saved object matches
            // the text boxes at Finish without waiting for focus to leave them.
            this.updateFileTextBox.DataBindings.Add("Text", this.Settings, "UpdateFile", true, DataSourceUpdateMode.OnPropertyChanged);
            this.commandLineTextBox.DataBindings.Add("Text", this.Settings, "CommandLine", true, DataSourceUpdateMode.OnPropertyChanged);
            this.copyCheckBox.DataBindings.Add("Checked", this.Settings, "CopyToTemp", true, DataSourceUpdateMode.OnPropertyChanged);
            // From here on, the wait, reboot, credential and EWF disable/commit controls are
            // copied by hand, and their handlers write the values back instead of a binding.
            this.waitCheckBox.Checked = this.Settings.WaitForExit;
            this.rebootCheckBox.Checked = this.Settings.RebootAfter;
            // Bound after DataSource is set, so the initial ExecutionLevel selects a matching item
            // in the list.
            this.execLevelComboBox.DataBindings.Add("SelectedValue", this.Settings, "ExecutionLevel", true, DataSourceUpdateMode.OnPropertyChanged);
            this.domainTextBox.Text = this.Settings.DomainName;
            this.usernameTextBox.Text = this.Settings.Username;
            this.passwordTextBox.Text = this.Settings.Password;
            this.flushRebootCheckBox.DataBindings.Add("Checked", this.Settings, "FlushReboot", true, DataSourceUpdateMode.OnPropertyChanged);
            this.disableEwfCheckBox.Checked = this.Settings.DisableEWF;
            this.commitEwfCheckBox.Checked = this.Settings.CommitEWF;

            // Event handler(s)
            this.execLevelComboBox.SelectedIndexChanged += new EventHandler(execLevelComboBox_SelectedIndexChanged);
            this.domainTextBox.TextChanged += new EventHandler(domainTextBox_TextChanged);
            this.usernameTextBox.TextChanged += new EventHandler(usernameTextBox_TextChanged);
            this.passwordTextBox.TextChanged += new EventHandler(passwordTextBox_TextChanged);
            // Runs after the credential handlers are attached, so for any level other than
            // AsSpecifiedAccount the clearing of the text boxes also empties DomainName, Username
            // and Password in Settings.
            execLevelComboBox_SelectedIndexChanged(sender, e);
            this.waitCheckBox.CheckedChanged += new EventHandler(waitCheckBox_CheckedChanged);
            this.rebootCheckBox.CheckedChanged += new EventHandler(rebootCheckBox_CheckChanged);
            // Runs after the reboot handler is attached; if WaitForExit is false, the load
            // unchecks reboot (writing RebootAfter false), disables the dependent boxes and
            // already shows the warning message.
            waitCheckBox_CheckedChanged(sender, e);
            this.disableEwfCheckBox.CheckedChanged += new EventHandler(disableEwfCheckBox_CheckedChanged);
            this.commitEwfCheckBox.CheckedChanged += new EventHandler(commitEwfCheckBox_CheckedChanged);
            // Runs after the commit handler is attached, so unchecking commit here also unchecks
            // flushReboot through that handler.
            disableEwfCheckBox_CheckedChanged(sender,e);
        }

        // Update the header information as the panel changes
        private void panelManager_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Make sure the back button is only shown when appropriate (Not on introPanel or namePanel).
            this.backButton.Visible = (this.panelManager.SelectedIndex > 1);

            // Change the text of the text button based on the panel (Finish on the finish panel)
            this.nextButton.Text = (this.panelManager.SelectedIndex < this.panelManager.LastIndex) ? NEXT_BUTTON_TEXT : FINISH_BUTTON_TEXT;

            // Indexes follow the order in which InitializeComponent adds the panels: 0 intro, 1
            // name, 2 update settings, 3 execution context, 4 write protection, 5 finish.
            switch (this.panelManager.SelectedIndex)
            {
                case 0:
                    this.headerPanel.Title = DEFAULT_TITLE;
                    this.headerPanel.Description = DEFAULT_DESCRIPTION;
                    this.nextButton.Focus();
                    break;

                // Reached through Next from the intro panel, or through Back from panel 2, since
                // Back decrements whenever the index is above 1.
                case 1:
                    this.headerPanel.Title = DEFAULT_TITLE;
                    this.headerPanel.Description = "Specify a name for the update configuration.";
                    this.nameFilteredTextBox.SelectAll();
                    this.nameFilteredTextBox.Focus();
                    break;

                // Focus goes to the installer path, which is the first of the two fields that
                // nextButton_Click requires one of.
                case 2:
                    this.headerPanel.Title = DEFAULT_TITLE;
                    this.headerPanel.Description = "Specify the update installer file and/or command line options.";
                    this.updateFileTextBox.SelectAll();
                    this.updateFileTextBox.Focus();
                    break;

                case 3:
                    this.headerPanel.Title = "Update Execution Context";
                    this.headerPanel.Description = "Specify whether the update runs as the local system account or a user.";
                    this.execLevelComboBox.Focus();
                    break;

                // Flush reboot gets focus even when ewfGroupBox has been disabled by the
                // disable-before or enable-after option.
                case 4:
                    this.headerPanel.Title = "Write Protection";
                    this.headerPanel.Description = "Specify the options for write protection if enabled.";
                    this.flushRebootCheckBox.Focus();
                    break;

                case 5:
                    this.headerPanel.Title = DEFAULT_TITLE;
                    this.headerPanel.Description = "Finish";
                    this.nextButton.Focus();
                    break;
            }
        }

        // When the user clicks the back button, return to the previous panel in the panel manager
        private void backButton_Click(object sender, EventArgs e)
        {
            // We do it this way because we don't want the wizard to ever be able to go back
            // to the intro panel or name panel as it's not applicable to the user when editing
            // a window client update configuration.
            if (this.panelManager.SelectedIndex > 1) this.panelManager.SelectedIndex--;
        }

        // When the user clicks the next button, advance to the next panel in the panel manager
        private void nextButton_Click(object sender, EventArgs e)
        {
            // Validate the input before allowing the user to proceed to next panel
            if (this.panelManager.SelectedIndex == 1)
            {
                // Check update name for empty
                if (this.nameFilteredTextBox.Text.IsEmpty())
                {
                    // Returning here blocks the index increment below, so the wizard stays on the
                    // name panel.
                    MessageBox.Show(this, "No name has been specified for this update configuration.\r\nYou must provide a name before proceeding.", "No Update Name", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    this.nameFilteredTextBox.SelectAll();
                    this.nameFilteredTextBox.Focus();
                    return;
                }

                // Check update name for duplicate
                string name = this.nameFilteredTextBox.Text.Trim();
                // Checks the trimmed name against the server, just as ValidateData does at Finish.
                if (this.rem.WinClientUpdate_Exists(name))
                {
                    MessageBox.Show(this, "An update configuration with the name \"" + this.settings.Name + "\" already exists.\r\nPlease specify a new name before proceeding.", "Update Name Already Exists", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    this.nameFilteredTextBox.SelectAll();
                    this.nameFilteredTextBox.Focus();
                    return;
                }
            }
            else if (this.panelManager.SelectedIndex == 2)
            {
                // Check that the update name had an update file
                if (this.updateFileTextBox.Text.IsEmpty() && this.commandLineTextBox.Text.IsEmpty())
                {
                    // Same rule as in ValidateData: either the installer file or the command line
                    // is enough.
                    MessageBox.Show(this, "No installer file has been specified for this update configuration.\r\nYou must specify an installer filename or a command line string to execute before proceeding.", "No Update Installer or Command Line", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    this.updateFileTextBox.SelectAll();
                    this.updateFileTextBox.Focus();
                    return;
                }

                // Check if the "wait for exit" option was set to off
                if (!this.waitCheckBox.Checked)
                {
                    // Any answer other than Yes keeps the wizard on panel 2.
                    if (DialogResult.Yes != MessageBox.Show(this, "Actions dependent on the completion of the update process will not be performed if the \"Wait for process...\" option is disabled.\r\nDo you really wish to continue?", "Disabling Wait for process...", MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation))
                    {
                        return;
                    }
                }
            }

            // Advance to the next panel
            if (this.panelManager.SelectedIndex < this.panelManager.LastIndex)
            {
                // Changing the index raises SelectedIndexChanged, which updates the header, the
                // Back visibility and the Next/Finish text.
                this.panelManager.SelectedIndex++;
            }

            // Or complete the operation and close the dialog
            else if((this.panelManager.SelectedIndex == this.panelManager.LastIndex) && this.ValidateData())
            {
                // Copy update files
                if (!this.CopyUpdateFilesToRep())
                {
                    // The dialog stays open on the finish panel, and nothing has been saved to the
                    // server yet.
                    return;
                }

                // Add the update config to the db
                this.rem.WinClientUpdate_Save(this.settings);

                // Return OK result and close the dialog
                this.DialogResult = DialogResult.OK;
                // Close follows the OK result, so the caller sees OK only after
                // WinClientUpdate_Save has been called.
                this.Close();
            }
        }

        // Update the settings object
        private void waitCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            // Set the backing member.
            this.Settings.WaitForExit = this.waitCheckBox.Checked;

            // Disabled the dependent options if it is not checked.
            if (!(this.rebootCheckBox.Enabled = this.Settings.WaitForExit))
            {
                // The assignment inside the condition evaluates to the new Enabled value, so a box
                // is unchecked exactly when it gets disabled.
                this.rebootCheckBox.Checked = false;
            }

            // Unchecking raises enableEwfAfterCheckBox_CheckedChanged, which re-enables
            // ewfGroupBox unless disable-before is checked.
            if (!(this.enableEwfAfterCheckBox.Enabled = this.Settings.WaitForExit))
            {
                this.enableEwfAfterCheckBox.Checked = false;
            }

            // Commit stays available only when waiting for exit and EWF is not disabled before
            // execution.
            if (!(this.commitEwfCheckBox.Enabled = (this.Settings.WaitForExit && !this.Settings.DisableEWF)))
            {
                this.commitEwfCheckBox.Checked = false;
            }

            // Display warning message if the user actually attempted to un-check the box.
            if (!this.Settings.WaitForExit)
            {
                // Also shown during Load whenever the stored WaitForExit is false, since Load
                // calls this handler directly.
                MessageBox.Show(this, "Actions dependent on the completion of the update process will not be performed if the \"Wait for process...\" option is disabled.", "Disabling Wait for process...", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
        }

        private void rebootCheckBox_CheckChanged(object sender, EventArgs e)
        {
            // Only writes back; waitCheckBox_CheckedChanged disables and clears this box when
            // waiting is off.
            this.Settings.RebootAfter = this.rebootCheckBox.Checked;
        }

        // Launch the file browse dialog and populated the update filename when selected.
        private void browseButton_Click(object sender, EventArgs e)
        {
            // The using block disposes the dialog once the selection has been read.
            using (OpenFileDialog fileDialog = new OpenFileDialog())
            {
                fileDialog.Title = "Select Update File";
                fileDialog.Filter = "Update Files (*.bat;*.cab;*.exe;*.msi;*.msu;*.ps1;*.reg;*.vbs)|*.bat;*.cab;*.exe;*.msi;*.msu;*.ps1;*.reg;*.vbs|All Files (*.*)|*.*";

                // The chosen path goes into the text box, and its binding pushes it to
                // Settings.UpdateFile as a rooted path that CopyUpdateFilesToRep will copy.
                if (DialogResult.OK == fileDialog.ShowDialog(this))
                {
                    // Populate with the first selection in the list.
                    this.updateFileTextBox.Text = fileDialog.FileName;
                }
            }
        }

        // Update proper binding object
        private void domainTextBox_TextChanged(object sender, EventArgs e)
        {
            // Also runs when execLevelComboBox_SelectedIndexChanged clears the field, which
            // empties the stored value too.
            this.Settings.DomainName = this.domainTextBox.Text;
        }

        // Update proper binding object
        private void usernameTextBox_TextChanged(object sender, EventArgs e)
        {
            // Attached in Load after the initial text is set, so only later edits and clears reach
            // Settings.
            this.Settings.Username = this.usernameTextBox.Text;
        }

        // Update proper binding object
        private void passwordTextBox_TextChanged(object sender, EventArgs e)
        {
            // Stores the typed text in Settings.Password as entered.
            this.Settings.Password = this.passwordTextBox.Text;
        }
        // Enable/disable input fields based on selected exec level
        private void execLevelComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The group is enabled only for AsSpecifiedAccount; for any other level the
            // credentials are cleared, and the TextChanged handlers carry that into Settings.
            if (!(this.userCredsGroupBox.Enabled = this.execLevelComboBox.SelectedValue.Equals(ExecutionLevel.AsSpecifiedAccount)))
            {
                // Clear all text asociated with the user input fields
                this.domainTextBox.Text = this.usernameTextBox.Text = this.passwordTextBox.Text = string.Empty;
            }
        }

        // Set the value of the property when the checkbox changes and change EWF settings accordingly.
        private void disableEwfCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            // Set the backing member value
            this.Settings.DisableEWF = this.disableEwfCheckBox.Checked;

            // If checked, then disable the EWF commit options as they are not applicable if EWF is disabled during and may be enabled later post install.
            if (this.Settings.DisableEWF)
            {
                // Unchecking commit also runs commitEwfCheckBox_CheckedChanged, which unchecks
                // flushReboot as well.
                this.ewfGroupBox.Enabled = false;
                this.commitEwfCheckBox.Checked = false;
                this.flushRebootCheckBox.Checked = false;
            }
            else if(!this.enableEwfAfterCheckBox.Checked)
            {
                // The group comes back only when both disable-before and enable-after are
                // unchecked.
                this.ewfGroupBox.Enabled = true;
            }
        }

        // Set the value of the property when the checkbox changes and change EWF settings accordingly.
        private void enableEwfAfterCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            // Set the backing member value
            this.Settings.EnableEWFAfter = this.enableEwfAfterCheckBox.Checked;

            // If checked, then disable the EWF commit options as they are not applicable if EWF is disabled during and may be enabled later post install.
            if (this.Settings.EnableEWFAfter)
            {
                // Same effect as checking disable-before: the group is disabled and both options
                // inside it are cleared.
                this.ewfGroupBox.Enabled = false;
                this.commitEwfCheckBox.Checked = false;
                this.flushRebootCheckBox.Checked = false;
            }
            else if (!this.disableEwfCheckBox.Checked)
            {
                // Mirrors disableEwfCheckBox_CheckedChanged, so the two handlers together keep the
                // group disabled while either option is set.
                this.ewfGroupBox.Enabled = true;
            }
        }

        // Set the value of the property and uncheck the reboot flag if commit is not checked.
        private void commitEwfCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            // FlushReboot has its own binding in Load, so its checkbox changes reach Settings
            // without a handler here.
            this.Settings.CommitEWF = this.commitEwfCheckBox.Checked;

            // If not checked, then disable the option to reboot to flush as it is not applicable if EWF is not commited.
            if (!this.Settings.CommitEWF)
            {
                // Unchecking flows to Settings.FlushReboot through its OnPropertyChanged binding.
                this.flushRebootCheckBox.Checked = false;
            }
        }
        #endregion

        #region Designer Generated Code

        /// <summary>
        /// components holds the tooltip and other designer-created components, which are disposed
        /// along with the form.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The order of the panelManager.Controls.Add calls below fixes the panel indexes that
        /// panelManager_SelectedIndexChanged and nextButton_Click test.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AddUpdateForm));
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.commitEwfCheckBox = new System.Windows.Forms.CheckBox();
            this.flushRebootCheckBox = new System.Windows.Forms.CheckBox();
            this.enableEwfAfterCheckBox = new System.Windows.Forms.CheckBox();
            this.disableEwfCheckBox = new System.Windows.Forms.CheckBox();
            this.cancelButton = new System.Windows.Forms.Button();
            this.nextButton = new System.Windows.Forms.Button();
            this.backButton = new System.Windows.Forms.Button();
            this.panelManager = new Brimelio.Controls.PanelManager();
            this.introPanel = new Brimelio.Controls.ManagedPanel();
            this.label1 = new System.Windows.Forms.Label();
            this.namePanel = new Brimelio.Controls.ManagedPanel();
            this.label3 = new System.Windows.Forms.Label();
            this.nameFilteredTextBox = new Brimelio.Controls.FilteredTextBox(this.components);
            this.label2 = new System.Windows.Forms.Label();
            this.updateSettingsPanel = new Brimelio.Controls.ManagedPanel();
            this.waitCheckBox = new System.Windows.Forms.CheckBox();
            this.browseButton = new System.Windows.Forms.Button();
            this.rebootCheckBox = new System.Windows.Forms.CheckBox();
            this.copyCheckBox = new System.Windows.Forms.CheckBox();
            this.label5 = new System.Windows.Forms.Label();
            this.commandLineTextBox = new System.Windows.Forms.TextBox();
            this.updateFileTextBox = new System.Windows.Forms.TextBox();
            this.label4 = new System.Windows.Forms.Label();
            this.execContextPanel = new Brimelio.Controls.ManagedPanel();
            this.userCredsGroupBox = new System.Windows.Forms.GroupBox();
            this.passwordTextBox = new System.Windows.Forms.TextBox();
            this.usernameTextBox = new System.Windows.Forms.TextBox();
            this.domainTextBox = new System.Windows.Forms.TextBox();
            this.passwordLabel = new System.Windows.Forms.Label();
            this.usernameLabel = new System.Windows.Forms.Label();
            this.domainLabel = new System.Windows.Forms.Label();
            this.execLevelComboBox = new System.Windows.Forms.ComboBox();
            this.label6 = new System.Windows.Forms.Label();
            this.ewfSettingsPanel = new Brimelio.Controls.ManagedPanel();
            this.ewfGroupBox = new System.Windows.Forms.GroupBox();
            this.finishPanel = new Brimelio.Controls.ManagedPanel();
            this.label10 = new System.Windows.Forms.Label();
            this.headerPanel = new Brimelio.Controls.HeaderPanel();
            this.panelManager.SuspendLayout();
            this.introPanel.SuspendLayout();
            this.namePanel.SuspendLayout();
            this.updateSettingsPanel.SuspendLayout();
            this.execContextPanel.SuspendLayout();
            this.userCredsGroupBox.SuspendLayout();
            this.ewfSettingsPanel.SuspendLayout();
            this.ewfGroupBox.SuspendLayout();
            this.finishPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // commitEwfCheckBox
            // 
            this.commitEwfCheckBox.AutoSize = true;
            this.commitEwfCheckBox.Location = new System.Drawing.Point(32, 23);
            this.commitEwfCheckBox.Name = "commitEwfCheckBox";
            this.commitEwfCheckBox.Size = new System.Drawing.Size(160, 17);
            this.commitEwfCheckBox.TabIndex = 2;
            this.commitEwfCheckBox.Text = "Commit EWF after execution";
            this.toolTip.SetToolTip(this.commitEwfCheckBox, "Specifies whether to commit the write filter changes after applying the update onl" +
        "y if EWF is enabled.\r\nIf the \"Disable EWF/UWF Before\" is set, this option is ignore" +
        "d.");
            this.commitEwfCheckBox.UseVisualStyleBackColor = true;
            // 
            // flushRebootCheckBox
            // 
            this.flushRebootCheckBox.AutoSize = true;
            this.flushRebootCheckBox.Location = new System.Drawing.Point(32, 46);
            this.flushRebootCheckBox.Name = "flushRebootCheckBox";
            this.flushRebootCheckBox.Size = new System.Drawing.Size(209, 17);
            this.flushRebootCheckBox.TabIndex = 0;
            this.flushRebootCheckBox.Text = "Reboot to flush EWF prior to execution";
            this.toolTip.SetToolTip(this.flushRebootCheckBox, "Specifies whether to reboot the thin client to flush any changes before applying " +
        "the update if EWF Write Protection is enabled. Not applicable to UWF.");
            this.flushRebootCheckBox.UseVisualStyleBackColor = true;
            // 
            // enableEwfAfterCheckBox
            // 
            this.enableEwfAfterCheckBox.AutoSize = true;
            this.enableEwfAfterCheckBox.Location = new System.Drawing.Point(44, 45);
            this.enableEwfAfterCheckBox.Name = "enableEwfAfterCheckBox";
            this.enableEwfAfterCheckBox.Size = new System.Drawing.Size(279, 17);
            this.enableEwfAfterCheckBox.TabIndex = 5;
            this.enableEwfAfterCheckBox.Text = "Enable EWF/UWF after executuion (Requires reboot)";
            this.toolTip.SetToolTip(this.enableEwfAfterCheckBox, "Specifies whether to enable the write filter after successfully applying the udpa" +
        "te.\r\nRequires a reboot after execution.");
            this.enableEwfAfterCheckBox.UseVisualStyleBackColor = true;
            this.enableEwfAfterCheckBox.CheckedChanged += new System.EventHandler(this.enableEwfAfterCheckBox_CheckedChanged);
            // 
            // disableEwfCheckBox
            // 
            this.disableEwfCheckBox.AutoSize = true;
            this.disableEwfCheckBox.Location = new System.Drawing.Point(44, 22);
            this.disableEwfCheckBox.Name = "disableEwfCheckBox";
            this.disableEwfCheckBox.Size = new System.Drawing.Size(310, 17);
            this.disableEwfCheckBox.TabIndex = 1;
            this.disableEwfCheckBox.Text = "Disable EWF/UWF before execution (Requires initial reboot)";
            this.toolTip.SetToolTip(this.disableEwfCheckBox, "Specifies whether to disable the write filter before applying the update. Require" +
        "s an initial reboot.");
            this.disableEwfCheckBox.UseVisualStyleBackColor = true;
            // 
            // cancelButton
            // 
            this.cancelButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Location = new System.Drawing.Point(307, 247);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(75, 23);
            this.cancelButton.TabIndex = 4;
            this.cancelButton.Text = "&Cancel";
            this.cancelButton.UseVisualStyleBackColor = true;
            // 
            // nextButton
            // 
            this.nextButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.nextButton.Location = new System.Drawing.Point(226, 247);
            this.nextButton.Name = "nextButton";
            this.nextButton.Size = new System.Drawing.Size(75, 23);
            this.nextButton.TabIndex = 2;
            this.nextButton.Text = "&Next >>";
            this.nextButton.UseVisualStyleBackColor = true;
            this.nextButton.Click += new System.EventHandler(this.nextButton_Click);
            // 
            // backButton
            // 
            this.backButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.backButton.Location = new System.Drawing.Point(145, 247);
            this.backButton.Name = "backButton";
            this.backButton.Size = new System.Drawing.Size(75, 23);
            this.backButton.TabIndex = 3;
            this.backButton.Text = "<< &Back";
            this.backButton.UseVisualStyleBackColor = true;
            this.backButton.Visible = false;
            this.backButton.Click += new System.EventHandler(this.backButton_Click);
            // 
            // panelManager
            // 
            this.panelManager.BorderSides = Brimelio.Controls.BorderSide.Bottom | Brimelio.Controls.BorderSide.Top;
            this.panelManager.Controls.Add(this.introPanel);
            this.panelManager.Controls.Add(this.namePanel);
            this.panelManager.Controls.Add(this.updateSettingsPanel);
            this.panelManager.Controls.Add(this.execContextPanel);
            this.panelManager.Controls.Add(this.ewfSettingsPanel);
            this.panelManager.Controls.Add(this.finishPanel);
            this.panelManager.Location = new System.Drawing.Point(0, 60);
            this.panelManager.Name = "panelManager";
            this.panelManager.SelectedIndex = 0;
            this.panelManager.SelectedPanel = this.introPanel;
            this.panelManager.Size = new System.Drawing.Size(394, 178);
            this.panelManager.TabIndex = 0;
            this.panelManager.SelectedIndexChanged += new System.EventHandler(this.panelManager_SelectedIndexChanged);
            // 
            // introPanel
            // 
            this.introPanel.Controls.Add(this.label1);
            this.introPanel.Location = new System.Drawing.Point(0, 0);
            this.introPanel.Name = "introPanel";
            this.introPanel.Size = new System.Drawing.Size(394, 178);
            this.introPanel.Text = "Introduction";
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(21, 12);
            this.label1.Margin = new System.Windows.Forms.Padding(12);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(352, 160);
            this.label1.TabIndex = 0;
            this.label1.Text = resources.GetString("label1.Text");
            // 
            // namePanel
            // 
            this.namePanel.Controls.Add(this.label3);
            this.namePanel.Controls.Add(this.nameFilteredTextBox);
            this.namePanel.Controls.Add(this.label2);
            this.namePanel.Location = new System.Drawing.Point(0, 0);
            this.namePanel.Name = "namePanel";
            this.namePanel.Size = new System.Drawing.Size(0, 0);
            this.namePanel.Text = "Update Name";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.ForeColor = System.Drawing.Color.DimGray;
            this.label3.Location = new System.Drawing.Point(34, 96);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(338, 26);
            this.label3.TabIndex = 2;
            this.label3.Text = "Note: An update name cannot contain any of the following characters:\r\n           \\" +
    " / : * ? \" < > |";
            // 
            // nameFilteredTextBox
            // 
            this.nameFilteredTextBox.Filter = Brimelio.Controls.FilteredTextBox.FilterStyle.FileSystemPath;
            this.nameFilteredTextBox.InvalidChars = ((System.Collections.Generic.List<char>)(resources.GetObject("nameFilteredTextBox.InvalidChars")));
            this.nameFilteredTextBox.InvalidKeys = ((System.Collections.Generic.List<System.Windows.Forms.Keys>)(resources.GetObject("nameFilteredTextBox.InvalidKeys")));
            this.nameFilteredTextBox.Location = new System.Drawing.Point(34, 69);
            this.nameFilteredTextBox.Name = "nameFilteredTextBox";
            this.nameFilteredTextBox.Size = new System.Drawing.Size(320, 20);
            this.nameFilteredTextBox.TabIndex = 1;
            this.nameFilteredTextBox.WarningCaption = "";
            this.nameFilteredTextBox.WarningText = "";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(34, 53);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(76, 13);
            this.label2.TabIndex = 0;
            this.label2.Text = "Update Name:";
            // 
            // updateSettingsPanel
            // 
            this.updateSettingsPanel.Controls.Add(this.waitCheckBox);
            this.updateSettingsPanel.Controls.Add(this.browseButton);
            this.updateSettingsPanel.Controls.Add(this.rebootCheckBox);
            this.updateSettingsPanel.Controls.Add(this.copyCheckBox);
            this.updateSettingsPanel.Controls.Add(this.label5);
            this.updateSettingsPanel.Controls.Add(this.commandLineTextBox);
            this.updateSettingsPanel.Controls.Add(this.updateFileTextBox);
            this.updateSettingsPanel.Controls.Add(this.label4);
            this.updateSettingsPanel.Location = new System.Drawing.Point(0, 0);
            this.updateSettingsPanel.Name = "updateSettingsPanel";
            this.updateSettingsPanel.Size = new System.Drawing.Size(0, 0);
            this.updateSettingsPanel.Text = "Update Settings";
            // 
            // waitCheckBox
            // 
            this.waitCheckBox.AutoSize = true;
            this.waitCheckBox.Location = new System.Drawing.Point(23, 124);
            this.waitCheckBox.Name = "waitCheckBox";
            this.waitCheckBox.Size = new System.Drawing.Size(238, 17);
            this.waitCheckBox.TabIndex = 7;
            this.waitCheckBox.Text = "Wait for process to complete before returning";
            this.waitCheckBox.UseVisualStyleBackColor = true;
            // 
            // browseButton
            // 
            this.browseButton.Location = new System.Drawing.Point(350, 25);
            this.browseButton.Name = "browseButton";
            this.browseButton.Size = new System.Drawing.Size(24, 23);
            this.browseButton.TabIndex = 2;
            this.browseButton.Text = "...";
            this.browseButton.UseVisualStyleBackColor = true;
            this.browseButton.Click += new System.EventHandler(this.browseButton_Click);
            // 
            // rebootCheckBox
            // 
            this.rebootCheckBox.AutoSize = true;
            this.rebootCheckBox.Location = new System.Drawing.Point(23, 148);
            this.rebootCheckBox.Name = "rebootCheckBox";
            this.rebootCheckBox.Size = new System.Drawing.Size(162, 17);
            this.rebootCheckBox.TabIndex = 6;
            this.rebootCheckBox.Text = "Reboot client after execution";
            this.rebootCheckBox.UseVisualStyleBackColor = true;
            // 
            // copyCheckBox
            // 
            this.copyCheckBox.AutoSize = true;
            this.copyCheckBox.Location = new System.Drawing.Point(23, 101);
            this.copyCheckBox.Name = "copyCheckBox";
            this.copyCheckBox.Size = new System.Drawing.Size(215, 17);
            this.copyCheckBox.TabIndex = 5;
            this.copyCheckBox.Text = "Copy and execute from local temp folder";
            this.copyCheckBox.UseVisualStyleBackColor = true;
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(20, 53);
            this.label5.Margin = new System.Windows.Forms.Padding(3, 3, 3, 0);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(136, 13);
            this.label5.TabIndex = 3;
            this.label5.Text = "Command Line Parameters:";
            // 
            // commandLineTextBox
            // 
            this.commandLineTextBox.Location = new System.Drawing.Point(23, 69);
            this.commandLineTextBox.Name = "commandLineTextBox";
            this.commandLineTextBox.Size = new System.Drawing.Size(321, 20);
            this.commandLineTextBox.TabIndex = 4;
            // 
            // updateFileTextBox
            // 
            this.updateFileTextBox.Location = new System.Drawing.Point(23, 27);
            this.updateFileTextBox.Name = "updateFileTextBox";
            this.updateFileTextBox.Size = new System.Drawing.Size(321, 20);
            this.updateFileTextBox.TabIndex = 1;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(20, 11);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(64, 13);
            this.label4.TabIndex = 0;
            this.label4.Text = "Update File:";
            // 
            // execContextPanel
            // 
            this.execContextPanel.Controls.Add(this.userCredsGroupBox);
            this.execContextPanel.Controls.Add(this.execLevelComboBox);
            this.execContextPanel.Controls.Add(this.label6);
            this.execContextPanel.Location = new System.Drawing.Point(0, 0);
            this.execContextPanel.Name = "execContextPanel";
            this.execContextPanel.Size = new System.Drawing.Size(0, 0);
            this.execContextPanel.Text = "Execution Context";
            // 
            // userCredsGroupBox
            // 
            this.userCredsGroupBox.Controls.Add(this.passwordTextBox);
            this.userCredsGroupBox.Controls.Add(this.usernameTextBox);
            this.userCredsGroupBox.Controls.Add(this.domainTextBox);
            this.userCredsGroupBox.Controls.Add(this.passwordLabel);
            this.userCredsGroupBox.Controls.Add(this.usernameLabel);
            this.userCredsGroupBox.Controls.Add(this.domainLabel);
            this.userCredsGroupBox.Location = new System.Drawing.Point(39, 55);
            this.userCredsGroupBox.Name = "userCredsGroupBox";
            this.userCredsGroupBox.Size = new System.Drawing.Size(320, 106);
            this.userCredsGroupBox.TabIndex = 2;
            this.userCredsGroupBox.TabStop = false;
            // 
            // passwordTextBox
            // 
            this.passwordTextBox.Location = new System.Drawing.Point(82, 75);
            this.passwordTextBox.Margin = new System.Windows.Forms.Padding(3, 6, 3, 3);
            this.passwordTextBox.Name = "passwordTextBox";
            this.passwordTextBox.Size = new System.Drawing.Size(224, 20);
            this.passwordTextBox.TabIndex = 5;
            this.passwordTextBox.UseSystemPasswordChar = true;
            // 
            // usernameTextBox
            // 
            this.usernameTextBox.Location = new System.Drawing.Point(82, 46);
            this.usernameTextBox.Margin = new System.Windows.Forms.Padding(3, 6, 3, 3);
            this.usernameTextBox.Name = "usernameTextBox";
            this.usernameTextBox.Size = new System.Drawing.Size(224, 20);
            this.usernameTextBox.TabIndex = 3;
            // 
            // domainTextBox
            // 
            this.domainTextBox.Location = new System.Drawing.Point(82, 17);
            this.domainTextBox.Margin = new System.Windows.Forms.Padding(3, 9, 3, 3);
            this.domainTextBox.Name = "domainTextBox";
            this.domainTextBox.Size = new System.Drawing.Size(224, 20);
            this.domainTextBox.TabIndex = 1;
            // 
            // passwordLabel
            // 
            this.passwordLabel.AutoSize = true;
            this.passwordLabel.Location = new System.Drawing.Point(15, 78);
            this.passwordLabel.Name = "passwordLabel";
            this.passwordLabel.Size = new System.Drawing.Size(56, 13);
            this.passwordLabel.TabIndex = 4;
            this.passwordLabel.Text = "Password:";
            // 
            // usernameLabel
            // 
            this.usernameLabel.AutoSize = true;
            this.usernameLabel.Location = new System.Drawing.Point(15, 49);
            this.usernameLabel.Name = "usernameLabel";
            this.usernameLabel.Size = new System.Drawing.Size(61, 13);
            this.usernameLabel.TabIndex = 2;
            this.usernameLabel.Text = "User name:";
            // 
            // domainLabel
            // 
            this.domainLabel.AutoSize = true;
            this.domainLabel.Location = new System.Drawing.Point(15, 20);
            this.domainLabel.Name = "domainLabel";
            this.domainLabel.Size = new System.Drawing.Size(46, 13);
            this.domainLabel.TabIndex = 0;
            this.domainLabel.Text = "Domain:";
            // 
            // execLevelComboBox
            // 
            this.execLevelComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.execLevelComboBox.FormattingEnabled = true;
            this.execLevelComboBox.Location = new System.Drawing.Point(39, 30);
            this.execLevelComboBox.Name = "execLevelComboBox";
            this.execLevelComboBox.Size = new System.Drawing.Size(320, 21);
            this.execLevelComboBox.TabIndex = 1;
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(36, 14);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(124, 13);
            this.label6.TabIndex = 0;
            this.label6.Text = "Update Execution Level:";
            // 
            // ewfSettingsPanel
            // 
            this.ewfSettingsPanel.Controls.Add(this.ewfGroupBox);
            this.ewfSettingsPanel.Controls.Add(this.enableEwfAfterCheckBox);
            this.ewfSettingsPanel.Controls.Add(this.disableEwfCheckBox);
            this.ewfSettingsPanel.Location = new System.Drawing.Point(0, 0);
            this.ewfSettingsPanel.Name = "ewfSettingsPanel";
            this.ewfSettingsPanel.Size = new System.Drawing.Size(394, 178);
            this.ewfSettingsPanel.Text = "Write Protection Settings";
            // 
            // ewfGroupBox
            // 
            this.ewfGroupBox.Controls.Add(this.commitEwfCheckBox);
            this.ewfGroupBox.Controls.Add(this.flushRebootCheckBox);
            this.ewfGroupBox.Location = new System.Drawing.Point(32, 77);
            this.ewfGroupBox.Name = "ewfGroupBox";
            this.ewfGroupBox.Size = new System.Drawing.Size(322, 81);
            this.ewfGroupBox.TabIndex = 6;
            this.ewfGroupBox.TabStop = false;
            this.ewfGroupBox.Text = "EWF Options (Only applies to Windows 7 and prior)";
            // 
            // finishPanel
            // 
            this.finishPanel.Controls.Add(this.label10);
            this.finishPanel.Location = new System.Drawing.Point(0, 0);
            this.finishPanel.Name = "finishPanel";
            this.finishPanel.Size = new System.Drawing.Size(0, 0);
            this.finishPanel.Text = "Finish";
            // 
            // label10
            // 
            this.label10.Location = new System.Drawing.Point(34, 74);
            this.label10.Name = "label10";
            this.label10.Size = new System.Drawing.Size(326, 26);
            this.label10.TabIndex = 0;
            this.label10.Text = "Click the \"Finish\" button to continue and save the new update configuration to t" +
    "he database.";
            // 
            // headerPanel
            // 
            this.headerPanel.Description = "Configure a new Windows client update job.";
            this.headerPanel.MinimumSize = new System.Drawing.Size(200, 60);
            this.headerPanel.Name = "headerPanel";
            this.headerPanel.Size = new System.Drawing.Size(394, 60);
            this.headerPanel.TabIndex = 0;
            this.headerPanel.Title = "Windows Client Update";
            // 
            // AddUpdateForm
            // 
            this.AcceptButton = this.nextButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.cancelButton;
            this.ClientSize = new System.Drawing.Size(394, 282);
            this.Controls.Add(this.panelManager);
            this.Controls.Add(this.backButton);
            this.Controls.Add(this.nextButton);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.headerPanel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AddUpdateForm";
            this.ShowIcon = false;
            this.Tag = "";
            this.Text = "Add Update";
            this.Load += new System.EventHandler(this.AddUpdateForm_Load);
            this.panelManager.ResumeLayout(false);
            this.introPanel.ResumeLayout(false);
            this.namePanel.ResumeLayout(false);
            this.namePanel.PerformLayout();
            this.updateSettingsPanel.ResumeLayout(false);
            this.updateSettingsPanel.PerformLayout();
            this.execContextPanel.ResumeLayout(false);
            this.execContextPanel.PerformLayout();
            this.userCredsGroupBox.ResumeLayout(false);
            this.userCredsGroupBox.PerformLayout();
            this.ewfSettingsPanel.ResumeLayout(false);
            this.ewfSettingsPanel.PerformLayout();
            this.ewfGroupBox.ResumeLayout(false);
            this.ewfGroupBox.PerformLayout();
            this.finishPanel.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        private Brimelio.Controls.HeaderPanel headerPanel;
        private System.Windows.Forms.Button cancelButton;
        private System.Windows.Forms.Button nextButton;
        private System.Windows.Forms.Button backButton;
        /// <summary>
        /// Its SelectedIndex and LastIndex drive all navigation, and setting SelectedIndex raises
        /// panelManager_SelectedIndexChanged.
        /// </summary>
        private Brimelio.Controls.PanelManager panelManager;
        private Brimelio.Controls.ManagedPanel introPanel;
        private Brimelio.Controls.ManagedPanel namePanel;
        private Brimelio.Controls.ManagedPanel updateSettingsPanel;
        private Brimelio.Controls.ManagedPanel execContextPanel;
        private Brimelio.Controls.ManagedPanel ewfSettingsPanel;
        private Brimelio.Controls.ManagedPanel finishPanel;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label3;
        /// <summary>
        /// Configured in InitializeComponent with the FileSystemPath filter and invalid characters
        /// loaded from resources, matching the note shown in label3.
        /// </summary>
        private Brimelio.Controls.FilteredTextBox nameFilteredTextBox;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.CheckBox rebootCheckBox;
        private System.Windows.Forms.CheckBox copyCheckBox;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.TextBox commandLineTextBox;
        private System.Windows.Forms.TextBox updateFileTextBox;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.GroupBox userCredsGroupBox;
        private System.Windows.Forms.TextBox passwordTextBox;
        private System.Windows.Forms.TextBox usernameTextBox;
        private System.Windows.Forms.TextBox domainTextBox;
        private System.Windows.Forms.Label passwordLabel;
        private System.Windows.Forms.Label usernameLabel;
        private System.Windows.Forms.Label domainLabel;
        private System.Windows.Forms.ComboBox execLevelComboBox;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.CheckBox commitEwfCheckBox;
        private System.Windows.Forms.CheckBox disableEwfCheckBox;
        private System.Windows.Forms.CheckBox flushRebootCheckBox;
        private System.Windows.Forms.Label label10;
        private System.Windows.Forms.Button browseButton;
        private System.Windows.Forms.CheckBox waitCheckBox;
        /// <summary>
        /// Unlike the other EWF boxes, its CheckedChanged handler is wired in InitializeComponent,
        /// and Load never sets its value from Settings.
        /// </summary>
        private System.Windows.Forms.CheckBox enableEwfAfterCheckBox;
        /// <summary>
        /// Groups commit and flush reboot, so they can be disabled together by the disable-before
        /// and enable-after handlers.
        /// </summary>
        private System.Windows.Forms.GroupBox ewfGroupBox;
        #endregion
    }
}
