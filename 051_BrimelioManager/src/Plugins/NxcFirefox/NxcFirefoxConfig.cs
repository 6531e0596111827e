using System.Drawing;

using Brimelio.Manager.Common;
using Brimelio.Manager.Console;
using Brimelio.Manager.NxcApi;

namespace Brimelio.Manager.Plugins.NxcFirefox
{
	public class NxcFirefoxConfig : NxcLinuxConsolePlugin, IMgrConsolePlugin
	{
		public const string PLUGIN_NAME = "NxcFirefox";
		public const string NXC_TYPE = "Browser";

		public const string DESCRIPTION = "Web Browser";

		public NxcFirefoxConfig() : base()
		{
			// Registers the name and setting type with the base class before any New or Edit call
			// uses it.
			SetPluginInfo(PLUGIN_NAME, NXC_TYPE);
		}
		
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
			Image img = null;
			
			if(type == MgrConsolePluginIconType.ALT_LARGE)
			{
				// ALT_LARGE icons use the fx32_alt resource; every other icon type falls through to
				// fx32.
				img = NxcFirefoxPlugin.Properties.Resources.fx32_alt;
			}
			else
			{
				img = NxcFirefoxPlugin.Properties.Resources.fx32;
			}
			return img;
		}
		
		public void New(IMgrConsole console, int uid)
		{
			ShowTermApplet(console, uid, "-c browser");
		}
		
		public void Edit(IMgrConsole console, int uid, string name)
		{
			// The name is appended quoted, so a name containing spaces reaches the applet as
			// one argument after "-s".
			ShowTermApplet(console, uid, "-c browser -s \"" + name + "\"");
		}
	}
}
