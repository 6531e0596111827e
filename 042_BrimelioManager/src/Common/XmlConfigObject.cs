/*
 * Holds one configuration object's identity, client details and audit fields, and defines how such
 * objects are built, copied, compared and shown. Each property carries attributes for three
 * consumers. Browsable controls visibility in property grids. ReportField and DbFieldName give
 * each property a label and a field name. JsonProperty marks what opt-in JSON serialization
 * includes. ==, Equals and GetHashCode look only at Id, while MemberwiseEquals compares every
 * stored field, so callers choose between "same record" and "same content". The two non-default
 * constructors and Clone each fill a different subset of fields.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Newtonsoft.Json;

using Brimelio.Manager.Logging;
using Brimelio.Manager.Toolkit;
using Brimelio.Manager.Toolkit.CustomAttributes;

namespace Brimelio.Manager.Common
{
    /// <summary>
    /// MemberSerialization.OptIn makes Json.NET read and write only members marked JsonProperty, so
    /// JsonIgnore and unmarked members stay out of JSON, such as ParentId, the dates, the users,
    /// TypeString and CfgGroupType.
    /// </summary>
    [Serializable]
    [JsonObject(MemberSerialization.OptIn)]
    public class XmlConfigObject : IConfigObject, IEquatable<XmlConfigObject>, ICloneable
    {

        [Browsable(true)]
        [ReportField("UID")]
        [DbFieldName("uid")]
        [JsonProperty]
        public string UID { get; set; }

        [Browsable(true)]
        [ReportField("Parent UID")]
        [DbFieldName("puid")]
        [JsonIgnore]
        public string ParentUID { get; set; }

        XmlConfigPlatform platform;
        [Browsable(true)]
        [ReportField("Platform")]
        [DbFieldName("Platform")]
        [JsonProperty]
        public XmlConfigPlatform Platform
        {
            get { return platform; }
            set { platform = value; }
        }

        [Browsable(false)]
        public string PlatformString
        {
            // Read-only display text for Platform, hidden from property grids.
            get { return EnumHelper.GetDisplayName<XmlConfigPlatform>(Platform); }
        }

        [Browsable(false)]
        [ReportField("Object Type")]
        [DbFieldName("type")]
        [JsonProperty]
        public XmlConfigObjectType Type { get; set; }

        public string TypeString
        {
            get
            {
                // Only clients are qualified by platform: the result is the platform display name,
                // a space, then the type display name. Every other type gets its own display name
                // alone.
                if (Type == XmlConfigObjectType.Client)
                    return string.Format("{0} {1}", EnumHelper.GetDisplayName<XmlConfigPlatform>(Platform), EnumHelper.GetDisplayName<XmlConfigObjectType>(Type));
                return EnumHelper.GetDisplayName<XmlConfigObjectType>(Type);
            }
        }

        public ConfigGroupType CfgGroupType
        {
            get
            {
                // Enum values of zero or below map to None, and any positive value is offset by
                // 11. For example, a Type whose numeric value is 2 yields group value 13, so the
                // two enums' numeric values must stay aligned.
                if ((int)Type <= 0)
                    return ConfigGroupType.None;
                return (ConfigGroupType)(11 + (int)Type);
            }
        }

        /// <summary>
        /// Written to JSON as a copy of Name. On deserialization the empty setter discards the
        /// incoming value, so Name alone decides the result.
        /// </summary>
        [Browsable(false)]
        [JsonProperty]
        public string DisplayName
        {
            get { return Name; }
            set { } // do nothing, property setter needed for serialization
        }

        bool fromScratch = false;
        [Browsable(false)]
        [DbFieldName("from_scratch")]
        [JsonIgnore]
        public bool FromScratch
        {
            get { return fromScratch; }
            set { fromScratch = value; }
        }

        [Browsable(true)]
        [ReportField("Date Created")]
        [DbFieldName("date_created")]
        [JsonIgnore]
        public DateTime? DateCreated { get; set; }

        [Browsable(false)]
        [JsonIgnore]
        public string DateCreatedString
        {
            get
            {
                // Formats with the current culture's default format, and an absent date gives an
                // empty string.
                return DateCreated.HasValue ? DateCreated.Value.ToString() : "";
            }
            set
            {
                // Blank, whitespace or unparsable text clears the date instead of throwing, so
                // both "" and "not a date" leave DateCreated null.
                DateTime dt;
                if ((!string.IsNullOrWhiteSpace(value)) && DateTime.TryParse(value, out dt))
                    DateCreated = dt;
                else
                    DateCreated = null;
            }
        }

        [Browsable(true)]
        [ReportField("Date Modified")]
        [DbFieldName("date_modified")]
        [JsonIgnore]
        public DateTime? DateModified { get; set; }

        [Browsable(false)]
        [JsonIgnore]
        public string DateModifiedString
        {
            get
            {
                return DateModified.HasValue ? DateModified.Value.ToString() : "";
            }
            set
            {
                // Same rule as DateCreatedString: anything TryParse rejects sets DateModified to
                // null.
                DateTime dt;
                if ((!string.IsNullOrWhiteSpace(value)) && DateTime.TryParse(value, out dt))
                    DateModified = dt;
                else
                    DateModified = null;
            }
        }

        /// <summary>
        /// List of UIDs that matches ConfigBindingList
        /// </summary>
        [JsonIgnore]
        public List<string> UidBindingList { get; set; }

        [JsonIgnore]
        public bool HasBindings 
        { 
            get 
            {
                // A null list and an empty list both report no bindings.
                if (UidBindingList == null)
                    return false;
                return (UidBindingList.Count > 0);
            } 
        }

        [JsonIgnore]
        public List<XmlConfigObject> ConfigBindingList { get; set; }

        /// <summary>
        /// New objects start with Id -1. Because equality is by Id alone, any two objects never
        /// given an Id compare equal.
        /// </summary>
        int id = -1;
        [Browsable(false)]
        [ReportField("ID")]
        [DbFieldName("id")]
        [JsonProperty]
        public int Id
        {
            get { return id; }
            set { id = value; }
        }

        /// <summary>
        /// Defaults to -1, like Id, until a parent is assigned.
        /// </summary>
        int parentId = -1;
        [Browsable(false)]
        [ReportField("Parent ID")]
        [DbFieldName("pid")]
        [JsonIgnore]
        public int ParentId
        {
            get { return parentId; }
            set { parentId = value; }
        }

        /// <summary>
        /// These string fields start empty rather than null, unlike UID and ParentUID, which are
        /// null until set.
        /// </summary>
        string name = "";
        [Browsable(true)]
        [ReportField("Name")]
        [DbFieldName("name")]
        [JsonProperty]
        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        string parentName = "";
        [Browsable(true)]
        [ReportField("Parent Name")]
        [DbFieldName("pname")]
        [JsonIgnore]
        public string ParentName
        {
            get { return parentName; }
            set { parentName = value; }
        }

        string description = "";
        [Browsable(true)]
        [ReportField("Description")]
        [DbFieldName("desc")]
        [JsonProperty]
        public string Description
        {
            get { return description; }
            set { description = value; }
        }

        string model = "";
        [Browsable(true)]
        [ReportField("Client Model")]
        [DbFieldName("model")]
        [JsonProperty]
        public string Model
        {
            get { return model; }
            set { model = value; }
        }

        string fwVersion = "";
        [Browsable(true)]
        [ReportField("Client Firmware")]
        [DbFieldName("fw_version")]
        [JsonProperty]
        public string FirmwareVersion
        {
            get { return fwVersion; }
            set { fwVersion = value; }
        }

        string xmlConfVersion = "";
        [Browsable(true)]
        [ReportField("XML Config Version")]
        [DbFieldName("xmlconfig_version")]
        [JsonProperty]
        public string XmlConfigVersion
        {
            get { return xmlConfVersion; }
            set { xmlConfVersion = value; }
        }

        string htmlGuiVersion = "";
        [Browsable(true)]
        [ReportField("HTML GUI Version")]
        [DbFieldName("htmlgui_version")]
        [JsonProperty]
        public string HtmlGuiVersion
        {
            get { return htmlGuiVersion; }
            set { htmlGuiVersion = value; }
        }

        string userCreatedSid = "";
        [Browsable(true)]
        [ReportField("User Created SID")]
        [DbFieldName("user_created_sid")]
        [JsonIgnore]
        public string UserCreatedSid
        {
            get { return userCreatedSid; }
            set { userCreatedSid = value; }
        }

        string userCreated = "";
        [Browsable(true)]
        [ReportField("User Created")]
        [DbFieldName("user_created")]
        [JsonIgnore]
        public string UserCreated
        {
            get { return userCreated; }
            set { userCreated = value; }
        }

        string userModifiedSid = "";
        [Browsable(true)]
        [ReportField("User Modified SID")]
        [DbFieldName("user_modified_sid")]
        [JsonIgnore]
        public string UserModifiedSid
        {
            get { return userModifiedSid; }
            set { userModifiedSid = value; }
        }

        string userModified = "";
        [Browsable(true)]
        [ReportField("User Modified")]
        [DbFieldName("user_modified")]
        [JsonIgnore]
        public string UserModified
        {
            get { return userModified; }
            set { userModified = value; }
        }

        public XmlConfigObject()
        {
        }

        /// <summary>
        /// Chains to the parameterless constructor and sets only Id, leaving every other field at
        /// its default. Clone builds on this.
        /// </summary>
        public XmlConfigObject(int id)
            : this()
        {
            Id = id;
        }

        public XmlConfigObject(ThinClient tc)
        {
            // A null client leaves every field at its default.
            if (tc != null)
            {
                UID = tc.Id;
                // Platform is derived from the model. Type is always Client, and Description
                // embeds the model, so model "X1" gives "Thin client X1". Id stays -1.
                Platform = ThinClient.GetXmlConfigPlatform(tc.Model);
                Type = XmlConfigObjectType.Client;
                Name = tc.Name;
                Description = "Thin client " + tc.Model;

                Model = tc.Model;
                FirmwareVersion = tc.VersionString;
                XmlConfigVersion = tc.XmlConfigVersion;
                HtmlGuiVersion = tc.HtmlGuiVersion;
            }
        }

        /// <summary>
        /// Copies parent id, UID, platform, type, name, description and the client version fields.
        /// Id stays -1, and FromScratch, the user, date and binding fields keep their defaults.
        /// </summary>
        public XmlConfigObject(XmlConfigObject other)
        {
            if (other != null)
            {
                ParentId = other.ParentId;
                UID = other.UID;
                Platform = other.Platform;
                Type = other.Type;
                Name = other.Name;
                Description = other.Description;

                Model = other.Model;
                FirmwareVersion = other.FirmwareVersion;
                XmlConfigVersion = other.XmlConfigVersion;
                HtmlGuiVersion = other.HtmlGuiVersion;
            }
        }

        public bool MemberwiseEquals(XmlConfigObject other)
        {
            if (other == null) 
                return false;
            // Text is compared ignoring case; ids, enums, the flag and the nullable dates are
            // compared exactly, and two null dates count as equal. ParentUID, ParentName and the
            // binding lists take no part.
            return Id == other.Id &&
                    ParentId == other.ParentId &&
                    UID.EqualsIgnoreCase(other.UID) &&
                    Platform == other.Platform &&
                    Type == other.Type &&
                    Name.EqualsIgnoreCase(other.Name) &&
                    Description.EqualsIgnoreCase(other.Description) &&
                    FromScratch == other.FromScratch &&
                    Model.EqualsIgnoreCase(other.Model) &&
                    FirmwareVersion.EqualsIgnoreCase(other.FirmwareVersion) &&
                    XmlConfigVersion.EqualsIgnoreCase(other.XmlConfigVersion) &&
                    HtmlGuiVersion.EqualsIgnoreCase(other.HtmlGuiVersion) &&
                    UserCreatedSid.EqualsIgnoreCase(other.UserCreatedSid) &&
                    UserCreated.EqualsIgnoreCase(other.UserCreated) &&
                    DateCreated.Equals(other.DateCreated) &&
                    UserModifiedSid.EqualsIgnoreCase(other.UserModifiedSid) &&
                    UserModified.EqualsIgnoreCase(other.UserModified) &&
                    DateModified.Equals(other.DateModified);
        }

        #region IEquatable<XmlConfigObject> Members

        public bool Equals(XmlConfigObject other)
        {
            if (other == null) 
                return false;
            // Two objects are the same record when their Ids match, whatever their other fields
            // hold.
            return this.Id == other.Id;
        }

        public override bool Equals(object obj)
        {
            // The is check also rejects null, so Equals(null) returns false.
            if (obj is XmlConfigObject)
                return Equals(obj as XmlConfigObject);
            else
                return false;
        }

        public static bool operator ==(XmlConfigObject a, XmlConfigObject b)
        {
            // ReferenceEquals catches the same instance and also two nulls. The casts to object
            // below keep the null checks from calling this operator recursively.
            if (object.ReferenceEquals(a, b))
                return true;
            if (((object)a == null) || ((object)b == null))
                return false;
            return a.Equals(b);
        }

        public static bool operator !=(XmlConfigObject a, XmlConfigObject b)
        {
            return (!(a == b));
        }

        /// <summary>
        /// The hash comes from Id, so objects that are equal by Id hash the same.
        /// </summary>
        public override int GetHashCode()
        {
            return Id.GetHashCode();
        }
        #endregion        

        #region ICloneable Members

        /// <summary>
        /// Copies all stored scalar fields, FromScratch and the audit fields included, and keeps
        /// Id. ParentUID, ParentName and both binding lists keep their defaults in the clone.
        /// </summary>
        public object Clone()
        {
            XmlConfigObject obj = new XmlConfigObject(Id);
            obj.ParentId = ParentId;
            obj.UID = UID;
            obj.Platform = Platform;
            obj.Type = Type;
            obj.Name = Name;
            obj.Description = Description;
            obj.FromScratch = FromScratch;

            obj.Model = Model;
            obj.FirmwareVersion = FirmwareVersion;
            obj.XmlConfigVersion = XmlConfigVersion;
            obj.HtmlGuiVersion = HtmlGuiVersion;

            obj.UserCreatedSid = UserCreatedSid;
            obj.UserCreated = UserCreated;
            obj.DateCreated = DateCreated;

            obj.UserModifiedSid = UserModifiedSid;
            obj.UserModified = UserModified;
            obj.DateModified = DateModified;

            return obj;
        }
        #endregion

        public override string ToString()
        {
            // Doubled braces emit literal braces, giving text such as {ID:5, UID:..., Name:...,
            // ...}.
            return string.Format("{{ID:{0}, UID:{1}, Name:{2}, ParentId:{3}, Platform:{4}, Type:{5}, Description:{6}}}", Id, UID, Name, ParentId, Platform.ToString(), Type.ToString(), Description);
        }
    }
}
