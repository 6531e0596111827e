/*
 * Manages the MySQL server that runs as a Windows service alongside this program: it registers the
 * service from the bundled mysqld when it is absent, starts and stops it, and reports its state.
 * Start lazily creates a shared status monitor, installs the service through InstallService when
 * the monitor reports none, then starts it or waits on it. It runs RunSqlCheck only when it had to
 * start the server itself. The status properties read the monitor once it exists and otherwise
 * open a short-lived controller for each query. Stop sets a static flag that makes later Start
 * calls return false at their first check, and Close releases the monitor.
 */
using System;
using System.Data.Common;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.ServiceProcess;
using Newtonsoft.Json.Linq;

using Brimelio.Manager.Logging;
using Brimelio.Manager.Settings;
using Brimelio.Manager.Toolkit;
using Brimelio.Manager.Toolkit.Service;

namespace Brimelio.Manager.Server.Data
{
    public static class DBAdmin
    {
        #region Private Members

        /// <summary>
        /// The service is installed and queried under this name; InstallService, every controller
        /// and the monitor all use it, so changing it leaves an already installed service
        /// unmanaged.
        /// </summary>
        private const string SVC_NAME = "TzMySQL";
        private const string SVC_DISPLAY_NAME = "telveNia MySQL";
        private const string SVC_DESCRIPTION = "telveNia Manager MySQL Database Server";

        /// <summary>
        /// The Win32 no-change value for service configuration; InstallService casts it to the enum
        /// types so the service type and start mode keep what mysqld set.
        /// </summary>
        private const int SERVICE_NO_CHANGE = -1;

        /// <summary>
        /// Paths are resolved next to the running assembly rather than the working directory, so
        /// the bundled server is found however the process was launched.
        /// </summary>
        private static readonly string EXEC_DIR = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
        /// <summary>
        /// A 64-bit process uses the mysql-win64 folder and a 32-bit process uses the mysql folder.
        /// </summary>
        private static readonly string SQL_SUBPATH = Path.Combine(EXEC_DIR, Environment.Is64BitProcess ? "mysql-win64" : "mysql");
        private static readonly string SQLD_EXE_PATH = Path.Combine(SQL_SUBPATH, @"bin\mysqld.exe");
        private static readonly string SQL_INI_PATH = Path.Combine(SQL_SUBPATH, @"my.ini");
        private static readonly string SQL_CHECK_EXE_PATH = Path.Combine(SQL_SUBPATH, @"bin\mysqlcheck.exe");

        /// <summary>
        /// Set by Stop and read by Start's guard through StopInitiated.
        /// </summary>
        private static bool bStopInitiated = false;

        /// <summary>
        /// Created on the first Start and kept for the life of the process; Close releases it but
        /// leaves the field set.
        /// </summary>
        private static ServiceStatusMonitor mySqlMonitor = null;

        #endregion


        #region Public Properties
        /// <summary>
        /// Once Start has created the monitor, this and the other state properties answer from it;
        /// before that, each call opens and disposes its own controller for the service.
        /// </summary>
        public static bool ServiceInstalled
        {
            get
            {
                if (mySqlMonitor != null)
                    return mySqlMonitor.ServiceExists;

                using (ServiceControllerEx service = new ServiceControllerEx(SVC_NAME))
                {
                    return service.IsInstalled;
                }
            }
        }

        public static bool ServiceRunning
        {
            get
            {
                if (mySqlMonitor != null)
                    return (mySqlMonitor.Status == ServiceControllerStatus.Running);

                using (ServiceControllerEx service = new ServiceControllerEx(SVC_NAME))
                {
                    // When the controller reports no status, the property falls through to false.
                    if (service.Status.HasValue)
                        return (service.Status.Value == ServiceControllerStatus.Running);
                }

                return false;
            }
        }

        public static bool ServiceStopping
        {
            get
            {
                if (mySqlMonitor != null)
                   return (mySqlMonitor.Status == ServiceControllerStatus.StopPending);

                using (ServiceControllerEx service = new ServiceControllerEx(SVC_NAME))
                {
                    if (service.Status.HasValue)
                        return (service.Status.Value == ServiceControllerStatus.StopPending);
                }

                return false;
            }
        }

        public static bool ServiceStopped
        {
            get
            {
                if (mySqlMonitor != null)
                    return (mySqlMonitor.Status == ServiceControllerStatus.Stopped);

                using (ServiceControllerEx service = new ServiceControllerEx(SVC_NAME))
                {
                    if (service.Status.HasValue)
                        return (service.Status.Value == ServiceControllerStatus.Stopped);
                }

                return false;
            }
        }

        public static bool StopInitiated { get { return bStopInitiated; } }
        #endregion


        #region MySQL Configuration
        /// <summary>
        /// Registers mysqld as a manual-start service that reads the bundled my.ini, then sets its
        /// display name and description. Returns true only when mysqld exits with 0 and the
        /// configuration change succeeds; any exception is logged and yields false.
        /// </summary>
        static bool InstallService()
        {
            try
            {
                using (var process = new Process())
                {
                    process.StartInfo.FileName = SQLD_EXE_PATH;
                    // With --install-manual the service is registered but not started at boot, so
                    // Start launches it on demand.
                    process.StartInfo.Arguments = "--install-manual \"" + SVC_NAME + "\" --defaults-file=\"" + SQL_INI_PATH + "\"";

                    process.StartInfo.UseShellExecute = false;

                    process.StartInfo.CreateNoWindow = true;

                    process.StartInfo.RedirectStandardError = true;
                    StringBuilder stdErr = new StringBuilder();
                    // Each non-empty line is joined to the earlier ones with a newline, so stdErr
                    // holds the full error text for the failure log.
                    process.ErrorDataReceived += (sender, e) => { if (!e.Data.IsEmpty()) stdErr.Append((stdErr.Length > 0 ? Environment.NewLine : "") + e.Data); };

                    process.StartInfo.RedirectStandardOutput = true;
                    StringBuilder stdOut = new StringBuilder();
                    process.OutputDataReceived += (sender, e) => { if (!e.Data.IsEmpty()) stdOut.Append((stdOut.Length > 0 ? Environment.NewLine : "") + e.Data); };

                    ServerLog.LogDebug("Install MySQL service : " + process.StartInfo.Arguments);

                    process.Start();
                    process.BeginErrorReadLine();  // Important - MAJOR performance issue if missing
                    process.BeginOutputReadLine(); // Important - MAJOR performance issue if missing
                    process.WaitForExit();

                    if (process.ExitCode != 0)
                    {
                        ServerLog.LogError(string.Format("Failed to install MySQL service. ({0}{1})", process.ExitCode, (stdErr.Length > 0 ? string.Format(" - {0}", stdErr) : "")));
                        return false;
                    }

                    ServerLog.LogMessage(string.Format("Install MySQL service : {0}", stdOut));
                    // Only the display name and description change here; the no-change values keep
                    // the service type and start mode set by --install-manual.
                    return WindowsService.ChangeConfiguration(SVC_NAME, SVC_DISPLAY_NAME, SVC_DESCRIPTION, unchecked((SERVICE_TYPE)SERVICE_NO_CHANGE), unchecked((START_TYPE)SERVICE_NO_CHANGE), null, null, null, null);
                }
            }
            catch (Exception e)
            {
                ServerLog.LogError("Failed to install MySQL service. (" + e.Message + ")");
            }
            return false;
        }

        /// <summary>
        /// Runs mysqlcheck with -r (repair) as root against the application's database. It logs the
        /// output at debug level, and on failure it logs the exit code and the error text.
        /// </summary>
        static bool RunSqlCheck()
        {
            try
            {
                using (var process = new Process())
                {
                    process.StartInfo.FileName = SQL_CHECK_EXE_PATH;
                    // No password option is passed, so this only succeeds if the root account
                    // accepts the connection without one.
                    process.StartInfo.Arguments = "-r -u root --databases BrimelioMgr";

                    process.StartInfo.UseShellExecute = false;

                    process.StartInfo.CreateNoWindow = true;

                    process.StartInfo.RedirectStandardError = true;
                    StringBuilder stdErr = new StringBuilder();
                    process.ErrorDataReceived += (sender, e) => { if (!e.Data.IsEmpty()) stdErr.Append((stdErr.Length > 0 ? Environment.NewLine : "") + e.Data); };

                    process.StartInfo.RedirectStandardOutput = true;
                    StringBuilder stdOut = new StringBuilder();
                    process.OutputDataReceived += (sender, e) => { if (!e.Data.IsEmpty()) stdOut.Append((stdOut.Length > 0 ? Environment.NewLine : "") + e.Data); };

                    ServerLog.LogMessage("Launching MySQLCheck...");

                    process.Start();
                    process.BeginErrorReadLine();  // Important - MAJOR performance issue if missing
                    process.BeginOutputReadLine(); // Important - MAJOR performance issue if missing
                    process.WaitForExit();

                    if (process.ExitCode != 0)
                    {
                        ServerLog.LogError(string.Format("MySQLCheck failed. ({0}{1})", process.ExitCode, (stdErr.Length > 0 ? " - " + stdErr : "")));
                        return false;
                    }

                    ServerLog.LogDebug(Environment.NewLine + stdOut);
                    ServerLog.LogMessage("MySQLCheck completed successfully.");
                }
            }
            catch (Exception e)
            {
                ServerLog.LogError("MySQLCheck failed. (" + e.Message + ")");
            }

            return false;
        }
        #endregion

        /// <summary>
        /// Diagnostic only: logs the event's service and status plus the monitor's current status
        /// at HighChatter level, and changes no state.
        /// </summary>
        static void mySqlMonitor_ServiceStatusChanged(object sender, ServiceStatusChangedEventArgs e)
        {
            ServerLog.LogDebug(Level.HighChatter, string.Format("EventArgs: Service: {0}, Status: {1}", e.ServiceName, e.ServiceStatus));
            ServerLog.LogDebug(Level.HighChatter, string.Format("MySQL Service Monitor Status: {0}", mySqlMonitor.Status));
        }

        #region MySQL Service
        /// <summary>
        /// Makes sure the service is installed and running. Returns false at once after Stop was
        /// called or while the service is stopping. Otherwise it returns true once the service
        /// reaches Running, and false if any step throws, which is logged and written to the event
        /// log.
        /// </summary>
        public static bool Start()
        {
            bool IsServiceAlreadyRunning = false;

            if (StopInitiated || ServiceStopping)
                return false;

            try
            {
                if (mySqlMonitor == null)
                    mySqlMonitor = new ServiceStatusMonitor(SVC_NAME, mySqlMonitor_ServiceStatusChanged, serviceNotifyMask: SERVICE_NOTIFY_MASK.SERVICE_NOTIFY_ANY_STATUS);

                if (!mySqlMonitor.ServiceExists)
                    if (InstallService()) mySqlMonitor.Refresh(true);

                mySqlMonitor.StartMonitor();

                using (ServiceControllerEx service = new ServiceControllerEx(SVC_NAME))
                {
                    // A stop in progress is waited out first so that the Stopped branch below can
                    // start the service again; without this wait the status would match none of
                    // the branches.
                    if (service.Status == ServiceControllerStatus.StopPending)
                    {
                        service.WaitForStatus(ServiceControllerStatus.Stopped);
                    }

                    // A start already in progress is waited on rather than started twice, and it
                    // does not count as already running, so the check below can still run.
                    if (service.Status == ServiceControllerStatus.StartPending)
                    {
                        service.WaitForStatus(ServiceControllerStatus.Running);
                        ServerLog.LogMessage("MySQL Service already started.");
                    }
                    else if (service.Status == ServiceControllerStatus.Running)
                    {
                        // Records that the server was up before this call, which suppresses the
                        // MySQLCheck pass below.
                        IsServiceAlreadyRunning = true;
                        ServerLog.LogMessage("MySQL Service already started.");
                    }
                    else if (service.Status == ServiceControllerStatus.Stopped)
                    {
                        ServerLog.LogMessage("Starting MySQL ...");

                        service.Start();
                        service.WaitForStatus(ServiceControllerStatus.Running);

                        ServerLog.LogMessage("Start MySQL : OK");
                        ServerLog.EventLog(EventLogEntryType.Information, "Start MySQL : OK");
                    }

                    bStopInitiated = false;

                    // Only run MySQLCheck if service was not already started by ControlPanel or the TzMgrService (run as service).
                    // When run as a service, the MgrMgr should stop and restart the sql and ap service around every db upgrade.
                    if (MgrSettings.Instance.RunMySqlCheck && File.Exists(SQL_CHECK_EXE_PATH) && !IsServiceAlreadyRunning)
                    {
                        RunSqlCheck();
                    }

                    return true;
                }
            }
            catch (Exception e)
            {
                ServerLog.LogException(e);
                ServerLog.EventLog(EventLogEntryType.Error, "Failed to start MySQL : " + e?.ToString());
            }

            return false;
        }

        /// <summary>
        /// Returns true if the service is already Running, or once it moves from StartPending to
        /// Running within secondsToWait seconds. Any other state, including Stopped, returns false
        /// without waiting. Exceptions, including a wait that ends by throwing, are logged and give
        /// false.
        /// </summary>
        public static bool WaitForServiceRunning(int secondsToWait = 90)
        {
            try
            {
                using (ServiceControllerEx service = new ServiceControllerEx(SVC_NAME))
                {
                    if (service.Status == ServiceControllerStatus.Running)
                        return true;

                    if (service.Status == ServiceControllerStatus.StartPending)
                    {
                        ServerLog.LogMessage("Waiting for MySQL Service running state...");

                        service.WaitForStatus(ServiceControllerStatus.Running, new TimeSpan(hours: 0, minutes: 0, seconds: secondsToWait));

                        ServerLog.LogMessage("MySQL Service running.");
                        return true;
                    }
                }
            }
            catch (Exception e)
            {
                ServerLog.LogException(e);
            }

            return false;
        }

        /// <summary>
        /// Stops the service and waits with no timeout until it reports Stopped; a stop that is
        /// already pending is only waited on, not issued again. Also returns true when the service
        /// was already stopped.
        /// </summary>
        public static bool Stop()
        {
            try
            {
                using (ServiceControllerEx service = new ServiceControllerEx(SVC_NAME))
                {
                    // Set before any check, so any Start call from this point on returns false;
                    // Start clears the flag only past that guard.
                    bStopInitiated = true;

                    if (service.Status != ServiceControllerStatus.Stopped)
                    {
                        ServerLog.LogMessage("Shutting down MySQL ...");

                        if (service.Status != ServiceControllerStatus.StopPending)
                            service.Stop();

                        service.WaitForStatus(ServiceControllerStatus.Stopped);

                        ServerLog.LogMessage("Shutdown MySQL : OK");
                        ServerLog.EventLog(EventLogEntryType.Information, "Shutdown MySQL : OK");

                        // The monitor is stopped only after the service is down; when the service
                        // was already stopped, the monitor keeps running.
                        if (mySqlMonitor != null && mySqlMonitor.IsMonitoring)
                            mySqlMonitor.StopMonitor(0);
                    }

                    return true;
                }
            }
            catch (Exception e)
            {
                ServerLog.LogException(e);
                ServerLog.EventLog(EventLogEntryType.Warning, "Failed to shutdown MySQL : " + e?.ToString());
            }

            return false;
        }

        public static void Close()
        {
            if (mySqlMonitor != null)
                mySqlMonitor.Close();
        }

        /// <summary>
        /// The result of Stop is ignored, so the monitor is closed even if stopping failed.
        /// </summary>
        public static void StopAndClose()
        {
            Stop();
            Close();
        }

        /// <summary>
        /// Asks a plain service controller directly and bypasses the monitor; any exception, such
        /// as for a service that does not exist, gives false.
        /// </summary>
        public static bool CheckServiceRunning()
        {
            try
            {
                using (ServiceController service = new ServiceController(SVC_NAME))
                {
                    if (service != null)
                        return (service.Status == ServiceControllerStatus.Running);
                }
            }
            catch {}

            return false;
        }
        #endregion
    }
}
