using System;
using System.IO;
using System.Management;
using System.Text.RegularExpressions;
using Microsoft.Win32;
using System.Windows.Forms;
using Brimelio.Manager.WsRelaySetup.Properties;

namespace Brimelio.Manager.WsRelaySetup
{
    public enum ExitCode
    {
        NO_ERROR = 0,
        ERROR_FILE_NOT_FOUND = 2,
        ERROR_PATH_NOT_FOUND = 3,
        ERROR_ACCESS_DENIED = 5,
        ERROR_FILE_EXISTS = 80,
        ERROR_NOT_SUPPORTED = 50,
        ERROR_INSTALL_FAILURE = 1603,
        ERROR_CANCELLED = 1223,
        ERROR_APP_INIT_FAILURE = 160,
        /// <summary>
        /// The value is above int.MaxValue, so it only compiles with unchecked and is stored as a
        /// negative int; Main returns it as that negative int.
        /// </summary>
        ERROR_LMS_CERT_RESTART = unchecked((int)2147942559),
        INVALID_DATA = 13,
        ERROR_SERVICE_EXISTS = 1073,
        ERROR_INVALID_PARAMETER = 87,
        ERROR_CERT_INVALID = 5230
    }

    public class MgrWsRelayConfig
    {
        /// <summary>
        /// Accepts -name, --name or /name, with an optional :value or =value after it. For example,
        /// "/localmgr", "--LocalWeb" and "-localmgr=1" all give a switch name.
        /// </summary>
        private static readonly Regex argRegex = new Regex(@"(?:-{1,2}|/)(?<switch>\w+)([:=]""?(?<value>.+)""?)?$");

        // Global static because exit is by button or by X. Result is so it can be returned as an exit code and logged so UAC return would work.
        private static ExitCode g_ExitCode = ExitCode.NO_ERROR;

        /// <summary>
        /// Provides a method that other non-UI classes can call to exit the code.
        /// The new ExitCode parameter is used to set the return value of Main.
        /// </summary>
        /// <param name="exitCode">The exit code representing what occurred in the application.</param>
        public static void Exit(ExitCode exitCode)
        {
            // This must be set before Application.Exit, because Main reads it only after
            // Application.Run returns. Closing the window with X leaves the last value set, which
            // is NO_ERROR by default.
            g_ExitCode = exitCode;
            Application.Exit();
        }

        [STAThread]
        static int Main(string[] args)
        {
            string fullPath = string.Empty;

            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            // The 64-bit view makes a 32-bit process read the same key as a 64-bit one instead of
            // the redirected branch.
            using (RegistryKey hklm = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64))
            {
                using (RegistryKey skey = hklm.OpenSubKey(Resources.MgrWsRelayRegSubkeyPath))
                {
                    // A missing key leaves the path empty. A value that is not a string becomes
                    // null through "as"; both cases fall through to the executable's own folder.
                    if (skey != null)
                        fullPath = skey.GetValue(Resources.AppPathValueName, string.Empty) as string;
                }
            }


            /// We use the current path if the key value is not presernt.
            if (string.IsNullOrWhiteSpace(fullPath))
                fullPath = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);

            /// If we still do not have a full path then we have 1 more option to the
            /// configuration folder. This is not something that should ever occur but
            /// we cannot continue if we do not know where to find program files and
            /// especially the configuration data.
            if (string.IsNullOrWhiteSpace(fullPath))
            {
                MessageBox.Show("The installation path value could not be located or none has been specified.", @"telveNia Secure Connector Path Not Found", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return (int)ExitCode.ERROR_APP_INIT_FAILURE;
            }
            else if (!Directory.Exists(fullPath))
            {
                MessageBox.Show(string.Format("The installation file path \"{0}\" does not exist.", fullPath), @"telveNia Secure Connector Path Does Not Exist", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return (int)ExitCode.ERROR_PATH_NOT_FOUND;
            }

            // The form is created before the switches are parsed so they can set its properties
            // before it is shown.
            MgrWsRelayConfigForm form = new MgrWsRelayConfigForm();

            if (args.Length > 0)
            {
                for (int i = 0; i < args.Length; i++)
                {
                    Match match = argRegex.Match(args[i]);

                    if (match.Success)
                    {
                        // Switch names are matched without regard to case. Unknown switches and
                        // arguments that do not match are ignored, and a repeated switch only sets
                        // the same flag again.
                        switch (match.Groups["switch"].Value.ToLower())
                        {
                            case "localmgr":
                                form.LocalManager = true;
                                break;
                            case "localweb":
                                form.LocalWebConsole = true;
                                break;
                            default:
                                break; // Do nothing because we cannot let an invalid parameter poison the user experience.
                        }
                    }
                }
            }

            // This blocks until the window closes or Exit is called.
            Application.Run(form);

            return (int)g_ExitCode;
        }
    }
}
