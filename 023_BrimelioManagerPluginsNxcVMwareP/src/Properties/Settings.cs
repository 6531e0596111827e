// The plug-in's user settings, which no part ships: the server history of the connection form.
namespace Brimelio.Manager.Plugins.NxcVMwarePlugin.Properties
{
    using System.Configuration;

    internal sealed class Settings : ApplicationSettingsBase
    {
        private static Settings defaultInstance = (Settings)Synchronized(new Settings());

        public static Settings Default { get { return defaultInstance; } }

        [UserScopedSetting]
        public System.Collections.ArrayList ServerHistory
        {
            get { return (System.Collections.ArrayList)this["ServerHistory"]; }
            set { this["ServerHistory"] = value; }
        }
    }
}
