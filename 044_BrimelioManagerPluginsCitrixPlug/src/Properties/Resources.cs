// Placeholder for the plug-in's resources, which no part ships: blank images of the sizes the names tell,
// and the strings the code names.
namespace Brimelio.Manager.Plugins.CitrixPlugin.Properties
{
    using System.Drawing;

    internal static class Resources
    {
        internal static Bitmap citrix16 { get { return new Bitmap(16, 16); } }
        internal static Bitmap citrix32 { get { return new Bitmap(32, 32); } }
        internal static Bitmap citrix32_alt { get { return new Bitmap(32, 32); } }
        /// <summary>
        /// Key under a group's registry root that the server side creates when a device with the
        /// Receiver logs on, and whose presence the console reads as "client installed".
        /// </summary>
        internal static string ClientRegistrationKey { get { return "Registration\\CitrixPluginCfgServer"; } }
        /// <summary>
        /// The view script of the web console's grid; none is shipped.
        /// </summary>
        internal static string CitrixPluginServerSettingsJS { get { return ""; } }
    }
}
