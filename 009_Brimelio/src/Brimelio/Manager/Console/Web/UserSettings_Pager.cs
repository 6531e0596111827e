namespace Brimelio.Manager.Console.Web
{
    using System;
    using System.Collections.Generic;
    using System.Web;

    /// <summary>
    /// Pager settings for each grid. Every entry is null unless assigned.
    /// </summary>
    public class UserSettings_Pager
    {
        #region Properties
        /// <summary>
        /// Pager settings for the Group list
        /// </summary>
        public UserSettings_Pager_Attr Group { get; set; }

        /// <summary>
        /// Pager settings for the Recovery list
        /// </summary>
        public UserSettings_Pager_Attr Recovery { get; set; }
        /// <summary>
        /// Pager settings for the Thin CLient List
        /// </summary>
        public UserSettings_Pager_Attr Tc { get; set; }
        #endregion
    }
}
