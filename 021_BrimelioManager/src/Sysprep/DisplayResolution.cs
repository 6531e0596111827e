using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Brimelio.Manager.Sysprep
{    
    /// <summary>
    /// A width x height pair; 0 x 0 is the unspecified resolution, shown as "&lt;Unspecified&gt;".
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(ResolutionConverter))]
    public class DisplayResolution
    {
        public const string UNSPECIFIED = "<Unspecified>";

        /// <summary>
        /// The resolutions offered for selection, smallest first.
        /// </summary>
        public static List<DisplayResolution> Resolutions
        {
            get
            {
                return new List<DisplayResolution> {
                    new DisplayResolution(640, 480), new DisplayResolution(800, 600), new DisplayResolution(0x400, 0x300),
                    new DisplayResolution(0x480, 0x360), new DisplayResolution(0x500, 720), new DisplayResolution(0x500, 0x400),
                    new DisplayResolution(0x578, 0x41a), new DisplayResolution(0x5a0, 900), new DisplayResolution(0x640, 0x41a),
                    new DisplayResolution(0x640, 0x4b0), new DisplayResolution(0x708, 0x5a0), new DisplayResolution(0x780, 0x4b0),
                    new DisplayResolution(0x780, 0x5a0), new DisplayResolution(0x800, 0x600) };
            }
        }

        public int width;
        public int height;

        public int HorizontalResolution { get { return width; } set { width = value; } }
        public int VerticalResolution { get { return height; } set { height = value; } }

        public DisplayResolution()
        { }

        public DisplayResolution(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        public bool IsEmpty()
        {
            return width <= 0 || height <= 0;
        }

        public override string ToString()
        {
            return IsEmpty() ? UNSPECIFIED : string.Format("{0} x {1}", width, height);
        }

        public static bool operator ==(DisplayResolution a, DisplayResolution b)
        {
            return ReferenceEquals(a, b) || ((object)a != null && (object)b != null && a.Equals(b));
        }

        public static bool operator !=(DisplayResolution a, DisplayResolution b)
        {
            return !(a == b);
        }

        /// <summary>
        /// Equality compares width and height only. The cast throws for any object that is not a
        /// DisplayResolution.
        /// </summary>
        public override bool Equals(object obj)
        {
            return (width == ((DisplayResolution)obj).width && height == ((DisplayResolution)obj).height) ? true : false;
        }

        /// <summary>
        /// The hash is reference-based and does not match Equals.
        /// </summary>
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }
}
