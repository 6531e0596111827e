/*
 * Stores thin-client session settings in a registry that is reached through
 * RemotingClient.Instance. Each class first opens a root for a user id with Reg_OpenRoot, then
 * opens a subkey under it. Any handle that is not greater than zero counts as failure, and the
 * method then quietly does nothing or returns -1 or "". NxcStartupProperties turns the connection
 * profiles into NxcConnectionStartup objects that keep each profile's open key handle, and its
 * Save writes back through those handles. NxcTimeProperties and NxcDesktopProperties load, save,
 * delete and copy their settings, and can also import them from older session keys.
 * NxcWceConsolePlugin builds connection key paths under a registry.reg root.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using Brimelio.Manager.Client;
using Brimelio.Manager.Common;
using Brimelio.Manager.Toolkit.CustomAttributes;
using Brimelio.Manager.Toolkit;
using System.IO;

namespace Brimelio.Manager.NxcApi
{
	/// <summary>
	/// One connection profile. The key id is the handle of the profile key opened by
	/// NxcStartupProperties.GetList, and NxcStartupProperties.Save writes the autoconnect flags
	/// through it. DefaultConnection and DefaultType are static, so a single pair of values is
	/// shared by every instance and by whichever NxcStartupProperties last loaded them.
	/// </summary>
	public class NxcConnectionStartup
	{
		/// <summary>
		/// The current default connection profile name
		/// </summary>
		public static string DefaultConnection { get; set; } = "";
		/// <summary>
		/// The current default connection profile type
		/// </summary>
		public static string DefaultType { get; set; } = "";
		/// <summary>
		/// The registry connection profile key id. This is used internally at load time.
		/// </summary>
		public int RegKeyId {
			get => keyid;
			set => keyid = value;
		}
		/// <summary>
		/// The profile type. This is usually the same value as for NxcPlatform.Platform
		/// </summary>
		public string Type {
			get => type;
			set => type = value;
		}
		/// <summary>
		/// Profile name
		/// </summary>
		public string Connection {
			get => connection;
			set => connection = value;
		}
		/// <summary>
		/// Get or set if the profile should autoconnect
		/// </summary>
		public bool AutoConnect { get; set; } = false;
		/// <summary>
		/// Get or set if the profile should reconnect if it gets disconnected
		/// </summary>
		public bool AutoReconnect { get; set; } = false;

		/// <summary>
		/// CTOR
		/// </summary>
		/// <param name="keyid">Id of the profile registry key. This is used internally to save the current selection.</param>
		/// <param name="type">Profile platform type</param>
		/// <param name="connection">profile name</param>
		public NxcConnectionStartup(int keyid, string type, string connection) {
			// The only constructor sets all three fields, so their initializers below are always
			// overwritten.
			this.keyid = keyid;
			this.type = type;
			this.connection = connection;
		}


		#region Structure
		private int keyid = -1;
		private string type = "";
		private string connection = "";
		#endregion

	}

	/// <summary>
	/// Reads and writes the autoconnect and autoreconnect flags of every profile, plus the default
	/// profile. Call GetList before Save, because Save writes through the key handles that GetList
	/// stores in each entry.
	/// </summary>
	public class NxcStartupProperties
	{
		public NxcStartupProperties() {
			rem = RemotingClient.Instance;
		}

		/// <summary>
		/// Open the registration registry key. This key stores the connection profiles
		/// </summary>
		/// <param name="uid">User ID</param>
		/// <returns>Registry key ID</returns>
		public int OpenRegistrationRegKey(int uid) {
			int rootKey = -1;
			// A root handle of zero or less means the user root could not be opened; the subkey is
			// then not opened and the method returns -1.
			if ((rootKey = rem.Reg_OpenRoot(uid)) > 0) {
				return rem.Reg_OpenKey(rootKey, @"sessions.conf\HKEY_LOCAL_MACHINE\Software\Microsoft\WBT\Clients\Registration");
			}
			return -1;
		}

		/// <summary>
		/// Open the shell registry key, the key stores special shell settings
		/// </summary>
		/// <param name="uid">User ID</param>
		/// <param name="create">Create key if it does not exist</param>
		/// <returns>Registry key ID</returns>
		public int OpenShellRegKey(int uid, bool create = false) {
			int rootKey = -1;
			// The create flag is passed to both the root open and the subkey open, so with create
			// true both levels may be created. The default false only opens keys that already
			// exist.
			if ((rootKey = rem.Reg_OpenRoot(uid, create)) > 0) {
				return rem.Reg_OpenKey(rootKey, @"sessions.conf\HKEY_LOCAL_MACHINE\Software\Microsoft\WBT\Shell", create);
			}
			return -1;
		}

		/// <summary>
		/// Get a list of all profile registry roots that are autoconnect and/or autoreconnect enabled
		/// </summary>
		/// <param name="uid">User ID</param>
		/// <returns>List of autoconnect profiles</returns>
		public List<NxcConnectionStartup> GetList(int uid) {
			// The three handles are the registration key, a type's Connections key and a single
			// profile key.
			var list = new List<NxcConnectionStartup>();
			int hKey = -1, hKeyCon = -1, hKeyConn = -1;
			// Load the NCM default connection and type
			if ((hKey = OpenShellRegKey(uid)) > 0) {
				NxcConnectionStartup.DefaultConnection = rem.Reg_GetValue(hKey, "ConnectionDefaultKey").String;
				NxcConnectionStartup.DefaultType = rem.Reg_GetValue(hKey, "ConnectionDefaultType").String;
			}

			if ((hKey = OpenRegistrationRegKey(uid)) > 0) {
				// Two levels are walked: the children of the registration key are client types,
				// and each type's Connections subkey has one child per profile. For example,
				// Registration\X\Connections\Office gives an entry with Connection "Office" and
				// the Type value read from key X.
				foreach (string hCon in rem.Reg_EnumerateSubKeys(hKey)) {    // all types
					if ((hKeyCon = rem.Reg_OpenKey(hKey, hCon + @"\Connections\")) > 0) {
						foreach (string hConn in rem.Reg_EnumerateSubKeys(hKeyCon)) {    // all connection profiles
							if ((hKeyConn = rem.Reg_OpenKey(hKeyCon, hConn)) > 0) {
								// GetType reopens the type key for every profile, so the Type
								// value is read once per profile. The profile's open handle is
								// kept in the entry for Save.
								list.Add(new NxcConnectionStartup(hKeyConn, GetType(hKey, hCon), hConn) {
									AutoConnect = rem.Reg_GetValue(hKeyConn, "EnableAutoConnect").Boolean,
									AutoReconnect = rem.Reg_GetValue(hKeyConn, "EnableAutoReconnect").Boolean
								});
							}
						}
					}
				}
			}
			// Empty when the registration key cannot be opened or no type has any profiles.
			return list;
		}

		/// <summary>
		/// Get the client (platform type) name
		/// </summary>
		/// <param name="pkid">Parent reigstry key id</param>
		/// <param name="client">Client platform id name</param>
		/// <returns>Name of the client</returns>
		private string GetType(int pkid, string client) {
			// Returns "" when the type key cannot be opened; otherwise it returns the key's "Type"
			// value as a string.
			int hKey = -1;
			if ((hKey = rem.Reg_OpenKey(pkid, client)) > 0) {
				return rem.Reg_GetValue(hKey, "Type").String;
			}
			return "";
		}

		/// <summary>
		/// Save all modified profiles in list to the registry
		/// </summary>
		/// <param name="uid">User ID</param>
		/// <param name="list">List of profiles (modified)</param>
		public void Save(int uid, List<NxcConnectionStartup> list) {
			int hKey = -1;
			// The shell key is opened with create, so the default profile name and type are
			// written even if the key did not exist before. Both are written as strings.
			if ((hKey = OpenShellRegKey(uid, true)) > 0) {
				rem.Reg_SetValue(hKey, Microsoft.Win32.RegistryValueKind.String, "ConnectionDefaultKey", NxcConnectionStartup.DefaultConnection);
				rem.Reg_SetValue(hKey, Microsoft.Win32.RegistryValueKind.String, "ConnectionDefaultType", NxcConnectionStartup.DefaultType);
			}
			// Every entry in the list is written, whether changed or not. The flags are written as
			// DWords using ConfigBool.ToIntString, and this loop runs even when the shell key
			// could not be opened.
			for (int i = 0; i < list.Count; i++) {
				NxcConnectionStartup ns = list[i];
				rem.Reg_SetValue(ns.RegKeyId, Microsoft.Win32.RegistryValueKind.DWord, "EnableAutoConnect", ConfigBool.ToIntString(ns.AutoConnect));
				rem.Reg_SetValue(ns.RegKeyId, Microsoft.Win32.RegistryValueKind.DWord, "EnableAutoReconnect", ConfigBool.ToIntString(ns.AutoReconnect));
			}
		}

		private RemotingClient rem;
	}

	/// <summary>
	/// NTP and time zone settings, stored per user under properties\time. LoadFromSessions can
	/// instead fill them from the older Network key of a session.
	/// </summary>
	public class NxcTimeProperties
	{
		/// <summary>
		/// REG_KEY_TIME is relative to the user root and is used by Load, Save, Delete and Copy.
		/// REG_KEY_NETWORK is read only by LoadFromSessions.
		/// </summary>
		public const string REG_KEY_TIME = @"properties\time";
		public const string REG_KEY_NETWORK = @"sessions.conf\HKEY_LOCAL_MACHINE\Software\PrinoTec\Network";

		/// <summary>
		/// The refresh interval keeps this value until Load or LoadFromSessions overwrites it.
		/// </summary>
		public const int TM_REFRESH_DEFAULT = 1;

		/// <summary>
		/// Property if NTP should be used
		/// </summary>
		public bool EnableNTP {
			get => enableNTP;
			set => enableNTP = value;
		}
		/// <summary>
		/// Timeserver's hostname or IP
		/// </summary>
		public string TimeServer {
			get => timeServer;
			set => timeServer = value;
		}
		/// <summary>
		/// Interval before NTP refreshes the time
		/// </summary>
		public int TimeRefresh {
			get => timeRefresh;
			set => timeRefresh = value;
		}
		/// <summary>
		/// Timezone string. This is identified by a country / continent combination, like US/Pacific or Europe/Zurich
		/// </summary>
		public string TimeZone {
			get => timeZone;
			set => timeZone = value;
		}

		public NxcTimeProperties() {
			rem = RemotingClient.Instance;
		}

		/// <summary>
		/// Opens REG_KEY_TIME, not REG_KEY_NETWORK; the create flag applies to both the root and
		/// the subkey.
		/// </summary>
		public int OpenNetworkRegKey(int uid, bool create = false) {
			int rootKey = -1;
			if ((rootKey = rem.Reg_OpenRoot(uid, create)) > 0) {
				return rem.Reg_OpenKey(rootKey, REG_KEY_TIME, create);
			}
			return -1;
		}

		/// <summary>
		/// If the key cannot be opened, all four fields keep their current values. The conversion
		/// to bool, string and int is left to RegistryValue.
		/// </summary>
		public void Load(int uid) {
			int hKey = -1;
			if ((hKey = OpenNetworkRegKey(uid)) > 0) {
				enableNTP = rem.Reg_GetValue(hKey, "ntp").Boolean;
				timeServer = rem.Reg_GetValue(hKey, "server").String;
				timeRefresh = rem.Reg_GetValue(hKey, "refresh").DWord;
				timeZone = rem.Reg_GetValue(hKey, "tz").String;
			}
		}

		/// <summary>
		/// Creates the root and key if needed. NTP is written as a DWord text using ConfigBool, and
		/// the refresh value is written as decimal text with kind DWord.
		/// </summary>
		public void Save(int uid) {
			int hKey = -1;
			if ((hKey = OpenNetworkRegKey(uid, true)) > 0) {
				rem.Reg_SetValue(hKey, Microsoft.Win32.RegistryValueKind.DWord, "ntp", ConfigBool.ToIntString(enableNTP));
				rem.Reg_SetValue(hKey, Microsoft.Win32.RegistryValueKind.String, "server", timeServer);
				rem.Reg_SetValue(hKey, Microsoft.Win32.RegistryValueKind.DWord, "refresh", timeRefresh.ToString());
				rem.Reg_SetValue(hKey, Microsoft.Win32.RegistryValueKind.String, "tz", timeZone);
			}
		}

		/// <summary>
		/// Opens without create, so a missing key leaves nothing to delete.
		/// </summary>
		public void Delete(int uid) {
			int hKey = -1;
			if ((hKey = OpenNetworkRegKey(uid)) > 0) {
				rem.Reg_DeleteKey(hKey);
			}
		}

		/// <summary>
		/// The destination is cleared only after the source key opens, so a missing source leaves
		/// the destination untouched. Deleting and then reopening with create gives an empty
		/// destination key before the subkeys are duplicated.
		/// </summary>
		public void Copy(int srcid, int dstid) {
			int hSrcKey = -1, hDstKey = -1;
			if ((hSrcKey = OpenNetworkRegKey(srcid)) > 0) {
				Delete(dstid);
				if ((hDstKey = OpenNetworkRegKey(dstid, true)) > 0) {
					rem.Reg_DuplicateSubKeys(hSrcKey, hDstKey, true);
				}
			}
		}

		/// <summary>
		/// NTP is enabled when the TIMESERVER string is not empty as judged by IsEmpty, so an empty
		/// server turns NTP off. If either key cannot be opened, the fields are left unchanged.
		/// </summary>
		public void LoadFromSessions(int uid) {
			int rootKey = -1;
			int hKey = -1;
			if ((rootKey = rem.Reg_OpenRoot(uid)) > 0) {
				if ((hKey = rem.Reg_OpenKey(rootKey, REG_KEY_NETWORK)) > 0) {
					timeServer = rem.Reg_GetValue(hKey, "TIMESERVER").String;
					enableNTP = !timeServer.IsEmpty();
					timeRefresh = rem.Reg_GetValue(hKey, "TIMEREFRESH").DWord;
					timeZone = rem.Reg_GetValue(hKey, "TIMEZONE").String;
				}
			}
		}


		#region Structure
		private bool enableNTP = false;
		private string timeServer = "";
		private int timeRefresh = TM_REFRESH_DEFAULT;
		private string timeZone = "";
		private RemotingClient rem;
		#endregion

	}

	/// <summary>
	/// Display and window-manager settings. Load and Save handle every writable property that
	/// carries RegistryValueInfo by reflection, so adding a property with that attribute is enough
	/// for it to be persisted. LoadFromSessions maps the older WM values to the fields by hand.
	/// </summary>
	public class NxcDesktopProperties
	{
		public const string REG_KEY_DISPLAY = @"properties\display";
		public const string REG_KEY_WM = @"sessions.conf\HKEY_LOCAL_MACHINE\Software\PrinoTec\WM";

		/// <summary>
		/// Wallpaper values and positions: LoadFromSessions sets the wallpaper to WP_NONE or
		/// WP_DEFAULT and the position to Center, Tile or Stretch.
		/// </summary>
		public const string WP_DEFAULT = "Default";
		public const string WP_NONE = "None";
		public const string WP_CENTER = "Center";
		public const string WP_TILE = "Tile";
		public const string WP_STRETCH = "Stretch";

		/// <summary>
		/// The default background color string. LoadFromSessions replaces it only when BG_COLOR has
		/// an "rgb:" prefix.
		/// </summary>
		public const string BGCOLOR_DEFAULT = @"3a/6e/a5";
		public const string THEME_DEFAULT = "LookXP-BOS";

		/// <summary>
		/// Some stored strings differ from the constant names (WM_WBT stores "Kiosk", WM_KIOSK
		/// stores "Kiosk2"), so compare mode values against these constants, not against the names.
		/// </summary>
		public const string WM_DESKTOP = "Full";
		public const string WM_WBT = "Kiosk";
		public const string WM_KIOSK = "Kiosk2";
		public const string WM_TBT = "TBT";
		public const string WM_XDM = "XDM";

		public const string TB_BOTTOM = "Bottom";
		public const string TB_TOP = "Top";

		public NxcDesktopProperties() {
		}

		#region config properties
		/// <summary>
		/// The attribute gives the registry value name and kind. Load picks its reader from the
		/// property type only, while Save also uses ValueKind to choose DWord or string for bool,
		/// int and enum properties.
		/// </summary>
		[RegistryValueInfo("wallpaper", ValueKind = Microsoft.Win32.RegistryValueKind.String, ValueRequired = true)]
		public string WallPaper {
			get => wallpaper;
			set => wallpaper = value;
		}
		[RegistryValueInfo("wppos", ValueKind = Microsoft.Win32.RegistryValueKind.String, ValueRequired = true)]
		public string WpPosition {
			get => wpPosition;
			set => wpPosition = value;
		}
		[RegistryValueInfo("bgcolor", ValueKind = Microsoft.Win32.RegistryValueKind.String, ValueRequired = true)]
		public string BgColor {
			get => bgcolor;
			set => bgcolor = value;
		}
		[RegistryValueInfo("theme", ValueKind = Microsoft.Win32.RegistryValueKind.String, ValueRequired = true)]
		public string Theme {
			get => theme;
			set => theme = value;
		}
		[RegistryValueInfo("mode", ValueKind = Microsoft.Win32.RegistryValueKind.String, ValueRequired = true)]
		public string Mode {
			get => mode;
			set => mode = value;
		}
		[RegistryValueInfo("autohide", ValueKind = Microsoft.Win32.RegistryValueKind.DWord, ValueRequired = true)]
		public bool AutoHide {
			get => autoHide;
			set => autoHide = value;
		}
		[RegistryValueInfo("virtualdesk", ValueKind = Microsoft.Win32.RegistryValueKind.DWord, ValueRequired = true)]
		public bool VirtualDesktop {
			get => virtualDesktop;
			set => virtualDesktop = value;
		}
		[RegistryValueInfo("showclock", ValueKind = Microsoft.Win32.RegistryValueKind.DWord, ValueRequired = true)]
		public bool ShowClock {
			get => showClock;
			set => showClock = value;
		}
		[RegistryValueInfo("ontop", ValueKind = Microsoft.Win32.RegistryValueKind.DWord, ValueRequired = true)]
		public bool AlwaysOnTop {
			get => onTop;
			set => onTop = value;
		}
		[RegistryValueInfo("tbpos", ValueKind = Microsoft.Win32.RegistryValueKind.String, ValueRequired = true)]
		public string TaskbarPosition {
			get => taskbarPos;
			set => taskbarPos = value;
		}
		[RegistryValueInfo("ctrlpanel", ValueKind = Microsoft.Win32.RegistryValueKind.DWord, ValueRequired = true)]
		public bool ControlPanelIcon {
			get => ctrlPanel;
			set => ctrlPanel = value;
		}
		[RegistryValueInfo("connmgr", ValueKind = Microsoft.Win32.RegistryValueKind.DWord, ValueRequired = true)]
		public bool ConnMgrIcon {
			get => connMgr;
			set => connMgr = value;
		}
		[RegistryValueInfo("usbdev", ValueKind = Microsoft.Win32.RegistryValueKind.DWord, ValueRequired = true)]
		public bool USBDevices {
			get => usbDev;
			set => usbDev = value;
		}
		[RegistryValueInfo("explorer", ValueKind = Microsoft.Win32.RegistryValueKind.DWord, ValueRequired = true)]
		public bool ShowExplorer {
			get => explorer;
			set => explorer = value;
		}
		[RegistryValueInfo("usrpart", ValueKind = Microsoft.Win32.RegistryValueKind.DWord, ValueRequired = true)]
		public bool ShowUserPartition {
			get => usrPart;
			set => usrPart = value;
		}
		[RegistryValueInfo("permwrite", ValueKind = Microsoft.Win32.RegistryValueKind.DWord, ValueRequired = true)]
		public bool PermitWrite {
			get => permWrite;
			set => permWrite = value;
		}
		/// <summary>
		/// An int stored as a DWord; LoadFromSessions sets it to 1 when the old HOTKEYS text does
		/// not parse.
		/// </summary>
		[RegistryValueInfo("hotkeys", ValueKind = Microsoft.Win32.RegistryValueKind.DWord, ValueRequired = true)]
		public int HotKeys {
			get => hotkeys;
			set => hotkeys = value;
		}
		#endregion
		#region Structure
		private string wallpaper = WP_DEFAULT;
		private string wpPosition = WP_CENTER;
		private string bgcolor = BGCOLOR_DEFAULT;
		/// <summary>
		/// Theme has no initializer and stays null until something loads it. Save skips properties
		/// whose value is null, so an unloaded theme is not written.
		/// </summary>
		private string theme;
		private string mode = WM_DESKTOP;
		private bool autoHide;
		private bool virtualDesktop;
		private bool showClock;
		private bool onTop;
		private string taskbarPos = TB_BOTTOM;
		private bool ctrlPanel;
		private bool connMgr;
		private bool usbDev;
		private bool explorer;
		private bool usrPart;
		private bool permWrite;
		private int hotkeys;
		#endregion
		#region Internal
		/// <summary>
		/// Set at construction from the singleton; the constructor itself is empty.
		/// </summary>
		private RemotingClient rem = RemotingClient.Instance;
		#endregion
		#region Methods
		public int OpenDesktopRegKey(int uid, bool create = false) {
			int rootKey = -1;
			if ((rootKey = rem.Reg_OpenRoot(uid, create)) > 0) {
				return rem.Reg_OpenKey(rootKey, REG_KEY_DISPLAY, create);
			}
			return -1;
		}
		/// <summary>
		/// TypeDescriptor.GetProperties lists the public properties. Read-only ones and those
		/// without RegistryValueInfo are skipped, and types other than bool, int, enum, string and
		/// List&lt;string&gt; are ignored. A key that cannot be opened leaves every field
		/// unchanged.
		/// </summary>
		public void Load(int uid) {
			int hKey = -1;
			RegistryValueInfoAttribute att = null;
			if ((hKey = OpenDesktopRegKey(uid)) > 0) {
				foreach(PropertyDescriptor prop in TypeDescriptor.GetProperties(this)) {
					if (!prop.IsReadOnly) {
						if ((att = prop.Attributes[typeof(RegistryValueInfoAttribute)] as RegistryValueInfoAttribute) != null) {
							RegistryValue val = rem.Reg_GetValue(hKey, att.ValueName);
							if (prop.PropertyType == typeof(bool)) {
								prop.SetValue(this, val.Boolean);
							}
							else if (prop.PropertyType == typeof(int)) {
								prop.SetValue(this, val.DWord);
							}
							else if (prop.PropertyType.BaseType == typeof(Enum)) {
								// Any enum type matches because its BaseType is Enum. The stored
								// name is parsed ignoring case.
								prop.SetValue(this, Enum.Parse(prop.PropertyType, val.String, true));
							}
							else if (prop.PropertyType == typeof(string)) {
								prop.SetValue(this, val.String);
							}
							else if (prop.PropertyType == typeof(List<string>)) {
								// Copies the multi-string into a new list rather than storing the
								// array directly.
								prop.SetValue(this, new List<string>(val.MultiString));
							}
						}
					}
				}
			}
		}
		/// <summary>
		/// Returns false only when the key cannot be opened or created. Otherwise it returns true,
		/// because the results of Reg_SetValue are not checked.
		/// </summary>
		public bool Save(int uid) {
			int hKey = -1;
			RegistryValueInfoAttribute att = null;
			object val = null;
			if ((hKey = OpenDesktopRegKey(uid, true)) > 0) {
				foreach(PropertyDescriptor prop in TypeDescriptor.GetProperties(this)) {
					if ((att = (RegistryValueInfoAttribute)prop.Attributes[typeof(RegistryValueInfoAttribute)]) != null) {
						// A null value, such as an unloaded theme, is skipped, so any older value
						// stored under that name stays as it was.
						if ((val = prop.GetValue(this)) != null) {
							if (prop.PropertyType == typeof(bool)) {
								// Bools become a DWord text via ToIntString when the kind is
								// DWord, and any other kind is written as a string via
								// ToNxcString.
								if (att.ValueKind == Microsoft.Win32.RegistryValueKind.DWord) {
									rem.Reg_SetValue(hKey, Microsoft.Win32.RegistryValueKind.DWord, att.ValueName, ConfigBool.ToIntString((bool)val));
								}
								else {
									rem.Reg_SetValue(hKey, Microsoft.Win32.RegistryValueKind.String, att.ValueName, ConfigBool.ToNxcString((bool)val));
								}
							}
							else if (prop.PropertyType == typeof(int)) {
								// Ints keep the DWord kind when declared as DWord; any other kind
								// is written as String. Both forms use the decimal text of the
								// number.
								rem.Reg_SetValue(hKey, att.ValueKind == Microsoft.Win32.RegistryValueKind.DWord ? Microsoft.Win32.RegistryValueKind.DWord : Microsoft.Win32.RegistryValueKind.String, att.ValueName, ((int)val).ToString());
							}
							else if (prop.PropertyType.BaseType == typeof(Enum)) {
								// Enums are written as their numeric value when EnumAsInt32 is set
								// or the kind is DWord, and otherwise as the member name.
								if (att.EnumAsInt32 || att.ValueKind == Microsoft.Win32.RegistryValueKind.DWord) {
									rem.Reg_SetValue(hKey, Microsoft.Win32.RegistryValueKind.DWord, att.ValueName, ((int)val).ToString());
								}
								else {
									rem.Reg_SetValue(hKey, Microsoft.Win32.RegistryValueKind.String, att.ValueName, val.ToString());
								}
							}
							else if (prop.PropertyType == typeof(string)) {
								rem.Reg_SetValue(hKey, Microsoft.Win32.RegistryValueKind.String, att.ValueName, val as string);
							}
							else if (prop.PropertyType == typeof(List<string>)) {
								// The list is packed into a RegistryValue so that its raw Value
								// can be passed for the MultiString write.
								var reg = new RegistryValue();
								reg.MultiString = (val as List<string>).ToArray();
								rem.Reg_SetValue(hKey, Microsoft.Win32.RegistryValueKind.MultiString, att.ValueName, reg.Value);
							}
						}
					}
				}
				return true;
			}
			return false;
		}

		/// <summary>
		/// Opens without create, so a missing key leaves nothing to delete.
		/// </summary>
		public void Delete(int uid) {
			int hKey = -1;
			if ((hKey = OpenDesktopRegKey(uid)) > 0) {
				rem.Reg_DeleteKey(hKey);
			}
		}

		/// <summary>
		/// Same order as the time settings: nothing happens without a source key, and the
		/// destination is deleted and recreated empty before the duplicate.
		/// </summary>
		public void Copy(int srcid, int dstid) {
			int hSrcKey = -1, hDstKey = -1;
			if ((hSrcKey = OpenDesktopRegKey(srcid)) > 0) {
				Delete(dstid);
				if ((hDstKey = OpenDesktopRegKey(dstid, true)) > 0) {
					rem.Reg_DuplicateSubKeys(hSrcKey, hDstKey, true);
				}
			}
		}

		/// <summary>
		/// Get the wallpaper file path from a session registry folder
		/// </summary>
		/// <param name="uid">User ID</param>
		/// <returns>Wallpaper path (zero length string, if error/not found)</returns>
		public static string GetWallpaperFromSessions(int uid) {
			int rootKey = -1;
			int hKey = -1;
			var rem = RemotingClient.Instance;
			if ((rootKey = rem.Reg_OpenRoot(uid)) > 0) {
				if ((hKey = rem.Reg_OpenKey(rootKey, REG_KEY_WM)) > 0) {
					string fnpath = rem.Reg_GetValue(hKey, "WALLPAPER").String;
					if (!fnpath.IsEmpty() && RxConfigFilesPath.IsMatch(fnpath)) {
						return Path.GetFileName(fnpath);
					}
				}
			}
			return "";
		}
		/// <summary>
		/// Get the wallpaper file path from a session registry template folder
		/// It is intended to create sessions from a master template.
		/// The master template holds the session skeleton and will later be filled.
		/// </summary>
		/// <param name="rid">Parent registry ID</param>
		/// <returns>Wallpaper path (zero length string, if error/not found)</returns>
		public static string GetWallpaperFromTemplateSessions(int rid) {
			int hKey = -1;
			var rem = RemotingClient.Instance;
			if (rid > 0) {
				if ((hKey = rem.Reg_OpenKey(rid, REG_KEY_WM)) > 0) {
					string fnpath = rem.Reg_GetValue(hKey, "WALLPAPER").String;
					if (!fnpath.IsEmpty() && RxConfigFilesPath.IsMatch(fnpath)) {
						return Path.GetFileName(fnpath);
					}
				}
			}
			return "";
		}

		/// <summary>
		/// Load the desktop properties from a session's old registry style
		/// </summary>
		/// <param name="uid">User ID</param>
		public void LoadFromSessions(int uid) {
			var rxRgb = new System.Text.RegularExpressions.Regex(@"^rgb:(.*)$");
			System.Text.RegularExpressions.Match m = null;
			int rootKey = -1;
			int hKey = -1;
			string str = "";
			// Wallpaper section
			if ((rootKey = rem.Reg_OpenRoot(uid)) > 0) {
				if ((hKey = rem.Reg_OpenKey(rootKey, REG_KEY_WM)) > 0) {
					str = rem.Reg_GetValue(hKey, "WALLPAPER").String;
					// An empty value gives WP_NONE. A path under /config/files/ keeps the rest of
					// the path, trimmed, including subfolders: "/config/files/sub/a.jpg" gives
					// "sub/a.jpg". Any other path gives WP_DEFAULT.
					if (str.IsEmpty()) {
						wallpaper = WP_NONE;
					} else {
						m = RxConfigFilesPath.Match(str);
						if (m.Success) {
							wallpaper = m.Groups[1].Value.Trim();
						}else {
							wallpaper = WP_DEFAULT;
						}
					}
					// Center is the fallback. Stretch is checked after Tile, so when both flags
					// are set the position is Stretch.
					wpPosition = WP_CENTER;
					if (rem.Reg_GetValue(hKey, "WP_TILE").Boolean) wpPosition = WP_TILE;
					if (rem.Reg_GetValue(hKey, "WP_STRETCH").Boolean) wpPosition = WP_STRETCH;
					// Backgournd color
					if (!string.IsNullOrWhiteSpace(str = rem.Reg_GetValue(hKey, "BG_COLOR").String)) {
						// Only values with an "rgb:" prefix are used, with the prefix removed and
						// the rest trimmed. Other formats leave bgcolor unchanged.
						if ((m = rxRgb.Match(str)).Success) {
							bgcolor = m.Groups[1].Value.Trim();
						}
					}
					// Theme
					theme = rem.Reg_GetValue(hKey, "THEME").String;
					// Mode
					mode = rem.Reg_GetValue(hKey, "WM_MODE").String;
					// autohide
					autoHide = rem.Reg_GetValue(hKey, "AUTOHIDE").Boolean;
					// virtual desktop
					virtualDesktop = rem.Reg_GetValue(hKey, "VIRTUALDESK").Boolean;
					// Show clock
					showClock = rem.Reg_GetValue(hKey, "SHOWCLOCK").Boolean;
					// Position to top or bottom
					onTop = !rem.Reg_GetValue(hKey, "TASKBARBELOW").Boolean;
					// A blank TASKBARPOS keeps the current taskbar position.
					if (!string.IsNullOrWhiteSpace(str = rem.Reg_GetValue(hKey, "TASKBARPOS").String)) {
						taskbarPos = str;
					}
					// Control panel
					ctrlPanel = rem.Reg_GetValue(hKey, "MAPICONS_CONTROLPANEL").Boolean;

					// Connection manager
					connMgr = rem.Reg_GetValue(hKey, "MAPICONS_CONNMAN").Boolean;

					// Show USB devices
					usbDev = rem.Reg_GetValue(hKey, "HOTPLUG_SHOW").Boolean;

					// Auto explore USB device
					explorer = rem.Reg_GetValue(hKey, "HOTPLUG_POPUP").Boolean;

					// Show userpartition
					usrPart = rem.Reg_GetValue(hKey, "LOCAL_SHOW").Boolean;

					// permit write on userpart
					permWrite = rem.Reg_GetValue(hKey, "LOCAL_WRITE").Boolean;

					// Hotkeys
					string strP = rem.Reg_GetValue(hKey, "HOTKEYS").String;
					str = strP;
					// A blank value skips TryParse, so hotkeys keeps its earlier value. "3" gives
					// 3, while text that does not parse makes TryParse store 0, which is then
					// replaced by 1.
					if (!string.IsNullOrWhiteSpace(strP) && (!int.TryParse(str, out hotkeys))) {
						hotkeys = 1;
					}
				}
			}
		}
		#endregion

		#region Rx
		/// <summary>
		/// Anchored at both ends; group 1 is everything after "/config/files/".
		/// </summary>
		private static readonly System.Text.RegularExpressions.Regex RxConfigFilesPath = new System.Text.RegularExpressions.Regex(@"^/config/files/(.*)$");
		#endregion

	}

	/// <summary>
	/// Connection keys for a WinCE client, under a registry.reg root instead of sessions.conf. Each
	/// method builds CLIENT_PATH\&lt;Type&gt;\Connections\&lt;name&gt; from the inherited Type and
	/// passes it, with the user id, to a base class helper. For example, Type "X" and name "Office"
	/// give ...\Registration\X\Connections\Office.
	/// </summary>
	public class NxcWceConsolePlugin : NxcConsolePlugin
	{
		public const string CLIENT_PATH = @"registry.reg\HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\WBT\Clients\Registration";
		public const string SHELL_PATH = @"registry.reg\HKEY_LOCAL_MACHINE\Software\Microsoft\WBT\Shell";

		/// <summary>
		/// Always returns the fixed name "WinCE".
		/// </summary>
		public string GetPlatformName() {
			return "WinCE";
		}

		public int OpenConnectionKey(int uid, string name, bool create = false) {
			return OpenRegKey(uid, CLIENT_PATH + @"\" + this.Type + @"\Connections\" + name, create);
		}

		public List<ClientConnection> EnumerateConnections(int uid) {
			// The path ends with a backslash and has no profile name, so it points at the
			// Connections key itself.
			return EnumerateConnections(uid, CLIENT_PATH + @"\" + this.Type + @"\Connections\");
		}
		public void Delete(int uid, string name) {
			DeleteRegKey(uid, CLIENT_PATH + @"\" + this.Type + @"\Connections\" + name);
		}
		public void Copy(int srcid, string name, int dstid) {
			CopyRegKey(srcid, CLIENT_PATH + @"\" + this.Type + @"\Connections\" + name, dstid);
		}

		public bool Exists(int uid, string name) {
			return RegKeyExists(uid, CLIENT_PATH + @"\" + this.Type + @"\Connections\" + name);
		}

		/// <summary>
		/// Check if session has registry subkey for client connections (Registration\&lt;Type&gt;)
		/// </summary>
		/// <param name="uid">User ID</param>
		/// <returns>true, if client connections are available in registry</returns>
		public bool HasClient(int uid) {
			// Checks only for the type key, not for a Connections subkey or any profile under it.
			return RegKeyExists(uid, CLIENT_PATH + @"\" + this.Type);
		}
	}
}
