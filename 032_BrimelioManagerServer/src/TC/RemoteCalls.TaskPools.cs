/*
 * Dispatches thin-client remote operations onto three static task pools chosen by operation type:
 * refresh and configuration work, long-running BIOS, firmware and password updates, and everything
 * else. Each dispatch captures the caller's WCF OperationContext and starts a task on the matching
 * ThreadTaskScheduler. It then records the task in that pool's dictionary, keyed by operation id,
 * and the task removes its own entry once its RPC returns. Long-running tasks also register a
 * per-operation CancellationTokenSource, so CancelRpcOps can stop them and mark them cancelled in
 * the database. BeginProcedureCall turns a client list into single-client calls and skips clients
 * already at the requested firmware.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Brimelio.Manager.Common;
using Brimelio.Manager.Logging;
using Brimelio.Manager.Toolkit;
using Brimelio.Manager.Server.Data;
using Brimelio.Manager.Server.TaskScheduling;
using Brimelio.Manager.Settings;
using System.ServiceModel;
using System.Linq;


namespace Brimelio.Manager.Server.TC
{
    public partial class RemoteCalls
    {
        private static Version SUPPORTED_XTC_VERSION = new Version("2.0.1.2");

        /// <summary>
        /// Pool for every operation type not routed to the config or long-running pools, built with
        /// a count of 5.
        /// </summary>
        private static ThreadTaskScheduler _threadScheduler = new ThreadTaskScheduler(5);
        /// <summary>
        /// One shared token is passed to every StartNew below, so once it is cancelled, tasks not
        /// yet started on any of the three pools are not run.
        /// </summary>
        private static CancellationTokenSource _cancelSource = new CancellationTokenSource();
        /// <summary>
        /// Tasks on the general pool, keyed by operation id; each task removes its own entry after
        /// its RPC returns.
        /// </summary>
        private static ConcurrentDictionary<int, Task> _pendingTasks = 
            new ConcurrentDictionary<int, Task>();

        /// <summary>
        /// The count is read from settings once, at type initialization: MaxConfigTaskThreads when
        /// templates are applied asynchronously, otherwise 1. Changing the setting later does not
        /// resize this pool.
        /// </summary>
        private static ThreadTaskScheduler _configTaskScheduler = new ThreadTaskScheduler(MgrSettings.Instance.ApplyTemplatesAsynchronously ?
            MgrSettings.Instance.MaxConfigTaskThreads : 1);
        private static ConcurrentDictionary<int, Task> _pendingConfigTasks =
            new ConcurrentDictionary<int, Task>();

        private static ThreadTaskScheduler _longRunningTaskScheduler = new ThreadTaskScheduler(MgrSettings.Instance.MaxConfigTaskThreads);
        private static ConcurrentDictionary<int, Task> _pendingLongRunningTasks =
            new ConcurrentDictionary<int, Task>();
        /// <summary>
        /// Cancellation sources exist here only while a long-running task is running. CancelRpcOps
        /// looks only here, so an op with no entry can't be cancelled through it.
        /// </summary>
        private static ConcurrentDictionary<int, CancellationTokenSource> _taskCancellations =
            new ConcurrentDictionary<int, CancellationTokenSource>();

        /// <summary>
        /// Initial and maximum count of 1, so at most one holder at a time.
        /// </summary>
        private static SemaphoreSlim _fwUpdateSemaphore = new SemaphoreSlim(1, 1);

        #region Public methods

        /// <summary>
        /// Records the operation if needed and starts it, returning the id it runs under, or -1
        /// when the client already has a configuration in progress. With a non-empty clientId and
        /// an opId not yet in the database, a new row is inserted and its id replaces opId, so
        /// callers must use the returned value. With an empty clientId nothing is checked or stored
        /// and opId is used unchanged.
        /// </summary>
        public static int ResumeProcedureCall(int opId, string clientId, ThinClientOperationType type, params string[] args)
        {
            // OperationContext.Current is per-thread, so it is captured here on the calling thread
            // and reassigned inside each task for the RPC code to see.
            OperationContext context = OperationContext.Current;
            Task task = null;

            if (!clientId.IsEmpty())
            {
                string clientName = DAOThinClient.GetName(clientId);

                // The refusal applies whatever type was requested, not only configuration.
                if (DAOThinClientOperation.IsInProgress(clientId, ThinClientOperationType.ApplyConfiguration))
                {
                    //doublecheck
                    return -1;
                }

                if (!DAOThinClientOperation.Exists(opId))
                {
                    // The args are stored in the form GetPersistableOperationArgs returns for this
                    // type.
                    opId = DAOThinClientOperation.Insert(clientId, clientName, type, GetPersistableOperationArgs(type, args));
                }
            }

            //data-collection/configuraitons/reboot/poweroff/sync-master tasks work in scheduler for config tasks
            if (type == ThinClientOperationType.Refresh || type == ThinClientOperationType.ApplyConfiguration || type == ThinClientOperationType.ApplyMasterConfiguration)
            {
                // Runs on the config pool; the entry added under opId after StartNew is removed by
                // the task itself once DoRpcOperation returns.
                task = Task.Factory.StartNew(() =>
                   {
                       OperationContext.Current = context;
                       MgrOpTask.Current = task;
                       Log.LogDebug("Task ID: {0}, Scheduler Count: {1}", Task.CurrentId, _pendingConfigTasks.Count);

                       DoRpcOperation(new MgrRPCOperation(clientId, opId, type, args));

                       Task dummy;
                       _pendingConfigTasks.TryRemove(opId, out dummy);
                   }, _cancelSource.Token, TaskCreationOptions.None, _configTaskScheduler);
                _pendingConfigTasks.TryAdd(opId, task);
            }
            //firmware update/thinOS upgrade/password uploads work in scheduler for long running tasks
            else if (type == ThinClientOperationType.BiosUpdate || type == ThinClientOperationType.FirmwareUpdate ||
                type == ThinClientOperationType.ThinOSFwUpdate || type == ThinClientOperationType.BIOSPasswordUpdate)
            {
                task = Task.Factory.StartNew(() =>
                {
                    OperationContext.Current = context;
                    MgrOpTask.Current = task;
                    Log.LogDebug("Task ID: {0}, Scheduler Count: {1}", Task.CurrentId, _pendingLongRunningTasks.Count);

                    // A fresh source per run is registered under opId before the RPC so
                    // CancelRpcOps can reach it. It is removed afterwards, so a finished op can no
                    // longer be cancelled.
                    CancellationTokenSource cancelSrc = new CancellationTokenSource();
                    _taskCancellations.TryAdd(opId, cancelSrc);

                    DoCancellableRpcOperation(new MgrRPCOperation(clientId, opId, type, args), cancelSrc.Token);

                    _taskCancellations.TryRemove(opId, out cancelSrc);

                    Task dummy;
                    _pendingLongRunningTasks.TryRemove(opId, out dummy);
                }, _cancelSource.Token, TaskCreationOptions.None, _longRunningTaskScheduler);
                _pendingLongRunningTasks.TryAdd(opId, task);
            }
            else
            {
                // Every type not listed above goes to the general pool, which gets no
                // per-operation cancellation source.
                task = Task.Factory.StartNew(() =>
                {
                    OperationContext.Current = context;
                    MgrOpTask.Current = task;

                    DoRpcOperation(new MgrRPCOperation(clientId, opId, type, args));

                    Task dummy;
                    _pendingTasks.TryRemove(opId, out dummy);
                }, _cancelSource.Token, TaskCreationOptions.None, _threadScheduler);
                _pendingTasks.TryAdd(opId, task);
            }

            return opId;
        }

        /// <summary>
        /// Restarts a stored operation under its own Id and type, making no database check or
        /// insert, unlike the overload above. It returns false only for a null op and routes to the
        /// three pools by the same type rules.
        /// </summary>
        public static bool ResumeProcedureCall(ThinClientOperation op)
        {
            OperationContext context = OperationContext.Current;
            Task task = null;

            if (op == null)
            {
                Log.LogError("ThinClientOperation argument is null or invalid.");
                return false;
            }

            //data-collection/configuraitons/reboot/poweroff/sync-master tasks work in scheduler for config tasks
            if (op.Type == ThinClientOperationType.Refresh ||
                op.Type == ThinClientOperationType.ApplyConfiguration ||
                op.Type == ThinClientOperationType.ApplyMasterConfiguration)
            {
                task = Task.Factory.StartNew(() =>
                {
                    OperationContext.Current = context;
                    MgrOpTask.Current = task;
                    Log.LogDebug("Task ID: {0}, Scheduler Count: {1}", Task.CurrentId, _pendingConfigTasks.Count);

                    // The stored op is handed over through a cast, so it must be an
                    // MgrRPCOperation at runtime.
                    DoRpcOperation((MgrRPCOperation)op);

                    Task dummy;
                    _pendingConfigTasks.TryRemove(op.Id, out dummy);
                }, _cancelSource.Token, TaskCreationOptions.None, _configTaskScheduler);
                _pendingConfigTasks.TryAdd(op.Id, task);
            }
            //firmware update/thinOS upgrade/password uploads work in scheduler for long running tasks
            else if (op.Type == ThinClientOperationType.BiosUpdate ||
                op.Type == ThinClientOperationType.FirmwareUpdate ||
                op.Type == ThinClientOperationType.ThinOSFwUpdate ||
                op.Type == ThinClientOperationType.BIOSPasswordUpdate)
            {

                task = Task.Factory.StartNew(() =>
                {
                    OperationContext.Current = context;
                    MgrOpTask.Current = task;
                    Log.LogDebug("Task ID: {0}, Scheduler Count: {1}", Task.CurrentId, _pendingLongRunningTasks.Count);

                    // Keyed by op.Id, the same key CancelRpcOps receives.
                    CancellationTokenSource cancelSrc = new CancellationTokenSource();
                    _taskCancellations.TryAdd(op.Id, cancelSrc);
                    DoCancellableRpcOperation((MgrRPCOperation)op, cancelSrc.Token);

                    _taskCancellations.TryRemove(op.Id, out cancelSrc);

                    Task dummy;
                    _pendingLongRunningTasks.TryRemove(op.Id, out dummy);
                }, _cancelSource.Token, TaskCreationOptions.None, _longRunningTaskScheduler);
                _pendingLongRunningTasks.TryAdd(op.Id, task);

            }
            else
            {
                task = Task.Factory.StartNew(() =>
                {
                    OperationContext.Current = context;
                    MgrOpTask.Current = task;

                    DoRpcOperation((MgrRPCOperation)op);

                    Task dummy;
                    _pendingTasks.TryRemove(op.Id, out dummy);
                }, _cancelSource.Token, TaskCreationOptions.None, _threadScheduler);
                _pendingTasks.TryAdd(op.Id, task);
            }
            return true;
        }

        /// <summary>
        /// Turns a client list into single-client calls in list order. For lists of two or more
        /// clients, BIOS and ThinOS firmware updates skip any client whose stored version string
        /// equals the version parsed from args[0]. A one-client list is never filtered.
        /// </summary>
        public static void BeginProcedureCall(List<string> clientIdList, ThinClientOperationType type, params string[] args)
        {
            Queue<string> clientIds = new Queue<string>(clientIdList);

            while (clientIds.Count > 0)
            {
                string curId = clientIds.Dequeue();

                // This tests the original list size, not the shrinking queue, so the filter stays
                // on for every client in the loop.
                if (clientIdList.Count > 1)
                {
                    if (type == ThinClientOperationType.BiosUpdate ||
                        type == ThinClientOperationType.ThinOSFwUpdate)
                    {
                        string curFw = DAOThinClient.GetVersionString(curId);
                        if (!curFw.IsEmpty())
                        {
                            string newFw = FirmwareInfo.ParseVersionString(args[0]);
                            if (curFw.EqualsIgnoreCase(newFw))
                            {
                                continue;
                            }
                        }
                    }
                }


                // These types are sent once with an empty client id and the loop then stops, so a
                // list of any length gives one call; an empty list gives none.
                if (type == ThinClientOperationType.RestartAgent ||
                    type == ThinClientOperationType.ThinOSOsUpdate)
                {
                    BeginProcedureCall(string.Empty, type, args);
                    break;
                }

                BeginProcedureCall(curId, type, args);
            }
        }

        /// <summary>
        /// Cancels each listed op that has a registered source. The source is removed first, so a
        /// repeated id cancels only once; its token is then cancelled and the op is marked
        /// cancelled in the database. Ids with no entry, such as ops on the config or general pools
        /// or ones already finished, are skipped, and a null array does nothing.
        /// </summary>
        public static void CancelRpcOps(params int[] opIds)
        {
            for (int i = 0; opIds != null && i < opIds.Length; i++)
            {
                CancellationTokenSource cancelSrc;
                if (_taskCancellations.TryRemove(opIds[i], out cancelSrc))
                {
                    if (cancelSrc != null)
                    {
                        cancelSrc.Cancel();

                        DAOThinClientOperation.CancelOps(opIds[i]);
                    }
                }
            }
        }
        #endregion //Public methods

    }

}
