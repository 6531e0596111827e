/*
 * Provides a console plugin for a client's computer name. It reports its name, description and
 * icons, and opens a hostname dialog for both New and Edit. Delete, Copy and existence checks are
 * forwarded to ObderenHostnameSettings, which works on the client's remote registry.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using Brimelio.Manager.Common;
using Brimelio.Manager.Client;
using Brimelio.Manager.Console;
using Brimelio.Manager.Plugins.Linux_v10_Plugin.Properties;

namespace Brimelio.Manager.Plugins.Linux_v10_Plugin.HostnameConfig
{
public class ObderenHostnameConfig:
	IMgrConsolePlugin
{
	public const string PLUGIN_NAME = "ObderenHostname_v10";

	public const string DESCRIPTION = "Computer Name";

	public ObderenHostnameConfig () { }

	public string GetPluginName () {
		return PLUGIN_NAME;
	}

	public string GetDescription () {
		return DESCRIPTION;
	}

	public Image GetIcon (MgrConsolePluginIconType type) {
		Image ret = null;

		// Only SMALL and ALT_LARGE have their own images; any other type gets the regular large
		// icon.
		if (type == MgrConsolePluginIconType.SMALL) {
			ret = Resources.name16;
		} else if (type == MgrConsolePluginIconType.ALT_LARGE) {
			ret = Resources.name32_alt;
		} else {
			ret = Resources.name32;
		}

		return ret;
	}

	public void New (IMgrConsole console, int uid) {
		Edit(console, uid, "");
	}

	public void Edit (IMgrConsole console, int uid, string name) {
		var frm = new ObderenHostnameForm();

		frm.Hostname = ObderenHostnameSettings.Load(uid);
		// The name is saved only when the dialog closes with OK; cancelling leaves the stored name
		// unchanged.
		if (DialogResult.OK == frm.ShowDialog((IWin32Window)console))	{
			ObderenHostnameSettings.Save(uid, frm.Hostname);
		}
	}

	public void Delete (int uid, string name) {
		ObderenHostnameSettings.Delete(uid);
	}

	public void Copy (int srcid, string name, int dstid) {
		ObderenHostnameSettings.Copy(srcid, dstid);
	}

	public bool CanDo (int uid, MgrConsolePluginOperation op) {
		return false;
	}

	public bool HasClient (int uid) {
		var ret = -1;
		var clnt = RemotingClient.Instance;

		// A client counts as present when both its registry root and the system key beneath it
		// open with a positive handle.
		if (0 < (ret = clnt.Reg_OpenRoot(uid, false))) {
			return 0 < clnt.Reg_OpenKey(ret, Resources.SystemRegKey, false);
		}

		return false;
	}

	public bool Exists (int uid, string name) {
		return 0 < ObderenHostnameSettings.OpenRegKey(uid, false);
	}
	
	public string GetPlatformName () {
		return Resources.PlatformName;
	}

	public List<ClientConnection> EnumerateConnections (int uid) {
		// This yields at most one connection, and only when the name key exists.
		if (Exists(uid, "")) {
			return new List<ClientConnection>() { new ClientConnection(PLUGIN_NAME, DESCRIPTION, uid) };
		}

		return new List<ClientConnection>();
	}
}
}
