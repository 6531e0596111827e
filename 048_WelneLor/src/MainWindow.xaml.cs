/*
 * Holds the state and named controls of a WPF settings window whose tabs are grouped by the ms,
 * mc, cc and wc prefixes, plus a system-information tab. The constructor picks the startup
 * position from the saved settings flag, then loads the window's markup, and turns any exception
 * into an error dialog rather than rethrowing it. InitSettings creates one TelveVia instance and
 * makes it both the telveVia field and the window's DataContext. The remaining fields track tab
 * selections, save and apply progress, and per-area restart needs, all starting as unset or false.
 */
using MgrLib;
using Microsoft.Win32;
using System;
using System.CodeDom.Compiler;
using System.Management;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Runtime.Versioning;
using System.Security.Principal;
using System.ServiceProcess;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using WelneLor.Properties;

namespace WelneLor
{
    public partial class MainWindow : Window, IComponentConnector
    {
        /// <summary>
        /// Starts at -1, the same value WPF's Selector.SelectedIndex reports when nothing is
        /// selected, so it never matches a real tab index until assigned.
        /// </summary>
        private int argSetTabIndex = -1;
        private bool isInstall = false;
        private bool isUpdateFwOnly = false;
        /// <summary>
        /// Selection indices come in previous and current pairs, one pair for the outer tab control
        /// and one for each prefix. All start at -1 so that a first selection has no earlier tab to
        /// compare against.
        /// </summary>
        private int prevSelectedIndex = -1;
        private int currSelectedIndex = -1;
        private int msPrevSelectedIndex = -1;
        private int msCurrSelectedIndex = -1;
        private int mcPrevSelectedIndex = -1;
        private int mcCurrSelectedIndex = -1;
        private int ccPrevSelectedIndex = -1;
        private int ccCurrSelectedIndex = -1;
        private int wcPrevSelectedIndex = -1;
        private int wcCurrSelectedIndex = -1;
        /// <summary>
        /// InitSettings assigns this field, and the same object becomes the DataContext that the
        /// markup bindings read and write.
        /// </summary>
        public TelveVia telveVia;
        public TelveVia previousTelveVia;
        /// <summary>
        /// isSaving, isApplying and saveSuccess all start false, so a fresh window is neither
        /// mid-save nor marked as having saved.
        /// </summary>
        private bool isSaving = false;
        private bool isApplying = false;
        private bool saveSuccess = false;
        /// <summary>
        /// Each of the three restart flags belongs to one prefix group and starts false. No group
        /// is marked as needing a restart until code sets its own flag.
        /// </summary>
        private bool msRestartNeeded = false;
        private bool ccRestartNeeded = false;
        private bool wcRestartNeeded = false;
        /// <summary>
        /// Nine size units in order from bytes up to YB. Index i names the unit that is i steps
        /// above bytes.
        /// </summary>
        private string[] SizeSuffixes = new string[9]
        {
      "bytes",
      "KB",
      "MB",
      "GB",
      "TB",
      "PB",
      "EB",
      "ZB",
      "YB"
        };
        /// <summary>
        /// The first steps here follow SI prefixes by tens (Hz, daHz = 10, hHz = 100, kHz = 1000),
        /// and the later ones go by thousands (MHz = 10^6, GHz = 10^9). The ratio between
        /// neighbours is therefore not constant: index 3 is 1000 Hz, while index 4 is 1000 kHz.
        /// </summary>
        private string[] HertzSuffixes = new string[9]
        {
      "Hz",
      "daHz",
      "hHz",
      "kHz",
      "MHz",
      "GHz",
      "THz",
      "PHz",
      "EHz"
        };
        /// <summary>
        /// Public flag that starts false, so the special-character warning for the image-store
        /// password has not yet been shown.
        /// </summary>
        public bool imgStorePWSpecialCharHasWarned = false;
        /// <summary>
        /// Has no initializer, so it is false until code marks the settings as loaded.
        /// </summary>
        internal bool settingsHasLoaded;
        /// <summary>
        /// The internal fields from here on are the window's named elements. IComponentConnector
        /// fills them in while InitializeComponent loads the markup, so they are null before that
        /// call.
        /// </summary>
        internal Grid layoutRoot;
        internal Border loadingPanel;
        internal TranslateTransform loadingPanelTransform;
        internal Image loadingSpinner;
        internal TextBlock loadingText;
        internal Border basePanel;
        internal DockPanel mainPanel;
        internal DockPanel topPanel;
        internal Menu MainToolbarMenu;
        internal MenuItem MenuItem_Export_System_Info;
        internal DockPanel footerPanel;
        internal DockPanel sysInfo_ButtonWrapper;
        internal Button sysInfo_GetInfoBtn;
        internal Button sysInfo_ExportInfoBtn;
        internal Button sysInfo_CopyToClipBdBtn;
        internal Button okBtn;
        internal Button cancelBtn;
        internal DockPanel centerPanel;
        internal TabControl menuTabControl;
        internal TabItem msTab;
        internal TabControl msTabControl;
        internal TabItem msTabNetwork;
        internal ComboBox msNetworkAdapterCombo;
        /// <summary>
        /// Xceed SingleUpDown spinners hold float values, so port, timeout and count settings taken
        /// from them are single-precision numbers.
        /// </summary>
        internal Xceed.Wpf.Toolkit.SingleUpDown msPortSpinner;
        internal TextBox msRelayCodeText;
        internal Button msRelayCodeToClipboardButton;
        internal CheckBox msAdvBypassProxyCheckBox;
        internal CheckBox msAdvAllowTLS1CheckBox;
        internal CheckBox msAdvAllowTLS11CheckBox;
        internal TabItem msTabDiscovery;
        internal Xceed.Wpf.Toolkit.SingleUpDown msDiscTimeoutSpinner;
        internal CheckBox msDiscBroadCheckBox;
        internal CheckBox msDiscPingCheckBox;
        internal Xceed.Wpf.Toolkit.SingleUpDown msDiscPingSpinner;
        internal CheckBox msDiscTcpCheckBox;
        internal CheckBox msDiscAutoCheckBox;
        internal Xceed.Wpf.Toolkit.SingleUpDown msDiscAutoIntSpinner;
        internal TabItem msTabAdvanced;
        internal CheckBox msHideGroupedRootClientEntries;
        internal Xceed.Wpf.Toolkit.SingleUpDown msAdvRpcSpinner;
        internal Xceed.Wpf.Toolkit.SingleUpDown msAdvWOLPortSpinner;
        internal CheckBox msAdvBootSrvrCheckBox;
        internal DockPanel msAdvBootSrvrPanel;
        internal TextBox msAdvTftpText;
        internal CheckBox msAdvFtpSrvrEnableCheckBox;
        internal DockPanel msAdvBootSrvrTftpPanel;
        internal TextBox msAdvTftpServerPathText;
        internal Button msAdvTftpServerPathBtn;
        internal Xceed.Wpf.Toolkit.SingleUpDown msAdvTftpTimeoutSpinner;
        internal Xceed.Wpf.Toolkit.SingleUpDown msAdvMtuTextSpinner;
        internal CheckBox msAdvAllowFileUploadCheckBox;
        internal DockPanel msAdvFileOverPanel;
        internal CheckBox msAdvFileOverwriteCheckBox;
        internal ComboBox msAdvLogLvlComboBox;
        internal Xceed.Wpf.Toolkit.SingleUpDown msNetFwTimeoutSpinner;
        internal TabItem msTabAdvance;
        internal DockPanel imageStorePanel;
        internal TextBox imageStoreSharePath;
        internal Button imageStoreSharePathBtn;
        internal TextBox imageStoreUsername;
        internal PasswordBox imageStorePassword;
        internal PasswordBox imageStorePasswordConfirm;
        internal TextBlock imageStorePasswordConfirmWarning;
        internal Button imageStoreRecreateBtn;
        internal Button imageStoreTestBtn;
        internal StackPanel imageStoreTestResultPanel;
        internal TextBlock msVersionText;
        internal TabItem mcTab;
        internal ComboBox mcManagerHostCombo;
        internal Xceed.Wpf.Toolkit.SingleUpDown mcManagerPortSpinner;
        internal Xceed.Wpf.Toolkit.SingleUpDown mcRefreshIntSpinner;
        internal CheckBox mcShowClientConfigCheckBox;
        internal TextBlock mcVersionText;
        internal TabItem ccTab;
        internal TabControl ccTabControl;
        internal TabItem ccTabNetwork;
        internal Xceed.Wpf.Toolkit.SingleUpDown ccPortSpinner;
        internal CheckBox ccAdvAllowTLS1CheckBox;
        internal CheckBox ccAdvAllowTLS11CheckBox;
        internal CheckBox ccAdvDisableWeakCiphersCheckBox;
        internal Xceed.Wpf.Toolkit.SingleUpDown ccManagerPortSpinner;
        internal TabItem ccTabWebConsole;
        internal ComboBox ccWcAddressCombo;
        internal Xceed.Wpf.Toolkit.SingleUpDown ccWcPortSpinner;
        internal CheckBox ccWcDisableExternal;
        internal DockPanel ccWcEnableInternalPanel;
        internal CheckBox ccWcEnableInternal;
        internal DockPanel ccWcInternalPortPanel;
        internal Xceed.Wpf.Toolkit.SingleUpDown ccWcInternalPortSpinner;
        internal TabItem ccTabManager;
        internal ComboBox ccManagerHostCombo;
        internal TextBox ccRelayCodeText;
        internal TabItem ccTabAdvanced;
        internal ComboBox ccLogLvlComboBox;
        internal CheckBox ccEnableCAA;
        internal CheckBox ccEnableOnDemandPort;
        internal DockPanel ccAdvOnDemandPortPanel;
        internal Xceed.Wpf.Toolkit.SingleUpDown ccOnDportStartSpinner;
        internal Xceed.Wpf.Toolkit.SingleUpDown ccOnDportCountSpinner;
        internal Xceed.Wpf.Toolkit.SingleUpDown ccOnDtimoutSpinner;
        internal TextBlock ccVersionText;
        internal TabItem wcTab;
        internal TabControl wcTabControl;
        internal TabItem wcTabNetwork;
        internal Xceed.Wpf.Toolkit.SingleUpDown wcPortSpinner;
        internal ComboBox wcManagerHostCombo;
        internal Xceed.Wpf.Toolkit.SingleUpDown wcManagerPortSpinner;
        internal TabItem wcTabUser;
        internal Xceed.Wpf.Toolkit.SingleUpDown wcIPAttemptsSpinner;
        internal Xceed.Wpf.Toolkit.SingleUpDown wcUserAttemptsSpinner;
        internal Xceed.Wpf.Toolkit.SingleUpDown wcIPLockoutSpinner;
        internal Xceed.Wpf.Toolkit.SingleUpDown wcUserLockoutSpinner;
        internal Xceed.Wpf.Toolkit.SingleUpDown wcPrivateInactivitySpinner;
        internal Xceed.Wpf.Toolkit.SingleUpDown wcPublicInactivitySpinner;
        internal TabItem wcTabAdvanced;
        internal CheckBox wcAdvCcSrvrCheckBox;
        internal DockPanel wcAdvCcSrvrPanel;
        internal ComboBox wcCcHostCombo;
        internal Xceed.Wpf.Toolkit.SingleUpDown wcCcPortSpinner;
        internal TextBlock wcVersionText;
        internal TabItem sysInfo;
        internal Border loadingPanel_sysInfo;
        internal TranslateTransform loadingPanelTransform_sysInfo;
        internal Image loadingSpinner_sysInfo;
        internal TextBlock loadingText_sysInfo;
        internal DockPanel sysInfo_panel;
        private bool _contentLoaded;

        /// <summary>
        /// Builds the window from its markup. A failure does not escape the constructor, so the
        /// object can exist even when loading stopped partway through.
        /// </summary>
        public MainWindow()
        {
            try
            {
                // Centres the window only when the settings have never been saved. Otherwise the
                // default startup location is kept. Because this runs before InitializeComponent,
                // a WindowStartupLocation set in the markup would override it.
                if (!Settings.Default.HasSaved)
                    this.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                // Loads the markup and connects the named element fields. An exception here leaves
                // every field that was not yet connected still null.
                this.InitializeComponent();
            }
            catch (Exception ex)
            {
                // The exception is caught and only its message is shown. Execution continues, so
                // later code cannot assume the named element fields are all set.
                this.ShowErrorDialog("Initialization Error", "There was an while initializing the telveNia Settings Tool.\r\nError: " + ex.Message, "OK", true);
            }
        }

        /// <summary>
        /// Must run before bound controls can show values. Calling it again replaces the instance
        /// held by both the telveVia field and the DataContext, so values in the old instance can
        /// no longer be reached through telveVia.
        /// </summary>
        internal void InitSettings()
        {
            // The same new instance becomes both the field and the DataContext, so bindings and
            // code work on one object. If telveVia is later given a different instance without
            // resetting DataContext, the bindings stay on the old one. previousTelveVia is not
            // set here.
            this.DataContext = this.telveVia = new TelveVia();
        }
    }
}
