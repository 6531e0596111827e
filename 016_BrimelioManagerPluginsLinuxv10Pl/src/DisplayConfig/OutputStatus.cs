/*
 * Extends an output's settings with what was reported about it: a name, a description and the list
 * of display modes it supports. HasResolution checks a resolution text against those modes.
 * Equality adds the status fields and the mode list to the inherited settings but leaves out
 * UseML.
 */
using System;
using System.Collections.Generic;
using Brimelio.Manager.Toolkit;

namespace Brimelio.Manager.Plugins.Linux_v10_Plugin.DisplayConfig {
    [Serializable]
    public class OutputStatus: OutputConfig, IEquatable<OutputStatus> {
        public string name = "";
        #region Private Members
        private string description = "";
        private List<DisplayMode> modes = new List<DisplayMode>();
        public int modesCount;
        #endregion
        #region Properties
        /// <summary>
        /// This hides the base Id. Code that reaches the object through an OutputConfig reference
        /// reads the base Id, which the constructor here does not set.
        /// </summary>
        public new int Id { get; set; }
        public new string IdString {
            get {
                return "output_" + Id;
            }
        }
        public string Name {
            get { return name; }
            set { name = value; }
        }
        public string Description {
            get { return description; }
            set { description = value; }
        }
        public int ModesCount {
            get {
                // Returns the larger of the stored count and the list length. For example, a
                // stored count of 5 with 3 modes gives 5, and 7 modes gives 7.
                if (modes.Count <= modesCount) {
                    return modesCount;
                }
                return modes.Count;
            }
            set { modesCount = value; }
        }
        /// <summary>
        /// Clone, inherited from OutputConfig, copies this reference, so a cloned status shares the
        /// same list.
        /// </summary>
        public List<DisplayMode> Modes {
            get { return modes; }
            set { modes = value; }
        }
        #endregion Properties

        public OutputStatus() {
        }
        public OutputStatus(int id)
            : this() {
            Id = id;
        }

        /// <summary>
        /// Compares each mode's ResolutionString ignoring case, so "Default" matches a mode with an
        /// empty resolution. An empty list returns false.
        /// </summary>
        public bool HasResolution(string resolutionString) {
            foreach (DisplayMode mode in modes) {
                if (mode.ResolutionString.EqualsIgnoreCase(resolutionString)) {
                    return true;
                }
            }
            return false;
        }

        #region Comparison
        public override bool Equals(object obj) {
            return obj is OutputStatus && Equals(obj as OutputStatus);
        }
        public bool Equals(OutputStatus other) {
            if (other == null) {
                return false;
            }
            // Name and Description are compared case-sensitively, unlike the ignore-case
            // comparisons used elsewhere in these classes.
            return Id == other.Id 
                && Index == other.Index 
                && Name == other.Name 
                && Description == other.Description 
                && ModesCount == other.ModesCount 
                && CollectionComparer<DisplayMode>.AreEqual(Modes, other.Modes) 
                && Resolution == other.Resolution 
                && RefreshRate == other.RefreshRate 
                && Position == other.Position 
                && Rotation == other.Rotation;
        }
        public static bool operator ==(OutputStatus a, OutputStatus b) {
            if (ReferenceEquals(a, b)) {
                return true;
            }
            if (((object)a == null) || ((object)b == null)) {
                return false;
            }

            return a.Equals(b);
        }
        public static bool operator !=(OutputStatus a, OutputStatus b) {
            return !(a == b);
        }
        public override int GetHashCode() {
            return base.GetHashCode();
        }
        #endregion
    }
}
