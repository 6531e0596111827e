/*
 * Models a Windows unattend answer file as properties and converts between them and an XML
 * document with generalize, specialize and oobeSystem passes. Load, LoadXml and LoadTemplate fill
 * xmlDoc and call ParseXml, which reads the passes in that order, so later passes overwrite
 * earlier values. Save instead builds a fresh document from the properties. Both sides share
 * xmlDoc, nsmgr and the pass elements, and find nodes by XPath under the "default" prefix.
 * PrepareForClient sets the target OS and architecture, ensures a time zone and calls Save;
 * Save(filename) and WriteFile also write the file. The OS version steers the product key, the
 * namespaces, the written elements and the properties a property grid shows.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Management;
using System.Reflection;
using System.Text;
using System.Xml;

using Brimelio.Manager.Common;
using Brimelio.Manager.Logging;
using Brimelio.Manager.Toolkit;
using Brimelio.Manager.Toolkit.CustomAttributes;

namespace Brimelio.Manager.Sysprep
{
	/// <summary>
	/// Implements ICustomTypeDescriptor so a property grid sees the public properties filtered by
	/// their TargetOs attribute, and DefaultProperty makes AutoLogonEnabled the grid's default
	/// entry. Category, DisplayName, Description and DefaultValue on the members are read by that
	/// grid, not by the XML code.
	/// </summary>
	[Serializable]
	[DefaultProperty("AutoLogonEnabled")]
	public class SysprepSettings : ICloneable, IEquatable<SysprepSettings>, ICustomTypeDescriptor
	{
		#region Constants
		public const string ANSWER_FILE_NAME = "sysprep_unattend.xml";

		/// <summary>
		/// Fallback product keys returned by GetProductKeyForCurrentOs; SelectKey also falls back
		/// to DEFAULT_WE10_PRODUCT_KEY when it gets a null or empty key array.
		/// </summary>
		protected const string DEFAULT_WES7_PRODUCT_KEY     = "H38WW-4J4TB-4XY3Y-J83DM-Y9TXM";
		protected const string DEFAULT_WE8_PRODUCT_KEY      = "24CYP-TN679-C38QR-RTYVH-3JYPM";
		protected const string DEFAULT_WE10_PRODUCT_KEY     = "KNM4X-HJYYR-24GQ7-TVPTT-D3WWW";

		/// <summary>
		/// Build numbers that GetProductKeyForCurrentOs compares with OsVersion.Build to choose a
		/// key or key list.
		/// </summary>
		protected const int    LTSB_2016_BUILD              = 14393;
		protected const int    LTSC_2019_BUILD              = 17763;
		protected const int    LTSC_2021_BUILD              = 19044;
		protected const int    LTSC_2024_BUILD              = 26100;

		protected const string DEFAULT_LTSC_2024_PRODUCT_KEY = "2HHHN-RH9HC-VQ8DF-P7VF4-TVPKD";

		/// <summary>
		/// Display name used as DefaultValue for the locale properties and as the fallback input
		/// locale and UI language fallback; the properties hold display names, which Locale.LOCALES
		/// maps to the text written to the file.
		/// </summary>
		protected const string DEFAULT_LOCALE               = "English (United States)";
		/// <summary>
		/// Exact command text Save writes to enable the built-in administrator. ParseXml treats
		/// this text, compared case-insensitively, in a command path or command line as
		/// EnableLocalAdmin being on, so the written and the matched text must stay identical for a
		/// file to round-trip.
		/// </summary>
		protected const string ADMIN_ENABLE_VALUE           = "net user administrator /active:yes";

		public const string DEFAULT_ADMIN_USERNAME          = "Administrator";
		protected const string DEFAULT_ADMIN_PASSWORD       = "admin";
		protected const string DEFAULT_USERNAME             = "ThinClientUser";
		protected const string DEFAULT_USER_DESCRIPTION     = "Default thin client user account";
		/// <summary>
		/// Written as AutoLogon/LogonCount; Save also adds a first-logon command that deletes the
		/// AutoLogonCount registry value.
		/// </summary>
		protected const int    DEFAULT_AUTOLOGON_COUNT      = 99999;
		protected const int    DEFAULT_HORIZ_RESOLUTION     = 1024;
		protected const int    DEFAULT_VERT_RESOLUTION      = 768;
		/// <summary>
		/// Reads the third entry of LocalAccount.LOCAL_GROUPS, so that array needs at least three
		/// items when this type initializes.
		/// </summary>
		protected static readonly string DEFAULT_USER_GROUP = LocalAccount.LOCAL_GROUPS[2];
		/// <summary>
		/// Static readonly fields initialize in textual order, so ColorDepths must stay above
		/// DEFAULT_COLOR_DEPTH, which takes its fourth entry (32, matching the DefaultValue on
		/// ColorDepth).
		/// </summary>
		public static readonly int[] ColorDepths                        = new[] { 8, 16, 24, 32 };
		protected static readonly int  DEFAULT_COLOR_DEPTH   = ColorDepths[3];
		protected static readonly Size DEFAULT_RESOLUTION    = new Size( DEFAULT_HORIZ_RESOLUTION, DEFAULT_VERT_RESOLUTION );

		/// <summary>
		/// Pass names indexed 0, 1 and 2 by ParseXml and Save; the index order is the order in
		/// which both methods handle the passes.
		/// </summary>
		protected static readonly string[] PASS              = new []{"generalize", "specialize", "oobeSystem"};
		/// <summary>
		/// Candidate keys per LTSC build; SelectKey picks one by KeyNumber and clamps to the last
		/// entry.
		/// </summary>
		protected static readonly string[] DEFAULT_LTSB_2016_PRODUCT_KEYS = new[] { "WMQMP-PN73X-J8XG6-PKQPD-2WG49", "Q8NBM-JXVQG-JBQ6B-24CMH-4C3F9" };
		protected static readonly string[] DEFAULT_LTSC_2019_PRODUCT_KEYS = new[] { "PHWHN-97DBK-GRJWY-PG4MQ-BHCFY", "XBMHX-69NM9-4Q77W-HTXH7-QPG2B", "2FRD7-FNP6M-96TQC-RJKD8-6MWRY" };
		protected static readonly string[] DEFAULT_LTSC_2021_PRODUCT_KEYS = new[] { "27NRJ-KQFQF-67R9C-8DWQT-V6GBV" };

		/// <summary>
		/// Namespace declaration attributes that AddComponentElement puts on each component it
		/// creates; their xmlns prefix makes AddElement set them as plain attributes instead of
		/// resolving the prefix through nsmgr.
		/// </summary>
		protected static readonly KeyValuePair<string, string> XmlnsWcm = new KeyValuePair<string, string>( "xmlns:wcm", "http://schemas.microsoft.com/WMIConfig/2002/State" );
		protected static readonly KeyValuePair<string, string> XmlnsXsi = new KeyValuePair<string, string>( "xmlns:xsi", "http://www.w3.org/2001/XMLSchema-instance" );

		/// <summary>
		/// XPath 1.0 cannot match elements in a default namespace without a prefix, so nsmgr binds
		/// this prefix to the unattend namespace and QualifyPath puts it on each path step.
		/// </summary>
		protected const string DEFAULT_PREFIX = "default";
		protected const string ROOT_NAME      = "unattend";

		/// <summary>
		/// Namespaces registered with nsmgr for a new document; the empty key is the namespace of
		/// the unattend root element and of the elements AddElement creates.
		/// </summary>
		protected static Dictionary<string, string> COMMON_NAMESPACES = new Dictionary<string, string>
		{
			{ "", "urn:schemas-microsoft-com:unattend" },
			{ "wcm", "http://schemas.microsoft.com/WMIConfig/2002/State" },
			{ "xsi", "http://www.w3.org/2001/XMLSchema-instance" }
		};

		/// <summary>
		/// The WES7 and WE8 tables bind the same "ew" prefix to different URIs; CreateNewXmlDoc and
		/// LoadNamespaces register at most one of them per document, chosen by OsVersion.
		/// </summary>
		protected static Dictionary<string, string> WES7_DEFAULT_NAMESPACES = new Dictionary<string, string>
		{
			{ "ew", "urn:schemas-microsoft-com:embedded.unattend.internal.v1" }
		};

		protected static Dictionary<string, string> WE8_DEFAULT_NAMESPACES = new Dictionary<string, string>
		{
			{ "ew", "urn:schemas-microsoft-com:embedded.unattend.internal.v2" }
		};
		#endregion Constants


		#region Data Members
		/// <summary>
		/// Built once when the type initializes and keyed by display name; the SystemTimeZone
		/// setter and GetTimeZoneInfo both search it, so a zone that did not make it into this map
		/// can be neither selected nor parsed.
		/// </summary>
		public static SortedDictionary<string, TimeZoneInfo> TimeZones  = GetTimeZones();

		/// <summary>
		/// Current document: replaced by Load and LoadXml, rebuilt by Save and returned by
		/// ToString. nsmgr must be rebuilt for the same document, because XPath lookups and the
		/// namespace AddElement uses both come from it.
		/// </summary>
		protected XmlDocument           xmlDoc;
		protected XmlNamespaceManager   nsmgr;
		/// <summary>
		/// Pass elements found by ParseXml or created by Save; they point into xmlDoc and go stale
		/// whenever xmlDoc is replaced.
		/// </summary>
		protected XmlElement            generalizePass;
		protected XmlElement            specializePass;
		protected XmlElement            oobeSystemPass;
		/// <summary>
		/// Backing field for SystemTimeZone and TimeZoneInfo. ParseXml and PrepareForClient assign
		/// it directly, which skips the AutoDaylightSavingsTime update the setters perform; Save
		/// dereferences it, so it must be non-null by then.
		/// </summary>
		protected TimeZoneInfo          timeZone;

		protected string name                                           = "";
		/// <summary>
		/// Written lowercase into each component's processorArchitecture attribute and parsed back
		/// case-insensitively by ParseXml.
		/// </summary>
		protected ProcessorArchitecture processorArchitecture           = ProcessorArchitecture.X86;

		[Browsable( false )]
		public string Name
		{
			get { return name; }
			set { name = value; }
		}

		/// <summary>
		/// Drives the OS-specific branches of ParseXml, Save, GetProductKeyForCurrentOs and
		/// FilterProperties; set by the constructors and by PrepareForClient when it is given a
		/// non-null version.
		/// </summary>
		[Category( "Version" )]
		[DisplayName( "Target OS Version" )]
		[ReadOnly( true )]
		public Version OsVersion                                        { get; protected set; }

		[Category( "ProcessorArchitecture" )]
		[DisplayName( "Target Processor Architecture" )]
		[ReadOnly( true )]
		public ProcessorArchitecture ProcessorArchitecture
		{
			get { return processorArchitecture; }
			protected set { processorArchitecture = value; }
		}

		/// <summary>
		/// Index into the LTSC key arrays used by SelectKey; zero or negative picks the first key,
		/// and values past the end pick the last.
		/// </summary>
		[Browsable( false )]
		public int KeyNumber                                            { get; set; }

		/// <summary>
		/// Generalize-pass values: ParseXml replaces them only when the file holds a parseable
		/// value, and Save writes them unconditionally.
		/// </summary>
		[ElementInfo( "DoNotCleanUpNonPresentDevices", ComponentName = "Microsoft-Windows-PnpSysprep" )]
		[DefaultValue(true)]
		[Browsable( false )]
		protected bool  DoNotCleanUpNonPresentDevices                   { get; set; } = true;

		[ElementInfo( "PersistAllDeviceInstalls", ComponentName = "Microsoft-Windows-PnpSysprep" )]
		[DefaultValue(true)]
		[Browsable( false )]
		protected bool  PersistAllDeviceInstalls                        { get; set; } = true;

		[ElementInfo( "SkipRearm", ComponentName = "Microsoft-Windows-Security-SPP" )]
		[DefaultValue(1)]
		[Browsable( false )]
		protected int   SkipRearm                                       { get; set; } = 1;


		[Category( "User Account Settings" )]
		[DisplayName( "Enable Local Administrator" )]
		[Description( "Enable/disable Local Administrator logon" )]
		[DefaultValue(true)]
		public bool EnableLocalAdmin                                    { get; set; } = true;

		/// <summary>
		/// Backing list seeded from the installed UI culture name; ParseXml clears and refills this
		/// same list instance instead of replacing it.
		/// </summary>
		protected List<Locale>  inputLocales                            = Locale.Parse(CultureInfo.InstalledUICulture.Name ).ToList();

		[ElementInfo( "InputLocale", ComponentName = "Microsoft-Windows-International-Core" )]
		[Category( "Culture/Language Settings" )]
		[DisplayName( "Input Locale" )]
		[Description( "Specifies the input language and the method for input devices, such as the keyboard layout." )]
		public List<Locale> InputLocales
		{
			get { return inputLocales; }
			// Keeps only non-null locales whose Name is not blank and stores a new list, so the
			// caller's list object is not kept; null gives an empty list. Example: {null, a locale
			// named "  ", a locale named "X"} keeps only the last one.
			set
			{
				inputLocales = value != null
					? value.Where( l => l != null && !string.IsNullOrWhiteSpace( l.Name ) ).ToList()
					: new List<Locale>();
			}
		}

		/// <summary>
		/// Holds a locale display name: Save writes Locale.LOCALES[SystemLocale], and ParseXml maps
		/// the file text back with Locale.FindLocaleName. DefaultValue only drives property-grid
		/// reset and bold display; the starting value comes from the installed UI culture.
		/// </summary>
		[ElementInfo("SystemLocale", ComponentName = "Microsoft-Windows-International-Core")]
		[Category( "Culture/Language Settings" )]
		[DisplayName( "System Locale" )]
		[Description( "Specifies the default language to use for non-Unicode programs." )]
		[DefaultValue( DEFAULT_LOCALE )]
		[TypeConverter( typeof( LocaleConverter ) )]
		public string           SystemLocale                            { get; set; } = Locale.FindLocaleName( CultureInfo.InstalledUICulture.Name );
		[ElementInfo( "UILanguage", ComponentName = "Microsoft-Windows-International-Core" )]
		[Category( "Culture/Language Settings" )]
		[DisplayName( "UI Language" )]
		[Description( "Specifies the default system language to display user interface (UI) items (such as menus, dialog boxes, and help files)." )]
		[DefaultValue( DEFAULT_LOCALE )]
		[TypeConverter( typeof( LocaleConverter ) )]
		public string           UILanguage                              { get; set; } = Locale.FindLocaleName( CultureInfo.InstalledUICulture.Name );
		/// <summary>
		/// The UI language fallback has no public property; ParseXml fills it only for IsWin10
		/// files that contain the element, and Save writes it only when IsWin10OrLater.
		/// </summary>
		protected string        uiLanguageFallback                      = DEFAULT_LOCALE;
		[ElementInfo( "UserLocale", ComponentName = "Microsoft-Windows-International-Core" )]
		[Category( "Culture/Language Settings" )]
		[DisplayName( "User Locale" )]
		[Description( "Specifies the per-user settings used for formatting dates, times, currency, and numbers." )]
		[DefaultValue( DEFAULT_LOCALE )]
		[TypeConverter( typeof( LocaleConverter ) )]
		public string           UserLocale                              { get; set; } = Locale.FindLocaleName( CultureInfo.InstalledUICulture.Name );
		/// <summary>
		/// Read from the specialize pass and written back there; the setter is protected, so
		/// outside code changes it only by loading a file.
		/// </summary>
		[ElementInfo( "ComputerName", ComponentName = "Microsoft-Windows-Shell-Setup" )]
		[Browsable( false )]
		[DefaultValue("*")]
		public string           ComputerName                            { get; protected set; } = "*";
		/// <summary>
		/// ParseXml fills this from the file, but Save writes GetProductKeyForCurrentOs() instead,
		/// so the stored value does not reach a saved file.
		/// </summary>
		[ElementInfo( "ProductKey", ComponentName = "Microsoft-Windows-Shell-Setup" )]
		[Browsable( false )]
		public string           ProductKey                              { get; protected set; } = DEFAULT_WES7_PRODUCT_KEY;

		[ElementInfo( "CopyProfile", ComponentName = "Microsoft-Windows-Shell-Setup" )]
		[Category( "User Account Settings" )]
		[DisplayName( "Copy User Profile" )]
		[Description( "Specifies that the currently logged-on user profile is copied. Set to true only if there are customizations made to the logged-on user profile that you need to apply to all new users." )]
		[DefaultValue(true)]
		public bool             CopyProfile                             { get; set; } = true;

		/// <summary>
		/// Values the AutoLogonEnabled setter restores when autologon is switched on; ParseXml
		/// updates them together with the public properties whenever a pass contains AutoLogon.
		/// </summary>
		protected string        origAutoLogonDomain                     = "";
		protected string        origAutoLogonUsername                   = DEFAULT_USERNAME;
		protected string        origAutoLogonPassword                   = DEFAULT_USERNAME;
		/// <summary>
		/// Backing flag; ParseXml writes it directly so that reading a file does not run the
		/// restore-or-blank logic in the AutoLogonEnabled setter.
		/// </summary>
		protected bool          autoLogonEnabled                        = true;


		[ElementInfo( "AutoLogon/Domain", ComponentName = "Microsoft-Windows-Shell-Setup" )]
		[Category( "Auto Logon Settings" )]
		[DisplayName( "Domain" )]
		[Description( "Specifies the domain to which the computer is logging on." )]
		[DefaultValue("")]
		public string AutoLogonDomain                                   { get; set; } = "";

		[ElementInfo( "AutoLogon/Name", ComponentName = "Microsoft-Windows-Shell-Setup" )]
		[Category( "Auto Logon Settings" )]
		[DisplayName( "Username" )]
		[Description( "Specifies the user account name used for autologon." )]
		[DefaultValue(DEFAULT_USERNAME)]
		public string AutoLogonUsername                                 { get; set; } = DEFAULT_ADMIN_USERNAME;

		[ElementInfo( "AutoLogon/Password/Value", ComponentName = "Microsoft-Windows-Shell-Setup" )]
		[Category( "Auto Logon Settings" )]
		[DisplayName( "Password" )]
		[Description( "Specifies the password for the account used for autologon." )]
		[PasswordPropertyText( true )]
		[DefaultValue(DEFAULT_USERNAME)]
		public string AutoLogonPassword                                 { get; set; } = DEFAULT_ADMIN_PASSWORD;

		[ElementInfo( "AutoLogon/LogonCount", ComponentName = "Microsoft-Windows-Shell-Setup" )]
		[Category( "Auto Logon Settings" )]
		[DefaultValue(DEFAULT_AUTOLOGON_COUNT)]
		[Browsable( false )]
		[ReadOnly( true )]
		public int AutoLogonCount                                       { get; protected set; } = DEFAULT_AUTOLOGON_COUNT;

		/// <summary>
		/// FilterProperties hides these Windows 10 shell options for other versions according to
		/// TargetOs. ParseXml reads them only when IsWin10, and Save writes them in specialize for
		/// IsWin8 or IsWin10 and in oobeSystem for IsWin10.
		/// </summary>
		[ElementInfo("EnableStartMenu", ComponentName = "Microsoft-Windows-Shell-Setup")]
		[Category("Windows Features")]
		[DisplayName("Enable Start Menu")]
		[Description("Specifies whether to enable the Start Menu.")]
		[TargetOs("10.0")]
		[DefaultValue(true)]
		public bool EnableStartMenu { get; set; } = true;

		[ElementInfo("ShowPowerButtonOnStartScreen", ComponentName = "Microsoft-Windows-Shell-Setup")]
		[Category("Windows Features")]
		[DisplayName("Show Power Button on Start Screen")]
		[Description("Specifies whether to show the Power Button on Start Screen.")]
		[TargetOs("10.0")]
		[DefaultValue(true)]
		public bool ShowPowerButtonOnStartScreen { get; set; } = true;

		[ElementInfo("WindowsFeatures/ShowInternetExplorer", ComponentName = "Microsoft-Windows-Shell-Setup")]
		[Category("Windows Features")]
		[DisplayName("Show Internet Explorer")]
		[Description("Specifies whether to show Internet Explorer.")]
		[TargetOs("10.0")]
		[DefaultValue(true)]
		public bool ShowInternetExplorer { get; set; } = true;

		[ElementInfo("WindowsFeatures/ShowWindowsMediaPlayer", ComponentName = "Microsoft-Windows-Shell-Setup")]
		[Category("Windows Features")]
		[DisplayName("Show Windows Media Player")]
		[Description("Specifies whether to show Windows Media Player.")]
		[TargetOs("10.0")]
		[DefaultValue(true)]
		public bool ShowWindowsMediaPlayer { get; set; } = true;

		[ElementInfo("DesktopOptimization/GoToDesktopOnSignIn", ComponentName = "Microsoft-Windows-Shell-Setup")]
		[Category("Desktop Optimization")]
		[DisplayName("Go to Desktop on Sign-in")]
		[Description("Specifies whether to show the Desktop on user sign-in.")]
		[TargetOs("10.0")]
		[DefaultValue(true)]
		public bool GoToDesktopOnSignIn { get; set; } = true;

		[ElementInfo("DesktopOptimization/ShowWindowsStoreAppsOnTaskbar", ComponentName = "Microsoft-Windows-Shell-Setup")]
		[Category("Desktop Optimization")]
		[DisplayName("Show Windows Store Apps on Taskbar")]
		[Description("Specifies whether to show Windows Store Apps on the taskbar.")]
		[TargetOs("10.0")]
		[DefaultValue(false)]
		public bool ShowWindowsStoreAppsOnTaskbar { get; set; } = false;

		/// <summary>
		/// Expected to be one of ColorDepths, which ColorDepthConverter offers in the grid; Save
		/// writes it only when Resolution is not empty.
		/// </summary>
		[ElementInfo("Display/ColorDepth", ComponentName = "Microsoft-Windows-Shell-Setup")]
		[Category("Display Settings")]
		[DisplayName("Color Depth")]
		[Description("Specifies a valid color depth for the display device in bits per pixel.")]
		[DefaultValue(32)]
		[TypeConverter( typeof( ColorDepthConverter ) )]
		public int ColorDepth                                           { get; set; } = DEFAULT_COLOR_DEPTH;

		/// <summary>
		/// Delegates to the shared Resolution object, so Resolution must be non-null; the
		/// ElementInfo paths match the Display paths Save and ParseXml use.
		/// </summary>
		[ElementInfo( "Display/HorizontalResolution", ComponentName = "Microsoft-Windows-Shell-Setup" )]
		[Browsable( false )]
		[Category( "Display Settings" )]
		public int HorizontalResolution
		{
			get { return Resolution.HorizontalResolution; }
			set { Resolution.HorizontalResolution = value; }
		}

		[ElementInfo( "Display/VerticalResolution", ComponentName = "Microsoft-Windows-Shell-Setup" )]
		[Browsable( false )]
		[Category( "Display Settings" )]
		public int VerticalResolution
		{
			get { return Resolution.VerticalResolution; }
			set { Resolution.VerticalResolution = value; }
		}

		/// <summary>
		/// DisplayResolution is a class, since its properties are assigned through this getter, so
		/// Clone leaves one instance shared between the original and the copy.
		/// </summary>
		[Category( "Display Settings" )]
		[Description( "Specifies a valid resolution for the display device." )]
		[DefaultValue(typeof(DisplayResolution),"<Unspecified>")]
		[TypeConverter( typeof( ResolutionConverter ) )]
		public DisplayResolution Resolution                             { get; set; } = new DisplayResolution();


		[ElementInfo( "TimeZone", ComponentName = "Microsoft-Windows-Shell-Setup" )]
		[Description( "Specifies the computer's time zone." )]
		[Category( "Time Zone Settings" )]
		[DisplayName( "Time Zone" )]
		[TypeConverter( typeof( TimeZoneConverter ) )]
		public string           SystemTimeZone
		{
			// Empty string when no zone is set, otherwise the display name that keys TimeZones.
			get
			{
				if (this.timeZone == null)
					return "";
				return this.timeZone.DisplayName;
			}
			set
			{
				// Looks the display name up in TimeZones: an unknown name throws
				// KeyNotFoundException and null throws ArgumentNullException. The DST flag is then
				// taken from the zone; for example a zone with SupportsDaylightSavingTime false
				// sets DisableAutoDaylightTimeSet true, which makes Save emit that element in the
				// specialize pass.
				this.timeZone = TimeZones[value];
				AutoDaylightSavingsTime = (timeZone != null && timeZone.SupportsDaylightSavingTime);
			}
		}

		[Category( "Time Zone Settings" )]
		[DisplayName( "Automatic Daylight Saving Time" )]
		[Description( "Specifies whether to enable the destination computer to automatically change between daylight saving time and standard time." )]
		[DefaultValue(true)]
		public bool AutoDaylightSavingsTime
		{
			get { return !DisableAutoDaylightTimeSet; }
			set { DisableAutoDaylightTimeSet = !value; }
		}

		[ElementInfo("DisableAutoDaylightTimeSet", ComponentName = "Microsoft-Windows-Shell-Setup")]
		[DefaultValue(false)]
		[Browsable(false)]
		public bool DisableAutoDaylightTimeSet { get; protected set; } = false;

		/// <summary>
		/// Protected counterpart of SystemTimeZone that takes a TimeZoneInfo directly; unlike
		/// SystemTimeZone its setter accepts null, which sets AutoDaylightSavingsTime to false.
		/// </summary>
		[Browsable( false )]
		protected TimeZoneInfo  TimeZoneInfo
		{
			get { return timeZone; }
			set
			{
				timeZone = value;
				AutoDaylightSavingsTime = (timeZone != null && timeZone.SupportsDaylightSavingTime);
			}
		}

		
		[Description( "Specifies whether the autologon process is enabled." )]
		[Category( "Auto Logon Settings" )]
		[DisplayName( "Enabled" )]
		[DefaultValue(true)]
		[ElementInfo( "AutoLogon/Enabled", ComponentName = "Microsoft-Windows-Shell-Setup" )]
		public bool             AutoLogonEnabled
		{
			get { return autoLogonEnabled; }
			// Switching on copies the orig* values back into the public properties and switching
			// off blanks them, so an off/on toggle replaces any values typed in meanwhile. Before
			// any file is parsed, such a toggle sets AutoLogonUsername and AutoLogonPassword to
			// DEFAULT_USERNAME and the domain to "".
			set
			{
				autoLogonEnabled = value;
				if ( value == true )
				{
					AutoLogonDomain     = origAutoLogonDomain;
					AutoLogonUsername   = origAutoLogonUsername;
					AutoLogonPassword   = origAutoLogonPassword;
				}
				else
				{
					AutoLogonDomain     = "";
					AutoLogonUsername   = "";
					AutoLogonPassword   = "";
				}
			}
		}

		/// <summary>
		/// One value for all three firewall profiles: Save writes it to each profile, and ParseXml
		/// sets it true only when all three read true.
		/// </summary>
		[Category( "Windows Firewall Settings" )]
		[DisplayName( "Enable Windows Firewall" )]
		[Description( "Enables Windows Firewall for all profiles." )]
		[DefaultValue(false)]
		public bool EnableFirewall                                      { get; set; } = false;

		[Category( "Windows Firewall Settings" )]
		[DisplayName( "Disable Notifications" )]
		[Description( "Disables Windows® Firewall notifications for all profiles." )]
		[DefaultValue(true)]
		public bool DisableFirewallNotifications                        { get; set; } = true;

		#region Win7-Only Properties
		/// <summary>
		/// OOBE settings with no public property; they reach the XML only through ParseXml and
		/// Save, and protectYourPC is written as its integer value.
		/// </summary>
		protected PcProtection  protectYourPC                           = PcProtection.Disabled;

		protected string        networkLocation                         = "Work";
		protected bool          hideWirelessSetupInOOBE                 = true;
		protected bool          skipMachineOOBE                         = true;
		protected bool          skipUserOOBE                            = true;
		protected bool          hideEULAPage                            = true;

		/// <summary>
		/// Written as the plain-text administrator password in oobeSystem; SetLocalAccounts also
		/// uses it for the Administrator account it adds when IsWin10OrLater is false.
		/// </summary>
		[Category( "User Account Settings" )]
		[DisplayName( "Administrator Password" )]
		[Description( "Specifies the administrator password for the computer." )]
		[PasswordPropertyText( true )]
		[DefaultValue(DEFAULT_ADMIN_PASSWORD)]
		public string AdminPassword                                     { get; set; } = DEFAULT_ADMIN_PASSWORD;

		/// <summary>
		/// Starts with one default account; GetLocalAccounts replaces the list, and
		/// SetLocalAccounts may add or remove an Administrator entry in it during Save.
		/// </summary>
		[Category( "User Account Settings" )]
		[DisplayName( "Local Accounts" )]
		[Description( "Specifies the details of local accounts to be created during installation." )]
		public List<LocalAccount> LocalAccounts                         { get; set; } = new List<LocalAccount>{
			new LocalAccount(DEFAULT_USERNAME, DEFAULT_USERNAME, DEFAULT_USER_DESCRIPTION, DEFAULT_USER_GROUP, DEFAULT_USERNAME)
		};
		#endregion Win7-only properties
		#endregion Data Members


		#region Constructors
		/// <summary>
		/// Creates settings from the field defaults for the given target; osVersion may be null,
		/// which GetProductKeyForCurrentOs treats like Windows 7.
		/// </summary>
		public SysprepSettings( Version osVersion, ProcessorArchitecture architecture = ProcessorArchitecture.X86 )
		{
			// Field initializers have already run. The left-hand TimeZoneInfo is the protected
			// property and the right-hand one the static System.TimeZoneInfo.Local, so the setter
			// also derives AutoDaylightSavingsTime from the local zone.
			TimeZoneInfo        = TimeZoneInfo.Local;
			OsVersion           = osVersion;
			ProcessorArchitecture = architecture;
		}
		
		/// <summary>
		/// Same as the other constructor, then sets the name that Equals compares
		/// case-insensitively.
		/// </summary>
		public SysprepSettings(string name, Version osVersion, ProcessorArchitecture architecture = ProcessorArchitecture.X86)
			: this( osVersion, architecture )
		{
			this.name = name;
		}
		#endregion Constructors


		#region Common Methods
		/// <summary>
		/// Builds the display-name map used by SystemTimeZone, sorted with TimeZoneComparer, one zone
		/// for each display name (Mono's display names are abbreviations that zones share, and its list
		/// can lack the local zone, the default, and UTC). If building fails, the error is logged and
		/// an empty map is returned.
		/// </summary>
		public static SortedDictionary<string, TimeZoneInfo> GetTimeZones()
		{
			var zones			 = new SortedDictionary<string, TimeZoneInfo>();
			try
			{
				// GroupBy keeps the first zone per display name; Local and Utc are appended after
				// the system list, so they enter the map only when no system zone already uses
				// their display name.
				zones			 = new SortedDictionary<string, TimeZoneInfo>(TimeZoneInfo.GetSystemTimeZones().Append(TimeZoneInfo.Local).Append(TimeZoneInfo.Utc).GroupBy((TimeZoneInfo tz) => tz.DisplayName).ToDictionary(g => g.Key, g => g.First()),
					new TimeZoneComparer());
			}
			catch( Exception exc )
			{
				Log.LogException( exc, false );
			}
			return zones;
		}

		/// <summary>
		/// Matches a zone in TimeZones by StandardName or Id with EqualsIgnoreCase; First throws
		/// when nothing matches, and the catch turns that into null. ParseXml passes the file's
		/// TimeZone text, which Save writes from timeZone.Id.
		/// </summary>
		public static TimeZoneInfo GetTimeZoneInfo(string standardNameOrId )
		{
			Log.LogDebug( "TimeZone Name: '{0}'", standardNameOrId );
			try
			{
				return TimeZones.Values.First(t => t.StandardName.EqualsIgnoreCase(standardNameOrId) || t.Id.EqualsIgnoreCase(standardNameOrId));
			}
			catch
			{
				return null;
			}
		}

		/// <summary>
		/// Picks the product key Save writes. Checks run top to bottom: null or IsWin7, then the
		/// LTSC 2024 checks, then IsWin10 by build, then IsWin8, else the WES7 key. Example: a
		/// version with Build 17763 that IsWin10 accepts goes to SelectKey over the three LTSC 2019
		/// keys, so KeyNumber 1 returns the second one.
		/// </summary>
		public string GetProductKeyForCurrentOs()
		{
			if (OsVersion == null || OsVersion.IsWin7())
			{
				return DEFAULT_WES7_PRODUCT_KEY;
			}
			else if (OsVersion.IsWin11Ltsc2024() || OsVersion.Build == LTSC_2024_BUILD)
			{
				return DEFAULT_LTSC_2024_PRODUCT_KEY;
			}
			else if (OsVersion.IsWin10())
			{
				// Build 19045 is handled like the LTSC 2021 build and shares its key list; any
				// other IsWin10 build gets the WE10 default.
				if( OsVersion.Build == LTSC_2021_BUILD || OsVersion.Build == 19045 /*WE10*/ )
				{
					return SelectKey( DEFAULT_LTSC_2021_PRODUCT_KEYS );
				}
				else if ( OsVersion.Build == LTSC_2019_BUILD )
				{
					return SelectKey( DEFAULT_LTSC_2019_PRODUCT_KEYS );
				}
				else if ( OsVersion.Build == LTSB_2016_BUILD )
				{
					return SelectKey( DEFAULT_LTSB_2016_PRODUCT_KEYS );
				}
				else
				{
					return DEFAULT_WE10_PRODUCT_KEY;
				}
			}
			else if (OsVersion.IsWin8())
			{
				return DEFAULT_WE8_PRODUCT_KEY;
			}
			return DEFAULT_WES7_PRODUCT_KEY;
		}

		/// <summary>
		/// Clamps KeyNumber into the array: with three keys (upper bound 2), KeyNumber 0 or -4
		/// returns keys[0], 1 returns keys[1] and 7 returns keys[2]. A null or empty array falls
		/// back to the WE10 default.
		/// </summary>
		private string SelectKey( string[] keys )
		{
			if ( keys == null || keys.Length == 0 ) return DEFAULT_WE10_PRODUCT_KEY;

			if ( KeyNumber > 0 )
			{
				var top = keys.GetUpperBound( 0 );
				if ( KeyNumber <= top )
				{
					return keys[KeyNumber];
				}
				else
				{
					return keys[top];
				}
			}
			else
			{
				return keys[0];
			}
		}


		/// <summary>
		/// Retargets the settings and regenerates xmlDoc in memory without writing a file. A null
		/// osVersion keeps the current OsVersion, while the architecture is always replaced.
		/// </summary>
		public void PrepareForClient(Version osVersion, ProcessorArchitecture architecture)
		{
			if( osVersion != null )
			{	// we've been told the target os
				this.OsVersion = osVersion;
			}
			ProcessorArchitecture = architecture;

			// Save dereferences timeZone.Id, so a missing zone, for example one ParseXml could not
			// match, is replaced by UTC; this writes the field directly and leaves the DST flags
			// as they were.
			if ( timeZone == null )
			{
				timeZone = TimeZoneInfo.Utc;
			}

			// A false result from Save becomes an exception here, so callers need not check a
			// return value.
			if (!Save())
			{
				throw new InvalidOperationException( "Failed to regenerate sysprep unattend answer file for client." );
			}
			Log.LogDebug( "Prepared unattend for OS {0} arch {1}, ProductKey={2}", OsVersion, ProcessorArchitecture, GetProductKeyForCurrentOs() );
		}

		/// <summary>
		/// Quotes a value as one command-line argument by the usual Windows convention: backslashes
		/// stay literal unless they precede a quote, in which case they are doubled and the quote
		/// is escaped, and trailing backslashes are doubled before the closing quote. Examples:
		/// a\"b becomes "a\\\"b", C:\x\ becomes "C:\x\\", Thin User becomes "Thin User", and null
		/// becomes "".
		/// </summary>
		private static string QuoteArgument( string value )
		{
			var sb = new StringBuilder( "\"" );
			var backslashes = 0;
			foreach ( var ch in value ?? "" )
			{
				if ( ch == '\\' ) { backslashes++; continue; }
				sb.Append( '\\', ch == '"' ? backslashes * 2 + 1 : backslashes );
				backslashes = 0;
				sb.Append( ch );
			}
			sb.Append( '\\', backslashes * 2 );
			return sb.Append( '"' ).ToString();
		}
		#endregion Common Methods


		#region XML Manipulation Methods
		/// <summary>
		/// Replaces xmlDoc with a document holding only the XML declaration and the unattend root,
		/// and replaces nsmgr to match, so previously fetched pass elements no longer belong to
		/// xmlDoc. Returns false after logging an XmlException.
		/// </summary>
		protected bool CreateNewXmlDoc()
		{
			try
			{
				xmlDoc = new XmlDocument();
				xmlDoc.PrependChild( xmlDoc.CreateXmlDeclaration( "1.0", "utf-8", null ) );
				// save the root element
				var rootEl = (XmlElement)xmlDoc.AppendChild( xmlDoc.CreateElement( ROOT_NAME, COMMON_NAMESPACES[""] ) );
				// create global namespace manager
				nsmgr = new XmlNamespaceManager( xmlDoc.NameTable );
				// Bound before the loop so XPath can address default-namespace elements; the loop
				// then adds only prefixes nsmgr does not report as present and skips blank URIs.
				nsmgr.AddNamespace( DEFAULT_PREFIX, COMMON_NAMESPACES[""] );
				foreach (var kvp in COMMON_NAMESPACES)
				{
					if (!nsmgr.HasNamespace(kvp.Key) && !string.IsNullOrWhiteSpace(kvp.Value))
						nsmgr.AddNamespace(kvp.Key, kvp.Value);
				}
				// Only IsWin7 and IsWin8 targets get an "ew" prefix here; other versions get none.
				if (OsVersion.IsWin7())
				{
					foreach (var kvp in WES7_DEFAULT_NAMESPACES)
					{
						if (!nsmgr.HasNamespace(kvp.Key) && !string.IsNullOrWhiteSpace(kvp.Value))
							nsmgr.AddNamespace(kvp.Key, kvp.Value);
					}
				}
				else if (OsVersion.IsWin8())
				{
					foreach (var kvp in WE8_DEFAULT_NAMESPACES)
					{
						if (!nsmgr.HasNamespace(kvp.Key) && !string.IsNullOrWhiteSpace(kvp.Value))
							nsmgr.AddNamespace(kvp.Key, kvp.Value);
					}
				}
				return true;
			}
			catch( XmlException xmlExc )
			{
				Log.LogException( xmlExc, true );
			}
			return false;
		}


		/// <summary>
		/// Rebuilds nsmgr from the namespace declarations on the loaded root element. Example:
		/// xmlns="U" binds both "default" and the empty prefix to U, and xmlns:wcm="W" binds "wcm"
		/// to W.
		/// </summary>
		protected bool LoadNamespaces( XmlDocument doc )
		{
			try
			{
				// create global namespace manager
				nsmgr = new XmlNamespaceManager( doc.NameTable );
				foreach( XmlAttribute attr in doc.DocumentElement.Attributes )
				{
					var prefix = attr.Name;

					if( prefix.StartsWith( "xmlns" ) )
					{
						// Removing "xmlns" and a leading colon turns the attribute name into its
						// prefix, leaving an empty prefix for the default declaration.
						prefix = prefix.Replace( "xmlns", "" ).TrimStart( new []{':'} );
                        if ( prefix.IsEmpty() )
                        {
							nsmgr.AddNamespace( DEFAULT_PREFIX, attr.Value );
                        }
						nsmgr.AddNamespace( prefix, attr.Value );
					}
				}

				// The "ew" prefix comes from the WE8 table for IsWin8 and from the WES7 table for
				// every other version, unless nsmgr already reports it from the file's own
				// declarations.
				if (OsVersion.IsWin8())
				{
					foreach (var kvp in WE8_DEFAULT_NAMESPACES)
					{
						if (!nsmgr.HasNamespace(kvp.Key) && !string.IsNullOrWhiteSpace(WE8_DEFAULT_NAMESPACES[kvp.Key]))
							nsmgr.AddNamespace(kvp.Key, WE8_DEFAULT_NAMESPACES[kvp.Key]);
					}
				}
				else
				{
					foreach (var kvp in WES7_DEFAULT_NAMESPACES)
					{
						if (!nsmgr.HasNamespace(kvp.Key) && !string.IsNullOrWhiteSpace(WES7_DEFAULT_NAMESPACES[kvp.Key]))
							nsmgr.AddNamespace(kvp.Key, WES7_DEFAULT_NAMESPACES[kvp.Key]);
					}
				}
				return true;
			}
			catch( XmlException xmlExc )
			{
				Log.LogException( xmlExc, true );
				// Logs and rethrows, so ParseXml gets the exception rather than a false return;
				// ParseXml's own XmlException handler then logs it and returns false.
				throw xmlExc;
			}
		}

		
		/// <summary>
		/// Returns the text before the first colon, or "" when there is none: "wcm:action" gives
		/// "wcm", "pass" gives "".
		/// </summary>
		protected string GetPrefix(string name)
		{
			if( name.IsEmpty() || !name.Contains(":" ) ) return "";
			return name.Substring( 0, name.IndexOf( ':' ) );
		}

		/// <summary>
		/// Keeps only the text before the first colon of name and puts prefix in front: ("default",
		/// "Path") gives "default:Path", and ("default", "a:b") gives "default:a".
		/// </summary>
		protected string PrependPrefix(string prefix, string name)
		{
			while( name.Contains( ":" ) )
			{
				name = name.Substring( 0, name.IndexOf( ':' ) );
			}
			return prefix + ":" + name;
		}


		/// <summary>
		/// Qualifies each step of a slash path with the "default" prefix and drops empty steps:
		/// "AutoLogon//Password/Value/" becomes "default:AutoLogon/default:Password/default:Value".
		/// A null path, or one with no steps, yields "".
		/// </summary>
		protected string QualifyPath(string xmlPath)
		{
			string[] splat = null;
			var path = "";
			try
			{
				if ((splat = xmlPath.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries)) != null &&
				    splat.Length > 0)
				{
					for (var i = 0; i < splat.Length; i++)
					{
						path += (i > 0 ? "/" : "") + PrependPrefix(DEFAULT_PREFIX, splat[i]);
					}
					return path;
				}
			}
			catch 
			{
			}
			return "";
		}


		/// <summary>
		/// True when the qualified path matches a node under parentElement, and an XPathException
		/// counts as not found; ParseXml uses it so that an absent element keeps the current
		/// property value.
		/// </summary>
		protected bool ElementExists(XmlElement parentElement, string childName)
		{
			var qPath = QualifyPath(childName);
			try
			{
				return parentElement.SelectSingleNode(qPath, nsmgr) != null;
			}
			catch (System.Xml.XPath.XPathException)
			{
			}
			return false;
		}


		/// <summary>
		/// Returns the first matching element, or null when nothing matches or the XPath fails, the
		/// failure being logged.
		/// </summary>
		protected XmlElement GetElement(XmlElement parentElement, string childName)
		{
			var qPath = QualifyPath(childName);
			try
			{
				return (XmlElement)parentElement.SelectSingleNode(qPath, nsmgr);
			}
			catch( System.Xml.XPath.XPathException xmlExc )
			{
				Log.LogException( xmlExc, true );
			}
			return null;
		}


		protected XmlElement GetElement(XmlElement parentElement, string childName, string attribName, string attribMatchValue)
		{
			var qPath = QualifyPath(childName);
			try
			{
				return (XmlElement)parentElement.SelectSingleNode(qPath + "[@" + attribName + "='" + attribMatchValue + "']", nsmgr);
			}
			catch (System.Xml.XPath.XPathException xmlExc)
			{
				Log.LogException(xmlExc, true);
			}
			return null;
		}

		/// <summary>
		/// Returns the elements the qualified path matches, or an empty array when the XPath fails;
		/// the Cast/Where/Select chain is deferred and runs when the caller enumerates it.
		/// </summary>
		protected IEnumerable<XmlElement> GetElements( XmlElement parentElement, string matchXpath )
		{
			var qPath = QualifyPath( matchXpath );
			var elements = new List<XmlElement>();
			try
			{
				return parentElement.SelectNodes( qPath, nsmgr ).Cast<XmlNode>()
					.Where( n => n.NodeType == XmlNodeType.Element ).Select( n => n as XmlElement );
			}
			catch (System.Xml.XPath.XPathException xmlExc)
			{
				Log.LogException(xmlExc, true);
			}
			return new XmlElement[0];
		}

		/// <summary>
		/// Walks a slash path, reusing the first existing element at each step and creating missing
		/// ones in nsmgr.DefaultNamespace. Example: on an empty component
		/// "AutoLogon/Password/Value" creates three nested elements, and a later
		/// "AutoLogon/Password/PlainText" reuses AutoLogon and Password and adds only PlainText. A
		/// name without a slash is appended even when a sibling of that name exists, which is how
		/// repeated entries such as SynchronousCommand are built.
		/// </summary>
		protected XmlElement AddElement( XmlElement parentElement, string childName )
		{
			XmlElement child = null;
			try
			{
				if( childName.Contains( "/" ) )
				{
					child = parentElement;
					foreach( var splat in childName.Split( new[] { '/' }, StringSplitOptions.RemoveEmptyEntries ) )
					{
						var el = GetElement( child, splat );
						if (el == null)
						{
							el = (XmlElement)child.AppendChild(xmlDoc.CreateElement(splat, nsmgr.DefaultNamespace));
						}
						child = el;
					}
				}
				else
				{
					child = (XmlElement)parentElement.AppendChild( xmlDoc.CreateElement( childName,
							nsmgr.DefaultNamespace ) );
				}
				return child;
			}
			catch( Exception exc )
			{
				Log.LogException( exc, true );
			}
			return null;
		}

		/// <summary>
		/// Same path handling as the other overload, then sets attributes on the last element of
		/// the path. Unprefixed, "cpi" and "xmlns" names are set as given; other prefixes are
		/// resolved through nsmgr, so "wcm:action" becomes an attribute in the wcm namespace, and
		/// an unknown prefix falls back to a plain attribute name.
		/// </summary>
		protected XmlElement AddElement(XmlElement parentElement, string childName, params KeyValuePair<string, string>[] attributes)
		{
			XmlElement child = null;
			try
			{
				if (childName.Contains("/"))
				{
					child = parentElement;
					foreach (var splat in childName.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries))
					{
						var el = GetElement(child, splat);
						if (el == null)
						{
							el = (XmlElement)child.AppendChild(xmlDoc.CreateElement(splat, nsmgr.DefaultNamespace));
						}
						child = el;
					}
				}
				else
				{
					child = (XmlElement)parentElement.AppendChild(xmlDoc.CreateElement(childName, nsmgr.DefaultNamespace));
				}
				// Add the attributes.
				if (attributes != null)
				{
					foreach (var kvp in attributes)
					{
						var prefix = GetPrefix(kvp.Key);
						if (prefix.IsEmpty() || prefix.Equals("cpi", StringComparison.OrdinalIgnoreCase) || prefix.Equals("xmlns", StringComparison.OrdinalIgnoreCase))
						{
							child.SetAttribute(kvp.Key, kvp.Value);
						}
						else
						{
							string uri = nsmgr.LookupNamespace(prefix);
							if (!uri.IsEmpty())
							{
								XmlAttribute ns = xmlDoc.CreateAttribute(kvp.Key, uri);
								ns.Value = kvp.Value;
								child.SetAttributeNode(ns);
							}
							else
							{
								child.SetAttribute(kvp.Key, kvp.Value);
							}
						}
					}
				}
				return child;
			}
			catch (Exception exc)
			{
				Log.LogException(exc, true);
			}
			return null;
		}

		/// <summary>
		/// Removes only the first element matching the path and returns true, or false when nothing
		/// matches. Only the last step is removed: removing "UserAccounts/LocalAccounts" leaves an
		/// empty UserAccounts behind.
		/// </summary>
		protected bool RemoveElement( XmlElement parentElement, string childName )
		{
			XmlElement el = null;
			try
			{
				if ((el = GetElement( parentElement, childName )) != null)
				{
					if( el.ParentNode != null )
					{
						el.ParentNode.RemoveChild( el );
					}
					else
					{
						parentElement.RemoveChild( el );
					}
					return true;
				}
			}
			catch( ArgumentException exc )
			{
				Log.LogException( exc, true );
			}
			return false;
		}

		/// <summary>
		/// Attribute-filtered variant of RemoveElement that likewise removes the first match only.
		/// </summary>
		protected bool RemoveElement(XmlElement parentElement, string childName, string attribName, string attribMatchValue)
		{
			XmlElement el = null;
			try
			{
				if ((el = GetElement(parentElement, childName, attribName, attribMatchValue)) != null)
				{
					if (el.ParentNode != null)
					{
						el.ParentNode.RemoveChild(el);
					}
					else
					{
						parentElement.RemoveChild(el);
					}
					return true;
				}
			}
			catch (ArgumentException exc)
			{
				Log.LogException(exc, true);
			}
			return false;
		}

		/// <summary>
		/// Removes each matched element and returns true even when nothing matched; false comes
		/// only after a logged ArgumentException.
		/// </summary>
		protected bool RemoveElements(XmlElement parentElement, string matchXpath)
		{
			try
			{
				foreach (var el in GetElements(parentElement, matchXpath))
				{
					if (el.ParentNode != null)
					{
						el.ParentNode.RemoveChild(el);
					}
					else
					{
						parentElement.RemoveChild(el);
					}
				}
				return true;
			}
			catch (ArgumentException exc)
			{
				Log.LogException(exc, true);
			}
			return false;
		}


		/// <summary>
		/// Finds the settings element whose pass attribute equals configPass, such as "oobeSystem";
		/// the first one is returned if a file repeats a pass.
		/// </summary>
		protected XmlElement GetConfigPassElement( string configPass )
		{
			return GetElement( xmlDoc.DocumentElement, "settings", "pass", configPass );
		}

		/// <summary>
		/// Appends a new settings element even when one for the pass exists, because "settings"
		/// contains no slash; Save calls it on a fresh document with three different pass names.
		/// </summary>
		protected XmlElement AddConfigPassElement( string configPass )
		{
			try
			{
				return AddElement( xmlDoc.DocumentElement, "settings", new KeyValuePair<string, string>( "pass", configPass ) );
			}
			catch( Exception exc )
			{
				Log.LogException( exc, true );
			}
			return null;
		}

		/// <summary>
		/// Matches the component by its name attribute alone; processorArchitecture and the other
		/// attributes play no part in the lookup.
		/// </summary>
		protected XmlElement GetComponentElement( XmlElement parentElement, string componentName )
		{
			try
			{
				return GetElement( parentElement, "component", "name", componentName );
			}
			catch( Exception exc )
			{
				Log.LogException( exc, true );
			}
			return null;
		}

		/// <summary>
		/// Appends a new component carrying fixed identity attributes; processorArchitecture is the
		/// enum name lowercased, so Amd64 becomes "amd64", which ParseXml parses back ignoring
		/// case.
		/// </summary>
		protected XmlElement AddComponentElement( XmlElement parentElement, string componentName )
		{
			try
			{
				return AddElement(parentElement, "component",
					new KeyValuePair<string, string>("name", componentName),
					new KeyValuePair<string, string>("processorArchitecture", ProcessorArchitecture.ToString().ToLower()),
					new KeyValuePair<string, string>("publicKeyToken", "31bf3856ad364e35"),
					new KeyValuePair<string, string>("language", "neutral"),
					new KeyValuePair<string, string>("versionScope", "nonSxS"), XmlnsWcm, XmlnsXsi);
			}
			catch( Exception exc )
			{
				Log.LogException( exc, true );
			}
			return null;
		}

		/// <summary>
		/// Returns the inner text of the first match, or defaultValue, which callers may pass as
		/// null, when nothing matches.
		/// </summary>
		protected string GetStringValue( XmlElement parentElement, string valueName, string defaultValue = "" )
		{
			XmlElement el = null;
			try
			{
				if( (el = GetElement( parentElement, valueName )) != null )
				{
					return el.InnerText;
				}
			}
			catch( Exception exc )
			{
				Log.LogException( exc, true );
			}
			return defaultValue;
		}

		/// <summary>
		/// Returns the text of each match, or a one-item sequence holding defaultValue when none
		/// match; with the default "" and no commands the result is {""}, so an Any check against a
		/// real command is false.
		/// </summary>
		protected IEnumerable<string> GetStringValues( XmlElement parentElement, string valueName, string defaultValue = "" )
		{
			try
			{
				var els = GetElements( parentElement, valueName );
				if (els.Any())
				{
					return els.Select(e => e.InnerText);
				}
			}
			catch( XmlException xmlExc )
			{
				Log.LogException( xmlExc, true );
			}
			return new []{defaultValue};
		}

		/// <summary>
		/// Blank data, as IsEmpty judges it, deletes the first existing leaf element and reports
		/// success, leaving its parents in place. Otherwise the first existing element is reused or
		/// the path created, and its text set. Example: an account with an empty Description gets
		/// no Description child in its LocalAccount entry.
		/// </summary>
		protected bool SetStringValue( XmlElement parentElement, string valueName, string valueData )
		{
			XmlElement el = null;
			try
			{
                if ( valueData.IsEmpty() )
                {
	                if(( el = GetElement( parentElement, valueName ) ) != null )
	                {
		                el.ParentNode.RemoveChild( el );
	                }
					return true;
                }
				else
				{
					if ((el = GetElement(parentElement, valueName)) == null)
					{
						el = AddElement( parentElement, valueName );
					}
					el.InnerText = valueData;
				}
				return true;
			}
			catch( Exception exc )
			{
				Log.LogException( exc, true );
			}
			return false;
		}

		/// <summary>
		/// Parses the element's InnerXml with bool.TryParse, which accepts "true" or "false" in any
		/// case with surrounding whitespace; "1", "yes" or a missing element give defaultValue.
		/// </summary>
		protected bool GetBooleanValue( XmlElement parentElement, string valueName, bool defaultValue = false )
		{
			try
			{
				var el = GetElement( parentElement, valueName );
				if( el != null )
				{
					var valueData = false;
					if( bool.TryParse( el.InnerXml, out valueData ) == true )
					{
						return valueData;
					}
				}
			}
			catch( Exception exc )
			{
				Log.LogException( exc, true );
			}
			return defaultValue;
		}

		/// <summary>
		/// Writes the text ConfigBool.ToLowerString gives for the value through SetStringValue, so
		/// it follows the same find-or-create rule.
		/// </summary>
		protected bool SetBooleanValue( XmlElement parentElement, string valueName, bool valueData )
		{
			try
			{
				return SetStringValue( parentElement, valueName, ConfigBool.ToLowerString( valueData ) );
			}
			catch( Exception exc )
			{
				Log.LogException( exc, true );
			}
			return false;
		}

		/// <summary>
		/// Parses InnerXml with int.TryParse in the current culture; text such as "abc", or a
		/// number beyond Int32 range like "3000000000", returns defaultValue.
		/// </summary>
		protected int GetIntegerValue( XmlElement parentElement, string valueName, int defaultValue = 0 )
		{
			try
			{
				var el = GetElement( parentElement, valueName );
				if( el != null )
				{
					var valueData = 0;
					if( int.TryParse( el.InnerXml, out valueData ) == true )
					{
						return valueData;
					}
				}
			}
			catch( Exception exc )
			{
				Log.LogException( exc, true );
			}
			return defaultValue;
		}

		protected bool SetIntegerValue( XmlElement parentElement, string valueName, int valueData )
		{
			try
			{
				return SetStringValue( parentElement, valueName, valueData.ToString() );
			}
			catch( Exception exc )
			{
				Log.LogException( exc, true );
			}
			return false;
		}

		/// <summary>
		/// Reads the InputLocale text, strips every space and splits on semicolons: "a; b;" becomes
		/// {"a", "b"} for Locale.Parse. Returns null when the element is missing or blank, which
		/// ParseXml replaces with DEFAULT_LOCALE.
		/// </summary>
		protected Locale[] GetLocales( XmlElement parentElement, string valueName )
		{
			try
			{
				var locales = GetStringValue( parentElement, valueName );
				if (!string.IsNullOrWhiteSpace(locales))
				{
					locales = locales.Replace(" ", "");
					return Locale.Parse(locales.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries));
				}
			}
			catch( Exception exc )
			{
				Log.LogException( exc, true );
			}
			return null;
		}

		/// <summary>
		/// Joins the non-blank LocaleIds with "; ", whose spaces GetLocales strips again; a null
		/// array, or one with no usable IDs, gives "", which removes the element.
		/// </summary>
		protected bool SetLocales( XmlElement parentElement, string valueName, Locale[] valueData )
		{
			try
			{
				return SetStringValue( parentElement, valueName, 
					valueData != null ? string.Join( "; ", valueData.Where( l => !string.IsNullOrWhiteSpace( l.LocaleId ) ).Select( l => l.LocaleId ) ) : "" );
			}
			catch( Exception exc )
			{
				Log.LogException( exc, true );
			}
			return false;
		}

		/// <summary>
		/// Rebuilds LocalAccounts from the pass's LocalAccount entries. An entry named
		/// Administrator, in any case, is kept only when EnableLocalAdmin is already true, so
		/// ParseXml sets that flag before calling this. On an XmlException the list is left empty
		/// and false returned.
		/// </summary>
		protected bool GetLocalAccounts(XmlElement parentElement)
		{
			try
			{
				LocalAccounts = new List<LocalAccount>();
				var elements = GetElements( parentElement, "UserAccounts/LocalAccounts/LocalAccount" );
				foreach( var el in elements )
				{
					var name = GetStringValue(el, "Name");
					if ( EnableLocalAdmin || !name.EqualsIgnoreCase(DEFAULT_ADMIN_USERNAME))
					{
						LocalAccounts.Add(new LocalAccount( name, 
							GetStringValue(el, "DisplayName"),
							GetStringValue(el, "Description"),
							GetStringValue(el, "Group"),
							GetStringValue(el, "Password/Value")) );
					}
				}
				return true;
			}
			catch( XmlException xmlExc )
			{
				Log.LogException( xmlExc, true );
			}
			LocalAccounts = new List<LocalAccount>();
			return false;
		}

		/// <summary>
		/// Adjusts LocalAccounts to the target before writing: with EnableLocalAdmin set and
		/// IsWin10OrLater false, an Administrator account using AdminPassword is added if missing;
		/// otherwise the first Administrator entry, if any, is removed. The list itself changes, so
		/// the adjustment remains after Save, and names are matched with exact case here.
		/// </summary>
		protected bool SetLocalAccounts(XmlElement parentElement)
		{
			try
			{
				RemoveElement(parentElement, "UserAccounts/LocalAccounts");
				// use localSettings according to OS
				if (EnableLocalAdmin && !OsVersion.IsWin10OrLater())
				{
					if (!LocalAccounts.Any(a => a.Name.Equals(DEFAULT_ADMIN_USERNAME)))
						LocalAccounts.Add(new LocalAccount(DEFAULT_ADMIN_USERNAME, DEFAULT_ADMIN_USERNAME, DEFAULT_ADMIN_USERNAME, "Administrators", AdminPassword));
				}
				else
				{
					var admin = LocalAccounts.Find(a => a.Name.Equals(DEFAULT_ADMIN_USERNAME));
					if (admin != null)
					{
						LocalAccounts.Remove(admin);
					}
				}
				// Accounts are written sorted by Name, each as a LocalAccount with
				// wcm:action="add" and a plain-text password; SetStringValue leaves empty fields
				// out.
				if (LocalAccounts.Count > 0)
				{
					var child = AddElement(parentElement, "UserAccounts/LocalAccounts");
					foreach (var acct in LocalAccounts.OrderBy(a => a.Name))
					{
						var sub = AddElement(child, "LocalAccount", new KeyValuePair<string, string>("wcm:action", "add"));

						SetStringValue(sub, "Description", acct.Description);
						SetStringValue(sub, "DisplayName", acct.DisplayName);
						SetStringValue(sub, "Group", acct.Group);
						SetStringValue(sub, "Name", acct.Name);
						SetStringValue(sub, "Password/Value", acct.Password);
						SetBooleanValue(sub, "Password/PlainText", true);
					}
				}
				return true;
			}
			catch( XmlException xmlExc )
			{
				Log.LogException( xmlExc, true );
			}
			return false;
		}
		#endregion XML Manipulation Methods


		/// <summary>
		/// Copies the loaded xmlDoc into the properties pass by pass; oobeSystem values overwrite
		/// specialize values where both exist. Most reads pass the current value as the default, so
		/// absent elements keep it. Only XmlException is caught; other exceptions, such as
		/// Enum.Parse failing on an unknown architecture, reach the caller.
		/// </summary>
		protected bool ParseXml()
		{
			XmlElement comp = null;
			Locale[] locales = null;

			try
			{
				if (!LoadNamespaces(xmlDoc))
				{
					return false;
				}

				#region Pass 1 - Generalize
				if ((generalizePass = GetConfigPassElement(PASS[0] /*"generalize"*/)) != null)
				{
					if( (comp = GetComponentElement( generalizePass, "Microsoft-Windows-PnpSysprep" )) != null )
					{
						var attr = comp.GetAttribute( "processorArchitecture" );
						if ( !attr.IsEmpty() )
						{
							// Parsed case-insensitively, so "amd64" maps to Amd64; a name the enum
							// lacks throws ArgumentException.
							ProcessorArchitecture = (ProcessorArchitecture) Enum.Parse( typeof ( ProcessorArchitecture ), attr, true );
						}
						DoNotCleanUpNonPresentDevices   = GetBooleanValue(comp, "DoNotCleanUpNonPresentDevices", DoNotCleanUpNonPresentDevices );
						PersistAllDeviceInstalls        = GetBooleanValue(comp, "PersistAllDeviceInstalls", PersistAllDeviceInstalls );
					}
					if( (comp = GetComponentElement( generalizePass, "Microsoft-Windows-Security-SPP" )) != null )
					{
						SkipRearm                       = GetIntegerValue(comp, "SkipRearm", SkipRearm );
					}
				}
				#endregion Pass 1 - Generalize

				#region Pass 3 - Specialize
				// First, clear out all settings that only exist in the oobeSystem pass
				EnableLocalAdmin = false;
				AdminPassword = "";
				// Setting AutoLogonEnabled false through the property also blanks domain, username
				// and password; the orig* values are untouched, so without an AutoLogon element in
				// either pass they keep their earlier contents.
				AutoLogonEnabled = false;
				AutoLogonDomain = "";
				AutoLogonUsername = "";
				AutoLogonPassword = "";
				// Then, load out the settings from the specialize pass.
				if ((specializePass = GetConfigPassElement(PASS[1] /*"specialize"*/)) != null)
				{
					if( (comp = GetComponentElement( specializePass, "Microsoft-Windows-Deployment" )) != null )
					{
						var vals = GetStringValues(comp, "RunSynchronous/RunSynchronousCommand/Path", "");
						// Either command form counts, because Save uses RunSynchronous for IsWin11
						// and RunAsynchronous otherwise.
						if (vals.Any(v => v.EqualsIgnoreCase(ADMIN_ENABLE_VALUE)))
						{
							EnableLocalAdmin = true;
						}
						vals = GetStringValues(comp, "RunAsynchronous/RunAsynchronousCommand/Path", "");
						if (vals.Any(v => v.EqualsIgnoreCase(ADMIN_ENABLE_VALUE)))
						{
							EnableLocalAdmin = true;
						}
					}

					if( (comp = GetComponentElement( specializePass, "Microsoft-Windows-Shell-Setup" )) != null )
					{
						// Present elements replace the current values; absent ones keep them
						// through the default argument.
						ComputerName						= GetStringValue(comp, "ComputerName", ComputerName );
						CopyProfile							= GetBooleanValue(comp, "CopyProfile", CopyProfile);
						ProductKey							= GetStringValue(comp, "ProductKey", ProductKey );
						if ( ElementExists(comp, "Display/ColorDepth"))
						{
							ColorDepth = GetIntegerValue(comp, "Display/ColorDepth", ColorDepth );
						}
						if (ElementExists(comp, "Display/HorizontalResolution"))
						{
							// Writes through the shared Resolution object, so a clone made earlier
							// sees the change too.
							Resolution.HorizontalResolution	= GetIntegerValue(comp, "Display/HorizontalResolution",
								Resolution.HorizontalResolution);
						}
						if (ElementExists(comp, "Display/VerticalResolution"))
						{
							Resolution.VerticalResolution	= GetIntegerValue(comp, "Display/VerticalResolution",
								Resolution.VerticalResolution );
						}
						if (ElementExists(comp, "DisableAutoDaylightTimeSet"))
						{
							DisableAutoDaylightTimeSet = GetBooleanValue(comp, "DisableAutoDaylightTimeSet",
								DisableAutoDaylightTimeSet);
						}
						if ( ElementExists( comp, "TimeZone" ))
						{
							// Assigns the field directly, so AutoDaylightSavingsTime keeps the
							// value from DisableAutoDaylightTimeSet read above rather than being
							// taken from the zone. A name GetTimeZoneInfo cannot match makes
							// timeZone null, which PrepareForClient later replaces with UTC.
							this.timeZone = GetTimeZoneInfo( GetStringValue( comp, "TimeZone", timeZone?.Id ) );
						}

						// These Windows 10 shell options are read only when IsWin10, while Save
						// writes them in the specialize pass for IsWin8 as well.
						if ( OsVersion.IsWin10() )
						{
							if ( ElementExists( comp, "DesktopOptimization/GoToDesktopOnSignIn" ) )
							{
								this.GoToDesktopOnSignIn = GetBooleanValue( comp, "DesktopOptimization/GoToDesktopOnSignIn", this.GoToDesktopOnSignIn );
							}

							if (ElementExists(comp, "DesktopOptimization/ShowWindowsStoreAppsOnTaskbar"))
							{
								this.ShowWindowsStoreAppsOnTaskbar = GetBooleanValue(comp, "DesktopOptimization/ShowWindowsStoreAppsOnTaskbar", this.ShowWindowsStoreAppsOnTaskbar);
							}

							if (ElementExists(comp, "EnableStartMenu"))
							{
								this.EnableStartMenu = GetBooleanValue(comp, "EnableStartMenu", this.EnableStartMenu);
							}

							if (ElementExists(comp, "ShowPowerButtonOnStartScreen"))
							{
								this.ShowPowerButtonOnStartScreen = GetBooleanValue(comp, "ShowPowerButtonOnStartScreen", this.ShowPowerButtonOnStartScreen);
							}

							if (ElementExists(comp, "WindowsFeatures/ShowInternetExplorer"))
							{
								this.ShowInternetExplorer = GetBooleanValue(comp, "WindowsFeatures/ShowInternetExplorer", this.ShowInternetExplorer);
							}

							if (ElementExists(comp, "WindowsFeatures/ShowWindowsMediaPlayer"))
							{
								this.ShowWindowsMediaPlayer = GetBooleanValue(comp, "WindowsFeatures/ShowWindowsMediaPlayer", this.ShowWindowsMediaPlayer);
							}
						}

						if ( ElementExists( comp, "AutoLogon" ) )
						{
							// Writes the backing field and the orig* copies together, so a later
							// off/on toggle restores exactly these values; LogonCount falls back
							// to DEFAULT_AUTOLOGON_COUNT rather than to the current count.
							this.autoLogonEnabled = GetBooleanValue( comp, "AutoLogon/Enabled", false );
							this.origAutoLogonDomain = AutoLogonDomain = GetStringValue(comp, "AutoLogon/Domain", "");
							this.origAutoLogonUsername = AutoLogonUsername = GetStringValue(comp, "AutoLogon/Username", "");
							this.origAutoLogonPassword = AutoLogonPassword = GetStringValue(comp, "AutoLogon/Password/Value", "");
							AutoLogonCount						= GetIntegerValue(comp, "AutoLogon/LogonCount", DEFAULT_AUTOLOGON_COUNT );
						}
					}

					if( (comp = GetComponentElement( specializePass, "Microsoft-Windows-International-Core" )) != null )
					{
						// Clears the live list, so a component without a usable InputLocale yields
						// the single DEFAULT_LOCALE entry instead of the earlier locales.
						this.inputLocales.Clear();
						var locs										= GetLocales( comp, "InputLocale" );
						
						if( locs != null && locs.Length > 0 )
						{
							this.inputLocales.AddRange( locs );
						}
						else
						{
							inputLocales.Add( new Locale( DEFAULT_LOCALE ) );
						}
						// The current display name is turned into file text with Locale.LOCALES to
						// serve as the default, and the text read is turned back into a display
						// name by FindLocaleName.
						SystemLocale									= Locale.FindLocaleName( GetStringValue( comp, "SystemLocale", Locale.LOCALES[SystemLocale] ));
						UILanguage										= Locale.FindLocaleName( GetStringValue( comp, "UILanguage", Locale.LOCALES[UILanguage] ));
						UserLocale										= Locale.FindLocaleName( GetStringValue( comp, "UserLocale", Locale.LOCALES[UserLocale] ));
						if ( OsVersion.IsWin10() && ElementExists( comp, "UILanguageFallback" ) )
						{
							uiLanguageFallback = Locale.FindLocaleName( GetStringValue( comp, "UILanguageFallback", Locale.LOCALES[uiLanguageFallback] ) );
						}
					}
					if ((comp = GetComponentElement(specializePass, "Networking-MPSSVC-Svc")) != null)
					{
						// True only when all three profiles read true, and a missing profile
						// element contributes the current EnableFirewall. Example: Domain true,
						// Private false and Public true give false.
						EnableFirewall = this.GetBooleanValue(comp, "DomainProfile_EnableFirewall", this.EnableFirewall) && 
							this.GetBooleanValue(comp, "PrivateProfile_EnableFirewall", this.EnableFirewall) && 
							this.GetBooleanValue(comp, "PublicProfile_EnableFirewall", this.EnableFirewall);
						DisableFirewallNotifications = this.GetBooleanValue(comp, "DomainProfile_DisableNotifications", this.DisableFirewallNotifications) && 
							this.GetBooleanValue(comp, "PrivateProfile_DisableNotifications", this.DisableFirewallNotifications) && 
							this.GetBooleanValue(comp, "PublicProfile_DisableNotifications", this.DisableFirewallNotifications);
					}
				}
				#endregion Pass 3 - Specialize
			

				#region Pass 7 - oobeSystem
				if ((oobeSystemPass = GetConfigPassElement(PASS[2] /*"oobeSystem"*/)) != null)
				{
					if( (comp = GetComponentElement( oobeSystemPass, "Microsoft-Windows-Shell-Setup" )) != null )
					{
						if ( ElementExists( comp, "AutoLogon" ) )
						{
							this.autoLogonEnabled = GetBooleanValue(comp, "AutoLogon/Enabled", false);
							this.origAutoLogonDomain = AutoLogonDomain = GetStringValue(comp, "AutoLogon/Domain", "");
							this.origAutoLogonUsername = AutoLogonUsername = GetStringValue(comp, "AutoLogon/Username", "");
							this.origAutoLogonPassword = AutoLogonPassword = GetStringValue(comp, "AutoLogon/Password/Value", "");
							AutoLogonCount                      = GetIntegerValue( comp, "AutoLogon/LogonCount", DEFAULT_AUTOLOGON_COUNT );
						}
						var vals = GetStringValues(comp, "FirstLogonCommands/SynchronousCommand/CommandLine", "");
						// Assigned outright, so when the oobeSystem Shell-Setup component exists
						// it replaces what the specialize Deployment commands set;
						// GetLocalAccounts below depends on this value.
						EnableLocalAdmin = vals.Any( v => v.EqualsIgnoreCase( ADMIN_ENABLE_VALUE ) );


						if (ElementExists(comp, "Display/ColorDepth"))
						{
							ColorDepth						= GetIntegerValue(comp, "Display/ColorDepth", ColorDepth );
						}
						if (ElementExists(comp, "Display/HorizontalResolution"))
						{
							Resolution.HorizontalResolution = GetIntegerValue(comp, "Display/HorizontalResolution",
								Resolution.HorizontalResolution);
						}
						if (ElementExists(comp, "Display/VerticalResolution"))
						{
							Resolution.VerticalResolution	= GetIntegerValue(comp, "Display/VerticalResolution",
								Resolution.VerticalResolution );
						}
						if (ElementExists(comp, "DisableAutoDaylightTimeSet"))
						{
							DisableAutoDaylightTimeSet = GetBooleanValue(comp, "DisableAutoDaylightTimeSet",
								DisableAutoDaylightTimeSet);
						}
						if ( ElementExists( comp, "TimeZone" ))
						{
							this.timeZone = GetTimeZoneInfo(GetStringValue(comp, "TimeZone", timeZone?.Id));
						}
						// The OOBE flags have no ElementExists guard; GetBooleanValue's default
						// keeps the current value when an element is absent.
						hideEULAPage = GetBooleanValue( comp, "OOBE/HideEULAPage", hideEULAPage );
						hideWirelessSetupInOOBE = GetBooleanValue( comp, "OOBE/HideWirelessSetupInOOBE", hideWirelessSetupInOOBE );
						networkLocation = GetStringValue(comp, "OOBE/NetworkLocation", networkLocation);
						skipUserOOBE          = GetBooleanValue( comp, "OOBE/SkipUserOOBE", skipUserOOBE );
						skipMachineOOBE         = GetBooleanValue( comp, "OOBE/SkipMachineOOBE", skipMachineOOBE );
						// Casting an int to an enum keeps whatever number the file holds, even one
						// with no named member.
						protectYourPC         = (PcProtection) GetIntegerValue( comp, "OOBE/ProtectYourPC", (int) protectYourPC );
						AdminPassword           = GetStringValue(comp, "UserAccounts/AdministratorPassword/Value", AdminPassword );
						// Runs after EnableLocalAdmin is set above, which decides whether an
						// Administrator entry survives the read.
						GetLocalAccounts( comp );

						if ( OsVersion.IsWin10() )
						{
							if (ElementExists(comp, "DesktopOptimization/GoToDesktopOnSignIn"))
							{
								this.GoToDesktopOnSignIn = GetBooleanValue(comp, "DesktopOptimization/GoToDesktopOnSignIn", this.GoToDesktopOnSignIn);
							}

							if (ElementExists(comp, "DesktopOptimization/ShowWindowsStoreAppsOnTaskbar"))
							{
								this.ShowWindowsStoreAppsOnTaskbar = GetBooleanValue(comp, "DesktopOptimization/ShowWindowsStoreAppsOnTaskbar", this.ShowWindowsStoreAppsOnTaskbar);
							}

							if (ElementExists(comp, "EnableStartMenu"))
							{
								this.EnableStartMenu = GetBooleanValue(comp, "EnableStartMenu", this.EnableStartMenu);
							}

							if (ElementExists(comp, "ShowPowerButtonOnStartScreen"))
							{
								this.ShowPowerButtonOnStartScreen = GetBooleanValue(comp, "ShowPowerButtonOnStartScreen", this.ShowPowerButtonOnStartScreen);
							}

							if (ElementExists(comp, "WindowsFeatures/ShowInternetExplorer"))
							{
								this.ShowInternetExplorer = GetBooleanValue(comp, "WindowsFeatures/ShowInternetExplorer", this.ShowInternetExplorer);
							}

							if (ElementExists(comp, "WindowsFeatures/ShowWindowsMediaPlayer"))
							{
								this.ShowWindowsMediaPlayer = GetBooleanValue(comp, "WindowsFeatures/ShowWindowsMediaPlayer", this.ShowWindowsMediaPlayer);
							}
						}
					}

					// Same handling as in the specialize pass; since Save writes
					// International-Core only in oobeSystem, files it produced get their locale
					// values from this block.
					if( (comp = GetComponentElement( oobeSystemPass, "Microsoft-Windows-International-Core" )) != null )
					{
						this.inputLocales.Clear();
						var locs										= GetLocales( comp, "InputLocale" );
						
						if( locs != null && locs.Length > 0 )
						{
							this.inputLocales.AddRange( locs );
						}
						else
						{
							inputLocales.Add( new Locale( DEFAULT_LOCALE ) );
						}
						SystemLocale									= Locale.FindLocaleName( GetStringValue( comp, "SystemLocale", Locale.LOCALES[SystemLocale] ));
						UILanguage										= Locale.FindLocaleName( GetStringValue( comp, "UILanguage", Locale.LOCALES[UILanguage] ));
						UserLocale										= Locale.FindLocaleName( GetStringValue( comp, "UserLocale", Locale.LOCALES[UserLocale] ));
						if ( OsVersion.IsWin10() && ElementExists( comp, "UILanguageFallback" ) )
						{
							uiLanguageFallback = Locale.FindLocaleName( GetStringValue( comp, "UILanguageFallback", Locale.LOCALES[uiLanguageFallback] ) );
						}
					}
				}
				#endregion Pass 7 - oobeSystem
				return true;
			}
			catch( XmlException xmlExc )
			{
				Log.LogException( xmlExc, true );
			}
			return false;
		}

		/// <summary>
		/// Loads from the given path and parses; any exception during loading or parsing is logged
		/// and returns false, with xmlDoc already replaced by the new document.
		/// </summary>
		public bool Load( string filename )
		{
			try
			{
				xmlDoc  = new XmlDocument();
				xmlDoc.Load( filename );

				return ParseXml();
			}
			catch( Exception exc )
			{
				Log.LogException( exc, true );
			}
			return false;
		}


		/// <summary>
		/// Parses XML text; only XmlException is caught here, so other exceptions from ParseXml
		/// propagate to the caller.
		/// </summary>
		public bool LoadXml( string xml )
		{
			try
			{
				xmlDoc  = new XmlDocument();
				xmlDoc.LoadXml( xml );

				return ParseXml();
			}
			catch( XmlException xmlExc )
			{
				Log.LogException( xmlExc, true );
			}
			return false;
		}

		/// <summary>
		/// Loads the unattend template string from the resources through LoadXml.
		/// </summary>
		public bool LoadTemplate()
		{
			return LoadXml( Brimelio.Manager.Common.Properties.Resources.unattend_template );
		}

		/// <summary>
		/// Creates settings for the target and loads the XML. The LoadXml result is not inspected,
		/// so a failed parse still returns an object holding the constructor defaults plus any
		/// values assigned before the failure.
		/// </summary>
		public static SysprepSettings Parse( string xml, Version osVersion, ProcessorArchitecture architecture = ProcessorArchitecture.X86 )
		{
			var settings = new SysprepSettings( osVersion, architecture );
			settings.LoadXml( xml );
			return settings;
		}

		/// <summary>
		/// Rebuilds xmlDoc from the current properties; content of a loaded document that the
		/// properties do not model is not carried over. It needs a non-null timeZone and
		/// Resolution, changes LocalAccounts through SetLocalAccounts, and returns false only after
		/// a logged XmlException.
		/// </summary>
		public bool Save()
		{
			XmlElement comp = null, parent = null, child = null;
			try
			{
				// Discards the previous document and nsmgr, so the pass fields below are
				// reassigned to elements of the new document.
				CreateNewXmlDoc();

				#region Pass 1 - Generalize
				generalizePass = AddConfigPassElement( PASS[0] /*"generalize"*/);
				comp = AddComponentElement( generalizePass, "Microsoft-Windows-PnpSysprep" );
				SetBooleanValue( comp, "DoNotCleanUpNonPresentDevices", DoNotCleanUpNonPresentDevices );
				SetBooleanValue( comp, "PersistAllDeviceInstalls", PersistAllDeviceInstalls );
				comp = AddComponentElement( generalizePass, "Microsoft-Windows-Security-SPP" );
				SetIntegerValue( comp, "SkipRearm", SkipRearm );
				#endregion Pass 1 - Generalize


				#region Pass 3 - Specialize
				specializePass = AddConfigPassElement(PASS[1] /*"specialize"*/);
				comp = AddComponentElement( specializePass, "Microsoft-Windows-Shell-Setup" );
				// Domain is written only when non-empty, and the password is stored in plain text
				// together with a PlainText flag.
				if( AutoLogonEnabled )
				{
					SetBooleanValue( comp, "AutoLogon/Enabled", AutoLogonEnabled );
					if ( !AutoLogonDomain.IsEmpty() )
					{
						SetStringValue( comp, "AutoLogon/Domain", AutoLogonDomain );
					}
					SetStringValue( comp, "AutoLogon/Username", AutoLogonUsername );
					SetStringValue( comp, "AutoLogon/Password/Value", AutoLogonPassword );
					SetBooleanValue( comp, "AutoLogon/Password/PlainText", true );
					SetIntegerValue( comp, "AutoLogon/LogonCount", AutoLogonCount );
				}
				// The zone Id is written; ParseXml resolves it back through GetTimeZoneInfo, which
				// matches Ids case-insensitively.
				SetStringValue( comp, "TimeZone", timeZone.Id );
				// In this pass the flag is written only when true; the oobeSystem pass below
				// writes it either way.
				if( DisableAutoDaylightTimeSet )
				{
					SetBooleanValue( comp, "DisableAutoDaylightTimeSet", DisableAutoDaylightTimeSet );
				}
				SetBooleanValue( comp, "CopyProfile", CopyProfile );
				SetStringValue( comp, "ComputerName", ComputerName );
				SetStringValue( comp, "OEMName", "telveNia Technology" );
				// The key comes from OsVersion and KeyNumber, not from the ProductKey property.
				SetStringValue( comp, "ProductKey", GetProductKeyForCurrentOs() );
				// Color depth and both resolution values are written together only when Resolution
				// does not report itself empty; otherwise the Display element is left out.
				if( !Resolution.IsEmpty() )
				{
					SetIntegerValue( comp, "Display/ColorDepth", ColorDepth );
					SetIntegerValue( comp, "Display/HorizontalResolution", Resolution.HorizontalResolution );
					SetIntegerValue( comp, "Display/VerticalResolution", Resolution.VerticalResolution );
				}

				if ( OsVersion.IsWin8() || OsVersion.IsWin10() )
				{
					SetBooleanValue(comp, "DesktopOptimization/GoToDesktopOnSignIn", this.GoToDesktopOnSignIn);
					SetBooleanValue(comp, "DesktopOptimization/ShowWindowsStoreAppsOnTaskbar", this.ShowWindowsStoreAppsOnTaskbar);
					SetBooleanValue(comp, "EnableStartMenu", this.EnableStartMenu);
					SetBooleanValue(comp, "ShowPowerButtonOnStartScreen", this.ShowPowerButtonOnStartScreen);
					SetBooleanValue(comp, "WindowsFeatures/ShowInternetExplorer", this.ShowInternetExplorer);
					SetBooleanValue(comp, "WindowsFeatures/ShowWindowsMediaPlayer", this.ShowWindowsMediaPlayer);
				}

				comp = AddComponentElement( specializePass, "Microsoft-Windows-Deployment" );
				RemoveElements(comp, "RunSynchronous");
				if (EnableLocalAdmin)
				{
					// IsWin11 targets get a synchronous command and others an asynchronous one;
					// ParseXml recognises the enable command under either element.
					if ( OsVersion.IsWin11() )
					{
						if( ( parent = GetElement(comp, "RunSynchronous") ) == null )
						{
							parent = AddElement(comp, "RunSynchronous");
						}
						child = AddElement( parent, "RunSynchronousCommand", 
							new KeyValuePair<string, string>("wcm:action", "add"));
					}
					else
					{
						if ((parent = GetElement(comp, "RunAsynchronous")) == null)
						{
							parent = AddElement(comp, "RunAsynchronous");
						}
						child = AddElement(parent, "RunAsynchronousCommand",
							new KeyValuePair<string, string>("wcm:action", "add"));
					}
					SetStringValue(child, "Path", ADMIN_ENABLE_VALUE);
					SetStringValue(child, "Description", "Activate Administrator Account");
					SetIntegerValue(child, "Order", 1);
				}

				// The same value goes to all three profiles, matching how ParseXml combines them
				// with AND.
				comp = AddComponentElement(specializePass, "Networking-MPSSVC-Svc");
				SetBooleanValue(comp, "DomainProfile_EnableFirewall", EnableFirewall);
				SetBooleanValue(comp, "PrivateProfile_EnableFirewall", EnableFirewall);
				SetBooleanValue(comp, "PublicProfile_EnableFirewall", EnableFirewall);
				SetBooleanValue(comp, "DomainProfile_DisableNotifications", DisableFirewallNotifications);
				SetBooleanValue(comp, "PrivateProfile_DisableNotifications", DisableFirewallNotifications);
				SetBooleanValue(comp, "PublicProfile_DisableNotifications", DisableFirewallNotifications);
				#endregion Pass 3 - Specialize


				#region Pass 7 - oobeSystem
				oobeSystemPass = AddConfigPassElement(PASS[2] /*"oobeSystem"*/);

				// The locale properties hold display names, and Locale.LOCALES maps each to the
				// text written here.
				comp = AddComponentElement( oobeSystemPass, "Microsoft-Windows-International-Core" );
				SetLocales( comp, "InputLocale", inputLocales.ToArray() );
				SetStringValue( comp, "SystemLocale", Locale.LOCALES[SystemLocale] );
				SetStringValue( comp, "UILanguage", Locale.LOCALES[UILanguage] );
				if ( OsVersion.IsWin10OrLater() )
				{
					SetStringValue( comp, "UILanguageFallback", Locale.LOCALES[uiLanguageFallback]);
				}
				SetStringValue( comp, "UserLocale", Locale.LOCALES[UserLocale] );

				comp = AddComponentElement( oobeSystemPass, "Microsoft-Windows-Shell-Setup" );
				// AutoLogon/Enabled is written here even when false, unlike in the specialize
				// pass.
				SetBooleanValue( comp, "AutoLogon/Enabled", AutoLogonEnabled );
				if( AutoLogonEnabled )
				{
					if ( !AutoLogonDomain.IsEmpty() )
					{
						SetStringValue( comp, "AutoLogon/Domain", AutoLogonDomain );
					}
					SetStringValue( comp, "AutoLogon/Username", AutoLogonUsername );
					SetStringValue( comp, "AutoLogon/Password/Value", AutoLogonPassword );
					SetBooleanValue( comp, "AutoLogon/Password/PlainText", true );
					SetIntegerValue( comp, "AutoLogon/LogonCount", AutoLogonCount );
				}
				// FirstLogonCommands entries carry fixed Order values: 1 enables the
				// administrator, 2 to 5 set up autologon, 6 sets the accent color, and 23 to 25
				// are the Win8 and Win7 extras. Each block finds or creates the FirstLogonCommands
				// parent and appends a new SynchronousCommand sibling.
				if (EnableLocalAdmin)
				{
					if ((parent = GetElement(comp, "FirstLogonCommands")) == null)
					{
						parent = AddElement(comp, "FirstLogonCommands");
					}
					child = AddElement(parent, "SynchronousCommand",
						new KeyValuePair<string, string>("wcm:action", "add"));
					SetStringValue(child, "CommandLine", ADMIN_ENABLE_VALUE);
					SetStringValue(child, "Description", "Activate administrator account");
					SetIntegerValue(child, "Order", 1);
					SetBooleanValue(child, "RequiresUserInput", false);
				}
				// Orders 2 to 5 delete AutoLogonCount, write DefaultUserName and DefaultPassword,
				// then set AutoAdminLogon under the Winlogon key.
				if (AutoLogonEnabled)
				{
					if ((parent = GetElement(comp, "FirstLogonCommands")) == null)
					{
						parent = AddElement(comp, "FirstLogonCommands");
					}
					child = AddElement(parent, "SynchronousCommand",
						new KeyValuePair<string, string>("wcm:action", "add"));
					SetStringValue(child, "CommandLine", "cmd /c reg.exe delete \"HKLM\\SOFTWARE\\Microsoft\\Windows NT\\CurrentVersion\\Winlogon\" /f /v AutoLogonCount");
					SetStringValue(child, "Description", "Remove AutoLogonCount so that autologon settings persist.");
					SetIntegerValue(child, "Order", 2);
					SetBooleanValue(child, "RequiresUserInput", false);

					child = AddElement(parent, "SynchronousCommand",
						new KeyValuePair<string, string>("wcm:action", "add"));
					// QuoteArgument keeps a name with spaces or quotes in one argument: a username
					// Thin User is passed as "Thin User".
					SetStringValue(child, "CommandLine", "reg.exe add \"HKLM\\SOFTWARE\\Microsoft\\Windows NT\\CurrentVersion\\Winlogon\" /f /v DefaultUserName /t REG_SZ /d " + QuoteArgument(AutoLogonUsername));
					SetStringValue(child, "Description", "Set default username");
					SetIntegerValue(child, "Order", 3);
					SetBooleanValue(child, "RequiresUserInput", false);

					child = AddElement(parent, "SynchronousCommand",
						new KeyValuePair<string, string>("wcm:action", "add"));
					SetStringValue(child, "CommandLine", "reg.exe add \"HKLM\\SOFTWARE\\Microsoft\\Windows NT\\CurrentVersion\\Winlogon\" /f /v DefaultPassword /t REG_SZ /d " + QuoteArgument(AutoLogonPassword));
					SetStringValue(child, "Description", "Set default password");
					SetIntegerValue(child, "Order", 4);
					SetBooleanValue(child, "RequiresUserInput", false);

					child = AddElement(parent, "SynchronousCommand",
						new KeyValuePair<string, string>("wcm:action", "add"));
					// string.Format renders the bool as True or False; inside this block it is
					// True.
					SetStringValue(child, "CommandLine", string.Format(@"cmd /c reg.exe add ""HKLM\SOFTWARE\Microsoft\Windows NT\CurrentVersion\Winlogon"" /f /v AutoAdminLogon /t REG_SZ /d {0}", AutoLogonEnabled));
					SetStringValue(child, "Description", "Enable autologon");
					SetIntegerValue(child, "Order", 5);
					SetBooleanValue(child, "RequiresUserInput", false);
				}
				// IsWin8OrLater targets get the Order 6 accent-color command.
				if ( OsVersion.IsWin8OrLater() )
				{
					if ((parent = GetElement(comp, "FirstLogonCommands")) == null)
					{
						parent = AddElement(comp, "FirstLogonCommands");
					}
					child = AddElement(parent, "SynchronousCommand",
						new KeyValuePair<string, string>("wcm:action", "add"));
					// IsWin8 gets one DefaultColorSet value and later versions another, both under
					// Order 6.
					if ( OsVersion.IsWin8() )
					{
						SetStringValue(child, "CommandLine", @"cmd /c reg.exe add ""HKLM\SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Accent"" /f /v DefaultColorSet /t REG_DWORD /d 0x11");
					}
					else
					{
						SetStringValue(child, "CommandLine", @"cmd /c reg.exe add ""HKLM\SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Accent"" /f /v DefaultColorSet /t REG_DWORD /d 0x2");
					}
					SetStringValue(child, "Description", @"Set default Explorer Accent color scheme.");
					SetIntegerValue(child, "Order", 6);
					SetBooleanValue(child, "RequiresUserInput", false);
				}

				if( !Resolution.IsEmpty() )
				{
					SetIntegerValue( comp, "Display/ColorDepth", ColorDepth );
					SetIntegerValue( comp, "Display/HorizontalResolution", Resolution.HorizontalResolution );
					SetIntegerValue( comp, "Display/VerticalResolution", Resolution.VerticalResolution );
				}
				SetStringValue( comp, "TimeZone", timeZone.Id );
				SetBooleanValue( comp, "DisableAutoDaylightTimeSet", DisableAutoDaylightTimeSet );

				SetBooleanValue( comp, "OOBE/HideEULAPage", hideEULAPage );
				// On IsWin10OrLater the three Hide*Screen flags all take the skipUserOOBE value;
				// ParseXml does not read them back.
				if ( OsVersion.IsWin10OrLater() )
				{
					SetBooleanValue( comp, "OOBE/HideLocalAccountScreen", skipUserOOBE );
					SetBooleanValue( comp, "OOBE/HideOEMRegistrationScreen", skipUserOOBE );
					SetBooleanValue( comp, "OOBE/HideOnlineAccountScreens", skipUserOOBE );
				}

				SetBooleanValue( comp, "OOBE/HideWirelessSetupInOOBE", hideWirelessSetupInOOBE );
				SetStringValue(comp, "OOBE/NetworkLocation", networkLocation);
				SetIntegerValue( comp, "OOBE/ProtectYourPC", (int) protectYourPC );
				SetBooleanValue( comp, "OOBE/SkipMachineOOBE", skipMachineOOBE );
				SetBooleanValue( comp, "OOBE/SkipUserOOBE", skipUserOOBE );
				SetStringValue(comp, "UserAccounts/AdministratorPassword/Value", AdminPassword );
				SetBooleanValue(comp, "UserAccounts/AdministratorPassword/PlainText", true );

				SetLocalAccounts( comp );

				// Version-specific extra commands: IsWin8 gets Order 23, and IsWin7 gets Orders 24
				// and 25, which first delete and then re-add the OEMBackground value.
				if ( OsVersion.IsWin8() )
				{
					if( ( parent = GetElement( comp, "FirstLogonCommands" ) ) == null )
					{
						parent = AddElement( comp, "FirstLogonCommands" );
					}
					child = AddElement( parent, "SynchronousCommand",
						new KeyValuePair<string, string>( "wcm:action", "add" ) );

					SetStringValue( child, "CommandLine", @"C:\Setup\WinAct8.exe" );
					SetStringValue( child, "Description", @"Run Windows activation." );
					SetIntegerValue( child, "Order", 23 );
					SetBooleanValue( child, "RequiresUserInput", false );
				}
				else if( OsVersion.IsWin7() )
				{
					if( ( parent = GetElement( comp, "FirstLogonCommands" ) ) == null )
					{
						parent = AddElement( comp, "FirstLogonCommands" );
					}
					child = AddElement( parent, "SynchronousCommand",
						new KeyValuePair<string, string>( "wcm:action", "add" ) );

					SetStringValue( child, "CommandLine", @"cmd /c reg.exe delete ""HKLM\SOFTWARE\Microsoft\Windows\CurrentVersion\Authentication\LogonUI\Background"" /f /v OEMBackground" );
					SetStringValue( child, "Description", @"Remove Windows branding." );
					SetIntegerValue( child, "Order", 24 );
					SetBooleanValue( child, "RequiresUserInput", false );

					child = AddElement( parent, "SynchronousCommand",
						new KeyValuePair<string, string>( "wcm:action", "add" ) );

					SetStringValue( child, "CommandLine", @"cmd /c reg.exe add ""HKLM\SOFTWARE\Microsoft\Windows\CurrentVersion\Authentication\LogonUI\Background"" /f /v OEMBackground /t REG_DWORD /d 1" );
					SetStringValue( child, "Description", @"Add telveNia branding." );
					SetIntegerValue( child, "Order", 25 );
					SetBooleanValue( child, "RequiresUserInput", false );
				}

				if ( OsVersion.IsWin10() )
				{
					SetBooleanValue( comp, "DesktopOptimization/GoToDesktopOnSignIn", this.GoToDesktopOnSignIn );
					SetBooleanValue( comp, "DesktopOptimization/ShowWindowsStoreAppsOnTaskbar", this.ShowWindowsStoreAppsOnTaskbar );
					SetBooleanValue( comp, "EnableStartMenu", this.EnableStartMenu );
					SetBooleanValue( comp, "ShowPowerButtonOnStartScreen", this.ShowPowerButtonOnStartScreen );
					SetBooleanValue( comp, "WindowsFeatures/ShowInternetExplorer", this.ShowInternetExplorer );
					SetBooleanValue( comp, "WindowsFeatures/ShowWindowsMediaPlayer", this.ShowWindowsMediaPlayer );
				}
				#endregion Pass 7 - oobeSystem

				// see if we need to add a new line to the solitary child element to preserve pretty printing
				if( xmlDoc.LastChild.NodeType != XmlNodeType.Whitespace )
				{
					xmlDoc.AppendChild( xmlDoc.CreateWhitespace( "\r\n" ) );
				}
				return true;
			}
			catch( XmlException xmlExc )
			{
				Log.LogException( xmlExc, true );
			}
			return false;
		}

		/// <summary>
		/// Rebuilds the document and then writes it to filename; the write is skipped when Save()
		/// returns false. Only XmlException is caught, so file-system errors propagate.
		/// </summary>
		public bool Save(string filename)
		{
			try
			{
				if( Save() )
				{
					xmlDoc.Save( filename );
				}
				return true;
			}
			catch( XmlException xmlExc )
			{
				Log.LogException( xmlExc, true );
			}
			return false;
		}


		/// <summary>
		/// Wrapper over Save(filename) returning its result.
		/// </summary>
		public bool WriteFile(string filename)
		{
			try
			{
				return this.Save( filename );
			}
			catch( XmlException xmlExc )
			{
				Log.LogException( xmlExc, true );
			}
			return false;
		}


		#region Overrides and Property Methods, Equals, GetHashCode, ToString()
		#region ICloneable
		/// <summary>
		/// Copies the object memberwise, then gives the copy its own InputLocales and LocalAccounts
		/// lists; the list items, Resolution, xmlDoc, nsmgr and the pass elements stay shared with
		/// the original. InputLocales goes through its setter, so null or blank-named locales are
		/// dropped from the copy.
		/// </summary>
		public object Clone()
		{
			var cloned = this.MemberwiseClone() as SysprepSettings;
			cloned.InputLocales = new List<Locale>( this.InputLocales );
			cloned.LocalAccounts = new List<LocalAccount>( this.LocalAccounts );
			return cloned;
		}
		#endregion ICloneable


		#region Equals members
		/// <summary>
		/// Returns false for null or another type, otherwise uses the typed overload.
		/// </summary>
		public override bool Equals(object obj)
		{
			if (!(obj is SysprepSettings))
				return false;
			return Equals(obj as SysprepSettings);
		}


		/// <summary>
		/// Compares user-facing settings only: Name, usernames and domain ignore case, passwords
		/// and locales do not. Members not listed, such as UserLocale, OsVersion,
		/// ProcessorArchitecture, ComputerName and the Windows feature flags, do not affect the
		/// result. Lists go through CollectionComparer, and Resolution through DisplayResolution's
		/// == operator.
		/// </summary>
		public bool Equals(SysprepSettings other)
		{
			return other != null &&
			       Name.EqualsIgnoreCase(other.Name) &&
			       EnableLocalAdmin == other.EnableLocalAdmin &&
			       CollectionComparer<Locale>.AreEqual(InputLocales, other.InputLocales) &&
			       SystemLocale.Equals(other.SystemLocale) &&
			       UILanguage.Equals(other.UILanguage) &&
			       AutoDaylightSavingsTime == other.AutoDaylightSavingsTime &&
			       SystemTimeZone.Equals(other.SystemTimeZone) &&
			       AutoLogonEnabled == other.AutoLogonEnabled &&
			       AutoLogonDomain.EqualsIgnoreCase(other.AutoLogonDomain) &&
			       AutoLogonUsername.EqualsIgnoreCase(other.AutoLogonUsername) &&
			       AutoLogonPassword.Equals(other.AutoLogonPassword) &&
				   ColorDepth == other.ColorDepth &&
			       Resolution == other.Resolution &&
			       EnableFirewall == other.EnableFirewall &&
			       DisableFirewallNotifications == other.DisableFirewallNotifications &&
			       AdminPassword == other.AdminPassword &&
			       CollectionComparer<LocalAccount>.AreEqual(LocalAccounts, other.LocalAccounts);
		}

		/// <summary>
		/// ReferenceEquals covers both-null and the same instance; the object casts compare
		/// references, so this operator does not call itself.
		/// </summary>
		public static bool operator ==(SysprepSettings a, SysprepSettings b)
		{
			if (ReferenceEquals(a, b))
			{
				return true;
			}
			if (((object)a == null) || ((object)b == null))
			{
				return false;
			}

			return a.Equals(b);
		}
		 
		public static bool operator !=(SysprepSettings a, SysprepSettings b)
		{
			return !(a == b);
		}
		#endregion Equals members


		#region GetHashCode
		public override int GetHashCode()
		{
			return base.GetHashCode();
		}
		#endregion GetHashCode

		#region ToString()
		/// <summary>
		/// Returns the XML of the last loaded or built document, or "" before any Load or Save.
		/// </summary>
		public override string ToString()
		{
			try
			{
				if ( xmlDoc != null )
				{
					return xmlDoc.OuterXml;
				}
			}
			catch ( XmlException xmlExc )
			{
				Log.LogException( xmlExc, true );
			}
			return "";
		}
		#endregion ToString()
		#endregion Overrides and Property Methods, Equals, GetHashCode, ToString()


        #region ICustomTypeDescriptor Implementation
        /// <summary>
        /// The descriptor methods pass true for noCustomTypeDesc, so TypeDescriptor reads the
        /// class's own metadata instead of calling back into this implementation.
        /// </summary>
        public AttributeCollection GetAttributes()
        {
			return TypeDescriptor.GetAttributes(this, true);
		}

		public string GetClassName()
		{
			return TypeDescriptor.GetClassName(this, true);
		}

		public string GetComponentName()
		{
			return TypeDescriptor.GetComponentName(this, true);
		}

		public TypeConverter GetConverter()
		{
			return TypeDescriptor.GetConverter(this, true);
		}

		public EventDescriptor GetDefaultEvent()
		{
			return TypeDescriptor.GetDefaultEvent(this, true);
		}

		public PropertyDescriptor GetDefaultProperty()
		{
			return TypeDescriptor.GetDefaultProperty(this, true);
		}

		public object GetEditor(Type editorBaseType)
		{
			return TypeDescriptor.GetEditor(this, editorBaseType, true);
		}

		public EventDescriptorCollection GetEvents(Attribute[] attributes)
		{
			return TypeDescriptor.GetEvents(this, attributes, true);
		}

		public EventDescriptorCollection GetEvents()
		{
			return TypeDescriptor.GetEvents(this, true);
		}

		/// <summary>
		/// Wraps each property in an EditablePropertyDescriptor and drops those whose TargetOs does
		/// not fit OsVersion: exact targets need equal major and minor, others need OsVersion at or
		/// above the target. Example: TargetOs("10.0") hides a property for 6.1, because 6 &lt; 10,
		/// and shows it for 10.0; an exact 6.2 target hides it for 6.3. Properties without the
		/// attribute, or with a null version in it, are kept.
		/// </summary>
		protected PropertyDescriptorCollection FilterProperties(PropertyDescriptorCollection propCollection)
		{
			// Filter the properties based on TargetOsAttribute.
			var props = new List<PropertyDescriptor>();
			foreach (var p in propCollection)
			{
				var pd = new EditablePropertyDescriptor((PropertyDescriptor)p);
				var targetEtribute = pd.GetAttribute<TargetOsAttribute>();
				if (targetEtribute != null && targetEtribute.OsVersion != null)
				{
					if (targetEtribute.Exact)
					{
						if (this.OsVersion.Major != targetEtribute.OsVersion.Major)
							continue;
						if (this.OsVersion.Minor != targetEtribute.OsVersion.Minor)
							continue;
					}
					else
					{
						if (this.OsVersion.Major < targetEtribute.OsVersion.Major ||
							this.OsVersion.Major == targetEtribute.OsVersion.Major && this.OsVersion.Minor < targetEtribute.OsVersion.Minor)
							continue;
					}
				}
				props.Add(pd);
			}
			return new PropertyDescriptorCollection(props.ToArray());
		}

		public PropertyDescriptorCollection GetProperties(Attribute[] attributes)
		{
			return FilterProperties(TypeDescriptor.GetProperties(this, attributes, true));
		}

		public PropertyDescriptorCollection GetProperties()
		{
			return FilterProperties(TypeDescriptor.GetProperties(this, true));
		}

		/// <summary>
		/// Property values live on this instance, so it is returned as the owner for every
		/// descriptor.
		/// </summary>
		public object GetPropertyOwner(PropertyDescriptor pd)
		{
			return this;
		}
        #endregion ICustomTypeDescriptor Implementation
	}
}
