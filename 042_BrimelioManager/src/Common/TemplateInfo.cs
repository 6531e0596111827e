/*
 * Describes a template by its name plus modified and applied times, held as Windows file-time
 * ticks. Nullable DateTime views treat zero or less as unset. The Name setter can also take a
 * modified time from a "~" or "¦" suffix, and ToJson writes that suffix back, so the JSON form
 * carries both the name and the modified time.
 */
using System;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;

namespace Brimelio.Manager.Common
{
    [Serializable]
    public class TemplateInfo : IEquatable<TemplateInfo>
    {
        private string _name;
        public long ModifiedTime = 0;
        public long AppliedTime = 0;

        /// <summary>
        /// The name must start with a word character; an optional '~' or '¦' followed by digits at
        /// the end becomes mod_time.
        /// </summary>
        private static readonly Regex uniqueName = new Regex(@"^(?'name'\w[^~¦]*)(?:[~¦](?'mod_time'\d+))?$");

        public string Name
        {
            get => _name?.Replace('+', ' ');
            set
            {
                Match m = uniqueName.Match(value ?? "");
                if (m.Success)
                {
                    _name = m.Groups["name"].Value.Replace('+', ' ');
                    // Without a suffix, TryParse fails and sets ModifiedTime to 0, so assigning
                    // Name alone clears any earlier time. For example, "Main+Page~42" gives the
                    // name "Main Page" and the time 42.
                    long.TryParse(m.Groups["mod_time"].Value, out ModifiedTime);
                    return;
                }
                // A value the pattern rejects is kept as given, with '+' turned into spaces, and
                // ModifiedTime stays unchanged.
                _name = value?.Replace('+', ' ');
            }
        }

        public DateTime? ModifiedDateTime
        {
            get => ModifiedTime > 0 ? DateTime.FromFileTime(ModifiedTime) : (DateTime?) null;
            set => ModifiedTime = value?.ToFileTime() ?? 0;
        }

        public DateTime? AppliedDateTime
        {
            get => AppliedTime > 0 ? DateTime.FromFileTime(AppliedTime) : (DateTime?) null;
            set => AppliedTime = value?.ToFileTime() ?? 0;
        }

        public TemplateInfo(string name, long modifiedTime, long appliedTime = 0L)
        {
            // Name is set before ModifiedTime so that the explicit argument replaces any time the
            // setter parsed.
            Name = name;
            ModifiedTime = modifiedTime;
            AppliedTime = appliedTime;
        }

        public TemplateInfo(string name, DateTime? modifiedDateTime, DateTime? appliedDateTime = null)
        {
            Name = name;
            ModifiedDateTime = modifiedDateTime;
            AppliedDateTime = appliedDateTime;
        }

        public TemplateInfo(JObject obj)
        {
            // Here the modified time comes only from the suffix on the name.
            Name = obj.Value<string>("name");
            AppliedTime = obj.Value<long>("creation_tm");
        }

        public JObject ToJson()
        {
            return new JObject {["name"] = Name + (ModifiedTime > 0 ? $"~{ModifiedTime}" : ""), ["creation_tm"] = AppliedTime};
        }

        public override string ToString() => $"{Name} ({AppliedDateTime})";

        /// <summary>
        /// Equality and the hash both use Name and modified time.
        /// </summary>
        public bool Equals(TemplateInfo other)
            => other != null && Name.Equals(other.Name) && ModifiedDateTime.Equals(other.ModifiedDateTime);
        public override bool Equals(object obj)
            => ReferenceEquals(this, obj) || (obj is TemplateInfo && Equals(obj as TemplateInfo));
        public override int GetHashCode()
            => (Name == null ? 0 : Name.GetHashCode()) ^ ModifiedDateTime.GetHashCode();
    }
}
