/*
 * Carries one IsEnabled flag. UserSettings_AutoRefresh_Lists uses this type for both its Tc and
 * Group entries, so each of those holds its own flag.
 */
namespace Brimelio.Manager.Console.Web
{
    using System;
    using System.Web;

    public class UserSettings_AutoRefresh_Tc
    {
        #region Variables
        #endregion

        #region Properties
        /// <summary>
        /// Is the Thin Client/Group Autorefresh enabled
        /// </summary>
        public bool IsEnabled { get; set; }
        #endregion

        #region Constructors
        #endregion

        #region Methods
        #endregion
    }
}
