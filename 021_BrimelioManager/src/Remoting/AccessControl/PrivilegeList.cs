/*
 * Holds the privileges granted to one role, tagged with a SID string and a group id, as a
 * List<Privilege> that the indexers keep free of duplicates. Setting an entry to true adds the
 * privilege once, and setting it to false removes it. The string indexer and the helper methods
 * parse privilege names, so callers can work with names instead of enum values.
 */
using System;
using System.Collections.Generic;

namespace Brimelio.Manager.Remoting.AccessControl
{
    [Serializable]
    public class PrivilegeList : List<Privilege>
    {
        public bool IsNew { get; set; } = false;

        public string SidString { get; set; }

        public int GroupId { get; set; } = 0;

        public bool this[Privilege privilege]
        {
            // Reading by enum value is a linear membership test.
            get => Contains(privilege);
            set
            {
                // Checking Contains before Add keeps duplicates out, so each privilege appears at
                // most once.
                if (value)
                {
                    if (!Contains(privilege))
                    {
                        Add(privilege);
                    }
                }
                else if (Contains(privilege))
                {
                    Remove(privilege);
                }
            }
        }

        public bool this[string privName]
        {
            get
            {
                // Enum.TryParse here is case-sensitive and also accepts numeric strings; a name
                // that does not parse reads as not granted.
                return Enum.TryParse(privName, out Privilege filePrivilege) && Contains(filePrivilege);
            }
            set
            {
                // A name that does not parse is ignored on write, so AddPrivilege and
                // RemovePrivilege do nothing for it.
                if (Enum.TryParse(privName, out Privilege filePrivilege))
                {
                    if (value)
                    {
                        if (!Contains(filePrivilege))
                        {
                            Add(filePrivilege);
                        }
                    }
                    else if (Contains(filePrivilege))
                    {
                        Remove(filePrivilege);
                    }
                }
            }
        }

        public List<string> GetEnabledPrivilegeNames()
        {
            // Every entry counts as granted, so the enabled names are simply all entries as
            // strings, in list order.
            return ConvertAll(p => p.ToString());
        }

        public PrivilegeList(bool newRole = false)
        {
            IsNew = newRole;
        }

        public PrivilegeList(string sidString, int groupId = 0, bool newRole = false)
        {
            IsNew = newRole;
            SidString = sidString;
            GroupId = groupId;
        }

        public bool HasPrivilege(string privName)
        {
            return this[privName];
        }

        public void AddPrivilege(string privName)
        {
            this[privName] = true;
        }

        public void RemovePrivilege(string privName)
        {
            this[privName] = false;
        }
    }
}
