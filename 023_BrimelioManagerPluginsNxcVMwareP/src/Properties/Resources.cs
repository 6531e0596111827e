// Placeholder for the plug-in's resources, which no part ships: blank images of the sizes the names tell.
namespace Brimelio.Manager.Plugins.NxcVMwarePlugin.Properties
{
    using System.Drawing;

    internal static class Resources
    {
        internal static Bitmap vm16 { get { return new Bitmap(16, 16); } }
        internal static Bitmap vm32 { get { return new Bitmap(32, 32); } }
        internal static Bitmap vm32_alt { get { return new Bitmap(32, 32); } }
    }
}
