using System;
using System.Web;

namespace Brimelio.Manager.Console.Web
{
    /// <summary>
    /// Agent and platform type for a group. Both strings fall back to "".
    /// </summary>
    public class Platform
    {
        #region Variables
        protected string agenttype = "";
        protected string alatformtype = "";
        #endregion

        #region Properties
        /// <summary>
        /// Turns Platform on or off for a group
        /// </summary>
        public bool Enabled
        {
            get;
            set;
        }

        /// <summary>
        /// Thin Client Agetn type
        /// </summary>
        public string AgentType
        {
            get { return agenttype; }
            set
            {
                agenttype = (!String.IsNullOrEmpty(value)) ? value : "";
            }
        }

        /// <summary>
        /// Thin Client Platform type
        /// </summary>
        public string PlatformType
        {
            get { return alatformtype; }
            set
            {
                alatformtype = (!String.IsNullOrEmpty(value)) ? value : "";
            }
        }
        #endregion

        #region Constructors
        #endregion

        #region Methods
        #endregion
    }
}
