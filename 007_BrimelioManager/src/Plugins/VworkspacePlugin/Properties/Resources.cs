// Placeholder for the plug-in's resources, which no part ships: blank images of the sizes the
// names tell, and the strings the code that reads them describes.
namespace Brimelio.Manager.Plugins.VworkspacePlugin.Properties
{
    using System.Drawing;

    internal static class Resources
    {
        internal static Bitmap quest32 { get { return new Bitmap(32, 32); } }
        internal static Bitmap quest32_alt { get { return new Bitmap(32, 32); } }

        /// <summary>
        /// Key under a group's registry root that marks a device with the client installed.
        /// </summary>
        internal static string ClientRegistrationKey { get { return @"Software\Brimelio\AMS\2.0\ClientPlugins\VworkspaceConfig"; } }

        /// <summary>
        /// Script for the web console's settings page; none ships.
        /// </summary>
        internal static string FarmSettingsJS { get { return string.Empty; } }

        /// <summary>
        /// Batch run on the device: loads the user's hive given as its second argument and writes
        /// the farms; the server fills in the placeholders.
        /// </summary>
        internal static string vw_settings_template
        {
            get
            {
                return "@echo off\r\nREM vWorkspace farm settings for <CURRENT_USER>\r\nREM <HKCU_REG_COMMANDS>\r\nREM <REG_COMMANDS>\r\n";
            }
        }
    }
}
