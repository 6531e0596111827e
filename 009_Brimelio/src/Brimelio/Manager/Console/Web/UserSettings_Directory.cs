namespace Brimelio.Manager.Console.Web
{
    using System;
    using System.Web;

    /// <summary>
    /// Remembered directory state for deployments. Filter and LastDir are never null, and UNC is
    /// null unless assigned.
    /// </summary>
    public class UserSettings_Directory
    {
        #region Variables
        protected string filter = "";
        protected string lastdir = "";
        #endregion

        #region Properties
        /// <summary>
        /// The filter used when deploying firmware or updates
        /// </summary>
        public string Filter
        {
            get { return filter; }
            set
            {
                filter = (!String.IsNullOrEmpty(value)) ? value : "";
            }
        }

        /// <summary>
        /// The last directory a user accessed when deploying Firmware or updates
        /// </summary>
        public string LastDir
        {
            get { return lastdir; }
            set
            {
                lastdir = (!String.IsNullOrEmpty(value)) ? value : "";
            }
        }

        /// <summary>
        /// Sets the UNC path for storing firmware
        /// </summary>
        public UserSetings_Directory_UNC UNC { get; set; }
        #endregion

        #region Constructors
        #endregion

        #region Methods
        #endregion
    }
}
