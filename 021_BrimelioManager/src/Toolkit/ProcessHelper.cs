using System.Collections.Generic;
using System.Diagnostics;

namespace Brimelio.Manager.Toolkit.ProcessExtensions
{
    /// <summary>
    /// Starts and ends the helper programs that the consoles and the controller run.
    /// </summary>
    public static class ProcessHelper
    {
        /// <summary>
        /// Starts a program, with or without its window; with wait_for_exit the call returns once
        /// the program has ended. The wait comes before hide_window, as the callers give them
        /// (NxcLinuxConsolePlugin waits for the tool and reads its exit code; mstsc names hide_window).
        /// A working folder and variables given here are the program's own; the caller's stay as they are.
        /// </summary>
        public static Process CreateProcess(string fileName, string arguments, bool wait_for_exit = false, bool hide_window = false, string working_directory = null, IDictionary<string, string> environment = null)
        {
            ProcessStartInfo info = new ProcessStartInfo(fileName, arguments ?? string.Empty)
            {
                UseShellExecute = false,
                CreateNoWindow = hide_window,
                WindowStyle = hide_window ? ProcessWindowStyle.Hidden : ProcessWindowStyle.Normal,
                WorkingDirectory = working_directory ?? string.Empty
            };
            if (environment != null)
                foreach (KeyValuePair<string, string> variable in environment)
                    info.EnvironmentVariables[variable.Key] = variable.Value;
            Process process = Process.Start(info);
            if (wait_for_exit && process != null)
                process.WaitForExit();
            return process;
        }

        /// <summary>
        /// Ends a process at once; a process that has already exited is left alone.
        /// </summary>
        public static void Terminate(Process process)
        {
            if (process != null && !process.HasExited)
                process.Kill();
        }
    }
}
