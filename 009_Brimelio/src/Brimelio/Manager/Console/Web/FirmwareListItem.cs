namespace Brimelio.Manager.Console.Web
{
    using System;
    using System.Web;

    /// <summary>
    /// A firmware file entry with a short and a full name. Both are coerced from null or empty to
    /// "".
    /// </summary>
    public class FirmwareListItem
    {
        #region Variables
        protected string name = "";
        protected string fullname = "";
        #endregion

        #region Properties
        /// <summary>
        /// The shorten name of the firmware file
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
        /// The full name of the firmware file
        /// </summary>
        public string FullName
        {
            get { return fullname; }
            set
            {
                fullname = (!String.IsNullOrEmpty(value)) ? value : "";
            }
        }
        #endregion

        #region Constructors
        #endregion

        #region Methods
        #endregion
    }
}
