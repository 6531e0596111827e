using System.Drawing;
using System.Drawing.Drawing2D;

namespace Brimelio.Manager.Console.Properties
{
    /// <summary>
    /// The console's images. The image files are not part of the source, so each is drawn here:
    /// the error sign is the system's, the others plain glyphs of the same size.
    /// </summary>
    internal static class Resources
    {
        internal static Bitmap error => SystemIcons.Error.ToBitmap();
        internal static Bitmap expand => Arrow(false);
        internal static Bitmap collapse => Arrow(true);
        internal static Bitmap auto_refresh => Ring(Color.SeaGreen);
        internal static Bitmap manual_refresh => Ring(Color.SteelBlue);
        internal static Bitmap small_logo_white_letters_transparent => Logo(new Size(120, 40));
        internal static Bitmap _telvenia_side_8bit => Logo(new Size(150, 300));

        private static Bitmap Arrow(bool up)
        {
            Bitmap bmp = new Bitmap(16, 16);
            using (Graphics g = Graphics.FromImage(bmp))
            {
                g.SmoothingMode = SmoothingMode.AntiAlias;
                Point[] tri = up ? new[] { new Point(3, 11), new Point(13, 11), new Point(8, 5) }
                                 : new[] { new Point(3, 5), new Point(13, 5), new Point(8, 11) };
                g.FillPolygon(Brushes.DimGray, tri);
            }
            return bmp;
        }

        private static Bitmap Ring(Color color)
        {
            Bitmap bmp = new Bitmap(16, 16);
            using (Graphics g = Graphics.FromImage(bmp))
            using (Pen pen = new Pen(color, 2))
            {
                g.SmoothingMode = SmoothingMode.AntiAlias;
                g.DrawArc(pen, 2, 2, 12, 12, 30, 300);
            }
            return bmp;
        }

        private static Bitmap Logo(Size size)
        {
            Bitmap bmp = new Bitmap(size.Width, size.Height);
            using (Graphics g = Graphics.FromImage(bmp))
            using (Brush brush = new LinearGradientBrush(new Rectangle(Point.Empty, size), Color.SteelBlue, Color.Navy, 90f))
            {
                g.FillRectangle(brush, 0, 0, size.Width, size.Height);
            }
            return bmp;
        }
    }
}
