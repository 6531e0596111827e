/*
 * Parses, holds and formats one display mode line: an optional output and mode index prefix, a
 * resolution, and a list of refresh-rate tokens. The constructor splits the text and feeds the
 * resolution token through ResolutionString, and ToString writes the same layout back, so its
 * output parses into an equal mode when both indexes are set. AllModes offers a fixed list of
 * common resolutions built through the same constructor.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Brimelio.Manager.Toolkit;

namespace Brimelio.Manager.Plugins.Linux_v9_Plugin.DisplayConfig
{
    [Serializable]
    public class DisplayMode : ICloneable, IEquatable<DisplayMode>
    {
        public const string DefaultString = "Default";

        /// <summary>
        /// -1 means no index was parsed; ToString writes the mode_ prefix only when both this and
        /// Index are zero or greater.
        /// </summary>
        protected int outputIndex = -1;
        public int OutputIndex
        {
            get => outputIndex;
            set => outputIndex = value;
        }

        protected int index = -1;
        public int Index
        {
            get => index;
            set => index = value;
        }

        protected Size resolution = Size.Empty;
        public Size Resolution
        {
            get => resolution;
            set => resolution = value;
        }
        public string ResolutionString
        {
            get => ((resolution.Equals(Size.Empty)) ? DefaultString : resolution.Width.ToString() + "x" + resolution.Height.ToString());
            // Text such as "1920x1080 60.0" is cut at the first space and split on 'x', giving
            // 1920 by 1080. Empty text, "Default" in any case, text without 'x' and numbers that
            // fail to parse all leave Resolution as Size.Empty, which the getter reports as
            // "Default".
            set
            {
                try
                {
                    var resolutionString = value;
                    if ((!resolutionString.IsEmpty()) && (!resolutionString.Equals(DefaultString, StringComparison.OrdinalIgnoreCase)))
                    {
                        if (resolutionString.Contains(" "))
                            resolutionString = resolutionString.Substring(0, resolutionString.IndexOf(' '));
                        var resolutionParts = resolutionString.Split('x');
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

        protected List<String> refreshRates = new List<string>();
        public List<String> RefreshRates
        {
            get => refreshRates;
            set => refreshRates = value;
        }


        /// <summary>
        /// Example: "mode_0_3=1920x1080 60.0 59.9" splits the part before '=' on '_' into mode, 0
        /// and 3, so OutputIndex is 0 and Index is 3; the rest yields resolution 1920x1080 and
        /// refresh rates 60.0 and 59.9. A prefix with fewer than three parts is still stripped but
        /// leaves both indexes at -1, and non-numeric index parts throw from int.Parse.
        /// </summary>
        public DisplayMode(String value)
        {
            var remainingText = value;
            string[] revParts = null;
            if (StringExtensions.IsEmpty(value)) throw new FormatException("DisplayMode format string can not be null or empty.");
            if (value.StartsWith("mode_") && (value.Contains("=")))
            {
                var indexString = value.Substring(0, value.IndexOf('='));
                revParts = indexString.Split(new[] { '_' }, StringSplitOptions.RemoveEmptyEntries);
                if ((revParts != null) && (revParts.Length > 2))
                {
                    OutputIndex = int.Parse(revParts[1]);
                    Index = int.Parse(revParts[2]);
                }
                remainingText = value.Substring(indexString.Length + 1);
            }
            revParts = remainingText.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if ((revParts != null) && (revParts.Length > 0))
            {
                this.ResolutionString = revParts.FirstOrDefault(t => t.Contains("x", StringComparison.OrdinalIgnoreCase));
                // SkipWhile drops only the leading tokens that contain 'x', so every token after
                // the resolution, in order, becomes a refresh rate.
                this.RefreshRates = (revParts.SkipWhile(t => t.Contains("x", StringComparison.OrdinalIgnoreCase))).ToList();
            }
        }

        /// <summary>
        /// The copy is shallow: the clone and the original share one RefreshRates list, so changing
        /// that list through either one changes both.
        /// </summary>
        public object Clone()
        {
            return MemberwiseClone();
        }

        public override bool Equals(object obj)
        {
            if (obj is DisplayMode)
            {
                return (Equals(obj as DisplayMode));
            }
            return false;
        }

        /// <summary>
        /// Refresh rates must match in the same order, ignoring case; a mode with rates 60.0 and
        /// 75.0 differs from one listing 75.0 then 60.0.
        /// </summary>
        public bool Equals(DisplayMode other)
        {
            if (other == null) return false;
            return ((OutputIndex == other.OutputIndex)
                && (Index == other.Index)
                && (Resolution == other.Resolution)
                && RefreshRates.SequenceEqual(other.RefreshRates, StringComparer.OrdinalIgnoreCase));
        }

        public static bool operator ==(DisplayMode a, DisplayMode b)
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

        public static bool operator !=(DisplayMode a, DisplayMode b)
        {
            return !(a == b);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override String ToString()
        {
            // An empty resolution is written as 0x0 here, not as Default.
            var result = ((((index > -1) && (outputIndex > -1)) ? ("mode_" + outputIndex.ToString() + "_" + index.ToString() + "=") : "")
                            + resolution.Width.ToString() + "x" + resolution.Height.ToString());
            foreach (string rate in refreshRates)
            {
                result += (" " + rate);
            }
            return result;
        }


        /// <summary>
        /// Each entry carries the same six refresh rates and no index prefix, so OutputIndex and
        /// Index stay at -1.
        /// </summary>
        public static List<DisplayMode> AllModes = new List<DisplayMode>
        {
            new DisplayMode("640x480 56.0 60.0 70.0 72.0 75.0 85.0"),
            new DisplayMode("800x600 56.0 60.0 70.0 72.0 75.0 85.0"),
            new DisplayMode("1024x768 56.0 60.0 70.0 72.0 75.0 85.0"),
            new DisplayMode("1152x864 56.0 60.0 70.0 72.0 75.0 85.0"),
            new DisplayMode("1280x720 56.0 60.0 70.0 72.0 75.0 85.0"),
            new DisplayMode("1280x768 56.0 60.0 70.0 72.0 75.0 85.0"),
            new DisplayMode("1280x800 56.0 60.0 70.0 72.0 75.0 85.0"),
            new DisplayMode("1280x960 56.0 60.0 70.0 72.0 75.0 85.0"),
            new DisplayMode("1280x1024 56.0 60.0 70.0 72.0 75.0 85.0"),
            new DisplayMode("1360x768 56.0 60.0 70.0 72.0 75.0 85.0"),
            new DisplayMode("1440x900 56.0 60.0 70.0 72.0 75.0 85.0"),
            new DisplayMode("1600x900 56.0 60.0 70.0 72.0 75.0 85.0"),
            new DisplayMode("1600x1200 56.0 60.0 70.0 72.0 75.0 85.0"),
            new DisplayMode("1680x1050 56.0 60.0 70.0 72.0 75.0 85.0"),
            new DisplayMode("1920x1080 56.0 60.0 70.0 72.0 75.0 85.0"),
            new DisplayMode("1920x1200 56.0 60.0 70.0 72.0 75.0 85.0")
        };
    }
}
