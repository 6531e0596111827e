namespace Brimelio.Manager.Plugins.HorizonViewPlugin.Properties
{
    [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "12.0.0.0")]
    internal sealed class Settings : global::System.Configuration.ApplicationSettingsBase
    {
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));

        public Settings()
        {
        }

        public static Settings Default
        {
            get { return defaultInstance; }
        }

        [global::System.Configuration.UserScopedSetting]
        [global::System.Diagnostics.DebuggerNonUserCode]
        public global::System.Collections.Specialized.StringCollection ServerHistory
        {
            get { return ((global::System.Collections.Specialized.StringCollection)(this["ServerHistory"])); }
            set { this["ServerHistory"] = value; }
        }
    }
}
