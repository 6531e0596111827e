namespace Brimelio.Manager.Console.Web
{
    using System;
    using System.Collections.Generic;
    using System.Web;

    /// <summary>
    /// Firmware update settings for a group. FwAddons starts as an empty list, but a setter call
    /// with null can still make it null.
    /// </summary>
    public class AutoUpdate
    {
        #region Variables
        protected string fwString = "";
        #endregion

        #region Properties
        /// <summary>
        /// Tells whether to Autoupdate any connected Thin Clients that are Listed as in this group
        /// </summary>
        public bool AutoFwCanDefer { get; set; }

        /// <summary>
        ///  The duration in the AutoUpdate popup Dialog box, in whole seconds, to wait before auto accepting into installing the newer firmware
        /// </summary>
        public int AutoFwAutoAccpetTimeout { get; set; }

        /// <summary>
        /// The idle time (in milliseconds) that the manager must be idle before trying to update a Thin Client, set to -1 to disabled the
        /// idle time verification requirement
        /// </summary>
        public int AutoFwIdlePeriod { get; set; }

        /// <summary>
        /// Tells if the thin clients that auto-update are checked for updates on reboot
        /// </summary>
        public bool AutoFwOnReboot { get; set; }

        /// <summary>
        /// Tells if AutoUpdate is starts up with the Thin Client
        /// </summary>
        public bool Enabled { get; set; }

        /// <summary>
        /// Tells if AutoUpdate instruct a client to join the predefined domain
        /// </summary>
        public bool JoinDomain { get; set; }

        /// <summary>
        /// Tells if AutoUpdate instruct a client to restore factory settings after the firmware update is complete
        /// </summary>
        public bool FwDoFactory { get; set; }

        /// <summary>
        /// Tells if AutoUpdate will notify all Thin Clients when it has a firmware that it thinks this group should have
        /// </summary>
        public bool FwPeer { get; set; }

        /// <summary>
        /// The firmware name AutoUpdate will server to Thin Clients
        /// </summary>
        public string FwString 
        { 
            get { return fwString; } 
            set 
            {
                fwString = (!String.IsNullOrEmpty(value)) ? value : "";
            } 
        }

        /// <summary>
        /// The full Names of all the firmware's in the fwString will be updated with a firmware package for this group
        /// </summary>
        public List<string> FwAddons { get; set; } = new List<string>();
        #endregion

        #region Constructors
        #endregion

        #region Methods
        #endregion
    }
}
