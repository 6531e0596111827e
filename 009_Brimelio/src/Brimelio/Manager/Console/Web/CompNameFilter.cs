/*
 * Keeps a group's on/off switch and its list of client computer names. Null and empty names are
 * filtered out whenever the list is replaced, and any exception while filtering is logged and
 * leaves the old list in place.
 */
namespace Brimelio.Manager.Console.Web
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Web;

    public class CompNameFilter
    {
        #region Variables
        protected List<string> namelist = new List<string>();
        #endregion

        #region Properties
        /// <summary>
        /// Turns CompNameFilter on or off for a group
        /// </summary>
        public bool Enabled { get; set; }

        /// <summary>
        /// List of Strings representing Client computer names
        /// </summary>
        public List<string> NameList
        {
            get { return namelist; }
            set 
            {
                try
                {
                    // Null or a zero-count list both reset namelist to a fresh empty list, so the
                    // getter never returns null.
                    if (value != null && value.Count > 0)
                    {
                        // Example: ["PC1", "", "PC2"] becomes a new list ["PC1", "PC2"].
                        namelist = value.Where(s => !String.IsNullOrEmpty(s)).ToList<string>();
                    }
                    else
                    {
                        namelist = new List<string>();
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
