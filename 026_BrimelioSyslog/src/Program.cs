/*
 * Reads leading switches, then runs the listener as a Windows service, starts it in this process,
 * or asks a running listener to stop. Parsing ends at the first argument that doesn't begin with
 * '-' or '/'. An unknown switch, or -l without a value, shows an error box and exits before
 * anything is started or stopped.
 */
using System;
using System.Windows.Forms;
using System.ServiceProcess;

namespace Brimelio.Syslog {
   static class Program {
      /// <summary>
      /// The main entry point for the application.
      /// </summary>
      [STAThread]
      static void Main(string[] args) {
         string arg;
         bool start = false, stop = false;
         string logPath = "";
         int i = 0;
         // Only leading switch arguments are read; in "-s foo -t" the "-t" is never seen.
         while (i < args.Length && (args[i].StartsWith("-") || args[i].StartsWith("/"))) {
            arg = args[i++];
            // The help switches match no branch, so they are accepted and do nothing.
            if (!arg.Equals("/?", StringComparison.OrdinalIgnoreCase) && !arg.Equals("-?", StringComparison.OrdinalIgnoreCase) && !arg.Equals("--help", StringComparison.OrdinalIgnoreCase)) {
               if (arg.Equals("/s", StringComparison.OrdinalIgnoreCase) || arg.Equals("-s", StringComparison.OrdinalIgnoreCase) || arg.Equals("--start", StringComparison.OrdinalIgnoreCase))
                  start = true;
               else if (arg.Equals("/l", StringComparison.OrdinalIgnoreCase) || arg.Equals("-l", StringComparison.OrdinalIgnoreCase) || arg.Equals("--logpath", StringComparison.OrdinalIgnoreCase)) {
                  // The next argument is taken as the path even if it begins with a dash.
                  if (i < args.Length)
                     logPath = args[i++];
                  else {
                     MessageBox.Show("-logpath option requires a log file path.", "Invalid Command Line Argument", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
                     return;
                  }
               } else if (arg.Equals("/t", StringComparison.OrdinalIgnoreCase) || arg.Equals("-t", StringComparison.OrdinalIgnoreCase) || arg.Equals("--stop", StringComparison.OrdinalIgnoreCase))
                  stop = true;
               else if (arg.Equals("/x", StringComparison.OrdinalIgnoreCase) || arg.Equals("-x", StringComparison.OrdinalIgnoreCase) || arg.Equals("--service_exec", StringComparison.OrdinalIgnoreCase)) {
                  // ServiceBase.Run blocks for the service's lifetime; switches after -x are never
                  // parsed, and earlier -s or -t flags are ignored.
                  ServiceBase.Run(new SyslogService());
                  return;
               } else {
                  MessageBox.Show("Unrecognized command line argument, '"+ arg + "'.", "Invalid Command Line Argument", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
                  return;
               }
            }
         }

         // Start takes precedence: with "-s -t", only the start branch runs.
         if (start) {
            if (!Syslog.Instance.Running) {
               // A blank or whitespace path keeps the current LogPath instead of overwriting it.
               if (string.IsNullOrWhiteSpace(logPath))
                  Syslog.Instance.Start();
               else
                  Syslog.Instance.Start(logPath);
            }
         } else if (stop && Syslog.Instance.Running)
            Syslog.Instance.Stop();
      }
   }
}
