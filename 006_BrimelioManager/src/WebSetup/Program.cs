/*
 * Runs a setup dialog for a web console site, whose folder comes from the command line or, failing
 * that, from a value in the 32-bit view of the local machine registry. Main checks that the folder
 * and its subfolder exist, shows the configuration form, and returns g_ExitCode once the form
 * closes. Each failure shows a topmost error box and returns 160 or 3.
 */
using System;
using System.Linq;
using System.Security.Principal;
using System.ServiceProcess;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Microsoft.Win32;
using Brimelio.Manager.WebSetup.Properties;

namespace Brimelio.Manager.WebSetup
{   
    public class MgrWebConfig
    {
        /// <summary>
        /// Matches -path, --path or /path followed by ':' or '='; the group takes the rest of the
        /// argument, so "--path=C:\web" yields "C:\web".
        /// </summary>
        private static readonly Regex pathArgRegex = new Regex(@"(?:-{1,2}|/)path[:=](?<path>.+)");
        public static int g_ExitCode = 0;
        public static bool localMgr = false;
        public static bool localWsRelay = false;

        /// <summary>
        /// Ends the process at once with this code; Main never reaches its own return.
        /// </summary>
        public static void Exit(int exitCode)
        {
            g_ExitCode = exitCode;
            Environment.Exit(g_ExitCode);
        }

        public static bool ComponentInstall
        {
            get
            {
                return (localMgr || localWsRelay);
            }
        }

        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static int Main(string[] args)
        {           
                        
            try
            {
                string webSitePath = "";
                
                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);
                Environment.ExitCode = 0;

                // With null args the null-conditional yields null, the comparison is false, and
                // the path falls through to the registry lookup.
                if (args?.Length > 0)
                {
                    var pathMatch = args.Select(s => pathArgRegex.Match(s)).FirstOrDefault(m => m.Success);
                    // The first argument carrying a path switch wins; otherwise the first argument
                    // is taken whole as the path, unless it is a local-component switch.
                    webSitePath = (pathMatch != null) ? pathMatch.Groups["path"].Value
                        : (Regex.IsMatch(args[0], @"(?:-{1,2}|/)local(?:mgr|wsr)") ? "" : args[0]);
                    // Both switches are found in any argument and can be combined with a path.
                    localMgr = args.Any(s => Regex.IsMatch(s, @"(?:-{1,2}|/)localmgr"));
                    localWsRelay = args.Any(s => Regex.IsMatch(s, @"(?:-{1,2}|/)localwsr"));
                }

                if (string.IsNullOrEmpty(webSitePath))
                {
                    using (var baseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32))
                    using (var webConsoleKey = baseKey.OpenSubKey(Resources.MgrWebSubkeyPath))
                    {
                        if (webConsoleKey != null)
                        {
                            // A value that is not a string becomes null through "as", and a
                            // missing one becomes ""; the next check rejects both.
                            webSitePath = webConsoleKey.GetValue(Resources.WebConsolePathValueName, "") as string;
                        }
                    }
                }

                if (string.IsNullOrEmpty(webSitePath))
                {
                    MessageBox.Show(new Form() { TopMost = true }, "No web site file path specified.", "telveNia Manager Web Console - Invalid Path", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return 160;
                }

                var webSiteSubfolder = System.IO.Path.Combine(webSitePath, Resources.WebConsoleSubfolder);
                // Both folders must exist, but the message names only the subfolder.
                if (!System.IO.Directory.Exists(webSitePath) || !System.IO.Directory.Exists(webSiteSubfolder))
                {
                    MessageBox.Show(new Form() { TopMost = true }, "The specified web site file path \"" + webSiteSubfolder + "\" does not exist.", "telveNia Manager Web Console - Invalid Path", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return 3;
                }

                // Blocks until the form closes, so g_ExitCode holds whatever the form set.
                Application.Run(new MgrWebConfigForm(webSitePath));
                return g_ExitCode;
            }
            catch (Exception ex)
            {
                // Any exception gives code 3, the same as a missing folder.
                MessageBox.Show(new Form() { TopMost = true }, "There was an error during the Web Console installation.\r\n" + ex.Message, "telveNia Manager Web Console - Installation Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return 3;
            }
        }        
    }
}
