/*
 * Holds the server-side entry point for thin clients, client groups, client locks, job operations,
 * IP scan ranges and auto-naming rules, mostly by forwarding to the DAO classes and adding server
 * settings such as HideGroupedRootClientEntries. Methods that change data call NotifyUpdate, which
 * raises a shared counter. RefreshConsoleClientsView later reads and zeroes that counter and
 * notifies consoles over two channels: remoting clients keyed by URI and duplex callbacks keyed by
 * Guid. Job status changes are merged into a pending table by operation Id and pushed to the same
 * consoles. Lock state is stored through DAOLocks, while an in-memory table of AutoResetEvent
 * objects keyed by client ID and tag lets threads block until a lock is released.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.ServiceModel;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using static System.StringComparer;
using Brimelio.Manager.Server.Data;
using Brimelio.Manager.Toolkit;
using Mgr = Brimelio.Manager;
using Common = Brimelio.Manager.Common;
using FTP = Brimelio.Manager.Toolkit.FTP;
using MgrSettings = Brimelio.Manager.Settings.MgrSettings;
using DAO = Brimelio.Manager.Server.Data;
using ServerLog = Brimelio.Manager.Logging.ServerLog;
using Logging = Brimelio.Manager.Logging;
using Rpc = Brimelio.Manager.Remoting;

namespace Brimelio.Manager.Server.TC
{
    public class MgrThinClient
    {
        /// <summary>
        /// Tag for the firmware-host lock, passed both as the DAOLocks tag and as the WaitKeyObject
        /// tag, so the wait-event key prints as "&lt;clientId&gt;_FwHost".
        /// </summary>
        public const string FWHOST_LOCK_TAG = "FwHost";

        #region -- Nested Classes --

        /// <summary>
        /// Key for _unlockWaitEvents that pairs a client ID with a lock tag. Equality ignores case
        /// on both parts, so ("PC1", "fwhost") finds the entry stored as ("pc1", "FwHost"). The
        /// hash uses only ClientId, so keys for different tags of one client land in the same
        /// bucket but remain separate entries.
        /// </summary>
        internal class WaitKeyObject : IEquatable<WaitKeyObject>
        {
            #region -- Auto Properties --

            public string ClientId { get; set; }

            public string Tag { get; set; }

            #endregion

            #region -- Constructors --

            public WaitKeyObject() { }
            /// <summary>
            /// The tag defaults to the empty string, which is also what LockId and UnlockId use
            /// when no tag is given. The empty tag is a key distinct from any named tag of the same
            /// client.
            /// </summary>
            public WaitKeyObject(string clientId, string tag = "")
            {
                this.ClientId = clientId;
                this.Tag = tag;
            }

            #endregion

            #region -- Methods --

            /// <summary>
            /// Both parts are compared through the EqualsIgnoreCase extension. This is what makes
            /// dictionary lookups in _unlockWaitEvents insensitive to casing.
            /// </summary>
            public bool MemeberwiseEquals(WaitKeyObject other)
            {
                if (other is null) { return false; }
                return ClientId.EqualsIgnoreCase(other.ClientId)
                    && Tag.EqualsIgnoreCase(other.Tag);
            }

            public override bool Equals(object obj)
            {
                // The type test comes first, so any other object returns false. That includes a
                // plain string, because `is` does not apply the implicit string conversion
                // declared below.
                return obj is WaitKeyObject && Equals(obj as WaitKeyObject);
            }
            public bool Equals(WaitKeyObject other)
            {
                if (other is null) { return false; }
                return MemeberwiseEquals(other);
            }

            /// <summary>
            /// ReferenceEquals covers the both-null and same-instance cases before the null checks,
            /// so a.Equals is never reached with a null a.
            /// </summary>
            public static bool operator ==(WaitKeyObject a, WaitKeyObject b)
            {
                if (ReferenceEquals(a, b)) { return true; }
                if (a is null || b is null) { return false; }
                return a.Equals(b);
            }

            public static bool operator !=(WaitKeyObject a, WaitKeyObject b)
            {
                // Defined through == so the null handling there carries over unchanged.
                return a == b ? false : true;
            }

            /// <summary>
            /// This must stay consistent with Equals(WaitKeyObject). It uses ClientId only and
            /// ignores case, so "ABC" and "abc" hash alike. A null ClientId hashes like an empty
            /// string.
            /// </summary>
            public override int GetHashCode()
            {
                return OrdinalIgnoreCase.GetHashCode(ClientId ?? string.Empty);
            }

            /// <summary>
            /// Produces "clientId" or "clientId_tag" when Tag is non-empty; for example ("PC1",
            /// "FwHost") gives "PC1_FwHost". This text is used only by the string conversion and
            /// takes no part in equality.
            /// </summary>
            public override string ToString()
            {
                var sb = new StringBuilder(ClientId);
                if (!Tag.IsEmpty())
                {
                    sb.Append("_" + Tag);
                }
                return sb.ToString();
            }

            #endregion

            #region -- Casting Operators --

            /// <summary>
            /// Lets a bare client ID stand wherever a key is expected, with the empty tag, so "PC1"
            /// equals new WaitKeyObject("pc1", "").
            /// </summary>
            public static implicit operator WaitKeyObject(string clientId)
            {
                return new WaitKeyObject(clientId, "");
            }

            /// <summary>
            /// Calls ToString on obj, so a null key cannot be converted this way.
            /// </summary>
            public static implicit operator string(WaitKeyObject obj)
            {
                return obj.ToString();
            }

            #endregion
        }

        #endregion

        #region -- Fields --

        /// <summary>
        /// Created on first read of Instance and shared by every caller afterwards.
        /// </summary>
        private static MgrThinClient _instance = null;
        /// <summary>
        /// Single-slot semaphore taken with Wait(0) inside the refresh task. At most one
        /// client-list refresh runs at a time, and calls arriving while it is held are dropped
        /// rather than queued, including during the five-second pause after each send.
        /// </summary>
        private static SemaphoreSlim _refreshConsoleLock = new SemaphoreSlim(1, 1);
        /// <summary>
        /// Remoting console clients keyed by their URI. RegisterConsole adds them, and the refresh
        /// and notify passes drop entries whose client is null or not running. The job passes set a
        /// value to null after an unexpected exception, which sends that URI down the
        /// re-registration branch on the next pass.
        /// </summary>
        private static ConcurrentDictionary<Uri, Rpc.ConsoleRemotingClient> _consoles = new ConcurrentDictionary<Uri, Rpc.ConsoleRemotingClient>();
        /// <summary>
        /// Duplex console callbacks keyed by their Uuid. A null value left by a failed job
        /// notification is removed by the next pass that reaches it.
        /// </summary>
        private static ConcurrentDictionary<Guid, Rpc.IRemoteConsole> _callbacks = new ConcurrentDictionary<Guid, Rpc.IRemoteConsole>();
        /// <summary>
        /// One AutoResetEvent per client and tag, added by LockId. It is removed and Set when
        /// UnlockId, UnlockFwHostId or ClearLock finds no lock remaining, which wakes the threads
        /// blocked in the wait methods.
        /// </summary>
        private static ConcurrentDictionary<WaitKeyObject, AutoResetEvent> _unlockWaitEvents = new ConcurrentDictionary<WaitKeyObject, AutoResetEvent>();
        /// <summary>
        /// Number of data changes since the last client-list refresh. NotifyUpdate raises it
        /// atomically, the refresh task zeroes it, and a positive value is what makes the task call
        /// DoRefreshConsoleClientsView.
        /// </summary>
        private static int _updateCount = 0;
        /// <summary>
        /// Single-slot guard for the job-status send. While it is held, further
        /// NotifyConsoleJobsUpdate calls only merge their operations into _opUpdates for a later
        /// sender.
        /// </summary>
        private static SemaphoreSlim _jobsUpdateSync = new SemaphoreSlim(1, 1);
        /// <summary>
        /// Pending job status updates keyed by operation Id. A newer object for the same Id
        /// replaces the older one, so each console receives only the latest status per job.
        /// </summary>
        private static ConcurrentDictionary<int, Common.ThinClientOperation> _opUpdates = new ConcurrentDictionary<int, Common.ThinClientOperation>();

        #endregion

        #region -- Constructors --

        /// <summary>
        /// Runs once, on the first read of Instance. It points the FTP client at the configured
        /// server IP and runs the group-table import and config-group migration before any other
        /// member is used.
        /// </summary>
        private MgrThinClient()
        {
            // Starts with no pending changes, so the first console refresh only sends after
            // something calls NotifyUpdate.
            _updateCount = 0;
            FTP.FtpClient.SetHost(Mgr.Settings.MgrSettings.Instance.IpAddress.ToString());
            ServerLog.LogMessage("Manager ID : " + MgrSettings.Instance.Id.ToString());
            DAOThinClientGroup.ImportLogicalGroupTable();
            DAOConfigGroup.MigrateTable();
        }

        #endregion

        #region -- Singleton Properties --

        /// <summary>
        /// Builds the instance on the first read and returns that same object afterwards, so the
        /// constructor's side effects happen at whichever call touches Instance first.
        /// </summary>
        public static MgrThinClient Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new MgrThinClient();
                }
                return _instance;
            }
        }

        #endregion

        #region -- Methods --

        /// <summary>
        /// Cancels pending operations before starting the config sync and registration queues. The
        /// optional group rebuild is started but not awaited, so the queues begin while the rebuild
        /// may still be running.
        /// </summary>
        public void Start()
        {
            // Clear out all pending operations
            DAOThinClientOperation.CancelOps();

            // Rebuild client groups if configured
            if (MgrSettings.Instance.RebuildGroupsOnStart)
            {
                // The returned task is discarded. Start does not wait for it, and an exception
                // inside it is not seen here.
                RebuildAllGroupsAsync();
            }

            // Start the config sync queue
            ConfigSyncQueue.Instance.Start();

            // Start the GaldaVio agent registration queue
            RegistrationQueue.Instance.Start();

            ServerLog.LogMessage("Started.");
        }

        /// <summary>
        /// Cancels pending operations and stops both queues. Registered consoles, callbacks and
        /// lock wait events are left in place, so they survive a Restart.
        /// </summary>
        public void Stop()
        {
            // Clear out all pending operations
            DAOThinClientOperation.CancelOps();

            // Stop the config sync queue
            ConfigSyncQueue.Instance.Stop();

            // Stop the GaldaVio agent registration queue;
            RegistrationQueue.Instance.Stop();

            ServerLog.LogMessage("Stopped.");
        }

        /// <summary>
        /// Runs Stop then Start on the same instance; the constructor's import and migration are
        /// not repeated.
        /// </summary>
        public void Restart()
        {
            Stop();
            Start();
        }

        /// <summary>
        /// Only records that something changed. Consoles are not told until
        /// RefreshConsoleClientsView runs and sees a positive count.
        /// </summary>
        public void NotifyUpdate()
        {
            Interlocked.Increment(ref _updateCount);
        }

        /// <summary>
        /// Returns true at once if a running client is already stored for the URI. Otherwise it
        /// drops any stale entry, creates a new client, and stores it only if it reports Running. A
        /// null URI, a client that is not running, a lost TryAdd or an exception all end in the
        /// error log and false. RefreshConsoleJobs and NotifyConsoleJobsUpdate call this to
        /// reconnect consoles whose entry is not running.
        /// </summary>
        public bool RegisterConsole(Uri uri)
        {
            try
            {
                Rpc.ConsoleRemotingClient consoleRemotingClient;
                if (uri is not null)
                {
                    if (_consoles.TryGetValue(uri, out consoleRemotingClient))
                    {
                        // Return registration success if already connected
                        if (consoleRemotingClient is not null && consoleRemotingClient.Running)
                        {
                            return true;
                        }
                        else
                        {
                            // Disconnect client so it can be replaced with
                            // one that is up-to-date
                            _consoles.TryRemove(uri, out consoleRemotingClient);
                        }
                    }

                    // Connect to remote console object and register it
                    consoleRemotingClient = Rpc.ConsoleRemotingClient.Create(uri);
                    // TryAdd fails if another thread stored a client for the same URI after the
                    // removal above. In that case this new client is not kept and the method
                    // reports failure even though a console is registered.
                    if (consoleRemotingClient.Running && _consoles.TryAdd(uri, consoleRemotingClient))
                    {
                        ServerLog.LogMessage("Successfully registered console, '{0}'.", uri);
                        return true;
                    }
                }
            }
            catch (Exception e)
            {
                ServerLog.LogException(e, false);
            }
            ServerLog.LogError("Failed to register console, '{0}'.", uri);
            return false;
        }

        /// <summary>
        /// Removes and closes the stored client. It returns false with an error log when the URI is
        /// null or not registered. Unlike RegisterConsole, an exception here is logged and then
        /// rethrown to the caller.
        /// </summary>
        public bool UnregisterConsole(Uri uri)
        {
            try
            {
                Rpc.ConsoleRemotingClient consoleRemotingClient;
                if (uri is not null && _consoles.ContainsKey(uri) && _consoles.TryRemove(uri, out consoleRemotingClient))
                {
                    if (consoleRemotingClient is not null)
                    {
                        consoleRemotingClient.Close();
                    }
                    ServerLog.LogDebug("Successfully unregistered console, '{0}'.", uri);
                    return true;
                }
            }
            catch (Exception e)
            {
                ServerLog.LogException(e, false);
                throw e;
            }
            ServerLog.LogError("Failed to unregister console, '{0}'.", uri);
            return false;
        }

        /// <summary>
        /// Needs a callback with a Uuid value. An existing non-null entry is replaced through
        /// TryUpdate, and an existing null entry is removed so a fresh add can follow. Returns
        /// false when the callback or its Uuid is missing, when the add or update loses a race, or
        /// on an exception, which is logged rather than rethrown.
        /// </summary>
        public bool RegisterConsoleCallback(Rpc.IRemoteConsole callback)
        {
            try
            {
                ServerLog.LogDebug(
                    "RegisterConsoleCallback called - callback null: {0}, UUID null: {1}, UUID value: {2}",
                    callback == null,
                    callback?.Uuid == null,
                    callback?.Uuid
                );

                Rpc.IRemoteConsole existing;
                if (callback is not null && callback.Uuid is not null && callback.Uuid.HasValue)
                {
                    if (_callbacks.TryGetValue(callback.Uuid.Value, out existing))
                    {
                        // Update the existing registration
                        ServerLog.LogDebug(
                            "Existing callback found for UUID {0} - updating",
                            callback.Uuid.Value
                        );
                        if (existing is not null)
                        {
                            // TryUpdate swaps only if the stored value is still the one just read.
                            // If another thread changed it in between, this returns false with no
                            // warning logged.
                            return _callbacks.TryUpdate(callback.Uuid.Value, callback, existing);
                        }
                        else
                        {
                            // Remove null registered entry so it can be
                            // replaced by valid entry
                            _callbacks.TryRemove(callback.Uuid.Value, out existing);
                        }
                    }

                    // Register Console
                    if (_callbacks.TryAdd(callback.Uuid.Value, callback))
                    {
                        ServerLog.LogMessage("Successfully registered console callback object, '{0}'.", callback?.Uuid);
                        return true;
                    }
                    ServerLog.LogWarning("Unable to register console callback object, '{0}'.", callback?.Uuid);
                }
            }
            catch (Exception e)
            {
                ServerLog.LogException(e, true, "Error occurred while registering console callback object, '{0}'.", callback?.Uuid);
            }
            return false;
        }

        /// <summary>
        /// Removes the callback stored under the caller's Uuid; the stored object is not compared
        /// with the one passed in. Returns true only when an entry was actually removed. Exceptions
        /// are logged and rethrown.
        /// </summary>
        public bool DeregisterConsoleCallback(Rpc.IRemoteConsole callback)
        {
            try
            {
                ServerLog.LogDebug(
                    "DeregisterConsoleCallback called - callback null: {0}, UUID empty: {1}, UUID value: {2}, contains key: {3}",
                    callback == null,
                    callback?.Uuid == Guid.Empty,
                    callback?.Uuid,
                    callback?.Uuid.HasValue == true && _callbacks.ContainsKey(callback.Uuid.Value)
                );

                if (callback is not null && callback.Uuid is not null && callback.Uuid != Guid.Empty)
                {
                    if (_callbacks.ContainsKey(callback.Uuid.Value))
                    {
                        Rpc.IRemoteConsole removed;
                        if (_callbacks.TryRemove(callback.Uuid.Value, out removed))
                        {
                            ServerLog.LogMessage("Successfully deregistered console callback object, '{0}'.", callback?.Uuid);
                            return true;
                        }
                        ServerLog.LogWarning("Unable to deregister console callback object, '{0}'.", callback?.Uuid);
                    }
                }
            }
            catch (Exception e)
            {
                ServerLog.LogException(e, true, "Error occurred while deregistering console callback object, '{0}'.", callback?.Uuid);
                throw e;
            }
            return false;
        }

        /// <summary>
        /// Skipped entirely while discovery runs, leaving the counter raised so a later call after
        /// discovery sends the accumulated changes. Otherwise the notification mailbox is told at
        /// once, and the console calls happen on a pool task, so this method returns before any
        /// console is contacted.
        /// </summary>
        public void RefreshConsoleClientsView()
        {
            if (MgrDiscovery.Instance.DiscoveryTaskInProgress)
            {
                ServerLog.LogDebug("RefreshConsoleClientsView skipped - discovery task in progress");
                return;
            }

            ServerLog.LogDebug(
                "RefreshConsoleClientsView called - updateCount={0}, consoles={1}, callbacks={2}",
                _updateCount,
                _consoles.Count,
                _callbacks.Count
            );

            // The mailbox is refreshed on every call that passes the discovery check, whether or
            // not the counter is positive.
            Rpc.NotificationMailBox.Instance.RefreshConsoleClientsView();

            // run refresh in a separate task to avoid Stop() call deadlock
            Task
            .Run
            (() =>
                {
                    // Wait(0) does not block. If another refresh task holds the lock, this one
                    // exits and the counter keeps its value for a later call.
                    if (_refreshConsoleLock.Wait(0))
                    {
                        try
                        {
                            if (_updateCount > 0)
                            {
                                ServerLog.LogDebug("Refreshing {0} consoles, {1} client list updates...", _consoles.Count, _updateCount);
                                // The counter is zeroed before sending, so a NotifyUpdate that
                                // lands during the send leaves the count at 1 and triggers the
                                // next refresh.
                                _updateCount = 0;
                                DoRefreshConsoleClientsView();
                            }
                            else
                            {
                                ServerLog.LogDebug("No updates to refresh (updateCount=0)");
                            }
                            // The lock is held through this five-second pause, so a burst of calls
                            // produces about one console refresh per five seconds plus send time.
                            Task.Delay(5000).Wait();
                        }
                        catch (Exception ex)
                        {
                            // Send failures land here at Info level. The finally block still
                            // releases the lock so later refreshes are not blocked.
                            ServerLog.LogException(Logging.Level.Info, ex, true);
                        }
                        finally
                        {
                            _refreshConsoleLock.Release();
                        }
                    }
                    else
                    {
                        ServerLog.LogDebug("RefreshConsoleClientsView task skipped - lock not available");
                    }
                }
            )
            ;
        }

        /// <summary>
        /// Loops over a snapshot of each dictionary's keys, so entries can be removed during the
        /// loop. Each running remoting client and each non-null callback gets
        /// Console_RefreshClientsView. A failure is logged for that console only and the loop
        /// continues. Entries that are null or not running are removed here; unlike the job passes,
        /// no re-registration is attempted.
        /// </summary>
        private void DoRefreshConsoleClientsView()
        {
            ServerLog.LogDebug("DoRefreshConsoleClientsView started - consoles={0}, callbacks={1}", _consoles.Count, _callbacks.Count);

            // notify all consoles connected through remoting client
            if (!_consoles.IsEmpty)
            {
                ServerLog.LogDebug("Processing {0} console remoting clients", _consoles.Count);
                foreach (var uri in _consoles.Keys)
                {
                    Rpc.ConsoleRemotingClient consoleRemotingClient;
                    // The key came from a snapshot, so the entry may have been removed since;
                    // TryGetValue skips it in that case.
                    if (_consoles.TryGetValue(uri, out consoleRemotingClient))
                    {
                        if (consoleRemotingClient is not null && consoleRemotingClient.Running)
                        {
                            try
                            {
                                ServerLog.LogDebug("Calling Console_RefreshClientsView on console {0}", uri);
                                consoleRemotingClient.Console_RefreshClientsView();
                                ServerLog.LogDebug("Successfully called Console_RefreshClientsView on console {0}", uri);
                            }
                            catch (CommunicationObjectFaultedException ex)
                            {
                                ServerLog.LogException(ex, false, $"({consoleRemotingClient.Endpoint})");
                            }
                            catch (CommunicationObjectAbortedException ex)
                            {
                                ServerLog.LogWarning($"({consoleRemotingClient.Endpoint}) {ex.Message}");
                            }
                            catch (Exception e)
                            {
                                ServerLog.LogException(Logging.Level.Trace, e, true);
                            }
                        }
                        else
                        {
                            ServerLog.LogDebug("Removing console {0} - null or not running", uri);
                            _consoles.TryRemove(uri, out consoleRemotingClient);
                        }
                    }
                }
            }
            else
            {
                ServerLog.LogDebug("No console remoting clients to process");
            }

            // notify all consoles connected through back-end callback objects
            if (!_callbacks.IsEmpty)
            {
                ServerLog.LogDebug("Processing {0} duplex callbacks", _callbacks.Count);
                foreach (var id in _callbacks.Keys)
                {
                    Rpc.IRemoteConsole callback;
                    if (_callbacks.TryGetValue(id, out callback))
                    {
                        if (callback is not null)
                        {
                            try
                            {
                                ServerLog.LogDebug("Calling Console_RefreshClientsView on callback {0}", id);
                                callback.Console_RefreshClientsView();
                                ServerLog.LogDebug("Successfully called Console_RefreshClientsView on callback {0}", id);
                            }
                            catch (CommunicationObjectFaultedException ex)
                            {
                                ServerLog.LogException(ex, false);
                            }
                            catch (CommunicationObjectAbortedException ex)
                            {
                                ServerLog.LogWarning($"{ex.Message}");
                            }
                            catch (Exception e)
                            {
                                ServerLog.LogException(Logging.Level.Trace, e, true);
                            }
                        }
                        else
                        {
                            ServerLog.LogDebug("Removing callback {0} - null", id);
                            _callbacks.TryRemove(id, out callback);
                        }
                    }
                }
            }
            else
            {
                ServerLog.LogDebug("No duplex callbacks to process");
            }

            ServerLog.LogDebug("DoRefreshConsoleClientsView completed");
        }

        /// <summary>
        /// Tells the mailbox, then notifies consoles on a pool task that takes no lock, so
        /// overlapping calls can run concurrent passes. A remoting client that is not running gets
        /// one re-registration attempt through RegisterConsole and is called if that succeeds;
        /// otherwise its entry is removed. Faulted and aborted communication errors are only
        /// logged, while any other exception nulls the entry.
        /// </summary>
        public void RefreshConsoleJobs()
        {
            Rpc.NotificationMailBox.Instance.RefreshConsoleJobs();

            // run refresh in a separate task to avoid Stop() call deadlock
            Task
            .Run
            (() =>
                {
                    // notify all consoles connected through remoting client
                    if (!_consoles.IsEmpty)
                    {
                        foreach (var uri in _consoles.Keys)
                        {
                            Rpc.ConsoleRemotingClient consoleRemotingClient;
                            if (_consoles.TryGetValue(uri, out consoleRemotingClient))
                            {
                                if (consoleRemotingClient is not null && consoleRemotingClient.Running)
                                {
                                    try
                                    {
                                        consoleRemotingClient.Console_RefreshJobs();
                                    }
                                    catch (CommunicationObjectFaultedException ex)
                                    {
                                        ServerLog.LogException(ex, false, $"({consoleRemotingClient.Endpoint})");
                                    }
                                    catch (CommunicationObjectAbortedException ex)
                                    {
                                        ServerLog.LogWarning($"({consoleRemotingClient.Endpoint}) {ex.Message}");
                                    }
                                    catch (Exception e)
                                    {
                                        ServerLog.LogException(Logging.Level.Trace, e, true);
                                        // Setting the value to null sends this URI into the
                                        // re-registration branch next time, because
                                        // RegisterConsole replaces a stored null with a newly
                                        // created client.
                                        _consoles[uri] = null;
                                    }
                                }
                                else if (RegisterConsole(uri) && _consoles.TryGetValue(uri, out consoleRemotingClient))
                                {
                                    try
                                    {
                                        consoleRemotingClient.Console_RefreshJobs();
                                    }
                                    catch (CommunicationObjectFaultedException ex)
                                    {
                                        ServerLog.LogException(ex, false, $"({consoleRemotingClient.Endpoint})");
                                    }
                                    catch (CommunicationObjectAbortedException ex)
                                    {
                                        ServerLog.LogWarning($"({consoleRemotingClient.Endpoint}) {ex.Message}");
                                    }
                                    catch (Exception e)
                                    {
                                        ServerLog.LogException(Logging.Level.Trace, e, true);
                                        _consoles[uri] = null;
                                    }
                                }
                                else
                                {
                                    // Re-registration failed, so the URI is dropped until the
                                    // console registers again.
                                    _consoles.TryRemove(uri, out consoleRemotingClient);
                                }
                            }
                        }
                    }

                    // notify all consoles connected through back-end callback objects
                    if (!_callbacks.IsEmpty)
                    {
                        foreach (var id in _callbacks.Keys)
                        {
                            Rpc.IRemoteConsole callback;
                            if (_callbacks.TryGetValue(id, out callback))
                            {
                                if (callback is not null)
                                {
                                    try
                                    {
                                        callback.Console_RefreshJobs();
                                    }
                                    catch (CommunicationObjectFaultedException ex)
                                    {
                                        ServerLog.LogException(ex, false);
                                    }
                                    catch (CommunicationObjectAbortedException ex)
                                    {
                                        ServerLog.LogWarning($"{ex.Message}");
                                    }
                                    catch (Exception e)
                                    {
                                        ServerLog.LogException(Logging.Level.Trace, e, true);
                                        // A callback cannot be recreated from here. Nulling it
                                        // means the next pass over _callbacks removes it.
                                        _callbacks[id] = null;
                                    }
                                }
                                else
                                {
                                    _callbacks.TryRemove(id, out callback);
                                }
                            }
                        }
                    }
                }
            );
        }

        /// <summary>
        /// Removes the job updates that were sent from the pending list. ThinClientOperation.Equals
        /// compares Ids only, so a newer status merged meanwhile is put back.
        /// </summary>
        private static void RemoveSentOpUpdates(KeyValuePair<int, Common.ThinClientOperation>[] sentOps)
        {
            foreach (var sent in sentOps)
            {
                // Example: operation 7 is sent with status Running while another thread stores a
                // new object for 7 with status Done. TryRemove takes the Done object,
                // ReferenceEquals is false, and Done is put back for the next send. If another
                // thread re-added 7 in between, TryAdd fails and that newer entry stays.
                if (_opUpdates.TryRemove(sent.Key, out var current) && !ReferenceEquals(current, sent.Value))
                    _opUpdates.TryAdd(sent.Key, current);
            }
        }

        /// <summary>
        /// Hands the list to the mailbox synchronously, then awaits a pool task. If the send guard
        /// is free, the task merges the list into _opUpdates, sends the whole pending set to each
        /// console, and removes what was sent. If the guard is busy, the list is only merged, and
        /// it goes out with the next call that gets the guard. The returned task completes when
        /// that work ends.
        /// </summary>
        public async Task NotifyConsoleJobsUpdate(List<Common.ThinClientOperation> opList)
        {
            Rpc.NotificationMailBox.Instance.UpdateJobsUpdateOperationList(opList);
            // run notify in a separate task to avoid Stop() call deadlock
            await Task
            .Run
            (() =>
                {
                    // Wait(0) does not block. A caller that misses the guard falls to the
                    // merge-only branch at the bottom.
                    if (_jobsUpdateSync.Wait(0))
                    {
                        try
                        {
                            // notify all consoles connected through remoting client
                            if (!_consoles.IsEmpty)
                            {
                                // The merge happens inside the channel blocks. With neither
                                // remoting consoles nor callbacks registered, this call's
                                // operations are not merged into _opUpdates at all.
                                foreach (var op in opList)
                                {
                                    _opUpdates.AddOrUpdate(op.Id, op, (k, v) => op);
                                }

                                ServerLog.LogDebug("Notifying {0} consoles, {1} job status updates...", _consoles.Count, _opUpdates.Count);
                                // Snapshot of what is about to be sent. Entries merged after this
                                // point are not in sentOps, so RemoveSentOpUpdates leaves them
                                // pending.
                                var sentOps = _opUpdates.ToArray();

                                foreach (var uri in _consoles.Keys)
                                {
                                    Rpc.ConsoleRemotingClient consoleRemotingClient;
                                    if (_consoles.TryGetValue(uri, out consoleRemotingClient))
                                    {
                                        if (consoleRemotingClient is not null && consoleRemotingClient.Running)
                                        {
                                            try
                                            {

                                                ServerLog.LogDebug("Notifying {0} ...", uri);
                                                // The list is rebuilt from the current values for
                                                // each console, so a console reached later can also
                                                // receive updates merged during the loop.
                                                consoleRemotingClient.Console_UpdateJobs(_opUpdates.Values.ToList());
                                            }
                                            catch (CommunicationObjectFaultedException ex)
                                            {
                                                ServerLog.LogWarning($"({consoleRemotingClient.Endpoint}) {ex.Message}");
                                            }
                                            catch (CommunicationObjectAbortedException ex)
                                            {
                                                ServerLog.LogWarning($"({consoleRemotingClient.Endpoint}) {ex.Message}");
                                            }
                                            catch (Exception e)
                                            {
                                                ServerLog.LogException(Logging.Level.Trace, e, true);
                                                // An unexpected failure nulls the entry so the next
                                                // job notification tries to re-register this
                                                // console.
                                                _consoles[uri] = null;
                                            }
                                        }
                                        else if (RegisterConsole(uri) && _consoles.TryGetValue(uri, out consoleRemotingClient))
                                        {
                                            try
                                            {
                                                ServerLog.LogDebug("Notifying {0} ...", uri);
                                                consoleRemotingClient.Console_UpdateJobs(_opUpdates.Values.ToList());
                                            }
                                            catch (CommunicationObjectFaultedException ex)
                                            {
                                                ServerLog.LogWarning($"({consoleRemotingClient.Endpoint}) {ex.Message}");
                                            }
                                            catch (CommunicationObjectAbortedException ex)
                                            {
                                                ServerLog.LogWarning($"({consoleRemotingClient.Endpoint}) {ex.Message}");
                                            }
                                            catch (Exception e)
                                            {
                                                ServerLog.LogException(Logging.Level.Trace, e, true);
                                                _consoles[uri] = null;
                                            }
                                        }
                                        else
                                        {
                                            _consoles.TryRemove(uri, out consoleRemotingClient);
                                        }
                                    }
                                }
                                // Updates sent to remoting consoles are removed from the pending list.
                                // The callback pass below rebuilds its batch from opList.
                                RemoveSentOpUpdates(sentOps);
                            }

                            // notify all consoles connected through back-end callback objects
                            if (!_callbacks.IsEmpty)
                            {
                                // Example: operation 5 was sent to the remoting consoles and
                                // removed from the pending table above. Merging opList again puts
                                // 5 back so the callbacks receive it too.
                                foreach (var op in opList)
                                {
                                    _opUpdates.AddOrUpdate(op.Id, op, (k, v) => op);
                                }

                                ServerLog.LogDebug("Notifying {0} console callbacks, {1} job status updates...", _callbacks.Count, _opUpdates.Count);
                                var sentOps = _opUpdates.ToArray();

                                foreach (var id in _callbacks.Keys)
                                {
                                    Rpc.IRemoteConsole callback;
                                    if (_callbacks.TryGetValue(id, out callback))
                                    {
                                        if (callback is not null)
                                        {
                                            try
                                            {
                                                ServerLog.LogDebug("Notifying {0} ...", id);
                                                callback.Console_UpdateJobs(_opUpdates.Values.ToList());
                                            }
                                            catch (CommunicationObjectFaultedException ex)
                                            {
                                                ServerLog.LogWarning($"({callback.Uuid}) {ex.Message}");
                                            }
                                            catch (CommunicationObjectAbortedException ex)
                                            {
                                                ServerLog.LogWarning($"({callback.Uuid}) {ex.Message}");
                                            }
                                            catch (Exception e)
                                            {
                                                ServerLog.LogException(Logging.Level.Trace, e, true);
                                                // The entry is nulled so a later pass removes the
                                                // callback.
                                                _callbacks[id] = null;
                                            }
                                        }
                                        else
                                        {
                                            _callbacks.TryRemove(id, out callback);
                                        }
                                    }
                                }
                                RemoveSentOpUpdates(sentOps);
                            }
                        }
                        finally
                        {
                            // Released in finally, so an exception during sending does not leave
                            // every later call stuck in the merge-only branch.
                            _jobsUpdateSync.Release();
                        }
                    }
                    else
                    {
                        // not notifying consoles - adding job status updates to list
                        foreach (var op in opList)
                        {
                            _opUpdates.AddOrUpdate(op.Id, op, (k, v) => op);
                        }
                    }
                }
            )
            ;
        }

        /// <summary>
        /// Reads the stored record and overlays live connection state. When AgentConnections has
        /// info for the client, Alive is set true and UsingWsRelay copied; for relay connections
        /// IpEndPoint is replaced by the relay host. Without connection info, Alive is left as
        /// stored. An exception is logged and yields null, the same result as an unknown client.
        /// </summary>
        public Common.ThinClient Get
        (
            string clientId
        )
        {
            try
            {
                var tc = DAO.DAOThinClient.Get(clientId);
                if (tc is not null)
                {
                    var conn = AgentConnections.GetInfo(tc.Id);
                    if (conn is not null)
                    {
                        tc.Alive = true;
                        tc.UsingWsRelay = conn.UsingWsRelay;
                        if (conn.UsingWsRelay) { tc.IpEndPoint = conn.Host; }
                    }
                }
                return tc;
            }
            catch (Exception e)
            {
                ServerLog.LogException(e, true);
            }
            return null;
        }
        /// <summary>
        /// Returns the client as seen through one logical group, with no live-connection overlay.
        /// An exception is logged and yields null.
        /// </summary>
        public Common.ThinClient Get
        (
            string clientId,
            int groupId
        )
        {
            try
            {
                return DAO.DAOLogicalThinClient.Get(clientId, groupId);
            }
            catch (Exception e)
            {
                ServerLog.LogException(e, true);
            }
            return null;
        }

        public string GetActiveUser(string clientId)
        {
            string user = "unknown";
            // Get is used rather than the DAO so that Alive reflects the live agent connection
            // table.
            var tc = this.Get(clientId);
            // Stays "unknown" unless the client is a live Brimelio device with a GaldaVio or XTC
            // agent.
            if (tc is not null && tc.Platform == Common.ClientPlatform.Brimelio && tc.Alive)
            {
                if (tc.AgentType == Common.AgentType.GaldaVio)
                {
                    user = GaldaVioAgentManager.GetActiveUser(clientId);
                }
                else if (tc.AgentType == Common.AgentType.XTC)
                {
                    user = XtcAgentManager.GetActiveUser(clientId);
                }
            }
            return user;
        }

        public int GetClientCount()
        {
            // Counts the stored client records directly, without the grouped-root setting the
            // group overload applies.
            return DAO.DAOThinClient.Count();
        }

        public int GetClientCount(int groupId)
        {
            // Counts memberships of the group while honouring the setting that hides grouped
            // clients from the root.
            return DAO.DAOLogicalThinClient.Count(
                groupId,
                MgrSettings.Instance.HideGroupedRootClientEntries
            );
        }

        public List<string> GetAllClientsIdList
        (
            Common.ClientPlatform? platformToFilter = null,
            Common.AgentType? agentType = null
        )
        {
            // Reads from the stored client table, optionally filtered by platform and agent type,
            // without group membership.
            return DAO.DAOThinClient.GetIdList(
                platformToFilter,
                agentType
            );
        }

        public List<string> GetClientIdList
        (
            int groupId = 0,
            Common.ClientPlatform? platformToFilter = null,
            Common.AgentType? agentType = null
        )
        {
            // Reads through logical group membership and applies the hide-grouped-root setting.
            return DAO.DAOLogicalThinClient.GetClientIdList(
                groupId,
                platformToFilter,
                agentType,
                MgrSettings.Instance.HideGroupedRootClientEntries
            );
        }

        public List<string> GetClientIdList
        (
            string criteria
        )
        {
            return DAO.DAOThinClient.GetIdList(criteria);
        }

        public List<Common.ThinClient> GetAllClientsList
        (
            Common.ClientPlatform? platformToFilter = null,
            Common.AgentType? agentType = null
        )
        {
            return DAO.DAOThinClient.GetClientList(
                platformToFilter,
                agentType
            );
        }

        public List<Common.ThinClient> GetClientList
        (
            int groupId = 0,
            Common.ClientPlatform? platformToFilter = null,
            Common.AgentType? agentType = null
        )
        {
            return DAO.DAOLogicalThinClient.GetThinClientList(
                groupId,
                platformToFilter,
                agentType,
                MgrSettings.Instance.HideGroupedRootClientEntries
            );
        }

        public List<Common.ThinClient> GetClientList
        (
            string criteria
        )
        {
            // Loads the logical client list with the DAO's default group and the hide setting,
            // then filters in memory with Match, so the cost grows with the size of that whole
            // list.
            return DAO.DAOLogicalThinClient.GetThinClientList(
                    hideGroupedRootEntries: MgrSettings.Instance.HideGroupedRootClientEntries
                )
                .FindAll(tc => tc.Match(criteria));
        }

        public (List<Common.ThinClient> Clients, int TotalCount) GetClientListPaginated(
            int groupId,
            int page,
            int pageSize,
            Common.ClientPlatform? platformFilter = null,
            Common.AgentType? agentFilter = null,
            string sortBy = null,
            string sortDirection = null
        )
        {
            // Paging, sorting and filtering are done by the DAO; this only renames its tuple
            // fields and adds the hide setting.
            var result = DAO.DAOLogicalThinClient.GetThinClientListPaginated(
                groupId,
                page,
                pageSize,
                platformFilter,
                agentFilter,
                MgrSettings.Instance.HideGroupedRootClientEntries,
                sortBy,
                sortDirection
            );

            return (result.clients, result.total);
        }

        public (List<Common.ThinClient> Clients, int TotalCount) GetClientListPaginatedWithSearch(
            int groupId,
            string searchString,
            int page,
            int pageSize,
            Common.ClientPlatform? platformFilter = null,
            Common.AgentType? agentFilter = null,
            string sortBy = null,
            string sortDirection = null
        )
        {
            // Same as GetClientListPaginated with the search string also passed to the DAO.
            var result = DAO.DAOLogicalThinClient.GetThinClientListPaginatedWithSearch(
                groupId,
                searchString,
                page,
                pageSize,
                platformFilter,
                agentFilter,
                MgrSettings.Instance.HideGroupedRootClientEntries,
                sortBy,
                sortDirection
            );

            return (result.clients, result.total);
        }

        public List<string> GetAllClientIpList()
        {
            return DAO.DAOThinClient.GetIpAddressList();
        }

        public List<string> GetClientIpList(int groupId)
        {
            // Addresses of the group's logical members under the hide-grouped-root setting.
            return DAO.DAOLogicalThinClient.GetIpAddressList(
                groupId,
                MgrSettings.Instance.HideGroupedRootClientEntries
            );
        }

        /// <summary>
        /// Walks the stack from the caller's frame and returns the first frame whose type is not
        /// this class, as "Type::Method". When that type is a nested type with '&lt;' in its name,
        /// as lambdas and async methods produce, the declaring type's name is used instead. Any
        /// exception, including a frame without a reflected type, gives the empty string, which is
        /// also returned when no such frame exists.
        /// </summary>
        private static string GetCallingMethodName()
        {
            string funcName = string.Empty;
            try
            {
                System.Type reflectedType = MethodBase.GetCurrentMethod().ReflectedType;
                var stackTrace = new StackTrace(1);
                for (int i = 0; i < stackTrace.FrameCount; i++)
                {
                    MethodBase frameMethod = stackTrace.GetFrame(i).GetMethod();
                    if (frameMethod != null && !frameMethod.ReflectedType.Equals(reflectedType))
                    {
                        if (frameMethod.ReflectedType.Name.Contains("<"))
                        {
                            funcName = frameMethod.ReflectedType.DeclaringType.Name;
                        }
                        else
                        {
                            funcName = frameMethod.ReflectedType.Name;
                        }
                        return funcName + "::" + frameMethod.Name;
                    }
                }
            }
            catch
            {
            }
            return string.Empty;
        }

        /// <summary>
        /// Sets the lock in DAOLocks, then makes sure a wait event exists for the key so
        /// WaitForUnlock has something to block on.
        /// </summary>
        public void LockId(string clientId, string tag = "")
        {
            // lock client id
            DAOLocks.Set(clientId, tag);

            // create wait event for client id
            var key = new WaitKeyObject(clientId, tag);
            // If an event already exists for this key, the new one is discarded and all holders
            // share the first event.
            _unlockWaitEvents.TryAdd(key, new AutoResetEvent(false));
        }

        /// <summary>
        /// Releases one hold in DAOLocks. The wait event is removed and signalled only when
        /// DAOLocks no longer reports the lock as set, so a client locked twice needs two UnlockId
        /// calls before waiters wake.
        /// </summary>
        public void UnlockId(string clientId, string tag = "")
        {
            // unlock client id
            DAOLocks.Unset(clientId, tag);
            if (!DAOLocks.IsSet(clientId, tag))
            {
                // delete wait event for client id
                var key = new WaitKeyObject(clientId, tag);
                AutoResetEvent ev;
                if (_unlockWaitEvents.TryRemove(key, out ev) && ev is not null)
                {
                    // Set releases one waiter, and each released waiter passes the signal on. The
                    // handle is left open so every waiter can still be released.
                    ev.Set();
                }
            }
        }

        /// <summary>
        /// Changes the tag only in DAOLocks. Keys in _unlockWaitEvents keep the tag they were
        /// created with.
        /// </summary>
        public void SetLockTag(string clientId, string tag)
        {
            DAOLocks.SetTag(clientId, tag);
        }

        /// <summary>
        /// Removes every DAOLocks entry for the client and signals every wait event of that client,
        /// whatever its tag. The matching keys are copied with ToList before removal, so the
        /// dictionary is not changed while the query runs.
        /// </summary>
        public void ClearLock(string clientId)
        {
            DAOLocks.Remove(clientId);
            foreach (var key in _unlockWaitEvents.Keys.Where(k => k.ClientId.EqualsIgnoreCase(clientId)).ToList())
            {
                AutoResetEvent ev;
                if (_unlockWaitEvents.TryRemove(key, out ev) && ev is not null)
                {
                    ev.Set();
                }
            }
        }

        public bool IsLocked(string clientId, string tag = "")
        {
            // Delete and UpdateEntry call this with the default empty tag before touching a
            // client.
            return DAOLocks.IsSet(clientId, tag);
        }

        public bool GetIsLocked(string clientId, out string lockTag)
        {
            // Also reports the tag of the lock found, through lockTag.
            return DAOLocks.IsSet(clientId, out lockTag);
        }

        /// <summary>
        /// True only between LockId and the full release or clearing of that key. The lookup
        /// ignores case.
        /// </summary>
        public bool UnlockWaitExists(string clientId, string tag = "")
        {
            return _unlockWaitEvents.ContainsKey(new WaitKeyObject(clientId, tag));
        }

        public bool WaitForUnlock(string clientId, string tag = "", int millisecondsTimeout = -1)
        {
            var key = new WaitKeyObject(clientId, tag);
            AutoResetEvent ev;
            // Without an event for this tag, the wait is on another lock the client holds through
            // LockId; with none, it returns false at once. A timeout of -1 waits with no limit.
            if (!_unlockWaitEvents.TryGetValue(key, out ev))
                ev = _unlockWaitEvents.FirstOrDefault(k => k.Key.ClientId.EqualsIgnoreCase(clientId)).Value;
            if (ev is not null)
            {
                // The signal is passed on after a successful wait, so every waiter is released.
                if (ev.WaitOne(millisecondsTimeout))
                {
                    // The signal is handed on for the next waiter. The event is normally already
                    // out of the dictionary by then, so threads that start waiting later cannot
                    // find it.
                    ev.Set();
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// FwHost-tagged form of LockId.
        /// </summary>
        public void LockFwHostId(string clientId)
        {
            LockId(clientId, FWHOST_LOCK_TAG);
        }

        /// <summary>
        /// With more than one FwHost hold (per GetRefCount), one hold is released at once with no
        /// delay. Otherwise the final release is deferred by thirty seconds on a background task,
        /// so IsFwHostLocked stays true and waiters stay blocked during that time. Example: with
        /// two holds, the first call drops the count from 2 to 1 immediately and the second call
        /// starts the delay.
        /// </summary>
        public void UnlockFwHostId(string clientId)
        {
            if (DAOLocks.GetRefCount(clientId, FWHOST_LOCK_TAG) > 1)
            {
                DAOLocks.Unset(clientId, FWHOST_LOCK_TAG);
                return;
            }

            // The delay is waited on synchronously, so this task occupies a pool thread for the
            // full thirty seconds.
            Task.Factory.StartNew(() =>
            {
                // give time for FW Host to calculate reboot delay and exit
                Task.Delay(30000).Wait();

                // unlock client id
                DAOLocks.Unset(clientId, FWHOST_LOCK_TAG);
                // The wait event is signalled and removed only once no FwHost lock remains for
                // the client. Waiters blocked in WaitForFwHostUnlock are released at that point,
                // not when the delay starts.
                if (!DAOLocks.IsSet(clientId, FWHOST_LOCK_TAG))
                {
                    // delete wait event for client id
                    var key = new WaitKeyObject(clientId, FWHOST_LOCK_TAG);
                    AutoResetEvent ev;
                    if (_unlockWaitEvents.TryRemove(key, out ev) && ev is not null)
                    {
                        ev.Set();
                    }
                }
            });
        }

        public bool IsFwHostLocked(string clientId)
        {
            // Stays true during the delayed release in UnlockFwHostId.
            return DAOLocks.IsSet(clientId, FWHOST_LOCK_TAG);
        }

        /// <summary>
        /// Unlike WaitForUnlock, there is no fallback to the client's other tags. If no FwHost
        /// event exists, for example after the delayed release has removed it, the method returns
        /// false at once.
        /// </summary>
        public bool WaitForFwHostUnlock(string clientId, int millisecondsTimeout = -1)
        {
            var key = new WaitKeyObject(clientId, FWHOST_LOCK_TAG);
            AutoResetEvent ev;
            if (_unlockWaitEvents.TryGetValue(key, out ev) && ev is not null)
            {
                if (ev.WaitOne(millisecondsTimeout))
                {
                    ev.Set();
                    return true;
                }
            }
            return false;
        }

        public bool IsFwHostEnabled(string clientId)
        {
            return DAO.DAOThinClient.IsFwHostEnabled(clientId);
        }

        /// <summary>
        /// Does nothing, without logging, while the client is locked with the empty tag. Otherwise
        /// it removes group memberships, the stored record and configured-client entries, then the
        /// agent connection, and bumps the update counter.
        /// </summary>
        public void Delete(string clientId)
        {
            if (!IsLocked(clientId))
            {
                DAO.DAOLogicalThinClient.Delete(clientId);
                DAO.DAOThinClient.Delete(clientId);
                DAO.DAOThinClientGroup.DeleteConfiguredClient(clientId);

                // Connection info is read before Remove so the relay refresh runs only when a
                // connection existed.
                var conn = AgentConnections.GetInfo(clientId);
                AgentConnections.Remove(clientId, false);
                if (conn != null)
                {
                    AgentConnections.RefreshWsRelay(clientId);
                }
                this.NotifyUpdate();
            }
        }
        /// <summary>
        /// Removes one membership. Whether it was dynamic is captured before the delete. A dynamic
        /// member of an auto-populated group is also removed from the auto-populated descendants
        /// the DAO returns. The stored record and agent connection are deleted only when the DAO
        /// reports no remaining membership for the client. Does nothing while the client is locked.
        /// </summary>
        public void Delete
        (
            string clientId,
            int groupId
        )
        {
            if (!IsLocked(clientId))
            {
                bool isDynamic = DAO.DAOLogicalThinClient.IsDynamic(clientId, groupId);
                DAO.DAOLogicalThinClient.Delete(clientId, groupId);
                DAO.DAOThinClientGroup.RemoveConfiguredClient(groupId, clientId);

                if (isDynamic && DAO.DAOThinClientGroup.IsAutoPopulated(groupId))
                {
                    foreach(var gid in DAO.DAOThinClientGroup.GetAutoPopDescendantsIdList(groupId, false))
                    {
                        DAO.DAOLogicalThinClient.Delete(clientId, gid);
                        DAO.DAOThinClientGroup.RemoveConfiguredClient(gid, clientId);
                    }
                }

                if (!DAO.DAOLogicalThinClient.Exists(clientId, true))
                {
                    DAO.DAOThinClient.Delete(clientId);

                    var conn = AgentConnections.GetInfo(clientId);
                    AgentConnections.Remove(clientId, false);
                    if (conn is not null)
                    {
                        AgentConnections.RefreshWsRelay(clientId);
                    }
                }
                this.NotifyUpdate();
            }
        }

        /// <summary>
        /// Skipped while the client is locked. tc is dereferenced for its Id, so it must not be
        /// null.
        /// </summary>
        public void UpdateEntry(Common.ThinClient tc, bool overwriteAll = false)
        {
            if (!IsLocked(tc.Id))
            {
                DAO.DAOThinClient.InsertOrUpdate(tc, overwriteAll);
                this.NotifyUpdate();
            }
        }

        /// <summary>
        /// Recursively syncs the client's dynamic membership down the group tree. For an
        /// auto-populated group it inserts the client when IsTcMember passes and it is not yet a
        /// member, and deletes it when the test fails. For any other group it deletes an existing
        /// dynamic entry. A groupId of zero or less only recurses into that id's subgroups.
        /// Example: if group A matches, the client is inserted and A's children are visited; if A
        /// does not match and still has members, its children are left untouched.
        /// </summary>
        public void AddDynamicLogicalClient
        (
            Common.ThinClient tc,
            int groupId = 0
        )
        {
            if (tc is not null)
            {
                if (groupId > 0)
                {
                    var group = DAOThinClientGroup.Get(groupId, true, false);
                    if (group is not null)
                    {
                        bool isMember = DAO.DAOLogicalThinClient.DynamicExists(tc.Id, group.Id);
                        if (group.IsAutoPopulated)
                        {
                            if (group.IsTcMember(tc))
                            {
                                if (!isMember)
                                {
                                    ServerLog.LogDebug(Logging.Level.Debug, "Adding logical client ID {0} to group '{1}' (GroupID: {2}).", tc.Id, group.Name, group.Id);
                                    DAO.DAOLogicalThinClient.Insert(tc.Id, group.Id, true);
                                }
                            }
                            else if (isMember)
                            {
                                ServerLog.LogDebug(Logging.Level.Debug, "Removing logical client ID {0} to group '{1}' (GroupID: {2}).", tc.Id, group.Name, group.Id);
                                DAO.DAOLogicalThinClient.Delete(tc.Id, group.Id);
                            }
                        }
                        else if (isMember)
                        {
                            ServerLog.LogDebug(Logging.Level.Debug, "Removing logical client ID {0} to group '{1}' (GroupID: {2}).", tc.Id, group.Name, group.Id);
                            DAO.DAOLogicalThinClient.Delete(tc.Id, group.Id);
                        }

                        // Update sub-group tree
                        if (DAO.DAOLogicalThinClient.Exists(tc.Id, group.Id, true) || (DAO.DAOLogicalThinClient.Count(group.Id, false) == 0 && group.ParentId == 0))
                        {
                            // Reached when the client is now in this group, or when the group is a
                            // top-level group with no members; otherwise the subtree below keeps
                            // its current membership.
                            var subGroupIdList = DAO.DAOThinClientGroup.GetSubGroupIdList(groupId);
                            foreach (var subGroupId in subGroupIdList)
                            {
                                AddDynamicLogicalClient(tc, subGroupId);
                            }
                        }
                    }
                }
                else
                {
                    var subGroupIdList = DAO.DAOThinClientGroup.GetSubGroupIdList(groupId);
                    foreach (var subGroupId in subGroupIdList)
                    {
                        AddDynamicLogicalClient(tc, subGroupId);
                    }
                }
            }
        }

        public void AddLogicalClient
        (
            string clientId
        )
        {
            // Population is queued in the DAO, so memberships may not exist yet when this returns,
            // even though the update counter is already raised.
            DAO.DAOLogicalThinClient.EnqueuePopulateClientAsync(clientId, Mgr.Settings.MgrSettings.Instance.HideGroupedRootClientEntries);
            this.NotifyUpdate();
        }

        public void AddLogicalClient(Common.ThinClient tc)
        {
            // Null clients are ignored; otherwise this behaves like the string overload.
            if (tc is not null)
            {
                DAO.DAOLogicalThinClient.EnqueuePopulateClientAsync(tc.Id, Mgr.Settings.MgrSettings.Instance.HideGroupedRootClientEntries);
                this.NotifyUpdate();
            }
        }

        public void AddLogicalClient
        (
            string clientId,
            int groupId
        )
        {
            // Inserts with the flag set to false, whereas the dynamic paths above pass true.
            DAO.DAOLogicalThinClient.Insert(clientId, groupId, false);
            this.NotifyUpdate();
        }

        public List<Common.ThinClientGroup> GetGroupMembership
        (
            Common.ThinClient tc,
            bool useFullHierarchy = false
        )
        {
            // tc must not be null. useFullHierarchy is passed straight to the DAO.
            return DAO.DAOLogicalThinClient.GetClientGroupList(tc.Id, useFullHierarchy, false);
        }

        /// <summary>
        /// Returns all auto-configuration groups the given thin client belongs to.
        /// </summary>
        public List<Common.ThinClientGroup> GetAutoConfigGroupMembership
        (
            Common.ThinClient tc
        )
        {
            return DAO.DAOLogicalThinClient.GetClientAutoConfigGroupList(tc.Id);
        }

        /// <summary>
        /// Returns all auto-configuration groups the given thin client belongs to, grouped by hierarchy.
        /// </summary>
        public List<List<Common.ThinClientGroup>> GetAutoConfigGroupMembershipHierarchy
        (
            Common.ThinClient tc
        )
        {
            return DAO.DAOLogicalThinClient.GetClientAutoConfigGroupHierarchy(tc.Id);
        }

        /// <summary>
        /// Returns all auto firmware update groups the given thin client belongs to.
        /// </summary>
        public List<Common.ThinClientGroup> GetAutoFwUpdateGroupMembership
        (
            Common.ThinClient tc
        )
        {
            return DAO.DAOLogicalThinClient.GetAutoFwUpdateGroupList(tc.Id);
        }

        public void Move
        (
            string clientId,
            int groupId,
            int newGroupId
        )
        {
            // The DAO moves the membership; the counter is raised so consoles refresh their client
            // lists.
            DAO.DAOLogicalThinClient.Move(clientId, groupId, newGroupId);
            this.NotifyUpdate();
        }

        public Common.ThinClientGroup GetGroup
        (
            int groupId
        )
        {
            // Returns the group without its client list; GetGroupWithClientList adds that.
            return DAO.DAOThinClientGroup.Get(
                groupId,
                true,
                MgrSettings.Instance.HideGroupedRootClientEntries
            );
        }

        public Common.ThinClientGroup GetGroupWithClientList
        (
            int groupId
        )
        {
            // Returns null for an unknown group; otherwise ThinClientList is filled through
            // GetClientList under the same hide setting.
            var group = DAO.DAOThinClientGroup.Get(
                groupId,
                true,
                MgrSettings.Instance.HideGroupedRootClientEntries
            );
            if (null != group)
            {
                group.ThinClientList = GetClientList(
                    groupId
                );
            }
            return group;
        }

        public Common.ThinClientGroup GetGroupWithClientList
        (
            string criteria
        )
        {
            // Uses the search pseudo-group from ThinClientGroup.GetSearch and fills it with
            // clients matching the criteria.
            var group = Common.ThinClientGroup.GetSearch();
            if (null != group)
            {
                group.ThinClientList = GetClientList(criteria);
            }
            return group;
        }

        public void RefreshGroup
        (
            int groupId,
            bool refresh = true
        )
        {
            // get client list
            MgrDiscovery.Instance.RefreshClients(GetClientIdList(groupId), refresh);
        }

        /// <summary>
        /// Clears the group's dynamic entries even when it is not auto-populated. For an
        /// auto-populated group it then picks candidate clients, inserting those that pass
        /// IsTcMember as dynamic members. A top-level group draws from every stored client. A child
        /// group draws from the last group in its hierarchy list, other than itself, that has
        /// clients, falling back to the root group. With rebuildSubGroups set, the same is done for
        /// every subgroup, depth first.
        /// </summary>
        protected void RebuildClientList(int groupId, bool rebuildSubGroups = false)
        {
            List<Common.ThinClient> tcList = null;
            Common.ThinClientGroup group = DAO.DAOThinClientGroup.Get(
                groupId,
                false,
                false
            );
            if (group is not null)
            {
                DAO.DAOLogicalThinClient.ClearDynamicEntries(group.Id);

                if (group.IsAutoPopulated)
                {
                    ServerLog.LogMessage("Rebuilding '{0}'...", group.Name);

                    if (group.ParentId == 0)
                    {
                        if (group.UsePlatformFilter && group.Platform != Common.ClientPlatform.Unknown)
                        {
                            // Legacy-agent groups filter by both platform and agent type.
                            if (group.AgentType == Common.AgentType.XtcLegacy)
                            {
                                tcList = GetAllClientsList(group.Platform, group.AgentType);
                            }
                            else if (group.Platform == Common.ClientPlatform.Windows || group.Platform == Common.ClientPlatform.WindowsEmbedded)
                            {
                                // Windows and WindowsEmbedded groups draw from the Linux-platform
                                // list with the group's agent type; IsTcMember still makes the
                                // final decision.
                                tcList = GetAllClientsList(Common.ClientPlatform.Linux, group.AgentType);
                            }
                            else
                            {
                                tcList = GetAllClientsList(group.Platform);
                            }
                        }
                        else
                        {
                            tcList = GetAllClientsList();
                        }
                    }
                    else if (group.ParentId > 0)
                    {
                        // Uses the last qualifying ancestor in the list the DAO returns, so the
                        // candidate pool is drawn from that group's members rather than from every
                        // client.
                        var lastParent =
                        (
                            from g in DAO.DAOThinClientGroup.GetHierarchalGroupList(@group.Id, false, true)
                            where g.Id != @group.Id && g.ClientCount > 0
                            select g
                        ).LastOrDefault()
                        ??
                        Common.ThinClientGroup.GetRoot();

                        if (group.UsePlatformFilter && group.Platform != Common.ClientPlatform.Unknown)
                        {
                            if (group.AgentType == Common.AgentType.XtcLegacy)
                            {
                                tcList = GetClientList(lastParent.Id, group.Platform, group.AgentType);
                            }
                            else if (group.Platform == Common.ClientPlatform.Windows || group.Platform == Common.ClientPlatform.WindowsEmbedded)
                            {
                                tcList = GetClientList(lastParent.Id, Common.ClientPlatform.Linux, group.AgentType);
                            }
                            else
                            {
                                tcList = GetClientList(lastParent.Id, group.Platform);
                            }
                        }
                        else
                        {
                            tcList = GetClientList(lastParent.Id);
                        }
                    }
                    if (tcList is not null)
                    {
                        foreach (var tc in tcList)
                        {
                            if (group.IsTcMember(tc))
                            {
                                ServerLog.LogDebug(Logging.Level.Debug, "Adding logical client ID {0} to group '{1}' (GroupID: {2}).", tc.Id, group.Name, group.Id);
                                DAO.DAOLogicalThinClient.Insert(tc.Id, group.Id, true);
                            }
                        }
                    }
                    ServerLog.LogMessage("Rebuild '{0}' complete.", group.Name);
                }
                if (rebuildSubGroups)
                {
                    foreach (var subGroupId in DAO.DAOThinClientGroup.GetSubGroupIdList(group.Id))
                    {
                        RebuildClientList(subGroupId, rebuildSubGroups);
                    }
                }
            }
        }
        public async Task RebuildClientListTreeAsync(int groupId, bool refresh = false)
        {
            // An empty name is taken to mean the group does not exist, and nothing is rebuilt.
            string groupName = DAO.DAOThinClientGroup.GetGroupName(groupId);
            if (groupName.IsEmpty())
            {
                return;
            }

            ServerLog.LogDebug(Logging.Level.Info, $"Rebuilding group tree from '{groupName}' ({groupId})...");
            // The stored procedure repopulates memberships for this group's subtree. Discovery is
            // refreshed afterwards only when requested.
            await DAO.DAOLogicalThinClient.CallSpRepopulateGroupTreeAsync(groupId, MgrSettings.Instance.HideGroupedRootClientEntries);
            ServerLog.LogDebug(Logging.Level.Info, $"Rebuilding group tree from '{groupName}' ({groupId}) complete.");

            if (refresh)
            {
                MgrDiscovery.Instance.RefreshClients(GetClientIdList(groupId), true);
            }
        }

        public async Task RebuildAllGroupsAsync(bool refresh = false)
        {
            ServerLog.LogDebug(Logging.Level.Info, "Rebuilding full group tree...");
            // Group id zero asks the stored procedure to repopulate the whole tree. Start calls
            // this without awaiting it.
            await DAO.DAOLogicalThinClient.CallSpRepopulateGroupTreeAsync(0, MgrSettings.Instance.HideGroupedRootClientEntries);
            ServerLog.LogDebug(Logging.Level.Info, $"Rebuilding full group tree complete.");

            if (refresh)
            {
                // get client list
                MgrDiscovery.Instance.RefreshClients(GetAllClientsIdList(), true);
            }
        }

        /// <summary>
        /// Returns null for an unknown group. It otherwise blocks the calling thread until the
        /// lineage repopulation finishes, then returns the group with its client list. GetResult
        /// rethrows a failure directly rather than wrapped in an AggregateException.
        /// </summary>
        public Common.ThinClientGroup RebuildGroupWithClientList(int groupId)
        {
            string groupName = DAO.DAOThinClientGroup.GetGroupName(groupId);
            if (groupName.IsEmpty())
            {
                return null;
            }

            ServerLog.LogDebug(Logging.Level.Info, $"Rebuilding group tree from '{groupName}' ({groupId})...");
            DAO.DAOLogicalThinClient.CallSpRepopulateGroupLineageAsync(groupId, MgrSettings.Instance.HideGroupedRootClientEntries).GetAwaiter().GetResult();
            ServerLog.LogDebug(Logging.Level.Info, $"Rebuilding group tree from '{groupName}' ({groupId}) complete.");
            return GetGroupWithClientList(groupId);
        }

        public int InsertGroup
        (
            int parentGroupId,
            Common.ThinClientGroupType type,
            string name,
            string desc
        )
        {
            // Returns the new group's id from the DAO; IP filters are not turned into scan ranges
            // by this overload.
            return DAO.DAOThinClientGroup.Insert(parentGroupId, type, name, desc);
        }

        public int InsertGroup
        (
            Common.ThinClientGroup group
        )
        {
            // After inserting, any include filters with an end address are added as scan ranges if
            // no existing range already covers them.
            var id = DAO.DAOThinClientGroup.Insert(group);
            AddRangesFromGroupIpFilter(group.IpAddressFilter);
            return id;
        }

        /// <summary>
        /// The configured-client list is reconciled before Update because
        /// UpdateConfiguredClientList reads the old list from the store. After Update it would
        /// compare the new list with itself and move no clients to the root.
        /// </summary>
        public void UpdateGroup(Common.ThinClientGroup group)
        {
            UpdateConfiguredClientList(group);
            DAO.DAOThinClientGroup.Update(group);
            AddRangesFromGroupIpFilter(group.IpAddressFilter);
        }

        public bool IsChild
        (
           int g1,
           int g2
        )
        {
            // ChangeParent reads a true result as g1 lying within g2's subtree.
            return DAO.DAOThinClientGroup.IsChild(g1, g2);
        }

        public void ChangeParent
        (
            int groupId,
            int dstParentId
        )
        {
            // A group cannot be moved under one of its own descendants. That case is logged as a
            // warning and nothing changes.
            if (!DAO.DAOThinClientGroup.IsChild(dstParentId, groupId))
            {
                DAO.DAOThinClientGroup.ChangeParent(
                    groupId,
                    dstParentId
                );
            }
            else
            {
                ServerLog.LogWarning(
                    "The destination group ID ({0}) belongs to a child of " +
                    "the selected group ID ({1}).",
                    dstParentId,
                    groupId
                );
            }
        }

        public void DeleteGroup
        (
            int groupId
        )
        {
            DAO.DAOThinClientGroup.Delete(groupId);
        }

        public int DuplicateGroup
        (
            int groupId,
            int dstParentId
        )
        {
            // Returns the id the DAO assigns to the copy.
            return DAO.DAOThinClientGroup.Duplicate(
                groupId,
                dstParentId,
                true
            );
        }

        public List<int> GetGroupIdList()
        {
            return DAO.DAOThinClientGroup.GetIdList();
        }

        public List<int> GetGroupIdList(int parentGroupId)
        {
            return DAO.DAOThinClientGroup.GetSubGroupIdList(parentGroupId);
        }

        public Dictionary<int, Common.ThinClientGroup> GetGroups()
        {
            try
            {
                // Any failure, including a duplicate Id in ToDictionary, is logged and gives an
                // empty dictionary.
                var list = DAO.DAOThinClientGroup.GetGroupList(true, false);
                var groups = list.ToDictionary(g => g.Id, g => g);
                return groups;
            }
            catch (Exception e)
            {
                ServerLog.LogException(e, true);
            }
            return new Dictionary<int, Common.ThinClientGroup>();
        }

        public Common.ThinClientGroup GetGroupWithClientListPaginated(
            int groupId,
            int page,
            int pageSize)
        {
            var group = DAO.DAOThinClientGroup.Get(
                groupId,
                true,
                MgrSettings.Instance.HideGroupedRootClientEntries
            );

            if (null != group)
            {
                // The total count is discarded; the group keeps whatever ClientCount the DAO
                // loaded.
                var (clientList, totalCount) = GetClientListPaginated(
                    groupId,
                    page,
                    pageSize);

                group.ThinClientList = clientList;
            }

            return group;
        }

        public List<Common.ThinClientGroup> GetTCAutoConfigGroups
        (
            string clientId
        )
        {
            // Unknown clients give an empty list. Only direct memberships are checked, because
            // GetGroupMembership is called with its default of no hierarchy.
            var tc = Get(clientId);
            if (tc is null)
            {
                return new List<Common.ThinClientGroup>();
            }
            var groups = GetGroupMembership(tc)
                .Where(g => g.GroupType == Common.ThinClientGroupType.AutoConfig);
            if (groups is null)
            {
                return new List<Common.ThinClientGroup>();
            }
            return groups.ToList();
        }

        public bool ShouldAutoConfig
        (
            string clientId
        )
        {
            // Reads the stored record without the live-connection overlay. Clients that are
            // unknown or support XML configuration never need auto-config here.
            var tc = DAO.DAOThinClient.Get(clientId);
            if (tc is null || tc.SupportsXmlConfig)
            {
                return false;
            }

            MgrSettings settings = MgrSettings.Instance;

            // Membership may include ancestor groups when AutoConfigUseGroupHierarchy is set. Only
            // auto-config groups are kept, and in the DAO's order, since the checks below take the
            // last match.
            var groups = GetGroupMembership(tc, settings.AutoConfigUseGroupHierarchy).Where(g => null != g && g.GroupType == Common.ThinClientGroupType.AutoConfig).ToList();
            if (groups is null)
            {
                return false;
            }

            // Linux client config files are maintained by the change tracking agent
            if (tc.Platform == Common.ClientPlatform.Linux && tc.TemplateName.IsEmpty())
            {
                // return the most complete filtered config group
                var group = settings.AutoConfigFilterBeyondPlatform
                    ? groups.LastOrDefault(g => g.FilteredBeyondPlatform)
                    : groups.LastOrDefault();

                if (group is not null)
                {
                    ServerLog.LogDebug(
                        "({0}, {1}, {2}) The client needs to be auto-configured with settings from {3} group '{4}' ({5}).",
                        tc.Name,
                        tc.Id,
                        tc.LastIP,
                        group.GroupType,
                        group.Name,
                        group.Id
                    );
                    return true;
                }
            }
            else
            {
                // return the most complete filtered config group that the client is not already assigned
                var group = settings.AutoConfigFilterBeyondPlatform
                    ? groups.LastOrDefault(g => !g.ConfiguredClientIds.Contains(tc.Id) && g.ConfigGroupIds.Count > 0 && g.FilteredBeyondPlatform)
                    : groups.LastOrDefault(g => !g.ConfiguredClientIds.Contains(tc.Id) && g.ConfigGroupIds.Count > 0);

                if (group is not null)
                {
                    ServerLog.LogDebug(
                        "({0}, {1}, {2}) The client needs to be auto-configured with settings from {3} group '{4}' ({5}).",
                        tc.Name,
                        tc.Id,
                        tc.LastIP,
                        group.GroupType,
                        group.Name,
                        group.Id
                    );
                    return true;
                }
            }

            ServerLog.LogDebug(
                "({0}, {1}, {2}) Client does not need to be auto-configured.",
                tc.Name,
                tc.Id,
                tc.LastIP
            );
            return false;
        }

        public bool ShouldAutoFwUpdate
        (
            string clientId
        )
        {
            var logPrefix = $"({clientId})";

            // Uses Get, so the log prefix can show the stored name and last IP.
            var tc = Get(clientId);
            if (tc is null)
            {
                return false;
            }
            else
            {
                logPrefix = $"({tc.Name}, {tc.Id}, {tc.LastIP})";
            }

            // Groups are checked in ascending order of their target firmware version. The first
            // group that calls for an update decides the result.
            var groups = GetAutoFwUpdateGroupMembership(tc).OrderBy(g => g.AutoFwVersion, new Common.VersionStringComparer());
            if (groups is null)
            {
                return false;
            }

            foreach (var group in groups)
            {
                ServerLog.LogDebug("{0} Client belongs to auto-update firmware group '{1}'. Checking if client needs firmware update...",
                    logPrefix,
                    group.Name
                );

                // Check if the client needs to update core firmware
                var fw = Firmware.Find(group.AutoFwVersion);
                // Core firmware is considered only when the package exists and is compatible with
                // the client's model and version.
                if (fw is not null && fw.IsCompatibleWith(tc.Model, tc.Version))
                {
                    var tcVersion = new Common.VersionString(tc.VersionString);
                    // An add-on package needs an update only when its name is missing from the
                    // client's add-on list; its version is not compared.
                    if (fw.IsAddon)
                    {
                        if (!tcVersion.Addons.Contains(fw.AddonName, OrdinalIgnoreCase))
                        {
                            ServerLog.LogDebug("{0} Client needs firmwware update to '{1}' set by group '{2}' ({3}).",
                                    logPrefix,
                                    fw.Name,
                                    group.Name,
                                    group.Id
                                );
                            return true;
                        }
                    }
                    else
                    {
                        // Compare versions
                        int compareResult = Common.VersionString.Compare(fw.VersionString, tcVersion);

                        // Check if the target version is greater(upgrade) or lower(downgrade)
                        if (compareResult > 0 || (compareResult < 0 && MgrSettings.Instance.AllowAutoFwDowngrade))
                        {
                            // Example: target 2.1 against client 2.0 compares above zero and asks
                            // for an update. Target 1.9 asks for one only when downgrades are
                            // allowed. Equal versions fall through to the add-on check.
                            ServerLog.LogDebug("{0} Client needs firmwware update to '{1}' set by group '{2}' ({3}).",
                                    logPrefix,
                                    fw.Name,
                                    group.Name,
                                    group.Id
                                );
                            return true;
                        }
                    }
                }

                // Check if the client needs to update add-ons
                if (group.AutoFwAddons is not null && group.AutoFwAddons.Count > 0 && tc.FirmwareAddons is not null)
                {
                    // Splits "name_version" entries. For "kit-a_1.2.3", name is "kit-a"; for
                    // "a_b_1.0", backtracking gives name "a_b" and version "_1.0". An entry that
                    // does not match, such as "toolkit", is used whole as its key.
                    Regex rxAddonName = new Regex(@"^(?<name>[a-zA-Z0-9-_\.]+)(?<version>_[0-9\.]+\w*)$");

                    // Use a dictionary for add-on names
                    var autoAddons = group.AutoFwAddons.ToDictionary(a =>
                    {
                        var m = rxAddonName.Match(a);
                        if (!m.Success) { return a; }
                        return m.Groups["name"].Value;
                    });

                    // Installed entries are compared whole, ignoring case, against the stripped
                    // names from the group.
                    var installedAddons = tc.FirmwareAddons.CsvStringToStringList();

                    // Test if dictionary contains any add-ons that are not installed
                    var uninstalledAddonKey = autoAddons.Keys.FirstOrDefault(a => !installedAddons.Contains(a, OrdinalIgnoreCase));
                    // FirstOrDefault gives null when every wanted add-on is installed, so the
                    // check falls through to the next group.
                    if (!string.IsNullOrEmpty(uninstalledAddonKey))
                    {
                        var uninstalledAddon = autoAddons[uninstalledAddonKey];
                        ServerLog.LogDebug("{0} Client needs firmwware update to '{1}' set by group '{2}' ({3}).",
                                    logPrefix,
                                    uninstalledAddon,
                                    group.Name,
                                    group.Id
                                );
                        return true;
                    }
                }
            }

            ServerLog.LogDebug("{0} Client does not need firwmare update.",
                    logPrefix
            );
            return false;
        }
        /// <summary>
        /// The group must exist in the store, since its current configured list is read from there.
        /// Clients present in the stored list but missing from the new one have their config-group
        /// entry moved to the root; then the stored list is replaced.
        /// </summary>
        public void UpdateConfiguredClientList
        (
            Common.ThinClientGroup group
        )
        {
            int idx = -1;
            var configuredClientIds = DAO.DAOThinClientGroup.Get(
                group.Id,
                true,
                false
            ).ConfiguredClientIds;
            foreach (var clientId in configuredClientIds)
            {
                if (!group.ConfiguredClientIds.Contains(clientId))
                {
                    // FindThinClient returns -1 for a client with no config-group entry, which is
                    // skipped.
                    if (-1 != (idx = DAO.DAOConfigGroup.FindThinClient(clientId)))
                    {
                        DAO.DAOConfigGroup.ChangeParent(idx, 1);	// move to root
                    }
                }
            }
            DAO.DAOThinClientGroup.UpdateConfiguredClientList(group.Id, group.ConfiguredClientIds);
        }

        /// <summary>
        /// Add the given thin client ID to the group's explicit configured client list.
        /// </summary>
        /// <param name="groupId"></param>
        /// <param name="tcId"></param>
        public void AddConfiguredClient(
            int groupId,
            string tcId)
        {
            DAO.DAOThinClientGroup.AddConfiguredClient(
                groupId,
                tcId
            );
        }

        public void AddConfiguredClient(
            Common.ThinClientGroup group,
            Common.ThinClient tc)
        {
            // Dereferences both arguments for their ids, so neither may be null.
            DAO.DAOThinClientGroup.AddConfiguredClient(
                group.Id,
                tc.Id
            );
        }

        /// <summary>
        /// Remove the given thin client ID from the group's explicit configured client list.
        /// </summary>
        /// <param name="group"></param>
        /// <param name="tc"></param>
        public void RemoveConfiguredClient(
            Common.ThinClientGroup group,
            Common.ThinClient tc)
        {
            DAO.DAOThinClientGroup.RemoveConfiguredClient(
                group.Id,
                tc.Id
            );
        }

        public void DeleteConfiguredClient
        (
            Common.ThinClient tc
        )
        {
            // A null client or empty id is ignored.
            if (null != tc && !tc.Id.IsEmpty())
            {
                DAO.DAOThinClientGroup.DeleteConfiguredClient(
                    tc.Id
                );
            }
        }

        /// <summary>
        /// Remove the given thin client ID from all tc auto-config group explicit configured tc lists.
        /// </summary>
        /// <param name="tcId"></param>
        public void DeleteConfiguredClient
        (
            string tcId
        )
        {
            if (!tcId.IsEmpty())
            {
                DAO.DAOThinClientGroup.DeleteConfiguredClient(
                    tcId
                );
            }
        }

        /// <summary>
        /// Moves every configured client's config-group entry to the root, then empties the group's
        /// list. This is the same result as UpdateConfiguredClientList given an empty list.
        /// </summary>
        public void ClearConfiguredClients
        (
            Common.ThinClientGroup group
        )
        {
            int idx = -1;
            var configuredClientIds = DAO.DAOThinClientGroup.Get(
                group.Id,
                true,
                false
            ).ConfiguredClientIds;
            foreach (var clientId in configuredClientIds)
            {
                if (-1 != (idx = DAO.DAOConfigGroup.FindThinClient(clientId)))
                {
                    DAO.DAOConfigGroup.ChangeParent(idx, 1); // move to root
                }
            }
            DAO.DAOThinClientGroup.ClearConfiguredClients(
                group.Id
            );
        }

        #region -- RPC Operation Management --

        public List<int> GetRPCIdList()
        {
            return DAO.DAOThinClientOperationBase.GetIdList(Common.ThinClientOperationType.NONE);
        }

        public List<int> GetRPCIdList(int count)
        {
            return DAO.DAOThinClientOperationBase.GetIdList(count);
        }

        public List<int> GetRPCIdList
        (
            Common.ThinClientOperationType type,
            Common.ThinClientOperationStatus status
        )
        {
            return DAO.DAOThinClientOperationBase.GetIdList(type,
                new Common.ThinClientOperationStatus[] { status }
            );
        }

        public List<Common.ThinClientOperation> GetRPCOpList()
        {
            return DAO.DAOThinClientOperationBase.GetOpList(Common.ThinClientOperationType.NONE, Common.ThinClientOperationStatus.ANY);
        }

        public List<Common.ThinClientOperation> GetRPCOpList(int count)
        {
            return DAO.DAOThinClientOperationBase.GetOpList(count);
        }

        public List<Common.ThinClientOperation> GetRPCOpList
        (
            Common.ThinClientOperationType type,
            Common.ThinClientOperationStatus status
        )
        {
            return DAO.DAOThinClientOperationBase.GetOpList(type, status);
        }

        public void ClearRPCIdList(bool bForceAll)
        {
            DAO.DAOThinClientOperation.Clear(bForceAll);
        }

        public void ClearRPCItems(params int[] jobIds)
        {
            DAO.DAOThinClientOperation.ClearItems(jobIds);
        }
        public Common.ThinClientOperation GetRPCStatus(int clientId)
        {
            return DAO.DAOThinClientOperationBase.Get(clientId);
        }

        #endregion

        #region -- IP Range Management --

        public List<Common.IpRange> GetIPRangeList()
        {
            return DAO.DAOIPRange.GetList();
        }

        public void InsertIPRange(Common.IpRange range)
        {
            // An existing range is left alone and no update is signalled.
            if (!DAO.DAOIPRange.Exists(range))
            {
                DAO.DAOIPRange.Insert(range);
                this.NotifyUpdate();
            }
        }

        public void UpdateIPRange
        (
            Common.IpRange oldRange,
            Common.IpRange newRange
        )
        {
            // If the old range is not stored, the new one is inserted instead of updated. The
            // update counter is raised in both cases.
            if (!DAO.DAOIPRange.Exists(oldRange))
            {
                DAO.DAOIPRange.Insert(newRange);
            }
            else
            {
                DAO.DAOIPRange.Update(
                    oldRange,
                    newRange
                );
            }
            this.NotifyUpdate();
        }

        /// <summary>
        /// Null or empty input is ignored. Each include filter that has an end address becomes an
        /// enabled scan range unless an existing range contains both ends; a missing subnet mask
        /// defaults to a /24. The existing list is read once, so two overlapping filters in the
        /// same call can both be inserted. The update counter is not raised.
        /// </summary>
        public void AddRangesFromGroupIpFilter
        (
            IEnumerable<string> ipFilterStrings
        )
        {
            if (!ipFilterStrings.IsNullOrEmpty())
            {
                var ranges = DAO.DAOIPRange.GetList();
                foreach (var gIp in ipFilterStrings
                    .Select(s => Common.IpAddressCriteria.Parse(s))
                    .Where(c => c.Include && c.EndIp is not null))
                {
                    if (!ranges.Any(r => r.Contains(gIp.StartIp, gIp.EndIp)))
                    {
                        DAO.DAOIPRange.Insert(
                            new Common.IpRange(
                                gIp.StartIp.ToString(),
                                gIp.EndIp.ToString(),
                                gIp.SubnetMask == null ? "255.255.255.0" : gIp.SubnetMask.ToString(),
                                true
                            )
                        );
                    }
                }
            }
        }

        public void EnableIPRange
        (
            Common.IpRange range,
            bool bEnable
        )
        {
            // The caller's object is modified, so a range inserted below carries the new Enabled
            // state.
            range.Enabled = bEnable;
            if (!DAO.DAOIPRange.Exists(range))
            {
                DAO.DAOIPRange.Insert(range);
            }
            else
            {
                DAO.DAOIPRange.Enable(
                    range,
                    bEnable
                );
            }
            this.NotifyUpdate();
        }

        public void DeleteIPRange(Common.IpRange range)
        {
            DAO.DAOIPRange.Delete(range);
            this.NotifyUpdate();
        }

        public string GetBroadcastAddress(string ipAddress)
        {
            // The address is passed to the DAO, which derives the broadcast address.
            return DAO.DAOIPRange.RetrievBroadcastAddress(ipAddress);
        }

        #endregion

        public int UpdateCount()
        {
            // Reports the pending change count, which the refresh task zeroes after each send.
            return _updateCount;
        }

        public void Clear()
        {
            // Drops live connections and both client tables. Groups, locks, IP ranges and
            // operations are not touched.
            AgentConnections.Clear();
            DAO.DAOThinClient.Clear();
            DAO.DAOLogicalThinClient.Clear();
            this.NotifyUpdate();
        }

        #region -- Auto-Naming Settings --

        public List<Common.AutoNamingSettings> GetAutoNamingSettingsList()
        {
            return DAO.DAOAutoNamingSettings.GetList();
        }

        public Common.AutoNamingSettings GetAutoNamingSettings(string mac)
        {
            return DAO.DAOAutoNamingSettings.Get(mac);
        }

        /// <summary>
        /// Inserts or updates depending on whether the DAO reports the settings as existing; it
        /// returns true in every case that does not throw.
        /// </summary>
        public bool AddAutoNamingSettings(Common.AutoNamingSettings settings)
        {
            if (DAO.DAOAutoNamingSettings.Exists(settings))
            {
                DAO.DAOAutoNamingSettings.Update(settings);
            }
            else 
            {
                DAO.DAOAutoNamingSettings.Insert(settings);
            }
            return true;
        }

        public bool RemoveAutoNamingSettings(string mac)
        { 
            // Returns true whether or not an entry existed for the MAC.
            DAO.DAOAutoNamingSettings.Remove(mac);
            return true;
        }

        /// <summary>
        /// A MAC-specific settings record takes precedence: when one exists, groups are not
        /// consulted, even if that record says no rename is needed. Otherwise the first group from
        /// the DAO with auto-naming enabled and settings present is used. An exception from
        /// ShouldRename is logged and gives false. settings is null unless true is returned.
        /// </summary>
        public bool ShouldAutoRename(string tcid, out Common.IAutoNamingSettings settings)
        {
            settings = null;

            // Get the client information
            var tc = Get(tcid);
            if (tc is null)
            {
                ServerLog.LogWarning("({0}) Client may not be registered.", tcid);
                return false;
            }
            // The live connection address is preferred, falling back to the last stored IP; it is
            // used only in log messages.
            var ip = AgentConnections.GetIpString(tc.Id);
            if (ip.IsEmpty()) { ip = tc.LastIP; }

            // Return the client-specific settings if exists
            var cSettings = DAO.DAOAutoNamingSettings.Get(tc.MAC);
            if (cSettings != null)
            {
                try
                {
                    if (cSettings.ShouldRename(tc))
                    {
                        ServerLog.LogDebug("({0}, {1}, {2}) Client needs to be renamed to '{3}'.", tc.Name, tc.Id, ip, cSettings.NewName);
                        settings = cSettings;
                        return true;
                    }
                }
                catch (Exception e)
                {
                    ServerLog.LogException(e, "({0}, {1}, {2}) Client cannot be renamed.", tc.Name, tc.Id, ip);
                    return false;
                }
            }
            // Return group-specific settings otherwise
            else
            {
                var groups = DAO.DAOLogicalThinClient.GetClientAutoNamingGroupList(tc.Id);
                if (groups.Count > 1)
                {
                    ServerLog.LogWarning("({0}, {1}, {2}) Client belongs to multiple auto-naming groups. The most recently created group will take priority.", tc.Name, tc.Id, ip);
                }

                // The warning above speaks of the most recently created group taking priority,
                // which holds only as far as the DAO returns groups newest first.
                var gSettings = groups.FirstOrDefault(g => g.AutoNameClients && g.AutoNamingSettings != null);
                if (gSettings is not null)
                {
                    try
                    {
                        ServerLog.LogDebug("({0}, {1}, {2}) Client belongs to auto-naming group '{3}'. Checking if client needs to be renamed...", tc.Name, tc.Id, ip, gSettings.Name);

                        if (gSettings.AutoNamingSettings.ShouldRename(tc))
                        {
                            ServerLog.LogDebug("({0}, {1}, {2}) Client needs to be renamed according to auto-naming group '{3}'.", tc.Name, tc.Id, ip, gSettings.Name);
                            settings = gSettings.AutoNamingSettings;
                            return true;
                        }
                    }
                    catch (Exception e)
                    {
                        ServerLog.LogException(e, "({0}, {1}, {2}) Client cannot be renamed.", tc.Name, tc.Id, ip);
                        return false;
                    }
                }
                else
                {
                    ServerLog.LogDebug(Logging.Level.Info, "({0}, {1}, {2}) Client does not belong to any auto-naming groups.", tc.Name, tc.Id, ip);
                    return false;
                }
            }
            ServerLog.LogDebug("({0}, {1}, {2}) Client does not need to be renamed.", tc.Name, tc.Id, ip);
            return false;
        }
        #endregion
    }

    #endregion
}
