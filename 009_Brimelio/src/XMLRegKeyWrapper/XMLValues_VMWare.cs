/*
 * Lists the settings of a remote desktop session client as a flat set of public descriptor fields;
 * unlike the other groups it is filed under the "Application" category. Every value entry uses the
 * Name-based XMLValueAttribute, and the class has no DataAttributes field, so it carries no
 * nesting or indexing options. Switches are typed "bool" and counts or sizes "int", while text and
 * choice values are left untyped. Only the connection name is flagged as passed in Base64, and
 * only the password sets encryption.
 */
using System;
using System.Linq;
using static XMLRegKeyWrapper.CustomAttribList;

namespace XMLRegKeyWrapper
{
    [XMLConfigAttr("vmware", "VMware")]
    public class XMLValues_VMWare
    {
        //Application
        public XMLCategoryAttribute CategoryType = new XMLCategoryAttribute("Application");
        /// <summary>
        /// ConnectionType is untyped even though it selects among modes, so it keeps the
        /// descriptor's default type, as do the server, desktop and application entries.
        /// </summary>
        public XMLValueAttribute ConnectionType = new XMLValueAttribute { Name = "ctype", Description = "Connection Type" };
        public XMLValueAttribute Server = new XMLValueAttribute { Name = "server", Description = "VMWare server address" };
        /// <summary>
        /// ConnName is the only entry in this group with ValuePassedAsBase64, matching
        /// ServerAddress in the agent group.
        /// </summary>
        public XMLValueAttribute ConnName = new XMLValueAttribute { Name = "connName", Description = "VMWare connection name", ValuePassedAsBase64 = true };
        public XMLValueAttribute Desktop = new XMLValueAttribute { Name = "desktop", Description = "VMWare server desktop name" };
        /// <summary>
        /// Application has an empty description, as do a number of entries toward the end of the
        /// class.
        /// </summary>
        public XMLValueAttribute Application = new XMLValueAttribute { Name = "application", Description = "" };
        public XMLValueAttribute DesktopIntegration = new XMLValueAttribute { Name = "desktop_integration", Description = "Show messages and warnings from the local desktop", Type = "bool" };
        public XMLValueAttribute ReconnectOnTimeout = new XMLValueAttribute { Name = "reconnect", Description = "Reconnect session on timeout", Type = "bool" };
        /// <summary>
        /// ReconnectTime is the "int" companion of the ReconnectOnTimeout switch above it.
        /// </summary>
        public XMLValueAttribute ReconnectTime = new XMLValueAttribute { Name = "reconnecttime", Description = "Reconnect timeout", Type = "int" };
        public XMLValueAttribute ForceUrl = new XMLValueAttribute { Name = "force_url", Description = "Force url", Type = "bool" };
        public XMLValueAttribute StartTPro = new XMLValueAttribute { Name = "start_tpro", Description = "Start T-Pro Connect", Type = "bool" };
        /// <summary>
        /// RebootOnLogoff and ShutdownOnLogoff are separate switches, and nothing in this class
        /// prevents both from being set.
        /// </summary>
        public XMLValueAttribute RebootOnLogoff = new XMLValueAttribute { Name = "enable_reboot", Description = "Reboot on logoff", Type = "bool" };
        public XMLValueAttribute ShutdownOnLogoff = new XMLValueAttribute { Name = "enable_shutdown", Description = "Shutdown on logoff", Type = "bool" };
        public XMLValueAttribute EnableLdapLogoff = new XMLValueAttribute { Name = "enable_ldap_logoff", Description = "", Type = "bool" };
        /// <summary>
        /// The switches and texts from here to the parity-bit counts form the badge login group;
        /// their stored names carry the same word as a prefix or, for the first three, as a suffix.
        /// </summary>
        public XMLValueAttribute UseImprivata = new XMLValueAttribute { Name = "use_imprivata", Description = "Use the telveNia Imprivata Login", Type = "bool" };
        /// <summary>
        /// reject_imprivata covers server certificate validity for the badge login, separately from
        /// crlchecking near the end of the class.
        /// </summary>
        public XMLValueAttribute ImprivataRejectUntrusted = new XMLValueAttribute { Name = "reject_imprivata", Description = "Abort connection if server certificate is not valid", Type = "bool" };
        public XMLValueAttribute ImprivataDebugLogging = new XMLValueAttribute { Name = "debug_imprivata", Description = "Enable debugging for Imprivata", Type = "bool" };
        /// <summary>
        /// The password and proximity card prompts share one description, so only the stored name
        /// separates them.
        /// </summary>
        public XMLValueAttribute ImprivataPasswordText = new XMLValueAttribute { Name = "imprivata_passwordtext", Description = "Login screen prompt for password based primary authentication" };
        public XMLValueAttribute ImprivataProxCardText = new XMLValueAttribute { Name = "imprivata_proxcardtext", Description = "Login screen prompt for password based primary authentication" };
        public XMLValueAttribute ImprivataLockedText = new XMLValueAttribute { Name = "imprivata_lockedtext", Description = "Session locked text" };
        public XMLValueAttribute ImprivataUnlockText = new XMLValueAttribute { Name = "imprivata_unlocktext", Description = "Unlock text" };
        public XMLValueAttribute ImprivataPasswordHelpText = new XMLValueAttribute { Name = "imprivata_passwordhelp", Description = "Password self-service prompt" };
        /// <summary>
        /// The short stored names scaspx, vc, dol and lor are the only link to these fields, so
        /// keep them exactly as written.
        /// </summary>
        public XMLValueAttribute ImprivataSmartCardAsProxCard = new XMLValueAttribute { Name = "imprivata_scaspx", Description = "Use Smart Cards as proximity cards", Type = "bool" };
        public XMLValueAttribute ImprivataUseVirtualChannel = new XMLValueAttribute { Name = "imprivata_vc", Description = "Enable/disable Imprivata VMWare Horizon View Virtual Channel", Type = "bool" };
        public XMLValueAttribute ImprivataDisconnectOnLock = new XMLValueAttribute { Name = "imprivata_dol", Description = "Disconnect the VDI session on lock event(promity card tap or F4 key)", Type = "bool" };
        public XMLValueAttribute ImprivataLockOnRemove = new XMLValueAttribute { Name = "imprivata_lor", Description = "Lock the VDI at proximity card remove from reader when the card touches the reader for less the two seconds", Type = "bool" };
        /// <summary>
        /// The two parity-bit counts set no Type, unlike the camera and cache sizes below, which
        /// are "int".
        /// </summary>
        public XMLValueAttribute ImprivataRFIDAsTPBC = new XMLValueAttribute { Name = "imprivata_tpbcount", Description = "Imprivata/RFIDeas proximity card reader: Wiegand trailing parity bit count to be stripped" };
        public XMLValueAttribute ImprivataRFIDAsLPBC = new XMLValueAttribute { Name = "imprivata_lpbcount", Description = "Imprivata/RFIDeas proximity card reader: Wiegand leading parity bit count to be stripped" };
        /// <summary>
        /// LoginMode and KioskModeType are untyped choice values.
        /// </summary>
        public XMLValueAttribute LoginMode = new XMLValueAttribute { Name = "login", Description = "Login mode type for the VMWare connection" };
        public XMLValueAttribute KioskModeType = new XMLValueAttribute { Name = "kiosk_m", Description = "Login kiosk mode type for the connection" };
        public XMLValueAttribute Username = new XMLValueAttribute { Name = "username", Description = "Username for the VMWare connection" };
        /// <summary>
        /// Password is the one entry in this group with an XMLEncryptionType, and it sets
        /// IsEncoded.
        /// </summary>
        public XMLValueAttribute Password = new XMLValueAttribute { Name = "password", Description = "Password for the VMWare connection", EncryptionType = new XMLEncryptionType { IsEncoded = true } };
        public XMLValueAttribute Domain = new XMLValueAttribute { Name = "domain", Description = "Domain for the VMWare connection" };
        public XMLValueAttribute ProtectUsername = new XMLValueAttribute { Name = "protect_username", Description = "Protect username field for the VMWare connection", Type = "bool" };
        /// <summary>
        /// Lock_Domain, Hide_Domain and cache_Username mix upper and lower case in their stored
        /// names; copy them exactly rather than normalising them.
        /// </summary>
        public XMLValueAttribute ProtectDomain = new XMLValueAttribute { Name = "Lock_Domain", Description = "Protect the domain field for the VMWare connection", Type = "bool" };
        public XMLValueAttribute HideDomain = new XMLValueAttribute { Name = "Hide_Domain", Description = "Hide the domain field for the VMWare connection", Type = "bool" };
        public XMLValueAttribute CacheUsername = new XMLValueAttribute { Name = "cache_Username", Description = "Cache the username for the VMWare connection", Type = "bool" };
        public XMLValueAttribute ResetPassword = new XMLValueAttribute { Name = "reset_password", Description = "Reset password", Type = "bool" };
        /// <summary>
        /// ResetUrl is typed as a "bool" switch, not as a text field.
        /// </summary>
        public XMLValueAttribute ResetUrl = new XMLValueAttribute { Name = "reset_url", Description = "Reset URL", Type = "bool" };
        public XMLValueAttribute ParseToken = new XMLValueAttribute { Name = "parse_token", Description = "Parse the user token", Type = "bool" };
        /// <summary>
        /// The three camera values use camel-case stored names with a shared srcWCam prefix, and
        /// all are "int".
        /// </summary>
        public XMLValueAttribute RTAVCameraFrameRate = new XMLValueAttribute { Name = "srcWCamFrameRate", Description = "Camera frame rate for VMWare real time audio video", Type = "int" };
        public XMLValueAttribute RTAVCameraFrameWidth = new XMLValueAttribute { Name = "srcWCamFrameWidth", Description = "Camera frame width for VMWare real time audio video", Type = "int" };
        public XMLValueAttribute RTAVCameraFrameHeight = new XMLValueAttribute { Name = "srcWCamFrameHeight", Description = "Camera frame height for VMWare real time audio video", Type = "int" };
        /// <summary>
        /// The H.264, HEVC, colour accuracy and lossy network entries are "bool" switches, while
        /// connection_mode is an untyped choice.
        /// </summary>
        public XMLValueAttribute BlastH264 = new XMLValueAttribute { Name = "enableH264", Description = "Enable H264 for blast extreme", Type = "bool" };
        public XMLValueAttribute EnableHEVC = new XMLValueAttribute { Name = "enableHEVC", Description = "Enable HEVC for blast extreme", Type = "bool" };
        public XMLValueAttribute BlastHighColorAccuracy = new XMLValueAttribute { Name = "high_color_accuracy", Description = "Enable high color accuracy for blast extreme", Type = "bool" };
        public XMLValueAttribute BlastConnectionMode = new XMLValueAttribute { Name = "connection_mode", Description = "Network connection mode for blast extreme" };
        public XMLValueAttribute BlastLossyNetwork = new XMLValueAttribute { Name = "lossy_network", Description = "Enable lossy network for blast extreme", Type = "bool" };
        /// <summary>
        /// The image cache size is the only "int" in this block; the SSL protocol and cipher lists
        /// that follow are untyped text.
        /// </summary>
        public XMLValueAttribute PCoIPImageCache = new XMLValueAttribute { Name = "pcoip_img_cache", Description = "PCoIP image cache size", Type = "int" };
        public XMLValueAttribute PCoIPShowCacheHits = new XMLValueAttribute { Name = "pcoip_show_cache", Description = "PCoIP show cache hits", Type = "bool" };
        public XMLValueAttribute PCoIPEnableFIPSMode = new XMLValueAttribute { Name = "pcoip_enable_fips_mode", Description = "PCoIP enable FIPS mode", Type = "bool" };
        public XMLValueAttribute PCoIPSSLProtocol = new XMLValueAttribute { Name = "pcoip_ssl_protocol", Description = "PCoIP SSL Protocol" };
        public XMLValueAttribute PCoIPSSLCiphers = new XMLValueAttribute { Name = "pcoip_ssl_ciphers", Description = "PCoIP SSL Ciphers" };
        /// <summary>
        /// ConnectOnce is stored under the bare name "once".
        /// </summary>
        public XMLValueAttribute ConnectOnce = new XMLValueAttribute { Name = "once", Description = "Only try to connect once for VMWare connection", Type = "bool" };
        /// <summary>
        /// These proxy entries are separate from the agent group's proxy fields and have their own
        /// stored names; only proxy_port is "int".
        /// </summary>
        public XMLValueAttribute UseProxy = new XMLValueAttribute { Name = "use_proxy", Description = "Use proxy for VMWare connection", Type = "bool" };
        public XMLValueAttribute ProxyType = new XMLValueAttribute { Name = "proxy_type", Description = "Proxy type for VMWare connection" };
        public XMLValueAttribute ProxyHost = new XMLValueAttribute { Name = "proxy_host", Description = "Proxy host for VMWare connection" };
        public XMLValueAttribute ProxyPort = new XMLValueAttribute { Name = "proxy_port", Description = "Proxy port for VMWare connection", Type = "int" };
        public XMLValueAttribute ProxyExclusionList = new XMLValueAttribute { Name = "proxy_exclusion", Description = "Proxy exclusion list for VMWare connection" };
        /// <summary>
        /// PreferedProtocol is an untyped choice stored under "proto".
        /// </summary>
        public XMLValueAttribute PreferedProtocol = new XMLValueAttribute { Name = "proto", Description = "Prefered protocol for VMWare connection" };
        /// <summary>
        /// Sound, multimedia, HTML5 multimedia, relative mouse and shared storage redirection are
        /// each a separate "bool".
        /// </summary>
        public XMLValueAttribute SoundRedirection = new XMLValueAttribute { Name = "sound", Description = "Enable sound redirection for VMWare connection", Type = "bool" };
        public XMLValueAttribute MultiMediaRedirection = new XMLValueAttribute { Name = "mmr", Description = "Enable multimedia redirection for VMWare connection", Type = "bool" };
        public XMLValueAttribute HTML5MultiMediaRedirection = new XMLValueAttribute { Name = "html5_mmr", Description = "Enable HTML 5 multimedia redirection for VMWare connection", Type = "bool" };
        public XMLValueAttribute RelativeMouse = new XMLValueAttribute { Name = "relative_mouse", Description = "Use relative mouse for VMWare connection", Type = "bool" };
        public XMLValueAttribute ShareStorage = new XMLValueAttribute { Name = "share_storage", Description = "Enable share storage for VMWare connection", Type = "bool" };
        /// <summary>
        /// RPDExperience, stored as rdp_exp, and SSLMode are untyped choice values.
        /// </summary>
        public XMLValueAttribute RPDExperience = new XMLValueAttribute { Name = "rdp_exp", Description = "RDP experience by selecting the desired network speed for VMWare connection" };
        public XMLValueAttribute SSLMode = new XMLValueAttribute { Name = "ssl_mode", Description = "SSL mode for VMWare connection" };
        /// <summary>
        /// SendCtrlAltDelete, ShowToolBar and AutoHideMenuBar are typed switches whose stored names
        /// are in snake case.
        /// </summary>
        public XMLValueAttribute SendCtrlAltDelete = new XMLValueAttribute { Name = "send_ctrlaltdel", Description = "Send the control alt delete commands to the VMWare connection", Type = "bool" };
        public XMLValueAttribute ShowToolBar = new XMLValueAttribute { Name = "show_toolbar", Description = "Show the menu bar for VMWare connection", Type = "bool" };
        public XMLValueAttribute AutoHideMenuBar = new XMLValueAttribute { Name = "autohide_menubar", Description = "Auto hide the menu bar for VMWare connection", Type = "bool" };
        /// <summary>
        /// UsbLog's stored name log_usb reverses the word order of the field identifier.
        /// </summary>
        public XMLValueAttribute UsbLog = new XMLValueAttribute { Name = "log_usb", Description = "Enable usb debugging logging for VMWare connection", Type = "bool" };
        public XMLValueAttribute ShowHostname = new XMLValueAttribute { Name = "show_hostname", Description = "Show hostname when connecting", Type = "bool" };
        /// <summary>
        /// PowerMode and LogLevel are untyped, so they keep the descriptor's default type.
        /// </summary>
        public XMLValueAttribute PowerMode = new XMLValueAttribute { Name = "powermode", Description = "Power button action for VMWare connection" };
        public XMLValueAttribute LogLevel = new XMLValueAttribute { Name = "loglevel", Description = "Logging level for VMWare connection" };
        /// <summary>
        /// These SSL lists are distinct from the earlier protocol and cipher lists and have their
        /// own view_ stored names.
        /// </summary>
        public XMLValueAttribute ViewSSLProtocol = new XMLValueAttribute { Name = "view_ssl_protocol", Description = "Advanced SSL protocols for VMWare connection" };
        public XMLValueAttribute ViewSSLCiphers = new XMLValueAttribute { Name = "view_ssl_ciphers", Description = "Advanced SSL ciphers for VMWare connection" };
        /// <summary>
        /// LogOffKey holds a key combination as untyped text.
        /// </summary>
        public XMLValueAttribute LogOffKey = new XMLValueAttribute { Name = "logoffkey", Description = "Quick key combination for logging off" };
        /// <summary>
        /// DisableRTAV is a single switch whose description covers both enabling USB audio and
        /// disabling real-time audio-video.
        /// </summary>
        public XMLValueAttribute DisableRTAV = new XMLValueAttribute { Name = "disableRTAV", Description = "Enable USB Audio and Disable RTAV", Type = "bool" };
        /// <summary>
        /// From here to the end most descriptions are empty, so the stored name and Type are all
        /// these entries carry.
        /// </summary>
        public XMLValueAttribute ScRemove = new XMLValueAttribute { Name = "sc_remove", Description = "" };
        public XMLValueAttribute SplitVidPid = new XMLValueAttribute { Name = "split_vid_pid", Description = "" };
        /// <summary>
        /// AllowAutoDeviceSplitting keeps a PascalCase stored name among the lowercase ones, as
        /// does the meetings version entry below.
        /// </summary>
        public XMLValueAttribute AllowAutoDeviceSplitting = new XMLValueAttribute { Name = "AllowAutoDeviceSplitting", Description = "", Type = "bool" };
        public XMLValueAttribute CrlChecking = new XMLValueAttribute { Name = "crlchecking", Description = "", Type = "bool" };
        public XMLValueAttribute ImprivataRedirpcsc = new XMLValueAttribute { Name = "imprivata_redirpcsc", Description = "" };
        public XMLValueAttribute ClearCache = new XMLValueAttribute { Name = "clear_cache", Description = "", Type = "bool" };
        /// <summary>
        /// Two separate switches and one untyped version entry cover the meetings integration.
        /// </summary>
        public XMLValueAttribute CiscoWebex = new XMLValueAttribute { Name = "cisco_webex", Description = "", Type = "bool" };
        public XMLValueAttribute Cisco_Webex_Meetings = new XMLValueAttribute { Name = "cisco_webex_meetings", Description = "", Type = "bool" };
        public XMLValueAttribute CiscoWebexMeetVersion = new XMLValueAttribute { Name = "CiscoWebexMeetVersion", Description = "" };
        /// <summary>
        /// The plugin_ switches are independent "bool" entries, one per plugin.
        /// </summary>
        public XMLValueAttribute PluginCdr = new XMLValueAttribute { Name = "plugin_cdr", Description = "", Type = "bool" };
        public XMLValueAttribute PluginHTML5 = new XMLValueAttribute { Name = "plugin_html5", Description = "", Type = "bool" };
        public XMLValueAttribute PluginPrint = new XMLValueAttribute { Name = "plugin_print", Description = "", Type = "bool" };
        public XMLValueAttribute PluginMmr = new XMLValueAttribute { Name = "plugin_mmr", Description = "", Type = "bool" };
        public XMLValueAttribute PluginSerialScanner = new XMLValueAttribute { Name = "plugin_serialscanner", Description = "", Type = "bool" };
        public XMLValueAttribute PluginScard = new XMLValueAttribute { Name = "plugin_scard", Description = "", Type = "bool" };
        public XMLValueAttribute PluginUsb = new XMLValueAttribute { Name = "plugin_usb", Description = "", Type = "bool" };
        public XMLValueAttribute PluginZoom = new XMLValueAttribute { Name = "plugin_zoom", Description = "", Type = "bool" };
        /// <summary>
        /// MonitorMode is the only "int" among the closing entries.
        /// </summary>
        public XMLValueAttribute MonitorMode = new XMLValueAttribute { Name = "monitor_mode", Description = "", Type = "int" };
        public XMLValueAttribute AllowDevDescFailsafe = new XMLValueAttribute { Name = "allow_dev_desc_failsafe", Description = "", Type = "bool" };
        /// <summary>
        /// Zoomsvb, like the other trailing switches, has an empty description.
        /// </summary>
        public XMLValueAttribute Zoomsvb = new XMLValueAttribute { Name = "zoomsvb", Description = "", Type = "bool" };
    }
}
