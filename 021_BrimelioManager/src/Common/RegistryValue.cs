/*
 * Holds one registry value either as text or as a byte sequence. The Value setter chooses which,
 * based on the current Type, so Type must be set before Value is assigned, as the two-argument
 * constructor does. Each typed accessor reads the bytes when any are stored and otherwise falls
 * back to the text. Equality and hashing use only the Value text, not the Type. The extension
 * class supplies the hex and comma-separated conversions used for that text form.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Text;
using Microsoft.Win32;
using Brimelio.Manager.Toolkit;

namespace Brimelio.Manager.Common
{
    [Serializable]
    public class RegistryValue : IEquatable<RegistryValue>
    {
        /// <summary>
        /// Matches two-digit hex pairs separated by commas, with trailing commas allowed.
        /// "01,ff,0a," matches, and "1,ff" does not.
        /// </summary>
        public static readonly Regex CsvHexRegEx = new Regex(@"^([0-9a-fA-F]{2})((?:,)[0-9a-fA-F]{2})*(?:,)*$");
        /// <summary>
        /// Exactly eight hex digits, the form the DWord setter writes.
        /// </summary>
        private static readonly Regex Int32HexRegEx = new Regex(@"^[0-9a-fA-F]{8}$");
        private string value = "";
        private RegistryValueKind type;
        /// <summary>
        /// When non-empty, this takes precedence over value in every getter and in Value.
        /// </summary>
        private IEnumerable<byte> bytes;

        public RegistryValue()
        {
        }

        public RegistryValue(RegistryValueKind type, string value)
        {
            this.type = type;
            Value = value;
        }

        public RegistryValueKind Type
        {
            get { return type; }
            set { type = value; }
        }

        public String Value
        {
            get
            {
                if (bytes != null && bytes.Any())
                    return bytes.ToCsvString();
                return value;
            }
            set
            {
                // Comma-separated hex is turned into bytes only for Binary, MultiString and QWord.
                // With type Binary, "0a,ff" becomes bytes {0x0A,0xFF} and the text is cleared,
                // while with type String the same text is kept as text.
                if (type == RegistryValueKind.Binary ||
                    type == RegistryValueKind.MultiString ||
                    type == RegistryValueKind.QWord)
                {
                    if (!value.IsEmpty() && CsvHexRegEx.IsMatch(value))  // try to interpret bytes from csv string
                    {
                        bytes = value.CsvToBytes();
                        this.value = "";
                        return;
                    }
                }
                bytes = null;
                this.value = value;
            }
        }

        /// <summary>
        /// With bytes stored, the result is true when the first byte is non-zero. Otherwise the
        /// text is passed to ConfigBool.ToBoolean.
        /// </summary>
        public bool Boolean 
        { 
            get 
            {
                if (bytes != null && bytes.Any())
                    return System.BitConverter.ToBoolean(bytes.ToArray(), 0);
                return ConfigBool.ToBoolean(value);
            }
        }

        public byte[] Binary
        {
            get
            {
                if (bytes != null && bytes.Any())
                    return bytes.ToArray();
                if (!value.IsEmpty() && CsvHexRegEx.IsMatch(value))       // try to interpret bytes from csv string
                    return value.CsvToBytes();
                return new byte[] { };
            }
            // An empty array leaves bytes empty, so the getters go back to reading the text.
            set
            {
                type = RegistryValueKind.Binary;
                bytes = value;
            }
        }
        /// <summary>
        /// Bytes need at least four entries. For text, exactly eight hex digits are read as hex:
        /// "000000ff" gives 255, "ffffffff" gives -1, and even "12345678" is read as 0x12345678.
        /// Other text is parsed as decimal, and 0 is returned on failure.
        /// </summary>
        public int DWord
        {
            get
            {
                if (bytes != null && bytes.Any())
                    return System.BitConverter.ToInt32(bytes.ToArray(), 0);

                int i = 0;
                if (Int32HexRegEx.IsMatch(value))
                {
                    if (int.TryParse(value, System.Globalization.NumberStyles.HexNumber, null, out i))
                        return i;
                }
                else if (int.TryParse(value, out i))
                    return i;

                return 0;
            }
            set
            {
                type = RegistryValueKind.DWord;
                this.value = value.ToString("x8");
            }
        }
        public string ExpandString
        {
            get { return value; }
            set
            {
                type = RegistryValueKind.ExpandString;
                this.value = value;
            }
        }
        /// <summary>
        /// The bytes are decoded as UTF-16 and split on NUL. Empty entries are dropped, so an empty
        /// string in the list does not survive a round trip.
        /// </summary>
        public string[] MultiString
        {
            get 
            {
                if (bytes != null && bytes.Any())
                {
                    try
                    {
                        return Encoding.Unicode.GetString(bytes.ToArray()).Split(new char[] { '\0' }, StringSplitOptions.RemoveEmptyEntries);
                    }
                    catch { }
                }
                return new string[] { }; 
            }
            set 
            {
                type = RegistryValueKind.MultiString;
                // Each string gets a NUL and one more NUL ends the list. {"a","b"} becomes
                // "a\0b\0\0", which is 10 bytes.
                bytes = value != null && value.Any() 
                        ? value.SelectMany(s => Encoding.Unicode.GetBytes(s + "\0")).Concat(Encoding.Unicode.GetBytes(new char[] { '\0' })) 
                        : new byte[] { };
            }
        }

        /// <summary>
        /// Reads the first eight bytes. Fewer bytes make BitConverter throw, and the catch turns
        /// that into 0.
        /// </summary>
        public Int64 QWord 
        { 
            get 
            {
                if (bytes != null && bytes.Any())
                {
                    try
                    {
                        return System.BitConverter.ToInt64(bytes.ToArray(), 0);
                    }
                    catch { }
                }
                return 0;
            }
            set 
            {
                type = RegistryValueKind.QWord;
                bytes = System.BitConverter.GetBytes(value).ToList();
            }
        }

        public string String
        {
            get { return value; }
            set 
            {
                type = RegistryValueKind.String;
                this.value = value;
            }
        }

        /// <summary>
        /// The name that older callers read and write the string value under.
        /// </summary>
        public string Sz
        {
            get { return String; }
            set { String = value; }
        }

        public const RegistryValueKind REG_SZ = RegistryValueKind.String;
        public const RegistryValueKind REG_EXPAND_SZ = RegistryValueKind.ExpandString;
        public const RegistryValueKind REG_BINARY = RegistryValueKind.Binary;
        public const RegistryValueKind REG_DWORD = RegistryValueKind.DWord;
        public const RegistryValueKind REG_MULTI_SZ = RegistryValueKind.MultiString;

        /// <summary>
        /// Only the Value text is compared, so a Binary "0a" and a String "0a" are equal.
        /// </summary>
        public bool Equals(RegistryValue other)
        {
            if (ReferenceEquals(this, other))
                return true;

            return !ReferenceEquals(other, null) 
                ? Value.Equals(other.Value)
                : false;
        }

        public override bool Equals(object obj)
        {
            if (Object.ReferenceEquals(this, obj))
                return true;

            if (obj is RegistryValue)
                return Equals(obj as RegistryValue);

            return false;
        }

        public override int GetHashCode()
        {
            // Hashes the same text that Equals compares, so equal values hash alike.
            return (Value ?? "").GetHashCode();
        }

        public override string ToString()
        {
            // The doubled braces print literally, giving for example "{DWord: 000000ff}".
            return String.Format("{{{0}: {1}}}", type, Value);
        }
    }

    public static class RegistryValueExtensions
    {
        public static string ToHexString(this int value)
        {
            return value.ToString("x8");
        }

        public static string ToHexString(this Int64 value)
        {
            return value.ToString("x16");
        }

        public static string ToCsvString(this IEnumerable<byte> bytes)
        {
            if (bytes != null)
            {
                // Writes lowercase two-digit hex with a comma before every byte but the first, so
                // {0x0A,0xFF} gives "0a,ff".
                return bytes.Aggregate(new StringBuilder(), (r, n) =>
                {
                    if (r.Length > 0)
                        r.Append(",");
                    r.Append(n.ToString("x2"));
                    return r;
                }).ToString();
            }
            return "";
        }

        /// <summary>
        /// Empty entries become 0, so the trailing comma allowed by CsvHexRegEx in "0a,ff," adds a
        /// byte: {0x0A,0xFF,0x00}. Any entry that fails to parse makes the whole result an empty
        /// array.
        /// </summary>
        public static byte[] CsvToBytes(this string csvString)
        {
            try
            {
                IEnumerable<string> values = csvString.Split(',');
                if (values != null)
                    return values.Select(  // NOTE: will throw exception if s == "ERROR"
                                        s => !s.IsEmpty() ? byte.Parse(s, System.Globalization.NumberStyles.HexNumber) : (byte)0
                                        )
                                 .ToArray();
            }
            catch { }

            return new byte[] { };
        }
    }
}
