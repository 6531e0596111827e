/*
 * Handles the UI events of the main settings window: tab slide animations, copying host and
 * address combo text into the shared telveVia model, and the OK, Apply and Cancel buttons. OK and
 * Apply save each settings section in a fixed order and, when one fails, jump to that section's
 * tab. Check boxes enable or disable the controls in their linked panels. Window_Loaded calls
 * those check-box handlers once so the panels match the loaded values, then resets the change
 * flags and takes a snapshot of the model. Only after that do settingsHasLoaded and the
 * PropertyChanged subscription treat edits as user changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Principal;
using System.Management;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

using System.ServiceProcess;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using Brimelio.Manager.Toolkit;
using Brimelio.Manager.Logging;
using System.Security;
using System.Windows.Input;
using System.DirectoryServices;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Collections;
using System.Diagnostics;
using System.IO;

using System.Net.NetworkInformation;
using System.Reflection;

namespace WelneLor
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>

    public partial class MainWindow : Window
    {
        /// <summary>
        /// Slides the content grid in horizontally when the top-level tab changes, choosing the
        /// direction from how the new tab index compares with the previous one.
        /// </summary>
        private void CcMenuTabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // ccCurrSelectedIndex and ccPrevSelectedIndex are fields, so the previous index
            // carries over from one selection event to the next.
            ccCurrSelectedIndex = (sender as TabControl).SelectedIndex;
            // SelectionChanged bubbles up from nested selectors such as combo boxes, and those
            // events leave the tab index unchanged; this comparison stops them from replaying the
            // animation.
            if (ccPrevSelectedIndex != ccCurrSelectedIndex)
            {
                // Searches the whole window's visual tree, so every Grid named ccGd at any depth
                // gets the transform.
                foreach (var item in WcFindVisualChildren<Grid>(this))
                {
                    if (item.Name == "ccGd")
                    {
                        DoubleAnimation transIn = null;
                        // The offsets are one grid width to either side of the resting position,
                        // truncated to int; a grid 600 wide gives -600 and 600.
                        var leftSide = (int)item.ActualWidth * -1;
                        var rightSide = (int)item.ActualWidth;

                        var duration = TimeSpan.FromSeconds(0.4);
                        // Moving to a lower index slides the grid in from the right. For example,
                        // going from tab 3 to tab 1 with width 600 animates X from 600 to 0 over
                        // 0.4 seconds; otherwise X runs from -600 to 0.
                        if (ccPrevSelectedIndex > ccCurrSelectedIndex)
                        {
                            transIn = new DoubleAnimation
                            {
                                From = rightSide,
                                To = 0,
                                Duration = duration
                            };
                        }
                        else
                        {
                            transIn = new DoubleAnimation
                            {
                                From = leftSide,
                                To = 0,
                                Duration = duration
                            };
                        }

                        // Runs Y from 0 to 0 for the same duration, so the grid does not move
                        // vertically during the slide.
                        DoubleAnimation transOut = new DoubleAnimation
                        {
                            From = 0,
                            To = 0,
                            Duration = duration
                        };

                        // A new transform is built on each switch, so the grid always starts from
                        // the chosen offset and does not continue an earlier animation.
                        TranslateTransform trans = new TranslateTransform();
                        trans.BeginAnimation(TranslateTransform.XProperty, transIn);
                        trans.BeginAnimation(TranslateTransform.YProperty, transOut);
                        item.RenderTransform = trans;

                        // The previous index is updated inside the loop, so if more than one grid
                        // is named ccGd, the later ones compare equal indices and take the
                        // left-side branch.
                        ccPrevSelectedIndex = ccCurrSelectedIndex;
                    }
                }

            }
        }

        /// <summary>
        /// Lazily walks the visual tree depth first, yielding each child of type T and then
        /// whatever FindVisualChildren yields for that child; a null root yields nothing.
        /// </summary>
        public IEnumerable<T> WcFindVisualChildren<T>(DependencyObject depObj) where T : DependencyObject
        {
            if (depObj != null)
            {
                for (int i = 0; i < VisualTreeHelper.GetChildrenCount(depObj); i++)
                {
                    DependencyObject child = VisualTreeHelper.GetChild(depObj, i);
                    // A matching element is yielded before its own descendants, so parents come
                    // ahead of their nested matches.
                    if (child != null && child is T)
                    {
                        yield return (T)child;
                    }
                    // Recursion runs for every child, matching or not, so matches nested inside
                    // non-matching containers are still found.
                    foreach (T childOfChild in FindVisualChildren<T>(child))
                    {
                        yield return childOfChild;
                    }
                }
            }
        }

        #region Webconsole
        /// <summary>
        /// Each of these TextChanged handlers copies trimmed combo text into one telveVia property.
        /// Empty text is skipped, so clearing a combo keeps the last non-empty value in the model.
        /// </summary>
        public void CcWebConsoleCombo_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (!(String.IsNullOrEmpty(ccWcAddressCombo.Text)))
            {
                // Text made only of spaces passes the check and is stored as an empty string after
                // Trim.
                telveVia.CcWcAddress = ccWcAddressCombo.Text.Trim();
            }
        }

        public void CcManagerHostCombo_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (!string.IsNullOrEmpty(ccManagerHostCombo.Text))
            {
                telveVia.CcMgrHost = ccManagerHostCombo.Text.Trim();
            }
        }

        public void McManagerHostCombo_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (!string.IsNullOrEmpty(mcManagerHostCombo.Text))
            {
                telveVia.McMgrHost = mcManagerHostCombo.Text.Trim();
            }
        }

        public void WcManagerHostCombo_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (!string.IsNullOrEmpty(wcManagerHostCombo.Text))
            {
                telveVia.WcMgrHost = wcManagerHostCombo.Text.Trim();
            }
        }

        public void WcCcHostCombo_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (!string.IsNullOrEmpty(wcCcHostCombo.Text))
            {
                telveVia.WcCcHost = wcCcHostCombo.Text.Trim();
            }
        }
        #endregion

        #region OkyCancelApply-Btn-Click
        /// <summary>
        /// Saves only the sections whose change flag is set, or every section during an install. On
        /// the first failure it shows that section's tab and keeps the window open; when all
        /// succeed it updates the firewall rules and closes.
        /// </summary>
        private async void okBtn_Click(object sender, RoutedEventArgs e)
        {
            // Decides whether the closing overlay says "Settings Saved"; it stays false when no
            // section needed saving.
            var settingsSaved = false;
            try
            {
                // The overlay is shown first and stays up through all the saves; both exit paths
                // below hide it again.
                await LoadingMainWindow(true, "Checking settings...", true, "right", 0.25, 0, true);

                // Section order is image store, mc, wc, cc, then ms; a failure stops the chain, so
                // later sections are not saved.
                if (telveVia.ImageStoreHasChanged || isInstall) // img saved and not cancelled
                {
                    if (!(await SaveImageStoreSettings(false)))
                    {
                        // The exception message is a section key that the catch block maps to a
                        // tab; it is not meant as text for the user.
                        throw new ApplicationException("is");
                    }
                    settingsSaved = true;
                }

                if (telveVia.McHasChanged || isInstall)
                {
                    if (!(await SaveMcSettings(false)))
                    {
                        throw new ApplicationException("mc");
                    }
                    settingsSaved = true;
                }

                if (telveVia.WcHasChanged || isInstall)
                {
                    if (!(await SaveWcSettings(false)))
                    {
                        throw new ApplicationException("wc");
                    }
                    settingsSaved = true;
                }

                if (telveVia.CcHasChanged || isInstall)
                {
                    if (!(await SaveCcSettings(false)))
                    {
                        throw new ApplicationException("cc");
                    }
                    settingsSaved = true;
                }

                if (telveVia.MsHasChanged || isInstall) // ms saved and not cancelled
                {
                    if (!(await SaveMsSettings(false)))
                    {
                        throw new ApplicationException("ms");
                    }

                    settingsSaved = true;
                }
            }
            catch (ApplicationException ex)
            {
                // Keys map to tabs: "ms" and "is" both select main tab 1, with inner tab 1 or 3;
                // "mc", "cc" and "wc" select main tabs 2, 3 and 4. Only ApplicationException is
                // caught here, and a message with no matching key falls through to the error
                // dialog.
                switch (ex.Message)
                {
                    case "ms":
                        menuTabControl.SelectedIndex = 1;
                        msTabControl.SelectedIndex = 1;
                        break;
                    case "is":
                        menuTabControl.SelectedIndex = 1;
                        msTabControl.SelectedIndex = 3;
                        break;
                    case "mc":
                        menuTabControl.SelectedIndex = 2;
                        break;
                    case "cc":
                        menuTabControl.SelectedIndex = 3;
                        break;
                    case "wc":
                        menuTabControl.SelectedIndex = 4;
                        break;
                    default:
                        ShowErrorDialog("Settings Save Error", $"There was an error while applying the Manager settings.\r\nError: {ex.Message}", "");
                        break;
                }
                await LoadingMainWindow(false, null, true, "right", 0.25, 1000, false);
                // Returning here skips the firewall update and Close, leaving the user on the
                // failing tab to correct it.
                return;
            }

            // Reached only when every save needed has succeeded.
            await UpdateFirewallRules(true);
            await LoadingMainWindow(false, ((settingsSaved) ? "Settings Saved" : null), true, "right", 0.25, 1000, false);
            Close();
            return;
        }

        /// <summary>
        /// Closing still goes through Window_Closing, which may ask for confirmation while isSaving
        /// is set.
        /// </summary>
        private void cancelBtn_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Saves every section whatever its change flag, in the same order as OK but passing true
        /// to each save method, and leaves the window open.
        /// </summary>
        private async void applyBtn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                await LoadingMainWindow(true, "Applying settings...", true, "right", 0.25, 0, true);

                if (!(await SaveImageStoreSettings(true)))
                {
                    throw new ApplicationException("is");
                }

                if (!(await SaveMcSettings(true)))
                {
                    throw new ApplicationException("mc");
                }

                if (!(await SaveWcSettings(true)))
                {
                    throw new ApplicationException("wc");
                }

                if (!(await SaveCcSettings(true)))
                {
                    throw new ApplicationException("cc");
                }

                if (!(await SaveMsSettings(true)))
                {
                    throw new ApplicationException("ms");
                }

            }
            catch (Exception ex)
            {
                // Catches every exception, not only the section keys, so any other failure's
                // message reaches the error dialog through the default case.
                switch (ex.Message)
                {
                    case "ms":
                        menuTabControl.SelectedIndex = 1;
                        msTabControl.SelectedIndex = 1;
                        break;
                    case "is":
                        menuTabControl.SelectedIndex = 1;
                        msTabControl.SelectedIndex = 3;
                        break;
                    case "mc":
                        menuTabControl.SelectedIndex = 2;
                        break;
                    case "cc":
                        menuTabControl.SelectedIndex = 3;
                        break;
                    case "wc":
                        menuTabControl.SelectedIndex = 4;
                        break;
                    default:
                        ShowErrorDialog("Settings Save Error", $"There was an error while applying the Manager settings.\r\nError: {ex.Message}", "");
                        break;
                }
            }

            // Runs even after a failed save, because the catch block does not return; the firewall
            // rules are refreshed and the overlay is hidden either way.
            await UpdateFirewallRules(true);
            await LoadingMainWindow(false, null, true, "right", 0.25, 1000, false);
        }

        /// <summary>
        /// Selects all text when a box gains keyboard focus and nothing is selected yet, so typing
        /// replaces the old value.
        /// </summary>
        private void TextBox_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            var tb = sender as System.Windows.Controls.TextBox;

            if (tb?.SelectionLength == 0)
            {
                tb?.SelectAll();
            }
        }

        /// <summary>
        /// A one-shot handler: it selects all text once the mouse click that focused the box
        /// releases capture, then detaches itself so later clicks can place the caret normally.
        /// </summary>
        private void TextBox_LostMouseCapture(object sender, MouseEventArgs e)
        {
            var tb = sender as System.Windows.Controls.TextBox;
            // A drag selection leaves SelectionLength above zero, so a deliberate partial
            // selection made with the mouse is kept.
            if (tb?.SelectionLength == 0)
            {
                tb?.SelectAll();
            }

            tb.LostMouseCapture -= TextBox_LostMouseCapture;
        }

        /// <summary>
        /// Attaches the one-shot capture handler each time focus leaves, so the next click back
        /// into the box selects everything.
        /// </summary>
        private void TextBox_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            (sender as System.Windows.Controls.TextBox).LostMouseCapture += TextBox_LostMouseCapture;
        }

        private void PasswordBox_SelectAllText(object sender, RoutedEventArgs e)
        {
            var box = sender as PasswordBox;
            box?.SelectAll();
        }


        #endregion

        #region Ms

        #region [btn-Click/text_changed] (ms-advanced-tab)
        /// <summary>
        /// Lets the user pick the TFTP root folder. If the dialog is cancelled, SelectedPath still
        /// holds the value copied in, so the text box gets its old value back.
        /// </summary>
        private void msAdvTftpServerPathBtn_Click(object sender, RoutedEventArgs e)
        {
            using (var fbDiag = new System.Windows.Forms.FolderBrowserDialog())
            {
                fbDiag.SelectedPath = msAdvTftpServerPathText.Text;
                fbDiag.Description = "Select the TFTP root folder.\n\nDefault Path: " + telveVia.MsInstallationPath;
                fbDiag.ShowDialog();
                msAdvTftpServerPathText.Text = fbDiag.SelectedPath;
            }
        }
        #endregion

        #region [Checkbox_Change] (ms-advanced-tab)
        /// <summary>
        /// Enables or disables every Button, CheckBox, SingleUpDown, TextBlock and TextBox found by
        /// GetChildren under the file-overwrite panel, to match the upload check box.
        /// </summary>
        private void msAdvAllowFileUploadCheckBox_Changed(object sender, RoutedEventArgs e)
        {
            try
            {
                var getChildren = new ChildControls();

                var cb = (CheckBox)sender;

                // The type tests compare exact runtime types, so controls derived from these types
                // are left as they are.
                foreach (var item in getChildren.GetChildren(msAdvFileOverPanel, 2))
                {
                    if (item.GetType() == typeof(Button))
                    {
                        ((Button)item).IsEnabled = cb.IsChecked.Value;
                    }

                    if (item.GetType() == typeof(CheckBox))
                    {
                        ((CheckBox)item).IsEnabled = cb.IsChecked.Value;
                    }

                    if (item.GetType() == typeof(Xceed.Wpf.Toolkit.SingleUpDown))
                    {
                       ((Xceed.Wpf.Toolkit.SingleUpDown)item).IsEnabled = cb.IsChecked.Value;
                    }

                    if (item.GetType() == typeof(TextBlock))
                    {
                        ((TextBlock)item).IsEnabled = cb.IsChecked.Value;
                    }

                    if (item.GetType() == typeof(TextBox))
                    {
                        ((TextBox)item).IsEnabled = cb.IsChecked.Value;
                    }
                }

                // When uploads are turned off, the overwrite option is cleared as well as
                // disabled, so no overwrite setting stays on without uploads.
                if (cb.IsChecked.Value == false)
                {
                    msAdvFileOverwriteCheckBox.IsChecked = false;
                }

            }
            catch (Exception ex)
            {
                ShowErrorDialog("Settings Error", $"There was an error while setting the checkbox item.\n\nError: {ex.Message}", "");
            }
        }

        /// <summary>
        /// Applies the same exact-type enable/disable pass to the boot server panel, following this
        /// check box.
        /// </summary>
        private void msAdvBootSrvrCheckBox_Changed(object sender, RoutedEventArgs e)
        {
            try
            {
                var getChildren = new ChildControls();

                var cb = (CheckBox)sender;

                foreach (var item in getChildren.GetChildren(msAdvBootSrvrPanel, 2))
                {
                    if (item.GetType() == typeof(Button))
                    {
                        ((Button)item).IsEnabled = cb.IsChecked.Value;
                    }

                    if (item.GetType() == typeof(CheckBox))
                    {
                        ((CheckBox)item).IsEnabled = cb.IsChecked.Value;
                    }

                    if (item.GetType() == typeof(Xceed.Wpf.Toolkit.SingleUpDown))
                    {
                        ((Xceed.Wpf.Toolkit.SingleUpDown)item).IsEnabled = cb.IsChecked.Value;
                    }

                    if (item.GetType() == typeof(TextBlock))
                    {
                        ((TextBlock)item).IsEnabled = cb.IsChecked.Value;
                    }

                    if (item.GetType() == typeof(TextBox))
                    {
                        ((TextBox)item).IsEnabled = cb.IsChecked.Value;
                    }
                }
            }
            catch (Exception ex)
            {
                ShowErrorDialog("Settings Error", $"There was an error while setting the checkbox item.\n\nError: {ex.Message}", "");
            }
        }

        /// <summary>
        /// Applies the same pass to the TFTP panel inside the boot server section, following this
        /// check box.
        /// </summary>
        private void msAdvFtpSrvrEnableCheckBox_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var getChildren = new ChildControls();

                var cb = (CheckBox)sender;

                foreach (var item in getChildren.GetChildren(msAdvBootSrvrTftpPanel, 2))
                {
                    if (item.GetType() == typeof(Button))
                    {
                        ((Button)item).IsEnabled = cb.IsChecked.Value;
                    }

                    if (item.GetType() == typeof(CheckBox))
                    {
                        ((CheckBox)item).IsEnabled = cb.IsChecked.Value;
                    }

                    if (item.GetType() == typeof(Xceed.Wpf.Toolkit.SingleUpDown))
                    {
                        ((Xceed.Wpf.Toolkit.SingleUpDown)item).IsEnabled = cb.IsChecked.Value;
                    }

                    if (item.GetType() == typeof(TextBlock))
                    {
                        ((TextBlock)item).IsEnabled = cb.IsChecked.Value;
                    }

                    if (item.GetType() == typeof(TextBox))
                    {
                        ((TextBox)item).IsEnabled = cb.IsChecked.Value;
                    }
                }
            }
            catch (Exception ex)
            {
                ShowErrorDialog("Settings Error", $"There was an error while setting the checkbox item.\n\nError: {ex.Message}", "");
            }
        }
        #endregion

        /// <summary>
        /// Copies the relay code to the clipboard and briefly confirms it on the overlay.
        /// </summary>
        private async void msRelayCodeToClipboardButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Selects the text so the user can see what was copied; the clipboard receives the
                // full Text regardless of the selection.
                msRelayCodeText.SelectAll();
                Clipboard.SetText(msRelayCodeText.Text);
                await LoadingMainWindow(true, "Relay Code copied to clipboard", false, "right", 0, 0, false, 0.9);
                // Keeps the confirmation visible for 1.25 seconds before the overlay slides away.
                await Task.Delay(1250);
                await LoadingMainWindow(false, "", false, "left", 0.4, 0, true);
            }
            catch (Exception ex)
            {
                // Any failure is only logged; the user sees no dialog.
                Log.LogException(ex, true);
            }
        }

        #endregion

        #region ImageStore
        /// <summary>
        /// Updates the create/recreate button as the share path changes. Local paths enable it; UNC
        /// paths, and any exception raised while checking, disable it.
        /// </summary>
        private void imageStoreSharePath_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                var isUncPath = NetPath.IsUncPath(imageStoreSharePath.Text.Trim());
                if (!isUncPath)
                {
                    imageStoreRecreateBtn.IsEnabled = true;
                    // Recreate is offered only while the text matches the current saved share path
                    // and a share named ImageStore exists; any other local path is treated as a
                    // new share to create.
                    if (imageStoreSharePath.Text.Trim() == telveVia.MgrShareSettings.SharePath) // the current settings path
                    {
                        imageStoreRecreateBtn.Content = (NetShare.Exists("ImageStore")) ? "Recreate" : "Create";
                    }
                    else
                    {
                        imageStoreRecreateBtn.Content = "Create";
                    }
                }
                else
                {
                    imageStoreRecreateBtn.IsEnabled = false;
                }
            }
            catch (Exception)
            { imageStoreRecreateBtn.IsEnabled = false; }

        }

        private void imageStoreSharePathBtn_Click(object sender, RoutedEventArgs e)
        {
            using (var fbDiag = new System.Windows.Forms.FolderBrowserDialog())
            {
                fbDiag.SelectedPath = imageStoreSharePath.Text;
                // The dialog shows telveVia.ImageStoreSharePath as the default path hint. A
                // cancelled dialog writes the starting path back unchanged.
                fbDiag.Description = "Select the share path location.\n\nDefault Path: " + telveVia.ImageStoreSharePath;
                fbDiag.ShowDialog();
                imageStoreSharePath.Text = fbDiag.SelectedPath;
            }
        }

        private void imageStoreUsername_TextChanged(object sender, TextChangedEventArgs e)
        {
        }

        /// <summary>
        /// Warns once per session when either password contains a character outside letters,
        /// digits, space and !@#$%^&amp;*-_.
        /// </summary>
        private void imageStorePassword_Validation(object sender, RoutedEventArgs e)
        {
            // The settingsHasLoaded check keeps the loaded values from triggering the warning, and
            // the flag stops it from repeating.
            if (settingsHasLoaded && imgStorePWSpecialCharHasWarned == false)
            {
                // The pattern is anchored with *, so an empty password matches. For example,
                // "pa$$word" passes, while "pass+word" fails because of the plus sign.
                var rx = new Regex("^[a-zA-Z0-9 !@#$%^&*\\-_]*$");

                if (!(rx.IsMatch(imageStorePassword.Password)))
                {
                    ShowErrorDialog("Special Character Warning", "Please note that using special characters for passwords could result in a failure to connect to the specified share path.", "");
                    imgStorePWSpecialCharHasWarned = true;
                }
                else if (!(rx.IsMatch(imageStorePasswordConfirm.Password)))
                {
                    ShowErrorDialog("Special Character Warning", "Please note that using special characters for passwords could result in a failure to connect to the specified share path.", "");
                    imgStorePWSpecialCharHasWarned = true;
                }
            }
        }

        /// <summary>
        /// Shows the overlay and waits 500 ms before testing the share path, then hides the overlay
        /// with "Complete".
        /// </summary>
        private async void imageStoreTestBtn_Click(object sender, RoutedEventArgs e)
        {
           await LoadingMainWindow(true, "Testing Share Path...", true, "right", 0.25, 0, true);
           await Task.Delay(500);
           await TestImageStoreSettings();
           await LoadingMainWindow(false, "Complete", true, "left", 0.4, 0, true);
        }

        /// <summary>
        /// Shows the overlay and waits 500 ms before recreating the share, then hides the overlay
        /// with "Complete".
        /// </summary>
        private async void imageStoreRecreateBtn_Click(object sender, RoutedEventArgs e)
        {
            await LoadingMainWindow(true, "Recreating Share Path...", true, "right", 0.25, 0, true);
            await Task.Delay(500);
            await RecreateImageStoreSettings();
            await LoadingMainWindow(false, "Complete", true, "left", 0.4, 0, true);
        }

        #endregion

        #region Cc

        /// <summary>
        /// Toggles the internal-access panel to match this check box; when it is cleared, the
        /// internal option is cleared too.
        /// </summary>
        private void ccWcDisableExternal_Changed(object sender, RoutedEventArgs e)
        {
            var getChildren = new ChildControls();

            var cb = (CheckBox)sender;

            foreach (var item in getChildren.GetChildren(ccWcEnableInternalPanel, 2))
            {
                if (item.GetType() == typeof(Button))
                {
                    ((Button)item).IsEnabled = cb.IsChecked.Value;
                }

                if (item.GetType() == typeof(CheckBox))
                {
                    ((CheckBox)item).IsEnabled = cb.IsChecked.Value;
                }

                if (item.GetType() == typeof(Xceed.Wpf.Toolkit.SingleUpDown))
                {
                    ((Xceed.Wpf.Toolkit.SingleUpDown)item).IsEnabled = cb.IsChecked.Value;
                }

                if (item.GetType() == typeof(TextBlock))
                {
                    ((TextBlock)item).IsEnabled = cb.IsChecked.Value;
                }

                if (item.GetType() == typeof(TextBox))
                {
                    ((TextBox)item).IsEnabled = cb.IsChecked.Value;
                }
            }

            if (cb.IsChecked.Value == false)
            {
                ccWcEnableInternal.IsChecked = false;
            }

            // Calls the internal handler directly so the port panel follows the new state even
            // when IsChecked was already false and so raised no event.
            ccWcEnableInternal_Changed(ccWcEnableInternal, e);
        }

        /// <summary>
        /// Enables or disables the internal port panel's controls to match the internal check box.
        /// There is no try/catch, so a null IsChecked throws out of the handler.
        /// </summary>
        private void ccWcEnableInternal_Changed(object sender, RoutedEventArgs e)
        {
            var getChildren = new ChildControls();

            var cb = (CheckBox)sender;

            foreach (var item in getChildren.GetChildren(ccWcInternalPortPanel, 2))
            {
                if (item.GetType() == typeof(Button))
                {
                    ((Button)item).IsEnabled = cb.IsChecked.Value;
                }

                if (item.GetType() == typeof(CheckBox))
                {
                    ((CheckBox)item).IsEnabled = cb.IsChecked.Value;
                }

                if (item.GetType() == typeof(Xceed.Wpf.Toolkit.SingleUpDown))
                {
                    ((Xceed.Wpf.Toolkit.SingleUpDown)item).IsEnabled = cb.IsChecked.Value;
                }

                if (item.GetType() == typeof(TextBlock))
                {
                    ((TextBlock)item).IsEnabled = cb.IsChecked.Value;
                }

                if (item.GetType() == typeof(TextBox))
                {
                    ((TextBox)item).IsEnabled = cb.IsChecked.Value;
                }
            }
        }

        /// <summary>
        /// Toggles the on-demand port range controls to match this check box.
        /// </summary>
        private void ccEnableOnDemandPort_Changed(object sender, RoutedEventArgs e)
        {
            var getChildren = new ChildControls();

            var cb = (CheckBox)sender;

            foreach (var item in getChildren.GetChildren(ccAdvOnDemandPortPanel, 2))
            {
                if (item.GetType() == typeof(Button))
                {
                    ((Button)item).IsEnabled = cb.IsChecked.Value;
                }

                if (item.GetType() == typeof(CheckBox))
                {
                    ((CheckBox)item).IsEnabled = cb.IsChecked.Value;
                }

                if (item.GetType() == typeof(Xceed.Wpf.Toolkit.SingleUpDown))
                {
                    ((Xceed.Wpf.Toolkit.SingleUpDown)item).IsEnabled = cb.IsChecked.Value;
                }

                if (item.GetType() == typeof(TextBlock))
                {
                    ((TextBlock)item).IsEnabled = cb.IsChecked.Value;
                }

                if (item.GetType() == typeof(TextBox))
                {
                    ((TextBox)item).IsEnabled = cb.IsChecked.Value;
                }
            }
        }

        /// <summary>
        /// Keeps start plus count within the start spinner's Maximum by pulling the start value
        /// down. For example, with maximum 65535 and count 10, setting start to 65530 gives a sum
        /// of 65540, so start becomes 65525.
        /// </summary>
        private void ccOnDportStartSpinner_ValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            var thisobj = (Xceed.Wpf.Toolkit.SingleUpDown)sender;
            var sibobj = ccOnDportCountSpinner;

            // Either reference can be null if a value change fires before the sibling spinner
            // field is assigned, so the check is skipped then.
            if ((thisobj != null) && (sibobj != null))
            {
                var thisMax = (int)thisobj.Maximum;
                // Casting a null spinner Value to int throws, so both spinners are expected to
                // hold values here.
                var thisVal = (int)thisobj.Value;
                var sibVal = (int)sibobj.Value;

                if ((thisVal + sibVal) > thisMax)
                {
                    thisobj.Value = thisMax - sibVal;
                }
            }
        }

        /// <summary>
        /// Keeps start plus count within the start spinner's Maximum by lowering the count by one
        /// step at a time.
        /// </summary>
        private void ccOnDportCountSpinner_ValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            var thisobj = (Xceed.Wpf.Toolkit.SingleUpDown)sender;
            var sibobj = ccOnDportStartSpinner;

            if ((sibobj != null) && (thisobj != null))
            {
                var sibMax = (int)sibobj.Maximum;
                var thisMax = (int)thisobj.Maximum;
                var sibVal = (int)sibobj.Value;
                var thisVal = (int)thisobj.Value;

                // For example, with start 65530 and maximum 65535, a count of 10 is lowered to 9.
                // If the spinner raises ValueChanged for that assignment, the handler runs again
                // and keeps stepping down until the count is 5.
                if ((sibVal + thisVal) > sibMax)
                {
                    thisobj.Value = thisVal - 1;
                }
            }

        }

        /// <summary>
        /// Same exact-type enable/disable pass over the server panel, which also covers ComboBox
        /// controls.
        /// </summary>
        private void wcAdvCcSrvrCheckBox_Changed(object sender, RoutedEventArgs e)
        {
            try
            {
                var getChildren = new ChildControls();

                var cb = (CheckBox)sender;

                foreach (var item in getChildren.GetChildren(wcAdvCcSrvrPanel, 2))
                {
                    if (item.GetType() == typeof(Button))
                    {
                        ((Button)item).IsEnabled = cb.IsChecked.Value;
                    }

                    if (item.GetType() == typeof(CheckBox))
                    {
                        ((CheckBox)item).IsEnabled = cb.IsChecked.Value;
                    }

                    if (item.GetType() == typeof(Xceed.Wpf.Toolkit.SingleUpDown))
                    {
                        ((Xceed.Wpf.Toolkit.SingleUpDown)item).IsEnabled = cb.IsChecked.Value;
                    }

                    if (item.GetType() == typeof(TextBlock))
                    {
                        ((TextBlock)item).IsEnabled = cb.IsChecked.Value;
                    }

                    if (item.GetType() == typeof(TextBox))
                    {
                        ((TextBox)item).IsEnabled = cb.IsChecked.Value;
                    }

                    if (item.GetType() == typeof(ComboBox))
                    {
                        ((ComboBox)item).IsEnabled = cb.IsChecked.Value;
                    }
                }
            }
            catch (Exception ex)
            {
                ShowErrorDialog("Settings Error", $"There was an error while setting the checkbox item.\n\nError: {ex.Message}", "");
            }
        }


        #endregion

        /// <summary>
        /// Copies the system info panel to the clipboard; failures show the full exception text.
        /// </summary>
        private async void sysInfo_CopyToClipBdBtn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                await CopyUIElementToClipboard(sysInfo_panel);
            }
            catch (Exception ex)
            {
                ShowErrorDialog("System Info", $"There was an error while gathering the system information.\r\nError: {ex.ToString()}", "OK");
            }
        }

        /// <summary>
        /// Fills in the system info on demand; failures show the full exception text.
        /// </summary>
        private async void sysInfo_GetInfoBtn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                await SystemInfo_Populate();
            }
            catch (Exception ex)
            {
                ShowErrorDialog("System Info", $"There was an error while gathering the system information.\r\nError: {ex.ToString()}", "OK");
            }
        }

        /// <summary>
        /// Resolves the discovery SRV records over UDP and TCP for two suffixes and writes each
        /// result to the console. The first suffix is the domain name from IPGlobalProperties; the
        /// second comes from DnsSrvHelper.GetDnsSuffix.
        /// </summary>
        public void TestDNS()
        {
            try
            {
                var ipProps = IPGlobalProperties.GetIPGlobalProperties();
                var actualDnsSuffix = ipProps.DomainName.ToString();
                var insertDnsSuffix = DnsSrvHelper.GetDnsSuffix();
                var srvLookup = "_tzmgr_discovery._udp." + actualDnsSuffix;
                Console.WriteLine($"\"{srvLookup}\": {DnsSrvHelper.ResolveSrvRecord(srvLookup, actualDnsSuffix)}");
                srvLookup = "_tzmgr_discovery._tcp." + actualDnsSuffix;
                Console.WriteLine($"\"{srvLookup}\": {DnsSrvHelper.ResolveSrvRecord(srvLookup, actualDnsSuffix)}");
                srvLookup = "_tzmgr_discovery._udp." + insertDnsSuffix;
                Console.WriteLine($"\"{srvLookup}\": {DnsSrvHelper.ResolveSrvRecord(srvLookup, insertDnsSuffix)}");
                srvLookup = "_tzmgr_discovery._tcp." + insertDnsSuffix;
                Console.WriteLine($"\"{srvLookup}\": {DnsSrvHelper.ResolveSrvRecord(srvLookup, insertDnsSuffix)}");
            }
            catch (Exception ex)
            {
                // Exceptions are only written to the console; nothing is shown in the UI.
                Console.WriteLine(ex.ToString());
            }
        }

        /// <summary>
        /// Loads settings behind the overlay and syncs the dependent panels. It then resets the
        /// change flags and snapshots the model, and only after that starts tracking user edits.
        /// </summary>
        private async void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                await LoadingMainWindow(true, "Loading...", false, "left", 0.4, 0, true);

                // sets initial values
                CheckArgTabOverride();
                InitSettings();
                InitTabs();
                InitBindings();

                // enables create/re-create image store btn for local paths
                var isUncPath = NetPath.IsUncPath(telveVia.ImageStoreSharePath);
                if (!isUncPath)
                {
                    imageStoreRecreateBtn.IsEnabled = true;
                    imageStoreRecreateBtn.Content = (NetShare.Exists("ImageStore")) ? "Recreate" : "Create";
                }
                else
                {
                    imageStoreRecreateBtn.IsEnabled = false;
                }

                if (string.IsNullOrWhiteSpace(telveVia.ImageStoreUsername))
                {
                    imageStoreUsername.Text = $"{Environment.UserDomainName}\\{Environment.UserName}";
                }

                // Calls each check-box handler directly so every dependent panel's enabled state
                // matches the loaded check values, whether or not a Checked event fired while
                // loading.
                msAdvAllowFileUploadCheckBox_Changed(msAdvAllowFileUploadCheckBox, e);
                msAdvBootSrvrCheckBox_Changed(msAdvBootSrvrCheckBox, e);
                msAdvFtpSrvrEnableCheckBox_Click(msAdvFtpSrvrEnableCheckBox, e);
                ccWcDisableExternal_Changed(ccWcDisableExternal, e);
                ccEnableOnDemandPort_Changed(ccEnableOnDemandPort, e);
                wcAdvCcSrvrCheckBox_Changed(wcAdvCcSrvrCheckBox, e);

                // from here on, changes are assumed to be deliberate user changes
                telveVia.ImageStoreHasChanged = isInstall;
                // Loading and the handler calls above can set change flags; clearing them means OK
                // saves only what the user changes later. ImageStoreHasChanged follows isInstall
                // instead, so an install marks the image store as changed.
                telveVia.CcHasChanged = false;
                telveVia.CcPortHasChanged = false;
                telveVia.CcWcInternalPortHasChanged = false;
                telveVia.WcHasChanged = false;
                telveVia.WcPortHasChanged = false;
                telveVia.CheckForMissingCcValues();
                // A clone of the model taken after the reset gives later code a baseline to
                // compare against.
                previousTelveVia = (TelveVia)telveVia.Clone();

                // In firewall-only mode the OK path runs at once. It saves any section flagged as
                // changed (all of them during an install), updates the firewall and closes, while
                // the loading overlay is still up.
                if (isUpdateFwOnly)
                {
                    settingsHasLoaded = true;
                    okBtn_Click(null, null);
                    return;
                }

                await LoadingMainWindow(false, null, true, "left", 0.25, 2000, true);
                // Not awaited, so the window becomes usable while system info is gathered.
                SystemInfo_Populate();
                
                settingsHasLoaded = true;
                // Subscribed last, so property changes made during loading never reach
                // TelveVia_PropertyChanged.
                telveVia.PropertyChanged += TelveVia_PropertyChanged;
            }
            catch (Exception ex)
            {
                ShowErrorDialog("Load Error", $"There was an error while loading the settings tool.\nError:" + ex.Message, "", true);
            }
        }

        /// <summary>
        /// Asks for confirmation only while a save is running; answering No cancels the close.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            var result = true;

            if (isSaving)
            {
                result = ShowYesNoDialog("Warning", "Settings are currently being applied! If you quit now, settings might become corrupt. Are you sure you want to quit?", "Yes", "No");
            }

            if (!result)
            {
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Sets HasSaved and persists the application settings on every close, including Cancel.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            Properties.Settings.Default.HasSaved = true;
            Properties.Settings.Default.Save();
        }

        /// <summary>
        /// Shows the privacy dialog and asks for a save location, then writes the system info
        /// sections to a text file on a worker thread.
        /// </summary>
        private async void MenuItem_Export_System_Info_Click(object sender, RoutedEventArgs e)
        {
            var hasError = false;
            try
            {
                await LoadingMainWindow(true, "Exporting System Info...", true, "right", 0.25, 0, true);

                var privacyDiag = new PrivacyInfoDialog
                {
                    Owner = this
                };
                privacyDiag.ShowDialog();

                var sfDialog = new System.Windows.Forms.SaveFileDialog();
                sfDialog.Filter = "All files (*.*)|*.*|Text Files (*.txt)|*.txt";
                // FilterIndex is 1-based, so 2 preselects the Text Files entry.
                sfDialog.FilterIndex = 2;
                sfDialog.RestoreDirectory = true;
                sfDialog.DefaultExt = ".txt";
                sfDialog.InitialDirectory = @"C:\temp\Export Testing";
                sfDialog.Title = "Export System Info";
                // Slashes from the culture's short date are replaced because they are not allowed
                // in file names.
                sfDialog.FileName = $"System_Info_" + DateTime.Now.ToShortDateString().Replace("/", "_");

                if (sfDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    // The text is built and written off the UI thread and reads sysInfoItems from
                    // there; each section is written as Key: Value lines.
                    await Task.Run(() =>
                    {
                        var saveFile =
                        sfDialog.OpenFile();
                        var output = "Version Information:";
                        output += "\n";
                        foreach (var item in this.sysInfoItems.ComponentVersionInfo)
                        {
                            output += $"{item.Key}: {item.Value}";
                            output += "\n";
                        }

                        output += "\n";
                        output += "\nOperating System Information:";
                        output += "\n";
                        foreach (var item in this.sysInfoItems.OSInfo)
                        {
                            output += $"{item.Key}: {item.Value}";
                            output += "\n";
                        }

                        output += "\n";
                        output += "\nHardware Information:";
                        output += "\n";
                        foreach (var item in this.sysInfoItems.HWInfo)
                        {
                            output += $"{item.Key}: {item.Value}";
                            output += "\n";
                        }

                        output += "\n";
                        output += "\nHost Information:";
                        output += "\n";
                        foreach (var item in this.sysInfoItems.HostInfo)
                        {
                            output += $"{item.Key}: {item.Value}";
                            output += "\n";
                        }
                        output += ("\n");
                        // TaskIsCreated reports whether the named task exists, and its result is
                        // written as text.
                        output += $"Manager 5 Database Maintenance: {this.TaskIsCreated("Manager 5 Database Maintenance")}";
                        output += ("\n");
                        output += $"Manager 5 Create Image: {this.TaskIsCreated("Manager 5 Create Image")}";
                        output += ("\n");
                        output += ("\nNetwork Adapter Connection Information:");
                        output += ("\n");
                        foreach (var item in this.sysInfoItems.NetworkAdapterInfo)
                        {
                            output += $"{item.Key}: {item.Value}";
                            output += ("\n");
                        }
                        output += ("\n");
                        output += ("\nNetwork Adapter Internet Address:");
                        output += ("\n");
                        foreach (var item in this.sysInfoItems.NetworkPublicInfo)
                        {
                            output += $"{item.Key}: {item.Value}";
                            output += ("\n");
                        }

                        var fileContents = output;
                        if (saveFile != null)
                        {
                            // Disposing the writer also closes the stream returned by OpenFile.
                            using (var writer = new StreamWriter(saveFile))
                            {
                                writer.Write(fileContents);
                            }
                        }
                    });
                }
                // The return still runs the finally block, so the overlay is hidden with
                // "Complete", including when the save dialog was cancelled.
                return;
            }
            catch (Exception ex)
            {
                ShowErrorDialog("Export System Error", "There was an error while exporting the system info.\r\n\r\n" + ex.Message, "");
                hasError = true;
            }
            finally
            {
#pragma warning disable 4014 // Ensure window closes after exception is shown 
                LoadingMainWindow(false, (hasError) ? "Export Error" : "Complete", true, "right", 0.25, 1000, false);
#pragma warning restore 4014
            }
        }

        /// <summary>
        /// Shows the about dialog with the file version read from the running assembly's file.
        /// </summary>
        private void MenuItem_Click_About(object sender, RoutedEventArgs e)
        {
            var aboutDiag = new AboutDialog(null);
            var assemblyVersion = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location);
            aboutDiag.AboutVersion = assemblyVersion.FileVersion;

            aboutDiag.Owner = this;
            aboutDiag.ShowDialog();
        }
    }
}
