using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;
using Brimelio.Manager.Toolkit;

namespace Brimelio.Manager.Common
{
    /// <summary>
    /// A dictionary based encapsulation of agent adapter primary data.
    /// </summary>
    [Serializable]
    public class ClientInfo : Dictionary<string, string>, IEquatable<ClientInfo>
    {
        public const string EXTENDED_INFO_KEY = "ExtendedInfo";

        /// <summary>
        /// Gets the StringComparer which the ClientInfo using.
        /// </summary>
        public new IEqualityComparer<string> Comparer => StringComparer.OrdinalIgnoreCase;

        /// <summary>
        /// Gets or sets a string value from the client info directory.
        /// </summary>
        /// <param name="valueName">Name of a client info value.</param>
        public string this[string valueName]
        {
            get
            {
                // Missing keys and names for which IsEmpty() is true give null rather than
                // KeyNotFoundException.
                try
                {
                    if (!valueName.IsEmpty() && ContainsKey(valueName))
                        return base[valueName];
                }
                catch (Exception)
                {
                }

                return null;
            }
            set
            {
                try
                {
                    // Names for which IsEmpty() is true are dropped silently; an existing key is
                    // overwritten.
                    if (!valueName.IsEmpty())
                        base[valueName] = value;
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Gets the extended info.
        /// </summary>
        public JObject ExtendedInfo
        {
            get
            {
                try
                {
                    // The text is parsed anew on each read, so changes to the returned object are
                    // not stored back. A missing key or invalid JSON yields null.
                    return JObject.Parse(this[EXTENDED_INFO_KEY]);
                }
                catch (Exception)
                {

                }

                return null;
            }
        }

        /// <summary>
        /// Remove extended info from client info.
        /// </summary>
        public void RemoveExtendedInfo()
        {
            try
            {
                if (ContainsKey(EXTENDED_INFO_KEY))
                    Remove(EXTENDED_INFO_KEY);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Binary deserialization restores the entries and the key comparer from the stream.
        /// </summary>
        protected ClientInfo(SerializationInfo information, StreamingContext context) : base(information, context)
        {
        }

        /// <summary>
        /// Initialize a new instance of ClientInfo.
        /// </summary>
        public ClientInfo() : base(StringComparer.OrdinalIgnoreCase)
        {
        }

        /// <summary>
        /// Initialize a new instance of ClientInfo from a string.
        /// </summary>
        /// <param name="stringValue">Represents value data in INI format, example: "name1=value1\nname2=value2".</param>
        public ClientInfo(string stringValue) : this()
        {
            ParseString(stringValue);
        }

        /// <summary>
        /// Parse value data(the string data likes "name1=value1\nname2=value2").
        /// </summary>
        /// <param name="stringValue"></param>
        public void ParseString(string stringValue)
        {
            // This replaces all content; AddValueString merges instead.
            Clear();

            if (!stringValue.IsEmpty())
            {
                // Only '\n' splits lines, so a '\r' before it stays at the end of the value. Empty
                // lines are dropped.
                string[] array = stringValue.Split(new[] {'\n'}, StringSplitOptions.RemoveEmptyEntries);

                foreach (string line in array)
                {
                    // The name runs to the first '=', and the value is the rest, which may hold
                    // more '=' or be empty: "Cmd=a=b" gives "Cmd" with "a=b". Lines with no '=' or
                    // starting with '=' are skipped, and a later duplicate name wins.
                    var match = IniValueRegEx.Match(line);
                    if (match.Success)
                        this[match.Groups["value_name"].Value] = match.Groups["value_data"].Value;
                }
            }
        }

        /// <summary>
        /// Adds a ini-like string(value_name=value_data) to the current client info object. 
        /// The value which with the same value_name will be overwirte.
        /// </summary>
        /// <param name="valueString">Represent a String array</param>
        public void AddValueString(string valueString)
        {
            try
            {
                // Unlike ParseString, existing entries are kept. Text without any '=' is ignored
                // entirely.
                if (!valueString.IsEmpty() && valueString.Contains(@"="))
                {
                    string[] array = valueString.Split(new[] {'\n'}, StringSplitOptions.RemoveEmptyEntries);

                    foreach (string line in array)
                    {
                        var match = IniValueRegEx.Match(line);
                        if (match.Success)
                            this[match.Groups["value_name"].Value] = match.Groups["value_data"].Value;
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Removes a specific value from the current client info directory.
        /// </summary>
        /// <param name="valueName">The name of the value contained in the current client info object.</param>
        public void RemoveValue(string valueName)
        {
            try
            {
                if (!valueName.IsEmpty() && ContainsKey(valueName))
                    Remove(valueName);
            }
            catch (Exception)
            {
            }
        }

        #region IEquatable Implementation
        /// <summary>
        /// Determines whether the specified Object is equal to the current instance
        /// </summary>
        /// <param name="obj">The object to compare with the current instance.</param>
        /// <returns>
        /// true if the value in the parameter equals the value of this instance; otherwise,
        /// false.
        /// </returns>
        public override bool Equals(object obj)
        {
            return obj is ClientInfo && Equals(obj as ClientInfo);
        }

        /// <summary>
        /// Determines whether the specified instance is equal to the current instance.
        /// </summary>
        /// <param name="other">The ClientInfo instance to compare with the current instance</param>
        /// <returns>
        /// true if the value in the ClientInfo parameter equals the value of this instance; otherwise,
        /// false.
        /// </returns>
        public bool Equals(ClientInfo other)
        {
            // This goes through the overloaded ==, whose object casts keep it from calling back
            // into Equals.
            if (other == (ClientInfo)null) return false;

            // Equal counts plus every key of this found in other means both hold the same keys
            // under the key comparer. Values are compared ignoring case.
            if (Count != other.Count) return false;

            foreach (KeyValuePair<string, string> keyValuePair in this)
            {
                if (!other.ContainsKey(keyValuePair.Key)) return false;
                if (!keyValuePair.Value.Equals(other[keyValuePair.Key], StringComparison.OrdinalIgnoreCase))
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Compare two ClientInfo instances.
        /// </summary>
        /// <param name="a">The first instance.</param>
        /// <param name="b">The second instance.</param>
        /// <returns>true if a equals b; otherwise, false.</returns>
        public static bool operator ==(ClientInfo a, ClientInfo b)
        {
            if (ReferenceEquals(a, b))
                return true;

            if ((object)a == null || (object)b == null)
                return false;

            return a.Equals(b);
        }

        /// <summary>
        /// Compare two ClientInfo instances.
        /// </summary>
        /// <param name="a">The first instance.</param>
        /// <param name="b">The second instance.</param>
        /// <returns>true if a not equals b; otherwise, false.</returns>
        public static bool operator !=(ClientInfo a, ClientInfo b)
        {
            return !(a == b);
        }

        /// <summary>
        /// Serves as a GetHashCode function for a particular type.
        /// </summary>
        /// <returns>
        /// A hash code for a particular ClientInfo instance.
        /// </returns>
        public override int GetHashCode()
        {
            return base.GetHashCode();
        } 
        #endregion

        /// <summary>
        /// Serialize the ClientInfo instance value into a ini-like string.
        /// </summary>
        /// <returns>
        /// The agent info in ini format that represents this instance.
        /// </returns>
        public override string ToString()
        {
            var builder = new StringBuilder();

            try
            {
                // "name=value" pairs are joined with '\n' in enumeration order, e.g. "A=1\nB=2".
                // ParseString reads this back as long as names hold no '=' and values no '\n'.
                foreach (var kv in this)
                {
                    if (builder.Length > 0)
                        builder.Append("\n");
                    builder.AppendFormat("{0}={1}", kv.Key, kv.Value);
                }
            }
            catch
            {
            }

            return builder.ToString();
        }

        protected static readonly Regex IniValueRegEx = new Regex(@"^(?<value_name>[^=]+)=(?<value_data>.*)$");
    }
}
