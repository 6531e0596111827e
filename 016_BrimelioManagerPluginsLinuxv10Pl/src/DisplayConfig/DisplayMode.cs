/*
 * Parses and prints display mode lines, each holding a resolution and a list of refresh rates,
 * optionally prefixed by an output index and a mode index as "mode_<output>_<index>=". The
 * constructor splits the line and hands the resolution token to ResolutionString, which turns the
 * text into a Size. ToString rebuilds the same line shape, so a parsed mode prints back in its
 * input form. AllModes supplies a fixed catalogue of common resolutions. Equality compares both
 * indexes, the size and the ordered list of rates.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Brimelio.Manager.Toolkit;

namespace Brimelio.Manager.Plugins.Linux_v10_Plugin.DisplayConfig {
    [Serializable]
    public class DisplayMode: ICloneable, IEquatable<DisplayMode> {
        #region Constants
        public const string DefaultString = "Default";
        #endregion
        #region Static Members
        /// <summary>
        /// None of these lines has the mode_ prefix, so every entry keeps OutputIndex and Index at
        /// -1, and each carries the same six refresh rates.
        /// </summary>
        public static List<DisplayMode> AllModes = new List<DisplayMode>() {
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
            new DisplayMode("1920x1200 56.0 60.0 70.0 72.0 75.0 85.0"),
        };
        #endregion
        #region Protected Declarations
        /// <summary>
        /// A value of -1 marks an index as unset; ToString writes the prefix only when both indexes
        /// are zero or more.
        /// </summary>
        protected int outputIndex = -1;
        protected int index = -1;
        /// <summary>
        /// Size.Empty is what ResolutionString reports as "Default".
        /// </summary>
        protected Size resolution = Size.Empty;
        /// <summary>
        /// Rates are kept as text, so "60.0" and "60" count as different entries.
        /// </summary>
        protected List<string> refreshRates = new List<string>();
        #endregion
        #region Properties
        public int OutputIndex {
            get { return outputIndex; }
            set { outputIndex = value; }
        }
        public int Index {
            get { return index; }
            set { index = value; }
        }
        public Size Resolution {
            get { return resolution; }
            set { resolution = value; }
        }
        public string ResolutionString {
            get {
                if (resolution.Equals(Size.Empty)) {
                    return DefaultString;
                }
                return resolution.Width + "x" + resolution.Height;
            }
            // Only the text before the first space is used, so "1024x768 60.0" gives 1024 by 768.
            // Empty input, "Default" in any case, a token without a lowercase 'x', or a
            // non-numeric part such as "axb" (the parse error is caught) all leave resolution as
            // Size.Empty.
            set {
                try {
                    string val = value;
                    if (!val.IsEmpty() && !val.Equals(DefaultString, StringComparison.OrdinalIgnoreCase)) {
                        if (val.Contains(" ")) {
                            val = val.Substring(0, val.IndexOf(' '));
                        }
                        string[] resValues = val.Split('x');
                        if (resValues != null && resValues.Length > 1) {
                            Resolution = new Size(int.Parse(resValues[0]), int.Parse(resValues[1]));
                            return;
                        }
                    }
                }
                catch {
                }
                resolution = Size.Empty;
            }
        }
        public List<string> RefreshRates {
            get { return refreshRates; }
            set { refreshRates = value; }
        }
        #endregion
        #region Constructors
        public DisplayMode(string value) {
            string modeString = value;
            string[] values = null;
            // Empty input is rejected here. Non-numeric indexes in a mode_ prefix are not caught
            // below and make int.Parse throw.
            if (value.IsEmpty()) {
                throw new FormatException("DisplayMode format string can not be null or empty.");
            }
            // For "mode_0_3=1024x768 60.0 75.0" the part before '=' splits into mode, 0 and 3,
            // giving OutputIndex 0 and Index 3, and the text after '=' is parsed as the mode. With
            // fewer than three parts the indexes stay at -1.
            if (value.StartsWith("mode_") && value.Contains("=")) {
                string val = value.Substring(0, value.IndexOf('='));
                values = val.Split(new char[] { '_' }, StringSplitOptions.RemoveEmptyEntries);
                if (values != null && values.Length > 2) {
                    OutputIndex = int.Parse(values[1]);
                    Index = int.Parse(values[2]);
                }
                modeString = value.Substring(val.Length + 1);
            }
            values = modeString.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (values != null && values.Length > 0) {
                // The first token containing an x in either case is taken as the resolution. If no
                // token has one, Resolution ends up empty.
                ResolutionString = values.FirstOrDefault(t => t.Contains("x", StringComparison.OrdinalIgnoreCase));
                // SkipWhile drops only leading tokens that contain an x, so "1024x768 60.0 75.0"
                // yields the rates 60.0 and 75.0. A line with no resolution keeps every token as a
                // rate.
                RefreshRates = values.SkipWhile(t => t.Contains("x", StringComparison.OrdinalIgnoreCase)).ToList();
            }
        }
        #endregion
        #region Methods
        public object Clone() {
            // The copy is shallow and shares the same RefreshRates list, so adding a rate to one
            // also changes the other.
            return this.MemberwiseClone();
        }
        public override bool Equals(object obj) {
            return obj is DisplayMode && Equals(obj as DisplayMode);
        }
        public bool Equals(DisplayMode other) {
            if (other == null) {
                return false;
            }
            // Refresh rates must match in the same order, ignoring case.
            return OutputIndex == other.OutputIndex 
                && Index == other.Index 
                && Resolution == other.Resolution 
                && RefreshRates.SequenceEqual(other.RefreshRates, StringComparer.OrdinalIgnoreCase);
        }
        public static bool operator ==(DisplayMode a, DisplayMode b) {
            if (ReferenceEquals(a, b)) {
                return true;
            }
            if (((object)a == null) || ((object)b == null)) {
                return false;
            }

            return a.Equals(b);
        }
        public static bool operator !=(DisplayMode a, DisplayMode b) {
            return !(a == b);
        }
        public override int GetHashCode() {
            return base.GetHashCode();
        }
        public override string ToString() {
            // With OutputIndex 0 and Index 3 this yields "mode_0_3=1024x768 60.0 75.0". An empty
            // Resolution prints as "0x0".
            string str = (index > -1 && outputIndex > -1 ? "mode_" + outputIndex + "_" + index + "=" : "")
                + resolution.Width + "x" + resolution.Height;
            foreach (string r in refreshRates) {
                str += " " + r;
            }
            return str;
        }
        #endregion
    }
}
