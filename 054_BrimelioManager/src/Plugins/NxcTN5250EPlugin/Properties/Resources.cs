// Placeholder for the plug-in's resources, which no part ships: blank images of the sizes the names tell.
namespace Brimelio.Manager.Plugins.NxcTN5250EPlugin.Properties
{
    using System.Drawing;

    internal static class Resources
    {
        internal static Bitmap tn5250eDsp { get { return new Bitmap(32, 32); } }
        internal static Bitmap tn5250eDsp_alt { get { return new Bitmap(32, 32); } }
        internal static Bitmap tn5250ePrt { get { return new Bitmap(32, 32); } }
        internal static Bitmap tn5250ePrt_alt { get { return new Bitmap(32, 32); } }
    }
}
