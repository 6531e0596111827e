using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using Microsoft.Win32;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Brimelio.Manager.Logging;

namespace Brimelio.Manager.Settings
{
    /// <summary>
    /// Process-wide settings object, created lazily through Instance. On Windows, Load takes most
    /// values from the 32-bit view of the HKLM key. Elsewhere they are copied from the JSON file.
    /// The bool? fields read the registry directly on first access.
    /// </summary>
    public class ConsoleSettings
    {
        public const string DEFAULT_FILEPATH = "ConsoleSettings.json";
        public const string DEFAULT_OUT_FILEPATH = "ConsoleSettings.json";

        /// <summary>
        /// Shared array that is also the initial History. ShouldSerializeHistory compares against
        /// it, so a History that still holds just "localhost" is left out of the JSON file.
        /// </summary>
        private static readonly string[] DEF_MGR_HISTORY = new string[] { "localhost" };

        private const string REG_MGR_CONSOLE_KEY = @"SOFTWARE\telveNia\MgrConsole";
        private const string REG_MGR_HOST_VALUE = "MgrHost";
        private const string REG_MGR_HISTORY_VALUE = "MgrHistory";
        private const string REG_MGR_PORT_VALUE = "MgrPort";
        private const string REG_CONSOLE_PORT_VALUE = "ConsolePort";
        private const string REG_CONSOLE_HOST_MAX_VALUE = "ConsoleHostMax";
        private const string REG_ALLOW_SELF_SIGNED_CERT_VALUE = "AllowSelfSignedCert";
        private const string REG_SSL_CERT_THUMBPRINT_VALUE = "SslCertThumprint";
        private const string REG_REFRESH_INTERVAL_VALUE = "RefreshInterval";
        private const string REG_SNAP_TO_EDGES_VALUE = "SnapToEdges";
        private const string REG_DYNAMIC_POPULATION_VALUE = "DynamicGroupPopulation";
        private const string REG_SHOW_CONFIG_VIEW_VALUE = "ShowConfigView";
        private const string REG_WEB_SESSION_TIMEOUT_VALUE = "WebSessionTimeout";
        private const string REG_ENABLE_DFV_VALUE = "EnableDfv";
        private const string REG_ALWAYS_PROMPT_FOR_CREDS_VALUE = "AlwaysPromptForCreds";
        private const string REG_ALLOW_IMAGING_FOR_WSRELAY_VALUE = "AllowImagingForWsRelay";
        private const string REG_SHOW_BIOS_OPERATIONS_VALUE = "ShowBiosOperations";
        private const string REG_SHOW_DEBUG_MENU_ITEMS_VALUE = "ShowDebugMenuItems";

        private const string DEF_MGR_HOST = "localhost";
        private const int DEF_MGR_PORT = 11132;
        private const int DEF_CONSOLE_PORT = 11133;
        private const int DEF_CONSOLE_HOST_MAX = 24;
        private const int DEF_REFRESH_INTERVAL = 10000;
        private const bool DEF_SNAP_TO_EDGES = false;
        private const int DEF_DYNAMIC_GROUP_POPULATION = 1;
        private const int DEF_WEB_SESSION_TIMEOUT = 300000;

        /// <summary>
        /// Not synchronized: if two threads reach Instance at the same time, both may construct and
        /// Load, and the last assignment wins.
        /// </summary>
        protected static ConsoleSettings instance = null;

        /// <summary>
        /// Flag that indicates whether the settings were loaded from the JSON
        /// file or defaulted.
        /// </summary>
        [JsonIgnore]
        public bool LoadedFromJson { get; protected set; }

        #region Computed Properties

        /// <summary>
        /// Flag that indicates whether the configured manager host is the local
        /// machine.
        /// </summary>
        [JsonIgnore]
        public bool IsLocalHost
        {
            get
            {
                try
                {
                    // An empty string resolves the local machine's own entry, so the comparison is
                    // between canonical host names rather than the raw Host text. A lookup failure
                    // throws, and the catch turns that into false.
                    return Dns.GetHostEntry(Host).HostName.Equals(Dns.GetHostEntry(string.Empty).HostName, StringComparison.OrdinalIgnoreCase);
                }
                catch { }
                return false;
            }
        }

        /// <summary>
        /// Used to prevent the contract resolver from serializing the history
        /// property to a JSON file with the default settings values.
        /// </summary>
        /// <returns></returns>
        public bool ShouldSerializeHistory()
        {
            // Newtonsoft.Json calls ShouldSerialize<Name> by convention. A null History is also
            // left out, so the file never carries "MgrHistory": null.
            return History != null && !History.SequenceEqual(DEF_MGR_HISTORY);
        }
        #endregion

        #region Singleton Instance Properties

        public static ConsoleSettings Instance
        {
            get
            {
                // Load runs before the new object is handed out, so callers never see one with
                // only class defaults. There is no lock here, though.
                if (instance == null)
                {
                    instance = new ConsoleSettings();
                    instance.Load();
                }
                return instance;
            }
        }
        #endregion

        #region JSON Properties

        /// <summary>
        /// The mananger host URI.  Used to connect to the RMM REST server.
        /// </summary>
        [JsonProperty("MgrHost")]
        [DefaultValue(DEF_MGR_HOST)]
        public string Host { get; set; } = DEF_MGR_HOST;

        /// <summary>
        /// History of manager hosts.  Allows users to go back to previously 
        /// seen hosts without having to retype them.
        /// </summary>
        [JsonProperty("MgrHistory")]
        public string[] History { get; set; } = DEF_MGR_HISTORY;

        /// <summary>
        /// The port used to connect to the RMM REST server.
        /// </summary>
        [JsonProperty("MgrPort", DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
        [DefaultValue(DEF_MGR_PORT)]
        public int Port { get; set; } = DEF_MGR_PORT;

        /// <summary>
        /// The port on which the Console webserver listens for connections.
        /// </summary>
        [JsonProperty("ConsolePort", DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
        [DefaultValue(DEF_CONSOLE_PORT)]
        public int ConsolePort { get; set; } = DEF_CONSOLE_PORT;

        /// <summary>
        /// Flag indicating whether the manager host is using a self signed
        /// SSL/TLS certificate.
        /// </summary>
        [JsonProperty("AllowSelfSignedCert", DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
        [DefaultValue(true)]
        public bool AllowSelfSignedCert { get; set; } = true;

        /// <summary>
        /// Backing field for the SSL cert thumbprint.
        /// </summary>
        protected string sslCertThumbprint = "";

        /// <summary>
        /// Serialized as SslCertThumprint
        /// </summary>
        [JsonProperty("SslCertThumprint")]
        public string SslCertThumbprint
        {
            get { return sslCertThumbprint; }
            set
            {
                // Strips whitespace and control characters, then upper-cases. For example, "ab
                // cd\t12" is stored as "ABCD12", so pasted thumbprints match in one
                // case-insensitive form. Null or empty input becomes "" and never null.
                sslCertThumbprint = !string.IsNullOrEmpty(value) ?
                    Regex.Replace(value, @"(\s+|\p{C}+)", string.Empty).ToUpper() : "";
            }
        }

        /// <summary>
        /// Number of simultaneous actions (console invksations, queries)
        /// that are allowed at a time.
        /// </summary>
        [JsonProperty("ConsoleHostMax", DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
        [DefaultValue(DEF_CONSOLE_HOST_MAX)]
        public int ConsoleHostMax { get; set; } = DEF_CONSOLE_HOST_MAX;

        /// <summary>
        /// Interval at which the client will refresh data from the server.
        /// </summary>
        [JsonProperty("RefreshInterval", DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
        [DefaultValue(DEF_REFRESH_INTERVAL)]
        public int RefreshInterval { get; set; } = DEF_REFRESH_INTERVAL;

        /// <summary>
        /// Flag indicating whether or not views should snap to the edges of
        /// the screen when dragged within the dock interaction area.
        /// </summary>
        [JsonProperty("SnapToEdges", DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
        [DefaultValue(DEF_SNAP_TO_EDGES)]
        public bool SnapToEdges { get; set; } = DEF_SNAP_TO_EDGES;

        /// <summary>
        /// Flag indicating whether or not group member populations are updated
        /// dynamically.
        /// </summary>
        [JsonProperty("DynamicGroupPopulation", DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
        [DefaultValue(true)]
        public bool DynamicGroupPopulation { get; set; } = true;

        /// <summary>
        /// Backing field for show config view.
        /// </summary>
        protected bool? showConfigView = null;

        /// <summary>
        /// Flag indicating whether or not the configuration view should be
        /// displayed.
        /// </summary>
        [JsonProperty("ShowConfigView", DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
        [DefaultValue(false)]
        public bool ShowConfigView
        {
            get
            {
                // The cached value wins once set. The registry is read at most once per instance,
                // unless that read fails.
                if (showConfigView != null)
                {
                    return showConfigView.Value;
                }
                if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
                {
                    try
                    {
                        // When the key is missing, OpenSubKey returns null and key.GetValue
                        // throws. The catch then returns false without caching it, so the next get
                        // tries the registry again.
                        using (RegistryKey key = RegistryKey.OpenBaseKey(
                            RegistryHive.LocalMachine, RegistryView.Registry32).OpenSubKey(
                            REG_MGR_CONSOLE_KEY))
                        {
                            // The assignment caches the value in the nullable field, and .Value
                            // returns it in the same expression.
                            return (showConfigView = key.GetValue(REG_SHOW_CONFIG_VIEW_VALUE, false).AsBool()).Value;
                        }
                    }
                    catch { }
                }
                return false;
            }
            set
            {
                // The field is assigned before the registry write, so the in-memory value stays
                // even if the write fails, as it does without write access to HKLM.
                showConfigView = value;
                if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
                {
                    try
                    {
                        using (RegistryKey key = RegistryKey.OpenBaseKey(
                            RegistryHive.LocalMachine, RegistryView.Registry32).CreateSubKey(
                            REG_MGR_CONSOLE_KEY))
                        {
                            // Stored as a DWord of 0 or 1. AsBool reads an Int32 back as nonzero
                            // meaning true.
                            key.SetValue(REG_SHOW_CONFIG_VIEW_VALUE, showConfigView.Value.AsInt(),
                                RegistryValueKind.DWord);
                        }
                    }
                    catch { }
                }
            }
        }

        /// <summary>Number of milliseconds allowed to elapse since the
        /// last call to the REST API was made before it is assumed that
        /// user has left and the server ends the session.</summary>
        [JsonProperty("WebSessionTimeout", DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
        [DefaultValue(DEF_WEB_SESSION_TIMEOUT)]
        public int WebSessionTimeout { get; set; } = DEF_WEB_SESSION_TIMEOUT;

        /// <summary>Whether to enable device file vault API.</summary>
        [JsonProperty("EnableDfv", DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
        [DefaultValue(false)]
        public bool EnableDfv { get; set; } = false;

        /// <summary>Whether the console's WCF client writes trace logs.</summary>
        [JsonProperty("EnableWcfTraceLogging", DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
        [DefaultValue(false)]
        public bool EnableWcfTraceLogging { get; set; } = false;

        /// <summary>Security of the WCF client bindings; see MgrSettings.WcfSecurityMode.</summary>
        [JsonProperty("WcfSecurityMode", DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
        [DefaultValue(System.ServiceModel.SecurityMode.TransportWithMessageCredential)]
        public System.ServiceModel.SecurityMode WcfSecurityMode { get; set; } = System.ServiceModel.SecurityMode.TransportWithMessageCredential;

        /// <summary>Port of the server's per-call endpoint when not the given one; see MgrSettings.WcfPerCallPort.</summary>
        [JsonProperty("WcfPerCallPort", DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
        [DefaultValue(0)]
        public int WcfPerCallPort { get; set; } = 0;

        /// <summary>Backing field for the always prompt for manager credentials setting.</summary>
        protected bool? alwaysPromptForCreds = null;

        /// <summary>
        /// Flag indicating whether the console should always prompt for manager credentials
        /// on login or should allow new hosts to be added without any authentication.
        /// </summary>
        [JsonProperty("AlwaysPromptForCreds", DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
        [DefaultValue(false)]
        public bool AlwaysPromptForCreds
        {
            get
            {
                // Same lazy registry-backed pattern as ShowConfigView: the cached value first,
                // then one registry read, and false on any failure.
                if (alwaysPromptForCreds != null)
                {
                    return alwaysPromptForCreds.Value;
                }
                if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
                {
                    try
                    {
                        using (RegistryKey key = RegistryKey.OpenBaseKey(
                            RegistryHive.LocalMachine, RegistryView.Registry32).OpenSubKey(
                            REG_MGR_CONSOLE_KEY))
                        {
                            return (alwaysPromptForCreds =
                                key.GetValue(REG_ALWAYS_PROMPT_FOR_CREDS_VALUE, false)
                                    .AsBool()).Value;
                        }
                    }
                    catch { }
                }
                return false;
            }
            set
            {
                // Cached before the write, so a failed registry write still leaves the new value
                // in effect for this process.
                alwaysPromptForCreds = value;
                if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
                {
                    try
                    {
                        using (RegistryKey key = RegistryKey.OpenBaseKey(
                            RegistryHive.LocalMachine, RegistryView.Registry32).CreateSubKey(
                            REG_MGR_CONSOLE_KEY))
                        {
                            key.SetValue(REG_ALWAYS_PROMPT_FOR_CREDS_VALUE,
                                alwaysPromptForCreds.Value.AsInt(),
                                RegistryValueKind.DWord);
                        }
                    }
                    catch { }
                }
            }
        }

        /// <summary>Backing field for the allow imaging from a web socket relay setting.</summary>
        protected bool? allowImagingForWsRelay = null;

        /// <summary>
        /// Flag indicating whether the console should allow imaging requests from web socket relays
        /// </summary>
        [JsonProperty("AllowImagingForWsRelay", DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
        [DefaultValue(false)]
        public bool AllowImagingForWsRelay
        {
            get
            {
                // Same lazy registry-backed pattern as ShowConfigView.
                if (allowImagingForWsRelay != null)
                {
                    return allowImagingForWsRelay.Value;
                }
                if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
                {
                    try
                    {
                        using (RegistryKey key = RegistryKey.OpenBaseKey(
                            RegistryHive.LocalMachine, RegistryView.Registry32).OpenSubKey(
                            REG_MGR_CONSOLE_KEY))
                        {
                            return (allowImagingForWsRelay =
                                key.GetValue(REG_ALLOW_IMAGING_FOR_WSRELAY_VALUE, false)
                                    .AsBool()).Value;
                        }
                    }
                    catch { }
                }
                return false;
            }
            set
            {
                // The cache is updated before the write, and registry errors are swallowed.
                allowImagingForWsRelay = value;
                if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
                {
                    try
                    {
                        using (RegistryKey key = RegistryKey.OpenBaseKey(
                            RegistryHive.LocalMachine, RegistryView.Registry32).CreateSubKey(
                            REG_MGR_CONSOLE_KEY))
                        {
                            key.SetValue(REG_ALLOW_IMAGING_FOR_WSRELAY_VALUE,
                                allowImagingForWsRelay.Value.AsInt(),
                                RegistryValueKind.DWord);
                        }
                    }
                    catch { }
                }
            }
        }

        /// <summary>Backing field for show BIOS operations setting.</summary>
        protected bool? showBiosOperations = null;

        /// <summary>
        /// Flag indicating whether the console should show BIOS operation menu options.
        /// </summary>
        [JsonProperty("ShowBiosOperations", DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
        [DefaultValue(false)]
        public bool ShowBiosOperations
        {
            get
            {
                // Same lazy registry-backed pattern as ShowConfigView.
                if (showBiosOperations != null)
                {
                    return showBiosOperations.Value;
                }
                if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
                {
                    try
                    {
                        using (RegistryKey key = RegistryKey.OpenBaseKey(
                            RegistryHive.LocalMachine, RegistryView.Registry32).OpenSubKey(
                            REG_MGR_CONSOLE_KEY))
                        {
                            return (showBiosOperations =
                                key.GetValue(REG_SHOW_BIOS_OPERATIONS_VALUE, false)
                                    .AsBool()).Value;
                        }
                    }
                    catch { }
                }
                return false;
            }
            set
            {
                // Here the try also covers the field assignment, but that assignment cannot throw,
                // so the effect matches the other setters.
                try
                {
                    showBiosOperations = value;
                    if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
                    {
                        using (RegistryKey key = RegistryKey.OpenBaseKey(
                            RegistryHive.LocalMachine, RegistryView.Registry32).CreateSubKey(
                            REG_MGR_CONSOLE_KEY))
                        {
                            key.SetValue(REG_SHOW_BIOS_OPERATIONS_VALUE,
                                showBiosOperations.Value.AsInt(),
                                RegistryValueKind.DWord);
                        }
                    }
                }
                catch { }
            }
        }

        /// <summary>Backing field for show debug menu items setting.</summary>
        protected bool? showDebugMenuItems = null;

        /// <summary>
        /// Flag indicating whether the console should show debug menu item options.
        /// </summary>
        [JsonProperty("ShowDebugMenuItems", DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
        [DefaultValue(false)]
        public bool ShowDebugMenuItems
        {
            get
            {
                // Same lazy registry-backed pattern as ShowConfigView.
                if (showDebugMenuItems != null)
                {
                    return showDebugMenuItems.Value;
                }
                if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
                {
                    try
                    {
                        using (RegistryKey key = RegistryKey.OpenBaseKey(
                            RegistryHive.LocalMachine, RegistryView.Registry32).OpenSubKey(
                            REG_MGR_CONSOLE_KEY))
                        {
                            return (showDebugMenuItems =
                                key.GetValue(REG_SHOW_DEBUG_MENU_ITEMS_VALUE, false)
                                    .AsBool()).Value;
                        }
                    }
                    catch { }
                }
                return false;
            }
            set
            {
                try
                {
                    showDebugMenuItems = value;
                    if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
                    {
                        using (RegistryKey key = RegistryKey.OpenBaseKey(
                            RegistryHive.LocalMachine, RegistryView.Registry32).CreateSubKey(
                            REG_MGR_CONSOLE_KEY))
                        {
                            key.SetValue(REG_SHOW_DEBUG_MENU_ITEMS_VALUE,
                                showDebugMenuItems.Value.AsInt(),
                                RegistryValueKind.DWord);
                        }
                    }
                }
                catch { }
            }
        }
        #endregion

        /// <summary>
        /// Protected, so outside code goes through Instance or LoadJson and cannot create stray
        /// instances.
        /// </summary>
        protected ConsoleSettings() { }

        /// <summary>
        /// Load settings from their configured source.
        /// 
        /// Read sources:
        /// - Windows Registry (Windows Only)
        /// - JSON settings file (other platforms)
        /// - defaults hardcoded in settings class
        /// </summary>
        public void Load()
        {
            // give WinReg values a shot first
            try
            {
                // Windows Reg
                if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
                {
                    // Registry32 makes 32-bit and 64-bit processes read the same key under
                    // WOW6432Node.
                    using (RegistryKey key = RegistryKey.OpenBaseKey(
                        RegistryHive.LocalMachine, RegistryView.Registry32).OpenSubKey(
                        REG_MGR_CONSOLE_KEY))
                    {
                        // A missing key leaves the class defaults in place. Even then the method
                        // returns, so on Windows the JSON file is never read.
                        if (key != null)
                        {
                            // The direct casts need the stored kinds to match: String for the host
                            // and DWord for the numbers. A value of the wrong kind throws
                            // InvalidCastException. The catch logs it, and the properties after
                            // that point keep their earlier values.
                            Host = (string)key.GetValue(REG_MGR_HOST_VALUE, DEF_MGR_HOST);
                            Port = (int)key.GetValue(REG_MGR_PORT_VALUE, DEF_MGR_PORT);
                            ConsolePort = (int)key.GetValue(REG_CONSOLE_PORT_VALUE, DEF_CONSOLE_PORT);
                            AllowSelfSignedCert = key.GetValue(
                                REG_ALLOW_SELF_SIGNED_CERT_VALUE, true).AsBool();
                            SslCertThumbprint = (string)key.GetValue(
                                REG_SSL_CERT_THUMBPRINT_VALUE, string.Empty);
                            ConsoleHostMax = (int)key.GetValue(
                                REG_CONSOLE_HOST_MAX_VALUE, DEF_CONSOLE_HOST_MAX);
                            RefreshInterval = (int)key.GetValue(
                                REG_REFRESH_INTERVAL_VALUE, DEF_REFRESH_INTERVAL);
                            SnapToEdges = key.GetValue(REG_SNAP_TO_EDGES_VALUE,
                                DEF_SNAP_TO_EDGES).AsBool();
                            // The default here is an int (1), not a bool. AsBool maps it to true,
                            // matching the property initializer.
                            DynamicGroupPopulation = key.GetValue(
                                REG_DYNAMIC_POPULATION_VALUE, DEF_DYNAMIC_GROUP_POPULATION).AsBool();
                            WebSessionTimeout = (int)key.GetValue(
                                REG_WEB_SESSION_TIMEOUT_VALUE, DEF_WEB_SESSION_TIMEOUT);
                            EnableDfv = key.GetValue(REG_ENABLE_DFV_VALUE, false).AsBool();
                            // A stored value that is not REG_MULTI_SZ makes the cast fail and ends
                            // the load at this step.
                            History = (string[])key.GetValue(REG_MGR_HISTORY_VALUE,
                                new string[] { DEF_MGR_HOST });
                        }

                        // Returns on Windows whether or not the key existed.
                        return;
                    }
                }

                // Load from json file
                ConsoleSettings json = LoadJson();
                // LoadJson never returns null. It hands back a defaulted instance when the file is
                // missing or bad, so on that path these copies just reapply defaults.
                if (json != null)
                {
                    // copy values from json file
                    foreach (FieldInfo f in GetType().GetFields(
                        BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance))
                    {
                        // Copies every instance field, including auto-property backing fields and
                        // the bool? caches. A copied cache that is null makes the next get fall
                        // through to the registry, which is skipped off Windows.
                        f.SetValue(this, f.GetValue(json));
                    }
                }
            }
            catch (Exception ex)
            {
                ConsoleLog.LogException(ex, false);
            }
        }

        /// <summary>
        /// Save settings to the Windows Registry, or off Windows to the JSON file that Load reads.
        /// </summary>
        public void Save()
        {
            try
            {
                if (!RuntimeInformation.IsOSPlatform(OSPlatform.Windows)) { SaveJson(); return; }
                // Windows Registry
                if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
                {
                    // Writes connection, timing and plain feature values. The registry-backed
                    // switches persist through their own setters, and the thumbprint through
                    // SaveSslCertThumbprint.
                    using (RegistryKey key = RegistryKey.OpenBaseKey(
                            RegistryHive.LocalMachine, RegistryView.Registry32).CreateSubKey(
                            REG_MGR_CONSOLE_KEY))
                    {
                        key.SetValue(REG_MGR_HOST_VALUE, Host,
                            RegistryValueKind.String);
                        key.SetValue(REG_MGR_PORT_VALUE, Port,
                            RegistryValueKind.DWord);
                        key.SetValue(REG_CONSOLE_PORT_VALUE, ConsolePort,
                            RegistryValueKind.DWord);
                        key.SetValue(REG_CONSOLE_HOST_MAX_VALUE, ConsoleHostMax,
                            RegistryValueKind.DWord);
                        key.SetValue(REG_REFRESH_INTERVAL_VALUE, RefreshInterval,
                            RegistryValueKind.DWord);
                        key.SetValue(REG_WEB_SESSION_TIMEOUT_VALUE, WebSessionTimeout,
                            RegistryValueKind.DWord);
                        key.SetValue(REG_ALLOW_SELF_SIGNED_CERT_VALUE, AllowSelfSignedCert.AsInt(),
                            RegistryValueKind.DWord);
                        key.SetValue(REG_SNAP_TO_EDGES_VALUE, SnapToEdges.AsInt(),
                            RegistryValueKind.DWord);
                        key.SetValue(REG_DYNAMIC_POPULATION_VALUE, DynamicGroupPopulation.AsInt(),
                            RegistryValueKind.DWord);
                        key.SetValue(REG_ENABLE_DFV_VALUE, EnableDfv.AsInt(),
                            RegistryValueKind.DWord);
                        // A null History makes SetValue throw. The exception is caught and logged,
                        // and because this is the last write, the values before it are already
                        // saved.
                        key.SetValue(REG_MGR_HISTORY_VALUE, History,
                            RegistryValueKind.MultiString);
                    }
                }
            }
            catch (Exception ex)
            {
                ConsoleLog.LogException(ex, false);
            }
        }

        /// <summary>
        /// Kept apart from Save so that accepting a certificate persists only the thumbprint.
        /// </summary>
        public void SaveSslCertThumbprint()
        {
            try
            {
                // Windows Registry
                if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
                {
                    using (RegistryKey key = RegistryKey.OpenBaseKey(
                            RegistryHive.LocalMachine, RegistryView.Registry32).CreateSubKey(
                            REG_MGR_CONSOLE_KEY))
                    {
                        // The backing field is written, and it is already normalized and never
                        // null.
                        key.SetValue(REG_SSL_CERT_THUMBPRINT_VALUE, sslCertThumbprint,
                            RegistryValueKind.String);
                    }
                }
            }
            catch (Exception ex)
            {
                ConsoleLog.LogException(ex, false);
            }
        }

        /// <summary>
        /// Load the connection history from the Windows Registry (Windows
        /// only).  The current history is returned if it cannot be read.
        /// </summary>
        public string[] LoadHistory()
        {
            try
            {
                // Windows Registry
                if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
                {
                    // When the key is missing, key is null and GetValue throws. The catch logs it
                    // and the current History is returned unchanged.
                    using (RegistryKey key = RegistryKey.OpenBaseKey(
                        RegistryHive.LocalMachine, RegistryView.Registry32).OpenSubKey(
                        REG_MGR_CONSOLE_KEY))
                    {
                        History = (string[])key.GetValue(REG_MGR_HISTORY_VALUE,
                            new string[] { DEF_MGR_HOST });
                    }
                }
            }
            catch (Exception ex)
            {
                ConsoleLog.LogException(ex, false);
            }
            return History;
        }

        /// <summary>
        /// Save the connection history to the Windows Registry (Windows only).
        /// </summary>
        public void SaveHistory(string[] history)
        {
            try
            {
                // Assigned before the registry write, so the in-memory history updates even when
                // the write fails.
                History = history;

                // Windows Registry
                if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
                {
                    using (RegistryKey key = RegistryKey.OpenBaseKey(
                        RegistryHive.LocalMachine, RegistryView.Registry32).CreateSubKey(
                        REG_MGR_CONSOLE_KEY))
                    {
                        key.SetValue(REG_MGR_HISTORY_VALUE, History,
                            RegistryValueKind.MultiString);
                    }
                }
            }
            catch (Exception ex)
            {
                ConsoleLog.LogException(ex, false);
            }
        }

        /// <summary>
        /// Load settings from JSON file, the default location is
        /// ./ConsoleSettings.json
        /// </summary>
        /// <returns>ConsoleSettings deserialized from file or new instance</returns>
        public static ConsoleSettings LoadJson(string filepath = "")
        {
            ConsoleSettings ret = null;

            // null and empty
            if (string.IsNullOrWhiteSpace(filepath))
            {
                // The path is relative, so it resolves against the process working directory.
                filepath = DEFAULT_FILEPATH;
            }

            try
            {
                // check if the settings file exists
                if (File.Exists(filepath))
                {
                    // read all the text into a string
                    string json = File.ReadAllText(filepath);

                    // load meta data
                    JObject jo = JObject.Parse(json);

                    // check that the json was valid
                    if (jo != null)
                    {
                        // Deserialize the json - no need to check defaults because
                        // any non-existing properties in the json will be defaulted
                        // due to the user defined attributes
                        ret = JsonConvert.DeserializeObject<ConsoleSettings>(json,
                            new JsonSerializerSettings()
                            {
                                Formatting = Formatting.Indented,
                                ContractResolver = new SettingsFileContractResolver()
                                
                            });
                        // DeserializeObject can return null for a literal "null" document. Parse
                        // would reject that first, but the check keeps the flag off a null.
                        if (ret != null)
                        {
                            ret.LoadedFromJson = true;
                        }

                        return ret;
                    }
                }
            }
            catch (Exception ex)
            {
                // The '$' inside the interpolated string is literal, so the message shows
                // "'$path'".
                Log.LogException(ex, true, $"Failed to load JSON settings file. '${filepath}'");
            }

            // return empty
            return new ConsoleSettings();
        }

        /// <summary>
        /// Serialize settings to a JSON string.
        /// </summary>
        /// <returns>settings serialized as JSON string, empty object {} on failure</returns>
        public string ToJson()
        {
            try
            {
                // serialize
                return JsonConvert.SerializeObject(this,
                    new JsonSerializerSettings()
                    {
                        Formatting = Formatting.Indented,
                        ContractResolver = new SettingsFileContractResolver()
                    });
            }
            catch (Exception ex)
            {
                Log.LogException(ex, true, "Failed to serialize.");
            }

            // return empty
            return "{}";
        }

        /// <summary>
        /// Save settings to JSON file, the default location is
        /// ./ConsoleSettings.json
        /// </summary>
        /// <returns>True on success</returns>
        public bool SaveJson(string filepath = "")
        {
            // null and empty
            if (string.IsNullOrWhiteSpace(filepath))
            {
                filepath = DEFAULT_FILEPATH;
            }

            try
            {
                // serialize
                string json = ToJson();

                // write to file
                if (!string.IsNullOrWhiteSpace(json))
                {
                    // ToJson returns "{}" on failure, never blank, so this branch runs on every
                    // path that gets this far.
                    File.WriteAllText(filepath, json);

                    return true;
                }

                // write dummy json object
                File.WriteAllText(filepath, "{}");
            }
            catch (Exception ex)
            {
                Log.LogException(ex, true, $"Failed to save JSON settings file. '${filepath}'");
            }

            // return fail
            return false;
        }

        /// <summary>
        /// Serialize settings to a JSON string.
        /// </summary>
        /// <returns>settings serialized as JSON string, empty object {} on failure</returns>
        public string ToWebApiJson()
        {
            try
            {
                // serialize
                return JsonConvert.SerializeObject(this,
                    new JsonSerializerSettings()
                    {
                        Formatting = Formatting.Indented,
                        ContractResolver = new WebApiContractResolver()
                    });
            }
            catch (Exception ex)
            {
                Log.LogException(ex, true, "Failed to serialize.");
            }

            // return empty
            return "{}";
        }

        /// <summary>
        /// Save settings to JSON file for use by an external application.
        /// </summary>
        /// <returns>True on success</returns>
        public bool SaveWebApiJson(string filepath = "")
        {
            // null and empty
            if (string.IsNullOrWhiteSpace(filepath))
            {
                // A separate default name keeps the export from overwriting the main settings
                // file.
                filepath = "ConsoleSettings_api.json";
            }

            try
            {
                // serialize
                string json = ToWebApiJson();

                // write to file
                if (!string.IsNullOrWhiteSpace(json))
                {
                    File.WriteAllText(filepath, json);

                    return true;
                }

                // write dummy json object
                File.WriteAllText(filepath, "{}");
            }
            catch (Exception ex)
            {
                Log.LogException(ex, true, $"Failed to save JSON settings file. '${filepath}'");
            }

            // return fail
            return false;
        }
    }
}
