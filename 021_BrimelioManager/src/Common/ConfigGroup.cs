using System;
using System.Collections.Generic;
using System.ComponentModel;
using Brimelio.Manager.Toolkit;
using Brimelio.Manager.Toolkit.CustomAttributes;

namespace Brimelio.Manager.Common
{
    /// <summary>
    /// ConfigGroup consists a group of client devices or client users. A ConfigGroup can have subgroups
    /// or each client inside a group can have specific configurations.
    /// </summary>
    [Serializable]
    public class ConfigGroup : IConfigObject, IEquatable<ConfigGroup>, ICloneable
    {
        /// <summary>
        /// id and pid start at -1, so a group from the default constructor has no id and no parent
        /// yet. Because Equals compares Ids only, two such unsaved groups count as equal.
        /// </summary>
        private int id = -1;
        private int pid = -1;
        private string uid;
        private string label = string.Empty;
        private string name = string.Empty;
        private string domain = string.Empty;
        private string desc = string.Empty;
        
        #region Special Group Ids
        /// <summary>
        /// These root ids are public mutable statics that stay -1 until something assigns them. A
        /// group compared against them before then matches only other unassigned ids.
        /// </summary>
        public static int THINCLIENTS_CONFIG_ROOTID = -1;
        public static int USERS_CONFIG_ROOTID = -1;
        public static int TEMPLATES_ROOTID = -1;
        #endregion

        /// <summary>
        /// Unique identifer of the group
        /// </summary>
        public int Id
        {
            get { return id; }
            set { id = value; }
        }

        /// <summary>
        /// Unique identifer of the group's parent group
        /// </summary>
        public int ParentId
        {
            get { return pid; }
            set { pid = value; }
        }
        
        /// <summary>
        /// A unique string representing the group. This is different than the <see cref="Id"/> in that
        /// the UID is unique across all database instances and not just the local database.
        /// </summary>
        [ReportField("UID")]
        [Browsable(false)]
        [DbFieldName("uid")]
        public string UID
        {
            get { return uid; }
            set { uid = value; }
        }

        /// <summary>
        /// Get/Set the type of the configuration group.
        /// </summary>
        public ConfigGroupType Type { get; set; }

        /// <summary>
        /// Folds roots and groups into one family. DomainRoot and DomainGroup give DomainGroup,
        /// ThinClientsRoot and ThinClientGroup give ThinClientGroup, and every other type gives
        /// None.
        /// </summary>
        public ConfigGroupType SubType
        {
            get
            {
                if (Type == ConfigGroupType.DomainGroup || Type == ConfigGroupType.DomainRoot)
                    return ConfigGroupType.DomainGroup;
                if (Type == ConfigGroupType.ThinClientGroup || Type == ConfigGroupType.ThinClientsRoot)
                    return ConfigGroupType.ThinClientGroup;

                return ConfigGroupType.None;
            }
        }

        /// <summary>
        /// Get the type of the configuration group.
        /// </summary>
        public ConfigGroupType CfgGroupType => Type;

        /// <summary>
        /// A ThinClient with children gets the fixed text. A ThinClient without children gets the
        /// platform display name, a space, then the type display name. Every other type gets its
        /// type display name alone.
        /// </summary>
        public string TypeString
        {
            get
            {
                if (Type == ConfigGroupType.ThinClient)
                {
                    // HasChildren is a stored flag and is not derived from SubGroups, so it must
                    // be set by whoever fills the group.
                    if (HasChildren)
                        return "Windows local accounts";
                    else
                        return String.Format("{0} {1}", EnumHelper.GetDisplayName(Platform), EnumHelper.GetDisplayName(Type));
                }
                else
                    return EnumHelper.GetDisplayName(Type);
            }
        }

        /// <summary>
        /// Configuration group user friendly name. For thin clients, it is typically the computer name
        /// For user and user groups, this is a concatanetion of the community name and the user name (community\username).
        /// annotation.
        /// For domain account groups (Id >= 5), this represents the group name as defined in the community annotation
        /// </summary>
        public string Label
        {
            get { return label; }
            set { label = value; }
        }

        /// <summary>
        /// The name of the device or user-group
        /// </summary>
        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        // Display name is the same thing as the label
        public string DisplayName
        {
            get { return label; }
            set { label = value; }
        }

        // Fully qualified.
        public string QName
        {
            get
            {
                // The order of these checks matters, because the range tests rely on the numeric
                // order of ConfigGroupType. DomainUser is tested first so it wins over the range
                // below, and every type at or above ThinClient returns Name. Reordering or
                // inserting enum members changes which branch a type takes.
                if (Type == ConfigGroupType.DomainUser)
                    return $"{domain}\\{name}";
                else if (Type >= ConfigGroupType.DomainRoot && Type <= ConfigGroupType.DomainGroup)
                    return label;
                else if (Type >= ConfigGroupType.ThinClient)
                    return name;
                else if (Type == ConfigGroupType.RoamingUser)
                    return name;
                else if (Type == ConfigGroupType.Template)
                    return name;

                // Fallback for types not matched above. For example, label "L", domain "D" and
                // name "N" give "L:D\N".
                return $"{label}:{domain}\\{name}";
            }
        }

        /// <summary>
        /// The domain name that owns this group if it is a user or user group
        /// </summary>
        public string Domain
        {
            get { return domain; }
            set { domain = value; }
        }

        /// <summary>
        /// IConfigGroup description as defined in the management console
        /// </summary>
        public string Description
        {
            get { return desc; }
            set { desc = value; }
        }

        /// <summary>
        /// The platform on which is installed the client agent
        /// </summary>
        public ClientPlatform Platform { get; set; }

        /// <summary>
        /// The type of client agent that is installed
        /// </summary>
        public AgentType AgentType { get; set; }

        /// <summary>
        /// Starts as an empty list so children can be added without a null check. The setter
        /// accepts any list, including null.
        /// </summary>
        private List<ConfigGroup> subGroups = new List<ConfigGroup>();

        /// <summary>
        /// A list of child ConfigGroup objects.
        /// </summary>
        public List<ConfigGroup> SubGroups
        {
            get { return subGroups; }
            set { subGroups = value; }
        }

        /// <summary>
        /// Indicates whether group has any children.
        /// </summary>
        public bool HasChildren { get; set; }

        /// <summary>
        /// Indicates number of children.
        /// </summary>
        public int Count { get; set; }

        /// <summary>
        /// Default constructor. Configuration group Id is set to -1 by default.
        /// </summary>
        public ConfigGroup()
        {
        }

        /// <summary>
        /// Constructor that takes in <see cref="Id"/>
        /// </summary>
        /// <param name="id">Configuration group id</param>
        public ConfigGroup(int id) : this()
        {
            this.id = id;
        }

        #region Operator Overrides and IEquatable

        /// <summary>
        /// Determines if two IConfigGropus are equal by comparing each individual properties.
        /// Does NOT compare child groups
        /// </summary>
        public bool MemberwiseEquals(ConfigGroup other)
        {
            // Text fields are compared ignoring case; Id, ParentId, Type and Platform are compared
            // exactly. QName and SubType are derived from the other fields. UID, AgentType,
            // HasChildren, Count and SubGroups take no part.
            if (other == null)
                return false;

            return Id == other.Id &&
                ParentId == other.ParentId &&
                Type == other.Type &&
                Label.EqualsIgnoreCase(other.Label) &&
                Name.EqualsIgnoreCase(other.Name) &&
                QName.EqualsIgnoreCase(other.QName) &&
                SubType == other.SubType &&
                Domain.EqualsIgnoreCase(other.Domain) &&
                Description.EqualsIgnoreCase(other.Description) &&
                Platform == other.Platform;
        }

        /// <summary>
        /// Determines if the current configuration group is equal to the other.
        /// </summary>
        public override bool Equals(object obj)
        {
            ConfigGroup other = obj as ConfigGroup;
            return other != null && Equals(other);
        }

        /// <summary>
        /// Determines if the current configuration group is equal to the other.
        /// </summary>
        public bool Equals(ConfigGroup other)
        {
            // Identity is the Id alone: two groups with the same Id but different names or types
            // are equal here. Use MemberwiseEquals to compare field by field.
            return other != null && Id == other.Id;
        }

        /// <summary>
        /// Determines if two IConfigGropus are equal by comparing their Ids.
        /// </summary>
        public static bool operator ==(ConfigGroup a, ConfigGroup b)
        {
            // Checking ReferenceEquals first makes null == null true. The casts to object keep the
            // null checks from calling this operator again.
            if (ReferenceEquals(a, b))
                return true;

            if (((object)a == null) || ((object)b == null))
                return false;

            return a.Equals(b);
        }

        /// <summary>
        /// Determines if two IConfigGropus are NOT equal by comparing their Ids.
        /// </summary>
        public static bool operator !=(ConfigGroup a, ConfigGroup b)
        {
            return !(a == b);
        }

        public override int GetHashCode()
        {
            return Id.GetHashCode();
        }
        #endregion

        public object Clone()
        {
            // Only the scalar fields are copied. UID, AgentType, HasChildren and Count keep their
            // defaults, and the clone gets a new empty SubGroups list rather than the children.
            return new ConfigGroup(Id)
            {
                ParentId = this.ParentId,
                Type = this.Type,
                Label = this.Label,
                Name = this.Name,
                Domain = this.Domain,
                Description = this.Description,
                Platform = this.Platform
            };
        }

        public override String ToString()
        {
            return $"{{Id:{Id}, Name:{Name}, ParentId:{ParentId}, Type:{Type.ToString()}, Platform:{Platform.ToString()}, Description:{Description}";
        }
    }
}
