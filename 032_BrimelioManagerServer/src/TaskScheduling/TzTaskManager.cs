/*
 * Runs scheduled client-management jobs on a one-minute clock. A timer started by Start fires at
 * each minute boundary, and each tick reads the due tasks from DAOTask, marks them Pending and
 * fans each one out into one background task per target client. A group task is expanded through
 * its group tree into a case-insensitive set of client IDs, while an individual task uses its own
 * client ID. DoClientTask checks whether the client supports the action, makes the remote
 * procedure call and writes progress, messages and the final status back through DAOTask.
 * Overlapping ticks share one cancellation source and one pending-task dictionary, which the first
 * running tick creates and the last one releases; Stop cancels that source and waits for what is
 * pending.
 */
#region

using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Brimelio.Manager.Common;
using Brimelio.Manager.Logging;
using Brimelio.Manager.Server.Data;
using Brimelio.Manager.Server.Recovery;
using Brimelio.Manager.Server.TC;
using Brimelio.Manager.Settings;
using Brimelio.Manager.Toolkit;

#endregion

namespace Brimelio.Manager.Server.TaskScheduling
{
    /// <summary>
    /// Reached through Instance. Holds the tick timer, the short-action scheduler, and the
    /// cancellation and pending-task state that the ticks and Stop share.
    /// </summary>
    public class TzTaskManager
    {
        // singleton instance
        private static ThreadTaskScheduler _longRunningTaskScheduler = new ThreadTaskScheduler(MgrSettings.Instance.MaxConfigTaskThreads);
        /// <summary>
        /// Created on the first read of Instance and reused after that. The constructor is private,
        /// so Instance is the only way to obtain the manager.
        /// </summary>
        private static TzTaskManager _instance = null;

        #region constants

        const int THREAD_TIMEOUT = 30000; // 30 seconds
        /// <summary>
        /// Timer period in milliseconds. Start sets the first delay with DelayFromNextMinutes, so
        /// later ticks follow one minute apart from a minute boundary.
        /// </summary>
        const int SCHEDULER_INTERVAL = 60000; // 60 seconds
        /// <summary>
        /// Thread count passed to _threadScheduler, which runs every client action except
        /// DeployImage, ExecuteUpdate and UpdateFirmware.
        /// </summary>
        const int POOL_SIZE = 6;

        #endregion

        /// <summary>
        /// Returns the single manager and builds it on first access; every later read returns the
        /// same object.
        /// </summary>
        public static TzTaskManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new TzTaskManager();
                }

                return _instance;
            }
        }

        /// <summary>
        /// Source of the periodic ticks. Start replaces it, and Stop disposes it and sets it to
        /// null so no new ticks begin.
        /// </summary>
        private Timer _timer = null;
        /// <summary>
        /// Cached task list, assigned only at its declaration and in Load. A tick does not read it;
        /// it queries DAOTask directly with the tick time.
        /// </summary>
        private List<ScheduledTask> _taskList = new List<ScheduledTask>();
        /// <summary>
        /// Scheduler for short client actions, built with POOL_SIZE. Unlike the long-running
        /// scheduler, it belongs to this instance.
        /// </summary>
        private ThreadTaskScheduler _threadScheduler = new ThreadTaskScheduler(POOL_SIZE);
        /// <summary>
        /// Client tasks launched by the running ticks, keyed by Task.Id. DoClientTask removes its
        /// own entry when it ends. The field starts null, a tick creates it, and the last ending
        /// tick or Stop sets it back to null.
        /// </summary>
        private ConcurrentDictionary<int, Task> _pendingTasks = null;
        /// <summary>
        /// Token source shared by a tick's outer task and every client task it starts. It is
        /// created the same way as _pendingTasks and released with it, and Stop cancels it.
        /// </summary>
        private CancellationTokenSource _cancelSource = null;
        /// <summary>
        /// Number of ticks whose outer task has not yet passed its cleanup; always read and changed
        /// under _tickLock.
        /// </summary>
        private int _runningTicks = 0;
        /// <summary>
        /// Guards _runningTicks together with the creation and release of _cancelSource and
        /// _pendingTasks, so that a tick starting and a tick ending cannot interleave those steps.
        /// </summary>
        private readonly object _tickLock = new object();

        /// <summary>
        /// private constructor to ensure singleton
        /// </summary>
        private TzTaskManager()
        {
        }

        /// <summary>
        /// Returns the milliseconds from now until the start of the minute that lies minutes ahead.
        /// TimeSpan carries a minute count of 60 or more into hours. Example with minutes = 1: at
        /// 10:15:42.300 the target is 10:16:00 and the result is 17,700. At 23:59:30 the span is
        /// 24:00:00, so Today plus the span is the next midnight and the result is 30,000.
        /// </summary>
        private int DelayFromNextMinutes(int minutes)
        {
            // Now is read once, so the target time and the subtraction use the same instant.
            DateTime current = DateTime.Now;
            // Seconds are set to zero so the target falls exactly on a minute boundary.
            TimeSpan next = new TimeSpan(current.Hour, current.Minute + minutes, 0);
            return (int)((DateTime.Today.Add(next) - current).TotalMilliseconds); // millisec in 1 minutes
        }

        /// <summary>
        /// Starts or restarts the tick timer; calling it twice leaves one timer, not two. Returns
        /// true once the timer exists. If anything in the try throws, it logs the exception and
        /// returns false.
        /// </summary>
        public bool Start()
        {
            try
            {
                // (re-)start timer
                if (_timer != null)
                {
                    // Disposing the previous timer first means ticks come from the new timer
                    // alone.
                    _timer.Dispose();
                }

                ServerLog.LogMessage("Starting...");
                // The first tick arrives at the next minute boundary and later ticks follow every
                // SCHEDULER_INTERVAL. TaskTimerCallback hands its work to a background task and
                // returns at once, so a tick whose client tasks are still running can overlap the
                // next tick.
                _timer = new Timer(TaskTimerCallback, null, DelayFromNextMinutes(1), SCHEDULER_INTERVAL);
                ServerLog.LogMessage("Started.");
                return true;
            }
            catch (Exception exc)
            {
                ServerLog.LogException(exc, false);
            }

            return false;
        }

        /// <summary>
        /// Stops new ticks, requests cancellation and blocks until the pending client tasks end.
        /// DoClientTask checks the token only before it starts an action, so a remote call already
        /// under way runs to completion while Stop waits for it. Returns true on a clean stop,
        /// false if anything in the try threw.
        /// </summary>
        public bool Stop()
        {
            try
            {
                ServerLog.LogMessage("Stopping...");

                // stop the timer if it is still running
                if (_timer != null)
                {
                    _timer.Dispose();
                    _timer = null;
                }

                if (_cancelSource != null)
                {
                    // Cancels through the token shared by the outer tick task and every client
                    // task. A client task that has not started yet is not run at all by the task
                    // library, and a running one throws at its cancellation check.
                    _cancelSource.Cancel();
                }

                if (_pendingTasks != null && !_pendingTasks.IsEmpty)
                {
                    // Waits on a snapshot of the dictionary. If any waited task ended canceled or
                    // faulted, WaitAll throws AggregateException. That lands in the catch, so Stop
                    // returns false, while the finally below still releases the shared objects.
                    Task.WaitAll(_pendingTasks.Values.ToArray());
                }

                ServerLog.LogMessage("Stopped.");
                return true;
            }
            catch (Exception exc)
            {
                ServerLog.LogException(exc, false);
            }
            finally
            {
                // Runs whether or not the wait succeeded and does not look at _runningTicks. A
                // tick still running afterwards therefore finds both fields already null when it
                // reaches its own cleanup.
                if (_cancelSource != null)
                {
                    _cancelSource.Dispose();
                    _cancelSource = null;
                }

                if (_pendingTasks != null)
                {
                    _pendingTasks.Clear();
                    _pendingTasks = null;
                }
            }

            return false;
        }

        /// <summary>
        /// Replaces the cached list with the full list from DAOTask while holding a lock on the
        /// list object current at entry.
        /// </summary>
        private void Load()
        {
            lock (_taskList)
            {
                _taskList = DAOTask.GetTaskList();
            }
        }

        /// <summary>
        /// Static pass-through to the task store. It needs no running timer and does not touch the
        /// cached _taskList.
        /// </summary>
        public static List<ScheduledTask> GetTaskList()
        {
            return DAOTask.GetTaskList();
        }

        /// <summary>
        /// Stores a new task and returns the result of DAOTask.Insert. A stored task runs when a
        /// later tick's query returns it and its ShouldRun check accepts the tick time.
        /// </summary>
        public static int InsertTask(ScheduledTask task)
        {
            return DAOTask.Insert(task);
        }

        /// <summary>
        /// Writes the changed task through DAOTask. A tick reads tasks from the store each time, so
        /// the change affects the next tick that picks the task up.
        /// </summary>
        public static void UpdateTask(ScheduledTask task)
        {
            DAOTask.Update(task);
        }

        /// <summary>
        /// Removes the task record by ID through DAOTask.
        /// </summary>
        public static void DeleteTask(int id)
        {
            DAOTask.Delete(id);
        }

        /// <summary>
        /// Collects the client IDs of a group and of every group below it, depth first, into one
        /// set. The set ignores case, so a client listed as ABC in one subgroup and abc in another
        /// counts once and gets a single client task. Example: group 1 holds clients A and B plus
        /// subgroup 2, which holds b and C; the result is {A, B, C}.
        /// </summary>
        private HashSet<string> GroupGetAllClientIdList(int grpid)
        {
            // get all children clients in the group
            HashSet<string> iddst = new HashSet<string>(MgrThinClient.Instance.GetClientIdList(grpid), StringComparer.OrdinalIgnoreCase);

            // get specific ID list of all children groups
            List<int> idlist = MgrThinClient.Instance.GetGroupIdList(grpid);

            // recursively get all children clients of the children groups
            foreach (int it in idlist)
            {
                // Recurses once per child group, so the recursion goes as deep as the group tree.
                HashSet<string> tmpdst = GroupGetAllClientIdList(it);
                // Child results that are null or empty are skipped; UnionWith merges duplicates
                // with the set's case-insensitive comparer.
                if (tmpdst != null && tmpdst.Count > 0)
                {
                    iddst.UnionWith(tmpdst);
                }
            }

            return iddst;
        }

        /// <summary>
        /// Marks the task In progress as a client's work starts. A group task that a client has
        /// already failed stays Failed, so a client started later does not hide that failure.
        /// </summary>
        private static void MarkInProgress(ScheduledTask task)
        {
            // An individual task never reads its status here and is always set to InProgress. For
            // a group task, status is read and then written. Example: client A ends Succeeded and
            // client B then starts, so the status goes back to InProgress; had A ended Failed, B's
            // start would leave Failed.
            if (!task.IsGroup || DAOTask.GetCurrentStatus(task.Id) != TzTaskStatus.Failed)
            {
                DAOTask.UpdateStatus(task.Id, TzTaskStatus.InProgress);
            }
        }

        /// <summary>
        /// Runs one action against one client inside a scheduler task and records the outcome
        /// through DAOTask. A clientId argument, when given, overrides task.ClientId; this is how
        /// each member of a group task is addressed. Individual tasks get progress messages that
        /// replace one another, while group tasks only append failure text, so one record collects
        /// the messages of all members. The method ends by writing Succeeded or Failed, except
        /// where it returns early, is canceled or catches an exception.
        /// </summary>
        private void DoClientTask(ScheduledTask task, CancellationToken token, string clientId = null)
        {
            // Stays null on every path that makes no remote call, such as an unsupported client,
            // missing firmware or a failed image-deployment enqueue. The closing step checks for
            // this before fetching an operation message.
            MgrRPCOperation op = null;
            // Starts false, so an action that matches none of the branches below ends as Failed.
            bool success = false;

            // Task.CurrentId has a value only inside a running Task. Calling this method outside a
            // task makes .Value throw here, before any other check.
            ServerLog.LogDebug(Level.L4, "ThreadTask: {0}, Thread ID: {1}", Task.CurrentId.Value, Thread.CurrentThread.ManagedThreadId);

            // These argument checks run before the try, so their exceptions fault the scheduler
            // task without being logged here. The tick's WaitAll then raises them, and the tick's
            // catch logs them.
            if (task == null)
            {
                throw new ArgumentNullException("task");
            }

            // An explicit clientId wins. Without one, the task's own ClientId is required, and a
            // task with neither throws.
            if (clientId.IsEmpty())
            {
                if (task.ClientId.IsEmpty())
                {
                    throw new ArgumentException("Scheduled task client ID not specified.", "task.ClientId");
                }
                else
                {
                    clientId = task.ClientId;
                }
            }

            try
            {
                // Every later step uses the client record looked up here: platform, agent type,
                // name, version, MAC and last IP.
                ThinClient client = MgrThinClient.Instance.Get(clientId);
                // An unknown client sets the status straight to Failed and returns, skipping the
                // closing status update. For a group task that Failed then sticks, because later
                // members see it in MarkInProgress and in the closing check.
                if (client == null)
                {
                    ServerLog.LogError("({0}, {1}) Specified client ID '{2}' does not exist.", task.Id, task.Action, clientId);
                    DAOTask.UpdateStatus(task.Id, TzTaskStatus.Failed);
                    if (task.IsGroup)
                    {
                        DAOTask.AppendMessage(task.Id, "Specified client ID '{0}' does not exist.", clientId);
                    }
                    else
                    {
                        DAOTask.UpdateMessage(task.Id, "Specified client ID '{0}' does not exist.", clientId);
                    }
                    return;
                }

                // Checked once before anything is written for this client. Throwing with the
                // task's own token lets the scheduler task end Canceled rather than completing
                // normally.
                if (token.IsCancellationRequested)
                {
                    ServerLog.LogWarning("({0}, {1}, {2}) (ID: {3}, Thread: {4}) The operation was canceled before starting.", task.Id, client.Name, client.LastIP, Task.CurrentId.Value, Thread.CurrentThread.ManagedThreadId);
                    token.ThrowIfCancellationRequested();
                }

                ServerLog.LogMessage("({0}, {1}, {2}) Performing {3}...", task.Id, client.Name, client.LastIP, task.Action.GetDisplayName());

                // Wake-on-LAN is sent for any platform and agent type, so this branch has no
                // support check.
                if (task.Action == TaskAction.Wake)
                {
                    MarkInProgress(task);
                    if (!task.IsGroup)
                    {
                        DAOTask.UpdateMessage(task.Id, "Sending WOL broadcast for '{0}'...", client.Name);
                    }

                    // A wake-up call is made for this client's ID and succeeds or fails as one
                    // operation.
                    op = RemoteCalls.DoProcedureCall(client.Id, ThinClientOperationType.WAKE_ON_LAN);
                    success = op.Success;
                    if (success)
                    {
                        if (!task.IsGroup)
                        {
                            DAOTask.UpdateMessage(task.Id, "Sent WOL broadcast to '{0}'.", client.Name);
                        }
                    }
                    else
                    {
                        // On failure, the text stored with the operation record is copied to the
                        // task: appended for a group, replacing the message for an individual
                        // task. Every other branch that makes a remote call below handles failure
                        // the same way.
                        string message = DAOThinClientOperationBase.GetMessage(op.OperationId);
                        if (task.IsGroup)
                        {
                            DAOTask.AppendMessage(task.Id, message);
                        }
                        else
                        {
                            DAOTask.UpdateMessage(task.Id, message);
                        }
                    }
                }
                else if (task.Action == TaskAction.Logoff)
                {
                    // Logging off is accepted only for Windows clients; any other platform gets
                    // the not-supported message and counts as a failure.
                    if (client.Platform == ClientPlatform.Windows)
                    {
                        MarkInProgress(task);
                        if (!task.IsGroup)
                        {
                            DAOTask.UpdateMessage(task.Id, "Logging off active user on '{0}'...", client.Name);
                        }

                        // A single Boolean.TrueString argument is passed with the log-off call.
                        op = RemoteCalls.DoProcedureCall(client.Id, ThinClientOperationType.LogOffUser, new string[] { Boolean.TrueString });
                        success = op.Success;
                        if (success)
                        {
                            if (!task.IsGroup)
                            {
                                DAOTask.UpdateMessage(task.Id, "Successfully logged off active user on '{0}'.", client.Name);
                            }
                        }
                        else
                        {
                            string message = DAOThinClientOperationBase.GetMessage(op.OperationId);
                            if (task.IsGroup)
                            {
                                DAOTask.AppendMessage(task.Id, message);
                            }
                            else
                            {
                                DAOTask.UpdateMessage(task.Id, message);
                            }
                        }
                    }
                    else
                    {
                        if (task.IsGroup)
                        {
                            DAOTask.AppendMessage(task.Id, "Log Off User operation is not supported on {0} client '{1}'.", client.Platform.GetDisplayName(), client.Name);
                        }
                        else
                        {
                            DAOTask.UpdateMessage(task.Id, "Log Off User operation is not supported on {0} client '{1}'.", client.Platform.GetDisplayName(), client.Name);
                        }

                        success = false;
                    }
                }
                else if (task.Action == TaskAction.Reboot)
                {
                    // Reboot is accepted for six agent types and refused for all others. The
                    // refusal message names the client's platform, not its agent type.
                    if (client.AgentType == AgentType.XTC || client.AgentType == AgentType.RDA || client.AgentType == AgentType.Console || client.AgentType == AgentType.Mini || client.AgentType == AgentType.TCP_Transport || client.AgentType == AgentType.ThinWorkbench)
                    {
                        MarkInProgress(task);
                        if (!task.IsGroup)
                        {
                            DAOTask.UpdateMessage(task.Id, "Rebooting '{0}'...", client.Name);
                        }

                        // The accept timeout is sent only when deferral is allowed; otherwise 0 is
                        // sent. Example: AcceptTimeout 300 with CanDefer false sends "0" and
                        // "False", and with CanDefer true sends "300" and "True". Idle period and
                        // maximum deferral time are sent unchanged either way.
                        op = RemoteCalls.DoProcedureCall(client.Id, ThinClientOperationType.RebootOrShutdown, new string[]
                        {
                            Boolean.TrueString, // m_reboot
                            task.CanDefer ? task.AcceptTimeout.ToString() : 0.ToString(), // m_interval for accept timeout
                            task.CanDefer.ToString(), // m_bDefer
                            task.IdlePeriod.ToString(), // m_idlePeriod
                            task.MaxDeferralTime.ToString() // m_maxDeferralTime
                        });
                        success = op.Success;
                        if (success)
                        {
                            if (!task.IsGroup)
                            {
                                DAOTask.UpdateMessage(task.Id, "Successfully rebooted '{0}'.", client.Name);
                            }
                        }
                        else
                        {
                            string message = DAOThinClientOperationBase.GetMessage(op.OperationId);
                            if (task.IsGroup)
                            {
                                DAOTask.AppendMessage(task.Id, message);
                            }
                            else
                            {
                                DAOTask.UpdateMessage(task.Id, message);
                            }
                        }
                    }
                    else
                    {
                        if (task.IsGroup)
                        {
                            DAOTask.AppendMessage(task.Id, "Reboot operation is not supported on {0} client '{1}'.", client.Platform.GetDisplayName(), client.Name);
                        }
                        else
                        {
                            DAOTask.UpdateMessage(task.Id, "Reboot operation is not supported on {0} client '{1}'.", client.Platform.GetDisplayName(), client.Name);
                        }

                        success = false;
                    }
                }
                else if (task.Action == TaskAction.Shutdown)
                {
                    // Accepted for the same six agent types as Reboot, and uses the same
                    // RebootOrShutdown call.
                    if (client.AgentType == AgentType.XTC || client.AgentType == AgentType.RDA || client.AgentType == AgentType.Console || client.AgentType == AgentType.Mini || client.AgentType == AgentType.TCP_Transport || client.AgentType == AgentType.ThinWorkbench)
                    {
                        MarkInProgress(task);
                        if (!task.IsGroup)
                        {
                            DAOTask.UpdateMessage(task.Id, "Shutting down '{0}'...", client.Name);
                        }

                        // The same argument layout as Reboot, except that the first flag is
                        // Boolean.FalseString.
                        op = RemoteCalls.DoProcedureCall(client.Id, ThinClientOperationType.RebootOrShutdown, new string[]
                        {
                            Boolean.FalseString, // m_reboot
                            task.CanDefer ? task.AcceptTimeout.ToString() : 0.ToString(), // m_interval for accept timeout
                            task.CanDefer.ToString(), // m_bDefer
                            task.IdlePeriod.ToString(), // m_idlePeriod
                            task.MaxDeferralTime.ToString() // m_maxDeferralTime
                        });
                        success = op.Success;
                        if (success)
                        {
                            if (!task.IsGroup)
                            {
                                DAOTask.UpdateMessage(task.Id, "Successfully shutdown '{0}'.", client.Name);
                            }
                        }
                        else
                        {
                            string message = DAOThinClientOperationBase.GetMessage(op.OperationId);
                            if (task.IsGroup)
                            {
                                DAOTask.AppendMessage(task.Id, message);
                            }
                            else
                            {
                                DAOTask.UpdateMessage(task.Id, message);
                            }
                        }
                    }
                    else
                    {
                        if (task.IsGroup)
                        {
                            DAOTask.AppendMessage(task.Id, "Shutdown operation is not supported on {0} client '{1}'.", client.Platform.GetDisplayName(), client.Name);
                        }
                        else
                        {
                            DAOTask.UpdateMessage(task.Id, "Shutdown operation is not supported on {0} client '{1}'.", client.Platform.GetDisplayName(), client.Name);
                        }

                        success = false;
                    }
                }
                else if (task.Action == TaskAction.UpdateXtcAgent)
                {
                    // The XTC agent update is accepted only for Windows clients.
                    if (client.Platform == ClientPlatform.Windows)
                    {
                        // The latest version is read once, so the progress message and the success
                        // message name the same version even if it changes during the call.
                        string version = XtcAgentUpdate.Instance.LatestVersion;
                        MarkInProgress(task);
                        if (!task.IsGroup)
                        {
                            DAOTask.UpdateMessage(task.Id, "Updating XTC Agent to version {0} on '{1}'...", version, client.Name);
                        }

                        op = RemoteCalls.DoProcedureCall(client.Id, ThinClientOperationType.UpdateXtcAgent);
                        success = op.Success;
                        if (success)
                        {
                            if (!task.IsGroup)
                            {
                                DAOTask.UpdateMessage(task.Id, "Successfully updated XTC Agent to version {0} on '{1}'.", version, client.Name);
                            }
                        }
                        else
                        {
                            string message = DAOThinClientOperationBase.GetMessage(op.OperationId);
                            if (task.IsGroup)
                            {
                                DAOTask.AppendMessage(task.Id, message);
                            }
                            else
                            {
                                DAOTask.UpdateMessage(task.Id, message);
                            }
                        }
                    }
                    else
                    {
                        if (task.IsGroup)
                        {
                            DAOTask.AppendMessage(task.Id, "Update XTC Agent operation is not supported on {0} client '{1}'.", client.Platform.GetDisplayName(), client.Name);
                        }
                        else
                        {
                            DAOTask.UpdateMessage(task.Id, "Update XTC Agent operation is not supported on {0} client '{1}'.", client.Platform.GetDisplayName(), client.Name);
                        }

                        success = false;
                    }
                }
                else if (task.Action == TaskAction.UpdateFirmware)
                {
                    // Firmware updates are accepted only for Linux x86 and Linux ARM clients.
                    if (client.Platform == ClientPlatform.Linux_X86 || client.Platform == ClientPlatform.Linux_ARM)
                    {
                        // Looks up the firmware package by the name stored in the task. Both a
                        // failed lookup and a package that does not exist stop the update before
                        // any remote call.
                        FirmwareInfo fw = Firmware.Find(task.Firmware);
                        if (fw == null || !fw.Exists)
                        {
                            if (task.IsGroup)
                            {
                                DAOTask.AppendMessage(task.Id, "Failed to update firmware on '{0}' because the selected firmware '{1}' is not installed.", client.Name, task.Firmware);
                            }
                            else
                            {
                                DAOTask.UpdateMessage(task.Id, "Failed to update firmware on '{0}' because the selected firmware '{1}' is not installed.", client.Name, task.Firmware);
                            }
                            ServerLog.LogError("({0}, {1}) Failed to update firmware because the selected firmware '{2}' is not installed.", client.Name, client.LastIP, task.Firmware);
                            success = false;
                        }
                        else if(!fw.IsCompatibleWith(client.Model, client.Version))
                        {
                            if (task.IsGroup)
                            {
                                DAOTask.AppendMessage(task.Id, "Failed to update firmware on '{0}' with '{1}' because the selected firmware is incompatible with this model '{2}'.", client.Name, task.Firmware, client.Model);
                            }
                            else
                            {
                                DAOTask.UpdateMessage(task.Id, "Failed to update firmware on '{0}' with '{1}' because the selected firmware is incompatible with this model '{2}'.", client.Name, task.Firmware, client.Model);
                            }
                            ServerLog.LogError("({0}, {1}) Failed to update firmware with '{2}' because the selected firmware is incompatible with this model '{3}'.", client.Name, client.LastIP, task.Firmware, client.Model);
                            success = false;
                        }
                        else
                        {
                            // skip updating if already has this firmware version
                            if(client.VersionString.EqualsIgnoreCase(fw.VersionString))
                            {
                                if (task.IsGroup)
                                {
                                    DAOTask.UpdateStatus(task.Id, TzTaskStatus.Failed);
                                    DAOTask.AppendMessage(task.Id, "Failed to update firmware on '{0}' with '{1}' because the client already has this firmware version.", client.Name, task.Firmware);
                                }
                                else
                                {
                                    DAOTask.UpdateStatus(task.Id, TzTaskStatus.Failed, "Failed to update firmware on '{0}' with '{1}' because the client already has this firmware version.", client.Name, task.Firmware);
                                }
                                return;
                            }

                            MarkInProgress(task);
                            if (!task.IsGroup)
                            {
                                DAOTask.UpdateMessage(task.Id, "Updating firmware on '{0}' with '{1}'...", client.Name, task.Firmware);
                            }

                            // Any one of deferral, an idle period above zero or on-reboot selects
                            // UpdateFirmwareDefer. Otherwise FwUpdateUsePeer chooses between the
                            // peer variant and the plain one. Example: CanDefer false, IdlePeriod
                            // 0, OnReboot false and FwUpdateUsePeer true give
                            // UpdateFirmwareWithPeer. All three call types receive the same full
                            // argument list.
                            op = RemoteCalls.DoProcedureCall(client.Id,
                                (task.CanDefer || task.IdlePeriod > 0 || task.OnReboot) ? ThinClientOperationType.UpdateFirmwareDefer : (task.FwUpdateUsePeer ? ThinClientOperationType.UpdateFirmwareWithPeer : ThinClientOperationType.UpdateFirmware),
                                task.Firmware,
                                task.DoFactory.ToString(),
                                task.FwUpdateUsePeer.ToString(),
                                task.FwUpdateHostId,
                                task.CanDefer.ToString(),
                                task.AcceptTimeout.ToString(),
                                task.IdlePeriod.ToString(),
                                task.OnReboot.ToString(),
                                task.MaxDeferralTime.ToString());
                            success = op.Success;
                            if (success)
                            {
                                if (!task.IsGroup)
                                {
                                    // The success message says whether a factory reset was part of
                                    // the update, following DoFactory.
                                    if (task.DoFactory)
                                    {
                                        DAOTask.UpdateMessage(task.Id, "Successfully reset to factory default and updated firmware on '{0}' with '{1}'.", client.Name, task.Firmware);
                                    }
                                    else
                                    {
                                        DAOTask.UpdateMessage(task.Id, "Successfully updated firmware on '{0}' with '{1}'.", client.Name, task.Firmware);
                                    }
                                }
                            }
                            else
                            {
                                string message = DAOThinClientOperationBase.GetMessage(op.OperationId);
                                if (task.IsGroup)
                                {
                                    DAOTask.AppendMessage(task.Id, message);
                                }
                                else
                                {
                                    DAOTask.UpdateMessage(task.Id, message);
                                }
                            }
                        }
                    }
                    else
                    {
                        if (task.IsGroup)
                        {
                            DAOTask.AppendMessage(task.Id, "Update Firmware operation is not supported on {0} client '{1}'.", client.Platform.GetDisplayName(), client.Name);
                        }
                        else
                        {
                            DAOTask.UpdateMessage(task.Id, "Update Firmware operation is not supported on {0} client '{1}'.", client.Platform.GetDisplayName(), client.Name);
                        }

                        success = false;
                    }
                }
                else if (task.Action == TaskAction.DeployImage)
                {
                    // Image deployment is accepted only for Windows clients.
                    if (client.Platform == ClientPlatform.Windows)
                    {
                        RecoveryClient rcv = null;
                        // The assignment inside the test matters: when recovery is unavailable,
                        // success is already false, and the else branch further down relies on
                        // that.
                        if (success = MgrRecovery.Instance.CanRecover)
                        {
                            MarkInProgress(task);
                            if (!task.IsGroup)
                            {
                                DAOTask.UpdateMessage(task.Id, "Enqueueing '{0}' for deploying system image '{1}'...", client.Name, task.ImageName.Trim('\\', '/'));
                            }

                            // The client is added to recovery by MAC and then fetched back. A null
                            // result counts as a failed enqueue, and no backup or PXE call is
                            // made.
                            MgrRecovery.Instance.Add(client.MAC);
                            if (null != (rcv = MgrRecovery.Instance.Get(client.MAC)))
                            {
                                // setup the backup time
                                if (!task.Username.IsEmpty() && !task.Password.IsEmpty())
                                {
                                    success = MgrRecovery.Instance.Backup(client.MAC, true, true, true, task.ImageName, task.Username, task.Password);
                                }
                                else
                                {
                                    success = MgrRecovery.Instance.Backup(client.MAC, true, true, true, task.ImageName);
                                }

                                if (success)
                                {
                                    if (!task.IsGroup)
                                    {
                                        DAOTask.UpdateMessage(task.Id, "Setting '{0}' to PXE boot for image deployment...", client.Name);
                                    }

                                    // The reboot into PXE is requested only after the backup step
                                    // succeeded. Its result becomes the branch's final success.
                                    op = RemoteCalls.DoProcedureCall(client.Id, ThinClientOperationType.RebootToPXE);
                                    success = op.Success;
                                    if (success)
                                    {
                                        if (!task.IsGroup)
                                        {
                                            DAOTask.UpdateMessage(task.Id, "Successfully set '{0}' to PXE boot and deploy image.", client.Name);
                                        }
                                    }
                                    else
                                    {
                                        string message = DAOThinClientOperationBase.GetMessage(op.OperationId);
                                        if (task.IsGroup)
                                        {
                                            DAOTask.AppendMessage(task.Id, message);
                                        }
                                        else
                                        {
                                            DAOTask.UpdateMessage(task.Id, message);
                                        }
                                    }
                                }
                                else
                                {
                                    // The backup step failed, so the client is not set to PXE boot
                                    // and success stays false from that step.
                                    if (task.IsGroup)
                                    {
                                        DAOTask.AppendMessage(task.Id, "Failed to enqueue '{0}' for image deployment.", client.Name);
                                    }
                                    else
                                    {
                                        DAOTask.UpdateMessage(task.Id, "Failed to enqueue '{0}' for image deployment.", client.Name);
                                    }
                                }
                            }
                            else
                            {
                                if (task.IsGroup)
                                {
                                    DAOTask.AppendMessage(task.Id, "Failed to enqueue '{0}' for image deployment.", client.Name);
                                }
                                else
                                {
                                    DAOTask.UpdateMessage(task.Id, "Failed to enqueue '{0}' for image deployment.", client.Name);
                                }

                                // Set to false explicitly, because success still holds true from
                                // the CanRecover test.
                                success = false;
                            }
                        }
                        else
                        {
                            // Reached when recovery is unavailable. No remote call is made, and
                            // success is already false from the assignment in the test.
                            if (task.IsGroup)
                            {
                                DAOTask.AppendMessage(task.Id, "Failed to deploy image '{0}' to '{1}' because the \"ImageStore\" share may not be accessible.", task.ImageName.Trim('\\', '/'), client.Name);
                            }
                            else
                            {
                                DAOTask.UpdateMessage(task.Id, "Failed to deploy image '{0}' to '{1}' because the \"ImageStore\" share may not be accessible.", task.ImageName.Trim('\\', '/'), client.Name);
                            }
                        }
                    }
                    else
                    {
                        if (task.IsGroup)
                        {
                            DAOTask.AppendMessage(task.Id, "Deploy Image operation is not supported on {0} client '{1}'.", client.Platform.GetDisplayName(), client.Name);
                        }
                        else
                        {
                            DAOTask.UpdateMessage(task.Id, "Deploy Image operation is not supported on {0} client '{1}'.", client.Platform.GetDisplayName(), client.Name);
                        }

                        success = false;
                    }
                }
                else if (task.Action == TaskAction.ExecuteUpdate)
                {
                    // Executing an update package is accepted only for Windows clients. The
                    // package is named by task.UpdateName.
                    if (client.Platform == ClientPlatform.Windows)
                    {
                        MarkInProgress(task);
                        if (!task.IsGroup)
                        {
                            DAOTask.UpdateMessage(task.Id, "Executing update '{0}' on '{1}'...", task.UpdateName, client.Name);
                        }

                        op = RemoteCalls.DoProcedureCall(client.Id, ThinClientOperationType.ExecuteUpdatePackage, new string[] { task.UpdateName });
                        success = op.Success;
                        if (success)
                        {
                            if (!task.IsGroup)
                            {
                                DAOTask.UpdateMessage(task.Id, "Successfully executed update '{0}' on '{1}'.", task.UpdateName, client.Name);
                            }
                        }
                        else
                        {
                            string message = DAOThinClientOperationBase.GetMessage(op.OperationId);
                            if (task.IsGroup)
                            {
                                DAOTask.AppendMessage(task.Id, message);
                            }
                            else
                            {
                                DAOTask.UpdateMessage(task.Id, message);
                            }
                        }
                    }
                    else
                    {
                        if (task.IsGroup)
                        {
                            DAOTask.AppendMessage(task.Id, "Execute Update Package operation is not supported on {0} client '{1}'.", client.Platform.GetDisplayName(), client.Name);
                        }
                        else
                        {
                            DAOTask.UpdateMessage(task.Id, "Execute Update Package operation is not supported on {0} client '{1}'.", client.Platform.GetDisplayName(), client.Name);
                        }

                        success = false;
                    }
                }
                else if (task.Action == TaskAction.ApplyTemplateConfig)
                {
                    // Templates are applied only to Linux clients. UpdateName carries the template
                    // name here.
                    if (client.Platform == ClientPlatform.Linux_X86 || client.Platform == ClientPlatform.Linux_ARM)
                    {
                        MarkInProgress(task);
                        if (!task.IsGroup)
                        {
                            DAOTask.UpdateMessage(task.Id, "Applying template '{0}' to '{1}'...", task.UpdateName, client.Name);
                        }

                        // The template is sent with two fixed flags and a null argument, followed
                        // by the task's deferral settings in the same order as the other
                        // deferrable calls.
                        op = RemoteCalls.DoProcedureCall(client.Id, ThinClientOperationType.ApplyTemplate,
                            task.UpdateName, true.ToString(), false.ToString(), null,
                            task.CanDefer.ToString(), task.AcceptTimeout.ToString(), task.IdlePeriod.ToString() , task.MaxDeferralTime.ToString());
                        success = op.Success;
                        if (success)
                        {
                            if (!task.IsGroup)
                            {
                                DAOTask.UpdateMessage(task.Id, "Successfully applied template '{0}' to '{1}'.", task.UpdateName, client.Name);
                            }
                        }
                        else
                        {
                            string message = DAOThinClientOperationBase.GetMessage(op.OperationId);
                            if (task.IsGroup)
                            {
                                DAOTask.AppendMessage(task.Id, message);
                            }
                            else
                            {
                                DAOTask.UpdateMessage(task.Id, message);
                            }
                        }
                    }
                    else
                    {
                        if (task.IsGroup)
                        {
                            DAOTask.AppendMessage(task.Id, "Apply Template operation is not supported on {0} client '{1}'.", client.Platform.GetDisplayName(), client.Name);
                        }
                        else
                        {
                            DAOTask.UpdateMessage(task.Id, "Apply Template operation is not supported on {0} client '{1}'.", client.Platform.GetDisplayName(), client.Name);
                        }

                        success = false;
                    }
                }
                else if (task.Action == TaskAction.FactoryDefault)
                {
                    // A factory reset is accepted for four agent types: Console, TCP_Transport,
                    // ThinWorkbench and Mini.
                    if (client.AgentType == AgentType.Console || client.AgentType == AgentType.TCP_Transport || client.AgentType == AgentType.ThinWorkbench || client.AgentType == AgentType.Mini)
                    {
                        MarkInProgress(task);
                        if (!task.IsGroup)
                        {
                            DAOTask.UpdateMessage(task.Id, "Resetting configuration on '{0}'...", client.Name);
                        }

                        op = RemoteCalls.DoProcedureCall(client.Id, ThinClientOperationType.FactoryReset, new string[] { Boolean.TrueString });
                        success = op.Success;
                        if (success)
                        {
                            if (!task.IsGroup)
                            {
                                DAOTask.UpdateMessage(task.Id, "Successfully reset configuration on '{0}' to factory defaults.", client.Name);
                            }
                        }
                        else
                        {
                            string message = DAOThinClientOperationBase.GetMessage(op.OperationId);
                            if (task.IsGroup)
                            {
                                DAOTask.AppendMessage(task.Id, message);
                            }
                            else
                            {
                                DAOTask.UpdateMessage(task.Id, message);
                            }
                        }
                    }
                    else
                    {
                        if (task.IsGroup)
                        {
                            DAOTask.AppendMessage(task.Id, "Configuration factory reset is not supported on {0} client '{1}'.", client.Platform.GetDisplayName(), client.Name);
                        }
                        else
                        {
                            DAOTask.UpdateMessage(task.Id, "Configuration factory reset is not supported on {0} client '{1}'.", client.Platform.GetDisplayName(), client.Name);
                        }

                        success = false;
                    }
                }
                else if (task.Action == TaskAction.DisplayRemoteMessage)
                {
                    // Accepted only for Console agents. Unlike the other actions, this branch
                    // neither marks the task InProgress nor writes a task message. The outcome
                    // shows only in the final status, and an unsupported client is reported
                    // through Log rather than ServerLog.
                    if (client.AgentType == AgentType.Console)
                    {
                        op = RemoteCalls.DoProcedureCall(client.Id, ThinClientOperationType.DisplayMessage, new string[] { task.MessageType, task.MessageTitle, task.MessageContent });
                        success = op.Success;
                    }
                    else
                    {
                        Log.LogError("Message display is not supported on {0} client '{1}'.", client.Platform.GetDisplayName(), client.Name);
                        success = false;
                    }
                }
                else if (task.Action == TaskAction.FlashClientBios)
                {
                    if (client.AgentType == AgentType.Console)
                    {
                        // UpdateName carries the BIOS package name here, just as it carries update
                        // and template names in other branches.
                        BiosInfo info = BiosManager.Find(task.UpdateName);
                        if (info == null)
                        {
                            // A missing package is reported both in the task message and in the
                            // server log. No remote call is made, so op stays null.
                            if (task.IsGroup)
                            {
                                DAOTask.AppendMessage(task.Id, "The selected BIOS package '" + task.UpdateName + "' not found.");
                            }
                            else
                            {
                                DAOTask.UpdateMessage(task.Id, "The selected BIOS package '" + task.UpdateName + "' not found.");
                            }
                            ServerLog.LogError("(" + client.Name + ", " + client.Id + ", " + client.LastIP + ") BIOS flash failed. Selected BIOS package '" + task.UpdateName + "' not found.");
                            success = false;
                        }
                        else if (!info.IsCompatibleWith(client.BiosModel))
                        {
                            if (task.IsGroup)
                            {
                                DAOTask.AppendMessage(task.Id, "Failed to flash BIOS on '" + client.Name + "'. Selected BIOS '" + info.Name + "' (" + info.ModelString + " " + info.VersionString + ") is incompatible with this model '" + client.Model + "'.");
                            }
                            else
                            {
                                DAOTask.UpdateMessage(task.Id, "Failed to flash BIOS on '" + client.Name + "'. Selected BIOS '" + info.Name + "' (" + info.ModelString + " " + info.VersionString + ") is incompatible with this model '" + client.Model + "'.");
                            }
                            ServerLog.LogError("(" + client.Name + ", " + client.Id + ", " + client.LastIP + ") BIOS flash failed. Selected BIOS '" + info.Name + "' (" + info.ModelString + " " + info.VersionString + ") is incompatible with this model '" + client.Model + "'.");
                            success = false;
                        }
                        else
                        {
                            // The task is marked InProgress only after the package lookup and the
                            // compatibility check have both passed.
                            MarkInProgress(task);
                            if (!task.IsGroup)
                            {
                                DAOTask.UpdateMessage(task.Id, "Flashing BIOS on '" + client.Name + "' with '" + info.Name + "' (" + info.ModelString + " " + info.VersionString + ")...");
                            }

                            op = RemoteCalls.DoProcedureCall(client.Id, ThinClientOperationType.FLASH_CLIENT_BIOS, new string[] { task.UpdateName });
                            success = op.Success;
                            if (success)
                            {
                                if (!task.IsGroup)
                                {
                                    DAOTask.UpdateMessage(task.Id, "Successfully flashed BIOS on '" + client.Name + "' with '" + info.Name + "' (" + info.ModelString + " " + info.VersionString + ").");
                                }
                            }
                            else
                            {
                                string message = DAOThinClientOperationBase.GetMessage(op.OperationId);
                                if (task.IsGroup)
                                {
                                    DAOTask.AppendMessage(task.Id, message);
                                }
                                else
                                {
                                    DAOTask.UpdateMessage(task.Id, message);
                                }
                            }
                        }
                    }
                    else
                    {
                        if (task.IsGroup)
                        {
                            DAOTask.AppendMessage(task.Id, "Flash client BIOS operation is not supported on " + client.Platform.GetDisplayName() + " client '" + client.Name + "'.");
                        }
                        else
                        {
                            DAOTask.UpdateMessage(task.Id, "Flash client BIOS operation is not supported on " + client.Platform.GetDisplayName() + " client '" + client.Name + "'.");
                        }

                        success = false;
                    }
                }

                // This later check only logs. It neither changes the result nor stops the status
                // update below.
                if (token.IsCancellationRequested)
                {
                    ServerLog.LogDebug(Level.L4, "({0}, {1}, {2}) ThreadTask {3} received cancellation request.", task.Id, client.Name, client.LastIP, Task.CurrentId.Value);
                }

                // The server log records each client's outcome separately. Only the store's status
                // reflects the group as a whole.
                if (success)
                {
                    ServerLog.LogMessage("({0}, {1}, {2}) {3} completed successfully.", task.Id, client.Name, client.LastIP, task.Action);
                }
                else
                {
                    ServerLog.LogError("({0}, {1}, {2}) {3} failed.", task.Id, client.Name, client.LastIP, task.Action);
                }

                // Individual tasks always get this client's final result. For a group task the
                // status sticks at Failure: once any client has written Failure, later clients
                // neither mark it InProgress above nor change it here, and only add their
                // operation message below.
                if (!task.IsGroup || (task.IsGroup && DAOTask.GetCurrentStatus(task.Id) != TzTaskStatus.Failed))
                {
                    // Example: an individual task whose call failed ends Failed here. In a group
                    // whose first two clients succeed, each of them writes Succeeded; the status
                    // stays so until some client writes Failed.
                    DAOTask.UpdateStatus(task.Id, success ? TzTaskStatus.Succeeded : TzTaskStatus.Failed);
                }
                else if (op != null)
                {
                    // append operation message if this is a group task
                    string message = DAOThinClientOperationBase.GetMessage(op.OperationId);
                    // Reached only for a group task that is already Failed, and only when an
                    // operation was made. The message of this client's operation is added to the
                    // shared record.
                    if (task.IsGroup)
                    {
                        DAOTask.AppendMessage(task.Id, message);
                    }
                    else
                    {
                        DAOTask.UpdateMessage(task.Id, message);
                    }
                }
            }
            catch (OperationCanceledException ocx)
            {
                // Rethrown so the scheduler task ends Canceled. The finally below still runs first
                // and removes the pending entry.
                throw ocx; // rethrow so that caller can handle it appropriately
            }
            catch (Exception exc)
            {
                // Any other exception is only logged. No status is written, so the task keeps
                // whatever this method last stored, for example InProgress.
                ServerLog.LogException(exc);
            }
            finally
            {
                // The key is Task.CurrentId, the same Id the tick used when it added this task,
                // because this code runs inside that task. The null check covers a dictionary that
                // Stop has already released.
                if (_pendingTasks != null)
                {
                    Task removeTask = null;
                    // TryRemove returns false rather than throwing when the key is absent. A task
                    // that finishes before the tick adds it therefore removes nothing. The tick
                    // then adds a completed task, on which WaitAll returns at once.
                    _pendingTasks.TryRemove(Task.CurrentId.Value, out removeTask);
                }
            }
        }

        /// <summary>
        /// Handles one tick. It registers itself as running, then hands the whole pass to a
        /// background task so the timer thread returns at once. current is read first, so the task
        /// query and every ShouldRun check use one instant even if the background task starts late.
        /// </summary>
        private void TaskTimerCallback(object state)
        {
            DateTime current = DateTime.Now;

            // Created only when null, so a tick that fires while an earlier one is still waiting
            // shares that tick's token source and pending dictionary. The tick is counted as
            // running, so the earlier tick's cleanup leaves them to the last tick that ends.
            lock (_tickLock)
            {
                // Counted before the background task starts, so the cleanup of a tick that ends
                // while this one runs sees a count above zero and keeps the shared objects.
                _runningTicks++;
                if (_cancelSource == null)
                {
                    _cancelSource = new CancellationTokenSource();
                }

                if (_pendingTasks == null)
                {
                    _pendingTasks = new ConcurrentDictionary<int, Task>();
                }
            }

            // The outer task runs on the default scheduler with the shared token. The client tasks
            // it starts go to the two thread schedulers.
            Task.Factory.StartNew(() =>
            {
                ServerLog.LogMessage("Processing started.");
                try
                {
                    // The store query narrows the candidates to the tick time. ShouldRun and the
                    // Processed flag then decide for each task returned.
                    foreach (ScheduledTask task in DAOTask.GetTaskList(current))
                    {
                        // The Processed flag is set on the object read in this pass before any
                        // client task starts for it.
                        if (!task.Processed && task.ShouldRun(current))
                        {
                            task.Processed = true;
                            // Before any client runs, the record is reset: last execution time,
                            // Pending status and an empty message. A group's appended messages
                            // therefore start from nothing on each run.
                            DAOTask.UpdateLastExec(task.Id, DateTime.Now);
                            DAOTask.UpdateStatus(task.Id, TzTaskStatus.Pending);
                            DAOTask.UpdateMessage(task.Id, string.Empty);

                            if (task.IsGroup)
                            {
                                // An empty group launches no client task, so its status stays at
                                // the Pending written just above.
                                HashSet<string> tcIdSet = GroupGetAllClientIdList(task.GroupId);
                                foreach (string tcId in tcIdSet)
                                {
                                    // use different thread scheduled only for these 3 tasks since they tend to take longer time and so will possibly exhaust the thread pool regardless of being a group or individual task
                                    if (task.Action == TaskAction.DeployImage
                                        || task.Action == TaskAction.ExecuteUpdate
                                        || task.Action == TaskAction.UpdateFirmware)
                                    {
                                        // Long actions go to the static scheduler sized by
                                        // MaxConfigTaskThreads, which all ticks share. The lambda
                                        // captures this iteration's tcId, so each member gets its
                                        // own client task. LongRunning is passed along with the
                                        // task.
                                        Task _task = Task.Factory.StartNew(() => { DoClientTask(task, _cancelSource.Token, tcId); }
                                            , _cancelSource.Token
                                            , TaskCreationOptions.LongRunning
                                            , _longRunningTaskScheduler); // use a ThreadTaskScheduler instead of the default TaskScheduler
                                        // The task is added after StartNew returns, so it may
                                        // already be running or finished by then.
                                        _pendingTasks.TryAdd(_task.Id, _task);

                                        // workaround: sleeping for a while before starting another file transfer to prevent failed file transfers on some console
                                        if (task.Action == TaskAction.UpdateFirmware)
                                        {
                                            // Blocks this tick's processing thread for 250 ms
                                            // after each firmware launch, so launches are spaced
                                            // out. Example: a group of 40 clients takes about
                                            // 10,000 ms to launch, and due tasks later in this
                                            // pass wait behind it.
                                            System.Threading.Thread.Sleep(250);
                                        }
                                    }
                                    else
                                    {
                                        // Every other action runs on this instance's short-action
                                        // scheduler built with POOL_SIZE.
                                        Task _task = Task.Factory.StartNew(() => { DoClientTask(task, _cancelSource.Token, tcId); }
                                            , _cancelSource.Token
                                            , TaskCreationOptions.LongRunning
                                            , _threadScheduler); // use a ThreadTaskScheduler instead of the default TaskScheduler
                                        _pendingTasks.TryAdd(_task.Id, _task);
                                    }
                                }
                            }
                            else
                            {
                                // use different thread scheduled only for these 3 tasks since they tend to take longer time and so will possibly exhaust the thread pool regardless of being a group or individual task
                                if (task.Action == TaskAction.DeployImage
                                    || task.Action == TaskAction.ExecuteUpdate
                                    || task.Action == TaskAction.UpdateFirmware)
                                {
                                    // No clientId is passed here, so DoClientTask falls back to
                                    // task.ClientId.
                                    Task _task = Task.Factory.StartNew(() => { DoClientTask(task, _cancelSource.Token); }
                                        , _cancelSource.Token
                                        , TaskCreationOptions.LongRunning
                                        , _longRunningTaskScheduler); // use a ThreadTaskScheduler instead of the default TaskScheduler
                                    _pendingTasks.TryAdd(_task.Id, _task);

                                    // workaround: sleeping for a while before starting another file transfer to prevent failed file transfers on some console
                                    if (task.Action == TaskAction.UpdateFirmware)
                                    {
                                        // The same 250 ms spacing applies to individual firmware
                                        // tasks, which also delays the rest of this pass.
                                        System.Threading.Thread.Sleep(250);
                                    }
                                }
                                else
                                {
                                    // Individual short actions use the same short-action scheduler
                                    // as group members.
                                    Task _task = Task.Factory.StartNew(() => { DoClientTask(task, _cancelSource.Token); }
                                        , _cancelSource.Token
                                        , TaskCreationOptions.LongRunning
                                        , _threadScheduler); // use a ThreadTaskScheduler instead of the default TaskScheduler
                                    _pendingTasks.TryAdd(_task.Id, _task);
                                }
                            }
                        }
                    }
                    // At this point every client task has been launched; the wait below is for
                    // them to finish.
                    ServerLog.LogMessage("Processing done.");

                    // Waits on a snapshot of the shared dictionary, which can include client tasks
                    // from an overlapping earlier tick. Tasks that another tick adds after the
                    // snapshot are not waited on here. A canceled or faulted client task makes
                    // WaitAll throw AggregateException, which the catch below logs.
                    if (_pendingTasks != null && !_pendingTasks.IsEmpty)
                    {
                        Task.WaitAll(_pendingTasks.Values.ToArray());
                    }
                }
                catch (Exception exc)
                {
                    // Also catches failures of the store query and the per-task writes. An
                    // exception inside the loop ends the pass, and due tasks after that point are
                    // not launched on this tick.
                    ServerLog.LogException(exc);
                }
                finally
                {
                    // Cleanup runs after the wait, and only when no later tick is still running,
                    // so the next tick creates a fresh token source and dictionary. Stop does the
                    // same cleanup, hence the null checks.
                    lock (_tickLock)
                    {
                        // Example: ticks A and B overlap. A ends and the count goes from 2 to 1,
                        // so A keeps both objects; B ends, the count reaches 0, and B disposes the
                        // source and drops the dictionary.
                        if (--_runningTicks == 0)
                        {
                            if (_cancelSource != null)
                            {
                                _cancelSource.Dispose();
                                _cancelSource = null;
                            }

                            if (_pendingTasks != null)
                            {
                                _pendingTasks.Clear();
                                _pendingTasks = null;
                            }
                        }
                    }
                }
            }
                , _cancelSource.Token
            );
        }
    }
}
