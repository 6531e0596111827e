namespace Brimelio.Manager.Console.Web
{
    using System;
    using System.Collections.Generic;
    using System.Web;

    /// <summary>
    /// AutoConfig settings for a group. Templates and XMLTemplates have no initializer, so they are
    /// null until assigned and callers must check before enumerating.
    /// </summary>
    public class AutoConfig
    {
        #region Variables
        #endregion

        #region Properties
        /// <summary>
        /// Turns AutoConfig on or off for a group
        /// </summary>
        public bool Enabled { get; set; }

        /// <summary>
        /// List of AutoConfig_Template
        /// </summary>
        public List<AutoConfig_Template> Templates { get; set; }

        /// <summary>
        /// List of XMLConfig_Template
        /// </summary>
        public List<XMLConfig_Template> XMLTemplates { get; set; }

        /// <summary>
        /// Perfrom Factory Defaults before AutoConfig
        /// </summary>
        public bool FactoryBeforeAutoConfig { get; set; }
        #endregion

        #region Constructors
        #endregion

        #region Methods
        #endregion
    }
}
