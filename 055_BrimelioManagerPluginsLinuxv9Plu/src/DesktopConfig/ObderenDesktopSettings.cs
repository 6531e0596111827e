/*
 * Holds one config group's desktop settings and maps them to string values under REG_KEY in that
 * group's remote registry, which is reached through RemotingClient with integer handles where a
 * positive value means success. Load starts from a fresh instance and overwrites fields from
 * stored values, but fields whose stored string is empty keep their defaults. Save writes
 * everything back as strings and creates the key when needed. Delete removes the names in
 * VALUE_NAMES, and Copy is Load from one uid followed by Save to another. Equality compares every
 * persisted setting but not the preview image.
 */
using System;
using System.Collections.Generic;
using Microsoft.Win32;
using System.Drawing;
using System.Text.RegularExpressions;
using Brimelio.Manager.Plugins.Linux_v9_Plugin.Properties;
using Brimelio.Manager.Common;
using Brimelio.Manager.Console;
using System.Windows.Forms;
using Brimelio.Manager.Toolkit;
using Brimelio.Manager.Client;
using Brimelio.Manager.Logging;
using System.IO;

namespace Brimelio.Manager.Plugins.Linux_v9_Plugin.DesktopConfig
{
    public class ObderenDesktopSettings : ICloneable, IEquatable<ObderenDesktopSettings>
    {
        /// <summary>
        /// The path is relative to a group's registry root. ObderenDesktopConfig.HasClient probes
        /// the same key.
        /// </summary>
        public const string REG_KEY = @"sessions.conf\HKEY_LOCAL_MACHINE\Software\CompuMaster\WM";
        public const string STOCK_WALLPAPER_DIRECTORY = "/usr/X11R6/wallpapers";
        public const string CUSTOM_WALLPAPER_DIRECTORY = "/config/files";

        public const string WALLPAPER_VALUE_NAME = "WALLPAPER";
        public const string WP_STRETCH_VALUE_NAME = "WP_STRETCH";
        public const string WP_TILE_VALUE_NAME = "WP_TILE";
        public const string BG_COLOR_VALUE_NAME = "BG_COLOR";
        public const string THEME_VALUE_NAME = "THEME";
        public const string WM_MODE_VALUE_NAME = "WM_MODE";
        public const string AUTOHIDE_VALUE_NAME = "AUTOHIDE";
        public const string VIRTUALDESK_VALUE_NAME = "VIRTUALDESK";
        public const string SHOWCLOCK_VALUE_NAME = "SHOWCLOCK";
        public const string TASKBARBELOW_VALUE_NAME = "TASKBARBELOW";
        public const string TASKBARPOS_VALUE_NAME = "TASKBARPOS";
        public const string MAPICONS_CONTROPANEL_VALUE_NAME = "MAPICONS_CONTROLPANEL";
        public const string MAPICONS_CONNMAN_VALUE_NAME = "MAPICONS_CONNMAN";
        public const string HOTPLUG_SHOW_VALUE_NAME = "HOTPLUG_SHOW";
        public const string HOTPLUG_POPUP_VALUE_NAME = "HOTPLUG_POPUP";
        public const string LOCAL_SHOW_VALUE_NAME = "LOCAL_SHOW";
        public const string LOCAL_WRITE_VALUE_NAME = "LOCAL_WRITE";
        public const string HOTKEYS_VALUE_NAME = "HOTKEYS";

        public const string WALLPAPER_DEFAULT = "Default";
        public const string WALLPAPER_NONE = "None";

        /// <summary>
        /// Matches stored paths under CUSTOM_WALLPAPER_DIRECTORY. The two GetWallpaperFrom methods
        /// use it to report only files from that directory.
        /// </summary>
        private static readonly Regex RxConfigFilesPath = new Regex("^/config/files/(.*)$");

        /// <summary>
        /// Delete removes exactly these names, so a new value written by Save must be added here or
        /// Delete will leave it behind.
        /// </summary>
        public static readonly List<String> VALUE_NAMES = new List<string>()
        {
            WALLPAPER_VALUE_NAME,
            WP_TILE_VALUE_NAME,
            WP_STRETCH_VALUE_NAME,
            BG_COLOR_VALUE_NAME,
            THEME_VALUE_NAME,
            WM_MODE_VALUE_NAME,
            AUTOHIDE_VALUE_NAME,
            VIRTUALDESK_VALUE_NAME,
            SHOWCLOCK_VALUE_NAME,
            TASKBARBELOW_VALUE_NAME,
            TASKBARPOS_VALUE_NAME,
            MAPICONS_CONTROPANEL_VALUE_NAME,
            MAPICONS_CONNMAN_VALUE_NAME,
            HOTPLUG_SHOW_VALUE_NAME,
            HOTPLUG_POPUP_VALUE_NAME,
            LOCAL_SHOW_VALUE_NAME,
            LOCAL_WRITE_VALUE_NAME,
            HOTKEYS_VALUE_NAME
        };

        public static List<string> HotKeysList = new List<string>
        {  
            "WBT Mode",
            "Alt-Tab list",
            "Alt-Tab",
            "Ctrl-Tab",
            "Shift-PageUp"
        };

        private string wallpaperPath = "";
        public string WallpaperPath
        {
            get { return wallpaperPath; }
            set { wallpaperPath = value; }
        }

        /// <summary>
        /// Only the file name part, for example "telvenia.jpg" from
        /// "/usr/X11R6/wallpapers/telvenia.jpg".
        /// </summary>
        public string WallpaperName
        {
            // For the path "None", GetFileName returns "None", which is what Save tests for.
            get { return Path.GetFileName(wallpaperPath); }
        }

        /// <summary>
        /// Not read by Load, not written by Save and not compared by Equals. Clone shares the same
        /// Image reference.
        /// </summary>
        public Image WallpaperPreview { get; set; }

        private WallpaperPosition wpPosition;
        public WallpaperPosition WallpaperPosition
        {
            get { return wpPosition; }
            set { wpPosition = value; }
        }

        /// <summary>
        /// Load keeps this default when BG_COLOR is empty.
        /// </summary>
        private Color bgColor = ColorHelper.DefaultColor;
        public Color BackgroundColor
        {
            get { return bgColor; }
            set { bgColor = value; }
        }

        private Theme theme;
        public Theme Theme
        {
            get { return theme; }
            set { theme = value; }
        }

        /// <summary>
        /// Load keeps Kiosk2 when WM_MODE is empty.
        /// </summary>
        private DesktopMode desktopMode = DesktopMode.Kiosk2;
        public DesktopMode DesktopMode
        {
            get { return desktopMode; }
            set { desktopMode = value; }
        }

        private bool autoHideTaskbar;
        public bool AutoHideTaskbar
        {
            get { return autoHideTaskbar; }
            set { autoHideTaskbar = value; }
        }

        private bool virtualDesktop;
        public bool VirtualDesktop
        {
            get { return virtualDesktop; }
            set { virtualDesktop = value; }
        }

        private bool showClock;
        public bool ShowClock
        {
            get { return showClock; }
            set { showClock = value; }
        }

        /// <summary>
        /// Stored inverted relative to the property. TaskbarAlwaysOnTop true means TASKBARBELOW
        /// false.
        /// </summary>
        private bool taskbarBelow;
        public bool TaskbarAlwaysOnTop
        {
            get { return !taskbarBelow; }
            set { taskbarBelow = !value; }
        }

        private TaskbarPosition taskbarPosition;
        public TaskbarPosition TaskbarPosition
        {
            get { return taskbarPosition; }
            set { taskbarPosition = value; }
        }

        private bool showCtrlPanelIcon;
        public bool ShowControlPanelIcon
        {
            get { return showCtrlPanelIcon; }
            set { showCtrlPanelIcon = value; }
        }

        private bool showConnMgrIcon;
        public bool ShowConnMgrIcon
        {
            get { return showConnMgrIcon; }
            set { showConnMgrIcon = value; }
        }

        private bool showUsbDevices;
        public bool ShowUsbDevices
        {
            get { return showUsbDevices; }
            set { showUsbDevices = value; }
        }

        private bool popupHotplugDevices;
        public bool PopupHotplugDevices
        {
            get { return popupHotplugDevices; }
            set { popupHotplugDevices = value; }
        }

        private bool showUserPartition;
        public bool ShowUserPartition
        {
            get { return showUserPartition; }
            set { showUserPartition = value; }
        }

        private bool allowLocalWrite;
        public bool AllowLocalWrite
        {
            get { return allowLocalWrite; }
            set { allowLocalWrite = value; }
        }

        /// <summary>
        /// Load reads this as a DWord, but Save writes it as a decimal string.
        /// </summary>
        private Int32 hotkeys;
        public Int32 HotKeys
        {
            get { return hotkeys; }
            set { hotkeys = value; }
        }

        public ObderenDesktopSettings()
        {
        }

        /// <summary>
        /// Passes create to both the root and the key call. Returns -1 when the root fails;
        /// otherwise it returns whatever Reg_OpenKey gave, which may be zero or negative.
        /// </summary>
        public static int OpenRegKey(int uid, bool create = false)
        {
            int regroot = -1;
            RemotingClient rem = RemotingClient.Instance;

            if (0 < (regroot = rem.Reg_OpenRoot(uid, create)))
            {
                return rem.Reg_OpenKey(regroot, REG_KEY, create);
            }
            return -1;
        }

        /// <summary>
        /// A group counts as having desktop settings only when the WM_MODE value is present.
        /// Exceptions from the remote calls are logged and reported as false.
        /// </summary>
        public static Boolean Exists(Int32 uid)
        {
            Int32 regroot = -1;
            RemotingClient rem = RemotingClient.Instance;

            try
            {
                if (0 < (regroot = OpenRegKey(uid)))
                    if (rem.Reg_EnumerateValues(regroot).Contains(ObderenDesktopSettings.WM_MODE_VALUE_NAME))
                        return true;
            }
            catch (Exception e)
            {
                ConsoleLog.LogException(e, true);
            }
            return false;
        }

        /// <summary>
        /// Never returns null. If the key cannot be opened, the caller gets an instance holding
        /// only the field defaults.
        /// </summary>
        public static ObderenDesktopSettings Load(int uid)
        {
            int regroot = -1;
            RemotingClient rem = RemotingClient.Instance;
            RegistryValue regvalue = null;
            ObderenDesktopSettings settings = new ObderenDesktopSettings();

            if (0 < (regroot = OpenRegKey(uid)))
            {
                rem.ConfigGroup_Get(uid);

                settings.WallpaperPath = rem.Reg_GetValue(regroot, ObderenDesktopSettings.WALLPAPER_VALUE_NAME).String;
                // STRETCH is checked before TILE, so if both are stored true the position is
                // Stretch. If neither is true it is Center.
                if (rem.Reg_GetValue(regroot, ObderenDesktopSettings.WP_STRETCH_VALUE_NAME).Boolean)
                    settings.wpPosition = WallpaperPosition.Stretch;
                else if (rem.Reg_GetValue(regroot, ObderenDesktopSettings.WP_TILE_VALUE_NAME).Boolean)
                    settings.wpPosition = WallpaperPosition.Tile;
                else
                    settings.WallpaperPosition = WallpaperPosition.Center;
                regvalue = rem.Reg_GetValue(regroot, ObderenDesktopSettings.BG_COLOR_VALUE_NAME);
                // An empty string keeps the default color. A non-empty string in no recognised
                // form also ends up as DefaultColor through Parse.
                if (!regvalue.String.IsEmpty())
                    settings.BackgroundColor = ColorHelper.Parse(regvalue.String);

                regvalue = rem.Reg_GetValue(regroot, ObderenDesktopSettings.THEME_VALUE_NAME);
                // Save writes THEME with EnumHelper.GetDescription, so this parse and that write
                // must be changed together.
                if (!regvalue.String.IsEmpty())
                    settings.Theme = EnumHelper.Parse<Theme>(regvalue.String);

                regvalue = rem.Reg_GetValue(regroot, ObderenDesktopSettings.WM_MODE_VALUE_NAME);
                if (!regvalue.String.IsEmpty())
                    settings.DesktopMode = EnumHelper.Parse<DesktopMode>(regvalue.String);

                settings.AutoHideTaskbar = rem.Reg_GetValue(regroot, ObderenDesktopSettings.AUTOHIDE_VALUE_NAME).Boolean;

                settings.VirtualDesktop = rem.Reg_GetValue(regroot, ObderenDesktopSettings.VIRTUALDESK_VALUE_NAME).Boolean;

                settings.ShowClock = rem.Reg_GetValue(regroot, ObderenDesktopSettings.SHOWCLOCK_VALUE_NAME).Boolean;

                // Double inversion: a stored TASKBARBELOW of true gives TaskbarAlwaysOnTop false,
                // which sets taskbarBelow back to true.
                settings.TaskbarAlwaysOnTop = !rem.Reg_GetValue(regroot, ObderenDesktopSettings.TASKBARBELOW_VALUE_NAME).Boolean;

                // Save writes TASKBARPOS with EnumHelper.GetDescription, so the two sides must
                // stay in step.
                regvalue = rem.Reg_GetValue(regroot, ObderenDesktopSettings.TASKBARPOS_VALUE_NAME);
                if (!regvalue.String.IsEmpty())
                    settings.TaskbarPosition = EnumHelper.Parse<TaskbarPosition>(regvalue.String);

                settings.ShowControlPanelIcon = rem.Reg_GetValue(regroot, ObderenDesktopSettings.MAPICONS_CONTROPANEL_VALUE_NAME).Boolean;

                settings.ShowConnMgrIcon = rem.Reg_GetValue(regroot, ObderenDesktopSettings.MAPICONS_CONNMAN_VALUE_NAME).Boolean;

                settings.ShowUsbDevices = rem.Reg_GetValue(regroot, ObderenDesktopSettings.HOTPLUG_SHOW_VALUE_NAME).Boolean;

                settings.PopupHotplugDevices = rem.Reg_GetValue(regroot, ObderenDesktopSettings.HOTPLUG_POPUP_VALUE_NAME).Boolean;

                settings.ShowUserPartition = rem.Reg_GetValue(regroot, ObderenDesktopSettings.LOCAL_SHOW_VALUE_NAME).Boolean;

                settings.AllowLocalWrite = rem.Reg_GetValue(regroot, ObderenDesktopSettings.LOCAL_WRITE_VALUE_NAME).Boolean;

                settings.HotKeys = rem.Reg_GetValue(regroot, ObderenDesktopSettings.HOTKEYS_VALUE_NAME).DWord;
            }
            return settings;
        }

        /// <summary>
        /// Returns false and writes nothing when the key can neither be opened nor created. It
        /// returns true after issuing all writes, without checking their results.
        /// </summary>
        public bool Save(int uid)
        {
            RemotingClient rem = RemotingClient.Instance;
            int regroot = -1;

            if (0 < (regroot = OpenRegKey(uid, true)))
            {
                // A file name of "None" (any case, any directory) stores an empty string. A path
                // of exactly "Default" skips the write and keeps the stored value. Any other path
                // is stored with DirectorySeparatorChar turned into '/', so on Windows
                // "\config\files\a.jpg" becomes "/config/files/a.jpg".
                if (WallpaperName.EqualsIgnoreCase(WALLPAPER_NONE))
                    rem.Reg_SetValue(regroot, RegistryValueKind.String, ObderenDesktopSettings.WALLPAPER_VALUE_NAME, "");
                else if (!WallpaperPath.EqualsIgnoreCase(WALLPAPER_DEFAULT))
                    rem.Reg_SetValue(regroot, RegistryValueKind.String, ObderenDesktopSettings.WALLPAPER_VALUE_NAME, WallpaperPath.Replace(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar));

                // Both flags are written on every save, so a flag from an earlier position cannot
                // linger and win Load's Stretch-first check.
                if (WallpaperPosition == WallpaperPosition.Stretch)
                {
                    rem.Reg_SetValue(regroot, RegistryValueKind.String, ObderenDesktopSettings.WP_STRETCH_VALUE_NAME, ConfigBool.ToNxcString(true));
                    rem.Reg_SetValue(regroot, RegistryValueKind.String, ObderenDesktopSettings.WP_TILE_VALUE_NAME, ConfigBool.ToNxcString(false));
                }
                else if (WallpaperPosition == WallpaperPosition.Tile)
                {
                    rem.Reg_SetValue(regroot, RegistryValueKind.String, ObderenDesktopSettings.WP_STRETCH_VALUE_NAME, ConfigBool.ToNxcString(false));
                    rem.Reg_SetValue(regroot, RegistryValueKind.String, ObderenDesktopSettings.WP_TILE_VALUE_NAME, ConfigBool.ToNxcString(true));
                }
                else
                {
                    rem.Reg_SetValue(regroot, RegistryValueKind.String, ObderenDesktopSettings.WP_STRETCH_VALUE_NAME, ConfigBool.ToNxcString(false));
                    rem.Reg_SetValue(regroot, RegistryValueKind.String, ObderenDesktopSettings.WP_TILE_VALUE_NAME, ConfigBool.ToNxcString(false));
                }

                // With the default color this writes "rgb:3a/6e/a5", which Parse reads back
                // through its prefixed pattern.
                rem.Reg_SetValue(regroot, RegistryValueKind.String, ObderenDesktopSettings.BG_COLOR_VALUE_NAME, ColorHelper.ToNxcRgbString(BackgroundColor));

                rem.Reg_SetValue(regroot, RegistryValueKind.String, ObderenDesktopSettings.THEME_VALUE_NAME, EnumHelper.GetDescription<Theme>(Theme));

                // Written as the enum member name, unlike THEME and TASKBARPOS.
                rem.Reg_SetValue(regroot, RegistryValueKind.String, ObderenDesktopSettings.WM_MODE_VALUE_NAME, DesktopMode.ToString());

                rem.Reg_SetValue(regroot, RegistryValueKind.String, ObderenDesktopSettings.AUTOHIDE_VALUE_NAME, ConfigBool.ToNxcString(AutoHideTaskbar));

                rem.Reg_SetValue(regroot, RegistryValueKind.String, ObderenDesktopSettings.VIRTUALDESK_VALUE_NAME, ConfigBool.ToNxcString(VirtualDesktop));

                rem.Reg_SetValue(regroot, RegistryValueKind.String, ObderenDesktopSettings.SHOWCLOCK_VALUE_NAME, ConfigBool.ToNxcString(ShowClock));

                // Stores the inverse, matching the double negation in Load.
                rem.Reg_SetValue(regroot, RegistryValueKind.String, ObderenDesktopSettings.TASKBARBELOW_VALUE_NAME, ConfigBool.ToNxcString(!TaskbarAlwaysOnTop));

                rem.Reg_SetValue(regroot, RegistryValueKind.String, ObderenDesktopSettings.TASKBARPOS_VALUE_NAME, EnumHelper.GetDescription<TaskbarPosition>(TaskbarPosition));

                rem.Reg_SetValue(regroot, RegistryValueKind.String, ObderenDesktopSettings.MAPICONS_CONTROPANEL_VALUE_NAME, ConfigBool.ToNxcString(ShowControlPanelIcon));

                rem.Reg_SetValue(regroot, RegistryValueKind.String, ObderenDesktopSettings.MAPICONS_CONNMAN_VALUE_NAME, ConfigBool.ToNxcString(ShowConnMgrIcon));

                rem.Reg_SetValue(regroot, RegistryValueKind.String, ObderenDesktopSettings.HOTPLUG_SHOW_VALUE_NAME, ConfigBool.ToNxcString(ShowUsbDevices));

                rem.Reg_SetValue(regroot, RegistryValueKind.String, ObderenDesktopSettings.HOTPLUG_POPUP_VALUE_NAME, ConfigBool.ToNxcString(PopupHotplugDevices));

                rem.Reg_SetValue(regroot, RegistryValueKind.String, ObderenDesktopSettings.LOCAL_SHOW_VALUE_NAME, ConfigBool.ToNxcString(ShowUserPartition));

                rem.Reg_SetValue(regroot, RegistryValueKind.String, ObderenDesktopSettings.LOCAL_WRITE_VALUE_NAME, ConfigBool.ToNxcString(AllowLocalWrite));

                // Decimal text is written here, while Load reads the value through DWord.
                rem.Reg_SetValue(regroot, RegistryValueKind.String, ObderenDesktopSettings.HOTKEYS_VALUE_NAME, HotKeys.ToString());

                return true;
            }
            return false;
        }

        /// <summary>
        /// Only the listed values are removed; the key itself stays. If the key cannot be opened,
        /// nothing happens.
        /// </summary>
        public static void Delete(int uid)
        {
            int regroot = -1;

            if (0 < (regroot = OpenRegKey(uid)))
            {
                foreach (String name in VALUE_NAMES)
                    RemotingClient.Instance.Reg_DeleteValue(regroot, name);
            }
        }

        /// <summary>
        /// When the source has no key, defaults are written to the destination. The empty
        /// WallpaperPath is neither "None" nor "Default", so WALLPAPER is written as "". The result
        /// of Save is ignored.
        /// </summary>
        public static void Copy(int srcid, int dstid)
        {
            ObderenDesktopSettings src = Load(srcid);
            src.Save(dstid);
        }

        /// <summary>
        /// Shallow copy: the fields are strings, enums, bools, ints and a Color struct, except
        /// WallpaperPreview, whose Image stays shared with the original.
        /// </summary>
        public object Clone()
        {
            return (ObderenDesktopSettings)this.MemberwiseClone();
        }

        public override bool Equals(object obj)
        {
            //Check for null and compare run-time types.
            if (obj == null) return false;
            // as yields null for any other type, so such objects compare unequal.
            ObderenDesktopSettings s = obj as ObderenDesktopSettings;
            if ((Object)s == null) return false;
            return Equals(s);
        }

        /// <summary>
        /// other == null goes through operator ==, which uses ReferenceEquals first, so this does
        /// not recurse. WallpaperPath is compared ignoring case.
        /// </summary>
        public bool Equals(ObderenDesktopSettings other)
        {
            //Check for null.
            if (other == null) return false;
            if (DesktopMode == other.DesktopMode &&
                    WallpaperPath.EqualsIgnoreCase(other.WallpaperPath) &&
                    WallpaperPosition == other.WallpaperPosition &&
                    BackgroundColor == other.BackgroundColor &&
                    Theme == other.Theme &&
                    AutoHideTaskbar == other.AutoHideTaskbar &&
                    VirtualDesktop == other.VirtualDesktop &&
                    ShowClock == other.ShowClock &&
                    TaskbarAlwaysOnTop == other.TaskbarAlwaysOnTop &&
                    TaskbarPosition == other.TaskbarPosition &&
                    ShowControlPanelIcon == other.ShowControlPanelIcon &&
                    ShowConnMgrIcon == other.ShowConnMgrIcon &&
                    ShowUsbDevices == other.ShowUsbDevices &&
                    PopupHotplugDevices == other.PopupHotplugDevices &&
                    ShowUserPartition == other.ShowUserPartition &&
                    AllowLocalWrite == other.AllowLocalWrite &&
                    HotKeys == other.HotKeys)
                return true;
            return false;
        }

        /// <summary>
        /// The object casts keep the null checks from calling this operator again.
        /// </summary>
        public static bool operator ==(ObderenDesktopSettings a, ObderenDesktopSettings b)
        {
            // If both are null, or both are same instance, return true.
            if (System.Object.ReferenceEquals(a, b))
            {
                return true;
            }

            // If one is null, but not both, return false.
            if (((object)a == null) || ((object)b == null))
            {
                return false;
            }

            // Return true if the fields match:
            return a.Equals(b);
        }

        public static bool operator !=(ObderenDesktopSettings a, ObderenDesktopSettings b)
        {
            return !(a == b);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>
        /// Opens the root and key without creating them. Returns the file name only for a path
        /// under /config/files: "/config/files/logo.png" gives "logo.png", while a stock path such
        /// as "/usr/X11R6/wallpapers/rbt.jpg" gives "".
        /// </summary>
        public static String /* filename */ GetWallpaperFromSessions(int uid)
        {
            Int32 regroot = -1, regname = -1;
            RemotingClient rem = RemotingClient.Instance;

            if (0 < (regroot = rem.Reg_OpenRoot(uid)))
                if (0 < (regname = rem.Reg_OpenKey(regroot, REG_KEY)))
                {
                    String path = rem.Reg_GetValue(regname, ObderenDesktopSettings.WALLPAPER_VALUE_NAME).String;
                    if (!String.IsNullOrEmpty(path) && RxConfigFilesPath.IsMatch(path))
                        return Path.GetFileName(path);
                }
            return "";
        }

        /// <summary>
        /// rid is an already opened root handle, not a uid, and must be positive. Otherwise this
        /// behaves like GetWallpaperFromSessions.
        /// </summary>
        public static string /* filename */ GetWallpaperFromTemplateSessions(int rid)
        {
            int regName = -1;
            RemotingClient rem = RemotingClient.Instance;

            if (0 < rid)
                if (0 < (regName = rem.Reg_OpenKey(rid, REG_KEY)))
                {
                    string path = rem.Reg_GetValue(regName, ObderenDesktopSettings.WALLPAPER_VALUE_NAME).String;
                    if (!String.IsNullOrEmpty(path) && RxConfigFilesPath.IsMatch(path))
                        return Path.GetFileName(path);
                }
            return "";
        }
    }
}
