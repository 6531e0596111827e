using System;
using System.Linq;
using System.IO;
using Microsoft.Win32;
using System.Reflection;
using System.Runtime.InteropServices;
using Brimelio.Manager.Client;
using Brimelio.Manager.Logging;
using Brimelio.Manager.Settings;

using System.Threading;
using System.Net.NetworkInformation;


namespace Brimelio.Manager.XtcServer
    {
    /// <summary>
    /// Starts and stops the RPC listener thread and fans client machine events out to every loaded
    /// plugin. Settings and the loader are static, so all instances share them.
    /// </summary>
    public class MgrRpcServer : IDisposable
        {
        static public uint g_dwMgrId          = 0;
        static public int g_iRpcServerPort    = 0;
        static public int g_iAgentRpcPort     = 0;
        /// <summary>
        /// Milliseconds; stays at 60000 only until GetMgrRegSettings overwrites it from stored
        /// settings.
        /// </summary>
        static public int g_iRpcTimeout       = 60000;
        string _pluginsPath;
        RpcListener _rpcListener;
        Thread _rpcThread;

        /// <summary>
        /// Windows RPC status codes returned by RpcMgmtIsServerListening, used to tell whether this
        /// process is already listening.
        /// </summary>
        const int RPC_S_ALREADY_LISTENING   = 1713;
        const int RPC_S_NOT_LISTENING       = 1715;
        /// <summary>
        /// Fallback listener port, used only when reading stored settings throws.
        /// </summary>
        const int RPC_SERVERPORT            = 52511;


        /// <summary>
        /// Static so the static event handlers can reach the plugins; each new MgrRpcServer
        /// replaces it, and the handlers throw if no instance was ever constructed.
        /// </summary>
        static public XtcPluginLoader _loader       = null;


        /// <summary>
        /// A zero binding handle makes the RPC management calls act on this process's own server.
        /// </summary>
        static int RpcMgmtIsServerListening(IntPtr Binding) => Rpcrt4.RpcMgmtIsServerListening(Binding);

        static int RpcMgmtStopServerListening(IntPtr Binding) => Rpcrt4.RpcMgmtStopServerListening(Binding);

        static int RpcServerUnregisterIf(IntPtr IfSpec, IntPtr MgrTypeUuid, uint WaitForCallsToComplete) => Rpcrt4.RpcServerUnregisterIf(IfSpec, MgrTypeUuid, WaitForCallsToComplete);


        public MgrRpcServer()
            {
            // Must run before the loader is built and before Start, because Start reads
            // g_iRpcServerPort.
            GetMgrRegSettings();
            string path = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "plugins");
            _pluginsPath = path;
            // Only files matching *_plg.dll in the plugins folder beside this assembly are loaded.
            _loader = new XtcPluginLoader(path, "*_plg.dll");
            }


        void thread_Started()
            {
            Stop();
            }


        void thread_Finished()
            {
            Stop();
            }



        /// <summary>Start MgrRpcServer listener.</summary>
        /// <returns>True if the thread was successfully created and started,
        /// or if the thread was already running.  False if any failures occurred.</returns>
        public bool Start()
            {
            // Listening state is asked of the RPC runtime for the whole process, not of this
            // object, so a listener started elsewhere in the process also counts as running.
            if (0 == RpcMgmtIsServerListening(IntPtr.Zero))  // RPC_S_OK means listening
                {
                ServerLog.LogWarning("MgrRpcServer is already running.");
                return true;
                }

            _rpcListener = new RpcListener(g_iRpcServerPort);
	        ThreadStart threadstart = new ThreadStart(_rpcListener.Listen);
            _rpcThread = new Thread(threadstart);
            _rpcThread.Start();
            // IsAlive is read right after Start, so this reports whether the thread launched, not
            // whether Listen succeeded.
            return _rpcThread.IsAlive;
            }


        /// <summary>Stop MgrRpcServer listener.</summary>
        /// <returns>True if the server was not listening, or if it was listening
        /// and the thread abort invoked and thread eventually died. False if any failures occurred.</returns>
        public bool Stop()
            {
            // Returns true without touching the listener if this instance never started a thread
            // (_rpcThread is still null), or if nothing is listening.
            if (null == _rpcThread || RPC_S_NOT_LISTENING == RpcMgmtIsServerListening(IntPtr.Zero))
                {
                return true;
                }
            // Stopping the listen makes the blocking Listen call return, so the thread can end on
            // its own in the Join below.
            int ReturnStatus = RpcMgmtStopServerListening(IntPtr.Zero);
            if (0 != ReturnStatus)  // OK, RPC_S_OK
                {
                ServerLog.LogError("Failed to stop MgrRpcServer. (Error: {0})", ReturnStatus);
                return false;
                }

            // If RpcServerUnregisterIf is not called, the MgrRpcServer name that was previously registered with
            // this process will still be registered the next time the MgrService is started.  This followed
            // by the call to RpcListener.Listen in the MgrRpcServers Start funtion will result in the second Listen
            // being already registered under the same name as the first, and since the first Listen wasn't unregistered
            // before the second was began, both Listen threads will be waiting for the same protocol sequence and
            // endpoint mapper database entry.  If the MgrService is stopped and started multiple times, there
            // could be multiple endpoint mapper database entries waiting for a request.
            ReturnStatus = RpcServerUnregisterIf(IntPtr.Zero, IntPtr.Zero, 0);
            // Any failure here returns false before the thread is joined, leaving it running.
            if (0 != ReturnStatus)  // OK, RPC_S_OK
                {
                ServerLog.LogError("Failed to unregister MgrRpcServer Interface. (Error: {0})", ReturnStatus);
                return false;
                }

            ServerLog.LogMessage("MgrRpcServer stopped and unregistered successfully.");

            // Waits up to 1.5 seconds for Listen to return before falling back to Abort.
            _rpcThread.Join(1500);   
            if (_rpcThread.IsAlive)
                {
                _rpcThread.Abort();  // Ok, we waited for it to quit and it did not so we abort it.
                // Although this isn't generally recommended, we could use Listen to change a boolean
                // that would provide a more gentle exit, for example.
                // http://msdn.microsoft.com/en-us/library/as0h7b0b(v=VS.90).aspx
                }
            return true;
            }


        /// <summary>Used to retrieve registry settings from the HKLM\Software\Brimelio\XpProps key . </summary>
        /// <returns>True if success, false if failure with g_iRpcServerPort set to RPC_SERVERPORT.
        /// The following variables are set:
        /// g_dwMgrId, g_iRpcServerPort, g_iAgentRpcPort, g_iRpcTimeout.</returns>
        public static bool GetMgrRegSettings()
            {
            // If any setting read throws, the values already assigned before the failure are kept;
            // only the id and server port are reset.
            Exception ex = null;
            try
                {
                g_dwMgrId = (uint)MgrSettings.Instance.Id;
                g_iRpcServerPort = MgrSettings.Instance.MgrRpcPort;
                g_iAgentRpcPort = MgrSettings.Instance.AgentRpcPort;
                g_iRpcTimeout = MgrSettings.Instance.AgentRpcTimeout;
                }

            catch (Exception e)
                {
                ex = e;
                ServerLog.LogException(ex, true, "Error occurred retrieving MgrRpcServer registry settings.");
                g_dwMgrId = 0;
                // g_iAgentRpcPort and g_iRpcTimeout are not reset here and keep their earlier
                // values.
                g_iRpcServerPort = RPC_SERVERPORT;
                return false;
                }

            return true;
            }


        public static void ProcessStartup(string host)
        {
            // The host is registered with the remoting service before the plugins see the startup
            // event.
            RemotingClient.Instance.ThinClient_RegisterXpHost(host);

            // A plugin that throws stops the loop, so later plugins miss the event and the
            // exception reaches the caller.
            IXtcSrvPlugin[] plugins = _loader.GetPlugins();
            for (int i = 0; i < plugins.Length; i++)
            {
                plugins[i].ProcessStartup(host);
            }
        }

        public static void ProcessLogon(string host)
        {
            IXtcSrvPlugin[] plugins = _loader.GetPlugins();
            for (int i = 0; i < plugins.Length; i++)
            {
                plugins[i].ProcessLogon(host);
            }
        }

        public static void ProcessLogoff(string host)
        {
            IXtcSrvPlugin[] plugins = _loader.GetPlugins();
            for (int i = 0; i < plugins.Length; i++)
            {
                plugins[i].ProcessLogoff(host);
            }
        }

        public static void ProcessShutdown(string host)
        {
            IXtcSrvPlugin[] plugins = _loader.GetPlugins();
            for (int i = 0; i < plugins.Length; i++)
            {
                plugins[i].ProcessShutdown(host);
            }
            // The host's address is removed only after every plugin has handled the shutdown, and
            // is skipped if a plugin throws.
            RemotingClient.Instance.IpAddress_Remove(host);
        }





        public static void PushConfig(string host)
        {
            IXtcSrvPlugin[] plugins = _loader.GetPlugins();
            for (int i = 0; i < plugins.Length; i++)
            {
                plugins[i].PushConfig(host);
            }
        }

        public static void PullConfig(string host)
        {
            IXtcSrvPlugin[] plugins = _loader.GetPlugins();
            for (int i = 0; i < plugins.Length; i++)
            {
                plugins[i].PullConfig(host);
            }
        }

        public static void RegisterClient(string host)
        {
            IXtcSrvPlugin[] plugins = _loader.GetPlugins();
            for (int i = 0; i < plugins.Length; i++)
            {
                plugins[i].RegisterClient(host);
            }
        }




        #region IDisposable Members

        /// <summary>Finalize MgrRpcServer if the derived object fails to.</summary>
        ~MgrRpcServer() { Stop(); }


        /// <summary>Stop MgrRpcServer (This dispose will not be called if a entrant exception is thrown.)</summary>
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose(bool bDisposing)
            {
            // Both branches stop the listener, so the finalizer and Dispose act the same way.
            if (bDisposing)
                {
                Stop();
                }
            else
                {
                Stop();
                }
            }


        /// <summary>Dispose MgrRpcServer.</summary>
        public void Dispose()
            {
            Dispose(true);
            // Stop has already run, so the finalizer must not run it again.
            GC.SuppressFinalize(this);
            }

        #endregion
        }
    }
