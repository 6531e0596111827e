/*
 * Extends an output's settings with what was reported about it: a name, a description, a mode
 * count and the list of available display modes. HasResolution checks a resolution string against
 * that mode list.
 */
using System;
using System.Collections.Generic;
using Brimelio.Manager.Toolkit;

namespace Brimelio.Manager.Plugins.Linux_v9_Plugin.DisplayConfig
{
    [Serializable]
    public class OutputStatus: OutputConfig, IEquatable<OutputStatus>
    {
        /// <summary>
        /// Declared with new, so this Id has its own storage and a public setter. Code holding the
        /// object as an OutputConfig reads the base Id and IdString instead, which this class never
        /// sets.
        /// </summary>
        public new int Id { get; set; }
        public new string IdString
        {
            get => "output_" + Id.ToString();
        }

        public string name = "";
        public string Name {
            get => name;
            set => name = value;
        }

        private string description = "";
        public string Description {
            get => description;
            set => description = value;
        }

        public int modesCount = 0;
        public int ModesCount {
            // Returns whichever is larger: with ModesCount set to 5 and 3 modes listed it gives 5,
            // and with 8 modes listed it gives 8.
            get => ((modes.Count > modesCount) ? modes.Count : modesCount);
            set => modesCount = value;
        }

        List<DisplayMode> modes = new List<DisplayMode>();
        public List<DisplayMode> Modes
        {
            get => modes;
            set => modes = value;
        }

        public OutputStatus(): base() { }

        public OutputStatus(int id) : this()
        {
            this.Id = id;
        }

        /// <summary>
        /// Compares each mode's ResolutionString ignoring case, so "default" matches a mode whose
        /// resolution is Size.Empty; an empty mode list gives false.
        /// </summary>
        public bool HasResolution(string resolutionString)
        {
            foreach (var mode in modes)
                if (mode.ResolutionString.EqualsIgnoreCase(resolutionString)) return true;
            return false;
        }

        public override bool Equals(object obj)
        {
            if (obj is OutputStatus)
            {
                return (Equals(obj as OutputStatus));
            }
            return false;
        }

        /// <summary>
        /// Unlike the base comparison, UseML is not compared here, while Id, Name, Description, the
        /// mode count and the modes are. Name and Description must match exactly, including case.
        /// </summary>
        public bool Equals(OutputStatus other)
        {
            if (other == null) return false;
            return ((Id == other.Id)
                && (Index == other.Index)
                && (Name == other.Name)
                && (Description == other.Description)
                && (ModesCount == other.ModesCount)
                && (CollectionComparer<DisplayMode>.AreEqual(Modes, other.Modes))
                && (Resolution == other.Resolution)
                && (RefreshRate == other.RefreshRate)
                && (Position == other.Position)
                && (Rotation == other.Rotation));
        }

        public static bool operator ==(OutputStatus a, OutputStatus b)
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

        public static bool operator !=(OutputStatus a, OutputStatus b)
        {
            return !(a == b);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }
}
