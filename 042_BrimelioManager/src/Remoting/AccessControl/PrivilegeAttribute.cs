using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Brimelio.Manager.Remoting.AccessControl
{
    /// <summary>
    /// Attribute to link Privilege to descriptive text, and its category.
    /// </summary>
    [Serializable]
    public class PrivilegeAttribute: Attribute   
    {
        /// <summary>
        /// List of Privilege names
        /// </summary>
        public List<Privilege> Privileges { get; private set; } = new List<Privilege>();

        /// <summary>
        /// False means holding any one listed Privilege is enough.
        /// </summary>
        private bool requireAll = false;
        /// <summary>
        /// True if ALL Privilege(s) in the list are required to perform an action (e.g. apply client configuration). Default is false.
        /// </summary>
        public bool RequireAll { get { return requireAll; } set { this.requireAll = value; } }

        private string description = string.Empty;
        /// <summary>
        /// Description - purpose of this attribute - describing the Privilege.
        /// </summary>
        public string Description
        {
            get { return this.description; }
            set { this.description = value; }
        }

        /// <summary>
        /// constructor
        /// </summary>
        public PrivilegeAttribute( params Privilege[] privilegeNames)
        {
            // A null or empty params array gives an empty list rather than null.
            this.Privileges = ( privilegeNames != null && privilegeNames.Length > 0)
                            ? new List<Privilege>(privilegeNames)
                            : new List<Privilege>();
        }
    }
}
