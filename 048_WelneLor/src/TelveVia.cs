using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.ServiceProcess;
using System.Windows;
using Brimelio.Manager.Logging;
using Brimelio.Manager.Settings;
using Brimelio.Manager.Toolkit;
using Microsoft.Win32;

namespace WelneLor {
    /// <summary>
    /// The settings of the four components (manager server Ms, manager console Mc, secure connector Cc, web console Wc)
    /// and the Trust Center (Tc) as the window binds them. Values are read from MgrSettings, ConsoleSettings,
    /// WebConsoleSettings, ShareSettings and the components' registry keys, and written back by the Save methods.
    /// Setting a value marks its component (and a port its own XxxPortHasChanged flag) as changed.
    /// </summary>
    public class TelveVia : INotifyPropertyChanged, ICloneable {
        public const string MS_SERVICE = "telveNiaMgr", CC_SERVICE = "MgrWsRelay", TC_SERVICE = "TzTrustCenter";
        private const string REG_WEB_CONSOLE_KEY = @"SOFTWARE\telveNia\MgrWebConsole", REG_TC_KEY = @"SOFTWARE\telveNia\TrustCenter";
        private const string REG_SA_KEY_VALUE = "SaKey";
        /// <summary>Secure connector properties and their value names in the relay's registry key (those of its setup tool where it has them).</summary>
        private static readonly Dictionary<string, string> CcRegNames = new Dictionary<string, string> {
            ["CcPort"] = "Port", ["CcMgrHost"] = "ManagerAddress", ["CcMgrPort"] = "ManagerPort", ["CcMgrHistory"] = "ManagerHistory",
            ["CcWcAddress"] = "WebConsoleAddress", ["CcWcPort"] = "WebConsolePort", ["CcWcHistory"] = "WebConsoleHistory",
            ["CcWcDisableExternal"] = "DisableExternalWebConsole", ["CcWcEnableInternal"] = "EnableInternalWebConsole", ["CcWcInternalPort"] = "InternalWebConsolePort",
            ["CcLoggingLevel"] = "LoggingLevel", ["CcAllowTls1"] = "AllowTls1", ["CcAllowTls11"] = "AllowTls11", ["CcDisableWeakCiphers"] = "DisableWeakCiphers",
            ["CcEnableOnDemandPort"] = "EnableOnDemandPort", ["CcOnDportStart"] = "OnDemandPortStart", ["CcOnDportCount"] = "OnDemandPortCount",
            ["CcOnDtimeout"] = "OnDemandPortTimeout", ["CcEnableCAA"] = "EnableCAA", ["CcRelayCode"] = MgrSettings.REG_WSRELAY_CODE_VALUE,
        };
        /// <summary>Web console values its own settings class doesn't hold, in its registry key (the site port as the web setup tool names it).</summary>
        private static readonly Dictionary<string, string> WcRegNames = new Dictionary<string, string> {
            ["WcPort"] = "WebPort", ["WcMgrHistory"] = "WebMgrHistory", ["WcCcUseCustom"] = "WebCcUseCustom", ["WcCcHost"] = "WebCcHost", ["WcCcPort"] = "WebCcPort", ["WcCcHistory"] = "WebCcHistory",
        };
        private static readonly HashSet<string> Bools = new HashSet<string> { "CcWcDisableExternal", "CcWcEnableInternal", "CcAllowTls1", "CcAllowTls11", "CcDisableWeakCiphers", "CcEnableOnDemandPort", "CcEnableCAA", "WcCcUseCustom" };

        private Dictionary<string, object> values = new Dictionary<string, object>();
        private bool loading;

        public event PropertyChangedEventHandler PropertyChanged;

        public TelveVia() {
            loading = true;
            try { Load(); }
            finally { loading = false; }
        }

        private TelveVia( TelveVia other ) {
            values = new Dictionary<string, object>( other.values );
            MsMgrSettings = other.MsMgrSettings; McSettings = other.McSettings; WcSettings = other.WcSettings; MgrShareSettings = other.MgrShareSettings;
        }

        public object Clone() => new TelveVia( this );

        public TelveVia Copy() => new TelveVia( this );

        private T Get<T>( T def = default, [CallerMemberName] string name = null ) => values.TryGetValue( name, out var v ) && v is T t ? t : def;

        private void Set( object value, [CallerMemberName] string name = null ) {
            if( values.TryGetValue( name, out var old ) && Equals( old, value ) ) return;
            values[name] = value;
            if( !loading && !new[] { "HasChanged", "HasTested", "IsInstalled", "Status", "Match" }.Any( name.EndsWith ) ) {
                string component = name.StartsWith( "ImageStore" ) ? "ImageStore" : name.StartsWith( "Tc" ) ? "Tcc" : name.Substring( 0, 2 );
                values[component + "HasChanged"] = true;
                if( name.EndsWith( "Port" ) ) values[name + "HasChanged"] = true;
            }
            PropertyChanged?.Invoke( this, new PropertyChangedEventArgs( name ) );
            if( name.StartsWith( "ImageStorePassword" ) ) PropertyChanged?.Invoke( this, new PropertyChangedEventArgs( nameof( ImageStorePasswordConfirmWarning ) ) );
        }

        // Installed components and their package versions: HKLM\...\telveNia Manager\Components holds one value per component.
        private static string ComponentVersion( string component ) {
            using( var key = Registry.LocalMachine.OpenSubKey( MgrSettings.REG_INSTALLATION_KEY + "\\" + MgrSettings.REG_COMPONENTS_SUBKEY ) )
                return key?.GetValue( component )?.ToString();
        }

        private static RegistryKey OpenKey( string path, bool write ) => write ? Registry.LocalMachine.CreateSubKey( path ) : Registry.LocalMachine.OpenSubKey( path );

        private void Load() {
            MsPackageVersion = ComponentVersion( MgrSettings.REG_MGR_SERVER_INSTALLED_VALUE );
            McPackageVersion = ComponentVersion( "Console" );
            CcPackageVersion = ComponentVersion( MgrSettings.REG_MGR_WS_RELAY_INSTALLED_VALUE );
            WcPackageVersion = ComponentVersion( "WebConsole" );
            TccIsInstalled = ComponentVersion( "TrustCenter" ) != null;
            MainAppPath = MsInstallationPath = MgrSettings.Instance.InstallationPath;

            MsMgrSettings = MgrSettings.Instance;
            MsNetAdapters = NetAdapter.Enumerate();
            MsSelectedNetAdapterId = MsMgrSettings.SelectedNetAdapter?.Id;
            MsRemotingPort = MsMgrSettings.RemotingPort;
            MsWsRelayCode = MsMgrSettings.WsRelayCode.ToString();
            MsDiscoveryTimeoutSeconds = MsMgrSettings.DiscoveryTimeout / 1000;
            MsDiscoveryBroadcast = MsMgrSettings.DiscoveryBroadcast;
            MsICMPDiscovery = MsMgrSettings.ICMPDiscovery;
            MsICMPDiscoveryTimeout = MsMgrSettings.ICMPDiscoveryTimeout;
            MsTCPDiscovery = MsMgrSettings.TCPDiscovery;
            MsAutoDiscovery = MsMgrSettings.AutoDiscovery;
            MsDiscoveryIntervalSeconds = MsMgrSettings.DiscoveryInterval / 1000;
            MsHideGroupedRootClientEntries = MsMgrSettings.HideGroupedRootClientEntries;
            MsAgentRpcTimeoutSeconds = MsMgrSettings.AgentRpcTimeout / 1000;
            MsWOLPort = MsMgrSettings.WOLPort;
            MsBootServerEnabled = MsMgrSettings.BootServerEnabled;
            MsTFTPHost = MsMgrSettings.TFTPHost;
            MsTFTPServerEnabled = MsMgrSettings.TFTPServerEnabled;
            MsTFTPRootPath = MsMgrSettings.TFTPRootPath;
            MsTFTPTimeoutSeconds = MsMgrSettings.TFTPTimeoutSeconds;
            MsTFTPMtu = MsMgrSettings.TFTPMtu;
            MsTFTPAllowWrite = MsMgrSettings.TFTPAllowWrite;
            MsTFTPAllowOverwrite = MsMgrSettings.TFTPAllowOverwrite;
            MsLoggingLevel = MsMgrSettings.LoggingLevel;
            MsBypassProxy = MsMgrSettings.BypassProxy;
            MsAllowTls1 = MsMgrSettings.AllowTls1;
            MsAllowTls11 = MsMgrSettings.AllowTls11;
            MsFwTimeoutMinutes = MsMgrSettings.FwUpdateTimeout / 60000;

            MgrShareSettings = ShareSettings.Instance;
            ImageStoreSharePath = MgrShareSettings.SharePath;
            ImageStoreUsername = MgrShareSettings.FullUsername;
            ImageStorePassword = ImageStorePasswordConfirm = MgrShareSettings.Password;
            ImageStoreHasTested = MgrShareSettings.ShareAccessible;

            McSettings = ConsoleSettings.Instance;
            McMgrHost = McSettings.Host;
            McMgrHistory = McSettings.History;
            McMgrPort = McSettings.Port;
            McRefreshIntervalSeconds = McSettings.RefreshInterval / 1000;
            McShowClientConfig = McSettings.ShowConfigView;

            using( var key = OpenKey( MgrSettings.REG_WSRELAY_KEY, false ) )
                foreach( var name in CcRegNames )
                    FromRegistry( key, name.Key, name.Value );
            CheckForMissingCcValues();

            WcSettings = WebConsoleSettings.Instance;
            WcMgrHost = WcSettings.MgrHost;
            WcMgrPort = WcSettings.MgrPort;
            WcIPMaxFailedAttempts = WcSettings.MaxFailedAttemptsFromAddress;
            WcUserMaxFailedAttempts = WcSettings.MaxFailedAttemptsWithName;
            WcIPLockTimeMinutes = WcSettings.AddressLockoutTime / 60000;
            WcUserLockTimeMinutes = WcSettings.UserLockoutTime / 60000;
            WcPrivateActivityTimerMinutes = WcSettings.PrivateActivityTimeout;
            WcPublicActivityTimerMinutes = WcSettings.PublicActivityTimeout;
            WcPort = 32555;
            using( var key = OpenKey( REG_WEB_CONSOLE_KEY, false ) )
                foreach( var name in WcRegNames )
                    FromRegistry( key, name.Key, name.Value );
        }

        /// <summary>Takes a registry value into the property of that name: DWords to bool or Level where the property is one.</summary>
        private void FromRegistry( RegistryKey key, string property, string valueName ) {
            var value = key?.GetValue( valueName );
            if( value != null )
                values[property] = Bools.Contains( property ) ? Convert.ToInt32( value ) != 0 : property.EndsWith( "LoggingLevel" ) ? (Level)Convert.ToInt32( value ) : value;
        }

        private void ToRegistry( RegistryKey key, string property, string valueName ) {
            if( !values.TryGetValue( property, out var value ) || value == null ) return;
            if( value is bool || value is Level ) key.SetValue( valueName, Convert.ToInt32( value ), RegistryValueKind.DWord );
            else key.SetValue( valueName, value );
        }

        /// <summary>Fills in the secure connector values its registry key doesn't have with their defaults.</summary>
        public void CheckForMissingCcValues() {
            bool wasLoading = loading;
            loading = true;
            if( CcPort == 0 ) CcPort = 443;
            if( string.IsNullOrEmpty( CcMgrHost ) ) CcMgrHost = "localhost";
            if( CcMgrPort == 0 ) CcMgrPort = MgrSettings.DEF_REMOTING_PORT;
            if( string.IsNullOrEmpty( CcWcAddress ) ) CcWcAddress = "localhost";
            if( CcWcPort == 0 ) CcWcPort = 32555;
            if( CcWcInternalPort == 0 ) CcWcInternalPort = 8080;
            if( CcOnDportCount == 0 ) CcOnDportCount = 100;
            if( CcOnDportStart == 0 ) CcOnDportStart = 50000;
            if( CcOnDtimeout == 0 ) CcOnDtimeout = 60;
            if( !values.ContainsKey( "CcLoggingLevel" ) ) CcLoggingLevel = Level.Warning;
            if( CcMgrHistory == null ) CcMgrHistory = new[] { CcMgrHost };
            if( CcWcHistory == null ) CcWcHistory = new[] { CcWcAddress };
            if( string.IsNullOrEmpty( CcRelayCode ) ) CcRelayCode = MsWsRelayCode;
            loading = wasLoading;
        }

        // ---- Manager server
        public MgrSettings MsMgrSettings { get; private set; }
        public bool MsIsInstalled => MsPackageVersion != null;
        public string MsPackageVersion { get => Get<string>(); set => Set( value ); }
        public string MsInstallationPath { get => Get<string>(); set => Set( value ); }
        public string MainAppPath { get => Get<string>(); set => Set( value ); }
        public List<NetAdapter> MsNetAdapters { get => Get<List<NetAdapter>>(); set => Set( value ); }
        public string MsSelectedNetAdapterId { get => Get<string>(); set => Set( value ); }
        public int MsRemotingPort { get => Get<int>(); set => Set( value ); }
        public string MsWsRelayCode { get => Get<string>(); set => Set( value ); }
        public int MsDiscoveryTimeoutSeconds { get => Get<int>(); set => Set( value ); }
        public bool MsDiscoveryBroadcast { get => Get<bool>(); set => Set( value ); }
        public bool MsICMPDiscovery { get => Get<bool>(); set => Set( value ); }
        public int MsICMPDiscoveryTimeout { get => Get<int>(); set => Set( value ); }
        public bool MsTCPDiscovery { get => Get<bool>(); set => Set( value ); }
        public bool MsAutoDiscovery { get => Get<bool>(); set => Set( value ); }
        public int MsDiscoveryIntervalSeconds { get => Get<int>(); set => Set( value ); }
        public bool MsHideGroupedRootClientEntries { get => Get<bool>(); set => Set( value ); }
        public int MsAgentRpcTimeoutSeconds { get => Get<int>(); set => Set( value ); }
        public int MsWOLPort { get => Get<int>(); set => Set( value ); }
        public bool MsBootServerEnabled { get => Get<bool>(); set => Set( value ); }
        public string MsTFTPHost { get => Get<string>(); set => Set( value ); }
        public bool MsTFTPServerEnabled { get => Get<bool>(); set => Set( value ); }
        public string MsTFTPRootPath { get => Get<string>(); set => Set( value ); }
        public int MsTFTPTimeoutSeconds { get => Get<int>(); set => Set( value ); }
        public int MsTFTPMtu { get => Get<int>(); set => Set( value ); }
        public bool MsTFTPAllowWrite { get => Get<bool>(); set => Set( value ); }
        public bool MsTFTPAllowOverwrite { get => Get<bool>(); set => Set( value ); }
        public Level MsLoggingLevel { get => Get<Level>(); set => Set( value ); }
        public bool MsBypassProxy { get => Get<bool>(); set => Set( value ); }
        public bool MsAllowTls1 { get => Get<bool>(); set => Set( value ); }
        public bool MsAllowTls11 { get => Get<bool>(); set => Set( value ); }
        public int MsFwTimeoutMinutes { get => Get<int>(); set => Set( value ); }
        public bool MsHasChanged { get => Get<bool>(); set => Set( value ); }
        public bool MsIsServiceRunning => IsServiceRunning( MS_SERVICE );
        /// <summary>Image transfers in progress: the established connections to the manager's remoting port.</summary>
        public int ClientsInTransferCount => IPGlobalProperties.GetIPGlobalProperties().GetActiveTcpConnections().Count( c => c.LocalEndPoint.Port == MsRemotingPort && c.State == TcpState.Established );
        public IEnumerable<object> MsLogItems => LogItems;
        public IEnumerable<object> CcLogItems => LogItems;
        private static IEnumerable<object> LogItems => EnumHelper.GetValues<Level>().Select( l => new { Display = l.GetName(), Value = l } ).ToList();

        public bool MsSaveSettings() {
            var s = MsMgrSettings;
            s.SelectedNetAdapter = NetAdapter.GetNetworkAdapter( MsSelectedNetAdapterId ) ?? s.SelectedNetAdapter;
            s.RemotingPort = MsRemotingPort;
            s.DiscoveryTimeout = MsDiscoveryTimeoutSeconds * 1000;
            s.DiscoveryBroadcast = MsDiscoveryBroadcast;
            s.ICMPDiscovery = MsICMPDiscovery;
            s.ICMPDiscoveryTimeout = MsICMPDiscoveryTimeout;
            s.TCPDiscovery = MsTCPDiscovery;
            s.AutoDiscovery = MsAutoDiscovery;
            s.DiscoveryInterval = MsDiscoveryIntervalSeconds * 1000;
            s.HideGroupedRootClientEntries = MsHideGroupedRootClientEntries;
            s.AgentRpcTimeout = MsAgentRpcTimeoutSeconds * 1000;
            s.WOLPort = MsWOLPort;
            s.BootServerEnabled = MsBootServerEnabled;
            s.TFTPHost = MsTFTPHost;
            s.TFTPServerEnabled = MsTFTPServerEnabled;
            s.TFTPRootPath = MsTFTPRootPath;
            s.TFTPTimeoutSeconds = MsTFTPTimeoutSeconds;
            s.TFTPMtu = MsTFTPMtu;
            s.TFTPAllowWrite = MsTFTPAllowWrite;
            s.TFTPAllowOverwrite = MsTFTPAllowOverwrite;
            s.LoggingLevel = MsLoggingLevel;
            s.BypassProxy = MsBypassProxy;
            s.AllowTls1 = MsAllowTls1;
            s.AllowTls11 = MsAllowTls11;
            s.FwUpdateTimeout = MsFwTimeoutMinutes * 60000;
            return s.Save();
        }

        public void MsRestartService() => RestartService( MS_SERVICE );

        // ---- Image store (the manager's network share)
        public ShareSettings MgrShareSettings { get; private set; }
        public string ImageStoreSharePath { get => Get<string>(); set => Set( value ); }
        public string ImageStoreUsername { get => Get<string>(); set => Set( value ); }
        public string ImageStorePassword { get => Get<string>(); set => Set( value ); }
        public string ImageStorePasswordConfirm { get => Get<string>(); set => Set( value ); }
        public Visibility ImageStorePasswordConfirmWarning => ImageStorePassword == ImageStorePasswordConfirm ? Visibility.Hidden : Visibility.Visible;
        public bool ImageStoreHasChanged { get => Get<bool>(); set => Set( value ); }
        public bool ImageStoreHasTested { get => Get<bool>(); set => Set( value ); }

        public bool MsSaveImageStoreSettings() {
            try {
                MgrShareSettings.SharePath = ImageStoreSharePath?.Trim();
                MgrShareSettings.FullUsername = ImageStoreUsername?.Trim();
                MgrShareSettings.Password = ImageStorePassword;
                MgrShareSettings.Save();
                return true;
            }
            catch( Exception e ) {
                Log.LogException( e, false );
                return false;
            }
        }

        // ---- Manager console
        internal ConsoleSettings McSettings { get; private set; }
        public bool McIsInstalled => McPackageVersion != null;
        public string McPackageVersion { get => Get<string>(); set => Set( value ); }
        public string McMgrHost { get => Get<string>(); set => Set( value ); }
        public string[] McMgrHistory { get => Get<string[]>(); set => Set( value ); }
        public int McMgrPort { get => Get<int>(); set => Set( value ); }
        public int McRefreshIntervalSeconds { get => Get<int>(); set => Set( value ); }
        public bool McShowClientConfig { get => Get<bool>(); set => Set( value ); }
        public bool McHasChanged { get => Get<bool>(); set => Set( value ); }

        public void McSaveSettings() {
            McSettings.Host = McMgrHost;
            McSettings.History = McMgrHistory;
            McSettings.Port = McMgrPort;
            McSettings.RefreshInterval = McRefreshIntervalSeconds * 1000;
            McSettings.ShowConfigView = McShowClientConfig;
            McSettings.Save();
            McSettings.SaveHistory( McMgrHistory );
        }

        // ---- Secure connector (the relay service)
        public bool CcIsInstalled => CcPackageVersion != null;
        public string CcPackageVersion { get => Get<string>(); set => Set( value ); }
        public int CcPort { get => Get<int>(); set => Set( value ); }
        public string CcRelayCode { get => Get<string>(); set => Set( value ); }
        public Level CcLoggingLevel { get => Get<Level>(); set => Set( value ); }
        public string CcWcAddress { get => Get<string>(); set => Set( value ); }
        public string[] CcWcHistory { get => Get<string[]>(); set => Set( value ); }
        public int CcWcPort { get => Get<int>(); set => Set( value ); }
        public bool CcWcDisableExternal { get => Get<bool>(); set => Set( value ); }
        public bool CcWcEnableInternal { get => Get<bool>(); set => Set( value ); }
        public int CcWcInternalPort { get => Get<int>(); set => Set( value ); }
        public string CcMgrHost { get => Get<string>(); set => Set( value ); }
        public string[] CcMgrHistory { get => Get<string[]>(); set => Set( value ); }
        public int CcMgrPort { get => Get<int>(); set => Set( value ); }
        public bool CcAllowTls1 { get => Get<bool>(); set => Set( value ); }
        public bool CcAllowTls11 { get => Get<bool>(); set => Set( value ); }
        public bool CcDisableWeakCiphers { get => Get<bool>(); set => Set( value ); }
        public bool CcEnableOnDemandPort { get => Get<bool>(); set => Set( value ); }
        public int CcOnDportStart { get => Get<int>(); set => Set( value ); }
        public int CcOnDportCount { get => Get<int>(); set => Set( value ); }
        public int CcOnDtimeout { get => Get<int>(); set => Set( value ); }
        public bool CcEnableCAA { get => Get<bool>(); set => Set( value ); }
        public bool CcHasChanged { get => Get<bool>(); set => Set( value ); }
        public bool CcPortHasChanged { get => Get<bool>(); set => Set( value ); }
        public bool CcWcInternalPortHasChanged { get => Get<bool>(); set => Set( value ); }

        public bool CcSaveSettings() {
            try {
                using( var key = OpenKey( MgrSettings.REG_WSRELAY_KEY, true ) )
                    foreach( var name in CcRegNames )
                        ToRegistry( key, name.Key, name.Value );
                return true;
            }
            catch( Exception e ) {
                Log.LogException( e, false );
                return false;
            }
        }

        public bool CcIsServiceRunning() => IsServiceRunning( CC_SERVICE );

        public void CcRestartService() => RestartService( CC_SERVICE );

        /// <summary>The relay starts with the user session: a shortcut to it in the common Startup folder.</summary>
        public void CcCreateStartupFolderShortcut() =>
            CreateShortcut( Environment.SpecialFolder.CommonStartup, "telveNia Secure Connector", Path.Combine( MsInstallationPath ?? "", "MgrWsRelay.exe" ), "" );

        // ---- Web console
        internal WebConsoleSettings WcSettings { get; private set; }
        public bool WcIsInstalled => WcPackageVersion != null;
        public string WcPackageVersion { get => Get<string>(); set => Set( value ); }
        public int WcPort { get => Get<int>(); set => Set( value ); }
        public int WcIPMaxFailedAttempts { get => Get<int>(); set => Set( value ); }
        public int WcUserMaxFailedAttempts { get => Get<int>(); set => Set( value ); }
        public int WcIPLockTimeMinutes { get => Get<int>(); set => Set( value ); }
        public int WcUserLockTimeMinutes { get => Get<int>(); set => Set( value ); }
        public int WcPrivateActivityTimerMinutes { get => Get<int>(); set => Set( value ); }
        public int WcPublicActivityTimerMinutes { get => Get<int>(); set => Set( value ); }
        public string WcMgrHost { get => Get<string>(); set => Set( value ); }
        public string[] WcMgrHistory { get => Get<string[]>(); set => Set( value ); }
        public int WcMgrPort { get => Get<int>(); set => Set( value ); }
        public bool WcCcUseCustom { get => Get<bool>(); set => Set( value ); }
        public string WcCcHost { get => Get<string>(); set => Set( value ); }
        public string[] WcCcHistory { get => Get<string[]>(); set => Set( value ); }
        public int WcCcPort { get => Get<int>(); set => Set( value ); }
        public bool WcHasChanged { get => Get<bool>(); set => Set( value ); }
        public bool WcPortHasChanged { get => Get<bool>(); set => Set( value ); }

        /// <summary>Writes the web console's settings where WebConsoleSettings.Load reads them: its registry key on Windows, else its JSON file.</summary>
        public void WcSaveSettings() {
            WcSettings.MgrHost = WcMgrHost;
            WcSettings.MgrPort = WcMgrPort;
            WcSettings.MaxFailedAttemptsFromAddress = WcIPMaxFailedAttempts;
            WcSettings.MaxFailedAttemptsWithName = WcUserMaxFailedAttempts;
            WcSettings.AddressLockoutTime = WcIPLockTimeMinutes * 60000;
            WcSettings.UserLockoutTime = WcUserLockTimeMinutes * 60000;
            WcSettings.PrivateActivityTimeout = WcPrivateActivityTimerMinutes;
            WcSettings.PublicActivityTimeout = WcPublicActivityTimerMinutes;
            using( var key = OpenKey( REG_WEB_CONSOLE_KEY, true ) ) {
                if( RuntimeInformation.IsOSPlatform( OSPlatform.Windows ) ) {
                    key.SetValue( "WebMgrHost", WcMgrHost );
                    key.SetValue( "WebMgrPort", WcMgrPort, RegistryValueKind.DWord );
                    key.SetValue( "WebAddressLockoutTime", WcSettings.AddressLockoutTime, RegistryValueKind.DWord );
                    key.SetValue( "WebUserLockoutTime", WcSettings.UserLockoutTime, RegistryValueKind.DWord );
                    key.SetValue( "WebMaxFailedAttemptsFromAddress", WcIPMaxFailedAttempts, RegistryValueKind.DWord );
                    key.SetValue( "WebMaxFailedAttemptsWithName", WcUserMaxFailedAttempts, RegistryValueKind.DWord );
                    key.SetValue( "WebPrivateActivityTimeout", WcPrivateActivityTimerMinutes, RegistryValueKind.DWord );
                    key.SetValue( "WebPublicActivityTimeout", WcPublicActivityTimerMinutes, RegistryValueKind.DWord );
                }
                else
                    File.WriteAllText( WebConsoleSettings.DEFAULT_OUT_FILEPATH, WcSettings.ToJson() );
                foreach( var name in WcRegNames )
                    ToRegistry( key, name.Key, name.Value );
            }
        }

        /// <summary>The web console site's port: kept with its settings, where its host reads it at start.</summary>
        public void WcSetSitePort() {
            using( var key = OpenKey( REG_WEB_CONSOLE_KEY, true ) )
                key.SetValue( WcRegNames["WcPort"], WcPort, RegistryValueKind.DWord );
        }

        public void WcCreateDesktopShortcut() => CreateShortcut( Environment.SpecialFolder.CommonDesktopDirectory, "telveNia Web Console", WebConsoleUrl, "" );

        public void WcCreateStartupFolderShortcut() {
            if( CcIsInstalled && CcWcEnableInternal )
                CreateShortcut( Environment.SpecialFolder.CommonStartup, "telveNia Web Console", WebConsoleUrl, "" );
        }

        private string WebConsoleUrl => CcIsInstalled && CcWcEnableInternal ? $"http://localhost:{CcWcInternalPort}/" : $"http://localhost:{WcPort}/";

        // ---- Trust Center
        public bool TccIsInstalled { get => Get<bool>(); set => Set( value ); }
        public string TcPassword { get => Get( "" ); set => Set( value ); }
        public string TcTempPassword { get => Get( "" ); set => Set( value ); }
        public bool TccHasChanged { get => Get<bool>(); set => Set( value ); }
        public bool TccPasswordsMatch { get => Get( true ); set { Set( value ); PropertyChanged?.Invoke( this, new PropertyChangedEventArgs( nameof( TccPasswordConfirmWarning ) ) ); } }
        public Visibility TccPasswordConfirmWarning => TccPasswordsMatch ? Visibility.Hidden : Visibility.Visible;
        public string TccServiceStatus { get => Get( "" ); set => Set( value ); }

        /// <summary>True while the Trust Center holds a session (SA) key.</summary>
        public bool IsSessionKeyPresent() {
            using( var key = OpenKey( REG_TC_KEY, false ) )
                return !string.IsNullOrEmpty( key?.GetValue( REG_SA_KEY_VALUE ) as string );
        }

        /// <summary>Hands the Trust Center its initial and new password (encrypted) in its registry key.</summary>
        public bool TcSaveSettings() {
            try {
                using( var key = OpenKey( REG_TC_KEY, true ) ) {
                    key.SetValue( "InitialPassword", NxcCrypto.Encrypt( TcTempPassword ) );
                    key.SetValue( "Password", NxcCrypto.Encrypt( TcPassword ) );
                }
                return true;
            }
            catch( Exception e ) {
                Log.LogException( e, false );
                return false;
            }
        }

        public bool TcIsServiceRunning() => IsServiceRunning( TC_SERVICE );

        public void TcRestartService() => RestartService( TC_SERVICE );

        public void DeleteSaKey() {
            using( var key = OpenKey( REG_TC_KEY, true ) )
                key.DeleteValue( REG_SA_KEY_VALUE, false );
        }

        // ---- Common
        /// <summary>True when nothing on this machine listens on the TCP port.</summary>
        public bool IsPortAvailable( int port ) =>
            !IPGlobalProperties.GetIPGlobalProperties().GetActiveTcpListeners().Any( ep => ep.Port == port );

        private static bool IsServiceRunning( string name ) {
            try {
                using( var sc = new ServiceController( name ) )
                    return sc.Status == ServiceControllerStatus.Running;
            }
            catch( Exception ) {
                return false;
            }
        }

        private static void RestartService( string name ) {
            using( var sc = new ServiceController( name ) ) {
                if( sc.Status != ServiceControllerStatus.Stopped ) {
                    sc.Stop();
                    sc.WaitForStatus( ServiceControllerStatus.Stopped, TimeSpan.FromSeconds( 60 ) );
                }
                sc.Start();
                sc.WaitForStatus( ServiceControllerStatus.Running, TimeSpan.FromSeconds( 60 ) );
            }
        }

        private static void CreateShortcut( Environment.SpecialFolder folder, string name, string target, string arguments ) {
            new MgrShortcut( Path.Combine( Environment.GetFolderPath( folder ), name + WshShortcut.FILE_EXT ), target ) { Arguments = arguments }.Create();
        }
    }
}
