using System.Configuration;

namespace WelneLor.Properties {
    /// <summary>The tool's user settings: HasSaved turns true once the window has saved settings.</summary>
    internal sealed class Settings : ApplicationSettingsBase {
        public static Settings Default { get; } = (Settings)Synchronized( new Settings() );

        [UserScopedSetting, DefaultSettingValue( "False" )]
        public bool HasSaved {
            get => (bool)this["HasSaved"];
            set => this["HasSaved"] = value;
        }
    }
}
