using System.Windows;
using System.Windows.Markup;

namespace WelneLor {
    public partial class MainWindow {
        // the Trust Center tab's controls (declared from their uses)
        internal System.Windows.Controls.TextBlock tccServiceStatus;

        public void InitializeComponent() => XamlPage.Load( this, ref _contentLoaded, "mainwindow.xaml" );
        void IComponentConnector.Connect( int id, object target ) {
            // MainWindow.xaml is missing, so its connection ids are unknown: named elements go to the field of their name.
            if( target is FrameworkElement element && !string.IsNullOrEmpty( element.Name ) )
                GetType().GetField( element.Name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic )?.SetValue( this, target );
        }
    }

    public partial class TccAdvanced : IComponentConnector {
        internal System.Windows.Controls.TextBlock HeaderText;
        internal System.Windows.Controls.Button tccResetSessionKey, okBtn, cancelBtn;
        private bool _contentLoaded;
        public void InitializeComponent() => XamlPage.Load( this, ref _contentLoaded, "tccadvanced.xaml" );
        void IComponentConnector.Connect( int id, object target ) {
            switch( id ) {
                case 1: HeaderText = (System.Windows.Controls.TextBlock)target; break;
                case 2: tccResetSessionKey = (System.Windows.Controls.Button)target; tccResetSessionKey.Click += TccResetSessionKeyBtn_Click; break;
                case 3: okBtn = (System.Windows.Controls.Button)target; okBtn.Click += OkButton_Click; break;
                case 4: cancelBtn = (System.Windows.Controls.Button)target; cancelBtn.Click += CancelButton_Click; break;
            }
        }
    }

    public partial class TccCompleteInstall : IComponentConnector {
        internal System.Windows.Controls.TextBlock HeaderText, tccPasswordConfirmWarning, tccResultText, tccServiceStatus;
        internal System.Windows.Controls.TextBox tccInitialPassword, tccPasswordClearText, tccConfirmClearText;
        internal System.Windows.Controls.PasswordBox tccPassword, tccPasswordConfirm;
        internal System.Windows.Controls.Image tccshowpw1, tcchidepw1, tccshowpw2, tcchidepw2;
        internal System.Windows.Controls.Button tccShowPasswordBtn, tccShowConfirmBtn, tccApplyAndRestartBtn, okBtn, cancelBtn;
        internal System.Windows.Controls.StackPanel tccRestartResultPanel;
        private bool _contentLoaded;
        public void InitializeComponent() => XamlPage.Load( this, ref _contentLoaded, "tcccompleteinstall.xaml" );
        void IComponentConnector.Connect( int id, object target ) {
            switch( id ) {
                case 1: var w = (Window)target; w.Loaded += Window_Loaded; w.Closing += Window_Closing; w.Closed += Window_Closed; break;
                case 2: HeaderText = (System.Windows.Controls.TextBlock)target; break;
                case 3: tccInitialPassword = (System.Windows.Controls.TextBox)target; tccInitialPassword.GotFocus += TextBox_SelectAllText; tccInitialPassword.TextChanged += tccInitialPassword_Changed; break;
                case 4: tccPasswordClearText = (System.Windows.Controls.TextBox)target; break;
                case 5: tccPassword = (System.Windows.Controls.PasswordBox)target; tccPassword.PasswordChanged += tccPassword_PasswordChanged; tccPassword.GotFocus += PasswordBox_SelectAllText; break;
                case 6: tccshowpw1 = (System.Windows.Controls.Image)target; break;
                case 7: tcchidepw1 = (System.Windows.Controls.Image)target; break;
                case 8: tccShowPasswordBtn = (System.Windows.Controls.Button)target; tccShowPasswordBtn.PreviewMouseDown += TccShowPw1_PreviewMouseDown; tccShowPasswordBtn.PreviewMouseUp += TccShowPw1_PreviewMouseUp; break;
                case 9: tccConfirmClearText = (System.Windows.Controls.TextBox)target; break;
                case 10: tccPasswordConfirm = (System.Windows.Controls.PasswordBox)target; tccPasswordConfirm.PasswordChanged += tccPassword_PasswordChanged; tccPasswordConfirm.GotFocus += PasswordBox_SelectAllText; break;
                case 11: tccshowpw2 = (System.Windows.Controls.Image)target; break;
                case 12: tcchidepw2 = (System.Windows.Controls.Image)target; break;
                case 13: tccShowConfirmBtn = (System.Windows.Controls.Button)target; tccShowConfirmBtn.PreviewMouseDown += TccShowPw2_PreviewMouseDown; tccShowConfirmBtn.PreviewMouseUp += TccShowPw2_PreviewMouseUp; break;
                case 14: tccPasswordConfirmWarning = (System.Windows.Controls.TextBlock)target; break;
                case 15: tccApplyAndRestartBtn = (System.Windows.Controls.Button)target; tccApplyAndRestartBtn.Click += tccApplyAndRestartBtn_Click; break;
                case 16: tccRestartResultPanel = (System.Windows.Controls.StackPanel)target; break;
                case 17: tccResultText = (System.Windows.Controls.TextBlock)target; break;
                case 18: tccServiceStatus = (System.Windows.Controls.TextBlock)target; break;
                case 19: okBtn = (System.Windows.Controls.Button)target; okBtn.Click += OkButton_Click; break;
                case 20: cancelBtn = (System.Windows.Controls.Button)target; cancelBtn.Click += CancelButton_Click; break;
            }
        }
    }
}
