using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using Brimelio.Manager.Client;
using Brimelio.Manager.Common;
using Brimelio.Manager.Console;
using Brimelio.Manager.Plugins.Linux_v9_Plugin.Properties;

namespace Brimelio.Manager.Plugins.Linux_v9_Plugin.VncShadowingConfig
{
	/// <summary>
	/// Linux thin client VNC shadowing configuration plugin for the manager console.
	/// </summary>
	public class ObderenVncShadowingConfig : IMgrConsolePlugin
	{
		#region Constants

		/// <summary>
		/// Plugin name for Linux Thin Client VNC Shadowing Config
		/// </summary>
		public const string PLUGIN_NAME = "ObderenVncShadowing_v9";

		/// <summary>
		/// Plugin description for Linux Thin Client VNC Shadowing Config
		/// </summary>
		public const string DESCRIPTION = "VNC Shadowing";
		#endregion

		private RemotingClient _rem = RemotingClient.Instance;

		/// <summary>
		/// Instantiates a ObderenVncShadowingConfig object.
		/// </summary>
		public ObderenVncShadowingConfig() : base() { }

		/// <summary>
		/// Gets the plugin name.
		/// </summary>
		/// <returns>Plugin name.</returns>
		public string GetPluginName()
		{
			return PLUGIN_NAME;
		}

		/// <summary>
		/// Gets the plugin description.
		/// </summary>
		/// <returns>Plugin description.</returns>
		public string GetDescription()
		{
			return DESCRIPTION;
		}

		/// <summary>
		/// Gets a plugin icon.
		/// </summary>
		/// <param name="type">Icon type to get.</param>
		/// <returns>Icon type.</returns>
		public Image GetIcon(MgrConsolePluginIconType type)
		{
			if (type == MgrConsolePluginIconType.SMALL)
			{
				return Resources.vnc_16;
			}
			else if (type == MgrConsolePluginIconType.ALT_LARGE)
			{
				return Resources.vnc_32_alt;
			}

			return Resources.vnc_32;
		}

		/// <summary>
		/// Handles requests to create a new OBDEREN VNC Shadowing Config settings entry.
		/// </summary>
		/// <param name="console">Mgr Console object.</param>
		/// <param name="uid">Parent UID.</param>
		public void New(IMgrConsole console, int uid)
		{
			ObderenVncShadowingForm f = new ObderenVncShadowingForm();

			if (DialogResult.OK == f.ShowDialog((IWin32Window)console))
			{
				// Save runs after every OK even when nothing changed; only the config UUID update
				// depends on a change.
				f.Settings.Save(uid);

				if (f.ValuesChanged)
				{
					// The config UUID is bumped only when values differ from those the form
					// started with.
					_rem.ClientCfg_UpdateConfigUuid(uid);
				} // if
			} // if
		} // New

		/// <summary>
		/// Handles requests to edit an existing OBDEREN VNC Shadowing Config settings entry.
		/// </summary>
		/// <param name="console">Mgr Console object.</param>
		/// <param name="uid">UID to edit.</param>
		/// <param name="name">String specified during Exists() method call.</param>
		public void Edit(IMgrConsole console, int uid, string name)
		{
			ObderenVncShadowingForm f = new ObderenVncShadowingForm();

			// Setting Settings also records the loaded values as the baseline that ValuesChanged
			// compares against.
			f.Settings = ObderenVncShadowingSettings.Load(uid);

			if (DialogResult.OK == f.ShowDialog((IWin32Window)console))
			{
				f.Settings.Save(uid);

				if (f.ValuesChanged)
				{
					_rem.ClientCfg_UpdateConfigUuid(uid);
				} // if
			} // if
		} // Edit

		/// <summary>
		/// Handles requests to delete the specified OBDEREN VNC Shadowing Config settings.
		/// </summary>
		/// <param name="uid">UID to delete.</param>
		/// <param name="name">String returned from Exists() method call.</param>
		public void Delete(int uid, string name)
		{
			ObderenVncShadowingSettings.Delete(uid);
			// The UUID is bumped on every delete, whether or not any values were actually present.
			_rem.ClientCfg_UpdateConfigUuid(uid);
		}

		/// <summary>
		/// Handles requests to copy OBDEREN VNC Shadowing Config settings.
		/// </summary>
		/// <param name="srcid">Source UID.</param>
		/// <param name="name">String returned from Exists() method call.</param>
		/// <param name="dstid">Destination UID.</param>
		public void Copy(int srcid, string name, int dstid)
		{
			// Copy does not bump the destination's config UUID, unlike New, Edit and Delete.
			ObderenVncShadowingSettings.Copy(srcid, dstid);
		}

		/// <summary>
		/// Determines if we should enabled/disabled plugin controls when a plugin operation takes place.
		/// </summary>
		/// <param name="uid">Settings UID.</param>
		/// <param name="op">Operation type.</param>
		/// <returns>True if yes, false otherwise.</returns>
		public bool CanDo(int uid, MgrConsolePluginOperation op)
		{
			// plugin doesn't support global configs
			if (op == MgrConsolePluginOperation.COPY)
			{
				// Copy is refused only when the group is found and is Global; an unknown UID still
				// allows it.
				ConfigGroup cg = RemotingClient.Instance.ConfigGroup_Get(uid);
				if ((cg != null) && (cg.Type == ConfigGroupType.XmlConfig_Default_Template))
				{
					return false;
				}
			}

			return true;
		}

		/// <summary>
		/// Checks if the specified UID has device settings.
		/// </summary>
		/// <param name="uid">UID to check.</param>
		/// <returns>True if yes, false otherwise.</returns>
		public bool HasClient(int uid)
		{
			int keyPtr = -1;
			var rc = Client.RemotingClient.Instance;

			// Counts as this platform's device only when the Term key exists and the system key is
			// absent, so clients that also have a system key are excluded.
			if (((keyPtr = rc.Reg_OpenRoot(uid, false)) > 0) &&
				(rc.Reg_OpenKey(keyPtr, ObderenVncShadowingSettings.REG_KEY, false) > 0) &&
				(rc.Reg_OpenKey(keyPtr, Properties.Resources.SystemRegKey, false) < 0))   // They don't have a SystemRegKey, they only have a TermRegKey
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// Checks if the plugin settings exist in the store.
		/// </summary>
		/// <param name="uid">UID to check.</param>
		/// <param name="name">Ignored.</param>
		/// <returns>True if yes, false otherwise.</returns>
		public bool Exists(int uid, string name)
		{
			return ObderenVncShadowingSettings.Exists(uid);
		}

		/// <summary>
		/// Gets the plugin platform name.
		/// </summary>
		/// <returns>Platform name.</returns>
		public string GetPlatformName()
		{
			return Properties.Resources.PlatformName;
		}

		/// <summary>
		/// Enumerates all ClientConnections defined in the plugin store.
		/// </summary>
		/// <param name="uid">Settings UID.</param>
		/// <returns>Enumerated connections.</returns>
		public List<ClientConnection> EnumerateConnections(int uid)
		{
			List<ClientConnection> list = new List<ClientConnection>();
			// At most one connection is returned, named after the plugin, because each UID holds a
			// single settings set.
			if (Exists(uid, ""))
			{
				list.Add(new ClientConnection(PLUGIN_NAME, DESCRIPTION, uid));
			}
			return list;
		}
	} // ObderenVncShadowingConfig
} // Brimelio
