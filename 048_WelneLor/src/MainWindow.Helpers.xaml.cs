/*
 * Gives the main window its shared helpers: dialogs that fall back to a plain message box, size
 * and frequency formatting, sliding loading panels, rebuilding the image store share, and filling
 * the system information panel. The image store routine reads the path, user and password boxes
 * and checks each step in turn. On a local path it also rebuilds the network share, then tests
 * access and stores the values on telveVia. The system information routine gathers data on a
 * worker thread and feeds each value to the add helpers. Those helpers record it in sysInfoItems
 * and marshal control building onto the UI dispatcher.
 */
using MgrLib;
using Microsoft.Win32;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Serialization;
using System;
using System.ComponentModel;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Security;
using System.ServiceProcess;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using ContextMenu = System.Windows.Controls.ContextMenu;
using TextBox = System.Windows.Controls.TextBox;

namespace WelneLor
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Shows a modal OK dialog owned by this window and returns true only when it is confirmed
        /// and closeForm is false. A confirmed dialog with closeForm set closes the window and
        /// returns false. If creating or showing the dialog throws, the same text appears in a
        /// standard message box with the hand icon.
        /// </summary>
        public bool ShowErrorDialog(string headerText, string bodyText, string btnText = "", bool closeForm = false)
        {
            try
            {
                // Dispatcher.Invoke runs the dialog on the UI thread, so workers can call this
                // method too. ShowDialog returns a nullable bool, and a null result makes .Value
                // throw. That throw lands in the catch below, which shows the fallback message
                // box.
                if (Application.Current.Dispatcher.Invoke(() => (new OKDialog(this) { HeaderTextMessage = headerText, BodyTextMessage = bodyText, OkButtonText = btnText }).ShowDialog()).Value == true)
                {
                    if (closeForm)
                    {
                        this.Close();
                    }
                    else
                    {
                        return true;
                    }
                }
            }
            catch
            {
                // The fallback keeps the same contract as the custom dialog: OK either closes the
                // window or yields true.
                if (System.Windows.MessageBoxResult.OK == System.Windows.MessageBox.Show(bodyText, headerText, MessageBoxButton.OK, MessageBoxImage.Hand))
                {
                    if (closeForm)
                    {
                        this.Close();
                    }
                    else
                    {
                        return true;
                    }
                }
            }

            // Reached when the dialog is dismissed without confirming, or when closeForm led to
            // Close().
            return false;
        }
        /// <summary>
        /// Returns true only for a Yes answer. The custom dialog runs on the UI thread, and any
        /// exception falls back to a standard Yes/No message box that keeps the same header and
        /// body.
        /// </summary>
        public bool ShowYesNoDialog(string headerText, string bodyText, string yesBtnText = "Yes", string noBtnText = "No")
        {
            try
            {
                return Application.Current.Dispatcher.Invoke(() => (new YesNoDialog(this) { HeaderTextMessage = headerText, BodyTextMessage = bodyText, YesButtonText = yesBtnText, NoButtonText = noBtnText }).ShowDialog()).Value;
            }
            catch
            {
                return System.Windows.MessageBoxResult.Yes == System.Windows.MessageBox.Show(bodyText, headerText, MessageBoxButton.YesNo, MessageBoxImage.Question);
            }
        }
        /// <summary>
        /// Scales a byte count down by 1024 per step, stopping once the value rounded to
        /// decimalPlaces is below 1000, and labels it with the SizeSuffixes entry for the step
        /// count. For example, 1,536,000 divides to 1500 and then to about 1.46, so it prints as
        /// "1.5" with SizeSuffixes[2]. Because the threshold is 1000 while the divisor is 1024,
        /// 1000 through 1023 already move up a unit, and 1000 prints as "1.0".
        /// </summary>
        public string GetDriveSizeType(long value, int decimalPlaces = 1, bool roundAtEnd = false)
        {
            // A negative value is formatted from its magnitude and prefixed with a minus sign. The
            // recursive call passes no other arguments, so it uses the default decimal places and
            // rounding.
            if (value < 0) { return "-" + GetDriveSizeType(-value); }

            int i = 0;
            decimal dValue = (decimal)value;
            // The test rounds before comparing, so a value that would display as 1000 at the
            // chosen precision is scaled down again instead.
            while (Math.Round(dValue, decimalPlaces) >= 1000)
            {
                dValue /= 1024;
                i++;
            }

            // The format string is built at run time. For example, decimalPlaces 2 gives "{0:n2}
            // {1}", a number with group separators and two decimals. When roundAtEnd is set, the
            // value is first rounded to a whole number and then still printed with decimalPlaces
            // decimals.
            return string.Format("{0:n" + decimalPlaces + "} {1}", roundAtEnd ? Math.Round(dValue, 0) : dValue, SizeSuffixes[i]);
        }

        /// <summary>
        /// Divides by one thousand per step while the rounded value is at least 1000. Each step
        /// moves one SI prefix, so the deca and hecto entries of HertzSuffixes are skipped.
        /// </summary>
        public string GetHertzRating(long value, int decimalPlaces = 1)
        {
            // A negative value is formatted from its magnitude with the default precision and
            // given a leading minus sign.
            if (value < 0) { return "-" + GetHertzRating(-value); }

            int i = 0;
            decimal dValue = (decimal)value;
            while (Math.Round(dValue, decimalPlaces) >= 1000)
            {
                dValue /= 1000;
                i++;
            }

            // Step 0 uses the first entry, and each later step i uses index i + 2. For example,
            // 2,400,000,000 divides three times to 2.4 and reads HertzSuffixes[5].
            return string.Format("{0:n" + decimalPlaces + "} {1}", dValue, HertzSuffixes[i > 0 ? i + 2 : 0]);
        }
        /// <summary>
        /// Returns true only when the path's root names a fixed drive on this machine. Removable,
        /// network or unknown roots give false, and so does any exception thrown while resolving
        /// the root or listing drives, such as a malformed path.
        /// </summary>
        private bool IsValidLocalPath(string path)
        {
            bool result = false;
            try
            {
                //Get the root of the path
                string pathRoot = Directory.GetDirectoryRoot(path);

                //Get the drives of the system
                DriveInfo[] drives = DriveInfo.GetDrives();

                //Ensure the drive name is returned
                if (!string.IsNullOrEmpty(pathRoot))
                {
                    //Go through all the drives on the system
                    foreach (DriveInfo driveX in drives)
                    {
                        //Check if the drive is a match

                        if (driveX.Name.Equals(pathRoot, StringComparison.OrdinalIgnoreCase))
                        {
                            //Check the drive type
                            if (driveX.DriveType == DriveType.Fixed)
                            {
                                //The drive is a fixed path. 
                                result = true;
                            }
                            else
                            {
                                //The drive is not a fixed path
                                result = false;
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                //An exception was encountered
                result = false;
            }

            // The loop does not stop at the first match. If several drive names matched the root,
            // the last one decides the result.
            return result;
        }

        /// <summary>
        /// Slides loadingPanel in or out by animating loadingPanelTransform along X for "left" and
        /// "right", and along Y otherwise. The returned task completes once the animation has
        /// started, not when it ends. Showing raises the panel to the front first. The completion
        /// handler then leaves it in front, or sends it behind other content after hiding.
        /// </summary>
        public async Task<bool> LoadingMainWindow(bool show = true, string loadingText = "", bool animate = true, string direction = "left", double animDuration = 0.4, int delay = 0, bool showSpinner = true, double opacity = 1)
        {
            // Opacity and spinner visibility apply at once, before the delay, so they are already
            // in place when the slide starts.
            loadingPanel.Opacity = opacity;
            loadingSpinner.Visibility = showSpinner ? Visibility.Visible : Visibility.Collapsed;
            DoubleAnimation anmLoadingDown = new DoubleAnimation();
            // With animate false the duration is zero, so the panel jumps to its end position and
            // Completed still fires to set the Z order.
            anmLoadingDown.Duration = TimeSpan.FromSeconds((!animate) ? 0 : animDuration);
            // The handler captures show. A hidden panel therefore reaches Z index -1000 only after
            // it has slid fully off screen, and it stays visible during the slide.
            anmLoadingDown.Completed += (sender, eArgs) => { Panel.SetZIndex(loadingPanel, show ? 1000 : -1000); return; };

            // An empty loadingText keeps whatever message the panel already shows.
            if (!string.IsNullOrEmpty(loadingText))
            { this.loadingText.Text = loadingText; }
            // The delay comes after the text update, so the new message can be seen before the
            // panel starts moving.
            await Task.Delay(delay);

            switch (direction)
            {
                case "left":
                    // For "left", showing slides from one window width to the right into place,
                    // and hiding moves it back out the same way. The other cases mirror this with
                    // negative offsets or with the window height.
                    anmLoadingDown.From = show ? this.ActualWidth : 0;
                    anmLoadingDown.To = show ? 0 : this.ActualWidth;
                    break;
                case "right":
                    anmLoadingDown.From = show ? -this.ActualWidth : 0;
                    anmLoadingDown.To = show ? 0 : -this.ActualWidth;
                    break;
                case "top":
                    anmLoadingDown.From = show ? this.ActualHeight : 0;
                    anmLoadingDown.To = show ? 0 : this.ActualHeight;
                    break;
                case "bottom":
                    anmLoadingDown.From = show ? -this.ActualHeight : 0;
                    anmLoadingDown.To = show ? 0 : -this.ActualHeight;
                    break;
                default:
                    anmLoadingDown.From = show ? this.ActualWidth : 0;
                    anmLoadingDown.To = show ? 0 : this.ActualWidth;
                    break;
            }

            // The panel is brought forward before the slide so that it covers the content while
            // entering. Hiding leaves the Z index alone until the animation completes.
            if (show) { Panel.SetZIndex(loadingPanel, 1000); }

            // BeginAnimation replaces any running animation on the same property, so a hide issued
            // during a show takes over from the current value.
            loadingPanelTransform.BeginAnimation((direction == "left" || direction == "right") ? TranslateTransform.XProperty : TranslateTransform.YProperty, anmLoadingDown);

            return true;
        }

        /// <summary>
        /// Marshals the text change onto this window's dispatcher so background work can update the
        /// main loading message.
        /// </summary>
        public void SetLoadingText(string text)
        {
            this.Dispatcher.Invoke(() => loadingText.Text = text);
        }

        /// <summary>
        /// Does the same sliding and Z-order handling as LoadingMainWindow, but for the system
        /// information panel's own spinner, text and transform, and without an opacity setting. The
        /// duration here comes straight from animDuration.
        /// </summary>
        public async Task<bool> LoadingSystemInfo(bool show = true, string loadingText = "", bool animate = true, string direction = "left", double animDuration = 0.4, int delay = 0, bool showSpinner = true)
        {
            loadingSpinner_sysInfo.Visibility = showSpinner ? Visibility.Visible : Visibility.Collapsed;
            DoubleAnimation anmLoadingDown = new DoubleAnimation();
            anmLoadingDown.Duration = TimeSpan.FromSeconds(animDuration);
            anmLoadingDown.Completed += (sender, eArgs) => { Panel.SetZIndex(loadingPanel_sysInfo, show ? 1000 : -1000); return; };

            if (!string.IsNullOrEmpty(loadingText))
            { this.loadingText_sysInfo.Text = loadingText; }
            await Task.Delay(delay);

            switch (direction)
            {
                case "left":
                    anmLoadingDown.From = show ? this.ActualWidth : 0;
                    anmLoadingDown.To = show ? 0 : this.ActualWidth;
                    break;
                case "right":
                    anmLoadingDown.From = show ? -this.ActualWidth : 0;
                    anmLoadingDown.To = show ? 0 : -this.ActualWidth;
                    break;
                case "top":
                    anmLoadingDown.From = show ? this.ActualHeight : 0;
                    anmLoadingDown.To = show ? 0 : this.ActualHeight;
                    break;
                case "bottom":
                    anmLoadingDown.From = show ? -this.ActualHeight : 0;
                    anmLoadingDown.To = show ? 0 : -this.ActualHeight;
                    break;
                default:
                    anmLoadingDown.From = show ? this.ActualWidth : 0;
                    anmLoadingDown.To = show ? 0 : this.ActualWidth;
                    break;
            }

            if (show) { Panel.SetZIndex(loadingPanel_sysInfo, 1000); }

            loadingPanelTransform_sysInfo.BeginAnimation((direction == "left" || direction == "right") ? TranslateTransform.XProperty : TranslateTransform.YProperty, anmLoadingDown);

            return true;
        }
        /// <summary>
        /// Checks the image store settings from the form, rebuilds the share if needed, tests
        /// access and saves the result. Returns true only when every step passes and
        /// MsSaveImageStoreSettings reports success. Each failure is an exception whose message is
        /// a short key or readable text. The catch turns it into a dialog and usually moves focus
        /// to the relevant field. A progress dialog owned by this window shows each stage, and the
        /// short delays keep each stage's text readable.
        /// </summary>
        private async Task<bool> RecreateImageStoreSettings()
        {
            string localPath = "";
            string user = "";
            bool imgStoreIsUncPath = false;
            string imgStoreLocalPath = "";
            string shareRoot = "";
            bool testOK = false;
            // Milliseconds each progress message stays up before the next stage runs.
            int textDisplayDelay = 275;
            this.Cursor = Cursors.Wait;
            ProgressDialog pd = new ProgressDialog() { HeaderText = "Recreating Image Store...", BodyText = "Starting recreation...", ProgressBarValue = 0 };
            pd.Cursor = Cursors.Wait;
            // Setting Owner keeps the progress dialog above this window and ties its lifetime to
            // it.
            pd.Owner = this;

            try
            {
                pd.Show();
                pd.BodyText = "Starting Test...";
                pd.ProgressBarValue = 10;
                await Task.Delay(textDisplayDelay);

                //---------------------------------------------------------
                //Verify the ImageStore Path
                //---------------------------------------------------------
                string shareName = "ImageStore";

                //Get the path
                try
                {
                    // An empty path box stops the check before any file system call.
                    if (string.IsNullOrEmpty(imageStoreSharePath.Text))
                    {
                        throw new ApplicationException("PathEmpty");
                    }

                    // Trimmed so that stray spaces around a pasted path don't affect the UNC test
                    // or the drive lookup.
                    localPath = imageStoreSharePath.Text.Trim();

                    //Check if the path is UNC
                    imgStoreIsUncPath = Brimelio.Manager.Toolkit.NetPath.IsUnc(localPath);

                    // UNC paths skip the local drive check, and they also skip the sharing steps
                    // further down.
                    if (!imgStoreIsUncPath)
                    {
                        //Check the local path
                        if (!IsValidLocalPath(localPath))
                        {
                            // The path must sit on a fixed local drive, as IsValidLocalPath
                            // decides.
                            throw new ApplicationException("InvalidPath");
                        }

                        //Change the path if it is a root drive and avoid the 'System Volume Information' error
                        if (Directory.GetDirectoryRoot(localPath).Equals(localPath, StringComparison.OrdinalIgnoreCase))
                        {
                            // A bare drive root is not shared directly. For example, "D:\" becomes
                            // "D:\ImageStore". Writing it back to the text box matters because
                            // later steps and the saved settings read imageStoreSharePath.Text.
                            localPath = Path.Combine(localPath, "ImageStore");
                            imageStoreSharePath.Text = localPath;
                        }
                    }
                }
                catch
                {
                    // Any failure while checking the path, including errors from the root lookup,
                    // is reported under the single InvalidPath key.
                    throw new ApplicationException("InvalidPath");
                }

                //Testing passed
                imgStoreLocalPath = localPath;

                //-----------------------------------------------------
                //Verify the Username
                //-----------------------------------------------------
                user = imageStoreUsername.Text.Trim(new char[] { ' ', '\t', '/', '\\' }).Replace('/', '\\');

                pd.BodyText = "Validating Username...";
                pd.ProgressBarValue = 20;
                await Task.Delay(textDisplayDelay);

                if (string.IsNullOrEmpty(user))
                {
                    throw new ApplicationException("UserNameEmpty");
                }

                // The stored name is trimmed of whitespace only, with forward slashes turned into
                // backslashes. For example, "corp/alice" becomes "corp\alice".
                telveVia.ImageStoreUsername = imageStoreUsername.Text.Trim().Replace('/', '\\');
                if (!telveVia.ImageStoreUsername.Contains("\\"))
                {
                    // A name with no domain part gets the current user's domain prepared. For
                    // example, "alice" becomes "<UserDomainName>\alice". The box shows the change
                    // too.
                    imageStoreUsername.Text = telveVia.ImageStoreUsername = Environment.UserDomainName + "\\" + telveVia.ImageStoreUsername;
                }
                if (telveVia.ImageStoreUsername.StartsWith(".\\") || telveVia.ImageStoreUsername.StartsWith("\\"))
                {
                    // A ".\" or leading "\" prefix is cut at the first backslash. For example,
                    // ".\alice" becomes "alice", which leaves a bare local account name. This runs
                    // after the domain step, so a name that was just given a domain is not
                    // affected.
                    imageStoreUsername.Text = telveVia.ImageStoreUsername = telveVia.ImageStoreUsername.Substring(telveVia.ImageStoreUsername.IndexOf("\\") + 1);
                }

                pd.BodyText = "Validating Password...";
                pd.ProgressBarValue = 30;
                await Task.Delay(textDisplayDelay);

                //No passwords should be empty
                if (String.IsNullOrEmpty(imageStorePassword.Password))
                {
                    throw new ApplicationException("PasswordEmpty");
                }
                // The confirmation must be non-empty and compare equal to the password. CompareTo
                // uses the current culture, and any non-zero result counts as a mismatch.
                if (String.IsNullOrEmpty(imageStorePasswordConfirm.Password) || imageStorePasswordConfirm.Password.CompareTo(imageStorePassword.Password) != 0)
                {
                    throw new ApplicationException("PasswordMismatch");
                }

                pd.BodyText = "Validating Path...";
                pd.ProgressBarValue = 40;
                await Task.Delay(textDisplayDelay);

                // The sharing stages below, covering simple file sharing, folder creation, share
                // replacement, permissions and share creation, run only for local paths.
                if (!imgStoreIsUncPath)
                {
                    //Check for simple file sharing
                    bool yn = false;
                    // If simple file sharing is on, the user can turn it off and carry on.
                    // Declining aborts with the SimpleFileShareEnabled key.
                    if (Brimelio.Manager.Settings.ShareSettings.IsSimpleSharingEnabled())
                    {
                        yn = ShowYesNoDialog("Simple File Sharing Enabled", "Simple File Sharing is currently enabled on this computer. telveNia thin client image management\r\nwill not work correctly with this option enabled.\r\n\r\nDo you wish to disable Simple File Sharing now?", "Simple File Sharing Enabled", "No");
                        if (yn == true)
                        {
                            Brimelio.Manager.Settings.ShareSettings.DisableSimpleSharing();
                        }
                        else
                        {
                            throw new ApplicationException("SimpleFileShareEnabled");
                        }
                    }

                    //Check if directory exists
                    if (!Directory.Exists(imgStoreLocalPath))
                    {
                        // A missing folder is created only with the user's consent. Declining puts
                        // focus back on the path box and aborts.
                        yn = ShowYesNoDialog("telveNia Manager Share - Path Does Not Exist", "The folder \"" + imgStoreLocalPath + "\" does not exist. Do you wish to create it?", "Yes", "No");
                        if (yn == true)
                        {
                            try
                            {
                                Directory.CreateDirectory(imgStoreLocalPath);
                            }
                            catch (Exception ex)
                            {
                                // The creation error's own message is appended, so the default
                                // branch of the catch shows why the folder could not be made.
                                throw new ApplicationException("Failed to create directory, \"" + imgStoreLocalPath + "\". (" + ex.Message + ")");
                            }
                        }
                        else
                        {
                            imageStoreSharePath.SelectAll();
                            imageStoreSharePath.Focus();
                            throw new ApplicationException("Failed to create directory, \"" + imgStoreLocalPath + "\".");
                        }
                    }


                    //---------------------------------------------------------
                    // Check Share Name (Delete if it exists)
                    // We also check to see if what it is pointing to is the same
                    // as what the user wants. If there is a problem, then the share
                    // won't be set.
                    //---------------------------------------------------------
                    pd.BodyText = "Checking Share Name...";
                    pd.ProgressBarValue = 50;
                    await Task.Delay(textDisplayDelay);

                    bool nsExists = false;
                    string nsPath = "";
                    // The share lookup runs on the thread pool so the UI stays responsive. nsPath
                    // receives the folder currently behind the share name.
                    await Task.Run(() => { nsExists = Brimelio.Manager.Toolkit.NetShare.Exists(shareName, out nsPath); });

                    //Display confirmation when different path is Found
                    if (nsExists && !string.Equals(telveVia.ImageStoreSharePath, imageStoreSharePath.Text, StringComparison.CurrentCultureIgnoreCase))
                    {
                        if (imgStoreLocalPath.Equals(nsPath, StringComparison.OrdinalIgnoreCase))
                        {
                            yn = ShowYesNoDialog("Sharing", "The path '" + nsPath + "' is already being shared as " + shareName + ".\r\nDo you want use '" + imgStoreLocalPath + "' as " + shareName + " instead?", "Yes", "No");
                        }
                        else
                        {
                            yn = ShowYesNoDialog("Sharing", "The path '" + nsPath + "' is already being shared as " + shareName + ".\r\nDo you want use '" + imgStoreLocalPath + "' as " + shareName + " instead?", "Yes", "No");
                        }
                        // Declining leaves the existing share untouched and aborts before the
                        // deletion below.
                        if (!yn)
                        {
                            throw new ApplicationException("Failed to set the image store path.");
                        }
                    }

                    //Delete the share name to recreate
                    Brimelio.Manager.Toolkit.NetShare.Delete(shareName);

                    //---------------------------------------------------------
                    // Set group permissions for user for the directory on the specified path
                    //---------------------------------------------------------
                    pd.BodyText = "Setting Group Permissions...";
                    pd.ProgressBarValue = 70;
                    await Task.Delay(textDisplayDelay);

                    bool fsHasFullControl = false;
                    string fsUser = imageStoreUsername.Text;
                    // The permission check runs on the thread pool against the text currently in
                    // the username box, which may already carry the domain prefix added above. A
                    // false result aborts with a message naming the user and the folder.
                    await Task.Run(() => { fsHasFullControl = Brimelio.Manager.Toolkit.FileSystem.HasFullControl(imgStoreLocalPath, fsUser, true); });
                    if (fsHasFullControl == false)
                    {
                        throw new ApplicationException("Failed to set the necessary privileges the specified user '" + telveVia.ImageStoreUsername + "' for the directory \"" + imgStoreLocalPath + "\".");
                    }

                    //---------------------------------------------------------
                    // Set Share Permissions
                    //---------------------------------------------------------
                    loadingText.Text = "Setting Store Path...";
                    // Any non-zero return from NetShare.Add is treated as failure.
                    if (Brimelio.Manager.Toolkit.NetShare.Add(imgStoreLocalPath, "ImageStore", "telveNia Manager Network Share") != 0)
                    {
                        throw new ApplicationException("Failed to set the image store path.");
                    }
                }

                //---------------------------------------------------------
                // Finally - Test the image store path
                //---------------------------------------------------------
                pd.BodyText = "Testing Root Access...";
                pd.ProgressBarValue = 80;
                await Task.Delay(textDisplayDelay);

                // This is the root whose reachability is tested. For a UNC path it is the server
                // and share part, so "\\srv\data\img" gives "\\srv\data". For a local path it is
                // this host's "ImageStore" share, which was just created.
                shareRoot = Brimelio.Manager.Toolkit.NetPath.IsUnc(imgStoreLocalPath) ? Path.GetPathRoot(imgStoreLocalPath) : @"\\" + Dns.GetHostName() + @"\ImageStore";
                // Reachability is tested with the entered credentials. If it fails, the
                // "Unreachable" key is used. Win32 errors raised on the way are handled by their
                // native code in the catch.
                if (!Brimelio.Manager.Toolkit.NetPath.IsReachable(shareRoot, imageStoreUsername.Text, imageStorePassword.Password, false))
                {
                    throw new ApplicationException("Unreachable");
                }

                pd.BodyText = "Checking User Access...";
                pd.ProgressBarValue = 90;
                await Task.Delay(textDisplayDelay);

                // Under the entered credentials the folder must exist, and if it is missing the
                // user may create it. The using block ends the impersonation even when a dialog
                // throws. If NetImpersonate returns false, this check is skipped without an error.
                using (Brimelio.Manager.Toolkit.WinImpersonation winImpersonation = new Brimelio.Manager.Toolkit.WinImpersonation(imageStoreUsername.Text, imageStorePassword.Password))
                {
                    if (winImpersonation.NetImpersonate())
                    {
                        if (!Directory.Exists(imgStoreLocalPath))
                        {
                            if (ShowYesNoDialog("telveNia Manager Share - Path Does Not Exist", "The folder \"" + imgStoreLocalPath + "\" does not exist. Do you wish to create it?", "Yes", "No"))
                            {
                                Directory.CreateDirectory(imgStoreLocalPath);
                            }
                            else
                            {
                                throw new ApplicationException("InvalidPath");
                            }
                        }
                    }
                }

                pd.BodyText = "Saving Test...";
                pd.ProgressBarValue = 100;
                await Task.Delay(textDisplayDelay);

                // Settings are copied to telveVia only after every check has passed. A failed run
                // therefore leaves the previously saved values in place.
                telveVia.ImageStoreSharePath = imageStoreSharePath.Text;
                telveVia.ImageStoreUsername = imageStoreUsername.Text;
                telveVia.ImageStorePassword = imageStorePassword.Password;
                imageStoreTestResultPanel.Visibility = Visibility.Visible;
                // The tested flag is set before saving, so it stays true even if
                // MsSaveImageStoreSettings then returns false. SystemInfo_Populate reads this
                // flag.
                telveVia.ImageStoreHasTested = true;

                //If everything goes well, save the settings in MS
                testOK = telveVia.MsSaveImageStoreSettings();
            }
            catch (Exception ex)
            {
                // Win32 errors carry a native code, and the codes listed get the advice to check
                // the credentials. Any other code gets the advice to check the path. Either way
                // focus returns to the path box.
                if (ex is Win32Exception)
                {
                    Win32Exception win32NetEx = ex as Win32Exception;

                    // 0x00000005 Access denied
                    // 0x00000056 The specified network password is not correct
                    // 0x000004C3 Multiple connections to a server by the same user with more than one user name are not allowed
                    // 0x000004D8 The account is not authorized to log in from this station
                    // 0x0000052E The user name or password is incorrect
                    switch (win32NetEx.NativeErrorCode)
                    {
                        case 0x00000005:   //0x00000005
                        case 0x00000056:   //0x00000056
                        case 0x000004C3:   //0x000004C3
                        case 0x000004D8:   //0x000004D8
                        case 0x0000052E:   //0x0000052E
                            ShowErrorDialog("telveNia Manager Share Error", string.Format("Unable to connect to \"{0}\".\r\n(0x{1:X8} - {2})\r\n\r\n", shareRoot, win32NetEx.NativeErrorCode, win32NetEx.Message) + "Please verify the specified username and password are correct.", "", false);
                            break;
                        default:
                            ShowErrorDialog("telveNia Manager Share Error", string.Format("Unable to connect to \"{0}\".\r\n(0x{1:X8} - {2})\r\n\r\n", shareRoot, win32NetEx.NativeErrorCode, win32NetEx.Message) + "Please verify the specified path is valid.", "", false);
                            break;
                    }

                    imageStoreSharePath.SelectAll();
                    imageStoreSharePath.Focus();
                }
                else
                {
                    // Other exceptions are sorted by their message. Known keys map to fixed
                    // dialogs and focus the field involved. Free-text messages, such as the folder
                    // and share failures, fall to the default case and are shown as they are.
                    switch (ex.Message)
                    {
                        case "OK":
                        case "Exists":
                            ShowErrorDialog("Share Path", "Connected to the share path successfully.", "", false);
                            break;
                        case "PathEmpty":
                            ShowErrorDialog("telveNia Manager Share - Invalid Path", "The specified path is empty. Please specify a valid path before proceeding.", "", false);
                            this.imageStoreSharePath.SelectAll();
                            this.imageStoreSharePath.Focus();
                            break;
                        case "InvalidPath":
                            ShowErrorDialog("telveNia Manager Share - Invalid Path", "\"" + localPath + "\" is not a valid path. Please specify a valid path before proceeding.", "", false);
                            this.imageStoreSharePath.SelectAll();
                            this.imageStoreSharePath.Focus();
                            break;
                        case "UserNameEmpty":
                            ShowErrorDialog("Invalid Username", "Please specify a user name for accessing the network share.", "", false);
                            // An empty username is replaced with the current Windows domain and
                            // user as a suggestion, then selected for editing.
                            this.imageStoreUsername.Text = System.Environment.UserDomainName + "\\" + System.Environment.UserName;
                            this.imageStoreUsername.SelectAll();
                            this.imageStoreUsername.Focus();
                            break;
                        case "PasswordEmpty":
                            ShowErrorDialog("No Password Specified", "Please enter the password into the appropriate fields.", "", false);
                            this.imageStorePassword.SelectAll();
                            this.imageStorePassword.Focus();
                            break;
                        case "PasswordMismatch":
                            ShowErrorDialog("Passwords Do Not Match", "Please enter the same password into the appropriate fields.", "", false);
                            this.imageStorePasswordConfirm.SelectAll();
                            this.imageStorePasswordConfirm.Focus();
                            break;
                        case "SimpleFileShareEnabled":
                            ShowErrorDialog("Simple File Share Enabled", "The network share setup can not continue because Simple File Sharing is enabled.\r\nSome thin client management operations will not funtion correctly until the network\r\nshare has been properly configured.", "", false);
                            break;
                        case "Unreachable":
                            ShowErrorDialog("telveNia Manager Share - Connection Error", "Unable to connect to \"" + imgStoreLocalPath + "\".\r\n\r\nPlease verify this computer has network connectivity and the specified values are correct.", "", false);
                            break;
                        case "Cancel":
                            // "Cancel" shows no dialog and only clears the tested flag.
                            telveVia.ImageStoreHasTested = false;
                            break;
                        default:
                            ShowErrorDialog("Share Path Error", "There was an error while testing the Share Path \"" + localPath + "\".\r\n\r\nError: " + ex.Message, "", false);
                            break;
                    }
                }

                // Every failure path ends with testOK false.
                testOK = false;
            }
            finally
            {
                // Cursors are restored in finally so that a throw from one of the error dialogs
                // still leaves normal cursors.
                this.Cursor = Cursors.Arrow;
                pd.Cursor = Cursors.Arrow;
            }

            // Close the ProgressDialog
            pd.HeaderText = "";
            pd.BodyText = "";
            // The progress dialog is closed only after the catch has shown its messages, so it
            // stays open behind them. Activate then brings the main window back to the front.
            pd.Close();
            Activate();

            // The button offers "Recreate" after a successful save and "Create" otherwise.
            imageStoreRecreateBtn.Content = testOK ? "Recreate" : "Create";

            if (testOK)
                loadingText.Text = "Connected";
            else
                loadingText.Text = "Connection Error";

            await Task.Run(() => { Task.Delay(700); });

            // Callers learn only success or failure, since the dialogs above have already
            // explained any failure to the user.
            return testOK;
        }
        /// <summary>
        /// Adds a section heading to sysInfoItems, then appends a 14-point label and a one-pixel
        /// divider to sysInfo_panel. Worker threads may call it, because the controls are built
        /// inside Dispatcher.Invoke.
        /// </summary>
        public void SystemInfo_AddCategory(string catText = "", bool extraTopMargin = true)
        {
            // The category is recorded on the calling thread before the UI work, so items added
            // afterwards follow this heading in sysInfoItems.
            sysInfoItems.Category = catText;
            Application.Current.Dispatcher.Invoke(new System.Action(() =>
            {
                Run run = new Run();
                run.Text = catText;

                TextBlock ctlCategory = new TextBlock();
                // Docking to the top stacks each new element under the previous one, so the order
                // on screen is the order of the calls.
                DockPanel.SetDock(ctlCategory, Dock.Top);
                {
                    ctlCategory.FontSize = 14;
                    ctlCategory.Style = this.Resources["TextBlockLabel"] as Style;
                    ctlCategory.Inlines.Add(run);

                    // The first heading can pass false to skip the 10-pixel gap above it.
                    if (extraTopMargin)
                        ctlCategory.Margin = new Thickness(0, 10, 0, 0);
                }

                Grid ctlCatDivider = new Grid();
                DockPanel.SetDock(ctlCatDivider, Dock.Top);
                {
                    ctlCatDivider.Background = (System.Windows.Media.Brush)this.Resources["EnabledOrangeBrush"];
                    ctlCatDivider.Height = 1;
                    // The divider's bottom margin separates the line from the first item of the
                    // section.
                    ctlCatDivider.Margin = new Thickness(0, 0, 0, 10);
                }

                sysInfo_panel.Children.Add(ctlCategory);
                sysInfo_panel.Children.Add(ctlCatDivider);
            }
            ));
        }
        /// <summary>
        /// Records the pair in sysInfoItems and shows it as a label followed by its value on one
        /// horizontal row. The row is built through the window's dispatcher, so worker threads may
        /// call it.
        /// </summary>
        public void SystemInfo_AddItem(string labelText = "", string valueText = "")
        {
            sysInfoItems.Add(labelText, valueText);
            this.Dispatcher.Invoke(new System.Action(() =>
            {
                Run runLabel = new Run();
                Run runValue = new Run();
                runLabel.Text = labelText;
                runValue.Text = valueText;

                StackPanel stpItem = new StackPanel();
                DockPanel.SetDock(stpItem, Dock.Top);
                {
                    stpItem.Orientation = System.Windows.Controls.Orientation.Horizontal;
                    stpItem.VerticalAlignment = VerticalAlignment.Top;

                    TextBlock labelCtl = new TextBlock();
                    TextBlock valueCtl = new TextBlock();
                    // Both text blocks get a 10-pixel left margin, which indents the label under
                    // its heading and sets the value apart from the label.
                    labelCtl.Margin = new Thickness(10, 0, 0, 0);
                    valueCtl.Margin = new Thickness(10, 0, 0, 0);
                    labelCtl.VerticalAlignment = VerticalAlignment.Center;
                    valueCtl.VerticalAlignment = VerticalAlignment.Center;
                    labelCtl.Style = this.Resources["TextBlockLabel"] as Style;
                    valueCtl.Foreground = (System.Windows.Media.Brush)this.Resources["EnabledTextBrush"];

                    labelCtl.Inlines.Add(runLabel);
                    valueCtl.Inlines.Add(runValue);

                    stpItem.Children.Add(labelCtl);
                    stpItem.Children.Add(valueCtl);
                }

                sysInfo_panel.Children.Add(stpItem);
            }
            ));
        }
        /// <summary>
        /// Appends a 13-point indented heading to the panel. Unlike the other two helpers, it adds
        /// nothing to sysInfoItems.
        /// </summary>
        public void SystemInfo_AddSubCategory(string catText = "", bool extraTopMargin = true)
        {
            Application.Current.Dispatcher.Invoke(new System.Action(() =>
            {
                Run run = new Run();
                run.Text = catText;

                TextBlock ctlCategory = new TextBlock();
                DockPanel.SetDock(ctlCategory, Dock.Top);
                {
                    ctlCategory.FontSize = 13;
                    ctlCategory.Style = this.Resources["TextBlockLabel"] as Style;
                    ctlCategory.Inlines.Add(run);
                    ctlCategory.Foreground = (System.Windows.Media.Brush)this.Resources["EnabledTextBrush"];
                    ctlCategory.Padding = new Thickness(5, 0, 0, 0);

                    if (extraTopMargin)
                        ctlCategory.Margin = new Thickness(0, 5, 0, 0);
                }

                sysInfo_panel.Children.Add(ctlCategory);
            }
            ));
        }
        /// <summary>
        /// Clears the system information panel and sysInfoItems, locks the buttons and shows the
        /// loading panel. It then gathers every section on the thread pool. Each section has its
        /// own try/catch, so a failing source leaves out only the rest of that section. Any
        /// exception that escapes ends in one error dialog. The method always returns true, and in
        /// every case the loading panel is hidden and the buttons are enabled again.
        /// </summary>
        public async Task<bool> SystemInfo_Populate()
        {
            bool hasError = false;
            try
            {
                // Panel and data are reset together, so the on-screen list and sysInfoItems
                // describe the same run.
                sysInfo_panel.Children.Clear();
                sysInfoItems = new SysInfoItems();
                SystemInfo_ToggleButtons(false);
                // Shows the panel after a 50 ms delay with a 0.25 s slide. Awaiting it means the
                // panel has started moving before gathering begins.
                await LoadingSystemInfo(true, "Gathering system info...", true, "left", 0.25, 50, true);

                // Only the data calls run on the pool thread. The helpers it calls marshal their
                // control building to the UI thread.
                await Task.Run(() =>
                {
                    string strInfo = "";

                    //---------------------------------------------------------------------------------------------------
                    //Operating System
                    //---------------------------------------------------------------------------------------------------
                    SystemInfo_AddCategory("Operating System");

                    // The name and version have no try of their own, so a failure here, or in the
                    // host name lookup below, aborts the whole gathering and reaches the outer
                    // catch.
                    strInfo = MgrLib.OperatingSystem.Get_Name();
                    strInfo += " " + MgrLib.OperatingSystem.Get_Ver();
                    SystemInfo_AddItem("Version: ", strInfo);

                    //---------------------------------------------------------------------------------------------------
                    //Single Items
                    //---------------------------------------------------------------------------------------------------
                    //Get Hostname
                    strInfo = Dns.GetHostName();
                    SystemInfo_AddItem("Host Name: ", strInfo);

                    //Get the Domain
                    try
                    {
                        strInfo = MgrLib.NetworkInfo.Get_AdDomain();
                        SystemInfo_AddItem("Domain: ", strInfo.ToUpper());
                    }
                    catch { }

                    //Get Computer Serial Number
                    try
                    {
                        SystemInfo_AddItem("Serial Number: ", Hardware.Get_Serial());
                    }
                    catch { }

                    //Get BIOS/Firmware Info
                    try
                    {
                        SystemInfo_AddItem("BIOS Vendor: ", Hardware.Get_BiosVendor());
                        SystemInfo_AddItem("BIOS Version: ", Hardware.Get_BiosVersion());
                        SystemInfo_AddItem("BIOS Date: ", Hardware.Get_BiosDate());
                    }
                    catch { }

                    //Get the Member of, Computer Name and Owners Organization
                    try
                    {
                        MgrLib.RegEdit regEdit1 = new MgrLib.RegEdit();

                        // The "Member Of" row is always added with an empty value. The other two
                        // rows appear only when the matching file under the settings folder
                        // exists.
                        SystemInfo_AddItem("Member Of: ", "");
                        if (File.Exists(telveVia.MainAppPath + "/settings/ou"))
                            SystemInfo_AddItem("Computer Name: ", new System.IO.StreamReader(regEdit1.GetBaseRegKey() + "\\settings\\ou").ReadToEnd().Trim());
                        if (File.Exists(telveVia.MainAppPath + "/settings/organization"))
                            SystemInfo_AddItem("Organization: ", new System.IO.StreamReader(regEdit1.GetBaseRegKey() + "\\settings\\organization").ReadToEnd().Trim());
                    }
                    catch { }

                    //---------------------------------------------------------------------------------------------------
                    //Processor
                    //---------------------------------------------------------------------------------------------------
                    try
                    {
                        SystemInfo_AddCategory("Processor");

                        // An empty reading shows as "Unavailable". Otherwise the "MHz" text is
                        // removed from the value.
                        string procFrequency = (Processor.Get_Frequency() == "" ? "Unavailable" : Regex.Replace(Processor.Get_Frequency(), "MHz", ""));

                        SystemInfo_AddItem("Processor Brand: ", Processor.Get_Brand());
                        SystemInfo_AddItem("Processor Model: ", Processor.Get_Model());
                        SystemInfo_AddItem("Frequency: ", procFrequency);
                        // Only the exact string "true" counts as enabled. Any other value,
                        // including an empty one, shows "Disabled".
                        SystemInfo_AddItem("Hyperthreading: ", Processor.Get_Hyperthreading() == "true" ? "Enabled" : "Disabled");
                        SystemInfo_AddItem("Threads: ", Processor.Get_Threads());
                        SystemInfo_AddItem("Cache Size: ", (Hardware.Get_CacheSize() == "" ? "Unavailable" : Hardware.Get_CacheSize()));
                    }
                    catch { }

                    //---------------------------------------------------------------------------------------------------
                    //Physical Memory
                    //---------------------------------------------------------------------------------------------------
                    try
                    {
                        SystemInfo_AddCategory("Physical Memory");
                        // If the slot counts below fail, the total still shows, but without the
                        // slot note or the per-slot lines.
                        uint curMemSize = (uint)Convert.ToUInt64(Hardware.Get_MemorySize());

                        int memTotalSlotCount = 0;
                        int memUsedSlotCount = 0;
                        try
                        {
                            memTotalSlotCount = Hardware.GetTotalMemorySlots();
                            memUsedSlotCount = Hardware.GetUsedMemorySlotCount();
                        }
                        catch { }

                        // The slot note appears only when more than three slots are reported. For
                        // example, 4 slots with 2 in use gives " (x4) | 2/4 - Slots Used".
                        string memSlotDescription = (memTotalSlotCount > 3 ? string.Format(" (x{0}) | {1}/{2} - Slots Used", memTotalSlotCount, memUsedSlotCount, memTotalSlotCount) : "");
                        // The total is multiplied by 1024 and formatted with zero decimals by the
                        // thousand-step GetHertzRating, not by GetDriveSizeType.
                        SystemInfo_AddItem("Memory: ", GetHertzRating(curMemSize * 1024, 0) + memSlotDescription);

                        // One line per used slot, indexed from 0, shows that slot's size and its
                        // speed. The speed is multiplied by one million before formatting. For
                        // example, a reading of 1600 becomes 1,600,000,000, which takes three
                        // steps to HertzSuffixes[5].
                        for (int idx = 0; idx < memUsedSlotCount; idx++)
                        {
                            uint curMemIdxSize = (uint)Hardware.Get_MemorySize(idx);
                            uint curMemIdxSpeed = Hardware.Get_MemorySpeed(idx);

                            SystemInfo_AddItem("", string.Format("{0} @ {1}", GetHertzRating(curMemIdxSize * 1024, 0), GetHertzRating(curMemIdxSpeed * 1000000, 0)));
                        }
                    }
                    catch { }

                    //---------------------------------------------------------------------------------------------------
                    //Network
                    //---------------------------------------------------------------------------------------------------
                    try
                    {
                        SystemInfo_AddCategory("Network");

                        NetworkInterface[] adapters = NetworkInterface.GetAllNetworkInterfaces();
                        foreach (NetworkInterface adapter in adapters)
                        {
                            // Only an operational status of Up reads as "Connected". Every other
                            // state shows "Disconnected".
                            string LinkState = adapter.OperationalStatus.ToString() == "Up" ? "Connected" : "Disconnected";
                            bool dhcpEnabled = NetworkInfo.GetAdapterIsDhcpEnabled(adapter.Id);

                            // The loopback adapter is recognised by its description and left out.
                            if (adapter.Description == "Software Loopback Interface 1")
                            {
                                continue;
                            }

                            SystemInfo_AddSubCategory(adapter.Name + " [" + adapter.Description + "]");

                            SystemInfo_AddItem("Connection Status: ", LinkState);

                            UnicastIPAddressInformation ipDetails = NetworkInfo.GetAdapterIpDetails(adapter.Id);
                            if (dhcpEnabled)
                            {
                                SystemInfo_AddItem("IP Address: ", "DHCP");
                            }
                            else
                            {
                                // For a static address, any prefix length of 24 or more is printed
                                // as "/24". Shorter prefixes are converted from the IPv4 mask.
                                // DHCP adapters show only the word "DHCP".
                                SystemInfo_AddItem("IP Address: ", ipDetails.Address.ToString() + "/" + ((ipDetails.PrefixLength >= 24) ? "24" : NetworkInfo.GetSubnetMaskCidr(ipDetails.IPv4Mask).ToString("D")));
                            }

                            try
                            {
                                // The adapter is looked up again by Id and its first gateway is
                                // read. An adapter with no gateway throws, and the Gateway row is
                                // skipped.
                                SystemInfo_AddItem("Gateway: ", NetworkInterface.GetAllNetworkInterfaces().Where(n => n.Id == adapter.Id).FirstOrDefault().GetIPProperties().GatewayAddresses[0].Address.ToString());
                            }
                            catch { }

                            try
                            {
                                SystemInfo_AddItem("MAC Address: ", NetworkInfo.GetAdapterMacAddress(adapter.Id).ToString());
                            }
                            catch { }

                            // DNS servers are numbered from 1 in the order they are returned.
                            int i = 0;
                            foreach (string dnsServerAddress in NetworkInfo.GetAdapterDnsIpAddresses(adapter.Id))
                            {
                                SystemInfo_AddItem("DNS Server " + (i + 1).ToString() + ": ", dnsServerAddress);
                                i++;
                            }
                        }
                    }
                    catch { }

                    //---------------------------------------------------------------------------------------------------
                    //Manager Service
                    //---------------------------------------------------------------------------------------------------
                    SystemInfo_AddCategory("telveNia Manager");

                    // The enabled, running and version rows come first. Storage details are
                    // requested only while the service is running.
                    try
                    {
                        bool msSvcRunning = Brimelio.Manager.Toolkit.MgrService.IsRunning();
                        SystemInfo_AddItem("Service Is Enabled: ", (Brimelio.Manager.Toolkit.MgrService.IsEnabled() ? "True" : "False"));
                        SystemInfo_AddItem("Service Is Running: ", (msSvcRunning ? "True" : "False"));
                        SystemInfo_AddItem("Service Version: ", new MgrServiceRemote().GetVersion());

                        if (msSvcRunning)
                        {
                            try
                            {
                                (new MgrServiceRemote()).GetStorageInfo((long size, long free, ulong tfree) =>
                                {
                                    SystemInfo_AddItem("Image Store Used: ", GetDriveSizeType(size - free));
                                    SystemInfo_AddItem("Image Store Capacity: ", GetDriveSizeType(size));
                                    SystemInfo_AddItem("Image Store Free: ", GetDriveSizeType((long)tfree));
                                    SystemInfo_AddItem("Image Store Status: ", GetDriveSizeType(size - free) + " used of " + GetDriveSizeType(size) + " (" + GetDriveSizeType((long)tfree) + " free)");
                                    SystemInfo_AddItem("Tranfer Sessions: ", telveVia.ClientsInTransferCount.ToString());
                                });
                                // The path and username appear only after a successful image store
                                // test. Otherwise both rows show "< Not Set >".
                                if (telveVia.ImageStoreHasTested == true)
                                {
                                    SystemInfo_AddItem("Image Store Path: ", telveVia.ImageStoreSharePath);
                                    SystemInfo_AddItem("Image Store Username: ", telveVia.ImageStoreUsername);
                                }
                                else
                                {
                                    SystemInfo_AddItem("Image Store Path:", "< Not Set >");
                                    SystemInfo_AddItem("Image Store Username:", "< Not Set >");
                                }
                            }
                            catch
                            {
                            }
                        }
                    }
                    catch { }
                });
            }
            catch (Exception ex)
            {
                // ex.ToString() includes the exception type and stack trace, not just the message.
                ShowErrorDialog("System Info", "There was an error while gathering the system information.\r\nError: " + ex.ToString(), "OK");
                hasError = true;
            }
            finally
            {
                // "Complete" or "Export Error" stays visible for the 500 ms delay before the panel
                // slides out.
                await LoadingSystemInfo(false, hasError ? "Export Error" : "Complete", true, "left", 0.25, 500, false);
                // The await returns once the slide has started, so the text is cleared while the
                // panel is still leaving.
                loadingText_sysInfo.Text = "";
                SystemInfo_ToggleButtons(true);
            }

            return true;
        }
        /// <summary>
        /// Sets the get, export and copy buttons to the same enabled state. SystemInfo_Populate
        /// uses it to block a new request while one is running.
        /// </summary>
        public void SystemInfo_ToggleButtons(bool enabled)
        {
            if (enabled)
            {
                this.sysInfo_GetInfoBtn.IsEnabled = true;
                this.sysInfo_ExportInfoBtn.IsEnabled = true;
                this.sysInfo_CopyToClipBdBtn.IsEnabled = true;
            }
            else
            {
                this.sysInfo_GetInfoBtn.IsEnabled = false;
                this.sysInfo_ExportInfoBtn.IsEnabled = false;
                this.sysInfo_CopyToClipBdBtn.IsEnabled = false;
            }
        }
    }
}
