using System;

namespace Brimelio.Manager.Plugins.BlueZonePlugin.Server
{
    /// <summary>
    /// Desktop short cut icon
    /// </summary>
    public class BzDesktopShorcut
    {
        /// <summary>
        /// Shortcut link name; the constructor may store null since it does no checks.
        /// </summary>
        private string sLinkFileName = string.Empty;
        // holds local file name of short cut that is to be placed on the desktop
        private string sLocalFile = string.Empty;
        // action to be performed on short cut
        private Action action;

        /// <summary>
        /// Gets shortcut link file name
        /// </summary>
        /// <returns>Shortcut link file name</returns>
        public string LinkFileName
        {
            get { return sLinkFileName; }
            set { sLinkFileName = value; }
        }
        
        /// <summary>
        /// Gets the local file name
        /// </summary>
        /// <returns>local file name</returns>
        public string LocalFile
        {
            get { return sLocalFile; }
            set { sLocalFile = value; }
        }
        
        /// <summary>
        /// Gets the shortcut action
        /// </summary>
        /// <returns>Action</returns>
        public Action ShortcutAction
        {
            get { return action; }
            set { action = value; }
        }
    
        /// <summary>
        /// Constructor initializes fields
        /// </summary>
        /// <param name="sLinkFileName">shorcut link file name</param>
        /// <param name="sLocalFile">shorcut file on local machine</param>
        /// <param name="action">action that is to be performed on it</param>
        public BzDesktopShorcut(string sLinkFileName, string sLocalFile, Action action)
        {
            this.sLinkFileName = sLinkFileName;
            this.sLocalFile = sLocalFile;
            this.action = action;
        }
    
        /// <summary>
        /// Possible actions
        /// </summary>
        public enum Action{
            /// <summary>
            /// Remove is the first member, so a default-valued Action, for example an unset field,
            /// means Remove rather than Create.
            /// </summary>
            Remove,
            Create
        }
    }
}
