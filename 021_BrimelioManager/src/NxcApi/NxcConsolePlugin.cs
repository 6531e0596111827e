/*
 * Wraps a remote registry, reached through the shared RemotingClient, in helpers that open, read,
 * write, enumerate, copy and delete keys for one client uid, and it gives the folder layout of the
 * configuration repositories. Keys are integer handles: OpenRegKey opens the uid's root and then
 * the path below it, and the helpers treat any handle not above zero as absent. SetPluginInfo
 * stores a name and a type. Derived code builds registry paths from Type, and EnumerateConnections
 * stamps Name on each connection it returns.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using Microsoft.Win32;
using Brimelio.Manager.Client;
using Brimelio.Manager.Common;
using Brimelio.Manager.Console;
using Brimelio.Manager.Settings;
using Brimelio.Manager.Toolkit;


namespace Brimelio.Manager.NxcApi
{
	public class NxcConsolePlugin
	{
		public const String REGVALUE_DESCRIPTION = "Description";
		public const String REGVALUE_DELETE_EXE = "DeleteExe";
		public const String REGVALUE_DELETE_CMD_LINE_ARGS = "DeleteCmdLineArgs";
		public const String REGVALUE_PROPERTIES_EXE = "PropertiesExe";
		public const String REGVALUE_PROPERTIES_CMD_LINE_ARGS = "PropertiesCmdLineArgs";
		public const String REGVALUE_START_EXE = "StartExe";
		public const String REGVALUE_START_CMD_LINE_ARGS = "StartCmdLineArgs";
		public const String CONSOLE_REPOSITORY = "NewDevMngr";
		public const String SERVER_REPOSITORY = "repository";
		public const String TEMPLATE_SUBPATH = "_templates";

		/// <summary>
		/// The static paths in this block hang off the folder of the executing assembly and are
		/// fixed once, at type initialisation.
		/// </summary>
		public static readonly String PROGRAM_PATH = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
		public static readonly String UTILS_PATH = Path.Combine(NxcConsolePlugin.PROGRAM_PATH, "Nxc");
		public static readonly String FLTK_UTILS_PATH = Path.Combine(NxcConsolePlugin.UTILS_PATH, "FLTK");

		public static readonly String CONFIG_REPOS = Path.Combine(NxcConsolePlugin.PROGRAM_PATH, NxcConsolePlugin.CONSOLE_REPOSITORY);
		public static readonly String SERVER_REPOS = Path.Combine(NxcConsolePlugin.PROGRAM_PATH, NxcConsolePlugin.SERVER_REPOSITORY);

		public const String DEF_LANG = "en_US";
		/// <summary>
		/// Folder names under FLTK_UTILS_PATH that the Linux plugin falls back to when a client's
		/// stored signature is missing or resolves outside that folder.
		/// </summary>
		public const String DEF_FLTK = "4ac7acbca719e27031a104ddce729703";
		public const String DEF_PPD = "7e72c8972cead6ece4598d880881e57b";

		/// <summary>
		/// Matches a section header line such as "[Office]" and captures the text between the
		/// brackets.
		/// </summary>
		protected static Regex _reg_key = new Regex(@"^\[(.*)\]$");
		/// <summary>
		/// The first group is greedy, so the split falls at the last '=' that is followed by a
		/// digit: "a=1b=2c" gives name "a=1b", kind 2 and value "c".
		/// </summary>
		protected static Regex _reg_val_reg = new Regex(@"^(.*)=([0-9]{1})(.*)$");
		/// <summary>
		/// Splits at the last '=' because the first group is greedy: "k=a=b" gives name "k=a" and
		/// value "b". A line without '=' doesn't match.
		/// </summary>
		protected static Regex _reg_val_ini = new Regex(@"^(.*)=(.*)$");

		private String _name = "";
		private String _type = "";
		/// <summary>
		/// Taken from the RemotingClient singleton when the plugin is built, so every instance
		/// talks through the same client.
		/// </summary>
		private RemotingClient _rem = RemotingClient.Instance;

		/// <summary>
		/// Returns a handle above zero, or -1 when either the root or the path can't be opened; a
		/// root handle of 0 also counts as failure. With create set, both calls are asked to create
		/// what is missing.
		/// </summary>
		public Int32 OpenRegKey(Int32 uid, String path, Boolean create = false)
		{
			Int32 keyRoot = -1;
			if (0 < (keyRoot = _rem.Reg_OpenRoot(uid, create)))
			{
				return _rem.Reg_OpenKey(keyRoot, path, create);
			}

			return -1;
		}

		public void SetRegValue(Int32 keyid, RegistryValueKind type, String name, String value)
		{
			_rem.Reg_SetValue(keyid, type, name, value);
		}

		public RegistryValue GetRegValue(Int32 keyid, String name)
		{
			return _rem.Reg_GetValue(keyid, name);
		}

		/// <summary>
		/// Opens the key without creating it and turns each non-empty subkey name into a
		/// ClientConnection for this plugin's Name and the uid. When the key can't be opened, the
		/// result is an empty list rather than null.
		/// </summary>
		public List<ClientConnection> EnumerateConnections(Int32 uid, String path)
		{
			Int32 keyConn;
			
			if (0 < (keyConn = this.OpenRegKey(uid, path, false)))
			{
				return _rem.Reg_EnumerateSubKeys(keyConn)
					.Where(n => !n.IsEmpty())
					.Select(n => new ClientConnection(_name, n, uid))
					.ToList();
			}

			return new List<ClientConnection>();
		}

		public void DeleteRegKey(Int32 uid, String path)
		{
			Int32 keyEntry;
			if (0 < (keyEntry = this.OpenRegKey(uid, path, false)))
			{
				_rem.Reg_DeleteKey(keyEntry);
			}
		}

		/// <summary>
		/// Does nothing when the source key is absent. Otherwise the destination key is deleted
		/// first, so the copy replaces what was there instead of merging with it; it is then
		/// recreated and filled with the source's subkeys.
		/// </summary>
		public void CopyRegKey(Int32 srcid, String path, Int32 dstid)
		{
			Int32 keyEntrySrc, keyEntryDst;
			if (0 < (keyEntrySrc = this.OpenRegKey(srcid, path, false)))
			{
				this.DeleteRegKey(dstid, path);
				if (0 < (keyEntryDst = this.OpenRegKey(dstid, path, true)))
				{
					_rem.Reg_DuplicateSubKeys(keyEntrySrc, keyEntryDst, true);
				}
			}
		}

		public Boolean RegKeyExists(Int32 uid, String path)
		{
			return 0 < this.OpenRegKey(uid, path, false);
		}

		/// <summary>
		/// Grants every operation for every uid.
		/// </summary>
		public bool CanDo(Int32 uid, MgrConsolePluginOperation op)
		{
			return true;
		}

		#region NxcConsolePlugin Members

		public String Name
		{
			get { return _name; }
		}

		public String Type
		{
			get { return _type; }
		}

		public RemotingClient Remoting
		{
			get { return _rem; }
		}

		/// <summary>
		/// Call this before building paths or connections, since Type and Name start out empty.
		/// </summary>
		public void SetPluginInfo(String name, String type)
		{
			_type = type;
			_name = name;
		}

		/// <summary>
		/// Rooted at the settings' installation path rather than PROGRAM_PATH. It creates the
		/// folder on first use, so callers can write files straight into it.
		/// </summary>
		public static String GetConfigPath(String id)
		{
			String path = Path.Combine(MgrSettings.Instance.InstallationPath, CONSOLE_REPOSITORY, id);
			if (!Directory.Exists(path))
			{
				Directory.CreateDirectory(path);
			}
			return path;
		}

		/// <summary>
		/// Unlike GetConfigPath, this builds the path under CONFIG_REPOS and doesn't create it.
		/// </summary>
		public static String GetRepositoryPath(String id)
		{
			return Path.Combine(CONFIG_REPOS, id);
		}

		public static String GetTemplateRepPath(String tmplName)
		{
			return Path.Combine(CONFIG_REPOS, TEMPLATE_SUBPATH, tmplName);
		}

		#endregion
	}
}
