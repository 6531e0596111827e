/*
 * Models configuration values addressed by a key path plus an .xml value name, and parses text
 * lines that pair such a path with an MD5 hash. XmlConfigMd5.Parse reads one line of the form
 * <path> <hash>, drops paths found in XmlConfigRegKey.KeyPathExclusions, and returns null on any
 * failure. ParseList and ParseMap run Parse over newline-separated input. XmlConfigRegKey
 * normalizes paths as they are assigned, splitting a full path into key path and value name
 * whichever property receives it. It keeps Md5Hash beside Value but computes the hash only in its
 * constructor and in UpdateMd5.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text.RegularExpressions;
using Brimelio.Manager.Toolkit;
using Brimelio.Manager.Logging;
using System.Xml.Serialization;
using Newtonsoft.Json;

namespace Brimelio.Manager.Common
{
    [Serializable]
    public class XmlConfigMd5 : IEquatable<XmlConfigMd5>, ICloneable
    {
        public string KeyPath { get; set; }
        public string Md5Hash { get; set; }
        /// <summary>
        /// True only when both path and hash are non-empty, and ParseList and ParseMap drop entries
        /// that fail this.
        /// </summary>
        public bool HasValue { get { return !KeyPath.IsEmpty() && !Md5Hash.IsEmpty(); } }

        /// <summary>
        /// Anchored at the start: a path in angle brackets, optional whitespace, then an
        /// alphanumeric hash in angle brackets, with trailing text ignored. For
        /// "&lt;user/system/desktop/config.xml&gt; &lt;ab12&gt;" the path is
        /// user/system/desktop/config.xml and the hash is ab12.
        /// </summary>
        private static readonly Regex rxXmlConfigMd5 = new Regex(@"^<(?'path'[^>]+)>\s*<(?'hash'[a-zA-Z0-9]+)>", RegexOptions.Compiled);

        public XmlConfigMd5(string keyPath = null, string md5Hash = null)
        {
            this.KeyPath = keyPath;
            this.Md5Hash = md5Hash;
        }

        public static XmlConfigMd5 Parse(string text)
        {
            // Any exception while matching is swallowed, so a bad line yields null instead of
            // ending a batch.
            try
            {
                if (!text.IsEmpty())
                {
                    Match m = rxXmlConfigMd5.Match(text);
                    if (m.Success)
                    {
                        string keyPath = m.Groups["path"].Value;
                        // Exclusions are matched against the whole bracketed path, ignoring case.
                        // An excluded path is logged and yields null, just like a non-matching
                        // line.
                        if (XmlConfigRegKey.KeyPathExclusions.Contains(keyPath, StringComparer.OrdinalIgnoreCase))
                            Log.LogDebug("Excluding: " + keyPath + "...");
                        else
                            return new XmlConfigMd5(keyPath, m.Groups["hash"].Value);
                    }
                }
            }
            catch
            {
            }
            return null;
        }

        public static List<XmlConfigMd5> ParseList(params string[] entries)
        {
            List<XmlConfigMd5> matches = new List<XmlConfigMd5>();
            if ((entries != null) && (entries.Length >= 1))
            {
                foreach (string entry in entries)
                {
                    // Each entry may hold many lines. Split drops empty lines, and Trim removes
                    // the '\r' of CRLF endings before parsing. Invalid or excluded lines are
                    // skipped, and duplicates are kept in input order.
                    string[] lines = entry.Split(new char[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
                    if (lines.Length > 0)
                    {
                        foreach (string line in lines)
                        {
                            XmlConfigMd5 md5 = Parse(line.Trim());
                            if ((md5 != null) && md5.HasValue)
                                matches.Add(md5);
                        }
                    }
                }
            }
            return matches;
        }

        public static Dictionary<string, string> ParseMap(params string[] entries)
        {
            Dictionary<string, string> map = new Dictionary<string, string>();
            if ((entries != null) && (entries.Length >= 1))
            {
                foreach (string entry in entries)
                {
                    string[] lines = entry.Split(new char[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
                    if (lines.Length > 0)
                    {
                        foreach (string line in lines)
                        {
                            XmlConfigMd5 md5 = Parse(line.Trim());
                            // A later line overwrites an earlier one with the same path. The
                            // dictionary uses the default case-sensitive comparer, so paths that
                            // differ only in case stay separate keys.
                            if ((md5 != null) && md5.HasValue)
                                map[md5.KeyPath] = md5.Md5Hash;
                        }
                    }
                }
            }
            return map;
        }

        public bool MemberwiseEquals(XmlConfigMd5 other)
        {
            if (other == null)
                return false;
            // Both fields are compared ignoring case, and Equals and == rely on this.
            return KeyPath.EqualsIgnoreCase(other.KeyPath) &&
                   Md5Hash.EqualsIgnoreCase(other.Md5Hash);
        }

        public override bool Equals(object obj)
        {
            if (obj is XmlConfigMd5)
                return Equals(obj as XmlConfigMd5);
            else
                return false;
        }

        #region IEquatable<XmlConfigMd5> Members
        /// <summary>
        /// Overrides the Equals method. Compares this instance to another MD5 instance
        /// returns true if all the properties are equal else false.
        /// </summary>
        /// <param name="other"></param>
        /// <returns></returns>
        public bool Equals(XmlConfigMd5 other)
        {
            if (other == null)
                return false;
            return MemberwiseEquals(other);
        }

        public static bool operator ==(XmlConfigMd5 a, XmlConfigMd5 b)
        {
            // Same instance or two nulls count as equal. The object casts keep the null checks out
            // of this operator.
            if (object.ReferenceEquals(a, b))
                return true;
            if (((object)a == null) || ((object)b == null))
                return false;
            return a.Equals(b);
        }

        public static bool operator !=(XmlConfigMd5 a, XmlConfigMd5 b)
        {
            return (!(a == b));
        }

        /// <summary>
        /// The hash comes from the key path and hash values ignoring case, matching equality.
        /// </summary>
        public override int GetHashCode()
        {
            int h1 = (KeyPath == null) ? 0 : StringComparer.OrdinalIgnoreCase.GetHashCode(KeyPath);
            int h2 = (Md5Hash == null) ? 0 : StringComparer.OrdinalIgnoreCase.GetHashCode(Md5Hash);
            // unchecked lets the multiplication wrap on overflow instead of throwing under checked
            // arithmetic.
            return unchecked((h1 * 397) ^ h2);
        }

        #endregion

        #region ICloneable Members

        public object Clone()
        {
            // Both members are immutable strings, so sharing them gives an independent copy.
            return new XmlConfigMd5(KeyPath, Md5Hash);
        }
        #endregion

        public override string ToString()
        {
            return  string.Format("{{KeyPath:{0}, Md5Hash:{1}",
                KeyPath, Md5Hash);
        }
    }

    [Serializable]
    public class XmlConfigRegKey : IEquatable<XmlConfigRegKey>, ICloneable
    {
        /// <summary>
        /// The greedy keyPath group stops at the last slash, so "user/system/desktop/config.xml"
        /// splits into user/system/desktop and config.xml. A key path with characters other than
        /// letters, digits and slashes does not match, nor does a value name that contains
        /// whitespace or lacks .xml.
        /// </summary>
        public static readonly Regex RxKeyPath = new Regex(@"^/?(?<keyPath>[a-zA-Z0-9/]+)/(?<valueName>[^\s/]+\.xml)$", RegexOptions.Compiled);
        /// <summary>
        /// XmlConfigMd5.Parse checks each parsed full path against this list, ignoring case.
        /// </summary>
        public static readonly List<string> KeyPathExclusions = new List<string>() { 
            @"user/system/systeminfo/config.xml" 
        };

        public const string SystemInfoRegKeyPath = @"user/system/systeminfo/config.xml";
        public const string DesktopRegKeyPath = @"user/system/desktop/config.xml";
        public const string NetworkRegKeyPath = @"user/hardware/networkconfig/config.xml";
        public const string ImprivataRegKeyPath = @"user/software/imprivata/config.xml";

        private static string CONNECTION_SUBPATH = @"/connections";

        public XmlConfigRegKey()
        {
        }

        public XmlConfigRegKey(int keyid, string keyPath, string valueName, string value = null, string md5Hash = null)
        {
            this.keyid = keyid;
            KeyPath = keyPath;
            ValueName = valueName;
            Value = value;
            // A missing hash is computed from the raw value argument. KeyPath is assigned before
            // ValueName, so when keyPath holds a full .xml path, its split value name is then
            // replaced by the valueName argument, even a null one.
            Md5Hash = (!md5Hash.IsEmpty()) ? md5Hash : MD5Helper.CalcMD5Hash(value);
        }

        public XmlConfigRegKey(string keyPath, string valueName, string value = null, string md5Hash = null)
            : this(-1, keyPath, valueName, value, md5Hash)
        {
        }

        /// <summary>
        /// -1 means no stored id, and IsDbObjectValid requires a positive one.
        /// </summary>
        protected int keyid = -1;
        public int KeyId
        {
            get { return keyid; }
            set { keyid = value; }
        }

        public string ParentName { get; set; } = string.Empty;

        public XmlConfigObjectType ParentType { get; set; }

        protected string keyPath;
        public string KeyPath
        {
            get { return keyPath; }
            set
            {
                keyPath = (value != null) ? value.Replace('\\', '/').Trim(new char[] { '/', ' ', '\t', '\r', '\n' }) : null;
                if (keyPath == null)
                    return;
                var m = RxKeyPath.Match(keyPath);
                if (m.Success)
                {
                    keyPath = m.Groups["keyPath"].Value;
                    valueName = m.Groups["valueName"].Value;
                }
            }
        }

        public bool IsConn
        {
            get
            {
                if (KeyPath.IsEmpty())
                    return false;
                // Searches the whole key path for /connections ignoring case, so
                // user/software/rdp/connections counts as a connection key.
                return KeyPath.Contains(CONNECTION_SUBPATH, StringComparison.OrdinalIgnoreCase);
            }
        }

        public string ConnParentKeyPath
        {
            get
            {
                if (KeyPath.IsEmpty())
                    return "";
                // string.Replace is case-sensitive here and removes every occurrence, so
                // user/software/rdp/connections becomes user/software/rdp.
                return KeyPath.Replace(CONNECTION_SUBPATH, "");
            }
        }

        protected string valueName;
        public string ValueName
        {
            get { return valueName; }
            set 
            {
                // Same normalization as KeyPath, so a full path assigned as the value name also
                // sets keyPath.
                valueName = (value != null) ? value.Replace('\\', '/').Trim(new char[] { '/', ' ', '\t', '\r', '\n' }) : null;
                if (valueName == null)
                    return;
                var m = RxKeyPath.Match(valueName);
                if (m.Success)
                {
                    keyPath = m.Groups["keyPath"].Value;
                    valueName = m.Groups["valueName"].Value;
                }
            }
        }
        public string FullPath
        {
            // Inserts the slash only when a key path is present, so a value name alone comes back
            // without a leading slash.
            get { return (!KeyPath.IsEmpty() ? KeyPath + "/" : "") + (!ValueName.IsEmpty() ? ValueName : ""); }
            set
            {
                // Unlike the other two setters, null or text that fails RxKeyPath changes nothing.
                string fullPath = (value != null) ? value.Replace('\\', '/').Trim(new char[] { '/', ' ', '\t', '\r', '\n' }) : null;
                if (fullPath == null)
                    return;
                var m = RxKeyPath.Match(fullPath);
                if (m.Success)
                {
                    keyPath = m.Groups["keyPath"].Value;
                    valueName = m.Groups["valueName"].Value;
                }
            }
        }

        protected string valString;
        public string Value 
        { 
            get
            {
                if (valString == null)
                    return null;
                else
                    return valString.Replace("\r", "");
            }
            set
            {
                // Carriage returns are stripped on set, and again on get, so CRLF text reads back
                // with LF line ends only.
                valString = (value != null) ? value.Replace("\r", "") : null;
            }
        }

        /// <summary>
        /// Not kept in step with Value; call UpdateMd5 after changing Value.
        /// </summary>
        public string Md5Hash { get; set; }

        public bool IsDbObjectValid
        {
            get
            {
                // Requires a positive id plus non-empty path, name, value and hash, so the default
                // id of -1 fails.
                return ( (keyid > 0) &&
                         (!KeyPath.IsEmpty()) &&
                         (!ValueName.IsEmpty()) &&
                         (!Value.IsEmpty()) &&
                         (!Md5Hash.IsEmpty()) );
            }
        }

        public bool IsValidValue
        {
            // Null, empty or whitespace-only values count as invalid.
            get { return !string.IsNullOrWhiteSpace(Value); }
        }

        public string UpdateMd5()
        {
            // Hashes the carriage-return-free Value, stores the result in Md5Hash and returns it.
            return Md5Hash = MD5Helper.CalcMD5Hash(Value);
        }

        public bool MemberwiseEquals(XmlConfigRegKey other)
        {
            if (other == null) 
                return false;
            // Id and parent type are compared exactly, and every text field ignoring case, Value
            // included.
            return  KeyId == other.KeyId &&
                    ParentType.Equals(other.ParentType) &&
                    ParentName.EqualsIgnoreCase(other.ParentName) &&
                    KeyPath.EqualsIgnoreCase(other.KeyPath) &&
                    ValueName.EqualsIgnoreCase(other.ValueName) &&
                    Value.EqualsIgnoreCase(other.Value) &&
                    Md5Hash.EqualsIgnoreCase(other.Md5Hash);
        }

        #region IEquatable<RegKey> Members

        public override bool Equals(object obj)
        {
            if (obj is XmlConfigRegKey)
                return Equals(obj as XmlConfigRegKey);
            else
                return false;
        }


        public bool Equals(XmlConfigRegKey other)
        {
            if (other == null) 
                return false;
            return MemberwiseEquals(other);
        }

        public static bool operator ==(XmlConfigRegKey a, XmlConfigRegKey b)
        {
            if (object.ReferenceEquals(a, b))
                return true;
            if (((object)a == null) || ((object)b == null))
                return false;
            return a.Equals(b);
        }

        public static bool operator !=(XmlConfigRegKey a, XmlConfigRegKey b)
        {
            return (!(a == b));
        }

        public override int GetHashCode()
        {
            // Uses the hash text when present, and otherwise the object's reference-based hash.
            if (Md5Hash.IsEmpty())
                return base.GetHashCode();
            return Md5Hash.GetHashCode();
        }
        #endregion

        #region ICloneable Members

        public object Clone()
        {
            // The existing hash is passed in, so nothing is recomputed. ParentName and ParentType
            // keep their defaults in the clone.
            return new XmlConfigRegKey(KeyId, KeyPath, ValueName, Value, Md5Hash);
        }
        #endregion

        public override string ToString()
        {
            // Shows only whether a value exists, never the value text.
            return string.Format("{{KeyId:{0}, KeyPath:{1}, Name:{2}, HasValue:{3}, Md5Hash:{4}",
                KeyId, KeyPath, ValueName, !Value.IsEmpty(), Md5Hash);
        }
    }
}
