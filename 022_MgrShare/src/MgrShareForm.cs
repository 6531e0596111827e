/*
 * Lets a user pick a folder to publish as the ImageStore network share, along with the account
 * name and password used to reach it, and stores them in the shared ShareSettings instance. OK and
 * Apply both run ApplySettings. It checks the input through ValidateFields and, for a local path,
 * creates the folder, grants the account full control, creates the share and puts the new values
 * into ShareSettings in memory. A background worker then tests whether the share can be reached
 * with those credentials. Its completion handler saves on success or puts the earlier values back,
 * and closes the form if OK started the run. The fields shareLocalPath, username, password,
 * bIsUncPath and bOkClicked carry state between these steps, so ValidateFields must finish before
 * the worker starts.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Net;
using System.Security.Principal;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;

using Brimelio.Manager.Settings;
using Brimelio.Manager.Toolkit;
using MgrRoleAdminTool;

namespace MgrShare
{
    public class MgrShareForm : Form
    {
        #region Fields

        /// <summary>
        /// Set by ValidateFields. When true, ApplySettings skips the local setup (Simple Sharing
        /// check, folder creation, ACL and share creation) and goes straight to the reachability
        /// check.
        /// </summary>
        private bool bIsUncPath = false;
        /// <summary>
        /// Set by okButton_Click and read by the completion handler, which closes the dialog only
        /// when this is true. The handler's failure paths reset it.
        /// </summary>
        private bool bOkClicked = false;
        /// <summary>
        /// Settings held before a local setup replaced them in memory; put back when the check
        /// does not end in a save.
        /// </summary>
        private bool bRestoreSettings = false;
        /// <summary>
        /// Copies of the ShareSettings values taken just before ApplySettings overwrites them in
        /// memory. They are used only while bRestoreSettings is true.
        /// </summary>
        private string savedSharePath, savedFullUsername, savedPassword;
        /// <summary>
        /// A new worker is created for each apply. cancelButton_Click checks whether it is null and
        /// busy before aborting it.
        /// </summary>
        private AbortableBackgroundWorker verifyPathWorker;
        private System.ComponentModel.IContainer components;

        private GroupBox networkShareGroupBox;
        private TextBox confirmTextBox;
        private System.Windows.Forms.Label label6;
        private TextBox passwordTextBox;
        private System.Windows.Forms.Label label5;

        private System.Windows.Forms.Label label4;
        private TextBox usernameTextBox;
        private System.Windows.Forms.Label label3;
        private Button browseButton;
        private TextBox sharePathTexBox;
        private System.Windows.Forms.Label label2;
        private Button okButton;
        private Button applyButton;
        private Button cancelButton;
        private FolderBrowserDialog folderBrowserDialog1;
        private System.Windows.Forms.ToolTip toolTip;
        private System.Windows.Forms.Label label1;
        private ProgressBar pbVerifying;
        private Label label7;

        private Regex rxFQUserName = new Regex(@"(?<domain>(?:\.)|(?:[^\\]*))(?:\\)(?<user>[^\\]+)");

        /// <summary>
        /// The validated path, account and password written by ValidateFields. The worker thread
        /// and the completion handler read these fields rather than the text boxes.
        /// </summary>
        private string shareLocalPath = "";
        private string username = "";
        private string password = "";
        /// <summary>
        /// Written by the worker thread with the last probe result. Because it starts true, the
        /// first Browse click seeds the folder dialog with the current text.
        /// </summary>
        private bool bPathReachable = true;
        
        #endregion Fields

        #region Constructors (1)

        public MgrShareForm()
        {
            InitializeComponent();
        }
        
        #endregion Constructors

        #region Methods

        /// <summary>
        /// Compares each text box to the stored setting with an ordinal CompareTo. Any difference
        /// sets the result. As a side effect, Apply is enabled exactly when something differs.
        /// </summary>
        private bool IsModified()
        {
            bool result = false;
            result |= (sharePathTexBox.Text.CompareTo( ShareSettings.Instance.SharePath ) != 0);
            result |= (usernameTextBox.Text.CompareTo( ShareSettings.Instance.FullUsername ) != 0);
            result |= (passwordTextBox.Text.CompareTo( ShareSettings.Instance.Password ) != 0);
            applyButton.Enabled = result;
            return result;
        }

        /// <summary>
        /// Disabling always turns Apply off. Enabling turns it back on only if IsModified still
        /// finds a change, so Apply stays grey when the fields match the saved settings.
        /// </summary>
        private void EnableControls( bool enabled )
        {
            okButton.Enabled = enabled;

            if( !enabled ) applyButton.Enabled = enabled;
            else IsModified();
        }

        /// <summary>
        /// Always returns false so validators can return its result directly. It also reselects the
        /// path text and opens the folder browser, so the user lands on a corrected choice.
        /// </summary>
        private bool InvalidPathHandler(string path)
        {
            if( path.IsEmpty() )
            {
                MessageBox.Show( this, "The specified path is empty. Please specify a valid path before proceeding.", "telveNia Manager Share - Invalid Path", MessageBoxButtons.OK, MessageBoxIcon.Exclamation );
            }
            else
            {
                MessageBox.Show( this, String.Format("\"{0}\" is not a valid path. Please specify a valid path before proceeding.", path), "telveNia Manager Share - Invalid Path", MessageBoxButtons.OK, MessageBoxIcon.Exclamation );
            }

            sharePathTexBox.SelectAll();
            sharePathTexBox.Focus();

            browseButton_Click( this, new EventArgs() );

            return false;
        }

        /// <summary>
        /// Same as InvalidPathHandler, but the message says the path is not local. It is used for
        /// drives that exist but are not fixed disks.
        /// </summary>
        private bool NotLocalPathHandler( string path )
        {
            if( path.IsEmpty() )
            {
                MessageBox.Show( this, "The specified path is empty. Please specify a valid path before proceeding.", "telveNia Manager Share - Invalid Path", MessageBoxButtons.OK, MessageBoxIcon.Exclamation );
            }
            else
            {
                MessageBox.Show( this, String.Format("\"{0}\" is not a valid local path. Please specify a valid path before proceeding.", path), "telveNia Manager Share - Invalid Path", MessageBoxButtons.OK, MessageBoxIcon.Exclamation );
            }

            sharePathTexBox.SelectAll();
            sharePathTexBox.Focus();

            browseButton_Click( this, new EventArgs() );

            return false;
        }

        private bool IsSysDriveRoot(string path)
        {
            try
            {
                string systemDrive = System.Environment.GetEnvironmentVariable("SystemDrive");
                if( !systemDrive.EndsWith("\\") ) systemDrive += "\\";

                if( systemDrive.EqualsIgnoreCase(path) ) return true;
            }
            catch {}

            return false;
        }

        /// <summary>
        /// The directory root is matched case-insensitively against the drive names. For example,
        /// "d:\data" gives "d:\", which matches the drive named "D:\". A fixed drive returns true.
        /// A matching drive of any other type goes to NotLocalPathHandler. No match, or any
        /// exception from the IO calls, goes to InvalidPathHandler, so the result is false on every
        /// failure.
        /// </summary>
        private bool IsValidLocalPath( string path )
        {
            try
            {
                string sIsDriveRoot = System.IO.Directory.GetDirectoryRoot( path );

                DriveInfo [] drives = System.IO.DriveInfo.GetDrives();

                // An empty root means the path has no usable drive. The user is prompted before
                // the drive list is searched.
                if( sIsDriveRoot.IsEmpty() )
                    return InvalidPathHandler( path );

                // First check to see if it's a local drive
                foreach( DriveInfo di in drives )
                {
                    if( di.Name.EqualsIgnoreCase( sIsDriveRoot ) )
                    {
                        if( di.DriveType == System.IO.DriveType.Fixed )
                        {
                            return true;
                        }
                        else
                        {
                            return NotLocalPathHandler( path );
                        }
                    }
                }
            }
            catch {}
            
            return InvalidPathHandler( path );
        }

        /// <summary>
        /// Normalises and checks the path, user name and password in that order. It writes the
        /// cleaned values back into both the text boxes and the fields. It returns false after
        /// showing a message and focusing the failing box.
        /// </summary>
        private bool ValidateFields()
        {
            string path = "";

            try
            {
                // An empty box passes null, so the handler shows the "path is empty" text.
                if( sharePathTexBox.Text.IsEmpty() )
                {
                    return InvalidPathHandler( null );
                }

                path = sharePathTexBox.Text.Trim();

                // Turns a bare drive such as "D:" into "D:\" so it is treated as a drive root.
                if( path.EndsWith( ":" ) )
                    path += "\\";

                // Is this a local network share we created or a remote UNC path?
                if( !(bIsUncPath = NetPath.IsUnc( path )) )
                {
                    // Nope, we're a local path
                    if( !IsValidLocalPath( path ) ) return false;

                    // Sharing a whole drive root is avoided by moving to a subfolder. For example,
                    // "D:\" becomes "D:\ImageStore", which is also shown in the box.
                    if( Directory.GetDirectoryRoot(path).EqualsIgnoreCase( path ) )
                        sharePathTexBox.Text = path = Path.Combine( path, "ImageStore" );
                }
            }
            catch
            {
                // Any exception during the path checks, including from NetPath.IsUnc or
                // GetDirectoryRoot, is reported as an invalid path.
                return InvalidPathHandler( path );
            }

            shareLocalPath = path;

            if( usernameTextBox.Text.Trim( ' ', '\t', '/', '\\' ).Replace('/', '\\').IsEmpty() )
            {
                MessageBox.Show( "Please specify a user name for accessing the network share.", "Invalid Username", MessageBoxButtons.OK, MessageBoxIcon.Exclamation );
                usernameTextBox.Text = String.Format("{0}\\{1}", System.Environment.UserDomainName, System.Environment.UserName);
                usernameTextBox.SelectAll();
                usernameTextBox.Focus();
                return false;
            }

            // Forward slashes become backslashes. A bare name gets the current user domain
            // prefixed, so "bob" becomes "DOMAIN\bob".
            username = usernameTextBox.Text.Trim().Replace('/', '\\');
            if (!username.Contains("\\"))
            {
                username = String.Format("{0}\\{1}", System.Environment.UserDomainName, username);
                usernameTextBox.Text = username;
            }
            // A leading ".\" or "\" is dropped entirely. For example, ".\bob" and "\bob" both
            // become "bob", with no domain part.
            if (username.StartsWith(@".\") || username.StartsWith(@"\"))
            {
                username = username.Substring(username.IndexOf("\\") + 1);
                usernameTextBox.Text = username;
            }

            if( passwordTextBox.Text.IsEmpty() )
            {
                MessageBox.Show( "Please enter the password into the appropriate fields.", "No Password Specified", MessageBoxButtons.OK, MessageBoxIcon.Exclamation );
                passwordTextBox.SelectAll();
                passwordTextBox.Focus();
                return false;
            }

            // The confirmation must be non-empty and match exactly. Both checks use ordinal
            // comparison, so case differences count as a mismatch.
            if( confirmTextBox.Text.IsEmpty() || confirmTextBox.Text.CompareTo(passwordTextBox.Text) != 0 )
            {
                MessageBox.Show( "Please enter the same password into the appropriate fields.", "Passwords Do Not Match", MessageBoxButtons.OK, MessageBoxIcon.Exclamation );
                confirmTextBox.SelectAll();
                confirmTextBox.Focus();
                return false;
            }
            
            password = passwordTextBox.Text;

            return true;
        }

        /// <summary>
        /// Runs on the worker thread and must not touch controls. When no argument is passed, as
        /// from ApplySettings, the target is derived: for a UNC share path, its root (for example
        /// "\\srv\data\img" gives "\\srv\data"); otherwise the local machine's ImageStore share,
        /// such as "\\HOST\ImageStore".
        /// </summary>
        private void verifyPathWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            string path = e.Argument as string;

            try
            {
                if( path.IsEmpty() )
                {
                    path = NetPath.IsUnc(shareLocalPath) ? Path.GetPathRoot(shareLocalPath) : String.Format( "\\\\{0}\\{1}", Dns.GetHostName(), "ImageStore" );
                }
                e.Result = bPathReachable = NetPath.IsReachable( path, username, password, false );
            }
            catch (Exception ex)
            {
                e.Result = bPathReachable = false;
                // The exception is rethrown so the BackgroundWorker reports it through e.Error in
                // the completion handler. bPathReachable is already false at that point.
                throw ex;
            }
        }

        /// <summary>
        /// Runs on the UI thread after the probe. The target path is derived with the same rule as
        /// DoWork so messages name the share that was actually tested. Every path ends in the
        /// finally block, which re-enables the form.
        /// </summary>
        private void verifyPathWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            string path = NetPath.IsUnc( shareLocalPath ) ? Path.GetPathRoot(shareLocalPath) : String.Format( "\\\\{0}\\{1}", Dns.GetHostName(), "ImageStore" );

            try
            {
                if( e.Error != null )
                {
                    // The background operation failed
                    if( e.Error is System.ComponentModel.Win32Exception )
                    {
                        Win32Exception w32e = e.Error as Win32Exception;

                        // These native codes get the credentials message. Any other Win32 code is
                        // treated as a bad path and reopens the folder browser.
                        if( w32e.NativeErrorCode == 0x00000005 || w32e.NativeErrorCode == 0x56 || w32e.NativeErrorCode == 0x0000052E ||
                            w32e.NativeErrorCode == 0x000004D0 || w32e.NativeErrorCode == 0x000004C3 )
                        {
                            MessageBox.Show( this, string.Format( "Unable to connect to \"{0}\".\r\n(0x{1:X8} - {2})\r\n\r\nPlease verify the specified username and password are correct.",
                                path, w32e.NativeErrorCode, w32e.Message ), "telveNia Manager Share Error", MessageBoxButtons.OK, MessageBoxIcon.Hand );
                        }
                        else
                        {
                            MessageBox.Show( this, string.Format( "Unable to connect to \"{0}\".\r\n(0x{1:X8} - {2})\r\n\r\nPlease verify the specified path is valid.",
                                path, w32e.NativeErrorCode, w32e.Message ), "telveNia Manager Share Error", MessageBoxButtons.OK, MessageBoxIcon.Hand );
                            sharePathTexBox.SelectAll();
                            sharePathTexBox.Focus();
                            this.browseButton_Click( null, null );
                        }
                    }
                    else
                    {
                        // Non-Win32 failures, such as a DNS lookup error, get a general
                        // connectivity message.
                        MessageBox.Show( this, string.Format( "Unable to connect to \"{0}\".\r\n({1})\r\n\r\nPlease verify this computer has network connectivity and the specified values are correct.",
                            path, e.Error.Message ), "telveNia Manager Share Error", MessageBoxButtons.OK, MessageBoxIcon.Hand );
                    }

                    bOkClicked = false;
                    return;
                }

                if( e.Cancelled )
                {
                    // The background operation was cancelled
                    bOkClicked = false;
                    return;
                }

                if( !((bool)e.Result) )
                {
                    MessageBox.Show( this, string.Format( "Unable to connect to \"{0}\".\r\n\r\nPlease verify this computer has network connectivity and the specified values are correct.",
                        path ), "telveNia Manager Share Error", MessageBoxButtons.OK, MessageBoxIcon.Hand );

                    bOkClicked = false;
                    return;
                }
                else
                {
                    // The existence check runs under the entered account so that a UNC path is
                    // looked up with the share credentials. If NetImpersonate fails, the folder
                    // check is skipped and saving goes ahead.
                    using (var admin = new WinImpersonation( username, password ))
                    {
                        if( admin.NetImpersonate() )
                        {
                            if( !System.IO.Directory.Exists(shareLocalPath) )
                            {
                                if( DialogResult.OK == MessageBox.Show( this, string.Format("The folder \"{0}\" does not exist. Do you wish to create it?", this.shareLocalPath), "telveNia Manager Share - Path Does Not Exist", MessageBoxButtons.OKCancel, MessageBoxIcon.Exclamation ) )
                                {
                                    // Create the local path that's being shared
                                    try
                                    {
                                        Directory.CreateDirectory( shareLocalPath );
                                    }
                                    catch (Exception ex)
                                    {
                                        MessageBox.Show( this, String.Format("Failed to create directory, \"{0}\". ({1})", shareLocalPath, ex.Message), "telveNia Manager Share Error", MessageBoxButtons.OK, MessageBoxIcon.Hand );
                                        // This return, like the one below, leaves bRestoreSettings
                                        // set, so the finally block puts the earlier in-memory
                                        // settings back.
                                        return;
                                    }
                                }
                                else
                                {
                                    sharePathTexBox.SelectAll();
                                    sharePathTexBox.Focus();
                                    this.browseButton_Click( null, null );
                                    return;
                                }
                            }
                        }
                    }

                    // Only a successful probe reaches this point. Saving persists the values, and
                    // clearing the flag stops the finally block from reverting them.
                    ShareSettings.Instance.SharePath     = shareLocalPath;
                    ShareSettings.Instance.FullUsername  = username;
                    ShareSettings.Instance.Password = password;
                    ShareSettings.Instance.Save();
                    bRestoreSettings = false;

                    if( bOkClicked )
                    {
                        this.DialogResult = DialogResult.OK;
                        this.Close();
                    }
                }
            }
            finally
            {
                // Restores the values ApplySettings replaced in memory whenever this run did not
                // save. This covers the error, cancel and probe-failed paths.
                if( bRestoreSettings )
                {
                    ShareSettings.Instance.SharePath = savedSharePath;
                    ShareSettings.Instance.FullUsername = savedFullUsername;
                    ShareSettings.Instance.Password = savedPassword;
                    bRestoreSettings = false;
                }

                // We're no longer busy...
                networkShareGroupBox.Visible = true;
                EnableControls( true );
                Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// Returns true only when nothing changed and the ImageStore share already exists. Every
        /// other path returns false, including a started verification, because closing after a save
        /// is left to the completion handler. Controls stay disabled while the worker runs; each
        /// early exit jumps to Exit to re-enable them.
        /// </summary>
        private bool ApplySettings()
        {
            string existingSharePath;
            DialogResult result = DialogResult.None;
            string imageStorePath = "ImageStore";
            
            // We're not 'modified'; nothing to apply
            if( !IsModified() && NetShare.Exists( imageStorePath ) ) return true;

            Cursor = Cursors.WaitCursor;

            EnableControls( false );

            // If validation fails, control falls through to Exit. The validator has already shown
            // its message.
            if( ValidateFields() )
            {
                if( !bIsUncPath )
                {
                    // First make sure that Simple Sharing is not enabled on this computer
                    if( ShareSettings.IsSimpleSharingEnabled() )
                    {
                        result = MessageBox.Show( this, String.Format("Simple File Sharing is currently enabled on this computer. telveNia thin client image management\r\nwill not work correctly with this option enabled.\r\n\r\nDo you wish to disable Simple File Sharing now?"),
                            "Simple File Sharing Enabled", MessageBoxButtons.OKCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);
                        if( result == DialogResult.OK )
                        {
                            ShareSettings.DisableSimpleSharing();
                        }
                        else
                        {
                            MessageBox.Show( this, String.Format( "The network share setup can not continue because Simple File Sharing is enabled.\r\nSome thin client management operations will not funtion correctly until the network\r\nshare has been properly configured." ), 
                                "Simple File Sharing Enabled", MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1 );
                            goto Exit;
                        }
                    }
                    
                    // Create the local path that's going to be shared as 'ImageStore' if it doesn't exist
                    if( !System.IO.Directory.Exists(shareLocalPath) )
                    {
                        if( DialogResult.OK == MessageBox.Show( this, string.Format("The folder \"{0}\" does not exist. Do you wish to create it?", this.shareLocalPath), "telveNia Manager Share - Path Does Not Exist", MessageBoxButtons.OKCancel, MessageBoxIcon.Exclamation ) )
                        {
                            // Create the local path that's being shared
                            try
                            {
                                Directory.CreateDirectory( shareLocalPath );
                            }
                            catch (Exception ex)
                            {
                                MessageBox.Show( this, String.Format("Failed to create directory, \"{0}\". ({1})", shareLocalPath, ex.Message), "telveNia Manager Share Error", MessageBoxButtons.OK, MessageBoxIcon.Hand );
                                goto Exit;
                            }
                        }
                        else
                        {
                            sharePathTexBox.SelectAll();
                            sharePathTexBox.Focus();
                            this.browseButton_Click( null, null );
                            goto Exit;
                        }
                    }

                    // An existing ImageStore share is deleted only after the user confirms.
                    // Different wording is used depending on whether it already points at the
                    // chosen folder.
                    if (NetShare.Exists(imageStorePath, out existingSharePath))
                    {
                        if (shareLocalPath.EqualsIgnoreCase(existingSharePath))
                        {
                            result = MessageBox.Show(this, String.Format("The path '{0}' is already being shared as {1}.\r\nDo you want to modify the existing share permissions?", existingSharePath, imageStorePath),
                                "Sharing", MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
                        }
                        else
                        {
                            result = MessageBox.Show(this, String.Format("The path '{0}' is already being shared as {1}.\r\nDo you want use '{2}' as {1} instead?", existingSharePath, imageStorePath, shareLocalPath),
                                "Sharing", MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
                        }

                        if (result != DialogResult.Yes) goto Exit;
                        NetShare.Delete(imageStorePath);
                    }

                    // Set ACLs for selected Username
                    if (!NetShare.AddFsFullControl(shareLocalPath, username))
                    {
                        MessageBox.Show(this, String.Format("Failed to set the necessary privileges the specified user '{0}' for the directory \"{1}\".", username, shareLocalPath), "telveNia Manager Share Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                        goto Exit;
                    }

                    // Create the network share
                    if (NetShare.Add(shareLocalPath, "ImageStore", "telveNia Manager Network Share") != NetShare.NERR_Success)
                    {
                        goto Exit;
                    }

                    // Stores the current settings, then places the new values in memory before
                    // verification. The completion handler either saves them or restores these
                    // copies, depending on the probe.
                    savedSharePath = ShareSettings.Instance.SharePath;
                    savedFullUsername = ShareSettings.Instance.FullUsername;
                    savedPassword = ShareSettings.Instance.Password;
                    bRestoreSettings = true;
                    ShareSettings.Instance.SharePath = shareLocalPath;
                    ShareSettings.Instance.FullUsername = username;
                    ShareSettings.Instance.Password = password;
                }


                // Hiding the group box uncovers the progress bar and label placed beneath it.
                // Update repaints at once, so the busy view appears before the worker starts.
                networkShareGroupBox.Visible = false;

                // We're busy...
                Update();

                // Handlers are attached to a new worker each run, so each handler fires once per
                // apply.
                verifyPathWorker = new AbortableBackgroundWorker();

                verifyPathWorker.DoWork += new DoWorkEventHandler(verifyPathWorker_DoWork);
                verifyPathWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(verifyPathWorker_RunWorkerCompleted);

                verifyPathWorker.RunWorkerAsync();

                return false;
            }

        Exit:
            // We're NOT busy...
            EnableControls( true );
            Cursor = Cursors.Default;
            return false;
        }

        private void MgrShareFrom_Load(object sender, EventArgs e)
        {
            sharePathTexBox.Text = shareLocalPath = ShareSettings.Instance.SharePath;

            if (String.IsNullOrWhiteSpace(username = ShareSettings.Instance.FullUsername))
            {
                username = WindowsIdentity.GetCurrent().Name;
            }
            usernameTextBox.Text = username;

            passwordTextBox.Text = password = ShareSettings.Instance.Password;
            confirmTextBox.Text = ShareSettings.Instance.Password;
            // The loaded password already equals the confirmation, so confirmation stays locked
            // until the password is edited.
            confirmTextBox.Enabled = false;
        }

        /// <summary>
        /// The dialog starts at the current text only when the last probe did not fail. Otherwise
        /// it keeps its previous folder.
        /// </summary>
        private void browseButton_Click(object sender, EventArgs e)
        {
            if( !sharePathTexBox.Text.IsEmpty() && bPathReachable )
            {
                folderBrowserDialog1.SelectedPath = sharePathTexBox.Text;
            }
                
            if( DialogResult.OK == folderBrowserDialog1.ShowDialog() )
            {
                sharePathTexBox.Text = folderBrowserDialog1.SelectedPath;
            }
         }

        /// <summary>
        /// While verification runs, Cancel aborts the worker and sets DialogResult to None. That
        /// overrides the button's designer value of Cancel, which would otherwise close the form.
        /// When the worker is not busy, the form closes.
        /// </summary>
        private void cancelButton_Click(object sender, EventArgs e)
        {   
            if( verifyPathWorker != null && verifyPathWorker.IsBusy )
            {
                verifyPathWorker.Abort();
                verifyPathWorker.Dispose();
                this.DialogResult = DialogResult.None;
                return;
            }

            this.Close();
        }

        private void applyButton_Click(object sender, EventArgs e)
        {
            ApplySettings();
        }

        /// <summary>
        /// OK's DialogResult is left as None in the designer; closing actually happens here or in the
        /// completion handler, once saving has succeeded.
        /// </summary>
        private void okButton_Click(object sender, EventArgs e)
        {
            // This flag is read later by the completion handler, since ApplySettings returns true
            // only when there is nothing to apply.
            bOkClicked = true;

            // Apply the settings...
            if( ApplySettings() )
            {
                this.DialogResult = DialogResult.OK;
                this.Close();
            }
        }

        /// <summary>
        /// An empty text skips IsModified, so clearing a box leaves Apply in its previous state.
        /// </summary>
        private void sharePathTextBox_TextChanged(object sender, EventArgs e)
        {
            if( !sharePathTexBox.Text.IsEmpty() ) IsModified();
        }

        private void usernameTextBox_TextChanged(object sender, EventArgs e)
        {
            if( !usernameTextBox.Text.IsEmpty() ) IsModified();
        }

        private void usernameTextBox_Leave(object sender, EventArgs e)
        {
            string username = usernameTextBox.Text.Trim( ' ', '\t', '/', '\\' ).Replace('/', '\\');
            if( username.IsEmpty() )
            {
                usernameTextBox.Text = username;
                return;
            }

            Match m = rxFQUserName.Match( username );
            if( m.Success )
            {
                string domain = m.Groups["domain"].Value.Trim();
                string user = m.Groups["user"].Value.Trim();
                if( domain.IsEmpty() )
                {
                    // An empty domain group falls back to the current user's domain.
                    usernameTextBox.Text = String.Format("{0}\\{1}", System.Environment.UserDomainName, user);
                }
                else if( domain.Equals(".") )
                {
                    usernameTextBox.Text = String.Format("{0}\\{1}", System.Environment.MachineName, user);
                }
                else
                {
                    usernameTextBox.Text = String.Format("{0}\\{1}", domain, user);
                }
            }
            else
            {
                usernameTextBox.Text = String.Format( "{0}\\{1}", System.Environment.UserDomainName, username );
            }
        }

        /// <summary>
        /// Confirmation is enabled only while the password is non-empty and differs from it. For
        /// example, after load both are equal so it stays disabled, and typing one extra character
        /// enables it.
        /// </summary>
        private void passwordTextBox_TextChanged(object sender, EventArgs e)
        {
            if( !passwordTextBox.Text.IsEmpty() ) IsModified();
            confirmTextBox.Enabled = !passwordTextBox.Text.IsEmpty() && confirmTextBox.Text.CompareTo(passwordTextBox.Text) != 0;
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                if( components != null ) components.Dispose();
            }
            base.Dispose( disposing );
        }

        /// <summary>
        /// Builds the layout. The group box is added to Controls first, so it sits in front of the
        /// progress bar and label that share its area. OK is the AcceptButton and has DialogResult
        /// None, so Enter runs okButton_Click without closing the form.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MgrShareForm));
            this.networkShareGroupBox = new System.Windows.Forms.GroupBox();
            this.confirmTextBox = new System.Windows.Forms.TextBox();
            this.label6 = new System.Windows.Forms.Label();
            this.passwordTextBox = new System.Windows.Forms.TextBox();
            this.label4 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.usernameTextBox = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.browseButton = new System.Windows.Forms.Button();
            this.sharePathTexBox = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.okButton = new System.Windows.Forms.Button();
            this.applyButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            this.folderBrowserDialog1 = new System.Windows.Forms.FolderBrowserDialog();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.label1 = new System.Windows.Forms.Label();
            this.pbVerifying = new System.Windows.Forms.ProgressBar();
            this.label7 = new System.Windows.Forms.Label();
            this.networkShareGroupBox.SuspendLayout();
            this.SuspendLayout();
            // 
            // networkShareGroupBox
            // 
            this.networkShareGroupBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.networkShareGroupBox.Controls.Add(this.confirmTextBox);
            this.networkShareGroupBox.Controls.Add(this.label6);
            this.networkShareGroupBox.Controls.Add(this.passwordTextBox);
            this.networkShareGroupBox.Controls.Add(this.label4);
            this.networkShareGroupBox.Controls.Add(this.label5);
            this.networkShareGroupBox.Controls.Add(this.usernameTextBox);
            this.networkShareGroupBox.Controls.Add(this.label3);
            this.networkShareGroupBox.Controls.Add(this.browseButton);
            this.networkShareGroupBox.Controls.Add(this.sharePathTexBox);
            this.networkShareGroupBox.Controls.Add(this.label2);
            this.networkShareGroupBox.Location = new System.Drawing.Point(12, 103);
            this.networkShareGroupBox.Name = "networkShareGroupBox";
            this.networkShareGroupBox.Size = new System.Drawing.Size(380, 169);
            this.networkShareGroupBox.TabIndex = 7;
            this.networkShareGroupBox.TabStop = false;
            this.networkShareGroupBox.Text = "Network Share Settings";
            // 
            // confirmTextBox
            // 
            this.confirmTextBox.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            this.confirmTextBox.Enabled = false;
            this.confirmTextBox.Location = new System.Drawing.Point(135, 131);
            this.confirmTextBox.Margin = new System.Windows.Forms.Padding(3, 12, 3, 15);
            this.confirmTextBox.Name = "confirmTextBox";
            this.confirmTextBox.Size = new System.Drawing.Size(200, 20);
            this.confirmTextBox.TabIndex = 9;
            this.toolTip.SetToolTip(this.confirmTextBox, "Re-enter the password to confirm.");
            this.confirmTextBox.UseSystemPasswordChar = true;
            // 
            // label6
            // 
            this.label6.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(35, 134);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(94, 13);
            this.label6.TabIndex = 8;
            this.label6.Text = "Confirm Password:";
            // 
            // passwordTextBox
            // 
            this.passwordTextBox.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            this.passwordTextBox.Location = new System.Drawing.Point(135, 99);
            this.passwordTextBox.Margin = new System.Windows.Forms.Padding(3, 16, 3, 0);
            this.passwordTextBox.Name = "passwordTextBox";
            this.passwordTextBox.Size = new System.Drawing.Size(200, 20);
            this.passwordTextBox.TabIndex = 7;
            this.toolTip.SetToolTip(this.passwordTextBox, "Enter the password for the specified user.");
            this.passwordTextBox.UseSystemPasswordChar = true;
            this.passwordTextBox.TextChanged += new System.EventHandler(this.passwordTextBox_TextChanged);
            // 
            // label4
            // 
            this.label4.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(132, 83);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(102, 13);
            this.label4.TabIndex = 5;
            this.label4.Text = "(Domain\\Username)";
            // 
            // label5
            // 
            this.label5.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(73, 102);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(56, 13);
            this.label5.TabIndex = 6;
            this.label5.Text = "Password:";
            // 
            // usernameTextBox
            // 
            this.usernameTextBox.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            this.usernameTextBox.Location = new System.Drawing.Point(135, 63);
            this.usernameTextBox.Margin = new System.Windows.Forms.Padding(3, 16, 3, 0);
            this.usernameTextBox.Name = "usernameTextBox";
            this.usernameTextBox.Size = new System.Drawing.Size(200, 20);
            this.usernameTextBox.TabIndex = 4;
            this.toolTip.SetToolTip(this.usernameTextBox, resources.GetString("usernameTextBox.ToolTip"));
            this.usernameTextBox.TextChanged += new System.EventHandler(this.usernameTextBox_TextChanged);
            this.usernameTextBox.Leave += new System.EventHandler(this.usernameTextBox_Leave);
            // 
            // label3
            // 
            this.label3.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(71, 66);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(58, 13);
            this.label3.TabIndex = 3;
            this.label3.Text = "Username:";
            // 
            // browseButton
            // 
            this.browseButton.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            this.browseButton.Location = new System.Drawing.Point(341, 25);
            this.browseButton.Name = "browseButton";
            this.browseButton.Size = new System.Drawing.Size(24, 23);
            this.browseButton.TabIndex = 2;
            this.browseButton.Text = "...";
            this.browseButton.UseVisualStyleBackColor = true;
            this.browseButton.Click += new System.EventHandler(this.browseButton_Click);
            // 
            // sharePathTexBox
            // 
            this.sharePathTexBox.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            this.sharePathTexBox.AutoCompleteMode = System.Windows.Forms.AutoCompleteMode.SuggestAppend;
            this.sharePathTexBox.AutoCompleteSource = System.Windows.Forms.AutoCompleteSource.FileSystem;
            this.sharePathTexBox.Location = new System.Drawing.Point(85, 27);
            this.sharePathTexBox.Margin = new System.Windows.Forms.Padding(3, 18, 3, 0);
            this.sharePathTexBox.Name = "sharePathTexBox";
            this.sharePathTexBox.Size = new System.Drawing.Size(250, 20);
            this.sharePathTexBox.TabIndex = 1;
            this.toolTip.SetToolTip(this.sharePathTexBox, "Specify a local file path to share.");
            this.sharePathTexBox.TextChanged += new System.EventHandler(this.sharePathTextBox_TextChanged);
            // 
            // label2
            // 
            this.label2.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(16, 30);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(63, 13);
            this.label2.TabIndex = 0;
            this.label2.Text = "Share Path:";
            // 
            // okButton
            // 
            this.okButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.okButton.DialogResult = System.Windows.Forms.DialogResult.None;
            this.okButton.Location = new System.Drawing.Point(155, 278);
            this.okButton.Name = "okButton";
            this.okButton.Size = new System.Drawing.Size(75, 23);
            this.okButton.TabIndex = 11;
            this.okButton.Text = "&OK";
            this.okButton.UseVisualStyleBackColor = true;
            this.okButton.Click += new System.EventHandler(this.okButton_Click);
            // 
            // applyButton
            // 
            this.applyButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.applyButton.Enabled = false;
            this.applyButton.Location = new System.Drawing.Point(236, 278);
            this.applyButton.Name = "applyButton";
            this.applyButton.Size = new System.Drawing.Size(75, 23);
            this.applyButton.TabIndex = 10;
            this.applyButton.Text = "&Apply";
            this.applyButton.UseVisualStyleBackColor = true;
            this.applyButton.Click += new System.EventHandler(this.applyButton_Click);
            // 
            // cancelButton
            // 
            this.cancelButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Location = new System.Drawing.Point(317, 278);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(75, 23);
            this.cancelButton.TabIndex = 12;
            this.cancelButton.Text = "&Cancel";
            this.cancelButton.UseVisualStyleBackColor = true;
            this.cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
            // 
            // toolTip
            // 
            this.toolTip.AutomaticDelay = 300;
            this.toolTip.AutoPopDelay = 8000;
            this.toolTip.InitialDelay = 300;
            this.toolTip.ReshowDelay = 60;
            // 
            // label1
            // 
            this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.Location = new System.Drawing.Point(12, 15);
            this.label1.Margin = new System.Windows.Forms.Padding(3, 6, 3, 3);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(380, 82);
            this.label1.TabIndex = 13;
            this.label1.Text = resources.GetString("label1.Text");
            // 
            // pbVerifying
            // 
            this.pbVerifying.Location = new System.Drawing.Point(39, 154);
            this.pbVerifying.Name = "pbVerifying";
            this.pbVerifying.Size = new System.Drawing.Size(327, 23);
            this.pbVerifying.Style = System.Windows.Forms.ProgressBarStyle.Marquee;
            this.pbVerifying.TabIndex = 14;
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label7.Location = new System.Drawing.Point(43, 135);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(220, 16);
            this.label7.TabIndex = 15;
            this.label7.Text = "Verifying network path connectivity...";
            // 
            // MgrShareForm
            // 
            this.AcceptButton = this.okButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.cancelButton;
            this.ClientSize = new System.Drawing.Size(404, 313);
            this.Controls.Add(this.networkShareGroupBox);
            this.Controls.Add(this.label7);
            this.Controls.Add(this.pbVerifying);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.applyButton);
            this.Controls.Add(this.cancelButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "MgrShareForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "telveNia Manager Network Share";
            this.TopMost = true;
            this.Load += new System.EventHandler(this.MgrShareFrom_Load);
            this.networkShareGroupBox.ResumeLayout(false);
            this.networkShareGroupBox.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion Methods
    }
}
