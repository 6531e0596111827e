/*
 * Exposes the methods agents call over JSON-RPC, each bound by the name in its attribute. The web
 * socket layer dispatches requests here, and the current socket context is reachable through
 * JsonRpcContext. Connection notices queue the client for registration by OS and agent version, or
 * mark it offline and release its lock. Firmware notices update the stored operation messages and
 * signal a named wait handle when a transfer ends. The remaining methods issue and verify
 * connection cookies and return the authorization code list; connect and disconnect failures are
 * logged and rethrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Xml.Serialization;

using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;

using Brimelio.Manager.Toolkit;
using Brimelio.Manager.Client;
using Brimelio.Manager.Common;
using Brimelio.Manager.Server.Data;
using Brimelio.Manager.Settings;
using Brimelio.Manager.Logging;
using Brimelio.Manager.Server.JsonRpc.Lib;
using Brimelio.Manager.Server.JsonRpc.Objects;
using Brimelio.Manager.Server.TC;
using WebSocketSharp.Net.WebSockets;

namespace Brimelio.Manager.Server.JsonRpc
{
    /// <summary>
    /// Json RPC for Mgr service.
    /// * (Only communication from agent to Mgr, no reversed call)
    /// </summary>
    /// <remarks>
    /// service Instance where client service calls on
    /// Method attribute specify the method name 
    /// </remarks>
    public class MgrJsonRpcService : JsonRpcService
    {
        /// <summary>
        /// Json-RPC from pad/pc thin client with XTC or MgrAgent installed
        /// </summary>
        /// <param name="sysinfo">system information</param>
        /// <param name="wsinfo">websocket information</param>
        [JsonRpcMethod("connected")]
        public void WsClientConnect(SysInfo sysinfo, AccessInfo access, WsInfo wsinfo)
        {
            // When explicit ranges are on, a client whose reported address lies outside them is
            // dropped silently: nothing is logged or queued, and the call returns normally. A null
            // sysinfo skips this check.
            try
            {
                // only check the sysinfo.InetAddr when call from separate thin client
                // no need to do the range check for automatically registration
                if (MgrSettings.Instance.UseExplicitIpRanges 
                    && sysinfo != null 
                    && !DAOIPRange.IsInExplicitRange(sysinfo.NetIp, sysinfo.InetAddr))
                    return;

                // The socket context of the message being handled; the client's address is taken
                // from its UserEndPoint, not from anything in sysinfo.
                var webSocketContext = JsonRpcContext.Current().Value as WebSocketContext;

                // Built from the peer address and the reported HTTP port; here it is used only in
                // the log line below.
                var jsonRpcEP = new System.Net.IPEndPoint(webSocketContext.UserEndPoint.Address, wsinfo.HttpWsPort);

                ServerLog.LogDebug(Level.II, string.Format("({0}) Registering WSRelay connection for {1}, {2} ({3})...",
                                   webSocketContext.UserEndPoint, sysinfo?.Name, sysinfo?.Id, jsonRpcEP));
                // With no sysinfo nothing is queued, and only the debug line above is written.
                if (sysinfo != null)
                {
                    // Thinclient using Xtc
                    if (sysinfo.OS == "Windows")
                    {
                        Version xtcversion;
                        // Picks the agent type by the agent version's major number. For example,
                        // "3.2.1" parses to Major 3 and takes the V3 type, while "4.0" or a value
                        // that fails to parse takes the other Windows type. Both use the MsRpc
                        // port from wsinfo.
                        if (Version.TryParse(sysinfo.AgentVersion, out xtcversion) && xtcversion != null && xtcversion.Major == 3)
                        {
                            // XTC 4.x on NCP 3
                            // if TC is PADs then agentType would be AgentType.TypePadMsRpc with msrpcport
                            RegistrationQueue.Instance.Enqueue(sysinfo.Id, AgentType.TypeWindowsV3MsRpc,
                                                               new System.Net.IPEndPoint(webSocketContext.UserEndPoint.Address, wsinfo.MsRpcWsPort), sysinfo, access, wsinfo);
                        }
                        else
                        {
                            // XTC 4.x on NCP 4
                            // if TC is PADs then agentType would be AgentType.TypePadMsRpc with msrpcport
                            RegistrationQueue.Instance.Enqueue(sysinfo.Id, AgentType.TypeWindowsMsRpc,
                                                               new System.Net.IPEndPoint(webSocketContext.UserEndPoint.Address, wsinfo.MsRpcWsPort), sysinfo, access, wsinfo);
                        }
                    }
                    else if (sysinfo.OS == "PHAROS" || sysinfo.OS == "Trusted Zero Client")
                    {
                        // For PHAROS thinclient, do not call RegistrationQueue.Instance.Enqueue()
                        // neither see LogError about existing entry tcid already created
                        // see also RegistrationQueue.cs
                        ServerLog.LogWarning(string.Format("({0}) Skipping unsupported PHAROS registration for {1}, {2}.",
                                           webSocketContext.UserEndPoint, sysinfo.Name, sysinfo.Id));
                        // Returns before any enqueue, so no registration entry is ever made for
                        // these two OS values.
                        return;
                    }
                    // Otherwise must be XTC installed
                    else
                    {
                        // if TC is PADs then agentType would be AgentType.TypePadWs with window service port
                        RegistrationQueue.Instance.Enqueue(sysinfo.Id, AgentType.TypeXtc,
                                                           new System.Net.IPEndPoint(webSocketContext.UserEndPoint.Address, wsinfo.HttpWsPort), sysinfo, access, wsinfo);
                    }
                }
            }
            catch (Exception ex)
            {
                // Logged and rethrown, so the JSON-RPC layer still sees the failure.
                ServerLog.LogException(ex, true);
                throw;
            }
        }

        /// <summary>
        /// Json-RPC from pad/pc thin client with XTC or MgrAgent installed
        /// </summary>
        /// <param name="tcid">TC Unique ID</param>
        [JsonRpcMethod("disconnected")]
        public void WsClientDisconnect(string tcid)
        {
            try
            {
                // Used only to log where the notice came from.
                var webSocketContext = JsonRpcContext.Current().Value as WebSocketContext;
                var name = DAOThinClient.GetName(tcid);

                ServerLog.LogDebug(Level.II, string.Format("({0}) Received disconnected notification for {1} ({2})...",
                                   webSocketContext.UserEndPoint, name, tcid));

                // Marked offline before the lock check, so the connection state changes even when
                // the lock is kept.
                AgentConnections.SetToOffline(tcid, true);

                // Clear the lock if the check is not (Firmware Host or 2-Part Firmware Upgrade)
                if (!(MgrThinClient.Instance.IsFwHostLocked(tcid) || MgrThinClient.Instance.IsLocked(tcid, "2StageFirmwareUpgrade")))
                {
                    // The lock is released only when neither the firmware host lock nor the
                    // two-stage upgrade lock is held, so those operations keep their lock across a
                    // disconnect.
                    MgrThinClient.Instance.ClearLock(tcid);
                }
            }
            catch (Exception ex)
            {
                ServerLog.LogException(ex, true);
                throw;
            }
        }

        /// <summary>
        /// Json-RPC to update download status from XTC
        /// </summary>
        [JsonRpcMethod("fwfilestatus")]
        public void UpdateFwFileStatus(string tcid, string filename, int percent)
        {
            // Updates the progress message on this client's operations of the three listed types.
            // The format is filled with file name and percent, e.g. "Downloading a.bin, 40%
            // complete.".
            DAOThinClientOperation.UpdateMessage(tcid, new List<ThinClientOperationType>() {
                ThinClientOperationType.DownFirmware2Host, ThinClientOperationType.TcInstall, ThinClientOperationType.XpInstall },
                                                 true, "Downloading {0}, {1}% complete.", filename, percent);
        }

        /// <summary>
        /// Json-RPC to handle XTC agent notification
        /// </summary>
        [JsonRpcMethod("xtcnotify")]
        public void XtcAgentNotification(string tcid, string notify, string ip, string port)
        {
            ServerLog.LogDebug(Level.II, "Received notification from XtcAgent tcid:\"{0}\" event \"{1}\" ip \"{2}\" port \"{3}\"...",
                               tcid, notify, ip, port);
            // The endpoint in ip:port string form, which is how both registry calls below take it.
            var ep = ip + ":" + port;

            switch (notify)
            {
                case "online":
                    // port 65535 is from agent running windows PADs that cannot bind to MsRpc port 49838
                    if (port == "65535")
                    {
                        // on-demand the session port binding
                        int onDemandSessionPort = AgentConnections.GetOnDemandPort(tcid, "wmsrpc", ep.ParseIPEndPoint());
                        // A zero port means no session port could be obtained, so the notice is
                        // dropped without registering.
                        if (onDemandSessionPort == 0) return;

                        // override to on-demand session port
                        ep = ip + ":" + onDemandSessionPort.ToString();
                    }
                    // Registers the endpoint, possibly rewritten: "host:65535" becomes "host:N",
                    // where N is the port GetOnDemandPort returned.
                    RemotingClient.Instance.ThinClient_RegisterXpHost(ep);
                    break;
                case "offline":
                    // Removes by the raw ip:port as sent; no on-demand port mapping is applied
                    // here.
                    RemotingClient.Instance.IpAddress_Remove(ep);
                    break;
                // Logon and logoff are accepted but do nothing, and any other value also falls
                // through with no action.
                case "loggedon":
                    break;
                case "loggedoff":
                    break;
            }
        }

        /// <summary>
        /// Json-RPC to mark file download complete
        /// </summary>
        [JsonRpcMethod("fwfilecomplete")]
        public void SetFwFileComplete(string tcid, string filename, string endevent)
        {
            ServerLog.LogDebug(Level.II, "Received fwfilecomplete notification for \"{0}\" event \"{1}\"...",
                              filename, endevent);
            // Sets the message to 100% whatever percent was last reported.
            DAOThinClientOperation.UpdateMessage(tcid, new List<ThinClientOperationType>() {
                ThinClientOperationType.DownFirmware2Host, ThinClientOperationType.TcInstall, ThinClientOperationType.XpInstall },
                                                 true, "Downloading {0}, {1}% complete.", filename, 100);

            try
            {
                // The end event is a named system wait handle opened by name; setting it releases
                // whatever waits on it. Close only drops this process's handle to it.
                EventWaitHandle h1 = EventWaitHandle.OpenExisting(endevent);
                h1.Set();
                h1.Close();
            }
            catch (WaitHandleCannotBeOpenedException)
            {
                // A missing or inaccessible event is logged, not thrown, so the caller still gets
                // a normal reply.
                ServerLog.LogError("File transfer \"{0}\", Event \"{1}\" cannot be openede", filename, endevent);
            }
            catch (UnauthorizedAccessException)
            {
                ServerLog.LogError("File transfer \"{0}\", Event \"{1}\" unauthorized exception", filename, endevent);
            }

        }

        /// <summary>
        /// Create noVNC cookie for the client
        /// </summary>
        /// <param name="tcid">Thin client connection id</param>
        [JsonRpcMethod("getnovncauth")]
        public string GetNoVncAuthorization(string tcid)
        {
            // The cookie is tied to this tcid; novncauth later checks it against the same id.
            return ConnectionHash.CreateCookie(tcid);
        }

        /// <summary>
        /// Authorize a noVnc connection
        /// </summary>
        /// <param name="tcid">Thin client connection id</param>
        /// <param name="cookie">noVNC cookie</param>
        /// <returns></returns>
        [JsonRpcMethod("novncauth")]
        public bool NoVncAuthorize(string tcid, string cookie)
        {
            return ConnectionHash.VerifyCookie(tcid, cookie);
        }

        /// <summary>
        /// Provide the client a copy of the peoper authorization table
        /// </summary>
        /// <returns>Array of string codes</returns>
        [JsonRpcMethod("authorizationtable")]
        public string[] Authorizationtable()
        {
            List<AuthorizationCode> xlist = DAOCCAuthCode.GetList();
            // A null list and an empty list both yield an empty array, so callers never receive
            // null.
            if (xlist != null && xlist.Count > 0)
            {
                // Only each entry's Code is returned, in list order.
                return (from i in xlist select i.Code).ToArray();
            }
            else
            {
                return new String[] { };
            }
        }
    }
}
