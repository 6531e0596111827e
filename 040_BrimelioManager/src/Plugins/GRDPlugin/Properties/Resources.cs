// Placeholder for the plug-in's resources, which no part ships: blank images of the sizes the names tell.
namespace Brimelio.Manager.Plugins.GRDPlugin.Properties
{
    using System.Drawing;

    internal static class Resources
    {
        internal static Bitmap table2_selection_row { get { return new Bitmap(32, 32); } }
    }
}
