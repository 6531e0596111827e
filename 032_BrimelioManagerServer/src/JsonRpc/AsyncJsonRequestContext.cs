/*
 * Pairs an outgoing JSON-RPC request with the callback to run when its response arrives, plus an
 * opaque state object for the caller. The receiving side finds this context by response ID and
 * calls HandleResponse. That stores the response and then runs the handler on a thread-pool task,
 * so the handler always sees Response already set.
 */
using System;
using System.Linq;
using System.Threading.Tasks;

using Brimelio.Manager.Server.JsonRpc.Lib;

namespace Brimelio.Manager.Server.JsonRpc
{
    /// <summary>
    /// HandleResponse() handles whenever receiving response from the agent that we just sent
    /// 
    /// here is the life cycle of the usage
    /// * create with JsonRequest
    /// * put this object to the Client's IOPC21Client.AsyncJsonRequests queue or such queue
    /// * Websocket or IOPC21Client OnMessage receives response and calls this.HandleResponse
    /// * webSocketBehavior.Context.WebSocket.Send(request) to writes the request (need to define which is the Client) this.Request
    /// * wait for the response to come back
    /// * Behavior.OnMessage handles response, and calls this.HandleResponse
    /// * Behavior.OnMessage calls to removes from the AsyncJsonRequest queue
    /// * HandleResponse calls respectively ResponseHandler to handle the response
    /// </summary>
    public class AsyncJsonRequestContext
    {
        // JSON-RPC request
        public JsonRequest Request { get; protected set; }

        // JSON-RPC response
        public JsonResponse Response { get; set; }

        // JSON-RPC response handler
        public Action<AsyncJsonRequestContext> ResponseHandler { get; set; }

        // state to keep
        public Object State { get; set; }

        /// <summary>
        /// Request is set only here, since its setter is protected. The handler and state may be
        /// null; with no handler, HandleResponse only records the response.
        /// </summary>
        public AsyncJsonRequestContext(JsonRequest request, Action<AsyncJsonRequestContext> handlerAction, Object state = null)
        {
            this.Request = request;
            this.ResponseHandler = handlerAction;
            this.State = state;
        }

        /// <summary>
        /// Handle the response save for further tracking, then call ResponseHandle for response processing
        /// </summary>
        /// <param name="response"></param>
        public void HandleResponse(JsonResponse response)
        {
            // Stored before the handler is scheduled, because the handler gets this context rather
            // than the response and reads it from here.
            this.Response = response;

            if (this.ResponseHandler != null)
            {
                // Scheduled rather than called inline, so HandleResponse returns to the socket
                // message loop at once. The handler runs later on a pool thread, and anything it
                // throws stays inside that task.
                Task.Factory.StartNew(() => { this.ResponseHandler(this); });
            }
        }
    }
}
