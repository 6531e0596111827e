/*
 * Edits Trust Center passwords on a copy of the caller's TelveVia, so typing in the dialog leaves
 * the caller's settings alone until the apply button copies the values into the owning
 * MainWindow's TelveVia. Bindings are created on Loaded, and the change handlers ignore events
 * until that is done. A one-second timer mirrors the owner's service-status text into this dialog
 * until the window closes. The window refuses to close unless it was cancelled or the two
 * new-password boxes match. Applying saves, deletes the SA key and restarts the service through
 * the owner, in that order.
 */
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Threading;
using Brimelio.Manager.Toolkit;

namespace WelneLor
{
    /// <summary>
    /// Interaction logic for TccCompleteInstall.xaml
    /// </summary>
    public partial class TccCompleteInstall : Window
    {
        /// <summary>
        /// Working copy bound to the dialog's controls; the caller's instance is reached only
        /// through main.
        /// </summary>
        public TelveVia telveVia_;
        public MainWindow main;
        /// <summary>
        /// Stays false until InitBindings finishes, so change events raised while bindings are
        /// first attached are ignored.
        /// </summary>
        internal bool settingsHasLoaded = false;
        internal bool pwdIsDifferent = false;
        protected string thisTcPassword = "";
        protected string thisTcPasswordConfirm = "";
        /// <summary>
        /// Static, so it holds the timer of the most recently constructed dialog, and Window_Closed
        /// stops whichever timer the field holds then.
        /// </summary>
        private static DispatcherTimer tccStatusTimer;
        private int counter = 0;

        public TccCompleteInstall(TelveVia tzSetting_in, MainWindow owner = null)
        {
            telveVia_ = tzSetting_in.Copy();
            main = owner;
            // Both fields start from the caller's current password, so the boxes match when the
            // dialog opens and it can be closed straight away.
            thisTcPassword = tzSetting_in.TcPassword;
            thisTcPasswordConfirm = tzSetting_in.TcPassword;
            InitializeComponent();
            Owner = owner ?? Application.Current.MainWindow;

            tccStatusTimer = new DispatcherTimer();
            tccStatusTimer.Interval = TimeSpan.FromSeconds(1);
            tccStatusTimer.Tick += OnTccStatusEvent;
            tccStatusTimer.Start();
        }

        private void OnTccStatusEvent(object sender, System.EventArgs e)
        {
            if (main == null)
            {
                return;
            }
            tccServiceStatus.Text = main.tccServiceStatus.Text;
        }

        public string ThisTcPassword
        {
            get { return thisTcPassword; }
            set
            {
                // Null and unchanged values are ignored, so a binding that pushes null cannot
                // clear the stored password.
                if (value != null && thisTcPassword != value)
                {
                    thisTcPassword = value;
                }
            }
        }

        public string ThisTcPasswordConfirm
        {
            get { return thisTcPasswordConfirm; }
            set
            {
                if (value != null && thisTcPasswordConfirm != value)
                {
                    thisTcPasswordConfirm = value;
                }
            }
        }
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            InitBindings();
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // DialogResult is null when the window is closed from the title bar, so that path is
            // allowed only when the passwords match; for example, "abc" against "abd" keeps the
            // window open.
            bool allow = false;
            if (DialogResult == false)
            {
                allow = true;
            }
            if (tccPassword.Password == tccPasswordConfirm.Password)
            {
                allow = true;
            }

            if (allow == false)
            {
                e.Cancel = true;
            }
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            // Stopping and detaching here ends the status polling that the constructor started;
            // otherwise the timer keeps ticking after the window is gone.
            tccStatusTimer.Stop();
            tccStatusTimer.Tick -= OnTccStatusEvent;
            // Only an OK close with an owner is checked; a difference in either password from the
            // owner's stored values flags the working copy, not the owner's instance.
            if (DialogResult == true && main != null)
            {
                if (main.telveVia.TcTempPassword != telveVia_.TcTempPassword || main.telveVia.TcPassword != ThisTcPassword)
                {
                    telveVia_.TccHasChanged = true;
                }
            }
            
        }

        internal void InitBindings()
        {
            // The initial password binds to the working copy, while the two new-password boxes
            // bind to this window's properties so they can be compared before anything is copied
            // out.
            Binding tzinitpw = new Binding("TcTempPassword") { Source = telveVia_, Mode = BindingMode.TwoWay };
            tccInitialPassword.SetBinding(Secure.PasswordProperty, tzinitpw);
            Binding tzpw1 = new Binding("ThisTcPassword") { Source = this, Mode = BindingMode.TwoWay };
            tccPassword.SetBinding(Secure.PasswordProperty, tzpw1);
            Binding tzpw2 = new Binding("ThisTcPasswordConfirm") { Source = this, Mode = BindingMode.TwoWay };
            tccPasswordConfirm.SetBinding(Secure.PasswordProperty, tzpw2);
            Binding tzPwStatus = new Binding("TccPasswordConfirmWarning") { Source = telveVia_, Mode = BindingMode.TwoWay };
            tccPasswordConfirmWarning.SetBinding(UIElement.VisibilityProperty, tzPwStatus);
            Binding tzServiceStatus = new Binding("TccServiceStatus") { Source = telveVia_, Mode = BindingMode.TwoWay };
            tccServiceStatus.SetBinding(TextBlock.TextProperty, tzServiceStatus);
            // Set last, so the change handlers start reacting only once every binding is in place.
            settingsHasLoaded = true;
        }

        private void TextBox_SelectAllText(object sender, RoutedEventArgs e)
        {
            TextBox tb = sender as TextBox;
            if (tb != null)
            {
                tb.SelectAll();
            }
        }

        private void PasswordBox_SelectAllText(object sender, RoutedEventArgs e)
        {
            PasswordBox tb = sender as PasswordBox;
            if (tb != null)
            {
                tb.SelectAll();
            }
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            Close();
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }

        private void TccShowPw1_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // While the mouse is held down the masked box is swapped for a plain-text box filled
            // with the current password; the matching MouseUp handler swaps them back.
            tccshowpw1.Visibility = Visibility.Hidden;
            tcchidepw1.Visibility = Visibility.Visible;
            tccPasswordClearText.Text = tccPassword.Password;
            tccPasswordClearText.Visibility = Visibility.Visible;
            tccPassword.Visibility = Visibility.Hidden;
        }

        private void TccShowPw1_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            tccshowpw1.Visibility = Visibility.Visible;
            tcchidepw1.Visibility = Visibility.Hidden;
            tccPasswordClearText.Visibility = Visibility.Hidden;
            tccPassword.Visibility = Visibility.Visible;
        }

        private void tccInitialPassword_Changed(object sender, RoutedEventArgs e)
        {
            if (settingsHasLoaded)
            {
                // The sender is cast to TextBox, so this handler must be attached to a TextBox; a
                // different sender type throws here.
                telveVia_.TcTempPassword = ((TextBox)sender).Text;
                if (telveVia_.TcTempPassword.IsEmpty())
                {
                    Console.WriteLine("TcTempPassword empty");
                }
                else
                {
                    Console.WriteLine("TcTempPassword set");
                }
            }
        }

        private void tccPassword_PasswordChanged(object sender, RoutedEventArgs e)
        {
            if (settingsHasLoaded)
            {
                // Only the working copy's match flag is updated; the close guard and the apply
                // button compare the boxes again themselves.
                if (tccPassword.Password != tccPasswordConfirm.Password)
                {
                    telveVia_.TccPasswordsMatch = false;
                }
                else
                {
                    telveVia_.TccPasswordsMatch = true;
                }
            }
        }

        private void TccShowPw2_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            tccshowpw2.Visibility = Visibility.Hidden;
            tcchidepw2.Visibility = Visibility.Visible;
            tccConfirmClearText.Text = tccPasswordConfirm.Password;
            tccConfirmClearText.Visibility = Visibility.Visible;
            tccPasswordConfirm.Visibility = Visibility.Hidden;
        }

        private void TccShowPw2_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            tccshowpw2.Visibility = Visibility.Visible;
            tcchidepw2.Visibility = Visibility.Hidden;
            tccConfirmClearText.Visibility = Visibility.Hidden;
            tccPasswordConfirm.Visibility = Visibility.Visible;
        }

        private async void tccApplyAndRestartBtn_Click(object sender, RoutedEventArgs e)
        {
            // An empty initial password takes precedence in the message: with mismatched passwords
            // and an empty initial password, the user is asked for the initial password.
            if ((tccPassword.Password != tccPasswordConfirm.Password) || (telveVia_.TcTempPassword.IsEmpty()))
            {
                string errMsg = "New Password and Confirm Password do not match.";
                if (telveVia_.TcTempPassword.IsEmpty())
                {
                    errMsg = "Please enter the Initial Password.";
                }
                MessageBox.Show(errMsg, "Complete Trust Center Install", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
            else if (main != null)
            {
                main.telveVia.TcTempPassword = telveVia_.TcTempPassword;
                main.telveVia.TcPassword = ThisTcPassword;
                main.telveVia.TccHasChanged = true;
                main.telveVia.TccIsInstalled = true;
                // Settings are saved before the SA key is deleted and the service restarted, so
                // the restart runs after the new passwords are stored.
                await main.SaveTccSettings(false);
                main.telveVia.DeleteSaKey();
                
                // The loading overlay is shown around the restart, and the half-second delay comes
                // before RestartTCC is called.
                await main.LoadingMainWindow(true, "Restarting TCC Service...", true, "right", 0.25);
                await Task.Delay(500);
                await main.RestartTCC();
                await main.LoadingMainWindow(false, "Complete", true, "left", 0.4);
                // Clears the working copy's flag after the restart, so a later OK close sets it
                // again only if the values still differ from main's.
                telveVia_.TccHasChanged = false;
            }
        }

        
    }
}
