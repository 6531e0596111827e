using System;
using System.Linq;
using System.Text;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Microsoft.Win32;

using Brimelio.Manager.Logging;
using Brimelio.Manager.Toolkit;

namespace Brimelio.Manager.PelteVel
{
    public static class XtcExtensions
    {
        #region Static Variables

        /// <summary>
        /// Two zero bytes form one UTF-16 null character, used as the string terminator. Concat
        /// copies it, so this shared array is never returned itself.
        /// </summary>
        public static readonly byte[] NullCharBytes = new byte[2];

        #endregion Static Variables

        #region Extension Methods

        /// <summary>
        /// Copies length bytes out of unmanaged memory. A zero pointer or a negative length gives
        /// null, and a length of 0 gives an empty array without reading the pointer.
        /// </summary>
        public static byte[] ToByteArray(this IntPtr source, int length)
        {
            try
            {
                if ((source != IntPtr.Zero) && (length >= 0))
                {
                    byte[] target = new byte[length];

                    if (length > 0) Marshal.Copy(source, target, 0, length);

                    return target;
                }
            }
            catch (Exception e)
            {
                Log.LogException(e, true);
            }

            return null;
        }

        // For simple tokenization using text and delimitor characters.
        // Includes removal of empty entries.
        // Calling tokenize without delimitor characters, or with text that contains none of them,
        // returns an empty array.
        // Returns an empty array if no tokens were found.
        public static string[] Tokenize(this string text, params char[] delimitor)
        {
            try
            {
                // First, make sure we have some text and delimitor characters.
                // Then make sure there is at least one delimitor in the text.
                // After that, let's tokenize!
                if (text != null && text.Length > 0 &&
                    delimitor != null && delimitor.Length > 0 &&
                    text.Any(c => delimitor.Contains(c)))
                {
                    // Runs of delimiters and delimiters at either end yield no tokens, e.g.
                    // "a,,b," split on ',' gives {"a","b"}.
                    return text.Split(delimitor, StringSplitOptions.RemoveEmptyEntries);
                }
            }
            catch (Exception e)
            {
                Log.LogException(e, true);
            }

            return new string[] { };
        }

        public static string ToUniString(this byte[] bytes)
        {
            try
            {
                if ((bytes != null) && (bytes.Length > 0))
                {
                    // Encoding.Unicode is UTF-16 little-endian, two bytes per character. Embedded
                    // nulls are kept for callers to trim or split.
                    return Encoding.Unicode.GetString(bytes);
                }
            }
            catch (Exception e)
            {
                Log.LogException(e, true);
            }

            return "";
        }

        // NOTE: By default this function appends a \0 terminator to the end of the string.
        // Pass withoutTerminator = true to get the plain Unicode bytes.
        public static byte[] GetUniBytes(this string text, Boolean withoutTerminator = false)
        {
            try
            {
                if (!text.IsEmpty())
                {
                    if (withoutTerminator)
                    {
                        return Encoding.Unicode.GetBytes(text);
                    }
                    else
                    {
                        // Adds two bytes, e.g. "ab" becomes 6 bytes: 61 00 62 00 00 00.
                        return Encoding.Unicode.GetBytes(text).Concat(NullCharBytes).ToArray();
                    }
                }
            }
            catch (Exception e)
            {
                Log.LogException(e, true);
            }

            return new byte[] { };
        }

        public static string[] ToUniStringArray(this byte[] bytes)
        {
            try
            {
                if ((bytes != null) && (bytes.Length > 0))
                {
                    // Splits a block of null-separated strings: "a\0b\0\0" gives {"a","b"}, with
                    // the trailing empty entries dropped.
                    return ToUniString(bytes).Tokenize('\0');
                }
            }
            catch (Exception e)
            {
                Log.LogException(e, true);
            }

            return new string[] { };
        }

        public static byte[] GetUniBytes(this IEnumerable<string> strings)
        {
            try
            {
                // Aggregate without a seed needs at least one element, hence the Count check. Each
                // string keeps its own terminator and one more closes the block, so {"a","b"}
                // becomes "a\0b\0\0", 10 bytes.
                if (strings != null && strings.Count() > 0)
                {
                    // First, convert each string into a null-terminated Unicode byte array.
                    // Then aggregate each byte array into one large set of bytes, keeping the null terminator between each.
                    // And finally, add a null terminator to the very end of it all.
                    return strings.Select(s => s.GetUniBytes(false)).
                        Aggregate((r, n) => r.Concat(n).ToArray()).
                        Concat(NullCharBytes).ToArray();
                }
            }
            catch (Exception e)
            {
                Log.LogException(e, true);
            }

            return new byte[] { };
        }

        /// <summary>
        /// Writes each byte as two lowercase hex digits joined by commas, e.g. {0x0A, 0xFF} gives
        /// "0a,ff".
        /// </summary>
        public static String GetCsvString(this IEnumerable<byte> bytes)
        {
            if (bytes == null) return "";
            if (bytes.Count() < 1) return "";

            var hexData = new StringBuilder();

            foreach (byte b in bytes)
            {
                if (hexData.Length > 0)
                {
                    hexData.Append(",");
                }

                hexData.Append(b.ToString("x2"));
            }

            return hexData.ToString();
        }

        /// <summary>
        /// Quotes each string and joins them with ", ", e.g. {"a","b"} gives "a", "b" with the
        /// quotes included. Each item adds at least two quote characters, so the Length check still
        /// separates empty strings.
        /// </summary>
        public static String GetCsvString(this IEnumerable<String> strings)
        {
            if (strings == null) return "";
            if (strings.Count() < 1) return "";

            var textData = new StringBuilder();

            foreach (String s in strings)
            {
                if (textData.Length > 0)
                {
                    textData.Append(", ");
                }

                textData.AppendFormat("\"{0}\"", s);
            }

            return textData.ToString();
        }

        /// <summary>
        /// Returns null instead of throwing. That covers null input and a wrong number of
        /// components (ArgumentException and its subclasses), non-numeric parts (FormatException)
        /// and parts too large for Int32 (OverflowException). Valid input has two to four
        /// dot-separated parts, e.g. "1.2.3".
        /// </summary>
        public static Version TryParseVersion(this string versionString)
        {
            try
            {
                return new Version(versionString);
            }
            catch (ArgumentException) { }
            catch (FormatException) { }
            catch (OverflowException) { }

            return null;
        }

        #endregion Extension Methods
    }
}
