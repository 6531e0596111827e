/*
 * Holds client settings as a case-insensitive map from name to string. ParseString fills it from
 * newline-separated name=value text, replacing all entries, while AddValueString merges such lines
 * into the existing ones; both use IniValueRegEx and the guarded indexer. ToString writes the same
 * line form back. ExtendedInfo reads the entry named ExtendedInfo as a JSON object.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Brimelio.Manager.Toolkit;
using System.Runtime.Serialization;
using Newtonsoft.Json.Linq;

namespace Brimelio.Manager.Common
{
    [Serializable]
    public class ClientInfo : Dictionary<string, string>, IEquatable<ClientInfo>
    {
        /// <summary>
        /// Reports the ordinal, case-insensitive comparer that the parameterless constructor gives
        /// the dictionary, so "Host" and "HOST" reach one entry.
        /// </summary>
        public IEqualityComparer<string> Comparer => StringComparer.OrdinalIgnoreCase;

        /// <summary>
        /// For a name that fails IsEmpty or is absent, the getter returns null instead of throwing,
        /// and the setter ignores such names. Both accessors swallow any exception.
        /// </summary>
        public string this[string valueName]
        {
            get
            {
                try
                {
                    if (!valueName.IsEmpty() && ContainsKey(valueName))
                        return base[valueName];
                }
                catch { }
                return null;
            }
            set
            {
                try
                {
                    if (!valueName.IsEmpty())
                        base[valueName] = value;
                }
                catch { }
            }
        }

        public JObject ExtendedInfo
        {
            get
            {
                try
                {
                    // Any failure, such as a missing entry or text that is not a JSON object,
                    // falls to the catch and yields null.
                    return JObject.Parse(this["ExtendedInfo"]);
                }
                catch
                {
                    return null;
                }
            }
        }

        protected ClientInfo(SerializationInfo information, StreamingContext context)
            : base(information, context)
        {
        }

        public ClientInfo()
            : base(StringComparer.OrdinalIgnoreCase)
        {
        }

        public ClientInfo(string stringValue)
            :this()
        {
            ParseString(stringValue);
        }

        public void ParseString(string stringValue)
        {
            // Clears first, so empty input leaves the map empty and no earlier entry survives a
            // parse.
            Clear();
            if (!stringValue.IsEmpty())
            {
                string[] lines = stringValue.Split(new[] { "\n" }, StringSplitOptions.RemoveEmptyEntries);
                for (int i = 0; i < lines.Length; i++)
                {
                    // The pattern needs at least one character before the first '=', so
                    // "Port=80=x" stores Port as "80=x". A line like "=5", or one without '=', is
                    // skipped. A later line with the same name, in any case, overwrites the
                    // earlier one.
                    var match = IniValueRegEx.Match(lines[i]);
                    if (match.Success)
                        this[match.Groups["value_name"].Value] = match.Groups["value_data"].Value;
                }
            }
        }

        public void AddValueString(string valueString)
        {
            try
            {
                // Unlike ParseString, this keeps existing entries and only adds or overwrites. It
                // does nothing when the text holds no '='.
                if(!valueString.IsEmpty() && valueString.Contains("="))
                {
                    string[] lines = valueString.Split(new[] { "\n" }, StringSplitOptions.RemoveEmptyEntries);
                    for (int i = 0; i < lines.Length; i++)
                    {
                        var match = IniValueRegEx.Match(lines[i]);
                        if (match.Success)
                            this[match.Groups["value_name"].Value] = match.Groups["value_data"].Value;
                    }
                }
            }
            catch { }
        }

        protected static readonly Regex IniValueRegEx = new Regex(@"^(?<value_name>[^=]+)=(?<value_data>.*)$");
        
        public override bool Equals(object obj) => obj is ClientInfo && Equals(obj as ClientInfo);

        public bool Equals(ClientInfo other)
        {
            if (other == (ClientInfo)null)
                return false;
            if (Count != other.Count)
                return false;
            foreach (var source1 in this)
            {
                // Keys are looked up with the other map's comparer and values are compared
                // ignoring case, so {A=x} equals {a=X}.
                if (!other.ContainsKey(source1.Key) || !source1.Value.Equals(other[source1.Key], StringComparison.OrdinalIgnoreCase))
                    return false;
            }
            return true;
        }

        public static bool operator ==(ClientInfo a, ClientInfo b)
        {
            if (ReferenceEquals(a, b))
                return true;
            // Casting to object avoids calling this operator again.
            if ((object)a == null || (object)b == null)
                return false;
            return a.Equals(b);
        }

        public static bool operator !=(ClientInfo a, ClientInfo b) => !(a == b);

        public override int GetHashCode() => base.GetHashCode();

        public override string ToString()
        {
            var builder = new StringBuilder();
            try
            {
                foreach (var source1 in this)
                {
                    // Lines are joined by "\n", the separator ParseString splits on.
                    if (builder.Length > 0)
                        builder.Append("\n");
                    builder.AppendFormat("{0}={1}", source1.Key, source1.Value);
                }
            }
            catch { }
            return builder.ToString();
        }
    }

}
