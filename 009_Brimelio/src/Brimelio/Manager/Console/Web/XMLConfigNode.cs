namespace Brimelio.Manager.Console.Web
{
    using System;
    using System.Web;

    /// <summary>
    /// One key/value entry of an XML config. All three strings are kept non-null.
    /// </summary>
    public class XMLConfigNode
    {
        #region Variables
        protected string key = "";
        protected string value = "";
        protected string valueType = "";
        #endregion

        #region Properties
        /// <summary>
        /// Key name 'Setup\Server' the 'Setup' is the section and 'Server' is the Key entry
        /// </summary>
        public string Key
        {
            get { return key; }
            set
            {
                key = (!String.IsNullOrEmpty(value)) ? value : "";
            }
        }

        /// <summary>
        /// Value of this key entry
        /// </summary>
        public string Value
        {
            get { return value; }
            set
            {
                // this.value is needed because the field shares its name with the setter's
                // implicit parameter.
                this.value = (!String.IsNullOrEmpty(value)) ? value : "";
            }
        }

        /// <summary>
        /// Is it an 
        /// int  = Integer value
        /// bool = Boolean value
        /// string = Just a string
        /// base64 = base64 encryption
        /// encryption1 = Encrypted, not changeable or visibly shown in a Connection on the client
        /// encryption2 = Mask the value on the client
        /// </summary>
        public string ValueType 
        {
            get { return valueType; }
            set
            {
                // The type tag is stored unchecked. XMLValueDataType sets no flag for an
                // unrecognised tag.
                valueType = (!String.IsNullOrEmpty(value)) ? value : "";
            }
        }
        #endregion

        #region Constructors
        #endregion

        #region Methods
        #endregion
    }
}
