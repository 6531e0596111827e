namespace Brimelio.Manager.Console.Web
{
    using System;
    using System.Web;

    /// <summary>
    /// One config connection entry. All four strings coerce null or empty to "", so comparisons
    /// against them never throw on null.
    /// </summary>
    public class ConfigConnectionsList
    {
        #region Variables
        protected string displayname = "";
        protected string icon = "";
        protected string name = "";
        protected string pluginname = "";
        #endregion

        #region Properties
        /// <summary>
        /// Description of the Config Connection
        /// </summary>
        public string DisplayName
        {
            get { return displayname; }
            set
            {
                displayname = (!String.IsNullOrEmpty(value)) ? value : "";
            }
        }

        /// <summary>
        /// Icon image path of the Config Connection
        /// </summary>
        public string Icon
        {
            get { return icon; }
            set
            {
                icon = (!String.IsNullOrEmpty(value)) ? value : "";
            }
        }

        /// <summary>
        /// Name of the Config Connection
        /// </summary>
        public string Name
        {
            get { return name; }
            set
            {
                name = (!String.IsNullOrEmpty(value)) ? value : "";
            }
        }

        /// <summary>
        /// Plugin of the Config Connection
        /// </summary>
        public string PluginName
        {
            get { return pluginname; }
            set
            {
                pluginname = (!String.IsNullOrEmpty(value)) ? value : "";
            }
        }
        #endregion

        #region Constructors
        #endregion

        #region Methods
        #endregion
    }
}
