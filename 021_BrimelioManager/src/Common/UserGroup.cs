/*
 * Holds one node of a group tree: an id, a parent id, a GroupType, a platform and four strings.
 * The type decides how QName is built from label, domain and name and which type SubGroupType
 * reports for children, and EqualsGRP compares two nodes member by member.
 */
namespace Brimelio.Manager.Common
{
    using System;

    [Serializable()]
    public class UserGroup
    {
        private int id;
        private int pid;
        private GroupType type;
        private ThinClientPlatform platform;

        public int Id
        {
            get { return id; }
            set { id = value; }
        }

        public int ParentId
        {
            get { return pid; }
            set { pid = value; }
        }

        public GroupType Type
        {
            get { return type; }
            set { type = value; }
        }

        public string Label
        {
            get { return label; } 
            set { label = value; }
        }

        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        public string QName
        {
            get
            {
                // Roots, thin-client groups and domain groups give the label, ThinClient gives the
                // domain, local and roaming users and templates give the name, and DomainUser
                // joins domain and name, e.g. domain "d" and name "u" give "d/u". Any other type,
                // None included, gives label:domain/name, e.g. "L:d/u".
                if (type == GroupType.ThinClientsRoot) return label;
                else if (type == GroupType.DomainRoot) return label;
                else if (type == GroupType.TemplateRoot) return label;
                else if (type == GroupType.ThinClient) return domain;
                else if (type == GroupType.ThinClientGroup) return label;
                else if (type == GroupType.LocalUser) return name;
                else if (type == GroupType.DomainUser) return domain + '/' + name;
                else if (type == GroupType.RoamingUser) return name;
                else if (type == GroupType.DomainGroup) return label;
                else if (type == GroupType.Template) return name;
                else return label + ':' + domain + '/' + name;
            }
        }

        public GroupType SubGroupType
        {
            get
            {
                // Only domain roots and groups nest domain groups, only thin-client roots and
                // groups nest thin-client groups; every other type gives None.
                if (type == GroupType.DomainGroup || type == GroupType.DomainRoot) return GroupType.DomainGroup;
                else if (type == GroupType.ThinClientGroup || type == GroupType.ThinClientsRoot) return GroupType.ThinClientGroup;
                else return GroupType.None;
            }
        }

        public string Domain
        {
            get { return domain; }
            set { domain = value; }
        }

        public string Description 
        {
            get { return desc; }
            set { desc = value; }
        }

        public ThinClientPlatform Platform 
        {
            get { return platform; }
            set { platform = value; }
        }

        public bool EqualsGRP(UserGroup compareTo)
        {
            // Returns false on null or on any differing member; strings compare by value, and
            // QName and SubGroupType are computed from the other members.
            if (compareTo == null ||
                this.Id != compareTo.Id ||
                this.ParentId != compareTo.ParentId ||
                this.Type != compareTo.Type ||
                this.Label != compareTo.Label ||
                this.Name != compareTo.Name ||
                this.QName != compareTo.QName ||
                this.SubGroupType != compareTo.SubGroupType ||
                this.Domain != compareTo.Domain ||
                this.Description != compareTo.Description ||
                this.Platform != compareTo.Platform)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Start as empty strings so QName and comparisons work before any setter runs.
        /// </summary>
        private string label  = "";
        private string name   = "";
        private string domain = "";
        private string desc   = "";
    }
}
