/*
 * Defines how the console and its platform plugins work together. The console exposes a window
 * handle and a way to refresh its connection list. Each plugin supplies its name, platform,
 * description and icons, plus create, edit, copy, delete and lookup operations keyed by a numeric
 * uid and a name. A web variant adds property-style metadata, an XML definition and settings
 * objects to fetch and save.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Design;
using Brimelio.Manager.Remoting;
using Brimelio.Manager.Common;

namespace Brimelio.Manager.Console
{
	public enum MgrConsolePluginIconType : int
	{
		LARGE = 0,
		ALT_LARGE,
		SMALL
	}

	public enum MgrConsolePluginOperation : int
	{
		ADD = 0,
		COPY,
		DELETE,
		EDIT
	}

	public interface IMgrConsole : IWin32Window
	{
		void RefreshConnectionList();
	}

	public interface IMgrConsolePlugin
	{
		string GetPluginName();
		string GetPlatformName();
		string GetDescription();
		Image GetIcon(MgrConsolePluginIconType type);

		void New(IMgrConsole console, int uid);
		void Edit(IMgrConsole console, int uid, string name);
		List<ClientConnection> EnumerateConnections(int uid);
		void Delete(int uid, string name);
		void Copy(int srcid, string name, int dstid);
		bool Exists(int uid, string name);
		bool HasClient(int uid);
		/// <summary>
		/// CanDo takes one of the four operation codes, ADD through EDIT, and answers for the given
		/// uid.
		/// </summary>
		bool CanDo(int uid, MgrConsolePluginOperation op);
	}

	public interface IMgrWebConsolePlugin: IMgrConsolePlugin
	{
		string Name { get; }
		string PlatformName { get; }
		string Description { get; }

		string GetXmlDefinition();
		object GetNewSettings(int uid);
		object GetSettings(int uid, string name);
		void SaveSettings(int uid, object settings);
	}
}
