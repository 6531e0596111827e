/*
 * Describes the desktop, wallpaper, screen saver, taskbar and icon settings under the "System"
 * category, with one descriptor field per stored value. Stored names are upper case with
 * underscores, and several differ from their field identifiers. Only the screen saver timeout has
 * a Type and only the screen saver password sets encryption; every other entry, on/off settings
 * included, leaves Type at the descriptor default.
 */
using System;
using static XMLRegKeyWrapper.CustomAttribList;

namespace XMLRegKeyWrapper
{
    [XMLConfigAttr("desktop", "Desktop")]
    public class XMLValues_Desktop
    {
        public XMLCategoryAttribute CategoryType = new XMLCategoryAttribute("System");
        public XMLValueAttribute Theme = new XMLValueAttribute { Name = "THEME", Description = "Current desktop theme" };
        public XMLValueAttribute Wallpaper = new XMLValueAttribute { Name = "WALLPAPER", Description = "Desktop wallpaper path on the system" };
        /// <summary>
        /// The three wallpaper layout entries are stored as WP_TILE, WP_STRETCH and WP_CENTER;
        /// match these strings, not the field identifiers, when looking up a setting.
        /// </summary>
        public XMLValueAttribute WallpaperTitle = new XMLValueAttribute { Name = "WP_TILE", Description = "Wallpaper title" };
        public XMLValueAttribute WallpaperStretch = new XMLValueAttribute { Name = "WP_STRETCH", Description = "Wallpaper strech position configuration" };
        public XMLValueAttribute WallpaperCenter = new XMLValueAttribute { Name = "WP_CENTER", Description = "Wallpaper title" };
        public XMLValueAttribute BackgroundColor = new XMLValueAttribute { Name = "BG_COLOR", Description = "The user selected background solid color" };
        public XMLValueAttribute ScreenSaverType = new XMLValueAttribute { Name = "SS_TYPE", Description = "Screen saver type to use" };
        public XMLValueAttribute ScreenSaverTimeout = new XMLValueAttribute { Name = "SS_TIMEOUT", Description = "Screen saver timeout value", Type = "int" };
        /// <summary>
        /// IsEncoded is set here, the same flag the agent and remote session groups use for their
        /// passwords.
        /// </summary>
        public XMLValueAttribute ScreenSaverPassword = new XMLValueAttribute { Name = "SS_PASSWORD", Description = "Password for the screen saver", EncryptionType = new XMLEncryptionType { IsEncoded = true } };
        public XMLValueAttribute SreenSaverText = new XMLValueAttribute { Name = "SS_TEXT", Description = "Specified text for the text based screen saver (gltext)" };
        /// <summary>
        /// WM_MODE and HOTKEYS share the same description text, so the Description string alone
        /// does not tell them apart.
        /// </summary>
        public XMLValueAttribute TerminalModality = new XMLValueAttribute { Name = "WM_MODE", Description = "The type of desktop to display: Full, WBT Mode or Kiosk" };
        public XMLValueAttribute HotkeyMode = new XMLValueAttribute { Name = "HOTKEYS", Description = "The type of desktop to display: Full, WBT Mode or Kiosk" };
        /// <summary>
        /// AUTOHIDE, VIRTUALDESK and SHOWCLOCK read as on/off settings yet set no Type.
        /// </summary>
        public XMLValueAttribute TaskbarAutoHide = new XMLValueAttribute { Name = "AUTOHIDE", Description = "Autohide the taskbar" };
        public XMLValueAttribute ShowVirtualDesktop = new XMLValueAttribute { Name = "VIRTUALDESK", Description = "Show virtual desktops on the taskbar" };
        public XMLValueAttribute ShowClock = new XMLValueAttribute { Name = "SHOWCLOCK", Description = "Show the system clock on the taskbar" };
        /// <summary>
        /// The AlwaysOnTop field is stored under the name TASKBARBELOW, so a search by field name
        /// will not find the stored setting.
        /// </summary>
        public XMLValueAttribute AlwaysOnTop = new XMLValueAttribute { Name = "TASKBARBELOW", Description = "Always show the taskbar on top of other windows" };
        public XMLValueAttribute TaskbarPosition = new XMLValueAttribute { Name = "TASKBARPOS", Description = "Taskbar position on the screen" };
        /// <summary>
        /// The MAPICONS_ prefix groups the desktop icon entries; the USB and local partition
        /// entries that follow use the HOTPLUG_ and LOCAL_ prefixes instead.
        /// </summary>
        public XMLValueAttribute ShowDesktopControlPanel = new XMLValueAttribute { Name = "MAPICONS_CONTROLPANEL", Description = "Show desktop icon control panel" };
        public XMLValueAttribute ShowConnectionManagerIcon = new XMLValueAttribute { Name = "MAPICONS_CONNMAN", Description = "Show desktop icon connection manager" };
        public XMLValueAttribute ShowDisplayConfigurationIcon = new XMLValueAttribute { Name = "MAPICONS_DISPLAY", Description = "Show desktop icon display config" };
        public XMLValueAttribute ShowUSBDevicesIcon = new XMLValueAttribute { Name = "HOTPLUG_SHOW", Description = "Show desktop icon USB devices" };
        public XMLValueAttribute ShowUSBHotplugDevices = new XMLValueAttribute { Name = "HOTPLUG_POPUP", Description = "Show desktop icon hot plug popup" };
        public XMLValueAttribute ShowUserPartition = new XMLValueAttribute { Name = "LOCAL_SHOW", Description = "Show desktop icon show user partition" };
        public XMLValueAttribute PermitLocalWrite = new XMLValueAttribute { Name = "LOCAL_WRITE", Description = "Show desktop icon permit to write" };
    }
}
