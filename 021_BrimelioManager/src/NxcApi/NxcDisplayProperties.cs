/*
 * Holds one set of desktop display settings and moves it between memory and a remote registry
 * reached through the RemotingClient singleton. Load, Save, Delete and Copy all go through
 * OpenDisplayRegKey, which opens the root for a uid and then the "properties\display" key,
 * treating an id above zero as success. LoadFromSessions instead reads the window-manager key
 * inside sessions.conf, where flags are "Y" strings rather than numbers. The two static helpers
 * read only the wallpaper entry of that key and return just its file name.
 */
using System;
using System.Text.RegularExpressions;
using System.IO;
using Brimelio.Manager;
using Brimelio.Manager.Common;
using Brimelio.Manager.Client;

namespace Brimelio.Manager.NxcApi
{
	public class NxcDisplayProperties
	{
		private string _wallpaper;
		private string _wpPosition;
		private string _bgcolor;
		/// <summary>
		/// The constructor gives no default here, so it stays null until Load, LoadFromSessions or
		/// the setter assigns it.
		/// </summary>
		private string _theme;
		private string _mode;
		private bool _autoHide;
		private bool _virtualDesktop;
		private bool _showClock;
		private bool _onTop;
		private string _taskbarPos;
		private bool _ctrlPanel;
		private bool _connMgr;
		private bool _usbDev;
		private bool _explorer;
		private bool _usrPart;
		private bool _permWrite;
		/// <summary>
		/// Kept as a plain number: Load takes the raw DWORD, Save writes its decimal string, and
		/// LoadFromSessions falls back to 1 when the text does not parse.
		/// </summary>
		private int _hotkeys;
		/// <summary>
		/// Taken from RemotingClient.Instance in the constructor; every registry call in the
		/// instance methods goes through it.
		/// </summary>
		private RemotingClient _rem = null;

		public const String REG_KEY_DISPLAY = "properties\\display";
		public const String REG_KEY_WM = "sessions.conf\\HKEY_LOCAL_MACHINE\\Software\\Compumaster\\WM";

		/// <summary>
		/// WP_DEFAULT and WP_NONE are wallpaper values; the other three are positions.
		/// LoadFromSessions picks WP_NONE for an empty WALLPAPER entry and WP_DEFAULT for one
		/// outside /config/files/.
		/// </summary>
		public const String WP_DEFAULT = "Default";
		public const String WP_NONE = "None";
		public const String WP_CENTER = "Center";
		public const String WP_TILE = "Tile";
		public const String WP_STRETCH = "Strech";
		/// <summary>
		/// Same slash-separated form that LoadFromSessions keeps after stripping the "rgb:" prefix
		/// from BG_COLOR.
		/// </summary>
		public const String BGCOLOR_DEFAULT = "3a/6e/a5";
		public const String THEME_DEFAULT = "LookXP-BOS";
		public const String WM_DESKTOP = "Full";
		public const String WM_WBT = "Kiosk";
		public const String WM_KIOSK = "Kiosk2";
		public const String WM_TBT = "TBT";
		public const String WM_XDM = "XDM";

		public const String TB_BOTTOM = "Bottom";
		public const String TB_TOP = "Top";

		public NxcDisplayProperties() {
			_rem = RemotingClient.Instance;
			_wallpaper = WP_DEFAULT;
			_wpPosition = WP_CENTER;
			_bgcolor = BGCOLOR_DEFAULT;
			_mode = WM_DESKTOP;
			_autoHide = false;
			_virtualDesktop = false;
			_showClock = false;
			_onTop = false;
			_taskbarPos = TB_BOTTOM;
			_ctrlPanel = false;
			_connMgr = false;
			_usbDev = false;
			_explorer = false;
			_usrPart = false;
			_permWrite = false;
			_hotkeys = 0;
		}

		/// <summary>
		/// Returns -1 without calling Reg_OpenKey when Reg_OpenRoot gives zero or less; otherwise
		/// returns Reg_OpenKey's result unchanged, with create letting the key be made when absent.
		/// Callers act only on a value above zero.
		/// </summary>
		public int OpenDisplayRegKey(int uid, bool create) {
			int rootID;
			int rootKeyID = -1;

			rootID = _rem.Reg_OpenRoot(uid);
			if (rootID > 0)
				rootKeyID = _rem.Reg_OpenKey(rootID, REG_KEY_DISPLAY, create);
			return (rootKeyID);
		}

		// Properties

		public string WallPaper {
			get {
				return _wallpaper;
			}
			set {
				_wallpaper = value;
			}
		}

		public string WpPosition {
			get {
				return _wpPosition;
			}
			set {
				_wpPosition = value;
			}
		}

		public string BgColor {
			get {
				return _bgcolor;
			}
			set {
				_bgcolor = value;
			}
		}

		public string Theme {
			get {
				return _theme;
			}
			set {
				_theme = value;
			}
		}

		public string Mode {
			get {
				return _mode;
			}
			set {
				_mode = value;
			}
		}

		public bool AutoHide {
			get {
				return _autoHide;
			}
			set {
				_autoHide = value;
			}
		}

		public bool VirtualDesktop {
			get {
				return _virtualDesktop;
			}
			set {
				_virtualDesktop = value;
			}
		}

		public bool ShowClock {
			get {
				return _showClock;
			}
			set {
				_showClock = value;
			}
		}

		public bool AlwaysOnTop {
			get {
				return _onTop;
			}
			set {
				_onTop = value;
			}
		}

		public string TaskbarPosition {
			get {
				return _taskbarPos;
			}
			set {
				_taskbarPos = value;
			}
		}

		public bool ControlPanelIcon {
			get {
				return _ctrlPanel;
			}
			set {
				_ctrlPanel = value;
			}
		}

		public bool ConnMgrIcon {
			get {
				return _connMgr;
			}
			set {
				_connMgr = value;
			}
		}

		public bool USBDevices {
			get {
				return _usbDev;
			}
			set {
				_usbDev = value;
			}
		}

		public bool ShowExplorer {
			get {
				return _explorer;
			}
			set {
				_explorer = value;
			}
		}

		public bool ShowUserPartition {
			get {
				return _usrPart;
			}
			set {
				_usrPart = value;
			}
		}

		public bool PermitWrite {
			get {
				return _permWrite;
			}
			set {
				_permWrite = value;
			}
		}

		public int HotKeys {
			get {
				return _hotkeys;
			}
			set {
				_hotkeys = value;
			}
		}

		/// <summary>
		/// Opens without create, so a uid with no display key leaves every field as it was. Numeric
		/// entries become true when the DWORD is above zero, e.g. 2 gives true and 0 gives false;
		/// hotkeys keeps the raw number.
		/// </summary>
		public void Load(int uid) {
			int rootKeyID = OpenDisplayRegKey(uid, false);
			if (rootKeyID > 0) {
				_wallpaper = _rem.Reg_GetValue(rootKeyID, "wallpaper").Sz;
				_wpPosition = _rem.Reg_GetValue(rootKeyID, "wppos").Sz;
				_bgcolor = _rem.Reg_GetValue(rootKeyID, "bgcolor").Sz;
				_theme = _rem.Reg_GetValue(rootKeyID, "theme").Sz;
				_mode = _rem.Reg_GetValue(rootKeyID, "mode").Sz;
				_autoHide = _rem.Reg_GetValue(rootKeyID, "autohide").DWord > 0 ? true : false;
				_virtualDesktop = _rem.Reg_GetValue(rootKeyID, "virtualdesk").DWord > 0 ? true : false;
				_showClock = _rem.Reg_GetValue(rootKeyID, "showclock").DWord > 0 ? true : false;
				_onTop = _rem.Reg_GetValue(rootKeyID, "ontop").DWord > 0 ? true : false;
				_taskbarPos = _rem.Reg_GetValue(rootKeyID, "tbpos").Sz;
				_ctrlPanel = _rem.Reg_GetValue(rootKeyID, "ctrlpanel").DWord > 0 ? true : false;
				_connMgr = _rem.Reg_GetValue(rootKeyID, "connmgr").DWord > 0 ? true : false;
				_usbDev = _rem.Reg_GetValue(rootKeyID, "usbdev").DWord > 0 ? true : false;
				_explorer = _rem.Reg_GetValue(rootKeyID, "explorer").DWord > 0 ? true : false;
				_usrPart = _rem.Reg_GetValue(rootKeyID, "usrpart").DWord > 0 ? true : false;
				_permWrite = _rem.Reg_GetValue(rootKeyID, "permwrite").DWord > 0 ? true : false;
				_hotkeys = _rem.Reg_GetValue(rootKeyID, "hotkeys").DWord;
			}
		}

		/// <summary>
		/// Opens with create so the key exists before writing. Booleans are written as "1" or "0"
		/// under REG_DWORD, which Load reads back through DWord &gt; 0.
		/// </summary>
		public void Save(int uid) {
			int rootKeyID = OpenDisplayRegKey(uid, true);
			if (rootKeyID > 0) {
				_rem.Reg_SetValue(rootKeyID, RegistryValue.REG_SZ, "wallpaper", _wallpaper);
				_rem.Reg_SetValue(rootKeyID, RegistryValue.REG_SZ, "wppos", _wpPosition);
				_rem.Reg_SetValue(rootKeyID, RegistryValue.REG_SZ, "bgcolor", _bgcolor);
				_rem.Reg_SetValue(rootKeyID, RegistryValue.REG_SZ, "theme", _theme);
				_rem.Reg_SetValue(rootKeyID, RegistryValue.REG_SZ, "mode", _mode);
				_rem.Reg_SetValue(rootKeyID, RegistryValue.REG_DWORD, "autohide", _autoHide ? "1" : "0");
				_rem.Reg_SetValue(rootKeyID, RegistryValue.REG_DWORD, "virtualdesk", _virtualDesktop ? "1" : "0");
				_rem.Reg_SetValue(rootKeyID, RegistryValue.REG_DWORD, "showclock", _showClock ? "1" : "0");
				_rem.Reg_SetValue(rootKeyID, RegistryValue.REG_DWORD, "ontop", _onTop ? "1" : "0");
				_rem.Reg_SetValue(rootKeyID, RegistryValue.REG_SZ, "tbpos", _taskbarPos);
				_rem.Reg_SetValue(rootKeyID, RegistryValue.REG_DWORD, "ctrlpanel", _ctrlPanel ? "1" : "0");
				_rem.Reg_SetValue(rootKeyID, RegistryValue.REG_DWORD, "connmgr", _connMgr ? "1" : "0");
				_rem.Reg_SetValue(rootKeyID, RegistryValue.REG_DWORD, "usbdev", _usbDev ? "1" : "0");
				_rem.Reg_SetValue(rootKeyID, RegistryValue.REG_DWORD, "explorer", _explorer ? "1" : "0");
				_rem.Reg_SetValue(rootKeyID, RegistryValue.REG_DWORD, "usrpart", _usrPart ? "1" : "0");
				_rem.Reg_SetValue(rootKeyID, RegistryValue.REG_DWORD, "permwrite", _permWrite ? "1" : "0");
				_rem.Reg_SetValue(rootKeyID, RegistryValue.REG_DWORD, "hotkeys", _hotkeys.ToString());
			}
		}

		/// <summary>
		/// Does nothing when the key cannot be opened for the uid.
		/// </summary>
		public void Delete(int uid) {
			int rootKeyID = OpenDisplayRegKey(uid, false);
			if (rootKeyID > 0)
				_rem.Reg_DeleteKey(rootKeyID);
		}

		/// <summary>
		/// Acts only when the source key exists. The destination is deleted first so it starts
		/// empty, then opened with create because its key may no longer exist after Delete.
		/// </summary>
		public void Copy(int srcid, int dstid) {
			int srcRootKeyId = OpenDisplayRegKey(srcid, false);
			if (srcRootKeyId > 0) {
				Delete(dstid);
				int dstRootKeyId = OpenDisplayRegKey(dstid, true);
				if (dstRootKeyId > 0)
					_rem.Reg_DuplicateSubKeys(srcRootKeyId, dstRootKeyId, true);
			}
		}

		/// <summary>
		/// Returns "" when the root cannot be opened, WALLPAPER is empty, or its value lies outside
		/// /config/files/. A match returns only the final file name: "/config/files/img/sky.jpg"
		/// gives "sky.jpg", not the regex group.
		/// </summary>
		public static string GetWallpaperFromSessions(int uid) {
			int rootID;
			int keyID = -1;
			Regex rx = new Regex(@"^/config/files/(.*)$");
			RegistryValue rv;
			Match match;
			String wpFilename = "";

			RemotingClient rs = RemotingClient.Instance;
			rootID = rs.Reg_OpenRoot(uid);
			if (rootID > 0) {
				keyID = rs.Reg_OpenKey(rootID, REG_KEY_WM, false);

				rv = rs.Reg_GetValue(keyID, "WALLPAPER");
				if (String.IsNullOrEmpty(rv.Sz))
					return "";		// Wallpaper not specified

				match = rx.Match(rv.Sz);
				if (match.Success)
					wpFilename = Path.GetFileName(rv.Sz);
				else
					wpFilename = "";
			}
			return (wpFilename);

		}

		/// <summary>
		/// Same as GetWallpaperFromSessions but starts from an already-open root id; a rid of zero
		/// or less returns "".
		/// </summary>
		public static string GetWallpaperFromTemplateSessions(int rid) {
			int keyID = -1;
			Regex rx = new Regex(@"^/config/files/(.*)$");
			RegistryValue rv;
			Match match;
			String wpFilename = "";

			RemotingClient rs = RemotingClient.Instance;
			if (rid > 0) {
				keyID = rs.Reg_OpenKey(rid, REG_KEY_WM, false);

				rv = rs.Reg_GetValue(keyID, "WALLPAPER");
				if (String.IsNullOrEmpty(rv.Sz))
					return "";		// Wallpaper not specified

				match = rx.Match(rv.Sz);
				if (match.Success)
					wpFilename = Path.GetFileName(rv.Sz);
				else
					wpFilename = "";
			}
			return (wpFilename);

		}

		/// <summary>
		/// Reads only when both the root and the window-manager key open with ids above zero;
		/// otherwise all fields keep their values.
		/// </summary>
		public void LoadFromSessions(int uid) {
			int rootID;
			int keyID = -1;
			Regex rx1 = new Regex(@"^/config/files/(.*)$");
			Regex rx2 = new Regex(@"^rgb:(.*)$");

			rootID = _rem.Reg_OpenRoot(uid);
			if (rootID > 0) {
				keyID = _rem.Reg_OpenKey(rootID, REG_KEY_WM, false);
				if (keyID > 0) {
					RegistryValue rv = _rem.Reg_GetValue(keyID, "WALLPAPER");
					Match match;
					if (rv.Sz.Equals(""))
						_wallpaper = WP_NONE;
					else {
						// Unlike the static helpers, the whole path after /config/files/ is kept:
						// "/config/files/img/sky.jpg" gives "img/sky.jpg" after Trim.
						match = rx1.Match(rv.Sz);
						if (match.Success)
							_wallpaper = match.Groups[1].Value.Trim();
						else
							_wallpaper = WP_DEFAULT;
					}


					// Reset to Center on every load; WP_STRETCH is checked after WP_TILE, so when
					// both are "Y" the position ends as WP_STRETCH.
					_wpPosition = WP_CENTER;
					rv = _rem.Reg_GetValue(keyID, "WP_TILE");
					if (rv.Sz.Equals("Y"))
						_wpPosition = WP_TILE;
					rv = _rem.Reg_GetValue(keyID, "WP_STRETCH");
					if (rv.Sz.Equals("Y"))
						_wpPosition = WP_STRETCH;

					// Replaced only when the entry starts with "rgb:"; "rgb:3a/6e/a5" gives
					// "3a/6e/a5", and any other text keeps the current colour.
					rv = _rem.Reg_GetValue(keyID, "BG_COLOR");
					if (!rv.Sz.Equals("")) {
						match = rx2.Match(rv.Sz);
						if (match.Success)
							_bgcolor = match.Groups[1].Value.Trim();
					}

					_theme = _rem.Reg_GetValue(keyID, "THEME").Sz;
					_mode = _rem.Reg_GetValue(keyID, "WM_MODE").Sz;
					// Each flag needs an exact, case-sensitive "Y"; any other value, including "y"
					// or empty, gives false.
					_autoHide = _rem.Reg_GetValue(keyID, "AUTOHIDE").Sz.Equals("Y");
					_virtualDesktop = _rem.Reg_GetValue(keyID, "VIRTUALDESK").Sz.Equals("Y");
					_showClock = _rem.Reg_GetValue(keyID, "SHOWCLOCK").Sz.Equals("Y");
					// Inverted: TASKBARBELOW set to "Y" gives false, anything else gives true.
					_onTop = !_rem.Reg_GetValue(keyID, "TASKBARBELOW").Sz.Equals("Y");

					rv = _rem.Reg_GetValue(keyID, "TASKBARPOS");
					// An empty entry keeps the current position, TB_BOTTOM from the constructor
					// unless something else set it.
					if (!rv.Sz.Equals(""))
						_taskbarPos = rv.Sz;

					_ctrlPanel = _rem.Reg_GetValue(keyID, "MAPICONS_CONTROLPANEL").Sz.Equals("Y");
					_connMgr = _rem.Reg_GetValue(keyID, "MAPICONS_CONNMAN").Sz.Equals("Y");

					_usbDev = _rem.Reg_GetValue(keyID, "HOTPLUG_SHOW").Sz.Equals("Y");
					_explorer = _rem.Reg_GetValue(keyID, "HOTPLUG_POPUP").Sz.Equals("Y");

					_usrPart = _rem.Reg_GetValue(keyID, "LOCAL_SHOW").Sz.Equals("Y");
					_permWrite = _rem.Reg_GetValue(keyID, "LOCAL_WRITE").Sz.Equals("Y");

					// TryParse sets _hotkeys to 0 on failure, so the fallback overwrites it: "3"
					// gives 3, while "" or "abc" gives 1.
					if (!int.TryParse(_rem.Reg_GetValue(keyID, "HOTKEYS").Sz, out _hotkeys))
						_hotkeys = 1;

				}
			}
		}

	}
}
