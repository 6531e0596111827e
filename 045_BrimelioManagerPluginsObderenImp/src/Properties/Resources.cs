// Placeholder for the plug-in's resources, which no part ships: blank images of the sizes the names tell,
// and the strings the code names.
namespace Brimelio.Manager.Plugins.ObderenImprivataPlugin.Properties
{
    using System.Drawing;

    internal static class Resources
    {
        internal static string V9_Name { get { return "ObderenImprivataConfig_v9"; } }
        internal static string V10_Name { get { return "ObderenImprivataConfig_v10"; } }
        internal static string V9_Platform { get { return "Linux"; } }
        internal static string V10_Platform { get { return "Linux"; } }
        internal static string Description { get { return "Imprivata OneSign"; } }
        internal static string SystemRegKey { get { return "sessions.conf\\HKEY_LOCAL_MACHINE\\Software\\XDG"; } }
        internal static Bitmap Imprivata16 { get { return new Bitmap(16, 16); } }
        internal static Bitmap Imprivata32 { get { return new Bitmap(32, 32); } }
        internal static Bitmap Imprivata32_alt { get { return new Bitmap(32, 32); } }
        internal static Bitmap Imprivata_logo { get { return new Bitmap(32, 32); } }
        internal static Bitmap panel_expand { get { return new Bitmap(16, 16); } }
        internal static Bitmap panel_close { get { return new Bitmap(16, 16); } }
    }
}
