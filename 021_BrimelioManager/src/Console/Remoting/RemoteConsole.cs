/*
 * Receives server callbacks for a console client and passes each one on twice. First it raises the
 * matching event on the calling thread, then it runs an optional assignable delegate on the thread
 * pool. Each instance carries a fresh Guid, which ToString returns and the log lines use.
 */
using System;
using System.Threading.Tasks;
using Brimelio.Manager.Common;
using Brimelio.Manager.Remoting;
using Brimelio.Manager.Logging;
using System.Collections.Generic;

namespace Brimelio.Manager.Console.Remoting
{
    public class UpdateJobsEventArgs : EventArgs
    {
        public List<ThinClientOperation> OpList { get; set; }
    }

    public class RemoteConsole : IRemoteConsole
    {
        /// <summary>
        /// Assigned a new Guid per instance; only derived classes can replace it.
        /// </summary>
        public Guid? Uuid { get; protected set; } = Guid.NewGuid();

        // Events
        public event EventHandler RefreshClientsView;
        public event EventHandler RefreshJobs;
        public event EventHandler<UpdateJobsEventArgs> UpdateJobs;

        // Properties
        public GenericDelegate RefreshClientsViewMethod
        {
            get { return refreshClientsView; }
            set { refreshClientsView = value; }
        }

        public GenericDelegate RefreshJobsMethod
        {
            get { return refreshJobs; }
            set { refreshJobs = value; }
        }

        public UpdateJobsDelegate UpdateJobsMethod
        {
            get { return updateJobs; }
            set { updateJobs = value; }
        }

        // delegates
        protected GenericDelegate refreshClientsView;
        protected GenericDelegate refreshJobs;
        protected UpdateJobsDelegate updateJobs;

        // Interface-based Methods
        public int Remoting_GetVersion()
        {
            return 105;
        }

        // Server callbacks
        public void Console_RefreshClientsView()
        {
            // Event handlers finish before this method returns. The delegate is started with
            // Task.Run and not awaited, so the server's call returns without waiting and never
            // sees the delegate's exceptions.
            RefreshClientsView?.Invoke(this, EventArgs.Empty);
            if (refreshClientsView == null) return;
            Task.Run(() =>
            {
                ConsoleLog.LogDebug(Level.Warning, "(" + Uuid.ToString() + ") Server callback RefreshClientsView...");
                refreshClientsView();
            });
        }

        public void Console_RefreshJobs()
        {
            RefreshJobs?.Invoke(this, EventArgs.Empty);
            if (refreshJobs == null) return;
            Task.Run(() =>
            {
                ConsoleLog.LogDebug(Level.Warning, "(" + Uuid.ToString() + ") Server callback RefreshJobs...");
                refreshJobs();
            });
        }

        public void Console_UpdateJobs(List<ThinClientOperation> opList)
        {
            // The event handlers and the delegate all receive the same list instance the server
            // passed in.
            UpdateJobs?.Invoke(this, new UpdateJobsEventArgs() { OpList = opList });
            if (updateJobs == null) return;
            Task.Run(() =>
            {
                ConsoleLog.LogDebug(Level.Warning, "(" + Uuid.ToString() + ") Server callback UpdateJobs...");
                updateJobs(opList);
            });
        }

        public override string ToString()
        {
            return Uuid.ToString();
        }
    }
}
