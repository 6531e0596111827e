/*
 * Runs as a command-line switch handler and tray launcher for a Windows service and a relay
 * service. Main checks only the first argument to open the settings dialog, to start or stop
 * either service, or to close the console window, the service and other instances of this program.
 * With no switch, after a start, or after a failed stop, it opens the tray dialog, but only if it
 * gets the named mutex. Each start and stop helper runs its work in a ProgressDialogBox DoWork
 * handler on a BackgroundWorker and reports ProgressState messages. The helper's result is a local
 * flag that the handler clears on failure and that is read after ShowDialog returns. The
 * main-service helpers fall back to the relay helpers when the main service is not installed.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.ServiceProcess;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

using Brimelio.Controls;
using Brimelio.Manager.Controller.Properties;
using Brimelio.Manager.Logging;
using Brimelio.Manager.Toolkit.Service;
using Brimelio.Manager.Toolkit.ProcessExtensions;


namespace Brimelio.Manager.Controller
{
    /// <summary>
    /// Holds the entry point and four service helpers. The helpers keep no shared fields, so each
    /// call works only on its own ServiceControllerEx and the flag captured in its closure.
    /// </summary>
    static class MgrCtrl
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        private static void Main(string[] args)
        {
            // Stays null unless the start switch is given, so the wait before the mutex check is
            // skipped for every other path.
            Task<bool> t1 = null;

            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            // Only args[0] is read, and any further arguments are ignored. Each comparison
            // lowercases it first, so "-S", "/S" and "--START" all match the start switch.
            if (args.Length > 0)
            {
                // The settings switch shows only the settings dialog and returns. No service is
                // touched and the mutex is never taken.
                if (args[0].ToLower() == "-c" || args[0].ToLower() == "--cfg" || args[0].ToLower() == "/c")
                {
                    Application.EnableVisualStyles();
                    Application.SetCompatibleTextRenderingDefault(false);
                    Application.Run(new SettingDialog());
                    return;
                }

                if (args[0].ToLower() == "-s" || args[0].ToLower() == "--start" || args[0].ToLower() == "/s")
                {
                    // The start runs on a task, and the main thread waits for it before taking the
                    // mutex, so the tray dialog opens only after the start attempt ends. The
                    // task's bool result is not read.
                    t1 = Task.Factory.StartNew<bool>(StartService);
                }
                else if (args[0].ToLower() == "-t" || args[0].ToLower() == "--stop" || args[0].ToLower() == "/t")
                {
                    // A successful stop exits. If StopService returns false, control falls through
                    // to the mutex check and the tray dialog opens.
                    if (StopService())
                        return;
                }
                else if (args[0].ToLower() == "--startrelay")
                {
                    // Returns whatever StartRelayService reports, including false when the relay
                    // service is not installed.
                    StartRelayService();
                    return;
                }
                else if (args[0].ToLower() == "--stoprelay")
                {
                    // StopRelayService also returns false when the relay service is not installed,
                    // and in that case this path goes on to open the tray dialog.
                    if (StopRelayService())
                        return;
                }
                else if (args[0].ToLower() == "-x" || args[0].ToLower() == "--stopclose" || args[0].ToLower() == "/x")
                {
                    // Close MgrCtrl console window
                    foreach (Process FormProc in Process.GetProcessesByName(Resources.CONSOLE_FORM_PROC))
                    {
                        // Each console window process is first asked to close its main window,
                        // then gets one second to exit before it is terminated.
                        FormProc.CloseMainWindow();
                        if (!FormProc.HasExited)
                        {
                            if (!FormProc.WaitForExit(1000))
                            {
                                ProcessHelper.Terminate(FormProc);
                            }
                        }
                    }

                    // Stop the service
                    StopService();

                    // Stop other conflicting instances of MgrCtrl
                    foreach (Process MgrProc in Process.GetProcessesByName("MgrCtrl").Where(p => !p.Id.Equals(Process.GetCurrentProcess().Id)))
                    {
                        // The Where filter above compares process Ids, so the current process is
                        // left out and only other instances are closed. Each gets the same
                        // one-second grace period before termination.
                        MgrProc.CloseMainWindow();
                        if(!MgrProc.HasExited)
                        {
                            if (!MgrProc.WaitForExit(1000))
                            {
                                ProcessHelper.Terminate(MgrProc);
                            }
                        }
                    }

                    // The stop-and-close path never reaches the tray dialog, whatever the stop
                    // returned.
                    return;
                }
            }

            // Reached with no arguments, with an unrecognized first argument, with the start
            // switch, or after a stop that returned false.
            if (t1 != null)
                t1.Wait();

            // The mutex is created already owned, and WaitOne with a zero timeout does not block.
            // If another process holds the named mutex, this process gets no ownership, skips the
            // dialog and exits.
            Mutex mutex = new Mutex(true, Resources.MUTEX_NAME);
            if (mutex.WaitOne(TimeSpan.Zero, true))
            {
                // The tray dialog of the older start (AboutDialog) is the one this start runs.
                Application.Run(new AboutDialog());
                // The mutex is released only after Application.Run returns, which happens when the
                // tray dialog closes, so a second launch stays blocked for the whole session.
                mutex.ReleaseMutex();
            }
        }

        /// <summary>
        /// Returns true when the service is already running or started successfully, and false on
        /// any exception. When the main service is not installed, it returns the relay start's
        /// result instead. A cancel during the wait sets workArgs.Cancel but leaves bResult true.
        /// </summary>
        public static bool StartService()
        {
            // Captured by the DoWork delegate and set false only in the worker's catch. It is read
            // after ShowDialog returns.
            bool bResult = true;

            try
            {
                // When the main service is missing, the relay service is started instead. Its
                // result, including false when the relay is missing too, becomes this method's
                // result.
                if (!WindowsService.ServiceExists(Resources.MGR_SERVICE_NAME))
                {
                    return StartRelayService();
                }

                using (ServiceControllerEx mgrService = new ServiceControllerEx(Resources.MGR_SERVICE_NAME))
                {
                    // An already running service skips the dialog entirely, and the method returns
                    // true.
                    if (mgrService.Status != ServiceControllerStatus.Running)
                    {
                        // Cancel is allowed here. The worker below reads cancellation only inside
                        // its wait loop, through CancellationPending.
                        ProgressDialogBox progressDialog = new ProgressDialogBox(Resources.MGR_SERVICE_SHORT_NAME, "")
                        {
                            AllowCancel = true,
                            ActionOnCancel = ProgressDialogBox.CancelType.Cancel
                        };
                        // Everything in this handler runs on the worker and talks to the dialog
                        // only through ReportProgress with a percentage of zero and a
                        // ProgressState message.
                        progressDialog.DoWork += delegate (object workSender, DoWorkEventArgs workArgs)
                        {
                            BackgroundWorker bgWorker = workSender as BackgroundWorker;

                            try
                            {
                                // If a start or continue is already pending, Start is not issued
                                // again and the handler goes straight to waiting.
                                if (mgrService.Status != ServiceControllerStatus.StartPending && mgrService.Status != ServiceControllerStatus.ContinuePending)
                                {
                                    // Starting the service
                                    bgWorker.ReportProgress(0, new ProgressState("Starting {0}...", Resources.MGR_SERVICE_SHORT_NAME));

                                    // Start is issued only after the service settles. StopPending
                                    // is waited out to Stopped with no timeout.
                                    if (mgrService.Status == ServiceControllerStatus.StopPending)
                                    {
                                        Log.LogMessage("Waiting for {0} service to stop...", Resources.MGR_SERVICE_NAME);
                                        mgrService.WaitForStatus(ServiceControllerStatus.Stopped);
                                    }
                                    // PausePending is likewise waited out to Paused, with no
                                    // timeout, before Start is called.
                                    if (mgrService.Status == ServiceControllerStatus.PausePending)
                                    {
                                        Log.LogMessage("Waiting for {0} service to pause...", Resources.MGR_SERVICE_NAME);
                                        mgrService.WaitForStatus(ServiceControllerStatus.Paused);
                                    }

                                    Log.LogMessage("Starting {0} service...", Resources.MGR_SERVICE_NAME);
                                    mgrService.Start();
                                }

                                Log.LogMessage("Waiting for {0} service to start...", Resources.MGR_SERVICE_NAME);
                                bgWorker.ReportProgress(0, new ProgressState("Waiting for {0} to start...", Resources.MGR_SERVICE_DESCRIPTION));
                                // Each pass checks for cancellation before waiting. WaitForStatus
                                // throws TimeoutException after two minutes, and the catch below
                                // turns that into bResult false. A cancel returns early without
                                // logging success.
                                while (mgrService.Status != ServiceControllerStatus.Running)
                                {
                                    if (bgWorker.CancellationPending)
                                    {
                                        workArgs.Cancel = true;
                                        return;
                                    }

                                    mgrService.WaitForStatus(ServiceControllerStatus.Running, TimeSpan.FromMinutes(2));
                                }

                                Log.LogMessage("{0} service started successfully.", Resources.MGR_SERVICE_NAME);
                                bgWorker.ReportProgress(0, new ProgressState("{0} started successfully.", Resources.MGR_SERVICE_DESCRIPTION));
                            }
                            catch (Exception ex)
                            {
                                // Failures from the status waits, from Start, and from the
                                // two-minute timeout all end here. The user sees a failure message
                                // and the method returns false.
                                Log.LogException(ex, true, "Error occurred while starting {0} service.", Resources.MGR_SERVICE_NAME);

                                bgWorker.ReportProgress(0, new ProgressState("Failed to start {0}.", Resources.MGR_SERVICE_DESCRIPTION));
                                bResult = false;
                            }
                        };

                        progressDialog.ShowDialog(null, null);
                    }
                }
            }
            catch (Exception ex)
            {
                // This catches failures outside the worker: the existence check, opening the
                // controller, the first status read and building the dialog.
                Log.LogException(ex, true, "Error occurred while starting {0} service.", Resources.MGR_SERVICE_NAME);

                return false;
            }

            return bResult;
        }

        /// <summary>
        /// Returns true when the service is already stopped, or when the stop sequence ends without
        /// an exception outside the inner catches. A failed Stop call, a timed-out wait and SQL
        /// stop errors are only logged. Main never passes true for stopSqlService. A missing main
        /// service delegates to the relay stop.
        /// </summary>
        public static bool StopService(bool stopSqlService = false)
        {
            bool bResult = true;
            // Reused for each fresh snapshot of processes named MGR_SERVICE_PROC_NAME.
            Process[] procs = null;

            try
            {
                if (!WindowsService.ServiceExists(Resources.MGR_SERVICE_NAME))
                {
                    return StopRelayService();
                }

                using (ServiceControllerEx mgrService = new ServiceControllerEx(Resources.MGR_SERVICE_NAME))
                {
                    if (mgrService.Status != ServiceControllerStatus.Stopped)
                    {
                        // Unlike the start dialog, this one uses CancelType.Exit, and this worker
                        // never reads CancellationPending.
                        ProgressDialogBox progressDialog = new ProgressDialogBox(Resources.MGR_SERVICE_SHORT_NAME, "")
                        {
                            AllowCancel = true,
                            ActionOnCancel = ProgressDialogBox.CancelType.Exit
                        };
                        progressDialog.DoWork += delegate (object workSender, DoWorkEventArgs workArgs)
                        {
                            BackgroundWorker bgWorker = workSender as BackgroundWorker;

                            try
                            {
                                // When a stop is already pending, the Stop call is skipped and the
                                // handler only waits and cleans up.
                                if (mgrService.Status != ServiceControllerStatus.StopPending)
                                {
                                    // Stopping the service
                                    bgWorker.ReportProgress(0, new ProgressState("Stopping {0}...", Resources.MGR_SERVICE_DESCRIPTION));

                                    // A pending start or continue is waited out to Running, with
                                    // no timeout, so Stop is sent to a settled service.
                                    if (mgrService.Status == ServiceControllerStatus.StartPending || mgrService.Status == ServiceControllerStatus.ContinuePending)
                                    {
                                        Log.LogMessage("Waiting for {0} service to start...", Resources.MGR_SERVICE_NAME);
                                        mgrService.WaitForStatus(ServiceControllerStatus.Running);
                                    }
                                    if (mgrService.Status == ServiceControllerStatus.PausePending)
                                    {
                                        Log.LogMessage("Waiting for {0} service to pause...", Resources.MGR_SERVICE_NAME);
                                        mgrService.WaitForStatus(ServiceControllerStatus.Paused);
                                    }

                                    Log.LogMessage("Stopping {0} service...", Resources.MGR_SERVICE_NAME);
                                    // A failing Stop is only logged. The process check and forced
                                    // termination below still run.
                                    try { mgrService.Stop(); }
                                    catch (Exception ex) { Log.LogException(ex, "Error occurred while stopping {0} service.", Resources.MGR_SERVICE_NAME); }
                                }

                                // Waiting and cleanup happen only if at least one process with the
                                // service's image name exists and the first one is still alive.
                                // Otherwise the handler goes straight to the final stopped
                                // message.
                                if ((procs = Process.GetProcessesByName(Resources.MGR_SERVICE_PROC_NAME)).Length > 0 && !procs[0].HasExited)
                                {
                                    bgWorker.ReportProgress(0, new ProgressState("Waiting for {0} to stop...", Resources.MGR_SERVICE_DESCRIPTION));
                                    Log.LogMessage("Waiting for {0} service to stop...", Resources.MGR_SERVICE_NAME);

                                    // Wait for the service to stop
                                    try
                                    {
                                        // A timeout here is logged, and execution continues to the
                                        // optional database stop and the forced termination below.
                                        mgrService.WaitForStatus(ServiceControllerStatus.Stopped, TimeSpan.FromMinutes(2));

                                        Log.LogMessage("{0} service stopped successfully.", Resources.MGR_SERVICE_NAME);
                                        bgWorker.ReportProgress(0, new ProgressState("{0} stopped successfully.", Resources.MGR_SERVICE_DESCRIPTION));
                                    }
                                    catch (System.ServiceProcess.TimeoutException)
                                    {
                                        // Only TimeoutException is caught here. Any other
                                        // exception from the wait goes to the worker's outer
                                        // catch, which skips the SQL stop and termination and sets
                                        // bResult false.
                                        Log.LogWarning("Timeout occurred while waiting for {0} service to stop.", Resources.MGR_SERVICE_NAME);
                                        bgWorker.ReportProgress(0, new ProgressState("Timeout occurred while waiting for {0} to stop.", Resources.MGR_SERVICE_DESCRIPTION));
                                    }

                                    // Stop the SQL Server instance, if stopSqlService is true
                                    if (stopSqlService)
                                    {
                                        // Errors while stopping the SQL service are logged and
                                        // reported but do not clear bResult.
                                        try
                                        {
                                            using (ServiceControllerEx sqlService = new ServiceControllerEx(Resources.SQL_SERVICE_NAME))
                                            {
                                                // Only a Running SQL service is stopped. Any other
                                                // state, including pending ones, is left alone.
                                                if (sqlService.Status == ServiceControllerStatus.Running)
                                                {
                                                    bgWorker.ReportProgress(0, new ProgressState("Stopping {0}...", Resources.SQL_SERVICE_NAME));
                                                    Log.LogMessage("Stopping {0} service...", Resources.SQL_SERVICE_NAME);

                                                    sqlService.Stop();

                                                    // This wait has no timeout, so the handler blocks
                                                    // until the SQL service reports Stopped.
                                                    if (sqlService.Status != ServiceControllerStatus.Stopped)
                                                        sqlService.WaitForStatus(ServiceControllerStatus.Stopped);

                                                    Log.LogMessage("{0} service stopped successfully.", Resources.SQL_SERVICE_NAME);
                                                    bgWorker.ReportProgress(0, new ProgressState("{0} stopped successfully.", Resources.SQL_SERVICE_NAME));
                                                }
                                            }
                                        }
                                        catch (Exception ex)
                                        {
                                            Log.LogException(ex, "Error occurred while stopping {0} service.", Resources.SQL_SERVICE_NAME);
                                            bgWorker.ReportProgress(0, new ProgressState("Error occurred while stopping {0}.", Resources.SQL_SERVICE_NAME));
                                        }
                                    }

                                    // Terminate process if exceeds timeout
                                    while ((procs = Process.GetProcessesByName(Resources.MGR_SERVICE_PROC_NAME)).Length > 0)
                                    {
                                        // Each pass takes a new snapshot and handles only its
                                        // first process. A process still alive after another 60
                                        // seconds is terminated, followed by a 500 ms pause, and
                                        // the loop ends only when no process with that name
                                        // remains. For example, a service that ignored Stop spends
                                        // two minutes in the status wait plus 60 seconds here
                                        // before it is terminated.
                                        Process proc = procs[0];
                                        if (!proc.HasExited)
                                        {
                                            if (!proc.WaitForExit(60000))
                                            {
                                                try
                                                {
                                                    Log.LogWarning("Terminating {0} (PID: {1})...", Resources.MGR_SERVICE_PROC_NAME, proc.Id);
                                                    ProcessHelper.Terminate(proc);
                                                    Log.LogWarning("{0} (PID: {1}) terminated successfully.", Resources.MGR_SERVICE_PROC_NAME, proc.Id);
                                                    Thread.Sleep(500);
                                                }
                                                catch (Exception ex)
                                                {
                                                    Log.LogException(ex, true, "Error occurred while teminating {0}.", Resources.MGR_SERVICE_PROC_NAME);
                                                }
                                            }
                                        }
                                    }
                                }

                                // This message is also shown after a timeout or a forced
                                // termination, and bResult stays true in those cases.
                                bgWorker.ReportProgress(0, new ProgressState("{0} stopped successfully.", Resources.MGR_SERVICE_DESCRIPTION));
                            }
                            catch (Exception ex)
                            {
                                Log.LogException(ex, true, "Error occurred while stopping {0}.", Resources.MGR_SERVICE_NAME);

                                bgWorker.ReportProgress(0, new ProgressState("Failed to stop {0}.", Resources.MGR_SERVICE_DESCRIPTION));
                                // Only exceptions that escaped the inner catches reach here, and
                                // only these make StopService return false.
                                bResult = false;
                            }                            
                        };

                        progressDialog.ShowDialog(null, null);
                    }
                }
            }
            catch (Exception ex)
            {
                Log.LogException(ex, true, "Error occurred while stopping {0}.", Resources.MGR_SERVICE_NAME);

                return false;
            }

            return bResult;
        }

        /// <summary>
        /// Unlike the main-service helpers, this returns false at once when the relay service is
        /// not installed and has no further fallback. It returns true when the relay is already
        /// running.
        /// </summary>
        public static bool StartRelayService()
        {
            bool bResult = true;

            try
            {
                if (!WindowsService.ServiceExists(Resources.WS_RELAY_SERVICE_NAME))
                {
                    return false;
                }

                using (ServiceControllerEx service = new ServiceControllerEx(Resources.WS_RELAY_SERVICE_NAME))
                {
                    if (service.Status != ServiceControllerStatus.Running)
                    {
                        // This dialog is built without the cancel settings used for the main
                        // service, and this worker never reads CancellationPending.
                        ProgressDialogBox progressDialog = new ProgressDialogBox(Resources.WS_RELAY_SERVICE_DISPLAY_NAME, "");
                        progressDialog.DoWork += delegate (object workSender, DoWorkEventArgs workArgs)
                        {
                            BackgroundWorker bgWorker = workSender as BackgroundWorker;

                            try
                            {
                                // This follows the same settle-then-start order as the main
                                // service: skip Start if a start or continue is pending, otherwise
                                // wait out StopPending and PausePending with no timeout.
                                if (service.Status != ServiceControllerStatus.StartPending && service.Status != ServiceControllerStatus.ContinuePending)
                                {
                                    // Starting the service
                                    bgWorker.ReportProgress(0, new ProgressState("Starting {0}...", Resources.WS_RELAY_SERVICE_DISPLAY_NAME));

                                    if (service.Status == ServiceControllerStatus.StopPending)
                                    {
                                        Log.LogMessage("Waiting for {0} service to stop...", Resources.WS_RELAY_SERVICE_NAME);
                                        service.WaitForStatus(ServiceControllerStatus.Stopped);
                                    }
                                    if (service.Status == ServiceControllerStatus.PausePending)
                                    {
                                        Log.LogMessage("Waiting for {0} service to pause...", Resources.WS_RELAY_SERVICE_NAME);
                                        service.WaitForStatus(ServiceControllerStatus.Paused);
                                    }

                                    Log.LogMessage("Starting {0} service...", Resources.WS_RELAY_SERVICE_NAME);
                                    service.Start();
                                }

                                Log.LogMessage("Waiting for {0} service to start...", Resources.WS_RELAY_SERVICE_NAME);
                                bgWorker.ReportProgress(0, new ProgressState("Waiting for {0} to start...", Resources.WS_RELAY_SERVICE_DISPLAY_NAME));
                                // Unlike the main-service start, this wait has no cancellation
                                // check; a timeout throws and is caught below as a failure.
                                service.WaitForStatus(ServiceControllerStatus.Running, TimeSpan.FromMinutes(2));
                                
                                Log.LogMessage("{0} service started successfully.", Resources.WS_RELAY_SERVICE_NAME);
                                bgWorker.ReportProgress(0, new ProgressState("{0} started successfully.", Resources.WS_RELAY_SERVICE_DISPLAY_NAME));
                            }
                            catch (Exception ex)
                            {
                                // A two-minute timeout from the wait above lands here, together
                                // with any Start or wait failure, and makes the method return
                                // false.
                                Log.LogException(ex, true, "Error occurred while starting {0} service.", Resources.WS_RELAY_SERVICE_NAME);

                                bgWorker.ReportProgress(0, new ProgressState("Failed to start {0}.", Resources.WS_RELAY_SERVICE_DISPLAY_NAME));
                                bResult = false;
                            }
                        };

                        progressDialog.ShowDialog(null, null);
                    }
                }
            }
            catch (Exception ex)
            {
                Log.LogException(ex, true, "Error occurred while starting {0} service.", Resources.WS_RELAY_SERVICE_NAME);

                return false;
            }

            return bResult;
        }

        /// <summary>
        /// Mirrors StopService for the relay service, without the SQL step and without a fallback.
        /// It returns false when the relay service is not installed and true when it is already
        /// stopped.
        /// </summary>
        public static bool StopRelayService()
        {
            bool bResult = true;
            Process[] procs = null;

            try
            {
                if (!WindowsService.ServiceExists(Resources.WS_RELAY_SERVICE_NAME))
                {
                    return false;
                }

                using (ServiceControllerEx service = new ServiceControllerEx(Resources.WS_RELAY_SERVICE_NAME))
                {
                    if (service.Status != ServiceControllerStatus.Stopped)
                    {
                        ProgressDialogBox progressDialog = new ProgressDialogBox(Resources.WS_RELAY_SERVICE_DISPLAY_NAME, "");
                        progressDialog.DoWork += delegate (object workSender, DoWorkEventArgs workArgs)
                        {
                            BackgroundWorker bgWorker = workSender as BackgroundWorker;

                            try
                            {
                                // When a stop is already pending, Stop is not sent again.
                                // Otherwise a pending start, continue or pause is waited out
                                // first, with no timeout.
                                if (service.Status != ServiceControllerStatus.StopPending)
                                {
                                    // Stopping the service
                                    bgWorker.ReportProgress(0, new ProgressState("Stopping {0}...", Resources.WS_RELAY_SERVICE_DISPLAY_NAME));

                                    if (service.Status == ServiceControllerStatus.StartPending || service.Status == ServiceControllerStatus.ContinuePending)
                                    {
                                        Log.LogMessage("Waiting for {0} service to start...", Resources.WS_RELAY_SERVICE_NAME);
                                        service.WaitForStatus(ServiceControllerStatus.Running);
                                    }
                                    if (service.Status == ServiceControllerStatus.PausePending)
                                    {
                                        Log.LogMessage("Waiting for {0} service to pause...", Resources.WS_RELAY_SERVICE_NAME);
                                        service.WaitForStatus(ServiceControllerStatus.Paused);
                                    }

                                    Log.LogMessage("Stopping {0} service...", Resources.WS_RELAY_SERVICE_NAME);
                                    // As in StopService, a failing Stop is only logged and does
                                    // not change the result.
                                    try { service.Stop(); }
                                    catch (Exception ex) { Log.LogException(ex, "Error occurred while stopping {0} service.", Resources.WS_RELAY_SERVICE_NAME); }
                                }

                                // Only the first process with the relay's image name is checked.
                                // If none exists, the handler reports success without waiting.
                                if ((procs = Process.GetProcessesByName(Resources.WS_RELAY_SERVICE_PROC_NAME)).Length > 0 && !procs[0].HasExited)
                                {
                                    bgWorker.ReportProgress(0, new ProgressState("Waiting for {0} to stop...", Resources.WS_RELAY_SERVICE_DISPLAY_NAME));
                                    Log.LogMessage("Waiting for {0} service to stop...", Resources.WS_RELAY_SERVICE_NAME);

                                    // Wait for the service to stop
                                    try
                                    {
                                        // As with the main service, a timeout is logged and
                                        // execution continues to the forced termination below.
                                        service.WaitForStatus(ServiceControllerStatus.Stopped, TimeSpan.FromMinutes(2));

                                        Log.LogMessage("{0} service stopped successfully.", Resources.WS_RELAY_SERVICE_NAME);
                                        bgWorker.ReportProgress(0, new ProgressState("{0} stopped successfully.", Resources.WS_RELAY_SERVICE_DISPLAY_NAME));
                                    }
                                    catch (System.ServiceProcess.TimeoutException)
                                    {
                                        // A timed-out wait is only reported. The termination loop
                                        // below still removes any remaining relay processes.
                                        Log.LogWarning("Timeout occurred while waiting for {0} service to stop.", Resources.WS_RELAY_SERVICE_NAME);
                                        bgWorker.ReportProgress(0, new ProgressState("Timeout occurred while waiting for {0} to stop.", Resources.WS_RELAY_SERVICE_DISPLAY_NAME));
                                    }

                                    // Terminate process if exceeds timeout
                                    while ((procs = Process.GetProcessesByName(Resources.WS_RELAY_SERVICE_PROC_NAME)).Length > 0)
                                    {
                                        // Each new snapshot handles its first process. One that is
                                        // still alive after 60 more seconds is terminated, and a
                                        // 500 ms pause follows before the list is queried again.
                                        Process proc = procs[0];
                                        if (!proc.HasExited)
                                        {
                                            if (!proc.WaitForExit(60000))
                                            {
                                                try
                                                {
                                                    Log.LogWarning("Terminating {0} (PID: {1})...", Resources.WS_RELAY_SERVICE_PROC_NAME, proc.Id);
                                                    ProcessHelper.Terminate(proc);
                                                    Log.LogWarning("{0} (PID: {1}) terminated successfully.", Resources.WS_RELAY_SERVICE_PROC_NAME, proc.Id);
                                                    Thread.Sleep(500);
                                                }
                                                catch (Exception ex)
                                                {
                                                    Log.LogException(ex, true, "Error occurred while teminating {0}.", Resources.WS_RELAY_SERVICE_PROC_NAME);
                                                }
                                            }
                                        }
                                    }
                                }

                                // Reported as stopped even after a timeout or a forced
                                // termination, and bResult stays true.
                                bgWorker.ReportProgress(0, new ProgressState("{0} stopped successfully.", Resources.WS_RELAY_SERVICE_DISPLAY_NAME));
                            }
                            catch (Exception ex)
                            {
                                Log.LogException(ex, true, "Error occurred while stopping {0}.", Resources.WS_RELAY_SERVICE_NAME);

                                bgWorker.ReportProgress(0, new ProgressState("Failed to stop {0}.", Resources.WS_RELAY_SERVICE_DISPLAY_NAME));
                                // Set only for exceptions that escaped the inner catches, such as
                                // a failing status wait or process query.
                                bResult = false;
                            }
                        };

                        progressDialog.ShowDialog(null, null);
                    }
                }
            }
            catch (Exception ex)
            {
                Log.LogException(ex, true, "Error occurred while stopping {0}.", Resources.WS_RELAY_SERVICE_NAME);

                return false;
            }

            return bResult;
        }
    }
}
