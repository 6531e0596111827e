/*
 * Records one process in a terminal session as a session id, a process id, a process name and an
 * owner name. Two instances are equal when both ids match and both names match ignoring case. The
 * == and != operators handle null and then defer to Equals.
 */
using System;
using Brimelio.Manager.Toolkit;

namespace Brimelio.Manager.Common
{
    [Serializable]
    public class WtsProcessInfo : IEquatable<WtsProcessInfo>
    {
        public int SessionId;
        public int ProcessId;
        protected string name = "";
        protected string owner = "";

        public string ProcessName
        {
            get => name;
            // Null becomes an empty string, so neither name is ever null when compared or printed.
            set => name = value ?? "";
        }

        public string OwnerName
        {
            get => owner;
            set => owner = value ?? "";
        }

        /// <summary>
        /// Leaves both ids at 0 and both names empty.
        /// </summary>
        public WtsProcessInfo()
        {
        }

        public WtsProcessInfo(int sessionId, int processId, string processName, string ownerName)
        {
            SessionId = sessionId;
            ProcessId = processId;
            ProcessName = processName;
            OwnerName = ownerName;
        }

        public override bool Equals(object obj) => obj is WtsProcessInfo && Equals(obj as WtsProcessInfo);

        public bool Equals(WtsProcessInfo other)
        {
            // This goes through the == operator, which returns false here when other is null.
            if (other == (WtsProcessInfo)null)
                return false;
            return (SessionId == other.SessionId && ProcessId == other.ProcessId &&
                    ProcessName.EqualsIgnoreCase(other.ProcessName) &&
                    OwnerName.EqualsIgnoreCase(other.OwnerName));
        }

        public static bool operator ==(WtsProcessInfo a, WtsProcessInfo b)
        {
            if (ReferenceEquals(a, b))
                return true;
            if ((object)a == null || (object)b == null)
                return false;
            return a.Equals(b);
        }

        public static bool operator !=(WtsProcessInfo a, WtsProcessInfo b) => !(a == b);

        /// <summary>
        /// The hash combines the session and process ids, which equal instances always share.
        /// </summary>
        public override int GetHashCode() => unchecked((SessionId * 397) ^ ProcessId);

        /// <summary>
        /// Produces text such as "{1, 100, app, owner}".
        /// </summary>
        public override string ToString() => "{" + SessionId + ", " + ProcessId + ", " + ProcessName + ", " + OwnerName + "}";
    }
}
