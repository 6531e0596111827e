// Placeholder for the plug-in's resources, which no part ships: a blank image.
namespace Brimelio.Manager.Plugins.XmlConfigEditPlugin.Properties
{
    using System.Drawing;

    internal static class Resources
    {
        internal static Bitmap XmlRegEdit_32 { get { return new Bitmap(32, 32); } }
    }
}
