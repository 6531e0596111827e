using System.Collections.Generic;
using System.Linq;

namespace Brimelio.Manager.Toolkit.FTP
{
    /// <summary>
    /// Each element is one reply line. Code is taken from the first three characters of the first
    /// line.
    /// </summary>
    public class FtpResponse : List<string>
    {
        // Default value of the new line returned by the FTP protocol
        public static string NewLine { get { return "\r\n"; } }

        /// <summary>
        /// Stays at the zero StatusCode until a response is parsed.
        /// </summary>
        private StatusCode code;

        // ResponseString write-only property
        public string ResponseString { set { ParseResponseString(value); } }

        // Retrieves the StatusCode received
        public StatusCode Code { get { return code; } }

        // Returns the description of the response code received
        public string CodeDescription
        {
            // An Undefined code yields an empty string and skips the description lookup.
            get { return Code != StatusCode.Undefined ? EnumHelper.GetDescription(Code) : string.Empty; }
        }

        // Concatenates all strings received in the response
        public string Message
        {
            get 
            {
                // Lines are joined with CRLF, and empty lines after the first are left out.
                return Count == 0 ? string.Empty : this.Aggregate((m, n) => m + (!n.IsEmpty() ? (FtpResponse.NewLine + n) : string.Empty));
            }
        }

        /// <summary>
        /// Default constructor
        /// </summary>
        public FtpResponse() {}

        /// <summary>
        /// Representation of a string c-ontaining a response received from the FTP server
        /// </summary>
        /// <param name="response"></param>
        public FtpResponse(string response)
        {
            ParseResponseString(response);
        }

        /// <summary>
        /// A group of string lines making up a response returned from an FTP server
        /// </summary>
        /// <param name="collection">A list of strings separated by NewLine (carriage return and line feed) values</param>
        public FtpResponse(IEnumerable<string> collection)
            : base(collection)
        {
            // Lines given here are kept as they are, without the CRLF split and trimming done for
            // a single string.
            if (Count == 0 || string.IsNullOrWhiteSpace(this[0]))
            {
                code = StatusCode.Undefined;
            }
            else
            {
                code = GetReturnCode(this[0]);
            }
        }

        /// <summary>
        /// Parses the response string to get lines and the response code.
        /// </summary>
        /// <param name="response">a single or multi-line string returned by the FTP server</param>
        private void ParseResponseString(string response)
        {
            // Clearing first makes setting ResponseString replace earlier lines instead of adding
            // to them.
            Clear();
            if (response.IsEmpty())
            {
                code = StatusCode.Undefined;
                return;
            }
            // Splits on CRLF only, so a lone LF stays inside a line. Example: "220-Welcome\r\n220
            // Ready\r\n" gives "220-Welcome" and "220 Ready" with code 220.
            AddRange(response.Split(new string[] { FtpResponse.NewLine }, System.StringSplitOptions.RemoveEmptyEntries).Select(s => s.Trim()));
            code = Count > 0 ? GetReturnCode(this[0]) : StatusCode.Undefined;
        }

        /// <summary>
        /// Parses a response string to get the response code
        /// </summary>
        /// <param name="response">a string returned by the FTP server</param>
        /// <returns>the integer representation of the FTP status code</returns>
        public static StatusCode GetReturnCode(string response)
        {
            int code = 0;
            // The response must be at least three characters long, or Substring throws. A
            // non-numeric prefix leaves code at 0, which is cast to StatusCode without checking.
            int.TryParse(response.Substring(0, 3), out code);
            return (StatusCode)code;
        }

        /// <summary>
        /// Parses a response string to get the log message, which comes at the end of the response (after the numeric code)
        /// </summary>
        /// <param name="response">a string returned by the FTP server</param>
        /// <returns>the FTP response status message, in English</returns>
        public static string GetMessage(string response)
        {
            if (!response.IsEmpty())
            {
                int code = 0;
                if (int.TryParse(response.Substring(0, 3), out code))
                {
                    // Only the three digits are removed, so "220-Welcome" gives "-Welcome" while
                    // "227 Entering" gives "Entering".
                    return response.Substring(3).Trim();
                }
                else
                {
                    return response.Trim();
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Returns the default string representation of the object
        /// </summary>
        public override string ToString()
        {
            // Gives List's default text, the type name, not the reply. Use Message or the explicit
            // string cast for the text.
            return base.ToString();
        }

        /// <summary>
        /// Explicitly casts an FTP response to its StatusCode enumeration equivalent
        /// </summary>
        /// <param name="ftpResponse">the FTP response whose status code is being sought</param>
        public static explicit operator StatusCode(FtpResponse ftpResponse)
        {
            // A null response casts to Undefined instead of throwing.
            if (ftpResponse != null)
                return ftpResponse.Code;
            else
                return StatusCode.Undefined;
        }

        /// <summary>
        /// Explicitly casts an FTP response string to its TextString equivalent
        /// </summary>
        /// <param name="ftpResponse">the FTP response string whose text string being sought</param>
        public static explicit operator string(FtpResponse ftpResponse)
        {
            if (ftpResponse != null)
                return ftpResponse.Message;
            else
                return string.Empty;
        }

        /// <summary>
        /// Explicitly casts a string of text into an FTP Response type object
        /// </summary>
        /// <param name="responseString">the string of text to be cast into an FTP server response</param>
        public static explicit operator FtpResponse(string responseString)
        {
            // The string is parsed exactly as when ResponseString is set.
            return new FtpResponse(responseString);
        }
    }
}
