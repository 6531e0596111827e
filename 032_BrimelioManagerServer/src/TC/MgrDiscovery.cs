/*
 * Finds and tracks thin-client agents for the manager server by combining ICMP pings, targeted and
 * broadcast discovery through TzDiscoveryClient and CMBrowsingServer, and agent-type-specific
 * registration. One shared instance runs three kinds of sweep as tasks: automatic (at start and on
 * a timer), manual, and refresh of given addresses or client IDs. Each sweep starts one task per
 * address or ID, records it in a shared task set, and waits for all of them. Per-address workers
 * ping first when ICMP discovery is enabled, remove the connection entry of silent hosts, and
 * otherwise send discovery or refresh the known agent. Static helpers block the caller while
 * polling a host or client until it goes offline or comes online, and a thread-per-address
 * dispatcher with its own thread lists and wake-up events sits alongside the task-based sweeps.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Net.WebSockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using System.Windows.Forms;
using Brimelio.Manager.Common;
using Brimelio.Manager.Logging;
using Brimelio.Manager.Server.Data;
using Brimelio.Manager.Server.JsonRpc;
using Brimelio.Manager.Server.TaskScheduling;
using Brimelio.Manager.Toolkit;
using Brimelio.Manager.Settings;
using Brimelio.Manager.PelteVel;
using SD = Brimelio.Manager.Server.TC.MgrDiscovery;
using StringExt = Brimelio.Manager.Toolkit.StringExtensions;

namespace Brimelio.Manager.Server.TC
{
    public class MgrDiscovery
    {
        #region Constants

        /// <summary>
        /// Read once when the class is first initialised and used as the Ping.Send timeout in
        /// milliseconds wherever no explicit timeout is given. Because it is a static field, a
        /// later change to ICMPDiscoveryTimeout does not reach PingAddress, whereas the ping loops
        /// of WaitForOffline and WaitForOnline read the setting again before polling.
        /// </summary>
        private static int DEFAULT_PING_TIMEOUT = MgrSettings.Instance.ICMPDiscoveryTimeout;
        /// <summary>
        /// Seconds that WaitForOnline and WaitForClientOnline wait when the caller passes zero or a
        /// negative timeout, as well as their default argument.
        /// </summary>
        public const int DEFAULT_ONLINE_TIMEOUT = 300;
        /// <summary>
        /// Used with three meanings: seconds in the ping loop of WaitForOffline and in
        /// WaitForClientOffline, a count of 3-second probes in the relay branch of WaitForOffline,
        /// and a count of connect attempts in RegisterXpHost_DoWork.
        /// </summary>
        public const int DEFAULT_OFFLINE_TIMEOUT = 120;
        /// <summary>
        /// ASCII payload carried by each ICMP echo request this class sends; nothing here inspects
        /// the reply payload.
        /// </summary>
        private const string PING_DATA = "_NORDVIK_MANAGER_THIN_CLIENT_PING_";
        /// <summary>
        /// Caps the workers in the thread-based dispatchers, whose size is the smaller of this
        /// value and the address count: 40 addresses get 12 threads, and 5 addresses get 5. It is
        /// also the value passed to the ThreadTaskScheduler that runs automatic-sweep tasks.
        /// </summary>
        private const int POOL_SIZE = 12;
        /// <summary>
        /// Milliseconds that Stop waits for each of the three sweep tasks. 30 * 1000 is 30 s, so a
        /// Stop with all three sweeps still busy can block for about 90 s.
        /// </summary>
        private const int THREAD_TIMEOUT = 30 * 1000;

        #endregion

        #region Fields

        /// <summary>
        /// Set by Start and cleared by Stop. The thread dispatch loops stop handing out addresses
        /// once it is false, and the timer handler ignores ticks.
        /// </summary>
        private bool _bRun;
        /// <summary>
        /// Created only when auto discovery was enabled at construction. Start checks
        /// _bAutoDiscovery and Stop checks for null before touching it.
        /// </summary>
        private System.Timers.Timer _autoDiscoveryTimer;
        /// <summary>
        /// Each sweep kind keeps its current task and the token source that cancels it. A launch
        /// replaces the token source, so Cancel on these fields reaches only the latest sweep of
        /// that kind.
        /// </summary>
        private Task _autoDiscoveryTask;
        private Task _manualDiscoveryTask;
        private Task _refreshDiscoveryTask;
        private CancellationTokenSource _autoDiscoveryCancellation;
        private CancellationTokenSource _manualDiscoveryCancellation;
        private CancellationTokenSource _refreshDiscoveryCancellation;
        private TzDiscoveryServer _bnDscSrv;
        private CMBrowsingServer _cmBrSrv;
        /// <summary>
        /// Both values are copied from settings when the singleton is built, and the constructor
        /// uses them to decide whether the timer exists. Changing AutoDiscovery or
        /// DiscoveryInterval later therefore neither adds the timer nor changes its interval in
        /// this instance.
        /// </summary>
        private bool _bAutoDiscovery = MgrSettings.Instance.AutoDiscovery;
        private int _interval = MgrSettings.Instance.DiscoveryInterval;
        /// <summary>
        /// Scheduler for the per-address tasks of automatic sweeps only; manual and refresh sweeps
        /// start theirs on the default scheduler.
        /// </summary>
        private ThreadTaskScheduler _threadScheduler = new ThreadTaskScheduler(POOL_SIZE);
        /// <summary>
        /// Maps task ID to task for the per-address work of the current sweep. The sweep adds each
        /// task after starting it. The worker body removes its own key in finally through
        /// Task.CurrentId.
        /// </summary>
        private ConcurrentDictionary<int, Task> _queuedOrRunningTasks = new ConcurrentDictionary<int, Task>();

        /// <summary>
        /// Manual-reset event that Stop sets; once set it stays signalled until reset. It is index
        /// 0 in the dispatchers' WaitAny arrays and the 10 ms poll in AutoDiscoveryProcess.
        /// </summary>
        private static ManualResetEvent _stopEvent = new ManualResetEvent(false);
        /// <summary>
        /// Created lazily by Instance on first access.
        /// </summary>
        private static MgrDiscovery _instance = null;

        #endregion

        #region Properties

        public bool StartupDiscoveryComplete { get; private set; }

        /// <summary>
        /// True while any of the refresh, manual or automatic sweep tasks exists and has not
        /// completed. A launcher that has already disposed its task and nulled the field counts as
        /// idle.
        /// </summary>
        public bool DiscoveryTaskInProgress
        {
            get
            {
                return (_refreshDiscoveryTask != null && !_refreshDiscoveryTask.IsCompleted)
                    || (_manualDiscoveryTask != null && !_manualDiscoveryTask.IsCompleted)
                    || (_autoDiscoveryTask != null && !_autoDiscoveryTask.IsCompleted);
            }
        }

        /// <summary>
        /// Creates the instance on first access. The constructor is private, so callers reach the
        /// sweep state through this object.
        /// </summary>
        public static MgrDiscovery Instance
        {
            get
            {
                if (_instance == null)
                    _instance = new MgrDiscovery();
                return _instance;
            }
        }

        #endregion

        #region Constructor

        /// <summary>
        /// Creates the two discovery servers, the browsing server for the configured address, and,
        /// when auto discovery is on, a timer whose interval is _interval in milliseconds, as
        /// System.Timers.Timer expects. Nothing is started here; Start starts the servers and the
        /// timer.
        /// </summary>
        private MgrDiscovery()
        {
            _bnDscSrv = new TzDiscoveryServer();
            _cmBrSrv = CMBrowsingServer.GetInstance(MgrSettings.Instance.IpAddress);

            if (_bAutoDiscovery)
            {
                _autoDiscoveryTimer = new System.Timers.Timer(_interval);
                _autoDiscoveryTimer.Elapsed += _autoDiscoveryTimer_Elapsed;
            }
        }

        #endregion

        #region Start/Stop

        /// <summary>
        /// Starts both discovery servers, then launches an immediate automatic sweep unless a
        /// manual sweep is still running, and finally arms the timer. If any step throws, the
        /// exception is logged and the method returns false, while steps already done stay done.
        /// </summary>
        public bool Start()
        {
            _bRun = true;

            try
            {
                ServerLog.LogMessage("Starting...");
                _cmBrSrv.Start();
                _bnDscSrv.Start();

                // A manual sweep in progress suppresses the startup sweep. Otherwise a
                // still-running automatic sweep is cancelled and waited for, so the old task has
                // finished before the field is overwritten.
                if (_manualDiscoveryTask == null || _manualDiscoveryTask.IsCompleted)
                {
                    if (_autoDiscoveryTask != null && !_autoDiscoveryTask.IsCompleted)
                    {
                        if (_autoDiscoveryCancellation != null)
                            _autoDiscoveryCancellation.Cancel();
                        _autoDiscoveryTask.Wait();
                    }

                    // The lambda reads _autoDiscoveryCancellation when it runs rather than when it
                    // is created, so it uses whatever token source the field holds at that moment.
                    _autoDiscoveryCancellation = new CancellationTokenSource();
                    _autoDiscoveryTask =
                        Task.Factory.StartNew(() => AutoDiscoveryTask(_autoDiscoveryCancellation.Token), _autoDiscoveryCancellation.Token);
                    // ContinueWith without options runs after the sweep finishes, faults or is
                    // cancelled, so the console view is refreshed in each case.
                    _autoDiscoveryTask.ContinueWith(prev => MgrThinClient.Instance.RefreshConsoleClientsView());
                }

                // Stop leaves _timerSync at -1, which makes the automatic sweep's CompareExchange
                // guard return at once. Setting it back to 0 here lets timer-driven sweeps run
                // again.
                if (_bAutoDiscovery)
                {
                    Interlocked.Exchange(ref _timerSync, 0);
                    _autoDiscoveryTimer.Start();
                }

                ServerLog.LogMessage("Started.");

                return true;
            }
            catch (Exception exp)
            {
                ServerLog.LogException(exp, false);
            }

            return false;
        }

        /// <summary>
        /// Stops in a set order: it blocks new automatic sweeps, stops the servers, signals and
        /// cancels running work, and only then waits. If a step throws, the exception is logged and
        /// the method returns false.
        /// </summary>
        public bool Stop()
        {
            _bRun = false;

            try
            {
                ServerLog.LogMessage("Stopping...");

                if (_autoDiscoveryTimer != null)
                {
                    // Setting -1 before stopping the timer makes a tick that still fires fail the
                    // CompareExchange(1, 0) guard in AutoDiscoveryTask and AutoDiscoveryProcess.
                    Interlocked.Exchange(ref _timerSync, -1);
                    _autoDiscoveryTimer.Stop();
                }

                _bnDscSrv.Stop();
                _cmBrSrv.Stop();

                // Wakes the thread-based dispatchers. Their WaitAny returns index 0, which ends
                // dispatching and makes them abort their remaining workers.
                _stopEvent.Set();

                // All three token sources are cancelled before the first wait, so the sweeps wind
                // down in parallel rather than one after another.
                if (_autoDiscoveryCancellation != null)
                    _autoDiscoveryCancellation.Cancel();
                if (_manualDiscoveryCancellation != null)
                    _manualDiscoveryCancellation.Cancel();
                if (_refreshDiscoveryCancellation != null)
                    _refreshDiscoveryCancellation.Cancel();

                // Each wait is bounded by THREAD_TIMEOUT. A sweep still busy after 30 s is left
                // running and Stop moves on to the next wait.
                if (_autoDiscoveryTask != null && !_autoDiscoveryTask.IsCompleted)
                    _autoDiscoveryTask.Wait(THREAD_TIMEOUT);
                if (_manualDiscoveryTask != null && !_manualDiscoveryTask.IsCompleted)
                    _manualDiscoveryTask.Wait(THREAD_TIMEOUT);
                if (_refreshDiscoveryTask != null && !_refreshDiscoveryTask.IsCompleted)
                    _refreshDiscoveryTask.Wait(THREAD_TIMEOUT);

                ServerLog.LogMessage("Stopped.");

                return true;
            }
            catch (Exception exp)
            {
                ServerLog.LogException(exp);
            }


            return false;
        }

        /// <summary>
        /// Runs Stop and then Start on the caller's thread, so it blocks for as long as Stop waits
        /// on running sweeps. Stop's return value is not consulted.
        /// </summary>
        public void Restart()
        {
            Stop();
            Start();
        }

        #endregion

        #region Timer

        /// <summary>
        /// Runs on a thread-pool thread for each tick. A tick that arrives while a manual or
        /// automatic sweep is running is dropped rather than queued, so a slow sweep stretches the
        /// effective interval instead of stacking sweeps.
        /// </summary>
        private void _autoDiscoveryTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            ServerLog.LogDebug(Level.Debug, "Entered");
            if (!_bAutoDiscovery || !_bRun)
                return;

            if (_manualDiscoveryTask != null && !_manualDiscoveryTask.IsCompleted)
                return; // previous task still running, so skip discovery

            if (_autoDiscoveryTask != null && !_autoDiscoveryTask.IsCompleted)
                return; // previous task still running, so skip discovery

            _autoDiscoveryCancellation = new CancellationTokenSource();
            _autoDiscoveryTask = Task.Factory.StartNew(() => AutoDiscoveryTask(_autoDiscoveryCancellation.Token), _autoDiscoveryCancellation.Token);
            if (_refreshDiscoveryTask != null)
                _refreshDiscoveryTask.ContinueWith(prev => MgrThinClient.Instance.RefreshConsoleClientsView());
            // Blocks this tick's thread until the sweep ends. It then disposes the task and clears
            // the field, so DiscoveryTaskInProgress and the next tick's checks see no automatic
            // sweep.
            _autoDiscoveryTask.Wait();
            _autoDiscoveryTask.Dispose();
            _autoDiscoveryTask = null;
            ServerLog.LogDebug(Level.Debug, "Exited");
        }

        #endregion

        #region TC actions

        /// <summary>
        /// Probes a TCP endpoint by opening a stream connection and disposing it at once. Connect
        /// blocks until it succeeds or the socket layer reports failure. Only SocketException is
        /// absorbed. A null endpoint or a port of zero or below returns false without trying to
        /// connect.
        /// </summary>
        public static bool IsEndPointListening(IPEndPoint endPoint)
        {
            if (endPoint != null && endPoint.Port > 0)
            {
                using (Socket sock = new Socket(SocketType.Stream, ProtocolType.Tcp))
                {
                    try
                    {
                        sock.Connect(endPoint);
                        return true;
                    }
                    catch(SocketException)
                    {
                        //ignore
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Parses the text with the ParseIPEndPoint extension and probes the result. A parse result
        /// of null gives false through the null check of the overload above.
        /// </summary>
        public static bool IsEndPointListening(string endPointString)
        {
            return IsEndPointListening(endPointString.ParseIPEndPoint());
        }

        /// <summary>
        /// Blocks until the host stops responding. It returns true once the host is judged offline
        /// and false on timeout, empty input or an exception. A host with no connection entry
        /// counts as offline at once, and a host found offline has its entry removed.
        /// </summary>
        public static bool WaitForOffline(string host, int timeout = DEFAULT_OFFLINE_TIMEOUT)
        {
            if (host.IsEmpty())
                return false;

            ConnectionInfo connInfo = AgentConnections.GetInfo(host);
            if (connInfo == null)
                return true;

            bool offline = false;
            Ping ping = new Ping();
            int pingTimeout = DEFAULT_PING_TIMEOUT;
            Byte[] buffer = null;
            PingOptions po = new PingOptions();
            PingReply reply = null;

            try
            {
                ServerLog.LogDebug("Waiting for {0} to go offline...", host);

                // For relay connections, reachability is probed with a TCP connect to
                // connInfo.Host instead of ICMP. Here timeout counts probes, each followed by a
                // 3-second sleep, so the default of 120 spans about 360 s plus connect time.
                if (connInfo.UsingWsRelay)
                {
                    if (timeout <= 0)
                        timeout = DEFAULT_OFFLINE_TIMEOUT;

                    for (int i = 0; i < timeout; ++i)
                    {
                        if (!IsEndPointListening(connInfo.Host))
                        {
                            AgentConnections.Remove(host);
                            return true;
                        }
                        Thread.Sleep(3000);
                    }
                    return false;
                }

                pingTimeout = MgrSettings.Instance.ICMPDiscoveryTimeout;
                buffer = Encoding.ASCII.GetBytes(MgrDiscovery.PING_DATA);
                po.DontFragment = true;

                // In the ping path, timeout is in seconds measured from start; 0 or less becomes
                // 120 s. The loop ends at the first failed ping, which means offline, or when the
                // elapsed time reaches the span while the host still answers, which means not
                // offline.
                TimeSpan sp = TimeSpan.FromSeconds(timeout > 0 ? timeout : DEFAULT_OFFLINE_TIMEOUT);
                DateTime start = DateTime.Now;

                while (true)
                {
                    // A missing or unsuccessful reply counts as offline at once and is not
                    // retried, so a single lost echo ends the wait with true.
                    reply = ping.Send(host, pingTimeout, buffer, po);
                    if (reply == null || reply.Status != IPStatus.Success)
                    {
                        AgentConnections.Remove(host);
                        offline = true;
                        break;
                    }
                    else
                    {
                        // Between successful pings the thread sleeps for the ping timeout, so
                        // polls are spaced by the round-trip time plus that timeout.
                        if (sp <= DateTime.Now.Subtract(start))
                        {
                            offline = false;
                            break;
                        }
                        else
                            Thread.Sleep(pingTimeout);
                    }
                }
            }
            catch (Exception exp)
            {
                // An exception reports the host as not offline. The finally block disposes the
                // Ping on every path, including the early returns of the relay branch inside the
                // try.
                ServerLog.LogException(exp, false);
                offline = false;
            }
            finally
            {
                ping.Dispose();
            }

            return offline;
        }

        /// <summary>
        /// Blocks until the host answers a ping, then sends discovery for it and returns true. It
        /// returns false on empty input, timeout or an exception. Hosts that AgentConnections
        /// reports as using the relay return true at once without any polling.
        /// </summary>
        public static bool WaitForOnline(string host, int timeout = DEFAULT_ONLINE_TIMEOUT)
        {
            if (host.IsEmpty())
                return false;

            if (AgentConnections.IsUsingWsRelay(host))
                return true;

            bool online = false;
            Ping ping = new Ping();
            int pingTimeout = DEFAULT_PING_TIMEOUT;
            Byte[] buffer = null;
            PingOptions po = new PingOptions();
            PingReply reply = null;

            try
            {
                ServerLog.LogDebug("Waiting for {0} to come online...", host);

                pingTimeout = MgrSettings.Instance.ICMPDiscoveryTimeout;
                buffer = Encoding.ASCII.GetBytes(MgrDiscovery.PING_DATA);
                po.DontFragment = true;

                // Timeout is in seconds; 0 or less becomes 300 s. With a 1000 ms ping timeout, an
                // unanswered round costs up to 1 s for the ping plus 1 s of sleep, so the default
                // allows roughly 150 rounds.
                TimeSpan sp = TimeSpan.FromSeconds(timeout>0? timeout : DEFAULT_ONLINE_TIMEOUT);
                DateTime start = DateTime.Now;

                while (true)
                {
                    reply = ping.Send(host, pingTimeout, buffer, po);
                    // On the first answer, discovery is sent through TzDiscoveryClient and through
                    // CMBrowsingServer over TCP or UDP. The thread then sleeps 3 s before
                    // returning true, so callers see the result only after that pause.
                    if (reply != null && reply.Status == IPStatus.Success)
                    {
                        TzDiscoveryClient.SendDiscovery(host);
                        if (MgrSettings.Instance.TCPDiscovery)
                            CMBrowsingServer.DiscoverTCP(host);
                        else
                            CMBrowsingServer.DiscoverUDP(host);
                        Thread.Sleep(3000);
                        online = true;
                        break;
                    }
                    else
                    {
                        if (sp <= DateTime.Now.Subtract(start))
                        {
                            online = false;
                            break;
                        }
                        else
                        {
                            // Each silent round removes any connection entry for the host, then
                            // sleeps for the ping timeout before the next try.
                            AgentConnections.Remove(host);
                            Thread.Sleep(pingTimeout);
                        }
                    }
                }
            }
            catch (Exception exp)
            {
                ServerLog.LogException(exp, false);
                online = false;
            }
            finally
            {
                ping.Dispose();
            }

            return online;
        }

        /// <summary>
        /// Waits for a client, looked up by ID, to go offline; a client with no connection entry
        /// returns true at once. For a relay connection it first probes the relay endpoint. It then
        /// waits up to timeout seconds on the event from RegisterWaitForOffline, with 0 or less
        /// becoming 120. Other connections go to the ping-based WaitForOffline using the
        /// connection's host string.
        /// </summary>
        public static bool WaitForClientOffline(string id, int timeout = DEFAULT_OFFLINE_TIMEOUT)
        {
            if (id.IsEmpty())
            {
                ServerLog.LogError("Invalid or empty ID specified.");
                return false;
            }

            try
            {
                ConnectionInfo connInfo = AgentConnections.GetInfo(id);
                if (connInfo == null)
                    return true;

                ServerLog.LogDebug("Waiting for {0}({1}) to go offline...", connInfo.Id, connInfo.IpAddress);

                if (connInfo.UsingWsRelay)
                {
                    if (!IsEndPointListening(connInfo.Host))
                    {
                        AgentConnections.Remove(id);
                        ServerLog.LogWarning("{0}({1}) is offline.", connInfo.Id, connInfo.IpAddress);
                        return true;
                    }

                    if (timeout <= 0)
                        timeout = DEFAULT_OFFLINE_TIMEOUT;

                    ManualResetEvent mre = AgentConnections.RegisterWaitForOffline(id);
                    // When registration returns no event, control falls through to the final
                    // return false without waiting.
                    if (mre != null)
                    {
                        if (mre.WaitOne(TimeSpan.FromSeconds((double)timeout)))
                        {
                            ServerLog.LogMessage("Waiting for {0}({1}) to go offline complete.", connInfo.Id, connInfo.IpAddress);
                            return true;
                        }
                        else
                        {
                            ServerLog.LogWarning("Timed out waiting for {0}({1}) to go offline.", connInfo.Id, connInfo.IpAddress);
                            return false;
                        }
                    }
                }
                else
                    return WaitForOffline(connInfo.HostString, DEFAULT_OFFLINE_TIMEOUT);
            }
            catch (Exception exp)
            {
                ServerLog.LogException(exp, false);
            }
            return false;
        }

        /// <summary>
        /// Waits for a client that exists in the thin-client store to gain a connection entry, and
        /// returns true at once if it already has one. Otherwise it waits up to timeout seconds on
        /// the event from RegisterWaitForOnline, with 0 or less becoming 300. An unknown ID, no
        /// event, a timeout or an exception gives false.
        /// </summary>
        public static bool WaitForClientOnline(string id, int timeout = DEFAULT_ONLINE_TIMEOUT)
        {
            if (id.IsEmpty())
            {
                ServerLog.LogError("Invalid or empty ID specified.");
                return false;
            }

            try
            {
                ThinClient tc = MgrThinClient.Instance.Get(id);
                if (tc == null)
                {
                    ServerLog.LogError("Invalid ID '{0}' specified.  Unable to find thin client in the database.", id);
                    return false;
                }

                if (AgentConnections.GetInfo(id) != null)
                {
                    ServerLog.LogWarning("Thin client '{0}' ({1}) is already online.", tc.Name, tc.Id);
                    return true;
                }

                ServerLog.LogDebug("Waiting for '{0}' ({1}) to come online...", tc.Name, tc.Id);

                if (timeout <= 0)
                    timeout = DEFAULT_ONLINE_TIMEOUT;

                ManualResetEvent mre = AgentConnections.RegisterWaitForOnline(tc.Id);
                if (mre != null)
                {
                    if (mre.WaitOne(TimeSpan.FromSeconds((double)timeout)))
                    {
                        ServerLog.LogMessage("Waiting for '{0}' ({1}) to come online complete.", tc.Name, tc.Id);
                        return true;
                    }
                    else
                    {
                        ServerLog.LogWarning("Timed out waiting for '{0}' ({1}) to come online.", tc.Name, tc.Id);
                        return false;
                    }
                }
            }
            catch (Exception exp)
            {
                ServerLog.LogException(exp, false);
            }

            return false;
        }

        /// <summary>
        /// Sends one ICMP echo with the fixed payload and DontFragment set, and returns true only
        /// for IPStatus.Success. Timeout is in milliseconds, and 0 or less uses
        /// DEFAULT_PING_TIMEOUT. So PingAddress(ip) and PingAddress(ip, 0) behave alike, while
        /// PingAddress(ip, 500) waits at most 500 ms. An exception also yields false.
        /// </summary>
        public static bool PingAddress(string hostNameOrAddress, int timeout = 0)
        {
            if (hostNameOrAddress.IsEmpty())
            {
                ServerLog.LogError("Invalid IP string, '{0}'.", hostNameOrAddress);
                return false;
            }

            try
            {
                using (Ping ping = new Ping())
                {
                    PingOptions po = new PingOptions()
                    {
                        DontFragment = true
                    };
                    byte[] buffer = Encoding.ASCII.GetBytes(MgrDiscovery.PING_DATA);
                    PingReply reply = ping.Send(hostNameOrAddress, timeout > 0 ? timeout : DEFAULT_PING_TIMEOUT, buffer, po);
                    if (reply != null && reply.Status == IPStatus.Success)
                        return true;
                }
            }
            catch (ThreadAbortException)
            {
                //ignore
            }
            catch (NullReferenceException)
            {
                //ignore
            }
            catch (PingException exp)
            {
                // A PingException whose inner exception is a ThreadAbortException is not logged;
                // other inner causes are logged without the outer wrapper.
                if (exp.InnerException.GetType() != typeof(ThreadAbortException))
                    ServerLog.LogException(exp.InnerException, false);
            }
            catch (Exception exp)
            {
                ServerLog.LogException(exp, false);
            }

            return false;
        }

        /// <summary>
        /// Formats the address with ToString and delegates to the string overload, so both
        /// overloads follow the same timeout rule.
        /// </summary>
        public static bool PingAddress(IPAddress ipAddress, int timeout = 0)
        {
            return PingAddress(ipAddress.ToString(), timeout);
        }

        #endregion

        #region Discovery

        /// <summary>
        /// State for the thread-per-address manual dispatcher: the dispatcher thread, its live
        /// workers, and an auto-reset event that each worker sets as it finishes.
        /// </summary>
        private static Thread _discoveryThread = null;
        private static List<Thread> _jobThreads = new List<Thread>();
        private static AutoResetEvent _threadFreed = new AutoResetEvent(false);

        /// <summary>
        /// The same trio for the thread-per-address refresh dispatcher.
        /// </summary>
        private static Thread _RefreshThread = null;
        private static List<Thread> _refreshThreads = new List<Thread>();
        private static AutoResetEvent _refreshThreadFreed = new AutoResetEvent(false);

        /// <summary>
        /// Guard shared by AutoDiscoveryTask and AutoDiscoveryProcess: 0 means idle, 1 a sweep in
        /// progress, and -1 stopped. A sweep enters only by winning CompareExchange(1, 0), so
        /// neither a second sweep nor one after Stop starts until the value is back at 0.
        /// </summary>
        private static int _timerSync = 0;
        private static Thread _autoDiscoveryThread = null;
        private static List<Thread> _autoThreads = new List<Thread>();
        private static AutoResetEvent _autoThreadFreed = new AutoResetEvent(false);

        /// <summary>
        /// Thread body for one address of DiscoveryProcess. It adds itself to _jobThreads on entry.
        /// In finally it leaves the list and sets _threadFreed so the dispatcher can start the next
        /// address, which also happens after an early return or an abort.
        /// </summary>
        public void Discover_DoWork(object param)
        {
            try
            {
                lock (_jobThreads)
                {
                    _jobThreads.Add(Thread.CurrentThread);
                }

                string ipString = (string)param;

                ServerLog.LogDebug("Polling '{0}'...", ipString);
                if (ipString.IsEmpty())
                {
                    ServerLog.LogWarning("Invalid IP address specified.");
                    return;
                }

                // With ICMP enabled, a host must answer a ping before discovery is sent, and a
                // silent host loses its connection entry. Without ICMP, discovery is sent blind
                // and nothing is removed. TCPDiscovery chooses between CMBrowsingServer's TCP and
                // UDP discovery.
                if (MgrSettings.Instance.ICMPDiscovery)
                {
                    if (PingAddress(ipString))
                    {
                        TzDiscoveryClient.SendDiscovery(ipString);
                        if (MgrSettings.Instance.TCPDiscovery)
                            CMBrowsingServer.DiscoverTCP(ipString);
                        else
                            CMBrowsingServer.DiscoverUDP(ipString);
                    }
                    else
                    {
                        ServerLog.LogDebug(Level.Debug, "No response from '{0}'.", ipString);
                        AgentConnections.Remove(ipString);
                    }
                }
                else
                {
                    TzDiscoveryClient.SendDiscovery(ipString);
                    if (MgrSettings.Instance.TCPDiscovery)
                        CMBrowsingServer.DiscoverTCP(ipString);
                    else
                        CMBrowsingServer.DiscoverUDP(ipString);
                }
            }
            catch (ThreadAbortException)
            {
                ServerLog.LogWarning("Aborted.");
            }
            catch (Exception exp)
            {
                ServerLog.LogException(exp, false);
            }
            finally
            {
                lock (_jobThreads)
                {
                    _jobThreads.Remove(Thread.CurrentThread);
                }
                _threadFreed.Set();
            }
        }

        /// <summary>
        /// Thread body for one address of RefreshProcess, tracked in _refreshThreads and signalling
        /// _refreshThreadFreed in finally. The text goes through IPAddress.Parse, so text that is
        /// not an address throws and is logged by the general handler.
        /// </summary>
        public void Refresh_DoWork(object param)
        {
            try
            {
                lock (_refreshThreads)
                {
                    _refreshThreads.Add(Thread.CurrentThread);
                }

                if (string.IsNullOrWhiteSpace((string)param))
                {
                    ServerLog.LogWarning("Invalid IP address specified.");
                    return;
                }

                {
                    IPAddress ipAddr = IPAddress.Parse((string)param);
                    ServerLog.LogDebug("Polling '{0}'...", ipAddr);

                    if (MgrSettings.Instance.ICMPDiscovery)
                    {
                        if (PingAddress(ipAddr.ToString()))
                        {
                            ConnectionInfo connInfo = null;

                            // For a host that already has a connection, the action depends on
                            // agent type. XTC and MON agents are registered again with their
                            // managers with true as the second argument. BCT agents are left
                            // alone. Other types are marked for refresh and queried again through
                            // CMBrowsingServer without TzDiscoveryClient. An unknown host gets the
                            // full discovery used for new hosts.
                            if (null != (connInfo = AgentConnections.GetInfo(ipAddr.ToString())))
                            {
                                if (connInfo.AgentType == AgentType.XTC)
                                {
                                    XtcAgentManager.Register(ipAddr, true);
                                }
                                else if (connInfo.AgentType == AgentType.MON)
                                {
                                    ObderenAgentManager.Register(ipAddr, true);
                                }
                                else if (connInfo.AgentType != AgentType.BCT)
                                {
                                    AgentConnections.SetRefresh(ipAddr.ToString());

                                    if (MgrSettings.Instance.TCPDiscovery)
                                        CMBrowsingServer.DiscoverTCP(ipAddr.ToString());
                                    else
                                        CMBrowsingServer.DiscoverUDP(ipAddr.ToString());
                                }
                            }
                            else
                            {
                                TzDiscoveryClient.SendDiscovery(ipAddr.ToString());
                                if (MgrSettings.Instance.TCPDiscovery)
                                    CMBrowsingServer.DiscoverTCP(ipAddr.ToString());
                                else
                                    CMBrowsingServer.DiscoverUDP(ipAddr.ToString());
                            }
                        }
                        else
                        {
                            AgentConnections.Remove(ipAddr.ToString());
                        }
                    }
                    else
                    {
                        // Without ICMP, the entry is marked for refresh and full discovery is sent
                        // whatever the agent type.
                        AgentConnections.SetRefresh(ipAddr.ToString());

                        TzDiscoveryClient.SendDiscovery(ipAddr.ToString());
                        if (MgrSettings.Instance.TCPDiscovery)
                            CMBrowsingServer.DiscoverTCP(ipAddr.ToString());
                        else
                            CMBrowsingServer.DiscoverUDP(ipAddr.ToString());
                    }
                }
            }
            catch (ThreadAbortException)
            {
                ServerLog.LogWarning("Aborted.");
            }
            catch (Exception exp)
            {
                ServerLog.LogException(exp);
            }
            finally
            {
                lock (_refreshThreads)
                {
                    _refreshThreads.Remove(Thread.CurrentThread);
                }

                _refreshThreadFreed.Set();
            }
        }

        /// <summary>
        /// Thread-pool body used by AutoDiscoveryProcess. It follows the same ping-then-discover
        /// rule as Discover_DoWork, is tracked in _autoThreads, and sets _autoThreadFreed on exit.
        /// </summary>
        public void AutoDiscover_DoWork(object param)
        {
            try
            {
                lock (_autoThreads)
                {
                    _autoThreads.Add(Thread.CurrentThread);
                }

                string ipString = (string)param;
                if (ipString.IsEmpty())
                {
                    ServerLog.LogWarning("Invalid IP address specified.");
                    return;
                }

                if (MgrSettings.Instance.ICMPDiscovery)
                {
                    if (PingAddress(ipString))
                    {
                        TzDiscoveryClient.SendDiscovery(ipString);
                        if (MgrSettings.Instance.TCPDiscovery)
                            CMBrowsingServer.DiscoverTCP(ipString);
                        else
                            CMBrowsingServer.DiscoverUDP(ipString);
                    }
                    else
                    {
                        AgentConnections.Remove(ipString);
                    }
                }
                else
                {
                    TzDiscoveryClient.SendDiscovery(ipString);
                    if (MgrSettings.Instance.TCPDiscovery)
                        CMBrowsingServer.DiscoverTCP(ipString);
                    else
                        CMBrowsingServer.DiscoverUDP(ipString);
                }
            }
            catch (ThreadAbortException)
            {
                ServerLog.LogWarning("Aborted.");
            }
            catch (Exception exp)
            {
                ServerLog.LogException(exp, false);
            }
            finally
            {
                lock (_autoThreads)
                {
                    _autoThreads.Remove(Thread.CurrentThread);
                }
                _autoThreadFreed.Set();
            }
        }

        /// <summary>
        /// Thread-based manual sweep. The CompareExchange on _discoveryThread admits one run at a
        /// time: a second caller finds it non-null and returns. The slot is released in finally
        /// whatever the outcome.
        /// </summary>
        private void DiscoveryProcess()
        {
            MgrSettings settings = MgrSettings.Instance;

            int retVal = WaitHandle.WaitTimeout;
            List<string> ipList = null;
            WaitHandle[] waitHandles = null;
            int size = 0;

            try
            {
                if (Interlocked.CompareExchange(ref _discoveryThread, Thread.CurrentThread, null) != null)
                {
                    ServerLog.LogWarning("Discovery already running.");
                    return;
                }

                ServerLog.LogMessage("Started");
                {
                    // Broadcast discovery goes first to the address from
                    // IpRange.GetBroadcastAddress for the server's address and mask, then to each
                    // entry of the configured broadcast list. Both use CMBrowsingServer's UDP
                    // discovery regardless of TCPDiscovery.
                    if (MgrSettings.Instance.DiscoveryBroadcast)
                    {
                        string broadcastAddress = IpRange.GetBroadcastAddress(settings.IpAddress.ToString(), settings.SubnetMask.ToString());
                        TzDiscoveryClient.SendDiscovery(broadcastAddress, true);
                        CMBrowsingServer.DiscoverUDP(broadcastAddress);

                        foreach (string addr in DAOIPRange.GetBroadcastList())
                        {
                            TzDiscoveryClient.SendDiscovery(addr, true);
                            CMBrowsingServer.DiscoverUDP(addr);
                        }
                    }
                    
                    if (MgrSettings.Instance.MulticastDiscovery)
                    {
                        ipList = DAOIPRange.GetIpList();
                        if (ipList != null && ipList.Count > 0)
                        {
                            waitHandles = new WaitHandle[] { _stopEvent, _threadFreed };
                            // The pool size is the smaller of POOL_SIZE and the list length, so 3
                            // addresses start at most 3 workers at once and 100 addresses start at
                            // most 12.
                            size = POOL_SIZE <= ipList.Count ? POOL_SIZE : ipList.Count;

                            // The index advances only when a thread is started. When the pool is
                            // full, the loop waits up to 50 ms for a worker to finish (index 1) or
                            // for Stop (index 0, which ends dispatching), and a timeout just
                            // checks the pool again. _bRun turning false also ends dispatching.
                            for (int i = 0; _bRun && i < ipList.Count;)
                            {
                                if (size > _jobThreads.Count)
                                    new Thread(Discover_DoWork) { IsBackground = true }.Start(ipList[i++]);
                                else if (0 == (retVal = WaitHandle.WaitAny(waitHandles, 50, false)))
                                    break;
                            }

                            // Waits in 50 ms steps until every worker has left _jobThreads. If
                            // Stop is signalled first, the remaining workers are aborted under the
                            // list lock and the drain ends without waiting for them to exit.
                            while (_jobThreads.Count > 0)
                            {
                                retVal = WaitHandle.WaitAny(waitHandles, 50, false);
                                if (retVal == 0)
                                {
                                    ServerLog.LogDebug("Threads active before abort: " + _jobThreads.Count);
                                    lock (_jobThreads)
                                    {
                                        for (int i = 0; i < _jobThreads.Count; ++i)
                                        {
                                            _jobThreads[i].Abort();
                                        }
                                    }
                                    break;
                                }
                            }
                        }
                    }
                }

                ServerLog.LogDebug("Threads still active: " + _jobThreads.Count);

                ServerLog.LogMessage("Done");
            }
            catch (ThreadAbortException tae)
            {
                ServerLog.LogMessage("Aborted");
            }
            catch (Exception exp)
            {
                ServerLog.LogException(exp, false);
            }
            finally
            {
                Interlocked.Exchange(ref _discoveryThread, null);
            }
        }

        /// <summary>
        /// Thread-based refresh sweep over the given addresses, with the same dispatch and drain
        /// loops and POOL_SIZE cap as DiscoveryProcess. A param that is not a List&lt;string&gt;
        /// becomes null and nothing is polled. A second run is refused while the recorded refresh
        /// thread is alive.
        /// </summary>
        private void RefreshProcess(object param)
        {
            List<string> ipList = param as List<string>;

            int retVal = WaitHandle.WaitTimeout;
            WaitHandle[] waitHandles = null;
            int size = 0;

            try
            {
                if (_RefreshThread != null && _RefreshThread.IsAlive)
                {
                    ServerLog.LogWarning("Discovery already running.");
                    return;
                }

                Interlocked.Exchange(ref _RefreshThread, Thread.CurrentThread);

                ServerLog.LogMessage("Started");
                if (ipList != null && ipList.Count > 0)
                {
                    waitHandles = new WaitHandle[] { _stopEvent, _refreshThreadFreed };
                    // A new worker list is created for each run, so the pool count starts at zero
                    // for this sweep.
                    _refreshThreads = new List<Thread>();
                    size = POOL_SIZE <= ipList.Count ? POOL_SIZE : ipList.Count;

                    for (int i = 0; _bRun && i < ipList.Count;)
                    {
                        if (size > _refreshThreads.Count)
                            new Thread(Refresh_DoWork) { IsBackground = true }.Start(ipList[i++]);
                        else if (0 == (retVal = WaitHandle.WaitAny(waitHandles, 50, false)))
                            break;
                    }

                    while (_refreshThreads.Count > 0)
                    {
                        retVal = WaitHandle.WaitAny(waitHandles, 50, false);
                        if (retVal == 0)
                        {
                            lock (_refreshThreads)
                            {
                                for (int i = 0; i < _refreshThreads.Count; ++i)
                                    _refreshThreads[i].Abort();
                            }
                            break;
                        }
                    }
                }

                ServerLog.LogMessage("Done");
            }
            catch (ThreadAbortException tae)
            {
                ServerLog.LogMessage("Aborted");
            }
            catch (Exception exp)
            {
                ServerLog.LogException(exp, false);
            }
            finally
            {
                Interlocked.Exchange(ref _RefreshThread, null);
            }
        }

        /// <summary>
        /// Thread-based automatic sweep guarded by _timerSync. It hands each address to the .NET
        /// thread pool and does not wait for the queued workers. The count it logs is the workers
        /// that have registered and not yet finished when queuing ends.
        /// </summary>
        private void AutoDiscoveryProcess(object param)
        {
            MgrSettings settings = MgrSettings.Instance;

            List<string> ipList;
            string broadcastAddress = "";

            try
            {
                if (Interlocked.CompareExchange(ref _timerSync, 1, 0) != 0)
                    return;

                Interlocked.Exchange(ref _autoDiscoveryThread, Thread.CurrentThread);

                ServerLog.LogMessage("Started");
                {
                    if (MgrSettings.Instance.DiscoveryBroadcast)
                    {
                        broadcastAddress = IpRange.GetBroadcastAddress(settings.IpAddress.ToString(), settings.SubnetMask.ToString());
                        TzDiscoveryClient.SendDiscovery(broadcastAddress, true);
                        CMBrowsingServer.DiscoverUDP(broadcastAddress);

                        foreach (string addr in DAOIPRange.GetBroadcastList())
                        {
                            // The subnet broadcast was already sent above, so a list entry equal
                            // to it, compared without case, is skipped rather than sent twice.
                            if (!broadcastAddress.EqualsIgnoreCase(addr))
                            {
                                TzDiscoveryClient.SendDiscovery(addr, true);
                                CMBrowsingServer.DiscoverUDP(addr);
                            }
                        }
                    }

                    if (MgrSettings.Instance.MulticastDiscovery)
                    {
                        ipList = DAOIPRange.GetIpList();
                        if (ipList != null && ipList.Count > 0)
                        {
                            foreach (string ip in ipList)
                            {
                                // WaitOne(10) checks for Stop and also spaces the queuing by 10
                                // ms, so 200 addresses take at least 2 s to queue.
                                if (_stopEvent.WaitOne(10))
                                    break;

                                ThreadPool.QueueUserWorkItem(new WaitCallback(AutoDiscover_DoWork), ip);
                            }
                        }
                    }

                    ServerLog.LogDebug("Threads still active: " + _autoThreads.Count);
                }

                ServerLog.LogMessage("Done");
            }
            catch (ThreadAbortException tae)
            {
                ServerLog.LogMessage("Aborted");
            }
            catch (Exception exp)
            {
                ServerLog.LogException(exp, false);
            }
            finally
            {
                Interlocked.Exchange(ref _autoDiscoveryThread, null);
                Interlocked.Exchange(ref _timerSync, 0);
            }
        }

        /// <summary>
        /// Manual discovery entry point, which blocks the caller until the sweep ends. It returns
        /// at once if a manual sweep is already running, and cancels a running automatic sweep
        /// before starting.
        /// </summary>
        public void Discover()
        {
            if (_manualDiscoveryTask != null && !_manualDiscoveryTask.IsCompleted)
                return;

            if (_autoDiscoveryTask != null && !_autoDiscoveryTask.IsCompleted && _autoDiscoveryCancellation != null)
                _autoDiscoveryCancellation.Cancel();

            _manualDiscoveryCancellation = new CancellationTokenSource();
            _manualDiscoveryTask = Task.Factory.StartNew(() => DiscoveryTask(_manualDiscoveryCancellation.Token), _manualDiscoveryCancellation.Token);
            _manualDiscoveryTask.ContinueWith(prev => MgrThinClient.Instance.RefreshConsoleClientsView());
            // The caller's thread waits here. Afterwards the task is disposed and the field
            // cleared, so the timer and later calls see no manual sweep in progress.
            _manualDiscoveryTask.Wait();
            _manualDiscoveryTask.Dispose();
            _manualDiscoveryTask = null;
        }

        /// <summary>
        /// Refreshes the given addresses and blocks the caller until the refresh sweep ends. A
        /// newer call cancels the previous refresh sweep's token and takes over the refresh fields.
        /// onlyRefresh is passed to each address worker.
        /// </summary>
        public void Refresh(List<string> ipList, bool onlyRefresh = true)
        {
            Task task = null;
            try
            {
                if (_refreshDiscoveryTask != null && !_refreshDiscoveryTask.IsCompleted && _refreshDiscoveryCancellation != null)
                    _refreshDiscoveryCancellation.Cancel();

                _refreshDiscoveryCancellation = new CancellationTokenSource();
                _refreshDiscoveryTask = task = Task.Factory.StartNew(
                                            () => RefreshTask(ipList, onlyRefresh, _refreshDiscoveryCancellation.Token),
                                            _refreshDiscoveryCancellation.Token);
                task.ContinueWith(prev => MgrThinClient.Instance.RefreshConsoleClientsView());
                task.Wait();
            }
            catch (TaskCanceledException)
            {
                return;
            }
            catch (Exception exp)
            {
                ServerLog.LogException(exp);
            }
            finally
            {
                // Its own task: a newer refresh's task may still run in the field.
                if (task != null)
                {
                    task.Dispose();
                    if (_refreshDiscoveryTask == task)
                        _refreshDiscoveryTask = null;
                }
            }
        }

        /// <summary>
        /// Client-ID form of Refresh. It shares the refresh task and token fields, so a client-ID
        /// refresh cancels an address refresh in progress and the reverse.
        /// </summary>
        public void RefreshClients(List<string> idList, bool onlyRefresh = true)
        {
            Task task = null;
            try
            {
                if (_refreshDiscoveryTask != null && !_refreshDiscoveryTask.IsCompleted && _refreshDiscoveryCancellation != null)
                    _refreshDiscoveryCancellation.Cancel();

                _refreshDiscoveryCancellation = new CancellationTokenSource();
                _refreshDiscoveryTask = task = Task.Factory.StartNew(
                                            () => RefreshClientsTask(idList, onlyRefresh, _refreshDiscoveryCancellation.Token),
                                            _refreshDiscoveryCancellation.Token);
                task.ContinueWith(prev => MgrThinClient.Instance.RefreshConsoleClientsView());
                task.Wait();
            }
            catch (TaskCanceledException)
            {
                return;
            }
            catch (Exception exp)
            {
                ServerLog.LogException(exp);
            }
            finally
            {
                // Its own task: a newer refresh's task may still run in the field.
                if (task != null)
                {
                    task.Dispose();
                    if (_refreshDiscoveryTask == task)
                        _refreshDiscoveryTask = null;
                }
            }
        }

        /// <summary>
        /// Per-address work for an automatic sweep, run on _threadScheduler. Cancellation is
        /// checked before starting and again after a successful ping, so a cancelled sweep stops
        /// sending discovery even to hosts that answered, while a silent host still has its entry
        /// removed.
        /// </summary>
        public void AutoDiscoverTask_DoWork(string ipString, CancellationToken cancelToken)
        {
            try
            {
                if (ipString.IsEmpty())
                {
                    ServerLog.LogWarning("Invalid IP address specified.");
                    return;
                }

                if (cancelToken.IsCancellationRequested)
                {
                    ServerLog.LogDebug(Level.Debug, "{0} The operation was canceled before starting.", ipString);
                    cancelToken.ThrowIfCancellationRequested();
                }

                if (MgrSettings.Instance.ICMPDiscovery)
                {
                    if (PingAddress(ipString))
                    {
                        if (cancelToken.IsCancellationRequested)
                        {
                            if (ServerLog.DebugLogging)
                                ServerLog.LogDebug(Level.Debug, "({0}) The operation was canceled.", ipString);
                            cancelToken.ThrowIfCancellationRequested();
                        }

                        TzDiscoveryClient.SendDiscovery(ipString);
                        if (MgrSettings.Instance.TCPDiscovery)
                            CMBrowsingServer.DiscoverTCP(ipString);
                        else
                            CMBrowsingServer.DiscoverUDP(ipString);
                    }
                    else
                    {
                        AgentConnections.Remove(ipString);
                    }
                }
                else
                {
                    TzDiscoveryClient.SendDiscovery(ipString);
                    if (MgrSettings.Instance.TCPDiscovery)
                        CMBrowsingServer.DiscoverTCP(ipString);
                    else
                        CMBrowsingServer.DiscoverUDP(ipString);
                }
            }
            catch (TaskCanceledException tce)
            {
                ServerLog.LogWarning(tce.Message);
            }
            catch (ThreadAbortException)
            {
                ServerLog.LogWarning("Aborted.");
            }
            catch (Exception exp)
            {
                ServerLog.LogException(exp);
            }
            finally
            {
                Task removedTask = null;
                // Task.CurrentId is this task's ID here, because the method runs as the body of
                // the task the sweep added under that key; the removal happens on each exit,
                // including early returns.
                if (_queuedOrRunningTasks != null) _queuedOrRunningTasks.TryRemove(Task.CurrentId.Value, out removedTask);
            }
        }

        /// <summary>
        /// Per-address work for a manual sweep. It has the same ping rule and cancellation points
        /// as AutoDiscoverTask_DoWork, plus debug logging of polling and of hosts that do not
        /// answer.
        /// </summary>
        public void DiscoverTask_DoWork(string ipString, CancellationToken cancelToken)
        {
            try
            {
                if (ipString.IsEmpty())
                {
                    ServerLog.LogWarning("Invalid IP address specified.");
                    return;
                }

                if (cancelToken.IsCancellationRequested)
                {
                    ServerLog.LogDebug(Level.Debug, "{0} The operation was canceled before starting.", ipString);
                    cancelToken.ThrowIfCancellationRequested();
                }

                ServerLog.LogDebug("Polling '{0}'...", ipString);

                if (MgrSettings.Instance.ICMPDiscovery)
                {
                    if (PingAddress(ipString))
                    {
                        if (cancelToken.IsCancellationRequested)
                        {
                            if (ServerLog.DebugLogging)
                                ServerLog.LogDebug(Level.Debug, "({0}) The operation was canceled.", ipString);
                            cancelToken.ThrowIfCancellationRequested();
                        }

                        TzDiscoveryClient.SendDiscovery(ipString);
                        if (MgrSettings.Instance.TCPDiscovery)
                            CMBrowsingServer.DiscoverTCP(ipString);
                        else
                            CMBrowsingServer.DiscoverUDP(ipString);
                    }
                    else
                    {
                        ServerLog.LogDebug(Level.Debug, "No response from '{0}'.", ipString);
                        AgentConnections.Remove(ipString);
                    }
                }
                else
                {
                    TzDiscoveryClient.SendDiscovery(ipString);
                    if (MgrSettings.Instance.TCPDiscovery)
                        CMBrowsingServer.DiscoverTCP(ipString);
                    else
                        CMBrowsingServer.DiscoverUDP(ipString);
                }
            }
            catch (TaskCanceledException tce)
            {
                ServerLog.LogWarning(tce.Message);
            }
            catch (ThreadAbortException)
            {
                ServerLog.LogWarning("Aborted.");
            }
            catch (Exception exp)
            {
                ServerLog.LogException(exp, false);
            }
            finally
            {
                Task removedTask = null;
                if (_queuedOrRunningTasks != null) _queuedOrRunningTasks.TryRemove(Task.CurrentId.Value, out removedTask);
            }
        }

        /// <summary>
        /// Per-address work for a refresh sweep. The text must parse as an IP address or the worker
        /// logs a warning and stops. A host that answers is handled by agent type as in
        /// Refresh_DoWork, but onlyRefresh decides the registration argument and whether the entry
        /// is marked for refresh.
        /// </summary>
        public void RefreshTask_DoWork(string ipString, bool onlyRefresh, CancellationToken cancelToken)
        {
            IPAddress ipAddress = null;

            try
            {
                if (ipString.IsEmpty())
                {
                    ServerLog.LogWarning("Invalid IP address specified.");
                    return;
                }

                if(!IPAddress.TryParse(ipString, out ipAddress))
                {
                    ServerLog.LogWarning("({0}) Invalid IP address specified.", ipString);
                    return;
                }

                if (cancelToken.IsCancellationRequested)
                {
                    ServerLog.LogDebug(Level.Debug, "{0} The operation was canceled before starting.", ipString);
                    cancelToken.ThrowIfCancellationRequested();
                }

                ServerLog.LogDebug("Polling '{0}'...", ipAddress);

                if (MgrSettings.Instance.ICMPDiscovery)
                {
                    if (PingAddress(ipAddress.ToString()))
                    {
                        if (cancelToken.IsCancellationRequested)
                        {
                            if (ServerLog.DebugLogging)
                                ServerLog.LogDebug(Level.Debug, "({0}) The operation was canceled.", ipString);
                            cancelToken.ThrowIfCancellationRequested();
                        }

                        ConnectionInfo connInfo = null;

                        // The lookup is by address text, so the agent type comes from the live
                        // connection rather than the thin-client store; a host with no connection
                        // gets full discovery.
                        if (null != (connInfo = AgentConnections.GetInfo(ipAddress.ToString())))
                        {
                            if (connInfo.AgentType == AgentType.XTC)
                            {
                                XtcAgentManager.Register(ipAddress, onlyRefresh);
                            }
                            else if (connInfo.AgentType == AgentType.MON)
                            {
                                ObderenAgentManager.Register(ipAddress, onlyRefresh);
                            }
                            else if (connInfo.AgentType != AgentType.BCT)
                            {
                                if (onlyRefresh)
                                    AgentConnections.SetRefresh(ipAddress.ToString());

                                if (MgrSettings.Instance.TCPDiscovery)
                                    CMBrowsingServer.DiscoverTCP(ipAddress.ToString());
                                else
                                    CMBrowsingServer.DiscoverUDP(ipAddress.ToString());
                            }
                        }
                        else
                        {
                            TzDiscoveryClient.SendDiscovery(ipAddress.ToString());
                            if (MgrSettings.Instance.TCPDiscovery)
                                CMBrowsingServer.DiscoverTCP(ipAddress.ToString());
                            else
                                CMBrowsingServer.DiscoverUDP(ipAddress.ToString());
                        }
                    }
                    else
                    {
                        AgentConnections.Remove(ipAddress.ToString());
                    }
                }
                else
                {
                    TzDiscoveryClient.SendDiscovery(ipAddress.ToString());
                    if (MgrSettings.Instance.TCPDiscovery)
                        CMBrowsingServer.DiscoverTCP(ipAddress.ToString());
                    else
                        CMBrowsingServer.DiscoverUDP(ipAddress.ToString());
                }
            }
            catch (TaskCanceledException tce)
            {
                ServerLog.LogWarning(tce.Message);
            }
            catch (ThreadAbortException)
            {
                ServerLog.LogWarning("Aborted.");
            }
            catch (Exception exp)
            {
                ServerLog.LogException(exp);
            }
            finally
            {
                Task removedTask = null;
                if (_queuedOrRunningTasks != null) _queuedOrRunningTasks.TryRemove(Task.CurrentId.Value, out removedTask);
            }
        }

        /// <summary>
        /// Refreshes one thin client by ID on the caller's thread, without cancellation. Relay
        /// clients with onlyRefresh false first get a JSON-RPC 'tcrefresh' request. Otherwise, or
        /// if that request fails, a relay connection is checked directly, and a direct client is
        /// polled at its connection host string or, with no connection, at its LastIP.
        /// </summary>
        public void RefreshClient(string clientId, bool onlyRefresh = true)
        {
            string address = "";
            IPAddress ipAddr = null;

            try
            {
                if (clientId.IsEmpty())
                {
                    ServerLog.LogWarning("Invalid client ID specified.");
                    return;
                }

                ThinClient tc = MgrThinClient.Instance.Get(clientId);
                if (tc == null)
                {
                    ServerLog.LogWarning("Unable to find client entry for '{0}'.", clientId);
                    return;
                }
                
                // The request goes to the relay at the client's endpoint address, or through
                // SendJsonRpcRequestToAll when no endpoint is known. Only a true result ends the
                // method; false falls through to the connection-based refresh below.
                if (tc.UsingWsRelay && !onlyRefresh)
                {
                    if (tc.IpEndPoint != null)
                    {
                        if (MgrJsonRpcServer.Instance.SendJsonRpcRequest(
                                tc.IpEndPoint.Address,
                                "tcrefresh",
                                new Dictionary<string, object>
                                {
                                    { "tcid", tc.Id }
                                }))
                        {
                            return;
                        }
                    }
                    else
                    {
                        if (MgrJsonRpcServer.Instance.SendJsonRpcRequestToAll(
                                "tcrefresh",
                                new Dictionary<string, object>
                                {
                                    { "tcid", tc.Id }
                                }))
                        {
                            return;
                        }
                    }
                }

                ConnectionInfo connInfo = AgentConnections.GetInfo(tc.Id);
                if (connInfo != null)
                {
                    address = connInfo.HostString;
                    // Every path through this block returns. The endpoint counts as reachable when
                    // its port is 0xFFFF or it accepts a TCP connect. A reachable MON agent gets
                    // RefreshWsClient, while XTC, BCT and other types do nothing more. An
                    // unreachable endpoint loses its connection entry.
                    if (connInfo.UsingWsRelay)
                    {
                        if (connInfo.Host.Port == 0xFFFF || IsEndPointListening(connInfo.Host))
                        {
                            if (tc.AgentType == AgentType.MON)
                            {
                                ObderenAgentManager.RefreshWsClient(tc.Id, onlyRefresh);
                            }
                            else if (tc.AgentType == AgentType.XTC)
                            {
                                return;
                            }
                            else if (tc.AgentType == AgentType.BCT)
                            {
                                return;
                            }
                        }
                        else
                        {
                            AgentConnections.Remove(tc.Id);
                        }
                        return;
                    }
                }
                else
                {
                    // A client with no connection entry that is marked as relay-connected has no
                    // address to poll, so nothing is done; a direct client falls back to LastIP.
                    if (tc.UsingWsRelay)
                        return;
                    else
                        address = tc.LastIP;
                }

                // Text that is not a valid IP address, including an empty LastIP, ends the refresh
                // with a warning.
                if (!IPAddress.TryParse(address, out ipAddr))
                {
                    ServerLog.LogWarning("Invalid IP address '{0}'.", address);
                    return;
                }

                ServerLog.LogDebug("Polling '{0}'...", address);

                // After a ping answer, XTC and MON agents register again with onlyRefresh, BCT
                // does nothing, and other types are marked for refresh when onlyRefresh is true
                // and queried again. Without ICMP, full discovery is sent whatever the type.
                if (MgrSettings.Instance.ICMPDiscovery)
                {
                    if (PingAddress(address))
                    {
                        if (tc.AgentType == AgentType.XTC)
                        {
                            XtcAgentManager.Register(ipAddr, onlyRefresh);
                        }
                        else if (tc.AgentType == AgentType.MON)
                        {
                            ObderenAgentManager.Register(ipAddr, onlyRefresh);
                        }
                        else if (tc.AgentType == AgentType.BCT)
                        {
                        }
                        else
                        {
                            if( onlyRefresh)
                                AgentConnections.SetRefresh(address);

                            if (MgrSettings.Instance.TCPDiscovery)
                                CMBrowsingServer.DiscoverTCP(address);
                            else
                                CMBrowsingServer.DiscoverUDP(address);
                        }
                    }
                    else
                    {
                        AgentConnections.Remove(address);
                    }
                }
                else
                {
                    TzDiscoveryClient.SendDiscovery(address);
                    if (MgrSettings.Instance.TCPDiscovery)
                        CMBrowsingServer.DiscoverTCP(address);
                    else
                        CMBrowsingServer.DiscoverUDP(address);
                }
            }
            catch (ThreadAbortException)
            {
                ServerLog.LogWarning("Aborted.");
            }
            catch (Exception exp)
            {
                ServerLog.LogException(exp);
            }
        }

        /// <summary>
        /// Task form of RefreshClient, run by RefreshClientsTask, with cancellation checks. In the
        /// relay branch an XTC agent is checked by opening a connection through XtcAgentManager,
        /// and a null result removes its entry. The finally block removes this task's ID from the
        /// shared set.
        /// </summary>
        public void RefreshClientTask_DoWork(string clientId, bool onlyRefresh, CancellationToken cancelToken)
        {
            string address = "";
            IPAddress ipAddr = null;

            try
            {
                if (clientId.IsEmpty())
                {
                    ServerLog.LogWarning("Invalid client ID specified.");
                    return;
                }

                if (cancelToken.IsCancellationRequested)
                {
                    ServerLog.LogDebug(Level.Debug, "({0}) The operation was canceled before starting.", clientId);
                    cancelToken.ThrowIfCancellationRequested();
                }

                ThinClient tc = MgrThinClient.Instance.Get(clientId);
                if (tc == null)
                {
                    ServerLog.LogWarning("Unable to find client entry for '{0}'.", clientId);
                    return;
                }

                if (tc.UsingWsRelay && !onlyRefresh)
                {
                    if (tc.IpEndPoint != null)
                    {
                        if (MgrJsonRpcServer.Instance.SendJsonRpcRequest(
                                tc.IpEndPoint.Address,
                                "tcrefresh",
                                new Dictionary<string, object>
                                {
                                    { "tcid", tc.Id }
                                }))
                        {
                            return;
                        }
                    }
                    else
                    {
                        if (MgrJsonRpcServer.Instance.SendJsonRpcRequestToAll(
                                "tcrefresh",
                                new Dictionary<string, object>
                                {
                                    { "tcid", tc.Id }
                                }))
                        {
                            return;
                        }
                    }
                }


                ConnectionInfo connInfo = AgentConnections.GetInfo(tc.Id);
                if (connInfo != null)
                {
                    address = connInfo.HostString;
                    if (connInfo.UsingWsRelay)
                    {
                        if (tc.AgentType == AgentType.MON)
                        {
                            ObderenAgentManager.RefreshWsClient(tc.Id, onlyRefresh);
                        }

                        // A host port of 0xFFFF skips the TCP probe. Any other port must accept a
                        // connect, or the connection entry is removed.
                        if (connInfo.Host.Port == 0xFFFF)
                        {
                            if (cancelToken.IsCancellationRequested)
                            {
                                if (ServerLog.DebugLogging)
                                    ServerLog.LogDebug(Level.Debug, "({0}) The operation was canceled.", tc.Id);
                                cancelToken.ThrowIfCancellationRequested();
                            }

                            if (tc.AgentType == AgentType.MON)
                            {
                                ObderenAgentManager.RefreshWsClient(tc.Id, onlyRefresh);
                            }
                            else if (tc.AgentType == AgentType.XTC)
                            {
                                // The using block disposes a connection that opened. Disposing a
                                // null result is a no-op, and only null is treated as unreachable.
                                using (var xtc = XtcAgentManager.OpenConnection(tc.Id))
                                {
                                    if (xtc == null)
                                    {
                                        AgentConnections.Remove(tc.Id);
                                    }
                                }
                            }
                            else if (tc.AgentType == AgentType.BCT)
                            {
                            }
                        }
                        else if (IsEndPointListening(connInfo.Host))
                        {
                            if (cancelToken.IsCancellationRequested)
                            {
                                if (ServerLog.DebugLogging)
                                    ServerLog.LogDebug(Level.Debug, "({0}) The operation was canceled.", tc.Id);
                                cancelToken.ThrowIfCancellationRequested();
                            }

                            if (tc.AgentType != AgentType.MON)
                            {
                                if (tc.AgentType == AgentType.XTC)
                                {
                                    using (var xtc = XtcAgentManager.OpenConnection(tc.Id))
                                    {
                                        if (xtc == null)
                                        {
                                            AgentConnections.Remove(tc.Id);
                                        }
                                    }
                                }
                                else if (tc.AgentType == AgentType.BCT)
                                {
                                }
                            }
                        }
                        else
                        {
                            AgentConnections.Remove(tc.Id);
                        }
                        return;
                    }
                }
                else
                {
                    if (tc.UsingWsRelay)
                        return;
                    else
                        address = tc.LastIP;
                }

                if (!IPAddress.TryParse(address, out ipAddr))
                {
                    ServerLog.LogWarning("Invalid IP address '{0}'.", address);
                    return;
                }

                ServerLog.LogDebug("Polling '{0}'...", address);

                if (MgrSettings.Instance.ICMPDiscovery)
                {
                    if (PingAddress(address))
                    {
                        if (cancelToken.IsCancellationRequested)
                        {
                            if (ServerLog.DebugLogging)
                                ServerLog.LogDebug(Level.Debug, "({0}) The operation was canceled.", tc.Id);
                            cancelToken.ThrowIfCancellationRequested();
                        }

                        if (tc.AgentType == AgentType.XTC)
                        {
                            XtcAgentManager.Register(ipAddr, onlyRefresh);
                        }
                        else if (tc.AgentType == AgentType.MON)
                        {
                            ObderenAgentManager.Register(ipAddr, onlyRefresh);
                        }
                        else if (tc.AgentType == AgentType.BCT)
                        {
                        }
                        else
                        {
                            if (onlyRefresh)
                                AgentConnections.SetRefresh(address);

                            if (MgrSettings.Instance.TCPDiscovery)
                                CMBrowsingServer.DiscoverTCP(address);
                            else
                                CMBrowsingServer.DiscoverUDP(address);
                        }
                    }
                    else
                    {
                        AgentConnections.Remove(address);
                    }
                }
                else
                {
                    TzDiscoveryClient.SendDiscovery(address);
                    if (MgrSettings.Instance.TCPDiscovery)
                        CMBrowsingServer.DiscoverTCP(address);
                    else
                        CMBrowsingServer.DiscoverUDP(address);
                }
            }
            catch (TaskCanceledException tce)
            {
                ServerLog.LogWarning(tce.Message);
            }
            catch (ThreadAbortException tae)
            {
                ServerLog.LogWarning("Aborted.");
            }
            catch (Exception exp)
            {
                ServerLog.LogException(exp);                
            }
            finally
            {
                Task removedTask = null;
                if (_queuedOrRunningTasks != null) _queuedOrRunningTasks.TryRemove(Task.CurrentId.Value, out removedTask);
            }
        }

        /// <summary>
        /// Automatic sweep run as a task by Start and by the timer handler. It must pass the
        /// _timerSync slot and the check for unfinished entries in the shared set. It then sends
        /// broadcast discovery, starts one task per configured address on _threadScheduler, and
        /// waits for them with the sweep token. The finally block sets _timerSync back to 0.
        /// </summary>
        private void AutoDiscoveryTask(CancellationToken cancelToken)
        {
            MgrSettings settings = MgrSettings.Instance;

            List<string> ipList;
            string broadcastAddress = "";

            try
            {
                if (Interlocked.CompareExchange(ref _timerSync, 1, 0) != 0) // Already in this code path, so return
                    return;

                // The task set is shared by the automatic, manual and refresh sweeps, and each
                // worker removes its own entry when it ends. A task cancelled before it started
                // never runs its worker and keeps its entry, but is completed. Any entry not yet
                // completed means an earlier sweep is queued or running, so this pass is skipped
                // rather than clearing entries that another sweep is still waiting on.
                if (_queuedOrRunningTasks != null && _queuedOrRunningTasks.Values.Any(t => !t.IsCompleted))
                {
                    ServerLog.LogDebug("Tasks previously queued or running: " + _queuedOrRunningTasks.Count);
                    return;
                }

                // A token cancelled before work begins throws OperationCanceledException, which
                // the handler below logs as a warning.
                if (cancelToken.IsCancellationRequested)
                {
                    ServerLog.LogDebug(Level.Debug, "The operation was canceled before starting.");
                    cancelToken.ThrowIfCancellationRequested();
                }

                ServerLog.LogMessage("Started");
                {
                    if (MgrSettings.Instance.DiscoveryBroadcast)
                    {
                        broadcastAddress = IpRange.GetBroadcastAddress(settings.IpAddress.ToString(), settings.SubnetMask.ToString());
                        TzDiscoveryClient.SendDiscovery(broadcastAddress, true);
                        CMBrowsingServer.DiscoverUDP(broadcastAddress);

                        foreach (string addr in DAOIPRange.GetBroadcastList())
                        {
                            if (!broadcastAddress.EqualsIgnoreCase(addr))
                            {
                                TzDiscoveryClient.SendDiscovery(addr, true);
                                CMBrowsingServer.DiscoverUDP(addr);
                            }
                        }
                    }

                    // Checked again after broadcasting, so a sweep cancelled during broadcast
                    // starts no per-address tasks.
                    if (cancelToken.IsCancellationRequested)
                    {
                        ServerLog.LogDebug(Level.Debug, "The operation was canceled.");
                        cancelToken.ThrowIfCancellationRequested();
                    }

                    if (MgrSettings.Instance.MulticastDiscovery)
                    {
                        ipList = DAOIPRange.GetIpList();
                        if (ipList != null && ipList.Count > 0)
                        {
                            // The set is cleared before new tasks are added, so the WaitAll below
                            // covers only this sweep. The guard above has already made sure that
                            // each entry left from earlier sweeps was completed.
                            if (_queuedOrRunningTasks == null)
                                _queuedOrRunningTasks = new ConcurrentDictionary<int, Task>();
                            else
                                _queuedOrRunningTasks.Clear();

                            foreach (string ip in ipList)
                            {
                                // The tasks are queued on the scheduler built with POOL_SIZE.
                                // Passing the sweep token also cancels tasks that have not started
                                // yet, so they end without running their worker.
                                Task discoveryTask = Task.Factory.StartNew(
                                                        () => AutoDiscoverTask_DoWork(ip, cancelToken),
                                                        cancelToken,
                                                        TaskCreationOptions.PreferFairness,
                                                        _threadScheduler);
                                _queuedOrRunningTasks.TryAdd(discoveryTask.Id, discoveryTask);
                            }
                        }
                    }

                    // When multicast is off or the list is empty, WaitAll sees only completed
                    // leftovers and returns at once. On cancellation, WaitAll throws
                    // OperationCanceledException, which is logged as a warning below.
                    ServerLog.LogDebug("Tasks queued or running: " + _queuedOrRunningTasks.Count);
                    Task.WaitAll(_queuedOrRunningTasks.Values.ToArray<Task>(), cancelToken);

                    if (cancelToken.IsCancellationRequested)
                    {
                        ServerLog.LogDebug(Level.Debug, "The operation was canceled.");
                        cancelToken.ThrowIfCancellationRequested();
                    }
                    ServerLog.LogMessage("Done");
                }
            }
            catch (OperationCanceledException oc)
            {
                ServerLog.LogWarning(oc.Message);
            }
            catch (ThreadAbortException)
            {
                ServerLog.LogMessage("Aborted");
            }
            catch (Exception exp)
            {
                ServerLog.LogException(exp);
            }
            finally
            {
                Interlocked.Exchange(ref _timerSync, 0);
            }
        }

        /// <summary>
        /// Manual sweep run as a task by Discover. It first sends 'tcrefreshall' through
        /// SendJsonRpcRequestToAll. It then sends broadcast discovery, starts one default-scheduler
        /// task per configured address, and waits for them with the sweep token. Unlike the
        /// automatic sweep it takes no _timerSync slot.
        /// </summary>
        private void DiscoveryTask(CancellationToken cancelToken)
       {
            MgrSettings settings = MgrSettings.Instance;

            try
            {
                if (cancelToken.IsCancellationRequested)
                {
                    ServerLog.LogDebug(Level.Debug, "The operation was canceled before starting.");
                    cancelToken.ThrowIfCancellationRequested();
                }

                ServerLog.LogMessage("Started");
                {
                    MgrJsonRpcServer.Instance.SendJsonRpcRequestToAll("tcrefreshall", null);

                    if (MgrSettings.Instance.DiscoveryBroadcast)
                    {
                        string broadcastAddress = IpRange.GetBroadcastAddress(settings.IpAddress.ToString(), settings.SubnetMask.ToString());
                        TzDiscoveryClient.SendDiscovery(broadcastAddress, true);
                        CMBrowsingServer.DiscoverUDP(broadcastAddress);

                        foreach (string addr in DAOIPRange.GetBroadcastList())
                        {
                            TzDiscoveryClient.SendDiscovery(addr, true);
                            CMBrowsingServer.DiscoverUDP(addr);
                        }
                    }

                    if (cancelToken.IsCancellationRequested)
                    {
                        ServerLog.LogDebug(Level.Debug, "The operation was canceled.");
                        cancelToken.ThrowIfCancellationRequested();
                    }

                    if (MgrSettings.Instance.MulticastDiscovery)
                    {
                        List<string> ipList = DAOIPRange.GetIpList();
                        if (ipList != null && ipList.Count > 0)
                        {
                            // Clearing drops earlier sweeps' entries, so the WaitAll below waits
                            // on the tasks started by this sweep and on whatever other sweeps add
                            // meanwhile.
                            if (_queuedOrRunningTasks == null)
                                _queuedOrRunningTasks = new ConcurrentDictionary<int, Task>();
                            else
                                _queuedOrRunningTasks.Clear();

                            foreach (string ip in ipList)
                            {
                                Task discoveryTask = Task.Factory.StartNew(() => DiscoverTask_DoWork(ip, cancelToken), cancelToken);
                                _queuedOrRunningTasks.TryAdd(discoveryTask.Id, discoveryTask);
                            }
                        }
                    }

                    ServerLog.LogDebug("Tasks queued or running: " + _queuedOrRunningTasks.Count);
                    // On cancellation, WaitAll throws OperationCanceledException, which this
                    // method logs through the general exception handler rather than as a warning.
                    Task.WaitAll(_queuedOrRunningTasks.Values.ToArray<Task>(), cancelToken);

                    if (cancelToken.IsCancellationRequested)
                    {
                        ServerLog.LogDebug(Level.Debug, "The operation was canceled.");
                        cancelToken.ThrowIfCancellationRequested();
                    }
                    ServerLog.LogMessage("Done");
                }
            }
            catch (ThreadAbortException)
            {
                ServerLog.LogMessage("Aborted");
            }
            catch (Exception exp)
            {
                ServerLog.LogException(exp, false);
            }
        }

        /// <summary>
        /// Refresh sweep run as a task by Refresh. It starts one default-scheduler task per
        /// address, each running RefreshTask_DoWork with onlyRefresh, then waits for them under the
        /// token. A null or empty list leaves the set untouched, and only its existing entries are
        /// waited on.
        /// </summary>
        private void RefreshTask(List<string> ipList, bool onlyRefresh, CancellationToken cancelToken)
        {
            try
            {
                if (cancelToken.IsCancellationRequested)
                {
                    ServerLog.LogDebug(Level.Debug, "The operation was canceled before starting.");
                    cancelToken.ThrowIfCancellationRequested();
                }

                ServerLog.LogMessage("Started");
                if (ipList != null && ipList.Count > 0)
                {
                    if (_queuedOrRunningTasks == null)
                        _queuedOrRunningTasks = new ConcurrentDictionary<int, Task>();
                    else
                        _queuedOrRunningTasks.Clear();

                    foreach (string ip in ipList)
                    {
                        // Passing the token to StartNew means a refresh cancelled before a task
                        // starts leaves that task cancelled without running its worker.
                        Task refreshTask = Task.Factory.StartNew(() => RefreshTask_DoWork(ip, onlyRefresh, cancelToken), cancelToken);
                        _queuedOrRunningTasks.TryAdd(refreshTask.Id, refreshTask);
                    }
                }

                ServerLog.LogDebug("Tasks queued or running: " + _queuedOrRunningTasks.Count);
                Task.WaitAll(_queuedOrRunningTasks.Values.ToArray<Task>(), cancelToken);

                if (cancelToken.IsCancellationRequested)
                {
                    ServerLog.LogDebug(Level.Debug, "The operation was canceled.");
                    cancelToken.ThrowIfCancellationRequested();
                }
                ServerLog.LogMessage("Done");
            }
            catch (ThreadAbortException)
            {
                ServerLog.LogMessage("Aborted");
            }
            catch (Exception exp)
            {
                ServerLog.LogException(exp, false);
            }
        }

        /// <summary>
        /// Client-ID counterpart of RefreshTask. Empty IDs are filtered out, queuing stops as soon
        /// as the token is cancelled, and each ID runs RefreshClientTask_DoWork.
        /// </summary>
        private void RefreshClientsTask(List<string> idList, bool onlyRefresh, CancellationToken cancelToken)
        {
            try
            {
                if (cancelToken.IsCancellationRequested)
                {
                    ServerLog.LogDebug(Level.Debug, "The operation was canceled before starting.");
                    cancelToken.ThrowIfCancellationRequested();
                }

                ServerLog.LogMessage("Started");
                if (idList != null && idList.Count > 0)
                {
                    if (_queuedOrRunningTasks == null)
                        _queuedOrRunningTasks = new ConcurrentDictionary<int, Task>();
                    else
                        _queuedOrRunningTasks.Clear();

                    foreach(string id in idList.Where(id => !id.IsEmpty()))
                    {
                        if (cancelToken.IsCancellationRequested)
                            break;

                        Task refreshTask = Task.Factory.StartNew(() => RefreshClientTask_DoWork(id, onlyRefresh, cancelToken), cancelToken);
                        _queuedOrRunningTasks.TryAdd(refreshTask.Id, refreshTask);
                    }
                }

                ServerLog.LogDebug("Tasks queued or running: " + _queuedOrRunningTasks.Count);
                Task.WaitAll(_queuedOrRunningTasks.Values.ToArray<Task>(), cancelToken);

                if (cancelToken.IsCancellationRequested)
                {
                    ServerLog.LogDebug(Level.Debug, "The operation was canceled.");
                    cancelToken.ThrowIfCancellationRequested();
                }
                ServerLog.LogMessage("Done");
            }
            catch (ThreadAbortException)
            {
                ServerLog.LogMessage("Aborted");
            }
            catch (Exception exp)
            {
                ServerLog.LogException(exp, false);
            }
        }

        #endregion

        #region Discover Agent

        /// <summary>
        /// Registers an XTC host synchronously on the caller's thread unless ExcludeXtc is set, so
        /// the caller blocks for as long as the connect loop runs.
        /// </summary>
        public static void RegisterXpHost(string address)
        {
            if (!MgrSettings.Instance.ExcludeXtc)
                RegisterXpHost_DoWork(address);
        }

        /// <summary>
        /// Waits for an XTC agent at the address to accept a connection, then registers it. Text
        /// that parses as an endpoint uses that endpoint; otherwise it must be a plain IP address,
        /// reached on XtcRemoting.DEFAULT_AGENT_PORT. Each round pings first, so a silent host ends
        /// the wait without registering.
        /// </summary>
        private static void RegisterXpHost_DoWork(object param)
        {
            string address = param as string;
            IPAddress ipAddr = null;

            if (address.IsEmpty())
                return;

            try
            {
                IPEndPoint ipEp = address.ParseIPEndPoint();
                if (ipEp != null)
                {
                    using (XtcRemoting frcRemoting = new XtcRemoting(ipEp, 0))
                    {
                        // DEFAULT_OFFLINE_TIMEOUT is an attempt count here: up to 120 rounds of
                        // ping, connect and a 1 s sleep. An agent that answers pings but never
                        // listens keeps the caller busy for at least 120 s. Each failed connect
                        // removes any connection entry for the address.
                        for (int i = 0; i < DEFAULT_OFFLINE_TIMEOUT; ++i)
                        {
                            if (!PingAddress(ipEp.Address))
                                break;

                            // The probe connection is closed before registering. Registration
                            // passes false, whereas the refresh paths can pass true.
                            if (frcRemoting.Connect())
                            {
                                ServerLog.LogDebug("({0}, {1}) Agent is listening.", frcRemoting.Name, frcRemoting.IPEndPoint.ToSimpleString());
                                frcRemoting.Close();
                                XtcAgentManager.Register(address, false);
                                break;
                            }
                            else
                            {
                                Thread.Sleep(1000);
                                ServerLog.LogDebug("({0}) Agent is not listening yet.", address);
                                AgentConnections.Remove(address);
                            }
                        }
                    }
                }
                else
                {
                    // This branch registers through the IPAddress overload, while the endpoint
                    // branch above passes the original text.
                    if (!IPAddress.TryParse(address, out ipAddr))
                        return;

                    using (XtcRemoting frcRemoting = new XtcRemoting(address, XtcRemoting.DEFAULT_AGENT_PORT, 0))
                    {
                        for (int i = 0; i < DEFAULT_OFFLINE_TIMEOUT; ++i)
                        {
                            if (!PingAddress(address))
                                break;

                            if (frcRemoting.Connect())
                            {
                                ServerLog.LogDebug("({0}, {1}) Agent is listening.", frcRemoting.Name, frcRemoting.Address);
                                frcRemoting.Close();
                                XtcAgentManager.Register(ipAddr, false);
                                break;
                            }
                            else
                            {
                                Thread.Sleep(1000);
                                ServerLog.LogDebug("({0}) Agent is not listening yet.", address);
                                AgentConnections.Remove(address);
                            }
                        }
                    }
                }
            }
            catch (Exception exp)
            {
                ServerLog.LogException(exp);
            }
        }

        /// <summary>
        /// Registers the host and product with CMAgentManager first, then calls NotifyUpdate on the
        /// thin-client manager, both on the caller's thread.
        /// </summary>
        public static void RegisterNxc(IPAddress host, CMProduct product)
        {
            CMAgentManager.Register(host, product);
            MgrThinClient.Instance.NotifyUpdate();

        }
        #endregion
    }
}
