using System;
using Brimelio.Manager.Toolkit;

namespace Brimelio.Manager.Common
{
    /// <summary>
    /// Class representing Process execution information on a remote computer system
    /// by using the property of WTS.
    /// </summary>
    [Serializable]
    public class WtsProcessInfo: IEquatable<WtsProcessInfo>
    {
        // The session identifier of the process.
        public int SessionId;

        // The process identifier.
        public int ProcessId;

        // the name of the process executable.
        protected string name = "";

        // The name of the process executable.
        public string ProcessName
        {
            get { return name; }
            // The setter stores null as "".
            set { name = value ?? ""; }
        }

        // the process owner (domain\user).
        protected string owner = "";

        // The name of the account that is running the process.
        public string OwnerName
        {
            get { return owner; }
            set { owner = value ?? ""; }
        }

        /// <summary>
        /// Initialize a new instance of WtsProcessInfo.
        /// </summary>
        public WtsProcessInfo()
        {
        }

        /// <summary>
        /// Initialize a new instance of WtsProcessInfo by giving
        /// <see cref="SessionId"/>, <see cref="ProcessId"/>, <see cref="ProcessName"/>, <see cref="OwnerName"/>.
        /// </summary>
        public WtsProcessInfo(int sessionId, int processId, string processName, string ownerName)
        {
            // Names go through the setters, so null arguments become "".
            SessionId = sessionId;
            ProcessId = processId;
            ProcessName = processName;
            OwnerName = ownerName;
        }

        #region IEquatable Implementation
        /// <summary>
        /// Determines whether the specified Object is equal to the current instance
        /// </summary>
        /// <param name="obj">The object to compare with the current instance.</param>
        /// <returns>
        /// true if the value in the WtsProcessInfo parameter equals the value of this instance; otherwise,
        /// false.
        /// </returns>
        public override bool Equals(object obj)
        {
            // `is` is false for null, so a null argument returns false without reaching the typed
            // overload.
            return obj is WtsProcessInfo && Equals(obj as WtsProcessInfo);
        }

        /// <summary>
        /// Determines whether the specified instance is equal to the current instance.
        /// </summary>
        /// <param name="other">The WtsProcessInfo instance to compare with the current instance</param>
        /// <returns>
        /// true if the value in the WtsProcessInfo parameter equals the value of this instance; otherwise,
        /// false.
        /// </returns>
        public bool Equals(WtsProcessInfo other)
        {
            // This goes through the overloaded ==, whose object casts keep it from calling back
            // into Equals.
            if (other == (WtsProcessInfo)null) return false;

            // All four fields must match; the process name and owner ignore case.
            return SessionId == other.SessionId && ProcessId == other.ProcessId && ProcessName.EqualsIgnoreCase(other.ProcessName) && OwnerName.EqualsIgnoreCase(other.OwnerName);
        }

        /// <summary>
        /// Compare two instances of WtsProcessInfo by every property.
        /// </summary>
        /// <param name="a">One of WtsProcessInfo instance.</param>
        /// <param name="b">Another one WtsProcessInfo instance.</param>
        /// <returns>
        /// true if a equals to b; otherwise,false.
        /// </returns>
        public static bool operator ==(WtsProcessInfo a, WtsProcessInfo b)
        {
            if (ReferenceEquals(a, b))
                return true;

            // The object casts force a reference check; using == on the typed values would call
            // this operator again without end.
            if ((object)a == null || (object)b == null)
                return false;

            return a.Equals(b);
        }

        /// <summary>
        /// Compare two instances of WtsProcessInfo by every property.
        /// </summary>
        /// <param name="a">One of WtsProcessInfo instance.</param>
        /// <param name="b">Another one WtsProcessInfo instance.</param>
        /// <returns>
        /// true if a is not equal to  b; otherwise,false.
        /// </returns>
        public static bool operator !=(WtsProcessInfo a, WtsProcessInfo b)
        {
            return !(a == b);
        }

        /// <summary>
        /// Serves as a GetHashCode function for a particular type.
        /// </summary>
        /// <returns>
        /// A hash code for a particular WtsProcessInfo instance.
        /// </returns>
        public override int GetHashCode()
        {
            return SessionId.GetHashCode() ^ (ProcessId.GetHashCode() * 397);
        }
        /// <summary>
        /// Returns a String that represents this WtsProcessInfo instance.
        /// </summary>
        /// <returns>
        /// The {SessionId, ProcessId, ProcessName, OwnerName} format string that represents this instance.
        /// </returns>
        public override string ToString()
        {
            return @"{" + SessionId + @", " + ProcessId + @", " + ProcessName + @", " + OwnerName + @"}";
        } 
        #endregion
    }
}
