using System.Windows;
using System.Windows.Markup;

namespace WelneLor {
    public partial class MainWindow {
        // the Trust Center tab's controls (declared from their uses)
        internal System.Windows.Controls.TextBlock tccServiceStatus;

        public void InitializeComponent() => XamlPage.Load( this, ref _contentLoaded, "mainwindow.xaml" );
        void IComponentConnector.Connect( int id, object target ) {
            // Named elements go to the field of their name (the two transforms, which have no Name, by id); the event attributes of
            // MainWindow.xaml are attached by the connection id the XAML compiler gives (document order of the elements that have
            // an x:Name or an event attribute).
            if( target is FrameworkElement element && !string.IsNullOrEmpty( element.Name ) )
                GetType().GetField( element.Name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic )?.SetValue( this, target );
            switch( id ) {
                case 1: ((WelneLor.MainWindow)(target)).Loaded += new System.Windows.RoutedEventHandler(this.Window_Loaded); ((WelneLor.MainWindow)(target)).Closing += new System.ComponentModel.CancelEventHandler(this.Window_Closing); ((WelneLor.MainWindow)(target)).Closed += new System.EventHandler(this.Window_Closed); break;
                case 4: this.loadingPanelTransform = ((System.Windows.Media.TranslateTransform)(target)); break;
                case 11: ((System.Windows.Controls.MenuItem)(target)).Click += new System.Windows.RoutedEventHandler(this.MenuItem_Export_System_Info_Click); break;
                case 12: ((System.Windows.Controls.MenuItem)(target)).Click += new System.Windows.RoutedEventHandler(this.MenuItem_Click_Exit); break;
                case 13: ((System.Windows.Controls.MenuItem)(target)).Click += new System.Windows.RoutedEventHandler(this.MenuItem_Click_Privacy); break;
                case 14: ((System.Windows.Controls.MenuItem)(target)).Click += new System.Windows.RoutedEventHandler(this.MenuItem_Click_EULA); break;
                case 15: ((System.Windows.Controls.MenuItem)(target)).Click += new System.Windows.RoutedEventHandler(this.MenuItem_Click_About); break;
                case 18: ((System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.sysInfo_GetInfoBtn_Click); break;
                case 19: ((System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.btnSysInfo_Click); break;
                case 20: ((System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.sysInfo_CopyToClipBdBtn_Click); break;
                case 21: ((System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.okBtn_Click); break;
                case 22: ((System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.cancelBtn_Click); break;
                case 23: ((System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.applyBtn_Click); break;
                case 25: ((System.Windows.Controls.TabControl)(target)).SelectionChanged += new System.Windows.Controls.SelectionChangedEventHandler(this.MenuTabControl_SelectionChanged); break;
                case 29: ((System.Windows.Controls.TabControl)(target)).SelectionChanged += new System.Windows.Controls.SelectionChangedEventHandler(this.MsMenuTabControl_SelectionChanged); break;
                case 34: ((System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.msRelayCodeToClipboardButton_Click); break;
                case 50: ((System.Windows.Controls.CheckBox)(target)).Checked += new System.Windows.RoutedEventHandler(this.msAdvBootSrvrCheckBox_Changed); ((System.Windows.Controls.CheckBox)(target)).Unchecked += new System.Windows.RoutedEventHandler(this.msAdvBootSrvrCheckBox_Changed); break;
                case 52: ((System.Windows.Controls.TextBox)(target)).GotKeyboardFocus += new System.Windows.Input.KeyboardFocusChangedEventHandler(this.TextBox_GotKeyboardFocus); ((System.Windows.Controls.TextBox)(target)).LostKeyboardFocus += new System.Windows.Input.KeyboardFocusChangedEventHandler(this.TextBox_LostKeyboardFocus); break;
                case 53: ((System.Windows.Controls.CheckBox)(target)).Click += new System.Windows.RoutedEventHandler(this.msAdvFtpSrvrEnableCheckBox_Click); break;
                case 55: ((System.Windows.Controls.TextBox)(target)).GotKeyboardFocus += new System.Windows.Input.KeyboardFocusChangedEventHandler(this.TextBox_GotKeyboardFocus); ((System.Windows.Controls.TextBox)(target)).LostKeyboardFocus += new System.Windows.Input.KeyboardFocusChangedEventHandler(this.TextBox_LostKeyboardFocus); break;
                case 56: ((System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.msAdvTftpServerPathBtn_Click); break;
                case 59: ((System.Windows.Controls.CheckBox)(target)).Checked += new System.Windows.RoutedEventHandler(this.msAdvAllowFileUploadCheckBox_Changed); ((System.Windows.Controls.CheckBox)(target)).Unchecked += new System.Windows.RoutedEventHandler(this.msAdvAllowFileUploadCheckBox_Changed); break;
                case 66: ((System.Windows.Controls.TextBox)(target)).TextChanged += new System.Windows.Controls.TextChangedEventHandler(this.imageStoreSharePath_TextChanged); ((System.Windows.Controls.TextBox)(target)).GotKeyboardFocus += new System.Windows.Input.KeyboardFocusChangedEventHandler(this.TextBox_GotKeyboardFocus); ((System.Windows.Controls.TextBox)(target)).LostKeyboardFocus += new System.Windows.Input.KeyboardFocusChangedEventHandler(this.TextBox_LostKeyboardFocus); break;
                case 67: ((System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.imageStoreSharePathBtn_Click); break;
                case 68: ((System.Windows.Controls.TextBox)(target)).TextChanged += new System.Windows.Controls.TextChangedEventHandler(this.imageStoreUsername_TextChanged); ((System.Windows.Controls.TextBox)(target)).GotKeyboardFocus += new System.Windows.Input.KeyboardFocusChangedEventHandler(this.TextBox_GotKeyboardFocus); ((System.Windows.Controls.TextBox)(target)).LostKeyboardFocus += new System.Windows.Input.KeyboardFocusChangedEventHandler(this.TextBox_LostKeyboardFocus); break;
                case 69: ((System.Windows.Controls.PasswordBox)(target)).PasswordChanged += new System.Windows.RoutedEventHandler(this.imageStorePassword_Validation); ((System.Windows.Controls.PasswordBox)(target)).GotFocus += new System.Windows.RoutedEventHandler(this.PasswordBox_SelectAllText); break;
                case 70: ((System.Windows.Controls.PasswordBox)(target)).PasswordChanged += new System.Windows.RoutedEventHandler(this.imageStorePassword_Validation); ((System.Windows.Controls.PasswordBox)(target)).GotFocus += new System.Windows.RoutedEventHandler(this.PasswordBox_SelectAllText); break;
                case 72: ((System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.imageStoreRecreateBtn_Click); break;
                case 73: ((System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.imageStoreTestBtn_Click); break;
                case 77: ((System.Windows.Controls.TabControl)(target)).SelectionChanged += new System.Windows.Controls.SelectionChangedEventHandler(this.McMenuTabControl_SelectionChanged); break;
                case 84: ((System.Windows.Controls.TabControl)(target)).SelectionChanged += new System.Windows.Controls.SelectionChangedEventHandler(this.CcMenuTabControl_SelectionChanged); break;
                case 94: ((System.Windows.Controls.CheckBox)(target)).Checked += new System.Windows.RoutedEventHandler(this.ccWcDisableExternal_Changed); ((System.Windows.Controls.CheckBox)(target)).Unchecked += new System.Windows.RoutedEventHandler(this.ccWcDisableExternal_Changed); break;
                case 96: ((System.Windows.Controls.CheckBox)(target)).Checked += new System.Windows.RoutedEventHandler(this.ccWcEnableInternal_Changed); ((System.Windows.Controls.CheckBox)(target)).Unchecked += new System.Windows.RoutedEventHandler(this.ccWcEnableInternal_Changed); break;
                case 105: ((System.Windows.Controls.CheckBox)(target)).Checked += new System.Windows.RoutedEventHandler(this.ccEnableOnDemandPort_Changed); ((System.Windows.Controls.CheckBox)(target)).Unchecked += new System.Windows.RoutedEventHandler(this.ccEnableOnDemandPort_Changed); break;
                case 107: ((Xceed.Wpf.Toolkit.SingleUpDown)(target)).ValueChanged += new System.Windows.RoutedPropertyChangedEventHandler<object>(this.ccOnDportStartSpinner_ValueChanged); break;
                case 108: ((Xceed.Wpf.Toolkit.SingleUpDown)(target)).ValueChanged += new System.Windows.RoutedPropertyChangedEventHandler<object>(this.ccOnDportCountSpinner_ValueChanged); break;
                case 112: ((System.Windows.Controls.TabControl)(target)).SelectionChanged += new System.Windows.Controls.SelectionChangedEventHandler(this.WcMenuTabControl_SelectionChanged); break;
                case 125: ((System.Windows.Controls.CheckBox)(target)).Checked += new System.Windows.RoutedEventHandler(this.wcAdvCcSrvrCheckBox_Changed); ((System.Windows.Controls.CheckBox)(target)).Unchecked += new System.Windows.RoutedEventHandler(this.wcAdvCcSrvrCheckBox_Changed); break;
                case 131: this.loadingPanelTransform_sysInfo = ((System.Windows.Media.TranslateTransform)(target)); break;
            }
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
