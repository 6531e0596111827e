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
        /// the program has ended.
        /// </summary>
        public static Process CreateProcess(string fileName, string arguments, bool hide_window = true, bool wait_for_exit = false)
        {
            ProcessStartInfo info = new ProcessStartInfo(fileName, arguments ?? string.Empty)
            {
                UseShellExecute = false,
                CreateNoWindow = hide_window,
                WindowStyle = hide_window ? ProcessWindowStyle.Hidden : ProcessWindowStyle.Normal
            };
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
