/*
 * Holds a group's on/off switch and its list of registration codes. The list setter copies in only
 * the non-empty entries, so the stored list never holds null or "" codes.
 */
namespace Brimelio.Manager.Console.Web
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Web;

    public class CloudAgentRegCodeFilter
    {
        #region Variables
        /// <summary>
        /// Starts empty, so CodeList returns an empty list rather than null before anything is
        /// assigned.
        /// </summary>
        protected List<string> codelist = new List<string>(0);
        #endregion

        #region Properties
        /// <summary>
        /// Turns CloudAgentRegCodeFilter on or off for a group
        /// </summary>
        public bool Enabled { get; set; }

        /// <summary>
        /// List of Strings representing registration codes
        /// </summary>
        public List<string> CodeList
        {
            get { return codelist; }
            set
            {
                try
                {
                    // A null assignment is ignored and the previous list stays in place.
                    if (value != null)
                    {
                        // Example: ["A1", "", null, "B2"] is stored as a new list ["A1", "B2"]. "
                        // " is kept, because it is not empty.
                        codelist = value.Where(s => !String.IsNullOrEmpty(s)).ToList<string>();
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
