// Placeholder for the plug-in's resources, which no part ships: blank images of the sizes the names tell.
namespace Brimelio.Manager.Plugins.NxcRdpPlugin.Properties
{
    using System.Drawing;

    internal static class Resources
    {
        internal static Bitmap rdp32 { get { return new Bitmap(32, 32); } }
        internal static Bitmap rdp32_alt { get { return new Bitmap(32, 32); } }
    }
}
