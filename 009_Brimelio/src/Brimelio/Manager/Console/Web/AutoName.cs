namespace Brimelio.Manager.Console.Web
{
    using System;
    using System.Web;

    /// <summary>
    /// Automatic naming and domain join settings for a group. Every string property is stored as ""
    /// when given null or empty, so readers never see null.
    /// </summary>
    public class AutoName
    {
        #region Variables
        protected string namePattern = "";
        protected string domainName = "";
        protected string domainOu = "";
        protected string username = "";
        protected string password = "";
        #endregion

        #region Properties
        /// <summary>
        /// Turns AutoName on or off for a group
        /// </summary>
        public bool Enabled { get; set; }

        /// <summary>
        /// Forces the ThinClient in the group to join a domain
        /// </summary>
        public bool JoinDomain { get; set; }

        /// <summary>
        /// The pattern used to name the ThinClients in the group
        /// </summary>
        public string NamePattern 
        { 
            get { return namePattern; } 
            set 
            {
                // The same null-to-empty rule applies to each setter below, so an unset pattern
                // and an empty pattern cannot be told apart.
                namePattern = (!String.IsNullOrEmpty(value)) ? value : "";
            } 
        }

        /// <summary>
        /// The Name of the Domain to join
        /// </summary>
        public string DomainName 
        { 
            get { return domainName; } 
            set 
            {
                domainName = (!String.IsNullOrEmpty(value)) ? value : "";
            } 
        }

        /// <summary>
        /// The Organization Unit to place the Thin Client in when they join
        /// </summary>
        public string DomainOu 
        { 
            get { return domainOu; } 
            set 
            {
                domainOu = (!String.IsNullOrEmpty(value)) ? value : "";
            } 
        }

        /// <summary>
        /// Username of the user that will join the ThinClient to the domain
        /// </summary>
        public string Username
        {
            get { return username; }
            set
            {
                username = (!String.IsNullOrEmpty(value)) ? value : "";
            }
        }

        /// <summary>
        /// Password of the user that will join the ThinClient to the domain
        /// </summary>
        public string Password
        {
            get { return password; }
            set
            {
                // The password is kept as plain text in this object and goes wherever the object
                // is serialized.
                password = (!String.IsNullOrEmpty(value)) ? value : "";
            }
        }
        #endregion

        #region Constructors
        #endregion

        #region Methods
        #endregion
    }
}
