/*
 * Connects the Rexec connection type to the manager console's plugin interface by building on a
 * Linux console plugin base. The constructor passes the plugin name and type to the base. New and
 * Edit open the terminal applet with rexec arguments. The explicit interface members forward
 * listing, delete, copy, existence and capability calls unchanged to the base.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Brimelio.Manager;
using Brimelio.Manager.Console;
using Brimelio.Manager.NxcApi;
using Brimelio.Manager.Common;
using NxcRexecPlugin.Properties;

namespace Brimelio.Manager.Console.Plugins.NxcRexec
{
	public class NxcRexecConfig : NxcLinuxConsolePlugin, IMgrConsolePlugin
	{
		public const string PLUGIN_NAME = "NxcRexec";
		public const string NXC_TYPE = "Rexec";

		public NxcRexecConfig()
		{
			// Runs in the constructor, so the name and type reach the base before any plugin
			// method is called on the instance.
			SetPluginInfo( PLUGIN_NAME, NXC_TYPE );
		}

		public string GetPluginName()
		{
			return PLUGIN_NAME;
		}

		public string GetDescription()
		{
			return "Remote X11 client";
		}

		public Image GetIcon( MgrConsolePluginIconType type )
		{
      Image image = null;

      // Every icon type other than ALT_LARGE gets the standard icon.
      if( type == MgrConsolePluginIconType.ALT_LARGE )
			{
        image = NxcRexecPlugin.Properties.Resources.x1132_alt;
      }
			else
			{
        image = NxcRexecPlugin.Properties.Resources.x1132;
      }

      return image;
		}

		public void New( IMgrConsole console, int uid )
		{
			// No -s argument is passed, so the applet opens without a session name, unlike Edit.
			ShowTermApplet( console, uid, "-c rexec" );
		}

		public void Edit( IMgrConsole console, int uid, string name )
		{
			// The name is appended quoted, so a name containing spaces reaches the applet as
			// one argument.
			ShowTermApplet( console, uid, "-c rexec -s \"" + name + "\"" );
		}

		/// <summary>
		/// Being explicit implementations, these forwarders can only be called through an
		/// IMgrConsolePlugin reference.
		/// </summary>
		string IMgrConsolePlugin.GetPlatformName()
		{
			return base.GetPlatformName();
		}

		List<ClientConnection> IMgrConsolePlugin.EnumerateConnections( int uid )
		{
			return base.EnumerateConnections( uid );
		}

		void IMgrConsolePlugin.Delete(int uid, string name )
		{
			base.Delete(uid,name);
		}

		void IMgrConsolePlugin.Copy(int uid, string name, int targetUid )
		{
			base.Copy(uid,name,targetUid);
		}

		bool IMgrConsolePlugin.Exists(int uid, string name )
		{
			return base.Exists(uid,name);
		}

		bool IMgrConsolePlugin.HasClient(int uid )
		{
			return base.HasClient(uid);
		}

		bool IMgrConsolePlugin.CanDo(int uid, MgrConsolePluginOperation operation )
		{
			return base.CanDo(uid, operation);
		}
	}
}
