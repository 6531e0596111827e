/*
 * Wraps a list of ConfigConnectionsList entries. Unlike the filtered string lists, its setter
 * stores whatever list it receives, including null, without copying or filtering.
 */
namespace Brimelio.Manager.Console.Web
{
    using System;
    using System.Collections.Generic;
    using System.Web;

    public class ConfigConnections
    {
        #region Variables
        /// <summary>
        /// Starts as an empty list, so CCList is non-null until something assigns null.
        /// </summary>
        protected List<ConfigConnectionsList> ccList = new List<ConfigConnectionsList>();
        #endregion

        #region Properties
        /// <summary>
        /// List of Config Connections
        /// </summary>
        public List<ConfigConnectionsList> CCList
        {
            get { return ccList; }
            set
            {
                ccList = value;
            }
        }
        #endregion

        #region Constructors
        #endregion

        #region Methods
        #endregion
    }
}
