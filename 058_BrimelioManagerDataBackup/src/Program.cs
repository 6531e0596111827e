/*
 * Backs up the application's data folder and registry settings, either through a Windows Forms UI
 * or silently from the command line. Main parses switches with Mono.Options and shows a usage or
 * backup form unless silent mode is set; in silent mode it calls DoBackup directly. DoBackup reads
 * the install path from the 32-bit registry view and stops the Windows service if it is running.
 * It then exports registry keys to a .reg file, zips or copies the data, and restarts the service.
 * GetEncoding guesses a file's text encoding from its byte-order mark, and ExportRegistryKey runs
 * REG.EXE with arguments built by QuoteArgument.
 */
using Microsoft.VisualBasic.FileIO;
using Microsoft.Win32;
using Mono.Options;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.ServiceProcess;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Brimelio.Manager.Data.Backup.Properties;
using Brimelio.Manager.Logging;
using Brimelio.Manager.Toolkit;

namespace Brimelio.Manager.Data.Backup
{
    static class Program
    {
        /// <summary>
        /// Reads the first four bytes and tests the known byte-order marks in order, falling back
        /// to Encoding.Default when none matches. A shorter file leaves the remaining array slots
        /// zero, so a two-byte file FF FE still gives UTF-16LE and an empty file gives
        /// Encoding.Default. Throws if the file cannot be opened.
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
        /// Wraps a value in double quotes so that a process parsing its command line by the usual
        /// Windows rules reads back the original text.
        /// </summary>
        static string QuoteArgument(string value)
        {
            // Doubles each run of backslashes that precedes a double quote and escapes the quote,
            // so a\"b becomes a\\\"b. Null is treated as an empty string, giving a quoted empty
            // argument "".
            string escaped = Regex.Replace(value ?? "", "(\\\\*)\"", "$1$1\\\"");
            // Trailing backslashes are doubled because a closing quote is appended next. C:\dir\
            // becomes C:\dir\\, the result is "C:\dir\\", and the child reads it back as C:\dir\.
            escaped = Regex.Replace(escaped, "(\\\\+)$", "$1$1");
            return "\"" + escaped + "\"";
        }

        /// <summary>
        /// Export a .reg file of the specified registry key using REG.EXE.
        /// WARNING: If the exported file exists, all the text of the current file is overwritten.
        /// </summary>
        /// <param name="regKeyPath">
        /// Full registry key path to export, i.e. "HKEY_LOCAL_MACHINE\SOFTWARE\telveNia\telveNia Manager"
        /// </param>
        /// <param name="exportFilePath">
        /// Specifies the path of the .reg file to create.
        /// </param>
        /// <returns>
        /// The standard output of the REG command.
        /// </returns>
        public static string ExportRegistryKey(string regKeyPath, string exportFilePath, bool overwriteExisting = true)
        {
            // Stays empty if REG cannot be started, so the caller gets an empty string on that
            // failure.
            string regFileText = "";
            FileInfo exportFile = new FileInfo(exportFilePath);
            try
            {
                // With the default overwriteExisting the command is REG EXPORT "<key>" "<full
                // path>" /y, and /y lets REG replace an existing file without prompting. FullName
                // resolves a relative exportFilePath against the current directory.
                ProcessStartInfo info = new ProcessStartInfo("REG", string.Format("EXPORT {0} {1}{2}", QuoteArgument(regKeyPath), QuoteArgument(exportFile.FullName), overwriteExisting ? " /y" : ""))
                {
                    // Stream redirection requires UseShellExecute to be false.
                    WindowStyle = ProcessWindowStyle.Hidden,
                    UseShellExecute = false,
                    RedirectStandardError = true,
                    RedirectStandardOutput = true
                };
                using (Process process = Process.Start(info))
                {
                    // Standard error is read to completion and discarded; only standard output is
                    // returned.
                    process.StandardError.ReadToEnd();
                    regFileText = process.StandardOutput.ReadToEnd();
                    process.WaitForExit();
                }
            }
            catch (Exception ex)
            {

                // Failures are written to the console only, and the exit code of REG is not
                // inspected.
                Console.WriteLine(ex.Message);
                Console.WriteLine(regFileText);
            }
            return regFileText;
        }


        [STAThread]
        static void Main(string[] args)
        {
            // Each option sets its flag when present; Mono.Options passes null for a negated form
            // such as -f-, which leaves the flag false.
            bool help = false, overwrite = false, appendDate = false, appendTime = false, zip = false, silent = false;
            string destPath = "";

            var p = new OptionSet() {
                { "?|h|help", "Displays the help dialog.",
                    v => help = v != null },
                { "f|overwrite", "Overwrite existing backup file or folder of the same name.",
                    v => overwrite = v != null },
                { "d|date", "Append date to backup name (yyyyMMdd).",
                    v => appendDate = v != null },
                { "t|time", "Append time to backup name (HHmm).",
                    v => appendTime = v != null },
                { "z|zip", "Compress the backup into a zip archive.",
                    v => zip = v != null },
                { "s|silent", "Do not show progress or error GUI.",
                    v => silent = v != null }
            };

            // These calls must run before any form is created.
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            
            // Running with no arguments at all opens the interactive form with no preset values.
            if (args.Length < 1)
            {
                Application.Run(new BackupForm());
                return;
            }

            List<string> extra;
            try
            {
                extra = p.Parse(args);
                if (extra != null && extra.Count > 0)
                {
                    // The first positional argument is the destination folder, and any further
                    // ones are ignored. For example, "/s /d D:\Backups" gives silent, appendDate
                    // and destPath D:\Backups.
                    destPath = extra[0];
                }
            }
            catch (OptionException)
            {
                // A command line that fails to parse shows the usage form instead of running a
                // backup.
                Application.Run(new UsageForm());
                return;
            }

            if (help)
            {
                Application.Run(new UsageForm());
                return;
            }

            if (!silent)
            {
                // The form receives the parsed settings; DoBackup is not called from Main in this
                // case.
                Application.Run(new BackupForm(destPath, overwrite, appendDate, appendTime, zip));
                return;
            }

            // The boolean result is discarded, so in silent mode the outcome is visible only in
            // the event log.
            DoBackup(destPath, overwrite, appendDate, appendTime, zip);
        }

        /// <summary>
        /// Returns true only when the data has been written and the service, if it had been
        /// running, reports Running again. Every failure is logged to the event log and returns
        /// false.
        /// </summary>
        public static bool DoBackup(string destPath, bool overwrite, bool appendDate, bool appendTime, bool zip)
        {
            bool serviceOriginallyRunning = false;
            string installPath = "";
            string dbPath = "";
            string tmplFilesPath = "";
            // The backup name is built from the destination, "tenzigmgr", the optional date and
            // time suffixes, and an optional extension. For example, destPath "D:\Backups\" with
            // date and zip gives D:\Backups\tenzigmgr_<yyyyMMdd>.zip, while an empty destPath
            // gives .\tenzigmgr.
            string backupPath = $"{(!destPath.IsEmpty() ? destPath.TrimEnd('\\') : ".")}\\tenzigmgr{(!appendDate ? "" : DateTime.Now.ToString("_yyyyMMdd"))}{(!appendTime ? "" : DateTime.Now.ToString("_HHmm"))}{(zip ? ".zip" : "")}";
            // Places the .reg file beside the backup with the same base name, for example
            // D:\Backups\tenzigmgr_<yyyyMMdd>.reg, or .\tenzigmgr.reg for an empty destination.
            string registryBackupPath = Path.Combine(Path.GetDirectoryName(backupPath), Path.GetFileNameWithoutExtension(backupPath) + ".reg");
            // Set before any Log.EventLog call below.
            Log.Source = "MgrDbBackup";

            try
            {
                // The install path is looked up in the 32-bit registry view; a missing key or a
                // blank value stops the backup before the service is touched.
                using (var regKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32)
                                               .OpenSubKey(Resources.REG_KEY))
                {
                    if (regKey == null ||
                        string.IsNullOrWhiteSpace(installPath = (string)regKey.GetValue(Resources.PATH_REG_VALUE, "")))
                    {
                        Log.EventLog(EventLogEntryType.Error, "Failed to get installation path from registry.");
                        return false;
                    }
                }

                dbPath = Path.Combine(installPath, Resources.DATABASE_SUBPATH);
                if (!Directory.Exists(dbPath))
                {
                    Log.EventLog(EventLogEntryType.Error, $"Data path '{dbPath}' does not exist.");
                    return false;
                }

                tmplFilesPath = Path.Combine(installPath, Resources.TEMPLATE_FILES_SUBPATH);

                // stop our service if it's running.
                using (var serviceController = new ServiceController(Resources.MGR_SERVICE_NAME))
                {
                    try
                    {
                        // ServiceController.Status throws InvalidOperationException when no
                        // service of that name exists, which is treated as not running.
                        serviceOriginallyRunning = (ServiceControllerStatus.Running == serviceController.Status);
                    }
                    catch (InvalidOperationException)
                    {
                        serviceOriginallyRunning = false;
                    }

                    if (serviceOriginallyRunning)
                    {
                        serviceController.Stop();

                        // Waits up to 12 times for 10 seconds each, about two minutes in all. On
                        // timeout the method returns false before any data is written.
                        for (int i = 1; true; ++i)
                        {
                            try
                            {
                                serviceController.WaitForStatus(ServiceControllerStatus.Stopped, TimeSpan.FromSeconds(10));
                                break;
                            }
                            catch (System.ServiceProcess.TimeoutException)
                            {
                                // ignore.
                            }

                            if (i == 12)
                            {
                                Log.EventLog(EventLogEntryType.Error, "Timeout occurred while waiting for telveNia Manager service to stop.");
                                return false;
                            }
                        }
                    }

                    // Created here so that both the .reg export and the backup can be written into
                    // it; an empty destPath means the current directory.
                    if (!destPath.IsEmpty() && !Directory.Exists(destPath))
                    {
                        Directory.CreateDirectory(destPath);
                    }

                    // Collects the full names of whichever keys exist in the 64-bit and 32-bit
                    // registry views, skipping any key that is missing.
                    List<string> regKeysToBackup = new List<string>();
                    using (var localMachine = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64))
                    {
                        using (var baseKey = localMachine.OpenSubKey(Resources.BASE_REG_PATH))
                        {
                            if (baseKey != null)
                            {
                                regKeysToBackup.Add(baseKey.ToString());
                            }
                        }

                        using (var wow6432 = localMachine.OpenSubKey(Resources.X64_BASE_REG_PATH))
                        {
                            if (wow6432 != null)
                            {
                                regKeysToBackup.Add(wow6432.ToString());
                            }
                        }
                    }

                    using (var localMachine = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32))
                    {
                        using (var baseKey = localMachine.OpenSubKey(Resources.BASE_REG_PATH))
                        {
                            if (baseKey != null)
                            {
                                regKeysToBackup.Add(baseKey.ToString());
                            }
                        }
                    }

                    // All collected keys are exported into the single .reg file at
                    // registryBackupPath.
                    RegistryHelper.ExportRegistryKeys(regKeysToBackup, registryBackupPath,
                                                           new[] { Registry.LocalMachine.Name + "\\" + Resources.REG_KEY,
                                                           Registry.LocalMachine.Name + "\\" + Resources.X64_REG_KEY });

                    if (zip)
                    {
                        // The archive is written at backupPath and receives the data folder, the
                        // template folder if present, and the .reg file.
                        SevenZip sevenZip = new SevenZip(backupPath);
                        sevenZip.RecurseSubDirectories = true;
                        sevenZip.AddOrUpdate(dbPath);

                        if (Directory.Exists(tmplFilesPath))
                        {
                            sevenZip.AddOrUpdate(tmplFilesPath);
                        }

                        if (File.Exists(registryBackupPath))
                        {
                            sevenZip.AddOrUpdate(registryBackupPath);
                            // Deleted once it has been added, so in the zip case only the archive
                            // remains. In the copy branch the .reg file stays beside the copied
                            // folder.
                            File.Delete(registryBackupPath);
                        }
                    }
                    else
                    {
                        // With overwrite false, this throws if a file in the target already
                        // exists. The outer catch then logs the error and starts the service
                        // again if it was running.
                        FileSystem.CopyDirectory(dbPath, backupPath, overwrite);
                    }

                    // restart our service if it was running.
                    if (serviceOriginallyRunning)
                    {
                        serviceController.Start();

                        // Waits up to 6 times for 10 seconds each, about one minute. On timeout it
                        // returns false even though the backup has already been written.
                        for (int i = 1; true; ++i)
                        {
                            try
                            {
                                serviceController.WaitForStatus(ServiceControllerStatus.Running, TimeSpan.FromSeconds(10));
                                break;
                            }
                            catch (System.ServiceProcess.TimeoutException)
                            {
                                // ignore.
                            }

                            if (i == 6)
                            {
                                Log.EventLog(EventLogEntryType.Error, "Timeout occurred while waiting for telveNia Manager service to start.");
                                return false;
                            }
                        }
                    }
                }

                Log.EventLog(EventLogEntryType.Information, $"Successfully backed up telveNia Manager data from '{dbPath}' to '{backupPath}'.");
                return true;
            }
            catch (Exception e)
            {
                Log.EventLog(EventLogEntryType.Error, $"Error occurred while backing up telveNia Manager data from '{dbPath}' to '{backupPath}'. ({e})");
                // Starts the service only if it reports Stopped, and does not wait for it to come
                // up. A failure to start is logged, and false is still returned.
                if (serviceOriginallyRunning)
                {
                    try
                    {
                        using (var serviceController = new ServiceController(Resources.MGR_SERVICE_NAME))
                        {
                            if (serviceController.Status == ServiceControllerStatus.Stopped)
                            {
                                serviceController.Start();
                            }
                        }
                    }
                    catch (Exception restartError)
                    {
                        Log.EventLog(EventLogEntryType.Error, $"Failed to start telveNia Manager service. ({restartError})");
                    }
                }
            }
            return false;
        }
    }
}
