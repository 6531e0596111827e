/*
 * Holds a list of client id strings, with null and empty entries removed each time the list is
 * assigned. Null or empty input yields a new empty list, and a thrown exception is logged while
 * the old list is kept.
 */
namespace Brimelio.Manager.Console.Web
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Web;

    public class ConfiguredClientIds
    {
        #region Variables
        protected List<string> clientList = new List<string>();
        #endregion

        #region Properties
        /// <summary>
        /// List of Strings representing ClientIds
        /// </summary>
        public List<string> ClientList
        {
            get { return clientList; }
            set 
            {
                try
                {
                    // Example: ["id1", null, ""] has Count 3, so it passes this test and is
                    // filtered to ["id1"]. Null or Count 0 takes the else branch.
                    if (value != null && value.Count > 0)
                    {
                        clientList = value.Where(s => !String.IsNullOrEmpty(s)).ToList<string>();
                    }
                    else
                    {
                        clientList = new List<string>();
                    }
                }
                catch (Exception e)
                {
                    Brimelio.Manager.Logging.Log.LogException(e, Brimelio.Manager.Logging.Log.DebugLogging);
                }
            }
        }
        #endregion

        #region Constructors
        #endregion

        #region Methods
        #endregion
    }
}
