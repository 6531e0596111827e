namespace Brimelio.Manager.Console.Web
{
    using System;
    using System.Web;

    /// <summary>
    /// Auto-refresh settings. Lists is null unless assigned.
    /// </summary>
    public class UserSettings_AutoRefresh
    {
        #region Variables
        #endregion

        #region Properties
        /// <summary>
        /// Is Autorefresh actively refresing
        /// </summary>
        public bool IsUsing { get; set; }

        /// <summary>
        /// The Section is contained in
        /// </summary>
        public UserSettings_AutoRefresh_Lists Lists { get; set; }
        #endregion

        #region Constructors
        #endregion

        #region Methods
        #endregion
    }
}
