/*
 * Keeps a group's on/off switch and its list of version strings. The setter copies in only
 * non-null, non-empty entries and ignores a null assignment.
 */
namespace Brimelio.Manager.Console.Web
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Web;

    public class VersionFilter
    {
        #region Variables
        protected List<string> versionlist = new List<string>(0);
        #endregion

        #region Properties
        /// <summary>
        /// Turns VersionFilter on or off for a group
        /// </summary>
        public bool Enabled
        {
            // An auto-property with no backing logic, so Enabled starts false.
            get;
            set;
        }

        /// <summary>
        /// List of Strings representing versions
        /// </summary>
        public List<string> VersionList
        {
            // VersionList never returns null, since it starts empty and the setter never stores
            // null.
            get { return versionlist; }
            set 
            {
                try
                {
                    if (value != null)
                    {
                        versionlist = value.Where(s => !String.IsNullOrEmpty(s)).ToList<string>();
                    }
                }
                catch (Exception e)
                {
                    // Exceptions are logged through Log.LogException, and the previous list is
                    // kept.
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
