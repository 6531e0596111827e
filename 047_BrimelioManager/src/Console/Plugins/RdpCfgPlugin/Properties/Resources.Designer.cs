#pragma warning disable 1591

namespace Brimelio.Manager.Console.Plugins.RdpCfgPlugin.Properties {
    using System;
    
    [System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Brimelio.Manager.Console.Plugins.RdpCfgPlugin.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        /// <summary>
        ///   Looks up a localized string similar to %ALLUSERSPROFILE%\Desktop.
        /// </summary>
        internal static string ALL_USERS_DESKTOP {
            get {
                return ResourceManager.GetString("ALL_USERS_DESKTOP", resourceCulture);
            }
        }
        /// <summary>
        ///   Looks up a localized string similar to %ALLUSERSPROFILE%\Start Menu.
        /// </summary>
        internal static string ALL_USERS_START_MENU {
            get {
                return ResourceManager.GetString("ALL_USERS_START_MENU", resourceCulture);
            }
        }
        /// <summary>
        ///   Looks up a localized string similar to allow desktop composition:i:{0}.
        /// </summary>
        internal static string ALLOW_DESKTOP_COMPOSITION {
            get {
                return ResourceManager.GetString("ALLOW_DESKTOP_COMPOSITION", resourceCulture);
            }
        }
        /// <summary>
        ///   Looks up a localized string similar to allow font smoothing:i:{0}.
        /// </summary>
        internal static string ALLOW_FONT_SMOOTHING {
            get {
                return ResourceManager.GetString("ALLOW_FONT_SMOOTHING", resourceCulture);
            }
        }
        /// <summary>
        ///   Looks up a localized string similar to alternate shell.
        /// </summary>
        internal static string ALTERNATE_SHELL {
            get {
                return ResourceManager.GetString("ALTERNATE_SHELL", resourceCulture);
            }
        }
        /// <summary>
        ///   Looks up a localized string similar to audiomode.
        /// </summary>
        internal static string AUDIO_MODE {
            get {
                return ResourceManager.GetString("AUDIO_MODE", resourceCulture);
            }
        }
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap authentication {
            get {
                object obj = ResourceManager.GetObject("authentication", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        /// <summary>
        ///   Looks up a localized string similar to authentication level.
        /// </summary>
        internal static string AUTHENTICATION_LEVEL {
            get {
                return ResourceManager.GetString("AUTHENTICATION_LEVEL", resourceCulture);
            }
        }
        /// <summary>
        ///   Looks up a localized string similar to {0:d}.
        /// </summary>
        internal static string AUTORECONNECTION_ENABLED {
            get {
                return ResourceManager.GetString("AUTORECONNECTION_ENABLED", resourceCulture);
            }
        }
        /// <summary>
        ///   Looks up a localized string similar to bitmapcachepersistenable.
        /// </summary>
        internal static string BITMAP_CACHE_PERSIST_ENABLE {
            get {
                return ResourceManager.GetString("BITMAP_CACHE_PERSIST_ENABLE", resourceCulture);
            }
        }
        /// <summary>
        ///   Looks up a localized string similar to Software\Brimelio\AMS\2.0\ClientPlugins.
        /// </summary>
        internal static string ClientRegistrationKey {
            get {
                return ResourceManager.GetString("ClientRegistrationKey", resourceCulture);
            }
        }
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap colors {
            get {
                object obj = ResourceManager.GetObject("colors", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap colors15bit {
            get {
                object obj = ResourceManager.GetObject("colors15bit", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap colors16bit {
            get {
                object obj = ResourceManager.GetObject("colors16bit", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap colors24bit {
            get {
                object obj = ResourceManager.GetObject("colors24bit", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap colors256 {
            get {
                object obj = ResourceManager.GetObject("colors256", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap colors32bit {
            get {
                object obj = ResourceManager.GetObject("colors32bit", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        /// <summary>
        ///   Looks up a localized string similar to compression.
        /// </summary>
        internal static string COMPRESSION {
            get {
                return ResourceManager.GetString("COMPRESSION", resourceCulture);
            }
        }
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap conn_settings {
            get {
                object obj = ResourceManager.GetObject("conn_settings", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Icon similar to (Icon).
        /// </summary>
        internal static System.Drawing.Icon connection16 {
            get {
                object obj = ResourceManager.GetObject("connection16", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Icon similar to (Icon).
        /// </summary>
        internal static System.Drawing.Icon connection256 {
            get {
                object obj = ResourceManager.GetObject("connection256", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Icon similar to (Icon).
        /// </summary>
        internal static System.Drawing.Icon connection32 {
            get {
                object obj = ResourceManager.GetObject("connection32", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Icon similar to (Icon).
        /// </summary>
        internal static System.Drawing.Icon connection32_alt {
            get {
                object obj = ResourceManager.GetObject("connection32_alt", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        /// <summary>
        ///   Looks up a localized string similar to Connections.
        /// </summary>
        internal static string CONNECTIONS_KEY {
            get {
                return ResourceManager.GetString("CONNECTIONS_KEY", resourceCulture);
            }
        }
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap desktop {
            get {
                object obj = ResourceManager.GetObject("desktop", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        /// <summary>
        ///   Looks up a localized string similar to desktopheight.
        /// </summary>
        internal static string DESKTOP_HEIGHT {
            get {
                return ResourceManager.GetString("DESKTOP_HEIGHT", resourceCulture);
            }
        }
        /// <summary>
        ///   Looks up a localized string similar to desktopwidth.
        /// </summary>
        internal static string DESKTOP_WIDTH {
            get {
                return ResourceManager.GetString("DESKTOP_WIDTH", resourceCulture);
            }
        }
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap devices {
            get {
                object obj = ResourceManager.GetObject("devices", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        /// <summary>
        ///   Looks up a localized string similar to devicestoredirect.
        /// </summary>
        internal static string DEVICES_TO_REDIRECT {
            get {
                return ResourceManager.GetString("DEVICES_TO_REDIRECT", resourceCulture);
            }
        }
        /// <summary>
        ///   Looks up a localized string similar to disable cursor setting.
        /// </summary>
        internal static string DISABLE_CURSOR_SETTING {
            get {
                return ResourceManager.GetString("DISABLE_CURSOR_SETTING", resourceCulture);
            }
        }
        /// <summary>
        ///   Looks up a localized string similar to disable full window drag.
        /// </summary>
        internal static string DISABLE_FULL_WINDOW_DRAG {
            get {
                return ResourceManager.GetString("DISABLE_FULL_WINDOW_DRAG", resourceCulture);
            }
        }
        /// <summary>
        ///   Looks up a localized string similar to disable menu anims.
        /// </summary>
        internal static string DISABLE_MENU_ANIMS {
            get {
                return ResourceManager.GetString("DISABLE_MENU_ANIMS", resourceCulture);
            }
        }
        /// <summary>
        ///   Looks up a localized string similar to disable themes.
        /// </summary>
        internal static string DISABLE_THEMES {
            get {
                return ResourceManager.GetString("DISABLE_THEMES", resourceCulture);
            }
        }
        /// <summary>
        ///   Looks up a localized string similar to disable wallpaper.
        /// </summary>
        internal static string DISABLE_WALLPAPER {
            get {
                return ResourceManager.GetString("DISABLE_WALLPAPER", resourceCulture);
            }
        }
        /// <summary>
        ///   Looks up a localized string similar to displayconnectionbar.
        /// </summary>
        internal static string DISPLAY_CONNECTION_BAR {
            get {
                return ResourceManager.GetString("DISPLAY_CONNECTION_BAR", resourceCulture);
            }
        }
        /// <summary>
        ///   Looks up a localized string similar to drivestoredirect.
        /// </summary>
        internal static string DRIVES_TO_REDIRECT {
            get {
                return ResourceManager.GetString("DRIVES_TO_REDIRECT", resourceCulture);
            }
        }
        /// <summary>
        ///   Looks up a localized string similar to full address.
        /// </summary>
        internal static string FULL_ADDRESS {
            get {
                return ResourceManager.GetString("FULL_ADDRESS", resourceCulture);
            }
        }
        /// <summary>
        ///   Looks up a localized string similar to gatewaycredentialssource.
        /// </summary>
        internal static string GATEWAY_CREDENTIAL_SOURCE {
            get {
                return ResourceManager.GetString("GATEWAY_CREDENTIAL_SOURCE", resourceCulture);
            }
        }
        /// <summary>
        ///   Looks up a localized string similar to gatewayhostname.
        /// </summary>
        internal static string GATEWAY_HOSTNAME {
            get {
                return ResourceManager.GetString("GATEWAY_HOSTNAME", resourceCulture);
            }
        }
        /// <summary>
        ///   Looks up a localized string similar to GatewayProfileUsageMethod.
        /// </summary>
        internal static string GATEWAY_PROFILE_USAGE_METHOD {
            get {
                return ResourceManager.GetString("GATEWAY_PROFILE_USAGE_METHOD", resourceCulture);
            }
        }
        /// <summary>
        ///   Looks up a localized string similar to gatewayusagemethod.
        /// </summary>
        internal static string GATEWAY_USAGE_METHOD {
            get {
                return ResourceManager.GetString("GATEWAY_USAGE_METHOD", resourceCulture);
            }
        }
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap info {
            get {
                object obj = ResourceManager.GetObject("info", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap keyboard {
            get {
                object obj = ResourceManager.GetObject("keyboard", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        /// <summary>
        ///   Looks up a localized string similar to keyboardhook.
        /// </summary>
        internal static string KEYBOARD_HOOK {
            get {
                return ResourceManager.GetString("KEYBOARD_HOOK", resourceCulture);
            }
        }
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap logon {
            get {
                object obj = ResourceManager.GetObject("logon", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        /// <summary>
        ///   Looks up a localized string similar to mru - {0}.
        /// </summary>
        internal static string MRU_PREFIX {
            get {
                return ResourceManager.GetString("MRU_PREFIX", resourceCulture);
            }
        }
        /// <summary>
        ///   Looks up a localized string similar to Enable NLA.
        /// </summary>
        internal static string NEGOTIATE_SECURITY_LAYER {
            get {
                return ResourceManager.GetString("NEGOTIATE_SECURITY_LAYER", resourceCulture);
            }
        }
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap performance {
            get {
                object obj = ResourceManager.GetObject("performance", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap programs {
            get {
                object obj = ResourceManager.GetObject("programs", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        /// <summary>
        ///   Looks up a localized string similar to prompt for credentials on client.
        /// </summary>
        internal static string PROMPT_CREDENTIAL_ONCE {
            get {
                return ResourceManager.GetString("PROMPT_CREDENTIAL_ONCE", resourceCulture);
            }
        }
        /// <summary>
        ///   Looks up a localized string similar to prompt for credentials.
        /// </summary>
        internal static string PROMPT_FOR_CREDENTIALS {
            get {
                return ResourceManager.GetString("PROMPT_FOR_CREDENTIALS", resourceCulture);
            }
        }
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap rdp {
            get {
                object obj = ResourceManager.GetObject("rdp", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap rdp_banner {
            get {
                object obj = ResourceManager.GetObject("rdp_banner", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        /// <summary>
        ///   Looks up a localized string similar to Windows\system32\mstsc.exe.
        /// </summary>
        internal static string RDP_CLIENT_PATH {
            get {
                return ResourceManager.GetString("RDP_CLIENT_PATH", resourceCulture);
            }
        }
        /// <summary>
        ///   Looks up a localized string similar to %APPDATA%\Microsoft\Windows\Start Menu\Programs\Remote Desktop Connection.
        /// </summary>
        internal static string RDP_FILE_PATH {
            get {
                return ResourceManager.GetString("RDP_FILE_PATH", resourceCulture);
            }
        }
        /// <summary>
        ///   Looks up a localized string similar to Brimelio\AMS\2.0\ClientPlugins\RdpCfgPlugin.
        /// </summary>
        internal static string RDP_KEY {
            get {
                return ResourceManager.GetString("RDP_KEY", resourceCulture);
            }
        }
        /// <summary>
        ///   Looks up a localized string similar to redirectclipboard.
        /// </summary>
        internal static string REDIRECT_CLIPBOARD {
            get {
                return ResourceManager.GetString("REDIRECT_CLIPBOARD", resourceCulture);
            }
        }
        /// <summary>
        ///   Looks up a localized string similar to redirectcomports.
        /// </summary>
        internal static string REDIRECT_COM_PORTS {
            get {
                return ResourceManager.GetString("REDIRECT_COM_PORTS", resourceCulture);
            }
        }
        /// <summary>
        ///   Looks up a localized string similar to redirectdrives.
        /// </summary>
        internal static string REDIRECT_DRIVES {
            get {
                return ResourceManager.GetString("REDIRECT_DRIVES", resourceCulture);
            }
        }
        /// <summary>
        ///   Looks up a localized string similar to redirectposdevices.
        /// </summary>
        internal static string REDIRECT_POS_DEVICES {
            get {
                return ResourceManager.GetString("REDIRECT_POS_DEVICES", resourceCulture);
            }
        }
        /// <summary>
        ///   Looks up a localized string similar to redirectprinters.
        /// </summary>
        internal static string REDIRECT_PRINTERS {
            get {
                return ResourceManager.GetString("REDIRECT_PRINTERS", resourceCulture);
            }
        }
        /// <summary>
        ///   Looks up a localized string similar to redirectsmartcards.
        /// </summary>
        internal static string REDIRECT_SMARTCARDS {
            get {
                return ResourceManager.GetString("REDIRECT_SMARTCARDS", resourceCulture);
            }
        }
        /// <summary>
        ///   Looks up a localized string similar to \Software\Brimelio\AMS\2.0\ClientPlugins\RdpCfgPlugin.
        /// </summary>
        internal static string REG_MAIN_KEY_PATH {
            get {
                return ResourceManager.GetString("REG_MAIN_KEY_PATH", resourceCulture);
            }
        }
        /// <summary>
        ///   Looks up a localized string similar to remoteapplicationmode.
        /// </summary>
        internal static string REMOTE_APPLICATION_MODE {
            get {
                return ResourceManager.GetString("REMOTE_APPLICATION_MODE", resourceCulture);
            }
        }
        /// <summary>
        ///   Looks up a localized string similar to RemovedConnections.
        /// </summary>
        internal static string REMOVED_CONNECTIONS_KEY {
            get {
                return ResourceManager.GetString("REMOVED_CONNECTIONS_KEY", resourceCulture);
            }
        }
        /// <summary>
        ///   Looks up a localized string similar to screen mode id.
        /// </summary>
        internal static string SCREEN_MODE_ID {
            get {
                return ResourceManager.GetString("SCREEN_MODE_ID", resourceCulture);
            }
        }
        /// <summary>
        ///   Looks up a localized string similar to Servers.
        /// </summary>
        internal static string SERVERS_SUBKEY {
            get {
                return ResourceManager.GetString("SERVERS_SUBKEY", resourceCulture);
            }
        }
        /// <summary>
        ///   Looks up a localized string similar to session bpp.
        /// </summary>
        internal static string SESSION_BPP {
            get {
                return ResourceManager.GetString("SESSION_BPP", resourceCulture);
            }
        }
        /// <summary>
        ///   Looks up a localized string similar to working directory.
        /// </summary>
        internal static string SHELL_WORKING_DIRECTORY {
            get {
                return ResourceManager.GetString("SHELL_WORKING_DIRECTORY", resourceCulture);
            }
        }
        /// <summary>
        ///   Looks up a localized string similar to Shortcuts.
        /// </summary>
        internal static string SHORTCUTS {
            get {
                return ResourceManager.GetString("SHORTCUTS", resourceCulture);
            }
        }
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap sound {
            get {
                object obj = ResourceManager.GetObject("sound", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        /// <summary>
        ///   Looks up a localized string similar to %USERPROFILE%\Desktop.
        /// </summary>
        internal static string USER_DESKTOP {
            get {
                return ResourceManager.GetString("USER_DESKTOP", resourceCulture);
            }
        }
        /// <summary>
        ///   Looks up a localized string similar to %APPDATA%\Microsoft\Windows\Start Menu.
        /// </summary>
        internal static string USER_START_MENU {
            get {
                return ResourceManager.GetString("USER_START_MENU", resourceCulture);
            }
        }
        /// <summary>
        ///   Looks up a localized string similar to username.
        /// </summary>
        internal static string USERNAME {
            get {
                return ResourceManager.GetString("USERNAME", resourceCulture);
            }
        }
        /// <summary>
        ///   Looks up a localized string similar to smart sizing:i:{0}
        ///winposstr:s:0,1,{1},{2},{3},{4}.
        /// </summary>
        internal static string WIN_POS_STR {
            get {
                return ResourceManager.GetString("WIN_POS_STR", resourceCulture);
            }
        }
    }
}
