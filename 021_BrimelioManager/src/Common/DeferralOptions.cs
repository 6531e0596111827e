/*
 * Holds one group's deferral settings (postpone permission, auto-accept timeout, idle wait,
 * on-reboot flag and maximum postponement) and converts them to and from text. ToIniString writes
 * semicolon-separated key=value pairs. GetQueryString writes URL query fragments, turning the two
 * minute values into seconds. ParseString and TryParse read key=value text back by matching each
 * key, through reflection, against a property name or its DbFieldName alias. Equality and hashing
 * cover GroupId plus the five setting values but not GroupName or IsValid, so two instances that
 * differ only in group name compare equal.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using Brimelio.Manager.Toolkit;
using Brimelio.Manager.Toolkit.CustomAttributes;

namespace Brimelio.Manager.Common
{
    /// <summary>
    /// DeferralOptions defines how or when a task is executed for devices within a configuration group
    /// </summary>
	[Serializable]
    [DefaultProperty("GroupId")]
    public class DeferralOptions : IEquatable<DeferralOptions>, ICloneable
    {
        /// <summary>
        /// Splits one pair at its first '=': value_name is everything before it and value_data is
        /// the non-empty rest. So "idle=" fails to match and is skipped, while "a=b=c" gives name
        /// "a" and data "b=c". The name is not trimmed, so "canDefer =True" yields "canDefer " and
        /// matches no property.
        /// </summary>
        protected static readonly Regex IniValueRegEx = new Regex("^(?<value_name>[^=]+)=(?<value_data>.+)$", RegexOptions.Compiled | RegexOptions.IgnoreCase);
        /// <summary>
        /// Matches an optional letters, digits or hyphens prefix, then a &lt;index&gt; or
        /// &lt;mac&gt; token with optional :digits, then an optional suffix of the same characters.
        /// For example, "LAB-&lt;index:3&gt;-A" gives prefix "LAB-", keyword "index", digits "3"
        /// and suffix "-A", while "&lt;mac&gt;" alone leaves prefix, digits and suffix empty.
        /// </summary>
        public static readonly Regex NamingPatternRegEx = new Regex(@"^(?<prefix>[0-9a-zA-Z-]*)\<(?<keyword>(?:index)|(?:mac))\:?(?<digits>\d*)\>(?<suffix>[0-9a-zA-Z-]*)$", RegexOptions.Compiled | RegexOptions.IgnoreCase);

        /// <summary>
        /// -1 is the value until a constructor, setter or parser assigns a group id.
        /// </summary>
        private int groupId = -1;
        private string groupName = string.Empty;

        /// <summary>
        /// Unique group id associated to this deconfiguration options
        /// </summary>
        [Browsable(false)]
        [DbFieldName("group_id")]
        public int GroupId
        {
            get { return groupId; }
            set { groupId = value; }
        }

        /// <summary>
        /// The name of the configuration group
        /// </summary>
        [DisplayName("Group Name")]
        [DefaultValue("")]
        [Description("Group associated to the deferral options")]
        [DbFieldName("groupName")]
        [Category("Deferral Options")]
        [ReadOnly(true)]
        public string GroupName
        {
            get { return groupName; }
            set { groupName = value; }
        }

        /// <summary>
        /// This is used internally to determine whether deferral settings have been
        /// manually created by a NULL check or if they have been filled in and loaded
        /// from the database.  This is an in-memory only attribute and is not serialized
        /// when saved to the database.
        /// </summary>
        public bool IsValid { get; protected set; }

        /// <summary>
        /// Allow the device user to postpone action application
        /// </summary>
        [Category("Deferral Settings")]
        [DisplayName("Allow user to postpone")]
        [Description("Allow the device user to postpone the action")]
        [DefaultValue(false)]
        [DbFieldName("canDefer")]
        public bool CanDefer { get; set; }

        /// <summary>
        /// Timeout at which time an action will be applied without user-consent request.
        /// </summary>
        [DbFieldName("acceptTimeout")]
        [DefaultValue(0)]
        [DisplayName("Auto-accept Timeout")]
        [Category("Deferral Options")]
        [Description("Timeout before user prompt is automatically accepted and the action proceeds")]
        public int AcceptTimeout { get; set; }

        /// <summary>
        /// The period of time in minutes a device has been idle before the action can proceed
        /// </summary>
        [DefaultValue(0)]
        [Category("Deferral Options")]
        [DisplayName("Idle Period")]
        [Description(@"The period of time in minutes a device has been idle before the action can proceed.
  If the device has already been idle for this length of time, the action will proceed immediately,
  otherwise the agent will wait until idle period expires.")]
        [DbFieldName("idlePeriod")]
        public int IdlePeriod { get; set; }

        /// <summary>
        /// Peform the action on the next reboot
        /// </summary>
        [Description("Perform the action on the next reboot")]
        [DefaultValue(false)]
        [DisplayName("On reboot")]
        [Category("Deferral Settings")]
        [DbFieldName("onReboot")]
        public bool OnReboot { get; set; }

        /// <summary>
        /// Max amount of time in minute an action can be postponed.
        /// </summary>
        [DbFieldName("maxDeferralTime")]
        [DefaultValue(0)]
        [Description(@"The maximum amount of time in minutes the action can be postponed before automatically proceeding.
  Adjust this window to inforce the execution the action.")]
        [DisplayName("Maximum Deferral Period")]
        [Category("Deferral Options")]
        public int MaxDeferralTime { get; set; }

        /// <summary>
        /// True when any setting that holds the action back is on; a non-zero AcceptTimeout or
        /// MaxDeferralTime alone does not make it true.
        /// </summary>
        public bool ShouldUseDeferral => CanDefer || IdlePeriod > 0 || OnReboot;

        /// <summary>
        /// Leaves every setting at its default: GroupId -1, GroupName empty, flags false and all
        /// timings 0.
        /// </summary>
        public DeferralOptions()
        {
        }

        /// <summary>
        /// GroupName is not a parameter here and stays empty.
        /// </summary>
        public DeferralOptions(int groupId,
            bool canDefer=false,
            int acceptTimeout=0,
            int idlePeriod=0,
            bool onReboot=false,
            int maxDeferralTime=0)
        {
            this.GroupId = groupId;
            this.CanDefer = canDefer;
            this.AcceptTimeout = acceptTimeout;
            this.IdlePeriod = idlePeriod;
            this.OnReboot = onReboot;
            this.MaxDeferralTime = maxDeferralTime;
        }

        /// <summary>
        /// Determines if the object is equivalent to this
        /// </summary>
        /// <param name="obj">The object being considered for equivalency</param>
        public override bool Equals(Object obj)
        {
            if (ReferenceEquals(this, obj))
                return true;

            DeferralOptions other = obj as DeferralOptions;
            return other != null && Equals(other);
        }

        /// <summary>
        /// Determines if the object is equivalent to this
        /// </summary>
        /// <param name="other">The object being considered for equivalency</param>
        public bool Equals(DeferralOptions other)
        {
            if (ReferenceEquals(this, other))
                return true;

            if (other == null)
                return false;

            // Each setting is compared in turn, and any mismatch falls through to false. GroupName
            // is not compared, which keeps this consistent with GetHashCode.
            if (GroupId.Equals(other.GroupId))
            {
                if (CanDefer.Equals(other.CanDefer))
                {
                    if (AcceptTimeout.Equals(other.AcceptTimeout))
                    {
                        if (IdlePeriod.Equals(other.IdlePeriod))
                        {
                            if (OnReboot.Equals(other.OnReboot))
                            {
                                if (MaxDeferralTime.Equals(other.MaxDeferralTime))
                                {
                                    return true;
                                }
                            }
                        }
                    }
                }
            }
            return false;
        }

        public static bool operator ==(DeferralOptions a, DeferralOptions b)
        {
            if (ReferenceEquals(a, b))
                return true;

            // Casting to object keeps these null checks from calling this operator recursively.
            if (((object)a == null) || ((object)b == null))
                return false;
            return a.Equals(b);
        }

        public static bool operator !=(DeferralOptions a, DeferralOptions b)
        {
            return !(a == b);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Uses the 17/31 combination over the same fields Equals compares, so equal
                // instances hash alike; unchecked lets overflow wrap instead of throwing. For
                // GroupId 5 the first step gives 17*31+5 = 532. All these fields are settable, so
                // changing one after the instance is stored in a hashed collection changes its
                // hash.
                int hash = 17;
                hash = hash * 31 + GroupId.GetHashCode();
                hash = hash * 31 + CanDefer.GetHashCode();
                hash = hash * 31 + AcceptTimeout.GetHashCode();
                hash = hash * 31 + IdlePeriod.GetHashCode();
                hash = hash * 31 + OnReboot.GetHashCode();
                hash = hash * 31 + MaxDeferralTime.GetHashCode();
                return hash;
            }
        }

        /// <summary>
        /// Returns the string which are within a ini files, delimited with ';'
        /// e.g, canDefer=True;acceptTimeout=30;idle=0;onReboot=False;maxDeferral=30;
        /// </summary>
        public string ToIniString()
        {
            StringBuilder IniSb = new StringBuilder();
            try
            {
                // Bools format as "True" or "False", which bool.TryParse reads back. Every pair
                // ends with ';', so the result also ends with one.
                IniSb.AppendFormat("canDefer={0};", CanDefer);
                IniSb.AppendFormat("acceptTimeout={0};", AcceptTimeout);
                IniSb.AppendFormat("idle={0};", IdlePeriod);
                IniSb.AppendFormat("onReboot={0};", OnReboot);
                IniSb.AppendFormat("maxDeferral={0};", MaxDeferralTime);
            }
            catch { }
            // If formatting throws, the exception is swallowed and the pairs already appended are
            // returned.
            return IniSb.ToString();
        }

        /// <summary>
        /// Get the string, which contains the url-format query segmentation for pushing the 
        /// deferral settings to the client
        /// e.g, "&candefer=true&autoaccept=30"
        /// </summary>
        public string GetQueryString()
        {
            StringBuilder QsSb = new StringBuilder();
            try
            {
                // Only settings that are on or non-zero are written, and each fragment starts with
                // '&' so the result can be appended to an existing query. All-default options give
                // an empty string.
                if (CanDefer)
                    QsSb.AppendFormat("&candefer={0}", CanDefer.ToLowerString());

                // AcceptTimeout is passed as stored, while IdlePeriod and MaxDeferralTime are
                // multiplied by 60.
                if (AcceptTimeout > 0)
                    QsSb.AppendFormat("&autoaccept={0}", AcceptTimeout);

                // IdlePeriod is in minutes
                if (IdlePeriod > 0)
                    QsSb.AppendFormat("&idle={0}", IdlePeriod * 60);

                if (OnReboot)
                    QsSb.AppendFormat("&onreboot={0}", OnReboot.ToLowerString());

                // MaxDeferralTime is in minutes
                if (MaxDeferralTime > 0)
                    QsSb.AppendFormat("&maxdeferral={0}", MaxDeferralTime * 60);

            }
            catch { }
            // For CanDefer true, AcceptTimeout 30, IdlePeriod 5 and MaxDeferralTime 10 the result
            // is "&candefer=true&autoaccept=30&idle=300&maxdeferral=600".
            return QsSb.ToString();
        }

        public override string ToString()
        {
            // The doubled braces produce literal braces. GroupId 7, GroupName "Lab", CanDefer
            // true, AcceptTimeout 30 and the rest zero or false give "{7,Lab,True,30,0,False,0}".
            // This form has no '=', so ParseString ignores it.
            return $"{{{GroupId},{GroupName},{CanDefer},{AcceptTimeout},{IdlePeriod},{OnReboot},{MaxDeferralTime}}}";
        }

        /// <summary>
        /// Parse the classic string representation of a DeferralOptions. 
        /// This may have to be updated if more properties are added to the deferral settings options in the future.
        /// </summary>
        public void ParseString(string valueString)
        {
            // Any exception while parsing or assigning is swallowed; this stops the remaining
            // pairs from being processed but keeps the values already set.
            try
            {
                // Text without '=' changes nothing. Otherwise only properties named in the text
                // are overwritten, so parsing merges onto the current values instead of resetting
                // them.
                if (!valueString.IsEmpty() && valueString.Contains("="))
                {
                    System.Reflection.PropertyInfo[] properties = this.GetType().GetProperties();
                    // Pairs may be separated by ';' or by newlines; empty entries from doubled or
                    // trailing separators are dropped.
                    string[] ValuePairs = valueString.Split(new char[] { ';', '\n' }, StringSplitOptions.RemoveEmptyEntries);
                    for (int i = 0; i < ValuePairs.Length; i++)
                    {
                        Match m = IniValueRegEx.Match(ValuePairs[i]);
                        if (m.Success)
                        {
                            string NameString = m.Groups["value_name"].Value;
                            string DataString = m.Groups["value_data"].Value;
                            // Each key is checked first against the property name and then against
                            // its DbFieldName alias, both ignoring case. So "IdlePeriod=5" and
                            // "idlePeriod=5" both set IdlePeriod, and "group_id=7" sets GroupId
                            // through its alias.
                            foreach (System.Reflection.PropertyInfo property in properties)
                            {
                                DbFieldNameAttribute dbAlias = property.GetCustomAttribute<DbFieldNameAttribute>();
                                if (property.Name.Equals(NameString, StringComparison.OrdinalIgnoreCase))
                                {
                                    // Only string, int and bool properties are assigned. A matched
                                    // property of any other type reaches no break, so the scan
                                    // goes on to later properties.
                                    if (property.PropertyType == typeof(string))
                                    {
                                        property.SetValue(this, DataString);
                                        break;
                                    }
                                    else if (property.PropertyType == typeof(int))
                                    {
                                        int num;
                                        // An unparsable number leaves the property unchanged.
                                        // Either way the break ends the search for this key, so at
                                        // most one property is set per pair.
                                        if (!int.TryParse(DataString, out num))
                                            break;
                                        else
                                        {
                                            property.SetValue(this, num);
                                            break;
                                        }
                                    }
                                    else if (property.PropertyType == typeof(bool))
                                    {
                                        bool value;
                                        // bool.TryParse accepts "True" or "false" in any case but
                                        // not "Y" or "1", so those values leave the flag
                                        // unchanged.
                                        if (!bool.TryParse(DataString, out value))
                                            break;
                                        else
                                        {
                                            property.SetValue(this, value);
                                            break;
                                        }
                                    }
                                }
                                else if ((dbAlias != null) && dbAlias.FieldName.Equals(NameString, StringComparison.OrdinalIgnoreCase))
                                {
                                    // Applies the same conversions as the name branch above, used
                                    // when the key equals the DbFieldName alias instead of the
                                    // property name.
                                    if (property.PropertyType == typeof(string))
                                    {
                                        property.SetValue(this, DataString);
                                        break;
                                    }
                                    else if (property.PropertyType == typeof(int))
                                    {
                                        int num;
                                        if (!int.TryParse(DataString, out num))
                                            break;
                                        else
                                        {
                                            property.SetValue(this, num);
                                            break;
                                        }
                                    }
                                    else if (property.PropertyType == typeof(bool))
                                    {
                                        bool value;
                                        if (!bool.TryParse(DataString, out value))
                                            break;
                                        else
                                        {
                                            property.SetValue(this, value);
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch { }
        }


        /// <summary>
        /// Builds a new instance from text using the same key matching as ParseString, but starts
        /// from defaults rather than merging into an existing object.
        /// </summary>
        public static bool TryParse(string valueString, out DeferralOptions settings)
        {
            // Empty text, or text with no '=', yields false with settings set to null.
            if (valueString.IsEmpty() || !valueString.Contains("="))
            {
                settings = null;
                return false;
            }
            try
            {
                System.Reflection.PropertyInfo[] properties = typeof(DeferralOptions).GetProperties();
                string[] ValuePairs = valueString.Split(new char[] { ';', '\n' }, StringSplitOptions.RemoveEmptyEntries);
                // The instance starts at defaults, so keys absent from the text keep GroupId -1,
                // an empty GroupName, false flags and zero timings.
                settings = new DeferralOptions();
                for (int i = 0; i < ValuePairs.Length; i++)
                {
                    Match m = IniValueRegEx.Match(ValuePairs[i]);
                    if (m.Success)
                    {
                        string NameString = m.Groups["value_name"].Value;
                        string DataString = m.Groups["value_data"].Value;
                        foreach (System.Reflection.PropertyInfo property in properties)
                        {
                            DbFieldNameAttribute dbAlias = property.GetCustomAttribute<DbFieldNameAttribute>();
                            if (property.Name.Equals(NameString, StringComparison.OrdinalIgnoreCase))
                            {
                                if (property.PropertyType == typeof(String))
                                {
                                    property.SetValue(settings, DataString);
                                    break;
                                }
                                else if (property.PropertyType == typeof(Int32))
                                {
                                    // When parsing fails, the else-break and the following break
                                    // both end the search for this key, and the property keeps its
                                    // default.
                                    int num;
                                    if (Int32.TryParse(DataString, out num))
                                        property.SetValue(settings, num);
                                    else
                                        break;
                                    break;
                                }
                                else if (property.PropertyType == typeof(Boolean))
                                {
                                    bool value;
                                    if (Boolean.TryParse(DataString, out value))
                                        property.SetValue(settings, value);
                                    else
                                        break;
                                    break;
                                }
                            }
                            else if ((dbAlias != null) && dbAlias.FieldName.Equals(NameString, StringComparison.OrdinalIgnoreCase))
                            {
                                // Mirrors the name branch above, used when the key equals the
                                // DbFieldName alias.
                                if (property.PropertyType == typeof(String))
                                {
                                    property.SetValue(settings, DataString);
                                    break;
                                }
                                else if (property.PropertyType == typeof(Int32))
                                {
                                    int num;
                                    if (Int32.TryParse(DataString, out num))
                                        property.SetValue(settings, num);
                                    else
                                        break;
                                    break;
                                }
                                else if (property.PropertyType == typeof(Boolean))
                                {
                                    bool value;
                                    if (Boolean.TryParse(DataString, out value))
                                        property.SetValue(settings, value);
                                    else
                                        break;
                                    break;
                                }
                            }
                        }
                    }
                }
                // True only means no exception occurred. Text whose pairs match no property, such
                // as "foo=bar", still returns true with a default instance.
                return true;
            }
            catch { }
            // On any exception the partly filled instance is dropped, so callers never receive
            // half-parsed settings.
            settings = null;
            return false;
        }

        public object Clone()
        {
            // Makes a shallow copy. Every field is a value type or an immutable string, so the
            // copy shares no mutable state, and GroupName and IsValid are copied along with the
            // settings.
            return this.MemberwiseClone();
        }
    }
}
