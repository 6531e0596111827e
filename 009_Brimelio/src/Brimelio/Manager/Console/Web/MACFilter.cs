/*
 * Holds a group's on/off switch and its MAC address strings. The setter replaces maclist with a
 * new filtered list, so later changes to the caller's list do not reach it.
 */
namespace Brimelio.Manager.Console.Web
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Web;

    public class MACFilter
    {
        #region Variables
        protected List<string> maclist = new List<string>(0);
        #endregion

        #region Properties
        /// <summary>
        /// Turns MACFilter on or off for a group
        /// </summary>
        public bool Enabled
        {
            get;
            set;
        }

        /// <summary>
        /// List of Strings representing MAC addresses
        /// </summary>
        public List<string> MACList
        {
            get { return maclist; }
            set 
            {
                try
                {
                    // Null is ignored and the previous list is kept. An empty list is stored as a
                    // new empty list.
                    if (value != null)
                    {
                        maclist = value.Where(s => !String.IsNullOrEmpty(s)).ToList<string>();
                    }
                }
                catch (Exception e)
                {
                    // Any exception during filtering is logged and leaves maclist untouched.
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
