/*
 * Drives firmware actions on a remote agent over HTTP. Each method sends a GET request to the
 * agent's upgrade CGI, naming the server, port and package path to fetch from, then reads the
 * streamed reply line by line. Lines matching rxUpgLogEntry carry a numeric code and a message: 4
 * is logged at debug level, 3 as information, 2 as a warning, 1 throws FirmwareUpdateException,
 * and 0 marks success; other lines only reach the debug log. Progress is written to the operation
 * record through DAOThinClientOperation by opId. On failure the host is removed from
 * AgentConnections and the exception rethrown, while a timeout counts as success if the agent has
 * since gone offline.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using Brimelio.Manager.Common;
using Brimelio.Manager.Logging;
using Brimelio.Manager.Server.Data;
using Brimelio.Manager.Settings;
using Brimelio.Manager.Toolkit;

namespace Brimelio.Manager.Server.TC
{
    partial class ObderenAgentManager
    {
        private static bool _Upgrade(int opId, string host, string server, int port, string path, int timeout, bool doFactory = false, bool usePeer = false)
        {
            // result turns true only on a code 0 line, and that also stops the per-line liveness
            // check further down.
            bool result = false;
            string msg = string.Empty;
            // Warnings are collected only for the summary after the stream ends; they never change
            // result.
            List<string> warnings = new List<string>();

            HttpWebRequest request = (HttpWebRequest)HttpWebRequest.Create(
                string.Format("http://{0}/cgi-bin/{1}?host={2}&port={3}&path={4}{5}{6}",
                host, MethodName.upgrade.Cgi(), server, port, path,
                doFactory ? "&dofactory=true" : string.Empty,
                usePeer ? "&usehost=true" : string.Empty
                )
                );
            // With BypassProxy set, clearing Proxy sends the request straight to the agent instead
            // of through the default proxy.
            if (MgrSettings.Instance.BypassProxy) request.Proxy = null;
            try
            {
                // Timeout limits the wait in GetResponse and ReadWriteTimeout limits each read of
                // the body, so both get the same value.
                request.Timeout = request.ReadWriteTimeout = (timeout > 0 ? timeout : MgrSettings.Instance.FwUpdateTimeout);  // milliseconds

                ServerLog.LogDebug("URI: {0}, Timeout: {1}, ReadWriteTimeout: {2}", request.RequestUri, request.Timeout, request.ReadWriteTimeout);

                // GetResponse throws WebException on connection failure, timeout or an error HTTP
                // status, which the WebException catch below handles.
                using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                {
                    if (response != null)
                    {
                        using (StreamReader streamRdr = new StreamReader(response.GetResponseStream()))
                        {
                            // The agent streams its progress, so the loop handles each line as it
                            // arrives and ends only when the agent closes the response.
                            while (!streamRdr.EndOfStream)
                            {
                                string line = streamRdr.ReadLine();
                                // rxUpgLogEntry is shared by every method here; its named groups
                                // code and msg split a line into status and text.
                                Match rxMatch = rxUpgLogEntry.Match(line);
                                if (rxMatch.Success)
                                {
                                    // If the code group holds no integer, int.Parse throws
                                    // FormatException, which the general catch logs before
                                    // removing the connection.
                                    int status = int.Parse(rxMatch.Groups["code"].Value.Trim());
                                    msg = rxMatch.Groups["msg"].Value;
                                    switch (status)
                                    {
                                        case 4:
                                            ServerLog.LogDebug("({0}) [Host: {1}:{2}/{3}] {4}", host, server, port, path, msg);
                                            break;
                                        // An information line containing DFW upgrade setup
                                        // complete. (any case) makes this method issue the same
                                        // request again and return the nested result directly. The
                                        // nested call keeps its own warnings and does its own
                                        // connection removal, and the warnings gathered so far in
                                        // this call are dropped.
                                        case 3:
                                            ServerLog.LogMessage("({0}) {1}", host, msg);
                                            if (msg.Contains("DFW upgrade setup complete.", StringComparison.OrdinalIgnoreCase))
                                            {
                                                return _Upgrade(opId, host, server, port, path, timeout, doFactory, usePeer);
                                            }
                                            break;
                                        case 2:
                                            ServerLog.LogWarning("({0}) [Host: {1}:{2}/{3}] {4}", host, server, port, path, msg);
                                            warnings.Add(msg);
                                            DAOThinClientOperation.UpdateMessage(opId, "[{1}:{2}/{3}] {4}", host, server, port, path, msg);
                                            break;
                                        // The error is recorded on the operation first, then
                                        // thrown; the FirmwareUpdateException catch removes the
                                        // connection and rethrows.
                                        case 1:
                                            ServerLog.LogError("({0}) [Host: {1}:{2}/{3}] {4}", host, server, port, path, msg);
                                            DAOThinClientOperation.UpdateMessage(opId, "[{1}:{2}/{3}] {4}", host, server, port, path, msg);
                                            throw new FirmwareUpdateException(status, msg);
                                        // Success is recorded, but the loop keeps reading until
                                        // the agent closes the stream.
                                        case 0:
                                            result = true;
                                            ServerLog.LogMessage("({0}) {1}", host, msg);
                                            DAOThinClientOperation.UpdateMessage(opId, msg);
                                            if (AgentConnections.IsUsingWsRelay(host))
                                            {
                                                // no need to wait for shutdown. agent sends final message *before* performing the reboot.
                                            }
                                            else
                                            {
                                                // Without the relay, block until discovery sees the
                                                // host go offline, passing DiscoveryTimeout divided
                                                // by 1000; a setting of 30000 passes 30.
                                                MgrDiscovery.WaitForOffline(host, MgrSettings.Instance.DiscoveryTimeout / 1000);
                                            }
                                            break;
                                    }
                                }
                                else
                                {
                                    // Lines that do not match the pattern are kept only in the
                                    // debug log.
                                    ServerLog.LogDebug("({0}) {1}", host, line);
                                }
                                // Before success, each line read triggers a liveness check. After
                                // code 0 the agent is expected to go down, so losing it is no
                                // longer treated as a failure.
                                if (!result)
                                {
                                    // verify that agent is still online.
                                    if (AgentConnections.IsAlive(host) == false)
                                    {
                                        // This SocketException is caught by the general catch
                                        // below, which logs it, removes the connection and
                                        // rethrows it to the caller.
                                        throw new SocketException((int)SocketError.HostDown);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (FirmwareUpdateException fwEx)
            {
                // Agent-reported errors are logged, the connection is forgotten and the same
                // exception object is passed up.
                ServerLog.LogException(fwEx, true, "({0})", host);
                AgentConnections.Remove(host, refreshConsole: false);
                throw fwEx;
            }
            catch (WebException wEx)
            {
                ServerLog.LogException(wEx, true, "({0})", host);
                // Only a timeout is tolerated, and it is recognised by its English message text.
                // If the agent is gone by now, the call returns true. If the agent is still alive,
                // it returns false without removing the connection.
                if (wEx.Message.Contains("The operation has timed out", StringComparison.OrdinalIgnoreCase))
                {
                    return AgentConnections.IsAlive(host) == false;
                }
                else
                {
                    // Any other web failure, such as a refused connection or an error status,
                    // removes the connection and is rethrown.
                    AgentConnections.Remove(host, refreshConsole: false);
                    throw wEx;
                }
            }
            catch (Exception ex)
            {
                // Covers the HostDown exception thrown above, parse failures and any other error,
                // with the same log, remove and rethrow steps.
                ServerLog.LogException(ex, true, "({0})", host);
                AgentConnections.Remove(host, refreshConsole: false);
                throw ex;
            }

            // Reached only when the stream ends normally. The count line comes first, then one
            // line per warning, so two warnings produce three log lines.
            if (warnings.Count > 0)
            {
                ServerLog.LogWarning("({0}) Upgrade finished with {1} warnings.", host, warnings.Count);
                foreach (string warning in warnings)
                {
                    ServerLog.LogWarning("({0}) {1}", host, warning);
                }
            }

            // On normal completion the host is removed from AgentConnections whether or not a code
            // 0 line was seen.
            AgentConnections.Remove(host, refreshConsole: false);

            // false here means the agent closed the stream without sending a code 0 line.
            return result;
        }

        /// <summary>
        /// Asks the agent to prepare DFW support, using the server's IpAddress, NxcHTTPPort and
        /// NosDfwPackageName from loaded settings, with a fixed FwUpdateTimeout. Returns true as
        /// soon as the setup-complete information line or a code 0 line arrives. Unlike _Upgrade,
        /// it does no liveness check while reading, and a normal return leaves the connection in
        /// AgentConnections. opId defaults to 0 and is still passed to every UpdateMessage call.
        /// </summary>
        private static bool _SetupTempDfw(string host, int opId = 0)
        {
            bool result = false;
            string msg = string.Empty;
            List<string> warnings = new List<string>();

            MgrSettings settings = MgrSettings.Instance;
            // Load runs before any value is read, and the same instance supplies BypassProxy
            // further down.
            settings.Load();

            string server = settings.IpAddress.ToString();
            int port = settings.NxcHTTPPort;
            string path = settings.NosDfwPackageName;
            int timeout = settings.FwUpdateTimeout;

            // No dofactory or usehost flags are sent by this method.
            HttpWebRequest request = (HttpWebRequest)HttpWebRequest.Create(
                string.Format("http://{0}/cgi-bin/{1}?host={2}&port={3}&path={4}",
                host, MethodName.upgrade.Cgi(), server, port, path)
                );
            if (MgrSettings.Instance.BypassProxy) request.Proxy = null;
            try
            {
                // The caller cannot override the timeout here; FwUpdateTimeout is always used.
                request.Timeout = request.ReadWriteTimeout = timeout;  // milliseconds

                ServerLog.LogDebug("URI: {0}, Timeout: {1}, ReadWriteTimeout: {2}", request.RequestUri, request.Timeout, request.ReadWriteTimeout);

                using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                {
                    if (response != null)
                    {
                        using (StreamReader streamRdr = new StreamReader(response.GetResponseStream()))
                        {
                            while (!streamRdr.EndOfStream)
                            {
                                string line = streamRdr.ReadLine();
                                Match rxMatch = rxUpgLogEntry.Match(line);
                                if (rxMatch.Success)
                                {
                                    int status = int.Parse(rxMatch.Groups["code"].Value.Trim());
                                    msg = rxMatch.Groups["msg"].Value;
                                    switch (status)
                                    {
                                        case 4:
                                            ServerLog.LogDebug("({0}) [Host: {1}:{2}/{3}] {4}", host, server, port, path, msg);
                                            break;
                                        case 3:
                                            ServerLog.LogMessage("({0}) {1}", host, msg);
                                            // Every information line is copied to the operation
                                            // with the INFO: prefix removed and trimmed, so INFO:
                                            // copying files is stored as copying files.
                                            DAOThinClientOperation.UpdateMessage(opId, msg.Replace("INFO: ", string.Empty).Trim());
                                            // The phrase is matched without the trailing period
                                            // that _Upgrade checks for, so it matches with or
                                            // without the period. Returning from inside the using
                                            // blocks still disposes the reader and response.
                                            if (msg.Contains("DFW upgrade setup complete", StringComparison.OrdinalIgnoreCase))
                                            {
                                                result = true;
                                                DAOThinClientOperation.UpdateMessage(opId, "DFW support setup complete.");
                                                return result;
                                            }
                                            break;
                                        case 2:
                                            ServerLog.LogWarning("({0}) [Host: {1}:{2}/{3}] {4}", host, server, port, path, msg);
                                            warnings.Add(msg);
                                            DAOThinClientOperation.UpdateMessage(opId, "[{1}:{2}/{3}] {4}", host, server, port, path, msg);
                                            break;
                                        case 1:
                                            ServerLog.LogError("({0}) [Host: {1}:{2}/{3}] {4}", host, server, port, path, msg);
                                            DAOThinClientOperation.UpdateMessage(opId, "[{1}:{2}/{3}] {4}", host, server, port, path, msg);
                                            throw new FirmwareUpdateException(status, msg);
                                        // Code 0 also ends the call at once, so the warning
                                        // summary below runs only if the stream ends with neither
                                        // completion line.
                                        case 0:
                                            result = true;
                                            ServerLog.LogMessage("({0}) {1}", host, msg);
                                            DAOThinClientOperation.UpdateMessage(opId, msg);
                                            return result;
                                    }
                                }
                                else
                                {
                                    ServerLog.LogDebug("({0}) {1}", host, line);
                                }
                            }
                        }
                    }
                }
            }
            catch (FirmwareUpdateException fwEx)
            {
                ServerLog.LogException(fwEx, true, "({0})", host);
                AgentConnections.Remove(host, refreshConsole: false);
                throw fwEx;
            }
            catch (WebException wEx)
            {
                ServerLog.LogException(wEx, true, "({0})", host);
                // The timeout rule matches _Upgrade: true only if the agent has gone offline, and
                // the connection is kept either way.
                if (wEx.Message.Contains("The operation has timed out", StringComparison.OrdinalIgnoreCase))
                {
                    return AgentConnections.IsAlive(host) == false;
                }
                else
                {
                    AgentConnections.Remove(host, refreshConsole: false);
                    throw wEx;
                }
            }
            catch (Exception ex)
            {
                ServerLog.LogException(ex, true, "({0})", host);
                AgentConnections.Remove(host, refreshConsole: false);
                throw ex;
            }

            // Warnings are summarised only when the stream closed without a completion line, which
            // is also when false is returned.
            if (warnings.Count > 0)
            {
                ServerLog.LogWarning("({0}) Upgrade finished with {1} warnings.", host, warnings.Count);
                foreach (string warning in warnings)
                {
                    ServerLog.LogWarning("({0}) {1}", host, warning);
                }
            }

            // false means the agent closed the stream without reporting setup complete or code 0.
            return result;
        }

        /// <summary>
        /// Sends the same upgrade request with a fixed package name instead of a setting. Returns
        /// true when the agent reports the Lighttpd configuration as updated or as not needing an
        /// update, or on any code 0 line. Otherwise it has the same shape as _SetupTempDfw:
        /// settings are loaded first, there is no liveness check, and a normal return leaves the
        /// connection in place.
        /// </summary>
        private static bool _UpdateLighttpd(string host, int opId = 0)
        {
            bool result = false;
            string msg = string.Empty;
            List<string> warnings = new List<string>();

            MgrSettings settings = MgrSettings.Instance;
            settings.Load();

            string server = settings.IpAddress.ToString();
            int port = settings.NxcHTTPPort;
            // A literal package name is requested, independent of NosDfwPackageName.
            string path = "NOS-32_ltd_10.12.16x";
            int timeout = settings.FwUpdateTimeout;

            HttpWebRequest request = (HttpWebRequest)HttpWebRequest.Create(
                string.Format("http://{0}/cgi-bin/{1}?host={2}&port={3}&path={4}",
                host, MethodName.upgrade.Cgi(), server, port, path)
                );
            if (MgrSettings.Instance.BypassProxy) request.Proxy = null;
            try
            {
                request.Timeout = request.ReadWriteTimeout = timeout;  // milliseconds

                ServerLog.LogDebug("URI: {0}, Timeout: {1}, ReadWriteTimeout: {2}", request.RequestUri, request.Timeout, request.ReadWriteTimeout);

                using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                {
                    if (response != null)
                    {
                        using (StreamReader streamRdr = new StreamReader(response.GetResponseStream()))
                        {
                            while (!streamRdr.EndOfStream)
                            {
                                string line = streamRdr.ReadLine();
                                Match rxMatch = rxUpgLogEntry.Match(line);
                                if (rxMatch.Success)
                                {
                                    int status = int.Parse(rxMatch.Groups["code"].Value.Trim());
                                    msg = rxMatch.Groups["msg"].Value;
                                    switch (status)
                                    {
                                        case 4:
                                            ServerLog.LogDebug("({0}) [Host: {1}:{2}/{3}] {4}", host, server, port, path, msg);
                                            break;
                                        case 3:
                                            ServerLog.LogMessage("({0}) {1}", host, msg);
                                            DAOThinClientOperation.UpdateMessage(opId, msg.Replace("INFO: ", string.Empty).Trim());
                                            // Either completion phrase on an information line ends
                                            // the call with true and stores a short summary on the
                                            // operation.
                                            if (msg.Contains("Lighttpd conf update complete.", StringComparison.OrdinalIgnoreCase) || msg.Contains("Lighttpd conf update not necessary.", StringComparison.OrdinalIgnoreCase))
                                            {
                                                result = true;
                                                DAOThinClientOperation.UpdateMessage(opId, "Updated lighttpd.");
                                                return result;
                                            }
                                            break;
                                        case 2:
                                            ServerLog.LogWarning("({0}) [Host: {1}:{2}/{3}] {4}", host, server, port, path, msg);
                                            warnings.Add(msg);
                                            DAOThinClientOperation.UpdateMessage(opId, "[{1}:{2}/{3}] {4}", host, server, port, path, msg);
                                            break;
                                        case 1:
                                            ServerLog.LogError("({0}) [Host: {1}:{2}/{3}] {4}", host, server, port, path, msg);
                                            DAOThinClientOperation.UpdateMessage(opId, "[{1}:{2}/{3}] {4}", host, server, port, path, msg);
                                            throw new FirmwareUpdateException(status, msg);
                                        case 0:
                                            result = true;
                                            ServerLog.LogMessage("({0}) {1}", host, msg);
                                            // Code 0 always returns true, but the summary is
                                            // stored only when the text carries one of the two
                                            // completion phrases; otherwise only the log records
                                            // it.
                                            if (msg.Contains("Lighttpd conf update complete.", StringComparison.OrdinalIgnoreCase) || msg.Contains("Lighttpd conf update not necessary.", StringComparison.OrdinalIgnoreCase))
                                            {
                                                DAOThinClientOperation.UpdateMessage(opId, "Updated lighttpd.");
                                            }
                                            return result;
                                    }
                                }
                                else
                                {
                                    ServerLog.LogDebug("({0}) {1}", host, line);
                                }
                            }
                        }
                    }
                }
            }
            catch (FirmwareUpdateException fwEx)
            {
                ServerLog.LogException(fwEx, true, "({0})", host);
                AgentConnections.Remove(host, refreshConsole: false);
                throw fwEx;
            }
            catch (WebException wEx)
            {
                ServerLog.LogException(wEx, true, "({0})", host);
                // A timeout means true only if the agent has gone offline; a live agent gives
                // false and keeps its connection.
                if (wEx.Message.Contains("The operation has timed out", StringComparison.OrdinalIgnoreCase))
                {
                    return AgentConnections.IsAlive(host) == false;
                }
                else
                {
                    AgentConnections.Remove(host, refreshConsole: false);
                    throw wEx;
                }
            }
            catch (Exception ex)
            {
                ServerLog.LogException(ex, true, "({0})", host);
                AgentConnections.Remove(host, refreshConsole: false);
                throw ex;
            }

            // Reached only when the stream ends with no completion phrase and no code 0, so result
            // is still false.
            if (warnings.Count > 0)
            {
                ServerLog.LogWarning("({0}) Upgrade finished with {1} warnings.", host, warnings.Count);
                foreach (string warning in warnings)
                {
                    ServerLog.LogWarning("({0}) {1}", host, warning);
                }
            }

            return result;
        }

        /// <summary>
        /// Full upgrade that can let the agent defer. Optional arguments add deferral, auto-accept,
        /// idle and on-reboot conditions to the query. Returns true on code 0, on a deferral
        /// reported by the agent, or on a timeout when the operation has become PENDING or the
        /// agent is offline; a user cancellation marks the operation FAILED and returns false.
        /// Unlike _Upgrade, the wait for the host to go offline after code 0 happens only over the
        /// WS relay.
        /// </summary>
        private static bool _DfwUpgrade(int opId, string host, string server, int port, string path, int timeout, bool doFactory = false, bool usePeer = false, bool canDefer = false, int acceptTimeout = 0, int idlePeriod = 0, bool onReboot = false, int maxDeferralTime = 0)
        {
            bool result = false;
            string msg = string.Empty;
            List<string> warnings = new List<string>();

            // Built with a StringBuilder because each optional parameter is appended only when its
            // argument is set.
            StringBuilder sb = new StringBuilder(string.Format(
                "http://{0}/cgi-bin/{1}?host={2}&port={3}&path={4}",
                host, MethodName.upgrade.Cgi(), server, port, path
                ));
            if (doFactory)
            {
                sb.Append("&dofactory=true");
            }
            if (usePeer)
            {
                sb.Append("&usehost=true");
            }
            // candefer is appended only when canDefer is true, so a false value is never sent.
            if (canDefer)
            {
                sb.Append("&candefer=" + canDefer.ToLowerString());
            }
            // acceptTimeout goes out unchanged as autoaccept; zero or less leaves the parameter
            // out.
            if (acceptTimeout > 0)
            {
                sb.Append(string.Format("&autoaccept={0}", acceptTimeout));
            }
            if (idlePeriod > 0)
            {
                // idlePeriod 5 sends idle=300.
                sb.Append(string.Format("&idle={0}", (idlePeriod * 60)));   // in seconds.
            }
            if (onReboot)
            {
                sb.Append("&onreboot=true");
            }
            if (maxDeferralTime > 0)
            {
                // Converted from minutes like idle: maxDeferralTime 10 sends maxdeferral=600; zero
                // or less leaves it out.
                sb.Append(string.Format("&maxdeferral={0}", (maxDeferralTime * 60)));
            }

            HttpWebRequest request = (HttpWebRequest)HttpWebRequest.Create(sb.ToString());
            if (MgrSettings.Instance.BypassProxy) request.Proxy = null;

            try
            {
                request.Timeout = request.ReadWriteTimeout = (timeout > 0 ? timeout : MgrSettings.Instance.FwUpdateTimeout);  // milliseconds

                ServerLog.LogDebug("URI: {0}, Timeout: {1}, ReadWriteTimeout: {2}", request.RequestUri, request.Timeout, request.ReadWriteTimeout);

                // The first progress text names the source: the peer's address when usePeer is
                // set, otherwise the repository path.
                if (usePeer)
                {
                    DAOThinClientOperation.UpdateMessage(opId, "Upgrading from peer ({0})...", server);
                }
                else
                {
                    DAOThinClientOperation.UpdateMessage(opId, "Upgrading from Manager repository ({0})...", path);
                }

                using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                {
                    if (response != null)
                    {
                        using (StreamReader streamRdr = new StreamReader(response.GetResponseStream()))
                        {
                            while (!streamRdr.EndOfStream)
                            {
                                string line = streamRdr.ReadLine();
                                Match rxMatch = rxUpgLogEntry.Match(line);
                                if (rxMatch.Success)
                                {
                                    int status = int.Parse(rxMatch.Groups["code"].Value.Trim());
                                    // The literal 2>&1 is removed and the text trimmed before any
                                    // phrase checks, so the matches below see the cleaned message.
                                    msg = rxMatch.Groups["msg"].Value.Replace("2>&1", string.Empty).Trim();
                                    switch (status)
                                    {
                                        case 4:
                                            ServerLog.LogDebug("({0}) [Host: {1}:{2}/{3}] {4}", host, server, port, path, msg);
                                            break;
                                        case 3:
                                            ServerLog.LogMessage("({0}) {1}", host, msg);
                                            // Any deferral phrase marks the operation DEFERRED
                                            // with the INFO: prefix removed and ends the call with
                                            // true. This return skips the warning summary and the
                                            // final connection removal.
                                            if (msg.Contains("execute on reboot", StringComparison.OrdinalIgnoreCase) ||
                                                msg.Contains("User has postponed", StringComparison.OrdinalIgnoreCase) ||
                                                msg.Contains("firmware update will run after user idle", StringComparison.OrdinalIgnoreCase))
                                            {
                                                ServerLog.LogMessage("({0}) {1}", host, msg);
                                                DAOThinClientOperation.UpdateStatus(opId, ThinClientOperationStatus.DEFERRED, msg.Replace("INFO: ", string.Empty));
                                                return true;
                                            }
                                            // A user cancellation is logged as an error and marks
                                            // the operation FAILED; false is returned without
                                            // throwing, so no catch block runs.
                                            if (msg.Contains("User has cancelled", StringComparison.OrdinalIgnoreCase))
                                            {
                                                ServerLog.LogError("({0}) {1}", host, msg);
                                                DAOThinClientOperation.UpdateStatus(opId, ThinClientOperationStatus.FAILED, msg.Replace("INFO: ", string.Empty));
                                                return false;
                                            }
                                            // The single-argument Contains is case-sensitive, so
                                            // download and checksum progress lines in exactly this
                                            // case reach only the log, while other information
                                            // text updates the operation.
                                            if (msg.Contains("Checking for download") || msg.Contains("downloading") || msg.Contains("md5 check"))
                                                break;
                                            DAOThinClientOperation.UpdateMessage(opId, msg.Replace("INFO: ", string.Empty));
                                            break;
                                        case 2:
                                            ServerLog.LogWarning("({0}) [Host: {1}:{2}/{3}] {4}", host, server, port, path, msg);
                                            warnings.Add(msg);
                                            DAOThinClientOperation.UpdateMessage(opId, "[{1}:{2}/{3}] {4}", host, server, port, path, msg);
                                            break;
                                        case 1:
                                            ServerLog.LogError("({0}) [Host: {1}:{2}/{3}] {4}", host, server, port, path, msg);
                                            DAOThinClientOperation.UpdateMessage(opId, "[{1}:{2}/{3}] {4}", host, server, port, path, msg);
                                            throw new FirmwareUpdateException(status, msg);
                                        case 0:
                                            result = true;
                                            ServerLog.LogMessage("({0}) {1}", host, msg);
                                            // The stored message names the package path rather
                                            // than the agent's own text.
                                            DAOThinClientOperation.UpdateMessage(opId, "Firmware Upgrade ({0}) completed successfully.", path);
                                            // Here the offline wait happens only over the WS
                                            // relay; a direct connection keeps reading at once.
                                            if (AgentConnections.IsUsingWsRelay(host))
                                            {
                                                MgrDiscovery.WaitForOffline(host, MgrSettings.Instance.DiscoveryTimeout / 1000);
                                            }
                                            break;
                                    }
                                }
                                else
                                {
                                    ServerLog.LogDebug("({0}) {1}", host, line);
                                }

                                // As in _Upgrade, the agent must stay alive until code 0 arrives,
                                // or a HostDown SocketException is raised and handled by the
                                // general catch.
                                if (!result)
                                {
                                    // verify that agent is still online.
                                    if (AgentConnections.IsAlive(host) == false)
                                    {
                                        throw new SocketException((int)SocketError.HostDown);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (FirmwareUpdateException fwEx)
            {
                ServerLog.LogException(fwEx, true, "({0})", host);
                AgentConnections.Remove(host, refreshConsole: false);
                throw fwEx;
            }
            catch (WebException wEx)
            {
                // On this path a timeout is not written to the log.
                if (wEx.Message.Contains("The operation has timed out", StringComparison.OrdinalIgnoreCase))
                {
                    // don't fail just because of read timeout as the agent can get quite busy with the upgrade and not respond to the HTTP request quickly.
                    // instead, check whether the operation has meanwhile switched to pending state.
                    if (ThinClientOperationStatus.PENDING == DAOThinClientOperation.GetStatus(opId))
                    {
                        return true;
                    }
                    else
                    {
                        // If the operation is not PENDING, the usual rule applies: true only when
                        // the agent has gone offline, and the connection stays registered.
                        return AgentConnections.IsAlive(host) == false;
                    }
                }
                else
                {
                    // Non-timeout web errors are logged here, unlike timeouts.
                    ServerLog.LogException(wEx, true, "({0})", host);
                    // Unlike every other removal in this file, true is passed positionally as the
                    // second argument.
                    AgentConnections.Remove(host, true);
                    throw wEx;
                }
            }
            catch (Exception ex)
            {
                // Catches the HostDown exception, parse failures and any other error; each is
                // logged, removes the connection and is rethrown.
                ServerLog.LogException(ex, true, "({0})", host);
                AgentConnections.Remove(host, refreshConsole: false);
                throw ex;
            }

            // Reached only when the stream ends normally. Deferral and cancel returns skip this
            // summary.
            if (warnings.Count > 0)
            {
                ServerLog.LogWarning("({0}) Upgrade finished with {1} warnings.", host, warnings.Count);
                foreach (string warning in warnings)
                {
                    ServerLog.LogWarning("({0}) {1}", host, warning);
                }
            }

            // A normal end of stream always removes the host, whether or not code 0 was seen.
            AgentConnections.Remove(host, refreshConsole: false);

            // false here means the stream closed without code 0, deferral or cancellation.
            return result;
        }
    }
}
