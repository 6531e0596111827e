/*
 * Holds the settings for one display output: its index, resolution, refresh rate, position,
 * rotation and a UseML flag. Most settings have a typed property and a string property; the string
 * property parses and prints the text form and falls back to a default or empty value when the
 * text cannot be read. Objects can be copied with Clone and are compared by value over every
 * setting except Id.
 */
using System;
using System.Drawing;
using System.Globalization;
using Brimelio.Manager.Common;
using Brimelio.Manager.Toolkit;

namespace Brimelio.Manager.Plugins.Linux_v10_Plugin.DisplayConfig {
    [Serializable]
    public class OutputConfig: ICloneable, IEquatable<OutputConfig> {
        #region Constants
        public const string DefaultString = "Default";
        public const float DEFAULT_REFRESH_RATE = 60.0f;
        public const RotationType DEFAULT_ROTATION = RotationType.normal;
        #endregion

        #region Public Static Members
        /// <summary>
        /// No token in this text contains an x, so this mode has an empty Resolution.
        /// </summary>
        public static readonly DisplayMode DefaultDisplayMode = new DisplayMode("Default 60.0");
        public static readonly Size DEFAULT_RESOLUTION = new Size(1024, 768);
        public static readonly Point DEFAULT_POSITION = Point.Empty;
        /// <summary>
        /// A position of (-1, -1) is the starting value and marks that none was set. It differs
        /// from DEFAULT_POSITION, which is (0, 0).
        /// </summary>
        public static readonly Point UNSPECIFIED_POSITION = new Point(-1, -1);
        #endregion
        #region Protected Members
        protected Size resolution = Size.Empty;
        protected float rate = DEFAULT_REFRESH_RATE;
        protected Point position = UNSPECIFIED_POSITION;
        /// <summary>
        /// This field is not initialised, so it starts at the zero value of RotationType.
        /// </summary>
        protected RotationType rotation;
        #endregion Protected Members

        #region Properties
        /// <summary>
        /// Only derived classes can set this; OutputStatus hides it with its own settable Id.
        /// </summary>
        public int Id { get; protected set; }
        public string IdString {
            get {
                // For example, an Id of 2 gives "output_2".
                return "output_" + Id;
            }
        }
        public int Index { get; set; }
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
            // Parsing works as in DisplayMode.ResolutionString, except that "Default" gets no
            // separate check. Because it holds no 'x', it also ends as Size.Empty.
            set {
                string val = value;
                string[] values = null;
                try {
                    if (!val.IsEmpty()) {
                        if (val.Contains(" ")) {
                            val = val.Substring(0, val.IndexOf(' '));
                        }
                        values = val.Split('x');
                        if (values != null && values.Length > 1) {
                            Resolution = new Size(int.Parse(values[0]), int.Parse(values[1]));
                            return;
                        }
                    }
                }
                catch {
                }
                resolution = Size.Empty;
            }
        }
        public float RefreshRate {
            get { return rate; }
            set { rate = value; }
        }
        public string RefreshRateString {
            get {
                // Prints one decimal place in the current culture, so 59.94 prints as "59.9" and
                // loses precision when read back.
                return rate.ToString("F1");
            }
            set {
                // "Default" in any case resets the rate to 60.
                if (!value.IsEmpty() && value.Equals(DefaultString, StringComparison.OrdinalIgnoreCase)) {
                    rate = DEFAULT_REFRESH_RATE;
                    return;
                }
                float rrate;
                // The invariant culture is tried first, then the current culture, so both "59.94"
                // and text written by the getter parse.
                if (float.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out rrate) || float.TryParse(value, out rrate)) {
                    // This runs only on a successful parse. If both parses fail, the previous rate
                    // stays unchanged.
                    rate = rrate;
                }
            }
        }
        public Point Position {
            get { return position; }
            set { position = value; }
        }
        public string PositionString {
            get {
                // An unset position prints as "-1x-1".
                return position.X + "x" + position.Y;
            }
            // "1920x0" gives (1920, 0). Text that cannot be parsed gives Point.Empty, which is (0,
            // 0) rather than UNSPECIFIED_POSITION.
            set {
                string val = value;
                string[] values = null;
                try {
                    if (!val.IsEmpty()) {
                        if (val.Contains(" ")) {
                            val = val.Substring(0, val.IndexOf(' '));
                        }
                        values = val.Split('x');
                        if (values != null && values.Length > 1) {
                            Position = new Point(int.Parse(values[0]), int.Parse(values[1]));
                            return;
                        }
                    }
                }
                catch {
                }
                position = Point.Empty;
            }
        }
        public RotationType Rotation {
            get { return rotation; }
            set { rotation = value; }
        }
        public bool UseML { get; set; }
        public string UseMLStringValue {
            get {
                return ConfigBool.ToLowerString(UseML);
            }
            set {
                // Empty text turns the flag off; otherwise ConfigBool.IsTrue decides.
                UseML = !value.IsEmpty() && ConfigBool.IsTrue(value);
            }
        }
        #endregion
        #region Constructors
        public OutputConfig() {
        }
        public OutputConfig(int index)
            : this() {
            Index = index;
        }
        #endregion
        #region Methods
        public object Clone() {
            // The copy is shallow, but every field here is a value type, so the copy does not
            // share state with the original.
            return this.MemberwiseClone();
        }
        #endregion
        #region Comparison
        public override bool Equals(object obj) {
            return obj is OutputConfig && Equals(obj as OutputConfig);
        }
        public bool Equals(OutputConfig other) {
            if (other == null) {
                return false;
            }
            // RefreshRate is compared with exact float equality. Id is not part of the comparison.
            return Index == other.Index 
                && Resolution == other.Resolution 
                && RefreshRate == other.RefreshRate 
                && Position == other.Position 
                && Rotation == other.Rotation 
                && UseML == other.UseML;
        }
        public static bool operator ==(OutputConfig a, OutputConfig b) {
            if (ReferenceEquals(a, b)) {
                return true;
            }
            if (((object)a == null) || ((object)b == null)) {
                return false;
            }

            return a.Equals(b);
        }
        public static bool operator !=(OutputConfig a, OutputConfig b) {
            return !(a == b);
        }
        public override int GetHashCode() {
            return base.GetHashCode();
        }
        #endregion
    }
}
