using System;
using System.Diagnostics;

namespace Brimelio.Manager.Toolkit.Service
{
    /// <summary>
    /// Service configuration through the Windows service control tool (sc.exe).
    /// </summary>
    public static partial class WindowsService
    {
        /// <summary>
        /// Changes the given settings of an installed service; a null string or SERVICE_NO_CHANGE
        /// leaves that setting as it is. Returns false where there's no Windows service manager or
        /// a change fails.
        /// </summary>
        public static bool ChangeConfiguration(string serviceName, string displayName, string description,
            SERVICE_TYPE serviceType, START_TYPE startType, string dependencies, string loadOrderGroup,
            string account, string password)
        {
            if (Environment.OSVersion.Platform != PlatformID.Win32NT)
                return false;

            string config = "";
            if (serviceType != SERVICE_TYPE.SERVICE_NO_CHANGE)
                config += " type= " + (serviceType == SERVICE_TYPE.SERVICE_WIN32_SHARE_PROCESS ? "share" : serviceType == SERVICE_TYPE.SERVICE_KERNEL_DRIVER ? "kernel" : serviceType == SERVICE_TYPE.SERVICE_FILE_SYSTEM_DRIVER ? "filesys" : "own");
            if (startType != START_TYPE.SERVICE_NO_CHANGE)
                config += " start= " + (startType == START_TYPE.SERVICE_AUTO_START ? "auto" : startType == START_TYPE.SERVICE_DISABLED ? "disabled" : startType == START_TYPE.SERVICE_BOOT_START ? "boot" : startType == START_TYPE.SERVICE_SYSTEM_START ? "system" : "demand");
            if (displayName != null)
                config += " DisplayName= " + Quote(displayName);
            if (dependencies != null)
                config += " depend= " + Quote(dependencies);
            if (loadOrderGroup != null)
                config += " group= " + Quote(loadOrderGroup);
            if (account != null)
                config += " obj= " + Quote(account);
            if (password != null)
                config += " password= " + Quote(password);

            bool ok = config.Length == 0 || RunSc("config " + Quote(serviceName) + config);
            if (ok && description != null)
                ok = RunSc("description " + Quote(serviceName) + " " + Quote(description));
            return ok;
        }

        private static string Quote(string s) => "\"" + s.Replace("\"", "\\\"") + "\"";

        private static bool RunSc(string arguments)
        {
            using (var process = Process.Start(new ProcessStartInfo("sc.exe", arguments) { UseShellExecute = false, CreateNoWindow = true }))
            {
                process.WaitForExit();
                return process.ExitCode == 0;
            }
        }
    }
}
