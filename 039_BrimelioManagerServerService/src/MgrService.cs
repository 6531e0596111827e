/*
 * Runs the manager server as a Windows service. The constructor logs assembly versions and builds
 * the three host objects, and OnStart hands control to Execute. Execute starts the database,
 * optionally initializes its tables, sets up access control, and then starts the background
 * singletons and the network hosts in a fixed order. If the database or table initialization
 * fails, it writes a warning to the event log and throws, so nothing after that point starts.
 * OnStop shuts the listeners down first, then the background workers, and then the database.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.ServiceProcess;

using Brimelio.Manager.Logging;
using Brimelio.Manager.Server.AccessControl;
using Brimelio.Manager.Server.Data;
using Brimelio.Manager.Server.Http;
using Brimelio.Manager.Server.JsonRpc;
using Brimelio.Manager.Server.Recovery;
using Brimelio.Manager.Server.Remoting;
using Brimelio.Manager.Server.TaskScheduling;
using Brimelio.Manager.Server.TC;
using Brimelio.Manager.XtcServer;
using Brimelio.Manager.Settings;


namespace Brimelio.Manager.Server.Service
{
    public class MgrService : ServiceBase
    {
        // Service objects
        private ServerRemotingHost      remotingSrv;
        private MgrRpcServer            mgrRpcSrv;
        private ExternalHttpServer      nxcHttpSrv;

        /// <summary>
        /// Stays null unless something assigns it, which is why Dispose checks it.
        /// </summary>
        private IContainer components;


        public MgrService()
        {
            ServerLog.LogMessage("Version: {0}", GetType().Assembly.GetName().Version);
            ServerLog.LogDebug("MgrCore Version: {0}", typeof(MgrProperties).Assembly.GetName().Version);
            ServerLog.LogDebug("MgrLib Version: {0}", typeof(MgrSettings).Assembly.GetName().Version);

            ServerLog.LogDebug("Constructing...");

            InitializeComponent();


            // These are only created here; Execute starts them and OnStop stops them.
            remotingSrv            = new ServerRemotingHost();
            mgrRpcSrv              = new MgrRpcServer();
            nxcHttpSrv             = new ExternalHttpServer();

            ServerLog.LogDebug("Constructed");
        }

        public void Execute()
        {
            ServerLog.LogMessage("Starting...");
            string msg;

            // Start DB Service
            if (DBAdmin.Start())
            {
                // Table initialization runs only when the RunDbTablesInit setting is true, because
                // the short-circuit skips DAOInit.Init otherwise; a false result aborts startup
                // before any listener opens.
                if ( MgrSettings.Instance.RunDbTablesInit && ! DAOInit.Init())
                {
                    msg = "DB initialization and verification failed. The service cannot start";
                    ServerLog.EventLog(EventLogEntryType.Warning, msg);
                    throw new Exception(msg);
                }

                // Runs after the database is up and before any host below starts.
                TzServiceAuthManager.Initialize();

                MgrThinClient.Instance.Start();
                MgrRecovery.Instance.Start();
                TzTaskManager.Instance.Start();

                remotingSrv.Start();
                mgrRpcSrv.Start();
                nxcHttpSrv.Start();

                MgrJsonRpcServer.Instance.Start();
                MgrDiscovery.Instance.Start();

                ServerLog.LogMessage("Started.");
                return;
            }

            msg = "Failed to start the DB service";
            ServerLog.EventLog(EventLogEntryType.Warning, msg);
            throw new Exception(msg);
        }

        protected override void OnStart(string[] args)
        {
            Execute();
        }

        protected override void OnStop()
        {
            ServerLog.LogMessage("Stopping...");

            // Listeners stop before the task manager and recovery, and the database connection
            // closes only after both.
            nxcHttpSrv.Stop();
            MgrDiscovery.Instance.Stop();
            MgrJsonRpcServer.Instance.Stop();
            mgrRpcSrv.Stop();
            remotingSrv.Stop();

            TzTaskManager.Instance.Stop();
            MgrRecovery.Instance.Stop();

            DBConnection.Instance.Close();
            DBAdmin.StopAndClose();
            MgrThinClient.Instance.Stop();

            ServerLog.LogMessage("Stopped.");
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The service control manager identifies this service by this name.
        /// </summary>
        private void InitializeComponent()
        {
            this.ServiceName = "telveNiaMgr";
        }
    }
}
