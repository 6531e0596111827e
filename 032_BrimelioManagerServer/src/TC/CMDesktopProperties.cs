/*
 * Reads one user's desktop and display settings from the database registry and renders them as a
 * text block of registry entries for the window manager key. The constructor runs Load, which
 * finds the user's "properties" key named "display" and, if it has a positive id, overwrites every
 * field and sets HasConfiguration. GetRegExport starts from the values already stored under the
 * given key, each written as its numeric type followed by its value text. Only when
 * HasConfiguration is set does it replace entries with the loaded settings, each prefixed "1",
 * before writing name=value lines under a section header.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Brimelio.Manager.Common;
using Brimelio.Manager.Server.ClientConfig;
using Brimelio.Manager.Server.DBRegistry;

namespace Brimelio.Manager.Server.TC
{
	public class CMDesktopProperties
	{
		public bool HasConfiguration { get; private set; }

		public string WallPaper {
			get {
				return _wallpaper;
			}
			set {
				_wallpaper = value;
			}
		}

		public const string REG_KEY_WM = @"HKEY_LOCAL_MACHINE\Software\CompuMaster\WM";
		public const string DEFAULT_WP_PATH = @"/config/files/";

		/// <summary>
		/// Defaults stay in effect only when no display key is found, because Load overwrites every
		/// field once one exists.
		/// </summary>
		private string _wallpaper = "Default",
			_wpPosition = "Center",
			_bgcolor = "3a/6e/a5",
			_theme = "LookXP-BOS",
			_mode = "Full",
			_taskbarPos = "Bottom";
		private bool _autoHide,
			_virtualDesktop,
			_showClock,
			_onTop,
			_ctrlPanel,
			_connMgr,
			_usbDev,
			_explorer,
			_usrPart,
			_permWrite;
		private int _hotkeys;

		public CMDesktopProperties(int uid)
		{
			Load(uid);
		}

		/// <summary>
		/// The check is case-sensitive: only the exact names "Default" and "None" mean there is no
		/// wallpaper file to send.
		/// </summary>
		public bool ShouldUpload()
		{
			if (_wallpaper.Equals("Default"))
				return false;
			if (_wallpaper.Equals("None"))
				return false;

			return true;
		}

		/// <summary>
		/// For example "beach.jpg" gives "/config/files/beach.jpg", while "None" and "Default" give
		/// an empty string.
		/// </summary>
		private string GetRealWallpaperPath()
		{
			if (_wallpaper.Equals("None"))
				return string.Empty;
			if (_wallpaper.Equals("Default"))
				return string.Empty;

			return DEFAULT_WP_PATH + _wallpaper;
		}

		private void Load(int uid)
		{
			Dictionary<int, string> dKeys = MgrClientCfg.GetGroupRegMap(uid, "properties");
			if ((dKeys.Count > 0) && dKeys.ContainsValue("display")) {
				// The ContainsValue check above ensures a match exists, so the default key 0 is
				// not returned here; with several "display" keys, the first in dictionary order is
				// used.
				int dispKeyId = dKeys.FirstOrDefault(kvp => kvp.Value.Equals("display")).Key;

				if (dispKeyId > 0) {
					_wallpaper = MgrRegistry.GetValue(dispKeyId, "wallpaper").String;
					_wpPosition = MgrRegistry.GetValue(dispKeyId, "wppos").String;
					_bgcolor = MgrRegistry.GetValue(dispKeyId, "bgcolor").String;
					_theme = MgrRegistry.GetValue(dispKeyId, "theme").String;
					_mode = MgrRegistry.GetValue(dispKeyId, "mode").String;
					_autoHide = MgrRegistry.GetValue(dispKeyId, "autohide").Boolean;
					_virtualDesktop = MgrRegistry.GetValue(dispKeyId, "virtualdesk").Boolean;
					_showClock = MgrRegistry.GetValue(dispKeyId, "showclock").Boolean;
					_onTop = MgrRegistry.GetValue(dispKeyId, "ontop").Boolean;
					_taskbarPos = MgrRegistry.GetValue(dispKeyId, "tbpos").String;
					_ctrlPanel = MgrRegistry.GetValue(dispKeyId, "ctrlpanel").Boolean;
					_connMgr = MgrRegistry.GetValue(dispKeyId, "connmgr").Boolean;
					_usbDev = MgrRegistry.GetValue(dispKeyId, "usbdev").Boolean;
					_explorer = MgrRegistry.GetValue(dispKeyId, "explorer").Boolean;
					_usrPart = MgrRegistry.GetValue(dispKeyId, "usrpart").Boolean;
					_permWrite = MgrRegistry.GetValue(dispKeyId, "permwrite").Boolean;
					_hotkeys = MgrRegistry.GetValue(dispKeyId, "hotkeys").DWord;

					HasConfiguration = true;
				}
			}
		}

		public string GetRegExport(int keyid)
		{
			RegistryValue value = null;
			StringBuilder sb = new StringBuilder();
			Dictionary<string, string> values = new Dictionary<string, string>();

			// Seeding from the stored values keeps every entry not overridden below in the output,
			// in the form type number plus raw value.
			foreach (string name in MgrRegistry.EnumerateValues(keyid)) {
				value = MgrRegistry.GetValue(keyid, name);
				values.Add(name, ((int)value.Type).ToString() + value.Value);
			}

			if (HasConfiguration) {
				// "Default" leaves any stored WALLPAPER entry as it is, while "None" writes just
				// "1" with an empty path.
				if (!_wallpaper.Equals("Default")) {
					values["WALLPAPER"] = 1 + GetRealWallpaperPath();
				}

				// The single position string becomes two flags, so "Center" or any other value
				// sets both WP_TILE and WP_STRETCH false.
				values["WP_TILE"] = 1 + ConfigBool.ToNxcString(_wpPosition.Equals("Tile"));
				values["WP_STRETCH"] = 1 + ConfigBool.ToNxcString(_wpPosition.Equals("Stretch"));
				values["BG_COLOR"] = 1 + "rgb:" + _bgcolor;
				values["THEME"] = 1 + _theme;
				values["WM_MODE"] = 1 + _mode;
				values["AUTOHIDE"] = 1 + ConfigBool.ToNxcString(_autoHide);
				values["VIRTUALDESK"] = 1 + ConfigBool.ToNxcString(_virtualDesktop);
				values["SHOWCLOCK"] = 1 + ConfigBool.ToNxcString(_showClock);
				// The stored flag is inverted: ontop true exports TASKBARBELOW false.
				values["TASKBARBELOW"] = 1 + ConfigBool.ToNxcString(!_onTop);
				values["TASKBARPOS"] = 1 + _taskbarPos;
				values["MAPICONS_CONTROLPANEL"] = 1 + ConfigBool.ToNxcString(_ctrlPanel);
				values["MAPICONS_CONNMAN"] = 1 + ConfigBool.ToNxcString(_connMgr);
				values["HOTPLUG_SHOW"] = 1 + ConfigBool.ToNxcString(_usbDev);
				values["HOTPLUG_POPUP"] = 1 + ConfigBool.ToNxcString(_explorer);
				values["LOCAL_SHOW"] = 1 + ConfigBool.ToNxcString(_usrPart);
				values["LOCAL_WRITE"] = 1 + ConfigBool.ToNxcString(_permWrite);
				values["HOTKEYS"] = 1 + _hotkeys.ToString();
			}

			// The header is written as a literal with the same path as REG_KEY_WM; each entry ends
			// in CRLF and a blank line closes the section.
			sb.Append("[HKEY_LOCAL_MACHINE\\Software\\CompuMaster\\WM]\r\n");
			foreach (KeyValuePair<string, string> kvp in values) {
				sb.AppendFormat("{0}={1}\r\n", kvp.Key, kvp.Value);
			}
			sb.Append("\r\n");

			return sb.ToString();
		}
	}
}
