/*
 * Queues thin client ids without duplicates and runs a configuration job for each one on a pool of
 * background worker tasks. Add puts an id on a blocking queue only when it is neither waiting nor
 * being processed. Start launches the workers. Each worker takes an id, checks that the client is
 * online and unlocked, and then either schedules a delayed re-add or runs the job. The job finds
 * the client and may pull its initial configuration, then resumes a pending-reboot operation,
 * starts an automatic firmware update, or applies auto-configuration and auto-naming, in that
 * order of precedence. StopAsync closes the queue, cancels the workers, waits a bounded time, then
 * resets all shared state so Start can be called again.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Brimelio.Manager.Common;
using Brimelio.Manager.Logging;
using Brimelio.Manager.Server.Data;
using Brimelio.Manager.Settings;
using Brimelio.Manager.Toolkit;

namespace Brimelio.Manager.Server.TC
{
    /// <summary>
    /// Process-wide singleton reached through Instance. The private constructor prevents other
    /// instances.
    /// </summary>
    public sealed class ConfigSyncQueue
    {
        /// <summary>
        /// Upper bound StopAsync waits for workers before it clears shared state anyway.
        /// </summary>
        private const int THREAD_TIMEOUT_MS = 30_000;
        /// <summary>
        /// Delay before an id that NeedsRetry rejected is offered to Add again.
        /// </summary>
        private const int RETRY_TIMEOUT_MS = 30_000;
        /// <summary>
        /// Number of worker loops Start creates. Each loop processes one id at a time, so at most
        /// six jobs run at once.
        /// </summary>
        private const int POOL_SIZE = 6;
        private static ConfigSyncQueue _instance;
        /// <summary>
        /// Creates the instance lazily on first access and returns the stored one afterwards.
        /// </summary>
        public static ConfigSyncQueue Instance => _instance ?? (_instance = new ConfigSyncQueue());
        /// <summary>
        /// Not readonly because StopAsync swaps in a fresh collection after completing this one.
        /// The ConcurrentQueue backing gives first-in, first-out order.
        /// </summary>
        private BlockingCollection<string> _queue = new BlockingCollection<string>(new ConcurrentQueue<string>());
        /// <summary>
        /// Set of ids currently waiting in _queue; the byte value is unused. The comparer is
        /// case-insensitive, so ids differing only in letter case count as one entry.
        /// </summary>
        private readonly ConcurrentDictionary<string, byte> _enqueued = new ConcurrentDictionary<string, byte>(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// Set of ids whose job is running in some worker. Add and WorkerLoop check it so the same
        /// client is never configured by two workers at once.
        /// </summary>
        private readonly ConcurrentDictionary<string, byte> _processing = new ConcurrentDictionary<string, byte>(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// Tasks created by Start. StopAsync waits on them and then empties the list.
        /// </summary>
        private readonly List<Task> _workers = new List<Task>();
        /// <summary>
        /// Recreated by each Start. Cancelling it ends blocking Take calls, retry delays and the
        /// delays inside the job.
        /// </summary>
        private CancellationTokenSource _cts;
        /// <summary>
        /// Volatile so Start and StopAsync called on different threads see the latest value.
        /// </summary>
        private volatile bool _running;
        private ConfigSyncQueue() { }

        /// <summary>
        /// Returns true only when the id was actually placed on the queue. It returns false for a
        /// blank id, an id being processed, an id already waiting, or a queue that no longer
        /// accepts items.
        /// </summary>
        public bool Add(string id) // id in this context is TC Id
        {
            if (string.IsNullOrWhiteSpace(id))
                return false;

            // An id whose job is currently running is refused rather than queued behind itself.
            if (_processing.ContainsKey(id))
                return false;

            // TryAdd is atomic, so when two callers add the same id at once, only one gets the
            // marker and enqueues it.
            if (!_enqueued.TryAdd(id, 0))
                return false;

            try
            {
                // BlockingCollection.Add throws InvalidOperationException after CompleteAdding.
                // The catch removes the marker so the id is not recorded as waiting while absent
                // from the queue.
                _queue.Add(id);
                return true;
            }
            catch (InvalidOperationException)
            {
                _enqueued.TryRemove(id, out _);
                return false;
            }
        }
        /// <summary>
        /// Calling Start again while running has no effect.
        /// </summary>
        public void Start()
        {
            if (_running) return;

            _running = true;
            // A fresh token source per run, because StopAsync disposes the previous one.
            _cts = new CancellationTokenSource();

            // Each worker runs on the thread pool. WorkerLoop awaits, so a worker does not hold a
            // thread while a job is waiting.
            for (int i = 0; i < POOL_SIZE; i++)
                _workers.Add(Task.Run(() => WorkerLoop(_cts.Token)));
        }
        /// <summary>
        /// Stops all workers and resets the queue. Calling it while not running has no effect.
        /// </summary>
        public async Task StopAsync()
        {
            if (!_running) return;
            // Cleared first so a concurrent Start can begin a new run once this one has reset the
            // state.
            _running = false;

            try
            {
                // After this, Take on an empty queue throws InvalidOperationException instead of
                // blocking, and Add starts failing.
                _queue.CompleteAdding();  // This wakes all threads waiting on _queue.Take()
                _cts.Cancel();            // This signals threads that are actively working

                // Whichever of the two tasks finishes first ends the wait. If the timeout wins,
                // workers may still be running while the finally block below resets state.
                var timeoutTask = Task.Delay(THREAD_TIMEOUT_MS);
                var allWorkers = Task.WhenAll(_workers);

                // Wait for everything to finish, OR for the timeout to hit
                await Task.WhenAny(allWorkers, timeoutTask).ConfigureAwait(false);
            }
            finally
            {
                // Runs whether the wait finished or threw. It leaves the object ready for a new
                // Start.
                _cts.Dispose();
                _workers.Clear();
                // Both sets are emptied so ids that were waiting or running can be added again in
                // the next run.
                _enqueued.Clear();
                _processing.Clear();
                // Drain remaining items
                while (_queue.TryTake(out _)) ;
                // A completed collection cannot accept items again, so a fresh one is used by the next Start.
                _queue = new BlockingCollection<string>(new ConcurrentQueue<string>());
            }
        }
        /// <summary>
        /// Blocking wrapper for callers that cannot await. It blocks until StopAsync completes,
        /// which is at most about THREAD_TIMEOUT_MS after the wait begins.
        /// </summary>
        public void Stop() => StopAsync().GetAwaiter().GetResult();
        /// <summary>
        /// Body of one worker. It repeats take, check and run until the token is cancelled or the
        /// queue is completed and empty.
        /// </summary>
        async Task WorkerLoop(CancellationToken token)
        {
            try
            {
                while (!token.IsCancellationRequested)
                {
                    string id;
                    try
                    {
                        // Blocks until an item is available. It throws OperationCanceledException
                        // on cancellation and InvalidOperationException once the queue is
                        // completed and drained. Both end the loop.
                        id = _queue.Take(token);
                    }
                    catch (OperationCanceledException) { break; }
                    catch (InvalidOperationException) { break; } // _queue was marked complete for adding

                    // The waiting marker is removed as soon as the id leaves the queue, so Add
                    // accepts it again unless it is in _processing.
                    _enqueued.TryRemove(id, out _);

                    // A client that is offline, unknown or locked is not processed now. It is
                    // re-offered after RETRY_TIMEOUT_MS.
                    if (NeedsRetry(id))
                    {
                        // The returned task is not awaited, so this worker moves straight on to
                        // the next id while the delay runs separately.
                        RetryLater(id, token);
                        continue;
                    }

                    // If another worker already owns this id, this copy is dropped.
                    if (!_processing.TryAdd(id, 0))
                        continue;

                    try
                    {
                        await RunConfigJobAsync(id, token).ConfigureAwait(false);
                    }
                    catch (OperationCanceledException) when (token.IsCancellationRequested) { break; }
                    catch (IdLockedException) { }
                    catch (Exception ex)
                    {
                        // Any other job failure is logged with the client id, and the worker
                        // continues with the next item. An IdLockedException is ignored without
                        // logging.
                        ServerLog.LogException(ex, true, $"(ConfigJob id={id})");
                    }
                    finally
                    {
                        // Always runs, so the id becomes addable again even when the job threw.
                        _processing.TryRemove(id, out _);
                    }
                }
            }
            catch (Exception ex)
            {
                // Catches anything escaping the loop itself, so a worker task ends by logging
                // rather than faulting.
                ServerLog.LogException(ex, true, "(WorkerLoop)");
            }
        }
        /// <summary>
        /// True when the client should be tried later: not registered, not alive, a firmware host
        /// lock exists, or the client is reported as locked.
        /// </summary>
        private bool NeedsRetry(string id)
        {
            var tc = MgrThinClient.Instance.Get(id);
            if (tc == null || !tc.Alive)
                return true;

            if (Firmware.FwHostLockExists(id, true))
                return true;
            if (MgrThinClient.Instance.IsLocked(id, ""))
                return true;

            return false;
        }
        /// <summary>
        /// Waits RETRY_TIMEOUT_MS and then re-adds the id. Add still applies its own duplicate and
        /// closed-queue checks.
        /// </summary>
        private async Task RetryLater(string id, CancellationToken token)
        {
            try
            {
                await Task.Delay(RETRY_TIMEOUT_MS, token).ConfigureAwait(false);
                // Skips the re-add when a worker is already processing the id.
                if (!_processing.ContainsKey(id))
                    Add(id);
            }
            catch (OperationCanceledException) when (token.IsCancellationRequested) { }
        }
        /// <summary>
        /// One configuration pass for a client. After the optional initial config pull, it takes
        /// the first of these that applies: resume a pending-reboot operation, auto firmware
        /// update, XML config plus naming, legacy auto-config, or naming alone.
        /// </summary>
        private async Task RunConfigJobAsync(string tcId, CancellationToken token)
        {
            // Null means the client never appeared after the retries in ResolveClientAsync, and
            // the job ends without action.
            ThinClient tc = await ResolveClientAsync(tcId, token).ConfigureAwait(false);
            if (tc == null) return;

            // Waits for any in-flight population of this client's record before reading
            // configuration state for it.
            await DAOLogicalThinClient.WaitForPopulateClientInFlightAsync(tcId).ConfigureAwait(false);

            // Initial config is pulled only for clients not using the WS relay and not yet in a
            // config group. When the XML config store is initialized, an existing XML config
            // object for the client also counts as present.
            if (DAOXmlConfigObject.Initialized)
            {
                if (!tc.UsingWsRelay && !DAOConfigGroup.ThinClientExist(tc.Id) && !DAOXmlConfigObject.Exists(tc.Id))
                    RetrieveInitialConfig(tc);
            }
            else
            {
                if (!tc.UsingWsRelay && !DAOConfigGroup.ThinClientExist(tc.Id))
                    RetrieveInitialConfig(tc);
            }

            // A pending-reboot operation takes precedence. The job ends only if resuming it
            // succeeded; otherwise processing continues.
            if (ProcessPendingRebootOps(tc))
                return;

            // When auto firmware update applies, the job ends here whether or not an update was
            // started, so auto-config waits for a later pass.
            if (MgrThinClient.Instance.ShouldAutoFwUpdate(tc.Id))
            {
                ProcessAutoFwUpdate(tc);
                return;
            }

            // XML-capable clients are renamed first and then handed to XML auto-config.
            if (tc.SupportsXmlConfig)
            {
                ProcessAutoNaming(tc);
                ObderenAgentManager.ProcessXmlAutoConfig(tc);
            }
            else if (MgrThinClient.Instance.ShouldAutoConfig(tc.Id))
            {
                // After a successful legacy auto-config, an XTC client older than Windows 10 with
                // its write filter disabled gets a commit request. If auto-config failed, naming
                // is still attempted.
                bool succeeded = ProcessAutoConfig(tc);
                if (succeeded && tc.AgentType == AgentType.XTC && !tc.WindowsVersion.IsWin10OrLater && XtcAgentManager.GetEWFState(tc.Id) == EWFState.Disabled)
                    XtcAgentManager.CommitEWF(tc.Id, true);
                if (!succeeded)
                    ProcessAutoNaming(tc);
            }
            else
            {
                ProcessAutoNaming(tc);
            }
        }

        /// <summary>
        /// Up to four attempts, 5 s apart (about 20 s in total), to find the client alive. The loop
        /// counter is named tc but is only an int.
        /// </summary>
        private async Task<ThinClient> ResolveClientAsync(string tcId, CancellationToken token)
        {
            for (int tc = 0; tc < 4; tc++)
            {
                ThinClient thinClient = MgrThinClient.Instance.Get(tcId);
                if (thinClient != null && thinClient.Alive)
                    return thinClient;

                // A registered but not-alive client gets a refresh request. An unregistered one is
                // only waited on.
                if (thinClient != null)
                {
                    ServerLog.LogWarning("({0}) Client does not appear online yet.", tcId);
                    MgrDiscovery.Instance.RefreshClientTask_DoWork(tcId, true, token);
                }

                // Throws OperationCanceledException when the worker token is cancelled. The
                // exception propagates to WorkerLoop, which then stops.
                await Task.Delay(5000, token).ConfigureAwait(false);
            }

            ServerLog.LogWarning("({0}) Client may not be registered.", tcId);
            return null;
        }

        /// <summary>
        /// Pulls the client's current configuration through the agent matching its platform and
        /// agent type. Platforms not listed here leave retrieved false and log a failure.
        /// </summary>
        private bool RetrieveInitialConfig(ThinClient tc)
        {
            bool retrieved = false;
            if (tc.Platform == ClientPlatform.Windows)
                retrieved = XtcAgentManager.PullConfig(tc.Id);
            else if (tc.Platform == ClientPlatform.Linux)
            {
                ServerLog.LogMessage("({0}, {1}, {2}) Retrieving configuration...", tc.Name, tc.Id, tc.LastIP);
                retrieved = tc.AgentType == AgentType.TZOLER ? ObderenAgentManager.GetConfig(tc.Id) : CMAgentManager.GetLinuxConfig(tc.Id);
            }
            else if (tc.Platform == ClientPlatform.WinCE)
                retrieved = tc.AgentType == AgentType.WTCAGENT ? WtcAgentManager.GetConfig(tc.Id) : CMAgentManager.GetWinCEConfig(tc.Id);
            if (retrieved)
            {
                ServerLog.LogMessage("({0}, {1}, {2}) Successfully retrieved configuration.", tc.Name, tc.Id, tc.LastIP);
                // Records in the database that the client now has a configuration.
                DAOThinClient.UpdateHasConfig(tc.Id, true);
            }
            else
                ServerLog.LogError("({0}, {1}, {2}) Failed to retrieve configuration.", tc.Name, tc.Id, tc.LastIP);
            return retrieved;
        }

        /// <summary>
        /// Applies auto-config group settings. It returns true when a push or template apply
        /// succeeded, and false when nothing applied or any step failed.
        /// </summary>
        private bool ProcessAutoConfig(ThinClient tc)
        {
            string newName = string.Empty;
            IAutoNamingSettings ans = null;
            // Evaluated before the XML check so ans is set for the rename logic below.
            bool shouldAutoRename = MgrThinClient.Instance.ShouldAutoRename(tc.Id, out ans);
            Mutex mutex = null;
            try
            {
                if (tc.SupportsXmlConfig)
                    return false;

                // Rename preparation happens only for non-Windows clients. The new name is passed
                // along with the template apply, while Windows renames happen after the push.
                if (tc.Platform != ClientPlatform.Windows && shouldAutoRename && ans != null)
                {
                    // Blocks until the firmware host lock for this client is released before
                    // computing a name.
                    if (MgrThinClient.Instance.IsFwHostLocked(tc.Id))
                        MgrThinClient.Instance.WaitForFwHostUnlock(tc.Id);

                    if (ans is AutoNamingSettings)
                    {
                        // Per-client rule: the name is computed here and passed to the template
                        // apply, not written to the database in this method.
                        newName = (ans as AutoNamingSettings).GetEffectiveName(tc);
                    }
                    else if (ans is GroupAutoNamingSettings)
                    {
                        GroupAutoNamingSettings gans = ans as GroupAutoNamingSettings;
                        if (gans.UsingIndex)
                        {
                            // A named mutex per group id serializes index-based naming for that
                            // group, so two clients cannot take the same index. Different groups
                            // use different names and do not block each other.
                            var mutexName = $"GroupAutoNaming_BE5A878F-56CF-4BBB-BEF0-B73CCA014CD3_{gans.GroupId}";
                            var createdNew = false;
                            // If no mutex exists yet, one is created already owned. createdNew is
                            // true only when this call really created it; an opened or
                            // concurrently created mutex leaves it false, and the code then waits
                            // for ownership.
                            if (!Mutex.TryOpenExisting(mutexName, out mutex))
                            {
                                mutex = new Mutex(true, mutexName, out createdNew);
                                Brimelio.Manager.Logging.ServerLog.LogDebug(Level.L5_Info, "({0}, {1}, {2}) Synchronization mutex does not exist, new mutex created.", tc.Name, tc.Id, tc.LastIP);
                            }
                            if (!createdNew)
                            {
                                Brimelio.Manager.Logging.ServerLog.LogWarning("({0}, {1}, {2}) Waiting for another auto-name by group rule thread to complete...", tc.Name, tc.Id, tc.LastIP);
                                mutex.WaitOne();
                            }

                            Brimelio.Manager.Logging.ServerLog.LogDebug(Level.L5_Info, "({0}, {1}, {2}) Group Auto-Naming: {3}", tc.Name, tc.Id, tc.LastIP, gans);
                            // Keeps generating names until one is not used by any client in the
                            // database.
                            do
                            {
                                newName = gans.GetEffectiveName(tc);
                            }
                            while (Brimelio.Manager.Server.Data.DAOThinClient.NameExists(newName));
                            // The name and the next index are saved before the mutex is released,
                            // so the next holder starts from the updated index.
                            Brimelio.Manager.Server.Data.DAOThinClient.UpdateName(tc.Id, newName);
                            Brimelio.Manager.Server.Data.DAOGroupAutoNaming.UpdateIndex(gans.GroupId, gans.NextIndex);
                            Brimelio.Manager.Logging.ServerLog.LogDebug(Level.L5_Info, "({0}, {1}, {2}) Done, Group Auto-Naming: {3}", tc.Name, tc.Id, tc.LastIP, gans);
                            if (mutex != null)
                            {
                                mutex.ReleaseMutex();
                                Brimelio.Manager.Logging.ServerLog.LogDebug(Level.L5_Info, "({0}, {1}, {2}) Synchronization mutex released.", tc.Name, tc.Id, tc.LastIP);
                                mutex.Close();
                                mutex = null;
                            }
                        }
                        else
                        {
                            // Without an index there is a single attempt. On a collision the
                            // rename is disabled, but configuration still goes ahead.
                            newName = gans.GetEffectiveName(tc);
                            if (Brimelio.Manager.Server.Data.DAOThinClient.NameExists(newName))
                            {
                                Brimelio.Manager.Logging.ServerLog.LogError("({0}, {1}, {2}) Client can not be renamed to '{3}' because the name is already in use.", tc.Name, tc.Id, tc.LastIP, newName);
                                shouldAutoRename = false;
                            }
                        }
                    }
                }
                // Each item is one chain of groups from the membership hierarchy. With overlay
                // configs disabled only the last group of the chain is applied; with it enabled
                // the whole chain is applied in order.
                foreach (List<ThinClientGroup> membershipChain in MgrThinClient.Instance.GetAutoConfigGroupMembershipHierarchy(tc))
                {
                    List<ThinClientGroup> groupsToApply = !MgrSettings.Instance.AutoConfigOverlayConfigs ? new List<ThinClientGroup>()
                    {
                        membershipChain.Last<ThinClientGroup>()
                    } : membershipChain;
                    // The chain is skipped only for a Linux client that every group already lists
                    // as configured, unless its TemplateName is empty while template_name is
                    // non-null.
                    if (groupsToApply.All<ThinClientGroup>(grp => grp.ConfiguredClientIds.Contains(tc.Id)) && tc.Platform == ClientPlatform.Linux && !(tc.TemplateName.IsEmpty() && tc.template_name != null))
                        continue;
                    ThinClientGroup lastGroup = groupsToApply.Last<ThinClientGroup>();
                    Brimelio.Manager.Logging.ServerLog.LogDebug("({0}, {1}, {2}) Auto-Configuring with {3} group '{4}' settings...", tc.Name, tc.LastIP, tc.Id, lastGroup.GroupType, lastGroup.Name);
                    // A value of zero or less means no stored config. For non-relay clients it
                    // triggers a pull and a second lookup; failing either returns false.
                    int configId = Brimelio.Manager.Server.ClientConfig.MgrGroupConfig.FindTcConfigId(tc.Id);
                    if (configId <= 0 && !tc.UsingWsRelay)
                    {
                        if (!RetrieveInitialConfig(tc))
                            return false;
                        configId = Brimelio.Manager.Server.ClientConfig.MgrGroupConfig.FindTcConfigId(tc.Id);
                        if (configId <= 0)
                        {
                            Brimelio.Manager.Logging.ServerLog.LogError("({0}, {1}, {2}) Client configuration not found.", tc.Name, tc.LastIP, tc.Id);
                            return false;
                        }
                    }
                    // Windows path: record a GetUIData operation, move the client's config entry
                    // into the group's first config group, then push. Success marks the client
                    // configured and optionally renames through the XTC agent. Failure marks the
                    // operation FAILED and moves on to the next chain.
                    if (lastGroup.Platform == ClientPlatform.Windows)
                    {
                        int operationId = Brimelio.Manager.Server.Data.DAOThinClientOperation.Insert(tc.Id, tc.Name, ThinClientOperationType.GetUIData, new string[0]);
                        Brimelio.Manager.Server.Data.DAOThinClientOperation.UpdateStatus(operationId, ThinClientOperationStatus.IN_PROGRESS);
                        Brimelio.Manager.Logging.ServerLog.LogDebug("Moving config entry for '{0}' ({1}) into Auto-Config group '{2}' ({3})...", tc.Name, configId, lastGroup.ConfigGroups[0].Name, lastGroup.ConfigGroups[0].Id);
                        Brimelio.Manager.Server.ClientConfig.MgrGroupConfig.MoveGroup(configId, lastGroup.ConfigGroups[0].Id);
                        bool pushed = RemoteCalls.PushCfg(new MgrRPCOperation(tc.Id, operationId, ThinClientOperationType.GetUIData, new string[0]), tc, false);
                        if (pushed)
                        {
                            MgrThinClient.Instance.AddConfiguredClient(lastGroup, tc);
                            Brimelio.Manager.Logging.ServerLog.LogMessage("({0}, {1}, {2}) Successfully auto-configured Windows client.", tc.Name, tc.LastIP, tc.Id);
                            Brimelio.Manager.Server.Data.DAOThinClientOperation.UpdateStatus(operationId, ThinClientOperationStatus.SUCCEEDED);
                            if (shouldAutoRename)
                                return XtcAgentManager.ProcessAutoNaming(tc.Id);
                            return true;
                        }
                        else
                        {
                            Brimelio.Manager.Logging.ServerLog.LogWarning("({0}, {1}, {2}) Failed to auto-configure Windows client.", tc.Name, tc.LastIP, tc.Id);
                            Brimelio.Manager.Server.Data.DAOThinClientOperation.UpdateStatus(operationId, ThinClientOperationStatus.FAILED);
                        }
                    }
                    else if (lastGroup.Platform == ClientPlatform.Linux || lastGroup.Platform == ClientPlatform.Wyse || (lastGroup.Platform == ClientPlatform.Unlisted || lastGroup.Platform == ClientPlatform.WinCE))
                    {
                        // Simple case of one group with one config: a single group-level apply
                        // that also carries the rename arguments.
                        if (groupsToApply.Count == 1 && lastGroup.ConfigGroups.Count == 1)
                        {
                            int operationId = Brimelio.Manager.Server.Data.DAOThinClientOperation.Insert(tc.Id, tc.Name, ThinClientOperationType.ApplyTemplate, new string[0]);
                            Brimelio.Manager.Server.Data.DAOThinClientOperation.UpdateStatus(operationId, ThinClientOperationStatus.IN_PROGRESS);
                            Brimelio.Manager.Common.ConfigGroup configGroup = lastGroup.ConfigGroups.Last<Brimelio.Manager.Common.ConfigGroup>();
                            bool applied = RemoteCalls.GroupApplyCfgTemplate(operationId, tc.Id, configGroup.Name, true, lastGroup.Id, shouldAutoRename, newName);
                            if (applied)
                                MgrThinClient.Instance.AddConfiguredClient(lastGroup, tc);
                            return applied;
                        }
                        // Layered case. The very first template is applied as a base, the middle
                        // ones as overlays, and the last one as a group overlay carrying the
                        // rename. For example, with two groups of two configs each: (0,0) base,
                        // (0,1) overlay, (1,0) overlay, (1,1) group overlay. A group is marked
                        // configured after its last config, and any failure returns false.
                        if (groupsToApply.Count >= 1)
                        {
                            for (int groupIndex = 0; groupIndex < groupsToApply.Count; ++groupIndex)
                            {
                                ThinClientGroup tcGroup = groupsToApply[groupIndex];
                                for (int configIndex = 0; configIndex < tcGroup.ConfigGroups.Count; ++configIndex)
                                {
                                    int operationId = Brimelio.Manager.Server.Data.DAOThinClientOperation.Insert(tc.Id, tc.Name, ThinClientOperationType.ApplyTemplate, new string[0]);
                                    Brimelio.Manager.Server.Data.DAOThinClientOperation.UpdateStatus(operationId, ThinClientOperationStatus.IN_PROGRESS);
                                    if (groupIndex == 0 && configIndex == 0)
                                    {
                                        if (RemoteCalls.ApplyCfgTemplate(operationId, tc.Id, tcGroup.ConfigGroups[configIndex].Name, false))
                                        {
                                            if (configIndex == tcGroup.ConfigGroups.Count - 1)
                                                MgrThinClient.Instance.AddConfiguredClient(tcGroup, tc);
                                        }
                                        else
                                            return false;
                                    }
                                    else if (groupIndex == groupsToApply.Count - 1 && configIndex == tcGroup.ConfigGroups.Count - 1)
                                    {
                                        if (RemoteCalls.GroupApplyOverlayCfgTemplate(operationId, tc.Id, tcGroup.ConfigGroups[configIndex].Name, true, tcGroup.Id, shouldAutoRename, newName))
                                        {
                                            MgrThinClient.Instance.AddConfiguredClient(tcGroup, tc);
                                            return true;
                                        }
                                        return false;
                                    }
                                    else if (RemoteCalls.ApplyOverlayCfgTemplate(operationId, tc.Id, tcGroup.ConfigGroups[configIndex].Name, false))
                                    {
                                        if (configIndex == tcGroup.ConfigGroups.Count - 1)
                                            MgrThinClient.Instance.AddConfiguredClient(tcGroup, tc);
                                    }
                                    else
                                        return false;
                                }
                            }
                        }
                    }
                }
            }
            finally
            {
                // Releases the mutex if the index path left before its own release, for example
                // through an exception. After a normal release the variable is null and this block
                // is skipped.
                if (mutex != null)
                {
                    mutex.ReleaseMutex();
                    mutex.Close();
                    mutex = null;
                }
            }
            // Reached when no chain produced an outcome, including chains that were all skipped.
            return false;
        }

        /// <summary>
        /// Checks the client's auto-firmware groups in ascending AutoFwVersion order. The first
        /// group needing an update, addon or extra addon starts one procedure and returns true.
        /// True is also returned when an update is already pending.
        /// </summary>
        private bool ProcessAutoFwUpdate(ThinClient tc)
        {
            // Splits names of the form name_version. For example, "codecs_1.2.3" gives name
            // "codecs" and version "_1.2.3". Names not matching the pattern are used whole below.
            var rxAddonName = new Regex(@"^(?<name>[a-zA-Z0-9-_\.]+)(?<version>_[0-9\.]+\w*)$");

            var autoFwGroups = MgrThinClient.Instance.GetAutoFwUpdateGroupMembership(tc).OrderBy(g => g.AutoFwVersion, new VersionStringComparer());
            if (autoFwGroups == null)
                return false;

            VersionString installedVersion = new VersionString(tc.VersionString);
            List<string> installedAddons = new List<string>();
            // The installed-addon list comes from the CSV field when present. Otherwise it comes
            // from the extended-info JSON array software.firmware.addons, trimmed, without blanks
            // and de-duplicated case-insensitively; that list is used only if it is not empty.
            if (!tc.FirmwareAddons.IsEmpty())
                installedAddons = tc.FirmwareAddons.CsvStringToStringList();
            else if (tc.Info?.ExtendedInfo is not null)
            {
                List<string> filteredAddons = (tc.Info?.ExtendedInfo?["software"]?["firmware"]?["addons"] as Newtonsoft.Json.Linq.JArray)?.Select(t => t.Value<string>())
                                                                   .Where(s => !string.IsNullOrWhiteSpace(s))
                                                                   .Select(s => s.Trim())
                                                                   .Distinct(StringComparer.OrdinalIgnoreCase)
                                                                   .ToList();
                if (filteredAddons?.Count > 0)
                    installedAddons = filteredAddons;
            }

            foreach (ThinClientGroup autoFwGroup in autoFwGroups)
            {
                var fiForGroupVersion = Firmware.Find(autoFwGroup.AutoFwVersion);
                // A group's target counts only if that firmware is known and compatible with the
                // client's model and version.
                if (fiForGroupVersion != null && fiForGroupVersion.IsCompatibleWith(tc.Model, tc.Version))
                {
                    if (fiForGroupVersion.IsAddon)
                    {
                        // An addon target is installed only when it is missing from the installed
                        // version's addons and from the installed list, checked both by bare name
                        // and by full addon name.
                        if (!installedVersion.Addons.Contains(fiForGroupVersion.AddonName, StringComparer.OrdinalIgnoreCase))
                        {
                            var nameOnlyMatch = rxAddonName.Match(fiForGroupVersion.Name);
                            if (nameOnlyMatch.Success && !installedAddons.Contains(nameOnlyMatch.Groups["name"].Value, StringComparer.OrdinalIgnoreCase) && !installedAddons.Contains(fiForGroupVersion.AddonName, StringComparer.OrdinalIgnoreCase))
                            {
                                // An existing pending update means no second one is queued. True
                                // still signals that a firmware update is under way.
                                if (DAOThinClientOperationBase.AnyFwUpdatesPending(tc.Id))
                                    return true;
                                // Operation type: deferrable when deferral, an idle period or
                                // on-reboot is set; otherwise a peer update if peer use is set;
                                // otherwise a plain update.
                                RemoteCalls.BeginProcedureCall(tc.Id, autoFwGroup.CanDefer || autoFwGroup.IdlePeriod > 0 || autoFwGroup.OnReboot ? ThinClientOperationType.DeferrableFirmwareUpdate : (autoFwGroup.AutoFwUsePeer ? ThinClientOperationType.PeerFirmwareUpdate : ThinClientOperationType.FirmwareUpdate)
                                                                , autoFwGroup.AutoFwVersion, autoFwGroup.AutoFwDoFactory.ToString(), autoFwGroup.AutoFwUsePeer.ToString(), null
                                                                , autoFwGroup.CanDefer.ToString(), autoFwGroup.AcceptTimeout.ToString(), autoFwGroup.IdlePeriod.ToString(), autoFwGroup.OnReboot.ToString(), autoFwGroup.MaxDeferralTime.ToString());
                                return true;
                            }
                        }
                    }
                    else
                    {
                        // Full firmware is upgraded when the target is newer. It is downgraded
                        // only when the server setting allows it, and nothing happens when the
                        // versions are equal. Windows groups are excluded.
                        var cmpResult = VersionString.Compare(fiForGroupVersion.VersionString, installedVersion);
                        if ((cmpResult > 0 || (cmpResult < 0 && MgrSettings.Instance.AllowAutoFwDowngrade)) 
                            && (autoFwGroup.Platform == ClientPlatform.Linux || autoFwGroup.Platform == ClientPlatform.Wyse || autoFwGroup.Platform == ClientPlatform.Unlisted || autoFwGroup.Platform == ClientPlatform.WinCE))
                        {
                            if (DAOThinClientOperationBase.AnyFwUpdatesPending(tc.Id))
                                return true;
                            RemoteCalls.BeginProcedureCall(tc.Id, autoFwGroup.CanDefer || autoFwGroup.IdlePeriod > 0 || autoFwGroup.OnReboot ? ThinClientOperationType.DeferrableFirmwareUpdate : (autoFwGroup.AutoFwUsePeer ? ThinClientOperationType.PeerFirmwareUpdate : ThinClientOperationType.FirmwareUpdate)
                                                                , autoFwGroup.AutoFwVersion, autoFwGroup.AutoFwDoFactory.ToString(), autoFwGroup.AutoFwUsePeer.ToString(), null
                                                                , autoFwGroup.CanDefer.ToString(), autoFwGroup.AcceptTimeout.ToString(), autoFwGroup.IdlePeriod.ToString(), autoFwGroup.OnReboot.ToString(), autoFwGroup.MaxDeferralTime.ToString());
                            return true;
                        }
                    }
                }

                // Extra addons are keyed by bare name. Two entries with the same bare name make
                // ToDictionary throw ArgumentException, which reaches WorkerLoop and is logged
                // there.
                if (autoFwGroup.AutoFwAddons is not null && autoFwGroup.AutoFwAddons.Count > 0)
                {
                    Dictionary<string, string> addonsByName = autoFwGroup.AutoFwAddons
                                                                         .ToDictionary(a => { var m=rxAddonName.Match(a); return m.Success ? m.Groups["name"].Value : a; });
                    if (addonsByName.Count > 0)
                    {
                        // Picks the first key, in dictionary enumeration order, whose name is not
                        // in the installed list.
                        string nameOfBestMatch = addonsByName.Keys.FirstOrDefault(a => !installedAddons.Contains(a, StringComparer.OrdinalIgnoreCase));
                        if (!string.IsNullOrEmpty(nameOfBestMatch))
                        {
                            // Unlike the full firmware branch, WinCE groups are not included here.
                            if (autoFwGroup.Platform == ClientPlatform.Linux || autoFwGroup.Platform == ClientPlatform.Wyse || autoFwGroup.Platform == ClientPlatform.Unlisted)
                            {
                                if (DAOThinClientOperationBase.AnyFwUpdatesPending(tc.Id))
                                    return true;
                                // The full addon string, name and version, is passed as the
                                // version to install.
                                RemoteCalls.BeginProcedureCall(tc.Id, autoFwGroup.CanDefer || autoFwGroup.IdlePeriod > 0 || autoFwGroup.OnReboot ? ThinClientOperationType.DeferrableFirmwareUpdate : (autoFwGroup.AutoFwUsePeer ? ThinClientOperationType.PeerFirmwareUpdate : ThinClientOperationType.FirmwareUpdate)
                                                                , addonsByName[nameOfBestMatch], autoFwGroup.AutoFwDoFactory.ToString(), autoFwGroup.AutoFwUsePeer.ToString(), null
                                                                , autoFwGroup.CanDefer.ToString(), autoFwGroup.AcceptTimeout.ToString(), autoFwGroup.IdlePeriod.ToString(), autoFwGroup.OnReboot.ToString(), autoFwGroup.MaxDeferralTime.ToString());
                                return true;
                            }
                        }
                    }
                }
            }

            // No group required any action, so the caller's job simply ends.
            return false;
        }

        /// <summary>
        /// Renames a client. XTC and TZSEC agents handle naming themselves; other clients follow
        /// the per-client or group rule. Returns true only when a rename was carried out.
        /// </summary>
        private bool ProcessAutoNaming(ThinClient tc)
        {
            string newName = string.Empty;
            IAutoNamingSettings ans = null;
            Mutex mutex = null;
            try
            {
                if (tc.AgentType == AgentType.XTC)
                    return XtcAgentManager.ProcessAutoNaming(tc.Id);
                if (tc.AgentType == AgentType.TZSEC)
                    return GaldaVioAgentManager.ProcessAutoNaming(tc.Id);

                if (MgrThinClient.Instance.ShouldAutoRename(tc.Id, out ans) && ans != null)
                {
                    if (MgrThinClient.Instance.IsFwHostLocked(tc.Id))
                        MgrThinClient.Instance.WaitForFwHostUnlock(tc.Id);

                    if (ans is AutoNamingSettings)
                    {
                        AutoNamingSettings thinClientAns = ans as AutoNamingSettings;
                        // Per-client rule: the configured name is sent as is, without a uniqueness
                        // check.
                        return RemoteCalls.SetComputerName(null, tc, thinClientAns.NewName, true);
                    }
                    else if (ans is GroupAutoNamingSettings)
                    {
                        GroupAutoNamingSettings gans = ans as GroupAutoNamingSettings;

                        if (gans.UsingIndex)
                        {
                            // Same per-group named mutex as in ProcessAutoConfig, so index-based
                            // naming is serialized across both paths.
                            var mutexName = $"GroupAutoNaming_BE5A878F-56CF-4BBB-BEF0-B73CCA014CD3_{gans.GroupId}";
                            var createdNew = false;
                            if (!Mutex.TryOpenExisting(mutexName, out mutex))
                            {
                                mutex = new Mutex(true, mutexName, out createdNew);
                                ServerLog.LogDebug(Level.L5_Info, "({0}, {1}, {2}) Synchronization mutex does not exist, new mutex created.", tc.Name, tc.Id, tc.LastIP);
                            }
                            if (!createdNew)
                            {
                                ServerLog.LogWarning("({0}, {1}, {2}) Waiting for another auto-name by group rule thread to complete...", tc.Name, tc.Id, tc.LastIP);
                                mutex.WaitOne();
                            }

                            ServerLog.LogDebug(Level.L5_Info, "({0}, {1}, {2}) Group Auto-Naming: {3}", tc.Name, tc.Id, tc.LastIP, gans);
                            // The chosen name is written to the database before the remote call,
                            // so later name checks already treat it as taken.
                            do { newName = gans.GetEffectiveName(tc); } while (DAOThinClient.NameExists(newName));
                            DAOThinClient.UpdateName(tc.Id, newName);
                            bool succeeded = RemoteCalls.SetComputerName(null, tc, newName, true);
                            ServerLog.LogDebug(Level.L5_Info, "({0}, {1}, {2}) Done, Group Auto-Naming: {3}", tc.Name, tc.Id, tc.LastIP, gans);

                            if (mutex != null)
                            {
                                mutex.ReleaseMutex();
                                ServerLog.LogDebug(Level.L5_Info, "({0}, {1}, {2}) Synchronization mutex released.", tc.Name, tc.Id, tc.LastIP);
                                mutex.Close();
                                mutex = null;
                            }

                            // The group index advances only when the remote rename succeeded. On
                            // failure the method falls through to return false.
                            if (succeeded) 
                            {
                                DAOGroupAutoNaming.UpdateIndex(gans.GroupId, gans.NextIndex);
                                return true;
                            }
                        }
                        else
                        {
                            // Without an index there is a single attempt, and a name already in
                            // use is logged rather than retried.
                            newName = gans.GetEffectiveName(tc);
                            if (!DAOThinClient.NameExists(newName))
                                return RemoteCalls.SetComputerName(null, tc, newName, true);
                            ServerLog.LogError("({0}, {1}, {2}) Client can not be renamed to '{3}' because the name is already in use.", tc.Name, tc.Id, tc.LastIP, newName);
                        }

                    }
                }
            }
            finally
            {
                // Releases the mutex if an exception occurred between acquiring and releasing it.
                // After the normal release the variable is null and this is skipped.
                if (mutex != null)
                {
                    mutex.ReleaseMutex();
                    mutex.Close();
                    mutex = null;
                }
            }

            return false;
        }

        /// <summary>
        /// Resumes the oldest operation for this client that is waiting for a reboot, ordered by
        /// DateTime. Returns the result of resuming it; exceptions are logged and give false.
        /// </summary>
        private bool ProcessPendingRebootOps(ThinClient tc)
        {
            try
            {
                ThinClientOperation top = DAOThinClientOperationBase.GetOpList(tc.Id, ThinClientOperationStatus.PENDING_REBOOT)?.OrderBy(op => op.DateTime)?.FirstOrDefault();

                if (top != null)
                    return RemoteCalls.ResumeProcedureCall(top);
            }
            catch (Exception ex)
            {
                ServerLog.LogException(ex, true, "(" + tc.Name + ", " + tc.LastIP + ", " + tc.Id + ")", new object[0]);
            }

            return false;
        }


    }
}
