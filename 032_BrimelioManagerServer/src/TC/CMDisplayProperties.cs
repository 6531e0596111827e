/*
 * Builds the window-manager registry section for one group. The constructor sets defaults, and
 * Load then replaces them with values from the 'display' entry of the group's 'properties' map.
 * GetReg takes the raw values stored under a key and overlays the display settings on them when
 * Load found a display entry. It then writes the result as one '[key]' block of name=value lines.
 * 'Default' and 'None' are treated as built-in wallpaper choices with no file behind them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

using Brimelio.Manager.Common;
using Brimelio.Manager.Server;
using Brimelio.Manager.Server.Data;
using Brimelio.Manager.Server.ClientConfig;

namespace Brimelio.Manager.Server.TC {
  public class CMDisplayProperties {
    /// <summary>
    /// Header line written at the top of the block that GetReg returns.
    /// </summary>
    public const string REG_KEY_WM = "HKEY_LOCAL_MACHINE\\Software\\Prinotec\\WM";

    /// <summary>
    /// Set only when Load finds a 'display' entry. Without one, GetReg passes the stored values
    /// through unchanged.
    /// </summary>
    private bool _hasConfiguration;

    private string _wallpaper;
    private string _wpPosition;
    private string _bgcolor;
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
    /// Kept as the stored DWORD number and written out as its decimal text.
    /// </summary>
    private int _hotkeys;

    /// <summary>
    /// The defaults cover groups with no display entry. Load runs last so that stored values
    /// replace them.
    /// </summary>
    public CMDisplayProperties(int uid) {
      _hasConfiguration = false;

      _wallpaper = "Default";
      _wpPosition = "Center";
      _bgcolor = "3a/6e/a5";
      _theme = "LookXP-BOS";
      _mode = "Full";

      _autoHide = false;
      _virtualDesktop = false;
      _showClock = false;
      _onTop = false;
      _taskbarPos = "Bottom";

      _ctrlPanel = false;
      _connMgr = false;
      _usbDev = false;
      _explorer = false;

      _usrPart = false;
      _permWrite = false;

      this._hotkeys = 0;

      Load(uid);
    }

    public string WallPaper {
      get { return this._wallpaper; }
      set { this._wallpaper = value; }
    }

    /// <summary>
    /// True only when the wallpaper names a file rather than 'Default' or 'None'.
    /// </summary>
    public bool ShouldUpload() {
      if (_wallpaper.Equals("Default")) return false;
      if (_wallpaper.Equals("None")) return false;

      return true;
    }

    /// <summary>
    /// 'None' and 'Default' map to an empty path. A file name such as 'sky.jpg' becomes
    /// '/config/files/sky.jpg'.
    /// </summary>
    private string GetRealWallpaperPath() {
      if (_wallpaper.Equals("None")) return "";
      if (_wallpaper.Equals("Default")) return "";

      return "/config/files/" + _wallpaper;
    }

    /// <summary>
    /// If the map holds more than one 'display' entry, the last one enumerated wins. Each DWORD
    /// flag becomes true for any value above zero.
    /// </summary>
    private void Load(int uid) {
      Dictionary<int, string> map = MgrClientCfg.GetGroupRegMap(uid, "properties");

      foreach (KeyValuePair<int, string> pair in map) {
        if (pair.Value.Equals("display")) {
          this._wallpaper = DAORegValues.GetValue(pair.Key, "wallpaper").Sz;
          this._wpPosition = DAORegValues.GetValue(pair.Key, "wppos").Sz;
          this._bgcolor = DAORegValues.GetValue(pair.Key, "bgcolor").Sz;
          this._theme = DAORegValues.GetValue(pair.Key, "theme").Sz;
          this._mode = DAORegValues.GetValue(pair.Key, "mode").Sz;
          
          this._autoHide = DAORegValues.GetValue(pair.Key, "autohide").DWord > 0 ? true : false;
          this._virtualDesktop = DAORegValues.GetValue(pair.Key, "virtualdesk").DWord > 0 ? true : false;
          this._showClock = DAORegValues.GetValue(pair.Key, "showclock").DWord > 0 ? true : false;
          this._onTop = DAORegValues.GetValue(pair.Key, "ontop").DWord > 0 ? true : false;
          this._taskbarPos = DAORegValues.GetValue(pair.Key, "tbpos").Sz;

          this._ctrlPanel = DAORegValues.GetValue(pair.Key, "ctrlpanel").DWord > 0 ? true : false;
          this._connMgr = DAORegValues.GetValue(pair.Key, "connmgr").DWord > 0 ? true : false;
          this._usbDev = DAORegValues.GetValue(pair.Key, "usbdev").DWord > 0 ? true : false;
          this._explorer = DAORegValues.GetValue(pair.Key, "explorer").DWord > 0 ? true : false;

          this._usrPart = DAORegValues.GetValue(pair.Key, "usrpart").DWord > 0 ? true : false;
          this._permWrite = DAORegValues.GetValue(pair.Key, "permwrite").DWord > 0 ? true : false;

          this._hotkeys = DAORegValues.GetValue(pair.Key, "hotkeys").DWord;

          _hasConfiguration = true;
        }
      }
    }

    /// <summary>
    /// Prefixes the value with REG_SZ's string form, matching the type-then-value text GetReg
    /// builds for raw values. It overwrites any raw value of the same name.
    /// </summary>
    private void SetSzValue(Dictionary<string, string> map, string name, string value) {
      if (map.ContainsKey(name)) {
        map[name] = RegistryValue.REG_SZ.ToString() + value;
      } else {
        map.Add(name, RegistryValue.REG_SZ.ToString() + value);
      }
    }

    /// <summary>
    /// Raw values are read first, and the overlay then replaces entries with the same name. Lines
    /// come out in Dictionary enumeration order, not sorted.
    /// </summary>
    public string GetReg(int keyid) {
      int i;
      string vname = "";
      RegistryValue rval = null;
      StringBuilder buffer = new StringBuilder();

      Dictionary<string, string> map = new Dictionary<string, string>();
      List<string> vlist = DAORegValues.EnumerateValues(keyid);
      
      for (i = 0; i < vlist.Count; i++) {
        vname = (string)vlist[i];
        rval = DAORegValues.GetValue(keyid, vname);
        // Add throws if EnumerateValues returns the same name twice.
        map.Add(vname, rval.Type + rval.Value);
      }

      if (_hasConfiguration) {
        // 'Default' keeps any stored WALLPAPER, while 'None' overwrites it with an empty path.
        if (!_wallpaper.Equals("Default")) {
          SetSzValue(map, "WALLPAPER", GetRealWallpaperPath());
        }
        // Only 'Tile' and 'Strech' set a flag. Any other position, such as 'Center', writes N to
        // both.
        SetSzValue(map, "WP_TILE", _wpPosition.Equals("Tile") ? "Y" : "N");
        SetSzValue(map, "WP_STRETCH", _wpPosition.Equals("Strech") ? "Y" : "N");
        SetSzValue(map, "BG_COLOR", "rgb:" + _bgcolor);
        SetSzValue(map, "THEME", _theme);
        SetSzValue(map, "WM_MODE", _mode);

        SetSzValue(map, "AUTOHIDE", _autoHide ? "Y" : "N");
        SetSzValue(map, "VIRTUALDESK", _virtualDesktop ? "Y" : "N");
        SetSzValue(map, "SHOWCLOCK", _showClock ? "Y" : "N");
        // The flag is inverted: with ontop set, TASKBARBELOW is written as N.
        SetSzValue(map, "TASKBARBELOW", _onTop ? "N" : "Y");
        SetSzValue(map, "TASKBARPOS", _taskbarPos);

        SetSzValue(map, "MAPICONS_CONTROLPANEL", _ctrlPanel ? "Y" : "N");
        SetSzValue(map, "MAPICONS_CONNMAN", _connMgr ? "Y" : "N");
        SetSzValue(map, "HOTPLUG_SHOW", _usbDev ? "Y" : "N");
        SetSzValue(map, "HOTPLUG_POPUP", _explorer ? "Y" : "N");
        SetSzValue(map, "LOCAL_SHOW", _usrPart ? "Y" : "N");
        SetSzValue(map, "LOCAL_WRITE", _permWrite ? "Y" : "N");

        SetSzValue(map, "HOTKEYS", this._hotkeys.ToString());
      }

      // Lines end in CRLF and a blank line closes the block, so blocks from several sources can be
      // joined.
      buffer.Append("[" + REG_KEY_WM + "]\r\n");
      foreach (KeyValuePair<string, string> pair in map) {
        buffer.Append(pair.Key + "=" + pair.Value + "\r\n");
      }

      buffer.Append("\r\n");

      return buffer.ToString();
    }
  }
}
