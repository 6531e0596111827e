// Placeholder for the plug-in's resources, which no part ships: blank images of the sizes the names tell.
namespace Brimelio.Manager.Plugins.ObderenQuestPlugin.Properties
{
    using System.Drawing;

    internal static class Resources
    {
        internal static Bitmap quest32 { get { return new Bitmap(32, 32); } }
        internal static Bitmap quest32_alt { get { return new Bitmap(32, 32); } }
        internal static Bitmap vWorkspace_banner { get { return new Bitmap(400, 70); } }
    }
}
