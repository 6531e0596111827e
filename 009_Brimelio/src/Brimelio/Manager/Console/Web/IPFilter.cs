/*
 * Keeps a group's on/off switch and its client IP address strings. Assigning the list stores a
 * filtered copy without null or empty entries, and assigning null changes nothing.
 */
namespace Brimelio.Manager.Console.Web
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Web;

    public class IPFilter
    {
        #region Variables
        /// <summary>
        /// Capacity 0 only starts an empty list. IPList is never null, because the setter never
        /// stores null.
        /// </summary>
        protected List<string> iplist = new List<string>(0);
        #endregion

        #region Properties
        /// <summary>
        /// Turns IPFilter on or off for a group
        /// </summary>
        public bool Enabled { get; set; }

        /// <summary>
        /// List of Strings representing Client IP addresses
        /// </summary>
        public List<string> IPList
        {
            get { return iplist; }
            set
            {
                try
                {
                    if (value != null)
                    {
                        // The strings are not checked as addresses, so " " or any other non-empty
                        // text survives the filter.
                        iplist = value.Where(s => !String.IsNullOrEmpty(s)).ToList<string>();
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
