/*
 * Describes one template entry by a string id, name, type and description. Every setter turns null
 * into "", so each property always reads back as a string and never as null.
 */
namespace Brimelio.Manager.Console.Web
{
    using System;
    using System.Web;

    public class TemplateList
    {
        #region Variables
        /// <summary>
        /// Id is kept as text rather than a number, so any non-empty string is accepted.
        /// </summary>
        protected string id = "";
        protected string name = "";
        protected string type = "";
        protected string description = "";
        #endregion

        #region Properties
        /// <summary>
        /// The Id of the template
        /// </summary>
        public string Id
        {
            get { return id; }
            set
            {
                // Example: setting Id to null or "" leaves id as "", while "7" is stored
                // unchanged.
                id = (!String.IsNullOrEmpty(value)) ? value : "";
            }
        }

        /// <summary>
        /// The Name of the template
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
        /// Is it 
        /// MGR-TEMPLATE
        /// or
        /// MGR-XML-TEMPLATE
        /// </summary>
        public string Type
        {
            get { return type; }
            set
            {
                // Any non-empty text is stored. Values other than the two types named in the
                // summary are not rejected.
                type = (!String.IsNullOrEmpty(value)) ? value : "";
            }
        }

        /// <summary>
        /// A description of the template
        /// </summary>
        public string Description
        {
            get { return description; }
            set
            {
                description = (!String.IsNullOrEmpty(value)) ? value : "";
            }
        }
        #endregion

        #region Constructors
        #endregion

        #region Methods
        #endregion
    }
}
