using System;
using Brimelio.Manager.Toolkit;

namespace Brimelio.Manager.Common
{
    /// <summary>
    /// Represents a remote access connection type.
    /// </summary>
    [Serializable]
    public class ClientConnection
        : ICloneable, IEquatable<ClientConnection>
    {
        /// <summary>
        /// Brimelio plug-in that defines this connection.
        /// </summary>
        public string PluginName
        {
            get { return pluginName; }
            set { pluginName = value; }
        }

        /// <summary>
        /// Name of the remote access connection type.
        /// </summary>
        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        /// <summary>
        /// Display name of the remote access connection type.
        /// </summary>
        public string DisplayName
        {
            // An empty display name falls back to Name. Equality therefore compares the effective
            // display name, not the stored field.
            get { return displayName.IsEmpty() ? name : displayName; }
            set { displayName = value; }
        }

        /// <summary>
        /// Gets or sets the connection's user ID.
        /// </summary>
        public int UserId
        {
            get { return uid; }
            set { uid = value; }
        }

        private string pluginName = string.Empty;
        private string name = string.Empty;
        private string displayName = string.Empty;
        private int uid = -1;

        public ClientConnection(string pluginName, string name, int uid)
        {
            this.pluginName = pluginName;
            this.name = name;
            this.uid = uid;
        }

        public ClientConnection(string pluginName, string name, string displayName, int uid)
            : this(pluginName, name, uid)
        {
            this.displayName = displayName;
        }

        /// <summary>
        /// Creates a shallow copy of the calling object.
        /// </summary>
        /// <returns>A shallow copy of the calling object.</returns>
        public object Clone()
        {
            // Every field is a string or an int, so the copy shares no mutable state with the
            // original.
            return this.MemberwiseClone();
        }

        /// <summary>
        /// Determines whether the calling object is equal to another ClientConnection, using pluginName, displayName, name, and uid.
        /// </summary>
        /// <param name="other">The other ClientConnection to compare.</param>
        /// <returns>True if the calling object and the other object are deeply equal; otherwise False.</returns>
        public bool MemeberwiseEquals(ClientConnection other)
        {
            if (other == null)
                return false;

            return this.PluginName.EqualsIgnoreCase(other.PluginName)
                && this.DisplayName.EqualsIgnoreCase(other.DisplayName)
                && this.Name.EqualsIgnoreCase(other.Name)
                && this.UserId.Equals(other.UserId);
        }

        /// <summary>
        /// Determines whether the calling object is equal to another object.
        /// </summary>
        /// <param name="obj">Object to compare.</param>
        /// <returns>True if the calling object is equal to the other object; otherwise False.</returns>
        public override bool Equals(object obj)
        {
            // The pattern test rejects both null and objects that are not ClientConnection.
            if (!(obj is ClientConnection other))
                return false;

            return Equals(other);
        }

        /// <summary>
        /// Determines whether the calling object is equal to another ClientConnection object.
        /// </summary>
        /// <param name="other">ClientConnection to compare.</param>
        /// <returns>True if the calling object is equal to the other ClientConnection; otherwise False.</returns>
        public bool Equals(ClientConnection other)
        {
            if (other == null)
                return false;

            // UserId is left out here, so collections and == treat the same connection type for
            // different users as equal.
            return this.PluginName.EqualsIgnoreCase(other.PluginName)
                && this.DisplayName.EqualsIgnoreCase(other.DisplayName)
                && this.Name.EqualsIgnoreCase(other.Name);
        }

        /// <summary>
        /// Determines whether one ClientConnection is equal to another, using pluginName, displayName, and name.
        /// </summary>
        /// <param name="a">ClientConnection to compare.</param>
        /// <param name="b">ClientConnection to compare.</param>
        /// <returns>True if one ClientConnection is equal to another; otherwise False.</returns>
        public static bool operator ==(ClientConnection a, ClientConnection b)
        {
            // Checking references first makes null == null true. Casting to object below avoids
            // recursing into this operator.
            if (ReferenceEquals(a, b))
                return true;

            if (((object)a == null) || ((object)b == null))
                return false;

            return a.Equals(b);
        }

        /// <summary>
        /// Determines whether one ClientConnection is unequal to another, using pluginName, displayName, and name.
        /// </summary>
        /// <param name="a">ClientConnection to compare.</param>
        /// <param name="b">ClientConnection to compare.</param>
        /// <returns>True if one ClientConnection is unequal to another; otherwise False.</returns>
        public static bool operator !=(ClientConnection a, ClientConnection b)
        {
            return !(a == b);
        }

        /// <summary>
        /// Gets a hashcode for the calling object.
        /// </summary>
        /// <returns>A hashcode for the calling object.</returns>
        public override int GetHashCode()
        {
            unchecked
            {
                int hash = 17;
                hash = hash * 31 + (PluginName == null ? 0 : StringComparer.OrdinalIgnoreCase.GetHashCode(PluginName));
                hash = hash * 31 + (DisplayName == null ? 0 : StringComparer.OrdinalIgnoreCase.GetHashCode(DisplayName));
                hash = hash * 31 + (Name == null ? 0 : StringComparer.OrdinalIgnoreCase.GetHashCode(Name));
                return hash;
            }
        }
    }
}
