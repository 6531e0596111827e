// Stand-in for the three rpcrt4.dll management calls MgrRpcServer makes (Windows RPC runtime),
// acting on the RpcListener stand-in of this process. Return codes as the runtime's:
// RPC_S_OK = 0, RPC_S_NOT_LISTENING = 1715.
using System;

namespace Brimelio.Manager.XtcServer
{
    public static class Rpcrt4
    {
        const int RPC_S_OK = 0;
        const int RPC_S_NOT_LISTENING = 1715;

        /// <summary>The listener of this process while it listens.</summary>
        internal static RpcListener Listening { get; set; }

        public static int RpcMgmtIsServerListening(IntPtr binding)
        {
            return Listening != null ? RPC_S_OK : RPC_S_NOT_LISTENING;
        }

        public static int RpcMgmtStopServerListening(IntPtr binding)
        {
            RpcListener listener = Listening;
            if (listener == null) return RPC_S_NOT_LISTENING;
            listener.StopListening();
            return RPC_S_OK;
        }

        public static int RpcServerUnregisterIf(IntPtr ifSpec, IntPtr mgrTypeUuid, uint waitForCallsToComplete)
        {
            return RPC_S_OK;
        }
    }
}
