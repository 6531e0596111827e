using System;
using System.Collections.Generic;

namespace Brimelio.Manager.Plugins.RdpCfgPlugin
{
    //
    // Summary:
    //     Provides a set of common desktop rect values. It is used to specify screen resolution
    //     in the control.
    [Serializable()]
    public class DesktopRect : IEquatable<DesktopRect>, ICloneable
    {
        public const string FullScreenText = "Full Screen";

        //
        // Summary:
        //     Desktop X position.
        public int X { get; private set; }
        //
        // Summary:
        //     Desktop Y position.
        public int Y { get; private set; }
        //
        // Summary:
        //     Desktop width.
        public int Width { get; set; }
        //
        // Summary:
        //     Desktop height.
        public int Height { get; set; }
        // Summary:
        //     Gets or sets screen mode.
        public ScreenMode ScreenMode
        {
            get
            {
                return screenMode;
            }
            set
            {
                screenMode = value;
            }
        }
        //
        // Summary:
        //     Returns plain text value for width and height.
        public string DisplayText
        {
            get
            {
                // In full-screen mode the text shows no size, even though Width and Height still
                // hold values.
                if (screenMode == ScreenMode.FullScreen)
                {
                    return FullScreenText;
                }
                return string.Format("{0} by {1} pixels", this.Width, this.Height);
            }
        }
        protected ScreenMode screenMode = ScreenMode.Normal;
        int windowState = 1;
        public DesktopRect()
        {
        }
        public DesktopRect(int width, int height)
        {
            this.Width = width;
            this.Height = height;
        }
        public DesktopRect(int width, int height, ScreenMode screenMode) :
            this(width, height)
        {
            this.ScreenMode = screenMode;
        }
        //
        // Summary:
        //     Used Winposstr according to MSDN:
        //     To set the desktop size, an RDP 5.1 client can use the winposstr property to
        //     specify the desktop window position and size. The format of this string is windowstate,left,top,right,bottom.
        //     The window state is normal (1) or maximized (2). Specify the left, top, right and
        //     bottom coordinates of the window rectangle in pixels. For example, to specify a
        //     1024 x 768 desktop, specify: ",1,0,0,1024,768

        /// <summary>
        /// Parses a winposstr string into this instance. 
        /// </summary>
        /// <param name="winposstr"></param>
        /// <returns> false or true, depending on whether the winposstr string could be parsed   </returns>
        public bool ParseWinPosString(string winposstr)
        {
            try
            {
                // Empty entries are dropped before counting, so consecutive commas do not add to
                // the field count.
                string[] items = winposstr.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                // Only a string with exactly six non-empty comma-separated fields is accepted. The
                // first field is never read. A null string throws inside the try and ends in
                // false, and so does a non-numeric field.
                if (items.Length == 6)
                {
                    // Fields are assigned one at a time. If a later field fails to parse, the
                    // earlier values have already been overwritten, even though the method returns
                    // false.
                    windowState = int.Parse(items[1]);
                    this.X = int.Parse(items[2]);
                    this.Y = int.Parse(items[3]);
                    // Width and Height come from the right and bottom edges minus the origin. For
                    // example, "0,1,100,50,1124,818" gives X=100, Y=50, Width=1024 and Height=768.
                    this.Width = int.Parse(items[4]) - this.X;
                    this.Height = int.Parse(items[5]) - this.Y;

                    return true;
                }
            }
            catch
            {
            }

            return false;
        }
        /// <summary>
        /// Parses a winposstr string and creates a DesktopRect instance. 
        /// </summary>
        /// <param name="winposstr"></param>
        /// <returns> The DesktopRect instance with the information from the winposstr, null if parse fails. </returns>

        public static DesktopRect Parse(string winposstr)
        {
            try
            {
                // This applies the same six-field rule as ParseWinPosString, but it fills a fresh
                // instance. On any failure it returns null, so callers must check the result.
                string[] items = winposstr.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                if (items.Length == 6)
                {
                    DesktopRect rv = new DesktopRect();
                    rv.windowState = int.Parse(items[1]);
                    rv.X = int.Parse(items[2]);
                    rv.Y = int.Parse(items[3]);
                    rv.Width = int.Parse(items[4]) - rv.X;
                    rv.Height = int.Parse(items[5]) - rv.Y;
                    return rv;
                }
            }
            catch
            {
            }

            return null;
        }
        /// <summary>
        /// Default is a shared static instance and also the last entry of List. Because Width and
        /// Height have public setters, a change made through either reference shows in the other.
        /// </summary>
        public static readonly DesktopRect Default = new DesktopRect(1024, 768, ScreenMode.FullScreen);
        //
        // Summary:
        //     List of common desktop rect values.
        public static readonly List<DesktopRect> List = new List<DesktopRect>()
        {
            new DesktopRect(640, 480),
            new DesktopRect(800, 600),
            new DesktopRect(1024, 768),
            new DesktopRect(1280, 720),
            new DesktopRect(1280, 800),
            new DesktopRect(1280, 1024),
            new DesktopRect(1400, 1050),
            new DesktopRect(1440, 900),
            new DesktopRect(1600, 1200),
            new DesktopRect(1680, 1050),
            new DesktopRect(1920, 1080),
            new DesktopRect(1920, 1200),
            new DesktopRect(2048, 1080),
            new DesktopRect(2048, 1536),
            DesktopRect.Default
        };
        public override bool Equals(object obj)
        {
            return obj is DesktopRect
                && this.Equals((DesktopRect)obj);
        }
        public bool Equals(DesktopRect other)
        {
            if (other == null)
            {
                return false;
            }
            // ScreenMode takes part in equality, so Default is not equal to the plain 1024 by 768
            // entry, and List can hold both. The window state from a parsed string is not
            // compared.
            return this.ScreenMode.Equals(other.ScreenMode)
                && this.X.Equals(other.X)
                && this.Y.Equals(other.Y)
                && this.Width.Equals(other.Width)
                && this.Height.Equals(other.Height);
        }
        public static bool operator ==(DesktopRect a, DesktopRect b)
        {
            // If both are null, or both are same instance, return true.
            if (ReferenceEquals(a, b))
            {
                return true;
            }

            // If one is null, but not both, return false.
            if (((object)a == null) || ((object)b == null))
            {
                return false;
            }

            // Return true if the fields match:
            return a.Equals(b);
        }
        public static bool operator !=(DesktopRect a, DesktopRect b)
        {
            return !(a == b);
        }
        public override int GetHashCode()
        {
            unchecked
            {
                int hash = 17;
                hash = hash * 31 + this.ScreenMode.GetHashCode();
                hash = hash * 31 + this.X;
                hash = hash * 31 + this.Y;
                hash = hash * 31 + this.Width;
                hash = hash * 31 + this.Height;
                return hash;
            }
        }
        public object Clone()
        {
            // The copy keeps Width, Height and ScreenMode. X, Y and the window state are not
            // carried over, so they keep their constructor defaults.
            return new DesktopRect(this.Width, this.Height, this.ScreenMode);
        }
        public override string ToString()
        {
            // The output uses the same left,top,right,bottom layout that Parse reads. Right and
            // bottom are rebuilt as the origin plus the size, so the 1024 by 768 entry gives
            // "0,1,0,0,1024,768".
            return string.Format("0,1,{0},{1},{2},{3}", this.X, this.Y, this.X + this.Width, this.Y + this.Height);
        }
    }
}
