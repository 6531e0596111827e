using System;

namespace XMLRegKeyWrapper
{
    /// <summary>
    /// Maps a value-type tag to exactly one flag. An unrecognised or null tag leaves every flag
    /// false, so callers must treat "all false" as unknown rather than as a string.
    /// </summary>
    public class XMLValueDataType
    {
        #region Constant Strings
        internal const string strVal_Int = "int";
        internal const string strVal_Bool = "bool";
        internal const string strVal_String = "string";
        internal const string strVal_Base64 = "base64";
        internal const string strVal_Encrypt = "encryption1";
        internal const string strVal_Blur = "encryption2";
        #endregion

        #region Properties
        /// <summary>
        /// Is the XMLConfigNode.Value an Int type
        /// </summary>
        public bool isInt { get; internal set; }
        /// <summary>
        /// Is the XMLConfigNode.Value a Boolean type
        /// </summary>
        public bool isBool { get; internal set; }
        /// <summary>
        /// Is the XMLConfigNode.Value a String type
        /// </summary>
        public bool isString { get; internal set; }
        /// <summary>
        /// Is the XMLConfigNode.Value a Base64 value
        /// </summary>
        public bool isBase64 { get; internal set; }
        /// <summary>
        /// Is the XMLConfigNode.Value an encrypted (protected) value
        /// </summary>
        public bool isEncrypt { get; internal set; }
        /// <summary>
        /// Is the XMLConfigNode.Value a transparent encryption (or masked) value
        /// </summary>
        public bool isBlur { get; internal set; }
        #endregion

        #region Constructors
        /// <summary>
        /// Takes a string and parses it, setting the bool flags on the properties of this class
        /// </summary>
        /// <param name="value">The XMLConfigNode.ValueType</param>
        public XMLValueDataType(string value)
        {
            // Every flag is cleared first so that at most one is ever true after construction.
            isInt = false;
            isBool = false;
            isString = false;
            isBase64 = false;
            isEncrypt = false;
            isBlur = false;
            // The match is exact and case-sensitive, so "Int" or "INT" falls through to default
            // and sets nothing.
            switch (value)
            {
                case strVal_Int:
                    isInt = true;
                    break;
                case strVal_Bool:
                    isBool = true;
                    break;
                case strVal_String:
                    isString = true;
                    break;
                case strVal_Base64:
                    isBase64 = true;
                    break;
                case strVal_Encrypt:
                    isEncrypt = true;
                    break;
                case strVal_Blur:
                    isBlur = true;
                    break;
                default:
                    break;
            }
        }
        #endregion
    }
}
