namespace Brimelio.Manager.Console.Web
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Web;
    using Brimelio.Manager.Logging;

    /// <summary>
    /// Per-user UI preferences. Nested settings objects are null until assigned; Ip and TabSelected
    /// are never null.
    /// </summary>
    public class UserSettings
    {
        #region Variables
        protected string ip = "";
        protected string[] iplist = new string[0];
        protected string tabselected = "";
        #endregion

        #region Properties
        /// <summary>
        /// The animate settings for the Web Console
        /// </summary>
        public UserSettings_Animate Animate { get; set; }

        /// <summary>
        /// The AutoRefresh settings for the Web Console
        /// </summary>
        public UserSettings_AutoRefresh AutoRefresh { get; set; }

        /// <summary>
        /// Save the UI Directory settings
        /// </summary>
        public UserSettings_Directory Directory { get; set;}

        /// <summary>
        /// The current IP address of the Manager the User is logged into
        /// </summary>
        public string Ip
        {
            get { return ip; }
            set
            {
                ip = (!String.IsNullOrEmpty(value)) ? value : "";
            }
        }

        /// <summary>
        /// List of IP's that the user has been switched to and from, ect
        /// </summary>
        public string[] IpList
        {
            get { return iplist; }
            set
            {
                // The array is copied element by element so later changes to the caller's array do
                // not reach this one. A null value throws NullReferenceException here.
                iplist = new string[value.Length];
                for (int i = 0; i < value.Length; i++)
                {
                    iplist[i] = value[i];
                }
            }
        }

        /// <summary>
        /// Is the Menu open or closed
        /// </summary>
        public bool MenuOpen { get; set; }

        /// <summary>
        /// Theser are the definitions for the paging of the grids
        /// </summary>
        public UserSettings_Pager Pager { get; set; }

        /// <summary>
        /// The current port the user is logged into
        /// </summary>
        public int Port { get; set; }

        /// <summary>
        /// The list of ports that the user has logged into and out of, ect
        /// </summary>
        public int[] PortList { get; set; }

        /// <summary>
        /// Is Recovery Mode on or off for the Thin Console
        /// </summary>
        public bool RecoveryMode { get; set; }

        /// <summary>
        /// How often does the UI refresh all Groups and Thin Clients
        /// </summary>
        public int RefreshInt { get; set; }

        /// <summary>
        /// What is the Group that the user has selected in the ThinClient listing
        /// </summary>
        public int SelectedTcGroup { get; set; }

        /// <summary>
        /// How long before the UI session times out if not used
        /// </summary>
        public int SessionTimeout { get; set; }

        /// <summary>
        /// If true the UI will update the sections on the site that changed, if false a Full page refresh will take place
        /// </summary>
        public bool SoftRefresh { get; set; }

        /// <summary>
        /// Is the UI in Summary mode or detailed mode, summary limits information displayed as space is a consern at certain resolutions
        /// </summary>
        public bool SummaryMode { get; set; }

        /// <summary>
        /// These are the SignalR settings for the UI
        /// </summary>
        public UserSetings_SignalR SignalR { get; set; }

        /// <summary>
        /// What selection tab is the user in, Group/Recovery/Firmware/Remote Session/ect
        /// </summary>
        public string TabSelected 
        { 
            get { return tabselected; } 
            set 
            {
                tabselected = (!String.IsNullOrEmpty(value)) ? value : "";
            } 
        }

        /// <summary>
        /// Has the user taken and completed the introductory tour of the UI application
        /// </summary>
        public bool TourTaken { get; set; }
        #endregion

        #region Constructors
        #endregion

        #region Methods
        #endregion
    }
}
