using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Brimelio.Manager.Toolkit;

namespace Brimelio.Manager.Common
{
    /// <summary>
    /// Class which describes the group information which can be supplied for importing.  Note that 
    /// each of the list properties (filters, settings, assignments) is specified via types 
    /// (<see cref="List{T}"/>) - that is because the data can be (de)serialized by Newtonsoft.JSON.
    /// </summary>
    [Serializable]
    public class ImportExportTcGroup : ICloneable, IEquatable<ImportExportTcGroup>
    {
        /// <summary>
        /// Backing field for the <see cref="Id"/> property.
        /// </summary>
        protected int id;

        /// <summary>
        /// Backing field for the <see cref="AutoNamingSettings"/> property.
        /// </summary>
        protected GroupAutoNamingSettings autoNamingSettings;

        /// <summary>
        /// Backing field for the <see cref="ClientCount"/> property.
        /// </summary>
        protected int clientCount;

        /// <summary>
        /// This is the ID of the group; setting it also updates the group ID of the auto-naming settings.
        /// </summary>
        [JsonIgnore]
        public int Id
        {
            get
            {
                return id;
            }
            set
            {
                // Only the auto-naming settings follow a later Id change. DeferralOptions takes
                // the Id only when it is assigned through its own setter. Id is not read from
                // JSON, so after import it stays 0 until set here.
                id = value;
                if (autoNamingSettings != null)
                { autoNamingSettings.GroupId = id; }
            }
        }

        /// <summary>
        /// This is the ID of the parent group.
        /// </summary>
        [JsonIgnore]
        public int ParentId { get; set; }

        /// <summary>
        /// This is the name (path) of the parent group, taken from the directory part of <see cref="Name"/>.
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        [DefaultValue("")]
        public string ParentName
        {
            get
            {
                // On Windows, Path.GetDirectoryName also turns '/' into the platform separator.
                // For example, "Region/Texas/San Antonio" gives "Region\Texas", and a top-level
                // "Root" gives an empty string, which the [DefaultValue("")] attribute then leaves
                // out of the JSON. There is no setter, so an imported ParentName is not read back;
                // the parent always follows from Name.
                return Path.GetDirectoryName(Name);
            }
        }

        /// <summary>
        /// This is the name (path) of the group, like "Root", "Region/Florida", "Region/Texas", "Region/Texas/San Antonio"
        /// </summary>
        [JsonProperty(PropertyName = "Name", Required = Required.Always)] 
        public string Name { get; set; } = string.Empty;

        /// <summary>
        /// Type of group (SmartGroup or LogicalGroup)
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        public ThinClientGroupType GroupType { get; set; } = ThinClientGroupType.Logical;

        /// <summary>
        /// This is a description for the group
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        [DefaultValue("")]
        public string Description { get; set; } = string.Empty;

        /// <summary>
        /// Flag value describing whether or not the <see cref="Platform"/> should be used as a filter when 
        /// adding clients (if <see cref="GroupType"/> equals <see cref="ThinClientGroupType.Smart"/>).
        /// </summary>
        public bool UsePlatformFilter { get; set; }

        /// <summary>
        /// This is one of the filter types (used if <see cref="GroupType"/> equals <see cref="ThinClientGroupType.Smart"/>),
        /// which will cause a client to be added to the group when it checks into the server and if it matches this platform.
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        [DefaultValue(ClientPlatform.Unknown)]
        [JsonConverter(typeof(StringEnumConverter))]
        public ClientPlatform Platform { get; set; }

        /// <summary>
        /// Flag value describing whether or not the <see cref="IpAddressFilter"/> should be used as a filter when 
        /// adding clients (if <see cref="GroupType"/> equals <see cref="ThinClientGroupType.Smart"/>).
        /// </summary>
        public bool UseIpFilter { get; set; }

        /// <summary>
        /// These are one of the filter types (used if <see cref="GroupType"/> equals <see cref="ThinClientGroupType.Smart"/>),
        /// which will cause a client to be added to the group when it checks into the server and if it matches this IP address.
        /// </summary>
        public List<string> IpAddressFilter { get; set; } = new List<string>();

        /// <summary>
        /// Will return if the <see cref="IpAddressFilter"/> should be serialized - used internally by 
        /// Newtonsoft JSON serialization framework.
        /// </summary>
        /// <returns>True if the filter list has more than 0 entries, otherwise false.</returns>
        public bool ShouldSerializeIpAddressFilter()
        {
            // Unlike the other filter lists, this one has a plain setter. Entries keep their case
            // and the property can hold null, which this check allows for.
            return (IpAddressFilter != null) && (IpAddressFilter.Count > 0);
        }

        /// <summary>
        /// Flag value describing whether or not the <see cref="ModelFilter"/> should be used as a filter when 
        /// adding clients (if <see cref="GroupType"/> equals <see cref="ThinClientGroupType.Smart"/>).
        /// </summary>
        public bool UseModelFilter { get; set; }

        /// <summary>
        /// These are one of the filter types (used if <see cref="GroupType"/> equals <see cref="ThinClientGroupType.Smart"/>),
        /// which will cause a client to be added to the group when it checks into the server and if it matches this model ID.
        /// </summary>
        protected List<string> modelFilter = new List<string>();

        /// <summary>
        /// This property will return the <see cref="ModelFilter"/> (or an empty list, if the property is null).
        /// It will also convert the filter values to uppercase, because all values stored in the filter lists 
        /// are stored as uppercase, for easier searching.
        /// </summary>
        public List<string> ModelFilter
        {
            get
            {
                return modelFilter;
            }
            set
            {
                // ConvertAll builds a new list, so later changes to the caller's list do not reach
                // this filter. Each entry is upper-cased with the current culture: "ab-12x"
                // becomes "AB-12X". Null becomes an empty list, while a null entry inside the list
                // throws from ToUpper.
                modelFilter = (value == null) 
                    ? new List<string>() : value.ConvertAll(x => x.ToUpper());
            }
        }

        /// <summary>
        /// Will return if the <see cref="ModelFilter"/> should be serialized - used internally by 
        /// Newtonsoft JSON serialization framework.
        /// </summary>
        /// <returns>True if the filter list has more than 0 entries, otherwise false.</returns>
        public bool ShouldSerializeModelFilter()
        {
            // Newtonsoft.Json calls ShouldSerialize<Property> by naming convention. An empty list
            // is left out of the JSON, and on import the property then keeps its initialized empty
            // list.
            return (ModelFilter != null) && (ModelFilter.Count > 0);
        }

        /// <summary>
        /// Flag value describing whether or not the <see cref="VersionFilter"/> should be used as a filter when 
        /// adding clients (if <see cref="GroupType"/> equals <see cref="ThinClientGroupType.Smart"/>).
        /// </summary>
        public bool UseVersionFilter { get; set; }

        /// <summary>
        /// These are one of the filter types (used if <see cref="GroupType"/> equals <see cref="ThinClientGroupType.Smart"/>),
        /// which will cause a client to be added to the group when it checks into the server and if it matches this version ID.
        /// </summary>
        protected List<string> versionFilter = new List<string>();

        /// <summary>
        /// This property will return the <see cref="VersionFilter"/> (or an empty list, if the property is null).
        /// It will also convert the filter values to uppercase, because all values stored in the filter lists 
        /// are stored as uppercase, for easier searching.
        /// </summary>
        public List<string> VersionFilter
        {
            get 
            {
                return versionFilter;
            }
            set 
            {
                // Same rules as ModelFilter: a new upper-cased copy, with null giving an empty
                // list.
                versionFilter = (value == null) 
                    ? new List<string>() : value.ConvertAll(x => x.ToUpper());
            }
        }

        /// <summary>
        /// Will return if the <see cref="VersionFilter"/> should be serialized - used internally by 
        /// Newtonsoft JSON serialization framework.
        /// </summary>
        /// <returns>True if the filter list has more than 0 entries, otherwise false.</returns>
        public bool ShouldSerializeVersionFilter()
        {
            return (VersionFilter != null) && (VersionFilter.Count > 0);
        }

        /// <summary>
        /// Flag value describing whether or not the <see cref="MacFilter"/> should be used as a filter when 
        /// adding clients (if <see cref="GroupType"/> equals <see cref="ThinClientGroupType.Smart"/>).
        /// </summary>
        public bool UseMacFilter { get; set; }

        /// <summary>
        /// These are one of the filter types (used if <see cref="GroupType"/> equals <see cref="ThinClientGroupType.Smart"/>),
        /// which will cause a client to be added to the group when it checks into the server and if it matches this MAC address.
        /// </summary>
        protected List<string> macFilter = new List<string>();

        /// <summary>
        /// This property will return the <see cref="MacFilter"/> (or an empty list, if the property is null).
        /// It will also convert the filter values to uppercase, because all values stored in the filter lists 
        /// are stored as uppercase, for easier searching.
        /// </summary>
        public List<string> MacFilter
        {
            get
            {
                return macFilter;
            }
            set
            {
                // Same rules as ModelFilter: a new upper-cased copy, with null giving an empty
                // list.
                macFilter = (value == null) 
                    ? new List<string>() : value.ConvertAll(x => x.ToUpper());
            }
        }

        /// <summary>
        /// Will return if the <see cref="MacFilter"/> should be serialized - used internally by 
        /// Newtonsoft JSON serialization framework.
        /// </summary>
        /// <returns>True if the filter list has more than 0 entries, otherwise false.</returns>
        public bool ShouldSerializeMacFilter()
        {
            return (MacFilter != null) && (MacFilter.Count > 0);
        }

        /// <summary>
        /// Flag value describing whether or not the <see cref="NameFilter"/> should be used as a filter when 
        /// adding clients (if <see cref="GroupType"/> equals <see cref="ThinClientGroupType.Smart"/>).
        /// </summary>
        public bool UseNameFilter { get; set; }

        /// <summary>
        /// These are one of the filter types (used if <see cref="GroupType"/> equals <see cref="ThinClientGroupType.Smart"/>),
        /// which will cause a client to be added to the group when it checks into the server and if it matches this client name.
        /// </summary>
        protected List<string> nameFilter = new List<string>();

        /// <summary>
        /// This property will return the <see cref="NameFilter"/> (or an empty list, if the property is null).
        /// It will also convert the filter values to uppercase, because all values stored in the filter lists 
        /// are stored as uppercase, for easier searching.
        /// </summary>
        public List<string> NameFilter
        {
            get
            {
                return nameFilter;
            }
            set
            {
                // Same rules as ModelFilter: a new upper-cased copy, with null giving an empty
                // list.
                nameFilter = (value == null) 
                    ? new List<string>() : value.ConvertAll(x => x.ToUpper());
            }
        }

        /// <summary>
        /// Will return if the <see cref="NameFilter"/> should be serialized - used internally by 
        /// Newtonsoft JSON serialization framework.
        /// </summary>
        /// <returns>True if the filter list has more than 0 entries, otherwise false.</returns>
        public bool ShouldSerializeNameFilter()
        {
            return (NameFilter != null) && (NameFilter.Count > 0);
        }

        /// <summary>
        /// Flag value describing whether or not the <see cref="RegCodeFilter"/> should be used as a filter when 
        /// adding clients (if <see cref="GroupType"/> equals <see cref="ThinClientGroupType.Smart"/>).
        /// </summary>
        public bool UseRegCodeFilter { get; set; }

        /// <summary>
        /// These are one of the filter types (used if <see cref="GroupType"/> equals <see cref="ThinClientGroupType.Smart"/>),
        /// which will cause a client to be added to the group when it checks into the server and if it matches this Registration Code.
        /// </summary>
        protected List<string> regCodeFilter = new List<string>();

        /// <summary>
        /// This property will return the <see cref="RegCodeFilter"/> (or an empty list, if the property is null).
        /// It will also convert the filter values to uppercase, because all values stored in the filter lists 
        /// are stored as uppercase, for easier searching.
        /// </summary>
        public List<string> RegCodeFilter
        {
            get
            {
                return regCodeFilter;
            }
            set
            {
                // Same rules as ModelFilter: a new upper-cased copy, with null giving an empty
                // list.
                regCodeFilter = (value == null) 
                    ? new List<string>() : value.ConvertAll(x => x.ToUpper());
            }
        }

        /// <summary>
        /// Will return if the <see cref="RegCodeFilter"/> should be serialized - used internally by 
        /// Newtonsoft JSON serialization framework.
        /// </summary>
        /// <returns>True if the filter list has more than 0 entries, otherwise false.</returns>
        public bool ShouldSerializeRegCodeFilter()
        {
            return (RegCodeFilter != null) && (RegCodeFilter.Count > 0);
        }

        /// <summary>
        /// Flag value describing whether or not clients can be automatically renamed to match a 
        /// pattern specified in the <see cref="AutoNamingPattern"/> property.
        /// </summary>
        public bool AutoNameClients { get; set; }

        /// <summary>
        /// String value describing the pattern to which automatic doNames should be given (only required if the 
        /// <see cref="AutoNameClients"/> property is true).
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        [DefaultValue("")]
        public string AutoNamingPattern
        {
            get
            {
                // Missing settings read as an empty string, which with [DefaultValue("")] keeps
                // the pattern out of the JSON.
                if (autoNamingSettings != null)
                { return autoNamingSettings.NamingPattern; }
                return string.Empty;
            }
            set
            {
                if (autoNamingSettings != null)
                { autoNamingSettings.NamingPattern = !value.IsEmpty() ? value : string.Empty; }
                else
                {
                    // With no settings object yet, one is created with the current id. During JSON
                    // import that is 0, because Id is ignored there; a later Id assignment updates
                    // it through the Id setter.
                    autoNamingSettings = new GroupAutoNamingSettings(
                        this.id, 
                        !value.IsEmpty() ? value : string.Empty);
                }
            }
        }

        /// <summary>
        /// This is an object containing various auto-naming settings for this group.
        /// </summary>
        [JsonIgnore]
        public GroupAutoNamingSettings AutoNamingSettings 
        { 
            get
            {
                return autoNamingSettings;
            }
            set
            {
                autoNamingSettings = value;
                // The given instance itself is kept and changed in place: its GroupId and
                // GroupName are overwritten with this group's values. Later Id changes are
                // forwarded to it, but later Name changes are not. Null is allowed, and
                // AutoNamingPattern then reads as empty.
                if (autoNamingSettings != null)
                {
                    if (autoNamingSettings.GroupId != id) { autoNamingSettings.GroupId = id; }
                    if (!autoNamingSettings.GroupName.Equals(Name)) { autoNamingSettings.GroupName = Name; }
                }
            }
        }

        /// <summary>
        /// Flag value describing whether or not clients can be automatically assigned firmware 
        /// updates (with an image name specified in the <see cref="AutoFwVersion"/> property).
        /// </summary>
        public bool AutoFwUpdate { get; set; }

        /// <summary>
        /// String value describing which specific version of firmware image can be automatically 
        /// assigned to clients (only required if the <see cref="AutoFwUpdate"/> property is true).
        /// </summary>
        protected string autoFwVersion = string.Empty;

        /// <summary>
        /// String value describing which specific version of firmware image can be automatically 
        /// assigned to clients (only required if the <see cref="AutoFwUpdate"/> property is true).
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        [DefaultValue("")]
        public string AutoFwVersion
        {
            get
            {
                return autoFwVersion;
            }
            set
            {
                // Anything IsEmpty reports as empty is stored as string.Empty, so the
                // [DefaultValue("")] check leaves it out of the JSON.
                autoFwVersion = (!value.IsEmpty()) ? value : string.Empty;
            }
        }

        /// <summary>
        ///     Flag value describing whether or not clients can be direct connected automatically 
        ///     to the <see cref="AutoFwVersion"/> firmware updates.
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        [DefaultValue(false)]
        public bool AutoFwDoFactory { get; set; }

        /// <summary>
        ///     Flag value describing whether or not the firmware file should be distributed 
        ///     via peer-to-peer if supported by the client.
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        [DefaultValue(false)]
        public bool AutoFwUsePeer { get; set; }

        /// <summary>
        /// List containing strings which describe additional files (if any) needed to be assigned and 
        /// updated on clients (only required if the <see cref="AutoFwUpdate"/> property is true).
        /// </summary>
        public List<string> AutoFwAddons { get; set; } = new List<string>();

        /// <summary>
        /// Describes if the Addon property count is greater than 0.
        /// </summary>
        /// <returns></returns>
        public bool ShouldSerializeAutoFwAddons()
        {
            return (AutoFwAddons != null) && (AutoFwAddons.Count > 0);
        }

        /// <summary>
        /// Dictionary of name/value pairs of any DFW options.  Names are the option name (as used in DFW), 
        /// and values are their respective values (could be any, but generally Boolean, Integer, or String value).
        /// </summary>
        protected Dictionary<string, object> dfwOptions = new Dictionary<string, object>();

        /// <summary>
        /// This property returns the option name/value pairs as a string delimited 
        /// by name/value pairs with a delimiter character - as generally used in DFW, and parses such a string when set.
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        [DefaultValue("")]
        public string DfwOptionsString
        {
            get
            {
                // Values are lower-cased, so bools come out as "true"/"false" and parse back as
                // bools. For example, A=true and B=30 give "A=true&B=30", and a null value gives
                // "A=". Pairs appear in dictionary enumeration order.
                if (dfwOptions != null && dfwOptions.Count > 0) 
                {
                    return dfwOptions.Select((KeyValuePair<string, object> kvp) => 
                        {
                            return string.Format(
                                "{0}={1}",
                                kvp.Key, 
                                (kvp.Value != null) ? kvp.Value.ToString().ToLower() : string.Empty);
                        }).StringJoin("&"); 
                }
                return string.Empty;
            }
            set
            {
                if (!value.IsEmpty())
                {
                    // Either ';' or '&' is accepted between pairs, though the getter writes only
                    // '&'. Parsed entries are added to the existing dictionary: a key in the text
                    // overwrites, and keys not in the text are kept. For example,
                    // "A=true;B=30;C=x" stores A as bool true, B as int 30, and skips C.
                    var splitOptions = value.Split(new[] { ';', '&' }, 
                        StringSplitOptions.RemoveEmptyEntries);
                    foreach (var optionString in splitOptions)
                    {
                        // RemoveEmptyEntries drops empty pieces. "A=" yields one piece and is
                        // skipped, "A==5" yields ["A","5"] and stores 5, and in "A=1=2" only "1"
                        // is used.
                        var nameValuePair = optionString.Split(new []{'='}, StringSplitOptions.RemoveEmptyEntries);
                        if (nameValuePair.Length >= 2 && !nameValuePair[0].IsEmpty())
                        {
                            bool boolValue;
                            // bool is tried before int, so "true" and "False" become bools
                            // (bool.TryParse ignores case), while "1" and "0" stay ints.
                            if (bool.TryParse(nameValuePair[1], out boolValue))
                            { dfwOptions[nameValuePair[0]] = boolValue; }
                            else
                            {
                                int intValue;
                                // A value that is neither a bool nor an int is dropped without
                                // error. Such options therefore do not survive a round trip
                                // through this property.
                                if (int.TryParse(nameValuePair[1], out intValue))
                                { dfwOptions[nameValuePair[0]] = intValue; }
                            }
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// Flag value describing whether or not clients can defer updates.
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        [DefaultValue(false)]
        public bool CanDefer 
        { 
            get
            {
                // Flattened view of DeferralOptions for JSON. A null DeferralOptions reads as
                // false here and as 0 in the numeric properties below.
                return (DeferralOptions != null) && DeferralOptions.CanDefer;
            }
            set
            {
                // Created through the DeferralOptions property rather than the field, so the new
                // object gets this group's current Id and Name. During import those are whatever
                // values are already set when this JSON property is read.
                if (DeferralOptions == null)
                { DeferralOptions = new DeferralOptions(); }
                DeferralOptions.CanDefer = value;
            }
        }

        /// <summary>
        /// Timeout (in seconds) for deferring client updates.
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        [DefaultValue(0)]
        public int AcceptTimeout 
        { 
            get
            {
                if (DeferralOptions != null)
                { return DeferralOptions.AcceptTimeout; }
                return 0;
            }
            set
            {
                if (DeferralOptions == null)
                { DeferralOptions = new DeferralOptions(); }
                DeferralOptions.AcceptTimeout = value;
            }
        }

        /// <summary>
        /// Time (in minutes) that must elapse while a client is idle before the update should be delivered to the client.
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        [DefaultValue(0)]
        public int IdlePeriod 
        { 
            get
            {
                if (DeferralOptions != null)
                { return DeferralOptions.IdlePeriod; }
                return 0;
            }
            set
            {
                if (DeferralOptions == null)
                { DeferralOptions = new DeferralOptions(); }
                DeferralOptions.IdlePeriod = value;
            }
        }

        /// <summary>
        /// Flag describing whether or not updates can occur at reboot.
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        [DefaultValue(false)]
        public bool OnReboot 
        { 
            get
            {
                return (DeferralOptions != null) && DeferralOptions.OnReboot;
            }
            set
            {
                if (DeferralOptions == null)
                { DeferralOptions = new DeferralOptions(); }
                DeferralOptions.OnReboot = value;
            }
        }

        /// <summary>
        /// Maximum deferral time 
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        [DefaultValue(0)]
        public int MaxDeferralTime 
        { 
            get
            {
                if (DeferralOptions != null)
                { return DeferralOptions.MaxDeferralTime; }
                return 0;
            }
            set
            {
                if (DeferralOptions == null)
                { DeferralOptions = new DeferralOptions(); }
                DeferralOptions.MaxDeferralTime = value;
            }
        }

        /// <summary>
        /// Object containing deferral options via which clients can request to defer an update.
        /// </summary>
        protected DeferralOptions deferralOptions = new DeferralOptions();

        /// <summary>
        /// Object containing deferral options via which clients can request to defer an update.
        /// </summary>
        [JsonIgnore]
        public DeferralOptions DeferralOptions 
        { 
            get
            {
                return deferralOptions;
            }
            set
            {
                // Same stamping as AutoNamingSettings. The given instance is kept and its GroupId
                // and GroupName overwritten; neither Id nor Name changes reach it afterwards. Null
                // is allowed: the flattened deferral getters then read false or 0, and the next
                // flattened setter creates a new object.
                deferralOptions = value;
                if (deferralOptions != null)
                {
                    if (deferralOptions.GroupId != id) { deferralOptions.GroupId = id; }
                    if (!deferralOptions.GroupName.Equals(Name)) { deferralOptions.GroupName = Name; }
                }
            }
        }

        /// <summary>
        /// List containing IDs describing client configuration group templates which will automatically be 
        /// applied to clients within the group.
        /// </summary>
        public List<int> ConfigGroupIds { get; set; } = new List<int>();

        /// <summary>
        /// Determines if the ConfigGroupIds should be serialized.
        /// </summary>
        /// <returns>True if the ConfigGroupIds collection has 1 or more items, otherwise false</returns>
        public bool ShouldSerializeConfigGroupIds()
        {
            return (ConfigGroupIds != null) && (ConfigGroupIds.Count > 0);
        }

        /// <summary>
        /// List containing the client configuration group templates which will automatically be 
        /// applied to clients within the group.
        /// </summary>
        [JsonIgnore]
        public List<ConfigGroup> ConfigGroups { get; set; } = new List<ConfigGroup>();

        /// <summary>
        /// List containing names describing client configuration group templates which will automatically be 
        /// applied to clients within the group (the IDs in <see cref="ConfigGroupIds"/> will take precedence 
        /// over this list, when adding configuration templates to the group).
        /// </summary>
        public List<string> ConfigTemplateNames
        {
            get
            {
                // Rebuilt from ConfigGroups on every read, with no setter. Names in imported JSON
                // are not kept here, and only ConfigGroupIds carries the templates. A null
                // ConfigGroups yields null, which the ShouldSerialize check treats as absent.
                return ConfigGroups?.Select(cfg => cfg.DisplayName).ToList();
            }
        }

        /// <summary>
        /// Determines if the ConfigTemplateNames property should be serialized.
        /// </summary>
        /// <returns></returns>
        public bool ShouldSerializeConfigTemplateNames()
        {
            return (ConfigTemplateNames != null) && (ConfigTemplateNames.Count > 0);
        }

        /// <summary>
        /// List containing IDs describing XML configuration object template which will automatically be 
        /// applied to clients within the group.  The IDs will represent the <see cref="XmlConfigObject.FilePath"/>
        /// property of each object (which is the ID of the object since object names can be arbitrary, but 
        /// the file paths must be unique).
        /// </summary>
        public List<string> XmlConfigObjectIds { get; set; } = new List<string>();

        /// <summary>
        /// Determines if the XmlConfigObjectIds should be serialized.
        /// </summary>
        /// <returns>True if the XmlConfigObjectIds collection has 1 or more items, otherwise false</returns>
        public bool ShouldSerializeXmlConfigObjectIds()
        {
            return (XmlConfigObjectIds != null) && (XmlConfigObjectIds.Count > 0);
        }

        /// <summary>
        ///     Set with the Guids of the clients that have been configured by the manager using the 
        ///     group's configuration templates.
        /// </summary>
        public List<string> ConfiguredClientIds { get; set; } = new List<string>();

        /// <summary>
        /// Determines if the ConfiguredClientIds should be serialized.
        /// </summary>
        /// <returns>True if the ConfiguredClientIds collection has 1 or more items, otherwise false</returns>
        public bool ShouldSerializeConfiguredClientIds()
        {
            return (ConfiguredClientIds != null) && (ConfiguredClientIds.Count > 0);
        }

        /// <summary>
        /// List containing the clients which are members of the group.
        /// </summary>
        [JsonIgnore]
        public List<ThinClient> ThinClientList { get; set; } = new List<ThinClient>();

        /// <summary>
        /// Number of clients in the group - the count of <see cref="ThinClientList"/> if it has entries, 
        /// otherwise the stored count.
        /// </summary>
        [JsonIgnore]
        public int ClientCount
        {
            get
            {
                // `?.Count > 0` is false for a null list as well as an empty one, so both fall
                // back to the stored count. For example, a stored 5 with 3 loaded clients reads 3,
                // and with no clients loaded it reads 5.
                if (!(ThinClientList?.Count > 0))
                { return clientCount; }
                return ThinClientList.Count;
            }
            set
            {
                clientCount = value;
            }
        }

        /// <summary>
        /// The stored client count, serialized as "ClientCount".
        /// </summary>
        [JsonProperty("ClientCount", DefaultValueHandling = DefaultValueHandling.Ignore)]
        [DefaultValue(0)]
        public int ThinClientCount
        {
            get
            {
                // Writes only the stored count under the JSON name "ClientCount", never the loaded
                // list's count. It has no setter, so an imported "ClientCount" value does not
                // restore the stored count.
                return clientCount;
            }
        }

        /// <summary>
        /// This is a read-only property which returns the IDs of the clients in <see cref="ThinClientList"/>.
        /// </summary>
        public List<string> ThinClientIdList
        {
            get
            {
                // Export-only: rebuilt from ThinClientList on each read, so group membership is
                // not restored from JSON through this list.
                return ThinClientList?.Select(tc => tc.Id).ToList();
            }
        }

        /// <summary>
        /// Determines if the ThinClientIdList property should be serialized.
        /// </summary>
        /// <returns>True if the ThinClientIdList collection has 1 or more items, otherwise false</returns>
        public bool ShouldSerializeThinClientIdList()
        {
            return (ThinClientIdList != null) && (ThinClientIdList.Count > 0);
        }

        /// <summary>
        /// List containing XML configuration object templates which will automatically be applied to 
        /// clients within the group (which represent the <see cref="XmlConfigObjectIds"/> property values).
        /// </summary>
        [JsonIgnore]
        public List<XmlConfigObject> XmlConfigObjects { get; set; } = new List<XmlConfigObject>();

        /// <summary>
        /// This is a read-only property which returns the <see cref="XmlConfigObjects"/> names.
        /// </summary>
        public List<string> XmlConfigTemplateNames 
        { 
            get
            {
                // Rebuilt from XmlConfigObjects on each read. Only XmlConfigObjectIds carries
                // these templates through an import.
                return XmlConfigObjects?.Select(cfg => cfg.DisplayName).ToList();
            }
        }

        /// <summary>
        /// Determines if the XmlConfigTemplateNames property should be serialized.
        /// </summary>
        /// <returns></returns>
        public bool ShouldSerializeXmlConfigTemplateNames()
        {
            return (XmlConfigTemplateNames != null) && (XmlConfigTemplateNames.Count > 0);
        }

        /// <summary>
        /// This is a read-only property which indicates if the group has been auto populated via ANY of the 
        /// filter properties <see cref="UsePlatformFilter"/>, <see cref="UseModelFilter"/>, <see cref="UseVersionFilter"/>
        /// <see cref="UseNameFilter"/>, <see cref="UseRegCodeFilter"/>, <see cref="UseIpFilter"/>, or <see cref="UseMacFilter"/> 
        /// returning true.
        /// </summary>
        [JsonIgnore]
        public bool IsAutoPopulated
        {
            get 
            { 
                // Decided by the Use* flags only. A set flag counts even when its filter list is
                // empty, and GroupType is not consulted.
                return UsePlatformFilter ||
                    UseModelFilter ||
                    UseVersionFilter ||
                    UseRegCodeFilter ||
                    UseIpFilter ||
                    UseMacFilter ||
                    UseNameFilter; 
            }        
        }

        /// <summary>
        /// Default constructor.
        /// </summary>
        public ImportExportTcGroup() { }

        /// <summary>
        /// Convenience constructor which allows caller to create an instance of this class from a 
        /// <see cref="ThinClientGroup"/> object (so that a server stored group can be easily exported).
        /// </summary>
        /// <param name="group">The <see cref="ThinClientGroup"/> object to be copied to the 
        /// <see cref="ImportExportTcGroup"/> type for export.</param>
        public ImportExportTcGroup(ThinClientGroup group)
        {
            // A null group leaves every property at its default, so casting a null ThinClientGroup
            // yields an empty group rather than null.
            if (group != null)
            {
                // Id is assigned first so that settings objects assigned further down are stamped
                // with this group's Id.
                Id = group.Id;
                Name = group.Name;
                ParentId = group.ParentId;
                GroupType = group.GroupType;
                Description = group.Description;
                UsePlatformFilter = group.UsePlatformFilter;
                Platform = group.Platform;
                UseIpFilter = group.UseIpFilter;
                IpAddressFilter = group.IpAddressFilter;
                UseModelFilter = group.UseModelFilter;
                ModelFilter = group.ModelFilter;
                UseVersionFilter = group.UseVersionFilter;
                VersionFilter = group.VersionFilter;
                UseMacFilter = group.UseMacFilter;
                MacFilter = group.MacFilter;
                UseNameFilter = group.UseNameFilter;
                NameFilter = group.NameFilter;
                UseRegCodeFilter = group.UseRegCodeFilter;
                RegCodeFilter = group.RegCodeFilter;
                AutoNameClients = group.AutoNameClients;
                // Assigned after Id and Name on purpose. The AutoNamingSettings setter keeps the
                // object it is given and writes this group's Id and Name into its GroupId and
                // GroupName. Moving this line above either of them would stamp the settings with
                // Id 0 or an empty name.
                AutoNamingSettings = group.AutoNamingSettings;
                AutoFwUpdate = group.AutoFwUpdate;
                AutoFwVersion = group.AutoFwVersion;
                AutoFwDoFactory = group.AutoFwDoFactory;
                AutoFwUsePeer = group.AutoFwUsePeer;
                AutoFwAddons = group.AutoFwAddons;
                // The text is parsed into this instance's own dictionary, so only options whose
                // value reads as a bool or an int are kept.
                DfwOptionsString = group.DfwOptionsString;
                // Must come after Id and Name for the same reason as AutoNamingSettings: the
                // DeferralOptions setter stamps GroupId and GroupName from this instance at the
                // moment of assignment. A later change to Id or Name is not passed on to it.
                DeferralOptions = group.DeferralOptions;
                ConfigGroupIds = group.ConfigGroupIds;
                XmlConfigObjectIds = group.XmlConfigObjectIds;
            }
        }

        /// <summary>
        /// Converts this instance into a <see cref="ThinClientGroup"/> object equivalent (or as close as possible).
        /// </summary>
        /// <returns>The <see cref="ThinClientGroup"/> object created from this instance.</returns>
        public ThinClientGroup ToThinClientGroup()
        {
            // Name is cut to its last path segment. For example, "Region/Texas/San Antonio"
            // becomes "San Antonio". The parent path is not carried over, so the parent is known
            // only through ParentId.
            return new ThinClientGroup
            {
                Id = Id,
                Name = Path.GetFileName(Name),
                ParentId = ParentId,
                GroupType = GroupType,
                Description = Description,
                UsePlatformFilter = UsePlatformFilter,
                Platform = Platform,
                UseIpFilter = UseIpFilter,
                IpAddressFilter = IpAddressFilter,
                UseModelFilter = UseModelFilter,
                ModelFilter = ModelFilter,
                UseVersionFilter = UseVersionFilter,
                VersionFilter = VersionFilter,
                UseMacFilter = UseMacFilter,
                MacFilter = MacFilter,
                UseNameFilter = UseNameFilter,
                NameFilter = NameFilter,
                UseRegCodeFilter = UseRegCodeFilter,
                RegCodeFilter = RegCodeFilter,
                AutoNameClients = AutoNameClients,
                AutoNamingSettings = AutoNamingSettings,
                AutoFwUpdate = AutoFwUpdate,
                AutoFwVersion = AutoFwVersion,
                AutoFwDoFactory = AutoFwDoFactory,
                AutoFwUsePeer = AutoFwUsePeer,
                AutoFwAddons = AutoFwAddons,
                DfwOptionsString = DfwOptionsString,
                DeferralOptions = DeferralOptions,
                ConfigGroupIds = ConfigGroupIds,
                XmlConfigObjectIds = XmlConfigObjectIds
            };  
        }

        /// <summary>
        /// Implements the <see cref="ICloneable"/> interface.
        /// </summary>
        /// <returns>A deep clone of this object.</returns>
        public object Clone ()
        {
            // Object initializers assign in written order. Id and Name are listed before
            // AutoNamingSettings and DeferralOptions so those setters stamp the cloned settings
            // with the right values. DfwOptionsString is copied as text and parsed again into the
            // clone's own dictionary, so only options whose value reads as a bool or an int carry
            // over. The filter lists pass through their setters, which build new upper-cased
            // lists.
            return new ImportExportTcGroup
            {
                Id = Id,
                Name = Name,
                ParentId = ParentId,
                GroupType = GroupType,
                Description = Description,
                UsePlatformFilter = UsePlatformFilter,
                Platform = Platform,
                UseIpFilter = UseIpFilter,
                IpAddressFilter = IpAddressFilter.Clone(),
                UseModelFilter = UseModelFilter,
                ModelFilter = ModelFilter.Clone(),
                UseVersionFilter = UseVersionFilter,
                VersionFilter = VersionFilter.Clone(),
                UseMacFilter = UseMacFilter,
                MacFilter = MacFilter.Clone(),
                UseNameFilter = UseNameFilter,
                NameFilter = NameFilter.Clone(),
                UseRegCodeFilter = UseRegCodeFilter,
                RegCodeFilter = RegCodeFilter.Clone(),
                AutoNameClients = AutoNameClients,
                AutoNamingSettings = (AutoNamingSettings != null) ? (GroupAutoNamingSettings)AutoNamingSettings.Clone() : null,
                AutoFwUpdate = AutoFwUpdate,
                AutoFwVersion = AutoFwVersion,
                AutoFwDoFactory = AutoFwDoFactory,
                AutoFwUsePeer = AutoFwUsePeer,
                AutoFwAddons = AutoFwAddons,
                DfwOptionsString = DfwOptionsString,
                DeferralOptions = (DeferralOptions != null) ? (DeferralOptions)DeferralOptions.Clone() : null,
                ConfigGroupIds = ConfigGroupIds.ToList(),
                XmlConfigObjectIds = XmlConfigObjectIds.ToList(),
                ConfiguredClientIds = ConfiguredClientIds?.ToList()
            };
        }

        /// <summary>
        /// This method provides comparison between this instance and another <see cref="ImportExportTcGroup"/>
        /// object instance - it actually compares each of the two instances properties for equivalence and returns 
        /// true only if all property values are equivalent.  Case insensitive for string comparison.  Note that there is 
        /// another <see cref="Equals()"/> implementation, which only compares the non-nullable <see cref="Id"/> fields 
        /// for equality.
        /// </summary>
        /// <param name="other">The other <see cref="ImportExportTcGroup"/> object to which to be compared to.</param>
        /// <returns>True if the two objects have equivalent member property values, otherwise false.</returns>
        public bool MemberwiseEquals(ImportExportTcGroup other)
        {
            if (other == null) { return false; }
            // Id and ParentId are not part of this comparison, so two groups with different Ids
            // but the same content are memberwise equal; use Equals for identity. Lists are
            // compared in order, so ["A","B"] and ["B","A"] do not match. The filter and addon
            // lists ignore case.
            if (Name.EqualsIgnoreCase(other.Name) && ParentName.EqualsIgnoreCase(other.ParentName))
            {
                if (GroupType.Equals(other.GroupType) && Description.EqualsIgnoreCase(other.Description)) 
                {
                    if (UsePlatformFilter.Equals(other.UsePlatformFilter)) 
                    {
                        if (Platform.Equals(other.Platform)) 
                        {
                            if (UseIpFilter.Equals(other.UseIpFilter) && 
                                IpAddressFilter.SequenceEqual(other.IpAddressFilter, StringComparer.OrdinalIgnoreCase)) 
                            {
                                if (UseModelFilter.Equals(other.UseModelFilter) && 
                                    ModelFilter.SequenceEqual(other.ModelFilter, StringComparer.OrdinalIgnoreCase)) 
                                {
                                    if (UseVersionFilter.Equals(other.UseVersionFilter) && 
                                        VersionFilter.SequenceEqual(other.VersionFilter, StringComparer.OrdinalIgnoreCase)) 
                                    {
                                        if (UseMacFilter.Equals(other.UseMacFilter) && 
                                            MacFilter.SequenceEqual(other.MacFilter, StringComparer.OrdinalIgnoreCase)) 
                                        {
                                            if (UseNameFilter.Equals(other.UseNameFilter) && 
                                                NameFilter.SequenceEqual(other.NameFilter, StringComparer.OrdinalIgnoreCase)) 
                                            {
                                                if (UseRegCodeFilter.Equals(other.UseRegCodeFilter) && 
                                                    RegCodeFilter.SequenceEqual(other.RegCodeFilter, StringComparer.OrdinalIgnoreCase)) 
                                                {
                                                    if (AutoNameClients.Equals(other.AutoNameClients))
                                                    {
                                                        // Both settings being null counts as a match;
                                                        // otherwise GroupAutoNamingSettings.Equals decides.
                                                        if ((AutoNamingSettings != null) ? AutoNamingSettings.Equals(other.AutoNamingSettings) : (other.AutoNamingSettings == null))
                                                        {
                                                            if (AutoFwUpdate.Equals(other.AutoFwUpdate) &&
                                                                AutoFwVersion.EqualsIgnoreCase(other.AutoFwVersion))
                                                            {
                                                                if (AutoFwDoFactory.Equals(other.AutoFwDoFactory))
                                                                {
                                                                    if (AutoFwUsePeer.Equals(other.AutoFwUsePeer) &&
                                                                        AutoFwAddons.SequenceEqual(other.AutoFwAddons, StringComparer.OrdinalIgnoreCase))
                                                                    {
                                                                        // The comparison is on the joined "name=value" text.
                                                                        // The same options match only if both dictionaries
                                                                        // enumerate them in the same order.
                                                                        if (DfwOptionsString.EqualsIgnoreCase(other.DfwOptionsString))
                                                                        {
                                                                            if ((DeferralOptions != null) ? DeferralOptions.Equals(other.DeferralOptions) : (other.DeferralOptions == null))
                                                                            {
                                                                                // These two ID lists are compared exactly, case and
                                                                                // order included, unlike the filter lists above.
                                                                                if (ConfigGroupIds.SequenceEqual(other.ConfigGroupIds) && 
                                                                                    XmlConfigObjectIds.SequenceEqual(other.XmlConfigObjectIds) &&
                                                                                    ConfiguredClientIds.SequenceEqual(other.ConfiguredClientIds, StringComparer.OrdinalIgnoreCase)) 
                                                                                {
                                                                                    return true; 
                                                                                }
                                                                            }
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return false;
        }

        #region IEquatble implementation and basic comparison operators
        /// <summary>
        /// Overrides the default object implementation - becomes a type-specific conversion and calls 
        /// the <see cref="Equals(ImportExportTcGroup)"/> method for comparison of the <see cref="Id"/> fields.
        /// </summary>
        /// <param name="obj">The object instance to be compared to this object instance.</param>
        /// <returns>True if the object instance is a non-null <see cref="ImportExportTcGroup"/> object and 
        /// has the same <see cref="Id"/> value, otherwise false</returns>
        public override bool Equals(object obj)
        {
            if (ReferenceEquals(this, obj)) { return true; }
            // Null and objects of other types return false. Only an ImportExportTcGroup reaches
            // the Id comparison.
            return (obj is ImportExportTcGroup) && Equals(obj as ImportExportTcGroup);
        }

        /// <summary>
        /// This method provides comparison between this instance and another <see cref="ImportExportTcGroup"/>
        /// object instance - it only compares the non-nullable <see cref="Id"/> fields for equality.  Note that 
        /// there is another method to compare all the object's properties for equality - <see cref="MemberwiseEquals()"/>.
        /// </summary>
        /// <param name="other">The other <see cref="ImportExportTcGroup"/> object to which to be compared to.</param>
        /// <returns>True if the object instance is a non-null <see cref="ImportExportTcGroup"/> object and 
        /// has the same <see cref="Id"/> value, otherwise false</returns>
        public bool Equals(ImportExportTcGroup other)
        {
            if (ReferenceEquals(this, other)) { return true; }
            if (ReferenceEquals(other, null)) { return false; }
            // Identity is the Id alone, and Id is never read from JSON. Two freshly imported
            // groups that both still have Id 0 compare equal, even with different names.
            return Id == other.Id;
        }

        /// <summary>
        /// Overrides the equality operator to first check for equivalent object references, followed by 
        /// the <see cref="Equals(ImportExportTcGroup)"/> method.
        /// </summary>
        /// <param name="a">First object instance operand.</param>
        /// <param name="b">Second object instance operand.</param>
        /// <returns>True if equals.</returns>
        public static bool operator == (ImportExportTcGroup a, ImportExportTcGroup b)
        {
            // The reference check also covers both operands being null. A single null operand
            // returns false without calling Equals on it.
            if (ReferenceEquals(a, b)) { return true; }
            if (ReferenceEquals(a, null) || ReferenceEquals(b, null)) { return false; }
            return a.Equals(b);
        }

        /// <summary>
        /// Overrides the equality operator to check not equal (uses <see cref="operator =="/>).
        /// </summary>
        /// <param name="a">First object instance operand.</param>
        /// <param name="b">Second object instance operand.</param>
        /// <returns>True if not equal.</returns>
        public static bool operator != (ImportExportTcGroup a, ImportExportTcGroup b)
        {
            return !(a == b); 
        }

        /// <summary>
        /// Overrides cast operator to convert from the <see cref="ImportExportTcGroup"/> type to 
        /// the <see cref="ThinClientGroup"/> type.
        /// </summary>
        /// <param name="importGroup">Object instance to be cast.</param>
        /// <returns>The equivalent <see cref="ThinClientGroup"/> object, or null if the passed in 
        /// instance is null.</returns>
        public static explicit operator ThinClientGroup(ImportExportTcGroup importGroup)
        {
            // A null source gives null here, unlike the opposite cast, which always returns an
            // instance.
            return importGroup?.ToThinClientGroup();
        }

        /// <summary>
        /// Overrides cast operator to convert from the <see cref="ThinClientGroup"/> type to 
        /// the <see cref="ImportExportTcGroup"/> type.
        /// </summary>
        /// <param name="group">Object instance to be cast.</param>
        /// <returns>The equivalent <see cref="ImportExportTcGroup"/> object.</returns>
        public static explicit operator ImportExportTcGroup(ThinClientGroup group)
        {
            // Never returns null: a null group produces a new default instance with an empty Name
            // and the Logical type.
            return new ImportExportTcGroup(group);
        }

        /// <summary>
        /// Overrides the default object implementation, returns the hashcode of the <see cref="Id"/> 
        /// property - since two instances should not have the same non-empty ID unless they are the 
        /// same object.
        /// </summary>
        /// <returns>Object instance hash code</returns>
        public override int GetHashCode()
        {
            // Matches Equals: equal Ids give equal hashes. Changing Id while the instance is a key
            // in a Dictionary or an entry in a HashSet makes it unreachable there.
            return Id.GetHashCode();
        }
        #endregion

        /// <summary>
        /// Overrides the default <see cref="ToString()"/> implementation.
        /// </summary>
        /// <returns>String representing the class instance.</returns>
        public override string ToString()
        {
            // For example, Name "Region/Texas", not auto-populated, type Logical gives
            // {"Region/Texas", Parent: "Region",  Logical}, with two spaces where the empty
            // AutoPopulated tag sits.
            return $"{{\"{Name}\", Parent: \"{ParentName}\", {(IsAutoPopulated ? "AutoPopulated" : string.Empty)} {GroupType}}}";
        }
    }
}
