/*
 * Manages a client's connection entries in its remote registry and launches local FLTK helper
 * programs that edit that client's configuration. Registry data is exported to text files in a
 * per-client folder: sessions.conf in a typed "name=digit value" form, and four more files in
 * plain INI form. The program runs with its environment pointing at that folder. If it ends with
 * an exit code other than -1, the files are parsed back into the registry, replacing the old
 * subkeys. StartTermProp also downloads, unpacks, repacks and uploads a files.tar.gz archive
 * around the run.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using Brimelio.Manager.Client;
using Brimelio.Manager.Common;
using Brimelio.Manager.Console;
using Brimelio.Manager.Logging;
using Brimelio.Manager.Settings;
using Brimelio.Manager.Toolkit;
using Brimelio.Manager.Toolkit.ProcessExtensions;


namespace Brimelio.Manager.NxcApi
{
	public class NxcLinuxConsolePlugin : NxcConsolePlugin
	{
		/// <summary>
		/// These paths are relative to the uid's root and start with the sessions.conf subkey,
		/// which ExportSessions and ImportSessions map to a file.
		/// </summary>
		public const String CLIENT_REG_PATH = "sessions.conf\\HKEY_LOCAL_MACHINE\\Software\\Microsoft\\WBT\\Clients\\Registration";
		public const String SHELL_REG_PATH = "sessions.conf\\HKEY_LOCAL_MACHINE\\Software\\Microsoft\\WBT\\Shell";
		public const String CONN_REG_SUBPATH = "\\Connections\\";
		private const String TERM_EXE = "term.exe";

		/// <summary>
		/// Makes sure CONFIG_REPOS exists once per process. When it is missing but SERVER_REPOS
		/// exists, a directory link to it is tried first, and a plain folder is made only if the
		/// link fails. Any exception is logged and swallowed, so type initialisation doesn't fail.
		/// </summary>
		static NxcLinuxConsolePlugin()
		{
			try
			{
				if (!Directory.Exists(CONFIG_REPOS))
				{
					if (Directory.Exists(SERVER_REPOS))
					{
						if (SymbolicLink.CreateDirectoryLink(CONFIG_REPOS, SERVER_REPOS))
						{
							return;
						}
					}
					Directory.CreateDirectory(CONFIG_REPOS);
				}
			}
			catch (Exception e)
			{
				Log.LogException(e, false);
			}
		}

		#region NxcConsolePlugin Members

		public String GetPlatformName()
		{
			return "PKOS";
		}

		/// <summary>
		/// Joins the registration path, the plugin Type and the connection name: Type "X" and name
		/// "Office" give "sessions.conf\...\Registration\X\Connections\Office".
		/// </summary>
		private String GetConnRegPath(String name)
		{
			return Path.Combine(CLIENT_REG_PATH, this.Type + CONN_REG_SUBPATH + name);
		}

        public int OpenConnectionKey(int uid, String name, bool create = false)
		{
			return this.OpenRegKey(uid, this.GetConnRegPath(name), create);
		}

		/// <summary>
		/// Passes the Connections folder with its trailing separator to the base method, which
		/// opens and lists it.
		/// </summary>
		public List<ClientConnection> EnumerateConnections(int uid)
		{
			return this.EnumerateConnections(uid, Path.Combine(CLIENT_REG_PATH, this.Type + CONN_REG_SUBPATH));
		}

        /// <summary>
        /// The config uuid update runs after the delete attempt whether or not the key existed.
        /// </summary>
        public void Delete(int uid, String name)
		{
			this.DeleteRegKey(uid, this.GetConnRegPath(name));
			this.Remoting.ClientCfg_UpdateConfigUuid(uid);
		}

		public void Copy(int srcid, String name, int dstid)
		{
			this.CopyRegKey(srcid, this.GetConnRegPath(name), dstid);
		}

        public bool Exists(int uid, String name)
		{
			return this.RegKeyExists(uid, this.GetConnRegPath(name));
		}

        /// <summary>
        /// True when a key for this plugin's Type exists under the registration path, whether or
        /// not it holds any connections.
        /// </summary>
        public bool HasClient(int uid)
		{
			return this.RegKeyExists(uid, Path.Combine(CLIENT_REG_PATH, this.Type));
		}

        /// <summary>
        /// Runs the terminal program on a new thread so the caller isn't blocked; the worker
        /// refreshes the console's connection list once StartTerm returns.
        /// </summary>
        public void ShowTermApplet(IMgrConsole console, int uid, String args)
		{
			Thread termApp = new Thread(this.showTermApplet_DoWork);
			termApp.Start(new NxcParams(console, uid, args));
		}

		private void showTermApplet_DoWork(Object obj)
		{
			NxcParams par = (NxcParams)obj;
			NxcLinuxConsolePlugin.StartTerm(this.Remoting, par.UserId, par.Args);
			par.Console.RefreshConnectionList();
		}

        /// <summary>
        /// Prefers the "Serial" value under the root's "properties" key. Without that key it falls
        /// back to "_templates\" plus the client's config group name, so the per-client folder
        /// becomes a template subfolder. When neither exists it returns "", which makes
        /// GetConfigPath return the repository folder itself.
        /// </summary>
        public static String GetClientSerial(RemotingClient rem, int uid)
		{
			int keyRoot, keyProps;
			if (0 < (keyRoot = rem.Reg_OpenRoot(uid, false)))
			{
				if (0 < (keyProps = rem.Reg_OpenKey(keyRoot, "properties", false)))
				{
					return rem.Reg_GetValue(keyProps, "Serial").String;
				}
			}

			ConfigGroup group;
			if (null != (group = rem.ConfigGroup_Get(uid)))
			{
				return "_templates\\" + group.Name;
			}

			return "";
		}

        /// <summary>
        /// Reads the "ID" value of the WIN32.ZIP entry in Info.txt, with its "&lt;...&gt;" tag
        /// stripped by NxcIni.ExtractValue. DEF_FLTK is returned only when the keys are missing,
        /// and StartFltkApp may still reject the value it gets.
        /// </summary>
        public static String GetFltkSignature(RemotingClient rem, int uid)
		{
			int keyRoot, keyInfo;
			if (0 < (keyRoot = rem.Reg_OpenRoot(uid, false)))
			{
				if (0 < (keyInfo = rem.Reg_OpenKey(keyRoot, "Info.txt\\WIN32.ZIP", false)))
				{
					return NxcIni.ExtractValue(rem.Reg_GetValue(keyInfo, "ID").String);
				}
			}
			return NxcLinuxConsolePlugin.DEF_FLTK;
		}

        /// <summary>
        /// Same lookup as GetFltkSignature, but for the ppd.tar.gz entry, falling back to DEF_PPD.
        /// </summary>
        public static String GetPpdSignature(RemotingClient rem, int uid)
		{
			int keyRoot, keyInfo;
			if (0 < (keyRoot = rem.Reg_OpenRoot(uid, false)))
			{
				if (0 < (keyInfo = rem.Reg_OpenKey(keyRoot, "Info.txt\\ppd.tar.gz", false)))
				{
					return NxcIni.ExtractValue(rem.Reg_GetValue(keyInfo, "ID").String);
				}
			}
			return NxcLinuxConsolePlugin.DEF_PPD;
		}

        /// <summary>
        /// Writes the seven values the term tool reads for one connection. For name "Office" and
        /// client "X", the delete arguments become "-d X -s 'Office'" and the properties arguments
        /// "-c X -s 'Office'"; the start arguments are the bare name.
        /// </summary>
        public void SetGenericTermConfig(int key, String name, String client, String startExe)
		{
			// generic term properties
			SetRegValue(key, RegistryValueKind.String, REGVALUE_DESCRIPTION, name);
			SetRegValue(key, RegistryValueKind.String, REGVALUE_DELETE_CMD_LINE_ARGS, "-d " + client + " -s '" + name + "'");
			SetRegValue(key, RegistryValueKind.String, REGVALUE_DELETE_EXE, "/usr/X11R6/bin/_term");
			SetRegValue(key, RegistryValueKind.String, REGVALUE_PROPERTIES_CMD_LINE_ARGS, "-c " + client + " -s '" + name + "'");
			SetRegValue(key, RegistryValueKind.String, REGVALUE_PROPERTIES_EXE, "/usr/X11R6/bin/_term");
			SetRegValue(key, RegistryValueKind.String, REGVALUE_START_CMD_LINE_ARGS, name);
			SetRegValue(key, RegistryValueKind.String, REGVALUE_START_EXE, startExe);
		}

        /// <summary>
        /// Each step runs only if the one before it succeeded: export the registry to files, fetch
        /// files.tar.gz, unpack it, then run term.exe with no arguments. Only a started process
        /// whose exit code isn't -1 leads to the import, repack and upload, and the results of
        /// repacking and uploading aren't checked.
        /// </summary>
        public static void StartTermProp(RemotingClient rem, int uid)
		{
			String serial, sigFltk, sigPpd;
			Process proc = null;

			serial = NxcLinuxConsolePlugin.GetClientSerial(rem, uid);
			sigFltk = NxcLinuxConsolePlugin.GetFltkSignature(rem, uid);
			sigPpd = NxcLinuxConsolePlugin.GetPpdSignature(rem, uid);

			NxcLinuxConsolePlugin.ExportConfig(rem, serial, uid);

			if (NxcLinuxConsolePlugin.GetConfigFile(rem, serial, "files.tar.gz"))
			{
				if (NxcLinuxConsolePlugin.UnpackCfgFiles(serial))
				{
					if ((proc = NxcLinuxConsolePlugin.StartFltkApp(TERM_EXE, "", serial, sigFltk, sigPpd)) != null && proc.ExitCode != -1)
					{
						NxcLinuxConsolePlugin.ImportConfig(rem, serial, uid);
						NxcLinuxConsolePlugin.RepackCfgFiles(serial);
						PutConfigFile(rem, serial, "files.tar.gz");
					}
				}
			}
		}

        public static void StartTerm(RemotingClient rem, int uid, String options)
		{
			NxcLinuxConsolePlugin.StartFltkApp(rem, uid, TERM_EXE, options);
		}

        /// <summary>
        /// The same export-run-import cycle as StartTermProp, without the archive. After a
        /// successful import, the config uuid is updated through RemotingClient.Instance.
        /// </summary>
        public static void StartFltkApp(RemotingClient rem, int uid, String exe, String options)
		{
			String serial, sigFltk, sigPpd;
			Process proc = null;
			RemotingClient remoting = RemotingClient.Instance;
			serial = NxcLinuxConsolePlugin.GetClientSerial(rem, uid);
			sigFltk = NxcLinuxConsolePlugin.GetFltkSignature(rem, uid);
			sigPpd = NxcLinuxConsolePlugin.GetPpdSignature(rem, uid);

			NxcLinuxConsolePlugin.ExportConfig(rem, serial, uid);

			if ((proc = NxcLinuxConsolePlugin.StartFltkApp(exe, options, serial, sigFltk, sigPpd)) != null && proc.ExitCode != -1)
			{
				NxcLinuxConsolePlugin.ImportConfig(rem, serial, uid);
				remoting.ClientCfg_UpdateConfigUuid(uid);
			}
		}

		/// <summary>
		/// Signatures that resolve outside FLTK_UTILS_PATH are replaced by the defaults before they
		/// are used as folder names. The FLTK folder also falls back to the default when it is
		/// missing, but the PPD folder is used as it is. REGISTRYPATH points the child at the
		/// sessions.conf that ExportSessions wrote and ImportSessions later reads.
		/// </summary>
		public static Process StartFltkApp(String exe, String args, String serial, String fltkSig, String ppdSig)
		{
			if (!NxcLinuxConsolePlugin.IsWithinFltkUtils(fltkSig))
			{
				fltkSig = NxcLinuxConsolePlugin.DEF_FLTK;
			}
			if (!NxcLinuxConsolePlugin.IsWithinFltkUtils(ppdSig))
			{
				ppdSig = NxcLinuxConsolePlugin.DEF_PPD;
			}

			String fltkPath = Path.Combine(NxcLinuxConsolePlugin.FLTK_UTILS_PATH, fltkSig);
			String ppdPath = Path.Combine(NxcLinuxConsolePlugin.FLTK_UTILS_PATH, ppdSig);
			String configPath = NxcLinuxConsolePlugin.GetConfigPath(serial);

			if (!Directory.Exists(fltkPath))
			{
				fltkPath = Path.Combine(NxcLinuxConsolePlugin.FLTK_UTILS_PATH, NxcLinuxConsolePlugin.DEF_FLTK);
			}
			// Built after the existence check, so the program runs from DEF_FLTK too when the
			// signature's folder is missing.
			String fltkExe = Path.Combine(fltkPath, exe);

			// The working folder and the variables are the child's own, so the console's stay as
			// they are and programs started at once for different clients do not get each other's.
			var environment = new Dictionary<string, string>
			{
				["UTILSPATH"] = NxcLinuxConsolePlugin.UTILS_PATH,
				["LANG"] = NxcLinuxConsolePlugin.DEF_LANG,
				["LANGPATH"] = fltkPath,
				["PPDPATH"] = ppdPath,
				["REGISTRYPATH"] = Path.Combine(configPath, "sessions.conf")
			};

			// Callers treat a null result as a failed start and read ExitCode on anything else.
			return ProcessHelper.CreateProcess(fltkExe, args, true, false, configPath, environment);
		}

		/// <summary>
		/// The combined path is fully resolved, so ".." segments and rooted names are judged by
		/// where they land. For example, "..\x" resolves into the Nxc folder and fails, "abc"
		/// passes, and an empty name equals the base and passes. Any exception, such as one from a
		/// null name, gives false.
		/// </summary>
		private static bool IsWithinFltkUtils(String name)
		{
			try
			{
				String basePath = Path.GetFullPath(NxcLinuxConsolePlugin.FLTK_UTILS_PATH).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
				String fullPath = Path.GetFullPath(Path.Combine(NxcLinuxConsolePlugin.FLTK_UTILS_PATH, name)).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
				// The separator appended to basePath keeps a sibling folder such as "FLTK2" from
				// passing the prefix test.
				return fullPath.Equals(basePath, StringComparison.OrdinalIgnoreCase)
					|| fullPath.StartsWith(basePath + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase);
			}
			catch (Exception)
			{
				return false;
			}
		}

        /// <summary>
        /// The instance methods from here to ImportSessions forward to the static versions with
        /// this plugin's Remoting client.
        /// </summary>
        public void ExportConfig(String serial, int uid)
		{
			NxcLinuxConsolePlugin.ExportConfig(this.Remoting, serial, uid);
		}

        public void ImportConfig(String serial, int uid)
		{
			NxcLinuxConsolePlugin.ImportConfig(this.Remoting, serial, uid);
		}

        public void ImportIni(int uid, String subkey, String path)
		{
			NxcLinuxConsolePlugin.ImportIni(this.Remoting, uid, subkey, path);
		}

        public void ExportIni(int uid, String subkey, String path)
		{
			NxcLinuxConsolePlugin.ExportIni(this.Remoting, uid, subkey, path);
		}

        public void ExportSessions(String id, int uid)
		{
			NxcLinuxConsolePlugin.ExportSessions(this.Remoting, id, uid);
		}

        public void ImportSessions(String id, int uid)
		{
			NxcLinuxConsolePlugin.ImportSessions(this.Remoting, id, uid);
		}

        /// <summary>
        /// Writes five files into the client's config folder; ImportConfig reads the same five
        /// back, so the two lists must stay in step.
        /// </summary>
        public static void ExportConfig(RemotingClient rem, String serial, int uid)
		{
			String cfgpath = NxcLinuxConsolePlugin.GetConfigPath(serial);

			NxcLinuxConsolePlugin.ExportSessions(rem, serial, uid);
			NxcLinuxConsolePlugin.ExportIni(rem, uid, "Info.txt", Path.Combine(cfgpath, "Info.txt"));
			NxcLinuxConsolePlugin.ExportIni(rem, uid, "Sessions.txt", Path.Combine(cfgpath, "Sessions.txt"));
			NxcLinuxConsolePlugin.ExportIni(rem, uid, "wfclient.ini", Path.Combine(cfgpath, "wfclient.ini"));
			NxcLinuxConsolePlugin.ExportIni(rem, uid, "appsrv.ini", Path.Combine(cfgpath, "appsrv.ini"));
		}

        public static void ImportConfig(RemotingClient rem, String serial, int uid)
		{
			String cfgPath = NxcLinuxConsolePlugin.GetConfigPath(serial);

			NxcLinuxConsolePlugin.ImportSessions(rem, serial, uid);
			NxcLinuxConsolePlugin.ImportIni(rem, uid, "Info.txt", cfgPath + "\\Info.txt");
			NxcLinuxConsolePlugin.ImportIni(rem, uid, "Sessions.txt", cfgPath + "\\Sessions.txt");
			NxcLinuxConsolePlugin.ImportIni(rem, uid, "wfclient.ini", cfgPath + "\\wfclient.ini");
			NxcLinuxConsolePlugin.ImportIni(rem, uid, "appsrv.ini", cfgPath + "\\appsrv.ini");
		}

        /// <summary>
        /// INI files come back as String values only, so a value's earlier registry type isn't
        /// kept.
        /// </summary>
        public static void ImportIni(RemotingClient rem, int uid, String subkey, String path)
		{
			NxcLinuxConsolePlugin.Import(rem, uid, false, subkey, path);
		}

        /// <summary>
        /// Writes each subkey as a "[name]" section, then its "name=value" lines and a blank line;
        /// for example, Server "host1" under Main becomes "[Main]" and "Server=host1". The file is
        /// only created when both keys open, and failures are logged, not thrown.
        /// </summary>
        public static void ExportIni(RemotingClient rem, int uid, String subkey, String path)
		{
			int keyRoot, keyVals;
			try
			{
				if (0 < (keyRoot = rem.Reg_OpenRoot(uid, false)))
				{
					if (0 < (keyVals = rem.Reg_OpenKey(keyRoot, subkey, false)))
					{
						using (TextWriter file = new StreamWriter(path))
						{
							foreach (KeyValuePair<int, String> kvpGroup in rem.Reg_GetSubKeyMap(keyVals))
							{
								file.Write("[{0}]\r\n", kvpGroup.Value);
								foreach (String itemName in rem.Reg_EnumerateValues(kvpGroup.Key))
								{
									RegistryValue value = rem.Reg_GetValue(kvpGroup.Key, itemName);
									file.Write("{0}={1}\r\n", itemName, value.Value);
								}
								file.Write("\r\n");
							}
						}
					}
				}
			}
			catch (Exception e)
			{
				Log.LogException(e, false);
			}
		}

        public static void ImportSessions(RemotingClient rem, String id, int uid)
		{
			NxcLinuxConsolePlugin.Import(rem, uid, true, "sessions.conf", Path.Combine(NxcLinuxConsolePlugin.GetConfigPath(id), "sessions.conf"));
		}

        /// <summary>
        /// The file is opened before the registry, so it is emptied even when the key can't be
        /// read. Import then skips it because its length is 0, which leaves the registry untouched.
        /// </summary>
        public static void ExportSessions(RemotingClient rem, String id, int uid)
		{
			int keyRoot, keySessions;

			try
			{
				using (TextWriter writer = new StreamWriter(NxcLinuxConsolePlugin.GetConfigPath(id) + "\\sessions.conf"))
				{
					if (0 < (keyRoot = rem.Reg_OpenRoot(uid, false)))
					{
						if (0 < (keySessions = rem.Reg_OpenKey(keyRoot, "sessions.conf", false)))
						{
							foreach (KeyValuePair<int, String> kvpGroup in rem.Reg_GetSubKeyMap(keySessions))
							{
								// An existing "END" group is skipped, and the fixed trailer below
								// is always written last in its place.
								if (!kvpGroup.Value.Equals("END"))
								{
									writer.Write("[" + kvpGroup.Value + "]\r\n");
									foreach (String itemName in rem.Reg_EnumerateValues(kvpGroup.Key))
									{
										RegistryValue value = rem.Reg_GetValue(kvpGroup.Key, itemName);
										// The numeric RegistryValueKind goes right before the
										// value, so String (1) "host" is written as
										// "Server=1host", which _reg_val_reg splits apart again on
										// import.
										writer.Write("{0}={1}{2}\r\n", itemName, (int)value.Type, value.Value);
									}
									writer.Write("\r\n");
								}
							}
							writer.Write("[\\END]\r\n");
							writer.Write("dummy=1dummy\r\n");
							writer.Write("\r\n");
						}
					}
				}
			}
			catch (Exception e)
			{
				Log.LogException(e, false);
			}
		}

		/// <summary>
		/// Replaces the whole subkey: any existing copy is deleted and recreated. Then each
		/// "[name]" line starts a child key, and the name=value lines after it go into that child.
		/// A missing or empty file changes nothing. Errors are logged, and values written before a
		/// failure stay in place.
		/// </summary>
		private static void Import(RemotingClient rem, int uid, bool regFile, String subkey, String path)
		{
			int keyRoot, keyTemp, keyTempItem = -1;
			Match match = null;
            Int32 kind;
            String line;
			
			try
			{
				FileInfo info = new FileInfo(path);
				if (info.Exists && info.Length > 0)
				{
					using (StreamReader file = info.OpenText())
					{
						// The root is opened with create set, so an import can make a root that an
						// export couldn't open.
						if (0 < (keyRoot = rem.Reg_OpenRoot(uid, true)))
						{
							if (0 < (keyTemp = rem.Reg_OpenKey(keyRoot, subkey, false)))
							{
								rem.Reg_DeleteKey(keyTemp);
							}

							if (0 < (keyTemp = rem.Reg_CreateKey(keyRoot, subkey)))
							{
								while ((line = file.ReadLine()) != null)
								{
									match = NxcLinuxConsolePlugin._reg_key.Match(line);
									if (match.Success)
									{
										keyTempItem = rem.Reg_CreateKey(keyTemp, match.Groups[1].Value.Trim());
									}
									else if (0 < keyTempItem)
									{
										if (regFile)
										{
											match = NxcLinuxConsolePlugin._reg_val_reg.Match(line);
											if (match.Success)
											{
												// The regex allows exactly one digit, so Parse can't
												// fail; the digit is cast straight to
												// RegistryValueKind.
												kind = Int32.Parse(match.Groups[2].Value);
												rem.Reg_SetValue(keyTempItem, (RegistryValueKind)kind, match.Groups[1].Value.Trim(), match.Groups[3].Value.Trim());
											}
										}
										else
										{
											match = NxcLinuxConsolePlugin._reg_val_ini.Match(line);
											if (match.Success)
											{
												rem.Reg_SetValue(keyTempItem, RegistryValueKind.String, match.Groups[1].Value.Trim(), match.Groups[2].Value.Trim());
											}
										}
									}
								}
							}
						}
					}
				}
			}
			catch (Exception e)
			{
				Log.LogException(e, false);
			}
		}

        /// <summary>
        /// Writes the downloaded bytes into the config folder. A null answer or any exception gives
        /// false, and the local file is only overwritten when data arrives.
        /// </summary>
        public static bool GetConfigFile(RemotingClient rem, String serial, String filename)
		{
			String path = Path.Combine(NxcLinuxConsolePlugin.GetConfigPath(serial), filename);
			Byte[] data = null;

			try
			{
				if ((data = rem.ClientCfg_GetConfigFile(serial, filename)) != null)
				{
					File.WriteAllBytes(path, data);
					return true;
				}
			}
			catch
			{
			}
			return false;
		}

        /// <summary>
        /// Any read or upload exception is swallowed and gives false.
        /// </summary>
        public static bool PutConfigFile(RemotingClient rem, String serial, String filename)
		{
			String path = Path.Combine(NxcLinuxConsolePlugin.GetConfigPath(serial), filename);
			Byte[] data = null;

			try
			{
				if ((data = File.ReadAllBytes(path)) != null)
				{
					rem.ClientCfg_PutConfigFile(serial, filename, data);
					return true;
				}
			}
			catch
			{
			}
			return false;
		}

        /// <summary>
        /// Extracts the archive from the repository folder; on failure it shows a warning box and
        /// returns false.
        /// </summary>
        public static bool UnpackCfgFiles(String id)
		{
			using (TarGzArchive arch = new TarGzArchive(Path.Combine(NxcLinuxConsolePlugin.GetRepositoryPath(id), "files.tar.gz")))
			{
				if (!arch.Extract())
				{
					MessageBox.Show(
						"Failed to unpack configuration files from '" + arch.FullName + "'.\r\nThe file may be corrupt. Please try to retrieve the client configuration again before proceeding.",
						"Configuration Extraction Error",
						MessageBoxButtons.OK, MessageBoxIcon.Warning);
					return false;
				}
			}
			return true;
		}

        /// <summary>
        /// Packs the config folder's "tmp" subfolder into files.tar.gz in the repository folder and
        /// returns the archive's own result.
        /// </summary>
        public static bool RepackCfgFiles(String id)
		{
			String cfgPath = NxcLinuxConsolePlugin.GetConfigPath(id);
			DirectoryInfo dir = new DirectoryInfo(Path.Combine(NxcLinuxConsolePlugin.GetConfigPath(id), "tmp"));

			using (TarGzArchive arch = new TarGzArchive(Path.Combine(NxcLinuxConsolePlugin.GetRepositoryPath(id), "files.tar.gz")))
			{
				return arch.CreateFrom(dir.FullName);
			}
		}

        #endregion
	}
}
