namespace Brimelio.Manager.Plugins.HorizonViewPlugin
{
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Diagnostics.CodeAnalysis;
	using System.IO;

	using Microsoft.Win32;

	using Brimelio.Manager.Client;
	using Brimelio.Manager.Common;
	using Brimelio.Manager.Logging;
	using Brimelio.Manager.Toolkit.CustomAttributes;

	/// <summary>
	/// Implementation class for a VMware Horizon View Client policies within an external plug-in.
	/// </summary>
	[Serializable]
	public class HorizonClientPolicies : HorizonSettingsBase, IEquatable<HorizonClientPolicies>
	{
		/// <summary>
		/// Provides a textual description for this service connection type.
		/// </summary>
		public const string Description = "VMware Horizon View Client Policies";

		/// <summary>
		/// Constructor.
		/// </summary>
		public HorizonClientPolicies()
			: base()
		{
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="uid">The user or group ID.</param>
		public HorizonClientPolicies(int uid)
			: base()
		{
			// Loads from the database at construction; if the base load fails, the nested settings
			// objects keep their field defaults and the result is not reported to the caller.
			this.Load(uid);
		}

		//------------------------------------------------------------------------------
		#region Client Configuration properties

		/// <summary>
		/// Gets the base policy key.
		/// </summary>
		[Browsable(false)]
		[ReadOnly(true)]
		public override string KeyPath
		{
			get
			{
				// Only the client policies key is named here; the nested settings objects hold
				// their own keys and are loaded and saved through their own objects.
				return HorizonClientPolicies.VdmClientPoliciesKey;
			}
		}


		/// <summary>
		/// Gets or sets a value indicating whether the time zone forwarding is disabled.
		/// </summary>
		[Category("Client Configuration")]
		[RegistryValueInfo("DisableTimeZoneForwarding")]
		[DisplayName("Disable time zone forwarding")]
		[Description("Determines if the time zone of the View desktop is synchronized with that of the connected client. When enabled, this property will only apply if the Disable Time Zone Synchronization property of the View Agent Configuration policy is not set to disabled.\r\n\r\nThis property is disabled by default.")]
		[DefaultValue(false)]
		[Browsable(true)]
		public bool DisableTimeZoneForwarding { get; set; }

		/// <summary>
		/// The tunnel proxy bypass address list.
		/// </summary>
		protected string tunnelProxyBypass = "";
		/// <summary>
		/// Gets or sets the address list of HTTP servers with which tunneled connections are allowed to bypass the proxy.
		/// </summary>
		[Category("Client Configuration")]
		[RegistryValueInfo("TunnelProxyBypass")]
		[DisplayName("Tunnel proxy bypass address list")]
		[Description("Do not use proxy server for tunnel addresses beginning with specified string, use semicolon (;) to separate entries.")]
		[DefaultValue("")]
		[Browsable(true)]
		public string TunnelProxyBypass
		{
			get
			{
				return this.tunnelProxyBypass;
			}
			set
			{
				this.tunnelProxyBypass = value;
			}
		}


		/// <summary>
		/// Gets or sets a value indicating whether to use a proxy.pac file.
		/// </summary>
		[Category("Client Configuration")]
		[RegistryValueInfo("UseProxyDotPacFile")]
		[DisplayName("Determines if the VMware View Client should use proxy.pac file [Deprecated]")]
		[Description("This policy is deprecated and is only respected by View 4.x clients and earlier. View 5.0 clients and later automatically use a proxy.pac file if Windows is configured to use it.\r\n\r\nA proxy.pac file defines how web browsers and other user agents can automatically choose the appropriate proxy server for fetching a given URL. If proxy.pac file is used on a multi-core machine, on some rare occasions, WININET used by VMware View Client 4.x and earlier to find the proxy server information might crash. If WININET crashes on your machine, do not use this property. This property is disabled by default.")]
		[DefaultValue(false)]
		[Browsable(true)]
		public bool UseProxyDotPacFile { get; set; }

		/// <summary>
		/// The URL that helps documentation.
		/// </summary>
		protected string helpURL = "";
		/// <summary>
		/// Gets or sets the URL from which View Client can retrieve help pages.
		/// </summary>
		[Category("Client Configuration")]
		[RegistryValueInfo("HelpURL")]
		[DisplayName("URL for View Client online help")]
		[Description("Specifies an alternate URL from which View Client can retrieve help pages. This property is intended for use in environments that do not possess Internet access and can therefore not retrieve the remotely-hosted help system.")]
		[DefaultValue("")]
		[Browsable(true)]
		public string HelpURL
		{
			get
			{
				return this.helpURL;
			}
			set
			{
				this.helpURL = value;
			}
		}


		/// <summary>
		/// The flag indicating if smart card readers in Local Mode desktops are redirected to client
		/// </summary>
		protected bool redirectSmartCardsInLocalMode = true;
		/// <summary>
		/// Gets or sets a value indicating whether the smart card readers in Local Mode desktops are redirected to client.
		/// </summary>
		[Category("Client Configuration")]
		[RegistryValueInfo("RedirectSmartCardsInLocalMode")]
		[DisplayName("Redirect smart card readers in Local Mode")]
		[Description("Determines if smart card readers are automatically redirected to Local Mode desktops. The readers will be shared with the client machine. This setting is enabled by default.")]
		[DefaultValue(true)]
		[Browsable(true)]
		public bool RedirectSmartCardsInLocalMode
		{
			get
			{
				return this.redirectSmartCardsInLocalMode;
			}
			set
			{
				this.redirectSmartCardsInLocalMode = value;
			}
		}


		/// <summary>
		/// The Local Mode desktop first replication start value
		/// </summary>
		public int replicationStartupDelay = 900;
		/// <summary>
		/// Gets or sets the Local Mode desktop first replication start value.
		/// </summary>
		[Category("Client Configuration")]
		[RegistryValueInfo("ReplicationStartupDelay", ValueKind = RegistryValueKind.DWord)]
		[DisplayName("Delay the start of replications when starting the View Client with Local Mode")]
		[Description("Delay all replications by this many seconds after the View Client with Local Mode is started. Replications will continue on their normal schedule after this delay. The default delay is 900 seconds (15 minutes).")]
		[DefaultValue(900)]
		[Browsable(false)]
		public int ReplicationStartupDelay
		{
			get
			{
				return this.replicationStartupDelay;
			}
			set
			{
				this.replicationStartupDelay = value;
			}
		}


		/// <summary>
		/// Gets or sets the flag to disable toast notifications.
		/// </summary>
		[Category("Client Configuration")]
		[RegistryValueInfo("DisableToast")]
		[DisplayName("Disable toast notifications")]
		[Description("This setting disables the toast notifications from the View Client. Enable this setting if you do not want the user to see toast notifications in the corner of their screen. Note that enabling this GPO will cause the user to not see a 5-minute warning when the Session Timeout functionality is active. This setting is disabled by default.")]
		[DefaultValue(false)]
		[Browsable(true)]
		public bool DisableToastNotifications { get; set; }


		/// <summary>
		/// Gets or sets the flag to enable relative mouse.
		/// </summary>
		[Category("Client Configuration")]
		[RegistryValueInfo("EnableRelativeMouse")]
		[DisplayName("Enable relative mouse")]
		[Description("This setting enables relative mouse from the View Client for PCoIP desktops. Enable this setting if you want the user to always use relative mouse mode with PCoIP desktops. Relative mouse mode improves mouse behavior for certain graphics applications and games. If the remote desktop does not support relative mouse then this setting will not be used. This setting is disabled by default.")]
		[DefaultValue(false)]
		[Browsable(true)]
		public bool EnableRelativeMouse { get; set; }


		/// <summary>
		/// Gets or sets the flag to disable messages shown upon desktop disconnection.
		/// </summary>
		[Category("Client Configuration")]
		[RegistryValueInfo("DisableDisconnectMessages")]
		[DisplayName("Disable desktop disconnect messages")]
		[Description("Specifies whether messages that are normally shown upon desktop disconnection should be disabled. These messages are shown by default. This setting does not apply to user-initiated disconnection from the View Client UI.")]
		[DefaultValue(false)]
		[Browsable(true)]
		public bool DisableDisconnectMessages { get; set; }


		/// <summary>
		/// Gets or sets the flag to set the value of the 'Hide the selector after launching an item' checkbox
		/// </summary>
		[Category("Client Configuration")]
		[RegistryValueInfo("HideClientAfterLaunchSession")]
		[DisplayName("Default value of the 'Hide the selector after launching an item' checkbox")]
		[Description("Sets whether the 'Hide the selector after launching an item' checkbox is checked by default.\r\n\r\nThis setting is disabled by default.")]
		[DefaultValue(false)]
		[Browsable(true)]
		public bool HideClientAfterLaunchSession { get; set; }


		/// <summary>
		/// The flag indicating if the shade is enabled.
		/// </summary>
		protected bool enableShade = true;
		/// <summary>
		/// Gets or sets a value indicating whether the shade is enabled.
		/// </summary>
		[Category("Client Configuration")]
		[RegistryValueInfo("EnableShade")]
		[DisplayName("Enable the shade")]
		[Description("Determines if the shade [menu bar] at the top of the View Client window is enabled.\r\n\r\nThis property is enabled by default.")]
		[DefaultValue(true)]
		[Browsable(true)]
		public bool EnableShade
		{
			get
			{
				return this.enableShade;
			}
			set
			{
				this.enableShade = value;
			}
		}


		/// <summary>
		/// The flag indicating if the pin on the shade is enabled.
		/// </summary>
		protected bool initialPinState = true;
		/// <summary>
		/// Gets or sets a value indicating whether the pin on the shade is enabled, in order to prevent auto-hiding of the menu bar. Note: this property has no effect if the shade is disabled.
		/// </summary>
		[Category("Client Configuration")]
		[RegistryValueInfo("InitialPinState")]
		[DisplayName("Pin the shade")]
		[Description("Determines if the pin on the shade at the top of the View Client window is enabled, in order to prevent auto-hiding of the menu bar. Note: this property has no effect if the shade is disabled.\r\n\r\nThis property is enabled by default.")]
		[DefaultValue(true)]
		[Browsable(true)]
		public bool InitialPinState
		{
			get
			{
				return this.initialPinState;
			}
			set
			{
				this.initialPinState = value;
			}
		}


		/// <summary>
		/// Gets or sets a value indicating whether the spanning checks has to be disabled.
		/// </summary>
		[Category("Client Configuration")]
		[RegistryValueInfo("DisableSpanChecks")]
		[DisplayName("Don't check monitor alignment on spanning")]
		[Description("By default, the client desktop will not span multiple monitors if the screens do not form an exact rectangle when in combination (that is, identical heights if positioned left and right monitors, or identical widths if positioned top and bottom).\r\n\r\nThis property overrides this rule and is disabled by default.")]
		[DefaultValue(false)]
		[Browsable(true)]
		public bool DisableSpanChecks { get; set; }


		/// <summary>
		/// The flag indicating if MMR is enabled.
		/// </summary>
		protected bool enableMMR = true;
		/// <summary>
		/// Gets or sets a value indicating whether MMR is enabled or not.
		/// </summary>
		[Category("Client Configuration")]
		[RegistryValueInfo("EnableMMR")]
		[DisplayName("Enable multi-media acceleration")]
		[Description("Specifies if multimedia redirection (MMR) is enabled on the client. MMR is a Microsoft DirectShow filter that forwards multimedia data from specific codecs on the remote system directly through a TCP socket to the client. The data is then decoded directly on the client, where it is played. Administrators can disable MMR if the client has insufficient resources to handle local multimedia decoding.\r\n\r\nNote: MMR will not work correctly if the View Client video display hardware does not have overlay support. MMR policy does not apply to Offline Desktop sessions.")]
		[DefaultValue(true)]
		[Browsable(true)]
		public bool EnableMMR
		{
			get
			{
				return this.enableMMR;
			}
			set
			{
				this.enableMMR = value;
			}
		}


		/// <summary>
		/// The flag indicating if the View Client window to be always on top.
		/// </summary>
		protected bool alwaysOnTop = true;
		/// <summary>
		/// Gets or sets a value indicating whether the View Client window to be always on top.
		/// </summary>
		[Category("Client Configuration")]
		[RegistryValueInfo("AlwaysOnTop")]
		[DisplayName("Always on top")]
		[Description("Specifies whether the View Client window is always on top. This is enabled by default to avoid cases where the Windows taskbar will activate itself over a fullscreen session.")]
		[DefaultValue(true)]
		[Browsable(true)]
		public bool AlwaysOnTop
		{
			get
			{
				return this.alwaysOnTop;
			}
			set
			{
				this.alwaysOnTop = value;
			}
		}


		/// <summary>
		/// The local mode exit behavior
		/// </summary>
		protected ExitBehavior localModeExitBehavior;

		/// <summary>
		/// Gets or sets the local mode exit behavior
		/// </summary>
		[Category("Client Configuration")]
		[RegistryValueInfo("LocalModeExitBehavior")]
		[DisplayName("Default Exit Behavior For Local Mode Desktops")]
		[Description("Determines the default exit behavior of desktops running in Local Mode. The default exit behavior is to initiate a guest shutdown.")]
		[DefaultValue(ExitBehavior.shutdown)]
		[Browsable(true)]
		public ExitBehavior LocalModeExitBehavior
		{
			get
			{
				return this.localModeExitBehavior;
			}
			set
			{
				this.localModeExitBehavior = value;
			}
		}
		#endregion


		//------------------------------------------------------------------------------
		#region Horizon Client Scripting Settings properties


		/// <summary>
		/// The View Client Scripting settings.
		/// </summary>
		protected HorizonClientScriptingSettings defaultConnectionSettings = new HorizonClientScriptingSettings();
		/// <summary>
		/// Gets or sets the client scripting settings.
		/// </summary>
		[Browsable(false)]
		public HorizonClientScriptingSettings ClientScriptingSettings
		{
			get
			{
				return this.defaultConnectionSettings;
			}
			set
			{
				this.defaultConnectionSettings = value;
			}
		}
		#endregion


		/// <summary>
		/// The security settings.
		/// </summary>
		protected HorizonSecuritySettings securitySettings = new HorizonSecuritySettings();

		/// <summary>
		/// Gets or sets the security settings.
		/// </summary>
		[Browsable(false)]
		public HorizonSecuritySettings SecuritySettings
		{
			get
			{
				return this.securitySettings;
			}
			set
			{
				this.securitySettings = value;
			}
		}


		/// <summary>
		/// The USB settings.
		/// </summary>
		protected HorizonUsbSettings usbSettings = new HorizonUsbSettings();

		/// <summary>
		/// Gets or sets the USB settings.
		/// </summary>
		[Browsable(false)]
		public HorizonUsbSettings UsbSettings
		{
			get
			{
				return this.usbSettings;
			}
			set
			{
				this.usbSettings = value;
			}
		}


		/// <summary>
		/// The PCoIP settings.
		/// </summary>
		protected HorizonPcoipSettings pcoipSettings = new HorizonPcoipSettings();
		/// <summary>
		/// Gets or sets the PCoIP settings.
		/// </summary>
		[Browsable(false)]
		public HorizonPcoipSettings PcoipSettings
		{
			get
			{
				return this.pcoipSettings;
			}
			set
			{
				this.pcoipSettings = value;
			}
		}


		/// <summary>
		/// The RDP settings.
		/// </summary>
		protected HorizonRdpSettings rdpSettings = new HorizonRdpSettings();

		/// <summary>
		/// Gets or sets the RDP settings.
		/// </summary>
		[Browsable(false)]
		public HorizonRdpSettings RdpSettings
		{
			get
			{
				return this.rdpSettings;
			}
			set
			{
				this.rdpSettings = value;
			}
		}


		///////////////////////////////////////////////////////////////////////////////
		#region IEquatable Members

		/// <summary>
		/// Returns a value indicating whether this object is the same as another. Part of the
		/// <see cref="System.IEquatable T"/> interface.
		/// </summary>
		/// <param name="obj">Another object</param>
		/// <returns>True if the objects are identical, false otherwise.</returns>
		public override bool Equals(object obj)
		{
			if (obj == null)
			{
				return false;
			}

			// The cast to object makes the null test use reference comparison instead of the
			// overloaded == operator, which would call back into Equals.
			HorizonClientPolicies instance = obj as HorizonClientPolicies;
			if ((object)instance == null)
			{
				return false;
			}

			return this.Equals(instance);
		}

		/// <summary>
		/// Returns a value indicating whether this object is the same as another. Part of the
		/// <see cref="System.IEquatable T"/> interface.
		/// </summary>
		/// <param name="other">Another object</param>
		/// <returns>True if the objects are identical, false otherwise.</returns>
		public bool Equals(HorizonClientPolicies other)
		{
			// This compares with the overloaded == operator, which calls
			// Equals(HorizonClientPolicies) when both are non-null; a null argument stops at the
			// reference check inside that operator, so there is no loop.
			if (other == null)
			{
				return false;
			}

			// Every property counts toward equality, including the five nested settings objects,
			// so a property added later must also be added here. String properties use instance
			// Equals, so a null TunnelProxyBypass or HelpURL on this object throws instead of
			// returning false.
			bool result = this.DisableTimeZoneForwarding.Equals(other.DisableTimeZoneForwarding)
				&& this.TunnelProxyBypass.Equals(other.TunnelProxyBypass)
				&& this.UseProxyDotPacFile.Equals(other.UseProxyDotPacFile)
				&& this.HelpURL.Equals(other.HelpURL)
				&& this.RedirectSmartCardsInLocalMode.Equals(other.RedirectSmartCardsInLocalMode)
				&& this.ReplicationStartupDelay.Equals(other.ReplicationStartupDelay)
				&& this.DisableToastNotifications.Equals(other.DisableToastNotifications)
				&& this.EnableRelativeMouse.Equals(other.EnableRelativeMouse)
				&& this.DisableDisconnectMessages.Equals(other.DisableDisconnectMessages)
				&& this.HideClientAfterLaunchSession.Equals(other.HideClientAfterLaunchSession)
				&& this.EnableShade.Equals(other.EnableShade)
				&& this.InitialPinState.Equals(other.InitialPinState)
				&& this.DisableSpanChecks.Equals(other.DisableSpanChecks)
				&& this.EnableMMR.Equals(other.EnableMMR)
				&& this.AlwaysOnTop.Equals(other.AlwaysOnTop)
				&& this.LocalModeExitBehavior.Equals(other.LocalModeExitBehavior)
				&& this.ClientScriptingSettings.Equals(other.ClientScriptingSettings)
				&& this.SecuritySettings.Equals(other.SecuritySettings)
				&& this.UsbSettings.Equals(other.UsbSettings)
				&& this.PcoipSettings.Equals(other.PcoipSettings)
				&& this.RdpSettings.Equals(other.RdpSettings);

			return result;
		}

		/// <summary>
		/// Returns a value indicating whether two objects are identical. This is the equality
		/// operator for the class. Part of the <see cref="System.IEquatable T"/> interface.
		/// </summary>
		/// <param name="a">An object</param>
		/// <param name="b">Another object</param>
		/// <returns>True if the objects are identical, false otherwise.</returns>
		public static bool operator == (HorizonClientPolicies a, HorizonClientPolicies b)
		{
			// The reference check handles the case where both are null or both are the same
			// instance, before any member is touched.
			if ((object)a == (object)b)
			{
				return true;
			}

			// The casts keep these null tests from calling this operator again.
			if (((object)a == null) || ((object)b == null))
			{
				return false;
			}

			return a.Equals(b);
		}

		/// <summary>
		/// Returns a value indicating whether two objects are different. This is the inequality
		/// operator for the class. Part of the <see cref="System.IEquatable T"/> interface.
		/// </summary>
		/// <param name="a">An object</param>
		/// <param name="b">Another object</param>
		/// <returns>True if the objects are identical, false otherwise.</returns>
		public static bool operator != (HorizonClientPolicies a, HorizonClientPolicies b)
		{
			// Defined through == so that the two operators always give opposite answers.
			return !(a == b);
		}


		/// <summary>
		/// Serves as a hash function for a particular type.
		/// </summary>
		/// <returns>A hash code for the current object.</returns>
		[SuppressMessage("Microsoft.Globalization", "CA1307:SpecifyStringComparison", MessageId = "System.String.Replace(System.String,System.String)")]
		public override int GetHashCode()
		{
			// The hash comes from the base class and does not follow the values compared in
			// Equals. Two instances that are equal by value can therefore hash differently, so
			// they should not be used as dictionary or set keys on the strength of value equality.
			return base.GetHashCode();
		}

		/// <summary>
		/// Returns a <see cref="System.String"/> that represents the current object.
		/// </summary>
		/// <returns>A <see cref="System.String"/> that represents the current object.</returns>
		public override string ToString()
		{
			return base.ToString();
		}
		#endregion


		///////////////////////////////////////////////////////////////////////////////
		#region Class Services

		/// <summary>
		/// Tells if the specific user/group has the plug-in enabled.
		/// </summary>
		/// <param name="uid">The user or group ID.</param>
		/// <returns>True if the given UID has the plug-in enabled, false otherwise.</returns>
		public static new bool Exists(int uid)
		{
			// The policies count as present if either the client policies key or the PCoIP client
			// policies key can be opened; a handle above zero means the key was found. Passing
			// false opens the key without creating it.
			return (0 < DBRegHelper.OpenRegKey(uid, Path.Combine(BaseName, HorizonSettingsBase.VdmClientPoliciesKey), false)) ||
					(0 < DBRegHelper.OpenRegKey(uid, Path.Combine(BaseName, HorizonSettingsBase.PcoipClientPoliciesKey), false));
		}


		/// <summary>
		/// Enumerate the settings for a specific user/group.
		/// </summary>
		/// <param name="uid">The user or group ID.</param>
		/// <returns>List of connections.</returns>
		public static new List<ClientConnection> Enumerate(int uid)
		{
			if (HorizonClientPolicies.Exists(uid) == true)
			{
				// This plug-in shows at most one entry per user or group, named by BaseName,
				// whatever connection name the caller gives.
				return new List<ClientConnection>() {
					new ClientConnection(HorizonClientPolicies.BaseName, HorizonClientPolicies.Description, uid) };
			}

			// Return empty list if does not exist
			return new List<ClientConnection>();
		}


		/// <summary>
		/// Obtain the client policies from registry and store them in the local
		/// variables. Note that if the policies do not exist then the underlying
		/// variables will be identical to the defaults.
		/// </summary>
		/// <param name="uid">Database ID.</param>
		/// <returns>True on success, false otherwise.</returns>
		public override bool Load(int uid)
		{
			// The nested settings are replaced only after the base load succeeds; on failure they
			// keep whatever values they already had.
			if (base.Load(uid) == true)
			{
				// Each nested settings object loads itself in its constructor from the same uid,
				// replacing the earlier instances.
				this.ClientScriptingSettings = new HorizonClientScriptingSettings(uid);
				this.SecuritySettings = new HorizonSecuritySettings(uid);
				this.UsbSettings = new HorizonUsbSettings(uid);
				this.PcoipSettings = new HorizonPcoipSettings(uid);
				this.RdpSettings = new HorizonRdpSettings(uid);

				return true;
			}

			return false;
		}


		/// <summary>
		/// Store all client policies into database.
		/// </summary>
		/// <param name="uid">Database ID.</param>
		/// <returns>True on success, false otherwise.</returns>
		public override bool Save(int uid)
		{
			// First save all properties in base class.
			if (base.Save(uid) == false)
			{
				// The saves run in a fixed order and stop at the first failure. Groups saved
				// before that point stay in the database, so a false result can leave the stored
				// set partly updated.
				return false;
			}

			// Save Client Scripting policies.
			if (this.ClientScriptingSettings.Save(uid) == false)
			{
				return false;
			}

			// Save security policies.
			if (this.SecuritySettings.Save(uid) == false)
			{
				return false;
			}

			// Save USB policies.
			if (this.UsbSettings.Save(uid) == false)
			{
				return false;
			}

			// Save PCoIP policies.
			if (this.PcoipSettings.Save(uid) == false)
			{
				return false;
			}

			// Save RemoteApp and RDP policies.
			if (this.RdpSettings.Save(uid) == false)
			{
				return false;
			}

			return true;
		}


		/// <summary>
		/// Load the client policies set by a given entity.
		/// </summary>
		/// <param name="uid">The user/group ID.</param>
		/// <returns>The client policy set.</returns>
		public static HorizonClientPolicies LoadPolicies(int uid)
		{
			try
			{
				// Load fails or throws, the caller gets null rather than a half-filled object;
				// exceptions are logged here and not passed on.
				HorizonClientPolicies policies = new HorizonClientPolicies();
				if (policies.Load(uid) == true)
				{
					return policies;
				}
			}
			catch (Exception ex)
			{
				Log.LogException(ex, true);
			}

			return null;
		}


		/// <summary>
		/// Copy settings belonging to one user/group over to another.
		/// </summary>
		/// <param name="srcid">Source user/group ID.</param>
		/// <param name="dstid">Destination user/group ID.</param>
		public static void Copy(int srcid, int dstid)
		{
			int srckey = -1;
			int dstkey = -1;

			// Copying happens only when the source key exists. Otherwise the destination keeps its
			// current settings untouched.
			if ((srckey = DBRegHelper.OpenRegKey(srcid, Path.Combine(BaseName, LocalMachinePoliciesKey), false)) > 0)
			{
				// The destination is cleared before the copy so that no destination keys missing
				// from the source survive the copy.
				Delete(dstid);

				// Passing true lets the destination key be created, because the Delete above may
				// have removed it.
				if ((dstkey = DBRegHelper.OpenRegKey(dstid, Path.Combine(BaseName, LocalMachinePoliciesKey), true)) > 0)
				{
					RemotingClient.Instance.Reg_DuplicateSubKeys(srckey, dstkey, true);
				}
			}
		}


		/// <summary>
		/// Deletes the Horizon plug-in settings for a given users/group.
		/// </summary>
		/// <param name="uid">Database ID.</param>
		public static void Delete(int uid)
		{
			// The whole HKEY_LOCAL_MACHINE subtree under BaseName is removed, not just the client
			// policies key, so every policy group saved for this uid goes with it.
			DBRegHelper.DeleteRegKey(uid, Path.Combine(BaseName, "HKEY_LOCAL_MACHINE"));
		}
		#endregion
	}
}
