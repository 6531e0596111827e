/*
 * Specializes NetConnection for wireless networks; unless a subkey name is passed, Name derives
 * from the ESSID, e.g. Office becomes Office.ess.
 */
using System;
using System.Drawing.Design;
using System.Windows.Forms.Design;
using Microsoft.Win32;
using Brimelio.Manager.Client;
using Brimelio.Manager.Common;
using Brimelio.Manager.Logging;
using Brimelio.Manager.Toolkit;
using Brimelio.Manager.Toolkit.CustomAttributes;

namespace Brimelio.Manager.Plugins.Linux_v9_Plugin.NetworkConfig {
	[Serializable]
	public class WirelessConnection : NetConnection {

		public override bool Wireless {
			get {
				return true;
			}
		}
		/// <summary>
		/// Reads and writes the shared security string by enum member name; the setter assigns the
		/// field directly and raises no PropertyChanged.
		/// </summary>
		public WirelessSecurity WirelessSecurity {
			get {
				WirelessSecurity val = WirelessSecurity.unsecured;
				EnumHelper.TryParse<WirelessSecurity>(this.security, out val);
				return val;
			}
			set {
				security = value.ToString();
			}
		}

		public WirelessConnection() : base() {}
		public WirelessConnection(int uid) : base(uid) {}
		public WirelessConnection(int uid, string subkeyName) : base(uid, subkeyName) {}
	}
}
