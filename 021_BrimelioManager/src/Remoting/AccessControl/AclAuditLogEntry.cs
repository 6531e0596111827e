/*
 * Holds one audit record of an access-control change and gives it value equality, an ordering and
 * a free-text match. Equals compares every field, with role name, SID and actor matched ignoring
 * case and the diff text matched exactly. GetHashCode mixes only fields that Equals also requires
 * to match. CompareTo sorts oldest first and breaks ties on the remaining fields in turn, and the
 * comparison operators delegate to it. ContainsText lets a search string hit either the timestamp,
 * read as a date or time, or any field's text.
 */
using System;
using Brimelio.Manager.Toolkit;

namespace Brimelio.Manager.Remoting.AccessControl
{
    [Serializable]
    public class AclAuditLogEntry : IComparable<AclAuditLogEntry>, IEquatable<AclAuditLogEntry>
    {
        public AclAuditObjectType ObjectType { get; set; }

        /// <summary>
        /// The string properties start empty, not null, because Equals, CompareTo and ContainsText
        /// call methods on them directly.
        /// </summary>
        public string RoleName { get; set; } = "";

        public string RoleSid { get; set; } = "";
    
        public AclAuditAction Action { get; set; }

        public string Actor { get; set; } = "";  // actorName

        public string DataDiffJsonString { get; set; } = "";  // actor applied the change detail

        public DateTime TimeStamp { get; set; } = DateTime.MinValue;

        public AclAuditLogEntry() { }

        public int CompareTo(AclAuditLogEntry other)
        {
            // Equals runs first, so entries equal under its case-insensitive rules give 0 even
            // when their strings differ in case. RoleSid appears only in this check and takes no
            // part in the ordering below.
            if (ReferenceEquals(this, other) || Equals(other)) return 0;
            if (other == null) return 1;

            if (TimeStamp.Equals(other.TimeStamp))
            {
                if (ObjectType.Equals(other.ObjectType))
                {
                    if (RoleName.Equals(other.RoleName, StringComparison.OrdinalIgnoreCase))
                    {
                        if (Action.Equals(other.Action))
                        {
                            if (Actor.Equals(other.Actor, System.StringComparison.OrdinalIgnoreCase))
                            {
                                return DataDiffJsonString.CompareTo(other.DataDiffJsonString);
                            }
                            return Actor.CompareTo(other.Actor);
                        }
                        return Action.CompareTo(other.Action);
                    }
                    // Equality above ignores case, but this fallback uses the culture-aware string
                    // CompareTo, so ties are broken by the current culture's rules.
                    return RoleName.CompareTo(other.RoleName);
                }
                return ObjectType.CompareTo(other.ObjectType);
            }
            return TimeStamp.CompareTo(other.TimeStamp);
        }
        
        public override bool Equals(object obj)
        {
            if (ReferenceEquals(this, obj)) return true;
            return obj is AclAuditLogEntry && Equals(obj as AclAuditLogEntry);
        }

        public bool Equals(AclAuditLogEntry other)
        {
            if (ReferenceEquals(this, other)) return true;
            if (other == null) return false;

            return TimeStamp.Equals(other.TimeStamp)
                   && ObjectType == other.ObjectType
                   && RoleName.Equals(other.RoleName, System.StringComparison.OrdinalIgnoreCase)
                   && RoleSid.Equals(other.RoleSid, System.StringComparison.OrdinalIgnoreCase)
                   && Action == other.Action
                   && Actor.Equals(other.Actor, System.StringComparison.OrdinalIgnoreCase)
                   && DataDiffJsonString.Equals(other.DataDiffJsonString);
        }

        public override int GetHashCode()
        {
            // RoleName and Actor are left out of the hash. Equals demands that the four mixed
            // fields match, so equal entries still hash alike.
            return TimeStamp.GetHashCode() ^ ObjectType.GetHashCode() ^ Action.GetHashCode() ^ StringComparer.OrdinalIgnoreCase.GetHashCode(RoleSid);
        }

        public override string ToString()
        {
            return $"{{{TimeStamp},{ObjectType},{RoleName},{RoleSid},{Action},{Actor},{DataDiffJsonString}}}";
        }

        public static bool operator < (AclAuditLogEntry left, AclAuditLogEntry right)
        {
            // The left operand is dereferenced, so it must be non-null. A null right operand makes
            // CompareTo return 1, so null sorts before any entry.
            return left.CompareTo(right) < 0;
        }

        public static bool operator <= (AclAuditLogEntry left, AclAuditLogEntry right)
        {
            return left.CompareTo(right) <= 0;
        }

        public static bool operator > (AclAuditLogEntry left, AclAuditLogEntry right)
        {
            return left.CompareTo(right) > 0;
        }

        public static bool operator >= (AclAuditLogEntry left, AclAuditLogEntry right)
        {
            return left.CompareTo(right) >= 0;
        }

        public bool ContainsText(string searchText)
        {
            // Null or empty text matches nothing and falls through to false.
            if (!string.IsNullOrEmpty(searchText))
            {
                if (DateTime.TryParse(searchText, out DateTime dtm))
                {
                    // A time matches to the finest part the text gives: minute, second or millisecond.
                    long unit = dtm.Millisecond > 0 ? TimeSpan.TicksPerMillisecond : dtm.Second > 0 ? TimeSpan.TicksPerSecond : TimeSpan.TicksPerMinute;
                    // Text that includes a time truncates TimeStamp to that unit. For example,
                    // 10:30:15 uses seconds, so a TimeStamp of 10:30:15.742 becomes 10:30:15.000,
                    // and with the same date it matches the parsed value. A midnight time counts
                    // as no time, so the text then matches the whole calendar day.
                    if (dtm.TimeOfDay > TimeSpan.Zero ? TimeStamp.Ticks - TimeStamp.Ticks % unit == dtm.Ticks : TimeStamp.Date.Equals(dtm.Date))
                    {
                        return true;
                    }
                }

                // When the time test fails, the search goes on through the fields. ObjectType and
                // Action match by their enum text, and DataDiffJsonString is matched here ignoring
                // case, although Equals compares it exactly.
                if (ObjectType.ToString().Contains(searchText, StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
                
                if (RoleName.Contains(searchText, StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }

                if (RoleSid.Contains(searchText, StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
                
                if (Action.ToString().Contains(searchText, StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
                
                if (Actor.Contains(searchText, StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
                
                if (DataDiffJsonString.Contains(searchText, StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }

            return false;
        }
    }
}
