/*
 * Holds one configuration object record with its identity, parent, platform, type, version and
 * audit fields. DbFieldName and ReportField map each field to a database column and a report
 * column. Because serialization is opt-in, JSON carries only the members marked JsonProperty; the
 * parent, audit and binding members stay out of it. An instance can be built empty, from an Id,
 * from a ThinClient, or copied from another instance, or produced by Clone. Equals, the equality
 * operators and GetHashCode use Id alone, while MemberwiseEquals compares almost every stored
 * field.
 */
using Newtonsoft.Json;

using System;
using System.ComponentModel;
using System.Collections.Generic;

using Brimelio.Manager.Toolkit;
using Brimelio.Manager.Toolkit.CustomAttributes;

namespace Brimelio.Manager.Common {
	//---------------------------------------------------------------------
	[Serializable, JsonObject( MemberSerialization.OptIn )]
	public class XmlConfigObject: IConfigObject, IEquatable<XmlConfigObject>, ICloneable {
		#region Variables ---------------------------------------------------
		private XmlConfigPlatform platform;
		#endregion

		#region Properties --------------------------------------------------
        [DbFieldName("uid"), ReportField("UID"), Browsable(true)]
        [JsonProperty()]
		public string UID { get; set; } = null;

		[DbFieldName("puid"), ReportField("Parent UID"), Browsable(true), JsonIgnore()]
		public string ParentUID { get; set; } = null;

		/// <summary>
		/// Id is the only field that Equals, == and GetHashCode look at, so any two objects left at
		/// the default -1 compare equal.
		/// </summary>
		[DbFieldName("id"), ReportField("ID"), Browsable(false)]
        [JsonProperty()]
		public int Id { get; set; } = -1;

		[DbFieldName("pid"), ReportField("Parent ID"), Browsable(false), JsonIgnore()]
		public int ParentId { get; set; } = -1;

		[DbFieldName("name"), ReportField("Name"), Browsable(true)]
        [JsonProperty()]
		public string Name { get; set; } = "";

		[DbFieldName("pname"), ReportField("Parent Name"), Browsable(true), JsonIgnore()]
		public string ParentName { get; set; } = "";

		[DbFieldName("Platform"), ReportField("Platform"), Browsable(true)]
        [JsonProperty()]
		public XmlConfigPlatform Platform { get; set; } = XmlConfigPlatform.None;

        [Browsable(false)]
        public string PlatformString { get => Platform.GetDisplayName(); }

        [DbFieldName("type"), ReportField("Object Type"), Browsable(false)]
        [JsonProperty()]
        public XmlConfigObjectType Type { get; set; } = XmlConfigObjectType.None;

        public string TypeString
        {
            get
            {
                // Client objects get the platform display name in front of the type display name,
                // joined by one space; every other type shows only its own display name.
                if ( Type == XmlConfigObjectType.Client )
                    return String.Format( "{0} {1}", Platform.GetDisplayName(), Type.GetDisplayName() );

                return Type.GetDisplayName();
            }
        }
        public ConfigGroupType CfgGroupType
        {
            get
            {
                // Zero or negative types map to None; a positive type is shifted by 11, so a Type
                // with underlying value 1 becomes ConfigGroupType value 12. The cast does not
                // check that the result is a defined member.
                if ( (int)this.Type <= 0 )
                    return ConfigGroupType.None;

                return (ConfigGroupType)( 11 + (int)this.Type );
            }
        }

        [Browsable(false), JsonProperty()]
        public string DisplayName {
            get => Name;
            // The setter discards its value, so DisplayName is written to JSON as a copy of Name,
            // and reading it back from JSON leaves Name unchanged.
            set { }
        }

        [DbFieldName("desc"), ReportField("Description"), Browsable(true)]
        [JsonProperty()]
        public string Description { get; set; } = "";

        [DbFieldName("model"), ReportField("Client Model"), Browsable(true)]
        [JsonProperty()]
        public string Model { get; set; } = "";

        [DbFieldName("fw_version"), ReportField("Client Firmware"), Browsable(true)]
        [JsonProperty()]
        public string FirmwareVersion { get; set; } = "";

        [DbFieldName("from_scratch"), Browsable(false), JsonIgnore()]
        public bool FromScratch { get; set; }

        [DbFieldName("xmlconfig_version"), ReportField("XML Config Version"), Browsable(true), JsonProperty()]
        public string XmlConfigVersion { get; set; } = "";

        [DbFieldName("htmlgui_version"), ReportField("HTML GUI Version"), Browsable(true), JsonProperty()]
        public string HtmlGuiVersion { get; set; } = "";

        [DbFieldName("user_created_sid"), ReportField("User Created SID"), Browsable(true), JsonIgnore()]
        public string UserCreatedSid { get; set; } = "";

        [DbFieldName("user_created"), ReportField("User Created"), Browsable(true), JsonIgnore()]
        public string UserCreated { get; set; } = "";

        [DbFieldName("date_created"), ReportField("Date Created"), Browsable(true), JsonIgnore()]
        public DateTime? DateCreated { get; set; } = null;

        [Browsable(false), JsonIgnore()]
        public string DateCreatedString {
            // An empty string stands for a missing date; otherwise the date is rendered with
            // DateTime's default, culture-dependent format.
            get => ( DateCreated.HasValue ? DateCreated.ToString() : "" );
            set {
                DateTime dt;
                // Blank or unparsable text clears DateCreated to null instead of throwing; parsing
                // uses the current culture through DateTime.TryParse.
                DateCreated = ( !String.IsNullOrWhiteSpace(value) && DateTime.TryParse(value, out dt) ? dt : (DateTime?)null );
            }
        }

        [DbFieldName("user_modified_sid"), ReportField("User Modified SID"), Browsable(true), JsonIgnore()]
        public string UserModifiedSid { get; set; } = "";

        [DbFieldName("user_modified"), ReportField("User Modified"), Browsable(true), JsonIgnore()]
        public string UserModified { get; set; } = "";

        [DbFieldName("date_modified"), ReportField("Date Modified"), Browsable(true), JsonIgnore()]
        public DateTime? DateModified { get; set; } = null;

        [Browsable(false), JsonIgnore()]
        public string DateModifiedString {
            get => ( DateModified.HasValue ? DateModified.ToString() : "" );
            set {
                DateTime dt;
                // Follows the same parsing rules as DateCreatedString: blank or unparsable text
                // gives null.
                DateModified = ( !String.IsNullOrWhiteSpace(value) && DateTime.TryParse(value, out dt) ? dt : (DateTime?)null );
            }
        }

        [JsonIgnore()]
        public List<string> UidBindingList { get; set; } = null;
        /// <summary>
        /// A null list and an empty list both count as having no bindings.
        /// </summary>
        [JsonIgnore()]
        public bool HasBindings { get => ( (UidBindingList==null) ? false : UidBindingList.Count > 0 ); }

        [JsonIgnore()]
        public List<XmlConfigObject> ConfigBindingList { get; set; } = null;
		#endregion

		#region Constructor -------------------------------------------------
		public XmlConfigObject() { }
		public XmlConfigObject( int id ): this() { Id = id; }
		public XmlConfigObject( ThinClient tc ) {
			// A null client leaves every default in place instead of throwing. Id stays -1,
			// Platform is derived from the model string, and Description becomes "Thin client "
			// followed by the model.
			if ( tc != null ) {
				UID = tc.Id;
				Platform = ThinClient.GetXmlConfigPlatform( tc.Model );
				Type = XmlConfigObjectType.Client;
				Name = tc.Name;
				Description = "Thin client " + tc.Model;
				Model = tc.Model;
				FirmwareVersion = tc.VersionString;
				XmlConfigVersion = tc.XmlConfigVersion;
				HtmlGuiVersion = tc.HtmlGuiVersion;
			}
		}
        public XmlConfigObject( XmlConfigObject other ) {
            // Id, FromScratch, ParentUID, ParentName, the audit fields and the binding lists are
            // not copied, so the copy keeps Id -1 and does not equal its source under Equals.
            if ( other != null ) {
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
        #endregion

        #region Functions ---------------------------------------------------
        /// <summary>
        /// Integers, enums and FromScratch are compared exactly, as are the nullable dates, where
        /// two nulls count as equal. Every string field goes through EqualsIgnoreCase. ParentUID,
        /// ParentName and both binding lists take no part in the comparison.
        /// </summary>
        public bool MemberwiseEquals( XmlConfigObject other ) {
			if ( other == null )
				return false;

			return ( this.Id == other.Id
				&& this.ParentId == other.ParentId
				&& this.UID.EqualsIgnoreCase(other.UID)
				&& this.Platform == other.Platform
				&& this.Type == other.Type
				&& this.Name.EqualsIgnoreCase(other.Name)
				&& this.Description.EqualsIgnoreCase(other.Description)
				&& this.FromScratch == other.FromScratch
				&& this.Model.EqualsIgnoreCase(other.Model)
				&& this.FirmwareVersion.EqualsIgnoreCase(other.FirmwareVersion)
				&& this.XmlConfigVersion.EqualsIgnoreCase(other.XmlConfigVersion)
				&& this.HtmlGuiVersion.EqualsIgnoreCase(other.HtmlGuiVersion)
				&& this.UserCreatedSid.EqualsIgnoreCase(other.UserCreatedSid)
				&& this.UserCreated.EqualsIgnoreCase(other.UserCreated)
				&& this.DateCreated.Equals(other.DateCreated)
				&& this.UserModifiedSid.EqualsIgnoreCase(other.UserModifiedSid)
				&& this.UserModified.EqualsIgnoreCase(other.UserModified)
				&& this.DateModified.Equals(other.DateModified)
				);
		}
        public bool Equals( XmlConfigObject other ) {
			if ( other == null )
				return false;

			// Identity rests on Id alone, so two objects with different names but the same Id are
			// equal.
			return this.Id == other.Id;
		}
		public override bool Equals( object obj ) {
            // Anything that is not an XmlConfigObject, and null, returns false before the typed
            // overload runs.
            if ( obj == null || !( obj is XmlConfigObject ) )
                return false;

            return this.Equals( obj as XmlConfigObject );
		}
		public static bool operator==( XmlConfigObject a, XmlConfigObject b ) {
			// ReferenceEquals makes two nulls equal. Casting to object in the null test keeps the
			// check from calling this operator again.
			if ( object.ReferenceEquals( a, b ) )
				return true;
				
			if ( (object)a == null || (object)b == null )
				return false;

			return a.Equals(b);
		}
		public static bool operator!=( XmlConfigObject a, XmlConfigObject b ) {
			return !( a == b );
		}

        // override object.GetHashCode
        public override int GetHashCode() { return Id.GetHashCode(); }


        public object Clone() {
            // Unlike the copy constructor, Clone carries over Id, FromScratch and the audit data,
            // so the clone equals its source. ParentUID, ParentName and the binding lists are
            // still left at their defaults.
            return new XmlConfigObject( this.Id ) {
                ParentId = this.ParentId,
                UID = this.UID,
                Platform = this.Platform,
                Type = this.Type,
                Name = this.Name,
                Description = this.Description,
                FromScratch = this.FromScratch,
                Model = this.Model,
                FirmwareVersion = this.FirmwareVersion,
                XmlConfigVersion = this.XmlConfigVersion,
                HtmlGuiVersion = this.HtmlGuiVersion,
                UserCreatedSid = this.UserCreatedSid,
                UserCreated = this.UserCreated,
                DateCreated = this.DateCreated,
                UserModifiedSid = this.UserModifiedSid,
                UserModified = this.UserModified,
                DateModified = this.DateModified
            };
        }

        public override string ToString() {
            // The doubled braces produce literal braces around the field list.
            return string.Format( "{{ID:{0}, UID:{1}, Name:{2}, ParentId:{3}, Platform:{4}, Type:{5}, Description:{6}}}",
                                    this.Id, this.UID, this.Name, this.ParentId, this.Platform.ToString(), this.Type.ToString(), this.Description
                                    );
        }
        #endregion
    }
}
