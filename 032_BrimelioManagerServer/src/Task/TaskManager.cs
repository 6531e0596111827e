/*
 * Schedules thin-client operations from stored task records and runs them: Wake-on-LAN, log off,
 * reboot, power off, agent install and firmware update. A timer calls SchedulerCallback every 30
 * seconds. It reloads the tasks through DAOTask, picks the due ones by cron or interval rule, and
 * enqueues one TaskData per client, walking nested groups. A thread created by Start drains that
 * queue onto ThreadPool workers and waits for them until Stop signals _stopEvent. Each worker runs
 * ClientTaskCallback and writes messages and status back through DAOTask, with _messageLock
 * serializing workers that share one group task.
 */
using System;
using System.Threading;
using System.Collections;
using System.Collections.Generic;

using Brimelio.Manager.Common;
using Brimelio.Manager.Logger;

namespace Brimelio.Manager.Server.Task
{
    public class TaskManager
    {
        //
        // Services - Task Manager
        //

        // Private Members

        private static TaskManager _instance = null;

        /// <summary>
        /// Period of the scheduler timer in milliseconds; the first tick is instead delayed by the
        /// half-minute alignment computed in Start.
        /// </summary>
        private static int SCHEDULER_INTERVAL = 30000; // 30 Seconds
        /// <summary>
        /// Milliseconds that Stop passes to Thread.Join when waiting on the queue thread.
        /// </summary>
        private const int THREAD_TIMEOUT = 30000; // 30 Seconds
        /// <summary>
        /// Threshold on the registered worker count; TaskQueueProcess pauses dispatch only when
        /// this many workers are registered and the pool also reports no free worker threads.
        /// </summary>
        private static int POOL_SIZE = 12;

        /// <summary>
        /// Manual reset, so once Stop sets it every later wait in the queue thread sees it; Start
        /// must reset it before launching a new thread.
        /// </summary>
        private static ManualResetEvent _stopEvent = new ManualResetEvent(false);
        /// <summary>
        /// Auto reset: each Set from the scheduler wakes the queue thread once, and it then drains
        /// the whole queue before waiting again.
        /// </summary>
        private static AutoResetEvent _queueRun = new AutoResetEvent(false);

        /// <summary>
        /// Filled by the timer thread and drained by the queue thread; Enqueue and Dequeue both
        /// happen under a lock on this queue object.
        /// </summary>
        private static Queue<TaskData> _taskQueue = new Queue<TaskData>();
        /// <summary>
        /// Threads currently inside ClientTaskCallback; null until the queue thread's first
        /// wake-up, which replaces it with a fresh list before any work item is queued.
        /// </summary>
        private static List<Thread> _activeThreads = null;
        /// <summary>
        /// Set by each worker as it finishes, waking the queue thread while it waits for capacity
        /// or for the last workers.
        /// </summary>
        private static AutoResetEvent _threadFreed = new AutoResetEvent(false);
        /// <summary>
        /// Serializes the read, append and write of a task's stored message and the final status
        /// check, because every client of a group task writes to the same task id.
        /// </summary>
        private static readonly object _messageLock = new object();

        /// <summary>
        /// Loop flag for TaskQueueProcess; set by Start and cleared by Stop.
        /// </summary>
        private bool _bRun;
        private System.Threading.Timer _timer;
        /// <summary>
        /// Rebuilt by Load on every scheduler tick: tasks of every type except Interval go here
        /// with their CronRule, and Interval tasks go to _intervalList.
        /// </summary>
        private Dictionary<Brimelio.Manager.Common.ScheduledTask, CronRule> _cronList;
        private Dictionary<Brimelio.Manager.Common.ScheduledTask, TimeInterval> _intervalList;
        /// <summary>
        /// Queue-processing thread; Start creates a new one only when this is null or no longer
        /// alive.
        /// </summary>
        private Thread _thread;

        // Constructors

        private TaskManager()
        {
            _cronList = new Dictionary<Brimelio.Manager.Common.ScheduledTask, CronRule>();
            _intervalList = new Dictionary<Brimelio.Manager.Common.ScheduledTask, TimeInterval>();
        }

        /// <summary>
        /// Creates the instance on the first call and returns that same object afterwards; the
        /// private constructor leaves this as the only way to get one.
        /// </summary>
        public static TaskManager GetInstance()
        {
            if (null == _instance)
            {
                _instance = new TaskManager();
            }

            return _instance;
        }

        // Public Accessors

        public bool Start()
        {
            // Set before the thread starts so that the while loop in TaskQueueProcess is entered.
            _bRun = true;

            // Align the first run to the next half minute
            int delay = 0;
            DateTime now = DateTime.Now;
            // Example: at second 10 the delay is 20000 ms, so the first tick lands on second 30;
            // at second 45 it is 15000 ms, landing on the next minute. Second is always 0 to 59,
            // so one branch always applies. At exactly second 30 the delay is 0 and the timer
            // fires at once. Milliseconds are ignored, so alignment is only to the whole second.
            if (now.Second <= 30)
            {
                delay = (30 - now.Second) * 1000;
            }
            else if (now.Second <= 59)
            {
                delay = (60 - now.Second) * 1000;
            }

            try
            {
                // When the thread is already running nothing is created, yet the method still logs
                // and returns true.
                if ((null == _thread) || (false == _thread.IsAlive))
                {
                    ServerLog.LogMessage("Starting...");

                    // Create SCHEDULER timer
                    if (null == _timer)
                    {
                        // The timer lasts only until Stop disposes it and sets the field back to
                        // null, which lets a later Start create a new one.
                        _timer = new System.Threading.Timer(new TimerCallback(SchedulerCallback), null, delay, SCHEDULER_INTERVAL);
                    }

                    // Create main task thread
                    _stopEvent.Reset();
                    // The stop event is reset just before this because it is manual reset: a set
                    // left over from the previous Stop would make the new thread's first WaitAny
                    // return index 0 and exit at once.
                    _thread = new Thread(new ThreadStart(TaskQueueProcess));
                    _thread.Start();
                }

                // An exception from timer or thread creation skips this line and is logged
                // instead, and the method returns false.
                ServerLog.LogMessage("Started.");

                return true;
            }
            catch (Exception e)
            {
                ServerLog.LogException(e);
            }

            return false;
        }

        public bool Stop()
        {
            // Cleared first so the queue thread's outer loop does not wait again after its current
            // pass.
            _bRun = false;

            try
            {
                // Nothing is disposed or signalled unless the queue thread is alive; otherwise the
                // method just logs and returns true.
                if ((null != _thread) && (_thread.IsAlive))
                {
                    ServerLog.LogMessage("Stopping...");

                    // Kill SCHEDULER timer
                    if (null != _timer)
                    {
                        // The timer is disposed before the stop signal, so no further
                        // SchedulerCallback ticks are scheduled; a tick already running can still
                        // finish and enqueue tasks.
                        _timer.Dispose();
                        _timer = null;
                    }

                    // Kill main thread
                    _stopEvent.Set();
                    // Setting the stop event wakes the queue thread's WaitAny with index 0. The
                    // abort-and-join pair runs only when the thread is not in the Stopped state
                    // and Join, given THREAD_TIMEOUT milliseconds, returns true.
                    if ((null != _thread) && ((_thread.ThreadState != System.Threading.ThreadState.Stopped) && (_thread.Join(THREAD_TIMEOUT))))
                    {
                        _thread.Abort();
                        _thread.Join();
                    }
                }

                ServerLog.LogMessage("Stopped.");

                return true;
            }
            catch (Exception e)
            {
                ServerLog.LogException(e);
            }

            return false;
        }

        /// <summary>
        /// Replaces both rule tables with the currently stored task list. An unparseable LastExec
        /// makes DateTime.Parse throw; SchedulerCallback's catch then ends the tick with the tables
        /// partly filled, since they were cleared first.
        /// </summary>
        private void Load()
        {
            ArrayList tasks = Brimelio.Manager.Server.Data.DAOTask.GetTaskList();

            _intervalList.Clear();
            _cronList.Clear();

            for (int i = 0; i < tasks.Count; i++)
            {
                Brimelio.Manager.Common.ScheduledTask t = (Brimelio.Manager.Common.ScheduledTask)tasks[i];

                // Only the Interval type gets a TimeInterval; every other type, including OneTime,
                // Immediate, Daily and Weekly, becomes a cron rule.
                if (ScheduledTaskType.Interval == t.Type)
                {
                    // A null or empty LastExec becomes a zero-tick DateTime, the smallest value
                    // the type holds, so the interval rule treats the task as never having run.
                    TimeInterval interval = new TimeInterval(t.Minute, t.Hour, t.DayOfMonth, t.Month, t.Year, t.DayOfWeek, t.Interval, string.IsNullOrEmpty(t.LastExec) ? new DateTime(0) : DateTime.Parse(t.LastExec));

                    _intervalList.Add(t, interval);
                }
                else
                {
                    // The cron rule gets the same schedule fields but neither the interval nor
                    // LastExec; SchedulerCallback passes LastExec to CheckLastExec instead.
                    CronRule cron = new CronRule(t.Minute, t.Hour, t.DayOfMonth, t.Month, t.Year, t.DayOfWeek);

                    _cronList.Add(t, cron);
                }
            }
        }

        //
        // RPCS
        //

        public ArrayList GetList()
        {
            // These entry points go straight to DAOTask; edits reach the scheduler at its next
            // tick, because Load rereads the stored list each time.
            return Brimelio.Manager.Server.Data.DAOTask.GetTaskList();
        }

        public int Insert(Brimelio.Manager.Common.ScheduledTask task)
        {
            int id = Brimelio.Manager.Server.Data.DAOTask.Insert(task);

            return id;
        }

        public void Update(Brimelio.Manager.Common.ScheduledTask task)
        {
            Brimelio.Manager.Server.Data.DAOTask.Update(task);
        }

        public void Delete(int id)
        {
            Brimelio.Manager.Server.Data.DAOTask.Delete(id);
        }

        //
        // Scheduler
        //

        private void SchedulerCallback(object state)
        {
            // Runs on a timer thread every SCHEDULER_INTERVAL. It reloads the tables, enqueues the
            // clients of every due task, and wakes the queue thread only if something is queued.
            // Any exception is logged and abandons the tick; the next tick starts over from Load.
            ServerLog.LogMessage("Processing started.");

            try
            {
                // Check cron schedule
                Load();
                foreach (KeyValuePair<Brimelio.Manager.Common.ScheduledTask, CronRule> pair in _cronList)
                {
                    // A cron task fires when it is not marked processed and CheckLastExec accepts
                    // its last run. OneTime and Immediate also need CheckNow; Daily needs
                    // CheckStartDateTime and CheckTime; Weekly needs those plus CheckDayOfWeek.
                    // Any other type is decided by the first two checks alone, since each type
                    // clause is true for the types it does not name.
                    if ((false == pair.Key.Processed) &&
                        (pair.Value.CheckLastExec(pair.Key.LastExec)) &&
                        (((pair.Key.Type != ScheduledTaskType.OneTime) && (pair.Key.Type != ScheduledTaskType.Immediate)) || (pair.Value.CheckNow())) &&
                        ((pair.Key.Type != ScheduledTaskType.Daily) || ((pair.Value.CheckStartDateTime()) && (pair.Value.CheckTime()))) &&
                        ((pair.Key.Type != ScheduledTaskType.Weekly) || ((pair.Value.CheckStartDateTime()) && (pair.Value.CheckDayOfWeek()) && (pair.Value.CheckTime()))))
                    {
                        // LastExec is stored before the clients are enqueued, so the next tick's
                        // Load and CheckLastExec see the new run time even if the enqueue step
                        // throws.
                        pair.Key.Processed = true;
                        // DateTime.Now.ToString() writes in the current culture's format, which
                        // DateTime.Parse in Load reads back under the same culture.
                        Data.DAOTask.UpdateLastExec(pair.Key.Id, DateTime.Now.ToString());

                        ProcessTask(pair.Key);
                    }
                }

                // Check interval schedule
                foreach (KeyValuePair<Brimelio.Manager.Common.ScheduledTask, TimeInterval> pair in _intervalList)
                {
                    // Interval tasks need only the processed flag and the TimeInterval's own
                    // CheckNow, which Load built with the stored last run time.
                    if ((false == pair.Key.Processed) && (pair.Value.CheckNow()))
                    {
                        pair.Key.Processed = true;
                        Data.DAOTask.UpdateLastExec(pair.Key.Id, DateTime.Now.ToString());

                        ProcessTask(pair.Key);
                    }
                }

                // If tasks are pending LAUNCH thread
                if (_taskQueue.Count > 0)
                {
                    // Set only when work exists; because _queueRun is auto reset, one Set wakes
                    // the queue thread for one full drain.
                    _queueRun.Set();
                }

                ServerLog.LogMessage("Processing done.");
            }
            catch (Exception e)
            {
                ServerLog.LogException(e);
            }
        }

        /// <summary>
        /// Resets the task's status to NotStarted and clears its message, then enqueues one
        /// TaskData for each target client.
        /// </summary>
        private void ProcessTask(ScheduledTask task)
        {
            // Mark 'Pending'
            Data.DAOTask.UpdateStatus(task.Id, ScheduledTaskStatus.NotStarted);
            // Cleared because group workers append to whatever message is stored; otherwise a new
            // run would extend the previous run's text.
            Data.DAOTask.UpdateMessage(task.Id, "");

            // Group tasks fan out from GroupId; single tasks use ClientId directly.
            if (task.IsGroup)
            {
                // Process thin clients in group and sub groups
                ProcessGroupTask(task.GroupId, task);
            }
            else
            {
                // Process single thin client
                ProcessClientTask(task.ClientId, task);
            }
        }

        /// <summary>
        /// Walks the group tree depth first. Clients directly in grpid are enqueued before each
        /// subgroup is handled recursively, and all of them share the same ScheduledTask object.
        /// </summary>
        private void ProcessGroupTask(int grpid, ScheduledTask task)
        {
            // Retrieve clients directly in group
            ArrayList ids = TC.MgrThinClient.GetInstance().GetIdList(grpid);
            // A null list from the thin-client manager is skipped, so a group without results
            // enqueues nothing at this level.
            if (null != ids)
            {
                for (int i = 0; i < ids.Count; i++)
                {
                    // Process single thin client
                    ProcessClientTask((string)ids[i], task);
                }
            }

            // Retrieve all sub groups in parent
            ArrayList groups = TC.MgrThinClient.GetInstance().GetGroupIdList(grpid);
            if (null != groups)
            {
                for (int i = 0; i < groups.Count; i++)
                {
                    // Recursive
                    ProcessGroupTask((int)groups[i], task);
                }
            }
        }

        /// <summary>
        /// Only enqueues; the work runs later on a pool thread, once TaskQueueProcess dequeues it.
        /// </summary>
        private void ProcessClientTask(String id, ScheduledTask task)
        {
            // Add Task to queue
            lock (_taskQueue)
            {
                // Locked because the timer thread adds here while the queue thread dequeues.
                _taskQueue.Enqueue(new TaskData(id, task));
            }
        }

        /// <summary>
        /// Pool-thread body for one client of one task. It registers the thread in _activeThreads,
        /// runs the operation that Task.Exec selects, writes messages and the final status, and in
        /// finally unregisters and sets _threadFreed so TaskQueueProcess can count it out.
        /// </summary>
        private void ClientTaskCallback(object state)
        {
            // Starts true, so a path that performs no operation ends with status Completed.
            // Examples are an Exec value with no matching branch, or a platform that a branch does
            // not handle.
            bool bStatus = true;
            TaskData data = state as TaskData;

            // This return comes before the try, so an invalid item neither registers in
            // _activeThreads nor sets _threadFreed.
            if ((null == data) || (null == data.ClientId) || (0 == data.ClientId.Length) || (null == data.Task))
            {
                return;
            }

            try
            {
                // Mark thread as active
                lock (_activeThreads)
                {
                    // Registration lets the queue thread wait for this thread and, on stop, abort
                    // it.
                    _activeThreads.Add(Thread.CurrentThread);
                }

                // Request thin client
                TC.MgrThinClient tcm = TC.MgrThinClient.GetInstance();
                // Looked up by id at run time, so the client's current lock state, platform, agent
                // and model decide what happens.
                ThinClient tc = tcm.Get(data.ClientId);

                ServerLog.LogMessage("(" + tc.Name + ")  Performing " + data.Task.Exec + "...");
                if (null != tc)
                {
                    // Determine execution -------------------------------------------------

                    //
                    // Wake On LAN
                    //

                    if (ScheduledTaskExec.WOL == data.Task.Exec)
                    {
                        // Update status
                        Data.DAOTask.UpdateStatus(data.Task.Id, ScheduledTaskStatus.Running);
                        // Only the 'Sending' message is limited to single-client tasks. The 'Sent'
                        // message after the broadcast is written for group tasks too, so each
                        // group member replaces the previous text. The broadcast's result is not
                        // checked, so this branch counts as success.
                        if (false == data.Task.IsGroup)
                        {
                            Data.DAOTask.UpdateMessage(data.Task.Id, "Sending WOL broadcast for '" + tc.Name + "'...");
                        }

                        // Send WOL
                        Recovery.MgrRecovery.GetInstance().WakeOnLAN(tc.MAC);

                        // Update status
                        Data.DAOTask.UpdateMessage(data.Task.Id, "Sent WOL broadcast to '" + tc.Name + "'.");

                        bStatus = true;
                    }
                    else
                    {
                        //
                        // Process On and Off tasks here
                        //

                        // Evaluate thin client locking
                        if (tc.Locked)
                        {
                            // A locked client fails without attempting the operation. For a group
                            // task the reason is appended to the shared message; for a single task
                            // it replaces the message.
                            if (data.Task.IsGroup)
                            {
                                lock (_messageLock)
                                {
                                    string msg = Data.DAOTask.GetMessage(data.Task.Id);
                                    // Example: with 'A' is locked by another process. already
                                    // stored, a locked client B makes the message 'A' is locked by
                                    // another process. | 'B' is locked by another process.; an
                                    // empty stored message gets no separator.
                                    Data.DAOTask.UpdateMessage(data.Task.Id, (string.IsNullOrEmpty(msg) ? "" : (msg + " | ")) + "'" + tc.Name + "' is locked by another process.");
                                }
                            }
                            else
                            {
                                Data.DAOTask.UpdateMessage(data.Task.Id, "'" + tc.Name + "' is locked by another process.");
                            }

                            // For a group, this failure alone is enough to end the task as
                            // RanWithErrors, because the final status step never overwrites that
                            // value for a group.
                            bStatus = false;
                        }
                        else
                            //
                            // Log Off
                            //

                            if (ScheduledTaskExec.LOGOFF == data.Task.Exec)
                            {
                                //
                                // Only XTC thin clients support this operation
                                //

                                if (ThinClientPlatform.XTC == tc.Platform)
                                {
                                    // Update status
                                    Data.DAOTask.UpdateStatus(data.Task.Id, ScheduledTaskStatus.Running);
                                    // Log off is attempted only on the XTC platform; on other
                                    // platforms this branch does nothing and bStatus stays true.
                                    if (false == data.Task.IsGroup)
                                    {
                                        Data.DAOTask.UpdateMessage(data.Task.Id, "Logging off active user on '" + tc.Name + "'...");
                                    }

                                    // Execute task and update status
                                    if (true == (bStatus = TC.XtcAgentManager.LogOffActiveUser(tc.Id, false)))
                                    {
                                        // On success only single tasks get a message, so a group
                                        // task's message ends up listing only failures and lock
                                        // reasons.
                                        if (false == data.Task.IsGroup)
                                        {
                                            Data.DAOTask.UpdateMessage(data.Task.Id, "Successfully logged off active user on '" + tc.Name + "'.");
                                        }
                                    }
                                    else if (data.Task.IsGroup)
                                    {
                                        // Group failures are appended under _messageLock, with the
                                        // same read-append-write pattern as the locked-client
                                        // case.
                                        lock (_messageLock)
                                        {
                                            string msg = Data.DAOTask.GetMessage(data.Task.Id);
                                            Data.DAOTask.UpdateMessage(data.Task.Id, (string.IsNullOrEmpty(msg) ? "" : (msg + " | ")) + "Failed to log off active user on '" + tc.Name + "'.");
                                        }
                                    }
                                    else
                                    {
                                        Data.DAOTask.UpdateMessage(data.Task.Id, "Failed to log off active user on '" + tc.Name + "'.");
                                    }
                                }
                            }
                            else
                                //
                                // Restart
                                //

                                if (ScheduledTaskExec.RESTART == data.Task.Exec)
                                {
                                    // Update status
                                    Data.DAOTask.UpdateStatus(data.Task.Id, ScheduledTaskStatus.Running);
                                    if (false == data.Task.IsGroup)
                                    {
                                        Data.DAOTask.UpdateMessage(data.Task.Id, "Rebooting '" + tc.Name + "'...");
                                    }

                                    // Execute task and update status
                                    if (Brimelio.Manager.Common.AgentType.XTC == tc.Agent)
                                    {
                                        // The second argument true requests a reboot; the
                                        // power-off branch calls the same three agent managers
                                        // with false.
                                        bStatus = TC.XtcAgentManager.SystemShutdown(tc.Id, true, 0);
                                    }
                                    else if (Brimelio.Manager.Common.AgentType.OBDEREN == tc.Agent)
                                    {
                                        bStatus = TC.ObderenAgentManager.SystemShutdown(tc.Id, true);
                                    }
                                    else if ((Brimelio.Manager.Common.AgentType.CM == tc.Agent) || (Brimelio.Manager.Common.AgentType.CM30 == tc.Agent))
                                    {
                                        bStatus = TC.CMAgentManager.SystemShutdown(tc.Id, true);
                                    }
                                    else
                                    {
                                        // Any agent type other than XTC, OBDEREN, CM or CM30 is
                                        // recorded as a failed reboot.
                                        bStatus = false;
                                    }

                                    if (bStatus)
                                    {
                                        if (false == data.Task.IsGroup)
                                        {
                                            Data.DAOTask.UpdateMessage(data.Task.Id, "Successfully rebooted '" + tc.Name + "'.");
                                        }
                                    }
                                    else if (data.Task.IsGroup)
                                    {
                                        lock (_messageLock)
                                        {
                                            string msg = Data.DAOTask.GetMessage(data.Task.Id);
                                            Data.DAOTask.UpdateMessage(data.Task.Id, (string.IsNullOrEmpty(msg) ? "" : (msg + " | ")) + "Failed to reboot '" + tc.Name + "'.");
                                        }
                                    }
                                    else
                                    {
                                        Data.DAOTask.UpdateMessage(data.Task.Id, "Failed to reboot '" + tc.Name + "'.");
                                    }
                                }
                                else
                                    //
                                    // Power Off
                                    //

                                    if (ScheduledTaskExec.POWEROFF == data.Task.Exec)
                                    {
                                        // Update status
                                        Data.DAOTask.UpdateStatus(data.Task.Id, ScheduledTaskStatus.Running);
                                        // Power off mirrors the reboot branch, with the same
                                        // status handling and agent dispatch and the restart flag
                                        // false.
                                        if (false == data.Task.IsGroup)
                                        {
                                            Data.DAOTask.UpdateMessage(data.Task.Id, "Shutting down '" + tc.Name + "'...");
                                        }

                                        // Execute task and update status
                                        if (Brimelio.Manager.Common.AgentType.XTC == tc.Agent)
                                        {
                                            bStatus = Brimelio.Manager.Server.TC.XtcAgentManager.SystemShutdown(tc.Id, false, 0);
                                        }
                                        else if (Brimelio.Manager.Common.AgentType.OBDEREN == tc.Agent)
                                        {
                                            bStatus = Brimelio.Manager.Server.TC.ObderenAgentManager.SystemShutdown(tc.Id, false);
                                        }
                                        else if ((Brimelio.Manager.Common.AgentType.CM == tc.Agent) || (Brimelio.Manager.Common.AgentType.CM30 == tc.Agent))
                                        {
                                            bStatus = Brimelio.Manager.Server.TC.CMAgentManager.SystemShutdown(tc.Id, false);
                                        }
                                        else
                                        {
                                            bStatus = false;
                                        }


                                        if (bStatus)
                                        {
                                            if (false == data.Task.IsGroup)
                                            {
                                                Data.DAOTask.UpdateMessage(data.Task.Id, "Successfully shutdown '" + tc.Name + "'.");
                                            }
                                        }
                                        else if (data.Task.IsGroup)
                                        {
                                            lock (_messageLock)
                                            {
                                                string msg = Data.DAOTask.GetMessage(data.Task.Id);
                                                Data.DAOTask.UpdateMessage(data.Task.Id, (string.IsNullOrEmpty(msg) ? "" : (msg + " | ")) + "Failed to shutdown '" + tc.Name + "'.");
                                            }
                                        }
                                        else
                                        {
                                            Data.DAOTask.UpdateMessage(data.Task.Id, "Failed to shutdown '" + tc.Name + "'.");
                                        }
                                    }
                                    else
                                        //
                                        // Update XTC Agent Software
                                        //

                                        if (ScheduledTaskExec.UPDATEXTC == data.Task.Exec)
                                        {
                                            //
                                            // Only XTC thin clients support this operation
                                            //

                                            if (ThinClientPlatform.XTC == tc.Platform)
                                            {
                                                // Update status
                                                Data.DAOTask.UpdateStatus(data.Task.Id, ScheduledTaskStatus.Running);
                                                // Like log off, the agent install runs only on the
                                                // XTC platform; other platforms fall through with
                                                // bStatus true.
                                                if (false == data.Task.IsGroup)
                                                {
                                                    Data.DAOTask.UpdateMessage(data.Task.Id, "Installing latest XTC Agent package on '" + tc.Name + "'...");
                                                }

                                                // Execute task and update status
                                                if (true == (bStatus = TC.XtcAgentUpdate.GetInstance().InstallLatest(tc.Id)))
                                                {
                                                    if (false == data.Task.IsGroup)
                                                    {
                                                        Data.DAOTask.UpdateMessage(data.Task.Id, "Successfully installed latest XTC Agent package on '" + tc.Name + "'.");
                                                    }
                                                }
                                                else if (data.Task.IsGroup)
                                                {
                                                    lock (_messageLock)
                                                    {
                                                        string msg = Data.DAOTask.GetMessage(data.Task.Id);
                                                        Data.DAOTask.UpdateMessage(data.Task.Id, (string.IsNullOrEmpty(msg) ? "" : (msg + " | ")) + "Failed to install latest XTC Agent package on '" + tc.Name + "'.");
                                                    }
                                                }
                                                else
                                                {
                                                    Data.DAOTask.UpdateMessage(data.Task.Id, "Failed to install latest XTC Agent package on '" + tc.Name + "'.");
                                                }
                                            }
                                        }
                                        else
                                            //
                                            // Update Firmware
                                            //

                                            if (ScheduledTaskExec.UPDATEFW == data.Task.Exec)
                                            {
                                                //
                                                // Only OBDEREN thin clients support this operation
                                                //

                                                if (ThinClientPlatform.OBDEREN == tc.Platform)
                                                {
                                                    // Get firmware generation
                                                    TC.ObderenFirmware.Generation gen = TC.ObderenFirmware.GetGeneration(data.Task.FirmwareFile);

                                                    // Update status
                                                    Data.DAOTask.UpdateStatus(data.Task.Id, ScheduledTaskStatus.Running);
                                                    // The generation was taken from FirmwareFile just
                                                    // above, before any status change, and it selects
                                                    // which compatibility rules apply below.
                                                    if (false == data.Task.IsGroup)
                                                    {
                                                        Data.DAOTask.UpdateMessage(data.Task.Id, "Updating firmware on '" + tc.Name + "' with '" + data.Task.FirmwareFile + "'...");
                                                    }

                                                    // Evaluate firmware compatibility
                                                    if (TC.ObderenFirmware.Generation.CM == gen)
                                                    {
                                                        // CM generation: fail when the file is installed but
                                                        // the installed firmware is not compatible with this
                                                        // model, or else when the file itself is not
                                                        // compatible. Either failure sets bStatus false, but
                                                        // the wait and the in-progress check below still
                                                        // run; only the bStatus test before the remote call
                                                        // stops the install.
                                                        if ((TC.CMFirmware.IsInstalled(data.Task.FirmwareFile)) && (!TC.CMFirmware.IsInstalledCompatWith(tc.Model)))
                                                        {
                                                            if (data.Task.IsGroup)
                                                            {
                                                                lock (_messageLock)
                                                                {
                                                                    string msg = Data.DAOTask.GetMessage(data.Task.Id);
                                                                    Data.DAOTask.UpdateMessage(data.Task.Id, (string.IsNullOrEmpty(msg) ? "" : (msg + " | ")) + "Failed to update firmware on '" + tc.Name + "' with '" + data.Task.FirmwareFile + "' because the selected firmware is incompatible with this model, '" + tc.Model + "'.");
                                                                }
                                                            }
                                                            else
                                                            {
                                                                Data.DAOTask.UpdateMessage(data.Task.Id, "Failed to update firmware on '" + tc.Name + "' with '" + data.Task.FirmwareFile + "' because the selected firmware is incompatible with this model, '" + tc.Model + "'.");
                                                            }

                                                            ServerLog.LogError("Failed to update firmware on '" + tc.Name + "' with '" + data.Task.FirmwareFile + "' because the selected firmware is incompatible with this model, '" + tc.Model + "'.");

                                                            bStatus = false;
                                                        }
                                                        else if (false == TC.CMFirmware.IsCompatibleWith(data.Task.FirmwareFile, tc.Model))
                                                        {
                                                            if (data.Task.IsGroup)
                                                            {
                                                                lock (_messageLock)
                                                                {
                                                                    string msg = Data.DAOTask.GetMessage(data.Task.Id);
                                                                    Data.DAOTask.UpdateMessage(data.Task.Id, (string.IsNullOrEmpty(msg) ? "" : (msg + " | ")) + "Failed to update firmware on '" + tc.Name + "' with '" + data.Task.FirmwareFile + "' because the selected firmware is incompatible with this model, '" + tc.Model + "'.");
                                                                }
                                                            }
                                                            else
                                                            {
                                                                Data.DAOTask.UpdateMessage(data.Task.Id, "Failed to update firmware on '" + tc.Name + "' with '" + data.Task.FirmwareFile + "' because the selected firmware is incompatible with this model, '" + tc.Model + "'.");
                                                            }

                                                            ServerLog.LogError("Failed to update firmware on '" + tc.Name + "' with '" + data.Task.FirmwareFile + "' because the selected firmware is incompatible with this model, '" + tc.Model + "'.");

                                                            bStatus = false;
                                                        }

                                                        // Wait for running firmware installations to finish
                                                        while (0 < (tcm.GetRPCIdList(ThinClientOperationType.CM_FWINSTALL, ThinClientOperationStatus.RUNNING)).Count)
                                                        {
                                                            // Polls once a second, with no upper bound, until
                                                            // the thin-client manager reports no CM_FWINSTALL
                                                            // operation in RUNNING state.
                                                            Thread.Sleep(1000);
                                                        }

                                                        // Reject if the firmware is not installed and other updates are running
                                                        if (false == TC.CMFirmware.IsInstalled(data.Task.FirmwareFile))
                                                        {
                                                            // Running CM_FWINSTLOAD jobs block only a firmware
                                                            // file that is not yet installed; an installed file
                                                            // proceeds even while such jobs run.
                                                            ArrayList jobs = tcm.GetRPCIdList(ThinClientOperationType.CM_FWINSTLOAD, ThinClientOperationStatus.RUNNING);
                                                            if (jobs.Count > 0)
                                                            {
                                                                if (data.Task.IsGroup)
                                                                {
                                                                    lock (_messageLock)
                                                                    {
                                                                        string msg = Data.DAOTask.GetMessage(data.Task.Id);
                                                                        Data.DAOTask.UpdateMessage(data.Task.Id, (string.IsNullOrEmpty(msg) ? "" : (msg + " | ")) + "Failed to install firmware '" + data.Task.FirmwareFile + "' because other firmware update jobs are in progress.");
                                                                    }
                                                                }
                                                                else
                                                                {
                                                                    Data.DAOTask.UpdateMessage(data.Task.Id, "Failed to install firmware '" + data.Task.FirmwareFile + "' because other firmware update jobs are in progress.");
                                                                }

                                                                ServerLog.LogError("(" + tc.Name + ")  Failed to install firmware '" + data.Task.FirmwareFile + "' because other firmware update jobs are in progress.");

                                                                bStatus = false;
                                                            }
                                                        }
                                                    }
                                                    else if (TC.ObderenFirmware.Generation.OBDEREN == gen)
                                                    {
                                                        // OBDEREN generation fails under one combined
                                                        // condition: the file is installed but the installed
                                                        // firmware is incompatible, or the file is not
                                                        // compatible with the model.
                                                        if (((TC.ObderenFirmware.IsInstalled(data.Task.FirmwareFile)) && (!TC.ObderenFirmware.IsInstalledCompatWith(data.Task.FirmwareFile, tc.Model))) ||
                                                            (false == TC.ObderenFirmware.IsCompatibleWith(data.Task.FirmwareFile, tc.Model)))
                                                        {
                                                            if (data.Task.IsGroup)
                                                            {
                                                                lock (_messageLock)
                                                                {
                                                                    string msg = Data.DAOTask.GetMessage(data.Task.Id);
                                                                    Data.DAOTask.UpdateMessage(data.Task.Id, (string.IsNullOrEmpty(msg) ? "" : (msg + " | ")) + "Failed to update firmware on '" + tc.Name + "' with '" + data.Task.FirmwareFile + "' because the selected firmware is incompatible with this model, '" + tc.Model + "'.");
                                                                }
                                                            }
                                                            else
                                                            {
                                                                Data.DAOTask.UpdateMessage(data.Task.Id, "Failed to update firmware on '" + tc.Name + "' with '" + data.Task.FirmwareFile + "' because the selected firmware is incompatible with this model, '" + tc.Model + "'.");
                                                            }

                                                            ServerLog.LogError("Failed to update firmware on '" + tc.Name + "' with '" + data.Task.FirmwareFile + "' because the selected firmware is incompatible with this model, '" + tc.Model + "'.");

                                                            bStatus = false;
                                                        }
                                                    }
                                                    else
                                                    {
                                                        // A file whose generation is neither CM nor OBDEREN
                                                        // fails; this message is appended under the lock
                                                        // even for single-client tasks.
                                                        lock (_messageLock)
                                                        {
                                                            string msg = Data.DAOTask.GetMessage(data.Task.Id);
                                                            Data.DAOTask.UpdateMessage(data.Task.Id, (string.IsNullOrEmpty(msg) ? "" : (msg + " | ")) + "Failed to determine firmware version of '" + data.Task.FirmwareFile + "'.");
                                                        }

                                                        bStatus = false;
                                                    }

                                                    // Continue only if firmware check is successful
                                                    if (bStatus)
                                                    {
                                                        // Execute task and update status
                                                        int rpcId = tcm.RemoteProcedureCall(tc.Id, ThinClientOperationType.CM_FWINSTLOAD, new string[] { data.Task.FirmwareFile });
                                                        // Both generations install through a CM_FWINSTLOAD
                                                        // remote call that takes the firmware file as its
                                                        // only argument; the returned id is polled below.
                                                        ThinClientOperation rpc;
                                                        // Polls the operation once a second until it leaves
                                                        // RUNNING, so this worker stays registered in
                                                        // _activeThreads for the whole install.
                                                        while (ThinClientOperationStatus.RUNNING == (rpc = tcm.GetRPCStatus(rpcId)).Status)
                                                        {
                                                            Thread.Sleep(1000);
                                                        }

                                                        // Only COMPLETED and FAILED are handled; any other
                                                        // final status leaves bStatus true and writes no
                                                        // message.
                                                        if (ThinClientOperationStatus.COMPLETED == rpc.Status)
                                                        {
                                                            if (false == data.Task.IsGroup)
                                                            {
                                                                Data.DAOTask.UpdateMessage(data.Task.Id, "Successfully updated firmware on '" + tc.Name + "' with '" + data.Task.FirmwareFile + "'.");
                                                            }

                                                            bStatus = true;
                                                        }
                                                        else if (ThinClientOperationStatus.FAILED == rpc.Status)
                                                        {
                                                            if (data.Task.IsGroup)
                                                            {
                                                                lock (_messageLock)
                                                                {
                                                                    string msg = Data.DAOTask.GetMessage(data.Task.Id);
                                                                    Data.DAOTask.UpdateMessage(data.Task.Id, (string.IsNullOrEmpty(msg) ? "" : (msg + " | ")) + "Failed to update firmware on '" + tc.Name + "' with '" + data.Task.FirmwareFile + "'.");
                                                                }
                                                            }
                                                            else
                                                            {
                                                                Data.DAOTask.UpdateMessage(data.Task.Id, "Failed to update firmware on '" + tc.Name + "' with '" + data.Task.FirmwareFile + "'.");
                                                            }

                                                            ServerLog.LogError("Failed to update firmware on '" + tc.Name + "' with '" + data.Task.FirmwareFile + "'.");

                                                            bStatus = false;
                                                        }
                                                    }
                                                }
                                            }
                    }
                }

                //
                // Update status
                //

                lock (_messageLock)
                {
                    // Single tasks always get Completed or RanWithErrors. For a group,
                    // RanWithErrors is sticky. If A succeeds first, status becomes Completed, then
                    // a failing B writes RanWithErrors; if B fails first, A's later success sees
                    // RanWithErrors and skips the write. The lock keeps the read and the write
                    // together.
                    if ((false == data.Task.IsGroup) || ((data.Task.IsGroup) && (Data.DAOTask.GetCurrentStatus(data.Task.Id) != ScheduledTaskStatus.RanWithErrors)))
                    {
                        Data.DAOTask.UpdateStatus(data.Task.Id, (bStatus) ? ScheduledTaskStatus.Completed : ScheduledTaskStatus.RanWithErrors);
                    }
                }

                // Reached only without an exception; after an exception the status stays at
                // whatever was last written.
                ServerLog.LogMessage("(" + tc.Name + " : " + tc.LastIP + ")  " + data.Task.Exec + ((bStatus) ? " succeeded." : " failed."));
            }
            catch (Exception e)
            {
                ServerLog.LogException(e);
            }
            finally
            {
                // Mark thread as done
                lock (_activeThreads)
                {
                    // Runs on every path once the try is entered, including exceptions, which
                    // keeps the queue thread's count correct.
                    _activeThreads.Remove(Thread.CurrentThread);
                }

                // Set after the removal, so a woken queue thread already sees the reduced count.
                _threadFreed.Set();
            }
        }

        //
        // Tasks
        //

        private void TaskQueueProcess()
        {
            TaskData data = null;

            // 258 is timeout of WaitAny
            int rv = 258;
            // Receive the pool's free worker and completion-port thread counts; only the worker
            // count is used.
            int workers = 0, ports = 0;

            try
            {
                // Each pass handles one wake-up; the thread ends when a stop signal is seen here
                // or when _bRun is false at the top of the loop.
                while (_bRun)
                {
                    // Wait for a signal to start or stop
                    rv = WaitHandle.WaitAny(new WaitHandle[] { _stopEvent, _queueRun });
                    // Index 0 is _stopEvent, and WaitAny returns the lowest signalled index, so
                    // stop wins when both events are set.
                    switch (rv)
                    {
                        case 0: // stopEvent
                        {
                            ServerLog.LogMessage("Stopped.");
                            return;
                        }
                        default:
                        {
                            // Create an new list so no old threads can signal us
                            _activeThreads = new List<Thread>();


                            // As long as the queue is not empty LOOP
                            while (_taskQueue.Count > 0)
                            {
                                // The capacity wait below happens only when at least POOL_SIZE
                                // workers are registered and the pool reports zero free worker
                                // threads; otherwise the next item is queued at once. Example:
                                // with 12 registered and 3 free pool workers, dispatch continues.
                                ThreadPool.GetAvailableThreads(out workers, out ports);

                                // If we are at the task limit, WAIT for one to return before starting
                                if ((POOL_SIZE <= _activeThreads.Count) && (workers < 1))
                                {
                                    // Waits up to 500 ms: a timeout goes back to re-check
                                    // capacity, while a freed thread lets the next item go.
                                    rv = WaitHandle.WaitAny(new WaitHandle[] { _stopEvent, _threadFreed }, 500, false);
                                    if (0 == rv) // stopEvent
                                    {
                                        // Stop leaves the dispatch loop with items still queued;
                                        // the wait loop below then sees the stop event, which is
                                        // still set, and handles it.
                                        break;
                                    }

                                    if (WaitHandle.WaitTimeout == rv)
                                    {
                                        continue;
                                    }
                                }

                                // Launch execution of task
                                lock (_taskQueue)
                                {
                                    // Dequeue and QueueUserWorkItem run under the queue lock, so
                                    // the producer cannot interleave with them.
                                    data = _taskQueue.Dequeue();

                                    // The pool gets a new TaskData carrying the same client id and
                                    // the same task object.
                                    ThreadPool.QueueUserWorkItem(new WaitCallback(ClientTaskCallback), new TaskData(data.ClientId, data.Task));
                                }
                            }

                            // As long as the active list is not empty LOOP
                            while (_activeThreads.Count > 0)
                            {
                                // Wait around for threads to terminate
                                rv = WaitHandle.WaitAny(new WaitHandle[] { _stopEvent, _threadFreed }, 500, false);
                                // Waits until every registered worker has removed itself; each 500
                                // ms timeout or _threadFreed signal only re-checks the count.
                                if (0 == rv) // stopEvent
                                {
                                    // Ruthlessly kill all active threads
                                    lock (_activeThreads)
                                    {
                                        for (int i = 0; i < _activeThreads.Count; i++)
                                        {
                                            // On stop, each thread still registered is aborted
                                            // under the list lock, and then the wait loop ends.
                                            _activeThreads[i].Abort();
                                        }
                                    }

                                    break;
                                }
                            }

                            // Leaves the switch, not the while; the loop then waits on the events
                            // again unless _bRun is false.
                            break;
                        }
                    }
                }
            }
            catch (ThreadAbortException)
            {
                // Expected
            }
            catch (Exception ex)
            {
                // A ThreadAbortException ends the thread without logging; any other exception is
                // logged and also ends it, so queued tasks wait until Start creates a new thread.
                ServerLog.LogException(ex);
            }
        }
    }
}
