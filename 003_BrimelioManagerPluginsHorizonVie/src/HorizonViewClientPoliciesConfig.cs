namespace Brimelio.Manager.Plugins.HorizonViewPlugin
{
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Diagnostics.CodeAnalysis;
	using System.Drawing;
	using System.Windows.Forms;

	using Brimelio.Manager.Client;
	using Brimelio.Manager.Common;
	using Brimelio.Manager.Console;
	using Brimelio.Manager.Logging;
	using Brimelio.Manager.Plugins.HorizonViewPlugin.Console;
	using Brimelio.Manager.Toolkit;


	/// <summary>
	/// Plug-in console implementation class for the Horizon View Client Policies
	/// </summary>
	[Serializable]
	public class HorizonViewClientPoliciesConfig : HorizonViewConfig, IMgrWebConsolePlugin, IMgrConsolePlugin
	{
		///////////////////////////////////////////////////////////////////////////////
		#region IMgrConsolePlugin Members

		/// <summary>
		/// Provides a textual description for the plug-in.
		/// </summary>
		/// <returns>A textual description for the plug-in input by the developer.</returns>
		public string GetDescription()
		{
			return HorizonClientPolicies.Description;
		}


		/// <summary>
		/// Gets the short name for the plug-in.
		/// </summary>
		/// <returns>A short name for the plug-in input by the developer.</returns>
		public string GetPluginName()
		{
			return "HorizonViewClient";
		}


		/// <summary>
		/// Returns the platform identification key (e.g. "Windows")
		/// </summary>
		/// <returns>The platform this plug-in is implemented on.</returns>
		public string GetPlatformName()
		{
			return "Windows";
		}


		/// <summary>
		/// Returns a platform specific icon.
		/// </summary>
		/// <param name="type">One of the <see cref="MgrConsolePluginIconType"/> icon types.</param>
		/// <returns>A square icon that represents the platform.</returns>
		public Image GetIcon(MgrConsolePluginIconType type)
		{
			switch (type)
			{
			case MgrConsolePluginIconType.LARGE:
				return global::Brimelio.Manager.Plugins.HorizonViewPlugin.Properties.Resources.horizon32;

			case MgrConsolePluginIconType.ALT_LARGE:
				return global::Brimelio.Manager.Plugins.HorizonViewPlugin.Properties.Resources.horizon32_alt;

			case MgrConsolePluginIconType.SMALL:
				return global::Brimelio.Manager.Plugins.HorizonViewPlugin.Properties.Resources.horizon16;
			}

			return null;
		}


		/// <summary>
		/// Returns a value indicating whether the specific operation is supported by this plug-in.
		/// </summary>
		/// <param name="uid">The user or group ID.</param>
		/// <param name="op">One of the <see cref="MgrConsolePluginOperation"/> operation types.</param>
		/// <returns>True if the operation is allowed, false otherwise.</returns>
		public bool CanDo(int uid, MgrConsolePluginOperation op)
		{
			return true;
		}


		/// <summary>
		/// Instructs the plug-in to display a form to allow a user to create a new
		/// connection.
		/// </summary>
		/// <param name="console">A reference to the console object.</param>
		/// <param name="uid">The user or group ID.</param>
		public void New(IMgrConsole console, int uid)
		{
			// Create a new settings form
			HorizonClientPoliciesForm form = new HorizonClientPoliciesForm(new HorizonClientPolicies());
			// Settings start from defaults and are written only when the dialog closes with OK.
			if (DialogResult.OK == form.ShowDialog((IWin32Window)console))
			{
				// Save the plug-in's settings to the database.
				form.Settings.Save(uid);
			}
		}


		/// <summary>
		/// Instructs the plug-in to display a form to allow a user to edit an existing
		/// connection.
		/// </summary>
		/// <param name="console">A reference to the console object.</param>
		/// <param name="uid">The user or group ID.</param>
		/// <param name="name">The name of the connection to edit.</param>
		public void Edit(IMgrConsole console, int uid, string name)
		{
			// Create a settings form for the specified connection
			HorizonClientPoliciesForm form = new HorizonClientPoliciesForm(new HorizonClientPolicies(uid));
			// For existing policies, an unchanged dialog skips the save, even when closed with OK.
			if ((DialogResult.OK == form.ShowDialog((IWin32Window)console)) && (form.Changed == true))
			{
				// Save the plug-in's settings to the database.
				form.Settings.Save(uid);
			}
		}


		/// <summary>
		/// Enumerates a list of connections for a particular group or user.
		/// </summary>
		/// <param name="uid">The user or group ID.</param>
		/// <returns>One of the <see cref="MgrConsolePluginConnection"/> types.</returns>
		[SuppressMessage("Microsoft.Interoperability", "CA1407:AvoidPassingBadlyFormedGUIDsToCOM", Justification = "Always returns valid GUID")]
		public List<ClientConnection> EnumerateConnections(int uid)
		{
			return HorizonClientPolicies.Enumerate(uid);
		}


		/// <summary>
		/// Returns a value indicating if the named connection exists.
		/// </summary>
		/// <param name="uid">The user or group ID.</param>
		/// <param name="connName">The name of the connection.</param>
		/// <returns>True if the specified connection exists.</returns>
		public bool Exists(int uid, string connName)
		{
			// The connection name is ignored, because the policy set is a single entry per user or
			// group.
			return HorizonClientPolicies.Exists(uid);
		}


		/// <summary>
		/// Returns a value indicating if the group has any client registered for use.
		/// </summary>
		/// <param name="uid">The user or group ID.</param>
		/// <returns>True if registered, false otherwise.</returns>
		public bool HasClient(int uid)
		{
			return IsRegistered(uid);
		}


		/// <summary>
		/// Directs the plug-in to copy a specific connection settings from the source user
		/// ID to the destination.
		/// </summary>
		/// <param name="srcid">The source user or group ID.</param>
		/// <param name="name">The name of connection to copy.</param>
		/// <param name="dstid">The destination user or group ID.</param>
		public void Copy(int srcid, string name, int dstid)
		{
			// Copy and Delete act on the whole policy set; the connection name is not used.
			HorizonClientPolicies.Copy(srcid, dstid);
		}


		/// <summary>
		/// Directs the plug-in to delete a specific connection settings from the user ID
		/// group.
		/// </summary>
		/// <param name="uid">The uid.</param>
		/// <param name="name">The name of connection to delete.</param>
		public void Delete(int uid, string name)
		{
			HorizonClientPolicies.Delete(uid);
		}
		#endregion


		///////////////////////////////////////////////////////////////////////////////
		#region IMgrWebConisolePlugin Members

		/// <summary>
		/// The plug-in short name displayed on the web console.
		/// </summary>
		public string Name
		{
			get
			{
				return GetPluginName();
			}
		}

		/// <summary>
		/// The platform on which the plug-in is implemented.
		/// </summary>
		public string PlatformName
		{
			get
			{
				return GetPlatformName();
			}
		}

		/// <summary>
		/// The plug-in long display name for the web console.
		/// </summary>
		public string Description
		{
			get
			{
				return GetDescription();
			}
		}


		/// <summary>
		/// Returns a string representing the JavaScript the web console must
		/// use to implement an AJAX based interface for this plug-in.
		/// </summary>
		/// <returns>JavaScript contents.</returns>
		public string GetJavaScript()
		{
			return Brimelio.Manager.Plugins.HorizonViewPlugin.Properties.Resources.HorizonClientPoliciesJS;
		}


		/// <summary>
		/// Returns the XML definition for the plug-in webconsole interface. Not used
		/// any more.
		/// </summary>
		/// <returns>An empty string</returns>
		public string GetXmlDefinition()
		{
			// The web console gets its interface from GetJavaScript, so this returns empty.
			return "";
		}


		/// <summary>
		/// Creates and returns a new <see cref="HorizonClientPolicies"/> instance for
		/// the web console. This instance will not have any default values.
		/// </summary>
		/// <param name="uid">User or group id.</param>
		/// <returns>An initialised <see cref="HorizonClientPolicies"/> instance</returns>
		public object GetNewSettings(int uid)
		{
			// The uid is not used; the new instance holds only field defaults until it is saved.
			return new HorizonClientPolicies();
		}


		/// <summary>
		/// Retrieves and returns the settings for the requested connection.
		/// </summary>
		/// <param name="uid">User or group id.</param>
		/// <param name="name">Connection name.</param>
		/// <returns>Requested <see cref="HorizonClientPolicies"/> instance</returns>
		public object GetSettings(int uid, string name)
		{
			// The constructor loads from the database; when nothing is stored, the defaults come
			// back instead of an error.
			return new HorizonClientPolicies(uid);
		}


		/// <summary>
		/// Save updated connection values.
		/// </summary>
		/// <param name="uid">User or group id.</param>
		/// <param name="settings">Settings to be saved to the requested user or group.</param>
		public void SaveSettings(int uid, object settings)
		{
			(settings as HorizonClientPolicies).Save(uid);
		}
		#endregion
	}
}
