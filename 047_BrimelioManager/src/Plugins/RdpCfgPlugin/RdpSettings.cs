using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using Microsoft.Win32;
using Brimelio.Manager.Client;
using Brimelio.Manager.Common;
using Brimelio.Manager.Plugins.RdpCfgPlugin.Properties;

namespace Brimelio.Manager.Plugins.RdpCfgPlugin
{
    /// <summary>
    /// One RDP connection, kept as the settings of an .rdp file: every "name:i:value" line is a
    /// number and every "name:s:value" line a string, stored under the group's connections key as
    /// DWORD and string values of the same names (the server writes them back as .rdp lines).
    /// Lines of any other form are kept as additional settings; the shortcut choices live in the
    /// Shortcuts subkey. Defaults follow the settings of the older copy of this plug-in.
    /// </summary>
    [Serializable]
    public class RdpSettings : INotifyPropertyChanged
    {
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        [NonSerialized]
        private RemotingClient remoting;
        private int rootKeyId = -1;
        private readonly Dictionary<string, int> numbers = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase)
        {
            { "screen mode id", (int)ScreenMode.FullScreen }, { "desktopwidth", 1024 }, { "desktopheight", 768 },
            { "use multimon", 0 }, { "session bpp", 32 }, { "displayconnectionbar", 1 }, { "keyboardhook", 2 },
            { "audiomode", 0 }, { "audiocapturemode", 0 }, { "redirectprinters", 1 }, { "redirectclipboard", 1 },
            { "redirectsmartcards", 1 }, { "redirectcomports", 0 }, { "redirectdrives", 0 },
            { "connection type", (int)ConnectionType.Detect }, { "disable wallpaper", 1 }, { "allow font smoothing", 0 },
            { "allow desktop composition", 0 }, { "disable full window drag", 1 }, { "disable menu anims", 1 },
            { "disable themes", 0 }, { "bitmapcachepersistenable", 1 }, { "autoreconnection enabled", 1 },
            { "authentication level", 0 }, { "prompt for credentials", 0 }, { "prompt for credentials on client", 0 },
            { "gatewayprofileusagemethod", 0 }, { "gatewayusagemethod", 0 }, { "gatewaycredentialssource", 4 },
            { "promptcredentialonce", 0 }, { "compression", 1 }
        };
        private readonly Dictionary<string, string> strings = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            { "full address", "" }, { "username", "" }, { "alternate shell", "" }, { "shell working directory", "" },
            { "gatewayhostname", "" }, { "devicestoredirect", "" }, { "usbdevicestoredirect", "" }
        };

        public RdpSettings()
        {
        }

        public RdpSettings(RemotingClient remoting, int rootKeyId)
        {
            this.remoting = remoting;
            this.rootKeyId = rootKeyId;
        }

        #region Connection

        public string ConnectionName { get { return connectionName; } set { connectionName = value ?? ""; Changed(); } }
        private string connectionName = "";
        public string FullAddress { get { return S("full address"); } set { S("full address", value); } }
        public string Username { get { return S("username"); } set { S("username", value); } }
        public bool PromptForCreds { get { return B("prompt for credentials"); } set { B("prompt for credentials", value); } }
        public bool PromptForCredsOnClient { get { return B("prompt for credentials on client"); } set { B("prompt for credentials on client", value); } }
        public bool DesktopShortcut { get { return desktopShortcut; } set { desktopShortcut = value; Changed(); } }
        public bool StartMenuShortcut { get { return startMenuShortcut; } set { startMenuShortcut = value; Changed(); } }
        public bool WindowsStartupShortcut { get { return windowsStartupShortcut; } set { windowsStartupShortcut = value; Changed(); } }
        private bool desktopShortcut, startMenuShortcut, windowsStartupShortcut;

        #endregion

        #region Display

        /// <summary>
        /// The size and screen mode of the stored settings; a size that is not in DesktopRect.List
        /// is still shown as stored.
        /// </summary>
        public DesktopRect DesktopRect
        {
            get { return new DesktopRect(I("desktopwidth"), I("desktopheight"), (ScreenMode)I("screen mode id")); }
        }

        /// <summary>
        /// Position of the stored size in DesktopRect.List; a size not in the list counts as the
        /// last entry (full screen).
        /// </summary>
        public int ResolutionIndex
        {
            get
            {
                int index = DesktopRect.List.IndexOf(DesktopRect);
                return index < 0 ? DesktopRect.List.Count - 1 : index;
            }
            set
            {
                DesktopRect rect = DesktopRect.List[Math.Max(0, Math.Min(DesktopRect.List.Count - 1, value))];
                numbers["desktopwidth"] = rect.Width;
                numbers["desktopheight"] = rect.Height;
                I("screen mode id", (int)rect.ScreenMode);
            }
        }

        public bool UseAllMonitors { get { return B("use multimon"); } set { B("use multimon", value); } }
        public ColorDepth SessionBpp { get { return (ColorDepth)I("session bpp"); } set { I("session bpp", (int)value); } }
        public bool DisplayConnectionBar { get { return B("displayconnectionbar"); } set { B("displayconnectionbar", value); } }

        #endregion

        #region Local resources

        public AudioMode AudioMode { get { return (AudioMode)I("audiomode"); } set { I("audiomode", (int)value); } }
        public AudioCaptureMode AudioCaptureMode { get { return (AudioCaptureMode)I("audiocapturemode"); } set { I("audiocapturemode", (int)value); } }
        /// <summary>
        /// The list position of the KeyboardHook choice, which equals its value.
        /// </summary>
        public int KeyboardHook { get { return I("keyboardhook"); } set { I("keyboardhook", value); } }
        public bool RedirectPrinters { get { return B("redirectprinters"); } set { B("redirectprinters", value); } }
        public bool RedirectClipboard { get { return B("redirectclipboard"); } set { B("redirectclipboard", value); } }
        public bool RedirectSmartcards { get { return B("redirectsmartcards"); } set { B("redirectsmartcards", value); } }
        public bool RedirectComPorts { get { return B("redirectcomports"); } set { B("redirectcomports", value); } }
        public bool RedirectDrives { get { return B("redirectdrives"); } set { B("redirectdrives", value); } }
        /// <summary>
        /// Device redirection is a list in the .rdp file; "*" takes every device, empty none.
        /// </summary>
        public bool RedirectPlugNPlayDevices { get { return S("devicestoredirect") == "*"; } set { S("devicestoredirect", value ? "*" : ""); } }
        public bool RedirectRemoteFxUsbDevices { get { return S("usbdevicestoredirect") == "*"; } set { S("usbdevicestoredirect", value ? "*" : ""); } }

        #endregion

        #region Programs and experience

        public string AlternateShell { get { return S("alternate shell"); } set { S("alternate shell", value); } }
        public string ShellWorkingDir { get { return S("shell working directory"); } set { S("shell working directory", value); } }
        public ConnectionType ConnectionType { get { return (ConnectionType)I("connection type"); } set { I("connection type", (int)value); } }
        public bool EnableWallpaper { get { return !B("disable wallpaper"); } set { B("disable wallpaper", !value); } }
        public bool AllowFontSmoothing { get { return B("allow font smoothing"); } set { B("allow font smoothing", value); } }
        public bool AllowDeskComposition { get { return B("allow desktop composition"); } set { B("allow desktop composition", value); } }
        public bool EnableFullWindowDrag { get { return !B("disable full window drag"); } set { B("disable full window drag", !value); } }
        public bool EnableMenuAnims { get { return !B("disable menu anims"); } set { B("disable menu anims", !value); } }
        public bool EnableThemes { get { return !B("disable themes"); } set { B("disable themes", !value); } }
        public bool BitmapCachePersist { get { return B("bitmapcachepersistenable"); } set { B("bitmapcachepersistenable", value); } }
        public bool AutoReconnect { get { return B("autoreconnection enabled"); } set { B("autoreconnection enabled", value); } }

        #endregion

        #region Advanced

        public AuthenticationLevel AuthLevel { get { return (AuthenticationLevel)I("authentication level"); } set { I("authentication level", (int)value); } }
        public GatewayProfileUsage GatewayProfileUsage { get { return (GatewayProfileUsage)I("gatewayprofileusagemethod"); } set { I("gatewayprofileusagemethod", (int)value); } }
        public GatewayUsageMethod GatewayUsage { get { return (GatewayUsageMethod)I("gatewayusagemethod"); } set { I("gatewayusagemethod", (int)value); } }
        public string GatewayHostname { get { return S("gatewayhostname"); } set { S("gatewayhostname", value); } }
        public GatewayCredentialsSource GateCredSource { get { return (GatewayCredentialsSource)I("gatewaycredentialssource"); } set { I("gatewaycredentialssource", (int)value); } }
        public bool PromptCredOnce { get { return B("promptcredentialonce"); } set { B("promptcredentialonce", value); } }

        /// <summary>
        /// .rdp lines that are neither a number nor a string setting, written to the file as they are.
        /// </summary>
        public string[] AdditionalSettings { get { return additional.ToArray(); } set { additional = (value ?? new string[0]).Where(l => !string.IsNullOrWhiteSpace(l)).ToList(); Changed(); } }
        private List<string> additional = new List<string>();

        #endregion

        #region Value access

        private int I(string name) { int v; return numbers.TryGetValue(name, out v) ? v : 0; }
        private void I(string name, int value) { numbers[name] = value; Changed(); }
        private bool B(string name) { return I(name) != 0; }
        private void B(string name, bool value) { I(name, value ? 1 : 0); }
        private string S(string name) { string v; return strings.TryGetValue(name, out v) ? v : ""; }
        private void S(string name, string value) { strings[name] = value ?? ""; Changed(); }

        private void Changed()
        {
            // Every value may change what another shows (the size text follows the resolution),
            // so all bindings are refreshed.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(string.Empty));
        }

        #endregion

        #region .rdp files

        /// <summary>
        /// Reads .rdp lines into these settings: "name:i:number" and "name:s:text" set the value
        /// of that name, any other line is kept as an additional setting.
        /// </summary>
        public void Parse(string[] lines)
        {
            var rest = new List<string>();
            foreach (string line in lines ?? new string[0])
            {
                string[] parts = line.Split(new[] { ':' }, 3);
                int number;
                if (parts.Length == 3 && parts[1].Equals("i", StringComparison.OrdinalIgnoreCase) && int.TryParse(parts[2].Trim(), out number))
                    numbers[parts[0].Trim()] = number;
                else if (parts.Length == 3 && parts[1].Equals("s", StringComparison.OrdinalIgnoreCase))
                    strings[parts[0].Trim()] = parts[2];
                else if (!string.IsNullOrWhiteSpace(line))
                    rest.Add(line);
            }
            additional = rest;
            Changed();
        }

        public static RdpSettings Parse(string connectionName, string[] lines)
        {
            var settings = new RdpSettings { connectionName = connectionName ?? "" };
            settings.Parse(lines);
            return settings;
        }

        #endregion

        #region Registry

        /// <summary>
        /// Reads the connection of the given name under a group's registry root. A connection that
        /// is not stored gives the defaults under that name.
        /// </summary>
        public static RdpSettings Load(int rootKeyId, string connectionName)
        {
            var settings = new RdpSettings(RemotingClient.Instance, rootKeyId) { connectionName = connectionName ?? "" };
            int keyId = settings.remoting.Reg_OpenKey(rootKeyId, Path.Combine(Resources.ConnectionsKey, settings.connectionName), false);
            if (keyId > 0)
            {
                foreach (string name in settings.remoting.Reg_EnumerateValues(keyId))
                {
                    RegistryValue value = settings.remoting.Reg_GetValue(keyId, name);
                    if (name.Equals(Resources.AdditionalSettingsValueName))
                        settings.additional = value.String.Split(new[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries).ToList();
                    else if (value.Type == RegistryValueKind.DWord)
                        settings.numbers[name] = value.DWord;
                    else
                        settings.strings[name] = value.String;
                }
                int shortcutsId = settings.remoting.Reg_OpenKey(keyId, Resources.ShortcutsKey, false);
                if (shortcutsId > 0)
                {
                    settings.desktopShortcut = settings.remoting.Reg_GetValue(shortcutsId, Resources.DesktopShortcutRegValue).Boolean;
                    settings.startMenuShortcut = settings.remoting.Reg_GetValue(shortcutsId, Resources.StartMenuShortcutRegValue).Boolean;
                    settings.windowsStartupShortcut = settings.remoting.Reg_GetValue(shortcutsId, Resources.WindowsStartupShortcutRegValue).Boolean;
                }
            }
            return settings;
        }

        /// <summary>
        /// Writes the connection under the registry root these settings were made for; false when
        /// there is none or the connection key cannot be created.
        /// </summary>
        public bool Save()
        {
            if (remoting == null || rootKeyId <= 0 || connectionName.Trim().Length == 0)
                return false;

            int keyId = remoting.Reg_CreateKey(rootKeyId, Path.Combine(Resources.ConnectionsKey, connectionName));
            if (keyId <= 0)
                return false;

            foreach (var number in numbers)
                remoting.Reg_SetValue(keyId, RegistryValueKind.DWord, number.Key, number.Value.ToString());
            foreach (var text in strings)
                remoting.Reg_SetValue(keyId, RegistryValueKind.String, text.Key, text.Value);
            remoting.Reg_SetValue(keyId, RegistryValueKind.String, Resources.AdditionalSettingsValueName, string.Join("\r\n", additional));

            int shortcutsId = remoting.Reg_CreateKey(keyId, Resources.ShortcutsKey);
            if (shortcutsId > 0)
            {
                remoting.Reg_SetValue(shortcutsId, RegistryValueKind.String, Resources.DesktopShortcutRegValue, ConfigBool.ToLowerString(desktopShortcut));
                remoting.Reg_SetValue(shortcutsId, RegistryValueKind.String, Resources.StartMenuShortcutRegValue, ConfigBool.ToLowerString(startMenuShortcut));
                remoting.Reg_SetValue(shortcutsId, RegistryValueKind.String, Resources.WindowsStartupShortcutRegValue, ConfigBool.ToLowerString(windowsStartupShortcut));
            }
            return true;
        }

        /// <summary>
        /// Writes the connection under the registry root of the given group, creating the root.
        /// </summary>
        public bool Save(int uid)
        {
            if (remoting == null)
                remoting = RemotingClient.Instance;
            return (rootKeyId = remoting.Reg_OpenRoot(uid, true)) > 0 && Save();
        }

        #endregion
    }
}
