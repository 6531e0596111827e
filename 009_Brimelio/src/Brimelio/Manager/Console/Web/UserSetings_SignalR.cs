/*
 * Holds a SignalR client id and a connection flag for the user's settings. Id never reads back
 * null, because null and "" are both stored as "".
 */
namespace Brimelio.Manager.Console.Web
{
    using System;
    using System.Web;

    public class UserSetings_SignalR
    {
        #region Variables
        /// <summary>
        /// Empty until a non-empty id is assigned.
        /// </summary>
        protected string id = "";
        #endregion

        #region Properties
        /// <summary>
        /// The SignalR Cient Id
        /// </summary>
        public string Id
        {
            get { return id; }
            set
            {
                id = (!String.IsNullOrEmpty(value)) ? value : "";
            }
        }

        /// <summary>
        /// Is the SignalR connected
        /// </summary>
        public bool IsConnected { get; set; }
        #endregion

        #region Constructors
        #endregion

        #region Methods
        #endregion
    }
}
