/*
 * Checks and updates the Windows Firewall rules for the installed Manager, Web and Communication
 * services, tests the Image Store share settings, and slides tab content when a tab control's
 * selection changes. UpdateFirewallRules asks the user once, when the first rule that needs work
 * is found, and reuses that answer for every later service. It reports each step through
 * loadingText with short awaited pauses. TestImageStoreSettings checks the share form's fields in
 * order, turning each failure into an exception whose message selects the error dialog. The four
 * SelectionChanged handlers each keep a previous/current index pair and use a visual-tree search
 * to find their named content grid.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.ComponentModel;
using System.IO;
using System.Net.NetworkInformation;
using System.Text.RegularExpressions;
using System.Windows.Media;
using System.Windows.Markup;
using System.Security.Principal;
using System.ServiceProcess;
using System.Management;
using System.Security.AccessControl;
using System.Security.Cryptography;
using System.Xml.XPath;
using System.Windows.Media.Animation;
using System.IO.Pipes;
using System.Threading;
using System.Windows.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Threading.Tasks;
using NetFwTypeLib;
using Brimelio.Manager.Toolkit;
using Microsoft.Win32;

namespace WelneLor
{
    public partial class MainWindow : Window
    {

        /// <summary>
        /// Returns true unless a step recorded an error; failures are logged and shown in dialogs
        /// rather than thrown. When isUpdateFwOnly is set, the window closes after the work, except
        /// on the early return after the firewall API fails to initialize. If AdvFirewallHelper
        /// reports no support, nothing is checked and the result is true. The isApplyingSettings
        /// argument is not read in this method.
        /// </summary>
        public async Task<bool> UpdateFirewallRules(bool isApplyingSettings = false)
        {
            // Pause after each status message so the user can read it before the next one replaces
            // it.
            int sleepDelay = 250;
            // These flags drive the final status text. prompted records that the yes/no dialog was
            // shown, and doFwUpdates holds the answer that all three service sections share.
            bool updated = false;
            bool error = false;
            bool prompted = false;
            bool doFwUpdates = false;
            // isSaving stays true for the whole run; the finally block clears it however the
            // method exits.
            isSaving = true;

            try
            {
                if (AdvFirewallHelper.IsSupported())
                {
                    // A firewall-only run has no loading view open yet, so one is opened;
                    // otherwise the existing loading text is reused.
                    if (isUpdateFwOnly)
                        await LoadingMainWindow(true, "Initializing Windows Firewall API...");
                    else
                    {
                        loadingText.Text = "Initializing Windows Firewall API...";
                        await Task.Delay(sleepDelay);
                    }

                    AdvFirewallHelper fwHelper;

                    try
                    {
                        // A null Instance is turned into an exception so that it goes through the
                        // same log-and-dialog path as a constructor failure.
                        if ((fwHelper = AdvFirewallHelper.Instance) != null)
                        {
                            loadingText.Text = "Windows Firewall API initialized";
                            await Task.Delay(sleepDelay);
                        }
                        else
                            throw new ApplicationException("Manager Server, failed to initialize Windows Firewall API.");
                    }
                    catch (Exception ex)
                    {
                        error = true;
                        Brimelio.Manager.Logging.Log.LogException(ex, true, "Windows Firewall API error");
                        ShowErrorDialog("Windows Firewall API Error", "Failed to initialize Windows Firewall API.\n\rError: " + ex.Message);
                        // Returning here still runs the outer finally, so isSaving is reset, but
                        // the Close call at the end of the method is skipped.
                        return false;
                    }

                    loadingText.Text = "Verifying Windows Firewall rules...";
                    await Task.Delay(sleepDelay);

                    INetFwRule rule;

                    // Check if Manager Service is installed and update rule if needed
                    if (telveVia.MsIsInstalled)
                    {
                        if (MgrFirewallHelper.Instance.NeedToUpdateFirewall())
                        {
                            // Only the first service section that needs work shows the dialog;
                            // later sections reuse doFwUpdates, so answering No skips every
                            // section.
                            if (prompted == false)
                            {
                                prompted = true;
                                doFwUpdates = ShowYesNoDialog("Windows Firewall Settings", "Some Windows Firewall rules need to be added/updated for telveNia Manager communications.\r\n\r\nDo you wish to update these Windows Firewall rules now?", "Yes", "No");
                            }

                            if (doFwUpdates == true)
                            {
                                // Each rule in FWRules is handled on its own, so one failed rule
                                // records an error and the loop goes on to the next rule.
                                foreach (INetFwRule item in MgrFirewallHelper.Instance.FWRules)
                                {
                                    rule = item;

                                    // The rule with this exact name is removed from the firewall
                                    // if it exists instead of being updated; if it does not exist,
                                    // nothing is done for it.
                                    if (rule.Name.Equals("telveNia Manager Service (In)"))
                                    {
                                        INetFwRule existRule = fwHelper.GetRule(rule.Name);

                                        if (existRule != null)
                                        {
                                            loadingText.Text = "Removing unnecessary rule '" + existRule.Name + "'...";
                                            await Task.Delay(sleepDelay);

                                            try
                                            {
                                                // updated is set only when RemoveRule returns true;
                                                // a false return leaves no status message and is not
                                                // counted as an error.
                                                if (fwHelper.RemoveRule(existRule.Name))
                                                {
                                                    updated = true;
                                                    loadingText.Text = "Successfully removed '" + existRule.Name + "' rule.";
                                                    await Task.Delay(sleepDelay);
                                                }
                                            }
                                            catch (Exception x)
                                            {
                                                error = true;
                                                Brimelio.Manager.Logging.Log.LogException(x, true, "Firewall rule error ('" + existRule.Name + "')");
                                                ShowErrorDialog("Firewall Rule Error", "Failed to remove '" + existRule.Name + "' rule.", x.Message);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // Every other Manager rule is passed whole to UpdateRule,
                                        // which is given the desired rule object rather than a
                                        // name.
                                        loadingText.Text = "Updating '" + rule.Name + "' rule...";
                                        await Task.Delay(sleepDelay);

                                        try
                                        {
                                            if (fwHelper.UpdateRule(rule))
                                            {
                                                updated = true;
                                                loadingText.Text = "Successfully updated '" + rule.Name + "' rule.";
                                                await Task.Delay(sleepDelay);
                                            }
                                        }
                                        catch (Exception x)
                                        {
                                            error = true;
                                            Brimelio.Manager.Logging.Log.LogException(x, true, "Firewall rule error ('" + item.Name + "')");
                                            ShowErrorDialog("Firewall Rule Error", "Failed to update '" + rule.Name + "' rule.", x.Message);
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // Check if Web Service is installed and update rule if needed
                    if (telveVia.WcIsInstalled == true)
                    {
                        // The Web Service check takes the configured WcPort, so a changed port
                        // makes NeedToUpdateWebFwRule decide whether the rule needs to be
                        // rewritten.
                        if (MgrFirewallHelper.Instance.NeedToUpdateWebFwRule(telveVia.WcPort))
                        {
                            if (prompted == false)
                            {
                                prompted = true;
                                doFwUpdates = ShowYesNoDialog("Windows Firewall Settings", "Some Windows Firewall rules need to be added/updated for telveNia Manager communications.\r\n\r\nDo you wish to update these Windows Firewall rules now?", "Yes", "No");
                            }

                            if (doFwUpdates == true)
                            {
                                // Only the single Web TCP inbound rule is updated for this
                                // service.
                                rule = MgrFirewallHelper.Instance.FWWebTcpInRule;

                                loadingText.Text = "Updating '" + rule.Name + "' rule...";
                                await Task.Delay(sleepDelay);

                                try
                                {
                                    if (fwHelper.UpdateRule(rule))
                                    {
                                        updated = true;
                                        loadingText.Text = "Successfully updated '" + rule.Name + "' rule.";
                                        await Task.Delay(sleepDelay);
                                    }
                                }
                                catch (Exception x)
                                {
                                    error = true;
                                    Brimelio.Manager.Logging.Log.LogException(x, true, "Firewall rule error ('" + rule.Name + "')");
                                    ShowErrorDialog("Firewall Rule Error", "Failed to update '" + rule.Name + "' rule.", x.Message);
                                }
                            }
                        }
                    }

                    // Check if Communication Service is installed and update rule if needed
                    if (telveVia.CcIsInstalled == true)
                    {
                        // Builds the list of ports the Communication Service rule must cover; the
                        // main CcPort is always included.
                        List<string> ports = new List<string>()
                        {
                            telveVia.CcPort.ToString()
                        };

                        if (telveVia.CcWcEnableInternal == true)
                            ports.Add(telveVia.CcWcInternalPort.ToString());

                        // The on-demand range is written as "start-end" with end = start + count;
                        // for example start 6000 and count 20 give "6000-6020".
                        if (telveVia.CcEnableOnDemandPort == true)
                            ports.Add(String.Format("{0}-{1}", telveVia.CcOnDportStart, telveVia.CcOnDportStart + telveVia.CcOnDportCount));

                        // The whole port list is compared against the relay rule, and
                        // FWWsRelayTcpInRule is updated only when the helper reports a difference.
                        if (MgrFirewallHelper.Instance.NeedToUpdateWsRelayFwRule(ports.ToArray()))
                        {
                            if (prompted == false)
                            {
                                prompted = true;
                                doFwUpdates = ShowYesNoDialog("Windows Firewall Settings", "Some Windows Firewall rules need to be added/updated for telveNia Manager communications.\r\n\r\nDo you wish to update these Windows Firewall rules now?", "Yes", "No");
                            }

                            if (doFwUpdates == true)
                            {
                                rule = MgrFirewallHelper.Instance.FWWsRelayTcpInRule;
                                loadingText.Text = "Updating '" + rule.Name + "' rule...";
                                await Task.Delay(sleepDelay);

                                try
                                {
                                    if (fwHelper.UpdateRule(rule))
                                    {
                                        updated = true;
                                        loadingText.Text = "Successfully updated '" + rule.Name + "' rule.";
                                        await Task.Delay(sleepDelay);
                                    }
                                }
                                catch (Exception x)
                                {
                                    error = true;
                                    Brimelio.Manager.Logging.Log.LogException(x, true, "Firewall rule error ('" + rule.Name + "')");
                                    ShowErrorDialog("Firewall Rule Error", "Failed to update '" + rule.Name + "' rule.", x.Message);
                                }
                            }
                        }
                    }

                    // Display some updates on how everything went
                    if (prompted == false)
                    {
                        // prompted is still false only when none of the three sections needed a
                        // change.
                        loadingText.Text = "No Windows Firewall rule updates were necessary.";
                        await Task.Delay(sleepDelay);
                    }
                    else if (doFwUpdates == true)
                    {
                        // If the user said Yes but no rule was updated and no error occurred, the
                        // status text is left as it was, yet the longer pause still runs.
                        if (error == true)
                            loadingText.Text = "Some errors occured while updating Windows Firewall rules for telveNia Manager.";
                        else if (updated == true)
                            loadingText.Text = "Successfully updated Windows Firewall rules for telveNia Manager.";

                        await Task.Delay(1000);
                    }
                    else // MsgBox Result = No
                    {
                        loadingText.Text = "No Windows Firewall rules were updated.";
                        await Task.Delay(sleepDelay);
                    }
                }
            }
            catch (Exception fwex)
            {
                // Errors from outside the per-rule handlers, such as from the NeedToUpdate checks,
                // end the whole verification and are shown, but they are not logged here.
                error = true;
                loadingText.Text = "Windows Firewall Error";
                ShowErrorDialog("Windows Firewall Error", "There was an error while verifying Windows Firewall rules.\n\rError: " + fwex.Message);
            }
            finally
            {
                isSaving = false;
            }

            // Closing happens after the finally block, so it runs for both successful and failed
            // verification as long as the method reaches this point.
            if (isUpdateFwOnly)
            {
                Close();
            }

            return !error;
        }

        /// <summary>
        /// Validates the Image Store path, username and passwords, then either recreates the local
        /// share or tests reachability, credentials and write access. It returns true on success
        /// and shows a specific dialog for each kind of failure. Failures are raised as
        /// ApplicationException with a key message such as "InvalidPath" and turned into dialogs by
        /// the single catch block. Values are saved to telveVia only after every check passes.
        /// </summary>
        async Task<bool> TestImageStoreSettings()
        {
            bool recreateShare = false;
            string localPath = "";
            string user = "";
            // imgStoreLocalPath keeps the validated path (with ImageStore appended for a drive
            // root), and later checks use it instead of the raw text box.
            string imgStoreLocalPath = "";
            // shareRoot stays empty until the connection checks set it, so a Win32 error raised
            // before then shows an empty share name.
            string shareRoot = "";
            bool testOK = false;
            int textDisplayDelay = 275;
            // continueTesting is false only when the share is recreated; every other route goes on
            // to the connection checks.
            bool continueTesting = false;

            Cursor = Cursors.Wait;

            // The progress dialog is owned by this window and is closed at the end whatever the
            // result.
            var pd = new ProgressDialog()
            {
                HeaderText = "Testing Image Store...",
                BodyText = "Starting Test...",
                ProgressBarValue = 0
            };

            pd.Cursor = Cursors.Wait;
            pd.Owner = this;

            try
            {
                pd.Show();
                pd.BodyText = "Starting Test...";
                pd.ProgressBarValue = 30;

                await Task.Delay(textDisplayDelay);

                try
                {
                    // Because the catch below turns every exception from this block into
                    // InvalidPath, an empty box also reaches the handler as InvalidPath.
                    if (String.IsNullOrEmpty(imageStoreSharePath.Text))
                        throw new ApplicationException("PathEmpty");

                    localPath = imageStoreSharePath.Text.Trim();

                    // Only non-UNC paths are checked as local paths; UNC paths are accepted here
                    // and tested later by connecting to them.
                    if (NetPath.IsUnc(localPath) == false)
                    {
                        //Validate path argument for toads and knights sake
                        if (IsValidLocalPath(localPath) == false)
                            throw new ApplicationException("InvalidPath");

                        // A bare drive root is not used as the store: for example "D:\" becomes
                        // "D:\ImageStore", and the text box is updated to show it.
                        if (Directory.GetDirectoryRoot(localPath).Equals(localPath, StringComparison.OrdinalIgnoreCase))
                        {
                            localPath = Path.Combine(localPath, "ImageStore");
                            imageStoreSharePath.Text = localPath;
                        }
                    }
                }
                catch
                {
                    throw new ApplicationException("InvalidPath");
                }

                // From here on the checks use the normalized path, not the text box contents.
                imgStoreLocalPath = localPath;

                // check the the userID
                user = imageStoreUsername.Text.Trim(new char[] { ' ', '\t', '/', '\\' }).Replace('/', '\\');

                pd.BodyText = "Checking Username...";
                pd.ProgressBarValue = 20;

                await Task.Delay(textDisplayDelay);


                // The emptiness check uses a copy trimmed of spaces, tabs and both kinds of slash,
                // so an entry like "\" counts as empty.
                if (String.IsNullOrEmpty(user))
                    throw new ApplicationException("UserNameEmpty");

                // The stored username is trimmed only of whitespace, with forward slashes turned
                // into backslashes, so "corp/bob" becomes "corp\bob".
                telveVia.ImageStoreUsername = imageStoreUsername.Text.Trim().Replace('/', '\\');

                // A name without a domain is given the current user's domain: "bob" becomes
                // "<UserDomainName>\bob", and the text box is updated to match.
                if (telveVia.ImageStoreUsername.Contains("\\") == false)
                    imageStoreUsername.Text = telveVia.ImageStoreUsername = String.Format("{0}\\{1}", Environment.UserDomainName, telveVia.ImageStoreUsername);

                // A leading ".\" or "\" is removed up to and including the first backslash, so
                // ".\bob" is stored as "bob"; the domain step above has already run and does not
                // add one back.
                if (telveVia.ImageStoreUsername.StartsWith(".\\") || telveVia.ImageStoreUsername.StartsWith("\\"))
                    imageStoreUsername.Text = telveVia.ImageStoreUsername = telveVia.ImageStoreUsername.Substring(telveVia.ImageStoreUsername.IndexOf("\\") + 1);

                // check the password 
                pd.BodyText = "Checking Password...";
                pd.ProgressBarValue = 30;

                await Task.Delay(textDisplayDelay);

                if (String.IsNullOrEmpty(imageStorePassword.Password))
                    throw new ApplicationException("PasswordEmpty");

                // An empty confirmation counts as a mismatch, so both password fields must be
                // filled in and compare equal.
                if (String.IsNullOrEmpty(imageStorePasswordConfirm.Password) || (imageStorePasswordConfirm.Password.CompareTo(imageStorePassword.Password) != 0))
                    throw new ApplicationException("PasswordMismatch");

                // A local path is published through the share named "ImageStore"; the user is
                // asked to create it when it is missing, or to recreate it when the path differs
                // from the saved SharePath.
                if (NetPath.IsUncPath(imageStoreSharePath.Text.Trim()) == false)
                {
                    recreateShare = false;

                    // If the share exists and the path is unchanged, no dialog is shown and
                    // recreateShare stays false, so testing continues.
                    if (!NetShare.Exists("ImageStore"))
                        recreateShare = ShowYesNoDialog("Image Store Creation", "The Image Store share does not exist, would you like to create this share now?", "Yes", "No");
                    else if (imageStoreSharePath.Text.Trim() != telveVia.MgrShareSettings.SharePath)
                        recreateShare = ShowYesNoDialog("Image Store Creation", "The specified local path has changed, would you like to recreate this share now?", "Yes", "No");

                    // After recreation the connection checks are skipped and the result counts as
                    // success right away.
                    if (recreateShare == true)
                    {
                        await RecreateImageStoreSettings();
                        testOK = true;
                    }
                    else
                        continueTesting = true;
                }
                else
                    continueTesting = true;

                if (continueTesting == true)
                {
                    // Check root access
                    pd.BodyText = "Checking Path...";
                    pd.ProgressBarValue = 40;

                    await Task.Delay(textDisplayDelay);

                    pd.BodyText = "Testing Root Access...";
                    pd.ProgressBarValue = 50;

                    await Task.Delay(textDisplayDelay);

                    // For a UNC path the root is server plus share, for example "\\srv\data\img"
                    // gives "\\srv\data"; for a local path it is this machine's
                    // "\\<host>\ImageStore" share.
                    shareRoot = NetPath.IsUnc(imgStoreLocalPath) ? Path.GetPathRoot(imgStoreLocalPath) : String.Format(@"\\{0}\{1}", Dns.GetHostName(), "ImageStore");

                    // The reachability check runs with the entered credentials against the share
                    // root, not the full folder path.
                    if (!NetPath.IsReachable(shareRoot, imageStoreUsername.Text, imageStorePassword.Password, false))
                        throw new ApplicationException("Unreachable");

                    // Check user access
                    pd.BodyText = "Checking User Access...";
                    pd.ProgressBarValue = 55;

                    await Task.Delay(textDisplayDelay);

                    // shareRoot is worked out again with the same expression, so it holds the same
                    // value as before.
                    shareRoot = NetPath.IsUnc(imgStoreLocalPath) ? Path.GetPathRoot(imgStoreLocalPath) : String.Format(@"\\{0}\{1}", Dns.GetHostName(), "ImageStore");

                    // The folder checks run under the entered account, so they test that account's
                    // rights and not the rights of the process; the using block ends the
                    // impersonation when it finishes.
                    using (var impersonation = new WinImpersonation(imageStoreUsername.Text, imageStorePassword.Password))
                    {
                        if (impersonation.NetImpersonate())
                        {
                            // A folder that does not exist, as seen by the impersonated account,
                            // is reported as InvalidPath.
                            if (!Directory.Exists(imgStoreLocalPath))
                                throw new ApplicationException("InvalidPath");

                            // The write test runs only for UNC paths; local paths are checked for
                            // existence only.
                            if (NetPath.IsUncPath(imgStoreLocalPath))
                            {
                                pd.BodyText = "Checking Write Access...";
                                pd.ProgressBarValue = 75;

                                await Task.Delay(textDisplayDelay);

                                // Write access is shown by creating and then deleting a file named
                                // MgrWriteTest.txt in the folder; any failure in either step
                                // becomes WriteError.
                                try
                                {
                                    // test write access
                                    File.CreateText(imgStoreLocalPath + @"\MgrWriteTest.txt").Close();
                                    File.Delete(imgStoreLocalPath + @"\MgrWriteTest.txt");
                                }
                                catch (Exception)
                                {
                                    throw new ApplicationException("WriteError");
                                }
                            }
                        }
                        else
                            throw new ApplicationException("UserError");
                    }

                    pd.BodyText = "Saving Test Values...";
                    pd.ProgressBarValue = 100;

                    await Task.Delay(textDisplayDelay);

                    // The settings are saved only after every check has passed, so a failed test
                    // leaves the earlier telveVia values unchanged.
                    telveVia.ImageStoreSharePath = imageStoreSharePath.Text;
                    telveVia.ImageStoreUsername = imageStoreUsername.Text;
                    telveVia.ImageStorePassword = imageStorePassword.Password;
                    imageStoreTestResultPanel.Visibility = Visibility.Visible;

                    // ImageStoreHasTested is set only on this fully tested route, not after the
                    // share is recreated.
                    telveVia.ImageStoreHasTested = true;
                    testOK = true;
                }
            }
            catch (Exception testex)
            {
                // Win32 errors from the share and impersonation calls are shown with the native
                // code in hex, so code 5 appears as "0x00000005", and focus moves back to the path
                // box.
                if (testex is Win32Exception)
                {
                    Win32Exception wex = testex as Win32Exception;

                    // 5 is access denied and 86 is bad password
                    switch (wex.NativeErrorCode)
                    {
                        // These native codes get the dialog that asks the user to check the
                        // username and password; every other code gets the more general message.
                        case 5:
                        case 86:
                        case 1219:
                        case 1240:
                        case 1326:
                            ShowErrorDialog("telveNia Manager Share Error", String.Format("Unable to connect to \"{0}\".\r\n(0x{1:X8} - {2})\r\n\r\nPlease verify the specified username and password are correct.", shareRoot, wex.NativeErrorCode, wex.Message));
                            break;
                        default:
                            ShowErrorDialog("telveNia Manager Share Error", String.Format("Unable to connect to \"{0}\".\r\n(0x{1:X8} - {2})\r\n\r\nPlease verify the specified inputs.", shareRoot, wex.NativeErrorCode, wex.Message));
                            break;
                    }

                    imageStoreSharePath.SelectAll();
                    imageStoreSharePath.Focus();
                }
                else
                {
                    // Every other exception is matched by its message: a known key picks its
                    // dialog and a focus target, and any other message is shown as-is in the
                    // default case.
                    switch (testex.Message)
                    {
                        // The operation completed successfully
                        case "OK":
                            // An "OK" message shows no dialog but still leaves the result as
                            // failed, since testOK is cleared after the switch.
                            break;
                        case "Create":
                            ShowErrorDialog("telveNia Manager Share - Connection Error", String.Format("Unable to connect to \"{0}\".\r\n\r\nThe Image Store must be created before it can be tested.", imgStoreLocalPath));
                            break;
                        case "Exists":
                            ShowErrorDialog("Share Path", "Connected to the share path successfully.");
                            break;
                        case "PathEmpty":
                            ShowErrorDialog("telveNia Manager Share - Invalid Path", "The specified path is empty. Please specify a valid path before proceeding.");
                            imageStoreSharePath.SelectAll();
                            imageStoreSharePath.Focus();
                            break;
                        case "InvalidPath":
                            ShowErrorDialog("telveNia Manager Share - Invalid Path", "\"" + localPath + "\" is not a valid path. Please specify a valid path before proceeding.");
                            imageStoreSharePath.SelectAll();
                            imageStoreSharePath.Focus();
                            break;
                        case "UserNameEmpty":
                            ShowErrorDialog("Invalid Username", "Please specify a user name for accessing the network share.");
                            imageStoreUsername.SelectAll();
                            imageStoreUsername.Focus();
                            break;
                        case "PasswordEmpty":
                            ShowErrorDialog("No Password Specified", "Please enter the password into the appropriate fields.");
                            imageStorePassword.SelectAll();
                            imageStorePassword.Focus();
                            break;
                        case "PasswordMismatch":
                            ShowErrorDialog("Passwords Do Not Match", "Please enter the same password into the appropriate fields.");
                            imageStorePasswordConfirm.SelectAll();
                            imageStorePasswordConfirm.Focus();
                            break;
                        case "SimpleFileShareEnabled":
                            ShowErrorDialog("Simple File Share Enabled", "The network share setup can not continue because Simple File Sharing is enabled.\r\nSome thin client management operations will not funtion correctly until the network\r\nshare has been properly configured.");
                            break;
                        case "Unreachable":
                            ShowErrorDialog("telveNia Manager Share - Connection Error", String.Format("Unable to connect to \"{0}\".\r\n\r\nPlease verify this computer has network connectivity and the specified values are correct.", imgStoreLocalPath));
                            break;
                        case "WriteError":
                            ShowErrorDialog("telveNia Manager Share - Write Error", String.Format("The user {0} does not have write access to \"{1}\". Please check the share permissions before proceeding.", imageStoreUsername.Text, localPath));
                            imageStoreSharePath.SelectAll();
                            imageStoreSharePath.Focus();
                            break;
                        case "UserError":
                            ShowErrorDialog("telveNia Manager Share - User Error", String.Format("The user {0} does not have access to \"{1}\". Please check the username and password is correct before proceeding.", imageStoreUsername.Text, localPath));
                            imageStoreUsername.SelectAll();
                            imageStoreUsername.Focus();
                            break;
                        case "Cancel":
                            // A "Cancel" message shows nothing but clears ImageStoreHasTested.
                            telveVia.ImageStoreHasTested = false;
                            break;
                        default:
                            ShowErrorDialog("Share Path Error", "There was an error while testing the Share Path \"" + localPath + "\".\r\n\r\nError: " + testex.Message);
                            break;
                    }
                }

                // Every caught exception, including the OK and Exists cases, makes the test count
                // as failed.
                testOK = false;
            }
            finally
            {
                // The finally block only resets the cursors; the progress dialog is closed after
                // it, once the catch block has shown any error dialog.
                Cursor = Cursors.Arrow;
                pd.Cursor = Cursors.Arrow;
            }
            pd.HeaderText = "";
            pd.BodyText = "";

            pd.Close();
            // Activate brings this window back to the front after the owned progress dialog
            // closes.
            Activate();

            if (testOK == true)
                loadingText.Text = "Connected";
            else
                loadingText.Text = "Connection Error";

            // The pause (twice textDisplayDelay, 550 ms) is a blocking sleep run on the thread
            // pool, so the UI stays responsive while the result text is shown.
            await Task.Run(() => Thread.Sleep(textDisplayDelay * 2));

            return testOK;
        }

        /// <summary>
        /// Handles the main menu tab control: it shows the system-info buttons only on tab index 5
        /// and slides the content grid named "gd" in from the side when the tab changes.
        /// </summary>
        private void MenuTabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

            // The sender is cast with as, so the handler must be attached only to a TabControl;
            // any other sender would fail on the null result.
            currSelectedIndex = (sender as TabControl).SelectedIndex;

            if (currSelectedIndex == 5)
                this.sysInfo_ButtonWrapper.Visibility = Visibility.Visible;
            else
                this.sysInfo_ButtonWrapper.Visibility = Visibility.Collapsed;

            // Selecting the tab that is already current does nothing, so the content is not
            // animated again.
            if (this.prevSelectedIndex != this.currSelectedIndex)
            {
                // The whole window's visual tree is searched on each change, and every Grid named
                // "gd" found gets its own transform.
                foreach (Grid _grid in FindVisualChildren<Grid>(this))
                {
                    if (_grid.Name == "gd")
                    {
                        DoubleAnimation axis = null;

                        //translate value for Horizontal Animation along X-axis
                        int transX_Po = -1 * (int)_grid.ActualWidth;
                        int transX_Ne = (int)_grid.ActualWidth;
                        TimeSpan duration = TimeSpan.FromSeconds(0.4);

                        // Moving to a lower tab index slides content in from the right (From =
                        // +width), and moving to a higher one slides it in from the left; for
                        // example, going from tab 1 to tab 3 with an 800-pixel grid animates X
                        // from -800 to 0 over 0.4 seconds.
                        if (this.prevSelectedIndex > this.currSelectedIndex)
                            axis = new DoubleAnimation() { From = transX_Ne, To = 0, Duration = duration };
                        else
                            axis = new DoubleAnimation() { From = transX_Po, To = 0, Duration = duration };

                        // The Y animation goes from 0 to 0, which keeps the vertical offset pinned
                        // at zero during the slide.
                        DoubleAnimation axis1 = new DoubleAnimation() { From = 0, To = 0, Duration = duration };
                        TranslateTransform transform = new TranslateTransform();
                        transform.BeginAnimation(TranslateTransform.XProperty, axis);
                        transform.BeginAnimation(TranslateTransform.YProperty, axis1);
                        // A new TranslateTransform replaces the grid's RenderTransform each time,
                        // so an animation still running on the previous transform is dropped along
                        // with it.
                        _grid.RenderTransform = transform;
                        // The previous index is updated only inside the match, so if no grid named
                        // "gd" is found the next change still compares against the older index.
                        this.prevSelectedIndex = this.currSelectedIndex;
                    }
                }
            }
        }

        /// <summary>
        /// Lazily walks the visual tree depth-first, yielding each child of type T before its
        /// descendants; a null root yields nothing. It recurses through every child, not only those
        /// of type T, so grids nested inside other elements are found.
        /// </summary>
        public IEnumerable<T> FindVisualChildren<T>(DependencyObject depObj) where T : DependencyObject
        {

            if (depObj != null)
            {
                for (int i = 0; i < VisualTreeHelper.GetChildrenCount(depObj); i++)
                {
                    var child = VisualTreeHelper.GetChild(depObj, i);
                    if (child != null && child is T)
                    {
                        yield return (T)child;
                    }

                    // The recursion runs for every child, whatever its type, and each level adds a
                    // nested iterator, so a deep tree means deep iterator chains.
                    foreach (T childOfChild in FindVisualChildren<T>(child))
                    {
                        yield return childOfChild;
                    }
                }
            }
        }

        /// <summary>
        /// Does the same slide for the ms tab control, using its own msPrev/msCurr index pair and
        /// the grid named "msGd", so this animation does not affect the main tab control's state.
        /// </summary>
        private void MsMenuTabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            this.msCurrSelectedIndex = (sender as TabControl).SelectedIndex;

            if (this.msPrevSelectedIndex != this.msCurrSelectedIndex)
            {
                // The search starts from the whole window, so the "msGd" grid is found wherever it
                // sits in the visual tree.
                foreach (Grid _grid in MsFindVisualChildren<Grid>(this))
                {
                    if (_grid.Name == "msGd")
                    {
                        DoubleAnimation axis = null;

                        //translate value for Horizontal Animation along X-axis
                        int transX_Po = -1 * (int)_grid.ActualWidth;
                        int transX_Ne = (int)_grid.ActualWidth;
                        TimeSpan duration = TimeSpan.FromSeconds(0.4);

                        // As in the main handler, a lower index slides content in from the right
                        // and a higher one slides it in from the left.
                        if (this.msPrevSelectedIndex > this.msCurrSelectedIndex)
                            axis = new DoubleAnimation() { From = transX_Ne, To = 0, Duration = duration };
                        else
                            axis = new DoubleAnimation() { From = transX_Po, To = 0, Duration = duration };

                        DoubleAnimation axis1 = new DoubleAnimation() { From = 0, To = 0, Duration = duration };
                        TranslateTransform transform = new TranslateTransform();
                        transform.BeginAnimation(TranslateTransform.XProperty, axis);
                        transform.BeginAnimation(TranslateTransform.YProperty, axis1);
                        _grid.RenderTransform = transform;
                        // msPrevSelectedIndex changes only when an "msGd" grid is found.
                        this.msPrevSelectedIndex = this.msCurrSelectedIndex;
                    }
                }
            }
        }

        /// <summary>
        /// Yields direct children of type T itself, but hands each child's subtree to
        /// FindVisualChildren, so the results match that method's.
        /// </summary>
        public IEnumerable<T> MsFindVisualChildren<T>(DependencyObject depObj) where T : DependencyObject
        {
            if (depObj != null)
            {
                for (int i = 0; i < VisualTreeHelper.GetChildrenCount(depObj); i++)
                {
                    var child = VisualTreeHelper.GetChild(depObj, i);
                    if (child != null && child is T)
                    {
                        yield return (T)child;
                    }

                    foreach (T childOfChild in FindVisualChildren<T>(child))
                    {
                        yield return childOfChild;
                    }
                }
            }
        }

        /// <summary>
        /// Does the same slide for the mc tab control, using the mcPrev/mcCurr index pair and the
        /// grid named "mcGd".
        /// </summary>
        private void McMenuTabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            this.mcCurrSelectedIndex = (sender as TabControl).SelectedIndex;

            if (this.mcPrevSelectedIndex != this.mcCurrSelectedIndex)
            {
                foreach (Grid _grid in McFindVisualChildren<Grid>(this))
                {
                    if (_grid.Name == "mcGd")
                    {
                        DoubleAnimation axis = null;

                        //translate value for Horizontal Animation along X-axis
                        int transX_Po = -1 * (int)_grid.ActualWidth;
                        int transX_Ne = (int)_grid.ActualWidth;
                        TimeSpan duration = TimeSpan.FromSeconds(0.4);

                        // With a 600-pixel grid, going from tab 2 back to tab 0 animates X from
                        // +600 to 0; going forward starts at -600.
                        if (this.mcPrevSelectedIndex > this.mcCurrSelectedIndex)
                            axis = new DoubleAnimation() { From = transX_Ne, To = 0, Duration = duration };
                        else
                            axis = new DoubleAnimation() { From = transX_Po, To = 0, Duration = duration };

                        DoubleAnimation axis1 = new DoubleAnimation() { From = 0, To = 0, Duration = duration };
                        TranslateTransform transform = new TranslateTransform();
                        transform.BeginAnimation(TranslateTransform.XProperty, axis);
                        transform.BeginAnimation(TranslateTransform.YProperty, axis1);
                        _grid.RenderTransform = transform;
                        // mcPrevSelectedIndex changes only when an "mcGd" grid is found.
                        this.mcPrevSelectedIndex = this.mcCurrSelectedIndex;
                    }
                }
            }
        }

        /// <summary>
        /// Only the top level is searched by this method; deeper levels go through
        /// FindVisualChildren, so it returns the same elements as that method.
        /// </summary>
        public IEnumerable<T> McFindVisualChildren<T>(DependencyObject depObj) where T : DependencyObject
        {
            if (depObj != null)
            {
                for (int i = 0; i < VisualTreeHelper.GetChildrenCount(depObj); i++)
                {
                    var child = VisualTreeHelper.GetChild(depObj, i);
                    if (child != null && child is T)
                    {
                        yield return (T)child;
                    }

                    foreach (T childOfChild in FindVisualChildren<T>(child))
                    {
                        yield return childOfChild;
                    }
                }
            }
        }

        /// <summary>
        /// Does the same slide for the wc tab control. It searches with WcFindVisualChildren, which
        /// this handler requires, and uses the grid named "wcGd".
        /// </summary>
        private void WcMenuTabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            this.wcCurrSelectedIndex = (sender as TabControl).SelectedIndex;

            if (this.wcPrevSelectedIndex != this.wcCurrSelectedIndex)
            {
                foreach (Grid _grid in WcFindVisualChildren<Grid>(this))
                {
                    // Only grids named "wcGd" are animated, and wcPrevSelectedIndex is updated
                    // only when one is found.
                    if (_grid.Name == "wcGd")
                    {
                        DoubleAnimation axis = null;

                        //translate value for Horizontal Animation along X-axis
                        int transX_Po = -1 * (int)_grid.ActualWidth;
                        int transX_Ne = (int)_grid.ActualWidth;
                        TimeSpan duration = TimeSpan.FromSeconds(0.4);

                        // A lower index slides the grid in from the right and a higher index
                        // slides it in from the left, each over 0.4 seconds.
                        if (this.wcPrevSelectedIndex > this.wcCurrSelectedIndex)
                            axis = new DoubleAnimation() { From = transX_Ne, To = 0, Duration = duration };
                        else
                            axis = new DoubleAnimation() { From = transX_Po, To = 0, Duration = duration };

                        DoubleAnimation axis1 = new DoubleAnimation() { From = 0, To = 0, Duration = duration };
                        TranslateTransform transform = new TranslateTransform();
                        transform.BeginAnimation(TranslateTransform.XProperty, axis);
                        transform.BeginAnimation(TranslateTransform.YProperty, axis1);
                        _grid.RenderTransform = transform;
                        this.wcPrevSelectedIndex = this.wcCurrSelectedIndex;
                    }
                }
            }
        }
    }
}
