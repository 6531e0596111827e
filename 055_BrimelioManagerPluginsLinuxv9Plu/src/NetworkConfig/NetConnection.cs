/*
 * Models one network connection whose settings are held as strings and copied to and from a
 * registry subkey through RemotingClient. Save and LoadFromSubkey walk every property tagged with
 * RegistryValueInfo via TypeDescriptor and convert by property type, so a new persisted setting
 * needs a tagged property plus a backing field. Certificate and credential values are stored
 * encoded; the Plain wrappers decode them and treat the literal none as empty. Most setters raise
 * PropertyChanged only on a real change, and Equals compares stored setting values rather than
 * identity.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.Linq;
using System.Windows.Forms.Design;
using Microsoft.Win32;
using Brimelio.Manager.Client;
using Brimelio.Manager.Common;
using Brimelio.Manager.Logging;
using Brimelio.Manager.Toolkit;
using Brimelio.Manager.Toolkit.CustomAttributes;

namespace Brimelio.Manager.Plugins.Linux_v9_Plugin.NetworkConfig {
	/// <summary>
	/// Abstract only because Wireless has no default; WiredConnection fixes it to false and
	/// WirelessConnection to true.
	/// </summary>
	[Serializable]
	public abstract class NetConnection : ICloneable, IEquatable<NetConnection>, INotifyPropertyChanged {
		//! Reg values.
		public const string TKIP = "TKIP";
		public const string CCMP = "CCMP";
		public const string WIRED_NAME = "wiredeth";
		public const string LOCAL_AREA = "Local Area";
		public const string WIRELESS_EXTENSION = ".ess";
		public const string NONE = "none";
		public const string UNSECURED = "unsecured";
		public const string SPEED_AND_DUPLEX = "Speed & Duplex";
		/// <summary>
		/// Choices offered for Encryption; CCMP is also the starting value of the encryption field.
		/// </summary>
		public static readonly List<string> EncryptionType = new List<string> { TKIP, CCMP };
		public static readonly KeyValuePair<string, string> AutomaticPAC = new KeyValuePair<string, string>("Automatic", "automatic");

		public event PropertyChangedEventHandler PropertyChanged;

		//! Properties.
		public int UID { get; set; }
		public abstract bool Wireless { get; }
		public virtual string DisplayName {
			get {
				return this.Essid;
			}
		}
		/// <summary>
		/// Registry subkey name used by Save and Load. With no explicit name it falls back to the
		/// ESSID plus the .ess suffix, e.g. essid Office gives Office.ess; WiredConnection sets a
		/// fixed name so the fallback does not apply there.
		/// </summary>
		public string Name {
			get {
				if (String.IsNullOrEmpty(this.name)) {
					return this.essid + WIRELESS_EXTENSION;
				}

				return this.name;
			}
		}

		/// <summary>
		/// Path-style entry built from Name, e.g. network/Office.ess for an ESSID of Office with no
		/// explicit name.
		/// </summary>
		public string ManifestEntry {
			get {
				if (String.IsNullOrEmpty(this.Name)) {
					return String.Empty;
				}

				return String.Format("{0}/{1}", "network", this.Name);
			}
		}

		public bool IsDefault { get; set; }

		/// <summary>
		/// Picks one of four icons: wireless adds 2 and default adds 1, so wired is 0, wired
		/// default 1, wireless 2 and wireless default 3.
		/// </summary>
		public int ImageIndex {
			get {
				return (this.Wireless ? 2 : 0) + (this.IsDefault ? 1 : 0);
			}
		}

		[RegistryValueInfo("essid", ValueKind = RegistryValueKind.String)]
		public string Essid {
			get {
				return this.essid;
			}
			set {
				// Comparing first keeps PropertyChanged from firing on assignments that change
				// nothing; the other notifying setters follow the same pattern.
				if (this.essid != value) {
					this.essid = value;
					this.OnPropertyChanged("Essid");
				}
			}
		}
		/// <summary>
		/// A bool persisted as text: Save writes it with ConfigBool.ToLowerString because its
		/// ValueKind is not DWord, and LoadFromSubkey reads it back through RegistryValue.Boolean.
		/// </summary>
		[RegistryValueInfo("broadcast_ssid", ValueKind = RegistryValueKind.String)]
		public bool UseBroadcastSsid {
			get {
				return this.useBroadcastSsid;
			}
			set {
				if (this.useBroadcastSsid != value) {
					this.useBroadcastSsid = value;
					this.OnPropertyChanged("UseBroadcastSsid");
				}
			}
		}
		/// <summary>
		/// Holds the encoded form exactly as stored in the registry and raises no PropertyChanged,
		/// so bindings should use PlainCACert; CLCert, Identity, Key and Password use the same
		/// raw-plus-Plain split.
		/// </summary>
		[RegistryValueInfo("cacert", ValueKind = RegistryValueKind.String)]
		public string CACert {
			get {
				return this.cacert;
			}
			set {
				this.cacert = value;
			}
		}
		/// <summary>
		/// Decoded view of CACert. Save writes an encoded none when the raw value is empty, so
		/// mapping none back to an empty string here makes a saved and reloaded empty certificate
		/// read the same as an unset one.
		/// </summary>
		public string PlainCACert {
			get {
				var val = ObderenStringBlur.Decode(this.cacert);
				if (NONE.EqualsIgnoreCase(val)) {
					return String.Empty;
				}
				return val;
			}
			set {
				// Empty and none both collapse to an empty raw value, which Save later turns into
				// encoded none; this branch raises the event even when the value was already
				// empty.
				if (String.IsNullOrEmpty(value) || NONE.EqualsIgnoreCase(value)) {
					this.cacert = String.Empty;
					this.OnPropertyChanged("PlainCACert");
					return;
				}

				// Compares against the decoded current value, so entering the same text again
				// neither re-encodes nor raises the event.
				if (this.PlainCACert != value) {
					this.cacert = ObderenStringBlur.Encode(value);
					this.OnPropertyChanged("PlainCACert");
				}
			}
		}
		[RegistryValueInfo("clcert", ValueKind = RegistryValueKind.String)]
		public string CLCert {
			get {
				return this.clcert;
			}
			set {
				this.clcert = value;
			}
		}
		public string PlainCLCert {
			get {
				var val = ObderenStringBlur.Decode(this.clcert);
				if (NONE.EqualsIgnoreCase(val)) {
					return String.Empty;
				}
				return val;
			}
			set {
				if (String.IsNullOrEmpty(value) || NONE.EqualsIgnoreCase(value)) {
					this.clcert = String.Empty;
					this.OnPropertyChanged("PlainCLCert");
					return;
				}

				if (this.PlainCLCert != value) {
					this.clcert = ObderenStringBlur.Encode(value);
					this.OnPropertyChanged("PlainCLCert");
				}
			}
		}
		[RegistryValueInfo("dns1", ValueKind = RegistryValueKind.String)]
		public string DNS1 {
			get {
				return this.dns1;
			}
			set {
				if (this.dns1 != value) {
					this.dns1 = value;
					this.OnPropertyChanged("DNS1");
				}
			}
		}
		[RegistryValueInfo("dns2", ValueKind = RegistryValueKind.String)]
		public string DNS2 {
			get {
				return this.dns2;
			}
			set {
				if (this.dns2 != value) {
					this.dns2 = value;
					this.OnPropertyChanged("DNS2");
				}
			}
		}
		[RegistryValueInfo("encryption", ValueKind = RegistryValueKind.String)]
		public string Encryption {
			get {
				return this.encryption;
			}
			set {
				if (this.encryption != value) {
					this.encryption = value;
					this.OnPropertyChanged("Encryption");
				}
			}
		}
        [RegistryValueInfo("gateway", ValueKind = RegistryValueKind.String)]
		public string Gateway {
			get {
				return this.gateway;
			}
			set {
				if (this.gateway != value) {
					this.gateway = value;
					this.OnPropertyChanged("Gateway");
				}
			}
		}
		[RegistryValueInfo("hosts", ValueKind = RegistryValueKind.String)]
		public string Hosts {
			get {
				return this.hosts;
			}
			set {
				if (this.hosts != value) {
					this.hosts = value;
					this.OnPropertyChanged("Hosts");
				}
			}
		}
		/// <summary>
		/// Splits the stored hosts text on both newlines and commas and drops empty pieces, so a
		/// newline b comma comma c yields a, b and c; null or empty storage gives an empty array.
		/// </summary>
		public string[] HostEntries {
			get {
				try {
					if (!String.IsNullOrEmpty(this.hosts)) {
						var hostArray = this.hosts.Split(new[] { '\n', ',' }, StringSplitOptions.RemoveEmptyEntries);
						return hostArray;
					}
				} catch {}
				return new string[0];
			}
			// Writes back through StringJoin with a comma, so newline-separated entries come back
			// comma-separated; unlike Hosts, this setter raises no PropertyChanged.
			set {
				if (value != null && value.Count() > 0) {
					this.hosts = value.StringJoin(",");
				}
				else {
					this.hosts = String.Empty;
				}
			}
		}
		/// <summary>
		/// WiredConnection keeps its link speed in this slot as an enum description string.
		/// </summary>
		[RegistryValueInfo("hwprop_0", ValueKind = RegistryValueKind.String)]
		public string HwProp_0 {
			get {
				return this.hwprop_0;
			}
			set {
				if (this.hwprop_0 != value) {
					this.hwprop_0 = value;
					this.OnPropertyChanged("HwProp_0");
				}
			}
		}
		[RegistryValueInfo("hwprop_1", ValueKind = RegistryValueKind.String)]
		public string HwProp_1 {
			get {
				return this.hwprop_1;
			}
			set {
				if (this.hwprop_1 != value) {
					this.hwprop_1 = value;
					this.OnPropertyChanged("HwProp_1");
				}
			}
		}
		[RegistryValueInfo("hwprop_2", ValueKind = RegistryValueKind.String)]
		public string HwProp_2 {
			get {
				return this.hwprop_2;
			}
			set {
				if (this.hwprop_2 != value) {
					this.hwprop_2 = value;
					this.OnPropertyChanged("HwProp_2");
				}
			}
		}
		[RegistryValueInfo("hwprop_3", ValueKind = RegistryValueKind.String)]
		public string HwProp_3 {
			get {
				return this.hwprop_3;
			}
			set {
				if (this.hwprop_3 != value) {
					this.hwprop_3 = value;
					this.OnPropertyChanged("HwProp_3");
				}
			}
		}
		[RegistryValueInfo("hwprop_4", ValueKind = RegistryValueKind.String)]
		public string HwProp_4 {
			get {
				return this.hwprop_4;
			}
			set {
				if (this.hwprop_4 != value) {
					this.hwprop_4 = value;
					this.OnPropertyChanged("HwProp_4");
				}
			}
		}
		[RegistryValueInfo("hwprop_5", ValueKind = RegistryValueKind.String)]
		public string HwProp_5 {
			get {
				return this.hwprop_5;
			}
			set {
				if (this.hwprop_5 != value) {
					this.hwprop_5 = value;
					this.OnPropertyChanged("HwProp_5");
				}
			}
		}
		[RegistryValueInfo("hwprop_6", ValueKind = RegistryValueKind.String)]
		public string HwProp_6 {
			get {
				return this.hwprop_6;
			}
			set {
				if (this.hwprop_6 != value) {
					this.hwprop_6 = value;
					this.OnPropertyChanged("HwProp_6");
				}
			}
		}
		[RegistryValueInfo("hwprop_7", ValueKind = RegistryValueKind.String)]
		public string HwProp_7 {
			get {
				return this.hwprop_7;
			}
			set {
				if (this.hwprop_7 != value) {
					this.hwprop_7 = value;
					this.OnPropertyChanged("HwProp_7");
				}
			}
		}
		[RegistryValueInfo("identity", ValueKind = RegistryValueKind.String)]
		public string Identity {
			get {
				return this.identity;
			}
			set {
				this.identity = value;
			}
		}
		public string PlainIdentity {
			get {
				var val = ObderenStringBlur.Decode(this.identity);
				if (NONE.EqualsIgnoreCase(val)) {
					return String.Empty;
				}
				return val;
			}
			set {
				if (String.IsNullOrEmpty(value) || NONE.EqualsIgnoreCase(value)) {
					this.identity = String.Empty;
					this.OnPropertyChanged("PlainIdentity");
					return;
				}

				if (this.PlainIdentity != value) {
					this.identity = ObderenStringBlur.Encode(value);
					this.OnPropertyChanged("PlainIdentity");
				}
			}
		}
		[RegistryValueInfo("ip", ValueKind = RegistryValueKind.String)]
		public string IpAddress {
			get {
				return this.ip;
			}
			set {
				if (this.ip != value) {
					this.ip = value;
					this.OnPropertyChanged("IpAddress");
				}
			}
		}
		[RegistryValueInfo("key", ValueKind = RegistryValueKind.String)]
		public string Key {
			get {
				return this.key;
			}
			set {
				this.key = value;
			}
		}
		public string PlainKey {
			get {
				var val = ObderenStringBlur.Decode(this.key);
				if (NONE.EqualsIgnoreCase(val)) {
					return String.Empty;
				}
				return val;
			}
			set {
				if (String.IsNullOrEmpty(value) || NONE.EqualsIgnoreCase(value)) {
					this.key = String.Empty;
					this.OnPropertyChanged("PlainKey");
					return;
				}

				if (this.PlainKey != value) {
					this.key = ObderenStringBlur.Encode(value);
					this.OnPropertyChanged("PlainKey");
				}
			}
		}
		[RegistryValueInfo("netmask", ValueKind = RegistryValueKind.String)]
		public string NetMask {
			get {
				return this.netmask;
			}
			set {
				if (this.netmask != value) {
					this.netmask = value;
					this.OnPropertyChanged("NetMask");
				}
			}
		}
		[RegistryValueInfo("password", ValueKind = RegistryValueKind.String)]
		public string Password {
			get {
				return this.password;
			}
			set {
				this.password = value;
			}
		}
		public string PlainPassword {
			get {
				var val = ObderenStringBlur.Decode(this.password);
				if (NONE.EqualsIgnoreCase(val)) {
					return String.Empty;
				}
				return val;
			}
			set {
				if (String.IsNullOrEmpty(value) || NONE.EqualsIgnoreCase(value)) {
					this.password = String.Empty;
					this.OnPropertyChanged("PlainPassword");
					return;
				}

				if (this.PlainPassword != value) {
					this.password = ObderenStringBlur.Encode(value);
					this.OnPropertyChanged("PlainPassword");
				}
			}
		}
		/// <summary>
		/// Plain text here; WiredConnection and WirelessConnection each read it as their own
		/// security enum by member name.
		/// </summary>
		[RegistryValueInfo("security", ValueKind= RegistryValueKind.String)]
		public string Security {
			get {
				return this.security;
			}
			set {
				if (this.security != value) {
					this.security = value;
					this.OnPropertyChanged("Security");
				}
			}
		}
		[RegistryValueInfo("static_dns", ValueKind = RegistryValueKind.String)]
		public bool UseStaticDns {
			get {
				return this.useStaticDns;
			}
			set {
				if (this.useStaticDns != value) {
					this.useStaticDns = value;
					this.OnPropertyChanged("UseStaticDns");
				}
			}
		}
		[RegistryValueInfo("static_ip", ValueKind = RegistryValueKind.String)]
		public bool UseStaticIp {
			get {
				return this.useStaticIp;
			}
			set {
				if (this.useStaticIp != value) {
					this.useStaticIp = value;
					this.OnPropertyChanged("UseStaticIp");
				}
			}
		}

		/// <summary>
		/// Fields are protected so subclasses can assign them directly, which bypasses change
		/// notification; an empty name makes Name fall back to the ESSID-based form.
		/// </summary>
		protected string name = "";
		protected string essid = "";
		protected bool useBroadcastSsid = true;
		protected string cacert = "";
		protected string clcert = "";
		protected string dns1 = "";
		protected string dns2 = "";
		/// <summary>
		/// Starts as CCMP, one of the two EncryptionType entries.
		/// </summary>
		protected string encryption = CCMP;
		protected string gateway = "";
		protected string hosts = "";
		protected string hwprop_0 = "";
		protected string hwprop_1 = "";
		protected string hwprop_2 = "";
		protected string hwprop_3 = "";
		protected string hwprop_4 = "";
		protected string hwprop_5 = "";
		protected string hwprop_6 = "";
		protected string hwprop_7 = "";
		protected string identity = "";
		protected string ip = "";
		protected string key = "";
		protected string netmask = "";
		protected string password = "";
		protected string security = "";
		protected bool useStaticDns = false;
		protected bool useStaticIp = false;

		//! Constructors.
		public NetConnection() {
			// The chained assignment passes none to both setters, which store empty raw values;
			// Save later writes encoded none for them.
			this.PlainCACert = this.PlainCLCert = NONE;
		}
		/// <summary>
		/// Does not chain to the parameterless constructor, so the certificate setters are not run;
		/// the field initializers already leave both empty.
		/// </summary>
		public NetConnection(int uid) {
			this.UID = uid;
		}
		/// <summary>
		/// Chains to the parameterless constructor, then sets an explicit subkey name so Name no
		/// longer derives from the ESSID.
		/// </summary>
		public NetConnection(int uid, string subkeyName) : this() {
			this.UID = uid;
			this.name = subkeyName;
		}

		//! Reg
		public virtual bool Save(int parentKeyId) {
			var remoting = RemotingClient.Instance;
			var thisKeyId = -1;
			RegistryValueInfoAttribute regInfo = null;
			object propVal = null;

			// Empty certificates are stored as encoded none rather than as an empty value; this
			// changes this instance, so after Save CACert and CLCert are no longer empty, which
			// also affects Equals against an unsaved copy.
			if (String.IsNullOrEmpty(this.CACert)) {
				this.CACert = ObderenStringBlur.Encode(NONE);
			}
			if (String.IsNullOrEmpty(this.CLCert)) {
				this.CLCert = ObderenStringBlur.Encode(NONE);
			}

			try {
				//! Recreate the sub-key
				remoting.Reg_DeleteSubKey(parentKeyId, this.Name);
				if (0 >= (thisKeyId = remoting.Reg_CreateKey(parentKeyId, this.Name))) {
					return false;
				}

				//! Write properties that have a RegistryValueInfoAttribute to reg
				foreach (PropertyDescriptor pd in TypeDescriptor.GetProperties(this)) {
					if ((regInfo = (RegistryValueInfoAttribute) pd.Attributes[typeof(RegistryValueInfoAttribute)]) != null) {
						if ((propVal = pd.GetValue(this)) != null) {
							// Every scalar is written as a String value; ValueKind only chooses
							// the text form, ConfigBool.ToIntString for DWord and
							// ConfigBool.ToLowerString otherwise.
							if (pd.PropertyType == typeof(bool)) {
                                if(regInfo.ValueKind == RegistryValueKind.DWord) {
									remoting.Reg_SetValue(thisKeyId, RegistryValueKind.String, regInfo.ValueName, ConfigBool.ToIntString((bool) propVal));
								}
								else {
									remoting.Reg_SetValue(thisKeyId, RegistryValueKind.String, regInfo.ValueName, ConfigBool.ToLowerString((bool) propVal));
								}
							}
							else if (pd.PropertyType == typeof(int)) {
								remoting.Reg_SetValue(thisKeyId, RegistryValueKind.String, regInfo.ValueName, ((int) propVal).ToString());
							}
							else if (pd.PropertyType.BaseType == typeof(Enum)) {
								if (regInfo.EnumAsInt32 || regInfo.ValueKind == RegistryValueKind.DWord) {
									remoting.Reg_SetValue(thisKeyId, RegistryValueKind.String, regInfo.ValueName, ((int) propVal).ToString());
								}
								else {//! If not int32, default to string.
									remoting.Reg_SetValue(thisKeyId, RegistryValueKind.String, regInfo.ValueName, propVal.ToString());
								}
							}
							else if (pd.PropertyType == typeof(string)) {
								remoting.Reg_SetValue(thisKeyId, RegistryValueKind.String, regInfo.ValueName, propVal as string);
							}
							else if (pd.PropertyType == typeof(List<string>)) {
								var regVal = new RegistryValue();
								regVal.MultiString = (propVal as List<string>).ToArray();
								remoting.Reg_SetValue(thisKeyId, RegistryValueKind.MultiString, regInfo.ValueName, regVal.Value);
							}
						}
					}
				}

				return true;
			} catch(Exception ex) {
				ConsoleLog.LogException(ex, true);
			}
			return false;
		}

		/// <summary>
		/// Fills every writable tagged property from an already opened key, converting by property
		/// type to mirror Save; read-only properties are skipped even when tagged. The first
		/// exception stops the loop and returns false, and properties set before it keep their new
		/// values.
		/// </summary>
		public virtual bool LoadFromSubkey(int keyId) {
			var remoting = RemotingClient.Instance;
			RegistryValueInfoAttribute regInfo = null;
			RegistryValue regValue = null;

			try {
				//! Read properties that have a RegistryValueInfoAttribute from reg
				foreach(PropertyDescriptor pd in TypeDescriptor.GetProperties(this)) {
					if (!pd.IsReadOnly) {
						if ((regInfo = pd.Attributes[typeof(RegistryValueInfoAttribute)] as RegistryValueInfoAttribute) != null) {
							regValue = remoting.Reg_GetValue(keyId, regInfo.ValueName);
							if (pd.PropertyType == typeof(bool)) {
								// Setting through the descriptor runs the public setters, so the
								// notifying properties raise PropertyChanged as values load.
								pd.SetValue(this, regValue.Boolean);
							}
							else if (pd.PropertyType == typeof(int)) {
								pd.SetValue(this, regValue.DWord);
							}
							else if (pd.PropertyType.BaseType == typeof(Enum)) {
								pd.SetValue(this, Enum.Parse(pd.PropertyType, regValue.String, true));
							}
							else if (pd.PropertyType == typeof(string)) {
								pd.SetValue(this, regValue.String);
							}
							else if (pd.PropertyType == typeof(List<string>)) {
								pd.SetValue(this, new List<string>(regValue.MultiString));
							}
						}
					}
				}
				return true;
			}
			catch(Exception ex) {
				ConsoleLog.LogException(ex, true);
			}
			return false;
		}
		/// <summary>
		/// Opens the subkey named Name under parentKeyId and delegates to LoadFromSubkey; a key id
		/// of zero or below returns false without logging anything.
		/// </summary>
		public virtual bool Load(int parentKeyId) {
			var remoting = RemotingClient.Instance;
			var keyId = -1;

			try {
				//! Open the sub-key
				if (0 < (keyId = remoting.Reg_OpenKey(parentKeyId, this.Name, false))) {
					return this.LoadFromSubkey(keyId);
				}
			} catch(Exception ex) {
				ConsoleLog.LogException(ex, true);
			}
			return false;
		}

		//! Decorated Object class
		public object Clone() {
			return this.MemberwiseClone();
		}

		public override bool Equals(object obj) {
			return obj is NetConnection && this.Equals(obj as NetConnection);
		}
		/// <summary>
		/// Compares stored setting values, encoded forms included, but not UID, name or IsDefault,
		/// so connections saved under different keys can be equal. The null test goes through the
		/// overloaded operator, which answers from ReferenceEquals before calling Equals, so it
		/// does not recurse.
		/// </summary>
		public bool Equals(NetConnection other) {
			if (other == (NetConnection)null) {
				return false;
			}

			return this.Essid == other.Essid
				&& this.UseBroadcastSsid == other.UseBroadcastSsid
				&& this.CACert == other.CACert
				&& this.CLCert == other.CLCert
				&& this.DNS1 == other.DNS1
				&& this.DNS2 == other.DNS2
				&& this.Encryption == other.Encryption
				&& this.Gateway == other.Gateway
				&& this.Hosts == other.Hosts
				&& this.HwProp_0 == other.HwProp_0
				&& this.HwProp_1 == other.HwProp_1
				&& this.HwProp_2 == other.HwProp_2
				&& this.HwProp_3 == other.HwProp_3
				&& this.HwProp_4 == other.HwProp_4
				&& this.HwProp_5 == other.HwProp_5
				&& this.HwProp_6 == other.HwProp_6
				&& this.HwProp_7 == other.HwProp_7
				&& this.Identity == other.Identity
				&& this.IpAddress == other.IpAddress
				&& this.Key == other.Key
				&& this.NetMask == other.NetMask
				&& this.Password == other.Password
				&& this.Security == other.Security
				&&this.UseStaticDns == other.UseStaticDns
				&& this.UseStaticIp == other.UseStaticIp;
		}
		/// <summary>
		/// Checks identity and null before delegating, so null == null is true and a null on only
		/// one side is false.
		/// </summary>
		public static bool operator==(NetConnection a, NetConnection b) {
			if (Object.ReferenceEquals(a, b)) {
				return true;
			}

			if (Object.ReferenceEquals(a, null) || Object.ReferenceEquals(b, null)) {
				return false;
			}

			return a.Equals(b);
		}

		public static bool operator!=(NetConnection a, NetConnection b) {
			return !(a == b);
		}

		// Create the OnPropertyChanged method to raise the event
		protected void OnPropertyChanged(string name) {
			// Copying to a local keeps a handler removed between the check and the call from
			// causing a null invocation.
			PropertyChangedEventHandler handler = PropertyChanged;
			if (handler != null) {
				handler(this, new PropertyChangedEventArgs(name));
			}
		}

		public override int GetHashCode() {
			return base.GetHashCode();
		}

		/// <summary>
		/// Shows display and subkey name, e.g. "Office" (Office.ess) for a wireless connection with
		/// no explicit name.
		/// </summary>
		public override string ToString() {
			return String.Format("\"{0}\" ({1})", this.DisplayName, this.Name);
		}
	}
}
