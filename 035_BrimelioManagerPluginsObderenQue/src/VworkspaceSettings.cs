/*
 * Holds the options of one vWorkspace connection as properties over private fields, and the field
 * initializers give a new instance its starting values. Category, Description and DefaultValue
 * attributes describe each property for a property grid, and the int properties route text editing
 * through IntegerTypeConverter. RegistryValueInfoAttribute names the registry value and carries
 * the options (Encrypted, EnumAsInt32, ValueKind) that Load and Save in ObderenQuestConfig act on;
 * those methods handle only bool, int, enum, string and List<string> properties. Equals, == and !=
 * compare instances property by property, and Clone gives an independent copy.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Microsoft.Win32;
using Brimelio.Manager.Toolkit;
using Brimelio.Manager.Toolkit.CustomAttributes;

namespace Brimelio.Manager.Plugins.ObderenQuestPlugin
{
    /// <summary>
    /// One vWorkspace connection. Each property tagged with RegistryValueInfoAttribute is read and
    /// written by reflection in ObderenQuestConfig, so adding such a property is enough to persist it.
    /// </summary>
    [SerializableAttribute()]
    public class VworkspaceSettings : ICloneable, IEquatable<VworkspaceSettings>
    {
        /// <summary>
        /// A static list shared by all instances. It is a field, not a property, so
        /// TypeDescriptor.GetProperties never returns it and it takes no part in Load, Save or
        /// Equals.
        /// </summary>
        public static List<string> RESOLUTION_MAP = new List<string>()
        {
            "640x480",
            "800x600",
            "1024x768",
            "1152x864",
            "1280x720",
            "1280x768",
            "1280x800",
            "1280x960",
            "1280x1024",
            "1360x768",
            "1360x1024",
            "1366x768",
            "1400x1050",
            "1440x900",
            "1600x900",
            "1600x1200",
            "1680x1050",
            "1920x1080",
            "1920x1200",
            "Full screen",
        };

        /// <summary>
        /// Stored under the registry value "description". Save also uses it to open the connection
        /// key and to build the quoted command-line arguments. Load sets it from its name argument
        /// and then overwrites it from "description" when that value exists.
        /// </summary>
        [RegistryValueInfoAttribute("description")]
        [CategoryAttribute("General")]
        [DescriptionAttribute("Connection Name")]
        [DefaultValue("")]
        public string ConnectionName
        {
            get { return _name; }
            set { _name = value; }
        }
        /// <summary>
        /// Starts as empty text rather than null.
        /// </summary>
        private string _name = "";


        [RegistryValueInfoAttribute("Server")]
        [CategoryAttribute("Connection Settings")]
        [DescriptionAttribute("Connection broker (IP or Name)")]
        public string Server
        {
            get { return _server; }
            set { _server = value; }
        }
        private string _server = "";


        /// <summary>
        /// Not marked EnumAsInt32, so Save writes the member name, such as "http", unless the
        /// attribute's ValueKind is DWord. Load's case-insensitive parse also accepts text like
        /// "HTTP".
        /// </summary>
        [RegistryValueInfoAttribute("Protocol")]
        [CategoryAttribute("Connection Settings")]
        [DescriptionAttribute("Connection Protocol")]
        [DefaultValue(Protocol.http)]
        public Protocol Protocol
        {
            get { return _protocol; }
            set { _protocol = value; }
        }
        private Protocol _protocol = Protocol.http;


        /// <summary>
        /// Text typed in the grid goes through IntegerTypeConverter: "8080" becomes 8080, and text
        /// that does not parse yields null from the converter. The value is saved as decimal text
        /// and read back through RegistryValue.DWord.
        /// </summary>
        [RegistryValueInfoAttribute("Port")]
        [CategoryAttribute("Connection Settings")]
        [DescriptionAttribute("Connection Port")]
        [DefaultValue(80)]
        [TypeConverter(typeof(IntegerTypeConverter))]
        public int Port
        {
            get { return _port; }
            set { _port = value; }
        }
        private int _port = 80;


        /// <summary>
        /// The only property that sets ValueKind to DWord, so Save writes it with
        /// ConfigBool.ToIntString under a DWord kind. Load reads it through value.Boolean like
        /// every other bool.
        /// </summary>
        [RegistryValueInfoAttribute("EnableAutoReconnect", ValueKind = RegistryValueKind.DWord)]
        [CategoryAttribute("Connection Settings")]
        [DescriptionAttribute("Enable Auto-reconnect")]
        [DefaultValue(false)]
        public bool AutoReconnect
        {
            get { return _autoReconnect; }
            set { _autoReconnect = value; }
        }
        /// <summary>
        /// With no initializer this starts false, matching DefaultValue(false); the other bool
        /// fields without initializers behave the same way.
        /// </summary>
        private bool _autoReconnect;


        [RegistryValueInfoAttribute("NAT")]
        [CategoryAttribute("Firewall/Proxy Traversal")]
        [DescriptionAttribute("Enable NAT support")]
        [DefaultValue(false)]
        public bool NAT
        {
            get { return _nat; }
            set { _nat = value; }
        }
        private bool _nat;


        [RegistryValueInfoAttribute("SSL")]
        [CategoryAttribute("Firewall/Proxy Traversal")]
        [DescriptionAttribute("Enable RDP over SSL/TLS")]
        [DefaultValue(false)]
        public bool SSL
        {
            get { return _ssl; }
            set { _ssl = value; }
        }
        private bool _ssl = false;


        [RegistryValueInfoAttribute("SSLGw")]
        [CategoryAttribute("Firewall/Proxy Traversal")]
        [DescriptionAttribute("SSL Gateway Server")]
        [DefaultValue("")]
        public string SslGateway
        {
            get { return _sslGateway; }
            set { _sslGateway = value; }
        }
        private string _sslGateway = "";


        /// <summary>
        /// Saved as plain text, unlike Password.
        /// </summary>
        [RegistryValueInfoAttribute("Username")]
        [CategoryAttribute("Credentials")]
        [DefaultValue("")]
        public string Username
        {
            get { return _username; }
            set { _username = value; }
        }
        private string _username = "";


        /// <summary>
        /// Save runs NxcCrypto.Encrypt before writing. Load trims the stored text and runs
        /// NxcCrypto.Decrypt, so the property always holds the plain password in memory.
        /// </summary>
        [RegistryValueInfoAttribute("Password", Encrypted = true)]
        [CategoryAttribute("Credentials")]
        [DefaultValue("")]
        public string Password
        {
            get { return _password; }
            set { _password = value; }
        }
        private string _password = "";


        [RegistryValueInfoAttribute("Domain")]
        [CategoryAttribute("Credentials")]
        [DefaultValue("")]
        public string Domain
        {
            get { return _domain; }
            set { _domain = value; }
        }
        private string _domain = "";


        /// <summary>
        /// A free string rather than an enum, so any text is written and read back unchanged. The
        /// default "Full screen" is the same text as the last RESOLUTION_MAP entry.
        /// </summary>
        [RegistryValueInfoAttribute("Size")]
        [CategoryAttribute("Display Options")]
        [DescriptionAttribute("Display Size")]
        [DefaultValue("Full screen")]
        public string DisplaySize
        {
            get { return _size; }
            set { _size = value; }
        }
        private string _size = "Full screen";


        /// <summary>
        /// EnumAsInt32 makes Save store the member's numeric value as text instead of its name.
        /// Load's Enum.Parse turns that numeric text back into the member.
        /// </summary>
        [RegistryValueInfoAttribute("Color", EnumAsInt32 = true)]
        [CategoryAttribute("Display Options")]
        [DescriptionAttribute("Color Depth")]
        [DefaultValue(ColorDepth.TwentyFourBit)]
        public ColorDepth ColorDepth
        {
            get { return _colorDepth; }
            set { _colorDepth = value; }
        }
        private ColorDepth _colorDepth = ColorDepth.TwentyFourBit;


        [RegistryValueInfoAttribute("MapPrinters")]
        [CategoryAttribute("Local Resources")]
        [DescriptionAttribute("Printers")]
        [DefaultValue(false)]
        public bool MapPrinters
        {
            get { return _mapPrinters; }
            set { _mapPrinters = value; }
        }
        private bool _mapPrinters;


        [RegistryValueInfoAttribute("MapDrives")]
        [CategoryAttribute("Local Resources")]
        [DescriptionAttribute("Disk Drives")]
        [DefaultValue(false)]
        public bool MapDrives
        {
            get { return _mapDrives; }
            set { _mapDrives = value; }
        }
        private bool _mapDrives;


        /// <summary>
        /// The initializer true matches DefaultValue(true), as it does for RedirectUSB and
        /// RedirectClipboard, so a new instance starts with these redirections on.
        /// </summary>
        [RegistryValueInfoAttribute("MapComPorts")]
        [CategoryAttribute("Local Resources")]
        [DescriptionAttribute("Serial Ports")]
        [DefaultValue(true)]
        public bool MapComPorts
        {
            get { return _mapComPorts; }
            set { _mapComPorts = value; }
        }
        private bool _mapComPorts = true;


        [RegistryValueInfoAttribute("RedirectUSB")]
        [CategoryAttribute("Local Resources")]
        [DescriptionAttribute("USB Devices")]
        [DefaultValue(true)]
        public bool RedirectUSB
        {
            get { return _redirectUSB; }
            set { _redirectUSB = value; }
        }
        private bool _redirectUSB = true;


        [RegistryValueInfoAttribute("RedirectClipboard")]
        [CategoryAttribute("Local Resources")]
        [DescriptionAttribute("Clipboard")]
        [DefaultValue(true)]
        public bool RedirectClipboard
        {
            get { return _redirectClipboard; }
            set { _redirectClipboard = value; }
        }
        private bool _redirectClipboard = true;


        /// <summary>
        /// Stored by member name, following the same enum rules as Protocol.
        /// </summary>
        [RegistryValueInfoAttribute("Sound")]
        [CategoryAttribute("Audio Redirection")]
        [DescriptionAttribute("Remote Audio")]
        [DefaultValue(AudioRedirection.local)]
        public AudioRedirection AudioRedirection
        {
            get { return _audioRedirection; }
            set { _audioRedirection = value; }
        }
        /// <summary>
        /// With no initializer, a new instance holds the enum's zero value, whichever member that
        /// is; the _daMode and _uaMode fields work the same way.
        /// </summary>
        private AudioRedirection _audioRedirection;


        [RegistryValueInfoAttribute("DownstreamAudioEnabled")]
        [CategoryAttribute("Audio Redirection")]
        [DescriptionAttribute("Enable Downstream Audio")]
        [DefaultValue(false)]
        public bool DownstreamAudioEnabled
        {
            get { return _downstreamAudioEnabled; }
            set { _downstreamAudioEnabled = value; }
        }
        private bool _downstreamAudioEnabled;


        [RegistryValueInfoAttribute("DaMode")]
        [CategoryAttribute("Audio Redirection")]
        [DescriptionAttribute("Downstream Audio Mode")]
        [DefaultValue(DownAudioMode.donotplay)]
        public DownAudioMode DaMode
        {
            get { return _daMode; }
            set { _daMode = value; }
        }
        private DownAudioMode _daMode;


        [RegistryValueInfoAttribute("DaQuality")]
        [CategoryAttribute("Audio Redirection")]
        [DescriptionAttribute("Downstream Audio Quality")]
        [DefaultValue(DownAudioQuality.cd)]
        public DownAudioQuality DaQuality
        {
            get { return _daQuality; }
            set { _daQuality = value; }
        }
        private DownAudioQuality _daQuality = DownAudioQuality.cd;


        /// <summary>
        /// Handled like Port: grid text goes through IntegerTypeConverter, the value is saved as
        /// decimal text and loaded through DWord. The field starts at 0, matching DefaultValue(0),
        /// as do the fields of DaCustomQuality, UaComplexity and UaQuality.
        /// </summary>
        [RegistryValueInfoAttribute("DaBuffering")]
        [CategoryAttribute("Audio Redirection")]
        [DescriptionAttribute("Downstream Audio Buffering")]
        [DefaultValue(0)]
        [TypeConverter(typeof(IntegerTypeConverter))]
        public int DaBuffering
        {
            get { return _daBuffering; }
            set { _daBuffering = value; }
        }
        private int _daBuffering;


        [RegistryValueInfoAttribute("DaCustomQuality")]
        [CategoryAttribute("Audio Redirection")]
        [DescriptionAttribute("Downstream Audio Custom Quality")]
        [DefaultValue(0)]
        [TypeConverter(typeof(IntegerTypeConverter))]
        public int DaCustomQuality
        {
            get { return _daCustom; }
            set { _daCustom = value; }
        }
        private int _daCustom;


        [RegistryValueInfoAttribute("UpstreamAudioEnabled")]
        [CategoryAttribute("Audio Redirection")]
        [DescriptionAttribute("Enable Upstream Audio")]
        [DefaultValue(false)]
        public bool UpstreamAudioEnabled
        {
            get { return _upstreamAudioEnabled; }
            set { _upstreamAudioEnabled = value; }
        }
        private bool _upstreamAudioEnabled;


        [RegistryValueInfoAttribute("UaMode")]
        [CategoryAttribute("Audio Redirection")]
        [DescriptionAttribute("Upstream Audio Mode")]
        [DefaultValue(UpAudioMode.wave)]
        public UpAudioMode UaMode
        {
            get { return _uaMode; }
            set { _uaMode = value; }
        }
        private UpAudioMode _uaMode;


        [RegistryValueInfoAttribute("UaComplexity")]
        [CategoryAttribute("Audio Redirection")]
        [DescriptionAttribute("Upstream Audio Complexity")]
        [DefaultValue(0)]
        [TypeConverter(typeof(IntegerTypeConverter))]
        public int UaComplexity
        {
            get { return _uaComplexity; }
            set { _uaComplexity = value; }
        }
        private int _uaComplexity;


        [RegistryValueInfoAttribute("UaQuality")]
        [CategoryAttribute("Audio Redirection")]
        [DescriptionAttribute("Upstream Audio Quality")]
        [DefaultValue(0)]
        [TypeConverter(typeof(IntegerTypeConverter))]
        public int UaQuality
        {
            get { return _uaQuality; }
            set { _uaQuality = value; }
        }
        private int _uaQuality;


        [RegistryValueInfoAttribute("UaEnhancedCompression")]
        [CategoryAttribute("Audio Redirection")]
        [DescriptionAttribute("Use Upstream Audio Enhanced Compression")]
        [DefaultValue(false)]
        public bool UaEnhancedCompression
        {
            get { return uaEnhancedCompression; }
            set { uaEnhancedCompression = value; }
        }
        private bool uaEnhancedCompression;


        /// <summary>
        /// Stored by member name. The field is initialized to lan, the same member its DefaultValue
        /// names.
        /// </summary>
        [RegistryValueInfoAttribute("Experience")]
        [CategoryAttribute("Experience")]
        [DescriptionAttribute("Connection Speed Preset")]
        [DefaultValue(Experience.lan)]
        public Experience Experience
        {
            get { return _experience; }
            set { _experience = value; }
        }
        private Experience _experience = Experience.lan;


        [RegistryValueInfoAttribute("BmpCaching")]
        [CategoryAttribute("Experience")]
        [DescriptionAttribute("Use Bitmap Caching")]
        [DefaultValue(true)]
        public bool BitmapCaching
        {
            get { return _bmpCaching; }
            set { _bmpCaching = value; }
        }
        private bool _bmpCaching = true;


        [RegistryValueInfoAttribute("Accel")]
        [CategoryAttribute("Experience")]
        [DescriptionAttribute("Enable Graphics Acceleration")]
        [DefaultValue(true)]
        public bool GraphicsAcceleration
        {
            get { return _accel; }
            set { _accel = value; }
        }
        private bool _accel = true;


        [RegistryValueInfoAttribute("Flash")]
        [CategoryAttribute("Experience")]
        [DescriptionAttribute("Enable Flash Redirection")]
        [DefaultValue(true)]
        public bool FlashRedirection
        {
            get { return _flash; }
            set { _flash = value; }
        }
        private bool _flash = true;


        [RegistryValueInfoAttribute("MMR")]
        [CategoryAttribute("Experience")]
        [DescriptionAttribute("Enable Multimedia Redirection")]
        [DefaultValue(true)]
        public bool MultimediaRedirection
        {
            get { return _mmr; }
            set { _mmr = value; }
        }
        private bool _mmr = true;


        /// <summary>
        /// Empty text by default, and saved unencrypted under "App".
        /// </summary>
        [RegistryValueInfoAttribute("App")]
        [CategoryAttribute("Application/Desktop")]
        [DescriptionAttribute("Application or Desktop to start")]
        [DefaultValue("")]
        public string Application
        {
            get { return _app; }
            set { _app = value; }
        }
        private string _app = "";


        /// <summary>
        /// Leaves every field at its initializer value.
        /// </summary>
        public VworkspaceSettings()
        {
        }

        /// <summary>
        /// Assigns through the ConnectionName setter, so a null name is stored as null instead of
        /// the field's empty default.
        /// </summary>
        public VworkspaceSettings(string name)
        {
            ConnectionName = name;
        }

        /// <summary>
        /// MemberwiseClone copies every field. All of them are strings, numbers, bools or enums, so
        /// the copy shares no mutable object with the original.
        /// </summary>
        public object Clone()
        {
            return this.MemberwiseClone();
        }

        /// <summary>
        /// A null argument or one that is not a VworkspaceSettings gives false; otherwise the typed
        /// overload decides.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            VworkspaceSettings o = obj as VworkspaceSettings;

            if (o == null)
            {
                return false;
            }

            return Equals(o);
        }

        /// <summary>
        /// Compares property values in TypeDescriptor order and stops at the first mismatch. Two
        /// instances that differ only in Port, 80 against 443, return false at Port without
        /// checking later properties. Strings compare by content, so two separate strings with the
        /// same text match.
        /// </summary>
        public bool Equals(VworkspaceSettings other)
        {
            if (other == null)
            {
                return false;
            }

            foreach (PropertyDescriptor pi in TypeDescriptor.GetProperties(this))
            {
                if (!pi.GetValue(this).Equals(pi.GetValue(other)))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// The casts to object in the null test keep that check from calling this operator again.
        /// </summary>
        public static bool operator ==(VworkspaceSettings a, VworkspaceSettings b)
        {
            // if both are null or point to same object
            if (ReferenceEquals(a, b))
            {
                return true;
            }

            // if one is null but not both, then returns false
            if (((object)a == null) || ((object)b == null))
            {
                return false;
            }

            // use the actual Equals() implementation
            return a.Equals(b);
        }

        /// <summary>
        /// Defined as the negation of ==, so it shares that operator's null handling.
        /// </summary>
        public static bool operator !=(VworkspaceSettings a, VworkspaceSettings b)
        {
            return !(a == b);
        }
        
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>
        /// Object.ToString returns the full type name, not any of the settings.
        /// </summary>
        public override string ToString()
        {
            return base.ToString();
        }
    }
}
