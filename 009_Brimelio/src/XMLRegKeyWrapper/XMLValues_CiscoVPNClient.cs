/*
 * Lists the VPN client settings as one class. The XMLConfigAttr tag gives the group a lowercase
 * identifier and a title, and CategoryType files it under "System". Each remaining public field is
 * a descriptor built with an object initializer that pairs the stored Name with a description and,
 * for switches and numbers, a Type of "bool" or "int"; untyped entries keep the descriptor's
 * default. The two password entries also attach an XMLEncryptionType. The class has no methods and
 * no DataAttributes field, so it sets none of the options the certificate and agent groups put
 * there.
 */
using System;
using static XMLRegKeyWrapper.CustomAttribList;

namespace XMLRegKeyWrapper
{
    [XMLConfigAttr("cisco", "VPN Client")]
    public class XMLValues_CiscoVPNClient
    {
        public XMLCategoryAttribute CategoryType = new XMLCategoryAttribute("System");
        /// <summary>
        /// The stored names in this group are PascalCase, while most other groups use lowercase or
        /// upper case, so copy a Name exactly as written when adding or matching an entry.
        /// </summary>
        public XMLValueAttribute Enable = new XMLValueAttribute { Name = "Enable", Description = "Enable the Cisco VPN client", Type = "bool" };
        public XMLValueAttribute Description = new XMLValueAttribute { Name = "Description", Description = "Connection name for the Cisco VPN client" };
        public XMLValueAttribute Host = new XMLValueAttribute { Name = "Host", Description = "Host name for the Cisco VPN client" };
        public XMLValueAttribute AuthType = new XMLValueAttribute { Name = "AuthType", Description = "Authorization type for the Cisco VPN client" };
        public XMLValueAttribute GroupName = new XMLValueAttribute { Name = "GroupName", Description = "Group login for the Cisco VPN client" };
        /// <summary>
        /// Both passwords in this group set IsBlured, whereas the agent, desktop and remote session
        /// groups set IsEncoded on theirs, so the two kinds of password carry different flags.
        /// </summary>
        public XMLValueAttribute GroupPwd = new XMLValueAttribute { Name = "GroupPwd", Description = "Group login password for the Cisco VPN client", EncryptionType = new XMLEncryptionType { IsBlured = true }};
        public XMLValueAttribute Profile = new XMLValueAttribute { Name = "Profile", Description = "User profile identifier for the Cisco VPN client" };
        public XMLValueAttribute UseProfile = new XMLValueAttribute { Name = "UseProfile", Description = "User profile for the Cisco VPN client", Type = "bool" };
        public XMLValueAttribute SaveUserPassword = new XMLValueAttribute { Name = "SaveUserPassword", Description = "Save user profile for the Cisco VPN client", Type = "bool" };
        public XMLValueAttribute Username = new XMLValueAttribute { Name = "Username", Description = "Username for the Cisco VPN client" };
        public XMLValueAttribute UserPassword = new XMLValueAttribute { Name = "UserPassword", Description = "UserPassword for the Cisco VPN client", EncryptionType = new XMLEncryptionType { IsBlured = true }};
        /// <summary>
        /// From here on several stored names differ from their field identifiers (PWPrompt,
        /// CISCOVPN_SHOW, EnableLocalLan, ForceKeepAlives), so renaming a field leaves the stored
        /// name untouched, and a search by field name misses the stored one.
        /// </summary>
        public XMLValueAttribute PasswordPrompt = new XMLValueAttribute { Name = "PWPrompt", Description = "Prompt user for password for the Cisco VPN client", Type = "bool" };
        public XMLValueAttribute ShowDesktopIcon = new XMLValueAttribute { Name = "CISCOVPN_SHOW", Description = "Show the desktop icon for the Cisco VPN client", Type = "bool" };
        public XMLValueAttribute EnableNAT = new XMLValueAttribute { Name = "EnableNAT", Description = "Enable network address translation for the Cisco VPN client", Type = "bool" };
        public XMLValueAttribute EnableLocalLAN = new XMLValueAttribute { Name = "EnableLocalLan", Description = "Enable local LAN for the Cisco VPN client", Type = "bool" };
        public XMLValueAttribute ForceKeepAlive = new XMLValueAttribute { Name = "ForceKeepAlives", Description = "Enable forcing keep alive for the Cisco VPN client", Type = "bool" };
        public XMLValueAttribute DHGroup = new XMLValueAttribute { Name = "DHGroup", Description = "Diffie-Hellman group name for the Cisco VPN client" };
        public XMLValueAttribute EnableDES = new XMLValueAttribute { Name = "EnableDes", Description = "Enable weak data encryption for the Cisco VPN client", Type = "bool" };
        /// <summary>
        /// Three entries, PeerTimeout, TunnelingPort and PingInterval, are typed "int"; the rest
        /// are "bool" switches or untyped text such as the host, group, profile, backup server and
        /// ping address.
        /// </summary>
        public XMLValueAttribute PeerTimeout = new XMLValueAttribute { Name = "PeerTimeout", Description = "Peer timeout time for the Cisco VPN client", Type = "int" };
        public XMLValueAttribute EnableBackup = new XMLValueAttribute { Name = "EnableBackup", Description = "Enable backup for the Cisco VPN client", Type = "bool" };
        public XMLValueAttribute BackupServer = new XMLValueAttribute { Name = "BackupServer", Description = "Backup server for the Cisco VPN client" };
        public XMLValueAttribute TunnelingMode = new XMLValueAttribute { Name = "TunnelingMode", Description = "Enable tunneling mode for the Cisco VPN client", Type = "bool" };
        public XMLValueAttribute TunnelingPort = new XMLValueAttribute { Name = "TunnelingPort", Description = "Tunneling port for the Cisco VPN client", Type = "int" };
        public XMLValueAttribute IgnoreCerts = new XMLValueAttribute { Name = "IgnoreCerts", Description = "Ignore  for the Cisco VPN client", Type = "bool" };
        /// <summary>
        /// The last three entries carry empty descriptions, so any listing built from Description
        /// shows nothing for them.
        /// </summary>
        public XMLValueAttribute UsePing = new XMLValueAttribute { Name = "UsePing", Description = "", Type = "bool" };
        public XMLValueAttribute PingInterval = new XMLValueAttribute { Name = "PingInterval", Description = "", Type = "int" };
        public XMLValueAttribute PingAddress = new XMLValueAttribute { Name = "PingAddress", Description = "" };
    }
}
