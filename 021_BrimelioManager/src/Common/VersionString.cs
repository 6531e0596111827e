/*
 * Wraps a firmware version text and uses a regular expression to split it into a model prefix, a
 * numeric Version, a revision string, an RC number and "+"-separated add-ons. The constructor and
 * the Value setter both clear the parsed fields and then call UpdateVersionInfo, so the parsed
 * parts follow the current text. Ordering puts empty text first and then goes by numeric Version,
 * with a release candidate below the final release of the same number. Equality is a
 * case-insensitive compare of the text, so two values can order as 0 yet not be equal. Implicit
 * conversions to and from string let plain strings be compared, as VersionStringComparer does.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Serialization;

using Brimelio.Manager.Toolkit;

namespace Brimelio.Manager.Common
{
    [Serializable]
    public struct VersionString : ICloneable , IComparable , IComparable<VersionString> , IEquatable<VersionString>
    {
        /// <summary>
        /// Example: "M1_2.1.5.rc3+x" matches with model "M1", numeric "2.1.5", rev_string "rc3",
        /// rev_num "3" and addons "+x". The numeric part needs three or four dotted numbers, so
        /// "2.1" alone does not match.
        /// </summary>
        public static readonly Regex FirmwareVersionRegEx = new Regex(@"^(?:(?<model>[^_\s+]+)(?:_(?<extended_model>[^\s+]+))*_)?(?<ver_string>(?<numeric>\d+(?:\.\d+){2,3})\.?(?<rev_string>(?<rev_prefix>[a-zA-Z]+)?(?<rev_num>\w+)?))(?<addons>(?:\+[^\+]+)*)$"
                                                                    , RegexOptions.IgnoreCase | RegexOptions.Compiled
                                                                    );

        public const string RC = "rc";

        private string stringValue;
        private string model;
        private Version version;
        private string revString;
        private int revNumber;
        private List<string> addons;

        public string Value
        {
            get => stringValue;
            set
            {
                stringValue = value.IsEmpty() ? "" : value.Trim();
                model = "";
                version = null;
                revString = "";
                revNumber = 0;
                addons = new List<string>();

                UpdateVersionInfo();
            }
        }

        public string Model => model;

        public Version Version => version;

        public string RevString => revString;

        public bool IsRC => revString.IsNotEmpty() && this.revString.StartsWith(RC, StringComparison.OrdinalIgnoreCase);

        public int RevNumber => revNumber;

        /// <summary>
        /// A default VersionString never runs the constructor, so addons can be null; in that case
        /// this property returns a fresh empty list.
        /// </summary>
        public List<string> Addons => addons ?? new List<string>();

        public VersionString(string value)
        {
            stringValue = value.IsEmpty() ? "" : value.Trim();
            model = "";
            version = null;
            revString = "";
            revNumber = 0;
            addons = new List<string>();

            UpdateVersionInfo();
        }

        private void UpdateVersionInfo()
        {
            // Empty text, or text the pattern does not match, keeps the cleared defaults: empty
            // Model and RevString, null Version, RevNumber 0 and no add-ons.
            if (! stringValue.IsEmpty())
            {
                Match m = FirmwareVersionRegEx.Match(stringValue);
                if (m.Success)
                {
                    model = m.Groups["model"].Value;
                    revString = m.Groups["rev_string"].Value;

                    // Only RC revisions get a number. In "rcB" all the letters go to rev_prefix,
                    // rev_num is empty, and RevNumber stays 0.
                    if (IsRC)
                    {
                        if (! int.TryParse(m.Groups["rev_num"].Value, out revNumber))
                        {
                            revNumber = 0;
                        }
                    }

                    // A numeric part too large for Int32, such as 99999999999.0.0, fails TryParse
                    // and leaves Version null.
                    if (! Version.TryParse(m.Groups["numeric"].Value, out version))
                    {
                        version = null;
                    }

                    if (!string.IsNullOrEmpty(m.Groups["addons"].Value))
                    {
                        // Example: addons "+x+y" becomes ["x", "y"].
                        addons = m.Groups["addons"].Value.Split(new[] {'+'}, StringSplitOptions.RemoveEmptyEntries).ToList();
                    }
                }
            }
        }

        public object Clone()
        {
            // Reparses from the text, which gives the copy its own add-on list.
            return new VersionString(stringValue);
        }

        public int CompareTo(VersionString other)
        {
            if (ReferenceEquals(this, other))
            {
                return 0;
            }
            if (Value.IsEmpty() || other.Value.IsEmpty())
            {
                // false orders below true. If only this value is empty the result is -1, if only
                // other is empty it is 1, and if both are empty it is 0.
                return other.Value.IsEmpty().CompareTo(Value.IsEmpty());
            }
            
            int result = 0;
            if (Version != null)
            {

                // Version.CompareTo returns 1 when other.Version is null, so a parsed version
                // ranks above an unparsed one.
                result = Version.CompareTo(other.Version);

                if (result != 0)
                {
                    return result;
                }

                // When the numbers are equal, an RC ranks below a non-RC and two RCs are ordered
                // by RevNumber, e.g. 2.1.5.rc2 < 2.1.5.rc3 < 2.1.5. Two non-RC values fall through
                // and give 0 even if their model or revision differs.
                if (IsRC)
                {
                    if (other.IsRC)
                    {
                        return RevNumber.CompareTo(other.RevNumber);
                    }
                
                    return -1;
                }
                
                
                if (other.IsRC)
                {
                    return 1;
                }
                
            }

            // Text that produced no Version ranks below text that did.
            if (Version == null && other.Version != null)
            {
                return -1;
            }

            // Reaching this line with no parsed Version gives 0, so such a value compares equal to
            // another value with no parsed Version.
            return result;
        }

        public int CompareTo(object obj)
        {
            if (ReferenceEquals(this, obj))
            {
                return 0;
            }
            // A string argument is parsed first; null and any other type make this value rank
            // higher.
            if (obj != null)
            {
                if (obj is VersionString)
                {
                    return CompareTo((VersionString)obj);
                }
                if (obj is String)
                {
                    return CompareTo(new VersionString(obj as String));
                }
            }
            
            // Everything is bigger than nothing
            return 1;
        }

        public static int Compare(VersionString a, VersionString b)
        {
            if (ReferenceEquals(a, b))
            {
                return 0;
            }
            return a.CompareTo(b);
        }

        public bool Equals(VersionString other)
        {
            if (ReferenceEquals(this, other))
            {
                return true;
            }
            
            // Only the text counts, ignoring case, so "M1_1.2.3" and "1.2.3" compare as 0 yet are
            // not equal.
            return string.Equals(Value, other.Value , StringComparison.OrdinalIgnoreCase);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(this, obj))
            {
                return true;
            }
            if (obj != null)
            {
                if (obj is VersionString)
                {
                    return Equals((VersionString)obj);
                }
                if (obj is String)
                {
                    return Equals(new VersionString(obj as string));
                }
            }

            return false;
        }

        public override int GetHashCode()
        {
            // Upper-casing keeps the hash the same for texts that Equals treats as equal apart
            // from case.
            return stringValue.ToUpper().GetHashCode();
        }

        public override string ToString()
        {
            return stringValue;
        }

        public static bool Equals(VersionString a, VersionString b)
        {
            if (ReferenceEquals(a, b))
            {
                return true;
            }
            return string.Equals(a.Value , b.Value , StringComparison.OrdinalIgnoreCase );
        }

        /// <summary>
        /// All four ordering operators go through Compare and CompareTo, so they follow its rules,
        /// including returning 0 for values that are not ==.
        /// </summary>
        public static bool operator >(VersionString a, VersionString b)
        {
            return (Compare(a, b) > 0);
        }

        public static bool operator >=(VersionString a, VersionString b)
        {
            return 0 <= Compare(a, b);
        }

        public static bool operator <(VersionString a, VersionString b)
        {
            return (Compare(a, b) < 0);
        }

        public static bool operator <=(VersionString a, VersionString b)
        {
            return 0 >= Compare(a, b);
        }

        public static bool operator ==(VersionString a, VersionString b)
        {
            if (ReferenceEquals(a, b))
            {
                return true;
            }
            return a.Equals(b);
        }

        public static bool operator !=(VersionString a, VersionString b)
        {
            return !(a == b);
        }

        /// <summary>
        /// Lets a string stand wherever a VersionString is expected; VersionStringComparer depends
        /// on this conversion.
        /// </summary>
        public static implicit operator VersionString(string value)
        {
            return new VersionString(value);
        }

        public static implicit operator string(VersionString verString) => verString.Value;
    }

    /// <summary>
    /// Sorts plain strings by version order, turning each string into a VersionString before the
    /// comparison.
    /// </summary>
    public class VersionStringComparer : IComparer<string>
    {
        public int Compare(string x, string y)
        {
            return VersionString.Compare(x, y);
        }
    }
}
