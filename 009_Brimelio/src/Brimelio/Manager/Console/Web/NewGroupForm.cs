namespace Brimelio.Manager.Console.Web
{
    using System;
    using System.Web;

    /// <summary>
    /// Form data for creating or editing a group. Id 0 means create. The nested settings and filter
    /// objects are null unless supplied.
    /// </summary>
    public class NewGroupForm
    {
        #region Variables
        protected string name = "";
        protected string description = "";
        #endregion

        #region Properties
        /// <summary>
        /// Name of the Group
        /// </summary>
        public string Name 
        { 
            get { return name; } 
            set 
            {
                // Name and Description never hold null; empty input is stored as "".
                name = (!String.IsNullOrEmpty(value)) ? value : "";
            } 
        }

        /// <summary>
        /// Description of the Group
        /// </summary>
        public string Description
        {
            get { return description; }
            set
            {
                description = (!String.IsNullOrEmpty(value)) ? value : "";
            }
        }

        /// <summary>
        /// The AutoConfig properties for this group
        /// </summary>
        public AutoConfig AutoConfig { get; set; }

        /// <summary>
        /// The AutoName properties for this group
        /// </summary>
        public AutoName AutoName { get; set; }

        /// <summary>
        /// The AutoUpdate properties for this group
        /// </summary>
        public AutoUpdate AutoUpdate { get; set; }

        /// <summary>
        /// The CloudAgentRegCodeFilter Properties
        /// </summary>
        public CloudAgentRegCodeFilter CloudAgentRegCodeFilter { get; set; }

        /// <summary>
        /// The ConfiguredClientIds properties for this group
        /// </summary>
        public ConfiguredClientIds ConfigClients { get; set; }

        /// <summary>
        /// The CompNameFilter properties for this group
        /// </summary>
        public CompNameFilter CompNameFilter { get; set; }

        /// <summary>
        /// The Parent of this group, in the tree structure, the parent group's Id
        /// </summary>
        public int ParentGroupId { get; set; }

        /// <summary>
        /// The Id of this group.  The group's Id that this new form is to modify, use a value of 0 if this is a new group
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// The IPFilter Properties
        /// </summary>
        public IPFilter IPFilter { get; set; }

        /// <summary>
        /// The Platform type, Windows, Zera Client, Android
        /// </summary>
        public Platform Platform { get; set; }

        /// <summary>
        /// The MACFilter Properties
        /// </summary>
        public MACFilter MACFilter { get; set; }

        /// <summary>
        /// The ModelFilter Properties
        /// </summary>
        public ModelFilter ModelFilter { get; set; }

        /// <summary>
        /// The VersionFilter Properties
        /// </summary>
        public VersionFilter VersionFilter { get; set; }
        #endregion

        #region Constructors
        #endregion

        #region Methods
        #endregion
    }
}
