/*
 * Keeps a process-wide, in-memory table of connected thin-client agents and answers status queries
 * about them. The table's primary key is the client id and its second key is the host string, both
 * compared case-insensitively. Lookups strip ":0" and try the id first, then the host key. Table
 * additions, replacements and removals feed a handler that writes the alive state to the database
 * and releases any ManualResetEvent a caller obtained earlier from RegisterWaitForOnline or
 * RegisterWaitForOffline, so waiters must register before the change they wait for. Refresh, file
 * and direct-call requests reach only relay-connected clients through the JSON-RPC server, while
 * disconnect and on-demand port requests can also target an explicit endpoint. ConnectionInfo is
 * the per-client record, and GetInfo returns shallow copies of it, so flags are changed through
 * the Set methods rather than on a copy.
 */
using System;
using System.Linq;
using System.Collections.Concurrent;
using System.Net;
using System.Reflection;
using System.Collections.Generic;
using System.Collections.Specialized;

using Brimelio.Manager.Toolkit;
using Brimelio.Manager.Common;
using Brimelio.Manager.Logging;
using Brimelio.Manager.Server;
using Brimelio.Manager.Server.Data;
using Brimelio.Manager.Server.JsonRpc;
using System.Threading;

namespace Brimelio.Manager.Server.TC
{
    /// <summary>
    /// ThinClient connection management utility
    /// </summary>
    public class AgentConnections
    {
        /// <summary>
        /// The primary key is the client id and the sub key is the host string. Values are mutable
        /// ConnectionInfo instances shared by every static method in this class.
        /// </summary>
        private static MultiKeyDictionary<string, string, ConnectionInfo> _hostMap = new MultiKeyDictionary<string, string, ConnectionInfo>(StringComparer.OrdinalIgnoreCase, StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// Per-id events that wait for a client to leave the table; an entry lasts only until the
        /// change handler sets it.
        /// </summary>
        private static ConcurrentDictionary<string, ManualResetEvent> _offlineWaitEvents = new ConcurrentDictionary<string, ManualResetEvent>(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// Per-id events that wait for a client to appear alive in the table; each is removed right
        /// after being set, so the next registration gets a fresh event.
        /// </summary>
        private static ConcurrentDictionary<string, ManualResetEvent> _onlineWaitEvents = new ConcurrentDictionary<string, ManualResetEvent>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Re-creates the table and subscribes the change handler; without that subscription
        /// neither the wait events nor the database alive flag would follow table changes.
        /// </summary>
        static AgentConnections()
        {
            _hostMap = new MultiKeyDictionary<string, string, ConnectionInfo>(StringComparer.OrdinalIgnoreCase, StringComparer.OrdinalIgnoreCase);
            _hostMap.CollectionChanged += new NotifyCollectionChangedEventHandler(_hostMap_CollectionChanged);
        }

        /// <summary>
        /// Each changed item is cast to a Tuple of id, host string and ConnectionInfo, and Item1,
        /// the id, keys both the wait dictionaries and the database update. Only Add, Replace and
        /// Remove are handled; any other action passes through the switch without effect.
        /// </summary>
        static void _hostMap_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                case NotifyCollectionChangedAction.Replace:
                    if (e.NewItems != null)
                    {
                        foreach (Tuple<string, string, ConnectionInfo> newInfo in e.NewItems)
                        {
                            // Only an entry that arrives alive releases online waiters, so adding
                            // one with Alive false leaves them blocked while still recording false
                            // in the database.
                            if (newInfo.Item3.Alive)
                            {
                                ManualResetEvent _mre = null;
                                if (_onlineWaitEvents.TryGetValue(newInfo.Item1, out _mre) && _mre != null)
                                {
                                    // Setting before TryRemove releases every thread already
                                    // holding this event, and removing it means a later
                                    // RegisterWaitForOnline starts a new unsignalled event instead
                                    // of returning one that is already set.
                                    _mre.Set();
                                    ManualResetEvent outValue;
                                    _onlineWaitEvents.TryRemove(newInfo.Item1, out outValue);
                                }
                            }
                            
                            // Update database alive status
                            UpdateDatabaseAliveStatus(newInfo.Item1, newInfo.Item3.Alive);
                        }
                    }
                    break;
                case NotifyCollectionChangedAction.Remove:
                    if (e.OldItems != null)
                    {
                        foreach (Tuple<string, string, ConnectionInfo> oldInfo in e.OldItems)
                        {
                            // Offline waiters are released only if the removed entry was still
                            // marked alive; an entry whose Alive was already cleared, for example
                            // through UpdateConnectionAliveStatus, does not set them.
                            if (oldInfo.Item3.Alive)
                            {
                                ManualResetEvent _mre = null;
                                if (_offlineWaitEvents.TryGetValue(oldInfo.Item1, out _mre) && _mre != null)
                                {
                                    _mre.Set();
                                    ManualResetEvent outValue;
                                    _offlineWaitEvents.TryRemove(oldInfo.Item1, out outValue);
                                }
                            }
                            
                            // Update database alive status to offline
                            UpdateDatabaseAliveStatus(oldInfo.Item1, false);
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Returns the event that is set when this id is next removed from the table while alive,
        /// or null for an empty id. Repeated calls for the same id return the same pending event,
        /// and a stored null is swapped for a new event with TryUpdate. A removal that happened
        /// before this call does not set the returned event.
        /// </summary>
        public static ManualResetEvent RegisterWaitForOffline(string id)
        {
            if (id.IsEmpty())
                return null;

            ManualResetEvent mre = null;
            if (_offlineWaitEvents.TryGetValue(id, out mre))
            {
                if (mre == null)
                {
                    mre = new ManualResetEvent(false);
                    _offlineWaitEvents.TryUpdate(id, mre, null);
                }
            }
            else
            {
                mre = new ManualResetEvent(false);
                _offlineWaitEvents.TryAdd(id, mre);
            }
            return mre;
        }

        /// <summary>
        /// Online counterpart of RegisterWaitForOffline: the event is set when an alive entry with
        /// this id is added to or replaced in the table.
        /// </summary>
        public static ManualResetEvent RegisterWaitForOnline(string id)
        {
            if (id.IsEmpty())
                return null;

            ManualResetEvent mre = null;
            if (_onlineWaitEvents.TryGetValue(id, out mre))
            {
                if (mre == null)
                {
                    mre = new ManualResetEvent(false);
                    _onlineWaitEvents.TryUpdate(id, mre, null);
                }
            }
            else
            {
                mre = new ManualResetEvent(false);
                _onlineWaitEvents.TryAdd(id, mre);
            }
            return mre;
        }

        /// <summary>
        /// Number of online endpoints
        /// </summary>
        public static int OnlineAgents
        {
            get
            {
                // Counts every entry in the table, including those whose Alive flag is false.
                return _hostMap.Count;
            }
        }

        /// <summary>
        /// Get IP address of a client
        /// </summary>
        /// <param name="id">ThinClient id</param>
        /// <returns></returns>
        public static string GetIpString(string id)
        {
            // Looks up by primary id only, without stripping ":0" or trying the host key, and
            // returns the stored host string as formatted by ToSimpleString, or an empty string
            // when the id is unknown.
            if (!id.IsEmpty())
            {
                ConnectionInfo cInfo = null;
                if (_hostMap.TryGetValue(id, out cInfo))
                    return cInfo.HostString;
            }
            return string.Empty;
        }


        /// <summary>
        /// Get ThinClient alive status
        /// </summary>
        /// <param name="idOrHost"></param>
        /// <returns></returns>
        public static bool IsAlive(string idOrHost)
        {
            if (!idOrHost.IsEmpty())
            {
                idOrHost = idOrHost.Replace(":0", string.Empty);
                ConnectionInfo cInfo = null;
                // The id lookup comes first and the host key second, so a value that matches both
                // resolves to the id entry. Unknown clients are reported as not alive.
                if (_hostMap.TryGetValue(idOrHost, out cInfo) && cInfo != null)
                    return cInfo.Alive;

                if (_hostMap.TryGetValueBySubKey(idOrHost, out cInfo) && cInfo != null)
                    return cInfo.Alive;
            }
            return false;
        }

        /// <summary>
        /// Get ThinClient using relay connection
        /// </summary>
        /// <param name="idOrHost"></param>
        /// <returns></returns>
        public static bool IsUsingWsRelay(string idOrHost)
        {
            if (!idOrHost.IsEmpty())
            {
                // Uses the same two-step lookup as IsAlive; unknown clients are reported as not
                // using the relay.
                idOrHost = idOrHost.Replace(":0", string.Empty);
                ConnectionInfo cInfo = null;
                if (_hostMap.TryGetValue(idOrHost, out cInfo) && null != cInfo)
                    return cInfo.UsingWsRelay;

                if (_hostMap.TryGetValueBySubKey(idOrHost, out cInfo) && null != cInfo)
                    return cInfo.UsingWsRelay;
            }
            return false;
        }

        public static bool IsFwHostEnabled(string idOrHost)
        {
            if (!idOrHost.IsEmpty())
            {
                // Unknown clients report the firewall host flag as off.
                idOrHost = idOrHost.Replace(":0", string.Empty);
                ConnectionInfo cInfo = null;
                if (_hostMap.TryGetValue(idOrHost, out cInfo) && null != cInfo)
                    return cInfo.FwHostEnabled;

                if (_hostMap.TryGetValueBySubKey(idOrHost, out cInfo) && null != cInfo)
                    return cInfo.FwHostEnabled;
            }
            return false;
        }

        /// <summary>
        /// Writes the flag on the stored instance rather than a copy; if the id and host keys name
        /// two different entries, both are updated.
        /// </summary>
        public static void SetFwHostEnabled(string idOrHost, bool enabled = true)
        {
            if (!idOrHost.IsEmpty())
            {
                idOrHost = idOrHost.Replace(":0", string.Empty);
                ConnectionInfo cInfo = null;
                if (_hostMap.TryGetValue(idOrHost, out cInfo))
                    cInfo.FwHostEnabled = enabled;

                if (_hostMap.TryGetValueBySubKey(idOrHost, out cInfo))
                    cInfo.FwHostEnabled = enabled;
            }
        }

        /// <summary>
        /// ThinClient should report for new settings
        /// </summary>
        /// <param name="idOrHost">ThinClient ID or IP:Port</param>
        /// <returns></returns>
        public static bool ShouldReRegister(string idOrHost)
        {
            // For a client that is not in the table, the answer is true.
            if (!idOrHost.IsEmpty())
            {
                idOrHost = idOrHost.Replace(":0", string.Empty);
                ConnectionInfo cInfo = null;
                if (_hostMap.TryGetValue(idOrHost, out cInfo))
                    return cInfo.ShouldReregister;

                if (_hostMap.TryGetValueBySubKey(idOrHost, out cInfo) && null != cInfo)
                    return cInfo.ShouldReregister;
            }
            return true;
        }

        /// <summary>
        /// Set ThinClient to should report flag on
        /// </summary>
        /// <param name="idOrHost">ThinClient ID or IP:Port</param>
        public static void SetReregister(string idOrHost)
        {
            // Only turns the flag on; nothing in this class clears it, so it stays on until the
            // entry is replaced by a new ConnectionInfo, whose flag starts false.
            if (!idOrHost.IsEmpty())
            {
                idOrHost = idOrHost.Replace(":0", string.Empty);
                ConnectionInfo cInfo = null;
                if (_hostMap.TryGetValue(idOrHost, out cInfo))
                    cInfo.ShouldReregister = true;

                if (_hostMap.TryGetValueBySubKey(idOrHost, out cInfo))
                    cInfo.ShouldReregister = true;
            }
        }

        /// <summary>
        /// ThinClient should report for new settings
        /// </summary>
        /// <param name="idOrHost">ThinClient ID or IP:Port</param>
        /// <returns></returns>
        public static bool ShouldRefresh(string idOrHost)
        {
            // Returns true for clients that are not in the table, as ShouldReRegister does.
            if (!idOrHost.IsEmpty())
            {
                idOrHost = idOrHost.Replace(":0", string.Empty);
                ConnectionInfo cInfo = null;
                if (_hostMap.TryGetValue(idOrHost, out cInfo))
                    return cInfo.ShouldRefresh;

                if (_hostMap.TryGetValueBySubKey(idOrHost, out cInfo) && null != cInfo)
                    return cInfo.ShouldRefresh;
            }
            return true;
        }

        /// <summary>
        /// Set ThinClient to should report flag on
        /// </summary>
        /// <param name="idOrHost">ThinClient ID or IP:Port</param>
        public static void SetRefresh(string idOrHost)
        {
            if (!idOrHost.IsEmpty())
            {
                idOrHost = idOrHost.Replace(":0", string.Empty);
                ConnectionInfo cInfo = null;
                if (_hostMap.TryGetValue(idOrHost, out cInfo))
                    cInfo.ShouldRefresh = true;

                if (_hostMap.TryGetValueBySubKey(idOrHost, out cInfo))
                    cInfo.ShouldRefresh = true;
            }
        }

        /// <summary>
        /// Empties the table; wait events and the database are affected only if the table reports
        /// this as Add, Replace or Remove.
        /// </summary>
        public static void Clear()
        {
            _hostMap.Clear();
        }

        /// <summary>
        /// Remove a client from the connected list. This remove method will remove all by <paramref name="idOrHost"/> matched entries
        /// </summary>
        /// <param name="idOrHost">Client ID or IP:Port</param>
        /// <param name="refreshConsole">Pass <c>true</c> to refresh the console client list after this method</param>
        public static void Remove(string idOrHost, bool refreshConsole = true)
        {
            if (!idOrHost.IsEmpty())
            {
                idOrHost = idOrHost.Replace(":0", string.Empty);
                _hostMap.ContainsKey(idOrHost);
                try
                {
                    // Both removals run, so a value given as an id drops that entry and also drops
                    // any entry whose host string it matches. Failures are logged and swallowed so
                    // the console refresh below still happens.
                    _hostMap.Remove(idOrHost);
                    _hostMap.RemoveBySubKey(idOrHost);
                }
                catch (Exception ex)
                {
                    ServerLog.LogError("Remove: Exception removing " + idOrHost + " from memory: " + ex.Message);
                }
                if (refreshConsole)
                    MgrThinClient.Instance.RefreshConsoleClientsView();
            }
        }

        /// <summary>
        /// Set a client to off-line
        /// </summary>
        /// <param name="idOrHost"></param>
        public static void SetToOffline(string idOrHost, bool refreshConsole = true)
        {
            // Going offline means leaving the table; through the change handler this writes alive
            // false to the database and releases offline waiters.
            Remove(idOrHost, refreshConsole);
        }

        /// <summary>
        /// Call this to have a client pending connection
        /// </summary>
        /// <param name="host">Bot host ip address</param>
        /// <param name="id">ThinClient host id</param>
        public static void Register(string id, IPAddress host, AgentType agent, bool refreshConsole = true)
        {
            ServerLog.LogDebug($"Register called: id={id}, host={host}, agent={agent}");
            
            if (!id.IsEmpty() && host != null)
            {
                // Don't overwrite WsRelay connections with direct connections
                ConnectionInfo existingConnInfo = null;
                // An existing relay entry for this id takes precedence over a direct registration:
                // the call returns without changing the table or refreshing the console.
                if (_hostMap.TryGetValue(id, out existingConnInfo) && existingConnInfo != null && existingConnInfo.UsingWsRelay)
                {
                    ServerLog.LogDebug("Register: Skipping " + id + " - already using WsRelay");
                    return;
                }
                
                ServerLog.LogDebug("Register: Adding connection " + id + " to _hostMap");
                // The host key is the bare address text with no port, and the new entry is alive
                // with both ports 0; AddOrUpdate replaces any direct entry for this id and so
                // drives the online handling.
                _hostMap.AddOrUpdate(id, host.ToString(), new ConnectionInfo(id, host, agent, true));
                if (refreshConsole)
                    MgrThinClient.Instance.RefreshConsoleClientsView();
            }
            else
            {
                ServerLog.LogWarning($"Register: Invalid parameters - id={id}, host={host}");
            }
        }

        public static ConnectionInfo RegisterWsRelay(string id, IPEndPoint host, AgentType agent, 
            IPEndPoint publicEndPoint = null, IPAddress privateIp = null, bool refreshConsole = true)
        {
            ServerLog.LogDebug($"RegisterWsRelay called: id={id}, host={host}, agent={agent}");
            
            if (!id.IsEmpty() && host != null)
            {
                // The relay entry keeps the endpoint's port, so its host key, HostString, includes
                // the port, unlike the key Register stores. It overwrites any existing entry for
                // the id, whether direct or relay.
                ConnectionInfo public_info = new ConnectionInfo(id, host, agent, true, publicEndPoint, privateIp, true);
                ServerLog.LogDebug($"RegisterWsRelay: Adding connection {id} to _hostMap, Alive={public_info.Alive}");
                _hostMap.AddOrUpdate(id, public_info.HostString, public_info);
                if (refreshConsole)
                    MgrThinClient.Instance.RefreshConsoleClientsView();

                return public_info;
            }
            else
            {
                ServerLog.LogWarning($"RegisterWsRelay: Invalid parameters - id={id}, host={host}");
            }
            return null;
        }

        public static void RegisterWsRelay(ConnectionInfo connInfo, bool refreshConsole = true)
        {
            if (connInfo != null)
            {
                // Stores the caller's own instance rather than a copy, then saves its relay
                // details through DAOThinClient before the console refresh.
                _hostMap.AddOrUpdate(connInfo.Id, connInfo.HostString, connInfo);
                DAOThinClient.UpdateWsRelayInfo(connInfo);
                if (refreshConsole)
                    MgrThinClient.Instance.RefreshConsoleClientsView();
            }
            else
            {
                ServerLog.LogWarning("RegisterWsRelay: connInfo is null");
            }
        }
        /// <summary>
        /// Get connection info of the given id or client IP address
        /// </summary>
        /// <param name="idOrHost">The client id or IP:port</param>
        /// <returns>A copy of <see cref="ConnectionInfo"/> for the given client or <c>null</c> if not found</returns>
        public static ConnectionInfo GetInfo(string idOrHost)
        {
            if (!idOrHost.IsEmpty())
            {
                idOrHost = idOrHost.Replace(":0", string.Empty);
                ConnectionInfo cInfo = null;
                // MemberwiseClone is shallow: flags changed on the copy do not reach the table,
                // while the address and endpoint objects remain shared references.
                if (_hostMap.TryGetValue(idOrHost, out cInfo))
                    return cInfo.Clone() as ConnectionInfo;

                if (_hostMap.TryGetValueBySubKey(idOrHost, out cInfo))
                    return cInfo.Clone() as ConnectionInfo;
            }
            return null;
        }

        public static void RefreshWsRelay(string id)
        {
            // Works on a copy from GetInfo and sends "tcrefresh" with the client id to the stored
            // host address; direct or unknown clients get nothing, and whether the send succeeded
            // is not reported.
            ConnectionInfo cInfo = GetInfo(id);
            if (cInfo != null && cInfo.UsingWsRelay)
            {
                Dictionary<string, object> param = new Dictionary<string, object>();
                param.Add("tcid", id);
                MgrJsonRpcServer.Instance.SendJsonRpcRequest(cInfo.Host.Address, "tcrefresh", param);
            }
        }

        public static void RefreshWsRelay(ConnectionInfo connInfo)
        {
            // Sends the same request from an instance the caller already holds, skipping the table
            // lookup.
            if (connInfo != null && connInfo.UsingWsRelay)
            {
                Dictionary<string, object> param = new Dictionary<string, object>();
                param.Add("tcid", connInfo.Id);
                MgrJsonRpcServer.Instance.SendJsonRpcRequest(connInfo.Host.Address, "tcrefresh", param);
            }
        }

        public static bool SendFileWsRelay(string id, string file, string destdir, string httppath, string eventname)
        {
            ConnectionInfo cInfo = GetInfo(id);
            if (cInfo != null && cInfo.UsingWsRelay)
            {
                var ipstr = cInfo.Host.Address.ToString();
                IPAddress remoteip = cInfo.Host.Address;
                if (ipstr.IndexOf("127.") == 0) remoteip = System.Net.IPAddress.Parse("127.0.0.1");
                Dictionary<string, object> param = new Dictionary<string, object>();
                param.Add("tcid", id);
                param.Add("httppath", httppath);
                param.Add("file", file);
                param.Add("destdir", destdir);
                param.Add("endevent", eventname);
                // True means the JSON-RPC server accepted the request for sending, not that the
                // file arrived; the end event name travels with the request as "endevent".
                if (MgrJsonRpcServer.Instance.SendJsonRpcRequest(remoteip, "tcsendfile", param))
                    return true;
            }
            return false;
        }
        public static bool DisconnectEndPoint(string id, string reason, IPEndPoint cc = null)
        {
            ConnectionInfo cInfo = GetInfo(id);
            // An explicit endpoint cc takes precedence over the stored address and allows a
            // disconnect for an id that is not in the table; only when both are missing does the
            // method return false without sending.
            if (cc == null && cInfo == null)
                return false;
            IPAddress addr = cc != null ? cc.Address : cInfo.Host.Address;
            Dictionary<string, object> param = new Dictionary<string, object>();
            param.Add("tcid", id);
            param.Add("reason", reason);
            return MgrJsonRpcServer.Instance.SendJsonRpcRequest(addr, "tcdisconnect", param);
        }

        private static string NextDirectMsgId(string clientId)
        {
            // Interlocked.Increment keeps ids unique across threads; because the counter starts at
            // 1, the first id for client "abc" is "tcdirectrpc-abc-2".
            return string.Format("tcdirectrpc-{0}-{1}", clientId, Interlocked.Increment(ref directMsgIndex));
        }

        public static string SendDirectRpc(string id, string methodName, Dictionary<string, object> parameters)
        {
            // Blocks the caller until a reply arrives or two minutes pass, and reports every
            // failure as a string starting with "error:" instead of throwing. Only relay clients
            // can be reached.
            string response = null;
            ConnectionInfo cInfo = GetInfo(id);
            if (cInfo != null && cInfo.UsingWsRelay)
            {
                var ipstr = cInfo.Host.Address.ToString();
                IPAddress remoteip = cInfo.Host.Address;
                if (ipstr.IndexOf("127.") == 0) remoteip = System.Net.IPAddress.Parse("127.0.0.1");
                using (ManualResetEvent done = new ManualResetEvent(false))
                {
                    string msgId = NextDirectMsgId(id);
                    // The callback runs on another thread and writes the captured response
                    // variable before setting done, so the value read after WaitOne is the reply
                    // text.
                    bool sent = MgrJsonRpcServer.Instance.SendJsonRpcRequest(remoteip, "tcdirectrpc", new Dictionary<string, object> { { "tcid", id }, { "method", methodName }, { "params", parameters }, { "id", msgId } }, delegate (AsyncJsonRequestContext resObj)
                    {
                        try
                        {
                            if (resObj.Response.Result != null)
                            {
                                response = UnwrapDirectRpcResult(resObj.Response.Result);
                            }
                            else
                            {
                                response = "error: empty response";
                            }
                        }
                        catch (Exception ex)
                        {
                            response = "error: " + ex.Message;
                        }
                        finally
                        {
                            done.Set();
                        }
                    });
                    // A failed send skips the wait entirely; a timeout overwrites whatever
                    // response holds at that moment.
                    if (!sent)
                    {
                        response = string.Format("error: direct rpc not sent, id = {0}", id);
                    }
                    if (sent && !done.WaitOne(TimeSpan.FromMinutes(2)))
                    {
                        response = string.Format("error: response wait timed out, id = {0}", id);
                    }
                }
            }
            else
            {
                response = string.Format("error: no relay session on this endpoint, id = {0}", id);
            }
            return response;
        }

        private static string UnwrapDirectRpcResult(object result)
        {
            // Converts a reply to plain text in this order: a string as it is, then a Value
            // property holding a string or primitive, then the result's ToString with one pair of
            // surrounding double quotes removed, so "\"ok\"" becomes "ok". A Value that is neither
            // string nor primitive falls through to the ToString step on the whole result.
            if (result == null) return null;
            string s = result as string;
            if (s != null) return s;
            System.Reflection.PropertyInfo valueProp = result.GetType().GetProperty("Value");
            if (valueProp != null)
            {
                var val = valueProp.GetValue(result, null);
                string vs = val as string;
                if (vs != null) return vs;
                if (val != null && val.GetType().IsPrimitive) return val.ToString();
            }
            s = result.ToString();
            if (s != null && s.Length >= 2 && s[0] == '"' && s[s.Length - 1] == '"')
                s = s.Substring(1, s.Length - 2);
            return s;
        }


        /// <summary>
        /// Counter behind NextDirectMsgId, changed only through Interlocked.Increment.
        /// </summary>
        static int directMsgIndex = 1;
        /// <summary>
        /// Asks the client for a port for the given purpose. It makes up to 10 tries, waits up to
        /// 120 seconds for each reply and pauses 5 seconds after each try without a port, so a
        /// caller can block for about 21 minutes (10 × 125 seconds). It throws when the client is
        /// unknown and no endpoint is given, or when no positive port is obtained.
        /// </summary>
        public static int GetOnDemandPort(string id, string purpose, IPEndPoint cc = null)
        {
            int port = -1;
            ConnectionInfo cInfo = GetInfo(id);
            if (cc == null && cInfo == null)
                throw new Exception(String.Format("GetOnDemandPort - Unknown client {0}", id));
            IPAddress remoteAddr = cc != null ? cc.Address : cInfo.Host.Address;

            ServerLog.LogDebug(Level.Debug, "{0} EKT ip: {1}, id: {2}, ...", "GetOnDemandPort", remoteAddr.ToString(), id);

            int iters = 10;
            bool isRpcTimeout = false;
            while (iters-- > 0) 
            {
                isRpcTimeout = false;
                {
                    System.Guid guid = System.Guid.NewGuid();
                    string eventname = guid.ToString();


                    // A named, system-wide auto-reset event with a fresh GUID name for each try;
                    // the callback reopens it by name with OpenExisting instead of capturing the
                    // local handle.
                    EventWaitHandle evt = new EventWaitHandle(false, EventResetMode.AutoReset, eventname);

                    if (MgrJsonRpcServer.Instance.SendJsonRpcRequest(remoteAddr, "ondemandport", new Dictionary<string, object>{ { "tcid", id }, { "purpose", purpose } }, delegate (AsyncJsonRequestContext resObj)
                        {
                            if (resObj.Response.Result != null)
                            {
                                // The result text is stripped of surrounding braces, split on ':'
                                // and the second piece is parsed, so "{port:5901}" yields 5901.
                                string[] responseTokens = resObj.Response.Result.ToString().Trim(new char[] { '{', '}' }).Split(':');
                                port = Int32.Parse(responseTokens[1]);
                            }

                            EventWaitHandle evt_stopwait = EventWaitHandle.OpenExisting(eventname);
                            evt_stopwait.Set();
                            evt_stopwait.Close();
                        }))
                        {
                            // If no reply comes within 120 seconds, port keeps whatever value it
                            // already had, and the loop tries again.
                            evt.WaitOne(120 * 1000);
                            evt.Close();

                            // port=0 : no available port 
                            if (port == 0) 
                            {
                                isRpcTimeout = true;
                            }
                        }
                }

                // Check port
                if( port > 0 )  break;  // loop breaker
                // Reached after every try that did not yield a positive port, including tries
                // whose send failed.
                Thread.Sleep(5000);
            }


            // Check there is any port availabe!
            if (port <= 0)
            {
                // isRpcTimeout is only true when the last attempt got an answer of port 0. Any
                // other path that reaches here without a port is reported as a JSON-RPC error
                // instead.
                if(isRpcTimeout)
                {
                    ServerLog.LogDebug(Level.Error, "{0} EKT No more on damand ports available ...", "GetOnDemandPort");
                    throw new Exception(String.Format("GetOnDemandPortNoPort - No available CC ports"));
                }
                else
                {
                    ServerLog.LogDebug(Level.Error, "{0} EKT Json Rpc error ...", "GetOnDemandPort");
                    throw new Exception(String.Format("GetOnDemandPortJson - Json Rcp error"));
                }
            }
                
            return port;
        }


        /// <summary>
        /// Database errors are logged and swallowed so that a failed write never escapes the change
        /// handler or the caller; empty ids are skipped.
        /// </summary>
        private static void UpdateDatabaseAliveStatus(string clientId, bool alive)
        {
            try
            {
                if (!string.IsNullOrEmpty(clientId))
                {
                    DAOThinClient.UpdateAliveStatus(clientId, alive);
                }
            }
            catch (Exception ex)
            {
                ServerLog.LogError("UpdateDatabaseAliveStatus: Failed to update alive status for client " + clientId + ": " + ex.Message);
            }
        }

        /// <summary>
        /// Update connection alive status manually (for API calls that don't trigger CollectionChanged events)
        /// </summary>
        /// <param name="clientId">Client ID</param>
        /// <param name="alive">Alive status</param>
        public static void UpdateConnectionAliveStatus(string clientId, bool alive)
        {
            try
            {
                if (!string.IsNullOrEmpty(clientId))
                {
                    ConnectionInfo connInfo = null;
                    // Changes Alive in place on the stored instance, which raises no table change,
                    // so this call does not release online or offline waiters; the database is
                    // written directly instead. Unknown ids are ignored.
                    if ((_hostMap.TryGetValue(clientId, out connInfo) || _hostMap.TryGetValueBySubKey(clientId, out connInfo)) && connInfo != null)
                    {
                        connInfo.Alive = alive;
                        UpdateDatabaseAliveStatus(clientId, alive);
                        ServerLog.LogDebug($"UpdateConnectionAliveStatus: Updated alive status for {clientId} to {alive}");
                    }
                }
            }
            catch (Exception ex)
            {
                ServerLog.LogError($"UpdateConnectionAliveStatus: Failed to update alive status for client {clientId}: {ex.Message}");
            }
        }
    }

    /// <summary>
    /// Per-client connection record. The stored state is the address and the ports; Host and
    /// HostString are computed from them on every access, so each read of Host returns a new
    /// IPEndPoint.
    /// </summary>
    [Serializable]
    public class ConnectionInfo : IEquatable<ConnectionInfo>, ICloneable
    {
        protected string regCode = string.Empty;

        public string Id { get; protected set; }
        public IPAddress IpAddress { get; protected set; }
        public int HttpWsPort { get; set; }
        public int VncWsPort { get; set; }
        public int SshWsPort { get; set; }
        public int MsRpcWsPort { get; set; }
        public int RdpWsPort { get; set; }

        public IPEndPoint Host 
        {
            get
            {
                if(IpAddress != null)
                {
                    return new IPEndPoint(IpAddress, HttpWsPort > 0 ? HttpWsPort : MsRpcWsPort);
                }
                return null;
            }

            set
            {
                if (value == null)
                {
                    IpAddress = null;
                    MsRpcWsPort = HttpWsPort = 0;
                }
                else
                {
                    IpAddress = value.Address;
                    MsRpcWsPort = HttpWsPort = value.Port;
                }
            }
        }

        public string HostString
        {
            get
            {
                if(Host == null)
                {
                    return string.Empty;
                }
                else
                {
                    return Host.ToSimpleString();
                }
            }
            set
            {
                // An empty string clears Host; any other text is parsed by ParseIPEndPoint.
                Host = !value.IsEmpty() ? value.ParseIPEndPoint() : null;
            }
        }

        public AgentType AgentType { get; set; }
        public bool ShouldReregister { get; set; }
        public bool ShouldRefresh { get; set; }
        public bool UsingWsRelay { get; set; }
        public bool FwHostEnabled { get; set; }

        public IPEndPoint PublicEndPoint { get; set; }
        public IPAddress PrivateIp { get; set; }

        public string RegistrationCode
        {
            get
            {
                return regCode;
            }
            set
            {
                // Null or empty input is stored as an empty string, so the code is never null.
                regCode = !value.IsEmpty() ? value : string.Empty;
            }
        }
        public Version AgentVersion { get; set; }
        public bool Alive { get; set; }

        /// <summary>
        /// Direct-connection form: the address is required, the ports stay 0 so Host carries port
        /// 0, and PublicEndPoint is the same address with port 0.
        /// </summary>
        public ConnectionInfo(string id, IPAddress ipAddress, AgentType agentType, bool alive = true)
        {
            if (ipAddress == null) throw new ArgumentNullException("ipAddress");

            Id = !id.IsEmpty() ? id : string.Empty;
            PublicEndPoint = new IPEndPoint(IpAddress = ipAddress, 0);
            AgentType = agentType;
            Alive = alive;
        }

        /// <summary>
        /// Relay form: a null remoteEP is accepted and, through the Host setter, leaves the address
        /// and ports cleared.
        /// </summary>
        public ConnectionInfo(string id, IPEndPoint remoteEP, AgentType agentType, bool usingWsRelay = false, 
            IPEndPoint publicEndPoint = null, IPAddress privateIp = null, bool alive = true)
        {
            Id = !id.IsEmpty() ? id : string.Empty;
            Host = remoteEP;
            AgentType = agentType;
            UsingWsRelay = usingWsRelay;
            PublicEndPoint = publicEndPoint;
            PrivateIp = privateIp;
            Alive = alive;
        }

        #region IEquatable
        public override bool Equals(object obj)
        {
            return obj is ConnectionInfo && this.Equals(obj as ConnectionInfo);
        }

        /// <summary>
        /// Two records are equal when Host, Id (ignoring case), AgentType, ShouldRefresh and
        /// UsingWsRelay match. Alive, ShouldReregister, FwHostEnabled, the Vnc, Ssh and Rdp ports,
        /// the public and private endpoints and the version play no part.
        /// </summary>
        public bool Equals(ConnectionInfo other)
        {
            if (other == null) return false;
            if(Host != null)
            {
                if (!Host.Equals(other.Host))
                {
                    return false;
                }
            }
            else
            {
                if(other.Host != null)
                {
                    return false;
                }
            }

            if (Id.EqualsIgnoreCase(other.Id)
                && AgentType.Equals(other.AgentType)
                && ShouldRefresh.Equals(other.ShouldRefresh)
                && UsingWsRelay.Equals(other.UsingWsRelay))
                return true;

            return false;
        }

        /// <summary>
        /// Both values are cast to object before the null tests so those tests do not call this
        /// operator again and recurse.
        /// </summary>
        public static bool operator ==(ConnectionInfo a, ConnectionInfo b)
        {
            // If both are null, or both are same instance, return true.
            if (System.Object.ReferenceEquals(a, b))
            {
                return true;
            }

            // If one is null, but not both, return false.
            if (((object)a == null) || ((object)b == null))
            {
                return false;
            }

            // Return true if the fields match:
            return a.Equals(b);
        }

        public static bool operator !=(ConnectionInfo a, ConnectionInfo b)
        {
            return !(a == b);
        }

        /// <summary>
        /// Hashes Host, AgentType, ShouldRefresh and UsingWsRelay, so instances that Equals
        /// reports as equal hash alike.
        /// </summary>
        public override int GetHashCode()
        {
            int hash = Host != null ? Host.GetHashCode() : 0;
            hash = hash * 31 + AgentType.GetHashCode();
            // With ShouldRefresh and UsingWsRelay both true, the last step adds 3; Id is left out,
            // which is still consistent with Equals.
            return hash * 31 + (ShouldRefresh ? 2 : 0) + (UsingWsRelay ? 1 : 0);
        }
        #endregion
        #region ICloneable
        public object Clone()
        {
            // Shallow copy: the IpAddress, PublicEndPoint, PrivateIp and AgentVersion references
            // are shared with the original.
            return this.MemberwiseClone();
        }
        #endregion
        #region Misc
        public override string ToString()
        {
            return string.Format("[ID:{0},IPAddress:{1},Host:{2},PublicEndPoint:{3},AgentType:{4},AgentVersion:{5},Alive:{6}]", this.Id, this.IpAddress, this.HostString, PublicEndPoint, AgentType, AgentVersion, Alive);
        }
        #endregion

    }

    /// <summary>
    /// Firmware update failure with a numeric code and details about the target client and host.
    /// Message returns its own field instead of the base message, so it is empty unless a non-empty
    /// message was passed to the constructor.
    /// </summary>
    public class FirmwareUpdateException : Exception
    {
        public Common.ThinClient TargetClient { get; set; }
        public bool UsingPeer { get; set; }
        public string HostAddress { get; set; }
        public string HostPath { get; set; }
        public int Code { get; set; }

        protected string message = string.Empty;

        public override string Message
        {
            get
            {
                return message;
            }
        }

        public FirmwareUpdateException(int code, string message = null)
        {
            Code = code;
            if (!message.IsEmpty())
                this.message = message;
        }
    }

    public class SignedFirmwareValidationException : Exception
    {
        /// <summary>
        /// Passes its message to the base Exception, unlike FirmwareUpdateException, which keeps
        /// its own field.
        /// </summary>
        public SignedFirmwareValidationException(string message) : base(message) { }
    }
}
