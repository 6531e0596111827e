/*
 * Models a display color depth as a bit count plus a display name, with a fixed set of predefined
 * depths. Two values are equal when both depth and name match, the name ignoring case. The
 * implicit int conversions let a numeric depth read from configuration map back to one of the
 * predefined instances.
 */
using System;
using System.Collections.Generic;
using Brimelio.Manager.Toolkit;

namespace Brimelio.Manager.Plugins.Linux_v10_Plugin.DisplayConfig {
    [Serializable]
    public class ColorDepth: IEquatable<ColorDepth> {
        #region Predefined values
        public static readonly ColorDepth EightBit = new ColorDepth(8, "256 Colors");
        public static readonly ColorDepth FifteenBit = new ColorDepth(15, "High Color (15 bit)");
        public static readonly ColorDepth SixteenBit = new ColorDepth(16, "High Color (16 bit)");
        public static readonly ColorDepth TrueColor = new ColorDepth(32, "True Color"); 
        public static readonly ColorDepth AltTrueColor = new ColorDepth(24, "True Color");
        /// <summary>
        /// These are the depths the int conversion searches. AltTrueColor is left out and is
        /// reached only through the special case in that conversion.
        /// </summary>
        public static readonly List<ColorDepth> Values = new List<ColorDepth>() {EightBit, FifteenBit, SixteenBit, TrueColor};
        #endregion
        public int Depth { get; protected set; }
        public string Name { get; protected set; }

        #region Constructors
        public ColorDepth(int depth, string name) {
            Depth = depth;
            Name = name;
        }
        #endregion Constructors

        #region Methods
        public override bool Equals(object obj) {
            return obj is ColorDepth && Equals(obj as ColorDepth);
        }
        public bool Equals(ColorDepth other) {
            if (other == null) {
                return false;
            }

            // Both parts must match, so AltTrueColor (24) and TrueColor (32) differ even though
            // their names are the same.
            return Name.EqualsIgnoreCase(other.Name) && Depth == other.Depth;
        }
        public static bool operator ==(ColorDepth a, ColorDepth b) {
            if (ReferenceEquals(a, b)) {
                return true;
            }
            if (((object)a == null) || ((object)b == null)) {
                return false;
            }

            return a.Equals(b);
        }
        public static bool operator !=(ColorDepth a, ColorDepth b) {
            return !(a == b);
        }
        /// <summary>
        /// A value of 24 maps to TrueColor, so both 24 and 32 become the 32-bit instance. Any other
        /// value not in Values, such as 4, makes Find return null.
        /// </summary>
        public static implicit operator ColorDepth(int value) {
            if (value == AltTrueColor.Depth) {
                return TrueColor;
            }
            return Values.Find(d => d.Depth == value);
        }
        public static implicit operator int(ColorDepth value) {
            return value.Depth;
        }
        public override int GetHashCode() {
            return base.GetHashCode();
        }
        public override string ToString() {
            // Only the depth is written, for example "16" for SixteenBit, so the name does not
            // appear in the text form.
            return Depth.ToString();
        }

        #endregion Methods
    }
}
