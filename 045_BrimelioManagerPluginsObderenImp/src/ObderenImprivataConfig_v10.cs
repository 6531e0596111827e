using System.Windows.Forms;
using Brimelio.Manager.Client;
using Brimelio.Manager.Console;
using Brimelio.Manager.Plugins.ObderenImprivataPlugin.Properties;
using Brimelio.Manager.Toolkit;

namespace Brimelio.Manager.Plugins.ObderenImprivataPlugin
{
	/// <summary>
	/// HasClient and the name methods are hidden with new, not overridden, so a caller holding this
	/// as ObderenImprivataConfig_v9 gets the v9 versions; the interface is implemented again here so
	/// that the console reaches the v10 ones.
	/// </summary>
	public class ObderenImprivataConfig_v10 : ObderenImprivataConfig_v9, IMgrConsolePlugin
	{
		private readonly RemotingClient remoting = RemotingClient.Instance;

		// properties

		new public string GetPluginName() => Resources.V10_Name;
		new public string GetPlatformName() => Resources.V10_Platform;

		new public bool HasClient(int uid)
		{
			// Only supported by v10
			bool has_XDG = DBRegHelper.OpenRegKey(uid, Resources.SystemRegKey, create: false) > 0;
			bool has_LSB = DBRegHelper.OpenRegKey(uid, ImprivataSettings.SYSTEM_REGKEY, create: false) > 0;
			return has_LSB && has_XDG;
		}
	}
}
