/*
 * Wraps a list of XmlConfigHeader entries. The setter stores the given reference as is, with no
 * copy, filtering or null check.
 */
namespace Brimelio.Manager.Console.Web
{
    using System;
    using System.Collections.Generic;
    using System.Web;

    public class XMLConfigConnections
    {
        #region Variables
        /// <summary>
        /// Empty by default, so ConnectionList reads non-null until null is assigned.
        /// </summary>
        protected List<XmlConfigHeader> connectionList = new List<XmlConfigHeader>();
        #endregion

        #region Properties
        /// <summary>
        /// List of XML Config Connections
        /// </summary>
        public List<XmlConfigHeader> ConnectionList
        {
            get { return connectionList; }
            set { connectionList = value; }
        }
        #endregion

        #region Constructors
        #endregion

        #region Methods
        #endregion
    }
}
