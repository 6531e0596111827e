/*
 * Holds the settings of one named remote-desktop client connection and exposes them as attributed
 * properties for a property grid. The same attributes drive conversion in both directions:
 * GenerateConfigFileLines turns each property whose RegistryValueInfo name starts with a dash into
 * an option line such as "-serverURL host", skipping options newer than the given client version,
 * and Parse reads such lines back into a new instance. Equality compares every setting, with
 * strings ignoring case. The static members work on per-user keys under ConnectionsKeyPath through
 * DBRegHelper, one subkey per connection name, to test for, list, copy and delete connections.
 */
using System;
using System.Linq;
using System.IO;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.ComponentModel;
using System.Reflection;
using Microsoft.Win32.SafeHandles;
using System.Xml.Serialization;
// For Framework LINQ Experssions
using System.Linq.Expressions;
// For Framework Disposable Interfaces
using System.ComponentModel.Design;
using Brimelio.Manager;
using Brimelio.Manager.Logging;
using Brimelio.Manager.Toolkit;
using Brimelio.Manager.Client;
using Brimelio.Manager.Toolkit.CustomAttributes;
using Brimelio.Manager.Common;
namespace Brimelio.Manager.Plugins.HorizonViewPlugin
{
	/// <summary>
	/// Settings for one named connection. The Category, DisplayName, Description and DefaultValue
	/// attributes shape the grid view, while RegistryValueInfo and MinimumVersion decide how each
	/// property is written to and read from option lines.
	/// </summary>
	[Serializable]
	public class HorizonConnectionSettings : HorizonSettingsBase, IEquatable<HorizonConnectionSettings>
	{
        #region Constant Members

		/// <summary>
		/// Type name given to every ClientConnection that EnumerateConnections builds, so callers
		/// can tell these connections from others.
		/// </summary>
		public const string Name = "HorizonViewConnection";
        
        /// <summary>
        /// Resolves to "HorizonViewClient\Connections". It can use ConnectionsSubKey before its
        /// declaration because a const is fixed at compile time, so no static initialization order
        /// matters here.
        /// </summary>
        public readonly static string ConnectionsKeyPath = Path.Combine("HorizonViewClient", ConnectionsSubKey);			// KeyPath for Connections
        public const string ConnectionCategory = "Connection Settings";
        public const string Description = "VMware Horizon View Connection";
        /// <summary>
        /// Shared by ConnectionsKeyPath and the instance KeyPath, so both point at the same subkey
        /// name for a connection.
        /// </summary>
        public const string ConnectionsSubKey = "Connections";
        public const string CONFIG_FILE_EXT = ".cfg";

        #region ConnectionName
        public const string ConnectionName_Display = "Connection Name";
        public const string ConnectionName_Explain = "Specifies the name of the configured Horizon View Client connection.";
        #endregion

        #region Connection Shortcut Configuration
        public const string DesktopShortcut_Display = "Shortcut on AllUsers Desktop";
        public const string DesktopShortcut_Explain = "Create a shortcut for the connection on the Windows desktop for all users.";
        public const string StartMenuShortcut_Display = "Shortcut on Start Menu";
        public const string StartMenuShortcut_Explain = "Create a shortcut for the connection on Start Memu/Screen for all users.";
        public const string LaunchOnWindowsStart_Display = "Launch on Windows Start";
        public const string LaunchOnWindowsStart_Explain = "Automatically launch the connection when a user logs into Windows.";
        #endregion
        #region Config File
        /// <summary>
        /// Starts with a dash, so ConfigFile is written as an option line. The same text is also
        /// used as the property's grid label.
        /// </summary>
        public const string ConfigFileValueName = "-file";
        public const string ConfigFile_Explain = "Specifies the path of a configuration file that contains additional command options and arguments.";
        #endregion

        #region Server URL
		/// <summary>
		/// Each *_ValueName constant below is an option name. The leading dash is what makes
		/// GenerateConfigFileLines emit the property, and Parse matches incoming lines against
		/// these names.
		/// </summary>
		public const string ServerURL_ValueName = "-serverURL";
		public const string ServerURL_Display = "Server URL";
		public const string ServerURL_Explain = "Specifies the URL, IP address, or FQDN of the Horizon View Connection Server instance.";
        #endregion
        
        #region Auto Connect
        public const string SingleAutoConnect_ValueName = "-singleAutoConnect";
        public const string SingleAutoConnect_Display = "Automatically connect if only one launch item is entitled";
        public const string SingleAutoConnect_Explain = "Automatically connect to the desktop or app if it is the only one entitled for the login user.";
        #endregion

        #region Application Name
		/// <summary>
		/// This option name differs from the property name ApplicationName, so Parse can only find
		/// it through the attribute fallback, not the direct name lookup.
		/// </summary>
		public const string ApplicationName_ValueName = "-appName";
		public const string ApplicationName_Display = "Application Name";
		public const string ApplicationName_Explain = "Specifies the name of the application launched by the client.\r\n\r\nThis is the display name that was specified for the application pool in the pool creation wizard. (Available for Horizon Client 3.0 and later)";
        #endregion

        #region Desktop Name
		public const string DesktopName_ValueName = "-desktopName";
		public const string DesktopName_Display = "Desktop Name";
		public const string DesktopName_Explain = "Specifies the name of the default desktop used by the client during login.\r\n\r\nIMPORTANT: Do not specify this option for clients in kiosk mode. This option has no effect when in the desktop is run in kiosk mode. For kiosk mode, the connection is made to the first desktop in the list of entitled desktops.";
        #endregion

        #region Desktop Layout
		public const string DesktopLayout_ValueName = "-desktopLayout";
		public const string DesktopLayout_Display = "Desktop Layout";
		public const string DesktopLayout_Explain = "Specifies how to display the window for the desktop.";
        #endregion

        #region Login As Current User
        public const string LogInAsCurrentUser_ValueName = "-logInAsCurrentUser";
        public const string LogInAsCurrentUser_Display = "Log in as current user";
        public const string LogInAsCurrentUser_Explain = "Specifies whether to use the credentials of the logged-on user to log in to Horizon View Connection Server and desktop.\r\nDisabled by default.";
        #endregion

        #region Domain Name
		public const string DomainName_ValueName = "-domainName";
		public const string DomainName_Display = "Domain";
		public const string DomainName_Explain = "Specifies the domain used by Horizon Client during login.";
        #endregion

        #region User Name
		public const string UserName_ValueName = "-userName";
		public const string UserName_Display = "Username";
		public const string UserName_Explain = "Specifies the username used by Horizon Client during login.";
        #endregion

        #region Password
		public const string Password_ValueName = "-password";
		public const string Password_Display = "Password";
		public const string Password_Explain = "Specifies the password used by Horizon Client during login.\r\n\r\nWarning: this password is stored in plain text on the system.";
        #endregion
        
        #region SmartCard PIN
        public const string SmartCardPIN_ValueName = "-smartCardPIN";
        public const string SmartCardPIN_Display = "SmartCard PIN";
        public const string SmartCardPIN_Explain = "Specifies the PIN when an end user inserts a smart card to login.";
        #endregion

        #region Advanced Settings
        /// <summary>
        /// Groups the options that follow under a second grid category, apart from
        /// ConnectionCategory.
        /// </summary>
        public const string AdvancedCategory = "Advanced Settings";

        public const string DesktopProtocol_ValueName = "-desktopProtocol";
        public const string DesktopProtocol_Display = "Desktop Protocol";
        public const string DesktopProtocol_Explain = "Specifies the desktop protocol used by the client.\r\nThe protocol can be PCOIP or RDP.";

        public const string LanguageId_ValueName = "-languageId";
        public const string LanguageId_Display = "Language ID";
        public const string LanguageId_Explain = "Provides localization support for different languages in Horizon Client.\r\nIf a resource library is available, specify the Locale ID (LCID) to use. For US English, enter the value 0x409.";

        public const string HideClientAfterLaunchSession_ValueName = "-hideClientAfterLaunchSession";
        public const string HideClientAfterLaunchSession_Display = "Hide Client After Session Launch (Horizon Client 3.1 and later)";
        public const string HideClientAfterLaunchSession_Explain = "Hides the remote desktop and application selector window after launching a remote session. (Available for Horizon Client 3.1 and later)";

        public const string Unattended_ValueName = "-unattended";
        public const string Unattended_Display = "Unattended";
        public const string Unattended_Explain = "Runs Horizon Client in a noninteractive mode that is suitable for clients in kiosk mode.\r\n\r\nYou must also specify:\r\n- The account name of the client, if you did not generate the account name from the MAC address of the client device. The name must begin with the string “custom-” or an alternate prefix that you have configured in ADAM.\r\n- The password of the client, if you did not generate a password automatically when you set up the account for the client.\r\n\r\nThis option implicitly sets the NonInteractive, ConnectUSBOnStartup, ConnectUSBOnInsert, and DesktopLayout multimonitor options.";

        public const string NonInteractive_ValueName = "-nonInteractive";
        public const string NonInteractive_Display = "Suppress error messages";
        public const string NonInteractive_Explain = "Specifies if error messages are displayed during login.\r\n\r\nNote: This property is only applied when the login process is fully scripted, that is, when all the requisite login information has been pre-populated beforehand through scripting or policy.\r\n\r\nNote: If the login fails on account of incorrect login information being entered, the user is not notified and the Horizon View Client wswc.exe process will continue to run in the background.";

        public const string ConnectUSBOnStartup_ValueName = "-connectUSBOnStartup";
        public const string ConnectUSBOnStartup_Display = "Connect all USB devices on launch";
        public const string ConnectUSBOnStartup_Explain = "Automatically connects all available USB devices on the host to a desktop when that desktop is launched.\r\nThis option is implicitly enabled by the \"Unattended\" option. Disabled by default if not defined in policies.";

        public const string ConnectUSBOnInsert_ValueName = "-connectUSBOnInsert";
        public const string ConnectUSBOnInsert_Display = "Connect USB devices when plugged in";
        public const string ConnectUSBOnInsert_Explain = "Automatically connects USB devices when they are plugged into the host to the desktop with which the user is currently working.\r\nThis option is implicitly enabled by the \"Unattended\" option. Disabled by default if not defined in policies.";

        public const string NoVMwareAddins_ValueName = "-noVMwareAddins";
        public const string NoVMwareAddins_Display = "Disable VMware-specific virtual channels";
        public const string NoVMwareAddins_Explain = "Prevents loading of VMware-specific virtual channels such as virtual printing.";

        public const string Standalone_ValueName = "-standalone";
        public const string Standalone_Display = "Standalone";
        public const string Standalone_Explain = "For backwards compatibility purposes, this is the default behavior for the Horizon Client so specifying this option is not necessary. Launches a second instance of the Horizon Client that can connect to the same or a different Horizon View Connection Server.\r\nFor multiple desktop connections to the same server or to a different server, using the secure tunnel is supported.\r\n\r\nNOTE: The second desktop connection might not have access to local hardware, such as USB devices, smart, cards, printers, and multiple monitors.";

        public const string PrintEnvironmentInfo_ValueName = "-printEnvironmentInfo";
        public const string PrintEnvironmentInfo_Display = "Print environment info";
        public const string PrintEnvironmentInfo_Explain = "Displays the IP address, MAC address, and machine name of the client device.";
        #endregion
        #endregion
        
        #region Variable Members

        #region ConnectionName
        /// <summary>
        /// Has no initializer, unlike the other strings, so it stays null after the parameterless
        /// constructor until ConnectionName is assigned.
        /// </summary>
        protected string connectionName;
        #endregion

        #region Config File
        /// <summary>
        /// String fields start as "" so a freshly built instance passes the blank check in
        /// GenerateConfigFileLines and emits no line for them.
        /// </summary>
        protected string configFile = "";
        #endregion

        #region Server URL
		protected string serverURL = "";
		#endregion

        #region Application Name
		protected string applicationName = "";
        #endregion

        #region Desktop Name
		protected string desktopName = "";
        #endregion

        #region Desktop Layout
        /// <summary>
        /// Without an initializer this holds the enum's zero value. The DefaultValue attribute on
        /// the property only tells the grid what to treat as the default; it does not set this
        /// field.
        /// </summary>
        protected DesktopLayout desktopLayout;
        #endregion

        #region Domain Name
		protected string domainName = "";
        #endregion

        #region User Name
		protected string userName = "";
        #endregion

        #region Password
		protected string password = "";
        #endregion
        
        #region SmartCard PIN
        protected string smartCardPIN = "";
        #endregion

        #region Desktop Protocol
        /// <summary>
        /// Like desktopLayout, this starts at the enum's zero value until set or parsed.
        /// </summary>
        protected DesktopProtocol desktopProtocol;
        #endregion

        #region Language Id
        protected string languageId = "";
        #endregion
        
        #region Desktop Shortcut
        /// <summary>
        /// Starts true, so a new connection asks for a desktop shortcut unless cleared.
        /// </summary>
        protected bool desktopShortcut = true;
        #endregion

        #endregion

        #region Properties

        /// <summary>
        /// Hidden and read-only in the grid. It gives the connection's path relative to the client
        /// key; for example, ConnectionName "Lab" yields "Connections\Lab". Path.Combine throws if
        /// ConnectionName is still null.
        /// </summary>
        [Browsable(false)]
        [ReadOnly(true)]
        public override string KeyPath
        {
            get { return Path.Combine(ConnectionsSubKey, ConnectionName); }
        }

        /// <summary>
        /// The value name "connectionName" has no dash, so GenerateConfigFileLines never writes it
        /// as an option line. The connection name reaches Parse only as an argument.
        /// </summary>
        [Category(ConnectionCategory)]
        [RegistryValueInfo("connectionName")]
        [DisplayName(ConnectionName_Display)]
        [Description(ConnectionName_Explain)]
        [DefaultValue("")]
        [Browsable(true)]
        public string ConnectionName
        {
            get { return connectionName; }
            set { connectionName = value; }
        }

        /// <summary>
        /// Path of a further option file for the client, written as "-file &lt;path&gt;" when not
        /// blank.
        /// </summary>
        [Category(ConnectionCategory)]
        [RegistryValueInfo(ConfigFileValueName)]
        [DisplayName(ConfigFileValueName)]
        [Description(ConfigFile_Explain)]
        [DefaultValue("")]
        [Browsable(true)]
        public string ConfigFile
        {
            get { return configFile; }
            set { configFile = value; }
        }

        [Category(ConnectionCategory)]
        [RegistryValueInfo(ServerURL_ValueName)]
        [DisplayName(ServerURL_Display)]
        [Description(ServerURL_Explain)]
        [DefaultValue("")]
        [Browsable(true)]
        public string ServerURL
        {
            get { return serverURL; }
            set { serverURL = value; }
        }

        /// <summary>
        /// Bool options are written only when true, as "-singleAutoConnect true". When false, no
        /// line appears at all.
        /// </summary>
        [Category(ConnectionCategory)]
        [RegistryValueInfo(SingleAutoConnect_ValueName)]
        [DisplayName(SingleAutoConnect_Display)]
        [Description(SingleAutoConnect_Explain)]
        [DefaultValue(false)]
        [Browsable(true)]
        public bool SingleAutoConnect { get; set; }

        /// <summary>
        /// MinimumVersion("3.0") drops this option from generated lines when the client version
        /// passed in is below 3.0.
        /// </summary>
        [Category(ConnectionCategory)]
        [MinimumVersion("3.0")]
        [RegistryValueInfo(ApplicationName_ValueName)]
        [DisplayName(ApplicationName_Display)]
        [Description(ApplicationName_Explain)]
        [DefaultValue("")]
        [Browsable(true)]
        public string ApplicationName
        {
            get { return applicationName; }
            set { applicationName = value; }
        }

        [Category(ConnectionCategory)]
        [RegistryValueInfo(DesktopName_ValueName)]
        [DisplayName(DesktopName_Display)]
        [Description(DesktopName_Explain)]
        [DefaultValue("")]
        [Browsable(true)]
        public string DesktopName
        {
            get { return desktopName; }
            set { desktopName = value; }
        }

        /// <summary>
        /// Has no EnumAsInt32 set here, so when that attribute flag is off the layout is written by
        /// its enum member name.
        /// </summary>
        [Category(ConnectionCategory)]
        [RegistryValueInfo(DesktopLayout_ValueName)]
        [DisplayName(DesktopLayout_Display)]
        [Description(DesktopLayout_Explain)]
        [DefaultValue(DesktopLayout.FullScreen)]
        [Browsable(true)]
        public DesktopLayout DesktopLayout
        {
            get { return desktopLayout; }
            set { desktopLayout = value; }
        }

        /// <summary>
        /// When true, this adds "-logInAsCurrentUser true" to the generated lines.
        /// </summary>
        [Category(ConnectionCategory)]
        [RegistryValueInfo(LogInAsCurrentUser_ValueName)]
        [DisplayName(LogInAsCurrentUser_Display)]
        [Description(LogInAsCurrentUser_Explain)]
        [DefaultValue(false)]
        [Browsable(true)]
        public bool LogInAsCurrentUser { get; set; }

        [Category(ConnectionCategory)]
        [RegistryValueInfo(DomainName_ValueName)]
        [DisplayName(DomainName_Display)]
        [Description(DomainName_Explain)]
        [DefaultValue("")]
        [Browsable(true)]
        public string DomainName
        {
            get { return domainName; }
            set { domainName = value; }
        }

        [Category(ConnectionCategory)]
        [RegistryValueInfo(UserName_ValueName)]
        [DisplayName(UserName_Display)]
        [Description(UserName_Explain)]
        [DefaultValue("")]
        [Browsable(true)]
        public string UserName
        {
            get { return userName; }
            set { userName = value; }
        }

        /// <summary>
        /// PasswordPropertyText only masks the value in the grid. GenerateConfigFileLines writes it
        /// unchanged as "-password &lt;text&gt;".
        /// </summary>
        [Category(ConnectionCategory)]
        [RegistryValueInfo(Password_ValueName)]
        [DisplayName(Password_Display)]
        [Description(Password_Explain)]
        [DefaultValue("")]
        [PasswordPropertyText(true)]
        [Browsable(true)]
        public string Password
        {
            get { return password; }
            set { password = value; }
        }

        /// <summary>
        /// Masked in the grid like Password, and written as plain text in the option lines.
        /// </summary>
        [Category(ConnectionCategory)]
        [RegistryValueInfo(SmartCardPIN_ValueName)]
        [DisplayName(SmartCardPIN_Display)]
        [Description(SmartCardPIN_Explain)]
        [DefaultValue("")]
        [PasswordPropertyText(true)]
        [Browsable(true)]
        public string SmartCardPIN
        {
            get { return smartCardPIN; }
            set { smartCardPIN = value; }
        }

        /// <summary>
        /// Written by enum name, for example "-desktopProtocol PCOIP", since PCOIP is one of its
        /// members.
        /// </summary>
        [Category(AdvancedCategory)]
        [RegistryValueInfo(DesktopProtocol_ValueName)]
        [DisplayName(DesktopProtocol_Display)]
        [Description(DesktopProtocol_Explain)]
        [DefaultValue(DesktopProtocol.PCOIP)]
        [Browsable(true)]
        public DesktopProtocol DesktopProtocol
        {
            get { return desktopProtocol; }
            set { desktopProtocol = value; }
        }

        /// <summary>
        /// Kept as free text, such as "0x409", and written as given when not blank.
        /// </summary>
        [Category(AdvancedCategory)]
        [RegistryValueInfo(LanguageId_ValueName)]
        [DisplayName(LanguageId_Display)]
        [Description(LanguageId_Explain)]
        [DefaultValue("")]
        [Browsable(true)]
        public string LanguageId
        {
            get { return languageId; }
            set { languageId = value; }
        }

        /// <summary>
        /// MinimumVersion("3.1") omits this switch for client versions below 3.1, even when it is
        /// true.
        /// </summary>
        [Category(AdvancedCategory)]
        [MinimumVersion("3.1")]
        [RegistryValueInfo(HideClientAfterLaunchSession_ValueName)]
        [DisplayName(HideClientAfterLaunchSession_Display)]
        [Description(HideClientAfterLaunchSession_Explain)]
        [DefaultValue(false)]
        [Browsable(true)]
        public bool HideClientAfterLaunchSession { get; set; }

        /// <summary>
        /// Only the flag itself is written. The implied options described in the explain text are
        /// not set by this class.
        /// </summary>
        [Category(AdvancedCategory)]
        [RegistryValueInfo(Unattended_ValueName)]
        [DisplayName(Unattended_Display)]
        [Description(Unattended_Explain)]
        [DefaultValue(false)]
        [Browsable(true)]
        public bool Unattended { get; set; }

        [Category(AdvancedCategory)]
        [RegistryValueInfo(NonInteractive_ValueName)]
        [DisplayName(NonInteractive_Display)]
        [Description(NonInteractive_Explain)]
        [DefaultValue(false)]
        [Browsable(true)]
        public bool NonInteractive { get; set; }

        [Category(AdvancedCategory)]
        [RegistryValueInfo(NoVMwareAddins_ValueName)]
        [DisplayName(NoVMwareAddins_Display)]
        [Description(NoVMwareAddins_Explain)]
        [DefaultValue(false)]
        [Browsable(true)]
        public bool NoVMwareAddins { get; set; }

        [Category(AdvancedCategory)]
        [RegistryValueInfo(ConnectUSBOnStartup_ValueName)]
        [DisplayName(ConnectUSBOnStartup_Display)]
        [Description(ConnectUSBOnStartup_Explain)]
        [DefaultValue(false)]
        [Browsable(true)]
        public bool ConnectUSBOnStartup { get; set; }

        [Category(AdvancedCategory)]
        [RegistryValueInfo(ConnectUSBOnInsert_ValueName)]
        [DisplayName(ConnectUSBOnInsert_Display)]
        [Description(ConnectUSBOnInsert_Explain)]
        [DefaultValue(false)]
        [Browsable(true)]
        public bool ConnectUSBOnInsert { get; set; }

        /// <summary>
        /// Browsable(false) hides it from the grid only. TypeDescriptor.GetProperties(this) in
        /// GenerateConfigFileLines and Parse is not filtered by Browsable, so the option is still
        /// written and read.
        /// </summary>
        [Category(AdvancedCategory)]
        [RegistryValueInfo(Standalone_ValueName)]
        [DisplayName(Standalone_Display)]
        [Description(Standalone_Explain)]
        [DefaultValue(false)]
        [Browsable(false)]
        public bool Standalone { get; set; }

        /// <summary>
        /// The shortcut flags use value names without a dash, so they never appear in generated
        /// option lines. The grid default here is false while the backing field starts true.
        /// </summary>
        [Category(ConnectionCategory)]
        [RegistryValueInfo("desktopShortcut")]
        [DisplayName(DesktopShortcut_Display)]
        [Description(DesktopShortcut_Explain)]
        [DefaultValue(false)]
        [Browsable(true)]
        public bool DesktopShortcut
        {
            get { return desktopShortcut; }
            set { desktopShortcut = value; }
        }

        [Category(ConnectionCategory)]
        [RegistryValueInfo("startMenuShortcut")]
        [DisplayName(StartMenuShortcut_Display)]
        [Description(StartMenuShortcut_Explain)]
        [DefaultValue(false)]
        [Browsable(true)]
        public bool StartMenuShortcut { get; set; }

        /// <summary>
        /// Named "windowsStartupShortcut" in its attribute and shown as "Launch on Windows Start".
        /// Like the other shortcut flags, it has no dash and is not written to option lines.
        /// </summary>
        [Category(ConnectionCategory)]
        [RegistryValueInfo("windowsStartupShortcut")]
        [DisplayName(LaunchOnWindowsStart_Display)]
        [Description(LaunchOnWindowsStart_Explain)]
        [DefaultValue(false)]
        [Browsable(true)]
        public bool WindowsStartupShortcut { get; set; }

        #endregion

        #region Constructors

		/// <summary>
		/// Leaves ConnectionName null and every other setting at its field default.
		/// </summary>
		public HorizonConnectionSettings()
			: base()
		{
		}
        /// <summary>
        /// Used by Parse to create a blank instance that carries only the connection name before
        /// options are applied.
        /// </summary>
        public HorizonConnectionSettings(string name) : base()
        {
            this.ConnectionName = name;
        }
        /// <summary>
        /// The name is assigned before Load(uid) runs, so KeyPath, which is built from
        /// ConnectionName, already points at this connection's subkey.
        /// </summary>
        public HorizonConnectionSettings(int uid, string name) : base()
        {
            this.ConnectionName = name;
            Load(uid);
        }
        #endregion

        #region Operator / Method Members

        #region eq...
        /// <summary>
        /// Returns false for null or for any other type; otherwise it defers to the typed Equals.
        /// </summary>
        public override bool Equals(object obj)
        {
            return (obj != null) && (obj is HorizonConnectionSettings) && this.Equals(obj as HorizonConnectionSettings);
        }

        /// <summary>
        /// Compares every setting. Strings are matched ignoring case, so ServerURL "HOST" equals
        /// "host"; bools and enums must match exactly. A null other gives false.
        /// </summary>
        public bool Equals(HorizonConnectionSettings other)
        {
            bool isEqual = false;

            if (other != null)
            {
                #region Connection Type Settings
                // The && chain stops at the first mismatch, so later comparisons are not evaluated
                // once one differs.
                isEqual = this.ConnectionName.EqualsIgnoreCase(other.ConnectionName) &&
                    this.ConfigFile.EqualsIgnoreCase(other.ConfigFile) &&

                    this.ServerURL.EqualsIgnoreCase(other.ServerURL) &&

                    this.SingleAutoConnect.Equals(other.SingleAutoConnect) &&

                    this.ApplicationName.EqualsIgnoreCase(other.ApplicationName) &&
                    this.DesktopName.EqualsIgnoreCase(other.DesktopName) &&
                    this.DesktopLayout.Equals(other.DesktopLayout) &&

                    this.LogInAsCurrentUser.Equals(other.LogInAsCurrentUser) &&
                    this.DomainName.EqualsIgnoreCase(other.domainName) &&
                    this.UserName.EqualsIgnoreCase(other.UserName) &&
                    this.Password.EqualsIgnoreCase(other.Password) &&
                    this.SmartCardPIN.EqualsIgnoreCase(other.SmartCardPIN);
                #endregion
                
                #region Advanced / Additional Settings
                // Folds in the advanced and shortcut settings. It only evaluates when the first
                // group already matched.
                isEqual = isEqual &&
                    this.DesktopProtocol.Equals(other.DesktopProtocol) &&
                    this.LanguageId.EqualsIgnoreCase(other.LanguageId) &&
                    
                    this.HideClientAfterLaunchSession.Equals(other.HideClientAfterLaunchSession) &&
                    this.Unattended.Equals(other.Unattended) &&
                    this.NonInteractive.Equals(other.NonInteractive) &&

                    this.ConnectUSBOnStartup.Equals(other.ConnectUSBOnStartup) &&
                    this.ConnectUSBOnInsert.Equals(other.ConnectUSBOnInsert) &&
                    this.NoVMwareAddins.Equals(other.NoVMwareAddins) &&
                    this.Standalone.Equals(other.Standalone) &&
                    
                    this.DesktopShortcut.Equals(other.DesktopShortcut) &&
                    this.StartMenuShortcut.Equals(other.StartMenuShortcut) &&
                    this.WindowsStartupShortcut.Equals(other.WindowsStartupShortcut);
                #endregion
            }

            return isEqual;
        }

        /// <summary>
        /// ReferenceEquals covers both-null and same-instance. The casts to object in the next test
        /// keep this operator from calling itself.
        /// </summary>
        public static bool operator ==(HorizonConnectionSettings a, HorizonConnectionSettings b)
        {
            // If both are null, or both are same instance, return true.
            if (object.ReferenceEquals(a, b))
            {
                return true;
            }

            // If one is null, but not both, return false.
            if (((object)a == null) || ((object)b == null))
            {
                return false;
            }

            return a.Equals(b);
        }

        /// <summary>
        /// Defined through ==, so the two operators cannot disagree.
        /// </summary>
        public static bool operator !=(HorizonConnectionSettings a, HorizonConnectionSettings b)
        {
            return !(a == b);
        }
        #endregion

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override string ToString()
        {
            return base.ToString();
        }
        
        #region Config File IO
        /// <summary>
        /// Generates the contents of a VMware Horizon Connection Configuration file from the property values.
        /// </summary>
        /// <returns></returns>
        public IEnumerable<string> GenerateConfigFileLines(Version viewClientVersion)
		{
			// Collects one line per emitted option, in the order TypeDescriptor returns the
			// properties.
			List<string> connCfgLines = new List<string>();

			try
			{
				foreach (PropertyDescriptor pd in TypeDescriptor.GetProperties(this))
				{
					RegistryValueInfoAttribute rvia = (RegistryValueInfoAttribute)pd.Attributes[typeof(RegistryValueInfoAttribute)];
					// Only properties whose attribute value name starts with "-" are options.
					// Names such as "connectionName" and the shortcut flags are skipped here.
					if (rvia != null && rvia.ValueName.StartsWith("-"))
					{
						MinimumVersionAttribute mva = (MinimumVersionAttribute)pd.Attributes[typeof(MinimumVersionAttribute)];

                        // A missing MinimumVersion always passes. For example, with client version
                        // 3.0, ApplicationName (3.0) is kept and HideClientAfterLaunchSession
                        // (3.1) is dropped.
                        if (mva == null || viewClientVersion >= mva.MinimumVersion)
						{
							Object val = pd.GetValue(this);

                            if (val != null)
							{
								// Null or whitespace-only strings produce no line. Non-string
								// values always pass this test.
								if (pd.PropertyType != typeof(string) || !String.IsNullOrWhiteSpace(val as string))
								{
									if (pd.PropertyType == typeof(bool))
									{
                                        // A false bool writes nothing. A true one writes its
                                        // lowercased text, as in "-unattended true".
                                        if ((bool)val)
                                            connCfgLines.Add(String.Format("{0} {1}", rvia.ValueName, val.ToString().ToLower()));
									}
									else if (pd.PropertyType == typeof(Int32) || (pd.PropertyType.BaseType == typeof(System.Enum) && rvia.EnumAsInt32))
									{
                                        // Int32 values, and enums whose attribute sets
                                        // EnumAsInt32, are written as plain decimal. For example,
                                        // an enum member with value 2 gives "-desktopLayout 2".
                                        connCfgLines.Add(String.Format("{0} {1}", rvia.ValueName, ((int)val).ToString("D")));
									}
									else
									{
                                        // Everything else uses ToString: enums give the member
                                        // name and strings are written as-is, spaces included, as
                                        // in "-serverURL host".
                                        connCfgLines.Add(String.Format("{0} {1}", rvia.ValueName, val.ToString()));
									}
								}
							}
						}
					}
				}

                return connCfgLines;
			}
			catch (Exception exc)
			{
				// Any failure is logged and the method returns null rather than a partial list, so
				// callers must handle null.
				Log.LogException(exc, true);
			}

            return null;
		}

        /// <summary>
        /// Parses a VMware Horizon Connection File and populates the HorizonConnectionSettings object from the contents.
        /// </summary>
        /// <param name="textLines"></param>
        /// <returns></returns>
		public static HorizonConnectionSettings Parse(string connectionName, IEnumerable<string> textLines)
		{
            // Matches a dash plus word characters, an optional single space, then the rest of the
            // line. "-serverURL host" gives valName "-serverURL" and valData "host"; "-unattended"
            // gives empty valData. Lines without a leading dash, including indented ones, do not
            // match and are ignored.
            Regex rxConfigLine = new Regex(@"^(?<valName>-\w+) ?(?<valData>.*)$");

			try
			{
				// Starts from a fresh instance holding only the name, so any option absent from
				// the text keeps its field default.
				HorizonConnectionSettings settings = new HorizonConnectionSettings(connectionName);

				PropertyDescriptorCollection pdc = TypeDescriptor.GetProperties(settings);

                // The query is lazy: each regex match runs during the foreach below, inside the
                // try block.
                var matches = from line in textLines
                              let m = rxConfigLine.Match(line)
                              where m.Success
                              select m;

				foreach (Match m in matches)
				{
					String valName = m.Groups["valName"].Value.Trim();

                    if (!valName.IsEmpty())
                    {
                        // The lookup uses the property name with the dash removed, ignoring case,
                        // then the declared option name. "-serverURL" therefore finds ServerURL,
                        // "-appName" finds ApplicationName, and an unknown option is skipped.
                        PropertyDescriptor pd = pdc.Find(valName.TrimStart(new char[] { '-' }), true)
                            ?? pdc.Cast<PropertyDescriptor>().FirstOrDefault(p => p.Attributes.OfType<RegistryValueInfoAttribute>()
                                .Any(a => String.Equals(a.ValueName, valName, StringComparison.OrdinalIgnoreCase)));

                        // Options that match no property are skipped silently.
                        if (pd != null)
                        {
                            // Non-blank data is parsed according to the property's type. An option
                            // with no data is treated as a switch and set to true.
                            if (!String.IsNullOrWhiteSpace(m.Groups["valData"].Value))
                            {
                                String valData = m.Groups["valData"].Value.Trim();

                                if (pd.PropertyType == typeof(Int32))
                                {
                                    // If the text is not an integer, TryParse fails and the
                                    // property is left unchanged.
                                    Int32 iVal = -1;
                                    if (Int32.TryParse(valData, out iVal))
                                    {
                                        pd.SetValue(settings, iVal);
                                    }
                                }
                                else if (pd.PropertyType == typeof(Boolean))
                                {
                                    bool bVal = false;
                                    // Boolean.TryParse ignores case, so "TRUE" sets true. Text
                                    // such as "1" fails and leaves the property as it was.
                                    if (Boolean.TryParse(valData, out bVal))
                                    {
                                        pd.SetValue(settings, bVal);
                                    }
                                }
                                else if (pd.PropertyType.BaseType == typeof(System.Enum))
                                {
                                    try
                                    {
                                        pd.SetValue(settings, Enum.Parse(pd.PropertyType, valData, true));
                                    }
                                    catch (ArgumentException)
                                    {
                                        // An unrecognized enum text falls back to the property's
                                        // default value instead of aborting the parse.
                                        pd.SetValue(settings, pd.GetDefaultValue());
                                    }
                                }
                                else
                                {
                                    // String properties receive the trimmed data text.
                                    pd.SetValue(settings, valData);
                                }
                            }
                            else
                            {
                                pd.SetValue(settings, true);
                            }
                        }
                    }
				}

				// Options are applied in line order, so a repeated option keeps its last value.
				return settings;
			}
			catch (Exception exc)
			{
				// Any exception is logged and null is returned, so a caller cannot tell a failed
				// parse from empty output without checking for null.
				Log.LogException(exc, true);
			}

			return null;
		}
		#endregion
        
        #region Registry I/O
        /// <summary>
        /// Quick utility function to determine if there is already a registry entry
        /// for a given user, optionally based on connection name
        /// </summary>
        /// <param name="uid">The id of the user to check for.</param>
        /// <param name="name">The user's existing connection name, to differentiate multiple connections.</param>
        /// <returns></returns>
        public static bool Exists(int uid, string name)
        {
            // Opening the key using the Connection Name (or not) returns a valid key.
            // No Connection Name for the purpose of this function means we just want to know if the key for the user exists 
            // without checking for a specific connection setting
            return (0 < DBRegHelper.OpenRegKey(uid, ConnectionsKeyPath + (!name.IsEmpty() ? "\\" + name : ""), false));
        }
		
        /// <summary>
        /// Lists the connections of one user id. Each subkey name under ConnectionsKeyPath becomes
        /// a ClientConnection tagged with Name and that uid.
        /// </summary>
        public static List<ClientConnection> EnumerateConnections(int uid)
        {
            List<ClientConnection> conns = new List<ClientConnection>();

            // OpenRegKey reports success with a positive handle. Zero or less leaves the list
            // empty, so a user with no connections key gets an empty list, not null.
            int uKeyHandle = -1;
            if (0 < (uKeyHandle = DBRegHelper.OpenRegKey(uid, ConnectionsKeyPath, false)))
            {
                conns = DBRegHelper.EnumerateRegSubKeys(uKeyHandle).Select(cn => new ClientConnection(HorizonConnectionSettings.Name, cn, uid)).ToList();
			}

            return conns;
        }
		
		/// <summary>
		/// Copies one named connection from user srcid to user dstid. If the source key cannot be
		/// opened, nothing happens and the destination is left untouched.
		/// </summary>
		public static void Copy(int srcid, string name, int dstid)
		{
            int srcKeyHandle = -1, dstKeyHandle = -1;
            // The source is opened with false as the third argument, as in Exists and
            // EnumerateConnections.
            if (0 < (srcKeyHandle = DBRegHelper.OpenRegKey(srcid, Path.Combine(ConnectionsKeyPath, name), false)))
            {
                // Ensure the destination is deleted
                HorizonConnectionSettings.Delete(dstid, name);

                // Delete runs first, so the destination is reopened here with true as the third
                // argument and starts without any old subkeys from a previous copy.
                if(0 < (dstKeyHandle = DBRegHelper.OpenRegKey(dstid, Path.Combine(ConnectionsKeyPath, name), true)))
                {
                    // Subkeys are copied through the remoting client using the two handles just
                    // opened.
                    RemotingClient.Instance.Reg_DuplicateSubKeys(srcKeyHandle, dstKeyHandle, true);
                }
            }
        }
        /// <summary>
        /// Deletes the client connection from the registry
        /// </summary>
        public static void Delete(int uid, string name)
        {
            // Path.Combine with an empty name returns ConnectionsKeyPath itself, so an empty name
            // targets the whole Connections key for that user.
            DBRegHelper.DeleteRegKey(uid, Path.Combine(ConnectionsKeyPath, name));
        }
		#endregion

		#endregion
	}
}
