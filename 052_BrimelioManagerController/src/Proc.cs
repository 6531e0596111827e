using System.IO;
using System.Reflection;
using Brimelio.Manager.Toolkit.ProcessExtensions;

namespace Brimelio.Manager.Toolkit
{
    /// <summary>
    /// Starts the helper programs the tray opens.
    /// </summary>
    public static class Proc
    {
        /// <summary>
        /// Starts a program that lies beside this one.
        /// </summary>
        public static void StartLocalProcess(string fileName, string arguments, bool waitForExit)
        {
            var folder = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            StartProcess(Path.Combine(folder, fileName), arguments, false, waitForExit);
        }

        public static void StartProcess(string fileName, string arguments, bool hideWindow, bool waitForExit)
        {
            using (ProcessHelper.CreateProcess(fileName, arguments, hide_window: hideWindow, wait_for_exit: waitForExit)) { }
        }
    }
}
