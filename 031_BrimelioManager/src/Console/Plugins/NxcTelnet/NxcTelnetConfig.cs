using System;
using System.Collections;
using System.Drawing;

using Brimelio.Manager.Console;	// IMgrConsole
using Brimelio.Manager.NxcApi;	// NxcLinuxConsolePlugin

namespace Brimelio.Manager.Console.Plugins.NxcTelnet
{
	public class NxcTelnetConfig : NxcLinuxConsolePlugin, IMgrConsolePlugin
	{
		public const string PLUGIN_NAME = "NxcTelnet";
		public const string NXC_TYPE = "Telnet";

		/// <summary>
		/// SetPluginInfo must run before any inherited call that depends on the plugin name or file
		/// type.
		/// </summary>
		public NxcTelnetConfig()
		{
			//	Internal init must set the plugin name and NXC file type
			SetPluginInfo(PLUGIN_NAME, NXC_TYPE);
		}

		public string GetPluginName() { return PLUGIN_NAME; }
		public string GetDescription() { return "Telnet client"; }

		public System.Drawing.Image GetIcon(MgrConsolePluginIconType type)
		{
			System.Drawing.Image img = null;

			// Only SmallSelected gets the alternate image; every other icon type, including any
			// added later, falls back to telnet32.
			if(type == MgrConsolePluginIconType.SmallSelected)
				img = NxcTelnetPlugin.Properties.Resources.telnet32_alt;
			else
				img = NxcTelnetPlugin.Properties.Resources.telnet32;

			return img;
		}

		public void New(IMgrConsole console,int uid)
		{
			ShowTermApplet(console, uid, "-c telnet");
		}

		public void Edit(IMgrConsole console,int uid, string name)
		{
			// The saved connection name is quoted after "-s", so a name containing
			// spaces reaches the applet as one argument.
			ShowTermApplet(console,uid,String.Format("-c telnet -s \"{0}\"", name));
		}

		// These all just call the linux console equivalents.
		string IMgrConsolePlugin.GetPlatformName()
		{
			return base.GetPlatformName();
		}

		ArrayList IMgrConsolePlugin.EnumerateConnections(int uid)
		{
			return base.EnumerateConnections(uid);
		}
		
		void IMgrConsolePlugin.Delete(int uid,string name)
		{
			base.Delete(uid,name);
		}

		void IMgrConsolePlugin.Copy(int uid,string name,int newuid)
		{
			base.Copy(uid,name,newuid);
		}

		bool IMgrConsolePlugin.Exist(int uid,string name)
		{
			return base.Exist(uid,name);
		}

		bool IMgrConsolePlugin.HasClient(int uid)
		{
			return base.HasClient(uid);
		}

		bool IMgrConsolePlugin.CanDo(MgrConsolePluginOperation op)
		{
			return base.CanDo(op);
		}		

	}
}
