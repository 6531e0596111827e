/*
 * Carries a single IsEnabled flag for recovery list auto-refresh, which stays false, the bool
 * default, until it is set.
 */
namespace Brimelio.Manager.Console.Web
{
    using System;
    using System.Web;

    public class UserSettings_AutoRefresh_Recovery
    {
        #region Variables
        #endregion

        #region Properties
        /// <summary>
        /// Is the Recovery Autorefresh enabled
        /// </summary>
        public bool IsEnabled { get; set; }
        #endregion

        #region Constructors
        #endregion

        #region Methods
        #endregion
    }
}
