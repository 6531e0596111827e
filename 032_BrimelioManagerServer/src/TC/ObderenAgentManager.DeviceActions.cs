/*
 * Carries out remote actions on a managed thin client through its on-device agent. These include
 * shutdown or reboot with user deferral, network recovery, factory reset, screen shadowing, peer
 * firmware hosting, firmware upgrades, and reading the configured computer name. Most entry points
 * share the same preamble: look up the client by id, take its address from the live agent
 * connection or fall back to the last known IP, throw IdLockedException if the id is locked, stop
 * when the client is offline, and pass the address through OndemandPort. After that, the work goes
 * to an underscore-prefixed helper, and progress is written to the operation record. Factory reset
 * and both firmware upgrades hold the id lock around the device call and release it in a finally
 * block.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

using Brimelio.Manager.Common;
using Brimelio.Manager.Logging;
using Brimelio.Manager.Server.Data;
using Brimelio.Manager.Server.ClientConfig;
using Brimelio.Manager.Server.DBRegistry;
using Brimelio.Manager.Settings;
using Brimelio.Manager.Toolkit;

namespace Brimelio.Manager.Server.TC
{   // Type-ObderenAgentManager
    partial class ObderenAgentManager
    {
        #region Methods                                                    
        /// <summary>
        /// Returns true when the device reports SUCCESS or "Proceeding with", or when it accepts
        /// the request but defers it. Returns false when the client is unknown or offline, deferral
        /// cannot be set up, the device sends an ERROR line, the user cancels, or there is no
        /// response. acceptTimeout is in seconds. idlePeriod and maxDeferralTime are in minutes and
        /// are sent in seconds. Outcomes are written to the operation record opId as they happen.
        /// </summary>
        public static bool DeferrableShutdown(string id, Int32 opId, Boolean reboot, Boolean canDefer = true, Int32 acceptTimeout = 0, Int32 idlePeriod = 0, Int32 maxDeferralTime = 0)
        {
            // result becomes true only on a success line. Otherwise it stays false, and the method
            // returns it if the stream simply ends.
            Boolean result = false;
            String ipString = string.Empty, status = string.Empty;

            ThinClient tc = MgrThinClient.Instance.Get(id);
            if (tc == null)
            {
                ServerLog.LogWarning("({0}) Client may not be registered.", id);
                return false;
            }
            // The address of a live agent connection is preferred. LastIP is used only when no
            // connection address is available.
            if (String.IsNullOrWhiteSpace(ipString = AgentConnections.GetIpString(tc.Id)))
                ipString = tc.LastIP;
            // A locked id throws rather than returning false, so callers must handle
            // IdLockedException separately from a plain failure.
            if (MgrThinClient.Instance.IsLocked(tc.Id))
            {
                ServerLog.LogWarning("({0}, {1}, {2}) ID has been locked by another task.", tc.Name, tc.Id, ipString);
                throw new IdLockedException("ID has been locked by another task.") { ClientId = tc.Id };
            }
            if (!tc.Alive)
            {
                ServerLog.LogWarning("({0}, {1}, {2}) Client is not online.", tc.Name, tc.Id, ipString);
                return false;
            }
            // Relay-connected clients get an on-demand port added to the address. Other clients
            // keep the address unchanged.
            ipString = OndemandPort(tc, ipString);
            var queryString = new StringBuilder();
            // Deferral support on the device is needed whenever the user may defer or the shutdown
            // must wait for user idle time.
            if (canDefer || idlePeriod > 0)
            {
                if (!tc.SupportsDeferral)
                {
                    // Firmware with major version 12 or 14 that lacks the deferral flag fails at
                    // once. No temporary setup is attempted for these versions.
                    if (tc.Version.Major == 12 || tc.Version.Major == 14)
                    {
                        ServerLog.LogError("({0}, {1}, {2}) The existing firmware does not support deferrable shutdown functionality.", tc.Name, tc.Id, ipString);
                        DAOThinClientOperation.UpdateStatus(opId, ThinClientOperationStatus.FAILED, "The existing firmware does not support deferrable shutdown functionality.");
                        return false;
                    }
                    // For other versions, the device is first probed for the dfr_shutdown method.
                    // A temporary deferral setup is installed only if the method is missing, and a
                    // failed setup marks the operation FAILED.
                    if (!SupportsMethod(ipString, MethodName.dfr_shutdown))
                        if (!_SetupTempDfw(ipString, opId))
                        {
                            DAOThinClientOperation.UpdateStatus(opId, ThinClientOperationStatus.FAILED, "Failed to set up deferrability support.");
                            return false;
                        }
                }
            }
            // The reboot flag is always sent. Each remaining parameter is added only when enabled
            // or positive, so zero values fall back to the device's own defaults.
            queryString.Append("http://" + ipString + "/cgi-bin/" + MethodName.shutdown.Cgi() + "?reboot=" + ConfigBool.ToLowerString(reboot));
            if (canDefer)
                queryString.Append("&candefer=" + ConfigBool.ToLowerString(canDefer));
            if (acceptTimeout > 0)
                queryString.Append(String.Format("&autoaccept={0}", acceptTimeout));
            // Minutes are converted to seconds. For example, idlePeriod 5 becomes idle=300, and
            // maxDeferralTime 10 becomes maxdeferral=600.
            if (idlePeriod > 0)
                queryString.Append(String.Format("&idle={0}", (idlePeriod * 60)));
            if (maxDeferralTime > 0)
                queryString.Append(String.Format("&maxdeferral={0}", (maxDeferralTime * 60)));
            HttpWebRequest webRequest = (HttpWebRequest)WebRequest.Create(queryString.ToString());
            // With BypassProxy set, the request goes straight to the device instead of through the
            // system proxy.
            if (MgrSettings.Instance.BypassProxy) webRequest.Proxy = null;
            try
            {
                // When auto-accept is used, the request must outlast the user's accept window. For
                // example, acceptTimeout 30 gives 30*1000+5000 = 35000 ms for both timeouts.
                // Otherwise the configured WebClientTimeout applies.
                webRequest.Timeout = webRequest.ReadWriteTimeout = (acceptTimeout > 0) ? (acceptTimeout * 1000) + 5000 : MgrSettings.Instance.WebClientTimeout;
                ServerLog.LogDebug("URI: {0}, Timeout: {1}, ReadWriteTimeout: {2}", webRequest.RequestUri, webRequest.Timeout, webRequest.ReadWriteTimeout);
                // The device streams progress as text lines. The loop reads them one at a time
                // until a line decides the outcome or the stream ends.
                using (HttpWebResponse myHttpWebResponse = (HttpWebResponse)webRequest.GetResponse())
                {
                    if (myHttpWebResponse != null)
                    {
                        using (var responseStream = new StreamReader(myHttpWebResponse.GetResponseStream()))
                        {
                            while (!responseStream.EndOfStream)
                            {
                                string buffer = responseStream.ReadLine();
                                ServerLog.LogDebug(Level.Verbose, "URI: {0}, Response Line: {1}", webRequest.RequestUri, buffer);
                                // Lines matching rxUpgLogEntry carry a numeric priority in the
                                // "code" group and the text in the "msg" group. Any "2>&1" is
                                // stripped from the text before it is logged or stored.
                                Match match = rxUpgLogEntry.Match(buffer);
                                if (match.Success)
                                {
                                    var priority = Int32.Parse(match.Groups["code"].Value.Trim());
                                    status = match.Groups["msg"].Value.Replace("2>&1", String.Empty).Trim();
                                    // Priority codes map to levels as labelled on each case, from
                                    // 0 for SUCCESS to 4 for DEBUG. A code outside 0 to 4 matches
                                    // no case, and the loop simply reads on.
                                    switch (priority)
                                    {
                                        case 4: // DEBUG
                                            ServerLog.LogDebug("({0}) {1}", ipString, status);
                                            break;
                                        case 3: // INFO
                                            ServerLog.LogMessage("({0}) {1}", ipString, status);
                                            // A device proceeding with the shutdown or reboot
                                            // is waited for offline, as a SUCCESS line is.
                                            if (status.Contains("Proceeding with", StringComparison.OrdinalIgnoreCase))
                                            {
                                                // Treated like a SUCCESS line. The method waits for
                                                // the device to drop offline for
                                                // DiscoveryTimeout/1000 (for example, 60000 gives
                                                // 60) before recording success. The break leaves the
                                                // switch, and the result check below then leaves the
                                                // read loop.
                                                result = true;
                                                DAOThinClientOperation.UpdateMessage(opId, status.Replace("INFO: ", String.Empty));
                                                MgrDiscovery.WaitForOffline(ipString, MgrSettings.Instance.DiscoveryTimeout / 1000);
                                                DAOThinClientOperation.UpdateMessage(opId, "Successfully {0} device.", reboot ? "rebooted" : "shutdown");
                                                break;
                                            }
                                            // The device accepted the request but scheduled it for
                                            // later: on reboot, after a user postponement, or
                                            // after user idle time. The operation is closed as
                                            // CANCELLED, yet the method returns true because the
                                            // request itself was accepted.
                                            if (status.Contains("execute on reboot", StringComparison.OrdinalIgnoreCase) ||
                                                status.Contains("User has postponed", StringComparison.OrdinalIgnoreCase) ||
                                                status.Contains("after user idle", StringComparison.OrdinalIgnoreCase))
                                            {
                                                ServerLog.LogMessage("({0}) {1}", ipString, status);
                                                DAOThinClientOperation.UpdateStatus(opId, ThinClientOperationStatus.CANCELLED, status.Replace("INFO: ", String.Empty));
                                                return true;
                                            }
                                            // An explicit user cancellation ends the operation as
                                            // FAILED and returns false.
                                            if (status.Contains("User has cancelled", StringComparison.OrdinalIgnoreCase))
                                            {
                                                ServerLog.LogMessage("({0}) {1}", ipString, status);
                                                DAOThinClientOperation.UpdateStatus(opId, ThinClientOperationStatus.FAILED, status.Replace("INFO: ", String.Empty));
                                                return false;
                                            }
                                            // Download progress lines are skipped without touching
                                            // the operation message. Unlike the checks above,
                                            // these comparisons are case-sensitive.
                                            if (status.Contains("Checking for download") ||
                                                status.Contains("downloading") ||
                                                status.Contains("md5 check"))
                                            {
                                                continue;
                                            }
                                            // Any other INFO line becomes the operation's current
                                            // message, and reading continues because result is
                                            // still false.
                                            DAOThinClientOperation.UpdateMessage(opId, status.Replace("INFO: ", String.Empty));
                                            break;
                                        case 2: // WARN
                                            ServerLog.LogWarning("({0}) {1}", ipString, status);
                                            // The format "{1}" selects only the status argument,
                                            // so the stored message holds the warning text without
                                            // the address.
                                            DAOThinClientOperation.UpdateMessage(opId, "{1}", ipString, status);
                                            continue;
                                        // An ERROR line ends the request at once. The operation is
                                        // marked FAILED with the device's text.
                                        case 1: // ERROR
                                            ServerLog.LogError("({0}) {1}", ipString, status);
                                            DAOThinClientOperation.UpdateStatus(opId, ThinClientOperationStatus.FAILED, status);
                                            return false;
                                        // A SUCCESS line follows the same path as "Proceeding
                                        // with": record the message, wait for the device to go
                                        // offline, then record the final success text.
                                        case 0: // SUCCESS
                                            result = true;
                                            ServerLog.LogMessage("({0}) {1}", ipString, status);
                                            DAOThinClientOperation.UpdateMessage(opId, status.Replace("SUCCESS:", String.Empty));
                                            MgrDiscovery.WaitForOffline(ipString, MgrSettings.Instance.DiscoveryTimeout / 1000);
                                            DAOThinClientOperation.UpdateMessage(opId, "Successfully {0} device.", reboot ? "rebooted" : "shutdown");
                                            break;
                                    }
                                    // Only a success sets result, and only then does reading stop.
                                    // DEBUG, non-matching INFO and WARN lines keep the loop going.
                                    if (result)
                                        break;
                                }
                                else
                                {
                                    // Lines that do not match the log pattern are logged at debug
                                    // level. A bare "Proceeding with" line is still accepted as
                                    // success.
                                    ServerLog.LogDebug("({0}) {1}", ipString, buffer);
                                    if (buffer.Contains("Proceeding with", StringComparison.OrdinalIgnoreCase))
                                    {
                                        result = true;
                                        ServerLog.LogMessage("({0}) {1}", ipString, buffer);
                                        DAOThinClientOperation.UpdateMessage(opId, buffer);
                                        MgrDiscovery.WaitForOffline(ipString, MgrSettings.Instance.DiscoveryTimeout / 1000);
                                        DAOThinClientOperation.UpdateMessage(opId, "Successfully {0} device.", reboot ? "rebooted" : "shutdown");
                                        break;
                                    }
                                }
                            }
                        }   // StreamReader
                        // The stream ended with no success line. If the agent has also gone, a
                        // SocketException is thrown, which the general handler below logs before
                        // removing the connection and rethrowing. If the agent is still alive, the
                        // method falls through and returns false.
                        if (!result && !AgentConnections.IsAlive(ipString))
                            throw new SocketException(10064);
                    }   // HttpWebResponse
                    else
                    {
                        // Without a response, the operation is marked FAILED and the connection
                        // entry is kept.
                        ServerLog.LogError("({0}) No response received from client.", ipString);
                        DAOThinClientOperation.UpdateStatus(opId, ThinClientOperationStatus.FAILED, "No response from client.");
                        return false;
                    }
                }   // HttpWebRequest
            }
            catch (WebException we)
            {
                // A timeout is expected when the device shuts down before finishing its reply. The
                // method waits for it to go offline and then reports success only if the agent is
                // really gone. The timeout is detected by message text, so it depends on the
                // exception's wording.
                if (we.Message.Contains("The operation has timed out", StringComparison.OrdinalIgnoreCase))
                {
                    ServerLog.LogException(Level.Verbose, we, false, "({0})", ipString);
                    if (AgentConnections.IsAlive(ipString))
                        MgrDiscovery.WaitForOffline(ipString, MgrSettings.Instance.DiscoveryTimeout / 1000);
                    return !AgentConnections.IsAlive(ipString);
                }
                // Any other web failure is logged, the connection entry for this address is
                // dropped, and the exception is rethrown to the caller.
                ServerLog.LogException(we, true, "({0})", ipString);
                AgentConnections.Remove(ipString);
                throw we;
            }
            catch (Exception e)
            {
                ServerLog.LogException(e, true, "({0})", ipString);
                AgentConnections.Remove(ipString);
                throw e;
            }
            // Reached after the stream ends or a success breaks the loop. The connection entry is
            // removed before returning, so later calls resolve the address again.
            AgentConnections.Remove(ipString);
            return result;
        }

        /// <summary>
        /// Unpacks DeferralOptions into the parameterised overload. Null options return false
        /// without updating the operation record.
        /// </summary>
        public static Boolean DeferrableShutdown(string id, int opId, bool reboot, DeferralOptions options)
        {
            if (options == null)
            {
                ServerLog.LogWarning("({0}) Invalid deferral options specified.", id);
                return false;
            }
            return DeferrableShutdown(id: id, opId: opId, reboot: reboot,
                canDefer: options.CanDefer, acceptTimeout: options.AcceptTimeout,
                idlePeriod: options.IdlePeriod, maxDeferralTime: options.MaxDeferralTime);
        }

        /// <summary>
        /// Enables LAN boot on the device and, if asked, then calls _Shutdown. result starts true,
        /// so an offline client returns true without the device being contacted.
        /// </summary>
        public static Boolean SetForRecovery(string id, Boolean reboot = true)
        {
            Boolean result = true;
            String ipString = string.Empty;

            ThinClient tc = MgrThinClient.Instance.Get(id);
            if (tc == null)
            {
                ServerLog.LogWarning("({0}) Client may not be registered.", id);
                return false;
            }
            if (String.IsNullOrWhiteSpace(ipString = AgentConnections.GetIpString(tc.Id)))
                ipString = tc.LastIP;
            if (MgrThinClient.Instance.IsLocked(tc.Id))
            {
                ServerLog.LogWarning("({0}, {1}, {2}) ID has been locked by another task.", tc.Name, tc.Id, ipString);
                throw new IdLockedException("ID has been locked by another task.") { ClientId = tc.Id };
            }
            if (tc.Alive)
            {
                ipString = OndemandPort(tc, ipString);

                // Each step runs only if the previous one succeeded, and result keeps the first
                // failure. When reboot is false, the result is just the LAN-boot outcome. The
                // connection entry is dropped only after a successful shutdown.
                if ((result = _SetLanBoot(ipString, true)))
                    if (reboot)
                        if ((result = _Shutdown(ipString, true)))
                            AgentConnections.Remove(tc.Id);
            }
            return result;
        }

        /// <summary>
        /// Resets the device to factory defaults while holding the client's id lock under the tag
        /// "Factory". softReset takes precedence, and fullReset is used only on the non-soft path.
        /// Both paths delete the server's configured-client record on success.
        /// </summary>
        public static Boolean Factory(string id, Boolean fullReset = false, Boolean softReset = false)
        {
            Boolean result = true;
            String ipString = string.Empty;

            ThinClient tc = MgrThinClient.Instance.Get(id);
            if (tc == null)
            {
                ServerLog.LogWarning("({0}) Client may not be registered.", id);
                return false;
            }
            if (String.IsNullOrWhiteSpace(ipString = AgentConnections.GetIpString(tc.Id)))
                ipString = tc.LastIP;
            if (MgrThinClient.Instance.IsLocked(tc.Id))
            {
                ServerLog.LogWarning("({0}, {1}, {2}) ID has been locked by another task.", tc.Name, tc.Id, ipString);
                throw new IdLockedException("ID has been locked by another task.") { ClientId = tc.Id };
            }
            if (!tc.Alive)
            {
                ServerLog.LogWarning("({0}, {1}, {2}) Client is not online.", tc.Name, tc.Id, ipString);
                return false;
            }
            ipString = OndemandPort(tc, ipString);
            try
            {
                // Taking the lock here makes concurrent actions on this id hit the IsLocked check.
                // The finally block releases it even when a helper throws.
                MgrThinClient.Instance.LockId(tc.Id, "Factory");
                if (softReset)
                {
                    if ((result = _SoftFactory(tc, ipString)))
                    {
                        MgrThinClient.Instance.DeleteConfiguredClient(tc);
                    }
                }
                else if ((result = _Factory(ipString, fullReset)))
                {
                    // After a hard reset, the configured record is deleted, the method waits for
                    // the device to go offline, and the agent connection is forgotten. The
                    // soft-reset path does none of the last two steps.
                    MgrThinClient.Instance.DeleteConfiguredClient(tc);
                    MgrDiscovery.WaitForOffline(ipString, timeout: 0);
                    AgentConnections.Remove(tc.Id);
                }
            }
            finally
            {
                MgrThinClient.Instance.UnlockId(tc.Id, "Factory");
            }
            return result;
        }

        /// <summary>
        /// A port strictly between 0 and 65535 is kept as given. Any other port is replaced by one
        /// obtained from AgentConnections for the given purpose. The obtained port is written into
        /// the caller's endpoint as well as returned.
        /// </summary>
        public static int OndemandPort(String id, IPEndPoint ipep, String purpose = "lhttp")
        {
            if (ipep.Port > 0 && ipep.Port < ushort.MaxValue)
                return ipep.Port;
            ipep.Port = AgentConnections.GetOnDemandPort(id, purpose, ipep);
            return ipep.Port;
        }

        /// <summary>
        /// Only clients that use the WebSocket relay are affected, and all others get hostin back
        /// unchanged. When the parsed port is outside 1 to 65534, an on-demand port for the purpose
        /// is requested and the endpoint is turned back into a host string.
        /// </summary>
        public static String OndemandPort(ThinClient tc, String hostin, String purpose = "lhttp")
        {
            var hostout = hostin;
            if (!tc.UsingWsRelay)
                return hostout;
            var ipep = hostout.ParseIPEndPoint();
            if (ipep.Port > 0 && ipep.Port < ushort.MaxValue)
                return hostout;
            ipep.Port = AgentConnections.GetOnDemandPort(tc.Id, purpose, ipep);
            hostout = ipep.ToSimpleString();
            return hostout;
        }

        /// <summary>
        /// Applies the shared lookup, lock and online checks, then asks the device to start
        /// shadowing through _Shadowing with true.
        /// </summary>
        public static Boolean StartShadowing(String id)
        {
            String ipString = string.Empty;

            ThinClient tc = MgrThinClient.Instance.Get(id);
            if (tc == null)
            {
                ServerLog.LogWarning("({0}) Client may not be registered.", id);
                return false;
            }
            if (String.IsNullOrWhiteSpace(ipString = AgentConnections.GetIpString(tc.Id)))
                ipString = tc.LastIP;
            if (MgrThinClient.Instance.IsLocked(tc.Id))
            {
                ServerLog.LogWarning("({0}, {1}, {2}) ID has been locked by another task.", tc.Name, tc.Id, ipString);
                throw new IdLockedException("ID has been locked by another task.") { ClientId = tc.Id };
            }
            if (!tc.Alive)
            {
                ServerLog.LogWarning("({0}, {1}, {2}) Client is not online.", tc.Name, tc.Id, ipString);
                return false;
            }
            ipString = OndemandPort(tc, ipString);
            return _Shadowing(ipString, true);
        }

        /// <summary>
        /// The counterpart of StartShadowing: the same checks, then _Shadowing with false to stop.
        /// </summary>
        public static Boolean StopShadowing(String id)
        {
            String ipString = string.Empty;

            ThinClient tc = MgrThinClient.Instance.Get(id);
            if (tc == null)
            {
                ServerLog.LogWarning("({0}) Client may not be registered.", id);
                return false;
            }
            if (String.IsNullOrWhiteSpace(ipString = AgentConnections.GetIpString(tc.Id)))
                ipString = tc.LastIP;
            if (MgrThinClient.Instance.IsLocked(tc.Id))
            {
                ServerLog.LogWarning("({0}, {1}, {2}) ID has been locked by another task.", tc.Name, tc.Id, ipString);
                throw new IdLockedException("ID has been locked by another task.") { ClientId = tc.Id };
            }
            if (!tc.Alive)
            {
                ServerLog.LogWarning("({0}, {1}, {2}) Client is not online.", tc.Name, tc.Id, ipString);
                return false;
            }
            ipString = OndemandPort(tc, ipString);
            return _Shadowing(ipString, false);
        }

        /// <summary>
        /// Unlike the other entry points, this does no registry lookup or lock check, so the caller
        /// supplies a valid client. On success with enable set, fwHostPath holds the device's
        /// hosting path and the path is stored in the database. fwHostPath stays empty when false
        /// is returned.
        /// </summary>
        public static Boolean EnableFwHosting(ThinClient tc, out String fwHostPath, Boolean enable = true)
        {
            String ipString = string.Empty;
            fwHostPath = string.Empty;

            if (String.IsNullOrWhiteSpace(ipString = AgentConnections.GetIpString(tc.Id)))
                ipString = tc.LastIP;
            if (!tc.Alive)
            {
                ServerLog.LogWarning("({0}, {1}, {2}) Client is not online.", tc.Name, tc.Id, ipString);
                return false;
            }
            ipString = OndemandPort(tc, ipString);
            // If hosting is already marked enabled, the device is only asked for its current path.
            // When that path is missing or the device gives no info, the method falls through and
            // enables hosting again.
            if (enable && AgentConnections.IsFwHostEnabled(tc.Id))
            {
                TzProduct product = GetInfo(ipString);
                if (product != null && !product.FwHostPath.IsEmpty())
                {
                    // The assignment inside the call sets the out parameter and the stored value
                    // to the same path.
                    DAOThinClient.UpdateFwHostEnabled(tc.Id, enable, fwHostPath = product.FwHostPath);
                    return true;
                }
            }
            if (_EnableFwHosting(ipString, enable))
            {
                // The enabled state is recorded as soon as the device accepts the change, even if
                // the path lookup below then fails and false is returned.
                AgentConnections.SetFwHostEnabled(tc.Id, enable);

                if (enable)
                {
                    TzProduct product = GetInfo(ipString);
                    if (product != null && !product.FwHostPath.IsEmpty())
                    {
                        DAOThinClient.UpdateFwHostEnabled(tc.Id, enable, fwHostPath = product.FwHostPath);
                        return true;
                    }
                }
                else
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Picks the first candidate peer that can serve the firmware to targetTc, with hosting
        /// enabled and FwHostPath filled in. Returns null when none qualifies. The mutex lets only
        /// one search run at a time, so two searches cannot pick and enable hosts at once. WaitOne
        /// without a timeout blocks until the mutex is free.
        /// </summary>
        public static ThinClient FindFirmwareHost(ThinClient targetTc, String firmwareName)
        {
            if (_findFwHostMutex.WaitOne())
            {
                try
                {
                    FirmwareInfo fw = Firmware.Find(firmwareName);
                    // Candidates come from the database in the order it returns them, and that
                    // order decides which eligible peer wins.
                    List<ThinClient> hosts = DAOThinClient.FindFirmwareHost(targetTc, fw);
                    ServerLog.LogDebug(Level.Verbose, "Firmware Hosts:\r\n{0}",
                        hosts.Select((tc) => tc.ToString() + (tc.Alive ? ", Online" : String.Empty)).StringJoin("\r\n"));
                    foreach (ThinClient tc in hosts)
                    {
                        // Because && binds tighter than ||, a host qualifies when its id is
                        // unlocked. A locked host still qualifies when its lock is a firmware-host
                        // lock that Firmware.FwHostLockExists confirms.
                        if (!MgrThinClient.Instance.IsLocked(tc.Id) || MgrThinClient.Instance.IsFwHostLocked(tc.Id) && Firmware.FwHostLockExists(tc.Id, false))
                        {
                            // Only peers with a live agent connection are tried. A peer whose
                            // hosting cannot be enabled is logged and skipped.
                            if (AgentConnections.IsAlive(tc.Id))
                            {
                                string fwHostPath = string.Empty;
                                if (EnableFwHosting(tc, out fwHostPath))
                                {
                                    tc.FwHostPath = fwHostPath;
                                    ServerLog.LogDebug(Level.Verbose, "Firmware Host: {0}", tc);
                                    return tc;
                                }
                                ServerLog.LogWarning("({0}, {1}, {2}) Failed to enable firmware hosting on peer.", tc.Name, tc.Id, tc.LastIP);
                            }
                        }
                    }
                    ServerLog.LogWarning("({0}, {1}, {2}) Unable to find an available host local to the thin client.", targetTc.Name, targetTc.Id, targetTc.LastIP);
                }
                finally
                {
                    _findFwHostMutex.ReleaseMutex();
                }
            }
            return null;
        }

        /// <summary>
        /// Upgrades the client's firmware from this server while holding the id lock under
        /// FW_UPGRADE_LOCK_TAG. With doFactory, a successful upgrade also removes the server's
        /// configured-client record and the client's configuration group. On
        /// FirmwareUpdateException, the target client is attached and the exception is rethrown.
        /// The lock is always released.
        /// </summary>
        public static Boolean FirmwareUpgrade(String id, FirmwareInfo firmware, Boolean doFactory = false)
        {
            Boolean result = true;
            MgrSettings mgrSettings = MgrSettings.Instance;
            // Settings are reloaded first, so the server address, HTTP port and update timeout
            // reflect the current stored values.
            mgrSettings.Load();
            String ipString = string.Empty;
            var serverAddress = mgrSettings.IpAddress.ToString();
            var serverPort = mgrSettings.NxcHTTPPort;

            ThinClient tc = MgrThinClient.Instance.Get(id);
            if (tc == null)
            {
                ServerLog.LogWarning("({0}) Client may not be registered.", id);
                return false;
            }
            if (String.IsNullOrWhiteSpace(ipString = AgentConnections.GetIpString(tc.Id)))
                ipString = tc.LastIP;
            if (MgrThinClient.Instance.IsLocked(tc.Id))
            {
                ServerLog.LogWarning("({0}, {1}, {2}) ID has been locked by another task.", tc.Name, tc.Id, ipString);
                throw new IdLockedException("ID has been locked by another task.") { ClientId = tc.Id };
            }
            if (!tc.Alive)
            {
                ServerLog.LogWarning("({0}, {1}, {2}) Client is not online.", tc.Name, tc.Id, ipString);
                return false;
            }
            ipString = OndemandPort(tc, ipString);
            try
            {
                MgrThinClient.Instance.LockId(tc.Id, FW_UPGRADE_LOCK_TAG);

                // The first in-progress provisioning or firmware-upgrade operation for this client
                // is passed along. FirstOrDefault passes null when there is none.
                if ((result = _Upgrade(DAOThinClientOperationBase.Find(tc.Id, ThinClientOperationStatus.IN_PROGRESS,
                    ThinClientOperationType.ClientProvisioning, ThinClientOperationType.ClientFirmwareUpgrade).FirstOrDefault(),
                    ipString, serverAddress, serverPort, firmware.Name, mgrSettings.FwUpdateTimeout, doFactory)))
                {
                    if (doFactory)
                    {
                        MgrThinClient.Instance.DeleteConfiguredClient(tc.Id);
                        var cgId = MgrGroupConfig.FindTcConfigId(tc.Id);
                        // -1 means the client has no configuration group of its own, so nothing is
                        // deleted.
                        if (cgId != -1)
                            MgrGroupConfig.DeleteGroup(cgId);
                        ServerLog.LogMessage("({0}, {1}, {2}) Reset to factory default and firmware update completed successfully.", tc.Name, tc.Id, ipString);
                    }
                    else
                        ServerLog.LogMessage("({0}, {1}, {2}) Firmware update completed successfully.", tc.Name, tc.Id, ipString);
                }
                else
                {
                    if (doFactory)
                        ServerLog.LogMessage("({0}, {1}, {2}) Reset to factory default and firmware update failed.", tc.Name, tc.Id, ipString);
                    else
                        ServerLog.LogError("({0}, {1}, {2}) Firmware update failed.", tc.Name, tc.Id, ipString);
                }
                // The connection entry is dropped after both success and failure, but not when the
                // upgrade throws.
                AgentConnections.Remove(tc.Id);
            }
            catch (FirmwareUpdateException fue)
            {
                fue.TargetClient = tc;
                throw fue;
            }
            finally
            {
                MgrThinClient.Instance.UnlockId(tc.Id, FW_UPGRADE_LOCK_TAG);
            }
            return result;
        }

        /// <summary>
        /// Same flow as FirmwareUpgrade, except the client downloads from a peer host at
        /// fwHost:fwPort and fwHostPath. Only in-progress firmware-upgrade operations are matched
        /// here, not provisioning ones. A FirmwareUpdateException is annotated with the peer's
        /// address and path before it is rethrown.
        /// </summary>
        public static Boolean FirmwareUpgradeUsePeer(String id, Boolean doFactory, String fwHost, string fwHostPath, int fwPort = 80)
        {
            Boolean result = true;
            MgrSettings mgrSettings = MgrSettings.Instance;
            mgrSettings.Load();
            String ipString = string.Empty;

            ThinClient tc = MgrThinClient.Instance.Get(id);
            if (tc == null)
            {
                ServerLog.LogWarning("({0}) Client may not be registered.", id);
                return false;
            }
            if (String.IsNullOrWhiteSpace(ipString = AgentConnections.GetIpString(tc.Id)))
                ipString = tc.LastIP;
            if (MgrThinClient.Instance.IsLocked(tc.Id))
            {
                ServerLog.LogWarning("({0}, {1}, {2}) ID has been locked by another task.", tc.Name, tc.Id, ipString);
                throw new IdLockedException("ID has been locked by another task.") { ClientId = tc.Id };
            }
            if (!tc.Alive)
            {
                ServerLog.LogWarning("({0}, {1}, {2}) Client is not online.", tc.Name, tc.Id, ipString);
                return false;
            }
            ipString = OndemandPort(tc, ipString);
            try
            {
                MgrThinClient.Instance.LockId(tc.Id, FW_UPGRADE_LOCK_TAG);
                // The peer's host, port and path take the places used for the server address,
                // server port and firmware name in FirmwareUpgrade. The extra trailing true is
                // passed only on this peer path.
                result = _Upgrade(DAOThinClientOperationBase.Find(tc.Id, ThinClientOperationStatus.IN_PROGRESS,
                        ThinClientOperationType.ClientFirmwareUpgrade).FirstOrDefault(),
                    ipString, fwHost, fwPort, fwHostPath, mgrSettings.FwUpdateTimeout, doFactory, true);
                if (result)
                {
                    if (doFactory)
                    {
                        MgrThinClient.Instance.DeleteConfiguredClient(tc.Id);
                        var cgId = MgrGroupConfig.FindTcConfigId(tc.Id);
                        if (cgId != -1)
                            MgrGroupConfig.DeleteGroup(cgId);
                        ServerLog.LogMessage("({0}, {1}, {2}) Reset to factory default and firmware update completed successfully.", tc.Name, tc.Id, ipString);
                    }
                    else
                        ServerLog.LogMessage("({0}, {1}, {2}) Firmware update completed successfully.", tc.Name, tc.Id, ipString);
                }
                else
                {
                    if (doFactory)
                        ServerLog.LogMessage("({0}, {1}, {2}) Reset to factory default and firmware update failed.", tc.Name, tc.Id, ipString);
                    else
                        ServerLog.LogError("({0}, {1}, {2}) Firmware update failed.", tc.Name, tc.Id, ipString);
                }
                AgentConnections.Remove(tc.Id);
            }
            catch (FirmwareUpdateException fue)
            {
                fue.TargetClient = tc;
                fue.UsingPeer = true;
                fue.HostAddress = fwHost;
                fue.HostPath = fwHostPath;
                throw fue;
            }
            finally
            {
                MgrThinClient.Instance.UnlockId(tc.Id, FW_UPGRADE_LOCK_TAG);
            }
            return result;
        }

        /// <summary>
        /// Reads the computer name stored in the client's configuration without creating anything
        /// (create: false). An empty string is returned when the client has no configuration group,
        /// the group has no registry root, or the name key is absent. Each lookup treats a
        /// non-positive id as not found.
        /// </summary>
        public static String GetCfgComputerName(ThinClient tc)
        {
            var keyId = -1;
            var parentId = DAOConfigGroup.FindThinClient(tc.Id);
            if (parentId <= 0)
            {
                ServerLog.LogWarning("({0}, {1}, {2}) Could not find client configuration.", tc.Name, tc.Id, tc.LastIP);
                return String.Empty;
            }
            var rootId = MgrRegistry.OpenOrCreateRoot(parentId, create: false);
            if (rootId <= 0)
            {
                ServerLog.LogWarning("({0}, {1}, {2}) Could not find client configuration.", tc.Name, tc.Id, tc.LastIP);
                return String.Empty;
            }
            // Clients for which IsMajor(10, 11, 16) holds keep the name under the V10
            // computer-name key. All other versions use the V9 hostname key.
            if (tc.Version.IsMajor(10, 11, 16))
            {
                if ((keyId = MgrRegistry.OpenOrCreateKey(rootId, V10_COMPNAME_KEY, create: false)) > 0)
                    return MgrRegistry.GetValue(keyId, V10_COMPNAME_VALUE).String;
            }
            else
            {
                if ((keyId = MgrRegistry.OpenOrCreateKey(rootId, V9_HOSTNAME_KEY, create: false)) > 0)
                    return MgrRegistry.GetValue(keyId, V9_HOSTNAME_VALUE).String;
            }
            return String.Empty;
        }
        #endregion
    }   // Type-ObderenAgentManager
}
