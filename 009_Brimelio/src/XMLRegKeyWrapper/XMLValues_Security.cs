/*
 * Declares the security settings group: a "System" category and one XMLValueAttribute field per
 * setting. Each field is set by an object initializer over the defaults of Type "string" and all
 * encoding flags false. Most fields are bool switches. The two passwords are strings with IsBlured
 * set, and the remote authentication type, server and domain are plain strings. Unlike the network
 * share group, this class has no XMLDataAttributes field.
 */
namespace XMLRegKeyWrapper
{
    [XMLConfigAttr("security", "Security")]
    public class XMLValues_Security
    {

        /// <summary>
        /// CategoryType is an instance field, so every XMLValues_Security object builds its own
        /// XMLCategoryAttribute; "System" is kept because it is not blank.
        /// </summary>
        public XMLCategoryAttribute CategoryType = new XMLCategoryAttribute("System");

        /// <summary>
        /// Type "bool" overrides the default "string"; EncryptionType is left as the constructor's
        /// fresh instance, so no encoding flag is set.
        /// </summary>
        public XMLValueAttribute HideConnectionConfigTab = new XMLValueAttribute
        {
            Name = "hideconntab",
            Description = "Hide the connections configuration tab",
            Type = "bool"
        };

        public XMLValueAttribute EnableUSBMassStorage = new XMLValueAttribute
        {
            Name = "usbmassstorage",
            Description = "Enable USB mass storage devices",
            Type = "bool"
        };

        public XMLValueAttribute EnableInstallFromUSB = new XMLValueAttribute
        {
            Name = "installfromusb",
            Description = "Enable installation from USB storage",
            Type = "bool"
        };

        public XMLValueAttribute Enablesshclient = new XMLValueAttribute
        {
            Name = "enablesshclient",
            Description = "Enable theh SSH client",
            Type = "bool"
        };

        /// <summary>
        /// By their descriptions, this switch, TerminalPassword and EnableControlledApplets form a
        /// set: this turns the password requirement on, the next field holds the password, and
        /// applet control is tied to it.
        /// </summary>
        public XMLValueAttribute Enableterminalpass = new XMLValueAttribute
        {
            Name = "enableterminalpass",
            Description = "Enable requiring a password to modify the terminal configuration",
            Type = "bool"
        };

        /// <summary>
        /// No Type is given, so it stays "string". The replacement EncryptionType sets IsBlured
        /// rather than IsEncoded, which is the flag the network share and VNC passwords use; the
        /// other flags stay false from the XMLEncryptionType constructor.
        /// </summary>
        public XMLValueAttribute TerminalPassword = new XMLValueAttribute
        {
            Name = "terminalpass",
            Description = "Password for modifying the terminal configuration",

            EncryptionType = new XMLEncryptionType
            {
                IsBlured = true
            }
        };

        /// <summary>
        /// The output Name "enablecontrolledpanel" does not follow the field name, so the two
        /// cannot be swapped when matching this setting.
        /// </summary>
        public XMLValueAttribute EnableControlledApplets = new XMLValueAttribute
        {
            Name = "enablecontrolledpanel",
            Description = "Enable controlling applets by the terminal password",
            Type = "bool"
        };

        /// <summary>
        /// Per its description, turning this on keeps users out of the system until they log on,
        /// and the local authentication field below is described as applying only when this is
        /// enabled.
        /// </summary>
        public XMLValueAttribute EnableUserAuthentication = new XMLValueAttribute
        {
            Name = "enableuserauth",
            Description = "Enable a user authentication to logon to the thin client. Note, this will prevent users from using the system",
            Type = "bool"
        };

        public XMLValueAttribute EnableLocalAuthentication = new XMLValueAttribute
        {
            Name = "enablelocalauth",
            Description = "When user authentication is enabled, specify to use a local password for terminal/system access",
            Type = "bool"
        };

        /// <summary>
        /// Holds the password used when EnableLocalAuthentication is on; like TerminalPassword, it
        /// is a string with only IsBlured set.
        /// </summary>
        public XMLValueAttribute LocalAuthenticationPassword = new XMLValueAttribute
        {
            Name = "localauthpass",
            Description = "The local password for accessing the terminal/system",

            EncryptionType = new XMLEncryptionType
            {
                IsBlured = true
            }
        };

        /// <summary>
        /// A bool sub-option whose description places it under user access authentication,
        /// alongside the local option above.
        /// </summary>
        public XMLValueAttribute EnableRemoteAuthentication = new XMLValueAttribute
        {
            Name = "enableremoteauth",
            Description = "Enable remote authentication for user access",
            Type = "bool"
        };

        /// <summary>
        /// This and the next two fields are plain strings with no encoding flag; their descriptions
        /// tie them to the remote authentication server that EnableRemoteAuthentication switches
        /// on.
        /// </summary>
        public XMLValueAttribute RemoteAuthenticationType = new XMLValueAttribute
        {
            Name = "remoteauthtype",
            Description = "Remote authentication server type"
        };

        public XMLValueAttribute RemoteAuthenticationServer = new XMLValueAttribute
        {
            Name = "remoteauthserver",
            Description = "Remote authentication server address"
        };

        public XMLValueAttribute RemoteAuthenticationDomain = new XMLValueAttribute
        {
            Name = "remoteauthdomain",
            Description = "Remote authentication domain name"
        };

        /// <summary>
        /// From here to AllowVMWareGlobalSettings, each field is a bool whose description allows
        /// access to one settings area; they differ only in Name and Description.
        /// </summary>
        public XMLValueAttribute AllowNetworkSettings = new XMLValueAttribute
        {
            Name = "allownetwork",
            Description = "Allow access to network settings",
            Type = "bool"
        };

        public XMLValueAttribute AllowDisplaySettings = new XMLValueAttribute
        {
            Name = "allowdisplay",
            Description = "Allow access to display settings",
            Type = "bool"
        };

        public XMLValueAttribute AllowSCService = new XMLValueAttribute
        {
            Name = "allowscservice",
            Description = "Allow access to the smart card service",
            Type = "bool"
        };

        public XMLValueAttribute AllowKeyboardSettings = new XMLValueAttribute
        {
            Name = "allowkeyboard",
            Description = "Allow access to the keyboard settings",
            Type = "bool"
        };

        public XMLValueAttribute AllowSoundSettings = new XMLValueAttribute
        {
            Name = "allowsound",
            Description = "Allow access to the sound settings",
            Type = "bool"
        };

        public XMLValueAttribute AllowUSBDevices = new XMLValueAttribute
        {
            Name = "allowusbdevices",
            Description = "Allow access to USB devices",
            Type = "bool"
        };

        public XMLValueAttribute AllowMouseSettings = new XMLValueAttribute
        {
            Name = "allowmouse",
            Description = "Allow access to the mouse settings",
            Type = "bool"
        };

        public XMLValueAttribute AllowPrinterSettings = new XMLValueAttribute
        {
            Name = "allowprinters",
            Description = "Allow access to the printer settings",
            Type = "bool"
        };

        public XMLValueAttribute AllowTouchscreenSettings = new XMLValueAttribute
        {
            Name = "allowtouchscreen",
            Description = "Allow access to the touchscreen settings",
            Type = "bool"
        };

        public XMLValueAttribute AllowSecuritySettings = new XMLValueAttribute
        {
            Name = "allowsecurity",
            Description = "Allow access to the security settings",
            Type = "bool"
        };

        public XMLValueAttribute AllowCloudManagerSettings = new XMLValueAttribute
        {
            Name = "allowcloudmanager",
            Description = "Allow access to the secure manager settings",
            Type = "bool"
        };

        public XMLValueAttribute AllowDesktopSettings = new XMLValueAttribute
        {
            Name = "allowdesktop",
            Description = "Allow access to the desktop settings",
            Type = "bool"
        };

        /// <summary>
        /// Names in this block are short lowercase forms such as "allowpoweropts" and "allowcerts",
        /// not the field names.
        /// </summary>
        public XMLValueAttribute AllowPowerOptionSettings = new XMLValueAttribute
        {
            Name = "allowpoweropts",
            Description = "Allow access to the power option settings",
            Type = "bool"
        };

        public XMLValueAttribute AllowSystemInformationSettings = new XMLValueAttribute
        {
            Name = "allowsysteminfo",
            Description = "Allow access to the system information",
            Type = "bool"
        };

        public XMLValueAttribute AllowSystemLogsSettings = new XMLValueAttribute
        {
            Name = "allowsystemlogs",
            Description = "Allow access to the system logs",
            Type = "bool"
        };

        public XMLValueAttribute AllowVNCServiceSettings = new XMLValueAttribute
        {
            Name = "allowvncservice",
            Description = "Allow access to the VNC settings",
            Type = "bool"
        };

        public XMLValueAttribute AllowTimedateSettings = new XMLValueAttribute
        {
            Name = "allowtimedate",
            Description = "Allow access to the time and date settings",
            Type = "bool"
        };

        public XMLValueAttribute AllowCertificateSettings = new XMLValueAttribute
        {
            Name = "allowcerts",
            Description = "Allow access to certificate management",
            Type = "bool"
        };

        public XMLValueAttribute AllowAutoShutdownSettings = new XMLValueAttribute
        {
            Name = "allowautoshutdown",
            Description = "Allow access to the auto shutdown settings",
            Type = "bool"
        };

        public XMLValueAttribute AllowNetworkFileSystemSettings = new XMLValueAttribute
        {
            Name = "allownetworkfs",
            Description = "Allow access to the network file system settings",
            Type = "bool"
        };

        public XMLValueAttribute AllowImprivataSettings = new XMLValueAttribute
        {
            Name = "allowimprivata",
            Description = "Allow access to the Imprivata settings",
            Type = "bool"
        };

        public XMLValueAttribute AllowCiscoVPNSettings = new XMLValueAttribute
        {
            Name = "allowciscovpn",
            Description = "Allow access to the Cisco VPN settings",
            Type = "bool"
        };

        public XMLValueAttribute AllowCitrixXenAppSettings = new XMLValueAttribute
        {
            Name = "allowcitrixxenapp",
            Description = "Allow access to the Citrix XenApp settings",
            Type = "bool"
        };

        public XMLValueAttribute AllowICAGlobalSettings = new XMLValueAttribute
        {
            Name = "allowicaglobal",
            Description = "Allow access to the ICA global settings",
            Type = "bool"
        };

        public XMLValueAttribute AllowPackageManagerSettings = new XMLValueAttribute
        {
            Name = "allowpackagemanager",
            Description = "Allow access to the package manager settings",
            Type = "bool"
        };

        public XMLValueAttribute AllowRDPWebSettings = new XMLValueAttribute
        {
            Name = "allowrdpweb",
            Description = "Allow access to the RDP Web settings",
            Type = "bool"
        };

        public XMLValueAttribute AllowVMWareGlobalSettings = new XMLValueAttribute
        {
            Name = "allowvmwareglobal",
            Description = "Allow access to the VMWare global settings",
            Type = "bool"
        };

        /// <summary>
        /// "blockPort80" is the only Name in this class with an upper-case letter, and XML names
        /// are case-sensitive, so it must be matched with this exact casing.
        /// </summary>
        public XMLValueAttribute BlockPort80 = new XMLValueAttribute
        {
            Name = "blockPort80",
            Description = "Block port 80 on the system",
            Type = "bool"
        };

        /// <summary>
        /// Description is set to "", the same as the constructor default, so this setting carries
        /// no description text.
        /// </summary>
        public XMLValueAttribute RequireCert = new XMLValueAttribute
        {
            Name = "reqcert",
            Description = "",
            Type = "bool"
        };
    }
}
