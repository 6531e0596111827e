using WebSocketSharp.Server;

namespace Brimelio.Manager.Server.JsonRpc
{
    /// <summary>
    /// The WebSocket server of the manager's JSON-RPC endpoint (plain or TLS).
    /// </summary>
    public class MgrWebSocketServer : WebSocketServer
    {
        public MgrWebSocketServer(int port, bool secure)
            : base(port, secure)
        {
        }
    }
}
