/*
 * Backs up a Manager installation from the command line or through a form. Main opens BackupForm
 * unless the silent switch is given, in which case it calls DoBackup directly. Initialize fills
 * the static install, MySQL bin and data paths and MySqlVersion, which DoMySqlDump,
 * DoMySqlDataCopy and DoBackup later read, so it must run before them; DoBackup calls it itself.
 * DoBackup exports the product's registry keys, then saves the database with mysqldump when that
 * tool is present and otherwise copies the raw data folder. It then adds the templates folder and
 * can pack everything into one archive. The service helpers log a missing service or a timeout and
 * return null or false instead of throwing.
 */
using Microsoft.VisualBasic.FileIO;
using Microsoft.Win32;
using Mono.Options;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Security.Principal;
using System.ServiceProcess;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Brimelio.Manager.Data.Backup.Properties;
using Brimelio.Manager.Logging;
using Brimelio.Manager.Models;
using Brimelio.Manager.Toolkit;
using Brimelio.Manager.Toolkit.Service;

namespace Brimelio.Manager.Data.Backup
{
	// MgrLib has a Brimelio.Manager.Console namespace.
	using Console = System.Console;

	internal static class MgrDbBackup
	{
		/// <summary>
		/// Passed to AttachConsole, this value asks for the console of the parent process.
		/// </summary>
		const int ATTACH_PARENT_PROCESS = -1;

		[DllImport("kernel32.dll")]
		private static extern bool AttachConsole(int dwProcessId);

		[DllImport("kernel32.dll", EntryPoint = "FreeConsole")]
		private static extern bool FreeConsole();


		private static string GetOptionParameter(string option)
		{
			return "";
		}


		/// <summary>
		/// Reads at most the first four bytes. Bytes not read stay zero, so an empty file matches
		/// no signature and gets Encoding.Default. The order of the tests matters: any file
		/// starting FF FE is reported as UTF-16LE, whatever the next two bytes are.
		/// </summary>
		public static Encoding GetEncoding(string filename)
		{
			// Read the BOM
			var bom = new byte[4];
			using (var file = new FileStream(filename, FileMode.Open, FileAccess.Read))
			{
				file.Read(bom, 0, 4);
			}

			// Analyze the BOM
			if (bom[0] == 0x2b && bom[1] == 0x2f && bom[2] == 0x76) return Encoding.UTF7;
			if (bom[0] == 0xef && bom[1] == 0xbb && bom[2] == 0xbf) return Encoding.UTF8;
			if (bom[0] == 0xff && bom[1] == 0xfe) return Encoding.Unicode; //UTF-16LE
			if (bom[0] == 0xfe && bom[1] == 0xff) return Encoding.BigEndianUnicode; //UTF-16BE
			if (bom[0] == 0 && bom[1] == 0 && bom[2] == 0xfe && bom[3] == 0xff) return Encoding.UTF32;
			return Encoding.Default;
		}

		/// <summary>
		/// Takes a three-part version that follows the word "Ver", as in mysqld --version output;
		/// "mysqld  Ver 8.0.33 for Win64" yields the group "8.0.33".
		/// </summary>
		public static readonly Regex VersionRx = new Regex(@"\bVer\s+(?<version>\d+\.\d+\.\d+)\b", RegexOptions.Compiled | RegexOptions.CultureInvariant);

		public static string MgrInstallPath { get; set; } = string.Empty;

		public static string MySqlBinPath { get; private set; } = string.Empty;

		public static string MySqlDataPath { get; private set; } = string.Empty;

		public static Version? MySqlVersion { get; private set; } = null;

		/// <summary>
		/// Every return path of Initialize sets this field to that call's result.
		/// </summary>
		public static bool Initialized = false;

		/// <summary>
		/// Checks run in order: registry install path, bin folder, data folder, mysqld executable,
		/// then the version query. The first failure logs an event and returns false. Properties
		/// assigned before that failure keep their values, so MySqlBinPath can be set even when the
		/// folder does not exist.
		/// </summary>
		public static bool Initialize()
		{
			// Reads the 32-bit registry view, so on 64-bit Windows the product key is looked up
			// under the WOW64 branch.
			using (var regKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32)?.OpenSubKey(Resources.REG_KEY))
			{
				string? path = null;
				if (regKey != null)
				{
					path = (string?)regKey.GetValue(Resources.PATH_REG_VALUE, string.Empty) ?? string.Empty;
					MgrInstallPath = path ?? string.Empty;
				}

				// A missing key and a blank value both end here, because path stays null or empty.
				if (string.IsNullOrWhiteSpace(path))
				{
					Log.EventLog(EventLogEntryType.Error, "Failed to get telveNia Manager installation path from registry.");
					return Initialized = false;
				}
			}
			MySqlBinPath = Path.Combine(MgrInstallPath, Resources.MYSQL_BIN_SUBPATH);

			if (!Directory.Exists(MySqlBinPath))
			{
				Log.EventLog(EventLogEntryType.Warning, "MySQL binary path '" + MySqlBinPath + "' does not exist.");
				return Initialized = false;
			}
			MySqlDataPath = Path.Combine(MgrInstallPath, Resources.MYSQL_DATA_SUBPATH);
			if (!Directory.Exists(MySqlDataPath))
			{
				Log.EventLog(EventLogEntryType.Warning, "MySQL data path '" + MySqlDataPath + "' does not exist.");
				return Initialized = false;
			}

			var exePath = Path.Combine(MySqlBinPath, Resources.MYSQLD_EXE);
			if (!File.Exists(exePath))
			{
				Log.EventLog(EventLogEntryType.Warning, "MySQL daemon binary '" + Resources.MYSQLD_EXE + "' does not exist in MySQL binary path '" + MySqlBinPath + "'.");
				return Initialized = false;
			}

			try
			{
				// All of stdout is read before WaitForExit, so a full output pipe cannot keep the
				// child waiting forever.
				var psi = new ProcessStartInfo(exePath, "--version")
						{
							UseShellExecute = false,
							RedirectStandardOutput = true,
							CreateNoWindow = true
						};
				using var proc = Process.Start(psi);
				var output = proc!.StandardOutput.ReadToEnd();
				proc.WaitForExit();

				var match = VersionRx.Match(output);
				// Only a parsed version gives true. Output without a match falls through to false
				// without any log entry.
				if (match.Success && Version.TryParse(match.Groups["version"].Value, out var version))
				{
					MySqlVersion = version;
					return Initialized = true;
				}
			}
			catch (Exception ex)
			{
				Log.EventLog(EventLogEntryType.Error, "Failed to execute '" + exePath + "' to get MySQL version (" + ex.Message + ").");
			}
			return Initialized = false;
		}

		public static string ExportRegistryKey(string regKeyPath, string exportFilePath, bool overwriteExisting = true)
		{
			var rv = string.Empty;

			var fi = new FileInfo(exportFilePath);
			try
			{
				// Builds a command such as REG EXPORT "key" "C:\full\path.reg" /y. Double quotes
				// inside the key path are escaped with a backslash, and FullName resolves a
				// relative file path against the current directory.
				var psi = new ProcessStartInfo("REG", $"EXPORT \"{regKeyPath?.Replace("\"", "\\\"")}\" \"{fi.FullName}\"{(overwriteExisting ? " /y" : "")}");
				psi.WindowStyle = ProcessWindowStyle.Hidden;
				psi.UseShellExecute = false;
				psi.RedirectStandardError = true;
				psi.RedirectStandardOutput = true;
				using (var proc = Process.Start(psi))
				{
					proc.StandardError.ReadToEnd();
					var stdout = proc.StandardOutput.ReadToEnd();
					proc.WaitForExit();

					rv = stdout;
				}
				// FileInfo caches whether the file exists, so Refresh is needed to see the file
				// reg.exe just wrote.
				fi.Refresh();
				if (fi.Exists)
				{
					var rxRegKey = new Regex(@"^(\[[a-zA-Z0-9 \\]\])$");
					var rxLM10 = new Regex(@"\[(?:HKEY_LOCAL_MACHINE|HKLM)\\SOFTWARE(?:\\Wow6432Node)?\\telveNia\\telveNia Manager[^\r\s\]*\]$");
					var exportFileLines = File.ReadAllLines(fi.FullName);
				}
			}
			catch (Exception ex)
			{
				Console.WriteLine(ex.Message);
				Console.WriteLine(rv);
			}

			return rv;
		}

		/// <summary>
		/// The returned controller belongs to the caller, who must dispose it; the helpers below do
		/// this with using. Only InvalidOperationException is turned into null, and any other
		/// exception propagates.
		/// </summary>
		public static ServiceControllerEx? GetExistingService(string serviceName)
		{
			try
			{
				// ServiceControllerEx reaches the services where there is no service control
				// manager (Mono): the database host and the services run by mono-service.
				var sc = new ServiceControllerEx(serviceName);
				sc.Refresh();
				// Status is null for an unknown service name, so reading it here tests whether the
				// service exists.
				var _ = sc.Status ?? throw new InvalidOperationException(); // If refresh succeeds, status will be accessible if exists
				return sc;
			}
			catch (InvalidOperationException)
			{
				Log.EventLog(EventLogEntryType.Warning, "Service '" + serviceName + "' not found.");
			}
			return null;
		}

		/// <summary>
		/// Returns null both when the service is unknown and when the second refresh fails.
		/// </summary>
		public static ServiceControllerStatus? GetServiceStatus(string serviceName)
		{
			using (var sc = GetExistingService(serviceName))
			{
				if (sc != null)
				{
					try
					{
						sc.Refresh();
						return sc.Status;
					}
					catch (InvalidOperationException)
					{
						Log.EventLog(EventLogEntryType.Warning, "Service '" + serviceName + "' not found.");
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Returns true at once if the service is already running. Otherwise it calls Start, waits
		/// up to the timeout and re-checks the status. Any InvalidOperationException, including one
		/// thrown by Start, is logged as "not found" and gives false, as does a timeout.
		/// </summary>
		public static bool EnsureServiceRunning(string serviceName, TimeSpan timeout)
		{
			using (var sc = GetExistingService(serviceName))
			{
				if (sc != null)
				{
					try
					{
						sc.Refresh();
						if (sc.Status == ServiceControllerStatus.Running)
							return true;

						sc.Start();
						sc.WaitForStatus(ServiceControllerStatus.Running, timeout);
						return sc.Status == ServiceControllerStatus.Running;
					}
					catch (InvalidOperationException)
					{
						Log.EventLog(EventLogEntryType.Warning, "Service '" + serviceName + "' not found.");
					}
					catch (System.ServiceProcess.TimeoutException)
					{
						Log.EventLog(EventLogEntryType.Error, "Timeout occurred while waiting for service '" + serviceName + "' to start.");
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Mirrors EnsureServiceRunning: true at once if already stopped, otherwise Stop, then wait
		/// up to the timeout and re-check. A missing service or a timeout is logged and gives
		/// false.
		/// </summary>
		public static bool EnsureServiceStopped(string serviceName, TimeSpan timeout)
		{
			using (var sc = GetExistingService(serviceName))
			{
				if (sc != null)
				{
					try
					{
						sc.Refresh();
						if (sc.Status == ServiceControllerStatus.Stopped)
							return true;

						sc.Stop();
						sc.WaitForStatus(ServiceControllerStatus.Stopped, timeout);
						return sc.Status == ServiceControllerStatus.Stopped;
					}
					catch (InvalidOperationException)
					{
						Log.EventLog(EventLogEntryType.Warning, "Service '" + serviceName + "' not found.");
					}
					catch (System.ServiceProcess.TimeoutException)
					{
						Log.EventLog(EventLogEntryType.Error, "Timeout occurred while waiting for service '" + serviceName + "' to stop.");
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Windows Forms needs a single-threaded apartment on the UI thread.
		/// </summary>
		[STAThread]
		private static void Main(string[] args)
		{
			// Each OptionSet callback sets its flag when the switch appears, since v is non-null
			// for a switch that is present.
			bool help = false;
			bool overwrite = false;
			bool appendDate = false;
			bool appendTime = false;
			bool compress = false;
			bool silent = false;

			var outputDirArg = string.Empty;

			Log.Source = "MgrDbBackup";

			Application.EnableVisualStyles();
			Application.SetCompatibleTextRenderingDefault(false);

			// With no arguments, the form opens with no preset options. The result of Initialize
			// is not checked here; the form reads the static paths it fills.
			if (args.Length < 1)
			{
				Initialize(); // Needed for BackupForm
				Application.Run(new BackupForm());
				return;
			}

			// Each key lists aliases separated by |, so -f, /f and --overwrite all set the same
			// flag.
			var opts = new OptionSet() 
			{
				{ "?|h|help", "Displays the help dialog.", v => help = v is not null },
				{ "f|overwrite", "Overwrite existing backup file or folder of the same name.", v => overwrite = v is not null },
				{ "d|date", "Append date to backup name (yyyyMMdd).", v => appendDate = v is not null },
				{ "t|time", "Append time to backup name (HHmm).", v => appendTime = v is not null },
				{ "z|zip", "Overwrite existing backup file or folder of the same name.", v => compress = v is not null },
				{ "s|silent", "Do not show progress or error GUI.", v => silent = v is not null }
			};

			// The first argument left after the switches is the output folder. If parsing fails or
			// nothing is left, only the usage form is shown; this includes -h given without a
			// folder.
			if (opts.TryParse(args, out var remaining) && remaining is not null && remaining.Count > 0)
			{
				outputDirArg = remaining[0];
			}
			else
			{
				Application.Run(new UsageForm());
				return;
			}

			if (help)
			{
				Application.Run(new UsageForm());
				return;
			}

			// The result is ignored here because DoBackup runs Initialize again and stops when it
			// fails.
			Initialize();

			if (!silent)
			{
				Application.Run(new BackupForm(outputDirArg, compress, appendDate, appendTime, overwrite));
				return;
			}

			// In silent mode, DoBackup's result is discarded and its exceptions propagate out of
			// Main.
			DoBackup(outputDirArg, compress, appendDate, appendTime, overwrite);
		}

		public static void DoMySqlDump(string destPath, out string outFilePath, bool compress = true, bool overwrite = true)
		{
			// First, ensure MySQL is running for dump
			if (!EnsureServiceRunning(Resources.TZMYSQL_SVC_NAME, TimeSpan.FromMinutes(2)))
			{
				throw new ApplicationException("MySQL service is not running and could not be started. Backup cannot proceed.");
			}

			outFilePath = Path.Combine(destPath, $"MgrDatabase{(DateTime.Now.ToString("_yyyyMMdd"))}{DateTime.Now.ToString("_HHmm")}{(MySqlVersion is not null ? $"_mysql{MySqlVersion}" : "")}{(compress ? ".7z" : ".sql")}");

			if (File.Exists(outFilePath))
			{
				if (overwrite)
				{
					File.Delete(outFilePath);
				}
				else
				{
					throw new ApplicationException("MySQL dump file '" + outFilePath + "' already exists. Backup cannot proceed.");
				}
			}

			var mysqldump = Path.Combine(MySqlBinPath, Resources.MYSQLDUMP_EXE);
			// With compression, mysqldump output is piped into 7z's stdin (-si), so no
			// uncompressed dump touches the disk. 7z.exe must sit in the program's own folder;
			// -mx=3 sets the compression level and -mmt=on turns on multithreading.
			if (compress)
			{
				// We need 7z for compression
				var sevenZip = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "7z.exe");
				if (!File.Exists(sevenZip))
				{
					throw new FileNotFoundException("7z.exe not found in '" + AppDomain.CurrentDomain.BaseDirectory + "'. Compression cannot proceed.");
				}

				var dumpStartInfo = new ProcessStartInfo(mysqldump, Resources.DUMP_ARGS)
				{
					UseShellExecute = false,
					RedirectStandardOutput = true,
					RedirectStandardError = true,
					CreateNoWindow = true
				};

				var sevenZipStartInfo = new ProcessStartInfo(sevenZip, $"a -si \"{outFilePath}\" -mx=3 -mmt=on")
				{
					UseShellExecute = false,
					RedirectStandardInput = true,
					RedirectStandardError = true,
					CreateNoWindow = true
				};

				using (var dumpProc = Process.Start(dumpStartInfo))
				using (var sevenZipProc = Process.Start(sevenZipStartInfo))
				{
					// Dump stdout -> 7z stdin
					dumpProc!.StandardOutput.BaseStream.CopyTo(sevenZipProc!.StandardInput.BaseStream);
					// Closing stdin tells 7z the input has ended. Without this 7z keeps waiting,
					// and WaitForExit never returns.
					sevenZipProc.StandardInput.Close();

					// Read stderr from both
					string dumpErrors = dumpProc.StandardError.ReadToEnd();
					string zipErrors = sevenZipProc.StandardError.ReadToEnd();

					dumpProc.WaitForExit();
					sevenZipProc.WaitForExit();

					// Exit codes are checked only after both processes finish, and mysqldump's is
					// checked first, so its failure is the one reported when both fail.
					if (dumpProc.ExitCode != 0)
					{
						throw new ApplicationException($"mysqldump failed with exit code {dumpProc.ExitCode}. Error output: {dumpErrors}");
					}

					if (sevenZipProc.ExitCode != 0)
					{
						throw new ApplicationException($"7z failed with exit code {sevenZipProc.ExitCode}. Error output: {zipErrors}");
					}
				}
			}
			else
			{
				var dumpStartInfo = new ProcessStartInfo(mysqldump, Resources.DUMP_ARGS)
				{
					UseShellExecute = false,
					RedirectStandardOutput = true,
					RedirectStandardError = true,
					CreateNoWindow = true
				};

				// Without compression, stdout streams straight into the file. FileShare.Read lets
				// other readers open it while it is being written.
				using (var dumpProc = Process.Start(dumpStartInfo))
				{
					if (dumpProc == null)
					{
						throw new ApplicationException("Failed to start mysqldump process.");
					}

					// The file is closed before stderr is read and the process waited on.
					using (var outFile = new FileStream(outFilePath, FileMode.Create, FileAccess.Write, FileShare.Read))
					{
						dumpProc.StandardOutput.BaseStream.CopyTo(outFile);
					}

					string errors = dumpProc.StandardError.ReadToEnd();
					dumpProc.WaitForExit();

					if (dumpProc.ExitCode != 0)
					{
						throw new ApplicationException($"mysqldump failed with exit code {dumpProc.ExitCode}. Error output: {errors}");
					}
				}

			}
		}


		/// <summary>
		/// With compress, destPath is the archive file, and an existing one is deleted only when
		/// overwrite is set. Without compress, the data folder is copied into destPath\data; an
		/// existing copy is deleted when overwrite is set and causes an exception otherwise. When
		/// it was deleted, CopyDirectory creates the target again.
		/// </summary>
		public static void DoMySqlDataCopy(string destPath, bool compress = true, bool overwrite = true)
		{
			var mysqlDataDir = new DirectoryInfo(MySqlDataPath);
			if (!mysqlDataDir.Exists)
			{
				throw new DirectoryNotFoundException("MySQL data directory '" + MySqlDataPath + "' does not exist.");
			}

			if (compress)
			{
				if (File.Exists(destPath) && overwrite)
				{
					File.Delete(destPath);
				}

				new SevenZip(destPath)
				{
					RecurseSubDirectories = true
				}.AddOrUpdate(new[] { MySqlDataPath });
			}
			else
			{
				var destDir = new DirectoryInfo(Path.Combine(destPath, "data"));
				if (destDir.Exists)
				{
					if (overwrite)
					{
						destDir.Delete(true);
					}
					else
					{
						throw new ApplicationException("Destination directory '" + destPath + "' already exists. Backup cannot proceed.");
					}
				}
				else
				{
					destDir.Create();
				}

				FileSystem.CopyDirectory(MySqlDataPath, destDir.FullName, overwrite);
			}
		}
		/// <summary>
		/// Failures found by the checks here are logged and give false. Errors from DoMySqlDump and
		/// DoMySqlDataCopy propagate as exceptions. With compress, the result is one archive beside
		/// the working folder, and the working folder is removed afterwards.
		/// </summary>
		public static bool DoBackup(string outputPath, bool compress, bool appendDate, bool appendTime, bool overwrite)
		{
			bool requiresStopStart = false;
			string? outFile = null;
			string regFilePath = "";

			if (!Initialize())
			{
				return false;
			}

			if (!outputPath.IsEmpty() && !Directory.Exists(outputPath))
			{
				Directory.CreateDirectory(outputPath);
			}

			// An empty outputPath means the current folder. A trailing separator is trimmed so the
			// join below, with this system's separator, adds only one.
			var backupDir = new DirectoryInfo($"{(outputPath.IsEmpty() ? (".") : (outputPath.Trim().TrimEnd('\\', '/')))}{Path.DirectorySeparatorChar}tenzigmgr{(appendDate ? (DateTime.Now.ToString("_yyyyMMdd")) : "")}{(appendTime ? (DateTime.Now.ToString("_HHmm")) : "")}");
			// The final archive sits next to the working folder: for D:\Backups with -d, it is
			// D:\Backups\tenzigmgr_yyyyMMdd.zip.
			if (compress)
			{
				regFilePath = backupDir.FullName + ".zip";
			}

			// Only an uncompressed backup checks for an existing folder. With compress, Create
			// simply reuses a folder that already exists.
			if (!compress)
			{
				if (backupDir.Exists)
				{
					if (overwrite)
					{
						backupDir.Delete(true);
					}
					else
					{
						Log.EventLog(EventLogEntryType.Error, "Destination directory '" + backupDir.FullName + "' already exists and overwrite is not enabled. Backup cannot proceed.");
						return false;
					}
				}
			}

			backupDir.Create();

			// Gathers up to three full key names: BASE_REG_PATH and X64_BASE_REG_PATH in the
			// 64-bit view, and BASE_REG_PATH in the 32-bit view. Keys that cannot be opened are
			// skipped, and ToString gives the name starting with HKEY_LOCAL_MACHINE.
			var keyPathsRootRegistry = new List<string>();

			using (var lmKeyNative = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64))
			{
				using (var byKey = lmKeyNative.OpenSubKey(Resources.BASE_REG_PATH))
				{
					if (byKey != null)
					{
						keyPathsRootRegistry.Add(byKey.ToString());
					}
				}
				using (var wowKey = lmKeyNative.OpenSubKey(Resources.X64_BASE_REG_PATH))
				{
					if (wowKey != null)
					{
						keyPathsRootRegistry.Add(wowKey.ToString());
					}
				}
			}
			using (var lmKeyWow = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32))
			{
				using (var byKey = lmKeyWow.OpenSubKey(Resources.BASE_REG_PATH))
				{
					if (byKey != null)
					{
						keyPathsRootRegistry.Add(byKey.ToString());
					}
				}
			}

			// The .reg file goes inside the working folder and takes that folder's name, for
			// example tenzigmgr_yyyyMMdd\tenzigmgr_yyyyMMdd.reg.
			var regPath = Path.Combine(backupDir.FullName, backupDir.Name + ".reg");

			// The excluded names are full key names.
			RegistryHelper.ExportRegistryKeys(keyPathsRootRegistry, regPath, new[] { Registry.LocalMachine.Name + "\\" + Resources.REG_KEY, Registry.LocalMachine.Name + "\\" + Resources.X64_REG_KEY });

			// A logical dump is made when mysqldump exists; otherwise the raw data files are
			// copied.
			if (File.Exists(Path.Combine(MySqlBinPath, Resources.MYSQLDUMP_EXE)))
			{
				DoMySqlDump(backupDir.FullName, out outFile, compress, overwrite);
			}
			else
			{
				var status = GetServiceStatus(Resources.MGR_SERVICE_NAME);

				// The stop and restart around the copy happen only when the MGR_SERVICE_NAME
				// service reports Running. The stop targets TZMYSQL_SVC_NAME, and the restart
				// targets MGR_SERVICE_NAME.
				if (status.HasValue && status == ServiceControllerStatus.Running)
				{
					requiresStopStart = true;
				}

				if (requiresStopStart && !EnsureServiceStopped(Resources.TZMYSQL_SVC_NAME, TimeSpan.FromMinutes(2)))
				{
					Log.EventLog(EventLogEntryType.Error, "Failed to stop telveNia Manager service.");
					return false;
				}

				// With compress, the data goes into data.7z inside the working folder; otherwise
				// it goes into the folder itself under "data".
				outFile = compress ? Path.Combine(backupDir.FullName, "data.7z") : null;
				try
				{
					DoMySqlDataCopy(outFile ?? backupDir.FullName, compress, overwrite);
				}
				catch
				{
					if (requiresStopStart)
					{
						EnsureServiceRunning(Resources.MGR_SERVICE_NAME, TimeSpan.FromMinutes(2));
					}
					throw;
				}

				if (requiresStopStart && !EnsureServiceRunning(Resources.MGR_SERVICE_NAME, TimeSpan.FromMinutes(2)))
				{
					Log.EventLog(EventLogEntryType.Error, "Failed to restart MySQL service.");
					return false;
				}
			}

			if (compress)
			{
				var templatesPath = Path.Combine(MgrInstallPath, Resources.TEMPLATES_FOLDER_SUBPATH);

				// Archives the dump or data archive, the .reg file and the templates folder into
				// the final archive, passing null for any that are missing. The working folder is
				// then deleted, leaving only the archive.
				new SevenZip(regFilePath)
				{
					RecurseSubDirectories = true
				}.AddOrUpdate(new[] { File.Exists(outFile) ? outFile : null, File.Exists(regPath) ? regPath : null, Directory.Exists(templatesPath) ? templatesPath : null });

				backupDir.Refresh();
				backupDir.Delete(true);
			}
			else
			{
				var templatesPath = Path.Combine(MgrInstallPath, Resources.TEMPLATES_FOLDER_SUBPATH);
				if (Directory.Exists(templatesPath))
				{
					// Without compression, templates are copied into the working folder under
					// TEMPLATES_FOLDER_NAME, replacing files only when overwrite is set.
					FileSystem.CopyDirectory(templatesPath, Path.Combine(backupDir.FullName, Resources.TEMPLATES_FOLDER_NAME), overwrite);
				}
			}
			return true;
		}
	}
}
