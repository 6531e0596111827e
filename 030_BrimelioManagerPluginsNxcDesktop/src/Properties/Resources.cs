// Placeholder for the plug-in's resources, which no part ships: blank icons of the sizes the names tell.
namespace Brimelio.Manager.Plugins.NxcDesktopPlugin.Properties
{
    using System.Drawing;
    using System.IO;

    internal static class Resources
    {
        internal static Icon desk32 { get { return BlankIcon(32); } }
        internal static Icon desk32_alt { get { return BlankIcon(32); } }

        /// <summary>
        /// A transparent square icon: one 32-bit image with its header, pixels and mask.
        /// </summary>
        private static Icon BlankIcon(int size)
        {
            var ms = new MemoryStream();
            var w = new BinaryWriter(ms);
            int image = 40 + size * size * 4 + size * size / 8;
            w.Write((short)0); w.Write((short)1); w.Write((short)1);
            w.Write((byte)size); w.Write((byte)size); w.Write((short)0); w.Write((short)1); w.Write((short)32); w.Write(image); w.Write(22);
            w.Write(40); w.Write(size); w.Write(size * 2); w.Write((short)1); w.Write((short)32);
            w.Write(new byte[24 + image - 40]);
            ms.Position = 0;
            return new Icon(ms);
        }
    }
}
