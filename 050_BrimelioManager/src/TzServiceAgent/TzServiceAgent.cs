/*
 * Runs as a Windows service whose only work is to launch the MgrWsRelay executable as a hidden
 * child process on start and kill it on stop. Static members install, uninstall, start and stop
 * the registered service through WindowsService and ServiceController, printing progress to the
 * console, and each checks IsInstalled first. The only instance state is the child process handle,
 * which OnStart stores and OnStop reads. Uninstall calls Stop before removing a running service,
 * and every wait on a state change is capped at two minutes.
 */
using System;
using System.IO;
using System.Reflection;
using System.ServiceProcess;
using System.Diagnostics;
using Brimelio.Manager.Toolkit.Service;
using Brimelio.Manager.Logging;

namespace Brimelio.Manager.TzServiceAgent
{
    // MgrLib has a Brimelio.Manager.Console namespace.
    using Console = System.Console;

    class TzServiceAgent : ServiceBase
    {
        /// <summary>
        /// Resolved against the folder of this assembly, so the relay executable has to sit next to
        /// the service binary, unless the MgrWsRelay app setting names another path.
        /// </summary>
        private const string MGRWSRELAY_BIN = "MgrWsRelay.exe";

        /// <summary>
        /// Install registers the service under this name, and every static query and control call
        /// uses it; it differs from the ServiceName "TzServiceAgent" set in InitializeComponent.
        /// </summary>
        private const string SERVICE_NAME = "MgrWsRelay";
        /// <summary>
        /// Install joins this with the assembly's folder to form the registered image path, so the
        /// service runs from wherever this binary sits.
        /// </summary>
        private const string SERVICE_BIN = "TzServiceAgent.exe";
        private const string SERVICE_DISPLAY_NAME = "telveNia Manager Secure Connector";
        private const string SERVICE_DESCRIPTION = "telveNia Manager Secure Connector service wrapper";

        /// <summary>
        /// Execute passes this as the relay's entire argument string.
        /// </summary>
        private const string CERT_MGR_SWITCH = "certmgr=true";

        /// <summary>
        /// Execute sets this and OnStop reads it; it stays null until the service has started.
        /// </summary>
        private System.Diagnostics.Process wsRelayProc = null;

        private System.ComponentModel.IContainer components = null;

        public TzServiceAgent()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Delegates to WindowsService for the SERVICE_NAME entry; Install, Uninstall, Start, Stop,
        /// IsRunning and Running all branch on it before touching the service.
        /// </summary>
        public static bool IsInstalled
        {
            get
            {
                return WindowsService.IsInstalled(SERVICE_NAME);
            }
        }

        /// <summary>
        /// Returns false both when the service is not installed and when ServiceController throws,
        /// so false does not by itself mean stopped.
        /// </summary>
        public static bool IsRunning
        {
            get
            {
                if (IsInstalled)
                {
                    try
                    {
                        using (var controller = new ServiceController(SERVICE_NAME))
                            return controller.Status == ServiceControllerStatus.Running;
                    }
                    catch
                    {
                    }
                }

                return false;
            }
        }

        /// <summary>
        /// Asks the same question as IsRunning, but through ServiceStatusMonitor: Refresh(false)
        /// loads the state before Status is read, and any exception yields false.
        /// </summary>
        public bool Running
        {
            get
            {
                try
                {
                    if (IsInstalled)
                    {
                        using (ServiceStatusMonitor serviceStatus = new ServiceStatusMonitor(SERVICE_NAME, null, SERVICE_NOTIFY_MASK.SERVICE_NOTIFY_ANY_STATUS))
                        {
                            serviceStatus.Refresh(false);

                            return serviceStatus.Status == ServiceControllerStatus.Running;
                        }
                    }
                }
                catch
                {
                }

                return false;
            }
        }

        /// <summary>
        /// Launches the relay and returns at once without waiting on it, so OnStart finishes as
        /// soon as the process is created; an exception from Process.Start is not caught here.
        /// </summary>
        public void Execute()
        {
            // This folder both resolves the relay path and serves as its working directory.
            // Path.Combine returns an absolute setting unchanged, while a relative one like
            // tools\relay.exe becomes <folder>\tools\relay.exe. With no setting the path is
            // <folder>\MgrWsRelay.exe. UseShellExecute is false because CreateNoWindow only takes
            // effect then.
            string sBasePath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

            // Start wsRelay

            wsRelayProc = Process.Start(new ProcessStartInfo
            {
                FileName = Path.Combine(sBasePath, System.Configuration.ConfigurationManager.AppSettings["MgrWsRelay"] ?? MGRWSRELAY_BIN),
                Arguments = CERT_MGR_SWITCH,
                WorkingDirectory = sBasePath,
                CreateNoWindow = true,
                UseShellExecute = false
            });
        }

        /// <summary>
        /// Start arguments from the service control manager are ignored.
        /// </summary>
        protected override void OnStart(string[] args)
        {
            Execute();
        }

        /// <summary>
        /// Kills the relay only if Execute started it and it has not already exited, then waits up
        /// to 120000 ms, two minutes, for it to be gone.
        /// </summary>
        protected override void OnStop()
        {
            if (wsRelayProc != null && !wsRelayProc.HasExited)
                wsRelayProc.Kill();

            wsRelayProc.WaitForExit(120000);
        }

        /// <summary>
        /// Registers the service as an auto-start, own-process service. Returns true without
        /// changes when it is already installed, and false when the install fails or throws.
        /// </summary>
        public static bool Install()
        {
            if (!IsInstalled)
            {
                try
                {
                    string sPath = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), SERVICE_BIN);

                    // The image path is wrapped in double quotes so a folder with spaces, such as
                    // C:\Program Files\..., is not split into a program and arguments.
                    bool bSuccess = WindowsService.Install(SERVICE_NAME, SERVICE_DISPLAY_NAME, SERVICE_DESCRIPTION, SERVICE_TYPE.SERVICE_WIN32_OWN_PROCESS, START_TYPE.SERVICE_AUTO_START, "\"" + sPath + "\"");

                    if (bSuccess)
                        Console.WriteLine("telveNia Secure Connector service installed successfully.");
                    else
                        Console.WriteLine("Failed to install telveNia Secure Connector service.");

                    return bSuccess;
                }
                catch (Exception ex)
                {
                    Console.WriteLine("{0} occurred while installing service.\r\n({1})", ex.GetType().Name, ex.Message);

                    return false;
                }
            }
            else
            {
                Console.WriteLine("telveNia Secure Connector service already installed.");

                return true;
            }
        }

        /// <summary>
        /// Stops a running service first, then removes it, and the removal goes ahead whatever Stop
        /// returns. Not being installed counts as success and returns true.
        /// </summary>
        public static bool Uninstall()
        {
            if (IsInstalled)
            {
                if (IsRunning)
                    Stop();

                try
                {
                    bool bSuccess = WindowsService.Uninstall(SERVICE_NAME);

                    if (bSuccess)
                        Console.WriteLine("telveNia Secure Connector service uninstalled successfully.");
                    else
                        Console.WriteLine("Failed to uninstall telveNia Secure Connector service.");

                    return bSuccess;
                }
                catch (Exception ex)
                {
                    Console.WriteLine("{0} occurred while uninstalling service.\r\n({1})", ex.GetType().Name, ex.Message);

                    return false;
                }
            }
            else
            {
                Console.WriteLine("telveNia Secure Connector service is not installed.");

                return true;
            }
        }

        /// <summary>
        /// Tries to bring the service to Running from its current state. Returns true whenever no
        /// exception occurred, even in the default branch that only prints a failure. False means
        /// not installed or an exception, such as a System.ServiceProcess.TimeoutException from a
        /// two-minute wait that ran out.
        /// </summary>
        public static bool Start()
        {
            if (IsInstalled)
            {
                try
                {
                    using (var controller = new ServiceController(SERVICE_NAME))
                    {

                        // start the service if it is stopped

                        switch (controller.Status)
                        {
                            // Already starting: waits for Running without calling Start again.
                            case ServiceControllerStatus.StartPending:
                                {
                                    Console.WriteLine("Waiting for telveNia Secure Connector service to start...");
                                    controller.WaitForStatus(ServiceControllerStatus.Running, TimeSpan.FromMinutes(2));
                                    Console.WriteLine("telveNia Secure Connector service is already running.");
                                    break;
                                }

                            case ServiceControllerStatus.Stopped:
                                {
                                    Console.WriteLine("Starting telveNia Secure Connector service...");
                                    controller.Start();

                                    Console.WriteLine("Waiting for telveNia Secure Connector service to start...");
                                    controller.WaitForStatus(ServiceControllerStatus.Running, TimeSpan.FromMinutes(2));

                                    Console.WriteLine("telveNia Secure Connector service started successfully.");
                                    break;
                                }

                            // Waits for the pending stop to reach Stopped before calling Start,
                            // then waits for Running; each wait is capped at two minutes, so this
                            // branch can take up to four.
                            case ServiceControllerStatus.StopPending:
                                {
                                    Console.WriteLine("Waiting for telveNia Secure Connector service stop pending...");
                                    controller.WaitForStatus(ServiceControllerStatus.Stopped, TimeSpan.FromMinutes(2));
                                    Console.WriteLine("Starting telveNia Secure Connector service...");
                                    controller.Start();

                                    Console.WriteLine("Waiting for telveNia Secure Connector service to start...");
                                    controller.WaitForStatus(ServiceControllerStatus.Running, TimeSpan.FromMinutes(2));

                                    Console.WriteLine("telveNia Secure Connector service started successfully.");
                                    break;
                                }

                            case ServiceControllerStatus.Running:
                                {
                                    Console.WriteLine("telveNia Secure Connector service is already running.");
                                    break;
                                }

                            // Reached for Paused, PausePending and ContinuePending, which this
                            // method does not try to leave.
                            default:
                                {
                                    Console.WriteLine("Unable to start telveNia Secure Connector service.");
                                    break;
                                }
                        }
                    }

                    return true;
                }
                catch (Exception ex)
                {
                    Console.WriteLine("{0} occurred while starting service.\r\n({1})", ex.GetType().Name, ex.Message);

                    return false;
                }
            }
            else
            {
                Console.WriteLine("telveNia Secure Connector service is not installed.");

                return false;
            }
        }

        /// <summary>
        /// Mirrors Start but brings the service to Stopped, with the same return rules: true after
        /// any branch without an exception, false when not installed.
        /// </summary>
        public static bool Stop()
        {
            if (IsInstalled)
            {
                try
                {
                    using (var controller = new ServiceController(SERVICE_NAME))
                    {
                        switch (controller.Status)
                        {
                            // A starting service is first allowed to reach Running and then
                            // stopped, so this branch can wait up to four minutes in all.
                            case ServiceControllerStatus.StartPending:
                                {
                                    Console.WriteLine("Waiting for telveNia Secure Connector service to start...");
                                    controller.WaitForStatus(ServiceControllerStatus.Running, TimeSpan.FromMinutes(2));

                                    Console.WriteLine("Stopping telveNia Secure Connector service...");
                                    controller.Stop();

                                    Console.WriteLine("Waiting for telveNia Secure Connector service to stop...");
                                    controller.WaitForStatus(ServiceControllerStatus.Stopped, TimeSpan.FromMinutes(2));

                                    Console.WriteLine("telveNia Secure Connector service stopped successfully.");
                                    break;
                                }

                            // Only waits for the pending stop to finish; no Stop call is made.
                            case ServiceControllerStatus.StopPending:
                                {
                                    Console.WriteLine("Waiting for telveNia Secure Connector service stop pending...");
                                    controller.WaitForStatus(ServiceControllerStatus.Stopped, TimeSpan.FromMinutes(2));
                                    Console.WriteLine("telveNia Secure Connector service is already stopped.");
                                    break;
                                }

                            case ServiceControllerStatus.Running:
                                {
                                    Console.WriteLine("Stopping telveNia Secure Connector service...");
                                    controller.Stop();

                                    Console.WriteLine("Waiting for telveNia Secure Connector service to stop...");
                                    controller.WaitForStatus(ServiceControllerStatus.Stopped, TimeSpan.FromMinutes(2));

                                    Console.WriteLine("telveNia Secure Connector service stopped successfully.");
                                    break;
                                }

                            case ServiceControllerStatus.Stopped:
                                {
                                    Console.WriteLine("telveNia Secure Connector service is already stopped.");
                                    break;
                                }

                            // Covers the paused and the pause or continue pending states, which
                            // are reported but not stopped.
                            default:
                                {
                                    Console.WriteLine("Unable to stop telveNia Secure Connector service.");
                                    break;
                                }
                        }
                    }

                    return true;
                }
                catch (Exception ex)
                {
                    Console.WriteLine("{0} occurred while stopping service.\r\n({1})", ex.GetType().Name, ex.Message);

                    return false;
                }
            }
            else
            {
                Console.WriteLine("telveNia Secure Connector service is not installed.");

                return false;
            }
        }

        /// <summary>
        /// Disposes the container created in InitializeComponent, then lets ServiceBase release its
        /// own resources.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();

            base.Dispose(disposing);
        }

        /// <summary>
        /// Sets the instance's ServiceName to "TzServiceAgent" rather than SERVICE_NAME; the
        /// container is created empty.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            this.ServiceName = "TzServiceAgent";
        }
    }
}
