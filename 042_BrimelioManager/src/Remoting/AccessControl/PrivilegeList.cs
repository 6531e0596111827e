using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace Brimelio.Manager.Remoting.AccessControl
{
    /// <summary>
    /// A list of privileges applicable to a specific security group.
    /// </summary>
    [Serializable]
    public class PrivilegeList : List<Privilege>
    {
        /// <summary>
        /// boolean value that indicates this object is a placeholder until populated 
        /// by the server.  This is mainly used in a user interface situation to provide
        /// a place for a newly added privilege (e.g. node label)
        /// </summary>
        public bool IsNew { get; set; }
        

        /// <summary>
        /// Sid string of the security group
        /// </summary>
        public string SidString { get; set; }

        /// <summary>
        /// The list holds each privilege once: setting true adds only if absent, setting false
        /// removes it.
        /// </summary>
        public bool this[Privilege privilege]
        {
            get
            {
                return this.Contains(privilege);
            }

            set
            {
                if (value)
                {
                    if (!this.Contains(privilege))
                    {
                        this.Add(privilege);
                    }
                }
                else if (this.Contains(privilege))
                {
                    this.Remove(privilege);
                }
            }
        }

        /// <summary>
        /// Names that fail Enum.TryParse read as false and are ignored on set. TryParse is
        /// case-sensitive here and also accepts numeric strings such as "3".
        /// </summary>
        public bool this[string privName]
        {
            get
            {
                Privilege privilege;
                return (Enum.TryParse<Privilege>(privName, out privilege)) && this.Contains(privilege);
            }

            set
            {
                Privilege privilege;
                if (Enum.TryParse<Privilege>(privName, out privilege))
                {
                    if (value)
                    {
                        if (!this.Contains(privilege))
                        {
                            this.Add(privilege);
                        }
                    }
                    else if (this.Contains(privilege))
                    {
                        this.Remove(privilege);
                    }
                }                
            }
        }

        /// <summary>
        /// Return the list of enabled privilege names in this list.
        /// </summary>
        /// <returns></returns>
        public List<string> GetEnabledPrivilegeNames()
        {
            // Every entry counts as enabled; a privilege is enabled simply by being in the list.
            return this.ConvertAll(p => p.ToString());
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public PrivilegeList(bool newRole = false)
        {
            this.IsNew = newRole;
        }
        /// <summary>
        /// groupId defaults to 0 when not supplied.
        /// </summary>
        public PrivilegeList(string sidString, int groupId = 0, bool newRole = false)
        {
            this.IsNew = newRole;
            this.SidString = sidString;
            this.GroupId = groupId;
        }

        public int GroupId { get; set; }

        /// <summary>
        /// Helpers route through the string indexer, so unknown names are silently ignored.
        /// </summary>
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
