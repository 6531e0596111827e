// Placeholder for the plug-in's resources, which no part ships: a blank image.
namespace Brimelio.Manager.Plugins.GrpDebugPlugin.Properties
{
    using System.Drawing;

    internal static class Resources
    {
        internal static Bitmap tables_row { get { return new Bitmap(32, 32); } }
    }
}
