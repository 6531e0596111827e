/*
 * Represents a display colour depth as a bit count plus a display label, with a fixed set of
 * shared instances and implicit conversions to and from int. Integers are mapped onto one of the
 * shared instances, and value equality compares both the bit count and the label.
 */
using System;
using System.Collections.Generic;
using Brimelio.Manager.Console;
using Brimelio.Manager.Toolkit;

namespace Brimelio.Manager.Plugins.Linux_v9_Plugin.DisplayConfig
{
    [Serializable]
    public class ColorDepth : IEquatable<ColorDepth>
    {
        public int Depth
        {
            get;
            protected set;
        }
        public string Name
        {
            get;
            protected set;
        }
        public ColorDepth(int depth, string name)
        {
            this.Depth = depth;
            this.Name = name;
        }

        public override bool Equals(object obj)
        {
            if (obj is ColorDepth)
            {
                return (Equals(obj as ColorDepth));
            }
            return false;
        }

        public bool Equals(ColorDepth other)
        {
            if (other == null) return false;
            // Label comparison ignores case, so two instances with the same depth whose labels
            // differ only in case are equal.
            return ((Name.EqualsIgnoreCase(other.Name))
                && (Depth == other.Depth));
        }

        public static bool operator ==(ColorDepth a, ColorDepth b)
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

        public static bool operator !=(ColorDepth a, ColorDepth b)
        {
            return !(a == b);
        }

        public static readonly ColorDepth EightBit = new ColorDepth(8, "256 Colors");
        public static readonly ColorDepth FifteenBit = new ColorDepth(15, "High Color (15 bit)");
        public static readonly ColorDepth SixteenBit = new ColorDepth(16, "High Color (16 bit)");
        public static readonly ColorDepth TrueColor = new ColorDepth(24, "True Color");
        /// <summary>
        /// 32 bits shares the True Color label but is kept out of Values, so it is reached only by
        /// direct reference; converting the int 32 yields TrueColor instead.
        /// </summary>
        public static readonly ColorDepth AltTrueColor = new ColorDepth(32, "True Color");
        public static readonly List<ColorDepth> Values = new List<ColorDepth> {
            EightBit,
            FifteenBit,
            SixteenBit,
            TrueColor
        };

        /// <summary>
        /// Returns a shared instance rather than building one: 32 becomes TrueColor, so converting
        /// 32 to a ColorDepth and back to int gives 24. Other values are looked up in Values, and a
        /// depth not listed there, such as 12, gives null.
        /// </summary>
        public static implicit operator ColorDepth(int value)
        {
            return ((value == ColorDepth.AltTrueColor.Depth) ? ColorDepth.TrueColor : Values.Find(d => d.Depth == value));
        }

        public static implicit operator int(ColorDepth value)
        {
            return value.Depth;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override string ToString()
        {
            return Depth.ToString();
        }
    }
}
