namespace Brimelio.Manager.Console.Web
{
    using System;
    using System.Web;

    /// <summary>
    /// Id and Name of one AutoConfig template. Name is never null: null or empty input is stored as
    /// "".
    /// </summary>
    public class AutoConfig_Template
    {
        #region Variables
        protected string name = "";
        #endregion

        #region Properties
        /// <summary>
        /// ID of the AutoConfig Template
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// Name of the AutoConfig Template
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
