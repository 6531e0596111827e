// Placeholder for the plug-in's resources, which no part ships: blank images of the sizes the names tell.
namespace NxcRexecPlugin.Properties
{
    using System.Drawing;

    internal static class Resources
    {
        internal static Bitmap x1132 { get { return new Bitmap(32, 32); } }
        internal static Bitmap x1132_alt { get { return new Bitmap(32, 32); } }
    }
}
