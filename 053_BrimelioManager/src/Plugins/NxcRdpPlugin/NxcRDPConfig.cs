using System.Collections.Generic;
using System;
using System.Drawing;
using Brimelio.Manager.Console;
using Brimelio.Manager.Common;
using Brimelio.Manager.NxcApi;
using Brimelio.Manager.Plugins.NxcRdpPlugin.Properties;


namespace Brimelio.Manager.Plugins.NxcRdpPlugin {
	public class NxcRDPConfig : NxcLinuxConsolePlugin, IMgrConsolePlugin {

		public const string PLUGIN_NAME = "NxcRDP";
		public const string NXC_TYPE = "RDP";
	
		public const string DESCRIPTION = "RDP client";
	
		public NxcRDPConfig() : base() {
			// Registers the name and type that the inherited connection operations use.
			SetPluginInfo(PLUGIN_NAME, NXC_TYPE);
		}
	
		public string GetPluginName() {
			return PLUGIN_NAME;
		}
	
		public string GetDescription() {
			return DESCRIPTION;
		}
	
		public Image GetIcon(MgrConsolePluginIconType type) {
			Image icon = null;
	
			if (type == MgrConsolePluginIconType.ALT_LARGE) {
				// The ALT_LARGE request gets the alternate image; every other icon type falls through
				// to the standard one.
				icon = global::Brimelio.Manager.Plugins.NxcRdpPlugin.Properties.Resources.rdp32_alt;
			} else {
				icon = global::Brimelio.Manager.Plugins.NxcRdpPlugin.Properties.Resources.rdp32;
			}
	
			return icon;
		}
	
		public void New(IMgrConsole console, int uid) {
			// Builds the applet arguments from the type in lower case, so "RDP" becomes "-c rdp";
			// a new connection passes no "-s" name.
			ShowTermApplet(console, uid,"-c " + NXC_TYPE.ToLower());
		}
	
		public void Edit(IMgrConsole console, int uid, string name) {
			// The same as New plus " -s " and the connection name, for example "-c rdp -s office".
			// The name is joined in quoted, so a name with spaces stays one argument.
			ShowTermApplet(console, uid,  "-c " + NXC_TYPE.ToLower() + " -s \"" + name + "\"" );
		}
	
		// Explicitly implement base interface methods on derived type.
		string IMgrConsolePlugin.GetPlatformName(){
			return base.GetPlatformName();
		}
	
		List<ClientConnection> IMgrConsolePlugin.EnumerateConnections(int uid){
			return base.EnumerateConnections(uid);
		}
	
		void IMgrConsolePlugin.Delete(int uid, string name){
			base.Delete(uid, name);
		}
	
		void IMgrConsolePlugin.Copy(int srcid, string name, int dstid){
			base.Copy(srcid,name, dstid);
		}
	
		bool IMgrConsolePlugin.Exists(int uid, string name){
			return base.Exists(uid, name);
		}
	
		bool IMgrConsolePlugin.HasClient(int uid){
			return base.HasClient(uid);
		}
		bool IMgrConsolePlugin.CanDo(int uid, MgrConsolePluginOperation op){
			return base.CanDo(uid, op);
		}
	
	}
}
