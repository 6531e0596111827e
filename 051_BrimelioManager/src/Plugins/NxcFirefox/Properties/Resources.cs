// Placeholder for the plug-in's resources, which no part ships: blank images of the sizes the names tell.
namespace NxcFirefoxPlugin.Properties
{
    using System.Drawing;

    internal static class Resources
    {
        internal static Bitmap fx32 { get { return new Bitmap(32, 32); } }
        internal static Bitmap fx32_alt { get { return new Bitmap(32, 32); } }
    }
}
