/*
 * Console plugin that presents the per-client Imprivata settings: New and Edit open
 * ObderenImprivataForm, while Delete, Copy and Exists work on the ImprivataSettings.REGKEY_PATH
 * key through DBRegHelper. A confirmed change in the form and Delete then call
 * ClientCfg_UpdateConfigUuid for that client; Copy does not. HasClient decides by which system
 * registry keys the client has.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Brimelio.Manager.Client;
using Brimelio.Manager.Common;
using Brimelio.Manager.Console;
using Brimelio.Manager.Plugins.ObderenImprivataPlugin.Properties;
using Brimelio.Manager.Toolkit;

namespace Brimelio.Manager.Plugins.ObderenImprivataPlugin
{
	/// <summary>
	/// Console plugin for the older firmware generation; ObderenImprivataConfig_v10 reuses everything
	/// here except names and HasClient.
	/// </summary>
	public class ObderenImprivataConfig_v9 : IMgrConsolePlugin
	{
		private readonly RemotingClient remoting = RemotingClient.Instance;

		// properties

		public string GetPluginName() => Resources.V9_Name;
		public string GetPlatformName() => Resources.V9_Platform;
		public string GetDescription() => Resources.Description;
			
		/// <summary>
		/// Any icon type other than the three listed gives null.
		/// </summary>
		public Image GetIcon(MgrConsolePluginIconType type)
		{
			switch (type)
			{
				case MgrConsolePluginIconType.LARGE: return Resources.Imprivata32;
				case MgrConsolePluginIconType.ALT_LARGE: return Resources.Imprivata32_alt;
				case MgrConsolePluginIconType.SMALL: return Resources.Imprivata16;
				default: return null;
			}
		}


		// methods

		public void New(IMgrConsole console, int uid)
		{
			// New opens the same form as Edit; there is no separate creation step.
			Edit(console, uid);
		}

		public void Edit(IMgrConsole console, int uid, string name = "")
		{
			ObderenImprivataForm form = new ObderenImprivataForm(uid);
			// The config UUID is updated only when the dialog returns OK and the form reports a
			// change; a cancel or an unchanged OK leaves it as it was.
			if (DialogResult.OK == form.ShowDialog(console) && form.ValuesChanged)
			{
				RemotingClient.Instance.ClientCfg_UpdateConfigUuid(uid);
			}
		}

		public List<ClientConnection> EnumerateConnections(int uid)
		{
			// This plugin cannot save settings to multiple connection profiles, so this will always return zero or one connection.
			if (Exists(uid))
			{
				return new List<ClientConnection>()
				{
					new ClientConnection(GetPluginName(), GetDescription(), uid)
				};
			}
			return new List<ClientConnection>();
		}

		/// <summary>
		/// The name is ignored; the whole settings key for the client is removed.
		/// </summary>
		public void Delete(int uid, string name)
		{
			DBRegHelper.DeleteRegKey(uid, ImprivataSettings.REGKEY_PATH);
			RemotingClient.Instance.ClientCfg_UpdateConfigUuid(uid);
		}

		public void Copy(int srcid, string name, int dstid)
		{
			// The name is ignored, and the destination's config UUID is not updated here.
			DBRegHelper.DuplicateRegKey(srcid, ImprivataSettings.REGKEY_PATH, dstid);
		}

		public bool Exists(int uid, string name = null)
		{
			// The name is ignored; one client holds at most one profile, and it exists when the
			// settings key has any values.
			return DBRegHelper.HasValues(uid, ImprivataSettings.REGKEY_PATH);
		}

		/// <summary>
		/// True when Resources.SystemRegKey is absent and SYSTEM_REGKEY is present. The v10 class
		/// needs both, so for one client at most one of the two reports true.
		/// </summary>
		public bool HasClient(int uid)
		{
			// Only supported by v9
			return DBRegHelper.OpenRegKey(uid, Resources.SystemRegKey, create: false) <= 0
					&& DBRegHelper.OpenRegKey(uid, ImprivataSettings.SYSTEM_REGKEY, create: false) > 0;
		}

		public bool CanDo(int uid, MgrConsolePluginOperation op)
		{
			// Every operation is allowed for every client.
			return true;
		}
	}
}
