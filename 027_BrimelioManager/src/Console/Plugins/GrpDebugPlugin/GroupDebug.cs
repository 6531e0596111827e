/*
 * Adds a debug "Groups" entry to the manager console, opening a GrpExplorer window over the shared
 * RemotingClient it fetches at construction. Apart from that, it lists one connection per user id,
 * and its other operations do nothing or return fixed answers.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using System.Drawing;
using Brimelio.Manager.Client;
using Brimelio.Manager.Common;
using Brimelio.Manager.Console;
using Brimelio.Manager.Console.Debug;

using GrpDebugPlugin.Properties;

namespace Brimelio.Manager.Console.Plugins.GrpDebugPlugin
{
	//<summary>
	// This plugin is a debug plugin only....
	//</summary>
	public class GroupDebug : IMgrConsolePlugin
	{
		public const string PLUGIN_NAME = "GroupDebug";
		public const string TITLE = "Groups";


		/// <summary>
		/// Fetched once in the constructor and handed to each explorer window that Edit opens.
		/// </summary>
		RemotingClient _rem;

		public GroupDebug()
		{
			_rem = RemotingClient.GetInstance();
		}

		public string GetPluginName()
		{
			return PLUGIN_NAME;
		}
		public string GetDescription()
		{
			return TITLE;
		}

		public  Image GetIcon(MgrConsolePluginIconType type)
		{                              
			// The same icon is returned whatever icon type is asked for.
			return global::GrpDebugPlugin.Properties.Resources.sulley_32;
		}
		public void New(IMgrConsole console,int uid)
		{
			return;
		}
		public void Edit(IMgrConsole console,int uid,string name)
		{	
			// Each call opens a new, separate window; console, uid and name go unused.
			GrpExplorer test = new GrpExplorer(_rem);
			test.Show();
        }

		public ArrayList EnumerateConnections(int uid)
		{
			ArrayList items = new ArrayList();
			// Always exactly one entry, built from the plugin constants and the caller's uid.
			items.Add(new ClientConnection(PLUGIN_NAME,TITLE,uid));
			return items;
		}
		public void Delete(int uid,string name)
		{
			return;
		}

		public void Copy(int srcid,string name,int dstid)
		{
			return;
		}

		public bool Exist(int uid,string name)
		{
			return true;
		}

		public string GetPlatformName()
		{
			return "Debug"; 
		}

		public bool CanDo(MgrConsolePluginOperation ope)
		{
			// Reports every operation as unsupported.
			return false;
		}

		public bool HasClient(int uid)
		{
			return true;
		}
	}
}
