/*
 * Carries out server-side operations on Linux thin clients that reach the server directly or
 * through a WebSocket relay: flashing a BIOS package, refreshing a relay client's inventory
 * record, registering its XProp XmlConfigs, and pulling its configuration into a new config group.
 * Most methods first resolve the client's address from AgentConnections, falling back to the
 * cached LastIP, and then pass it through OndemandPort before any HTTP call. FlashBios,
 * RegisterXprops, GetConfig and GetXmlConfig throw IdLockedException when the ID is locked by
 * another task, which leaves queueing to the caller. FlashBios, GetConfig and GetXmlConfig then
 * hold the MgrThinClient ID lock under their own tag and release it in a finally block. GetConfig
 * releases its lock before calling RegisterXprops, because that method rejects a locked ID.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using System.Threading;
using Brimelio.Manager.Common;
using Brimelio.Manager.Logging;
using Brimelio.Manager.NxcApi;
using Brimelio.Manager.Plugins;
using Brimelio.Manager.Plugins.XmlConfig;
using Brimelio.Manager.Server.Data;
using Brimelio.Manager.Server.DBRegistry;
using Brimelio.Manager.Settings;
using Brimelio.Manager.Toolkit;
using m = Brimelio.Manager;
using tc = Brimelio.Manager.Common;
using Newtonsoft.Json;
using System.IO.Compression;

namespace Brimelio.Manager.Server.TC
{
    internal partial class ObderenAgentManager
    {
        /// <summary>
        /// Flashes BIOS on the specified client.
        /// </summary>
        /// <param name="opId">Valid operation ID. Set to -1 to look up the pending BIOS flash operation of the client.</param>
        public static bool FlashBios(int opId, m.Common.ThinClient tc, string biosName)
        {
            // Until OndemandPort rewrites it, this address only labels log messages. It is the
            // live connection's address when AgentConnections has one, otherwise the client's last
            // known IP.
            string clientIpStr = string.Empty;

            if (tc == null)
            {
                ServerLog.LogWarning("Invalid client specified.");
                return false;
            }

            if (string.IsNullOrWhiteSpace(clientIpStr = AgentConnections.GetIpString(tc.Id)))
            {
                clientIpStr = tc.LastIP;
            }

            // Any opId of zero or less, such as -1, is replaced by the first in-progress
            // FLASH_BIOS operation recorded for this client. With no match, FirstOrDefault yields
            // 0, and every later message and status update is passed that ID.
            if (opId <= 0)
            {
                opId = DAOThinClientOperation.Find(tc.Id, ThinClientOperationStatus.IN_PROGRESS, ThinClientOperationType.FLASH_BIOS).FirstOrDefault();
            }

            //check if BIOS package name is valid
            BiosInfo biosInfo = BiosManager.Find(biosName);

            // An unknown package name is logged and written to the operation record, and false is
            // returned before any lock is taken.
            if (biosInfo == null)
            {
                ServerLog.LogError("(" + tc.Name + ", " + tc.Id + ", " + clientIpStr + ") BIOS package '" + biosName + "' not found.");
                DAOThinClientOperation.UpdateMessage(opId, "BIOS package '" + biosName + "' not found.");
                return false;
            }

            //check if BIOS package is compatible with client model
            if (string.IsNullOrWhiteSpace(tc.BiosModel) || !biosInfo.IsCompatibleWith(tc.BiosModel))
            {
                // A blank BiosModel short-circuits before IsCompatibleWith is called, so a client
                // that never reported a BIOS model is always rejected.
                ServerLog.LogError("(" + tc.Name + ", " + tc.Id + ", " + clientIpStr + ") BIOS package '" + biosInfo.Name + "' (" + biosInfo.ModelString + " " + biosInfo.VersionString + ") is not compatible with client (" + tc.Model + ").");
                DAOThinClientOperation.UpdateMessage(opId, "BIOS package '" + biosInfo.Name + "' (" + biosInfo.ModelString + " " + biosInfo.VersionString + ") is not compatible with '" + tc.Name + "' (" + tc.Model + ").");
                return false;
            }

            //check if client is online
            if (!tc.Alive)
            {
                // Only the cached Alive flag is checked here. Unlike GetConfig, no discovery
                // refresh is attempted before giving up.
                ServerLog.LogWarning("(" + tc.Name + ", " + tc.Id + ", " + clientIpStr + ") Client is not online.");
                DAOThinClientOperation.UpdateMessage(opId, "Client does not appear to be online.");
                return false;
            }

            //check if ID is currently being locked
            if (MgrThinClient.Instance.IsLocked(tc.Id))
            {
                ServerLog.LogWarning("(" + tc.Name + ", " + tc.Id + ", " + clientIpStr + ") ID has been locked by another task.");

                // Unlike the checks above, a locked ID throws, carrying the client ID, and leaves
                // the operation message unchanged.
                throw new IdLockedException("ID has been locked by another task.") { ClientId = tc.Id };
            }

            // From here on clientIpStr is the host (and port) placed in the flash URL, not just a
            // log label.
            clientIpStr = OndemandPort(tc, clientIpStr, "lhttp");
            try
            {
                // The lock is taken inside the try, so the finally releases it on every way out,
                // including the early returns inside the response loop.
                MgrThinClient.Instance.LockId(tc.Id, "BIOS_FLASH");

                // The base URL depends on UsingWsRelay, so a relayed client is given the image
                // store address that applies to relay connections.
                string imageUrl = GetImageStoreBaseUrl(tc.UsingWsRelay) + "/BiosPackages/" +
                    biosInfo.Name;
                // The URL is Base64-encoded from its UTF-8 bytes and then URL-encoded, because
                // Base64 output can contain '+', '/' and '=', which would otherwise be altered in
                // a query string. For example, '+' becomes "%2B".
                string urlParam = WebUtility.UrlEncode(Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(imageUrl)));

                ServerLog.LogDebug("BIOS URL: " + imageUrl);

                HttpWebRequest req = (HttpWebRequest)WebRequest.Create("http://" + clientIpStr + "/cgi-bin/" + MethodName.flash_bios.Cgi() + "?url=" + urlParam +
                    "&md5=" + biosInfo.Md5Checksum);
                // The same millisecond timeout later bounds each of the two reboot waits, so every
                // phase gets the full FwUpdateTimeout separately.
                req.Timeout = req.ReadWriteTimeout = MgrSettings.Instance.FwUpdateTimeout;
                if (MgrSettings.Instance.BypassProxy)
                {
                    // A null Proxy makes the request connect to the client directly instead of
                    // through any configured system proxy.
                    req.Proxy = null;
                }

                ServerLog.LogDebug("URI: {0}, Timeout: {1}, ReadWriteTimeout: {2}", req.RequestUri, req.Timeout, req.ReadWriteTimeout);

                // The status is set before the blocking request, so the operation shows as in
                // progress while the client works.
                DAOThinClientOperation.UpdateStatus(opId, ThinClientOperationStatus.IN_PROGRESS, "Flashing BIOS '" + biosInfo.Name + "' (" + biosInfo.ModelString + " " + biosInfo.VersionString + ")...");

                // GetResponse blocks until response headers arrive. Any exception it raises
                // reaches the catch below and is rethrown to the caller.
                using (HttpWebResponse res = (HttpWebResponse)req.GetResponse())
                {
                    if (res != null)
                    {
                        using (StreamReader r = new StreamReader(res.GetResponseStream()))
                        {
                            // The client's output is consumed line by line while the flash runs,
                            // and every line goes to the debug log with the image URL.
                            while (!r.EndOfStream)
                            {
                                string line = r.ReadLine();

                                ServerLog.LogDebug("(" + clientIpStr + ") [Host: " + imageUrl + "] " + line);

                                if (!string.IsNullOrWhiteSpace(line))
                                {
                                    // "error" is tested before "starting", case-insensitively, so
                                    // a line containing both words fails the operation. For
                                    // example, "Starting flash... ERROR" marks it FAILED and
                                    // returns at once.
                                    if (line.Contains("error", StringComparison.OrdinalIgnoreCase))
                                    {
                                        DAOThinClientOperation.UpdateStatus(opId, ThinClientOperationStatus.FAILED, "Error occurred when flashing BIOS '" + biosInfo.Name + "' (" + biosInfo.ModelString + " " + biosInfo.VersionString + ").");
                                        return false;
                                    }
                                    else if (line.Contains("starting", StringComparison.OrdinalIgnoreCase))
                                    {
                                        // A "starting" line only refreshes the in-progress
                                        // message. Any other text is ignored apart from logging.
                                        DAOThinClientOperation.UpdateStatus(opId, ThinClientOperationStatus.IN_PROGRESS, "Flashing BIOS '" + biosInfo.Name + "' (" + biosInfo.ModelString + " " + biosInfo.VersionString + ")...");
                                    }
                                }
                            }
                        }

                        // The status code is checked only after the whole body has been read
                        // without an error line.
                        if (res.StatusCode == HttpStatusCode.OK)
                        {
                            // A client still connected is expected to drop off. WaitOne returns
                            // false if the offline signal does not arrive within req.Timeout
                            // milliseconds.
                            if (AgentConnections.IsAlive(tc.Id))
                            {
                                ServerLog.LogDebug("(" + tc.Name + ", " + tc.Id + ", " + clientIpStr + ") Waiting for client to reboot...");
                                if (AgentConnections.RegisterWaitForOffline(tc.Id).WaitOne(req.Timeout))
                                {
                                    ServerLog.LogDebug("(" + tc.Name + ", " + tc.Id + ", " + clientIpStr + ") Client has gone offline.");
                                }
                                else
                                {
                                    ServerLog.LogError("(" + tc.Name + ", " + tc.Id + ", " + clientIpStr + ") Timed out waiting for client to reboot.");
                                    DAOThinClientOperation.UpdateStatus(opId, ThinClientOperationStatus.FAILED, "Timed out waiting for client to reboot.");
                                    return false;
                                }
                            }

                            // This is tested again rather than chained with else. It therefore
                            // covers both a client that was already offline when the body ended
                            // and one that has just gone offline.
                            if (!AgentConnections.IsAlive(tc.Id))
                            {
                                ServerLog.LogDebug("(" + tc.Name + ", " + tc.Id + ", " + clientIpStr + ") Waiting for client to come back online...");
                                DAOThinClientOperation.UpdateMessage(opId, "Waiting for client to come back online...");
                                if (AgentConnections.RegisterWaitForOnline(tc.Id).WaitOne(req.Timeout))
                                {
                                    ServerLog.LogDebug("(" + tc.Name + ", " + tc.Id + ", " + clientIpStr + ") Client has come back online.");
                                }
                                else
                                {
                                    ServerLog.LogError("(" + tc.Name + ", " + tc.Id + ", " + clientIpStr + ") Timed out waiting for client to come back online.");
                                    DAOThinClientOperation.UpdateStatus(opId, ThinClientOperationStatus.FAILED, "Timed out waiting for client to come back online.");
                                    return false;
                                }
                            }

                            // If the client is still not alive at this point, no status is written
                            // and the method falls through to return false.
                            if (AgentConnections.IsAlive(tc.Id))
                            {
                                // After a fixed five-second pause, the record is read again. The
                                // reported BIOS version then comes from the fresh tcNew, not from
                                // the tc that was passed in.
                                Thread.Sleep(5000);

                                m.Common.ThinClient tcNew = MgrThinClient.Instance.Get(tc.Id);

                                ServerLog.LogDebug("(" + tcNew.Name + ", " + tcNew.Id + ", " + tcNew.LastIP + ") Reported BIOS: " + tcNew.BiosModel + " " + tcNew.BiosVersion + ", Target BIOS: " + biosInfo.ModelString + " " + biosInfo.VersionString);
                                DAOThinClientOperation.UpdateMessage(opId, "Client back online, verifying reported client BIOS version...");

                                // A reported version passes if it equals the target or starts with
                                // it, ignoring case. For example, target "A12" accepts "a12" and
                                // "A12-rev2" but not "A11".
                                if (tcNew.BiosVersion.Equals(biosInfo.VersionString, StringComparison.OrdinalIgnoreCase) || tcNew.BiosVersion.StartsWith(biosInfo.VersionString, StringComparison.OrdinalIgnoreCase))
                                {
                                    ServerLog.LogMessage("(" + tcNew.Name + ", " + tcNew.Id + ", " + tcNew.LastIP + ") Successfully flashed BIOS '" + biosInfo.Name + "' (" + biosInfo.ModelString + " " + biosInfo.VersionString + ").");
                                    DAOThinClientOperation.UpdateStatus(opId, ThinClientOperationStatus.SUCCEEDED, "Successfully flashed BIOS '" + biosInfo.Name + "' (" + biosInfo.ModelString + " " + biosInfo.VersionString + ").");
                                    return true;
                                }
                                else
                                {
                                    ServerLog.LogError("(" + tcNew.Name + ", " + tcNew.Id + ", " + tcNew.LastIP + ") Reported BIOS version " + tcNew.BiosModel + " " + tcNew.BiosVersion + " does not match target '" + biosInfo.Name + "' (" + biosInfo.ModelString + " " + biosInfo.VersionString + ").");
                                    // A mismatch is marked FAILED but does not return here.
                                    // Control falls through to the final return false.
                                    DAOThinClientOperation.UpdateStatus(opId, ThinClientOperationStatus.FAILED, "Reported BIOS version " + tcNew.BiosModel + " " + tcNew.BiosVersion + " does not match target '" + biosInfo.Name + "' (" + biosInfo.ModelString + " " + biosInfo.VersionString + ").");
                                }
                            }
                        }
                        else
                        {
                            // A non-OK status code that reaches this point is logged and recorded
                            // with the code, and the method returns false below.
                            ServerLog.LogError(string.Format("({0}, {1}, {2}) Failed to flash BIOS '{3}' ({4} {5}) (Code: {6}).", tc.Name, tc.Id, clientIpStr, biosInfo.Name, biosInfo.ModelString, biosInfo.VersionString, res.StatusCode));
                            DAOThinClientOperation.UpdateStatus(opId, ThinClientOperationStatus.FAILED, string.Format("Failed to flash BIOS '{0}' ({1} {2}) (Code: {3}).", biosInfo.Name, biosInfo.ModelString, biosInfo.VersionString, res.StatusCode));
                        }
                    }
                }
            }
            catch (Exception e)
            {
                throw e;  //throw exception to controller so controller can handle queueing
            }
            finally
            {
                // This runs after the rethrow in the catch as well as after every return inside
                // the try, so the BIOS_FLASH lock is released on every path out.
                MgrThinClient.Instance.UnlockId(tc.Id, "BIOS_FLASH");
            }

            // This is reached after a non-OK status, a version mismatch, or a client that was not
            // alive after the reboot waits.
            return false;
        }

        /// <summary>
        /// Refreshes client info for WS relay clients
        /// </summary>
        public static string RefreshWsClient(string tcId, bool refreshOnly = false)
        {
            // An empty return means nothing was refreshed. On success the client ID produced by
            // the refresh is returned.
            string ret = string.Empty;
            ConnectionInfo info = AgentConnections.GetInfo(tcId);

            // Both the connection record and its Host endpoint must exist, otherwise only a
            // warning is logged.
            if (info != null && info.Host != null)
            {
                if (info.UsingWsRelay)
                {
                    ServerLog.LogDebug($"Connection Info: {info}");
                    IPEndPoint host = info.Host;
                    // On a relay connection, a port of 65535 is swapped for the one OndemandPort
                    // returns for this client. The address stays the same.
                    if (host.Port == 65535)
                    {
                        //get on-demand port
                        int port = OndemandPort(tcId, host, "lhttp");
                        host = new IPEndPoint(host.Address, port);
                    }
                    ServerLog.LogDebug(Level.Trace, $"({tcId}) Refreshing client: {host} ...");
                    // This delegates to the endpoint overload, which does the actual query and
                    // database update.
                    ret = RefreshWsClient(host, refreshOnly);
                }
                else
                {
                    // A non-relay client is handed to Register with its address only. The
                    // endpoint's port is not passed on.
                    ret = Register(info.Host.Address, refreshOnly);
                }
            }
            else
            {
                ServerLog.LogWarning("(" + tcId + ") Unable to refresh client. Connection info not found.");
            }

            return ret;
        }

        /// <summary>
        /// Queries a client endpoint for product, memory and extended information, copies it onto
        /// the cached client record, saves the record and optionally queues a configuration sync.
        /// It returns the client ID, or an empty string on any failure.
        /// </summary>
        public static string RefreshWsClient(IPEndPoint host, bool refreshOnly = false)
        {
            // With ExcludeLinux set, the method returns empty at once without contacting the
            // client.
            if (MgrSettings.Instance.ExcludeLinux)
                return string.Empty;

            // The refreshed record has to be saved, so nothing is fetched while the database is
            // disconnected.
            if (!DBConnection.Instance.Connected)
            {
                ServerLog.LogError("({0}) Unable to refresh client. Database connection not established.", host);
                return string.Empty;
            }

            // The endpoint's string form, including its port, is used as the target for this and
            // every later client query in this method.
            TzProduct info = GetInfo(host.ToString());

            if (info == null)
            {
                ServerLog.LogWarning("({0}) Unable to refresh client. Invalid product info received.", host);
                return string.Empty;
            }

            try
            {
                //make sure received ID string is valid
                if (!info.Id.IsEmpty())
                {
                    //get cached client info
                    m.Common.ThinClient tc = MgrThinClient.Instance.Get(info.Id);

                    //find existing connection info (refreshing client)
                    ConnectionInfo conn = AgentConnections.GetInfo(info.Id);

                    //if not found, try to search by IP as another attempt (for a client faking ID)
                    if (conn == null)
                    {
                        // The fallback looks the connection up by the endpoint's address. If that
                        // also fails, the method returns empty without logging.
                        conn = AgentConnections.GetInfo(host.ToSimpleString());
                        if (conn == null) //give up
                        {
                            return string.Empty;
                        }
                    }

                    // The matched connection record's Host and AgentType are overwritten with this
                    // endpoint and the TC type before the lock check, so this happens even when
                    // the refresh itself is skipped.
                    conn.Host = host;
                    conn.AgentType = AgentType.TC;

                    //check if ID is currently being locked
                    if (MgrThinClient.Instance.IsLocked(info.Id))
                    {
                        // Unlike the other operations, a locked ID is not an exception here. The
                        // refresh is skipped and the method ends by returning empty.
                        ServerLog.LogWarning("({0}, {1}, {2}) ID has been locked by another task.", info.Name, host, info.Id);
                    }
                    else
                    {
                        ServerLog.LogDebug(Level.Higher, "Refreshing Linux device {0}, {1}, {2} ...", info.Name, info.Id, host);

                        //populate client entry with current values
                        tc.Platform = ClientPlatform.Linux_x86_64;
                        // The discovery response replaces these fields outright. Platform and
                        // Authorized are forced, and Timestamp uses server local time.
                        tc.AgentType = AgentType.TC;
                        tc.MAC = info.MAC.ToUpper();
                        tc.Name = info.Name;
                        tc.Model = info.Model;
                        tc.VersionString = info.FirmwareVersion;
                        tc.Authorized = true;
                        tc.EWFState = EWFState.NotAvailable;
                        tc.HDDCap = (double)info.HDCapacity;
                        tc.Timestamp = DateTime.Now;

                        //see if info response is able to provide idle time, otherwise try to poll
                        if (!info.IdleTime.IsEmpty())
                        {
                            // The order of preference is idle time sent in the info response, then
                            // a separate poll if the client supports get_idletime, otherwise -1.
                            tc.IdleTimeString = info.IdleTime;
                        }
                        else if (SupportsMethod(host.ToString(), MethodName.get_idletime))
                        {
                            tc.IdleTime = GetIdleTime(host.ToString());
                        }
                        else
                        {
                            tc.IdleTime = -1;
                        }

                        //populate other fields not included in discovery response
                        TzMemInfo mem = GetMemInfo(host.ToString());
                        // When the memory query returns null, RAMCap and RAMFree keep their
                        // previous values.
                        if (mem != null)
                        {
                            tc.RAMCap = mem.MemTotal;
                            tc.RAMFree = mem.MemFree;
                        }

                        //process extended info
                        _ProcessExtendedInfo(host.ToString(), ref tc);

                        //process network IP address
                        tc.Info["SupportsDownloadLogs"] = SupportsMethod(host.ToString(), MethodName.get_logs_zip).ToString();
                        // LastIP changes only when the connection knows a public endpoint,
                        // otherwise the stored value is kept.
                        if (conn.PublicEndPoint != null)
                        {
                            tc.LastIP = conn.PublicEndPoint.ToSimpleString();
                        }

                        // The private IP comes from the first non-empty source: NetIp, then
                        // InetAddr, then a direct query on major versions 10, 11 and 16 that
                        // support get_inet_addr. An unparseable value does not move on to the next
                        // source. For example, NetIp "x" leaves pip null even if InetAddr is
                        // valid.
                        IPAddress pip = null;
                        if (!info.NetIp.IsEmpty())
                        {
                            if (!IPAddress.TryParse(info.NetIp, out pip))
                            {
                                pip = null;
                            }
                        }
                        else if (!info.InetAddr.IsEmpty())
                        {
                            if (!IPAddress.TryParse(info.InetAddr, out pip))
                            {
                                pip = null;
                            }
                        }
                        else if (TcVersionHelper.IsMajor(info.FirmwareVersion, new int[] { 10, 11, 16 }) && SupportsMethod(host.ToString(), MethodName.get_inet_addr))
                        {
                            pip = _GetInetAddr(host.ToString());
                        }

                        // PrivateIP is left unchanged when no address was obtained.
                        if (pip != null)
                        {
                            tc.PrivateIP = pip.ToString();
                        }

                        //save client entry with updated values
                        DAOThinClient.InsertOrUpdate(tc, false);

                        //check if client entry is in logical config group
                        MgrThinClient.Instance.AddLogicalClient(tc.Id);

                        //queue a sync on the configuration if client entry exists
                        if (!refreshOnly)
                        {
                            // With refreshOnly set, the record is still saved and added as a
                            // logical client, but no configuration sync is queued.
                            ConfigSyncQueue.Instance.Add(tc.Id);
                        }

                        ServerLog.LogMessage("Refreshed Linux device: {0}, {1}, {2}", tc.Name, host, tc.Id);
                        return tc.Id;
                    }
                }
                else
                {
                    ServerLog.LogWarning("({0}) Received an empty ID string.", host);
                }
            }
            catch (Exception e)
            {
                // Any exception during the update is logged with the host, and the method returns
                // empty.
                ServerLog.LogException(e, true, "({0})", host);
            }

            return string.Empty;
        }

        /// <summary>
        /// Registers XProp XmlConfigs for the specified client.
        /// </summary>
        public static bool RegisterXprops(string id)
        {
            string platformStr = string.Empty, clientIpStr = string.Empty;
            // Reads the client's XProp list and records each signature twice. It goes once under
            // the client's config group registry with empty data, and once under the shared
            // "xprop" root together with the downloaded content.
            m.Common.ThinClient tc = MgrThinClient.Instance.Get(id);

            if (tc == null)
            {
                ServerLog.LogWarning("({0}) Client may not be registered.", id);
                return false;
            }

            // The address comes from the live connection, falling back to LastIP, the same as in
            // FlashBios.
            if (string.IsNullOrWhiteSpace(clientIpStr = AgentConnections.GetIpString(tc.Id)))
            {
                clientIpStr = tc.LastIP;
            }

            //check if ID is currently being locked
            if (MgrThinClient.Instance.IsLocked(tc.Id))
            {
                ServerLog.LogWarning("({0}, {1}, {2}) ID has been locked by another task.", tc.Name, tc.Id, clientIpStr);

                // A locked ID throws, which is why GetConfig releases its own lock before calling
                // this method.
                throw new IdLockedException("ID has been locked by another task.") { ClientId = tc.Id };
            }

            // check if online
            if (!tc.Alive)
            {
                // An offline client returns false without the discovery refresh that GetConfig
                // performs.
                ServerLog.LogWarning("({0}, {1}, {2}) Client is not online.", tc.Name, tc.Id, clientIpStr);
                return false;
            }

            clientIpStr = OndemandPort(tc, clientIpStr, "lhttp");
            List<XPropSignature> xlist = GetXpropList(clientIpStr);
            // A null or empty list skips all registry work, and the method still returns true.
            if (xlist != null && xlist.Count > 0)
            {
                // The client must already belong to a config group, since the per-client entries
                // live under that group's registry root.
                int confId = DAOConfigGroup.FindThinClient(tc.Id);
                if (confId <= 0)
                {
                    ServerLog.LogWarning("({0}, {1}, {2}) Could not find client configuration.", tc.Name, tc.Id, clientIpStr);
                    return false;
                }

                //get registry root
                int rootId = MgrRegistry.OpenOrCreateRoot(confId, true);
                if (rootId <= 0)
                {
                    ServerLog.LogWarning("({0}, {1}, {2}) Could not find client configuration.", tc.Name, tc.Id, clientIpStr);
                    return false;
                }

                //create xprop folder if not exist
                int folderId = MgrRegistry.CreateKey(rootId, "xprop");
                // If the folder cannot be created, the loop is skipped, yet the method still
                // returns true.
                if (folderId > 0)
                {
                    foreach (XPropSignature v in xlist)
                    {
                        //registry entry not found, create it
                        if (!MgrRegistry.ValueExists(folderId, v.ToString()))
                        {
                            ServerLog.LogDebug("({0}, {1}, {2}) Xprop '{3}' registration does not exist", tc.Name, clientIpStr, tc.Id, v);
                            // The signature string is the value name, and the data is empty. Only
                            // the presence of the value matters at this level.
                            MgrRegistry.SetValue(folderId, Microsoft.Win32.RegistryValueKind.String, v.ToString(), string.Empty);
                        }

                        //get the xmlconfig and update registration (for combined view)
                        int xrootId = MgrRegistry.OpenOrCreateRoot("xprop", true);
                        if (xrootId > 0 && !MgrRegistry.ValueExists(xrootId, v.ToString()))
                        {
                            ServerLog.LogDebug("({0}, {1}, {2}) XmlConfig '{3}' does not exist, downloading and updating registration.", tc.Name, clientIpStr, tc.Id, v);
                            string content;
                            // Empty or whitespace content is not stored, so the signature stays
                            // missing and is downloaded again on the next call.
                            if (!string.IsNullOrWhiteSpace(content = GetXprop(clientIpStr, v)))
                            {
                                MgrRegistry.SetValue(xrootId, Microsoft.Win32.RegistryValueKind.String, v.ToString(), content);
                            }
                        }
                    }
                }
            }

            // True means the checks passed, not that every registration or download succeeded.
            return true;
        }

        /// <summary>
        /// Gets all latest migrated XmlConfig manifests registered for the client. 
        /// </summary>
        public static Dictionary<string, string> GetXmlConfigManifest(m.Common.ThinClient tc)
        {
            // Unlike the other methods here, this one takes no ID lock and does not check for one.
            if (tc == null)
            {
                ServerLog.LogError("Client entry is null.");
                return null;
            }

            //check if client is XmlConfig-enabled
            if (!tc.SupportsXmlConfig)
            {
                ServerLog.LogError("({0}, {1}, {2}) Client does not support XML Config architecture.", tc.Name, tc.Id, tc.LastIP);
                return null;
            }

            // The connection's HostString is preferred, and the cached LastIP is used only when no
            // connection record exists.
            string tcIp;
            ConnectionInfo conn = AgentConnections.GetInfo(tc.Id);
            if (conn != null)
            {
                tcIp = conn.HostString;
            }
            else
            {
                tcIp = tc.LastIP;
            }

            // check if online
            if (!tc.Alive)
            {
                ServerLog.LogWarning("({0}, {1}, {2}) Client is not online.", tc.Name, tc.Id, tcIp);
                return null;
            }

            // The manifest files are written to the client's config path, the same directory
            // GetConfig uses.
            string directory = GetConfigPath(tc.Id, true);

            // try lhttp first
            tcIp = OndemandPort(tc, tcIp, "lhttp");
            // The relay flag is true only when a connection record exists and reports
            // UsingWsRelay. A null record counts as direct.
            return _GetXmlConfigManifest(tcIp, directory, conn?.UsingWsRelay == true);
        }

        public static bool GetConfig(string id)
        {
            // Dispatches on SupportsXmlConfig: XmlConfig-capable clients go to GetXmlConfig, all
            // others to the legacy GetConfig.
            m.Common.ThinClient tc = MgrThinClient.Instance.Get(id);
            if (tc == null)
            {
                ServerLog.LogWarning("({0}) Client may not be registered.", id);
                return false;
            }

            if (tc.SupportsXmlConfig)
                return GetXmlConfig(tc);
            else
                return GetConfig(tc);
        }

        public static bool GetConfig(m.Common.ThinClient tc)
        {
            // This starts as true. Only the non-v10 extraction and the final RegisterXprops result
            // can make it false.
            bool isExtracted = true;
            string clientIpStr = string.Empty;
            bool urlResource = false;
            // Records whether this method still holds the lock, because the lock is released early
            // on success and the finally must not release it twice.
            bool isLocked = false;

            if (tc == null)
            {
                ServerLog.LogError("Client entry is null.");
                return false;
            }

            // On a relay connection, urlResource is set so the file download helpers know the
            // client is reached through the relay.
            ConnectionInfo conn = AgentConnections.GetInfo(tc.Id);
            if (conn != null)
            {
                clientIpStr = conn.HostString;
                urlResource = conn.UsingWsRelay;
            }
            else
            {
                clientIpStr = tc.LastIP;
            }

            //check if ID is currently being locked
            if (MgrThinClient.Instance.IsLocked(tc.Id))
            {
                ServerLog.LogWarning("({0}, {1}, {2}) ID has been locked by another task.", tc.Name, tc.Id, clientIpStr);

                // The lock check comes before the online check, so a locked ID throws even when
                // the client is offline.
                throw new IdLockedException("ID has been locked by another task.") { ClientId = tc.Id };
            }

            // check if online
            if (!tc.Alive)
            {
                //try again to update 'alive' status
                MgrDiscovery.Instance.RefreshClient(tc.Id, true);
                // The discovery refresh may change the cached Alive flag, so the record is read
                // again rather than reusing the old tc.
                tc = MgrThinClient.Instance.Get(tc.Id);
                if (!tc.Alive)
                {
                    ServerLog.LogWarning("({0}, {1}, {2}) Client is not online.", tc.Name, tc.Id, clientIpStr);
                    return false;
                }
            }

            try
            {
                MgrThinClient.Instance.LockId(tc.Id, "GetConfig");
                isLocked = true;

                //add new config group to store configuration
                int newConf = InsertCfgEntry(tc.Id, ClientPlatform.Linux_x86_64);
                if (newConf <= 0)
                {
                    ServerLog.LogWarning("({0}, {1}, {2}) Failed to insert new configuration entry.", tc.Name, tc.Id, clientIpStr);
                    return false;
                }

                //clear out config group's registry, just in case it was never cleaned up
                MgrRegistry.DeleteRoot(newConf);

                //set new config serial to current ID
                CMRegIni.SetSerial(newConf, tc.Id);

                string cfgDirectory = GetConfigPath(tc.Id, true);

                // try lhttp first
                clientIpStr = OndemandPort(tc, clientIpStr, "lhttp");

                // Major versions 10, 11 and 16 import one registry INI and then sessions from the
                // extracted temporary directory. Here the extraction result does not affect the
                // return value.
                if (TcVersionHelper.IsMajor(tc.Version, new int[] { 10, 11, 16 }))
                {
                    _GetConfigFiles_v10(clientIpStr, cfgDirectory, urlResource);
                    CMRegIni.ImportIni(newConf, REGISTRY_INI, cfgDirectory.AppendPath(REGISTRY_INI));
                    if (ExtractConfigFiles(cfgDirectory))
                    {
                        CMRegIni.ImportSessions(newConf, cfgDirectory.AppendPath(NxcRemoting.TMP_CONFIG_FILES_DIR, "sessions.conf"));
                    }
                }
                else
                {
                    _GetConfigFiles(clientIpStr, cfgDirectory, urlResource);
                    CMRegIni.ImportSessions(newConf, cfgDirectory.AppendPath("sessions.conf"));
                    CMRegIni.ImportIni(newConf, "appsrv.ini", cfgDirectory.AppendPath("appsrv.ini"));
                    CMRegIni.ImportIni(newConf, "wfclient.ini", cfgDirectory.AppendPath("wfclient.ini"));
                    CMRegIni.ImportIni(newConf, "Info.txt", cfgDirectory.AppendPath("Info.txt"));
                    CMRegIni.ImportIni(newConf, "Sessions.txt", cfgDirectory.AppendPath("Sessions.txt"));
                    // For other versions, a failed extraction skips the manifest import and
                    // wallpaper and makes the method return false.
                    if ((isExtracted = ExtractConfigFiles(cfgDirectory)))
                    {
                        ImportConfigManifest(newConf, cfgDirectory);
                        GetWallpaper(cfgDirectory);
                    }
                }

                //get template info
                int newRoot = MgrRegistry.OpenOrCreateRoot(newConf);
                if (newRoot > 0)
                {
                    // Template name and date are read from the imported sessions.conf registry
                    // tree. The client record is updated only when both values are present and
                    // non-empty.
                    int tplKey = MgrRegistry.OpenOrCreateKey(newRoot, @"sessions.conf\HKEY_LOCAL_MACHINE\Software\telveNia\template");
                    if (tplKey > 0)
                    {
                        RegistryValue tplName = MgrRegistry.GetValue(tplKey, "template_name");
                        RegistryValue tplApplied = MgrRegistry.GetValue(tplKey, "date_applied");

                        if (tplName != null && !tplName.String.IsEmpty() && tplApplied != null && !tplApplied.String.IsEmpty())
                        {
                            DAOThinClient.UpdateTemplateInfo(tc.Id, tplName.String, tplApplied.String);
                        }
                    }
                }

                // The lock must be released before RegisterXprops, which throws IdLockedException
                // on a locked ID. Clearing isLocked stops the finally from unlocking again.
                MgrThinClient.Instance.UnlockId(tc.Id, "GetConfig");
                isLocked = false;

                // The AND combines both results. For example, a successful extraction with a
                // failed XProp registration returns false.
                isExtracted &= RegisterXprops(tc.Id);
            }
            finally
            {
                if (isLocked)
                {
                    MgrThinClient.Instance.UnlockId(tc.Id, "GetConfig");
                }
            }

            return isExtracted;
        }

        public static bool GetXmlConfig(m.Common.ThinClient tc)
        {
            // This becomes false when the manifest is missing or the registry import fails.
            bool isExtracted = true;
            string clientIpStr = string.Empty;
            bool urlResource = false;
            bool isLocked = false;

            if (tc == null)
            {
                ServerLog.LogError("Client entry is null.");
                return false;
            }

            //check if client is XmlConfig-enabled
            if (!tc.SupportsXmlConfig)
            {
                ServerLog.LogError("({0}, {1}, {2}) Client does not support XML Config architecture.", tc.Name, tc.Id, tc.LastIP);
                return false;
            }

            ConnectionInfo conn = AgentConnections.GetInfo(tc.Id);
            if (conn != null)
            {
                clientIpStr = conn.HostString;
                urlResource = conn.UsingWsRelay;
            }
            else
            {
                clientIpStr = tc.LastIP;
            }

            string lockedBy;
            //check if ID is currently being locked
            if (MgrThinClient.Instance.GetIsLocked(tc.Id, out lockedBy)
                && !lockedBy.Equals("ProcessXmlAutoConfig"))
            {
                ServerLog.LogWarning("({0}, {1}, {2}) ID has been locked by another task.", tc.Name, tc.Id, clientIpStr);

                throw new IdLockedException("ID has been locked by another task.") { ClientId = tc.Id };
            }

            // check if online
            if (!tc.Alive)
            {
                //try again to update 'alive' status
                MgrDiscovery.Instance.RefreshClient(tc.Id, true);
                // As in GetConfig, the record is read again after the discovery refresh before the
                // second Alive check.
                tc = MgrThinClient.Instance.Get(tc.Id);
                if (!tc.Alive)
                {
                    ServerLog.LogWarning("({0}, {1}, {2}) Client is not online.", tc.Name, tc.Id, clientIpStr);
                    return false;
                }
            }

            try
            {
                MgrThinClient.Instance.LockId(tc.Id, "GetXmlConfig");
                isLocked = true;

                //deal with configuration entry
                if (!InsertXmlConfigEntry(tc))
                {
                    ServerLog.LogWarning("({0}, {1}, {2}) Failed to insert new configuration entry.", tc.Name, tc.Id, clientIpStr);
                    return false;
                }

                // Files are written to a "retrieved" subfolder under the client ID, separate from
                // the directory GetXmlConfigManifest uses.
                string cfgDirectory = GetConfigPath(tc.Id + "\\retrieved", true);

                // try lhttp first
                clientIpStr = OndemandPort(tc, clientIpStr, "lhttp");

                //get manifest
                Dictionary<string, string> manifest = _GetXmlConfigManifest(clientIpStr, cfgDirectory, urlResource);
                // A missing manifest is logged and recorded in the result, but the HTML GUI check
                // below still runs.
                if (manifest == null)
                {
                    ServerLog.LogError("({0}, {1}, {2}) Failed to get XML Config manifest.", tc.Name, tc.Id, clientIpStr);
                    isExtracted = false;
                }
                else
                {
                    _GetXmlConfigFiles(clientIpStr, cfgDirectory, urlResource);
                    // Custom UI images are processed and the retrieved directory is deleted only
                    // after a successful import. On failure the downloaded files stay on disk.
                    if ((isExtracted = ImportXmlConfigRegistry(tc.Id, manifest, cfgDirectory)))
                    {
                        ProcessCustomUiImages(tc.Id, clientIpStr);
                        TryDeleteDirectory(cfgDirectory);
                    }
                }

                //check HTML GUI
                if (!HtmlGuiVersionExists(tc.HtmlGuiVersion))
                {
                    string tmpPath;
                    _GetHtmlGuiTar(clientIpStr, tc.HtmlGuiVersion, out tmpPath, false);
                }

                // The lock is released here on the normal path. Clearing isLocked leaves the
                // finally to handle only early returns and exceptions.
                MgrThinClient.Instance.UnlockId(tc.Id, "GetXmlConfig");
                isLocked = false;
            }
            finally
            {
                if (isLocked)
                {
                    MgrThinClient.Instance.UnlockId(tc.Id, "GetXmlConfig");
                }
            }

            return isExtracted;
        }
    }
}
