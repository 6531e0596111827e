/*
 * Handles each agent web socket on the JSON-RPC path. The origin check authenticates the
 * connection, and open and close register and unregister the session with the server. Each message
 * is sorted as either an incoming request or a response to one the server sent. Requests go to the
 * processor, which replies through HandleRpcResult on the same socket, while responses are matched
 * by ID to waiting request contexts. The endpoint captured during the origin check is reused by
 * every later handler and log line.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;

using WebSocketSharp;
using WebSocketSharp.Net;
using WebSocketSharp.Net.WebSockets;
using WebSocketSharp.Server;

using Brimelio.Manager.Logging;
using Brimelio.Manager.Server.JsonRpc.Lib;
using Brimelio.Manager.Settings;

namespace Brimelio.Manager.Server.JsonRpc
{
    public class MgrWebSocketBehavior : WebSocketBehavior
    {
        /// <summary>
        /// Also stripped from the request path to leave the authorization code.
        /// </summary>
        public const string PATH = "/mgr_json_rpc_service";
        protected MgrJsonRpcServer mgrJsonRpcServer = null;

        protected System.Net.IPEndPoint clientEndPoint = null;
        public string ClientEndPoint
        {
            get
            {
                if (clientEndPoint == null) return "";

                return clientEndPoint.ToString();
            }
        }

        protected string authCode = "";

        /// <summary>
        /// Read once when the type loads, so a later change to the setting is not seen.
        /// </summary>
        private static readonly Guid _RelayAuthorizationGuid = MgrSettings.Instance.WsRelayCode;

        /// <summary>
        /// example:
        /// { "jsonrpc" : "2.0", "method": "fwfilecomplete", "params": ["a", "b", "c"] }
        /// </summary>
        private static readonly Regex JsonRpcPrefixRegEx =
            new Regex(@"^\{[ \t]*['""]jsonrpc['""]:[ \t]*['""]2\.0['""],[ \t]*(?<body>.+)\}$");

        public MgrWebSocketBehavior() : base()
        {
            // Hooks the origin check into the handshake, which is where clientEndPoint and
            // authCode get their values.
            this.OriginValidator = ValidateOrigin;
        }

        public MgrWebSocketBehavior(MgrJsonRpcServer server)
            : this()
        {
            this.mgrJsonRpcServer = server;
        }

        /// <summary>
        /// check whether the websocket connection is authorized
        /// </summary>
        /// <param name="origin"></param>
        /// <returns></returns>
        private bool ValidateOrigin(string origin)
        {
            // get the IP endpoint at this moment
            // and remind it so that following actions could utilize it
            this.clientEndPoint = this.Context.UserEndPoint;

            // get the connection authorization code
            this.authCode = this.Context.RequestUri.AbsolutePath.Replace(PATH, "").Trim('/');

            // quit on invalid or unauthorized code
            if (String.IsNullOrWhiteSpace(this.authCode) ||
                !this.authCode.Equals(_RelayAuthorizationGuid.ToString(), StringComparison.OrdinalIgnoreCase))
            {
                // The code is the path left after removing PATH and trimming slashes, e.g.
                // "/mgr_json_rpc_service/abc/" gives "abc". It must equal the configured GUID
                // string, ignoring case. Returning false rejects the handshake, so OnOpen never
                // runs for this socket.
                ServerLog.LogWarning("[{0}] Unauthorized WebSocket connection attempt.", this.clientEndPoint);
                return false;
            }

            return true;
        }

        /// <summary>
        /// client connected from the websocket connection
        /// </summary>
        protected override void OnOpen()
        {
            ServerLog.LogMessage("[{0}] Client WebSocket connected", this.clientEndPoint);

            if (this.mgrJsonRpcServer != null)
            {
                // Keyed by the endpoint captured in the origin check; OnClose unregisters with the
                // same key.
                this.mgrJsonRpcServer.RegisterWebSocketSession(this.clientEndPoint, this.Context);
            }

            base.OnOpen();
        }

        protected void HandleRpcResult(IAsyncResult ar)
        {
            // Sends the processor's serialized result back over the socket the request arrived on.
            string result = ((JsonRpcStateAsync)ar).Result;
            this.Context.WebSocket.Send(result);
        }

        /// <summary>
        /// notification of incoming message from the websocket connection
        /// </summary>
        /// <param name="e"></param>
        protected override void OnMessage(MessageEventArgs e)
        {
            base.OnMessage(e);

            ServerLog.LogDebug("[{0}]: {1}", this.clientEndPoint, e.Data);

            // take JSON-RPC request and process
            if (JsonRequest.IsValidRequest(e.Data))
            {
                // Carries the trimmed request and this socket context, so the result callback can
                // answer on this connection.
                JsonRpcStateAsync ar = new JsonRpcStateAsync(HandleRpcResult,this.Context) { JsonRpc = e.Data.Trim() };
                JsonRpcProcessor.Process(ar, this.Context);
            }
            // take JSON-RPC response and match to the processing thread
            else if (JsonResponse.IsValidResponse(e.Data))
            {
                JsonResponse[] rpcResponses = null;
                // Each response in a parsed batch is handled on its own; one with no waiting
                // context is ignored, and unparsable text is dropped.
                if (JsonResponse.TryParse(e.Data, out rpcResponses))
                {
                    if (this.mgrJsonRpcServer != null)
                    {
                        foreach (var resp in rpcResponses)
                        {
                            // find any request context that waits for the response with same ID
                            var requestCtx = this.mgrJsonRpcServer.GetAsyncJsonRequestContext(resp.Id);
                            if (requestCtx != null)
                            {
                                // The context's handler runs on its own task, so this loop does
                                // not wait for it.
                                requestCtx.HandleResponse(resp);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// on error from the websocket connection
        /// </summary>
        /// <param name="e"></param>
        protected override void OnError(WebSocketSharp.ErrorEventArgs e)
        {
            base.OnError(e);

            ServerLog.LogException(e.Exception, true, "[{0}] Client WebSocket error", this.clientEndPoint);
        }

        /// <summary>
        /// on close from the websocket connection
        /// </summary>
        /// <param name="e"></param>
        protected override void OnClose(CloseEventArgs e)
        {
            if (this.mgrJsonRpcServer != null)
            {
                // Unregistered under the same endpoint key used in OnOpen, before the base close
                // handling runs.
                this.mgrJsonRpcServer.UnregisterWebSocketSession(this.clientEndPoint);
            }

            base.OnClose(e);

            ServerLog.LogMessage("[{0}] Client WebSocket closed", this.clientEndPoint);
        }
    }
}
