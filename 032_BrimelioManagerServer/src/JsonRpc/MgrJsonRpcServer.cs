/*
 * Hosts a WebSocket server that exchanges JSON-RPC messages with connected peers, each identified
 * by its remote IP endpoint. Start builds the server with one service path. In secure mode it also
 * reserves the HTTPS URL, picks or creates an SSL certificate and binds it to the port, then
 * starts listening and cycles a relay Windows service. RegisterWebSocketSession and
 * UnregisterWebSocketSession maintain sessionMap, which the send methods read to find the target
 * connection. Requests that expect a reply are kept in asyncRequestContexts by request Id until
 * GetAsyncJsonRequestContext removes them, and a static singleton, stop event and service object
 * are shared by all instances.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.ServiceProcess;
using System.Security.Cryptography;
using System.Net;
using System.IO.Compression;
using System.Data;
using System.Text.RegularExpressions;
using System.Collections.Concurrent;
using System.Security.Cryptography.X509Certificates;
using WebSocketSharp;
using WebSocketSharp.Server;
using WebSocketSharp.Net;
using WebSocketSharp.Net.WebSockets;
using Newtonsoft.Json;

using Brimelio.Manager.Toolkit;
using Brimelio.Manager.Toolkit.Service;
using Brimelio.Manager.Settings;
using Brimelio.Manager.Common;
using Brimelio.Manager.Logging;
using Brimelio.Manager.Server.JsonRpc.Lib;
using Brimelio.Manager.Server.TC;

namespace Brimelio.Manager.Server.JsonRpc
{
    /// <summary>
    /// Owns one WebSocket server at a time; Start, Stop and Restart create and discard it, and
    /// IsListening reflects whether one is running.
    /// </summary>
    public class MgrJsonRpcServer : IDisposable
    {
        /// <summary>
        /// Windows service name used by StartWsRelayService and StopWsRelayService; a missing or
        /// disabled service is only logged, never treated as a failure.
        /// </summary>
        private const string WSRELAY_SERVICE_NAME = "MgrWsRelay";

        /// <summary>
        /// Used only as the field's initial value; both GetNewInstance overloads overwrite Port.
        /// </summary>
        public const int DEFAULT_SERVER_PORT = 443;

        /// <summary>
        /// One WebSocket context per remote endpoint; because entries are added with TryAdd, a
        /// second registration for the same endpoint keeps the first context.
        /// </summary>
        protected ConcurrentDictionary<IPEndPoint, WebSocketContext> sessionMap = new ConcurrentDictionary<IPEndPoint, WebSocketContext>();
        /// <summary>
        /// Pending reply handlers keyed by JSON-RPC request Id; an entry stays until
        /// GetAsyncJsonRequestContext removes it for a matching Id.
        /// </summary>
        protected ConcurrentDictionary<object, AsyncJsonRequestContext> asyncRequestContexts = new ConcurrentDictionary<object, AsyncJsonRequestContext>();

        /// <summary>
        /// Null until Start runs; Stop and Restart set it back to null after stopping it, which
        /// makes IsListening false.
        /// </summary>
        protected MgrWebSocketServer webSocketServer = null;

        /// <summary>
        /// Shared singleton; every GetNewInstance call replaces it, so Instance returns whichever
        /// instance was created last.
        /// </summary>
        protected static MgrJsonRpcServer _instance = null;

        /// <summary>
        /// Signalled by Stop and Restart; nothing in this class resets it, so after the first stop
        /// it stays signalled for any waiter.
        /// </summary>
        protected static readonly ManualResetEvent _stopEvent = new ManualResetEvent(false);

        /// <summary>
        /// Static and shared by all instances; Stop and Restart set it to null when a listening
        /// server is shut down.
        /// </summary>
        protected static MgrJsonRpcService _svc = new MgrJsonRpcService();

        /// <summary>
        /// Auto-reset event that starts unsignalled.
        /// </summary>
        public readonly AutoResetEvent serverStarted = new AutoResetEvent(false);
        /// <summary>
        /// Manual-reset event that starts signalled.
        /// </summary>
        public readonly ManualResetEvent serverStopped = new ManualResetEvent(true);

        /// <summary>
        /// Lazily creates the singleton on first access, using the port from settings and secure
        /// mode.
        /// </summary>
        public static MgrJsonRpcServer Instance
        {
            get
            {
                if (_instance == null)
                {
                    // GetNewInstance assigns _instance itself; the assignment here stores the same
                    // object again.
                    _instance = MgrJsonRpcServer.GetNewInstance();
                }
                return _instance;
            }
        }

        protected int port = DEFAULT_SERVER_PORT;
        public int Port
        {
            get { return port; }
            set { port = value; }
        }

        protected bool isSecure = true;
        public bool IsSecure
        {
            get { return isSecure; }
            set { isSecure = value; }
        }

        public MgrWebSocketServer WebSocketServer
        {
            get { return webSocketServer; }
        }

        /// <summary>
        /// True only when a server object exists and is listening; a server that was built but
        /// failed certificate setup in Start counts as not listening.
        /// </summary>
        public bool IsListening
        {
            get
            {
                return (webSocketServer != null && webSocketServer.IsListening);
            }
        }

        /// <summary>
        /// Creates a secure instance on the port configured in settings and makes it the singleton.
        /// </summary>
        public static MgrJsonRpcServer GetNewInstance()
        {
            _instance = new MgrJsonRpcServer()
            {
                Port = MgrSettings.Instance.JsonRpcWsPort,
                IsSecure = true
            };

            return _instance;
        }

        /// <summary>
        /// Same as the parameterless overload but with an explicit port and secure flag; passing
        /// false skips all certificate and URL reservation work in Start.
        /// </summary>
        public static MgrJsonRpcServer GetNewInstance(int port, bool secure)
        {
            _instance = new MgrJsonRpcServer()
            {
                Port = port,
                IsSecure = secure
            };

            return _instance;
        }

        /// <summary>
        /// Cycles the relay service so it starts fresh after the server is listening: a running,
        /// stoppable service is stopped and waited on, then started. Any exception is logged and
        /// swallowed, so Start still returns true.
        /// </summary>
        private void StartWsRelayService()
        {
            try
            {
                using (var svc = new ServiceControllerEx(WSRELAY_SERVICE_NAME))
                {
                    if (svc.IsInstalled == false)
                    {
                        ServerLog.LogWarning("{0} service does not exist.", WSRELAY_SERVICE_NAME);
                        return;
                    }
                    if (svc.StartMode == ServiceStartMode.Disabled)
                    {
                        ServerLog.LogWarning("{0} service is disabled.", WSRELAY_SERVICE_NAME);
                        return;
                    }
                    // A running service that cannot stop is left running, and the check below then
                    // skips Start.
                    if (svc.Status == ServiceControllerStatus.Running && svc.CanStop)
                    {
                        svc.Stop();
                        svc.WaitForStatus(ServiceControllerStatus.Stopped);
                    }
                    // Status is cached by the controller; without Refresh the value read after
                    // Stop would be stale.
                    svc.Refresh();
                    if (svc.Status != ServiceControllerStatus.Running)
                    {
                        ServerLog.LogMessage("Starting {0} service...", WSRELAY_SERVICE_NAME);
                        // Start is not waited on, so the service may still be StartPending when
                        // the "started" message is logged.
                        svc.Start();
                        svc.Refresh();
                        ServerLog.LogMessage("{0} service started.", WSRELAY_SERVICE_NAME);
                    }
                }
            }
            catch (Exception ex)
            {
                ServerLog.LogException(ex);
            }
        }

        /// <summary>
        /// Stops the relay service and waits until it reports Stopped; missing or disabled services
        /// are only logged, and exceptions are logged and swallowed.
        /// </summary>
        private void StopWsRelayService()
        {
            try
            {
                using (var svc = new ServiceControllerEx(WSRELAY_SERVICE_NAME))
                {
                    if (svc.IsInstalled == false)
                    {
                        ServerLog.LogWarning("{0} service does not exist.", WSRELAY_SERVICE_NAME);
                        return;
                    }
                    if (svc.StartMode == ServiceStartMode.Disabled)
                    {
                        ServerLog.LogWarning("{0} service is disabled.", WSRELAY_SERVICE_NAME);
                        return;
                    }
                    // Stop is issued only when the service is neither already stopping nor
                    // stopped, and only if it accepts stop requests.
                    if (svc.Status != ServiceControllerStatus.StopPending)
                    {
                        if (svc.Status != ServiceControllerStatus.Stopped)
                        {
                            if (svc.CanStop)
                            {
                                ServerLog.LogMessage("Stopping {0} service...", WSRELAY_SERVICE_NAME);
                                svc.Stop();
                            }
                        }
                    }
                    // Refreshing and then waiting on StopPending covers both a stop issued just
                    // above and one that was already in progress.
                    svc.Refresh();
                    if (svc.Status == ServiceControllerStatus.StopPending)
                    {
                        svc.WaitForStatus(ServiceControllerStatus.Stopped);
                    }
                    ServerLog.LogMessage("{0} service stopped.", WSRELAY_SERVICE_NAME);
                }
            }
            catch (Exception ex)
            {
                ServerLog.LogException(ex);
            }
        }

        /// <summary>
        /// Shuts down the listener and relay service only if currently listening; the stop event is
        /// set and "Stopped." is logged on every call, even when nothing was running.
        /// </summary>
        public void Stop()
        {
            if(IsListening)
            {
                ServerLog.LogMessage("Stopping...");

                webSocketServer.Stop();
                webSocketServer = null;
                _svc = null;

                StopWsRelayService();
            }

            _stopEvent.Set();
            
            ServerLog.LogMessage("Stopped.");
        }

        /// <summary>
        /// Returns true immediately when already listening. Otherwise returns true only after the
        /// server starts; certificate failure or any exception logs and returns false.
        /// </summary>
        public bool Start()
        {
            if (this.IsListening)
                return true;

            // Used only in the error message when creating a self-signed certificate fails.
            var serverName = Environment.MachineName;
            var certThumbprint = MgrSettings.Instance.SslCertThumbprint;
            X509Certificate2 certificate = null;
            Nullable<StoreName> certificateStore = null;

            try
            {
                ServerLog.LogMessage("Starting...");

                // Each Start builds a new server object; a prior one left after a failed start is
                // simply replaced.
                this.webSocketServer = new MgrWebSocketServer(Port, IsSecure)
                {
                    WaitTime = TimeSpan.FromSeconds(30)
                };
                // Agents connect to the path followed by the relay code (see ValidateOrigin); the
                // WebSocket library serves exact paths only.
                this.webSocketServer.AddWebSocketService<MgrWebSocketBehavior>("/mgr_json_rpc_service/" + MgrSettings.Instance.WsRelayCode, () => new MgrWebSocketBehavior(this));

                // Plain mode skips straight to starting the server; everything below sets up TLS.
                if (IsSecure)
                {
                    var url = string.Format("http{0}://*:{1}/", (IsSecure ? "s" : ""), Port);

                    // A failed reservation is logged but does not stop startup.
                    if (HttpApi.UrlReservationExists(url) == false)
                    {
                        if (HttpApi.ReserveUrl(url, ""))
                        {
                            ServerLog.LogMessage("Successfully reserved URL namespace ({0}).", url);                        
                        }
                        else
                        {
                            ServerLog.LogError("Failed to reserve URL namespace ({0}).", url);
                        }
                    }

                    // First choice: the certificate whose thumbprint is saved in settings,
                    // accepted only if it has a private key.
                    if (certThumbprint.IsEmpty() == false)
                    {
                        var storedCertificate = CertTool.FindCertByThumbprint(certThumbprint, out certificateStore);
                        if (storedCertificate != null && storedCertificate.HasPrivateKey)
                        {
                            certificate = storedCertificate;
                            ServerLog.LogMessage("Loaded SSL cert from CertStore by thumbprint, '" + certThumbprint + "'.\r\n" +
                                            "Subject: " + certificate.SubjectName.ToFriendlyName() + ", " +
                                            "Issuer: " + certificate.IssuerName.ToFriendlyName());
                        }
                        else
                        {
                            ServerLog.LogWarning("Unable to locate SSL cert from CertStore by thumbprint, '" + certThumbprint + "'.");
                        }
                    }
                    
                    // Fallback: the first certificate issued for this machine's FQDN that has a
                    // private key and whose subject alternative names are empty or do not include
                    // 127.0.0.1.
                    if (certificate == null)
                    {
                        var certs = CertTool.FindAllCertsByName(CertTool.GetFQDN());

                        foreach (X509Certificate2 cert in certs)
                        {
                            if (cert != null && cert.HasPrivateKey)
                            {
                                var sans = cert.GetSubjectAlternativeNames();
                                if (sans.Count == 0 || sans.Contains(IPAddress.Loopback.ToString()) == false)
                                {
                                    certificate = cert;
                                    ServerLog.LogMessage("Found suitable SSL cert by FQDN in CertStore...\r\n" +
                                                    "Subject: " + certificate.SubjectName.ToFriendlyName() + ", " +
                                                    "Issuer: " + certificate.IssuerName.ToFriendlyName());

                                    // The chosen certificate is added to the My and Root stores,
                                    // and its thumbprint is saved so the next Start finds it
                                    // through the thumbprint lookup.
                                    CertTool.AddCertToStore(certificate, StoreName.My, StoreName.Root);

                                    MgrSettings.Instance.SslCertThumbprint = certificate.Thumbprint;
                                    MgrSettings.Instance.SaveRemotingSettings();
                                    break;
                                }
                            }
                        }

                        if (certificate == null)
                        {
                            ServerLog.LogWarning("Unable to find a suitable SSL cert from the CertStore by FQDN.");
                        }

                        // Last resort, only when settings allow it: generate a self-signed
                        // certificate.
                        if (MgrSettings.Instance.AllowSelfSignedCert && certificate == null)
                        {
                            ServerLog.LogMessage("Creating self-signed SSL Certificate...");

                            certificate = CertTool.CreateSelfSignedCertificate();

                            if (certificate != null)
                            {
                                ServerLog.LogMessage("Successfully created self-signed certificate for \"{0}\".",
                                    certificate.GetNameInfo(X509NameType.SimpleName, false));

                                // The thumbprint is saved only when the store add succeeds; if it
                                // fails, the new certificate is still used for this run.
                                if (CertTool.AddCertToStore(certificate, StoreName.My, StoreName.Root))
                                {
                                    ServerLog.LogMessage("Successfully added certificate for \"{0}\" to CertStore.",
                                        certificate.GetNameInfo(X509NameType.SimpleName, false));

                                    MgrSettings.Instance.SslCertThumbprint = certificate.Thumbprint;
                                    MgrSettings.Instance.SaveRemotingSettings();
                                }
                                else
                                {
                                    ServerLog.LogError("Failed to add certificate for \"{0}\" to CertStore.",
                                        certificate.GetNameInfo(X509NameType.SimpleName, false));
                                }
                            }
                            else
                            {
                                ServerLog.LogError("Failed to create self-signed certificate for \"{0}\".", serverName);
                            }
                        }
                    }

                    // With no certificate the method returns false; the server object stays
                    // assigned but not listening, so IsListening stays false.
                    if (certificate == null)
                    {
                        ServerLog.LogError("Failed to obtain a suitable SSL Certificate. Can not start MgrJsonRpcServer.");
                        return false;
                    }
                    this.webSocketServer.SslConfiguration.ServerCertificate = certificate;

                    byte[] hash = certificate.GetCertHash();

                    if (HttpApi.CertificateBindingExists(IPAddress.Any, Port, hash) == false)
                    {
                        if (HttpApi.BindCertificate(IPAddress.Any, Port, hash))
                        {
                            ServerLog.LogMessage("Successfully bound certificate '{0}' to this.port ({1}).",
                                certificate.FriendlyName, Port);
                        }
                        else
                        {
                            ServerLog.LogError("Failed to bind certificate '{0}' to this.port ({1}).",
                                certificate.FriendlyName, Port);
                        }
                    }
                }

                this.webSocketServer.Start();

                ServerLog.LogMessage("Started.");

                // The relay service is cycled only after the listener is up; its own failures do
                // not change the return value.
                StartWsRelayService();

                return true;
            }
            catch (Exception ex)
            {
                ServerLog.LogException(ex);
            }
            return false;
        }

        /// <summary>
        /// Same teardown as Stop except the relay service is not stopped here; if Start then
        /// succeeds it cycles the relay service itself.
        /// </summary>
        public bool Restart()
        {
            if (IsListening)
            {
                ServerLog.LogMessage("Stopping...");

                this.webSocketServer.Stop();
                this.webSocketServer = null;
                _svc = null;
            }

            _stopEvent.Set();

            ServerLog.LogMessage("Stopped.");

            return Start();
        }

        /// <summary>
        /// Disposing simply stops the server, so it can run more than once without error.
        /// </summary>
        public void Dispose()
        {
            Stop();
        }

        /// <summary>
        /// Uses TryAdd, so if a handler with the same request Id is already pending, the new
        /// handler is not stored and will never be found.
        /// </summary>
        private void AddResponseHandler(AsyncJsonRequestContext handler)
        {
            asyncRequestContexts.TryAdd(handler.Request.Id, handler);
        }

        /// <summary>
        /// Removes while fetching, so each handler is returned at most once; a null Id or one with
        /// no pending handler returns null.
        /// </summary>
        public AsyncJsonRequestContext GetAsyncJsonRequestContext(object requestId)
        {
            AsyncJsonRequestContext handler = null;
            if(requestId != null)
                if(asyncRequestContexts.TryRemove(requestId, out handler))
                {
                    return handler;
                }
            return null;
        }

        /// <summary>
        /// A second registration for an endpoint already in the map is ignored.
        /// </summary>
        public void RegisterWebSocketSession(IPEndPoint ipEndPoint, WebSocketContext context)
        {
            sessionMap.TryAdd(ipEndPoint, context);
        }

        /// <summary>
        /// Removing a session whose query string contains "istcc" marks every thin-client service
        /// agent as not alive and drops it from AgentConnections, not only agents tied to this
        /// endpoint.
        /// </summary>
        public void UnregisterWebSocketSession(IPEndPoint ipEndPoint)
        {
            WebSocketContext context = null;
            sessionMap.TryRemove(ipEndPoint, out context);

            if (context != null && context.QueryString.Contains("istcc"))
            {
                foreach (var clientGuid in MgrThinClient.Instance.GetAllClientsIdList(ClientPlatform.MgrThinClient, AgentType.MgrThinClientService))
                {
                    MgrThinClient.Instance.Get(clientGuid).Alive = false;
                    AgentConnections.UpdateConnectionAliveStatus(clientGuid, false);
                    AgentConnections.Remove(clientGuid, true);
                }
            }
        }

        /// <summary>
        /// Sends requests with no reply tracking. Returns false when the endpoint has no session,
        /// the array is null or empty, or serialization or Send throws.
        /// </summary>
        public bool SendJsonRpcRequest(IPEndPoint ipEndPoint, params JsonRequest[] requests)
        {
            try
            {
                WebSocketContext context = null;
                var jsonRequests = "";

                if (sessionMap.TryGetValue(ipEndPoint, out context) && context != null && requests != null && requests.Length > 0)
                {
                    // A single request goes out as one JSON object; two or more are sent as a JSON
                    // array batch.
                    if (requests.Length == 1)
                    {
                        jsonRequests = requests[0].Serialize();
                    }
                    else
                    {
                        jsonRequests = JsonConvert.SerializeObject(requests);
                    }
                    // Only the logged copy is masked: "secretValue":"abc" appears as
                    // "secretValue":"########", while the unmasked text is what is actually sent.
                    var valueMaskedJsonRequests = Regex.Replace(jsonRequests, @"""secretValue"":""[^""]+""", @"""secretValue"":""########""");
                    Log.LogDebug(Level.Debug3, "Sending request to {0} : {1}", ipEndPoint, valueMaskedJsonRequests);
                    
                    context.WebSocket.Send(jsonRequests);
                    return true;
                }
            }
            catch (Exception ex)
            {
                ServerLog.LogException(ex);
            }
            return false;
        }

        /// <summary>
        /// Like the plain overload, but each request's handler is registered by Id before sending
        /// so a quick reply can already find it; if Send throws, the registered handlers stay in
        /// the map even though false is returned.
        /// </summary>
        public bool SendJsonRpcRequest(IPEndPoint ipEndPoint, params AsyncJsonRequestContext[] requestResponseHandlers)
        {
            try
            {
                WebSocketContext context = null;
                var jsonRequests = "";

                if (sessionMap.TryGetValue(ipEndPoint, out context) && context != null
                    && requestResponseHandlers != null && requestResponseHandlers.Length > 0)
                {
                    if (requestResponseHandlers.Length == 1)
                    {
                        jsonRequests = requestResponseHandlers[0].Request.Serialize();
                        AddResponseHandler(requestResponseHandlers[0]);
                    }
                    else
                    {
                        jsonRequests = JsonConvert.SerializeObject(requestResponseHandlers.Select(r => r.Request).ToArray());
                        foreach (var handler in requestResponseHandlers)
                        {
                            AddResponseHandler(handler);
                        }
                    }
                    var valueMaskedJsonRequests = Regex.Replace(jsonRequests, @"""secretValue"":""[^""]+""", @"""secretValue"":""########""");
                    Log.LogDebug(Level.Debug3, "Sending request to {0} : {1}", ipEndPoint, valueMaskedJsonRequests);

                    context.WebSocket.Send(jsonRequests);
                    return true;
                }
            }
            catch (Exception ex)
            {
                ServerLog.LogException(ex);
            }
            return false;
        }

        /// <summary>
        /// With a response action the request is built with JsonRequest(true) and wrapped in a
        /// tracked context; without one, JsonRequest(false) is sent untracked.
        /// </summary>
        public bool SendJsonRpcRequest(IPEndPoint ipEndPoint, string methodName, 
            Dictionary<string, object> parameters, Action<AsyncJsonRequestContext> responseAction = null, object state = null)
        {
            if (responseAction != null)
            {
                var requestResponseHandlers = new AsyncJsonRequestContext[]
                {
                    new AsyncJsonRequestContext(
                        new JsonRequest(true)
                        {
                            Method = methodName,
                            Params = parameters
                        },
                        responseAction,
                        state)
                };
                return SendJsonRpcRequest(ipEndPoint, requestResponseHandlers);
            }
            var requests = new JsonRequest[] { new JsonRequest(false) { Method = methodName, Params = parameters} };
            return SendJsonRpcRequest(ipEndPoint, requests);
        }

        /// <summary>
        /// Sends a separate request to every session whose address matches, so two connections from
        /// one IP on different ports each get their own request and handler context. Returns false
        /// when no session matches.
        /// </summary>
        public bool SendJsonRpcRequest(IPAddress ipAddress, string methodName, 
            Dictionary<string, object> parameters, Action<AsyncJsonRequestContext> responseAction = null, object state = null)
        {
            try
            {
                // ConcurrentDictionary.Keys is a snapshot, so sessions added or removed during the
                // loop do not affect which endpoints are enumerated.
                IEnumerable<IPEndPoint> endpoints = sessionMap.Keys.Where(ep => ep.Address.Equals(ipAddress));
                if(endpoints != null && endpoints.Count() > 0)
                {
                    // Starts true and is ANDed with each send result, so one failed endpoint makes
                    // the whole call return false while the remaining endpoints are still tried.
                    bool sent = true;
                    foreach (var ep in endpoints)
                    {
                        if (responseAction != null)
                        {
                            var requestResponseHandlers = new AsyncJsonRequestContext[]
                            {
                                new AsyncJsonRequestContext(
                                    new JsonRequest(true)
                                    {
                                        Method = methodName,
                                        Params = parameters
                                    },
                                    responseAction,
                                    state)
                            };
                            sent &= SendJsonRpcRequest(ep, requestResponseHandlers);
                        }
                        else
                        {
                            var requests = new JsonRequest[] { new JsonRequest(false) { Method = methodName, Params = parameters } };
                            sent &= SendJsonRpcRequest(ep, requests);
                        }
                    }
                    return sent;
                }
            }
            catch (Exception ex)
            {
                ServerLog.LogException(ex);
            }
            return false;
        }

        /// <summary>
        /// Broadcasts the method to every registered session, each with its own request and
        /// optional handler context. Returns false when no sessions exist, or when any single send
        /// fails or an exception is caught.
        /// </summary>
        public bool SendJsonRpcRequestToAll(string methodName, Dictionary<string, object> parameters = null, Action<AsyncJsonRequestContext> responseAction = null, object state = null)
        {
            try
            {
                if (sessionMap.Count > 0)
                {
                    bool sent = true;
                    foreach (var endpoint in sessionMap.Keys)
                    {
                        if (responseAction != null)
                        {
                            var requestResponseHandlers = new AsyncJsonRequestContext[]
                            {
                                new AsyncJsonRequestContext(
                                    new JsonRequest(true)
                                    {
                                        Method = methodName,
                                        Params = parameters
                                    },
                                    responseAction,
                                    state)
                            };
                            sent &= SendJsonRpcRequest(endpoint, requestResponseHandlers);
                        }
                        else
                        {
                            var requests = new JsonRequest[] { new JsonRequest(false) { Method = methodName, Params = parameters } };
                            sent &= SendJsonRpcRequest(endpoint, requests);
                        }
                    }
                    return sent;
                }
            }
            catch (Exception ex)
            {
                ServerLog.LogException(ex);
            }
            return false;
        }
    }
}
