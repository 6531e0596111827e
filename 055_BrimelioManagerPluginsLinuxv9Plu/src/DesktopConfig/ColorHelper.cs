/*
 * Converts between System.Drawing colors and three hex text forms: six hex digits, slash-separated
 * pairs, and slash-separated pairs behind the "rgb:" prefix. Parse accepts any of the three forms
 * and otherwise returns a fixed default, while each To method writes one form with two lowercase
 * hex digits per channel.
 */
using System;
using System.Text.RegularExpressions;
using System.Drawing;
using System.Globalization;

namespace Brimelio.Manager.Plugins.Linux_v9_Plugin.DesktopConfig
{
    public static class ColorHelper
    {
        public const string Prefix = "rgb:";

        /// <summary>
        /// Equal to "rgb:3a/6e/a5" in the prefixed form, since 58, 110 and 165 are 3a, 6e and a5.
        /// </summary>
        public static readonly Color DefaultColor = Color.FromArgb(58, 110, 165);

        /// <summary>
        /// Example: "rgb:3a/6e/a5" fails the first two patterns, matches rxNxcRgb2, and its groups
        /// 3a, 6e, a5 give 58, 110, 165. A null value makes Regex.Match throw, and the catch turns
        /// that into DefaultColor.
        /// </summary>
        public static Color Parse(string value)
        {
            try
            {
                Match match = null;

                // The patterns are anchored with ^ and $, so at most one can match. A successful
                // match always has four groups: the whole match plus three channels.
                if ((match = rxNumRgb.Match(value)).Success || 
                                        (match = rxNxcRgb.Match(value)).Success ||
                                        (match = rxNxcRgb2.Match(value)).Success)
                    if (match.Groups.Count == 4)
                        return Color.FromArgb(
                                Int32.Parse(match.Groups[1].Value, NumberStyles.AllowHexSpecifier),
                                Int32.Parse(match.Groups[2].Value, NumberStyles.AllowHexSpecifier),
                                Int32.Parse(match.Groups[3].Value, NumberStyles.AllowHexSpecifier));
            }
            catch { }
            return DefaultColor;
        }

        private static Regex rxNxcRgb = new Regex("^([0-9a-fA-F]{2})/([0-9a-fA-F]{2})/([0-9a-fA-F]{2})$");
        private static Regex rxNxcRgb2 = new Regex("^rgb:([0-9a-fA-F]{2})/([0-9a-fA-F]{2})/([0-9a-fA-F]{2})$");
        private static Regex rxNumRgb = new Regex("^([0-9a-fA-F]{2})([0-9a-fA-F]{2})([0-9a-fA-F]{2})$");

        public static string ToRgbString(Color color)
        {
            return String.Format("{0:x2}{1:x2}{2:x2}", color.R, color.G, color.B);
        }

        public static string ToObderenRgbString(Color color)
        {
            return String.Format("{0:x2}/{1:x2}/{2:x2}", color.R, color.G, color.B);
        }

        public static string ToNxcRgbString(Color color)
        {
            return String.Format("{0}{1:x2}/{2:x2}/{3:x2}", Prefix, color.R, color.G, color.B);
        }
    }
}
