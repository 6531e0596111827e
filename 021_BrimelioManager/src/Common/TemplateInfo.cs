using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Brimelio.Manager.Common
{
    /// <summary>
    /// Represents the data passed with a software template setting, which includes Template name and modification time.
    /// </summary>
    [Serializable]
    public class TemplateInfo : IEquatable<TemplateInfo>
    {
        private string _name;

        /// <summary>
        /// Gets or sets the UID of a template.
        /// </summary>
        /// <remarks>
        /// The UID is opaque and should not be cached or persisted on the client side, and only the UID retrieved from 
        /// the server in the same session should be sent back.
        /// </remarks>
        [JsonIgnore]
        public string UID { get; set; } = "";

        /// <summary>
        /// Gets or sets the keyID of a template.
        /// </summary>
        /// <remarks>
        /// The keyID is opaque and should not be cached or persisted on the client side, and only the keyID retrieved from 
        /// the server in the same session should be sent back.
        /// </remarks>
        [JsonIgnore]
        public int KeyId { get; set; } = -1;

        /// <summary>
        /// Gets or sets the template name.
        /// </summary>
        public string Name
        {
            get => _name?.Replace('+', ' ');
            set
            {
                var s = value ?? "";
                // A name may carry its modification time after '~' or '¦'. For example,
                // "Base+Setup~132000000000000000" stores Name "Base Setup" and ModifiedTime
                // 132000000000000000. On a match ModifiedTime is always overwritten, and becomes 0
                // when there is no suffix or the digits overflow a long. Names not starting with a
                // word character skip the match, keep ModifiedTime and are stored as given, and
                // null stays null.
                var m = uniqueName.Match(s);
                if (m.Success)
                {
                    _name = m.Groups["name"].Value.Replace('+', ' ');
                    long.TryParse(m.Groups["mod_time"].Value, out ModifiedTime);
                }
                else
                    _name = value?.Replace('+', ' ');
            }
        }

        /// <summary>
        /// This is a Windows file time (100-ns ticks since 1601 UTC). 0 or less means not set.
        /// </summary>
        public long ModifiedTime;

        /// <summary>
        /// Gets or sets the modification time of the template.
        /// </summary>
        public DateTime? ModifiedDateTime
        {
            get
            {
                // Every non-positive value reads as null, so Equals treats 0 and -1 as the same
                // time.
                if (ModifiedTime <= 0) return (DateTime?) null;

                // FromFileTime returns local time.
                return DateTime.FromFileTime(ModifiedTime);
            }
            // Null stores 0, which reads back as null.
            set => ModifiedTime = value?.ToFileTime() ?? 0L;
        }

        public long AppliedTime;

        /// <summary>
        /// Gets or sets the time that the template applied on the client.
        /// </summary>
        public DateTime? AppliedDateTime
        {
            get
            {
                if (AppliedTime <= 0) return (DateTime?) null;

                return DateTime.FromFileTime(AppliedTime);
            }
            set => AppliedTime = value?.ToFileTime() ?? 0L;
        }

        private static readonly Regex uniqueName = new Regex(@"^(?'name'\w[^~¦]*)(?:[~¦](?'mod_time'\d+))?$");

        /// <summary>
        /// Initialize a new instance of TemplateInfo object.
        /// </summary>
        /// <param name="name">Template name</param>
        /// <param name="modifiedTime">Modification time</param>
        /// <param name="appliedTime">Applied time</param>
        /// <param name="uid">UID of a template</param>
        /// <param name="keyId">KeyID of a template</param>
        public TemplateInfo(string name, long modifiedTime, long appliedTime = 0, string uid = "", int keyId = -1)
        {
            // Name must be set first, because its setter may take ModifiedTime from a suffix; the
            // next line then replaces that with the argument.
            Name = name;
            ModifiedTime = modifiedTime;
            AppliedTime = appliedTime;
            UID = uid ?? "";
            KeyId = keyId;
        }

        /// <summary>
        /// Initialize a new instance of TemplateInfo object.
        /// </summary>
        /// <param name="name">Template name</param>
        /// <param name="modifiedDateTime">Modification time</param>
        /// <param name="appliedDateTime">Applied time</param>
        /// <param name="uid">UID of a template</param>
        /// <param name="keyId">KeyID of a template</param>
        public TemplateInfo(string name, DateTime? modifiedDateTime, DateTime? appliedDateTime = default, string uid = "",
            int keyId = -1)
        {
            // Name is set first so that ModifiedDateTime decides the time; a null argument stores
            // 0 even when the name had a suffix.
            Name = name;
            ModifiedDateTime = modifiedDateTime;
            AppliedDateTime = appliedDateTime;
            UID = uid ?? "";
            KeyId = keyId;
        }

        /// <summary>
        /// Initialize a new instance of TemplateInfo object base on a XmlConfigObject.
        /// </summary>
        /// <param name="xmlConfigObject">XmlConfigObject</param>
        public TemplateInfo(XmlConfigObject xmlConfigObject)
        {
            // Name is set before DateModified so the object's date wins over any name suffix.
            // AppliedTime stays 0.
            Name = xmlConfigObject.Name;
            ModifiedDateTime = xmlConfigObject.DateModified;
            UID = xmlConfigObject.UID;
            KeyId = xmlConfigObject.Id;
        }

        /// <summary>
        /// Initialize a new instance of TemplateInfo object base on a JSON object.
        /// </summary>
        /// <param name="obj">A JSON object.</param>
        public TemplateInfo(JObject obj)
        {
            // ModifiedTime comes only from a "~digits" suffix in "name", the form ToJson writes.
            // UID and KeyId keep their defaults "" and -1.
            Name = obj.Value<string>("name");
            AppliedTime = obj.Value<long>("creation_tm");
        }

        /// <summary>
        /// Compile a JSON object represent this instance of TemplateInfo.
        /// </summary>
        public JObject ToJson() => new JObject
        {
            ["name"] = Name + (ModifiedTime > 0 ? $"~{ModifiedTime}" : ""),
            ["creation_tm"] = AppliedTime
        };

        public override string ToString() => $"{Name} ({AppliedDateTime})";

        #region IEquatable Implementation
        /// <summary>
        /// Determines whether the specified TemplateInfo instance has the same value as the current one.
        /// </summary>
        /// <param name="other">The TemplateInfo instance to compare with the current instance</param>
        /// <returns>
        /// true if the value in the TemplateInfo parameter equals the value of this instance; otherwise,
        /// false.
        /// </returns>
        public bool Equals(TemplateInfo other)
        {
            if (other == null)
                return false;

            // Names are compared case-sensitively and ordinally. Times are compared through
            // ModifiedDateTime, not the raw field.
            if (Name.Equals(other.Name))
                return ModifiedDateTime.Equals(other.ModifiedDateTime);

            return false;
        }

        /// <summary>
        /// Determines whether the specified object has the same value as the current one.
        /// </summary>
        /// <param name="obj">The object to compare with the current instance.</param>
        /// <returns>
        /// true if the value in the TemplateInfo parameter equals the value of this instance; otherwise,
        /// false.
        /// </returns>
        public override bool Equals(object obj)
        {
            if (ReferenceEquals(this, obj))
                return true;

            return obj is TemplateInfo && Equals(obj as TemplateInfo);
        }

        /// <summary>
        /// Serves as a GetHashCode function for a particular type.
        /// </summary>
        /// <returns>
        /// A hash code for a particular TemplateInfo instance.
        /// </returns>
        public override int GetHashCode()
        {
            var hashSoFar = Name == null ? 0 : Name.GetHashCode();
            var hash = ModifiedTime.GetHashCode();
            return hashSoFar ^ hash;
        }
        #endregion

        #region JSON Serializer/Derializer

        /// <summary>
        /// Parse JSON string to get templates list.
        /// </summary>
        /// <param name="jsonText">The JSON string contains a list of templates.</param>
        /// <returns>A reference to a list of TemplateInfo</returns>
        public static List<TemplateInfo> ParseJsonList(string jsonText)
        {
            // Returns null for null or empty text, and when software.config_info.templates is
            // missing or not an array. Invalid JSON throws from JObject.Parse, and an array
            // element that is not an object throws from Cast.
            if (!string.IsNullOrEmpty(jsonText))
            {
                JObject obj = JObject.Parse(jsonText);

                // The expected shape is {"software":{"config_info":{"templates":[{"name":...,
                // "creation_tm":...}]}}}.
                if (obj["software"]?["config_info"]?["templates"] is JArray array)
                    return array.Cast<JObject>().Select(o => new TemplateInfo(o)).ToList();
            }

            return null;
        }

        #endregion
    }

    #region TemplateInfoComparer
    /// <summary>
    /// Represents the capability to compare TemplateInfo object, comparer by Name and ModifiedTime.
    /// </summary>
    public class TemplateInfoComparer : IEqualityComparer<TemplateInfo>
    {
        private static TemplateInfoComparer _instance; //The static instance of TemplateInfoComparer.

        /// <summary>
        /// Gets a singleton of the TemplateInfoComparer.
        /// </summary>
        /// <returns>Returns a singleton of TemplateComparer.</returns>
        public static TemplateInfoComparer Instance
        {
            get
            {
                // Creation is lazy and has no lock, so concurrent first calls may build two
                // instances; the comparer holds no state, so either serves.
                if (_instance == null)
                    return _instance = new TemplateInfoComparer();

                return _instance;
            }
        }

        /// <summary>
        /// Determines whether the specified TemplateInfo objects are equal.
        /// </summary>
        /// <param name="x">The first object of type TemplateInfo to compare.</param>
        /// <param name="y">The second object of type TemplateInfo to compare.</param>
        /// <returns>
        /// true if the specified objects are equal (Name and ModifiedTime are both equal); otherwise, 
        /// false.
        /// </returns>
        public bool Equals(TemplateInfo x, TemplateInfo y)
        {
            if (x == null && y == null) return true;

            if (x == null || y == null) return false;

            // Names are compared ignoring case and ModifiedTime is compared raw, unlike
            // TemplateInfo.Equals, which goes through ModifiedDateTime.
            return x.Name.Equals(y.Name, StringComparison.OrdinalIgnoreCase) &&
                   x.ModifiedTime.Equals(y.ModifiedTime);
        }

        /// <summary>
        /// Serves as the default hash function.
        /// </summary>
        /// <param name="obj">The object for which to get a hash code.</param>
        /// <returns>A hash code for the specified object.</returns>
        public int GetHashCode(TemplateInfo obj)
        {
            var hashSoFar = obj.Name == null ? 0 : StringComparer.OrdinalIgnoreCase.GetHashCode(obj.Name);
            var hash = obj.ModifiedTime.GetHashCode();
            return hashSoFar ^ hash;
        }
    }
    #endregion

    #region TemplateNameComparer
    /// <summary>
    /// Represents the capability to compare TemplateInfo object by it's Name only.
    /// </summary>
    public class TemplateNameComparer : IEqualityComparer<TemplateInfo>
    {
        private static TemplateNameComparer _instance; //The static instance of the comparer.

        /// <summary>
        /// Gets a singleton of the TemplateNameComparer.
        /// </summary>
        /// <returns>Returns a singleton of TemplateNameComparer.</returns>
        public static TemplateNameComparer Instance
        {
            get
            {
                if (_instance == null)
                    return _instance = new TemplateNameComparer();

                return _instance;
            }
        }

        /// <summary>
        /// Determines whether the specified TemplateInfo objects are equal only based on Name.
        /// </summary>
        /// <param name="x">The first object of type TemplateInfo to compare.</param>
        /// <param name="y">The second object of type TemplateInfo to compare.</param>
        /// <returns>
        /// true if the specified objects are equal (Name is equal); otherwise, 
        /// false.
        /// </returns>
        public bool Equals(TemplateInfo x, TemplateInfo y)
        {
            if (x == null && y == null) return true;

            if (x == null || y == null) return false;

            // Templates that differ only in modification time are equal here.
            return x.Name.Equals(y.Name, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Serves as the hash function.
        /// </summary>
        /// <param name="obj">The object for which to get a hash code.</param>
        /// <returns>A hash code for the specified object according the Name.</returns>
        public int GetHashCode(TemplateInfo obj)
        {
            return obj?.Name == null ? 0 : StringComparer.OrdinalIgnoreCase.GetHashCode(obj.Name);
        }
    }
    #endregion
}
