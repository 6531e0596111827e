using System;
using System.Diagnostics;
using System.IO;
using System.ServiceProcess;

namespace Brimelio.Manager.Toolkit.Service
{
    /// <summary>
    /// Installing, removing and finding services. On Windows through the service control manager
    /// (sc.exe); where there is none (Mono on Unix) services are kept in a table of this machine
    /// (one file per service under <see cref="LocalServiceFolder"/>) and run with mono-service,
    /// which stands in for the service control manager.
    /// </summary>
    public static partial class WindowsService
    {
        /// <summary>
        /// Folder of the local service table: MGR_SERVICE_TABLE if set, else the user's
        /// local application data folder.
        /// </summary>
        public static string LocalServiceFolder =>
            Environment.GetEnvironmentVariable("MGR_SERVICE_TABLE") is string dir && dir.Length > 0 ? dir
                : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Brimelio", "services");

        public static bool ServiceExists(string serviceName) => IsInstalled(serviceName);

        public static bool IsInstalled(string serviceName)
        {
            using (var service = new ServiceControllerEx(serviceName))
                return service.IsInstalled;
        }

        public static bool Install(string serviceName, string displayName, string description,
            SERVICE_TYPE serviceType, START_TYPE startType, string binaryPath)
        {
            if (Environment.OSVersion.Platform == PlatformID.Win32NT)
                return RunSc("create " + Quote(serviceName) + " binPath= " + Quote(binaryPath) + " DisplayName= " + Quote(displayName ?? serviceName)
                        + " start= " + (startType == START_TYPE.SERVICE_AUTO_START ? "auto" : "demand"))
                    && (description == null || RunSc("description " + Quote(serviceName) + " " + Quote(description)));

            if (LocalTableEntry(serviceName) != null)
                return false;
            Directory.CreateDirectory(LocalServiceFolder);
            File.WriteAllLines(LocalEntryPath(serviceName), new[] { binaryPath.Trim('"'), displayName ?? serviceName, description ?? "" });
            return true;
        }

        public static bool Uninstall(string serviceName)
        {
            if (Environment.OSVersion.Platform == PlatformID.Win32NT)
                return RunSc("delete " + Quote(serviceName));

            if (LocalTableEntry(serviceName) == null)
                return false;
            LocalStop(serviceName);
            File.Delete(LocalEntryPath(serviceName));
            return true;
        }

        private static string LocalEntryPath(string serviceName) => Path.Combine(LocalServiceFolder, serviceName + ".service");

        private static string LocalPidPath(string serviceName) => Path.Combine(LocalServiceFolder, serviceName + ".pid");

        /// <summary>
        /// Program path of a service in the local table, or null if it isn't there.
        /// </summary>
        internal static string LocalTableEntry(string serviceName)
        {
            var path = LocalEntryPath(serviceName);
            return File.Exists(path) ? File.ReadAllLines(path)[0] : null;
        }

        /// <summary>
        /// Running while the process that mono-service wrote into the lock file lives; null when
        /// the service isn't in the table.
        /// </summary>
        internal static ServiceControllerStatus? LocalStatus(string serviceName)
        {
            if (LocalTableEntry(serviceName) == null)
                return null;
            return LocalPid(serviceName) > 0 ? ServiceControllerStatus.Running : ServiceControllerStatus.Stopped;
        }

        private static int LocalPid(string serviceName)
        {
            var pidPath = LocalPidPath(serviceName);
            int pid;
            if (!File.Exists(pidPath) || !int.TryParse(File.ReadAllText(pidPath).Trim(), out pid))
                return 0;
            if (Directory.Exists("/proc/" + pid))
                return pid;
            File.Delete(pidPath);
            return 0;
        }

        internal static void LocalStart(string serviceName)
        {
            var program = LocalTableEntry(serviceName);
            if (program == null)
                throw new InvalidOperationException($"Service '{serviceName}' is not installed.");
            if (LocalPid(serviceName) > 0)
                throw new InvalidOperationException($"Service '{serviceName}' is already running.");

            // mono-service runs the program in the background and writes its process id into the
            // lock file.
            var info = new ProcessStartInfo("mono-service", $"-l:{Quote(LocalPidPath(serviceName))} -d:{Quote(Path.GetDirectoryName(program))} {Quote(program)}")
            {
                UseShellExecute = false,
                CreateNoWindow = true
            };
            using (var process = Process.Start(info))
                process.WaitForExit();
        }

        internal static void LocalStop(string serviceName)
        {
            var pid = LocalPid(serviceName);
            if (pid <= 0)
                return;
            // SIGTERM makes mono-service call the service's OnStop. It catches SIGTERM only once the
            // service's OnStart has returned, and one sent before ends it without OnStop: as the
            // service control manager holds a stop until the start is done, this waits (up to 10 s)
            // until the process catches SIGTERM.
            for (int i = 0; i < 100 && !CatchesSigterm(pid); i++)
                System.Threading.Thread.Sleep(100);
            using (var process = Process.Start(new ProcessStartInfo("kill", "-TERM " + pid) { UseShellExecute = false }))
                process.WaitForExit();
        }

        /// <summary>Whether the process has a handler for SIGTERM (signal 15, bit 14 of SigCgt in its status); true once it is gone.</summary>
        private static bool CatchesSigterm(int pid)
        {
            try
            {
                foreach (var line in File.ReadAllLines("/proc/" + pid + "/status"))
                    if (line.StartsWith("SigCgt:"))
                        return (Convert.ToUInt64(line.Substring(7).Trim(), 16) & (1UL << 14)) != 0;
                return true;
            }
            catch (IOException)
            {
                return true;
            }
        }
    }
}
