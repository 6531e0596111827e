// Placeholder for the plug-in's resources, which no part ships: blank images of the sizes the names tell.
namespace NxcTermPropPlugin.Properties
{
    using System.Drawing;

    internal static class Resources
    {
        internal static Bitmap prop32 { get { return new Bitmap(32, 32); } }
    }
}
