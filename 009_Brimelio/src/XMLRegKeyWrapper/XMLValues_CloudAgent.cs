/*
 * Describes the secure agent settings under the "System" category, with DataAttributes turning
 * nesting off. Three entries, the agent, proxy and timeout-testing switches, use the Name-based
 * XMLValueAttribute. Each is followed by ValueName-based XMLValueTypeAttribute entries for its
 * details: the server entries after the agent switch, the proxy address, port and credentials
 * after the proxy switch, and the keep-alive, reconnect, debug and code entries after the timeout
 * field.
 */
using System;
using System.Linq;
using static XMLRegKeyWrapper.CustomAttribList;

namespace XMLRegKeyWrapper
{
    [XMLConfigAttr("cloudagent", "Cloud Agent")]
    public class XMLValues_CloudAgent
    {
        public XMLCategoryAttribute CategoryType = new XMLCategoryAttribute("System");
        /// <summary>
        /// HasNestedValues is false here but true for certificates, and it is the only option this
        /// group sets.
        /// </summary>
        public XMLDataAttributes DataAttributes = new XMLDataAttributes { HasNestedValues = false };
        public XMLValueAttribute EnableCloudAgent = new XMLValueAttribute { Name = "enableagent", Description = "Enable telveNia Secure Agent", Type = "bool" };
        /// <summary>
        /// ServerAddress is the one entry in this group flagged ValuePassedAsBase64.
        /// </summary>
        public XMLValueTypeAttribute ServerAddress = new XMLValueTypeAttribute { ValueName = "serveraddress", Description = "Server address settings for the secure connector", ValuePassedAsBase64 = true };
        public XMLValueTypeAttribute EnableServerDNSRecord = new XMLValueTypeAttribute { ValueName = "serverdnsrecord", Description = "Enable getting the secure connector address from the dns record", Type = "bool" };
        public XMLValueTypeAttribute ServerPort = new XMLValueTypeAttribute { ValueName = "serverport", Description = "Destination port for the secure connector", Type = "int" };
        public XMLValueTypeAttribute ServerCertType = new XMLValueTypeAttribute { ValueName = "servercert", Description = "Server certificate error action (accept/warn/reject)" };
        public XMLValueAttribute EnableProxyServer = new XMLValueAttribute { Name = "proxyserver", Description = "Enable the proxy server for the secure agent", Type = "bool" };
        public XMLValueTypeAttribute ProxyAddress = new XMLValueTypeAttribute { ValueName = "proxyaddress", Description = "Proxy address for the secure agent" };
        public XMLValueTypeAttribute ProxyPort = new XMLValueTypeAttribute { ValueName = "proxyport", Description = "Proxy port for the secure agent", Type = "int" };
        public XMLValueTypeAttribute ProxyUsername = new XMLValueTypeAttribute { ValueName = "username", Description = "Proxy username for the secure agent" };
        /// <summary>
        /// Both secrets in this group, the proxy password and the authorization code, set IsEncoded
        /// rather than IsBlured.
        /// </summary>
        public XMLValueTypeAttribute ProxyPassword = new XMLValueTypeAttribute { ValueName = "password", Description = "Proxy password for the secure agent", EncryptionType = new XMLEncryptionType { IsEncoded = true } };
        /// <summary>
        /// TimeoutTesting is typed "int" even though it leads the block of interval, debug and code
        /// entries that follow it.
        /// </summary>
        public XMLValueAttribute TimeoutTesting = new XMLValueAttribute { Name = "timeouttesting", Description = "Timeout and Testing config", Type = "int" };
        /// <summary>
        /// ValueName strings here switch between lowercase and PascalCase (keepalive, UseRegCode),
        /// so copy them exactly.
        /// </summary>
        public XMLValueTypeAttribute KeepAliveInterval = new XMLValueTypeAttribute { ValueName = "keepalive", Description = "Interval in seconds to send a keep alive packet to the secure connector", Type = "int" };
        public XMLValueTypeAttribute ReconnectTimeout = new XMLValueTypeAttribute { ValueName = "reconnect", Description = "Interval in seconds to connect to the secure connector", Type = "int" };
        public XMLValueTypeAttribute EnableDebugLogging = new XMLValueTypeAttribute { ValueName = "debug", Description = "Enable debugging logging information", Type = "bool" };
        /// <summary>
        /// UseRegCode, AuthCodeEnable and UseAuthAsReg are "bool" switches paired with the two code
        /// values; RegistrationCode is untyped and unencoded, while AuthorizationCode is encoded.
        /// </summary>
        public XMLValueTypeAttribute UseRegCode = new XMLValueTypeAttribute { ValueName = "UseRegCode", Description = "Use the registration code for authorization", Type = "bool" };
        public XMLValueTypeAttribute RegistrationCode = new XMLValueTypeAttribute { ValueName = "RegistrationCode", Description = "Registration code for authorization" };
        public XMLValueTypeAttribute AuthCodeEnable = new XMLValueTypeAttribute {  ValueName = "AuthCodeEnable", Description = "Use secure Connector authorization code", Type = "bool" };
        public XMLValueTypeAttribute AuthorizationCode = new XMLValueTypeAttribute { ValueName = "AuthorizationCode", Description = "Secure Connector authorization code", EncryptionType = new XMLEncryptionType { IsEncoded = true } };
        public XMLValueTypeAttribute UseAuthAsReg = new XMLValueTypeAttribute { ValueName = "UseAuthAsReg", Description = "Use registration code as the authorization code", Type = "bool" };
    }
}
