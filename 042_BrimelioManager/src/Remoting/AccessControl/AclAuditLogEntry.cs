/*
 * Records one change to a role's privileges and gives it value equality, a sort order, a text form
 * and a free-text search. Equals and GetHashCode agree on case rules, and CompareTo orders by time
 * first. Equals, CompareTo and ContainsText call methods on the string properties, so they rely on
 * those staying non-null; the initializers start them empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Brimelio.Manager.Toolkit;

namespace Brimelio.Manager.Remoting.AccessControl
{
    /// <summary>
    /// Log entry used to track changes made to roles/groups of Privileges.
    /// </summary>
    [Serializable]
    public class AclAuditLogEntry: IComparable<AclAuditLogEntry>, IEquatable<AclAuditLogEntry>
    {
        /// <summary>
        /// Object type of AccessAndControlList (AclObjectType) for which this log entry is applicable.
        /// </summary>
        public AclAuditObjectType ObjectType { get; set; }

        /// <summary>
        /// AclAction taken (e.g. Added, Removed, Renamed [Name & Description], Modified [Privileges]) for this log entry.
        /// </summary>
        public AclAuditAction Action { get; set; }

        /// <summary>
        /// DateTime of this log entry.
        /// </summary>
        public DateTime TimeStamp { get; set; } = DateTime.MinValue;

        /// <summary>
        /// Name of Role/Group (e.g. "Level-1 admins").
        /// </summary>
        public string RoleName { get; set; } = "";

        /// <summary>
        /// Sddl (Sid) of Role/Group (e.g. "S-1-3-22-123499-38476383-1283848829-3848");
        /// </summary>
        public string RoleSid { get; set; } = "";

        /// <summary>
        /// User performing the action.
        /// </summary>
        public string Actor { get; set; } = "";

        /// <summary>
        /// Json-stringified IList of entries that were changed for this action (only for a Modify action). This is a list of 
        /// Privileges added or removed.
        /// </summary>
        public string DataDiffJsonString  { get; set; } = "";

        /// <summary>
        /// Leaves every property at its initializer: TimeStamp MinValue, empty strings, and enums
        /// at zero.
        /// </summary>
        public AclAuditLogEntry()
        {
        }

        #region IComparable, IEquatable, operator overrides

        /// <summary>
        /// Orders by TimeStamp, then ObjectType, RoleName, Action, Actor and DataDiffJsonString,
        /// taking the first key that differs; RoleSid plays no part.
        /// </summary>
        public int CompareTo(AclAuditLogEntry other)
        {
            // No == overload exists here, so this is reference identity; value-equal entries also
            // return 0.
            if (this == other || this.Equals(other))
                return 0;
            // A null other sorts before any entry.
            if (other is null)
                return 1;
            if (!this.TimeStamp.Equals(other.TimeStamp))
                return this.TimeStamp.CompareTo(other.TimeStamp);
            if (!this.ObjectType.Equals(other.ObjectType))
                return this.ObjectType.CompareTo(other.ObjectType);
            // Names equal apart from case are skipped here, so they fall through to the next key.
            if (!this.RoleName.Equals(other.RoleName, StringComparison.OrdinalIgnoreCase))
                return this.RoleName.CompareTo(other.RoleName);
            if (!this.Action.Equals(other.Action))
                return this.Action.CompareTo(other.Action);
            if (!this.Actor.Equals(other.Actor, StringComparison.OrdinalIgnoreCase))
                return this.Actor.CompareTo(other.Actor);
            return this.DataDiffJsonString.CompareTo(other.DataDiffJsonString);
        }

        /// <summary>
        /// Null or any other type gives false; an AclAuditLogEntry goes to the typed overload.
        /// </summary>
        public override bool Equals(Object obj)
        {
            if (this == obj)
                return true;

            return (obj is AclAuditLogEntry) && this.Equals(obj as AclAuditLogEntry);
        }
        /// <summary>
        /// RoleName, RoleSid and Actor match ignoring case; DataDiffJsonString must match exactly.
        /// </summary>
        public bool Equals(AclAuditLogEntry other)
        {
            if (this == other)
                return true;
            if (other is null)
                return false;
            return this.TimeStamp.Equals(other.TimeStamp)
                        && this.ObjectType == other.ObjectType
                        && this.RoleName.Equals(other.RoleName, StringComparison.OrdinalIgnoreCase)
                        && this.RoleSid.Equals(other.RoleSid, StringComparison.OrdinalIgnoreCase)
                        && this.Action == other.Action
                        && this.Actor.Equals(other.Actor, StringComparison.OrdinalIgnoreCase)
                        && this.DataDiffJsonString.Equals(other.DataDiffJsonString);
        }
        /// <summary>
        /// Uses only fields Equals compares, hashing RoleSid case-insensitively as Equals does, so
        /// equal entries always hash alike.
        /// </summary>
        public override int GetHashCode()
        {
            return (this.TimeStamp.GetHashCode()
                        ^ this.ObjectType.GetHashCode()
                        ^ this.Action.GetHashCode()
                        ^ StringComparer.OrdinalIgnoreCase.GetHashCode(this.RoleSid)
                        );
        }
        /// <summary>
        /// Doubled braces emit literal braces, giving
        /// {TimeStamp,ObjectType,RoleName,RoleSid,Action,Actor,DataDiffJsonString}.
        /// </summary>
        public override string ToString()
        {
            return string.Format("{{{0},{1},{2},{3},{4},{5},{6}}}",
                        this.TimeStamp, this.ObjectType, this.RoleName, this.RoleSid, this.Action, this.Actor, this.DataDiffJsonString );
        }

        /// <summary>
        /// Comparison operator overloads
        /// </summary>
        public static bool operator <(AclAuditLogEntry left, AclAuditLogEntry right)
        {
            // left must be non-null since CompareTo is called on it; a null right makes left
            // compare as greater.
            return left.CompareTo(right) < 0;
        }
        public static bool operator <=(AclAuditLogEntry left, AclAuditLogEntry right)
        {
            return left.CompareTo(right) <= 0;
        }
        public static bool operator >(AclAuditLogEntry left, AclAuditLogEntry right)
        {
            return left.CompareTo(right) > 0;
        }
        public static bool operator >=(AclAuditLogEntry left, AclAuditLogEntry right)
        {
            return left.CompareTo(right) >= 0;
        }
        #endregion

        /// <summary>
        /// Return true if the searchText matches this AclAuditLogEntry
        /// </summary>
        /// <param name="searchText"></param>
        /// <returns></returns>
        public bool ContainsText(string searchText)
        {
            // Null or empty search text returns false.
            if (!string.IsNullOrEmpty(searchText))
            {
                // Enum properties are searched by their member names.
                string objType = this.ObjectType.ToString();
                string roleName = this.RoleName;
                string roleSid = this.RoleSid;
                string aclAction = this.Action.ToString();
                string actor = this.Actor;
                string diffString = this.DataDiffJsonString;
                DateTime tme;
                // Text that parses as a date is matched only against TimeStamp and returns here,
                // never reaching the substring checks.
                if (DateTime.TryParse(searchText, out tme))
                {
                    // With a time part the full TimeStamp must match exactly; a date alone, or
                    // explicit midnight, matches any entry that day.
                    if (tme.TimeOfDay > TimeSpan.Zero)
                    {
                        return this.TimeStamp.Equals(tme);
                    }
                    else
                    {
                        return this.TimeStamp.Date.Equals(tme.Date);
                    }
                }
                // Remaining fields are tried in turn as case-insensitive substrings; the first hit
                // returns true.
                if (objType.Contains(searchText, StringComparison.OrdinalIgnoreCase))
                    return true;
                if (roleName.Contains(searchText, StringComparison.OrdinalIgnoreCase))
                    return true;
                if (roleSid.Contains(searchText, StringComparison.OrdinalIgnoreCase))
                    return true;
                if (aclAction.Contains(searchText, StringComparison.OrdinalIgnoreCase))
                    return true;
                if (actor.Contains(searchText, StringComparison.OrdinalIgnoreCase))
                    return true;
                if (diffString.Contains(searchText, StringComparison.OrdinalIgnoreCase))
                    return true;
            }
            return false;
        }
    }
}
