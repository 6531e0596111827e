namespace Brimelio.Manager.Plugins.BlueZonePlugin.Properties {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Brimelio.Manager.Plugins.BlueZonePlugin.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all
        ///   resource lookups using this strongly typed resource class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        internal static string AssociatePrinterValue {
            get {
                return ResourceManager.GetString("AssociatePrinterValue", resourceCulture);
            }
        }

        internal static string AssociateSessionValue {
            get {
                return ResourceManager.GetString("AssociateSessionValue", resourceCulture);
            }
        }
        
        internal static string AutoCloseValue {
            get {
                return ResourceManager.GetString("AutoCloseValue", resourceCulture);
            }
        }
        
        internal static string AutoConnectValue {
            get {
                return ResourceManager.GetString("AutoConnectValue", resourceCulture);
            }
        }
        
        internal static string AutoReconnectValue {
            get {
                return ResourceManager.GetString("AutoReconnectValue", resourceCulture);
            }
        }
        
        internal static string BackupConnectionNameValue {
            get {
                return ResourceManager.GetString("BackupConnectionNameValue", resourceCulture);
            }
        }
        
        internal static string BlueZoneInstallationKey {
            get {
                return ResourceManager.GetString("BlueZoneInstallationKey", resourceCulture);
            }
        }
        
        internal static string BlueZoneKey {
            get {
                return ResourceManager.GetString("BlueZoneKey", resourceCulture);
            }
        }
        
        internal static string BlueZoneRemovedKey {
            get {
                return ResourceManager.GetString("BlueZoneRemovedKey", resourceCulture);
            }
        }
        
        internal static string BlueZoneTemplates {
            get {
                return ResourceManager.GetString("BlueZoneTemplates", resourceCulture);
            }
        }
        
        internal static string BlueZoneUserConfigKey {
            get {
                return ResourceManager.GetString("BlueZoneUserConfigKey", resourceCulture);
            }
        }
        
        internal static string BypassFirewallValue {
            get {
                return ResourceManager.GetString("BypassFirewallValue", resourceCulture);
            }
        }
        
        internal static System.Drawing.Icon bzad16 {
            get {
                object obj = ResourceManager.GetObject("bzad16", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        internal static System.Drawing.Icon bzad32 {
            get {
                object obj = ResourceManager.GetObject("bzad32", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        internal static System.Drawing.Icon bzad32_alt {
            get {
                object obj = ResourceManager.GetObject("bzad32_alt", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        internal static System.Drawing.Icon bzap16 {
            get {
                object obj = ResourceManager.GetObject("bzap16", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        internal static System.Drawing.Icon bzap32 {
            get {
                object obj = ResourceManager.GetObject("bzap32", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        internal static System.Drawing.Icon bzap32_alt {
            get {
                object obj = ResourceManager.GetObject("bzap32_alt", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        internal static string BzIDisplaySettingsJS {
            get {
                return ResourceManager.GetString("BzIDisplaySettingsJS", resourceCulture);
            }
        }
        
        internal static string BzIPrinterSettingsJS {
            get {
                return ResourceManager.GetString("BzIPrinterSettingsJS", resourceCulture);
            }
        }
        
        internal static string BzISeriesConfigFile {
            get {
                return ResourceManager.GetString("BzISeriesConfigFile", resourceCulture);
            }
        }
        
        internal static string ClientRegistrationKey {
            get {
                return ResourceManager.GetString("ClientRegistrationKey", resourceCulture);
            }
        }
        
        internal static string ConnectionNameValue {
            get {
                return ResourceManager.GetString("ConnectionNameValue", resourceCulture);
            }
        }
        
        internal static string ConnectionSubkey {
            get {
                return ResourceManager.GetString("ConnectionSubkey", resourceCulture);
            }
        }
        
        internal static string ConnectionTimerValue {
            get {
                return ResourceManager.GetString("ConnectionTimerValue", resourceCulture);
            }
        }
        
        internal static string ConnectRetryValue {
            get {
                return ResourceManager.GetString("ConnectRetryValue", resourceCulture);
            }
        }
        
        internal static string CreateDesktopShortcutValue {
            get {
                return ResourceManager.GetString("CreateDesktopShortcutValue", resourceCulture);
            }
        }
        
        internal static string CustomTerminalValue {
            get {
                return ResourceManager.GetString("CustomTerminalValue", resourceCulture);
            }
        }
        
        internal static string DefaultModelTypeValue {
            get {
                return ResourceManager.GetString("DefaultModelTypeValue", resourceCulture);
            }
        }
        
        internal static string EnableTN5250EValue {
            get {
                return ResourceManager.GetString("EnableTN5250EValue", resourceCulture);
            }
        }
        
        internal static string HostAddressValue {
            get {
                return ResourceManager.GetString("HostAddressValue", resourceCulture);
            }
        }
        
        internal static string HostCodePageValue {
            get {
                return ResourceManager.GetString("HostCodePageValue", resourceCulture);
            }
        }
        
        internal static string HostsSubkey {
            get {
                return ResourceManager.GetString("HostsSubkey", resourceCulture);
            }
        }
        
        internal static string IgnoreTransparentDataValue {
            get {
                return ResourceManager.GetString("IgnoreTransparentDataValue", resourceCulture);
            }
        }
        
        internal static string InstallationDirectoryValue {
            get {
                return ResourceManager.GetString("InstallationDirectoryValue", resourceCulture);
            }
        }
        
        internal static string iSeriesDisplayExe {
            get {
                return ResourceManager.GetString("iSeriesDisplayExe", resourceCulture);
            }
        }
        
        internal static string iSeriesDisplayKeyBase {
            get {
                return ResourceManager.GetString("iSeriesDisplayKeyBase", resourceCulture);
            }
        }
        
        internal static string iSeriesDisplayTemplate {
            get {
                return ResourceManager.GetString("iSeriesDisplayTemplate", resourceCulture);
            }
        }
        
        internal static string iSeriesPrinterExe {
            get {
                return ResourceManager.GetString("iSeriesPrinterExe", resourceCulture);
            }
        }
        
        internal static string iSeriesPrinterKeyBase {
            get {
                return ResourceManager.GetString("iSeriesPrinterKeyBase", resourceCulture);
            }
        }
        
        internal static string iSeriesPrinterTemplate {
            get {
                return ResourceManager.GetString("iSeriesPrinterTemplate", resourceCulture);
            }
        }
        
        internal static string LuNameValue {
            get {
                return ResourceManager.GetString("LuNameValue", resourceCulture);
            }
        }
        
        internal static string MaxRetriesValue {
            get {
                return ResourceManager.GetString("MaxRetriesValue", resourceCulture);
            }
        }
        
        internal static string MruPrefix {
            get {
                return ResourceManager.GetString("MruPrefix", resourceCulture);
            }
        }
        
        internal static string PluginInstallationKey {
            get {
                return ResourceManager.GetString("PluginInstallationKey", resourceCulture);
            }
        }
        
        internal static string ProcessHorizontalTabsValue {
            get {
                return ResourceManager.GetString("ProcessHorizontalTabsValue", resourceCulture);
            }
        }
        
        internal static string ProfileModeValue {
            get {
                return ResourceManager.GetString("ProfileModeValue", resourceCulture);
            }
        }
        
        internal static string PromptDisconnectValue {
            get {
                return ResourceManager.GetString("PromptDisconnectValue", resourceCulture);
            }
        }
        
        internal static string ReconnectWaitValue {
            get {
                return ResourceManager.GetString("ReconnectWaitValue", resourceCulture);
            }
        }
        
        internal static string RetrieveHelpTextValue {
            get {
                return ResourceManager.GetString("RetrieveHelpTextValue", resourceCulture);
            }
        }
        
        internal static string RetryIntervalValue {
            get {
                return ResourceManager.GetString("RetryIntervalValue", resourceCulture);
            }
        }
        
        internal static string SessionSubkey {
            get {
                return ResourceManager.GetString("SessionSubkey", resourceCulture);
            }
        }
        
        internal static string SmartUpdatesValue {
            get {
                return ResourceManager.GetString("SmartUpdatesValue", resourceCulture);
            }
        }
        
        internal static string TcpPortValue {
            get {
                return ResourceManager.GetString("TcpPortValue", resourceCulture);
            }
        }
        
        internal static string TemplateFileName {
            get {
                return ResourceManager.GetString("TemplateFileName", resourceCulture);
            }
        }
        
        internal static string TerminalModelValue {
            get {
                return ResourceManager.GetString("TerminalModelValue", resourceCulture);
            }
        }
        
        internal static string TerminalTypeValue {
            get {
                return ResourceManager.GetString("TerminalTypeValue", resourceCulture);
            }
        }
        
        internal static string TypeAheadValue {
            get {
                return ResourceManager.GetString("TypeAheadValue", resourceCulture);
            }
        }
        
        internal static string UnbindEojValue {
            get {
                return ResourceManager.GetString("UnbindEojValue", resourceCulture);
            }
        }
        
        internal static string UserProfileVar {
            get {
                return ResourceManager.GetString("UserProfileVar", resourceCulture);
            }
        }
    }
}
