using System;
using System.Collections.Generic;
using System.Drawing;
using Brimelio.Manager.Common;
using Brimelio.Manager.Console;
using Brimelio.Manager.Client;
using Brimelio.Manager.Plugins.Linux_v10_Plugin.Properties;

namespace Brimelio.Manager.Plugins.Linux_v10_Plugin.DisplayConfig
{
	public class ObderenDpmsConfig : IMgrConsolePlugin
	{
		public const string PLUGIN_NAME = "ObderenDpms_v10";
		public const string DESCRIPTION = "DPMS Settings";

		private DpmsSettings settings;

		public ObderenDpmsConfig()
		{
		}

		#region IMgrConsolePlugin implementation

		public string GetPluginName()
		{
			return PLUGIN_NAME;
		}

		public string GetDescription()
		{
			return DESCRIPTION;
		}

		public Image GetIcon(MgrConsolePluginIconType type)
		{
			if (type == MgrConsolePluginIconType.SMALL)
				return Resources.dpms16;
			if (type == MgrConsolePluginIconType.ALT_LARGE)
				return Resources.dpms32_alt;
			return Resources.dpms32;
		}

		public void New(IMgrConsole console, int uid)
		{
			// Display index 0 is the only one this plugin handles, for every operation.
			settings = new DpmsSettings(uid, 0);
			var form = new ObderenDpmsSettingsForm(settings);
			if (form.ShowDialog((System.Windows.Forms.IWin32Window)console) == System.Windows.Forms.DialogResult.OK)
			{
				form.Settings.SaveToDatabase();
				// The config is only flagged as changed when the form reports changed values,
				// though the settings are saved on every OK.
				if (form.ValuesChanged)
					RemotingClient.Instance.ClientCfg_UpdateConfigUuid(uid);
			}
		}

		public void Edit(IMgrConsole console, int uid, string name)
		{
			// May be null when no display subkey exists; the form receives that null.
			settings = DpmsSettings.LoadFromDatabase(uid, 0);
			var form = new ObderenDpmsSettingsForm(settings);
			if (form.ShowDialog((System.Windows.Forms.IWin32Window)console) == System.Windows.Forms.DialogResult.OK)
			{
				form.Settings.SaveToDatabase();
				if (form.ValuesChanged)
					RemotingClient.Instance.ClientCfg_UpdateConfigUuid(uid);
			}
		}

		public void Delete(int uid, string name)
		{
			// Flags the config as changed even when Delete logged an error and removed nothing.
			DpmsSettings.Delete(uid, 0);
			RemotingClient.Instance.ClientCfg_UpdateConfigUuid(uid);
		}

		public void Copy(int srcId, string name, int dstId)
		{
			// The destination's config is not flagged as changed after a copy.
			DpmsSettings.Copy(srcId, 0, dstId, 0);
		}

		public bool CanDo(int uid, MgrConsolePluginOperation op)
		{
			// the configuration in the default profile cannot be a copy target, so for ``copy'' we return false if
			// this is the default group.
			if (op == MgrConsolePluginOperation.COPY)
			{
				var group = RemotingClient.Instance.ConfigGroup_Get(uid);
				if (null != group && group.Type == ConfigGroupType.XmlConfig_Default_Template)
					return false;
			}

			// every operation but Add is only available if the status record is present.
			if (op != MgrConsolePluginOperation.ADD)
				return DisplayStatus.Exists(uid, 0);

			return true;
		}

		public bool HasClient(int uid)
		{
			// This function is used to decide whether to present the icon for the plugin associated with the client.
			// This should return true iff the status record for the display at index 0 is present.
			return DisplayStatus.Exists(uid, 0);
		}

		public bool Exists(int uid, string name)
		{
			// This returns whether the configuration record is present. The name field is not used.
			return DpmsSettings.Exists(uid, 0);
		}

		public string GetPlatformName()
		{
			return Resources.PlatformName;
		}

		public List<ClientConnection> EnumerateConnections(int uid)
		{
			// We just check DPMS settings for the client as primary display. Can be more elaborate, but this is good enough,
			// given that for most clients DPMS configuration is not used.
			if (Exists(uid, string.Empty))
				return new List<ClientConnection> { new ClientConnection(PLUGIN_NAME, DESCRIPTION, uid) };

			return new List<ClientConnection>();
		}
		#endregion
    }
}
