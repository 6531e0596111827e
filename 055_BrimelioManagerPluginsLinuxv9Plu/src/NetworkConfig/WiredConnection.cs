/*
 * Specializes NetConnection for the wired link: it fixes the subkey name to wiredeth, always shows
 * Local Area, and maps link speed and security onto enums stored in the base class's generic
 * string fields hwprop_0 and security.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms.Design;
using Microsoft.Win32;
using Brimelio.Manager.Client;
using Brimelio.Manager.Common;
using Brimelio.Manager.Logging;
using Brimelio.Manager.Toolkit;
using Brimelio.Manager.Toolkit.CustomAttributes;
using static Brimelio.Manager.Toolkit.EnumHelper;

namespace Brimelio.Manager.Plugins.Linux_v9_Plugin.NetworkConfig {
	[Serializable]
	public class WiredConnection : NetConnection {

		public override string DisplayName {
			get {
				return LOCAL_AREA;
			}
		}
		public override bool Wireless {
			get {
				return false;
			}
		}

		/// <summary>
		/// Stored as the enum description in hwprop_0, which Save persists as HwProp_0; empty
		/// storage reads as Auto.
		/// </summary>
		public SpeedAndDuplex LinkSpeed {
			get {
				if (String.IsNullOrEmpty(this.hwprop_0)) {
					return SpeedAndDuplex.Auto;
				}
				return EnumHelper.Parse<SpeedAndDuplex>(this.hwprop_0);
			}
			set {
				if (this.hwprop_0 != EnumHelper.GetDescription(value)) {
					this.hwprop_0 = EnumHelper.GetDescription(value);
					this.OnPropertyChanged("LinkSpeed");
				}
			}
		}
		/// <summary>
		/// Parsed by name from the shared security string; the setter writes the field directly, so
		/// no PropertyChanged is raised.
		/// </summary>
		public WiredSecurity WireSecurity {
			get {
				WiredSecurity val = WiredSecurity.unsecured;
				EnumHelper.TryParse<WiredSecurity>(this.security, out val);
				return val;
			}
			set {
				security = value.ToString();
			}
		}

		public WiredConnection()
			: base() {
			this.name = WIRED_NAME;
		}
		public WiredConnection(int uid)
			: base(uid) {
			this.name = WIRED_NAME;
		}
	}
}
