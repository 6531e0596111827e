/*
 * Declares the settings schema for the configuration that XMLConfigAttr tags with the key
 * "citrix". It holds a CategoryType marker and then one public XMLValueAttribute field per
 * setting. Each field is built with an object initializer that sets its key string in Name and,
 * where given, a Description, a Type of "bool", "int" or "array", the ValuePassedAsBase64 flag or
 * an EncryptionType. The class has no methods and carries only data. Its fields are instance
 * fields, not static, so each instance gets its own set of these objects. Two keys,
 * "imprivata_scalturl" and "imprivata_scaltlogin", are each declared by two different fields.
 */
using System;
using System.Threading;

namespace XMLRegKeyWrapper
{
    /// <summary>
    /// XMLConfigAttr takes a lowercase key first and a display label second; each XMLValues_ class
    /// shown carries one, keyed "citrix", "clientvnc", "firefox", "imprivata" and "openoffice".
    /// </summary>
    [XMLConfigAttr("citrix", "Citrix")]
    public class XMLValues_Citrix
    {

        /// <summary>
        /// Unlike the settings below, CategoryType is an XMLCategoryAttribute built through its
        /// constructor argument; all five XMLValues_ classes pass the same "Application" value.
        /// </summary>
        public XMLCategoryAttribute CategoryType = new XMLCategoryAttribute("Application");
        /// <summary>
        /// ConnectionType sets no Type, so it keeps the XMLValueAttribute default, while
        /// ConnectionTypeList just below is marked "array"; the single value and the list therefore
        /// sit under two separate keys, "connectiontype" and "connectiontypelist".
        /// </summary>
        public XMLValueAttribute ConnectionType = new XMLValueAttribute()
        {
            Name = "connectiontype",
            Description = "Server connection type for the Citrix global settings"
        };
        public XMLValueAttribute ConnectionTypeList = new XMLValueAttribute()
        {
            Name = "connectiontypelist",
            Type = "array"
        };
        /// <summary>
        /// ServerAddress and ServerAddressList repeat the single-plus-array pairing; the list key
        /// is spelled "serveraddressList" with a capital L and is kept exactly as written, unlike
        /// the all-lowercase keys around it.
        /// </summary>
        public XMLValueAttribute ServerAddress = new XMLValueAttribute()
        {
            Name = "server",
            Description = "Server address for the Citrix global settings"
        };
        public XMLValueAttribute ServerAddressList = new XMLValueAttribute()
        {
            Name = "serveraddressList",
            Type = "array",
        };

        /// <summary>
        /// ConnName sets ValuePassedAsBase64 and no Description; only it and ResetURL set that flag
        /// in this class, and the "connName" fields in XMLValues_ClientVNC, XMLValues_Firefox and
        /// XMLValues_OpenOffice do not set it.
        /// </summary>
        public XMLValueAttribute ConnName = new XMLValueAttribute()
        {
            Name = "connName",
            ValuePassedAsBase64 = true
        };
        public XMLValueAttribute DesktopApplication = new XMLValueAttribute()
        {
            Name = "desktopapplication",
            Description = "Desktop application name"
        };
        /// <summary>
        /// From here on, toggles carry Type "bool"; the Type string is set field by field, so a new
        /// toggle written without it stays at the default Type rather than "bool".
        /// </summary>
        public XMLValueAttribute EnableHardwareDecoding = new XMLValueAttribute()
        {
            Name = "enablehwdecoding",
            Description = "Enable hardware decoding for the Citrix global settings",
            Type = "bool"
        };
        public XMLValueAttribute EnableKioskmode = new XMLValueAttribute()
        {
            Name = "kioskmode",
            Description = "Enable kiosk mode for the Citrix global settings",
            Type = "bool"
        };
        public XMLValueAttribute HideDecorations = new XMLValueAttribute()
        {
            Name = "hidedecorations",
            Description = "Hide decorations for the Citrix global settings",
            Type = "bool"
        };

        /// <summary>
        /// DebugOutput uses key "debugoutput", distinct from DebugLog's "debugLog" further down, so
        /// the two are separate entries even though both describe debug output.
        /// </summary>
        public XMLValueAttribute DebugOutput = new XMLValueAttribute()
        {
            Name = "debugoutput",
            Description = "Enable debug output for the Citrix global settings",
            Type = "bool"
        };
        public XMLValueAttribute ForceURL = new XMLValueAttribute()
        {
            Name = "force_url",
            Description = "Force to use the specified URL",
            Type = "bool"
        };
        /// <summary>
        /// AutoLaunchURL, unlike ForceURL above, sets no Description, so that property stays at its
        /// default.
        /// </summary>
        public XMLValueAttribute AutoLaunchURL = new XMLValueAttribute()
        {
            Name = "autolaunch_url",
            Type = "bool"
        };
        /// <summary>
        /// This and several later fields write new XMLValueAttribute { ... } without parentheses;
        /// C# treats that as a call to the parameterless constructor, the same as the () form used
        /// elsewhere.
        /// </summary>
        public XMLValueAttribute PreferredConferencing = new XMLValueAttribute
        {
            Name = "preferred_conf",
            Description = "Select preferred conferencing"
        };
        /// <summary>
        /// The Ss-prefixed keys keep the field names' capitalisation; SsFullscreenMode,
        /// SsSessionWindowedMode and SsAllowAudioInput are "int", SsAutostart sets no Type, and the
        /// other five are "bool". None of the nine sets a Description.
        /// </summary>
        public XMLValueAttribute SsFullscreenMode = new XMLValueAttribute
        {
            Name = "SsFullscreenMode",
            Type = "int"
        };
        public XMLValueAttribute SsSessionWindowedMode = new XMLValueAttribute
        {
            Name = "SsSessionWindowedMode",
            Type = "int"
        };
        public XMLValueAttribute SsReconnectOnLogon = new XMLValueAttribute
        {
            Name = "SsReconnectOnLogon",
            Type = "bool"
        };
        public XMLValueAttribute SsReconnectOnLaunchOrRefresh = new XMLValueAttribute
        {
            Name = "SsReconnectOnLaunchOrRefresh",
            Type = "bool"
        };
        public XMLValueAttribute SsAllowAudioInput = new XMLValueAttribute
        {
            Name = "SsAllowAudioInput",
            Type = "int"
        };
        public XMLValueAttribute SsSelfSelection = new XMLValueAttribute
        {
            Name = "SsSelfSelection",
            Type = "bool"
        };
        /// <summary>
        /// SsAutostart is the only Ss field without a Type, so it keeps the XMLValueAttribute
        /// default instead of "bool" or "int".
        /// </summary>
        public XMLValueAttribute SsAutostart = new XMLValueAttribute
        {
            Name = "SsAutostart"
        };
        public XMLValueAttribute SsPreferences = new XMLValueAttribute
        {
            Name = "SsPreferences",
            Type = "bool"
        };
        public XMLValueAttribute SsCloseOnExit = new XMLValueAttribute
        {
            Name = "SsCloseOnExit",
            Type = "bool"
        };
        /// <summary>
        /// ReconnAtLogin's key "reconnatlogin" differs from "SsReconnectOnLogon" above, so the two
        /// are independent entries.
        /// </summary>
        public XMLValueAttribute ReconnAtLogin = new XMLValueAttribute()
        {
            Name = "reconnatlogin",
            Description = "Enable or disable reconnection at login",
            Type = "bool"
        };
        /// <summary>
        /// The six AutoConnect fields each have their own "bool" key; nothing in this class ties
        /// them together or makes one exclude another.
        /// </summary>
        public XMLValueAttribute AutoConnectIfSingleDesktop = new XMLValueAttribute()
        {
            Name = "autoconnifsingle",
            Description = "Enable or disable autoconnection if single desktop",
            Type = "bool"
        };
        public XMLValueAttribute AutoConnectFavoriteDesktop = new XMLValueAttribute()
        {
            Name = "autoconnfavdesktop",
            Description = "Enable or disable autoconnection of favorite desktop",
            Type = "bool"
        };
        public XMLValueAttribute AutoConnectFavaoritApplication = new XMLValueAttribute()
        {
            Name = "autoconnfavapp",
            Description = "Enable or disable autoconnection of favorite app",
            Type = "bool"
        };
        public XMLValueAttribute AutoConnectFirstInList = new XMLValueAttribute()
        {
            Name = "autoconnfirstinlist",
            Description = "Enable or disable autoconnection of first in list",
            Type = "bool"
        };
        public XMLValueAttribute AutoConnectHostname = new XMLValueAttribute()
        {
            Name = "autoconnhostname",
            Description = "Enable or disable autoconnection by hostname",
            Type = "bool"
        };
        public XMLValueAttribute AutoConnectByName = new XMLValueAttribute()
        {
            Name = "autoconnbyname",
            Description = "Enable or disable autoconnection by desktop name",
            Type = "bool"
        };
        public XMLValueAttribute HDXOverUDP = new XMLValueAttribute()
        {
            Name = "hdx_over_udp",
            Description = "HDX over UDP:",
            Type = "bool"
        };

        /// <summary>
        /// DesktopName is a plain string value with no Type, held apart from the "autoconnbyname"
        /// toggle above it.
        /// </summary>
        public XMLValueAttribute DesktopName = new XMLValueAttribute()
        {
            Name = "desktopname",
            Description = "Specify the desktop name"
        };
        public XMLValueAttribute HideResourceList = new XMLValueAttribute()
        {
            Name = "hideresourcelist",
            Description = "Enable or disable hide resource list",
            Type = "bool"
        };

        public XMLValueAttribute CloseListOnExit = new XMLValueAttribute()
        {
            Name = "closelistonexit",
            Description = "Enable or disable close list on exit",
            Type = "bool"
        };
        /// <summary>
        /// PasswordChangeServer is declared as a "bool" flag, not a string; the string server
        /// entries are ServerName ("servername") below and ServerAddress ("server") above.
        /// </summary>
        public XMLValueAttribute PasswordChangeServer = new XMLValueAttribute()
        {
            Name = "passwordchangeserver",
            Description = "Enable or disable password change server",
            Type = "bool"
        };
        public XMLValueAttribute ServerName = new XMLValueAttribute()
        {
            Name = "servername",
            Description = "Specify the server name"
        };
        /// <summary>
        /// Hidedomain and ReadOnlyDomain are two separate "bool" keys; LoginDomain further down
        /// holds the domain string itself.
        /// </summary>
        public XMLValueAttribute Hidedomain = new XMLValueAttribute()
        {
            Name = "hidedomain",
            Description = "Enable or disable hide domain",
            Type = "bool"
        };
        public XMLValueAttribute ReadOnlyDomain = new XMLValueAttribute()
        {
            Name = "readonlydomain",
            Description = "Enable or disable read only domain",
            Type = "bool"
        };
        /// <summary>
        /// ServerCertificateAction sets no Type and lists no allowed actions, so nothing in this
        /// class limits which string it may hold; SCRemoveAction and LogoffAction below follow the
        /// same pattern.
        /// </summary>
        public XMLValueAttribute ServerCertificateAction = new XMLValueAttribute()
        {
            Name = "servercert",
            Description = "Specify action to take on invalid server certificate"
        };
        public XMLValueAttribute PersistentLogin = new XMLValueAttribute()
        {
            Name = "persistentlogin",
            Description = "Enable or disable persistent login",
            Type = "bool"
        };
        /// <summary>
        /// LogoffAtIdle is the "bool" switch and IdleTimeout the "int" amount; no unit for the
        /// timeout is stated in this class.
        /// </summary>
        public XMLValueAttribute LogoffAtIdle = new XMLValueAttribute()
        {
            Name = "logoffatidle",
            Description = "Enable or disable logoff at idle timeout",
            Type = "bool"
        };
        public XMLValueAttribute IdleTimeout = new XMLValueAttribute()
        {
            Name = "idletimeout",
            Description = "Specify idle timeout value",
            Type = "int"
        };
        public XMLValueAttribute UserAgent = new XMLValueAttribute()
        {
            Name = "useragent",
            Description = "Specify user agent"
        };
        public XMLValueAttribute DebugLog = new XMLValueAttribute()
        {
            Name = "debugLog",
            Description = "Enable or disable debug log",
            Type = "bool"
        };
        /// <summary>
        /// PnaApiDelay is declared as "int" even though its Description marks it as a placeholder.
        /// </summary>
        public XMLValueAttribute PnaApiDelay = new XMLValueAttribute
        {
            Name = "PnaApiDelay",
            Description = "Not used, placeholder",
            Type = "int"
        };

        /// <summary>
        /// The Imprivata_ fields reuse key strings from XMLValues_Imprivata. Every key of that
        /// class except "imprivata_server" reappears here, and this class adds "imprivata_ctxapi",
        /// "imprivata_scaltlogin" and "imprivata_scalturl". For some keys the two classes give
        /// different Descriptions.
        /// </summary>
        public XMLValueAttribute Imprivata_Use = new XMLValueAttribute()
        {
            Name = "use_imprivata",
            Description = "Use the telveNia Imprivata Login",
            Type = "bool"
        };
        public XMLValueAttribute Imprivata_RejectUntrusted = new XMLValueAttribute
        {
            Name = "reject_imprivata",
            Description = "Abort connection if server certificate is not valid",
            Type = "bool"
        };
        public XMLValueAttribute Imprivata_Debug = new XMLValueAttribute
        {
            Name = "debug_imprivata",
            Description = "Enable debugging for Imprivata",
            Type = "bool"
        };
        public XMLValueAttribute Imprivata_PasswordText = new XMLValueAttribute()
        {
            Name = "imprivata_passwordtext",
            Description = "Login screen prompt for password based primary authentication"
        };
        public XMLValueAttribute Imprivata_ProxCardText = new XMLValueAttribute()
        {
            Name = "imprivata_proxcardtext",
            Description = "Login screen prompt for password based primary authentication"
        };

        public XMLValueAttribute Imprivata_PasswordHelpText = new XMLValueAttribute()
        {
            Name = "imprivata_passwordhelp",
            Description = "Password self-service prompt"
        };
        /// <summary>
        /// The key ends in "scaspx", not the field name's "SCAsPC"; it matches imprivata_scaspx in
        /// XMLValues_Imprivata.
        /// </summary>
        public XMLValueAttribute Imprivata_SCAsPC = new XMLValueAttribute()
        {
            Name = "imprivata_scaspx",
            Description = "Use Smart Cards as proximity cards",
            Type = "bool"
        };

        public XMLValueAttribute Imprivata_VC = new XMLValueAttribute
        {
            Name = "imprivata_vc",
            Description = "Enable/Disable Citrix Virtual Channel",
            Type = "bool"
        };
        public XMLValueAttribute Imprivata_DOL = new XMLValueAttribute
        {
            Name = "imprivata_dol",
            Description = "Disconnect on lock",
            Type = "bool"
        };
        public XMLValueAttribute Imprivata_LOR = new XMLValueAttribute
        {
            Name = "imprivata_lor",
            Description = "Lock on card removal",
            Type = "bool"
        };

        /// <summary>
        /// Imprivata_CTXApi's key "imprivata_ctxapi" has no counterpart in XMLValues_Imprivata.
        /// </summary>
        public XMLValueAttribute Imprivata_CTXApi = new XMLValueAttribute
        {
            Name = "imprivata_ctxapi",
            Description = "Enable/Didable using the direct Citrix API",
            Type = "bool"
        };
        /// <summary>
        /// Imprivata_TPBCount and Imprivata_LPBCount set no Type, the same as their counterparts in
        /// XMLValues_Imprivata, so they keep the XMLValueAttribute default rather than "int".
        /// </summary>
        public XMLValueAttribute Imprivata_TPBCount = new XMLValueAttribute
        {
            Name = "imprivata_tpbcount",
            Description = "Citrix/RFIDeas proximity card reader: Wiegand trailing parity bit count to be stripped"
        };
        public XMLValueAttribute Imprivata_LPBCount = new XMLValueAttribute
        {
            Name = "imprivata_lpbcount",
            Description = "Imprivata/RFIDeas proximity card reader: Wiegand leading parity bit count to be stripped"
        };

        public XMLValueAttribute Imprivata_LockedText = new XMLValueAttribute()
        {
            Name = "imprivata_lockedtext",
            Description = "Screen prompt for session locked"
        };
        public XMLValueAttribute Imprivata_UnlockText = new XMLValueAttribute()
        {
            Name = "imprivata_unlocktext",
            Description = "Screen prompt to unlock session"
        };

        public XMLValueAttribute Imprivata_RedirPCSC = new XMLValueAttribute
        {
            Name = "imprivata_redirpcsc",
            Description = "Redirect Imprivata MFR75"
        };
        /// <summary>
        /// Imprivata_ScaltLogin shares its key "imprivata_scaltlogin" with ImprivataScaltLogin
        /// further down, and Imprivata_ScaltURL shares "imprivata_scalturl" with ImprivataScaltURL.
        /// Each pair has the same Type but different Descriptions, so two fields in this class
        /// carry each of those keys.
        /// </summary>
        public XMLValueAttribute Imprivata_ScaltLogin = new XMLValueAttribute
        {
            Name = "imprivata_scaltlogin",
            Description = "NetID Smert Card login",
            Type = "bool"
        };
        public XMLValueAttribute Imprivata_ScaltURL = new XMLValueAttribute
        {
            Name = "imprivata_scalturl",
            Description = "NetID Citrix URL"
        };

        /// <summary>
        /// LoginUsername and LoginDomain are plain strings with no Type; of the three login
        /// credential fields, only LoginPassword carries an EncryptionType.
        /// </summary>
        public XMLValueAttribute LoginUsername = new XMLValueAttribute()
        {
            Name = "loginusername",
            Description = "Specify the user credentials"
        };
        /// <summary>
        /// LoginPassword and ProxyPassword are the only fields in this class with an
        /// EncryptionType. Each builds its own XMLEncryptionType with IsEncoded = true, so the two
        /// never share one object. That setting is distinct from the ValuePassedAsBase64 flag used
        /// on ConnName and ResetURL.
        /// </summary>
        public XMLValueAttribute LoginPassword = new XMLValueAttribute()
        {
            Name = "loginpassword",
            Description = "Specify the user credentials",
            EncryptionType = new XMLEncryptionType
            {
                IsEncoded = true
            }
        };
        public XMLValueAttribute LoginDomain = new XMLValueAttribute()
        {
            Name = "logindomain",
            Description = "Specify the domain for the Citrix server"
        };
        /// <summary>
        /// UseSCLogin and CertSCLogin are separate "bool" keys; nothing here makes the certificate
        /// mode depend on the first being on.
        /// </summary>
        public XMLValueAttribute UseSCLogin = new XMLValueAttribute()
        {
            Name = "usesclogin",
            Description = "Use the smart card as the login mechanism",
            Type = "bool"
        };
        public XMLValueAttribute CertSCLogin = new XMLValueAttribute()
        {
            Name = "certsclogin",
            Description = "Use certificates with the smart card as the login mechanism",
            Type = "bool"
        };

        public XMLValueAttribute SCRemoveAction = new XMLValueAttribute()
        {
            Name = "scremove",
            Description = "Action to take when smart card is removed while in session"
        };
        public XMLValueAttribute LDAPLogin = new XMLValueAttribute()
        {
            Name = "ldaplogin",
            Description = "Use LDAP credentials",
            Type = "bool"
        };
        public XMLValueAttribute ResetPassword = new XMLValueAttribute()
        {
            Name = "reset_password",
            Description = "Enables user access to a web page for resetting their password",
            Type = "bool"
        };
        /// <summary>
        /// Like ConnName, ResetURL sets ValuePassedAsBase64 and no Type; ResetPassword just above
        /// is the "bool" that its Description ties to a reset page.
        /// </summary>
        public XMLValueAttribute ResetURL = new XMLValueAttribute()
        {
            Name = "reset_url",
            Description = "Reset password URL",
            ValuePassedAsBase64 = true
        };
        public XMLValueAttribute LogoffAction = new XMLValueAttribute()
        {
            Name = "logoffaction",
            Description = "Specify the logoff action to perform"
        };

        /// <summary>
        /// Of the proxy fields, UseProxy is the "bool" switch, ProxyPort alone is "int" and
        /// ProxyPassword is the encoded one. ProxyType, ProxyHost, ProxyUsername and
        /// ProxyExclusionList keep the default Type.
        /// </summary>
        public XMLValueAttribute UseProxy = new XMLValueAttribute()
        {
            Name = "useproxy",
            Description = "Specify to use the a proxy when connecting",
            Type = "bool"
        };
        public XMLValueAttribute ProxyType = new XMLValueAttribute()
        {
            Name = "proxytype",
            Description = "Specify the type of proxy to use"
        };
        public XMLValueAttribute ProxyHost = new XMLValueAttribute()
        {
            Name = "proxyhost",
            Description = "Specify the host of the proxing server"
        };
        public XMLValueAttribute ProxyPort = new XMLValueAttribute()
        {
            Name = "proxyport",
            Description = "Specify the port of the proxing server",
            Type = "int"
        };
        public XMLValueAttribute ProxyUsername = new XMLValueAttribute()
        {
            Name = "proxyusername",
            Description = "Specify the proxy user credentials"
        };
        public XMLValueAttribute ProxyPassword = new XMLValueAttribute()
        {
            Name = "proxypassword",
            Description = "Specify the proxy user credentials",
            EncryptionType = new XMLEncryptionType
            {
                IsEncoded = true
            }
        };
        /// <summary>
        /// ProxyExclusionList is declared as one value with no Type, not as "array" like
        /// ConnectionTypeList and ServerAddressList.
        /// </summary>
        public XMLValueAttribute ProxyExclusionList = new XMLValueAttribute()
        {
            Name = "proxyexclusion",
            Description = "Specify the proxy exclusion list"
        };
        public XMLValueAttribute UseproxyFlash = new XMLValueAttribute()
        {
            Name = "useproxyflash",
            Description = "Specify the proxy for Flash",
            Type = "bool"
        };
        /// <summary>
        /// The key is spelled "enablereconnection", so the field name's spelling does not carry
        /// over. ReconnectionDelay and ReconnectionRetries beside it are "int" with no unit or
        /// range stated.
        /// </summary>
        public XMLValueAttribute EnableReonnection = new XMLValueAttribute()
        {
            Name = "enablereconnection",
            Description = "Specify the session reconnection setting",
            Type = "bool"
        };
        public XMLValueAttribute ReconnectionDelay = new XMLValueAttribute()
        {
            Name = "reconnectiondelay",
            Description = "Specify the session reconnection delay",
            Type = "int"
        };
        public XMLValueAttribute ReconnectionRetries = new XMLValueAttribute()
        {
            Name = "reconnectionretries",
            Description = "Specify the session reconnection retries",
            Type = "int"
        };
        public XMLValueAttribute FontSmoothing = new XMLValueAttribute()
        {
            Name = "fontsmoothing",
            Description = "Specify to use font smoothing",
            Type = "bool"
        };

        /// <summary>
        /// HDXFlashRedirect holds a redirection type as a string with no Type, while the
        /// neighbouring HDXServerfetching and HDXClientcaching are "bool".
        /// </summary>
        public XMLValueAttribute HDXFlashRedirect = new XMLValueAttribute()
        {
            Name = "hdxflashredirect",
            Description = "Specify the Flash redirection type"
        };
        public XMLValueAttribute HDXServerfetching = new XMLValueAttribute()
        {
            Name = "hdxserverfetching",
            Description = "Specify to use server fetching",
            Type = "bool"
        };

        public XMLValueAttribute HDXClientcaching = new XMLValueAttribute()
        {
            Name = "hdxclientcaching",
            Description = "Specify to use server caching",
            Type = "bool"
        };

        /// <summary>
        /// BrowserRedirection keeps a capitalised key, unlike the all-lowercase keys around it, and
        /// the string is used exactly as written.
        /// </summary>
        public XMLValueAttribute BrowserRedirection = new XMLValueAttribute
        {
            Name = "BrowserRedirection",
            Description = "Browser Redirection. Citrix Receiver for Linux minimum version 13.9",
            Type = "bool"
        };

        public XMLValueAttribute ClientAudio = new XMLValueAttribute()
        {
            Name = "clientaudio",
            Description = "Specify to use client audio",
            Type = "bool"
        };
        public XMLValueAttribute SpeedScreen = new XMLValueAttribute()
        {
            Name = "speedscreen",
            Description = "Specify to use speed screen",
            Type = "bool"
        };
        public XMLValueAttribute EnableOSS = new XMLValueAttribute()
        {
            Name = "enableoss",
            Description = "Enable/Disabel OSS for llegacy support",
            Type = "bool"
        };
        public XMLValueAttribute SessionReliability = new XMLValueAttribute()
        {
            Name = "sessionreliability",
            Description = "ENable/Disable session reliability",
            Type = "bool"
        };
        /// <summary>
        /// ScrollingDelay is the only "int" between ClientAudio and ClientDriveMapping; no unit is
        /// stated.
        /// </summary>
        public XMLValueAttribute ScrollingDelay = new XMLValueAttribute()
        {
            Name = "scrollingdelay",
            Description = "Set the delay for scolling",
            Type = "int"
        };
        public XMLValueAttribute DisableXrender = new XMLValueAttribute()
        {
            Name = "disablexrender",
            Description = "Enable/Disable XRender",
            Type = "bool"
        };
        public XMLValueAttribute CDROMForXenapp = new XMLValueAttribute()
        {
            Name = "cdromforxenapp",
            Description = "Enable/Disable CDROM support",
            Type = "bool"
        };
        public XMLValueAttribute ShowConnectionBar = new XMLValueAttribute()
        {
            Name = "showconnectionbar",
            Description = "Enable/Disable showing the connection bar",
            Type = "bool"
        };
        public XMLValueAttribute USBRedirection = new XMLValueAttribute()
        {
            Name = "usbredirection",
            Description = "Enable/Disable directing USB devices",
            Type = "bool"
        };
        /// <summary>
        /// SessionEndKey and SystemLogging are strings with no Type; the hotkey format and the
        /// logging levels are not defined in this class.
        /// </summary>
        public XMLValueAttribute SessionEndKey = new XMLValueAttribute()
        {
            Name = "sessionendkey",
            Description = "Specify the hotkey to use to disconnect"
        };
        public XMLValueAttribute SystemLogging = new XMLValueAttribute()
        {
            Name = "syslogging",
            Description = "Specify logging level"
        };
        public XMLValueAttribute ShowHostname = new XMLValueAttribute()
        {
            Name = "showhostname",
            Description = "Enable/Disable show hostname",
            Type = "bool"
        };
        /// <summary>
        /// ClientDriveMapping names its expected values only in the Description text; the
        /// declaration sets no Type that would restrict them.
        /// </summary>
        public XMLValueAttribute ClientDriveMapping = new XMLValueAttribute()
        {
            Name = "clientdrivemapping",
            Description = "Client drive mapping type (default/disabled)"
        };
        /// <summary>
        /// The udp_audio fields use the key text as the field name; udp_audio is "bool", while both
        /// port fields set no Type, unlike ProxyPort, which is "int".
        /// </summary>
        public XMLValueAttribute udp_audio = new XMLValueAttribute()
        {
            Name = "udp_audio",
            Description = "",
            Type = "bool"
        };
        public XMLValueAttribute udp_audio_port_high = new XMLValueAttribute()
        {
            Name = "udp_audio_port_high",
            Description = ""
        };
        public XMLValueAttribute udp_audio_port_low = new XMLValueAttribute()
        {
            Name = "udp_audio_port_low",
            Description = ""
        };

        /// <summary>
        /// The fourteen fields from here to connIcon all share the same Description text and set no
        /// Type. Their keys match the field names with the first letter lowercased, so ConnType's
        /// "connType" is a different key from ConnectionType's "connectiontype".
        /// </summary>
        public XMLValueAttribute ConnDescription = new XMLValueAttribute()
        {
            Name = "connDescription",
            Description = "unknown (NOS)"
        };
        public XMLValueAttribute ConnIsConnection = new XMLValueAttribute()
        {
            Name = "connIsConnection",
            Description = "unknown (NOS)"
        };
        public XMLValueAttribute ConnType = new XMLValueAttribute()
        {
            Name = "connType",
            Description = "unknown (NOS)"
        };
        public XMLValueAttribute cNameSubstitution = new XMLValueAttribute()
        {
            Name = "cNameSubstitution",
            Description = "unknown (NOS)"
        };
        public XMLValueAttribute connCheckFile = new XMLValueAttribute()
        {
            Name = "connCheckFile",
            Description = "unknown (NOS)"
        };
        /// <summary>
        /// Start, Delete, Edit and New each get a Cmd key and an Args key, so a command and its
        /// arguments are two separate string values rather than one combined line.
        /// </summary>
        public XMLValueAttribute connStartCmd = new XMLValueAttribute()
        {
            Name = "connStartCmd",
            Description = "unknown (NOS)"
        };
        public XMLValueAttribute connStartArgs = new XMLValueAttribute()
        {
            Name = "connStartArgs",
            Description = "unknown (NOS)"
        };
        public XMLValueAttribute connDeleteCmd = new XMLValueAttribute()
        {
            Name = "connDeleteCmd",
            Description = "unknown (NOS)"
        };
        public XMLValueAttribute connDeleteArgs = new XMLValueAttribute()
        {
            Name = "connDeleteArgs",
            Description = "unknown (NOS)"
        };
        public XMLValueAttribute connEditCmd = new XMLValueAttribute()
        {
            Name = "connEditCmd",
            Description = "unknown (NOS)"
        };
        public XMLValueAttribute connEditArgs = new XMLValueAttribute()
        {
            Name = "connEditArgs",
            Description = "unknown (NOS)"
        };
        public XMLValueAttribute connNewCmd = new XMLValueAttribute()
        {
            Name = "connNewCmd",
            Description = "unknown (NOS)"
        };
        public XMLValueAttribute connNewArgs = new XMLValueAttribute()
        {
            Name = "connNewArgs",
            Description = "unknown (NOS)"
        };
        public XMLValueAttribute connIcon = new XMLValueAttribute()
        {
            Name = "connIcon",
            Description = "unknown (NOS)"
        };

        /// <summary>
        /// ImprivataScaltURL repeats the key "imprivata_scalturl" already used by
        /// Imprivata_ScaltURL, with a longer Description giving the expected URL forms.
        /// </summary>
        public XMLValueAttribute ImprivataScaltURL = new XMLValueAttribute()
        {
            Name = "imprivata_scalturl",
            Description = "Citrix Storefront URL in the form https://FQDN/citrixYOURSTOREweb or https://FQDN/citrix/YOURSTORE/discovery"
        };

        /// <summary>
        /// ImprivataScaltLogin likewise repeats "imprivata_scaltlogin"; its Description states that
        /// the smart-card-as-proximity-card setting must be off, and this class records that only
        /// as text.
        /// </summary>
        public XMLValueAttribute ImprivataScaltLogin = new XMLValueAttribute()
        {
            Name = "imprivata_scaltlogin",
            Description = "Enable/Disable NetID Smart Card login. To enable this you have to disable \"Use SC as Proxy Card\"",
            Type = "bool"
        };
        /// <summary>
        /// PnaHideSidebarMenu and PnaAutoMac are "bool"; PnaAutoMac's Description marks it as a
        /// placeholder, as PnaApiDelay's does.
        /// </summary>
        public XMLValueAttribute PnaHideSidebarMenu = new XMLValueAttribute
        {
            Name = "PnaHideSidebarMenu",
            Description = "Hide the Desktop and App resource list menu in the SideBar/TaskBar",
            Type = "bool"
        };
        public XMLValueAttribute PnaAutoMac = new XMLValueAttribute
        {
            Name = "PnaAutoMac",
            Description = "Not used, placeholder",
            Type = "bool"
        };
        /// <summary>
        /// OverridePerformance and MonitorMode are "int" values whose allowed numbers are not
        /// listed in this class.
        /// </summary>
        public XMLValueAttribute OverridePerformance = new XMLValueAttribute()
        {
            Name = "overrideperformance",
            Description = "Optimize the performance for teams",
            Type = "int"
        };

        public XMLValueAttribute MonitorMode = new XMLValueAttribute()
        {
            Name = "monitor_mode",
            Description = "Multiple monitor mode",
            Type = "int"
        };
        public XMLValueAttribute SvcContinuity = new XMLValueAttribute()
        {
            Name = "svc_continuity",
            Description = "",
            Type = "bool"
        };
        public XMLValueAttribute ZoomSVB = new XMLValueAttribute()
        {
            Name = "zoomsvb",
            Description = "",
            Type = "bool"
        };

        /// <summary>
        /// The last three fields are two "bool" toggles and a version value with no Type; they
        /// close the list of settings for this class.
        /// </summary>
        public XMLValueAttribute CiscoWebex = new XMLValueAttribute()
        {
            Name = "CiscoWebex",
            Description = "",
            Type = "bool"
        };
        public XMLValueAttribute CiscoWebexMeetings = new XMLValueAttribute()
        {
            Name = "CiscoWebexMeetings",
            Description = "",
            Type = "bool"
        };
        public XMLValueAttribute CiscoWebexMeetVersion = new XMLValueAttribute()
        {
            Name = "CiscoWebexMeetVersion",
            Description = ""
        };
    }
}
