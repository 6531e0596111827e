/*
 * Holds the settings chosen for one display output: resolution, refresh rate, position, rotation
 * and a boolean flag. Each setting also has a string form used to read and write text values. The
 * string setters parse leniently and fall back to a fixed value instead of throwing, while the
 * plain properties store values as given. Equality compares the settings and Index but not Id.
 */
using System;
using System.Drawing;
using System.Linq;
using Brimelio.Manager.Common;
using Brimelio.Manager.Console;
using Brimelio.Manager.Toolkit;

namespace Brimelio.Manager.Plugins.Linux_v9_Plugin.DisplayConfig
{
    [Serializable]
    public class OutputConfig : ICloneable, IEquatable<OutputConfig>
    {
        public const string DefaultString = "Default";

        public static readonly DisplayMode DefaultDisplayMode = new DisplayMode("Default 60.0");
        public static readonly Size DEFAULT_RESOLUTION = new Size(1024, 768);
        public static readonly Point DEFAULT_POSITION = Point.Empty;
        public static readonly Point UNSPECIFIED_POSITION = new Point(-1, -1);
        public const float DEFAULT_REFRESH_RATE = 60f;
        public const RotationType DEFAULT_ROTATION = RotationType.normal;

        /// <summary>
        /// Only code in this class or a subclass can set Id; IdString turns an Id of 5 into
        /// "output_5".
        /// </summary>
        public int Id
        {
            get;
            protected set;
        }
        public string IdString
        {
            get => "output_" + Id.ToString();
        }

        public int Index { get; set; }

        protected Size resolution = Size.Empty;
        public Size Resolution
        {
            get => resolution;
            set => resolution = value;
        }
        public string ResolutionString
        {
            get => ((resolution.Equals(Size.Empty)) ? DefaultString : resolution.Width.ToString() + "x" + resolution.Height.ToString());
            // Same parsing as for a display mode, without a separate check for "Default": that
            // word contains no 'x', so it also ends as Size.Empty. "800x600 60.0" becomes 800 by
            // 600.
            set
            {
                var resolutionString = value;
                string[] resolutionParts = null;
                try
                {
                    if (!resolutionString.IsEmpty())
                    {
                        if (resolutionString.Contains(" "))
                            resolutionString = resolutionString.Substring(0, resolutionString.IndexOf(' '));
                        resolutionParts = resolutionString.Split('x');
                        if ((resolutionParts != null) && (resolutionParts.Length > 1))
                        {
                            this.resolution = new Size(int.Parse(resolutionParts[0]), int.Parse(resolutionParts[1]));
                            return;
                        }
                    }
                }
                catch { }
                this.resolution = Size.Empty;
            }
        }

        protected float rate = DEFAULT_REFRESH_RATE;
        public float RefreshRate
        {
            get => rate;
            set => rate = value;
        }
        public string RefreshRateString
        {
            // Formats with one decimal in the current culture, so 60 becomes 60.0 or, where the
            // culture uses a decimal comma, 60,0.
            get => rate.ToString("F1");
            // "Default" in any case resets the rate to 60. Otherwise the text is parsed first with
            // invariant rules and then with the current culture, so both 59.94 and, in a
            // decimal-comma culture, 59,94 are read. Text that neither parse accepts leaves the
            // previous rate unchanged.
            set
            {
                if (!StringExtensions.IsEmpty(value) && value.Equals(DefaultString, StringComparison.OrdinalIgnoreCase))
                {
                    this.rate = DEFAULT_REFRESH_RATE;
                } else
                {
                    float newRate;
                    if (float.TryParse(value, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out newRate) || float.TryParse(value, out newRate))
                        this.rate = newRate;
                }
            }
        }

        /// <summary>
        /// Starts at (-1, -1) to mark a position that was never set, which PositionString writes as
        /// -1x-1.
        /// </summary>
        protected Point position = UNSPECIFIED_POSITION;
        public Point Position {
            get => position;
            set => position = value;
        }
        public string PositionString {
            get => (position.X.ToString() + "x" + position.Y.ToString());
            // Parses "1920x0" to (1920, 0) and "-1x-1" back to (-1, -1). Unparseable text falls
            // back to Point.Empty, which is (0, 0), not the unspecified (-1, -1).
            set
            {
                var positionString = value;
                string[] positionParts = null;
                try
                {
                    if (!positionString.IsEmpty())
                    {
                        if (positionString.Contains(" "))
                            positionString = positionString.Substring(0, positionString.IndexOf(' '));
                        positionParts = positionString.Split('x');
                        if ((positionParts != null) && (positionParts.Length > 1))
                        {
                            this.position = new Point(int.Parse(positionParts[0]), int.Parse(positionParts[1]));
                            return;
                        }
                    }
                }
                catch { }
                this.position = Point.Empty;
            }
        }

        protected RotationType rotation;
        public RotationType Rotation {
            get => rotation;
            set => rotation = value;
        }

        public bool UseML { get; set; }
        public string UseMLStringValue {
            get => ConfigBool.ToLowerString(UseML);
            // True only for non-empty text that ConfigBool.IsTrue accepts; any other text sets
            // false.
            set => UseML = ((!StringExtensions.IsEmpty(value)) && (ConfigBool.IsTrue(value)));            
        }

        public OutputConfig() { }

        public OutputConfig(int index): this()
        {
            this.Index = index;
        }

        /// <summary>
        /// Every field of this class is a value type, so the copy is independent of the original;
        /// for a subclass instance the copy also includes the subclass's own fields.
        /// </summary>
        public object Clone()
        {
            return MemberwiseClone();
        }

        public override bool Equals(object obj)
        {
            if (obj is OutputConfig)
            {
                return (Equals(obj as OutputConfig));
            }
            return false;
        }

        /// <summary>
        /// Refresh rates are compared as exact floats, so 60 and 59.94 differ. Id is left out, so
        /// two outputs with different Ids but identical settings are equal.
        /// </summary>
        public bool Equals(OutputConfig other)
        {
            if (other == null) return false;
            return ((Index == other.Index)
                && (Resolution == other.Resolution)
                && (RefreshRate == other.RefreshRate)
                && (Position == other.Position)
                && (Rotation == other.Rotation)
                && (UseML == other.UseML));
        }

        public static bool operator ==(OutputConfig a, OutputConfig b)
        {
            if (ReferenceEquals(a, b))
            {
                return true;
            }
            if (((object)a == null) || ((object)b == null))
            {
                return false;
            }
            return a.Equals(b);
        }

        public static bool operator !=(OutputConfig a, OutputConfig b)
        {
            return !(a == b);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }
}
