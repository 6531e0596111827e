using System;
using System.Linq;

// Suppress warnings about how to correctly name variables.  This is because we are following how the mRemoteNGv2 program
// performs the storage.
#pragma warning disable IDE1006

namespace XMLRegKeyWrapper
{
    /// <summary>
    /// Instantiated when the user calls ReadXML or WriteXML using the XMLRegKeyWrapper class.
    /// 
    /// This class is where all of the RDP specific variables are named.  This is the main point
    /// in which XML reading and writing occurs where the program can just use the variable names
    /// inside this class in order to do its job.
    /// </summary>
    [XMLRegKeyWrapper.XMLConfigAttr("rdp", "RDP")]
    public class XMLValues_RDP
    {
        // The check box that specifies the connection as being an RDP connection
        public XMLCategoryAttribute CategoryType = new XMLCategoryAttribute("Application");

        // The connection name as it appears in the connection list window
        public XMLValueAttribute ConnectionName = new XMLValueAttribute() { Name = "connName", Description = "Connection name" };

        // Whether to use the general username/password/domain values
        public XMLValueAttribute UseCredentials = new XMLValueAttribute() { Name = "UseCred", Description = "Use Credentials checkbox", Type = "bool" };

        // The general username to use if UseCredentials is true
        public XMLValueAttribute Username = new XMLValueAttribute() { Name = "UserName", Description = "General username" };

        // The general password to use if UseCredentials is true
        public XMLValueAttribute Password = new XMLValueAttribute() { Name = "Password", Description = "General password",
            EncryptionType = new XMLRegKeyWrapper.XMLEncryptionType() { IsEncoded = true }
        };

        // The general domain to use if UseCredentials is true
        public XMLValueAttribute Domain = new XMLValueAttribute() { Name = "Domain", Description = "General domain" };

        // The description of the connection as it appears in the connection window
        public XMLValueAttribute Description = new XMLValueAttribute() { Name = "Description", Description = "Connection name" };

        // Whether to use the ldap login method to login with credentials
        public XMLValueAttribute LDAPLogin = new XMLValueAttribute() { Name = "ldaplogin", Description = "Use LDAP Login", Type = "bool" };

        // The command line arguments to use when deleting the connection
        public XMLValueAttribute DeleteCmdLineArgs = new XMLValueAttribute() { Name = "DeleteCmdLineArgs", Description = "Same value as Connection name/Description" };

        // The command line arguments to use when opening the properties of the connection
        public XMLValueAttribute PropertiesCmdLineArgs = new XMLValueAttribute() { Name = "PropertiesCmdLineArgs", Description = "Same value as Connection name/Description" };

        // The command line arguments to use when starting the connection
        public XMLValueAttribute StartCmdLineArgs = new XMLValueAttribute() { Name = "StartCmdLineArgs", Description = "Same value as Connection name/Description" };

        // TLS checkbox
        public XMLValueAttribute AllowTLS = new XMLValueAttribute() { Name = "AllowTLS", Description = "TLS checkbox", Type = "bool", };

        // NLA checkbox
        public XMLValueAttribute ForceNla = new XMLValueAttribute() { Name = "ForceNla", Description = "NLA checkbox" };

        /// <summary>
        /// The key uses an underscore form, "force_url", unlike the member name. Keep the exact
        /// string, because the key is matched as written.
        /// </summary>
        public XMLValueAttribute ForceURL = new XMLValueAttribute() { Name = "force_url", Description = "", Type = "bool" };

        public XMLValueAttribute Reconnect = new XMLValueAttribute() { Name = "reconnect", Description = "", Type = "bool" };

        /// <summary>
        /// Typed "int". Reconnect is the matching "bool" switch and is stored under its own key, so
        /// either one can be present without the other.
        /// </summary>
        public XMLValueAttribute ReconnectTime = new XMLValueAttribute() { Name = "reconnecttime", Description = "", Type = "int" };

        // RDP checkbox
        public XMLValueAttribute AllowRdpSecurity = new XMLValueAttribute() { Name = "AllowRdpSecurity", Description = "RDP checkbox", Type = "bool" };

        // Use server connection name for the connection.  If Option is "automatic" then this option is true.  Otherwise this option is false.
        public XMLValueAttribute Conntype = new XMLValueAttribute() { Name = "ctype", Description = "Server connection name for the connection" };

        // The connection name of the server
        public XMLValueAttribute ServerConnectionName = new XMLValueAttribute() { Name = "Server", Description = "Server connection name for the connection" };

        // "specify on connection" checkbox is turned off
        public XMLValueAttribute DefineOnConnect = new XMLValueAttribute() { Name = "DefineOnConnect", Description = "Specify on connection", Type = "bool" };

        /// <summary>
        /// The RdWeb group below holds web client options. The Name strings are the stored keys, so
        /// renaming one stops older saved connections from mapping to this member. Members can be
        /// renamed freely, but the key strings cannot.
        /// </summary>
        public XMLValueAttribute RdWebAutoOne = new XMLValueAttribute() { Name = "RdWebAutoOne", Description = "AutoConn if single", Type = "bool" };
        /// <summary>
        /// RdWebAutoOne and RdWebAutoFirst are separate "bool" keys, so both can be stored as true
        /// together.
        /// </summary>
        public XMLValueAttribute RdWebAutoFirst = new XMLValueAttribute() { Name = "RdWebAutoFirst", Description = "AutoConn first in list", Type = "bool" };
        /// <summary>
        /// Typed "bool" even though the description mentions a hostname. Only a flag is stored
        /// here.
        /// </summary>
        public XMLValueAttribute RdWebAutoHostName = new XMLValueAttribute() { Name = "RdWebAutoHostName", Description = "AutoConn hostname", Type = "bool" };
        /// <summary>
        /// The switch for RdWebAutoName, which holds the desktop name as text under its own key.
        /// </summary>
        public XMLValueAttribute RdWebAutoNameEnable = new XMLValueAttribute() { Name = "RdWebAutoNameEnable", Description = "AutoConn by name", Type = "bool" };
        public XMLValueAttribute RdWebAutoName = new XMLValueAttribute() { Name = "RdWebAutoName", Description = "Desktop name" };
        public XMLValueAttribute RdWebHideList = new XMLValueAttribute() { Name = "RdWebHideList", Description = "Hide resource list", Type = "bool" };
        public XMLValueAttribute RdWebCloseList = new XMLValueAttribute() { Name = "RdWebCloseList", Description = "Close list on exit", Type = "bool" };
        public XMLValueAttribute RdWebDomainHide = new XMLValueAttribute() { Name = "RdWebDomainHide", Description = "Hide Domain", Type = "bool" };
        public XMLValueAttribute RdWebDomainReadonly = new XMLValueAttribute() { Name = "RdWebDomainReadonly", Description = "ReadOnly Domain", Type = "bool" };
        /// <summary>
        /// No Type is set, so the certificate handling choice is kept as text.
        /// </summary>
        public XMLValueAttribute RdWebCertHandling = new XMLValueAttribute() { Name = "RdWebCertHandling", Description = "Server Certificate" };
        public XMLValueAttribute RdWebPersLogin = new XMLValueAttribute() { Name = "RdWebPersLogin", Description = "Persistent Login", Type = "bool" };
        public XMLValueAttribute RdWebIdleTmEnable = new XMLValueAttribute() { Name = "RdWebIdleTmEnable", Description = "Logoff at idle timeout", Type = "bool" };
        /// <summary>
        /// Typed "int" so the value is handled as a number. The companion flag RdWebIdleTmEnable is
        /// a separate "bool" key, so the timeout is stored even when the flag is off.
        /// </summary>
        public XMLValueAttribute RdWebIdleTimeout = new XMLValueAttribute() { Name = "RdWebIdleTimeout", Description = "Idle timeout", Type = "int" };
        public XMLValueAttribute RdWebDebug = new XMLValueAttribute() { Name = "RdWebDebug", Description = "Debug log", Type = "bool" };

        /// <summary>
        /// There is no Type here, so the display option is kept as text.
        /// </summary>
        public XMLValueAttribute Mode = new XMLValueAttribute() { Name = "Mode", Description = "Multi display options" };

        /// <summary>
        /// Color and Size set no Type, so their values stay as text. The same goes for Keyboard and
        /// Sound, whose Description is empty.
        /// </summary>
        public XMLValueAttribute Color = new XMLValueAttribute() { Name = "Color", Description = "Display colors" };
        /// <summary>
        /// No Type is set, so the screen size is held as text.
        /// </summary>
        public XMLValueAttribute Size = new XMLValueAttribute() { Name = "Size", Description = "Screen size" };
        public XMLValueAttribute Keyboard = new XMLValueAttribute() { Name = "Keyboard", Description = "" };
        public XMLValueAttribute Sound = new XMLValueAttribute() { Name = "Sound", Description = "" };
        /// <summary>
        /// The Map group below consists of "bool" flags, one key for each kind of local resource.
        /// </summary>
        public XMLValueAttribute MapLocalDrive = new XMLValueAttribute() { Name = "MapLocalDrive", Description = "", Type = "bool" };
        public XMLValueAttribute MapSC = new XMLValueAttribute() { Name = "MapSC", Description = "", Type = "bool" };
        public XMLValueAttribute MapDrives = new XMLValueAttribute() { Name = "MapDrives", Description = "", Type = "bool" };
        public XMLValueAttribute MapPrinters = new XMLValueAttribute() { Name = "MapPrinters", Description = "", Type = "bool" };
        public XMLValueAttribute MapLPTPorts = new XMLValueAttribute() { Name = "MapLPTPorts", Description = "", Type = "bool" };
        public XMLValueAttribute MapComPorts = new XMLValueAttribute() { Name = "MapComPorts", Description = "", Type = "bool" };
        /// <summary>
        /// SerialDevice and WinCOM set no Type and are kept as text, unlike the bool Map flags
        /// above them.
        /// </summary>
        public XMLValueAttribute SerialDevice = new XMLValueAttribute() { Name = "SerialDevice", Description = "" };
        public XMLValueAttribute WinCOM = new XMLValueAttribute() { Name = "WinCOM", Description = "" };
        /// <summary>
        /// The member is UseProgramOnConnect but the stored key is "UseProgram". ProgramCmdLineArg
        /// and WorkingDirectoryPath below also use short keys, "CmdLine" and "WorkingDir".
        /// </summary>
        public XMLValueAttribute UseProgramOnConnect = new XMLValueAttribute() { Name = "UseProgram", Description = "Use the specified program on connection", Type = "bool" };
        /// <summary>
        /// Stored under "CmdLine" with no Type, so it is kept as the plain text entered.
        /// </summary>
        public XMLValueAttribute ProgramCmdLineArg = new XMLValueAttribute() { Name = "CmdLine", Description = "Start program path and file name argument to run on connection" };
        public XMLValueAttribute WorkingDirectoryPath = new XMLValueAttribute() { Name = "WorkingDir", Description = "Start Program working directory folder" };
        public XMLValueAttribute EnableDesktopBackground = new XMLValueAttribute() { Name = "DesktopBackground", Description = "Enable desktop wallpaper", Type = "bool" };
        public XMLValueAttribute EnableDesktopComposition = new XMLValueAttribute() { Name = "DesktopComposition", Description = "Enable desktop composition", Type = "bool" };
        public XMLValueAttribute EnableFullWindowDrag = new XMLValueAttribute() { Name = "FullWindowDrag", Description = "Enable full window window drag", Type = "bool" };
        public XMLValueAttribute EnableMenuAnimations = new XMLValueAttribute() { Name = "MenuAnimations", Description = "Enable window animations", Type = "bool" };
        public XMLValueAttribute EnableWindowTheming = new XMLValueAttribute() { Name = "Theming", Description = "Enable window theming", Type = "bool" };
        public XMLValueAttribute EnableCompression = new XMLValueAttribute() { Name = "Compression", Description = "Enable data compression", Type = "bool" };
        public XMLValueAttribute EnableFontSmoothing = new XMLValueAttribute() { Name = "FontSmoothing", Description = "Enable font smoothing", Type = "bool" };
        public XMLValueAttribute EnableRemoteFx = new XMLValueAttribute() { Name = "RemoteFx", Description = "Enable RemoteFx", Type = "bool" };
        /// <summary>
        /// The member name and the stored key "GdiUseHw" differ. Code that reads the file sees only
        /// "GdiUseHw".
        /// </summary>
        public XMLValueAttribute EnableHardwareGaphicsRendering = new XMLValueAttribute() { Name = "GdiUseHw", Description = "Enable hardware graphics rendering", Type = "bool" };
        public XMLValueAttribute EnableBitmapCache = new XMLValueAttribute() { Name = "BitmapCache", Description = "Enable bitmap caching", Type = "bool" };
        public XMLValueAttribute EnableClipboard = new XMLValueAttribute() { Name = "Clipboard", Description = "Enable clipboard sharing", Type = "bool" };
        /// <summary>
        /// Stored under "Performance" with no Type, so the speed setting is kept as text rather
        /// than a number.
        /// </summary>
        public XMLValueAttribute ConnectionSpeedType = new XMLValueAttribute() { Name = "Performance", Description = "Connection speed" };

        // Graphics mode
        public XMLValueAttribute GraphicsMode = new XMLValueAttribute() { Name = "GraphicsMode", Description = "Graphics Mode" };

        /// <summary>
        /// The "bool" flags from here to ConnectionBar are independent keys. Storing one never sets
        /// or clears another.
        /// </summary>
        public XMLValueAttribute EnableIgnoreCertificates = new XMLValueAttribute() { Name = "IgnoreCertificates", Description = "Enable ignoring of certificates", Type = "bool" };

        /// <summary>
        /// ShutDownOnExit and RebootOnExit are separate keys, so both can be stored as true at
        /// once.
        /// </summary>
        public XMLValueAttribute EnableShutDownOnExit = new XMLValueAttribute() { Name = "ShutDownOnExit", Description = "Enable shutdown on exit", Type = "bool" };
        public XMLValueAttribute EnableRebootOnExit = new XMLValueAttribute() { Name = "RebootOnExit", Description = "Enable reboot on exit", Type = "bool" };
        public XMLValueAttribute ConnectionBar = new XMLValueAttribute() { Name = "ConnectionBar", Description = "Enable connection bar", Type = "bool" };
        /// <summary>
        /// As with force_url, the stored key "show_hostname" differs in case and form from the
        /// member name and must be kept exactly.
        /// </summary>
        public XMLValueAttribute ShowHostname = new XMLValueAttribute() { Name = "show_hostname", Description = "Show the hostname", Type = "bool" };
        public XMLValueAttribute Multimedia = new XMLValueAttribute() { Name = "Multimedia", Description = "Multimedia redirection", Type = "bool" };
        /// <summary>
        /// SoundSys and LogLevel set no Type and hold text values.
        /// </summary>
        public XMLValueAttribute SoundSys = new XMLValueAttribute() { Name = "SoundSys", Description = "Type of sound compression to use" };
        public XMLValueAttribute LogLevel = new XMLValueAttribute() { Name = "LogLevel", Description = "Current logging level" };
        /// <summary>
        /// The stored key is all lower case. Keys are written as given, so do not change their case
        /// to match the member name.
        /// </summary>
        public XMLValueAttribute UseGatewayCredsFromGeneralTab = new XMLValueAttribute() { Name = "usegatewaycredsfromgeneraltab", Description = "Use gateway credentials from the values in the general tab", Type = "bool" };
        /// <summary>
        /// The stored key "GatewayUserName" also appears on GatewayUserName further down. Any
        /// rename here must consider that second member.
        /// </summary>
        public XMLValueAttribute GatewayUsername = new XMLValueAttribute() { Name = "GatewayUserName", Description = "Gateway domain username" };
        /// <summary>
        /// The stored key "Useloadbalancer" has its own casing, separate from LoadBalancerInfo,
        /// which holds the balancer data as a string.
        /// </summary>
        public XMLValueAttribute EnableLoadBalancer = new XMLValueAttribute() { Name = "Useloadbalancer", Description = "Enable using a load balancer", Type = "bool" };
        /// <summary>
        /// The key "CertificateToFu" does not follow the member name. Look fields up by this
        /// string, not by the member name.
        /// </summary>
        public XMLValueAttribute AcceptCertificateOnFirstConnect = new XMLValueAttribute() { Name = "CertificateToFu", Description = "Accept the certificate on first connection", Type = "bool" };

        /// <summary>
        /// The connection description.
        /// 
        /// For RDP connections this is not used.  It is specific to connection type templates.
        /// </summary>
        public XMLValueAttribute ConnectionDescription = new XMLValueAttribute() { Name = "connDescription", Description = "connection template specific" };

        /// <summary>
        /// Whether the new connection to add as a connection connection type template is a normal connection or a folder connection.
        /// 
        /// For RDP connections this is not used.  It is specific to connection type templates.
        /// </summary>
        public XMLValueAttribute ConnectionIsConnection = new XMLValueAttribute() { Name = "connIsConnection", Description = "connection template specific" };

        /// <summary>
        /// The connection type for the new connection to create.  Needs to be one of the valid connection types.
        /// 
        /// For RDP connections this is not used.  It is specific to connection type templates.
        /// </summary>
        public XMLValueAttribute ConnectionType = new XMLValueAttribute() { Name = "connType", Description = "connection template specific" };

        /// <summary>
        /// The substitution to use for the connection name if the Use substitution option is selected for the Name property.
        /// 
        /// For RDP connections this is not used.  It is specific to connection type templates.
        /// </summary>
        public XMLValueAttribute ConnectionNameSubstitution = new XMLValueAttribute() { Name = "cNameSubstitution", Description = "connection template specific" };

        /// <summary>
        /// The file name to run the connection if the Connection method is ConnectIfIPex or ConnectIfURL.
        /// 
        /// For RDP connections this is not used.  It is specific to connection type templates.
        /// </summary>
        public XMLValueAttribute ConnectionCheckFile = new XMLValueAttribute() { Name = "connCheckFile", Description = "connection template specific" };

        /// <summary>
        /// The command to run when the mainForm runs the connect method to the new server type created.  This is the first command that gets run and 
        /// tends to be the launch executable.
        /// 
        /// For RDP connections this is not used.  It is specific to connection type templates.
        /// </summary>
        public XMLValueAttribute ConnectionStartCmd = new XMLValueAttribute() { Name = "connStartCmd", Description = "connection template specific" };

        /// <summary>
        /// The command line arguments to use when mainForm runs the connect method to the new server type created (the first command).
        /// 
        /// For RDP connections this is not used.  It is specific to connection type templates.
        /// </summary>
        public XMLValueAttribute ConnectionStartArgs = new XMLValueAttribute() { Name = "connStartArgs", Description = "connection template specific" };

        /// <summary>
        /// The command to run when the connection is being deleted.  This generally performs whatever action
        /// tears down the connection to the server.  If twoStep is present and true and the connection is connected, the connection
        /// will not be deleted but will issue a teardown command. Calling the method again will issue a delete command 
        /// 
        /// For RDP connections this is not used.  It is specific to connection type templates.
        /// </summary>
        public XMLValueAttribute ConnectionDeleteCmd = new XMLValueAttribute() { Name = "connDeleteCmd", Description = "connection template specific" };

        /// <summary>
        /// The command line arguments to use when mainForm runs the connect method to the new server type created (the first command).
        /// 
        /// For RDP connections this is not used.  It is specific to connection type templates.
        /// </summary>
        public XMLValueAttribute connDeleteArgs = new XMLValueAttribute() { Name = "connDeleteArgs", Description = "connection template specific" };

        /// <summary>
        /// The command to run when editing the parameters inside the new connection type creator.
        /// 
        /// For RDP connections this is not used.  It is specific to connection type templates.
        /// </summary>
        public XMLValueAttribute ConnectionEditCmd = new XMLValueAttribute() { Name = "connEditCmd", Description = "connection template specific" };

        /// <summary>
        /// The command line arguments to use when editing the parameters inside the new connection type creator.
        /// 
        /// For RDP connections this is not used.  It is specific to connection type templates.
        /// </summary>
        public XMLValueAttribute ConnectionEditArgs = new XMLValueAttribute() { Name = "connEditArgs", Description = "connection template specific" };

        /// <summary>
        /// The command to run when the connection is first created in the main form.  An example of this would be to create an
        /// SSH key file.
        /// 
        /// For RDP connections this is not used.  It is specific to connection type templates.
        /// </summary>
        public XMLValueAttribute ConnectionNewCmd = new XMLValueAttribute() { Name = "connNewCmd", Description = "connection template specific" };

        /// <summary>
        /// The command line arguments to use when the connection is first created in the main form.
        /// 
        /// For RDP connections this is not used.  It is specific to connection type templates.
        /// </summary>
        public XMLValueAttribute ConnectionNewArgs = new XMLValueAttribute() { Name = "connNewArgs", Description = "connection template specific" };

        /// <summary>
        /// The icon to use to indicate the new connection type entry in the main tree.  The icon resides in the mRemoteNG/Images/Resources/ folder.
        /// 
        /// For RDP connections this is not used.  It is specific to connection type templates.
        /// </summary>
        public XMLValueAttribute ConnectionIcon = new XMLValueAttribute() { Name = "connIcon", Description = "connection template specific" };

        /// <summary>
        /// The WVD Feed type, enables the hotfix dev release for WVD fetching:
        /// 
        /// wvd_hf
        /// </summary>
        public XMLValueAttribute WvdFeedType = new XMLValueAttribute() { Name = "WvdFeedType", Description = "" };
        /// <summary>
        /// Like WvdFeedType above, this sets no Type and holds text.
        /// </summary>
        public XMLValueAttribute WvdCustomFeed = new XMLValueAttribute() { Name = "WvdCustomFeed", Description = "" };
        /// <summary>
        /// The "cache_" prefix is part of the stored key. Keep it exactly as written.
        /// </summary>
        public XMLValueAttribute cache_Username = new XMLValueAttribute() { Name = "cache_Username", Description = "", Type = "bool" };
        /// <summary>
        /// The Wvd group mirrors the RdWeb group's keys under a "Wvd" prefix. Each pair is stored
        /// separately, so a change to one does not update the other.
        /// </summary>
        public XMLValueAttribute WvdWindowMode = new XMLValueAttribute() { Name = "WvdWindowMode", Description = "" };
        public XMLValueAttribute WvdMonitors = new XMLValueAttribute() { Name = "WvdMonitors", Description = "" };
        public XMLValueAttribute WvdAutoOne = new XMLValueAttribute() { Name = "WvdAutoOne", Description = "", Type = "bool" };
        public XMLValueAttribute WvdAutoNameEnable = new XMLValueAttribute() { Name = "WvdAutoNameEnable", Description = "", Type = "bool" };
        public XMLValueAttribute WvdAutoName = new XMLValueAttribute() { Name = "WvdAutoName", Description = "" };
        public XMLValueAttribute WvdHideList = new XMLValueAttribute() { Name = "WvdHideList", Description = "", Type = "bool" };
        public XMLValueAttribute WvdCloseList = new XMLValueAttribute() { Name = "WvdCloseList", Description = "", Type = "bool" };
        public XMLValueAttribute WvdDomainHide = new XMLValueAttribute() { Name = "WvdDomainHide", Description = "", Type = "bool" };
        public XMLValueAttribute WvdDomainReadonly = new XMLValueAttribute() { Name = "WvdDomainReadonly", Description = "", Type = "bool" };
        public XMLValueAttribute WvdIdleTmEnable = new XMLValueAttribute() { Name = "WvdIdleTmEnable", Description = "", Type = "bool" };
        /// <summary>
        /// Typed "int". WvdIdleTmEnable is its separate "bool" switch, as with the RdWeb idle pair.
        /// </summary>
        public XMLValueAttribute WvdIdleTimeout = new XMLValueAttribute() { Name = "WvdIdleTimeout", Description = "", Type = "int" };
        public XMLValueAttribute WvdAllowPasswordChange = new XMLValueAttribute() { Name = "WvdAllowPasswordChange", Description = "", Type = "bool" };
        /// <summary>
        /// The URL and proxy address set no Type and are kept as text.
        /// </summary>
        public XMLValueAttribute WvdPasswordChangeUrl = new XMLValueAttribute() { Name = "WvdPasswordChangeUrl", Description = "" };
        public XMLValueAttribute WvdProxyAddress = new XMLValueAttribute() { Name = "WvdProxyAddress", Description = "" };

        /// <summary>
        /// This is a "bool" flag stored under the key "Microphone", separate from the Sound and
        /// SoundSys text values.
        /// </summary>
        public XMLValueAttribute Microphone = new XMLValueAttribute() { Name = "Microphone", Description = "", Type = "bool" };

        /// <summary>
        /// The gateway keys from here down are separate from the Gateway* fields higher up.
        /// useRDGateway and useGeneralCreds keep their lower case first letters as stored.
        /// </summary>
        public XMLValueAttribute useRDGateway = new XMLValueAttribute() { Name = "useRDGateway", Description = "", Type = "bool" };

        /// <summary>
        /// The server address sets no Type and is kept as text.
        /// </summary>
        public XMLValueAttribute GatewayServer = new XMLValueAttribute() { Name = "GatewayServer", Description = "" };

        /// <summary>
        /// This is a different key from usegatewaycredsfromgeneraltab above. Both are "bool" and
        /// are stored independently.
        /// </summary>
        public XMLValueAttribute useGeneralCreds = new XMLValueAttribute() { Name = "useGeneralCreds", Description = "", Type = "bool" };

        /// <summary>
        /// The domain sets no Type and is kept as text. The password beside it is the encoded
        /// field.
        /// </summary>
        public XMLValueAttribute GatewayDomain = new XMLValueAttribute() { Name = "GatewayDomain", Description = "" };

        /// <summary>
        /// Stored encoded, as Password is. These are the only two fields here that set an
        /// EncryptionType, so any new secret field needs the same IsEncoded setting or it will be
        /// written as plain text.
        /// </summary>
        public XMLValueAttribute GatewayPassword = new XMLValueAttribute()
        {
            Name = "GatewayPassword",
            Description = "Gateway domain password",
            EncryptionType = new XMLRegKeyWrapper.XMLEncryptionType() { IsEncoded = true }
        };

        /// <summary>
        /// This field's Name is the same string as GatewayUsername's Name above, "GatewayUserName",
        /// so both members point at one stored key. Renaming either key changes which stored value
        /// that member maps to, so keep the two in step.
        /// </summary>
        public XMLValueAttribute GatewayUserName = new XMLValueAttribute() { Name = "GatewayUserName", Description = "" };

        /// <summary>
        /// The load balancer data is text, stored separately from the Useloadbalancer flag.
        /// </summary>
        public XMLValueAttribute LoadBalancerInfo = new XMLValueAttribute() { Name = "LoadBalancerInfo", Description = "" };

        /// <summary>
        /// Gateway Transport Mode
        /// </summary>
        public XMLValueAttribute GWTransport = new XMLValueAttribute() { Name = "GWTransport", Description = "" };

        /// <summary>
        /// Gateway Application Bypass
        /// </summary>
        public XMLValueAttribute GWBypass = new XMLValueAttribute() { Name = "GWBypass", Description = "", Type = "bool" };
    }
}
