namespace Brimelio.Manager.Console.Web
{
    using System;
    using System.Web;

    /// <summary>
    /// Per-list auto-refresh settings. Group reuses the Tc settings type.
    /// </summary>
    public class UserSettings_AutoRefresh_Lists
    {
        #region Variables
        #endregion

        #region Properties
        /// <summary>
        /// Set the Recovery Autorefresh
        /// </summary>
        public UserSettings_AutoRefresh_Recovery Recovery { get; set; }

        /// <summary>
        /// Set specific Thin Cleint Autorefresh
        /// </summary>
        public UserSettings_AutoRefresh_Tc Tc { get; set; }

        /// <summary>
        /// Set the Group Autorefresh
        /// </summary>
        public UserSettings_AutoRefresh_Tc Group { get; set; }
        #endregion

        #region Constructors
        #endregion

        #region Methods
        #endregion
    }
}
