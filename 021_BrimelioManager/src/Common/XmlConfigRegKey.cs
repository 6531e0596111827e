/*
 * Represents one configuration entry addressed like a registry value: a slash-separated key path
 * plus a value name ending in ".xml". It also holds the XML text, an MD5 hash of that text and the
 * parent object it belongs to. The KeyPath, ValueName and FullPath setters normalise separators,
 * and when the input matches RxKeyPath they split it into key path and value name, so any of the
 * three accepts a full path. The constructors hash the value when no hash is given, but assigning
 * Value later does not update Md5Hash until UpdateMd5 is called. Equality compares the main
 * fields, while the hash code uses only Md5Hash.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

using Brimelio.Manager.Toolkit;
using Brimelio.Manager.Toolkit.CustomAttributes;

namespace Brimelio.Manager.Common {
	/// <summary>
	/// XML Config Registry Key Class.
	/// </summary>
	[Serializable]
	public class XmlConfigRegKey: IEquatable<XmlConfigRegKey>, ICloneable {
		#region Constants ---------------------------------------------------
		/// <summary>
		/// This is the value name the constructors fall back to when none is passed.
		/// </summary>
		public const string DEFAULT_VALUE_NAME = "config.xml";
        public const string SystemInfoRegKeyPath = "user/system/systeminfo/config.xml";
        public const string SystemFilesRegKeyPath = "user/system/files/config.xml";
        public const string DesktopRegKeyPath = "user/system/desktop/config.xml";
        public const string NetworkRegKeyPath = "user/hardware/networkconfig/config.xml";
        public const string ImprivataRegKeyPath = "user/software/imprivata/config.xml";

        /// <summary>
        /// An optional leading slash is followed by letters, digits and slashes as keyPath, then a
        /// last segment with no whitespace or slash ending in ".xml" as valueName. For example,
        /// "user/system/desktop/config.xml" gives keyPath "user/system/desktop" and valueName
        /// "config.xml". The match is case-sensitive, so ".XML" or a key part with '-' or '_'
        /// fails.
        /// </summary>
        public static readonly Regex RxKeyPath = new Regex( @"^/?(?<keyPath>[a-zA-Z0-9/]+)/(?<valueName>[^\s/]+\.xml)$", RegexOptions.Compiled );
		public static readonly List<string> KeyPathExclusions = new List<string>() {
			SystemInfoRegKeyPath
		};

		/// <summary>
		/// Used by IsConn and ConnParentKeyPath to spot connection entries.
		/// </summary>
		private static string CONNECTION_SUBPATH = "/connections";
		public const string OVERRIDE_SUBPATH = "/override";
		#endregion

		#region Properties --------------------------------------------------
		public int KeyId { get; set; } = -1;
		public string ParentUid { get; set; } = String.Empty;
		public string ParentName { get; set; } = String.Empty;

		public XmlConfigObjectType ParentType { get; set; }

		protected string keyPath;
		public string KeyPath {
			get { return keyPath; }
			set {
				keyPath = ( value != null ? value.Replace( '\\', '/' ).Trim( '/', ' ', '\t', '\r', '\n' ) : null );
				var m = RxKeyPath.Match( keyPath ?? String.Empty );
				if ( m.Success ) {
					keyPath = m.Groups["keyPath"].Value;
					valueName = m.Groups["valueName"].Value;
				}
			}
		}

		public bool IsConn {
			// The match ignores case and can fall anywhere in the path. Because KeyPath is stored
			// without a leading slash, a path that starts with "connections/" does not count.
			get => ( KeyPath.IsEmpty() ? false : KeyPath.Contains( CONNECTION_SUBPATH, StringComparison.OrdinalIgnoreCase ) );
		}
		public bool IsOverride {
			// The path must end with "/override", ignoring case.
			get => ( KeyPath.IsEmpty() ? false : KeyPath.EndsWith( OVERRIDE_SUBPATH, StringComparison.OrdinalIgnoreCase ) );
		}
		public string ConnParentKeyPath {
			// Every occurrence of "/connections" is removed; for example,
			// "user/apps/connections/rdp" becomes "user/apps/rdp".
			get => ( KeyPath.IsEmpty() ? String.Empty : KeyPath.Replace( CONNECTION_SUBPATH, String.Empty ) );
		}

		protected string valueName;
		public string ValueName {
			get { return valueName; }
			set {
				// Normalised like KeyPath. A full path given here also overwrites keyPath.
				valueName = ( value != null ? value.Replace( '\\', '/' ).Trim( '/', ' ', '\t', '\r', '\n' ) : null );
				var m = RxKeyPath.Match( valueName ?? String.Empty );
				if ( m.Success ) {
					keyPath = m.Groups["keyPath"].Value;
					valueName = m.Groups["valueName"].Value;
				}
			}
		}

		public string FullPath {
			// The slash is added only when KeyPath is non-empty. In the setter, input that does
			// not match leaves both fields unchanged rather than storing it.
			get => ( ( KeyPath.IsEmpty() ? String.Empty : KeyPath + "/" ) + ( ValueName.IsEmpty() ? String.Empty : ValueName ) );
			set {
				var val = ( value != null ? value.Replace( '\\', '/' ).Trim( '/', ' ', '\t', '\r', '\n' ) : null );
				var m = RxKeyPath.Match( val ?? String.Empty );
				if ( m.Success ) {
					keyPath = m.Groups["keyPath"].Value;
					valueName = m.Groups["valueName"].Value;
				}
			}
		}

		protected string valString;
		public string Value {
			// Carriage returns are stripped on both set and get, so CRLF text is held with LF
			// endings, and the MD5 is computed over that form.
			get { return ( valString != null ? valString.Replace( "\r", "" ) : null ); }
			set {
				valString = ( value != null ? value.Replace( "\r", "" ) : null );
			}
		}

		public string Md5Hash { get; set; }
		/// <summary>
		/// A positive KeyId is required, so keys built with the keyless constructor, which use -1,
		/// never pass this check.
		/// </summary>
		public bool IsDbObjectValid { get => ( KeyId > 0 && !KeyPath.IsEmpty() && !ValueName.IsEmpty() && !Value.IsEmpty() && !Md5Hash.IsEmpty() ); }
		public bool IsValidValue { get => !String.IsNullOrWhiteSpace( Value ); }
		#endregion

		#region Constructor -------------------------------------------------
		public XmlConfigRegKey() { }
		public XmlConfigRegKey(
			int keyid,
			string keyPath,
			string valueName = XmlConfigRegKey.DEFAULT_VALUE_NAME,
			string value = null,
			string md5Hash = null
			) {
			this.KeyId = keyid;
			// KeyPath is assigned before ValueName. If keyPath holds a full path, the value name
			// split from it is then replaced by the valueName argument, which defaults to
			// config.xml.
			this.KeyPath = keyPath;
			this.ValueName = valueName;
			this.Value = value;
			// When no hash is supplied, it is computed from the already normalised Value.
			this.Md5Hash = ( !md5Hash.IsEmpty() ? md5Hash : MD5Helper.CalcMD5Hash( this.Value ) );
		}
		/// <summary>
		/// The keyless form passes -1 as KeyId.
		/// </summary>
		public XmlConfigRegKey(
			string keyPath,
			string valueName = XmlConfigRegKey.DEFAULT_VALUE_NAME,
			string value = null,
			string md5Hash = null
			)
			: this( -1, keyPath, valueName, value, md5Hash )
		{ }
		#endregion

		#region Functions ---------------------------------------------------
		public string UpdateMd5() {
			// Call this after changing Value to bring Md5Hash back in line with it.
			return ( this.Md5Hash = MD5Helper.CalcMD5Hash( this.Value ) );
		}

		/// <summary>
		/// ParentUid is not compared. Value and Md5Hash are compared ignoring case.
		/// </summary>
		public bool MemberwiseEquals( XmlConfigRegKey other ) {
			if ( other == null )
				return false;

			return ( this.KeyId == other.KeyId
				&& this.ParentType.Equals( other.ParentType )
				&& this.ParentName.EqualsIgnoreCase( other.ParentName )
				&& this.KeyPath.EqualsIgnoreCase( other.KeyPath )
				&& this.ValueName.EqualsIgnoreCase( other.ValueName )
				&& this.Value.EqualsIgnoreCase( other.Value )
				&& this.Md5Hash.EqualsIgnoreCase( other.Md5Hash )
				);
		}
		public override bool Equals( object obj ) {
			return ( obj is XmlConfigRegKey ) && this.Equals( ( obj as XmlConfigRegKey ) );
		}
		public bool Equals( XmlConfigRegKey other ) {
			// Typed equality is the full field comparison, not an identity check.
			return this.MemberwiseEquals( other );
		}
		public static bool operator ==( XmlConfigRegKey a, XmlConfigRegKey b ) {
			if ( object.ReferenceEquals( a, b ) )
				return true;
			if ( (object)a == null || (object)b == null )
				return false;
			return a.Equals( b );
		}
		public static bool operator !=( XmlConfigRegKey a, XmlConfigRegKey b ) {
			return !( a == b );
		}

		// override object.GetHashCode
		public override int GetHashCode() {
			// This agrees with Equals, since equal keys have Md5Hash values that match ignoring
			// case. Keys with an empty hash all hash to 0.
			return ( this.Md5Hash.IsEmpty() ? 0 : StringComparer.OrdinalIgnoreCase.GetHashCode( this.Md5Hash ) );
		}

		public object Clone() {
			// The existing hash is passed through, so no rehash happens, and the parent fields are
			// set afterwards.
			return new XmlConfigRegKey( this.KeyId, this.KeyPath, this.ValueName, this.Value, this.Md5Hash ) {
				ParentUid = this.ParentUid,
				ParentName = this.ParentName,
				ParentType = this.ParentType
			};
		}

		public override string ToString() {
			// HasValue reports only whether Value is non-empty, without printing the XML text.
			return string.Format( "{{KeyId:{0}, KeyPath:{1}, Name:{2}, HasValue:{3}, Md5Hash:{4}", this.KeyId, this.KeyPath, this.ValueName, !Value.IsEmpty(), this.Md5Hash );
		}
		#endregion
	}
}
