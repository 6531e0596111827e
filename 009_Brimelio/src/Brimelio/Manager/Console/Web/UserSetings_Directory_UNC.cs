namespace Brimelio.Manager.Console.Web
{
    using System;
    using System.Web;

    /// <summary>
    /// UNC access settings. Only the username is kept here, and it falls back to "".
    /// </summary>
    public class UserSetings_Directory_UNC
    {
        #region Variables
        protected string username = "";
        #endregion

        #region Properties
        /// <summary>
        /// Is UNC path Authenticating
        /// </summary>
        public bool IsAuth { get; set; }

        /// <summary>
        /// Is Firmware being accessed over UNC
        /// </summary>
        public bool IsUsing { get; set; }

        /// <summary>
        /// Username of the user accessing UNC
        /// </summary>
        public string UserName
        {
            get { return username; }
            set
            {
                username = (!String.IsNullOrEmpty(value)) ? value : "";
            }
        }
        #endregion

        #region Constructors
        #endregion

        #region Methods
        #endregion
    }
}
