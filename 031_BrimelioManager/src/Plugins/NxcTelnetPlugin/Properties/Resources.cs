// Placeholder for the plug-in's resources, which no part ships: blank images of the sizes the names tell.
namespace Brimelio.Manager.Plugins.NxcTelnetPlugin.Properties
{
    using System.Drawing;

    internal static class Resources
    {
        internal static Bitmap telnet32 { get { return new Bitmap(32, 32); } }
        internal static Bitmap telnet32_alt { get { return new Bitmap(32, 32); } }
    }
}
