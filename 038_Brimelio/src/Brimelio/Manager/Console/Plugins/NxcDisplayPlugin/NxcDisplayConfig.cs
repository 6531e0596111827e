/*
 * Lets the console manage display settings for a thin-client user group. New and Edit both fill
 * one shared NxcDisplayProperties instance for the group, copy its values into a DisplayForm and
 * show the form modally. Only when the form reports Valid are the edited values copied back and
 * written with Save(uid). Delete, Copy and Exists forward to the same instance.
 * EnumerateConnections returns a single entry for a group whose settings exist, and HasClient
 * limits the plugin to Linux groups.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.Runtime.Remoting.Contexts;
using Brimelio.Manager.Client;
using Brimelio.Manager.NxcApi;
using Brimelio.Manager.Common;
using NxcDisplayPlugin;

namespace Brimelio.Manager.Console.Plugins.NxcDisplayPlugin
{
	public class NxcDisplayConfig : IMgrConsolePlugin
	{		
		public const string PLUGIN_NAME = "NxcDisplay";	
		public const string DISPLAY_PROPERTIES = "Display settings";
		/// <summary>
		/// One instance serves every call, so each New or Edit overwrites whatever the previous
		/// operation left here; Load and Save rely on it having just been refreshed for the same
		/// uid.
		/// </summary>
		NxcDisplayProperties _display;
		RemotingClient _rem;

		public NxcDisplayConfig()
		{
			_rem = RemotingClient.Instance;
			_display = new NxcDisplayProperties();
		}

		public string GetPluginName()
		{
			return PLUGIN_NAME;
		}

		public string GetDescription()
		{
			return DISPLAY_PROPERTIES;
		}

		public Image GetIcon(MgrConsolePluginIconType type)
		{
			Image img = null;
			// Only ALT_LARGE gets the alternate image; every other icon type falls through to
			// dis32.
			if (type == MgrConsolePluginIconType.ALT_LARGE)
			{
				img = global::NxcDisplayPlugin.Properties.Resources.dis32_alt;
			}
			else
			{
				img = global::NxcDisplayPlugin.Properties.Resources.dis32;
			}
			return img;
		}

		public void New(IMgrConsole console, int uid)
		{
			DisplayForm df = new DisplayForm();
			// The form starts from the group's session values; Load below only copies them into it.
			_display.LoadFromSessions(uid);
			Load(df, uid);
			df.ShowDialog();
			// Closing or cancelling without Valid writes nothing, although _display keeps the
			// values it loaded.
			if (df.Valid)
			{
				Save(df, uid);
			}
		}

		public void Edit(IMgrConsole console, int uid, string name)
		{
			DisplayForm df = new DisplayForm();
			// Unlike New, Edit starts from the group's stored settings.
			_display.Load(uid);
			Load(df, uid);
			df.ShowDialog();
			if (df.Valid)
			{
				Save(df, uid);
			}
		}

		private void Load(DisplayForm form, int uid)
		{
			// Copies the shared instance as New or Edit has just loaded it for this group.
			form.Wallpaper = _display.WallPaper;
			form.WpPosition = _display.WpPosition;
			form.BgColor = _display.BgColor;
			form.Theme = _display.Theme;
			form.Mode = _display.Mode;
			form.AutoHide = _display.AutoHide;
			form.VirtualDesktop = _display.VirtualDesktop;
			form.ShowClock = _display.ShowClock;
			form.AlwaysOnTop = _display.AlwaysOnTop;
			form.TaskbarPosition = _display.TaskbarPosition;
			form.ControlPanelIcon = _display.ControlPanelIcon;
			form.ConnMgrIcon = _display.ConnMgrIcon;
			form.USBDevices = _display.USBDevices;
			form.ShowExplorer = _display.ShowExplorer;
			form.ShowUserPartition = _display.ShowUserPartition;
			form.PermitWrite = _display.PermitWrite;
			form.HotKeys = _display.HotKeys;
		}

		private void Save(DisplayForm form, int uid)
		{
			_display.WallPaper = form.Wallpaper;
			_display.WpPosition = form.WpPosition;
			_display.BgColor = form.BgColor;
			_display.Theme = form.Theme;
			_display.Mode = form.Mode;
			_display.AutoHide = form.AutoHide;
			_display.VirtualDesktop = form.VirtualDesktop;
			_display.ShowClock = form.ShowClock;
			_display.AlwaysOnTop = form.AlwaysOnTop;
			_display.TaskbarPosition = form.TaskbarPosition;
			_display.ControlPanelIcon = form.ControlPanelIcon;
			_display.ConnMgrIcon = form.ConnMgrIcon;
			_display.USBDevices = form.USBDevices;
			_display.ShowExplorer = form.ShowExplorer;
			_display.ShowUserPartition = form.ShowUserPartition;
			_display.PermitWrite = form.PermitWrite;
			_display.HotKeys = form.HotKeys;
			// Only this call persists anything; the assignments above change just the in-memory
			// copy.
			_display.Save(uid);
		}

		public void Delete(int uid, string name)
		{
			_display.Delete(uid);
		}

		public void Copy(int srcid, string name, int dstid)
		{	
			_display.Copy(srcid, dstid);
		}

		public bool CanDo(int uid, MgrConsolePluginOperation ope)
		{
			// Every operation is allowed for every group.
			return true;
		}

		public bool HasClient(int uid)
		{
			UserGroup ug = _rem.UserGroup_Get(uid);
			// An unknown uid with a null group counts as having no client; the two enum types are
			// compared through their int values.
			if (ug != null &&  (int)ug.Platform == (int)ThinClientPlatform.LINUX)
				return true;
			return false;
		}

		public bool Exists(int uid, string name)
		{
			int result = _display.OpenDisplayRegKey(uid, false);
			// A result of zero or less is treated as no stored settings.
			return result > 0;
		}

		public string GetPlatformName()
		{
			return "Linux";
		}

		public List<ClientConnection> EnumerateConnections(int uid)
		{
			List<ClientConnection> cc = new List<ClientConnection>();

			// The empty name is enough because Exists ignores its name argument.
			if (Exists(uid, ""))
			{
				cc.Add(new ClientConnection(PLUGIN_NAME, DISPLAY_PROPERTIES, uid));
			}

			return cc;
		}
	}
}
