namespace Brimelio.Manager.Console.Web
{
    using System;
    using System.Web;

    /// <summary>
    /// XML template reference. Unlike AutoConfig_Template, Id is a string that may be null.
    /// </summary>
    public class XMLConfig_Template
    {
        #region Variables
        protected string name = "";
        #endregion

        #region Properties
        /// <summary>
        /// The Id of the XMl Config Template
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// The Name of the XML Config Template
        /// </summary>
        public string Name
        {
            get { return name; }
            set
            {
                name = (!String.IsNullOrEmpty(value)) ? value : "";
            }
        }
        #endregion

        #region Constructors
        #endregion

        #region Methods
        #endregion
    }
}
