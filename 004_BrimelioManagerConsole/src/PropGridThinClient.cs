/*
 * Presents a ThinClient in a PropertyGrid. Each passthrough hides the base member with `new` and
 * re-exposes it read-only, with a display name and a category. The count of leading tab characters
 * in each category name sets the order of the groups in the grid. Identity (`Equals`, `==`) rests
 * only on a case-insensitive Id. `MemeberwiseEquals` compares nearly every field for change
 * detection. `Clone` makes a shallow copy and then re-applies the writable descriptor values.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Linq;
using System.Net;
using Newtonsoft.Json;
using Brimelio.Manager.Common;
using Brimelio.Manager.Toolkit;

namespace Brimelio.Manager.Console
{
	[Serializable]
	public class PropGridThinClient : ThinClient, ICloneable, IEquatable<PropGridThinClient>
	{
		#region Data Passthroughs

		/// <summary>
		/// Kept out of the grid but still read by `Equals` and `MemeberwiseEquals` to identify the
		/// client.
		/// </summary>
		[Browsable(false)]
		[Category("\t\t\t\t\t\tGeneral")]
		[ReadOnly(true)]
		public new string Id => base.Id;

		[Browsable(true)]
		[Category("\t\t\t\t\t\tGeneral")]
		[ReadOnly(true)]
		public new string Name => base.Name;

		[Browsable(true)]
		[Category("\t\t\t\t\t\tGeneral")]
		[DisplayName("Platform")]
		[ReadOnly(true)]
		public new string PlatformFullName => base.PlatformFullName;

		[Browsable(true)]
		[Category("\t\t\t\t\t\tGeneral")]
		[ReadOnly(true)]
		public new string Model => base.Model;

		[Browsable(true)]
		[Category("\t\t\t\t\t\tGeneral")]
		[ReadOnly(true)]
		public new string VersionString => base.VersionString;

		[Browsable(true)]
		[Category("\t\t\t\t\tTemplate Configuration")]
		[DisplayName("Template Name(s)")]
		[ReadOnly(true)]
		public new string TemplateName => base.TemplateName;

		[Browsable(true)]
		[Category("\t\t\t\t\tTemplate Configuration")]
		[DisplayName("Last Applied Template")]
		[ReadOnly(true)]
		public new string LastAppliedTemplate => base.LastAppliedTemplate;

		[Browsable(true)]
		[Category("\t\t\t\t\tTemplate Configuration")]
		[DisplayName("Date Applied")]
		[ReadOnly(true)]
		public new DateTime? TemplateAppliedDate => base.TemplateAppliedDate;

		[Browsable(true)]
		[Category("\t\t\t\t\tWindows Information")]
		[DisplayName("Windows image version")]
		[ReadOnly(true)]
		public new string ImageVersion => base.ImageVersion;

		[Browsable(true)]
		[Category("\t\t\t\t\tWindows Information")]
		[DisplayName("Active username")]
		[ReadOnly(true)]
		public new string Username => base.Username;

		[Browsable(true)]
		[Category("\t\t\t\t\tWindows Information")]
		[DisplayName("Domain membership")]
		[ReadOnly(true)]
		public new DomainMembership DomainMembership => base.DomainMembership;

		[Browsable(true)]
		[Category("\t\t\t\t\tWindows Information")]
		[ReadOnly(true)]
		public new string DomainName => base.DomainName;

		[Browsable(true)]
		[Category("\t\t\t\t\tWindows Information")]
		[DisplayName("Write filter state")]
		[ReadOnly(true)]
		public new string EWFStateString => base.EWFStateString;
		

		[Browsable(true)]
		[Category("\t\tStatus")]
		[DisplayName("Online")]
		[ReadOnly(true)]
		public new bool Alive => base.Alive;

		[Browsable(true)]
		[Category("\t\tStatus")]
		[DisplayName("Last responded")]
		[ReadOnly(true)]
		public new string TimestampString => base.TimestampString;

		[Browsable(true)]
		[Category("\t\t\t\tNetwork")]
		[DisplayName("MAC address")]
		[ReadOnly(true)]
		public new string MAC => base.MAC;

		[Browsable(true)]
		[Category("\t\t\t\tNetwork")]
		[DisplayName("IP address")]
		[ReadOnly(true)]
		public new string LastIP => base.LastIP;

		[Browsable(true)]
		[Category("\t\t\t\tNetwork")]
		[DisplayName("Private IP address")]
		[ReadOnly(true)]
		public new string PrivateIP => base.PrivateIP;

		[Browsable(true)]
		[Category("\t\t\t\tNetwork")]
		[DisplayName("IP End Point")]
		[ReadOnly(true)]
		public new IPEndPoint IpEndPoint => base.IpEndPoint;

		[Browsable(true)]
		[Category("\t\t\t\tNetwork")]
		[DisplayName("Using WebSocket")]
		[ReadOnly(true)]
		public new bool UsingWsRelay => base.UsingWsRelay;

		[Browsable(true)]
		[Category("\t\t\t\tNetwork")]
		[DisplayName("WS Agent version")]
		[ReadOnly(true)]
		public new string WsAgentVersionString => base.WsAgentVersionString;

		/// <summary>
		/// Still marked read-only, but the grid draws this value through the
		/// `WirelessPropertyGridCheckBox` editor.
		/// </summary>
		[Browsable(true)]
		[Category("\t\t\t\tNetwork")]
		[DisplayName("Wireless enabled")]
		[Editor(typeof(WirelessPropertyGridCheckBox), typeof(UITypeEditor))]
		[ReadOnly(true)]
		public new bool WLAN => base.WLAN;

		[Browsable(true)]
		[Category("\t\t\t\tNetwork")]
		[DisplayName("Wireless MAC address")]
		[ReadOnly(true)]
		public new string WirelessMAC => base.WirelessMAC;

		[Browsable(true)]
		[Category("\t\t\t\tNetwork")]
		[DisplayName("Wireless IP address")]
		[ReadOnly(true)]
		public new string WirelessIP => base.WirelessIP;

		[Browsable(true)]
		[Category("\t\t\t\tNetwork")]
		[DisplayName("Wireless Connected")]
		[ReadOnly(true)]
		public new bool? WirelessConnected => base.WirelessConnected;

		[Browsable(true)]
		[Category("\t\t\tResources")]
		[DisplayName("Drive capacity")]
		[ReadOnly(true)]
		public new string HDDCapString => base.HDDCapString;

		[Browsable(true)]
		[Category("\t\t\tResources")]
		[DisplayName("Drive free space")]
		[ReadOnly(true)]
		public new string HDDFreeString => base.HDDFreeString;

		[Browsable(true)]
		[Category("\t\t\tResources")]
		[DisplayName("RAM")]
		[ReadOnly(true)]
		public new string RAMCapString => base.RAMCapString;

		[Browsable(true)]
		[Category("\t\t\tResources")]
		[DisplayName("RAM free")]
		[ReadOnly(true)]
		public new string RAMFreeString => base.RAMFreeString;

		[Browsable(true)]
		[Category("\t\t\t\t\tWindows Information")]
		[DisplayName("PXE relay enabled")]
		[ReadOnly(true)]
		public new bool PXERelayEnabled => base.PXERelayEnabled;

		[Browsable(true)]
		[Category("\t\t\t\t\tWindows Information")]
		[DisplayName("VNC prompt enabled")]
		[ReadOnly(true)]
		public new bool VNCPromptEnabled => base.VNCPromptEnabled;

		/// <summary>
		/// With no Category attribute, this property falls into the grid's default group instead of
		/// a tab-ordered one.
		/// </summary>
		[Browsable(true)]
		[DisplayName("Registration Code")]
		[ReadOnly(true)]
		public new string RegistrationCode => base.RegistrationCode;
		#endregion

		/// <summary>
		/// Left writable so the multiline editor can open. The setter is empty, so any value
		/// assigned from the grid is dropped and the getter rebuilds the text from `base.Templates`
		/// on every read.
		/// </summary>
		[Browsable(true)]
		[DisplayName("Applied Templates")]
		[Editor(typeof(System.ComponentModel.Design.MultilineStringEditor), typeof(UITypeEditor))]
		public string AppliedTemplates
		{
			get
			{
				var templatesInfo = base.Templates;
				// A null or empty template list yields an empty string, not null.
				if (templatesInfo != null && templatesInfo.Count > 0)
				{
					// Each template becomes "Name [AppliedDateTime]" on its own line. Templates A
					// and B give "A [date]\r\nB [date]", in list order.
					return string.Join("\r\n",
						templatesInfo.Select(t => string.Format("{0} [{1}]", t.Name, t.AppliedDateTime)));
				}
				return "";
			}
			set
			{

			}
		}

		/// <summary>
		/// Like `RegistrationCode`, this has no category and shows in the default group.
		/// </summary>
		[Browsable(true)]
		[DisplayName("Tag")]
		[ReadOnly(true)]
		public new string Tag => base.Tag;


		public PropGridThinClient()
		{
			
		}

		/// <summary>
		/// Passes the id straight to the ThinClient constructor.
		/// </summary>
		public PropGridThinClient(string id) : base(id)
		{

		}

		/// <summary>
		/// Builds the grid view from an existing ThinClient through the base copy constructor.
		/// </summary>
		public PropGridThinClient(ThinClient tc) : base(tc)
		{
			
		}

		public Object Clone()
		{
			// `MemberwiseClone` copies fields shallowly, so reference-type fields still point at
			// the same objects as the original.
			PropGridThinClient result = (PropGridThinClient) this.MemberwiseClone();

			PropertyDescriptorCollection properties = TypeDescriptor.GetProperties(this);
			foreach (PropertyDescriptor prop in properties)
			{
				// Read-only descriptors are skipped because `SetValue` on them cannot store a
				// value. Only writable ones are copied across again.
				if (!prop.IsReadOnly)
				{
					prop.SetValue(result, prop.GetValue(this));
				}
			}

			return result;
		}

		public bool MemeberwiseEquals(PropGridThinClient other)
		{
			// A null argument counts as different.
			if (other == null)
				return false;

			// String fields compare case-insensitively through `EqualsIgnoreCase`; value fields
			// use `==`. `IpEndPoint` uses `ReferenceEquals`, so two clients holding separate but
			// equal endpoint objects compare as not equal.
			return Id.EqualsIgnoreCase(other.Id) &&
				   Name.EqualsIgnoreCase(other.Name) &&
				   Platform == other.Platform &&
				   Model.EqualsIgnoreCase(other.Model) &&
				   AgentType == other.AgentType &&
				   VersionString.EqualsIgnoreCase(other.VersionString) &&
				   GroupId == other.GroupId &&
				   GroupName.EqualsIgnoreCase(other.GroupName) &&
				   TemplateName.EqualsIgnoreCase(other.TemplateName) &&
				   TemplateAppliedDate == other.TemplateAppliedDate &&
				   ImageVersion.EqualsIgnoreCase(other.ImageVersion) &&
				   WindowsVersion == other.WindowsVersion &&
				   DomainMembership == other.DomainMembership &&
				   DomainName.EqualsIgnoreCase(other.DomainName) &&
				   EWFState == other.EWFState &&
				   Authorized == other.Authorized &&
				   FtTimestamp == other.FtTimestamp &&
				   MAC.EqualsIgnoreCase(other.MAC) &&
				   IP.EqualsIgnoreCase(other.IP) &&
				   LastIP.EqualsIgnoreCase(other.LastIP) &&
				   PrivateIP.EqualsIgnoreCase(other.PrivateIP) &&
				   ReferenceEquals(IpEndPoint, other.IpEndPoint) &&
				   UsingWsRelay == other.UsingWsRelay &&
				   WsAgentVersionString.EqualsIgnoreCase(other.WsAgentVersionString) &&
				   WLAN == other.WLAN &&
				   HDDCap == other.HDDCap &&
				   RAMCap == other.RAMCap &&
				   PXERelayEnabled == other.PXERelayEnabled &&
				   VNCPromptEnabled == other.VNCPromptEnabled &&
				   RegistrationCode.EqualsIgnoreCase(other.RegistrationCode) &&
				   Tag.EqualsIgnoreCase(other.Tag) &&
				   Comment.EqualsIgnoreCase(other.Comment);
		}

		public override bool Equals(object obj)
		{
			// Null or any non-ThinClient object gives false. Any ThinClient is accepted, not only
			// this subclass.
			return obj is ThinClient && this.Equals(obj as ThinClient);
		}

		public bool Equals(PropGridThinClient other)
		{
			if (other == null)
				return false;

			// Only the Id decides identity, so "ab12" and "AB12" are the same client even if every
			// other field differs.
			return Id.EqualsIgnoreCase(other.Id);
		}

		/// <summary>
		/// The casts to object in the body keep the null checks from calling this operator again.
		/// </summary>
		public static bool operator ==(PropGridThinClient a, PropGridThinClient b)
		{
			// If both are null, or both are same instance, return true.
			if (ReferenceEquals(a, b))
			{
				return true;
			}

			// If one is null, but not both, return false.
			if (((object)a == null) || ((object)b == null))
			{
				return false;
			}

			// Return true if the ids match:
			return a.Equals(b);
		}

		public static bool operator !=(PropGridThinClient a, PropGridThinClient b)
		{
			return !(a == b);
		}

		public override int GetHashCode()
		{
			// Hashing is left to ThinClient.
			return base.GetHashCode();
		}


		public override string ToString()
		{
			return $"\"{this.name}\" ({this.id}), {this.lastIp}";
		}
	}
}
