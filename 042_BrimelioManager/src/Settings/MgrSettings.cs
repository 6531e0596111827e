/*
 * Keeps the manager service's configuration in one lazily built object and moves it between that
 * object, the 32-bit HKLM registry view and a JSON file. Instance constructs the object, runs
 * Load, then lists local IPv4 addresses. On Windows, Load first reads the installation path and
 * component flags, because several loaders depend on MgrInstalled, then calls one loader per group
 * of values, each falling back to a DEF_ constant. Elsewhere it copies every field from LoadJson's
 * result, and the registry loaders leave those values untouched. FirstStart must be loaded before
 * any password, since it seeds both Crypto and the JSON contract resolvers.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Brimelio.Manager.Logging;
using Brimelio.Manager.Toolkit;
using Microsoft.Win32;
using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace Brimelio.Manager.Settings
{
    /// <summary>
    /// Each setting is a property or field initialised from a DEF_ constant. Its JsonProperty name
    /// is the same string as its registry value name, so the JSON file and the registry key use one
    /// set of names. Properties that resolve paths or convert units are JsonIgnore and sit on top
    /// of a raw serialized member or another property.
    /// </summary>
    public class MgrSettings
    {
        /// <summary>
        /// Relative file names, so File.Exists and File.WriteAllText resolve them against the
        /// process's current directory. Because both names are equal, SaveJson writes the same file
        /// that LoadJson reads.
        /// </summary>
        public const string DEFAULT_FILEPATH = "MgrSettings.json";
        public const string DEFAULT_OUT_FILEPATH = "MgrSettings.json";

        public const bool USE_WCF = true;

        /// <summary>
        /// Text form of IPAddress.Any. IpAddress and SubnetMask use it as the registry fallback, so
        /// a missing value still parses and yields the any-address.
        /// </summary>
        public static readonly string ANY_IP_STRING = IPAddress.Any.ToString();

        public const string UDP_DISCOVERY_DNS_SRV_RECORD = "_tzmgr_discovery._udp";
        public const string TCP_DISCOVERY_DNS_SRV_RECORD = "_tzmgr_discovery._tcp";

        public const string OBDEREN_ENC_KEY = "<obderen-encryption-key>";

        /// <summary>
        /// Load opens this key in the 32-bit registry view to find the install directory. Under
        /// REG_COMPONENTS_SUBKEY it also finds which components are present.
        /// </summary>
        public const string REG_INSTALLATION_KEY = @"SOFTWARE\telveNia\telveNia Manager";
        public const string REG_INSTALL_PATH_VALUE = "Path";

        /// <summary>
        /// Value names under the Components subkey. Each is read through AsBool into MgrInstalled,
        /// WsRelayInstalled or TccRelayIntalled.
        /// </summary>
        public const string REG_COMPONENTS_SUBKEY = "Components";
        public const string REG_MGR_SERVER_INSTALLED_VALUE = "Server";
        public const string REG_MGR_WS_RELAY_INSTALLED_VALUE = "MgrWsRelay";
        public const string REG_TCC_WS_RELAY_INSTALLED_VALUE = "TccService";

        /// <summary>
        /// Main settings key under HKLM, opened in the 32-bit view everywhere in this class. The
        /// two relay keys below are opened in the 64-bit view, and they only receive a newly
        /// generated WsRelayCode.
        /// </summary>
        public const string REG_SRV_KEY = @"SOFTWARE\telveNia\MgrService";
        public const string REG_WSRELAY_KEY = @"SOFTWARE\telveNia\MgrWsRelay\Current Version";
        public const string REG_TCCWSRELAY_KEY = @"SOFTWARE\telveNia\TrustCenter\Current Version";

        /// <summary>
        /// Value names below REG_SRV_KEY. The protected ones are reachable only from this class and
        /// its subclasses; the public ones are visible to other code.
        /// </summary>
        protected const string REG_FIRST_START_VALUE = "FirstStart";
        protected const string REG_ID_VALUE = "ID";
        public const string REG_WSRELAY_CODE_VALUE = "WsRelayCode";
        public const string REG_LOGGING_LEVEL_VALUE = "LoggingLevel";
        protected const string REG_ENABLE_XTCR_LOGGING_VALUE = "EnableXtcRLogging";
        protected const string REG_LOG_NOT_FOUND_WARNINGS_VALUE = "LogNotFoundWarnings";

        protected const string REG_DBCONNECTION_STRING_VALUE = "DBC";
        protected const string REG_RUN_MY_SQL_CHECK_VALUE = "RunMySQLCheck";
        protected const string REG_RUN_DB_TABLES_INIT_VALUE = "RunDbTablesInit";

        protected const string REG_SELECTED_ADAPTER_VALUE = "SelectedNetworkAdapter";
        protected const string REG_SELECTED_IPADDRESS_VALUE = "SelectedAdapterIPAddress";
        protected const string REG_SELECTED_SUBNET_MASK_VALUE = "SelectedAdapterSubnetMask";

        protected const string REG_REMOTING_PORT_VALUE = "RemotingPort";
        protected const string REG_ALLOW_SELF_SIGNED_CERT_VALUE = "AllowSelfSignedCert";
        protected const string REG_SSL_CERT_THUMBPRINT_VALUE = "SslCertThumprint";

        protected const string REG_DEFAULT_CONSOLE_PORT_VALUE = "DefaultConsolePort";

        protected const string REG_JOBS_LOG_MAX_ENTRIES_VALUE = "JobsLogMaxEntries";
        protected const string REG_JOBS_LOG_DAYS_TILL_EXPIRED_VALUE = "JobsLogDaysTillExpired";

        protected const string REG_AGENT_PASSWORD_VALUE = "AgentPassword";
        protected const string REG_DOMAIN_NAME_VALUE = "DomainName";
        protected const string REG_DOMAIN_OU_NAME_VALUE = "DomainOuName";
        protected const string REG_DA_USERNAME_VALUE = "DAUsername";
        protected const string REG_DA_PASSWORD_VALUE = "DAPassword";

        protected const string REG_BROADCAST_DISCOVERY_PORT_VALUE = "BroadcastDiscoveryPort";
        protected const string REG_DISCOVERY_INTERVAL_VALUE = "DiscoveryInterval";
        protected const string REG_DISCOVERY_TIMEOUT_VALUE = "DiscoveryTimeout";
        protected const string REG_USER_IDLE_PERIOD_VALUE = "UserIdlePeriod";
        protected const string REG_DISCOVERY_USE_ICMP_VALUE = "ICMPDiscovery";
        protected const string REG_DISCOVERY_ICMP_TIMEOUT_VALUE = "ICMPDiscoveryTimeout";
        protected const string REG_DISCOVERY_CM_TCP_VALUE = "TCPDiscovery";
        protected const string REG_DISCOVERY_BCAST_VALUE = "BroadcastDiscovery";
        protected const string REG_DISCOVERY_MCAST_VALUE = "MulticastDiscovery";
        protected const string REG_DISCOVERY_AUTO_VALUE = "AutoDiscovery";
        protected const string REG_HIDE_GROUPED_ROOT_CLIENT_ENTRIES = "HideGroupedRootClientEntries";
        protected const string REG_USE_EXPLICIT_IP_RANGES_VALUE = "UseExplicitIpRanges";
        protected const string REG_REBUILD_GROUPS_ON_START = "RebuildGroupsOnStart";

        protected const string REG_EXCLUDE_XTC_VALUE = "ExcludeXtc";
        protected const string REG_EXCLUDE_WINCE_VALUE = "ExcludeWinCE";
        protected const string REG_EXCLUDE_LINUX_VALUE = "ExcludeLinux";

        protected const string REG_AGENT_RPC_PORT_VALUE = "AgentRPCPort";
        protected const string REG_AGENT_RPC_TIMEOUT_VALUE = "AgentRPCTimeout";

        protected const string REG_MGR_RPC_PORT_VALUE = "MgrRPCPort";
        protected const string REG_WOL_PORT_VALUE = "WakeOnLanPort";

        protected const string REG_FW_UPDATE_TIMEOUT_VALUE = "FwUpdateTimeout";
        protected const string REG_WEB_CLIENT_TIMEOUT_VALUE = "WebClientTimeout";
        protected const string REG_OBDEREN_HTTP_PORT_VALUE = "ObderenHTTPPort";
        protected const string REG_OBDEREN_HTTP_ROOT_VALUE = "ObderenHTTPRoot";

        protected const string REG_NXC_UDP_PORT_VALUE = "NxcUDPPort";
        protected const string REG_NXC_TCP_PORT_VALUE = "NxcTCPPort";
        protected const string REG_NXC_HTTP_PORT_VALUE = "NxcHTTPPort";
        protected const string REG_NXC_HTTP_ROOT_VALUE = "NxcHTTPRoot";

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
        protected const string REG_TFTP_MTU_VALUE = "TFTPMtu";
        protected const string REG_TFTP_TIMEOUT_VALUE = "TFTPTimeout";
        protected const string REG_TFTP_DISABLE_MAC_FILTER_VALUE = "TFTPDisableMacFilter";

        protected const string REG_PLATFORM_DATA_URL_VALUE = "PlatformDataURL";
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

        protected const string REG_ALLOW_TLS1_VALUE = "AllowTls10";
        protected const string REG_ALLOW_TLS11_VALUE = "AllowTls11";
        protected const string REG_BYPASS_PROXY_VALUE = "BypassProxy";

        protected const string REG_NOS_DFW_PACKAGE_NAME_VALUE = "NosDfwPackageName";
        protected const string REG_PKOS_DFW_PACKAGE_NAME_VALUE = "PkosDfwPackageName";
        protected const string REG_ALLOW_AUTO_FW_DOWNGRADE = "AllowAutoFwDowngrade";
        protected const string REG_ONLY_WARN_FW_INCOMPATIBLE = "OnlyWarnFwIncompatible";


        protected const string REG_DISABLE_RPOS_LICENSE_CHECK_VALUE = "DisableRposLicenseCheck";

        public const Level DEF_LOGGING_LEVEL = Level.Info;

        public const bool DEF_ENABLE_XTCR_LOGGING = false;
        public const bool DEF_LOG_NOT_FOUND_WARNINGS = false;

        public const string DEF_3_51_DBCONNECTION_STRING = @"DRIVER={MySQL ODBC 3.51 Driver};SERVER=127.0.0.1;PORT=3306;DATABASE=BrimelioMgr;USER=root;OPTION=3;";
        public const string DEF_5_3_DBCONNECTION_STRING = @"DRIVER={MySQL ODBC 5.3 Unicode Driver};SERVER=127.0.0.1;PORT=3306;DATABASE=BrimelioMgr;USER=root;OPTION=3;";
        public const string DEF_8_0_DBCONNECTION_STRING = @"DRIVER={MySQL ODBC 8.0 Driver};SERVER=127.0.0.1;PORT=3306;DATABASE=BrimelioMgr;USER=root;OPTION=3;";
        /// <summary>
        /// Default for DBConnectionString and the fallback in LoadDatabaseSettings. Unlike the
        /// three strings above it, it names no DRIVER.
        /// </summary>
        public const string DEF_NET_DBCONNECTION_STRING = @"SERVER=localhost;PORT=3306;SSLMODE=Disabled;DATABASE=BrimelioMgr;USER=root";

        public const string DEF_SUBNET_MASK = "255.255.255.0";

        public const int DEF_REMOTING_PORT = 11132;

        public const int DEF_CONSOLE_PORT = 11133;

        public const int DEF_JOBS_LOG_MAX_ENTRIES = 50000;
        public const int DEF_JOBS_LOG_DAYS_TILL_EXPIRED = 180;

        public const int DEF_BROADCAST_DISCOVERY_PORT = 52500;
        /// <summary>
        /// Discovery times are in milliseconds: 120 * 1000 = 120000, which DiscoveryIntervalSeconds
        /// reports as 120.
        /// </summary>
        public const int DEF_DISCOVERY_INTERVAL = 120 * 1000;
        public const int DEF_DISCOVERY_TIMEOUT = 30 * 1000;
        /// <summary>
        /// This value is in seconds, not milliseconds, so UserIdlePeriodMinutes turns 900 into 15.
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

        public const int DEF_AGENT_RPC_PORT = 52510;
        /// <summary>
        /// LoadAgentRpcSettings raises any stored AgentRpcTimeout below this 30000 ms floor to the
        /// floor and writes the raised value back.
        /// </summary>
        public const int MIN_AGENT_RPC_TIMEOUT = 30 * 1000;
        public const int DEF_AGENT_RPC_TIMEOUT = 60 * 1000;

        public const int DEF_MGR_RPC_PORT = 52511;
        public const int DEF_WOL_PORT = 9;
        public const int DEF_OBDEREN_AGENT_PORT = 80;
        public const int DEF_OBDEREN_SECURE_AGENT_PORT = 443;
        /// <summary>
        /// 15 * 60 * 1000 = 900000 ms, or fifteen minutes. The web client timeout on the next line
        /// works out to 300000 ms.
        /// </summary>
        public const int DEF_FW_UPDATE_TIMEOUT = 15 * 60 * 1000;
        public const int DEF_WEB_CLIENT_TIMEOUT = 5 * 60 * 1000;
        public const int DEF_OBDEREN_HTTP_PORT = 52512;
        public const string DEF_OBDEREN_HTTP_ROOT = "repository";

        public const int DEF_NXC_FTP_PORT = 21;
        public const int DEF_NXC_UDP_PORT = 1680;
        public const int DEF_NXC_TCP_PORT = 1680;
        public const int DEF_NXC_HTTP_PORT = 8001;
        public const string DEF_NXC_HTTP_ROOT = "htdoc";

        public const int DEF_HTTPS_PORT = 8443;
        public const string DEF_HTTPS_ROOT = "s_htdoc";

        public const bool DEF_BOOTSERVER_ENABLED = true;
        public const string DEF_PXE_BOOTFILE = "pxelinux.0";
        public const string DEF_PXE_EFI_BOOTFILE = "pxelinux.efi";
        public const int DEF_PXE_MENU_DELAY = 0;
        public const int DEF_BOOTPS_PORT = 67;
        public const int DEF_BOOTPC_PORT = 68;
        public const int DEF_TFTP_PORT = 69;
        public const string DEF_TFTP_HOST = "localhost";
        public const bool DEF_TFTP_SERVER_ENABLED = true;
        public const bool DEF_TFTP_ALLOW_WRITE = false;
        public const bool DEF_TFTP_ALLOW_OVERWRITE = false;
        public const string DEF_TFTP_ROOT_PATH = "TFTPRoot";
        /// <summary>
        /// Bounds for TFTPMtu. The getter accepts 576 through 1500 inclusive and reports 0 for
        /// anything else, with 0 meaning no MTU is configured.
        /// </summary>
        public const int MINIMUM_MTU = 576;
        public const int DEFAULT_ETHERNET_MTU = 1500;
        public const int DEF_TFTP_TIMEOUT = 5 * 1000;
        public const bool DEF_TFTP_DISABLE_MAC_FILTER = false;

        public const string DEF_PLATFORM_DATA_URL = "http://downloads.example/thinclient/downloads/manager/data";
        /// <summary>
        /// The CfgTemplateFileExclusions property starts out holding this same array instance, not
        /// a copy. ShouldSerializeCfgTemplateFileExclusions compares contents against it.
        /// </summary>
        public static readonly string[] DEF_CFG_TEMPLATE_FILE_EXCLUSIONS = new string[]
        {
                @"tmp\config\files\network"
        };
        public const bool DEF_AUTOCONFIG_USE_GROUP_HIERARCHY = false;
        public const bool DEF_AUTOCONFIG_OVERLAY_CONFIGS = true;
        public const bool DEF_AUTOCONFIG_FILTER_BEYOND_PLATFORM = true;
        public const int DEF_MAX_CONFIG_TASK_THREADS = 6;

        public const int DEF_JSON_RPC_WS_PORT = 52500;

        public const int DEF_NOVNC_AUTH_TIMEOUT = 30;

        public const string DEF_NOS_DFW_PACKAGE_NAME = "5848_dfw_10.12.15x";
        public const string DEF_PKOS_DFW_PACKAGE_NAME = "PKOS_dfw_12.0.129.xx";
        public const string DEF_NOS_INJ_PACKAGE_NAME = "NOS-Q_inj_10.12.15x";
        public const bool DEF_ONLY_WARN_FW_INCOMPATIBLE = false;

        public const bool DEF_DISABLE_RPOS_LICENSE_CHECK = false;

        /// <summary>
        /// Cache behind NetAdapters. It stays null until the first NetAdapter.Enumerate call that
        /// succeeds.
        /// </summary>
        protected List<NetAdapter> netAdapterList;

        /// <summary>
        /// Only LoadJson sets this to true, on the object it deserialized; the value is never
        /// written to the JSON itself.
        /// </summary>
        [JsonIgnore]
        public bool LoadedFromJson { get; protected set; }

        /// <summary>
        /// Tick count of the first start, taken from the registry or the JSON file, or created from
        /// DateTime.Now. It seeds every Crypto instance here and the CryptoSeed of the contract
        /// resolvers, so encrypted values round-trip only with the same FirstStart.
        /// </summary>
        [JsonProperty("FirstStart")]
        public long FirstStart { get; protected set; }

        /// <summary>
        /// Instance number read by LoadId. When the registry holds none, LoadId generates a
        /// positive value from the clock; off Windows it only comes from JSON.
        /// </summary>
        [JsonProperty("ID")]
        public int Id { get; protected set; }

        /// <summary>
        /// Identifier shared with the relay components. LoadFirstStart reads it from the service
        /// key, or creates a new one and copies it to the keys of installed relays.
        /// </summary>
        [JsonProperty("WsRelayCode")]
        public Guid WsRelayCode { get; protected set; } = Guid.Empty;

        [DefaultValue(Level.Info)]
        [JsonProperty("LoggingLevel")]
        public Level LoggingLevel { get; set; } = Level.Info;

        /// <summary>
        /// IgnoreAndPopulate leaves the value out of the JSON when it equals the DefaultValue
        /// attribute. When the property is missing on read, it fills that default back in.
        /// LoggingLevel above has no such setting and is written every time.
        /// </summary>
        [DefaultValue(false)]
        [JsonProperty("EnableXtcRLogging", DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
        public bool EnableXtcRLogging { get; set; } = false;

        [DefaultValue(false)]
        [JsonProperty("LogNotFoundWarnings", DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
        public bool LogNotFoundWarnings { get; set; } = false;

        [DefaultValue(DEF_NET_DBCONNECTION_STRING)]
        [JsonProperty("DBC", DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
        public string DBConnectionString { get; set; } = DEF_NET_DBCONNECTION_STRING;

        [DefaultValue(true)]
        [JsonProperty("RunMySQLCheck", DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
        public bool RunMySqlCheck { get; set; } = true;

        [DefaultValue(true)]
        [JsonProperty("RunDbTablesInit", DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
        public bool RunDbTablesInit { get; set; } = true;

        /// <summary>
        /// Enumerates adapters on first read and caches the list. If enumeration throws, the
        /// exception is logged, null is returned and the cache stays null, so the next read tries
        /// again; callers must cope with a null list.
        /// </summary>
        [JsonIgnore]
        public List<NetAdapter> NetAdapters
        {
            get
            {
                try
                {
                    if (netAdapterList == null)
                        netAdapterList = NetAdapter.Enumerate();
                }
                catch (Exception e)
                { Log.LogException(e); }
                return netAdapterList;
            }
        }

        /// <summary>
        /// Text of the selected adapter's IPv4 address. It is serialized although protected because
        /// of its JsonProperty attribute. LoadNetAdapterSettings fills it from the adapter, and on
        /// Windows the IpAddress getter overwrites it from the registry on every read.
        /// </summary>
        [DefaultValue("")]
        [JsonProperty("SelectedAdapterIPAddress", DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate, NullValueHandling = NullValueHandling.Ignore)]
        protected string selectedAdapterIpAddress = "";

        /// <summary>
        /// Filled by EnumerateLocalIpAddresses with the IPv4 addresses of interfaces that are Up;
        /// empty until that runs.
        /// </summary>
        [JsonIgnore]
        public List<IPAddress> LocalIpAddresses { get; set; } = new List<IPAddress>();

        /// <summary>
        /// Serialized form of the selection. The getter yields an empty string when no adapter is
        /// selected. The setter resolves the text against NetAdapters with EqualsIgnoreCase, and
        /// selects null when the text is blank, the list is unavailable or nothing matches. JSON
        /// deserialization goes through this setter, so reading a settings file enumerates
        /// adapters.
        /// </summary>
        [JsonProperty("SelectedNetworkAdapter")]
        public string SelectedAdapterId
        {
            get
            {
                return SelectedNetAdapter?.Id ?? "";
            }
            set
            {
                if (!String.IsNullOrWhiteSpace(value) && NetAdapters != null)
                    SelectedNetAdapter = NetAdapters.FirstOrDefault(a => a.Id.EqualsIgnoreCase(value));
                else
                    SelectedNetAdapter = null;
            }
        }

        /// <summary>
        /// Live selection, kept out of JSON because SelectedAdapterId carries it. Assigning it
        /// directly skips the id lookup, and the cached address and mask text are refreshed only by
        /// LoadNetAdapterSettings.
        /// </summary>
        [JsonIgnore]
        public NetAdapter SelectedNetAdapter { get; set; }

        /// <summary>
        /// On Windows every read goes back to the registry: REG_SRV_KEY is created if absent, and a
        /// missing value falls back to ANY_IP_STRING. Elsewhere the cached text from
        /// LoadNetAdapterSettings or the JSON file is used. Blank or unparseable text, such as
        /// "abc", or any exception yields IPAddress.Any.
        /// </summary>
        [JsonIgnore]
        public IPAddress IpAddress
        {
            get
            {
                try
                {
                    if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
                    {
                        using (RegistryKey keyLocalMachine = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32))
                        using (RegistryKey keySettings = keyLocalMachine.CreateSubKey(REG_SRV_KEY))
                        {
                            // The cast throws if the stored value is not a string. The catch below
                            // then logs it, and the getter returns IPAddress.Any.
                            selectedAdapterIpAddress = (String)keySettings.GetValue(REG_SELECTED_IPADDRESS_VALUE, ANY_IP_STRING);
                        }
                    }

                    if (!String.IsNullOrWhiteSpace(selectedAdapterIpAddress) && IPAddress.TryParse(selectedAdapterIpAddress, out IPAddress ip))
                        return ip;
                }
                catch (Exception e)
                { Log.LogException(e); }
                return IPAddress.Any;
            }
        }

        [JsonProperty("SelectedAdapterSubnetMask", DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate, NullValueHandling = NullValueHandling.Ignore)]
        [DefaultValue("")]
        protected string selectedAdapterNetMask = "";

        /// <summary>
        /// Reads the registry only on Windows with the manager installed, and uses OpenSubKey so
        /// that a missing key leaves the text empty. A missing value yields ANY_IP_STRING, which
        /// parses, so the result is 0.0.0.0. DEF_SUBNET_MASK is returned only for blank or
        /// unparseable text or after an exception, for example off Windows when
        /// LoadNetAdapterSettings has set the field to null.
        /// </summary>
        [JsonIgnore]
        public IPAddress SubnetMask
        {
            get
            {
                try
                {
                    if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows) && MgrInstalled)
                    {
                        using (RegistryKey keyLocalMachine = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32))
                        using (RegistryKey keySettings = keyLocalMachine.OpenSubKey(REG_SRV_KEY))
                        {
                            selectedAdapterNetMask = (String)keySettings?.GetValue(REG_SELECTED_SUBNET_MASK_VALUE, ANY_IP_STRING) ?? "";
                        }
                    }

                    if (!String.IsNullOrWhiteSpace(selectedAdapterNetMask) && IPAddress.TryParse(selectedAdapterNetMask, out IPAddress netmask))
                        return netmask;
                }
                catch (Exception e)
                { Log.LogException(e); }
                return IPAddress.Parse(DEF_SUBNET_MASK);
            }
        }

        [DefaultValue(DEF_REMOTING_PORT)]
        [JsonProperty("RemotingPort")]
        public int RemotingPort { get; set; } = DEF_REMOTING_PORT;

        [DefaultValue(true)]
        [JsonProperty("AllowSelfSignedCert", DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
        public bool AllowSelfSignedCert { get; set; } = true;

        protected string sslCertThumbprint = "";

        /// <summary>
        /// The setter removes every run of whitespace or Unicode control and format characters and
        /// upper-cases the rest, so "ab cd 12" becomes "ABCD12". Null or empty input becomes an
        /// empty string, so the getter never returns null.
        /// </summary>
        [JsonProperty("SslCertThumprint")]
        public string SslCertThumbprint
        {
            get
            {
                return sslCertThumbprint;
            }
            set
            {
                sslCertThumbprint = !string.IsNullOrEmpty(value) ? Regex.Replace(value, "(\\s+|\\p{C}+)", string.Empty).ToUpper() : "";
            }
        }

        [DefaultValue(DEF_CONSOLE_PORT)]
        [JsonProperty("DefaultConsolePort")]
        public int DefaultConsolePort { get; set; } = DEF_CONSOLE_PORT;

        /// <summary>
        /// Ignore leaves the value out of the JSON when it equals 50000. On read, the initializer
        /// already supplies that default, so a missing entry gives the same result as
        /// IgnoreAndPopulate would.
        /// </summary>
        [DefaultValue(DEF_JOBS_LOG_MAX_ENTRIES)]
        [JsonProperty("JobsLogMaxEntries", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public int JobsLogMaxEntries { get; set; } = DEF_JOBS_LOG_MAX_ENTRIES;

        [DefaultValue(DEF_JOBS_LOG_DAYS_TILL_EXPIRED)]
        [JsonProperty("JobsLogDaysTillExpired", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public int JobsLogDaysTillExpired { get; set; } = DEF_JOBS_LOG_DAYS_TILL_EXPIRED;

        [DefaultValue(DEF_DISCOVERY_AUTO)]
        [JsonProperty("AutoDiscovery")]
        public bool AutoDiscovery { get; set; } = DEF_DISCOVERY_AUTO;

        [DefaultValue(DEF_DISCOVERY_INTERVAL)]
        [JsonProperty("DiscoveryInterval")]
        public int DiscoveryInterval { get; set; } = DEF_DISCOVERY_INTERVAL;

        [DefaultValue(DEF_DISCOVERY_TIMEOUT)]
        [JsonProperty("DiscoveryTimeout")]
        public int DiscoveryTimeout { get; set; } = DEF_DISCOVERY_TIMEOUT;

        /// <summary>
        /// Unit view over DiscoveryInterval. Integer division truncates: 1500 ms reads as 1 second,
        /// and writing 1 stores 1000. In the default unchecked context, inputs above 2147483 wrap
        /// when multiplied.
        /// </summary>
        [JsonIgnore]
        public int DiscoveryIntervalSeconds
        {
            get
            {
                return DiscoveryInterval / 1000;
            }
            set
            {
                DiscoveryInterval = value * 1000;
            }
        }

        /// <summary>
        /// Same seconds conversion for DiscoveryTimeout: the default 30000 ms reads as 30.
        /// </summary>
        [JsonIgnore]
        public int DiscoveryTimeoutSeconds
        {
            get
            {
                return DiscoveryTimeout / 1000;
            }
            set
            {
                DiscoveryTimeout = value * 1000;
            }
        }

        [DefaultValue(DEF_USER_IDLE_PERIOD)]
        [JsonProperty("UserIdlePeriod")]
        public int UserIdlePeriod { get; set; } = DEF_USER_IDLE_PERIOD;

        /// <summary>
        /// Minutes view over UserIdlePeriod, which is stored in seconds. 900 reads as 15, and 119
        /// reads as 1 because the division truncates.
        /// </summary>
        [JsonIgnore]
        public int UserIdlePeriodMinutes
        {
            get
            {
                return UserIdlePeriod / 60;
            }
            set
            {
                UserIdlePeriod = value * 60;
            }
        }

        [DefaultValue(DEF_DISCOVERY_BCAST)]
        [JsonProperty("BroadcastDiscovery")]
        public bool DiscoveryBroadcast { get; set; } = DEF_DISCOVERY_BCAST;

        [DefaultValue(DEF_BROADCAST_DISCOVERY_PORT)]
        [JsonProperty("BroadcastDiscoveryPort")]
        public int BroadcastDiscoveryPort { get; set; } = DEF_BROADCAST_DISCOVERY_PORT;

        [DefaultValue(DEF_DISCOVERY_MCAST)]
        [JsonProperty("MulticastDiscovery")]
        public bool MulticastDiscovery { get; set; } = DEF_DISCOVERY_MCAST;

        [DefaultValue(DEF_DISCOVERY_USE_ICMP)]
        [JsonProperty("ICMPDiscovery")]
        public bool ICMPDiscovery { get; set; } = DEF_DISCOVERY_USE_ICMP;

        [DefaultValue(DEF_DISCOVERY_ICMP_TIMEOUT)]
        [JsonProperty("ICMPDiscoveryTimeout")]
        public int ICMPDiscoveryTimeout { get; set; } = DEF_DISCOVERY_ICMP_TIMEOUT;

        [DefaultValue(DEF_DISCOVERY_CM_TCP)]
        [JsonProperty("TCPDiscovery")]
        public bool TCPDiscovery { get; set; } = DEF_DISCOVERY_CM_TCP;

        [DefaultValue(false)]
        [JsonProperty("HideGroupedRootClientEntries")]
        public bool HideGroupedRootClientEntries { get; set; } = false;

        /// <summary>
        /// This flag and RebuildGroupsOnStart can be set only from this class or a subclass. Both
        /// are filled by LoadDiscoverySettings.
        /// </summary>
        [DefaultValue(false)]
        [JsonProperty("UseExplicitIpRanges", DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
        public bool UseExplicitIpRanges { get; protected set; } = false;

        [DefaultValue(true)]
        [JsonProperty("RebuildGroupsOnStart", DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
        public bool RebuildGroupsOnStart { get; protected set; } = true;

        [DefaultValue(DEF_EXCLUDE_XTC)]
        [JsonProperty("ExcludeXtc", DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
        public bool ExcludeXtc { get; set; } = DEF_EXCLUDE_XTC;

        [DefaultValue(DEF_EXCLUDE_WINCE)]
        [JsonProperty("ExcludeWinCE", DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
        public bool ExcludeWinCE { get; set; } = DEF_EXCLUDE_WINCE;

        [DefaultValue(DEF_EXCLUDE_LINUX)]
        [JsonProperty("ExcludeLinux", DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
        public bool ExcludeLinux { get; set; } = DEF_EXCLUDE_LINUX;

        protected string agentPassword = "";

        [DefaultValue(DEF_AGENT_RPC_PORT)]
        [JsonProperty("AgentRPCPort")]
        public int AgentRpcPort { get; set; } = DEF_AGENT_RPC_PORT;

        [DefaultValue(DEF_AGENT_RPC_TIMEOUT)]
        [JsonProperty("AgentRPCTimeout")]
        public int AgentRpcTimeout { get; set; } = DEF_AGENT_RPC_TIMEOUT;

        /// <summary>
        /// Seconds view over AgentRpcTimeout. The 30000 ms floor applies only in
        /// LoadAgentRpcSettings, not in this setter, so writing 10 stores 10000.
        /// </summary>
        [JsonIgnore]
        public int AgentRpcTimeoutSeconds
        {
            get
            {
                return AgentRpcTimeout / 1000;
            }
            set
            {
                AgentRpcTimeout = value * 1000;
            }
        }

        /// <summary>
        /// Reading a blank password triggers LoadAgentPassword, so the first read on Windows pulls
        /// and decrypts the registry value. A password that stays blank is re-read from the
        /// registry on every access, including during serialization. JsonEncrypt marks the member
        /// for the contract resolvers, which receive FirstStart as their seed.
        /// </summary>
        [DefaultValue("")]
        [JsonEncrypt]
        [JsonProperty("AgentPassword", DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate, NullValueHandling = NullValueHandling.Ignore)]
        public string AgentPassword
        {
            get
            {
                if (String.IsNullOrWhiteSpace(agentPassword))
                    LoadAgentPassword();
                return agentPassword;
            }
            set
            {
                agentPassword = value;
            }
        }

        [DefaultValue(DEF_MGR_RPC_PORT)]
        [JsonProperty("MgrRPCPort")]
        public int MgrRpcPort { get; set; } = DEF_MGR_RPC_PORT;

        [DefaultValue(DEF_WOL_PORT)]
        [JsonProperty("WakeOnLanPort")]
        public int WOLPort { get; set; } = DEF_WOL_PORT;

        [DefaultValue(DEF_FW_UPDATE_TIMEOUT)]
        [JsonProperty("FwUpdateTimeout")]
        public int FwUpdateTimeout { get; set; } = DEF_FW_UPDATE_TIMEOUT;

        [DefaultValue(DEF_WEB_CLIENT_TIMEOUT)]
        [JsonProperty("WebClientTimeout")]
        public int WebClientTimeout { get; set; } = DEF_WEB_CLIENT_TIMEOUT;

        [DefaultValue(DEF_OBDEREN_HTTP_PORT)]
        [JsonProperty("ObderenHTTPPort")]
        public int ObderenHTTPPort { get; set; } = DEF_OBDEREN_HTTP_PORT;

        /// <summary>
        /// Raw, possibly relative, root as stored in JSON and the registry; the JsonIgnore property
        /// below resolves it. Being an instance field, it is also copied by the reflection loop in
        /// Load.
        /// </summary>
        [DefaultValue(DEF_OBDEREN_HTTP_ROOT)]
        [JsonProperty("ObderenHTTPRoot")]
        public string obderenHTTPRoot = DEF_OBDEREN_HTTP_ROOT;

        /// <summary>
        /// Rooted paths are returned unchanged, and relative ones are joined to InstallationPath.
        /// For example, "repository" with InstallationPath D:\Mgr gives D:\Mgr\repository. The
        /// setter stores its input without resolving it.
        /// </summary>
        [JsonIgnore]
        public string ObderenHTTPRoot
        {
            get
            {
                if (Path.IsPathRooted(obderenHTTPRoot))
                {
                    return obderenHTTPRoot;
                }
                else
                {
                    return Path.Combine(InstallationPath, obderenHTTPRoot);
                }
            }
            set
            {
                obderenHTTPRoot = value;
            }
        }

        [DefaultValue(DEF_NXC_UDP_PORT)]
        [JsonProperty("NxcUDPPort")]
        public int NxcUDPPort { get; set; } = DEF_NXC_UDP_PORT;

        [DefaultValue(DEF_NXC_UDP_PORT)]
        [JsonProperty("NxcTCPPort")]
        public int NxcTCPPort { get; set; } = DEF_NXC_TCP_PORT;

        [DefaultValue(DEF_NXC_HTTP_PORT)]
        [JsonProperty("NxcHTTPPort")]
        public int NxcHTTPPort { get; set; } = DEF_NXC_HTTP_PORT;

        [DefaultValue(DEF_NXC_HTTP_ROOT)]
        [JsonProperty("NxcHTTPRoot")]
        public string nxcHttpRoot = DEF_NXC_HTTP_ROOT;

        /// <summary>
        /// Same resolution as ObderenHTTPRoot, applied to nxcHttpRoot; SaveLinuxSettings writes the
        /// raw field, not this resolved value.
        /// </summary>
        [JsonIgnore]
        public string NxcHTTPRoot
        {
            get
            {
                if (Path.IsPathRooted(nxcHttpRoot))
                {
                    return nxcHttpRoot;
                }
                else
                {
                    return Path.Combine(InstallationPath, nxcHttpRoot);
                }
            }
            set
            {
                nxcHttpRoot = value;
            }
        }

        [DefaultValue(true)]
        [JsonProperty("AllowExternalHttp", DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
        public bool AllowExternalHttp { get; set; } = true;

        [DefaultValue(DEF_HTTPS_PORT)]
        [JsonProperty("HttpsPort")]
        public int HttpsPort { get; set; } = DEF_HTTPS_PORT;

        [DefaultValue(DEF_HTTPS_ROOT)]
        [JsonProperty("HttpsRoot")]
        public string httpsRoot = DEF_HTTPS_ROOT;

        /// <summary>
        /// Resolves httpsRoot like the other roots. LoadWebServerSettings assigns through this
        /// setter and SaveWebServerSettings writes the raw field, so a relative value stays
        /// relative in the registry.
        /// </summary>
        [JsonIgnore]
        public string HttpsRoot
        {
            get
            {
                if (Path.IsPathRooted(httpsRoot))
                {
                    return httpsRoot;
                }
                else
                {
                    return Path.Combine(InstallationPath, httpsRoot);
                }
            }
            set
            {
                httpsRoot = value;
            }
        }

        [DefaultValue(DEF_BOOTSERVER_ENABLED)]
        [JsonProperty("BootServerEnabled")]
        public bool BootServerEnabled { get; set; } = DEF_BOOTSERVER_ENABLED;

        [DefaultValue(DEF_PXE_BOOTFILE)]
        [JsonProperty("PXEBootfile")]
        public string PXEBootfile { get; set; } = DEF_PXE_BOOTFILE;

        [DefaultValue(DEF_PXE_EFI_BOOTFILE)]
        [JsonProperty("PXEEfiBootfile")]
        public string PXEEfiBootfile { get; set; } = DEF_PXE_EFI_BOOTFILE;

        [DefaultValue(DEF_PXE_MENU_DELAY)]
        [JsonProperty("PXEMenuDelay")]
        public int PXEMenuDelay { get; set; } = DEF_PXE_MENU_DELAY;

        [DefaultValue(DEF_TFTP_HOST)]
        [JsonProperty("TFTPHost")]
        public string TFTPHost { get; set; } = DEF_TFTP_HOST;

        [DefaultValue(DEF_TFTP_SERVER_ENABLED)]
        [JsonProperty("TFTPEnabled")]
        public bool TFTPServerEnabled { get; set; } = DEF_TFTP_SERVER_ENABLED;

        [DefaultValue(DEF_TFTP_ALLOW_WRITE)]
        [JsonProperty("TFTPAllowWrite")]
        public bool TFTPAllowWrite { get; set; } = DEF_TFTP_ALLOW_WRITE;

        [DefaultValue(DEF_TFTP_ALLOW_OVERWRITE)]
        [JsonProperty("TFTPAllowOverwrite")]
        public bool TFTPAllowOverwrite { get; set; } = DEF_TFTP_ALLOW_OVERWRITE;

        [DefaultValue(DEF_TFTP_ROOT_PATH)]
        [JsonProperty("TFTPRootPath")]
        public string tftpRootPath = DEF_TFTP_ROOT_PATH;

        /// <summary>
        /// Resolves tftpRootPath against InstallationPath when it is relative.
        /// LoadBootServerSettings and SaveBootServerSettings both work on the raw field instead.
        /// </summary>
        [JsonIgnore]
        public string TFTPRootPath
        {
            get
            {
                if (Path.IsPathRooted(tftpRootPath))
                {
                    return tftpRootPath;
                }
                else
                {
                    return Path.Combine(InstallationPath, tftpRootPath);
                }
            }
            set
            {
                tftpRootPath = value;
            }
        }

        [DefaultValue(DEF_TFTP_TIMEOUT)]
        [JsonProperty("TFTPTimeout")]
        public int TFTPTimeout { get; set; } = DEF_TFTP_TIMEOUT;

        /// <summary>
        /// Seconds view over TFTPTimeout: the default 5000 ms reads as 5.
        /// </summary>
        [JsonIgnore]
        public int TFTPTimeoutSeconds
        {
            get
            {
                return TFTPTimeout / 1000;
            }
            set
            {
                TFTPTimeout = value * 1000;
            }
        }


        /// <summary>
        /// Raw MTU as serialized and stored. It may hold values the TFTPMtu getter rejects, because
        /// LoadBootServerSettings assigns it directly.
        /// </summary>
        [DefaultValue(0)]
        [JsonProperty("TFTPMtu", DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
        public int tftpMtu;

        /// <summary>
        /// Range-checked view. Setting 1400 stores and reads 1400, and setting 500 stores 0.
        /// Setting 9000 stores 9000 but reads 0, because only the lower bound is enforced on write.
        /// SaveBootServerSettings also checks only the lower bound, so 9000 reaches the registry.
        /// </summary>
        [JsonIgnore]
        public int TFTPMtu
        {
            get
            {
                if (tftpMtu >= MINIMUM_MTU && tftpMtu <= DEFAULT_ETHERNET_MTU)
                    return tftpMtu;
                return 0;
            }
            set
            {
                tftpMtu = value < MINIMUM_MTU ? 0 : value;
            }
        }

        [DefaultValue(DEF_TFTP_DISABLE_MAC_FILTER)]
        [JsonProperty("TFTPDisableMacFilter", DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
        public bool TFTPDisableMacFilter { get; set; } = DEF_TFTP_DISABLE_MAC_FILTER;

        [DefaultValue(DEF_PLATFORM_DATA_URL)]
        [JsonProperty("PlatformDataURL")]
        public string PlatformDataURL { get; set; } = DEF_PLATFORM_DATA_URL;

        [JsonProperty("CfgTemplateFileExclusions")]
        public string[] CfgTemplateFileExclusions { get; set; } = DEF_CFG_TEMPLATE_FILE_EXCLUSIONS;
        /// <summary>
        /// Json.NET calls a public ShouldSerialize method named after a property to decide whether
        /// to write it. The list is left out when null, or when it holds the same strings in the
        /// same order as the default. A missing entry on read keeps the initializer's default.
        /// </summary>
        public bool ShouldSerializeCfgTemplateFileExclusions()
        {
            return CfgTemplateFileExclusions != null && !CfgTemplateFileExclusions.SequenceEqual(DEF_CFG_TEMPLATE_FILE_EXCLUSIONS);
        }

        [DefaultValue(DEF_AUTOCONFIG_USE_GROUP_HIERARCHY)]
        [JsonProperty("AutoConfigUseGroupHierarchy", DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
        public bool AutoConfigUseGroupHierarchy { get; set; } = DEF_AUTOCONFIG_USE_GROUP_HIERARCHY;

        [DefaultValue(DEF_AUTOCONFIG_OVERLAY_CONFIGS)]
        [JsonProperty("AutoConfigOverlayConfigs", DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
        public bool AutoConfigOverlayConfigs { get; set; } = DEF_AUTOCONFIG_OVERLAY_CONFIGS;

        [DefaultValue(true)]
        [JsonProperty("ApplyTemplatesAsynchronously", DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
        public bool ApplyTemplatesAsynchronously { get; set; } = true;

        [DefaultValue(DEF_MAX_CONFIG_TASK_THREADS)]
        [JsonProperty("MaxConfigTaskThreads", DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
        public int MaxConfigTaskThreads { get; set; } = DEF_MAX_CONFIG_TASK_THREADS;

        [DefaultValue(true)]
        [JsonProperty("TemplatePreserveCurrentHostname", DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
        public bool TemplatePreserveCurrentHostname { get; set; } = true;

        [DefaultValue(false)]
        [JsonProperty("AlwaysSendWallpaper", DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
        public bool AlwaysSendWallpaper { get; set; } = false;

        [DefaultValue(false)]
        [JsonProperty("AlwaysRetrieveBeforeTemplate", DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
        public bool AlwaysRetrieveBeforeTemplate { get; set; } = false;

        [DefaultValue(DEF_AUTOCONFIG_FILTER_BEYOND_PLATFORM)]
        [JsonProperty("AutoConfigFilterBeyondPlatform", DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
        public bool AutoConfigFilterBeyondPlatform { get; set; } = DEF_AUTOCONFIG_FILTER_BEYOND_PLATFORM;

        [DefaultValue(DEF_JSON_RPC_WS_PORT)]
        [JsonProperty("JsonRpcWsPort")]
        public int JsonRpcWsPort { get; set; } = DEF_JSON_RPC_WS_PORT;

        [DefaultValue(DEF_NOVNC_AUTH_TIMEOUT)]
        [JsonProperty("NoVNCAuthTimeout", DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
        public int NoVNCAuthTimeout { get; set; } = DEF_NOVNC_AUTH_TIMEOUT;

        [DefaultValue(true)]
        [JsonProperty("CloudConnectionSupersedes", DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
        public bool CloudConnectionSupersedes { get; set; } = true;

        /// <summary>
        /// The TLS and proxy flags use Ignore, so only non-default values appear in JSON.
        /// SaveRemotingSettings does the same in the registry by deleting values that match the
        /// default.
        /// </summary>
        [DefaultValue(false)]
        [JsonProperty("AllowTls10", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public bool AllowTls1 { get; set; } = false;

        [DefaultValue(false)]
        [JsonProperty("AllowTls11", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public bool AllowTls11 { get; set; } = false;

        [DefaultValue(true)]
        [JsonProperty("BypassProxy", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public bool BypassProxy { get; set; } = true;

        [DefaultValue(DEF_NOS_DFW_PACKAGE_NAME)]
        [JsonProperty("NosDfwPackageName")]
        public string NosDfwPackageName { get; set; } = DEF_NOS_DFW_PACKAGE_NAME;

        [DefaultValue(DEF_PKOS_DFW_PACKAGE_NAME)]
        [JsonProperty("PkosDfwPackageName")]
        public string PkosDfwPackageName { get; set; } = DEF_PKOS_DFW_PACKAGE_NAME;

        [DefaultValue(false)]
        [JsonProperty("AllowAutoFwDowngrade", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public bool AllowAutoFwDowngrade { get; set; } = false;

        [DefaultValue(DEF_ONLY_WARN_FW_INCOMPATIBLE)]
        [JsonProperty("OnlyWarnFwIncompatible", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public bool OnlyWarnFwIncompatible { get; set; } = DEF_ONLY_WARN_FW_INCOMPATIBLE;

        [DefaultValue(DEF_DISABLE_RPOS_LICENSE_CHECK)]
        [JsonProperty("DisableRposLicenseCheck", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public bool DisableRposLicenseCheck { get; set; } = DEF_DISABLE_RPOS_LICENSE_CHECK;

        /// <summary>
        /// Backing field for DAPassword. LoadDomainSettings and SaveDomainSettings read and write
        /// it directly.
        /// </summary>
        protected string daPassword = "";

        [DefaultValue("")]
        [JsonProperty("DomainName", DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
        public string DomainName { get; set; } = "";

        [DefaultValue("")]
        [JsonProperty("DomainOuName", DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
        public string DomainOu { get; set; } = "";

        [DefaultValue("")]
        [JsonProperty("DAUsername", DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
        public string DAUsername { get; set; } = "";

        /// <summary>
        /// Unlike AgentPassword, reading this never touches the registry. It holds whatever
        /// LoadDomainSettings, the JSON file or a caller last stored.
        /// </summary>
        [DefaultValue("")]
        [JsonEncrypt]
        [JsonProperty("DAPassword", DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate, NullValueHandling = NullValueHandling.Ignore)]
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
        /// Set only by Load, from the Components subkey on Windows. LoadFirstStart, LoadId,
        /// LoadNetAdapterSettings, LoadAgentRpcSettings and the SubnetMask getter skip the registry
        /// while it is false, so Load sets it before calling any of them.
        /// </summary>
        protected bool MgrInstalled { get; set; }

        protected bool WsRelayInstalled { get; set; }

        protected bool TccRelayIntalled { get; set; }

        /// <summary>
        /// Starts as the directory of the executing assembly, and on Windows is replaced by the
        /// registry Path value when present. Relative HTTP, HTTPS and TFTP roots are resolved
        /// against it.
        /// </summary>
        [JsonIgnore]
        public string InstallationPath { get; protected set; } = String.Empty;

        /// <summary>
        /// Lazily builds the shared object in three steps: construct, Load, then
        /// EnumerateLocalIpAddresses. instance is assigned before Load runs, so code reached from
        /// Load that reads Instance gets this same, partly loaded object rather than building
        /// another. Load's result is not checked, so a failed load still leaves the object in place
        /// with whatever values it has.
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

        protected static MgrSettings instance = null;

        /// <summary>
        /// Sets only InstallationPath. Every other value comes from its initializer until one of
        /// the load methods runs.
        /// </summary>
        protected MgrSettings()
        {
            InstallationPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
        }

        /// <summary>
        /// Runs only on Windows with the manager installed, and returns true once both values are
        /// settled. It keeps an existing FirstStart QWORD or records the current ticks, then does
        /// the same for WsRelayCode, copying a newly made GUID into the 64-bit keys of installed
        /// relays. A FirstStart stored as another registry type fails the unboxing cast to long;
        /// the error is logged, and FirstStart and WsRelayCode stay unchanged.
        /// </summary>
        protected bool LoadFirstStart()
        {
            try
            {
                if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows) && MgrInstalled)
                {
                    using (RegistryKey keyLocalMachine = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32))
                    using (RegistryKey keySettings = keyLocalMachine.CreateSubKey(REG_SRV_KEY))
                    {
                        object timestamp = keySettings.GetValue(REG_FIRST_START_VALUE, null);
                        if (timestamp != null)
                        {
                            FirstStart = (long)timestamp;
                        }
                        else
                        {
                            FirstStart = DateTime.Now.Ticks;
                            keySettings.SetValue(REG_FIRST_START_VALUE, FirstStart, RegistryValueKind.QWord);
                        }

                        Guid id;
                        string guidStr = keySettings.GetValue(REG_WSRELAY_CODE_VALUE, null) as string;
                        // A value that fails this test is replaced by a fresh GUID, so WsRelayCode
                        // is not left as Guid.Empty once this branch completes.
                        if (!guidStr.IsEmpty() && Guid.TryParse(guidStr, out id))
                        {
                            WsRelayCode = id;
                        }
                        else
                        {
                            id = Guid.NewGuid();
                            keySettings.SetValue(REG_WSRELAY_CODE_VALUE, id.ToString(), RegistryValueKind.String);
                            WsRelayCode = id;

                            if (WsRelayInstalled)
                            {
                                using (RegistryKey keySettings64 = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64).CreateSubKey(REG_WSRELAY_KEY))
                                {
                                    keySettings64.SetValue(REG_WSRELAY_CODE_VALUE, id.ToString(), RegistryValueKind.String);
                                }
                            }
                            if (TccRelayIntalled)
                            {
                                using (RegistryKey keySettings64 = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64).CreateSubKey(REG_TCCWSRELAY_KEY))
                                {
                                    keySettings64?.SetValue(REG_WSRELAY_CODE_VALUE, id.ToString(), RegistryValueKind.String);
                                }
                            }
                        }
                        return true;
                    }
                }
            }
            catch (Exception e)
            { Log.LogException(e); }
            return false;
        }

        /// <summary>
        /// Runs only on Windows with the manager installed. A missing ID defaults to 0 and, like
        /// any stored value of 0 or less, is replaced and written back as a DWORD.
        /// </summary>
        protected bool LoadId()
        {
            try
            {
                if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows) && MgrInstalled)
                {
                    using (RegistryKey keyLocalMachine = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32))
                    using (RegistryKey keySettings = keyLocalMachine.CreateSubKey(REG_SRV_KEY))
                    {
                        var now = DateTime.Now;

                        // The assignment inside the test both loads Id and checks it. Example: if
                        // the current ticks end in hexadecimal 89ABCDEF, masking gives 09ABCDEF,
                        // which is a positive Id.
                        if (0 >= (Id = (int)keySettings.GetValue(REG_ID_VALUE, 0)))
                        {
                            // Keeps the low 31 bits of the current tick count, so the int is never negative.
                            Id = (int)(now.Ticks & 0x000000007FFFFFFF);
                            keySettings.SetValue(REG_ID_VALUE, Id, RegistryValueKind.DWord);
                        }
                        return true;
                    }
                }
            }
            catch (Exception e)
            { Log.LogException(e); }
            return false;
        }

        /// <summary>
        /// Reads the level and two logging flags when REG_SRV_KEY exists. Unlike the other loaders,
        /// a failure here is swallowed without logging, and values already assigned in this method
        /// stay as they are.
        /// </summary>
        protected bool LoadLoggingSettings()
        {
            try
            {
                if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
                {
                    using (RegistryKey keyLocalMachine = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32))
                    using (RegistryKey keySettings = keyLocalMachine.OpenSubKey(REG_SRV_KEY))
                    {
                        if (keySettings != null)
                        {
                            LoggingLevel = (Level)keySettings.GetValue(REG_LOGGING_LEVEL_VALUE, Level.Info);
                            EnableXtcRLogging = keySettings.GetValue(REG_ENABLE_XTCR_LOGGING_VALUE, false).AsBool();
                            LogNotFoundWarnings = keySettings.GetValue(REG_LOG_NOT_FOUND_WARNINGS_VALUE, false).AsBool();
                            return true;
                        }
                    }
                }
            }
            catch { }
            return false;
        }

        /// <summary>
        /// Writes only LoggingLevel, as a DWORD of its integer value, which LoadLoggingSettings
        /// casts back to Level. CreateSubKey makes REG_SRV_KEY if it does not exist.
        /// </summary>
        protected bool SaveLoggingSettings()
        {
            try
            {
                if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
                {
                    using (RegistryKey keyLocalMachine = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32))
                    using (RegistryKey keySettings = keyLocalMachine.CreateSubKey(REG_SRV_KEY))
                    {
                        keySettings.SetValue(REG_LOGGING_LEVEL_VALUE, (int)LoggingLevel, RegistryValueKind.DWord);
                        return true;
                    }
                }
            }
            catch (Exception e)
            { Log.LogException(e); }
            return false;
        }

        /// <summary>
        /// Reads the connection string and the two start-up check flags. A missing connection
        /// string gives DEF_NET_DBCONNECTION_STRING.
        /// </summary>
        protected bool LoadDatabaseSettings()
        {
            try
            {
                if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
                {
                    using (RegistryKey keyLocalMachine = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32))
                    using (RegistryKey keySettings = keyLocalMachine.OpenSubKey(REG_SRV_KEY))
                    {
                        if (keySettings != null)
                        {
                            DBConnectionString = (String)keySettings.GetValue(REG_DBCONNECTION_STRING_VALUE, DEF_NET_DBCONNECTION_STRING);
                            RunMySqlCheck = keySettings.GetValue(REG_RUN_MY_SQL_CHECK_VALUE, true).AsBool();
                            RunDbTablesInit = keySettings.GetValue(REG_RUN_DB_TABLES_INIT_VALUE, true).AsBool();
                            return true;
                        }
                    }
                }
            }
            catch (Exception e)
            { Log.LogException(e); }
            return false;
        }

        /// <summary>
        /// Save does not call this method, so a changed DBConnectionString reaches the registry
        /// only through a direct call.
        /// </summary>
        protected bool SaveDBConnectionString()
        {
            try
            {
                if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
                {
                    using (RegistryKey keyLocalMachine = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32))
                    using (RegistryKey keySettings = keyLocalMachine.CreateSubKey(REG_SRV_KEY))
                    {
                        keySettings.SetValue(REG_DBCONNECTION_STRING_VALUE, DBConnectionString, RegistryValueKind.String);
                        return true;
                    }
                }
            }
            catch (Exception e)
            { Log.LogException(e); }
            return false;
        }

        /// <summary>
        /// Replaces LocalIpAddresses with every IPv4 unicast address of the interfaces whose status
        /// is Up. On failure the exception is logged at Debug level, and the previous list is kept.
        /// </summary>
        protected void EnumerateLocalIpAddresses()
        {
            try
            {
                LocalIpAddresses = NetworkInterface.GetAllNetworkInterfaces().
                    Where(nic => nic.OperationalStatus == OperationalStatus.Up).
                    SelectMany(nic => nic.GetIPProperties().UnicastAddresses).
                    Where(prop => prop.Address.AddressFamily == AddressFamily.InterNetwork).
                    Select(prop => prop.Address).ToList();
            }
            catch (Exception e)
            { Log.LogException(Level.Debug, e, true); }
        }

        /// <summary>
        /// Chooses the adapter and caches its address and mask. On Windows, and only with the
        /// manager installed, it restores the saved adapter id, falls back to the first Ethernet
        /// adapter that is Up and supports IPv4, and writes the choice back. Elsewhere it resolves
        /// SelectedAdapterId, as set from JSON, through NetAdapter.GetNetworkAdapter with the same
        /// fallback, and writes nothing. It returns true only when an adapter ends up selected, and
        /// Load passes that result on.
        /// </summary>
        protected bool LoadNetAdapterSettings()
        {
            try
            {
                if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
                {
                    if (MgrInstalled)
                    {
                        using (RegistryKey keyLocalMachine = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32))
                        using (RegistryKey keySettings = keyLocalMachine.CreateSubKey(REG_SRV_KEY))
                        {
                            // load UI selected NetworkAdapter or initialize UI to default
                            SelectedAdapterId = (String)keySettings.GetValue(REG_SELECTED_ADAPTER_VALUE, "");
                            // Either no id was saved or it matched nothing; the first Ethernet
                            // adapter that is Up and supports IPv4 takes its place.
                            if (SelectedNetAdapter == null)
                                SelectedNetAdapter = NetAdapters?.FirstOrDefault(n => n.NetworkInterface.Supports(NetworkInterfaceComponent.IPv4) && n.NetworkInterface.NetworkInterfaceType == NetworkInterfaceType.Ethernet && n.NetworkInterface.OperationalStatus == OperationalStatus.Up);

                            // This runs before the selection check below, so LocalIpAddresses is
                            // refreshed even when no adapter is found.
                            EnumerateLocalIpAddresses();

                            if (SelectedNetAdapter != null)
                            {
                                keySettings.SetValue(REG_SELECTED_ADAPTER_VALUE, SelectedAdapterId, RegistryValueKind.String);
                                selectedAdapterIpAddress = SelectedNetAdapter.IpAddress.ToString();
                                keySettings.SetValue(REG_SELECTED_IPADDRESS_VALUE, selectedAdapterIpAddress, RegistryValueKind.String);
                                if (SelectedNetAdapter.SubnetMask != null)
                                {
                                    selectedAdapterNetMask = SelectedNetAdapter.SubnetMask.ToString();
                                    keySettings.SetValue(REG_SELECTED_SUBNET_MASK_VALUE, selectedAdapterNetMask, RegistryValueKind.String);
                                }
                                else
                                {
                                    // With the field null, SubnetMask returns DEF_SUBNET_MASK
                                    // whenever it does not reread the registry. Passing false to
                                    // DeleteValue means an already absent value is not an error.
                                    selectedAdapterNetMask = null;
                                    keySettings.DeleteValue(REG_SELECTED_SUBNET_MASK_VALUE, false);
                                }
                                return true;
                            }
                        }
                    }
                }
                else
                {
                    // Off Windows the selection is held only in memory and in the fields that
                    // SaveJson serializes.
                    SelectedNetAdapter = NetAdapter.GetNetworkAdapter(SelectedAdapterId);
                    if (SelectedNetAdapter == null && NetAdapters != null)
                        SelectedNetAdapter = NetAdapters.FirstOrDefault(n => n.NetworkInterface.Supports(NetworkInterfaceComponent.IPv4) && n.NetworkInterface.NetworkInterfaceType == NetworkInterfaceType.Ethernet && n.NetworkInterface.OperationalStatus == OperationalStatus.Up);

                    EnumerateLocalIpAddresses();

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
            { Log.LogException(e); }
            return false;
        }

        /// <summary>
        /// Writes the id, IP and mask from the live adapter, not from the cached text fields. With
        /// no adapter selected it returns false, which makes Save return false.
        /// </summary>
        protected bool SaveSelectedAdapter()
        {
            try
            {
                if (SelectedNetAdapter != null && RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
                {
                    using (RegistryKey keyLocalMachine = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32))
                    using (RegistryKey keySettings = keyLocalMachine.CreateSubKey(REG_SRV_KEY))
                    {
                        keySettings.SetValue(REG_SELECTED_ADAPTER_VALUE, SelectedNetAdapter.Id, RegistryValueKind.String);
                        keySettings.SetValue(REG_SELECTED_IPADDRESS_VALUE, SelectedNetAdapter.IpAddress.ToString(), RegistryValueKind.String);
                        if (SelectedNetAdapter.SubnetMask != null)
                        {
                            keySettings.SetValue(REG_SELECTED_SUBNET_MASK_VALUE, SelectedNetAdapter.SubnetMask.ToString(), RegistryValueKind.String);
                        }
                        else
                        {
                            keySettings.DeleteValue(REG_SELECTED_SUBNET_MASK_VALUE, false);
                        }
                        return true;
                    }
                }
            }
            catch (Exception e)
            { Log.LogException(e); }
            return false;
        }

        /// <summary>
        /// This pattern is shared by the registry loaders. A missing key makes OpenSubKey return
        /// null, giving false with nothing changed. Values are assigned in order, and an (Int32)
        /// cast on a value stored as another type throws, so earlier values in the group are kept,
        /// later ones keep their previous values, and the method logs the error and returns false.
        /// </summary>
        protected bool LoadRemotingSettings()
        {
            try
            {
                if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
                {
                    using (RegistryKey keyLocalMachine = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32))
                    using (RegistryKey keySettings = keyLocalMachine.OpenSubKey(REG_SRV_KEY))
                    {
                        if (keySettings != null)
                        {
                            RemotingPort = (Int32)keySettings.GetValue(REG_REMOTING_PORT_VALUE, DEF_REMOTING_PORT);
                            AllowSelfSignedCert = keySettings.GetValue(REG_ALLOW_SELF_SIGNED_CERT_VALUE, true).AsBool();
                            // Assigned through the property so the stored text is normalized.
                            SslCertThumbprint = (String)keySettings.GetValue(REG_SSL_CERT_THUMBPRINT_VALUE, "");
                            DefaultConsolePort = (Int32)keySettings.GetValue(REG_DEFAULT_CONSOLE_PORT_VALUE, DEF_CONSOLE_PORT);
                            JobsLogMaxEntries = (Int32)keySettings.GetValue(REG_JOBS_LOG_MAX_ENTRIES_VALUE, DEF_JOBS_LOG_MAX_ENTRIES);
                            JobsLogDaysTillExpired = (Int32)keySettings.GetValue(REG_JOBS_LOG_DAYS_TILL_EXPIRED_VALUE, DEF_JOBS_LOG_DAYS_TILL_EXPIRED);
                            BypassProxy = keySettings.GetValue(REG_BYPASS_PROXY_VALUE, true).AsBool();
                            AllowTls1 = keySettings.GetValue(REG_ALLOW_TLS1_VALUE, false).AsBool();
                            AllowTls11 = keySettings.GetValue(REG_ALLOW_TLS11_VALUE, false).AsBool();

                            return true;
                        }
                    }
                }
            }
            catch (Exception e)
            { Log.LogException(e); }
            return false;
        }

        /// <summary>
        /// Public, so this group can be written on its own as well as through Save.
        /// </summary>
        public bool SaveRemotingSettings()
        {
            try
            {
                if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
                {
                    using (RegistryKey keyLocalMachine = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32))
                    using (RegistryKey keySettings = keyLocalMachine.CreateSubKey(REG_SRV_KEY))
                    {
                        keySettings.SetValue(REG_REMOTING_PORT_VALUE, RemotingPort, RegistryValueKind.DWord);
                        keySettings.SetValue(REG_SSL_CERT_THUMBPRINT_VALUE, SslCertThumbprint, RegistryValueKind.String);
                        keySettings.SetValue(REG_DEFAULT_CONSOLE_PORT_VALUE, DefaultConsolePort, RegistryValueKind.DWord);
                        // Job-log limits are written only when they differ from the defaults.
                        if (JobsLogMaxEntries != DEF_JOBS_LOG_MAX_ENTRIES)
                        {
                            keySettings.SetValue(REG_JOBS_LOG_MAX_ENTRIES_VALUE, JobsLogMaxEntries, RegistryValueKind.DWord);
                        }
                        if (JobsLogDaysTillExpired != DEF_JOBS_LOG_DAYS_TILL_EXPIRED)
                        {
                            keySettings.SetValue(REG_JOBS_LOG_DAYS_TILL_EXPIRED_VALUE, JobsLogDaysTillExpired, RegistryValueKind.DWord);
                        }
                        // BypassProxy is stored only when false, as 0, and deleted when true. The
                        // AllowTls flags are stored only when true, as 1, and deleted when false.
                        // LoadRemotingSettings then loads an absent value as the default. Within
                        // each branch the ternary can only yield that branch's single value.
                        if (!BypassProxy)
                            keySettings.SetValue(REG_BYPASS_PROXY_VALUE, (Int32)(BypassProxy ? 1 : 0), RegistryValueKind.DWord);
                        else
                            keySettings.DeleteValue(REG_BYPASS_PROXY_VALUE, false);
                        if (AllowTls1)
                            keySettings.SetValue(REG_ALLOW_TLS1_VALUE, (Int32)(AllowTls1 ? 1 : 0), RegistryValueKind.DWord);
                        else
                            keySettings.DeleteValue(REG_ALLOW_TLS1_VALUE, false);
                        if (AllowTls11)
                            keySettings.SetValue(REG_ALLOW_TLS11_VALUE, (Int32)(AllowTls11 ? 1 : 0), RegistryValueKind.DWord);
                        else
                            keySettings.DeleteValue(REG_ALLOW_TLS11_VALUE, false);
                        return true;
                    }
                }
            }
            catch (Exception e)
            { Log.LogException(e); }
            return false;
        }

        /// <summary>
        /// Loads discovery values in their stored units: interval and timeouts in milliseconds,
        /// idle period in seconds. Missing values take the DEF_ constants.
        /// </summary>
        protected bool LoadDiscoverySettings()
        {
            try
            {
                if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
                {
                    using (RegistryKey keyLocalMachine = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32))
                    using (RegistryKey keySettings = keyLocalMachine.OpenSubKey(REG_SRV_KEY))
                    {
                        if (keySettings != null)
                        {
                            BroadcastDiscoveryPort = (Int32)keySettings.GetValue(REG_BROADCAST_DISCOVERY_PORT_VALUE, DEF_BROADCAST_DISCOVERY_PORT);
                            DiscoveryInterval = (Int32)keySettings.GetValue(REG_DISCOVERY_INTERVAL_VALUE, DEF_DISCOVERY_INTERVAL);
                            DiscoveryTimeout = (Int32)keySettings.GetValue(REG_DISCOVERY_TIMEOUT_VALUE, DEF_DISCOVERY_TIMEOUT);
                            ICMPDiscovery = keySettings.GetValue(REG_DISCOVERY_USE_ICMP_VALUE, DEF_DISCOVERY_USE_ICMP).AsBool();
                            ICMPDiscoveryTimeout = (Int32)keySettings.GetValue(REG_DISCOVERY_ICMP_TIMEOUT_VALUE, DEF_DISCOVERY_ICMP_TIMEOUT);
                            TCPDiscovery = keySettings.GetValue(REG_DISCOVERY_CM_TCP_VALUE, DEF_DISCOVERY_CM_TCP).AsBool();
                            DiscoveryBroadcast = keySettings.GetValue(REG_DISCOVERY_BCAST_VALUE, DEF_DISCOVERY_BCAST).AsBool();
                            MulticastDiscovery = keySettings.GetValue(REG_DISCOVERY_MCAST_VALUE, DEF_DISCOVERY_MCAST).AsBool();
                            AutoDiscovery = keySettings.GetValue(REG_DISCOVERY_AUTO_VALUE, DEF_DISCOVERY_AUTO).AsBool();
                            UserIdlePeriod = (Int32)keySettings.GetValue(REG_USER_IDLE_PERIOD_VALUE, DEF_USER_IDLE_PERIOD);
                            HideGroupedRootClientEntries = keySettings.GetValue(REG_HIDE_GROUPED_ROOT_CLIENT_ENTRIES, false).AsBool();
                            UseExplicitIpRanges = keySettings.GetValue(REG_USE_EXPLICIT_IP_RANGES_VALUE, false).AsBool();
                            RebuildGroupsOnStart = keySettings.GetValue(REG_REBUILD_GROUPS_ON_START, true).AsBool();

                            return true;
                        }
                    }
                }
            }
            catch (Exception e)
            { Log.LogException(e); }
            return false;
        }

        /// <summary>
        /// Writes each discovery value on every call, with the flags converted through AsInt and
        /// stored as DWORDs.
        /// </summary>
        protected bool SaveDiscoverySettings()
        {
            try
            {
                if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
                {
                    using (RegistryKey keyLocalMachine = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32))
                    using (RegistryKey keySettings = keyLocalMachine.CreateSubKey(REG_SRV_KEY))
                    {
                        keySettings.SetValue(REG_BROADCAST_DISCOVERY_PORT_VALUE, BroadcastDiscoveryPort, RegistryValueKind.DWord);
                        keySettings.SetValue(REG_DISCOVERY_INTERVAL_VALUE, DiscoveryInterval, RegistryValueKind.DWord);
                        keySettings.SetValue(REG_DISCOVERY_TIMEOUT_VALUE, DiscoveryTimeout, RegistryValueKind.DWord);
                        keySettings.SetValue(REG_DISCOVERY_USE_ICMP_VALUE, ICMPDiscovery.AsInt(), RegistryValueKind.DWord);
                        keySettings.SetValue(REG_DISCOVERY_ICMP_TIMEOUT_VALUE, ICMPDiscoveryTimeout, RegistryValueKind.DWord);
                        keySettings.SetValue(REG_DISCOVERY_CM_TCP_VALUE, TCPDiscovery.AsInt(), RegistryValueKind.DWord);
                        keySettings.SetValue(REG_DISCOVERY_BCAST_VALUE, DiscoveryBroadcast.AsInt(), RegistryValueKind.DWord);
                        keySettings.SetValue(REG_DISCOVERY_MCAST_VALUE, MulticastDiscovery.AsInt(), RegistryValueKind.DWord);
                        keySettings.SetValue(REG_DISCOVERY_AUTO_VALUE, AutoDiscovery.AsInt(), RegistryValueKind.DWord);
                        keySettings.SetValue(REG_USER_IDLE_PERIOD_VALUE, UserIdlePeriod, RegistryValueKind.DWord);
                        keySettings.SetValue(REG_HIDE_GROUPED_ROOT_CLIENT_ENTRIES, HideGroupedRootClientEntries.AsInt(), RegistryValueKind.DWord);

                        return true;
                    }
                }
            }
            catch (Exception e)
            { Log.LogException(e); }
            return false;
        }

        /// <summary>
        /// Reads the three platform exclusion flags; missing values fall back to false.
        /// </summary>
        protected bool LoadPlatformExclusions()
        {
            try
            {
                if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
                {
                    using (RegistryKey keyLocalMachine = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32))
                    using (RegistryKey keySettings = keyLocalMachine.OpenSubKey(REG_SRV_KEY))
                    {
                        if (keySettings != null)
                        {
                            ExcludeXtc = keySettings.GetValue(REG_EXCLUDE_XTC_VALUE, DEF_EXCLUDE_XTC).AsBool();
                            ExcludeWinCE = keySettings.GetValue(REG_EXCLUDE_WINCE_VALUE, DEF_EXCLUDE_WINCE).AsBool();
                            ExcludeLinux = keySettings.GetValue(REG_EXCLUDE_LINUX_VALUE, DEF_EXCLUDE_LINUX).AsBool();
                            return true;
                        }
                    }
                }
            }
            catch (Exception e)
            { Log.LogException(e); }
            return false;
        }

        /// <summary>
        /// Loads firmware, HTTP, Nxc and platform-data values. Both root paths go through their
        /// property setters, which store the text unresolved.
        /// </summary>
        protected bool LoadLinuxSettings()
        {
            try
            {
                if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
                {
                    using (RegistryKey keyLocalMachine = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32))
                    using (RegistryKey keySettings = keyLocalMachine.OpenSubKey(REG_SRV_KEY))
                    {
                        if (keySettings != null)
                        {
                            FwUpdateTimeout = (Int32)keySettings.GetValue(REG_FW_UPDATE_TIMEOUT_VALUE, DEF_FW_UPDATE_TIMEOUT);
                            WebClientTimeout = (Int32)keySettings.GetValue(REG_WEB_CLIENT_TIMEOUT_VALUE, DEF_WEB_CLIENT_TIMEOUT);
                            ObderenHTTPPort = (Int32)keySettings.GetValue(REG_OBDEREN_HTTP_PORT_VALUE, DEF_OBDEREN_HTTP_PORT);
                            ObderenHTTPRoot = (String)keySettings.GetValue(REG_OBDEREN_HTTP_ROOT_VALUE, DEF_OBDEREN_HTTP_ROOT);
                            NxcUDPPort = (Int32)keySettings.GetValue(REG_NXC_UDP_PORT_VALUE, DEF_NXC_UDP_PORT);
                            NxcTCPPort = (Int32)keySettings.GetValue(REG_NXC_TCP_PORT_VALUE, DEF_NXC_UDP_PORT);
                            NxcHTTPPort = (Int32)keySettings.GetValue(REG_NXC_HTTP_PORT_VALUE, DEF_NXC_HTTP_PORT);
                            NxcHTTPRoot = (String)keySettings.GetValue(REG_NXC_HTTP_ROOT_VALUE, DEF_NXC_HTTP_ROOT);
                            PlatformDataURL = (String)keySettings.GetValue(REG_PLATFORM_DATA_URL_VALUE, DEF_PLATFORM_DATA_URL);
                            NosDfwPackageName = (String)keySettings.GetValue(REG_NOS_DFW_PACKAGE_NAME_VALUE, DEF_NOS_DFW_PACKAGE_NAME);
                            PkosDfwPackageName = (String)keySettings.GetValue(REG_PKOS_DFW_PACKAGE_NAME_VALUE, DEF_PKOS_DFW_PACKAGE_NAME);
                            AllowAutoFwDowngrade = keySettings.GetValue(REG_ALLOW_AUTO_FW_DOWNGRADE, false).AsBool();
                            OnlyWarnFwIncompatible = keySettings.GetValue(REG_ONLY_WARN_FW_INCOMPATIBLE, false).AsBool();
                            DisableRposLicenseCheck = keySettings.GetValue(REG_DISABLE_RPOS_LICENSE_CHECK_VALUE, false).AsBool();

                            return true;
                        }
                    }
                }
            }
            catch (Exception e)
            { Log.LogException(e); }
            return false;
        }

        protected bool SaveLinuxSettings()
        {
            try
            {
                if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
                {
                    using (RegistryKey keyLocalMachine = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32))
                    using (RegistryKey keySettings = keyLocalMachine.CreateSubKey(REG_SRV_KEY))
                    {
                        keySettings.SetValue(REG_FW_UPDATE_TIMEOUT_VALUE, FwUpdateTimeout, RegistryValueKind.DWord);
                        keySettings.SetValue(REG_WEB_CLIENT_TIMEOUT_VALUE, WebClientTimeout, RegistryValueKind.DWord);
                        keySettings.SetValue(REG_OBDEREN_HTTP_PORT_VALUE, ObderenHTTPPort, RegistryValueKind.DWord);
                        // The getter is written here, so a relative Obderen root is stored as its
                        // resolved path. The Nxc root a few lines below is written from the raw
                        // field and stays relative.
                        keySettings.SetValue(REG_OBDEREN_HTTP_ROOT_VALUE, ObderenHTTPRoot, RegistryValueKind.String);
                        keySettings.SetValue(REG_NXC_UDP_PORT_VALUE, NxcUDPPort, RegistryValueKind.DWord);
                        keySettings.SetValue(REG_NXC_TCP_PORT_VALUE, NxcTCPPort, RegistryValueKind.DWord);
                        keySettings.SetValue(REG_NXC_HTTP_PORT_VALUE, NxcHTTPPort, RegistryValueKind.DWord);
                        keySettings.SetValue(REG_NXC_HTTP_ROOT_VALUE, nxcHttpRoot, RegistryValueKind.String);
                        keySettings.SetValue(REG_PLATFORM_DATA_URL_VALUE, PlatformDataURL, RegistryValueKind.String);
                        keySettings.SetValue(REG_NOS_DFW_PACKAGE_NAME_VALUE, NosDfwPackageName, RegistryValueKind.String);
                        keySettings.SetValue(REG_PKOS_DFW_PACKAGE_NAME_VALUE, PkosDfwPackageName, RegistryValueKind.String);

                        return true;
                    }
                }
            }
            catch (Exception e)
            { Log.LogException(e); }
            return false;
        }

        /// <summary>
        /// Loads template and auto-config options. The exclusion list cast needs a multi-string
        /// value; when the value is missing, the default array itself is assigned.
        /// </summary>
        protected bool LoadCfgTemplateSettings()
        {
            try
            {
                if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
                {
                    using (RegistryKey keyLocalMachine = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32))
                    using (RegistryKey keySettings = keyLocalMachine.OpenSubKey(REG_SRV_KEY))
                    {
                        if (keySettings != null)
                        {
                            CfgTemplateFileExclusions = (String[])keySettings.GetValue(REG_CFG_TEMPLATE_FILE_EXCLUSIONS_VALUE, DEF_CFG_TEMPLATE_FILE_EXCLUSIONS);
                            AutoConfigUseGroupHierarchy = keySettings.GetValue(REG_AUTOCONFIG_USE_GROUP_HIERARCHY_VALUE, DEF_AUTOCONFIG_USE_GROUP_HIERARCHY).AsBool();
                            AutoConfigOverlayConfigs = keySettings.GetValue(REG_AUTOCONFIG_OVERLAY_CONFIGS_VALUE, DEF_AUTOCONFIG_OVERLAY_CONFIGS).AsBool();
                            ApplyTemplatesAsynchronously = keySettings.GetValue(REG_APPLY_TEMPLATES_ASYNCHRONOUSLY_VALUE, true).AsBool();
                            MaxConfigTaskThreads = (Int32)keySettings.GetValue(REG_MAX_CONFIG_TASK_THREADS_VALUE, DEF_MAX_CONFIG_TASK_THREADS);
                            TemplatePreserveCurrentHostname = keySettings.GetValue(REG_TEMPLATE_PRESERVE_CURRENT_HOSTNAME_VALUE, true).AsBool();
                            AlwaysSendWallpaper = keySettings.GetValue(REG_ALWAYS_SEND_WALLPAPER_VALUE, false).AsBool();
                            AlwaysRetrieveBeforeTemplate = keySettings.GetValue(REG_ALWAYS_RETRIEVE_BEFORE_TEMPLATE_VALUE, false).AsBool();
                            AutoConfigFilterBeyondPlatform = keySettings.GetValue(REG_AUTOCONFIG_FILTER_BEYOND_PLATFORM_VALUE, DEF_AUTOCONFIG_FILTER_BEYOND_PLATFORM).AsBool();

                            return true;
                        }
                    }
                }
            }
            catch (Exception e)
            { Log.LogException(e); }
            return false;
        }

        /// <summary>
        /// Runs only on Windows with the manager installed. A stored timeout below the floor is
        /// raised and written back, so 10000 ms becomes 30000 ms in both the property and the
        /// registry.
        /// </summary>
        protected bool LoadAgentRpcSettings()
        {
            try
            {
                if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
                {
                    if (MgrInstalled)
                    {
                        using (RegistryKey keyLocalMachine = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32))
                        using (RegistryKey keySettings = keyLocalMachine.CreateSubKey(REG_SRV_KEY))
                        {
                            AgentRpcPort = (Int32)keySettings.GetValue(REG_AGENT_RPC_PORT_VALUE, DEF_AGENT_RPC_PORT);
                            AgentRpcTimeout = (Int32)keySettings.GetValue(REG_AGENT_RPC_TIMEOUT_VALUE, DEF_AGENT_RPC_TIMEOUT);
                            if (AgentRpcTimeout < (Int32)MIN_AGENT_RPC_TIMEOUT)
                            {
                                AgentRpcTimeout = MIN_AGENT_RPC_TIMEOUT;
                                keySettings.SetValue(REG_AGENT_RPC_TIMEOUT_VALUE, AgentRpcTimeout, RegistryValueKind.DWord);
                            }
                            return true;
                        }
                    }
                }
            }
            catch (Exception e)
            { Log.LogException(e); }
            return false;
        }

        protected bool SaveAgentRpcSettings()
        {
            try
            {
                if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
                {
                    using (RegistryKey keyLocalMachine = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32))
                    using (RegistryKey keySettings = keyLocalMachine.CreateSubKey(REG_SRV_KEY))
                    {
                        keySettings.SetValue(REG_AGENT_RPC_PORT_VALUE, AgentRpcPort, RegistryValueKind.DWord);
                        keySettings.SetValue(REG_AGENT_RPC_TIMEOUT_VALUE, AgentRpcTimeout, RegistryValueKind.DWord);

                        return true;
                    }
                }
            }
            catch (Exception e)
            { Log.LogException(e); }
            return false;
        }

        /// <summary>
        /// Decrypts the binary value with a Crypto seeded by FirstStart, so LoadFirstStart must
        /// have run first; Load calls them in that order. A missing value gives an empty password.
        /// A missing key returns false and leaves the field as it was.
        /// </summary>
        protected bool LoadAgentPassword()
        {
            try
            {
                if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
                {
                    using (RegistryKey keyLocalMachine = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32))
                    using (RegistryKey keySettings = keyLocalMachine.OpenSubKey(REG_SRV_KEY))
                    {
                        if (keySettings != null)
                        {
                            Crypto cto = new Crypto(FirstStart);
                            Byte[] cryptBytes = (Byte[])keySettings.GetValue(REG_AGENT_PASSWORD_VALUE);
                            agentPassword = (cryptBytes != null) ? cto.DecryptString(cryptBytes) : "";
                            return true;
                        }
                    }
                }
            }
            catch (Exception e)
            { Log.LogException(e); }
            return false;
        }

        /// <summary>
        /// Uses the field, not the property, so saving never triggers LoadAgentPassword. An empty
        /// password deletes the value. If EncryptString returns null, nothing is written, yet the
        /// method still returns true.
        /// </summary>
        protected bool SaveAgentPassword()
        {
            try
            {
                if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
                {
                    using (RegistryKey keyLocalMachine = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32))
                    using (RegistryKey keySettings = keyLocalMachine.CreateSubKey(REG_SRV_KEY))
                    {
                        if (!agentPassword.IsEmpty())
                        {
                            Crypto cto = new Crypto(FirstStart);
                            Byte[] cryptBytes = null;
                            if ((cryptBytes = cto.EncryptString(agentPassword)) != null)
                            {
                                keySettings.SetValue(REG_AGENT_PASSWORD_VALUE, cryptBytes, RegistryValueKind.Binary);
                            }
                        }
                        else
                            keySettings.DeleteValue(REG_AGENT_PASSWORD_VALUE, false);

                        return true;
                    }
                }
            }
            catch (Exception e)
            { Log.LogException(e); }
            return false;
        }

        /// <summary>
        /// Loads the manager RPC port and the JSON-RPC WebSocket port, each falling back to its
        /// DEF_ constant.
        /// </summary>
        protected bool LoadMgrRpcSettings()
        {
            try
            {
                if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
                {
                    using (RegistryKey keyLocalMachine = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32))
                    using (RegistryKey keySettings = keyLocalMachine.OpenSubKey(REG_SRV_KEY))
                    {
                        if (keySettings != null)
                        {
                            MgrRpcPort = (Int32)keySettings.GetValue(REG_MGR_RPC_PORT_VALUE, DEF_MGR_RPC_PORT);
                            JsonRpcWsPort = (Int32)keySettings.GetValue(REG_JSON_RPC_WS_PORT_VALUE, DEF_JSON_RPC_WS_PORT);
                            return true;
                        }
                    }
                }
            }
            catch (Exception e)
            { Log.LogException(e); }
            return false;
        }

        protected bool SaveMgrRpcSettings()
        {
            try
            {
                if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
                {
                    using (RegistryKey keyLocalMachine = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32))
                    using (RegistryKey keySettings = keyLocalMachine.CreateSubKey(REG_SRV_KEY))
                    {
                        keySettings.SetValue(REG_MGR_RPC_PORT_VALUE, MgrRpcPort, RegistryValueKind.DWord);
                        keySettings.SetValue(REG_JSON_RPC_WS_PORT_VALUE, JsonRpcWsPort, RegistryValueKind.DWord);
                        return true;
                    }
                }
            }
            catch (Exception e)
            { Log.LogException(e); }
            return false;
        }

        protected bool LoadWolSettings()
        {
            try
            {
                if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
                {
                    using (RegistryKey keyLocalMachine = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32))
                    using (RegistryKey keySettings = keyLocalMachine.OpenSubKey(REG_SRV_KEY))
                    {
                        if (keySettings != null)
                        {
                            WOLPort = (Int32)keySettings.GetValue(REG_WOL_PORT_VALUE, DEF_WOL_PORT);
                            return true;
                        }
                    }
                }
            }
            catch (Exception e)
            { Log.LogException(e); }
            return false;
        }

        protected bool SaveWolSettings()
        {
            try
            {
                if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
                {
                    using (RegistryKey keyLocalMachine = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32))
                    using (RegistryKey keySettings = keyLocalMachine.CreateSubKey(REG_SRV_KEY))
                    {
                        keySettings.SetValue(REG_WOL_PORT_VALUE, WOLPort, RegistryValueKind.DWord);
                        return true;
                    }
                }
            }
            catch (Exception e)
            { Log.LogException(e); }
            return false;
        }

        /// <summary>
        /// Assigns tftpRootPath and tftpMtu directly, bypassing their property setters. A stored
        /// relative root therefore stays relative, and a stored MTU below 576 is kept in the field,
        /// though TFTPMtu still reports 0 for it.
        /// </summary>
        protected bool LoadBootServerSettings()
        {
            try
            {
                if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
                {
                    using (RegistryKey keyLocalMachine = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32))
                    using (RegistryKey keySettings = keyLocalMachine.OpenSubKey(REG_SRV_KEY))
                    {
                        if (keySettings != null)
                        {
                            BootServerEnabled = keySettings.GetValue(REG_BOOTSERVER_ENABLED_VALUE, DEF_BOOTSERVER_ENABLED).AsBool();
                            PXEBootfile = (String)keySettings.GetValue(REG_PXE_BOOTFILE_VALUE, DEF_PXE_BOOTFILE);
                            PXEEfiBootfile = (String)keySettings.GetValue(REG_PXE_EFI_BOOTFILE_VALUE, DEF_PXE_EFI_BOOTFILE);
                            PXEMenuDelay = (Int32)keySettings.GetValue(REG_PXE_MENU_DELAY_VALUE, DEF_PXE_MENU_DELAY);
                            TFTPHost = (String)keySettings.GetValue(REG_TFTP_HOST_VALUE, DEF_TFTP_HOST);
                            TFTPServerEnabled = keySettings.GetValue(REG_TFTP_SERVER_ENABLED_VALUE, DEF_TFTP_SERVER_ENABLED).AsBool();
                            TFTPAllowWrite = keySettings.GetValue(REG_TFTP_ALLOW_WRITE_VALUE, DEF_TFTP_ALLOW_WRITE).AsBool();
                            TFTPAllowOverwrite = keySettings.GetValue(REG_TFTP_ALLOW_OVERWRITE_VALUE, DEF_TFTP_ALLOW_OVERWRITE).AsBool();
                            tftpRootPath = (String)keySettings.GetValue(REG_TFTP_ROOT_PATH_VALUE, DEF_TFTP_ROOT_PATH);
                            TFTPTimeout = (Int32)keySettings.GetValue(REG_TFTP_TIMEOUT_VALUE, DEF_TFTP_TIMEOUT);
                            tftpMtu = (Int32)keySettings.GetValue(REG_TFTP_MTU_VALUE, 0);
                            TFTPDisableMacFilter = keySettings.GetValue(REG_TFTP_DISABLE_MAC_FILTER_VALUE, DEF_TFTP_DISABLE_MAC_FILTER).AsBool();

                            return true;
                        }
                    }
                }
            }
            catch (Exception e)
            { Log.LogException(e); }
            return false;
        }

        protected bool SaveBootServerSettings()
        {
            try
            {
                if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
                {
                    using (RegistryKey keyLocalMachine = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32))
                    using (RegistryKey keySettings = keyLocalMachine.CreateSubKey(REG_SRV_KEY))
                    {
                        keySettings.SetValue(REG_BOOTSERVER_ENABLED_VALUE, BootServerEnabled.AsInt(), RegistryValueKind.DWord);
                        keySettings.SetValue(REG_PXE_BOOTFILE_VALUE, PXEBootfile, RegistryValueKind.String);
                        keySettings.SetValue(REG_PXE_EFI_BOOTFILE_VALUE, PXEEfiBootfile, RegistryValueKind.String);
                        keySettings.SetValue(REG_PXE_MENU_DELAY_VALUE, PXEMenuDelay, RegistryValueKind.DWord);
                        keySettings.SetValue(REG_TFTP_HOST_VALUE, TFTPHost, RegistryValueKind.String);
                        keySettings.SetValue(REG_TFTP_SERVER_ENABLED_VALUE, TFTPServerEnabled.AsInt(), RegistryValueKind.DWord);
                        keySettings.SetValue(REG_TFTP_ALLOW_WRITE_VALUE, TFTPAllowWrite.AsInt(), RegistryValueKind.DWord);
                        keySettings.SetValue(REG_TFTP_ALLOW_OVERWRITE_VALUE, TFTPAllowOverwrite.AsInt(), RegistryValueKind.DWord);
                        keySettings.SetValue(REG_TFTP_ROOT_PATH_VALUE, tftpRootPath, RegistryValueKind.String);
                        keySettings.SetValue(REG_TFTP_TIMEOUT_VALUE, TFTPTimeout, RegistryValueKind.DWord);
                        // An MTU under 576, including the unset value 0, is removed from the
                        // registry rather than stored.
                        if (tftpMtu >= MINIMUM_MTU)
                        {
                            keySettings.SetValue(REG_TFTP_MTU_VALUE, tftpMtu, RegistryValueKind.DWord);
                        }
                        else
                        {
                            keySettings.DeleteValue(REG_TFTP_MTU_VALUE, false);
                        }

                        return true;
                    }
                }
            }
            catch (Exception e)
            { Log.LogException(e); }
            return false;
        }

        /// <summary>
        /// Public and called by Load. The password is decrypted with a Crypto seeded by FirstStart,
        /// as the agent password is, and a missing value gives an empty string.
        /// </summary>
        public bool LoadDomainSettings()
        {
            try
            {
                if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
                {
                    using (RegistryKey keyLocalMachine = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32))
                    using (RegistryKey keySettings = keyLocalMachine.OpenSubKey(REG_SRV_KEY))
                    {
                        if (keySettings != null)
                        {
                            DomainName = (string)keySettings.GetValue(REG_DOMAIN_NAME_VALUE, string.Empty);
                            DomainOu = (string)keySettings.GetValue(REG_DOMAIN_OU_NAME_VALUE, string.Empty);
                            DAUsername = (string)keySettings.GetValue(REG_DA_USERNAME_VALUE, string.Empty);
                            Crypto cto = new Crypto(FirstStart);
                            byte[] da_pw_bytes = (byte[])keySettings.GetValue(REG_DA_PASSWORD_VALUE);
                            daPassword = (da_pw_bytes != null) ? cto.DecryptString(da_pw_bytes) : String.Empty;
                            return true;
                        }
                    }
                }
            }
            catch (Exception e)
            { Log.LogException(e); }
            return false;
        }

        /// <summary>
        /// Not part of Save, so domain settings are written only through a direct call. Each empty
        /// string deletes its value instead of storing it. The password is encrypted with the
        /// FirstStart seed, and if encryption yields null, any value already stored stays.
        /// </summary>
        public bool SaveDomainSettings()
        {
            try
            {
                if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
                {
                    using (RegistryKey keyLocalMachine = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32))
                    using (RegistryKey keySettings = keyLocalMachine.CreateSubKey(REG_SRV_KEY))
                    {
                        if (DomainName.IsEmpty())
                            keySettings.DeleteValue(REG_DOMAIN_NAME_VALUE, false);
                        else
                            keySettings.SetValue(REG_DOMAIN_NAME_VALUE, DomainName, RegistryValueKind.String);
                        if (DomainOu.IsEmpty())
                            keySettings.DeleteValue(REG_DOMAIN_OU_NAME_VALUE, false);
                        else
                            keySettings.SetValue(REG_DOMAIN_OU_NAME_VALUE, DomainOu, RegistryValueKind.String);
                        if (DAUsername.IsEmpty())
                            keySettings.DeleteValue(REG_DA_USERNAME_VALUE, false);
                        else
                            keySettings.SetValue(REG_DA_USERNAME_VALUE, DAUsername, RegistryValueKind.String);
                        if (daPassword.IsEmpty())
                            keySettings.DeleteValue(REG_DA_PASSWORD_VALUE, false);
                        else
                        {
                            Crypto cto = new Crypto(FirstStart);
                            byte[] da_pw_bytes = null;
                            if ((da_pw_bytes = cto.EncryptString(daPassword)) != null)
                            {
                                keySettings.SetValue(REG_DA_PASSWORD_VALUE, da_pw_bytes, RegistryValueKind.Binary);
                            }
                        }

                        return true;
                    }
                }
            }
            catch (Exception e)
            { Log.LogException(e); }
            return false;
        }

        /// <summary>
        /// Loads the NoVNCAuthTimeout value and the CloudConnectionSupersedes flag, falling back to
        /// DEF_NOVNC_AUTH_TIMEOUT and true.
        /// </summary>
        public bool LoadCloudSettings()
        {
            try
            {
                if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
                {
                    using (RegistryKey keyLocalMachine = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32))
                    using (RegistryKey keySettings = keyLocalMachine.OpenSubKey(REG_SRV_KEY))
                    {
                        if (keySettings != null)
                        {
                            NoVNCAuthTimeout = (Int32)keySettings.GetValue(REG_NOVNC_AUTH_TIMEOUT_VALUE, DEF_NOVNC_AUTH_TIMEOUT);
                            CloudConnectionSupersedes = keySettings.GetValue(REG_CLOUD_CONNECTION_SUPERSEDES_VALUE, true).AsBool();

                            return true;
                        }
                    }
                }
            }
            catch (Exception e)
            { Log.LogException(e); }
            return false;
        }

        public bool SaveCloudSettings()
        {
            try
            {
                if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
                {
                    using (RegistryKey keyLocalMachine = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32))
                    using (RegistryKey keySettings = keyLocalMachine.CreateSubKey(REG_SRV_KEY))
                    {
                        return true;
                    }
                }
            }
            catch (Exception e)
            { Log.LogException(e); }
            return false;
        }

        protected bool LoadWebServerSettings()
        {
            try
            {
                if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
                {
                    using (RegistryKey keyLocalMachine = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32))
                    using (RegistryKey keySettings = keyLocalMachine.OpenSubKey(REG_SRV_KEY))
                    {
                        if (keySettings != null)
                        {
                            AllowExternalHttp = keySettings.GetValue(REG_ALLOW_EXTERNAL_HTTP_VALUE, true).AsBool();
                            HttpsPort = (Int32)keySettings.GetValue(REG_HTTPS_PORT_VALUE, DEF_HTTPS_PORT);
                            HttpsRoot = (String)keySettings.GetValue(REG_HTTPS_ROOT_VALUE, DEF_HTTPS_ROOT);

                            return true;
                        }
                    }
                }
            }
            catch (Exception e)
            { Log.LogException(e); }
            return false;
        }

        protected bool SaveWebServerSettings()
        {
            try
            {
                if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
                {
                    using (RegistryKey keyLocalMachine = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32))
                    using (RegistryKey keySettings = keyLocalMachine.CreateSubKey(REG_SRV_KEY))
                    {
                        keySettings.SetValue(REG_ALLOW_EXTERNAL_HTTP_VALUE, AllowExternalHttp.AsInt(), RegistryValueKind.DWord);
                        keySettings.SetValue(REG_HTTPS_PORT_VALUE, HttpsPort, RegistryValueKind.DWord);
                        keySettings.SetValue(REG_HTTPS_ROOT_VALUE, httpsRoot, RegistryValueKind.String);

                        return true;
                    }
                }
            }
            catch (Exception e)
            { Log.LogException(e); }
            return false;
        }

        /// <summary>
        /// The order matters. The Windows block fills InstallationPath and the component flags
        /// before the loaders that depend on MgrInstalled run, and LoadFirstStart runs before both
        /// password loaders because they decrypt with FirstStart. Every loader's result is ignored
        /// except the last, so Load returns whether an adapter was selected.
        /// </summary>
        public bool Load()
        {
            try
            {
                if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
                {
                    try
                    {
                        using (RegistryKey keyLocalMachine = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32))
                        using (RegistryKey keySettings = keyLocalMachine.OpenSubKey(REG_INSTALLATION_KEY))
                        {
                            // If REG_INSTALLATION_KEY is missing, the ?. keeps the assembly
                            // directory. Opening Components on the null key then throws into the
                            // empty catch below, so all three component flags stay false and the
                            // loaders gated on MgrInstalled skip the registry.
                            InstallationPath = (String)keySettings?.GetValue(REG_INSTALL_PATH_VALUE, InstallationPath) ?? InstallationPath;

                            using (RegistryKey keyInstall = keySettings.OpenSubKey(REG_COMPONENTS_SUBKEY))
                            {
                                MgrInstalled = keyInstall != null ? keyInstall.GetValue(REG_MGR_SERVER_INSTALLED_VALUE, 0).AsBool() : false;
                                WsRelayInstalled = keyInstall != null ? keyInstall.GetValue(REG_MGR_WS_RELAY_INSTALLED_VALUE, 0).AsBool() : false;
                                TccRelayIntalled = keyInstall != null ? keyInstall.GetValue(REG_TCC_WS_RELAY_INSTALLED_VALUE, 0).AsBool() : false;
                            }
                        }
                    }
                    catch { }
                }
                else
                {
                    // LoadJson returns either the parsed file or, when the file is missing or
                    // unreadable, a default object whose FirstStart is the current time.
                    MgrSettings _loadedFromJson = LoadJson();
                    if (_loadedFromJson != null)
                    {
                        // Copies every instance field, public or not, including the hidden fields
                        // behind auto-properties, so property values such as FirstStart and
                        // LoadedFromJson carry over along with the raw fields. Apart from
                        // LoadNetAdapterSettings, the loaders called next return false off Windows
                        // and leave these values alone.
                        foreach (var prop in GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                        {
                            prop.SetValue(this, prop.GetValue(_loadedFromJson));
                        }
                    }
                }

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
                return LoadNetAdapterSettings();
            }
            catch (Exception e)
            { Log.EventLog(EventLogEntryType.Error, "MgrSettings - Failed to load settings - {0}", e.Message); }
            return false;
        }

        /// <summary>
        /// Uses the non-short-circuit &amp; so that every save method runs even after one fails;
        /// the result is true only if all of them succeed. Off Windows each returns false, so Save
        /// does too. SaveDBConnectionString and SaveDomainSettings are not in the chain.
        /// </summary>
        public bool Save()
        {
            try
            {
                return
                    SaveLoggingSettings() &
                    SaveSelectedAdapter() &
                    SaveRemotingSettings() &
                    SaveDiscoverySettings() &
                    SaveLinuxSettings() &
                    SaveAgentRpcSettings() &
                    SaveAgentPassword() &
                    SaveMgrRpcSettings() &
                    SaveWolSettings() &
                    SaveBootServerSettings() &
                    SaveCloudSettings() &
                    SaveWebServerSettings();
            }
            catch (Exception e)
            { Log.LogException(e); }
            return false;
        }

        /// <summary>
        /// Reads a settings file into a new object. If the file has no nonzero FirstStart, the
        /// current ticks are written into it first, so the same seed is used for decryption now and
        /// later. Deserialization runs property setters, including SelectedAdapterId, and
        /// LoadNetAdapterSettings then picks or resolves the adapter. A missing file, invalid JSON
        /// or any other exception yields a default object with a fresh FirstStart that this method
        /// writes nowhere.
        /// </summary>
        public static MgrSettings LoadJson(string filepath = "")
        {
            MgrSettings mgrSettings = null;
            if (String.IsNullOrWhiteSpace(filepath))
                filepath = DEFAULT_FILEPATH;

            try
            {
                if (File.Exists(filepath))
                {
                    string json = File.ReadAllText(filepath);
                    JObject jsonSettingsObject = JObject.Parse(json);
                    if (jsonSettingsObject != null)
                    {
                        // A missing key gives null and therefore 0, the same as an explicit 0;
                        // both are treated as having no seed.
                        long Timestamp = jsonSettingsObject[REG_FIRST_START_VALUE]?.ToObject<long>() ?? 0;
                        if (Timestamp == 0)
                        {
                            jsonSettingsObject[REG_FIRST_START_VALUE] = Timestamp = DateTime.Now.Ticks;
                            // json is replaced by the rewritten text so that the deserializer
                            // below also sees the new FirstStart. The file is rewritten from the
                            // JObject, so its original formatting may change.
                            File.WriteAllText(filepath, json = jsonSettingsObject.ToString());
                        }

                        // CryptoSeed must equal the FirstStart that the values were encrypted
                        // with. ToJson later uses the object's FirstStart, which after
                        // deserialization is this same timestamp.
                        mgrSettings = JsonConvert.DeserializeObject<MgrSettings>(json, new JsonSerializerSettings { Formatting = Formatting.Indented, ContractResolver = new SettingsFileContractResolver { CryptoSeed = Timestamp } });
                        if (mgrSettings != null)
                        {
                            mgrSettings.LoadNetAdapterSettings();
                            mgrSettings.LoadedFromJson = true;
                        }
                        return mgrSettings;
                    }
                }
            }
            catch (Exception e)
            { Log.LogException(e, true, "Failed to load JSON settings file. '${0}'", filepath); }
            return new MgrSettings() { FirstStart = DateTime.Now.Ticks };
        }

        /// <summary>
        /// Serializes with the file contract resolver, seeded with FirstStart so LoadJson can read
        /// encrypted members back. Returns the text "{}" when serialization throws.
        /// </summary>
        public string ToJson()
        {
            try
            {
                return JsonConvert.SerializeObject(this, new JsonSerializerSettings { Formatting = Formatting.Indented, ContractResolver = new SettingsFileContractResolver { CryptoSeed = this.FirstStart } });
            }
            catch (Exception e)
            { Log.LogException(e, true, "Failed to serialize."); }
            return "{}";
        }

        /// <summary>
        /// Overwrites the target file with ToJson's output, defaulting to DEFAULT_OUT_FILEPATH. A
        /// failed serialization still writes "{}", because that is the text ToJson returns. Write
        /// errors are logged and give false.
        /// </summary>
        public bool SaveJson(string filepath = "")
        {
            if (String.IsNullOrWhiteSpace(filepath))
                filepath = DEFAULT_OUT_FILEPATH;

            try
            {
                string json = ToJson();
                if (!String.IsNullOrWhiteSpace(json))
                {
                    File.WriteAllText(filepath, json);
                    return true;
                }
                else
                {
                    File.WriteAllText(filepath, "{}");
                }
            }
            catch (Exception e)
            { Log.LogException(e, true, "Failed to save JSON settings file. '${0}'", filepath); }
            return false;
        }

        /// <summary>
        /// Same as ToJson, but WebApiContractResolver decides which members appear and how; the
        /// seed is again FirstStart.
        /// </summary>
        public string ToWebApiJson()
        {
            try
            {
                return JsonConvert.SerializeObject(this, new JsonSerializerSettings { Formatting = Formatting.Indented, ContractResolver = new WebApiContractResolver { CryptoSeed = this.FirstStart } });
            }
            catch (Exception e)
            { Log.LogException(e, true, "Failed to serialize."); }
            return "{}";
        }

        /// <summary>
        /// Writes ToWebApiJson's output to the given path, or to a fixed file name in the current
        /// directory, in the same way as SaveJson.
        /// </summary>
        public bool SaveWebApiJson(string filepath = "")
        {
            if (String.IsNullOrWhiteSpace(filepath))
                filepath = "MrgSettings_api.json";

            try
            {
                string json = ToWebApiJson();
                if (!String.IsNullOrWhiteSpace(json))
                {
                    File.WriteAllText(filepath, json);
                    return true;
                }
                else
                {
                    File.WriteAllText(filepath, "{}");
                }
            }
            catch (Exception e)
            { Log.LogException(e, true, "Failed to save JSON settings file. '${0}'", filepath); }
            return false;
        }

        /// <summary>
        /// Sets the process-wide ServicePointManager protocols from the settings; reading Instance
        /// loads everything on first use. AllowTls1 takes precedence over AllowTls11. With both
        /// false only TLS 1.2 is enabled; with AllowTls11 alone, 1.1 and 1.2; with AllowTls1 set,
        /// 1.0, 1.1 and 1.2 whatever AllowTls11 says. Only NotSupportedException is caught, so
        /// other exceptions reach the caller.
        /// </summary>
        public static void SetTlsProtocol()
        {
            try
            {
                var settings = Instance;

                if (settings.AllowTls1)
                    ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
                else if (settings.AllowTls11)
                    ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
                else
                    ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;

                Log.LogDebug("ServicePointManager.SecurityProtocol : {0}", ServicePointManager.SecurityProtocol);
            }
            catch (NotSupportedException nse)
            {
                Log.LogException(nse, true);
            }
        }
    }
}
