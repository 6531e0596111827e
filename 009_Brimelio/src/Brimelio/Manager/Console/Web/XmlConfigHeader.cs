namespace Brimelio.Manager.Console.Web
{
    using System;
    using System.Web;

    /// <summary>
    /// Metadata for one XML config connection or template. Strings fall back to "", and the Ids use
    /// -1 for unset.
    /// </summary>
    public class XmlConfigHeader
    {
        #region Variables
        protected string displayName = "";
        protected string desc = "";
        protected string guiName = "";
        protected string version = "";
        protected string connName = "";
        protected string categoryName = "";
        protected string regKeyPath = "";
        protected string fullPath = "";
        protected string uid = "";
        protected bool isTemplate;
        protected bool isConn;
        protected bool isClientApp;
        protected bool connectionOnly;
        /// <summary>
        /// -1 marks "no Id"; the setters clamp every negative input to -1.
        /// </summary>
        protected int id = -1;
        protected int keyId = -1;
        #endregion

        #region Properties
        /// <summary>
        /// Description of the Config Connection
        /// </summary>
        public string DisplayName
        {
            get { return displayName; }
            set
            {
                displayName = (!String.IsNullOrEmpty(value)) ? value : "";
            }
        }

        /// <summary>
        /// Verbose description of the Config Connection
        /// </summary>
        public string GuiName
        {
            get { return guiName; }
            set
            {
                guiName = (!String.IsNullOrEmpty(value)) ? value : "";
            }
        }

        /// <summary>
        /// Verbose Description of the Config Connection
        /// </summary>
        public string Description
        {
            get { return desc; }
            set
            {
                desc = (!String.IsNullOrEmpty(value)) ? value : "";
            }
        }

        /// <summary>
        /// Version of the Config Connection
        /// </summary>
        public string Version
        {
            get { return version; }
            set
            {
                version = (!String.IsNullOrEmpty(value)) ? value : "";
            }
        }

        /// <summary>
        /// The name of the connection
        /// </summary>
        public string ConnName
        {
            get { return connName; }
            set
            {
                connName = (!String.IsNullOrEmpty(value)) ? value : "";
            }
        }

        /// <summary>
        /// The Category of name of this configuration object
        /// </summary>
        public string CategoryName
        {
            get { return categoryName; }
            set
            {
                categoryName = (!String.IsNullOrEmpty(value)) ? value : "";
            }
        }

        /// <summary>
        /// The full path to this configuration object
        /// </summary>
        public string FullPath
        {
            get { return fullPath; }
            set 
            {
                fullPath = (!String.IsNullOrEmpty(value)) ? value : "";
            }
        }

        /// <summary>
        /// The Registry Key Path
        /// </summary>
        public string RegKeyPath
        {
            get { return regKeyPath; }
            set
            {
                regKeyPath = (!String.IsNullOrEmpty(value)) ? value : "";
            }
        }

        /// <summary>
        /// This is not metadata, This really relfects a part of the Manager Session
        /// </summary>
        public string Uid
        {
            get { return uid; }
            set
            {
                uid = (!String.IsNullOrEmpty(value)) ? value : "";
            }
        }

        /// <summary>
        /// Is This a template
        /// </summary>
        public bool IsTemplate
        {
            get { return isTemplate; }
            set { isTemplate = value; }
        }

        /// <summary>
        /// Is This a Connection
        /// </summary>
        public bool IsConn
        {
            get { return isConn; }
            set { isConn = value; }
        }

        /// <summary>
        /// Is This for just a connection
        /// </summary>
        public bool ConnectionOnly
        {
            get { return connectionOnly; }
            set { connectionOnly = value; }
        }

        /// <summary>
        /// Is This a Client App
        /// </summary>
        public bool IsClientApp
        {
            get { return isClientApp; }
            set { isClientApp = value; }
        }

        /// <summary>
        /// The Id of this Connection/Template
        /// </summary>
        public int Id
        {
            get { return id; }
            set
            {
                // Any negative value collapses to -1, so -5 and -1 cannot be told apart.
                id = (value > -1) ? value : -1;
            }
        }

        /// <summary>
        /// The Id of the Key attached to this Conn/Template
        /// </summary>
        public int KeyId
        {
            get { return keyId; }
            set
            {
                // Follows the same clamp as Id. Zero counts as a valid key Id.
                keyId = (value > -1) ? value : -1;
            }
        }
        #endregion

        #region Constructors
        #endregion

        #region Methods
        #endregion
    }
}
