/*
 * Holds the manager's process-wide settings as one object reached through the lazily built
 * Instance, which constructs it, runs Load and then lists the local IPv4 addresses. On Windows,
 * Load first reads the installation key to learn InstallationPath and which components are
 * installed. Each Load group method then reads its values from the service key in the 32-bit
 * registry view, falling back to the DEF_ constants. Off Windows, Load instead deserializes the
 * JSON settings file and copies every instance field from the result. Order matters: FirstStart
 * must be loaded before the encrypted passwords because it seeds Crypto, and the
 * installed-component flags gate the loaders that create or rewrite registry values. Save runs the
 * group savers on Windows or writes the JSON file elsewhere, while the Newtonsoft attributes
 * decide member names and omission rules for the JSON that ToJson and ToWebApiJson produce.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using Newtonsoft.Json;
using Brimelio.Manager.Toolkit;
using Brimelio.Manager.Logging;
using Newtonsoft.Json.Linq;

namespace Brimelio.Manager.Settings
{
    /// <summary>
    /// Settings container whose constructor is protected, so outside code obtains it through
    /// Instance or LoadJson. REG_ constants name values under the service key, and many double as
    /// JSON property names. In most groups the DEF_ constants are both the property initializers
    /// and the fallbacks passed to RegistryKey.GetValue, so one default covers a fresh object and a
    /// missing registry value alike.
    /// </summary>
    public class MgrSettings
    {
        // This can be overridden by JSON in the app folder.
        public const string DEFAULT_FILEPATH = "MgrSettings.json";
        /// <summary>
        /// Names the same file as DEFAULT_FILEPATH, so output written under this name replaces the
        /// input file.
        /// </summary>
        public const string DEFAULT_OUT_FILEPATH = "MgrSettings.json";

        /// <summary>
        /// Being const, this value is copied into every referencing assembly at compile time;
        /// changing it means rebuilding those callers as well.
        /// </summary>
        public const bool USE_WCF = true;

        /// <summary>
        /// DNS service record names in the underscore _service._protocol form used for SRV lookups,
        /// one for UDP discovery and one for TCP discovery.
        /// </summary>
        public const string UDP_DISCOVERY_DNS_SRV_RECORD = "_tzmgr_discovery._udp";
        public const string TCP_DISCOVERY_DNS_SRV_RECORD = "_tzmgr_discovery._tcp";

        public static readonly string ANY_IP_STRING = IPAddress.Any.ToString();

        public const string OBDEREN_ENC_KEY = "<OBDEREN_ENCRYPTION_KEY>";

        /// <summary>
        /// Installation key, read only by Load through the 32-bit registry view. Its Path value can
        /// replace InstallationPath, and its Components subkey holds the installed-component flags.
        /// </summary>
        public const string REG_INSTALLATION_KEY = @"SOFTWARE\telveNia\telveNia Manager";
        public const string REG_INSTALL_PATH_VALUE = "Path";
        /// <summary>
        /// Subkey of the installation key. Its Server and MgrWsRelay DWORDs become MgrInstalled and
        /// WsRelayInstalled, and a missing value counts as not installed.
        /// </summary>
        public const string REG_COMPONENTS_SUBKEY = "Components";
        public const string REG_MGR_SERVER_INSTALLED_VALUE = "Server";
        public const string REG_MGR_WS_RELAY_INSTALLED_VALUE = "MgrWsRelay";

        /// <summary>
        /// Service key holding nearly every setting. All code here opens it through
        /// RegistryView.Registry32, so a 64-bit process reads and writes the same redirected
        /// location a 32-bit one would. Opening it under another view would reach a different key.
        /// </summary>
        public const string REG_SRV_KEY = @"SOFTWARE\telveNia\MgrService";

        /// <summary>
        /// Relay component's key. Unlike the service key it is opened through the 64-bit view, and
        /// LoadFirstStart copies a newly generated WsRelayCode into it.
        /// </summary>
        public const string REG_WSRELAY_KEY = @"SOFTWARE\telveNia\MgrWsRelay\Current Version";

        /// <summary>
        /// QWORD holding a DateTime tick count. It seeds every Crypto instance and contract
        /// resolver here, so a different value means encrypted passwords are read under a different
        /// seed.
        /// </summary>
        protected const string REG_FIRST_START_VALUE = "FirstStart";    
        /// <summary>
        /// DWORD holding the positive numeric ID that LoadId generates once and then reuses.
        /// </summary>
        protected const string REG_ID_VALUE = "ID";
        /// <summary>
        /// String form of the WsRelayCode Guid. It is public because the same value name is written
        /// both under the service key and under the relay key.
        /// </summary>
        public const string REG_WSRELAY_CODE_VALUE = "WsRelayCode";

        public const string REG_LOGGING_LEVEL_VALUE = "LoggingLevel";
        protected const string REG_ENABLE_XTCR_LOGGING_VALUE = "EnableXtcRLogging";
        protected const string REG_LOG_NOT_FOUND_WARNINGS_VALUE = "LogNotFoundWarnings";

        /// <summary>
        /// String value holding the database connection string; the same name serves as the JSON
        /// property of DBConnectionString.
        /// </summary>
        protected const string REG_DBCONNECTION_STRING_VALUE = "DBC";
        protected const string REG_RUN_MY_SQL_CHECK_VALUE = "RunMySQLCheck";
        protected const string REG_RUN_DB_TABLES_INIT_VALUE = "RunDbTablesInit";
        /// <summary>
        /// DWORD flag used only by the static SetRecreateAuditTriggers and
        /// GetRecreateAuditTriggers, outside the Load and Save cycle.
        /// </summary>
        protected const string REG_RECREATE_AUDIT_TRIGGERS_VALUE = "RecreateAuditTriggers";

        /// <summary>
        /// These three names are shared by the registry values and the JSON properties for the
        /// selected adapter's id, IPv4 address and subnet mask.
        /// </summary>
        protected const string REG_SELECTED_ADAPTER_VALUE = "SelectedNetworkAdapter";
        protected const string REG_SELECTED_IPADDRESS_VALUE = "SelectedAdapterIPAddress";
        protected const string REG_SELECTED_SUBNET_MASK_VALUE = "SelectedAdapterSubnetMask";

        protected const string REG_ENABLE_WCF_TRACE_LOGGING_VALUE = "EnableWcfTraceLogging";
        protected const string REG_REMOTING_PORT_VALUE = "RemotingPort";
        protected const string REG_ALLOW_SELF_SIGNED_CERT_VALUE = "AllowSelfSignedCert";
        /// <summary>
        /// Stored spelling of the thumbprint value name. The JSON name on SslCertThumbprint is the
        /// same literal text, so changing either one makes existing stored values unreachable under
        /// the new name.
        /// </summary>
        protected const string REG_SSL_CERT_THUMBPRINT_VALUE = "SslCertThumprint";
        protected const string REG_DEFAULT_CONSOLE_PORT_VALUE = "DefaultConsolePort";
        /// <summary>
        /// SaveRemotingSettings writes both job-log values only when they differ from their
        /// defaults.
        /// </summary>
        protected const string REG_JOBS_LOG_MAX_ENTRIES_VALUE = "JobsLogMaxEntries";
        protected const string REG_JOBS_LOG_DAYS_TILL_EXPIRED_VALUE = "JobsLogDaysTillExpired";
        /// <summary>
        /// Binary value holding the agent password encrypted by a Crypto seeded with FirstStart;
        /// DAPassword is stored the same way.
        /// </summary>
        protected const string REG_AGENT_PASSWORD_VALUE = "AgentPassword";
        protected const string REG_DOMAIN_NAME_VALUE = "DomainName";
        protected const string REG_DOMAIN_OU_NAME_VALUE = "DomainOuName";
        protected const string REG_DA_USERNAME_VALUE = "DAUsername";
        protected const string REG_DA_PASSWORD_VALUE = "DAPassword";
        protected const string REG_BROADCAST_DISCOVERY_PORT_VALUE = "BroadcastDiscoveryPort";
        /// <summary>
        /// Interval and timeout are stored in milliseconds; the Seconds properties convert them.
        /// </summary>
        protected const string REG_DISCOVERY_INTERVAL_VALUE = "DiscoveryInterval";
        protected const string REG_DISCOVERY_TIMEOUT_VALUE = "DiscoveryTimeout";
        /// <summary>
        /// Stored in seconds; UserIdlePeriodMinutes divides by 60.
        /// </summary>
        protected const string REG_USER_IDLE_PERIOD_VALUE = "UserIdlePeriod";
        protected const string REG_DISCOVERY_USE_ICMP_VALUE = "ICMPDiscovery";
        protected const string REG_DISCOVERY_ICMP_TIMEOUT_VALUE = "ICMPDiscoveryTimeout";
        protected const string REG_DISCOVERY_CM_TCP_VALUE = "TCPDiscovery";
        protected const string REG_DISCOVERY_BCAST_VALUE = "BroadcastDiscovery";
        protected const string REG_DISCOVERY_MCAST_VALUE = "MulticastDiscovery";
        protected const string REG_DISCOVERY_AUTO_VALUE = "AutoDiscovery";
        protected const string REG_HIDE_GROUPED_ROOT_CLIENT_ENTRIES = "HideGroupedRootClientEntries";
        protected const string REG_USE_EXPLICIT_IP_RANGES_VALUE = "UseExplicitIpRanges";
		/// <summary>
		/// LoadDiscoverySettings reads this and UseExplicitIpRanges, but SaveDiscoverySettings
		/// writes neither, and both properties have protected setters.
		/// </summary>
		protected const string REG_REBUILD_GROUPS_ON_START= "RebuildGroupsOnStart";

        protected const string REG_EXCLUDE_XTC_VALUE = "ExcludeXtc";
        protected const string REG_EXCLUDE_WINCE_VALUE = "ExcludeWinCE";
        protected const string REG_EXCLUDE_LINUX_VALUE = "ExcludeLinux";

        protected const string REG_AGENT_RPC_PORT_VALUE = "AgentRPCPort";
        protected const string REG_AGENT_RPC_TIMEOUT_VALUE = "AgentRPCTimeout";
        protected const string REG_MGR_RPC_PORT_VALUE = "MgrRPCPort";
        protected const string REG_WOL_PORT_VALUE = "WakeOnLanPort";

        /// <summary>
        /// Both timeouts are stored in milliseconds, like DEF_FW_UPDATE_TIMEOUT and
        /// DEF_WEB_CLIENT_TIMEOUT.
        /// </summary>
        protected const string REG_FW_UPDATE_TIMEOUT_VALUE = "FwUpdateTimeout";
        protected const string REG_WEB_CLIENT_TIMEOUT_VALUE = "WebClientTimeout";
        protected const string REG_OBDEREN_HTTP_PORT_VALUE = "ObderenHTTPPort";
        protected const string REG_OBDEREN_HTTP_ROOT_VALUE = "ObderenHTTPRoot";

        protected const string REG_NXC_UDP_PORT_VALUE = "NxcUDPPort";
        protected const string REG_NXC_TCP_PORT_VALUE = "NxcTCPPort";
        protected const string REG_NXC_HTTP_PORT_VALUE = "NxcHTTPPort";
        protected const string REG_NXC_HTTP_ROOT_VALUE = "NxcHTTPRoot";

        /// <summary>
        /// An empty or missing value makes GetFirmwareSignatureCertPath use the default certificate
        /// file in InstallationPath.
        /// </summary>
        protected const string REG_FIRMWARE_SIGNATURE_CERT_PATH_VALUE = "FirmwareSignatureCertPath";

        protected const string REG_ALLOW_EXTERNAL_HTTP_VALUE = "AllowExternalHttp";
        protected const string REG_HTTPS_PORT_VALUE = "HttpsPort";
        protected const string REG_HTTPS_ROOT_VALUE = "HttpsRoot";

        protected const string REG_BOOTSERVER_ENABLED_VALUE = "BootServerEnabled";
        protected const string REG_PXE_BOOTFILE_VALUE = "PXEBootfile";
        protected const string REG_PXE_EFI_BOOTFILE_VALUE = "PXEEfiBootfile";
        protected const string REG_PXE_MENU_DELAY_VALUE = "PXEMenuDelay";

        protected const string REG_TFTP_HOST_VALUE = "TFTPHost";
        protected const string REG_TFTP_SERVER_ENABLED_VALUE = "TFTPEnabled";
        protected const string REG_TFTP_ALLOW_WRITE_VALUE = "TFTPAllowWrite";
        protected const string REG_TFTP_ALLOW_OVERWRITE_VALUE = "TFTPAllowOverwrite";
        protected const string REG_TFTP_ROOT_PATH_VALUE = "TFTPRootPath";
        /// <summary>
        /// DWORD written only when the MTU is at least MINIMUM_MTU; otherwise
        /// SaveBootServerSettings deletes it.
        /// </summary>
        protected const string REG_TFTP_MTU_VALUE = "TFTPMtu";
        protected const string REG_TFTP_TIMEOUT_VALUE = "TFTPTimeout";
        protected const string REG_TFTP_DISABLE_MAC_FILTER_VALUE = "TFTPDisableMacFilter";

        protected const string REG_PLATFORM_DATA_URL_VALUE = "PlatformDataURL";

        /// <summary>
        /// Read back as a string array, so the stored value must be a multi-string; a value of
        /// another kind fails the cast in LoadCfgTemplateSettings.
        /// </summary>
        public const string REG_CFG_TEMPLATE_FILE_EXCLUSIONS_VALUE = "CfgTemplateFileExclusions";
        protected const string REG_AUTOCONFIG_USE_GROUP_HIERARCHY_VALUE = "AutoConfigUseGroupHierarchy";
        protected const string REG_AUTOCONFIG_OVERLAY_CONFIGS_VALUE = "AutoConfigOverlayConfigs";
        protected const string REG_AUTOCONFIG_FILTER_BEYOND_PLATFORM_VALUE = "AutoConfigFilterBeyondPlatform";
        protected const string REG_APPLY_TEMPLATES_ASYNCHRONOUSLY_VALUE = "ApplyTemplatesAsynchronously";
        protected const string REG_MAX_CONFIG_TASK_THREADS_VALUE = "MaxConfigTaskThreads";
        protected const string REG_TEMPLATE_PRESERVE_CURRENT_HOSTNAME_VALUE = "TemplatePreserveCurrentHostname";
        protected const string REG_ALWAYS_SEND_WALLPAPER_VALUE = "AlwaysSendWallpaper";
        protected const string REG_ALWAYS_RETRIEVE_BEFORE_TEMPLATE_VALUE = "AlwaysRetrieveBeforeTemplate";

        protected const string REG_JSON_RPC_WS_PORT_VALUE = "JsonRpcWsPort";

        protected const string REG_NOVNC_AUTH_TIMEOUT_VALUE = "NoVNCAuthTimeout";
        protected const string REG_CLOUD_CONNECTION_SUPERSEDES_VALUE = "CloudConnectionSupersedes";

        /// <summary>
        /// The two TLS flags and BypassProxy are stored only when they differ from their defaults
        /// and are deleted otherwise, so an absent value means the default.
        /// </summary>
        protected const string REG_ALLOW_TLS1_VALUE = "AllowTls10";
        protected const string REG_ALLOW_TLS11_VALUE = "AllowTls11";
        protected const string REG_BYPASS_PROXY_VALUE = "BypassProxy";

        protected const string REG_NOS_DFW_PACKAGE_NAME_VALUE = "NosDfwPackageName";
        protected const string REG_PKOS_DFW_PACKAGE_NAME_VALUE = "PkosDfwPackageName";
        protected const string REG_ALLOW_AUTO_FW_DOWNGRADE = "AllowAutoFwDowngrade";
        protected const string REG_ONLY_WARN_FW_INCOMPATIBLE = "OnlyWarnFwIncompatible";

        protected const string REG_DISABLE_RPOS_LICENSE_CHECK_VALUE = "DisableRposLicenseCheck";

        /// <summary>
        /// The RegistrationPoolSize property reads and writes this value directly on every get and
        /// set, outside Load and Save.
        /// </summary>
        protected const string REG_REGISTRATION_POOL_SIZE = "RegistrationPoolSize";

        /// <summary>
        /// Fallback level when neither the registry nor the JSON holds one; LoadLoggingSettings
        /// passes it straight to GetValue.
        /// </summary>
        public const Logging.Level DEF_LOGGING_LEVEL = Logging.Level.Info;
        public const bool DEF_ENABLE_XTCR_LOGGING = false;
        public const bool DEF_LOG_NOT_FOUND_WARNINGS = false;

        /// <summary>
        /// Connection strings for several ODBC drivers; DEF_NET_DBCONNECTION_STRING is the one this
        /// class uses as the DBConnectionString default.
        /// </summary>
        public const string DEF_3_51_DBCONNECTION_STRING = "DRIVER={MySQL ODBC 3.51 Driver};SERVER=127.0.0.1;PORT=3306;DATABASE=BrimelioMgr;USER=root;OPTION=3;";
        public const string DEF_5_3_DBCONNECTION_STRING = "DRIVER={MySQL ODBC 5.3 Unicode Driver};SERVER=127.0.0.1;PORT=3306;DATABASE=BrimelioMgr;USER=root;OPTION=3;";
        public const string DEF_8_0_DBCONNECTION_STRING = "DRIVER={MySQL ODBC 8.0 Driver};SERVER=127.0.0.1;PORT=3306;DATABASE=BrimelioMgr;USER=root;OPTION=3;";
        /// <summary>
        /// Default for DBConnectionString, both as the property initializer and as the fallback
        /// when the DBC value is missing.
        /// </summary>
        public const string DEF_NET_DBCONNECTION_STRING = "SERVER=localhost;PORT=3306;SSLMODE=Disabled;DATABASE=BrimelioMgr;USER=root";

        /// <summary>
        /// Treat as read-only. CfgTemplateFileExclusions starts out as this very array object and
        /// ShouldSerializeCfgTemplateFileExclusions compares against it, so writing into its
        /// elements would change the default and the comparison together.
        /// </summary>
        public static readonly string[] DEF_CFG_TEMPLATE_FILE_EXCLUSIONS = { @"tmp\config\files\network" };

        /// <summary>
        /// Fallback that SubnetMask returns when no stored mask text can be parsed.
        /// </summary>
        public const string DEF_SUBNET_MASK = "255.255.255.0";

        /// <summary>
        /// Default remoting port, with the console port one above it.
        /// </summary>
        public const int DEF_REMOTING_PORT = 11132;
        public const int DEF_CONSOLE_PORT = 11133;
        public const int DEF_JOBS_LOG_MAX_ENTRIES = 50000;
        public const int DEF_JOBS_LOG_DAYS_TILL_EXPIRED = 180;
        /// <summary>
        /// Same number as DEF_JSON_RPC_WS_PORT.
        /// </summary>
        public const int DEF_BROADCAST_DISCOVERY_PORT = 52500;
        /// <summary>
        /// Milliseconds: 120000 is two minutes and reads as 120 through DiscoveryIntervalSeconds;
        /// the 30000 timeout below reads as 30.
        /// </summary>
        public const int DEF_DISCOVERY_INTERVAL = 120000;
        public const int DEF_DISCOVERY_TIMEOUT = 30000;
        /// <summary>
        /// Seconds: 900 reads as 15 through UserIdlePeriodMinutes.
        /// </summary>
        public const int DEF_USER_IDLE_PERIOD = 900;
        public const bool DEF_DISCOVERY_USE_ICMP = true;
        public const int DEF_DISCOVERY_ICMP_TIMEOUT = 500;
        public const bool DEF_DISCOVERY_CM_TCP = false;
        public const bool DEF_DISCOVERY_BCAST = true;
        public const bool DEF_DISCOVERY_MCAST = true;
        public const bool DEF_DISCOVERY_AUTO = true;

        public const bool DEF_EXCLUDE_XTC = false;
        public const bool DEF_EXCLUDE_WINCE = false;
        public const bool DEF_EXCLUDE_LINUX = false;

        /// <summary>
        /// Default agent and manager RPC ports, one apart.
        /// </summary>
        public const int DEF_AGENT_RPC_PORT = 52510;
        public const int MIN_AGENT_RPC_TIMEOUT = 30 * 1000; // 30 seconds.
        public const int DEF_AGENT_RPC_TIMEOUT = 60 * 1000; // 60 seconds.
        public const int DEF_MGR_RPC_PORT = 52511;
        /// <summary>
        /// UDP port 9 is the conventional Wake-on-LAN target port.
        /// </summary>
        public const int DEF_WOL_PORT = 9;
        public const int DEF_OBDEREN_AGENT_PORT = 80; // HTTP
        public const int DEF_OBDEREN_SECURE_AGENT_PORT = 443; // HTTPS
        /// <summary>
        /// 15 * 60 * 1000 = 900000 ms; the web client default below works out to 300000 ms.
        /// </summary>
        public const int DEF_FW_UPDATE_TIMEOUT = 15 * 60 * 1000; // 15 mins
        public const int DEF_WEB_CLIENT_TIMEOUT = 5 * 60 * 1000; // 5 mins

        public const int DEF_OBDEREN_HTTP_PORT = 52512; /* Port for local tsc to connect to HTTP server */
        public const string DEF_OBDEREN_HTTP_ROOT = "repository";

        public const int DEF_NXC_FTP_PORT = 21;		/* Port for FTP server used by nxc */
        public const int DEF_NXC_UDP_PORT = 1680;	/* Port for UDP server used by nxc */
        public const int DEF_NXC_TCP_PORT = 1680;	/* Port for TCP server used by nxc */
        public const int DEF_NXC_HTTP_PORT = 8001;	/* Port for HTTP server used by nxc */
        public const string DEF_NXC_HTTP_ROOT = "htdoc";/* Root Directory for HTTP server used by nxc */

        /// <summary>
        /// File name that GetFirmwareSignatureCertPath joins to InstallationPath when no explicit
        /// certificate path is set.
        /// </summary>
        public const string FIRMWARE_SIGNATURE_CERT_DEFAULT_FILENAME = "telveNia_BinaryCA_intermediate.pem";
        /// <summary>
        /// An empty default path makes GetFirmwareSignatureCertPath fall back to the default file.
        /// </summary>
        public const string DEF_FIRMWARE_SIGNATURE_CERT_PATH = "";

        public const int DEF_HTTPS_PORT = 8443;
        /// <summary>
        /// The matching property getters resolve relative roots such as this one against
        /// InstallationPath.
        /// </summary>
        public const string DEF_HTTPS_ROOT = "s_htdoc";

        public const bool DEF_BOOTSERVER_ENABLED = true;
        public const string DEF_PXE_BOOTFILE = "pxelinux.0";
        public const string DEF_PXE_EFI_BOOTFILE = "pxelinux.efi";
        public const int DEF_PXE_MENU_DELAY = 0;
        /// <summary>
        /// Standard BOOTP/DHCP server and client ports, followed by the TFTP port.
        /// </summary>
        public const int DEF_BOOTPS_PORT = 67;
        public const int DEF_BOOTPC_PORT = 68;
        public const int DEF_TFTP_PORT = 69;
        public const string DEF_TFTP_HOST = "localhost";
        public const bool DEF_TFTP_SERVER_ENABLED = true;
        public const bool DEF_TFTP_ALLOW_WRITE = false;
        public const bool DEF_TFTP_ALLOW_OVERWRITE = false;
        public const string DEF_TFTP_ROOT_PATH = "TFTPRoot";
        /// <summary>
        /// TFTPMtu reports only values from 576 to 1500. 576 is the smallest IPv4 datagram every
        /// host must accept, and 1500 is the usual Ethernet MTU.
        /// </summary>
        public const int MINIMUM_MTU = 576;
        public const int DEFAULT_ETHERNET_MTU = 1500;
        /// <summary>
        /// Milliseconds; TFTPTimeoutSeconds reads 5000 as 5.
        /// </summary>
        public const int DEF_TFTP_TIMEOUT = 5000;
        public const bool DEF_TFTP_DISABLE_MAC_FILTER = false;

        /// <summary>
        /// Default for PlatformDataURL, replaced by the registry value when one is stored.
        /// </summary>
        public const string DEF_PLATFORM_DATA_URL = "http://downloads.vendor.example/thinclient/downloads/manager/data";

        public const bool DEF_AUTOCONFIG_USE_GROUP_HIERARCHY = false;
        public const bool DEF_AUTOCONFIG_OVERLAY_CONFIGS = true;
        public const bool DEF_AUTOCONFIG_FILTER_BEYOND_PLATFORM = true;
        /// <summary>
        /// Default for MaxConfigTaskThreads, also its registry fallback in LoadCfgTemplateSettings.
        /// </summary>
        public const int DEF_MAX_CONFIG_TASK_THREADS = 6;

        public const int DEF_JSON_RPC_WS_PORT = 52500;

        public const int DEF_NOVNC_AUTH_TIMEOUT = 30;

        public const string DEF_NOS_DFW_PACKAGE_NAME = "5848_dfw_10.12.15x";
        public const string DEF_PKOS_DFW_PACKAGE_NAME = "PKOS_dfw_12.0.129.xx";
        public const string DEF_NOS_INJ_PACKAGE_NAME = "NOS-Q_inj_10.12.15x";
        public const bool DEF_ONLY_WARN_FW_INCOMPATIBLE = false;

        public const bool DEF_DISABLE_RPOS_LICENSE_CHECK = false;
        /// <summary>
        /// Fallback for RegistrationPoolSize when no registry value exists, and the value its
        /// setter substitutes for anything below 1.
        /// </summary>
        public const int DEF_REGISTRATION_POOL_SIZE = 32;

        /// <summary>
        /// The single shared object. It is null until the first Instance access, which assigns it
        /// before calling Load.
        /// </summary>
        protected static MgrSettings instance = null;

        /// <summary>
        /// Set to true only by LoadJson, on the object it deserializes. Off Windows, Load copies
        /// every instance field, compiler-generated auto-property backing fields included, so the
        /// flag also reaches Instance. JsonIgnore keeps it out of the file.
        /// </summary>
        [JsonIgnore]
        public bool LoadedFromJson { get; protected set; } = false;

        /// <summary>
        /// Tick count used as the seed for every Crypto instance and for the contract resolvers; 0
        /// means not yet known. LoadFirstStart fills it from the registry, and LoadJson makes sure
        /// the file holds a nonzero value.
        /// </summary>
        [JsonProperty("FirstStart")]
        public long FirstStart { get; protected set; } = 0;

        /// <summary>
        /// Positive ID from the registry on Windows with the server component installed; it stays 0
        /// when LoadId cannot run.
        /// </summary>
        [JsonProperty("ID")]
        public int Id { get; protected set; } = 0;

        /// <summary>
        /// ID that Server expects the Manager that is "relaying" the Agent(s) to use.
        /// </summary>
        [JsonProperty("WsRelayCode")]
        public Guid WsRelayCode { get; protected set; } = Guid.Empty;

        // Logging

        [JsonProperty("LoggingLevel")]
        [DefaultValue(DEF_LOGGING_LEVEL)]
        public Logging.Level LoggingLevel { get; set; } = DEF_LOGGING_LEVEL;

        /// <summary>
        /// IgnoreAndPopulate leaves the member out of written JSON when it equals its DefaultValue,
        /// and sets it to that DefaultValue when the member is missing from read JSON. The plain
        /// Ignore used on some later members skips the write the same way but leaves the
        /// initializer in place on read.
        /// </summary>
        [JsonProperty("EnableXtcRLogging", DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
        [DefaultValue(DEF_ENABLE_XTCR_LOGGING)]
        public bool EnableXtcRLogging { get; set; } = DEF_ENABLE_XTCR_LOGGING;

        /// <summary>
        /// Somewhere between default value and config file we should recognize that 
        /// an always-unassigned client config is generally benign, so we can benefit from
        /// no longer receiving __tmp_config__ config_not_found on connection for each client 
        /// that will never have a config.
        /// </summary>
        [JsonProperty("LogNotFoundWarnings", DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
        [DefaultValue(DEF_LOG_NOT_FOUND_WARNINGS)]
        public bool LogNotFoundWarnings { get; set; } = DEF_LOG_NOT_FOUND_WARNINGS;

        // Database

        [JsonProperty(REG_DBCONNECTION_STRING_VALUE, DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
        [DefaultValue(DEF_NET_DBCONNECTION_STRING)]
        public string DBConnectionString { get; set; } = DEF_NET_DBCONNECTION_STRING;

        /// <summary>
        /// The registry stores both database flags as DWORDs with a fallback of 1, matching the
        /// true defaults here.
        /// </summary>
        [JsonProperty(REG_RUN_MY_SQL_CHECK_VALUE, DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
        [DefaultValue(true)]
        public bool RunMySqlCheck { get; set; } = true;

        [JsonProperty(REG_RUN_DB_TABLES_INIT_VALUE, DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
        [DefaultValue(true)]
        public bool RunDbTablesInit { get; set; } = true;

        /// <summary>
        /// Only the adapter's id goes into JSON. Setting it during deserialization or from the
        /// registry looks the adapter up, and that triggers adapter enumeration through
        /// NetAdapters.
        /// </summary>
        [JsonProperty(REG_SELECTED_ADAPTER_VALUE)]
        public string SelectedAdapterId
        {
            // Returns an empty string, never null, when no adapter is selected.
            get { return SelectedNetAdapter?.Id ?? ""; }
            set
            {
                // A blank id clears the selection without any lookup. So does an enumeration
                // failure that leaves NetAdapters null.
                if (!string.IsNullOrWhiteSpace(value) && NetAdapters != null)
                {
                    // Ids are matched without regard to case, and the first match wins; an id
                    // outside the list (the loopback adapter) is looked up by itself.
                    SelectedNetAdapter = NetAdapters.FirstOrDefault(a => a.Id.EqualsIgnoreCase(value)) ?? NetAdapter.GetNetworkAdapter(value);
                }
                else
                {
                    SelectedNetAdapter = null;
                }
            }
        }

        /// <summary>
        /// Resolved adapter object, kept out of JSON because only its id is persisted.
        /// </summary>
        [JsonIgnore]
        public NetAdapter SelectedNetAdapter { get; set; } = null;

        /// <summary>
        /// IPv4 unicast addresses of every interface that is up, replaced as a whole by
        /// EnumerateLocalIpAddresses.
        /// </summary>
        [JsonIgnore]
        public List<IPAddress> LocalIpAddresses { get; set; } = new List<IPAddress>();

        /// <summary>
        /// Cached text of the selected adapter's IPv4 address. Newtonsoft serializes this protected
        /// field because it carries JsonProperty. The IpAddress getter parses it, after refreshing
        /// it from the registry on Windows.
        /// </summary>
        [JsonProperty(REG_SELECTED_IPADDRESS_VALUE, DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate, NullValueHandling = NullValueHandling.Ignore)]
        [DefaultValue("")]
        protected string selectedAdapterIpAddress = "";

        /// <summary>
        /// Cached subnet mask text. LoadNetAdapterSettings sets it to null when the adapter reports
        /// no mask, and NullValueHandling.Ignore then leaves it out of the JSON.
        /// </summary>
        [JsonProperty(REG_SELECTED_SUBNET_MASK_VALUE, DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate, NullValueHandling = NullValueHandling.Ignore)]
        [DefaultValue("")]
        protected string selectedAdapterNetMask = "";

        /// <summary>
        /// Left out of written JSON while false; LoadRemotingSettings reads it from the registry.
        /// </summary>
        [JsonProperty("EnableWcfTraceLogging", DefaultValueHandling = DefaultValueHandling.Ignore)]
        [DefaultValue(false)]
        public bool EnableWcfTraceLogging { get; set; } = false;

        /// <summary>
        /// Security of the WCF endpoints. TransportWithMessageCredential (default) is the product's
        /// mode. None is for hosts whose WCF lacks it (Mono): plain net.tcp on loopback, the caller's
        /// user name and password travel in a message header and WcfCallerCheck decides.
        /// </summary>
        [JsonProperty("WcfSecurityMode", DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
        [DefaultValue(System.ServiceModel.SecurityMode.TransportWithMessageCredential)]
        public System.ServiceModel.SecurityMode WcfSecurityMode { get; set; } = System.ServiceModel.SecurityMode.TransportWithMessageCredential;

        /// <summary>
        /// Port of the per-call WCF endpoint; 0 (default) shares RemotingPort through Net.TCP port
        /// sharing, which Mono lacks, so there it needs a port of its own.
        /// </summary>
        [JsonProperty("WcfPerCallPort", DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
        [DefaultValue(0)]
        public int WcfPerCallPort { get; set; } = 0;

        /// <summary>
        /// With no DefaultValueHandling, this port is always written to JSON, even at its default.
        /// </summary>
        [JsonProperty("RemotingPort")]
        [DefaultValue(DEF_REMOTING_PORT)]
        public int RemotingPort { get; set; } = DEF_REMOTING_PORT;

        [JsonProperty("AllowSelfSignedCert", DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
        [DefaultValue(true)]
        public bool AllowSelfSignedCert { get; set; } = true;

        /// <summary>
        /// The JSON name is written out as a literal equal to REG_SSL_CERT_THUMBPRINT_VALUE, while
        /// the property itself is spelled differently.
        /// </summary>
        [JsonProperty("SslCertThumprint")]
        public string SslCertThumbprint {
            get {
                return sslCertThumbprint;
            }
            set {
                // Removes every whitespace character and every Unicode category C (control, format
                // and similar) character, then uppercases the rest; null or empty becomes "". For
                // example, " ab cd ef " becomes "ABCDEF".
                sslCertThumbprint = !string.IsNullOrEmpty(value) ? Regex.Replace(value, @"(\s+|\p{C}+)", string.Empty).ToUpper() : "";
            }
        }
        /// <summary>
        /// Never null, because the setter maps null to an empty string, so SaveRemotingSettings can
        /// pass it straight to SetValue.
        /// </summary>
        protected string sslCertThumbprint = "";

        [JsonProperty("DefaultConsolePort")]
        [DefaultValue(DEF_CONSOLE_PORT)]
        public int DefaultConsolePort { get; set; } = DEF_CONSOLE_PORT;

        /// <summary>
        /// Plain Ignore: left out of JSON at its default and not populated on read, so the
        /// initializer supplies the default.
        /// </summary>
        [JsonProperty("JobsLogMaxEntries", DefaultValueHandling = DefaultValueHandling.Ignore)]
        [DefaultValue(DEF_JOBS_LOG_MAX_ENTRIES)]
        public int JobsLogMaxEntries { get; set; } = DEF_JOBS_LOG_MAX_ENTRIES;

        [JsonProperty("JobsLogDaysTillExpired", DefaultValueHandling = DefaultValueHandling.Ignore)]
        [DefaultValue(DEF_JOBS_LOG_DAYS_TILL_EXPIRED)]
        public int JobsLogDaysTillExpired { get; set; } = DEF_JOBS_LOG_DAYS_TILL_EXPIRED;

        [JsonProperty("AutoDiscovery")]
        [DefaultValue(DEF_DISCOVERY_AUTO)]
        public bool AutoDiscovery { get; set; } = DEF_DISCOVERY_AUTO;

        [JsonProperty("DiscoveryInterval")]
        [DefaultValue(DEF_DISCOVERY_INTERVAL)]
        public int DiscoveryInterval { get; set; } = DEF_DISCOVERY_INTERVAL;

        /// <summary>
        /// Converts the millisecond interval for callers that work in seconds. Reading truncates,
        /// so 1500 ms reads as 1. Writing multiplies, so 90 becomes 90000 ms, and values above
        /// 2147483 seconds overflow int.
        /// </summary>
        [JsonIgnore]
        public int DiscoveryIntervalSeconds
        {
            get { return DiscoveryInterval / 1000; }
            set { DiscoveryInterval = value * 1000; }
        }

        [JsonProperty("DiscoveryTimeout")]
        [DefaultValue(DEF_DISCOVERY_TIMEOUT)]
        public int DiscoveryTimeout { get; set; } = DEF_DISCOVERY_TIMEOUT;

        /// <summary>
        /// Same conversion and truncation as DiscoveryIntervalSeconds: 30000 ms reads as 30, and
        /// writing 45 stores 45000.
        /// </summary>
        [JsonIgnore]
        public int DiscoveryTimeoutSeconds
        {
            get { return DiscoveryTimeout / 1000; }
            set { DiscoveryTimeout = value * 1000; }
        }

        [JsonProperty("UserIdlePeriod")]
        [DefaultValue(DEF_USER_IDLE_PERIOD)]
        public int UserIdlePeriod { get; set; } = DEF_USER_IDLE_PERIOD;

        /// <summary>
        /// Minutes view of the seconds value: 900 and 959 both read as 15, and writing 20 stores
        /// 1200.
        /// </summary>
        [JsonIgnore]
        public int UserIdlePeriodMinutes
        {
            get { return UserIdlePeriod / 60; }
            set { UserIdlePeriod = value * 60; }
        }

        /// <summary>
        /// The JSON and registry name BroadcastDiscovery maps to the property DiscoveryBroadcast.
        /// </summary>
        [JsonProperty("BroadcastDiscovery")]
        [DefaultValue(DEF_DISCOVERY_BCAST)]
        public bool DiscoveryBroadcast { get; set; } = DEF_DISCOVERY_BCAST;

        [JsonProperty("BroadcastDiscoveryPort")]
        [DefaultValue(DEF_BROADCAST_DISCOVERY_PORT)]
        public int BroadcastDiscoveryPort { get; set; } = DEF_BROADCAST_DISCOVERY_PORT;

        [JsonProperty("MulticastDiscovery")]
        [DefaultValue(DEF_DISCOVERY_MCAST)]
        public bool MulticastDiscovery { get; set; } = DEF_DISCOVERY_MCAST;

        [JsonProperty("ICMPDiscovery")]
        [DefaultValue(DEF_DISCOVERY_USE_ICMP)]
        public bool ICMPDiscovery { get; set; } = DEF_DISCOVERY_USE_ICMP;

        [JsonProperty("ICMPDiscoveryTimeout")]
        [DefaultValue(DEF_DISCOVERY_ICMP_TIMEOUT)]
        public int ICMPDiscoveryTimeout { get; set; } = DEF_DISCOVERY_ICMP_TIMEOUT;

        /// <summary>
        /// The registry loader reads this as a DWORD with the DEF_DISCOVERY_CM_TCP fallback turned
        /// into 0.
        /// </summary>
        [JsonProperty("TCPDiscovery")]
        [DefaultValue(DEF_DISCOVERY_CM_TCP)]
        public bool TCPDiscovery { get; set; } = DEF_DISCOVERY_CM_TCP;

        [JsonProperty("HideGroupedRootClientEntries")]
        [DefaultValue(false)]
        public bool HideGroupedRootClientEntries { get; set; } = false;

        /// <summary>
        /// The setter is protected. Outside this class the value comes from the registry through
        /// LoadDiscoverySettings, or from JSON, which Newtonsoft can assign because the member
        /// carries JsonProperty.
        /// </summary>
        [JsonProperty("UseExplicitIpRanges", DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
        [DefaultValue(false)]
        public bool UseExplicitIpRanges { get; protected set; } = false;

        /// <summary>
        /// Defaults to true, like the registry fallback of 1 in LoadDiscoverySettings.
        /// </summary>
        [JsonProperty("RebuildGroupsOnStart", DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
        [DefaultValue(true)]
        public bool RebuildGroupsOnStart { get; protected set; }= true;

        /// <summary>
        /// LoadPlatformExclusions reads the three exclusion flags from DWORD values, each
        /// defaulting to false.
        /// </summary>
        [JsonProperty("ExcludeXtc", DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
        [DefaultValue(DEF_EXCLUDE_XTC)]
        public bool ExcludeXtc { get; set; } = DEF_EXCLUDE_XTC;

        [JsonProperty("ExcludeWinCE", DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
        [DefaultValue(DEF_EXCLUDE_WINCE)]
        public bool ExcludeWinCE { get; set; } = DEF_EXCLUDE_WINCE;

        [JsonProperty("ExcludeLinux", DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
        [DefaultValue(DEF_EXCLUDE_LINUX)]
        public bool ExcludeLinux { get; set; } = DEF_EXCLUDE_LINUX;

        [JsonProperty("AgentRPCPort")]
        [DefaultValue(DEF_AGENT_RPC_PORT)]
        public int AgentRpcPort { get; set; } = DEF_AGENT_RPC_PORT;

        /// <summary>
        /// Milliseconds. LoadAgentRpcSettings raises stored values below MIN_AGENT_RPC_TIMEOUT to
        /// that minimum.
        /// </summary>
        [JsonProperty("AgentRPCTimeout")]
        [DefaultValue(DEF_AGENT_RPC_TIMEOUT)]
        public int AgentRpcTimeout { get; set; } = DEF_AGENT_RPC_TIMEOUT;

        /// <summary>
        /// Seconds view of AgentRpcTimeout: 60000 reads as 60 and writing 45 stores 45000. A value
        /// below 30 set here is not clamped until the next LoadAgentRpcSettings.
        /// </summary>
        [JsonIgnore]
        public int AgentRpcTimeoutSeconds
        {
            get { return AgentRpcTimeout / 1000; }
            set { AgentRpcTimeout = value * 1000; }
        }

        /// <summary>
        /// Plain-text agent password held in memory; SaveAgentPassword encrypts it on the way into
        /// the registry.
        /// </summary>
        protected string agentPassword = "";

        /// <summary>
        /// Marked JsonEncrypt and serialized through contract resolvers that receive a crypto seed.
        /// Reading it has a side effect: a blank value makes the getter reload from the registry.
        /// </summary>
        [JsonProperty("AgentPassword", DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate, NullValueHandling = NullValueHandling.Ignore)]
        [JsonEncrypt]
        [DefaultValue("")]
        public string AgentPassword {
            get {
                // Each read of a blank password calls LoadAgentPassword again, so serializing a
                // settings object can hit the registry. Off Windows that call returns false
                // without changing anything, and the value stays blank.
                if (string.IsNullOrWhiteSpace(agentPassword))
                {
                    LoadAgentPassword();
                }
                return agentPassword;
            }
            set {
                // Stores the value as given; nothing reaches the registry until SaveAgentPassword
                // or Save runs.
                agentPassword = value;
            }
        }

        [JsonProperty("MgrRPCPort")]
        [DefaultValue(DEF_MGR_RPC_PORT)]
        public int MgrRpcPort { get; set; } = DEF_MGR_RPC_PORT;

        [JsonProperty("WakeOnLanPort")]
        [DefaultValue(DEF_WOL_PORT)]
        public int WOLPort { get; set; } = DEF_WOL_PORT;

        /// <summary>
        /// Both this and WebClientTimeout are in milliseconds.
        /// </summary>
        [JsonProperty("FwUpdateTimeout")]
        [DefaultValue(DEF_FW_UPDATE_TIMEOUT)]
        public int FwUpdateTimeout { get; set; } = DEF_FW_UPDATE_TIMEOUT;

        [JsonProperty("WebClientTimeout")]
        [DefaultValue(DEF_WEB_CLIENT_TIMEOUT)]
        public int WebClientTimeout { get; set; } = DEF_WEB_CLIENT_TIMEOUT;

        [JsonProperty("ObderenHTTPPort")]
        [DefaultValue(DEF_OBDEREN_HTTP_PORT)]
        public int ObderenHTTPPort { get; set; } = DEF_OBDEREN_HTTP_PORT;

        /// <summary>
        /// This public field is what is serialised and copied by reflection. ObderenHTTPRoot only
        /// resolves it and writes it back raw.
        /// </summary>
        [JsonProperty("ObderenHTTPRoot")]
        [DefaultValue(DEF_OBDEREN_HTTP_ROOT)]
        public string obderenHTTPRoot = DEF_OBDEREN_HTTP_ROOT;

        /// <summary>
        /// Resolved view of obderenHTTPRoot: a relative root is joined to InstallationPath, and a
        /// rooted one is returned unchanged. With InstallationPath C:\App, "repository" reads as
        /// C:\App\repository, while D:\repo reads as D:\repo.
        /// </summary>
        [JsonIgnore]
        public string ObderenHTTPRoot
        {
            get
            {
                // A null field counts as not rooted, and Path.Combine throws on a null argument,
                // so the getter throws while the field is null.
                if (!Path.IsPathRooted(obderenHTTPRoot))
                    return Path.Combine(InstallationPath, obderenHTTPRoot);
                else
                    return obderenHTTPRoot;
            }
            set
            {
                // Stores the raw text, so a relative value reads back in resolved form.
                obderenHTTPRoot = value;
            }
        }

        [JsonProperty("NxcUDPPort")]
        [DefaultValue(DEF_NXC_UDP_PORT)]
        public int NxcUDPPort { get; set; } = DEF_NXC_UDP_PORT;

        [JsonProperty("NxcTCPPort")]
        [DefaultValue(DEF_NXC_TCP_PORT)]
        public int NxcTCPPort { get; set; } = DEF_NXC_TCP_PORT;

        [JsonProperty("NxcHTTPPort")]
        [DefaultValue(DEF_NXC_HTTP_PORT)]
        public int NxcHTTPPort { get; set; } = DEF_NXC_HTTP_PORT;

        /// <summary>
        /// Raw NXC root as entered; SaveLinuxSettings writes this field, not the resolved property.
        /// </summary>
        [JsonProperty("NxcHTTPRoot")]
        [DefaultValue(DEF_NXC_HTTP_ROOT)]
        public string nxcHttpRoot = DEF_NXC_HTTP_ROOT;

        /// <summary>
        /// Same resolution as ObderenHTTPRoot, so the default htdoc becomes a folder under
        /// InstallationPath.
        /// </summary>
        [JsonIgnore]
        public string NxcHTTPRoot
        {
            get
            {
                if (!Path.IsPathRooted(nxcHttpRoot))
                    return Path.Combine(InstallationPath, nxcHttpRoot);
                else
                    return nxcHttpRoot;
            }
            set
            {
                nxcHttpRoot = value;
            }
        }

        /// <summary>
        /// Blank means use the default certificate. Any other value is returned as given, without
        /// InstallationPath resolution.
        /// </summary>
        [JsonProperty("FirmwareSignatureCertPath", DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
        [DefaultValue(DEF_FIRMWARE_SIGNATURE_CERT_PATH)]
        public string FirmwareSignatureCertPath { get; set; } = DEF_FIRMWARE_SIGNATURE_CERT_PATH;

        /// <summary>
        /// Returns the explicit path when one is set; otherwise joins InstallationPath with the
        /// default certificate file name. A null InstallationPath is treated as empty, which gives
        /// just the file name, relative to the current directory.
        /// </summary>
        public string GetFirmwareSignatureCertPath()
        {
            if (string.IsNullOrWhiteSpace(FirmwareSignatureCertPath))
            {
                 return Path.Combine(InstallationPath ?? "", FIRMWARE_SIGNATURE_CERT_DEFAULT_FILENAME);
            }

            return FirmwareSignatureCertPath;
        }

        [JsonProperty("AllowExternalHttp", DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
        [DefaultValue(true)]
        public bool AllowExternalHttp { get; set; } = true;

        [JsonProperty("HttpsPort")]
        [DefaultValue(DEF_HTTPS_PORT)]
        public int HttpsPort { get; set; } = DEF_HTTPS_PORT;

        /// <summary>
        /// Raw HTTPS root; SaveWebServerSettings writes this field as entered.
        /// </summary>
        [JsonProperty("HttpsRoot")]
        [DefaultValue(DEF_HTTPS_ROOT)]
        public string httpsRoot = DEF_HTTPS_ROOT;

        /// <summary>
        /// Same InstallationPath resolution as the other root properties. LoadWebServerSettings
        /// assigns through this setter, which keeps the registry text raw.
        /// </summary>
        [JsonIgnore]
        public string HttpsRoot
        {
            get
            {
                if (!Path.IsPathRooted(httpsRoot))
                    return Path.Combine(InstallationPath, httpsRoot);
                else
                    return httpsRoot;
            }
            set
            {
                httpsRoot = value;
            }
        }

        [JsonProperty("PlatformDataURL")]
        [DefaultValue(DEF_PLATFORM_DATA_URL)]
        public string PlatformDataURL { get; set; } = DEF_PLATFORM_DATA_URL;

        /// <summary>
        /// Has no DefaultValue attribute; ShouldSerializeCfgTemplateFileExclusions decides whether
        /// it is written.
        /// </summary>
        [JsonProperty("CfgTemplateFileExclusions")]
        public string[] CfgTemplateFileExclusions { get; set; } = DEF_CFG_TEMPLATE_FILE_EXCLUSIONS;

        /// <summary>
        /// Newtonsoft calls a public ShouldSerialize method named after a property to decide
        /// whether to write that property. The list is left out when null or when its elements
        /// equal the default's in order, so a fresh array holding the single default entry is left
        /// out too. An empty array is written.
        /// </summary>
        public bool ShouldSerializeCfgTemplateFileExclusions()
        {
            return CfgTemplateFileExclusions != null && !CfgTemplateFileExclusions.SequenceEqual(DEF_CFG_TEMPLATE_FILE_EXCLUSIONS);
        }

        [JsonProperty("AutoConfigUseGroupHierarchy", DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
        [DefaultValue(DEF_AUTOCONFIG_USE_GROUP_HIERARCHY)]
        public bool AutoConfigUseGroupHierarchy { get; set; } = DEF_AUTOCONFIG_USE_GROUP_HIERARCHY;

        [JsonProperty("AutoConfigOverlayConfigs", DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
        [DefaultValue(DEF_AUTOCONFIG_OVERLAY_CONFIGS)]
        public bool AutoConfigOverlayConfigs { get; set; } = DEF_AUTOCONFIG_OVERLAY_CONFIGS;

        [JsonProperty("ApplyTemplatesAsynchronously", DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
        [DefaultValue(true)]
        public bool ApplyTemplatesAsynchronously { get; set; } = true;
        
        /// <summary>
        /// LoadCfgTemplateSettings reads this from a DWORD, falling back to 6.
        /// </summary>
        [JsonProperty("MaxConfigTaskThreads", DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
        [DefaultValue(DEF_MAX_CONFIG_TASK_THREADS)]
        public int MaxConfigTaskThreads { get; set; } = DEF_MAX_CONFIG_TASK_THREADS;

        [JsonProperty("TemplatePreserveCurrentHostname", DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
        [DefaultValue(true)]
        public bool TemplatePreserveCurrentHostname { get; set; } = true;

        [JsonProperty("AlwaysSendWallpaper", DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
        [DefaultValue(false)]
        public bool AlwaysSendWallpaper { get; set; } = false;

        [JsonProperty("AlwaysRetrieveBeforeTemplate", DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
        [DefaultValue(false)]
        public bool AlwaysRetrieveBeforeTemplate { get; set; } = false;

        [JsonProperty("AutoConfigFilterBeyondPlatform", DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
        [DefaultValue(DEF_AUTOCONFIG_FILTER_BEYOND_PLATFORM)]
        public bool AutoConfigFilterBeyondPlatform { get; set; } = DEF_AUTOCONFIG_FILTER_BEYOND_PLATFORM;

        /// <summary>
        /// LoadBootServerSettings and SaveBootServerSettings load and save the boot server settings
        /// as one group.
        /// </summary>
        [JsonProperty("BootServerEnabled")]
        [DefaultValue(DEF_BOOTSERVER_ENABLED)]
        public bool BootServerEnabled { get; set; } = DEF_BOOTSERVER_ENABLED;

        [JsonProperty("PXEBootfile")]
        [DefaultValue(DEF_PXE_BOOTFILE)]
        public string PXEBootfile { get; set; } = DEF_PXE_BOOTFILE;

        [JsonProperty("PXEEfiBootfile")]
        [DefaultValue(DEF_PXE_EFI_BOOTFILE)]
        public string PXEEfiBootfile { get; set; } = DEF_PXE_EFI_BOOTFILE;

        [JsonProperty("PXEMenuDelay")]
        [DefaultValue(DEF_PXE_MENU_DELAY)]
        public int PXEMenuDelay { get; set; } = DEF_PXE_MENU_DELAY;

        [JsonProperty("TFTPHost")]
        [DefaultValue(DEF_TFTP_HOST)]
        public string TFTPHost { get; set; } = DEF_TFTP_HOST;

        [JsonProperty("TFTPEnabled")]
        [DefaultValue(DEF_TFTP_SERVER_ENABLED)]
        public bool TFTPServerEnabled { get; set; } = DEF_TFTP_SERVER_ENABLED;

        [JsonProperty("TFTPAllowWrite")]
        [DefaultValue(DEF_TFTP_ALLOW_WRITE)]
        public bool TFTPAllowWrite { get; set; } = DEF_TFTP_ALLOW_WRITE;

        [JsonProperty("TFTPAllowOverwrite")]
        [DefaultValue(DEF_TFTP_ALLOW_OVERWRITE)]
        public bool TFTPAllowOverwrite { get; set; } = DEF_TFTP_ALLOW_OVERWRITE;

        /// <summary>
        /// Raw TFTP root. LoadBootServerSettings and SaveBootServerSettings read and write this
        /// field directly, bypassing the property.
        /// </summary>
        [JsonProperty("TFTPRootPath")]
        [DefaultValue(DEF_TFTP_ROOT_PATH)]
        public string tftpRootPath = DEF_TFTP_ROOT_PATH;

        /// <summary>
        /// Resolved TFTP root: the relative default TFTPRoot becomes the TFTPRoot folder under
        /// InstallationPath.
        /// </summary>
        [JsonIgnore]
        public string TFTPRootPath
        {
            get
            {
                if (!Path.IsPathRooted(tftpRootPath))
                    return Path.Combine(InstallationPath, tftpRootPath);
                else
                    return tftpRootPath;
            }
            set
            {
                tftpRootPath = value;
            }
        }

        [JsonProperty("TFTPTimeout")]
        [DefaultValue(DEF_TFTP_TIMEOUT)]
        public int TFTPTimeout { get; set; } = DEF_TFTP_TIMEOUT;

        /// <summary>
        /// Seconds view: 5000 ms reads as 5, and writing 3 stores 3000.
        /// </summary>
        [JsonIgnore]
        public int TFTPTimeoutSeconds
        {
            get { return TFTPTimeout / 1000; }
            set { TFTPTimeout = value * 1000; }
        }

        /// <summary>
        /// Raw MTU as stored, where 0 means unset. LoadBootServerSettings copies the registry value
        /// here unchecked, so any number can sit in this field.
        /// </summary>
        [JsonProperty("TFTPMtu", DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
        [DefaultValue(0)]
        public int tftpMtu = 0;

        /// <summary>
        /// Reports 0 for anything outside 576 to 1500, so readers see either a usable MTU or 0. The
        /// setter only turns values below 576 into 0. So setting 9000 keeps 9000 in the field, the
        /// getter reads 0, and SaveBootServerSettings still stores 9000 because it checks only the
        /// lower bound.
        /// </summary>
        [JsonIgnore]
        public int TFTPMtu
        {
            get
            {
                if (tftpMtu < MINIMUM_MTU || tftpMtu > DEFAULT_ETHERNET_MTU)
                {
                    return 0;
                }
                return tftpMtu;
            }
            set
            {
                // Values below 576, including 0 and negatives, collapse to 0, and
                // SaveBootServerSettings then deletes the registry value.
                if (value < MINIMUM_MTU)
                {
                    this.tftpMtu = 0;
                }
                else
                {
                    this.tftpMtu = value;
                }
            }
        }

        [JsonProperty("TFTPDisableMacFilter", DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
        [DefaultValue(DEF_TFTP_DISABLE_MAC_FILTER)]
        public bool TFTPDisableMacFilter { get; set; } = DEF_TFTP_DISABLE_MAC_FILTER;

        /// <summary>
        /// SaveDomainSettings stores the domain fields and deletes a value rather than storing an
        /// empty string.
        /// </summary>
        [JsonProperty("DomainName", DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
        [DefaultValue("")]
        public string DomainName { get; set; } = string.Empty;

        [JsonProperty("DomainOuName", DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
        [DefaultValue("")]
        public string DomainOu { get; set; } = string.Empty;

        [JsonProperty("DAUsername", DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
        [DefaultValue("")]
        public string DAUsername { get; set; } = string.Empty;

        /// <summary>
        /// Plain-text domain account password. LoadDomainSettings decrypts into it and
        /// SaveDomainSettings encrypts from it.
        /// </summary>
        protected string daPassword = "";

        /// <summary>
        /// Unlike AgentPassword, the getter does not reload from the registry. The value comes from
        /// LoadDomainSettings, from JSON or from the setter.
        /// </summary>
        [JsonProperty("DAPassword", DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate, NullValueHandling = NullValueHandling.Ignore)]
        [JsonEncrypt]
        [DefaultValue("")]
        public string DAPassword
        {
            get
            {
                return daPassword;
            }
            set
            {
                daPassword = value;
            }
        }

        /// <summary>
        /// LoadMgrRpcSettings and SaveMgrRpcSettings load and save this together with MgrRpcPort.
        /// </summary>
        [JsonProperty("JsonRpcWsPort")]
        [DefaultValue(DEF_JSON_RPC_WS_PORT)]
        public int JsonRpcWsPort { get; set; } = DEF_JSON_RPC_WS_PORT;

        [JsonProperty("NoVNCAuthTimeout", DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
        [DefaultValue(DEF_NOVNC_AUTH_TIMEOUT)]
        public int NoVNCAuthTimeout { get; set; } = DEF_NOVNC_AUTH_TIMEOUT;

        /// <summary>
        /// LoadCloudSettings reads this with a registry fallback of 1.
        /// </summary>
        [JsonProperty("CloudConnectionSupersedes", DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
        [DefaultValue(true)]
        public bool CloudConnectionSupersedes { get; set; } = true;

        /// <summary>
        /// With plain Ignore, the flag is written to JSON only when true. SetTlsProtocol turns the
        /// two TLS flags into the process-wide protocol set.
        /// </summary>
        [JsonProperty("AllowTls10", DefaultValueHandling = DefaultValueHandling.Ignore)]
        [DefaultValue(false)]
        public bool AllowTls1 { get; set; } = false;

        [JsonProperty("AllowTls11", DefaultValueHandling = DefaultValueHandling.Ignore)]
        [DefaultValue(false)]
        public bool AllowTls11 { get; set; } = false;

        /// <summary>
        /// Defaults to true; the registry keeps a value only while it is false.
        /// </summary>
        [JsonProperty("BypassProxy", DefaultValueHandling = DefaultValueHandling.Ignore)]
        [DefaultValue(true)]
        public bool BypassProxy { get; set; } = true;

        [JsonProperty("NosDfwPackageName")]
        [DefaultValue(DEF_NOS_DFW_PACKAGE_NAME)]
        public string NosDfwPackageName { get; set; } = DEF_NOS_DFW_PACKAGE_NAME;

        [JsonProperty("PkosDfwPackageName")]
        [DefaultValue(DEF_PKOS_DFW_PACKAGE_NAME)]
        public string PkosDfwPackageName { get; set; } = DEF_PKOS_DFW_PACKAGE_NAME;

        /// <summary>
        /// LoadLinuxSettings reads this with a fallback of 0.
        /// </summary>
        [JsonProperty("AllowAutoFwDowngrade", DefaultValueHandling = DefaultValueHandling.Ignore)]
        [DefaultValue(false)]
        public bool AllowAutoFwDowngrade { get; set; } = false;

        [JsonProperty("OnlyWarnFwIncompatible", DefaultValueHandling = DefaultValueHandling.Ignore)]
        [DefaultValue(DEF_ONLY_WARN_FW_INCOMPATIBLE)]
        public bool OnlyWarnFwIncompatible { get; set; } = DEF_ONLY_WARN_FW_INCOMPATIBLE;

        [JsonProperty("DisableRposLicenseCheck", DefaultValueHandling = DefaultValueHandling.Ignore)]
        [DefaultValue(DEF_DISABLE_RPOS_LICENSE_CHECK)]
        public bool DisableRposLicenseCheck { get; set; } = DEF_DISABLE_RPOS_LICENSE_CHECK;

        /// <summary>
        /// Cached pool size. The property refreshes it from the registry on every read and falls
        /// back to it when the registry cannot be read.
        /// </summary>
        protected int registrationPoolSize = DEF_REGISTRATION_POOL_SIZE;

        /// <summary>
        /// The setter also runs during JSON deserialization, so loading a settings file can write
        /// this value into the registry on Windows.
        /// </summary>
        [JsonProperty("RegistrationPoolSize")]
        [DefaultValue(DEF_REGISTRATION_POOL_SIZE)]
        public int RegistrationPoolSize {
            // Get queries registry first, as this may have been changed by the Manager on startup.
            get
            {
                try
                {
                    // Opened read-only; a missing key leaves the cached value unchanged.
                    using (RegistryKey srvKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32).OpenSubKey(REG_SRV_KEY))
                    {
                        if (srvKey != null)
                        {
                            // The cast needs a DWORD. A value of any other kind throws into the
                            // empty catch, and the cached value is returned.
                            registrationPoolSize = (int)srvKey.GetValue(REG_REGISTRATION_POOL_SIZE, DEF_REGISTRATION_POOL_SIZE);
                        }
                    }
                }catch
                {
                }

                return registrationPoolSize;
            }
            set
            {
                try
                {
                    // Values below 1 become DEF_REGISTRATION_POOL_SIZE, so 0 and -5 both store 32.
                    if (value < 1)
                        value = DEF_REGISTRATION_POOL_SIZE;
                    // Opened writable. If the key does not exist, the new value is only cached,
                    // not stored, and the next get keeps returning that cached value.
                    using (RegistryKey srvKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32).OpenSubKey(REG_SRV_KEY, true))
                    {
                        registrationPoolSize = value;
                        if (srvKey != null) srvKey.SetValue(REG_REGISTRATION_POOL_SIZE, value, RegistryValueKind.DWord);
                    }
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Load sets this from the Components subkey, and several loaders read or create
        /// service-key values only when it is true. Off Windows both flags stay false.
        /// </summary>
        protected bool MgrInstalled { get; set; }
        protected bool WsRelayInstalled { get; set; }

        /// <summary>
        /// Builds the shared object on first access: construct, Load, then
        /// EnumerateLocalIpAddresses. The object is assigned to instance before Load runs, so code
        /// reached from Load that reads Instance gets the partly loaded object instead of starting
        /// a second load. If Load fails, that object still stays in place.
        /// </summary>
        public static MgrSettings Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new MgrSettings();
                    instance.Load();
                    instance.EnumerateLocalIpAddresses();
                }
                return instance;
            }
        }

        /// <summary>
        /// Starts as the directory of the executing assembly, and Load may replace it with the Path
        /// value from the installation key. The root properties and GetFirmwareSignatureCertPath
        /// resolve relative paths against it.
        /// </summary>
        [JsonIgnore]
        public string InstallationPath { get; protected set; } = string.Empty;

        protected MgrSettings()
        {
            // Assembly.Location is the file the assembly was loaded from; its directory is the
            // default base for relative roots.
            InstallationPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
        }

        /// <summary>
        /// Runs only on Windows with the server component installed, creating the service key if
        /// needed. A missing FirstStart is set to the current tick count and stored at once, so the
        /// crypto seed stays the same across restarts. Returns false when skipped or on any
        /// failure, leaving FirstStart as it was.
        /// </summary>
        protected bool LoadFirstStart()
        {
            try
            {
                if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows) && MgrInstalled)
                {
                    using (RegistryKey srvKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32).CreateSubKey(REG_SRV_KEY))
                    {
                        object firstStart = srvKey.GetValue(REG_FIRST_START_VALUE, null);

                        if(firstStart != null)
                        {
                            // The unboxing cast needs a QWORD value. A DWORD or string throws,
                            // gets logged, and the WsRelayCode step is skipped.
                            FirstStart = (long)firstStart;
                        }
                        else
                        {
                            FirstStart = DateTime.Now.Ticks;
                            srvKey.SetValue(REG_FIRST_START_VALUE, FirstStart, RegistryValueKind.QWord);
                        }

                        string wsRelayCodeStr = srvKey.GetValue(REG_WSRELAY_CODE_VALUE, null) as string;
                        // A missing or unparsable code is replaced by a new Guid. It is written to
                        // the service key and, when the relay component is installed, to the relay
                        // key in the 64-bit view, so both places hold the same code.
                        if (wsRelayCodeStr.IsEmpty() == false && Guid.TryParse(wsRelayCodeStr, out Guid wsRelayCode))
                        {
                            WsRelayCode = wsRelayCode;
                        }
                        else
                        {
                            WsRelayCode = Guid.NewGuid();
                            srvKey.SetValue(REG_WSRELAY_CODE_VALUE, WsRelayCode.ToString(), RegistryValueKind.String);
                            
                            if(WsRelayInstalled)
                            {
                                using (RegistryKey relayKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64).CreateSubKey(REG_WSRELAY_KEY))
                                {
                                    relayKey.SetValue(REG_WSRELAY_CODE_VALUE, WsRelayCode.ToString(), RegistryValueKind.String);
                                }
                            }
                        }

                        return true;
                    }
                }
            }
            catch (Exception e)
            {
                Log.LogException(e, false);
            }

            return false;
        }

        /// <summary>
        /// Runs only on Windows with the server component installed. Keeps a stored positive ID;
        /// otherwise generates one from the current tick count and stores it as a DWORD.
        /// </summary>
        protected bool LoadId()
        {
            try
            {
                if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows) && MgrInstalled)
                {
                    using (RegistryKey srvKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32).CreateSubKey(REG_SRV_KEY))
                    {
                        DateTime now = DateTime.Now;

                        // A missing value defaults to 0, so a missing, zero or negative stored ID
                        // is replaced.
                        Id = (int)srvKey.GetValue(REG_ID_VALUE, 0);
                        if(Id <= 0)
                        {
                            // This keeps the low 31 bits of the tick count, so the int cast never
                            // gives a negative ID.
                            Id = (int)(now.Ticks & 0x7fffffff);
                            // Example: ticks 0x180000005 keep only their low 31 bits, 0x5, so the
                            // ID is 5. If those bits are all zero the stored ID is 0, and the next
                            // load generates a new one.
                            srvKey.SetValue(REG_ID_VALUE, Id, RegistryValueKind.DWord);
                        }

                        return true;
                    }
                }
            }
            catch(Exception e)
            {
                Log.LogException(e, false);
            }

            return false;
        }

        /// <summary>
        /// Reads the level and the two logging flags without creating the service key. Unlike the
        /// other loaders, it swallows failures without logging them.
        /// </summary>
        protected bool LoadLoggingSettings()
        {
            try
            {
                if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
                {
                    using (RegistryKey srvKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32).OpenSubKey(REG_SRV_KEY))
                    {
                        if (srvKey != null)
                        {
                            LoggingLevel = (Logging.Level)srvKey.GetValue(REG_LOGGING_LEVEL_VALUE, DEF_LOGGING_LEVEL);

                            // As in every loader here, a failed cast stops the method at that
                            // line, and the remaining settings keep their earlier values.
                            EnableXtcRLogging = srvKey.GetValue(REG_ENABLE_XTCR_LOGGING_VALUE, DEF_ENABLE_XTCR_LOGGING).AsBool();

                            LogNotFoundWarnings = srvKey.GetValue(REG_LOG_NOT_FOUND_WARNINGS_VALUE, DEF_LOG_NOT_FOUND_WARNINGS).AsBool();

                            return true;
                        }
                    }
                }
            }
            catch
            {
            }

            return false;
        }

        /// <summary>
        /// Writes only the logging level, as a DWORD; the two logging flags are not saved here.
        /// </summary>
        protected bool SaveLoggingSettings()
        {
            try
            {
                if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
                {
                    using (RegistryKey srvKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32).CreateSubKey(REG_SRV_KEY))
                    {
                        srvKey.SetValue(REG_LOGGING_LEVEL_VALUE, (int)LoggingLevel, RegistryValueKind.DWord);

                        return true;
                    }
                }
            }
            catch (Exception e)
            {
                Log.LogException(e, false);
            }

            return false;
        }

        /// <summary>
        /// Reads the connection string and the two database flags. The flags are DWORDs, and a
        /// missing flag means enabled.
        /// </summary>
        protected bool LoadDatabaseSettings()
        {
            try
            {
                if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
                {
                    using (RegistryKey srvKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32).OpenSubKey(REG_SRV_KEY))
                    {
                        if (srvKey != null)
                        {
                            DBConnectionString = (string)srvKey.GetValue(REG_DBCONNECTION_STRING_VALUE, DEF_NET_DBCONNECTION_STRING);

                            RunMySqlCheck = ((int)srvKey.GetValue(REG_RUN_MY_SQL_CHECK_VALUE, 1)).AsBool();

                            RunDbTablesInit = ((int)srvKey.GetValue(REG_RUN_DB_TABLES_INIT_VALUE, 1)).AsBool();

                            return true;
                        }
                    }
                }
            }
            catch(Exception e)
            {
                Log.LogException(e, false);
            }

            return false;
        }

        /// <summary>
        /// Writes the connection string as a plain string value. Save does not call this method, so
        /// a changed connection string reaches the registry only through a direct call.
        /// </summary>
        protected bool SaveDBConnectionString()
        {
            try
            {
                if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
                {
                    using (RegistryKey srvKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32).CreateSubKey(REG_SRV_KEY))
                    {
                        srvKey.SetValue(REG_DBCONNECTION_STRING_VALUE, DBConnectionString, RegistryValueKind.String);
                        return true;
                    }
                }
            }
            catch(Exception e)
            {
                Log.LogException(e, false);
            }

            return false;
        }

        protected void EnumerateLocalIpAddresses()
        {
            try
            {
                LocalIpAddresses = NetworkInterface.GetAllNetworkInterfaces()
                    .Where(nic => nic.OperationalStatus == OperationalStatus.Up)
                    .SelectMany(nic => nic.GetIPProperties().UnicastAddresses)
                    .Where(prop => prop.Address.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
                    .Select(prop => prop.Address)
                    .ToList();
            }
            catch (Exception e)
            {
                // On failure the previous list is kept, and the exception is logged at debug
                // level.
                Log.LogException(Level.Debug, e, true);
            }
        }

        /// <summary>
        /// Adapter list cache, null until NetAdapter.Enumerate first returns a list.
        /// </summary>
        protected List<NetAdapter> netAdapterList = null;

        /// <summary>
        /// Enumerates adapters once and then returns the cached list, so adapters added later are
        /// not seen. If enumeration throws or returns null, this returns null and the next access
        /// tries again, so callers must allow for null.
        /// </summary>
        [JsonIgnore]
        public List<NetAdapter> NetAdapters
        {
            get
            {
                try
                {
                    if (netAdapterList == null)
                    {
                        netAdapterList = NetAdapter.Enumerate();
                    }
                }
                catch (Exception e)
                {
                    Log.LogException(e, false);
                }

                return netAdapterList;
            }
        }

        /// <summary>
        /// Chooses the network adapter and records its address and mask. On Windows it needs the
        /// server component installed; it restores the stored adapter id and writes the chosen
        /// adapter back to the registry. Elsewhere it only updates the cached strings. Returns true
        /// only when some adapter ends up selected.
        /// </summary>
        protected bool LoadNetAdapterSettings()
        {
            try
            {
                if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
                {
                    if (MgrInstalled)
                    {
                        using (RegistryKey srvKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32).CreateSubKey(REG_SRV_KEY))
                        {
                            // Attempt to restore the previously selected net adapter.
                            SelectedAdapterId = (string)srvKey.GetValue(REG_SELECTED_ADAPTER_VALUE, "");

                            // If there is no selected adapter, then select a default.
                            if (SelectedNetAdapter == null)
                            {
                                // The fallback takes the first adapter in enumeration order that
                                // supports IPv4, is Ethernet and is up. With a Wi-Fi adapter up,
                                // one Ethernet adapter down and a second Ethernet adapter up, the
                                // second Ethernet adapter wins. A null adapter list leaves the
                                // selection null.
                                SelectedNetAdapter = NetAdapters?.FirstOrDefault
                                (
                                    n => n.NetworkInterface.Supports(NetworkInterfaceComponent.IPv4)
                                        && n.NetworkInterface.NetworkInterfaceType == NetworkInterfaceType.Ethernet
                                        && n.NetworkInterface.OperationalStatus == OperationalStatus.Up
                                );
                            }
                            
                            // Discover IP addresses for this host.
                            EnumerateLocalIpAddresses();

                            // With no adapter at all, nothing is written, the stored address and
                            // mask stay as they were, and the method returns false.
                            if (SelectedNetAdapter != null)
                            {
                                // Writing the id back records a fallback choice too, so later
                                // loads restore that adapter instead of choosing again.
                                srvKey.SetValue(REG_SELECTED_ADAPTER_VALUE, SelectedAdapterId, RegistryValueKind.String);

                                selectedAdapterIpAddress = SelectedNetAdapter.IpAddress.ToString();
                                srvKey.SetValue(REG_SELECTED_IPADDRESS_VALUE, selectedAdapterIpAddress, RegistryValueKind.String);
                                if (SelectedNetAdapter.SubnetMask != null)
                                {
                                    selectedAdapterNetMask = SelectedNetAdapter.SubnetMask.ToString();
                                    srvKey.SetValue(REG_SELECTED_SUBNET_MASK_VALUE, selectedAdapterNetMask, RegistryValueKind.String);
                                }
                                else
                                {
                                    // An adapter without a mask clears the cached mask and removes
                                    // the stored value, so SubnetMask finds no stored mask
                                    // afterwards.
                                    selectedAdapterNetMask = null;
                                    srvKey.DeleteValue(REG_SELECTED_SUBNET_MASK_VALUE, false);
                                }
                                return true;
                            }
                        }
                    }
                }
                else
                {
                    // In Linux...
                    SelectedNetAdapter = NetAdapter.GetNetworkAdapter(SelectedAdapterId);
                    // Off Windows, the lookup just above re-resolves the current selection by its
                    // own id. Only when that yields nothing does the same Ethernet fallback apply.
                    if(SelectedNetAdapter == null && NetAdapters != null)
                    {
                        SelectedNetAdapter = NetAdapters.FirstOrDefault
                        (
                            n => n.NetworkInterface.Supports(NetworkInterfaceComponent.IPv4)
                                && n.NetworkInterface.NetworkInterfaceType == NetworkInterfaceType.Ethernet
                                && n.NetworkInterface.OperationalStatus == OperationalStatus.Up
                        );
                    }
                    
                    EnumerateLocalIpAddresses(); // Discover IP addresses for this host.
                    if (SelectedNetAdapter != null)
                    {
                        selectedAdapterIpAddress = SelectedNetAdapter.IpAddress.ToString();
                        if (SelectedNetAdapter.SubnetMask != null)
                        {
                            selectedAdapterNetMask = SelectedNetAdapter.SubnetMask.ToString();
                        }
                        else
                        {
                            selectedAdapterNetMask = null;
                        }
                        return true;
                    }
                }
            }
            catch (Exception e)
            {
                Log.LogException(e, false);
            }
            return false;
        }

        /// <summary>
        /// Writes the selected adapter's id, address and mask straight from the adapter, without
        /// touching the cached strings. With no adapter selected it returns false, and that alone
        /// makes Save return false.
        /// </summary>
        protected bool SaveSelectedAdapter()
        {
            try
            {
                if (SelectedNetAdapter != null && RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
                {
                    using (RegistryKey srvKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32).CreateSubKey(REG_SRV_KEY))
                    {
                        srvKey.SetValue(REG_SELECTED_ADAPTER_VALUE, SelectedNetAdapter.Id, RegistryValueKind.String);
                        srvKey.SetValue(REG_SELECTED_IPADDRESS_VALUE, SelectedNetAdapter.IpAddress.ToString(), RegistryValueKind.String);

                        if (SelectedNetAdapter.SubnetMask != null)
                        {
                            srvKey.SetValue(REG_SELECTED_SUBNET_MASK_VALUE, SelectedNetAdapter.SubnetMask.ToString(), RegistryValueKind.String);
                        }
                        else
                        {
                            srvKey.DeleteValue(REG_SELECTED_SUBNET_MASK_VALUE, false);
                        }

                        return true;
                    }
                }
            }
            catch (Exception e)
            {
                Log.LogException(e, false);
            }

            return false;
        }

        [JsonIgnore]
        public IPAddress IpAddress
        {
            get
            {
                try
                {
                    // If Windows. Attempt to read SelectedIpAddress from the registry
                    if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
                    {
                        // CreateSubKey creates the service key if it is missing, even without the
                        // server component, and a missing value reads as the all-zero address
                        // text.
                        using (RegistryKey srvKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32)
                            .CreateSubKey(REG_SRV_KEY))
                        {
                            selectedAdapterIpAddress = (string)srvKey.GetValue(REG_SELECTED_IPADDRESS_VALUE, ANY_IP_STRING);
                        }
                    }

                    // If we read a string, attempt to convert to IP address.
                    if (!string.IsNullOrWhiteSpace(selectedAdapterIpAddress) && IPAddress.TryParse(selectedAdapterIpAddress, out IPAddress ipAddr))
                    {
                        return ipAddr;
                    }
                }
                catch(Exception e)
                {
                    Log.LogException(e, false);
                }

                // Return any IP address
                return IPAddress.Any;
            }
        }

        [JsonIgnore]
        public IPAddress SubnetMask
        {
            get
            {
                try
                {
                    // If Windows. Attempt to read the selected subnet mask from the registry
                    if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows) && MgrInstalled)
                    {
                        // Opened read-only, so unlike IpAddress this never creates the key.
                        using (RegistryKey srvKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32)
                            .OpenSubKey(REG_SRV_KEY))
                        {
                            selectedAdapterNetMask = (string)srvKey?.GetValue(REG_SELECTED_SUBNET_MASK_VALUE, ANY_IP_STRING) ?? "";
                        }
                    }

                    // If we read a string, attempt to convert to IP address.
                    if (!string.IsNullOrWhiteSpace(selectedAdapterNetMask) && IPAddress.TryParse(selectedAdapterNetMask, out IPAddress ipAddr))
                    {
                        return ipAddr;
                    }
                }
                catch (Exception e)
                {
                    Log.LogException(e, false);
                }

                // Return default subnet mask
                return IPAddress.Parse(DEF_SUBNET_MASK);
            }
        }

        /// <summary>
        /// Reads the remoting group. The thumbprint passes through the SslCertThumbprint setter and
        /// is normalized on the way in. A missing value takes the fallback named beside it.
        /// </summary>
        protected bool LoadRemotingSettings()
        {
            try
            {
                if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
                {
                    using (RegistryKey srvKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32).OpenSubKey(REG_SRV_KEY))
                    {
                        if (srvKey != null)
                        {
                            EnableWcfTraceLogging = ((int)srvKey.GetValue(REG_ENABLE_WCF_TRACE_LOGGING_VALUE, 0)).AsBool();
                            // Ports and job-log limits are read as DWORDs; a value of another kind
                            // throws, and the settings after it keep their earlier values.
                            RemotingPort = (int)srvKey.GetValue(REG_REMOTING_PORT_VALUE, DEF_REMOTING_PORT);
                            AllowSelfSignedCert = ((int)srvKey.GetValue(REG_ALLOW_SELF_SIGNED_CERT_VALUE, 1)).AsBool();
                            SslCertThumbprint = (string)srvKey.GetValue(REG_SSL_CERT_THUMBPRINT_VALUE, "");
                            DefaultConsolePort = (int)srvKey.GetValue(REG_DEFAULT_CONSOLE_PORT_VALUE, DEF_CONSOLE_PORT);
                            JobsLogMaxEntries = (int)srvKey.GetValue(REG_JOBS_LOG_MAX_ENTRIES_VALUE, DEF_JOBS_LOG_MAX_ENTRIES);
                            JobsLogDaysTillExpired = (int)srvKey.GetValue(REG_JOBS_LOG_DAYS_TILL_EXPIRED_VALUE, DEF_JOBS_LOG_DAYS_TILL_EXPIRED);
                            BypassProxy = ((int)srvKey.GetValue(REG_BYPASS_PROXY_VALUE, 1)).AsBool();
                            AllowTls1 = ((int)srvKey.GetValue(REG_ALLOW_TLS1_VALUE, 0)).AsBool();
                            AllowTls11 = ((int)srvKey.GetValue(REG_ALLOW_TLS11_VALUE, 0)).AsBool();

                            return true;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Log.LogException(e, false);
            }

            return false;
        }

        /// <summary>
        /// Ports and the thumbprint are always written. Job-log limits are written only when they
        /// differ from their defaults and are otherwise left as stored. BypassProxy is stored only
        /// when false and each TLS flag only when true; otherwise the value is deleted, so
        /// BypassProxy true removes the value and LoadRemotingSettings then reads the fallback 1.
        /// </summary>
        public bool SaveRemotingSettings()
        {
            try
            {
                if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
                {
                    using (RegistryKey srvKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32).CreateSubKey(REG_SRV_KEY))
                    {
                        srvKey.SetValue(REG_REMOTING_PORT_VALUE, RemotingPort, RegistryValueKind.DWord);

                        srvKey.SetValue(REG_SSL_CERT_THUMBPRINT_VALUE, SslCertThumbprint, RegistryValueKind.String);

                        srvKey.SetValue(REG_DEFAULT_CONSOLE_PORT_VALUE, DefaultConsolePort, RegistryValueKind.DWord);

                        if (JobsLogMaxEntries != DEF_JOBS_LOG_MAX_ENTRIES)
                        {
                            srvKey.SetValue(REG_JOBS_LOG_MAX_ENTRIES_VALUE, JobsLogMaxEntries, RegistryValueKind.DWord);
                        }

                        if (JobsLogDaysTillExpired != DEF_JOBS_LOG_DAYS_TILL_EXPIRED)
                        {
                            srvKey.SetValue(REG_JOBS_LOG_DAYS_TILL_EXPIRED_VALUE, JobsLogDaysTillExpired, RegistryValueKind.DWord);
                        }

                        if (!BypassProxy)
                        {
                            srvKey.SetValue(REG_BYPASS_PROXY_VALUE, BypassProxy.AsInt(), RegistryValueKind.DWord);
                        }
                        else
                        {
                            srvKey.DeleteValue(REG_BYPASS_PROXY_VALUE, false);
                        }

                        if (AllowTls1)
                        {
                            srvKey.SetValue(REG_ALLOW_TLS1_VALUE, AllowTls1.AsInt(), RegistryValueKind.DWord);
                        }
                        else
                        {
                            srvKey.DeleteValue(REG_ALLOW_TLS1_VALUE, false);
                        }

                        if (AllowTls11)
                        {
                            srvKey.SetValue(REG_ALLOW_TLS11_VALUE, AllowTls11.AsInt(), RegistryValueKind.DWord);
                        }
                        else
                        {
                            srvKey.DeleteValue(REG_ALLOW_TLS11_VALUE, false);
                        }

                        return true;
                    }
                }
            }
            catch (Exception e)
            {
                Log.LogException(e, false);
            }

            return false;
        }

        /// <summary>
        /// Reads the discovery group. Boolean fallbacks are written as DEF_X ? 1 : 0 because the
        /// stored values are DWORDs and the unboxing cast needs an int fallback, not a bool.
        /// </summary>
        protected bool LoadDiscoverySettings()
        {
            try
            {
                if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
                {
                    using (RegistryKey srvKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32).OpenSubKey(REG_SRV_KEY))
                    {
                        if (srvKey != null)
                        {
                            BroadcastDiscoveryPort = (int)srvKey.GetValue(REG_BROADCAST_DISCOVERY_PORT_VALUE, DEF_BROADCAST_DISCOVERY_PORT);
                            DiscoveryInterval = (int)srvKey.GetValue(REG_DISCOVERY_INTERVAL_VALUE, DEF_DISCOVERY_INTERVAL);
                            DiscoveryTimeout = (int)srvKey.GetValue(REG_DISCOVERY_TIMEOUT_VALUE, DEF_DISCOVERY_TIMEOUT);
                            ICMPDiscovery = ((Int32)srvKey.GetValue(REG_DISCOVERY_USE_ICMP_VALUE, DEF_DISCOVERY_USE_ICMP ? 1 : 0)).AsBool();
                            ICMPDiscoveryTimeout = (int)srvKey.GetValue(REG_DISCOVERY_ICMP_TIMEOUT_VALUE, DEF_DISCOVERY_ICMP_TIMEOUT);
                            TCPDiscovery = ((Int32)srvKey.GetValue(REG_DISCOVERY_CM_TCP_VALUE, DEF_DISCOVERY_CM_TCP ? 1 : 0)).AsBool();
                            DiscoveryBroadcast = ((Int32)srvKey.GetValue(REG_DISCOVERY_BCAST_VALUE, DEF_DISCOVERY_BCAST ? 1 : 0)).AsBool();
                            MulticastDiscovery = ((Int32)srvKey.GetValue(REG_DISCOVERY_MCAST_VALUE, DEF_DISCOVERY_MCAST ? 1 : 0)).AsBool();
                            AutoDiscovery = ((Int32)srvKey.GetValue(REG_DISCOVERY_AUTO_VALUE, DEF_DISCOVERY_AUTO ? 1 : 0)).AsBool();
                            UserIdlePeriod = (int)srvKey.GetValue(REG_USER_IDLE_PERIOD_VALUE, DEF_USER_IDLE_PERIOD);
                            HideGroupedRootClientEntries = ((int)srvKey.GetValue(REG_HIDE_GROUPED_ROOT_CLIENT_ENTRIES, 0)).AsBool();
                            UseExplicitIpRanges = ((int)srvKey.GetValue(REG_USE_EXPLICIT_IP_RANGES_VALUE, 0)).AsBool();
							RebuildGroupsOnStart = ((int)srvKey.GetValue(REG_REBUILD_GROUPS_ON_START, 1)).AsBool();

                             return true;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Log.LogException(e, false);
            }

            return false;
        }

        /// <summary>
        /// Writes the eleven discovery values, with booleans as integers; UseExplicitIpRanges and
        /// RebuildGroupsOnStart are not among them.
        /// </summary>
        protected bool SaveDiscoverySettings()
        {
            try
            {
                if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
                {
                    using (RegistryKey srvKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32).CreateSubKey(REG_SRV_KEY))
                    {
                        srvKey.SetValue(REG_BROADCAST_DISCOVERY_PORT_VALUE, BroadcastDiscoveryPort, RegistryValueKind.DWord);
                        srvKey.SetValue(REG_DISCOVERY_INTERVAL_VALUE, DiscoveryInterval, RegistryValueKind.DWord);
                        srvKey.SetValue(REG_DISCOVERY_TIMEOUT_VALUE, DiscoveryTimeout, RegistryValueKind.DWord);
                        srvKey.SetValue(REG_DISCOVERY_USE_ICMP_VALUE, ICMPDiscovery.AsInt(), RegistryValueKind.DWord);
                        srvKey.SetValue(REG_DISCOVERY_ICMP_TIMEOUT_VALUE, ICMPDiscoveryTimeout, RegistryValueKind.DWord);
                        srvKey.SetValue(REG_DISCOVERY_CM_TCP_VALUE, TCPDiscovery.AsInt(), RegistryValueKind.DWord);
                        srvKey.SetValue(REG_DISCOVERY_BCAST_VALUE, DiscoveryBroadcast.AsInt(), RegistryValueKind.DWord);
                        srvKey.SetValue(REG_DISCOVERY_MCAST_VALUE, MulticastDiscovery.AsInt(), RegistryValueKind.DWord);
                        srvKey.SetValue(REG_DISCOVERY_AUTO_VALUE, AutoDiscovery.AsInt(), RegistryValueKind.DWord);
                        srvKey.SetValue(REG_USER_IDLE_PERIOD_VALUE, UserIdlePeriod, RegistryValueKind.DWord);
                        srvKey.SetValue(REG_HIDE_GROUPED_ROOT_CLIENT_ENTRIES, HideGroupedRootClientEntries.AsInt(), RegistryValueKind.DWord);

                        return true;
                    }
                }
            }
            catch (Exception e)
            {
                Log.LogException(e, false);
            }

            return false;
        }

        /// <summary>
        /// Reads the three exclusion flags, each falling back to its DEF_ constant turned into 0 or
        /// 1.
        /// </summary>
        protected bool LoadPlatformExclusions()
        {
            try
            {
                if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
                {
                    using (RegistryKey srvKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32).OpenSubKey(REG_SRV_KEY))
                    {
                        if (srvKey != null)
                        {
                            ExcludeXtc = ((int)srvKey.GetValue(REG_EXCLUDE_XTC_VALUE, DEF_EXCLUDE_XTC ? 1 : 0)).AsBool();
                            ExcludeWinCE = ((int)srvKey.GetValue(REG_EXCLUDE_WINCE_VALUE, DEF_EXCLUDE_WINCE ? 1 : 0)).AsBool();
                            ExcludeLinux = ((int)srvKey.GetValue(REG_EXCLUDE_LINUX_VALUE, DEF_EXCLUDE_LINUX ? 1 : 0)).AsBool();

                            return true;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Log.LogException(e, false);
            }

            return false;
        }

        /// <summary>
        /// Reads the firmware, web client, HTTP root, NXC and package settings, on Windows only
        /// like the other registry loaders. The roots pass through their property setters, which
        /// keep the registry text raw.
        /// </summary>
        protected bool LoadLinuxSettings()
        {
            try
            {
                if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
                {
                    using (RegistryKey srvKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32).OpenSubKey(REG_SRV_KEY))
                    {
                        if (srvKey != null)
                        {
                            FwUpdateTimeout = (int)srvKey.GetValue(REG_FW_UPDATE_TIMEOUT_VALUE, DEF_FW_UPDATE_TIMEOUT);
                            WebClientTimeout = (int)srvKey.GetValue(REG_WEB_CLIENT_TIMEOUT_VALUE, DEF_WEB_CLIENT_TIMEOUT);
                            ObderenHTTPPort = (int)srvKey.GetValue(REG_OBDEREN_HTTP_PORT_VALUE, DEF_OBDEREN_HTTP_PORT);
                            ObderenHTTPRoot = (string)srvKey.GetValue(REG_OBDEREN_HTTP_ROOT_VALUE, DEF_OBDEREN_HTTP_ROOT);

                            NxcUDPPort = (int)srvKey.GetValue(REG_NXC_UDP_PORT_VALUE, DEF_NXC_UDP_PORT);
                            NxcTCPPort = (int)srvKey.GetValue(REG_NXC_TCP_PORT_VALUE, DEF_NXC_TCP_PORT);
                            NxcHTTPPort = (int)srvKey.GetValue(REG_NXC_HTTP_PORT_VALUE, DEF_NXC_HTTP_PORT);
                            NxcHTTPRoot = (string)srvKey.GetValue(REG_NXC_HTTP_ROOT_VALUE, DEF_NXC_HTTP_ROOT);

                            FirmwareSignatureCertPath = (string)srvKey.GetValue(REG_FIRMWARE_SIGNATURE_CERT_PATH_VALUE, DEF_FIRMWARE_SIGNATURE_CERT_PATH);
                            PlatformDataURL = (string)srvKey.GetValue(REG_PLATFORM_DATA_URL_VALUE, DEF_PLATFORM_DATA_URL);
                            NosDfwPackageName = (string)srvKey.GetValue(REG_NOS_DFW_PACKAGE_NAME_VALUE, DEF_NOS_DFW_PACKAGE_NAME);
                            PkosDfwPackageName = (string)srvKey.GetValue(REG_PKOS_DFW_PACKAGE_NAME_VALUE, DEF_PKOS_DFW_PACKAGE_NAME);
                            AllowAutoFwDowngrade = ((int)srvKey.GetValue(REG_ALLOW_AUTO_FW_DOWNGRADE, 0)).AsBool();
                            OnlyWarnFwIncompatible = ((int)srvKey.GetValue(REG_ONLY_WARN_FW_INCOMPATIBLE, DEF_ONLY_WARN_FW_INCOMPATIBLE ? 1 : 0)).AsBool();
                            DisableRposLicenseCheck = ((int)srvKey.GetValue(REG_DISABLE_RPOS_LICENSE_CHECK_VALUE, DEF_DISABLE_RPOS_LICENSE_CHECK ? 1 : 0)).AsBool();

                            return true;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Log.LogException(e, false);
            }

            return false;
        }

        protected bool SaveLinuxSettings()
        {
            try
            {
                if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
                {
                    using (RegistryKey srvKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32).CreateSubKey(REG_SRV_KEY))
                    {
                        // Timeouts and ports are written as DWORDs, the same kinds that
                        // LoadLinuxSettings casts back.
                        srvKey.SetValue(REG_FW_UPDATE_TIMEOUT_VALUE, FwUpdateTimeout, RegistryValueKind.DWord);
                        srvKey.SetValue(REG_WEB_CLIENT_TIMEOUT_VALUE, WebClientTimeout, RegistryValueKind.DWord);
                        srvKey.SetValue(REG_OBDEREN_HTTP_PORT_VALUE, ObderenHTTPPort, RegistryValueKind.DWord);
                        // The resolved property is written here. After one save the stored ObderenHTTP
                        // root is always absolute, whereas the NXC and HTTPS roots are saved as
                        // entered.
                        srvKey.SetValue(REG_OBDEREN_HTTP_ROOT_VALUE, ObderenHTTPRoot, RegistryValueKind.String);

                        srvKey.SetValue(REG_NXC_UDP_PORT_VALUE, NxcUDPPort, RegistryValueKind.DWord);
                        srvKey.SetValue(REG_NXC_TCP_PORT_VALUE, NxcTCPPort, RegistryValueKind.DWord);
                        srvKey.SetValue(REG_NXC_HTTP_PORT_VALUE, NxcHTTPPort, RegistryValueKind.DWord);
                        // The raw field is saved here, unlike the ObderenHTTP root above.
                        srvKey.SetValue(REG_NXC_HTTP_ROOT_VALUE, nxcHttpRoot, RegistryValueKind.String);

                        // SetValue rejects a null value, so a null certificate path is stored as
                        // an empty string, which GetFirmwareSignatureCertPath treats as unset.
                        srvKey.SetValue(REG_FIRMWARE_SIGNATURE_CERT_PATH_VALUE, FirmwareSignatureCertPath ?? "", RegistryValueKind.String);
						
                        srvKey.SetValue(REG_PLATFORM_DATA_URL_VALUE, PlatformDataURL, RegistryValueKind.String);
                        srvKey.SetValue(REG_NOS_DFW_PACKAGE_NAME_VALUE, NosDfwPackageName, RegistryValueKind.String);
                        srvKey.SetValue(REG_PKOS_DFW_PACKAGE_NAME_VALUE, PkosDfwPackageName, RegistryValueKind.String);
                        return true;
                    }
                }
            }
            catch (Exception e)
            {
                Log.LogException(e, false);
            }

            return false;
        }

        /// <summary>
        /// Reads the template group. The exclusion list is read as a string array, so the stored
        /// value must be a multi-string. If that cast fails, the exception is logged and none of
        /// the later template settings in this method are read.
        /// </summary>
        protected bool LoadCfgTemplateSettings()
        {
            try
            {
                if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
                {
                    using (RegistryKey srvKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32).OpenSubKey(REG_SRV_KEY))
                    {
                        if (srvKey != null)
                        {
                            CfgTemplateFileExclusions = (string[])srvKey.GetValue(REG_CFG_TEMPLATE_FILE_EXCLUSIONS_VALUE, DEF_CFG_TEMPLATE_FILE_EXCLUSIONS);
                            AutoConfigUseGroupHierarchy = ((int)srvKey.GetValue(REG_AUTOCONFIG_USE_GROUP_HIERARCHY_VALUE, DEF_AUTOCONFIG_USE_GROUP_HIERARCHY ? 1 : 0)).AsBool();
                            AutoConfigOverlayConfigs = ((int)srvKey.GetValue(REG_AUTOCONFIG_OVERLAY_CONFIGS_VALUE, DEF_AUTOCONFIG_OVERLAY_CONFIGS ? 1 : 0)).AsBool();
                            ApplyTemplatesAsynchronously = ((int)srvKey.GetValue(REG_APPLY_TEMPLATES_ASYNCHRONOUSLY_VALUE, 1)).AsBool();
                            MaxConfigTaskThreads = (int)srvKey.GetValue(REG_MAX_CONFIG_TASK_THREADS_VALUE, DEF_MAX_CONFIG_TASK_THREADS);
                            TemplatePreserveCurrentHostname = ((int)srvKey.GetValue(REG_TEMPLATE_PRESERVE_CURRENT_HOSTNAME_VALUE, 1)).AsBool();
                            AlwaysSendWallpaper = ((int)srvKey.GetValue(REG_ALWAYS_SEND_WALLPAPER_VALUE, 0)).AsBool();
                            AlwaysRetrieveBeforeTemplate = ((int)srvKey.GetValue(REG_ALWAYS_RETRIEVE_BEFORE_TEMPLATE_VALUE, 0)).AsBool();
                            AutoConfigFilterBeyondPlatform = ((int)srvKey.GetValue(REG_AUTOCONFIG_FILTER_BEYOND_PLATFORM_VALUE, DEF_AUTOCONFIG_FILTER_BEYOND_PLATFORM ? 1 : 0)).AsBool();

                            return true;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Log.LogException(e, false);
            }

            return false;
        }

        /// <summary>
        /// Runs only on Windows with the server component installed, and creates the service key if
        /// needed.
        /// </summary>
        protected bool LoadAgentRpcSettings()
        {
            try
            {
                if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows) && MgrInstalled)
                {
                    using (RegistryKey srvKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32).CreateSubKey(REG_SRV_KEY))
                    {
                        AgentRpcPort = (int)srvKey.GetValue(REG_AGENT_RPC_PORT_VALUE, DEF_AGENT_RPC_PORT);
                        AgentRpcTimeout = (int)srvKey.GetValue(REG_AGENT_RPC_TIMEOUT_VALUE, DEF_AGENT_RPC_TIMEOUT);
                        // A stored timeout below 30000 ms is raised to 30000 and written back at
                        // once; a stored 10000, for example, becomes 30000 in both the property
                        // and the registry.
                        if (AgentRpcTimeout < MIN_AGENT_RPC_TIMEOUT)
                        {
                            AgentRpcTimeout = MIN_AGENT_RPC_TIMEOUT;
                            srvKey.SetValue(REG_AGENT_RPC_TIMEOUT_VALUE, AgentRpcTimeout, RegistryValueKind.DWord);
                        }
                        return true;
                    }
                }
            }
            catch (Exception e)
            {
                Log.LogException(e, false);
            }

            return false;
        }

        /// <summary>
        /// Writes port and timeout as they are, without the minimum check, so a low timeout set in
        /// code is stored now and raised on the next load.
        /// </summary>
        protected bool SaveAgentRpcSettings()
        {
            try
            {
                if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
                {
                    using (RegistryKey srvKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32).CreateSubKey(REG_SRV_KEY))
                    {
                        srvKey.SetValue(REG_AGENT_RPC_PORT_VALUE, AgentRpcPort, RegistryValueKind.DWord);
                        srvKey.SetValue(REG_AGENT_RPC_TIMEOUT_VALUE, AgentRpcTimeout, RegistryValueKind.DWord);
                        return true;
                    }
                }
            }
            catch (Exception e)
            {
                Log.LogException(e, false);
            }

            return false;
        }

        /// <summary>
        /// Decrypts the stored binary value with a Crypto seeded by FirstStart, so FirstStart must
        /// already hold its loaded value; Load calls LoadFirstStart before this. A missing value
        /// gives an empty password.
        /// </summary>
        protected bool LoadAgentPassword()
        {
            try
            {
                if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
                {
                    using (RegistryKey srvKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32).OpenSubKey(REG_SRV_KEY))
                    {
                        if (srvKey != null)
                        {
                            Crypto crypto = new Crypto(FirstStart);
                            // The cast needs a binary value. A value of another kind throws and is
                            // logged, and the password stays unchanged.
                            byte[] encData = (byte[])srvKey.GetValue(REG_AGENT_PASSWORD_VALUE);
                            agentPassword = (encData != null) ? crypto.DecryptString(encData) : "";
                            return true;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Log.LogException(e, false);
            }

            return false;
        }

        /// <summary>
        /// Works on the field, not the property, so saving a blank password does not trigger a
        /// reload. When IsEmpty reports the password empty, the stored value is deleted; otherwise
        /// the encrypted bytes are written as binary. If EncryptString returns null, nothing is
        /// written, yet the method still returns true.
        /// </summary>
        protected bool SaveAgentPassword()
        {
            try
            {
                if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
                {
                    using (RegistryKey srvKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32).CreateSubKey(REG_SRV_KEY))
                    {
                        if (agentPassword.IsEmpty())
                        {
                            srvKey.DeleteValue(REG_AGENT_PASSWORD_VALUE, false);
                        }
                        else
                        {
                            Crypto crypto = new Crypto(FirstStart);
                            byte[] encData = null;
                            if ((encData = crypto.EncryptString(agentPassword)) != null)
                            {
                                srvKey.SetValue(REG_AGENT_PASSWORD_VALUE, encData, RegistryValueKind.Binary);
                            }
                        }

                        return true;
                    }
                }
            }
            catch (Exception e)
            {
                Log.LogException(e, false);
            }

            return false;
        }

        /// <summary>
        /// Reads the MgrRpcPort and JsonRpcWsPort values as DWORDs with their defaults.
        /// </summary>
        protected bool LoadMgrRpcSettings()
        {
            try
            {
                if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
                {
                    using (RegistryKey srvKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32).OpenSubKey(REG_SRV_KEY))
                    {
                        if (srvKey != null)
                        {
                            MgrRpcPort = (int)srvKey.GetValue(REG_MGR_RPC_PORT_VALUE, DEF_MGR_RPC_PORT);
                            JsonRpcWsPort = (int)srvKey.GetValue(REG_JSON_RPC_WS_PORT_VALUE, DEF_JSON_RPC_WS_PORT);

                            return true;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Log.LogException(e, false);
            }

            return false;
        }

        protected bool SaveMgrRpcSettings()
        {
            try
            {
                if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
                {
                    using (RegistryKey srvKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32).CreateSubKey(REG_SRV_KEY))
                    {
                        srvKey.SetValue(REG_MGR_RPC_PORT_VALUE, MgrRpcPort, RegistryValueKind.DWord);
                        srvKey.SetValue(REG_JSON_RPC_WS_PORT_VALUE, JsonRpcWsPort, RegistryValueKind.DWord);
                        return true;
                    }
                }
            }
            catch (Exception e)
            {
                Log.LogException(e, false);
            }

            return false;
        }

        /// <summary>
        /// Reads the Wake-on-LAN port, with port 9 when the value is missing.
        /// </summary>
        protected bool LoadWolSettings()
        {
            try
            {
                if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
                {
                    using (RegistryKey srvKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32).OpenSubKey(REG_SRV_KEY))
                    {
                        if (srvKey != null)
                        {
                            WOLPort = (int)srvKey.GetValue(REG_WOL_PORT_VALUE, DEF_WOL_PORT);

                            return true;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Log.LogException(e, false);
            }

            return false;
        }

        protected bool SaveWolSettings()
        {
            try
            {
                if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
                {
                    using (RegistryKey srvKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32).CreateSubKey(REG_SRV_KEY))
                    {
                        srvKey.SetValue(REG_WOL_PORT_VALUE, WOLPort, RegistryValueKind.DWord);
                        return true;
                    }
                }
            }
            catch (Exception e)
            {
                Log.LogException(e, false);
            }

            return false;
        }

        /// <summary>
        /// Reads the boot and TFTP group. The TFTP root and MTU go straight into their fields, so
        /// the MTU is not filtered here; the TFTPMtu getter filters it when read.
        /// </summary>
        protected bool LoadBootServerSettings()
        {
            try
            {
                if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
                {
                    using (RegistryKey srvKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32).OpenSubKey(REG_SRV_KEY))
                    {
                        if (srvKey != null)
                        {
                            BootServerEnabled = ((int)srvKey.GetValue(REG_BOOTSERVER_ENABLED_VALUE, DEF_BOOTSERVER_ENABLED ? 1 : 0)).AsBool();
                            PXEBootfile = (string)srvKey.GetValue(REG_PXE_BOOTFILE_VALUE, DEF_PXE_BOOTFILE);
                            PXEEfiBootfile = (string)srvKey.GetValue(REG_PXE_EFI_BOOTFILE_VALUE, DEF_PXE_EFI_BOOTFILE);
                            PXEMenuDelay = (int)srvKey.GetValue(REG_PXE_MENU_DELAY_VALUE, DEF_PXE_MENU_DELAY);
                            TFTPHost = (string)srvKey.GetValue(REG_TFTP_HOST_VALUE, DEF_TFTP_HOST);
                            TFTPServerEnabled = ((int)srvKey.GetValue(REG_TFTP_SERVER_ENABLED_VALUE, DEF_TFTP_SERVER_ENABLED ? 1 : 0)).AsBool();
                            TFTPAllowWrite = ((int)srvKey.GetValue(REG_TFTP_ALLOW_WRITE_VALUE, DEF_TFTP_ALLOW_WRITE ? 1 : 0)).AsBool();
                            TFTPAllowOverwrite = ((int)srvKey.GetValue(REG_TFTP_ALLOW_OVERWRITE_VALUE, DEF_TFTP_ALLOW_OVERWRITE ? 1 : 0)).AsBool();
                            tftpRootPath = (string)srvKey.GetValue(REG_TFTP_ROOT_PATH_VALUE, DEF_TFTP_ROOT_PATH);
                            TFTPTimeout = (int)srvKey.GetValue(REG_TFTP_TIMEOUT_VALUE, DEF_TFTP_TIMEOUT);
                            tftpMtu = (int)srvKey.GetValue(REG_TFTP_MTU_VALUE, 0);

                            TFTPDisableMacFilter = ((int)srvKey.GetValue(REG_TFTP_DISABLE_MAC_FILTER_VALUE, DEF_TFTP_DISABLE_MAC_FILTER ? 1 : 0)).AsBool();

                            return true;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Log.LogException(e, false);
            }

            return false;
        }

        /// <summary>
        /// Writes the boot and TFTP group from the raw fields. The MTU is stored only when it is at
        /// least 576 and is deleted otherwise, so a cleared MTU loads back as 0.
        /// </summary>
        protected bool SaveBootServerSettings()
        {
            try
            {
                if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
                {
                    using (RegistryKey srvKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32).CreateSubKey(REG_SRV_KEY))
                    {
                        srvKey.SetValue(REG_BOOTSERVER_ENABLED_VALUE, BootServerEnabled.AsInt(), RegistryValueKind.DWord);
                        srvKey.SetValue(REG_PXE_BOOTFILE_VALUE, PXEBootfile, RegistryValueKind.String);
                        srvKey.SetValue(REG_PXE_EFI_BOOTFILE_VALUE, PXEEfiBootfile, RegistryValueKind.String);
                        srvKey.SetValue(REG_PXE_MENU_DELAY_VALUE, PXEMenuDelay, RegistryValueKind.DWord);
                        srvKey.SetValue(REG_TFTP_HOST_VALUE, TFTPHost, RegistryValueKind.String);
                        srvKey.SetValue(REG_TFTP_SERVER_ENABLED_VALUE, TFTPServerEnabled.AsInt(), RegistryValueKind.DWord);
                        srvKey.SetValue(REG_TFTP_ALLOW_WRITE_VALUE, TFTPAllowWrite.AsInt(), RegistryValueKind.DWord);
                        srvKey.SetValue(REG_TFTP_ALLOW_OVERWRITE_VALUE, TFTPAllowOverwrite.AsInt(), RegistryValueKind.DWord);
                        srvKey.SetValue(REG_TFTP_ROOT_PATH_VALUE, tftpRootPath, RegistryValueKind.String);
                        srvKey.SetValue(REG_TFTP_TIMEOUT_VALUE, TFTPTimeout, RegistryValueKind.DWord);
                        if (tftpMtu >= MINIMUM_MTU)
                        {
                            srvKey.SetValue(REG_TFTP_MTU_VALUE, tftpMtu, RegistryValueKind.DWord);
                        }
                        else
                        {
                            srvKey.DeleteValue(REG_TFTP_MTU_VALUE, false);
                        }
                        return true;
                    }
                }
            }
            catch (Exception e)
            {
                Log.LogException(e, false);
            }

            return false;
        }

        /// <summary>
        /// Public loader for the domain name, OU, account name and encrypted account password. The
        /// password is decrypted with the FirstStart seed, and missing values become empty strings.
        /// </summary>
        public bool LoadDomainSettings()
        {
            try
            {
                if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
                {
                    using (RegistryKey srvKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32).OpenSubKey(REG_SRV_KEY))
                    {
                        if (srvKey != null)
                        {
                            DomainName = (string)srvKey.GetValue(REG_DOMAIN_NAME_VALUE, string.Empty);
                            DomainOu = (string)srvKey.GetValue(REG_DOMAIN_OU_NAME_VALUE, string.Empty);
                            DAUsername = (string)srvKey.GetValue(REG_DA_USERNAME_VALUE, string.Empty);

                            Crypto crypto = new Crypto(FirstStart);
                            byte[] encryptedData = (byte[])srvKey.GetValue(REG_DA_PASSWORD_VALUE);
                            daPassword = (encryptedData != null) ? crypto.DecryptString(encryptedData) : string.Empty;

                            return true;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Log.LogException(e, false);
            }

            return false;
        }

        /// <summary>
        /// Public, and not called by Save. Each empty field deletes its value rather than storing
        /// an empty string. The password is encrypted with the FirstStart seed, and a null result
        /// from EncryptString leaves the stored password untouched.
        /// </summary>
        public bool SaveDomainSettings()
        {
            try
            {
                if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
                {
                    using (RegistryKey srvKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32).CreateSubKey(REG_SRV_KEY))
                    {
                        if (DomainName.IsEmpty())
                        {
                            srvKey.DeleteValue(REG_DOMAIN_NAME_VALUE, false);
                        }
                        else
                        {
                            srvKey.SetValue(REG_DOMAIN_NAME_VALUE, DomainName, RegistryValueKind.String);
                        }

                        if (DomainOu.IsEmpty())
                        {
                            srvKey.DeleteValue(REG_DOMAIN_OU_NAME_VALUE, false);
                        }
                        else
                        {
                            srvKey.SetValue(REG_DOMAIN_OU_NAME_VALUE, DomainOu, RegistryValueKind.String);
                        }

                        if (DAUsername.IsEmpty())
                        {
                            srvKey.DeleteValue(REG_DA_USERNAME_VALUE, false);
                        }
                        else
                        {
                            srvKey.SetValue(REG_DA_USERNAME_VALUE, DAUsername, RegistryValueKind.String);
                        }

                        if (daPassword.IsEmpty())
                        {
                            srvKey.DeleteValue(REG_DA_PASSWORD_VALUE, false);
                        }
                        else
                        {
                            Crypto crypto = new Crypto(FirstStart);
                            byte[] encryptedData = null;
                            if ((encryptedData = crypto.EncryptString(daPassword)) != null)
                            {
                                srvKey.SetValue(REG_DA_PASSWORD_VALUE, encryptedData, RegistryValueKind.Binary);
                            }
                        }

                        return true;
                    }
                }
            }
            catch (Exception e)
            {
                Log.LogException(e, false);
            }

            return false;
        }

        public bool LoadCloudSettings()
        {
            try
            {
                if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
                {
                    using (RegistryKey srvKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32).OpenSubKey(REG_SRV_KEY))
                    {
                        if (srvKey != null)
                        {
                            NoVNCAuthTimeout = (int)srvKey.GetValue(REG_NOVNC_AUTH_TIMEOUT_VALUE, DEF_NOVNC_AUTH_TIMEOUT);
                            CloudConnectionSupersedes = ((int)srvKey.GetValue(REG_CLOUD_CONNECTION_SUPERSEDES_VALUE, 1)).AsBool();

                            return true;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Log.LogException(e, false);
            }

            return false;
        }

        public bool SaveCloudSettings()
        {
            try
            {
                if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
                {
                    using (RegistryKey srvKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32).CreateSubKey(REG_SRV_KEY))
                    {
                        return true;
                    }
                }
            }
            catch (Exception e)
            {
                Log.LogException(e, false);
            }

            return false;
        }

        /// <summary>
        /// Reads the external HTTP flag, the HTTPS port and the HTTPS root. The root passes through
        /// the HttpsRoot setter, which stores it raw.
        /// </summary>
        protected bool LoadWebServerSettings()
        {
            try
            {
                if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
                {
                    using (RegistryKey srvKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32).OpenSubKey(REG_SRV_KEY))
                    {
                        if (srvKey != null)
                        {
                            AllowExternalHttp = ((int)srvKey.GetValue(REG_ALLOW_EXTERNAL_HTTP_VALUE, DEF_AUTOCONFIG_OVERLAY_CONFIGS ? 1 : 0)).AsBool();
                            HttpsPort = (int)srvKey.GetValue(REG_HTTPS_PORT_VALUE, DEF_HTTPS_PORT);
                            HttpsRoot = (string)srvKey.GetValue(REG_HTTPS_ROOT_VALUE, DEF_HTTPS_ROOT);

                            return true;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Log.LogException(e, false);
            }

            return false;
        }

        /// <summary>
        /// Writes the raw HTTPS root, so a relative root stays relative in the registry.
        /// </summary>
        protected bool SaveWebServerSettings()
        {
            try
            {
                if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
                {
                    using (RegistryKey srvKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32).CreateSubKey(REG_SRV_KEY))
                    {
                        srvKey.SetValue(REG_ALLOW_EXTERNAL_HTTP_VALUE, AllowExternalHttp.AsInt(), RegistryValueKind.DWord);
                        srvKey.SetValue(REG_HTTPS_PORT_VALUE, HttpsPort, RegistryValueKind.DWord);
                        srvKey.SetValue(REG_HTTPS_ROOT_VALUE, httpsRoot, RegistryValueKind.String);

                        return true;
                    }
                }
            }
            catch (Exception e)
            {
                Log.LogException(e, false);
            }

            return false;
        }

        /// <summary>
        /// Fills this object in place. On Windows it first reads the installation key for
        /// InstallationPath and the component flags. Elsewhere it loads the JSON file and copies
        /// every instance field, public and private, from the loaded object into this one. It then
        /// runs every group loader in a fixed order: each returns early off Windows, and FirstStart
        /// comes before the password loaders that use it as the Crypto seed.
        /// </summary>
        public bool Load()
        {
            try
            {
                if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
                {
                    try
                    {
                        using (RegistryKey instKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32).OpenSubKey(REG_INSTALLATION_KEY))
                        {
                            // When the installation key is missing, instKey is null and
                            // InstallationPath keeps the path taken from the assembly. The next line
                            // then throws into the empty catch, which leaves MgrInstalled and
                            // WsRelayInstalled false. A missing Path value keeps the path taken from
                            // the assembly.
                            InstallationPath = (string)instKey?.GetValue(REG_INSTALL_PATH_VALUE, InstallationPath) ?? InstallationPath;
                            // The component flags are read as DWORDs, and a missing Components
                            // subkey means neither component counts as installed.
                            using (RegistryKey cmpKey = instKey.OpenSubKey(REG_COMPONENTS_SUBKEY))
                            {
                                MgrInstalled = cmpKey != null ? ((int)cmpKey.GetValue(REG_MGR_SERVER_INSTALLED_VALUE, 0)).AsBool() : false;
                                WsRelayInstalled = cmpKey != null ? ((int)cmpKey.GetValue(REG_MGR_WS_RELAY_INSTALLED_VALUE, 0)).AsBool() : false;
                            }
                        }
                    }
                    catch { }
                }
                else
                {
                    // LoadJson hands back a fresh default object with a current FirstStart when
                    // the file is missing or unreadable, so the copy normally still runs and
                    // replaces this object's values with those defaults.
                    MgrSettings jsonSettings = LoadJson();
                    if (jsonSettings != null)
                    {
                        // The copy works on fields rather than JSON members, so state outside the
                        // file also comes across, such as the adapter cache, the selected adapter
                        // and LoadedFromJson.
                        foreach (FieldInfo field in this.GetType().GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance))
                        {
                            field.SetValue(this, field.GetValue(jsonSettings));
                        }
                    }
                }

                // The individual loader results are ignored; only the adapter step at the end
                // decides what Load returns.
                LoadFirstStart();
                LoadId();
                LoadLoggingSettings();
                LoadDatabaseSettings();
                LoadRemotingSettings();
                LoadDiscoverySettings();
                LoadPlatformExclusions();
                LoadLinuxSettings();
                LoadCfgTemplateSettings();
                LoadAgentRpcSettings();
                LoadAgentPassword();
                LoadMgrRpcSettings();
                LoadWolSettings();
                LoadBootServerSettings();
                LoadDomainSettings();
                LoadCloudSettings();
                LoadWebServerSettings();
                // Returns whether an adapter could be selected, so Load can report false even when
                // every other group loaded.
                return LoadNetAdapterSettings();
            }
            catch (Exception e)
            {
                // Any exception that escapes the loaders goes to the event log with its message
                // only.
                Log.EventLog(EventLogEntryType.Error, "MgrSettings - Failed to load settings - {0}", e.Message);
            }
            return false;
        }

        /// <summary>
        /// On Windows every group saver runs, because the single &amp; does not short-circuit, and
        /// the result is true only if all of them returned true. With no adapter selected,
        /// SaveSelectedAdapter returns false and Save reports false even though the other groups
        /// saved. The connection string and domain settings have their own savers outside this
        /// chain.
        /// </summary>
        public bool Save()
        {
            try
            {
                // Off Windows the settings live in the JSON file that Load reads.
                if (!RuntimeInformation.IsOSPlatform(OSPlatform.Windows)) return SaveJson();
                return SaveLoggingSettings()
                & SaveSelectedAdapter()
                & SaveRemotingSettings()
                & SaveDiscoverySettings()
                & SaveLinuxSettings()
                & SaveAgentRpcSettings()
                & SaveAgentPassword()
                & SaveMgrRpcSettings()
                & SaveWolSettings()
                & SaveBootServerSettings()
                & SaveCloudSettings()
                & SaveWebServerSettings()
                ;
            }
            catch(Exception e)
            {
                Log.LogException(e, false);
                return false;
            }
        }

        /// <summary>
        /// Reads the settings file, using DEFAULT_FILEPATH for a blank path. A FirstStart that is
        /// missing or 0 is filled with the current tick count and the file is rewritten first, so
        /// the seed stays fixed from then on. The text is then deserialized with a contract
        /// resolver given that seed, and the new object has its adapter resolved and LoadedFromJson
        /// set.
        /// </summary>
        public static MgrSettings LoadJson(string filepath = "")
        {
            MgrSettings settings = null;

            if(string.IsNullOrWhiteSpace(filepath))
            {
                filepath = DEFAULT_FILEPATH;
            }

            try
            {
                if(File.Exists(filepath))
                {
                    string jsonText = File.ReadAllText(filepath);
                    JObject jsonObj = JObject.Parse(jsonText);

                    if(jsonObj != null)
                    {
                        // A non-numeric FirstStart makes ToObject throw, and the catch then
                        // returns the default object.
                        long cryptoSeed = jsonObj[REG_FIRST_START_VALUE]?.ToObject<long>() ?? 0;
                        if(cryptoSeed == 0)
                        {
                            jsonObj[REG_FIRST_START_VALUE] = cryptoSeed = DateTime.Now.Ticks;
                            // The rewrite uses JObject.ToString, which also reformats the whole
                            // file as indented JSON.
                            File.WriteAllText(filepath, jsonText = jsonObj.ToString());
                        }

                        // Formatting affects only writing; when reading, the resolver and its
                        // CryptoSeed are what matter.
                        settings = JsonConvert.DeserializeObject<MgrSettings>(jsonText,
                            new JsonSerializerSettings
                            {
                                Formatting = Formatting.Indented,
                                ContractResolver = new SettingsFileContractResolver { CryptoSeed = cryptoSeed }
                            }
                        );

                        if (settings != null)
                        {
                            // On Windows this returns false for a fresh object, whose MgrInstalled
                            // is still false; off Windows it selects an adapter.
                            settings.LoadNetAdapterSettings();
                            settings.LoadedFromJson = true;
                        }

                        return settings;
                    }
                }
            }
            catch (Exception e)
            {
                Log.LogException(e, true, $"Failed to load JSON settings file. '${filepath}'");
            }

            // Fallback for a missing file or any failure. Its FirstStart is current but is stored
            // nowhere until the object is saved.
            return new MgrSettings() { FirstStart = DateTime.Now.Ticks };
        }

        /// <summary>
        /// Serializes through the property getters, so AgentPassword and RegistrationPoolSize may
        /// read the registry while writing. On failure the result is "{}".
        /// </summary>
        public string ToJson()
        {
            try
            {
                return JsonConvert.SerializeObject(this,
                    new JsonSerializerSettings
                    {
                        Formatting = Formatting.Indented,
                        ContractResolver = new SettingsFileContractResolver { CryptoSeed = FirstStart }
                    }
                );
            }
            catch (Exception e)
            {
                Log.LogException(e, true, "Failed to serialize.");
            }

            return "{}";
        }

        /// <summary>
        /// Writes the ToJson output to the given file or to DEFAULT_FILEPATH. Because ToJson yields
        /// "{}" on failure, which is not blank, a serialization error overwrites the file with an
        /// empty object and still returns true.
        /// </summary>
        public bool SaveJson(string filepath = "")
        {
            if (string.IsNullOrWhiteSpace(filepath))
            {
                filepath = DEFAULT_FILEPATH;
            }

            try
            {
                string jsonString = ToJson();

                if (!string.IsNullOrWhiteSpace(jsonString))
                {
                    File.WriteAllText(filepath, jsonString);
                    return true;
                }
                else
                {
                    File.WriteAllText(filepath, "{}");
                }
            }
            catch (Exception e)
            {
                Log.LogException(e, true, $"Failed to save JSON settings file. '${filepath}'");
            }
            return false;
        }

        /// <summary>
        /// Mask credentials and serialize settings to JSON
        /// </summary>
        /// <returns>JSON representation of the settings, as a string</returns>
        public string ToWebApiJson()
        {
            try
            {
                return JsonConvert.SerializeObject(this,
                    new JsonSerializerSettings
                    {
                        Formatting = Formatting.Indented,
                        ContractResolver = new WebApiContractResolver { CryptoSeed = FirstStart }
                    }
                );
            }
            catch (Exception e)
            {
                Log.LogException(e, true, "Failed to serialize.");
            }

            return "{}";
        }

        /// <summary>
        /// Save all non-read-only settings to a JSON file
        /// </summary>
        /// <returns>True on success</returns>
		public bool SaveWebApiJson(string filepath = "")
		{
			if (string.IsNullOrWhiteSpace(filepath))
			{
				filepath = "MrgSettings_api.json";
			}

			try
			{
                string jsonString = ToWebApiJson();
                if (!string.IsNullOrWhiteSpace(jsonString))
				{
					File.WriteAllText(filepath, jsonString);
					return true;
				}
				else
				{
					File.WriteAllText(filepath, "{}");
				}
			}
			catch (Exception e)
			{
				Log.LogException(e, true, $"Failed to save JSON settings file. '${filepath}'");
			}
			return false;
		}

        /// <summary>
        /// Sets the process-wide ServicePointManager protocols from the shared settings; the first
        /// use triggers the full Load through Instance. AllowTls1 takes precedence: both flags
        /// false gives TLS 1.2 only, AllowTls11 alone gives 1.1 and 1.2, and AllowTls1 gives 1.0,
        /// 1.1 and 1.2 whatever AllowTls11 holds. Only NotSupportedException is caught; other
        /// exceptions reach the caller.
        /// </summary>
        public static void SetTlsProtocol()
        {
            try
            {
                MgrSettings settings = MgrSettings.Instance;

                if (settings.AllowTls1)
                {
                    ServicePointManager.SecurityProtocol = (SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12);
                }
                else if (settings.AllowTls11)
                {
                    ServicePointManager.SecurityProtocol = (SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12);
                }
                else
                {
                    ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                }

                Log.LogDebug("ServicePointManager.SecurityProtocol : {0}", ServicePointManager.SecurityProtocol);
            }
            catch(NotSupportedException nse)
            {
                Log.LogException(nse, true);
            }
        }

        /// <summary>
        /// Requests or cancels audit-trigger recreation at the next start. True creates the key if
        /// needed and stores the flag as a DWORD. False deletes the value, and a value that is
        /// already missing is not treated as an error.
        /// </summary>
        public static void SetRecreateAuditTriggers(bool value)
        {
            try
            {
                if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
                {
                    if (value)
                    {
                        Log.LogDebug("Setting registry value to recreate audit triggers on next startup.");
                        using (RegistryKey srvKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32).CreateSubKey(REG_SRV_KEY))
                        {
                            srvKey.SetValue(REG_RECREATE_AUDIT_TRIGGERS_VALUE, value.AsInt(), RegistryValueKind.DWord);
                        }
                    }
                    else
                    {
                        Log.LogDebug("Setting registry value to NOT recreate audit triggers on next startup.");
                        using (RegistryKey srvKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32).OpenSubKey(REG_SRV_KEY, true))
                        {
                            srvKey.DeleteValue(REG_RECREATE_AUDIT_TRIGGERS_VALUE, false);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Log.LogException(e, false);
            }
        }

        /// <summary>
        /// Returns true only when the stored DWORD flag is set; a missing key or value, or any
        /// failure, gives false.
        /// </summary>
        public static bool GetRecreateAuditTriggers()
        {
            try
            {
                if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
                {
                    using (RegistryKey srvKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32).OpenSubKey(REG_SRV_KEY))
                    {
                        if (srvKey != null)
                        {
                            return ((int)srvKey.GetValue(REG_RECREATE_AUDIT_TRIGGERS_VALUE, 0)).AsBool();
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Log.LogException(e, false);
            }

            return false;
        }
    }
}
