/*
 * String helpers for values stored in XML configs.
 */
using System;
using System.Text;
using Brimelio.Manager.Toolkit;


namespace Brimelio.Manager.Console.Web.XML
{

    public static class ValueEncoding
    {

        /// <summary>
        /// Returns "" for blank input, and also for text that is not valid Base64 because the
        /// exception is swallowed; otherwise the bytes are decoded as UTF-8, so "aGk=" gives "hi".
        /// </summary>
        public static string Base64Decode(string base64EncodedData)
        {
            var result = "";
            try
            {
                if (!string.IsNullOrWhiteSpace(base64EncodedData))
                {
                    var base64EncodedBytes = System.Convert.FromBase64String(base64EncodedData);
                    result = Encoding.UTF8.GetString(base64EncodedBytes);

                }

            }
            catch (Exception)
            {
            }
            return result;
        }

        /// <summary>
        /// Removes NUL characters from both ends only, leaving any inside the string; null input
        /// throws.
        /// </summary>
        public static string CleanString(string str)
        {
            char[] charsToTrim = { '\0' };
            var result = str;
            foreach (var c in charsToTrim)
            {
                result = result.Trim(c);
            }
            return result;
        }

    }

}
