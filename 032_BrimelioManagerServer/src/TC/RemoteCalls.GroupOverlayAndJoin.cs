/*
 * Runs long remote operations against thin clients: applying a Linux configuration template to one
 * client, applying a template to many clients in parallel, removing configuration overrides, and
 * running Windows Sysprep or a workgroup join. Each operation reports progress and its final state
 * into an operation record, passed as an opId or as the MgrRPCOperation's OperationId, through
 * DAOThinClientOperation. Work on the client is sent to an agent manager chosen from the client's
 * AgentType. The single-client Linux methods retry from the start after an IdLockedException, once
 * they have waited for the client's lock to be released. The queued variant shares a class-level
 * task scheduler, a pending-task dictionary keyed by opId and a cancellation source, and it pauses
 * discovery until all of its tasks have ended.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Brimelio.Manager.Common;
using Brimelio.Manager.Logging;
using Brimelio.Manager.Server.ClientConfig;
using Brimelio.Manager.Server.Data;
using Brimelio.Manager.Server.JsonRpc;
using Brimelio.Manager.Server.TaskScheduling;
using Brimelio.Manager.Settings;
using Brimelio.Manager.Toolkit;
using Brimelio.Manager.PelteVel;

namespace Brimelio.Manager.Server.TC
{
    public partial class RemoteCalls
    {
        /// <summary>
        /// Applies a Linux overlay configuration template to one client and records the outcome
        /// under opId. It first makes sure a stored configuration exists for the client, fetching
        /// it from the client if needed, then optionally validates a new hostname. It applies the
        /// template to the stored configuration and, if sendNow is set and the client is alive,
        /// pushes the result to the agent. The return value is the success flag, and the finally
        /// block writes the matching final status unless the record is already FAILED.
        /// </summary>
        public static bool GroupApplyOverlayCfgTemplate(int opId, string tcId, string templateName, bool sendNow, int groupId = -1, bool changeHostname = false, String newHostname = null)
        {
            // Declared outside the loop so the finally block sees the value set by whichever path
            // left the try, including early returns, where it is still false.
            bool success = false;
            ThinClient tc = null;

            // Only the IdLockedException handler loops back. Every other path returns or breaks
            // after one pass.
            while (true)
            {
                try
                {
                    // Each early return in this validation chain passes through the finally block,
                    // which then marks the operation FAILED because success is still false.
                    if (tcId.IsEmpty())
                    {
                        ServerLog.LogError("No client ID specified.", tcId);
                        DAOThinClientOperation.UpdateMessage(opId, "No client ID specified.");
                        return false;
                    }
                    if (null == (tc = MgrThinClient.Instance.Get(tcId)))
                    {
                        ServerLog.LogError("Client with ID '{0}' not found.", tcId);
                        DAOThinClientOperation.UpdateMessage(opId, "Client with ID '{0}' not found.", tcId);
                        return false;
                    }
                    if (templateName.IsEmpty())
                    {
                        ServerLog.LogError("({0}, {1}, {2}) No template name specified.", tc.Name, tc.LastIP, tc.Id);
                        DAOThinClientOperation.UpdateMessage(opId, "No template name specified.");
                        return false;
                    }
                    // Only Linux clients are accepted; every other platform is rejected with its
                    // display name in the message.
                    if (tc.Platform != ClientPlatform.Linux)
                    {
                        ServerLog.LogError("({0}, {1}, {2}) Apply Overlay Configuration Template operation is not supported on {3} client.", tc.Name, tc.LastIP, tc.Id, tc.Platform.GetDisplayName());
                        DAOThinClientOperation.UpdateMessage(opId, "Apply Overylay Configuration Template operation is not supported on {0} client '{1}'.", tc.Platform.GetDisplayName(), tc.Name);
                        return false;
                    }

                    // A value of zero or less means no configuration is stored for this client
                    // yet, so it must be fetched before a template can be applied on top of it.
                    int tcConfigId = MgrGroupConfig.FindTcConfigId(tcId);

                    ServerLog.LogMessage("({0}, {1}, {2}) Applying configuration template '{3}' to client...", tc.Name, tc.LastIP, tc.Id, templateName);
                    DAOThinClientOperation.UpdateStatus(opId, ThinClientOperationStatus.IN_PROGRESS, "Applying configuration template '{0}' to '{1}'...", templateName, tc.Name);

                    // Get client current config
                    if (tcConfigId <= 0)
                    {
                        ServerLog.LogMessage("({0}, {1}, {2}) Retrieving initial configuration from client...", tc.Name, tc.LastIP, tc.Id);
                        DAOThinClientOperation.UpdateStatus(opId, ThinClientOperationStatus.IN_PROGRESS, "Retrieving initial configuration from '{0}'...", tc.Name);

                        // LTClient agents are read through ObderenAgentManager; every other agent
                        // type goes through CMAgentManager.GetLinuxConfig.
                        if (tc.AgentType == AgentType.LTClient)
                            success = ObderenAgentManager.GetConfig(tcId);
                        else
                            success = CMAgentManager.GetLinuxConfig(tcId);

                        if (success)
                        {
                            ServerLog.LogMessage("({0}, {1}, {2}) Successfully retrieved initial configuration from client.", tc.Name, tc.LastIP, tc.Id);
                            DAOThinClientOperation.UpdateMessage(opId, "Successfully retrieved initial configuration from '{0}'.", tc.Name);
                            DAOThinClient.UpdateHasConfig(tc.Id, true);
                        }
                        else
                        {
                            ServerLog.LogError("({0}, {1}, {2}) Unable to retrieve initial configuration from client. (Template: {3})", tc.Name, tc.LastIP, tc.Id, templateName);
                            DAOThinClientOperation.UpdateMessage(opId, "Unable to retrieve initial configuration from '{0}'. (Template: {1})", tc.Name, templateName);
                            return false;
                        }
                    }

                    // Verify if configuration was successfully received from client
                    if ((tcConfigId = MgrGroupConfig.FindTcConfigId(tcId)) <= 0)
                    {
                        ServerLog.LogError("({0}, {1}, {2}) No initial configuration found for client. (Template: {3})", tc.Name, tc.LastIP, tc.Id, templateName);
                        DAOThinClientOperation.UpdateMessage(opId, "No initial configuration found for '{0}'. (Template: {1})", tc.Name, templateName);
                        return false;
                    }

                    // Checks run in order: empty, regex mismatch, contains '.', longer than 64.
                    // Because they are chained with else-if, a name that passes the regex but has
                    // a dot only triggers the warning, and its length is then not checked.
                    if (changeHostname)
                    {
                        if (newHostname.IsEmpty())
                        {
                            ServerLog.LogError("New computer name is empty.");
                            DAOThinClientOperation.UpdateStatus(opId, ThinClientOperationStatus.FAILED, "New computer name is empty.");
                            return false;
                        }
                        else if (!AutoNamingSettings.ValidComputerNameRegex.IsMatch(newHostname))
                        {
                            ServerLog.LogError("New computer name (\"" + newHostname + "\") has invalid format.");
                            DAOThinClientOperation.UpdateStatus(opId, ThinClientOperationStatus.FAILED, "New computer name (\"" + newHostname + "\") has invalid format.");
                            return false;
                        }
                        else if (newHostname.Contains("."))
                        {
                            // This branch does not return. The status is set to Warning and the
                            // template is still applied with the dotted name.
                            ServerLog.LogWarning("New computer name (\"" + newHostname + "\") contains invalid character '.'");
                            DAOThinClientOperation.UpdateStatus(opId, ThinClientOperationStatus.Warning, "WARNING: New computer name (\"" + newHostname + "\") contains invalid character '.'");
                        }
                        else if (newHostname.Length > 64)
                        {
                            // For example, a name of 65 characters that passes the regex and has
                            // no dot fails here, while 64 characters is allowed.
                            ServerLog.LogError(String.Format("New computer name (\"{0}\") is longer than {1} characters.", newHostname, 64));
                            DAOThinClientOperation.UpdateStatus(opId, ThinClientOperationStatus.FAILED, String.Format("New computer name (\"{0}\") is longer than {1} characters.", newHostname, 64));
                            return false;
                        }
                    }

                    // Applies the template to the stored configuration with ID tcConfigId. The
                    // hostname is written into that same configuration afterwards, so it overrides
                    // whatever the template set.
                    if (success = CfgCloning.LinuxCfgTemplate.ApplyTo(templateName, tcConfigId, true))
                    {
                        // The non-empty test repeats the earlier validation, so SetHostname only
                        // ever receives a name that passed the checks above.
                        if (changeHostname && !newHostname.IsEmpty())
                            CfgCloning.LinuxCfgTemplate.SetHostname(tcConfigId, newHostname);

                        // Send configuration to client if need to apply now
                        if (sendNow && tc.Alive)
                        {
                            DAOThinClientOperation.UpdateStatus(opId, ThinClientOperationStatus.IN_PROGRESS, "Sending configuration to '{0}'...", tc.Name);

                            // For LTClient agents the rename travels with the configuration in one
                            // deferrable call that also gets groupId and opId. CMAgent clients
                            // only receive the configuration, relying on the hostname stored by
                            // SetHostname.
                            if (tc.AgentType == AgentType.LTClient)
                            {
                                if (changeHostname)
                                    success = ObderenAgentManager.DeferrableSetConfigAndRename(tcId, newHostname, groupId, opId, true);
                                else // not to change hostname
                                    success = ObderenAgentManager.DeferrableSetConfig(tcId, groupId, opId, true);
                            }
                            else
                                success = CMAgentManager.SetLinuxConfig(tcId);

                            // A successful send can still end with the operation marked FAILED by
                            // the receiving side. In that case the method returns at once, and the
                            // finally block leaves the FAILED status untouched.
                            if (success)
                            {
                                // receiver rejected the configuration
                                if (DAOThinClientOperation.GetStatus(opId) == ThinClientOperationStatus.FAILED)
                                {
                                    return true;
                                }
                                ServerLog.LogMessage("({0}, {1}, {2}) Successfully sent configuration to client.", tc.Name, tc.LastIP, tc.Id);
                            }
                            else
                            {
                                ServerLog.LogError("({0}, {1}, {2}) Failed to send configuration to client. (Template: {3})", tc.Name, tc.LastIP, tc.Id, templateName);
                                DAOThinClientOperation.UpdateMessage(opId, "Failed to send configuration to '{0}'. (Template: {1})", tc.Name, templateName);
                                return false;
                            }
                        }

                        // Reached both after a successful send and when nothing was sent because
                        // sendNow is false or the client is offline. In both cases the stored
                        // configuration now holds the template.
                        ServerLog.LogMessage("({0}, {1}, {2}) Successfully applied configuration template '{3}' to client.", tc.Name, tc.LastIP, tc.Id, templateName);
                        DAOThinClientOperation.UpdateMessage(opId, "Successfully applied configuration template '{0}' to '{1}'.", templateName, tc.Name);
                        DAOThinClient.UpdateHasConfig(tc.Id, true);
                    }
                    else
                    {
                        // The template could not be applied. success is false, so break leads the
                        // finally block to mark the operation FAILED.
                        DAOThinClientOperation.UpdateMessage(opId, "Failed to apply configuration template '{0}' to '{1}'.", templateName, tc.Name);
                    }
                    break;
                }
                catch (IdLockedException e)
                {
                    // The lock tag is only used to add a reason to the log entry; a missing tag
                    // leaves the suffix empty.
                    string lockTag = null;
                    DAOLocks.TryGetTag(tc.Id, out lockTag);
                    ServerLog.LogException(Level.Error, e, true, "({0}, {1}, {2}){3}", tc.Name, tc.LastIP, tc.Id, !lockTag.IsEmpty() ? "Reason: " + lockTag : String.Empty);

                    // A firmware-host lock is waited out first. Otherwise the code waits on the
                    // lock tagged "FirmwareUpgrade" before retrying.
                    if (MgrThinClient.Instance.IsFwHostLocked(tc.Id))
                    {
                        MgrThinClient.Instance.WaitForFwHostUnlock(tc.Id);
                    }
                    else if (MgrThinClient.Instance.WaitForUnlock(tc.Id, "FirmwareUpgrade"))
                    {
                        // Wait for the client to be released from being locked by Firmware Upgrade
                        MgrThinClient.Instance.WaitForUnlock(tc.Id, "FirmwareUpgrade");
                    }
                    // Restarts the whole method body, so the client is fetched again and every
                    // check, the config lookup and the template application run again. The finally
                    // block also runs on this path and records a status for the interrupted pass.
                    continue;
                }
                catch (Exception e)
                {
                    ServerLog.LogException(e);
                    // The placeholders are out of order on purpose: {2} is the template name,
                    // while {0} and {1} are the exception type and message.
                    DAOThinClientOperation.UpdateMessage(opId, "(Template: {2}) Remote operation failed. (ERROR: {0} - {1})", e.GetType().ToString(), e.Message, templateName);
                    success = false;
                    break;
                }
                finally
                {
                    // Runs on every exit from the try, including returns and continue. A FAILED
                    // status set by earlier code or by the agent side is never overwritten with
                    // SUCCEEDED.
                    if (DAOThinClientOperation.GetStatus(opId) != ThinClientOperationStatus.FAILED)
                        DAOThinClientOperation.UpdateStatus(opId, success ? ThinClientOperationStatus.SUCCEEDED : ThinClientOperationStatus.FAILED);
                }
            }
            return success;
        }

        /// <summary>
        /// Creates one operation record per named client ID and schedules ApplyCfgTemplate for each
        /// unlocked client on the shared config scheduler. It then blocks until every task in the
        /// pending dictionary has ended. Discovery is paused for the whole run and restarted in the
        /// finally block.
        /// </summary>
        private static void QueuedApplyCfgTemplate(string templateName, bool sendNow, List<string> idList, bool canDefer = false, int acceptTimeout = 0, int idlePeriod = 0, int maxDeferralTime = 0)
        {
            // Both input checks return before discovery is paused, so invalid input leaves
            // discovery running and creates no operation records.
            if (templateName.IsEmpty())
            {
                ServerLog.LogError("Invalid template configuration name specified.");
                return;
            }
            if (idList == null || idList.Count == 0)
            {
                ServerLog.LogError("Invalid client ID list specified.");
                return;
            }
            // stop auto disovery and client autonaming process
            TzDiscoveryServer.Instance.Pause();
            // Both discovery services are stopped before any task starts and restarted only after
            // Task.WaitAll ends, also when a task was cancelled or failed.
            MgrDiscovery.Instance.Stop();
            // Created once and then reused. The thread count is MaxConfigTaskThreads when
            // asynchronous application is enabled, otherwise 1, which runs templates one at a
            // time. Later changes to these settings do not affect an existing scheduler.
            if (_configTaskScheduler == null)
                _configTaskScheduler = new ThreadTaskScheduler(MgrSettings.Instance.ApplyTemplatesAsynchronously ? MgrSettings.Instance.MaxConfigTaskThreads : 1);

            // Empty IDs are skipped silently; with null or empty entries only, no task is created
            // and WaitAll returns at once.
            foreach (var tcId in idList.Where(s => !s.IsEmpty()))
            {
                var name = DAOThinClient.GetName(tcId);
                // IDs without a stored name are skipped without creating an operation record, so
                // they leave no trace in the operation list.
                if (!name.IsEmpty())
                {
                    // The record is inserted before the lock check, so a locked client still gets
                    // a visible FAILED operation explaining the lock.
                    int opId = DAOThinClientOperation.Insert(tcId, name, ThinClientOperationType.ApplyTemplates);
                    string lockTag;

                    // A client that is already locked is not retried here. It is marked FAILED
                    // immediately, unlike the retry loops of the single-client methods.
                    if (MgrThinClient.Instance.GetIsLocked(tcId, out lockTag))
                    {
                        ServerLog.LogDebug(Level.Error, "({0}, {1}, {2}) ID has been locked by another task.{3}", name, tcId, DAOThinClient.GetLastIP(tcId), !lockTag.IsEmpty() ? " (Reason: " + lockTag + ")" : String.Empty);
                        DAOThinClientOperation.AppendMessage(opId, "(ERROR: {0} - '{1}' is locked by another process.{3}) (Template: {2})", typeof(IdLockedException).Name, name, templateName, !lockTag.IsEmpty() ? " [Reason: " + lockTag + "]" : String.Empty);
                        DAOThinClientOperation.UpdateStatus(opId, ThinClientOperationStatus.FAILED);
                        continue;
                    }
                    // opId, tcId and the other values are captured per loop iteration, so each
                    // task works on its own client and record.
                    var task = Task<bool>.Factory.StartNew(() =>
                    {
                        Log.LogDebug("Task ID: {0}, Scheduler Count: {1}", Task.CurrentId, _pendingConfigTasks.Count);

                        // Calls ApplyCfgTemplate with the hostname change disabled and a null
                        // name, passing the deferral settings through unchanged.
                        bool success = ApplyCfgTemplate(opId, tcId, templateName, sendNow, false, null, canDefer, acceptTimeout, idlePeriod, maxDeferralTime);

                        if (DAOThinClientOperation.GetStatus(opId) != ThinClientOperationStatus.FAILED)
                            DAOThinClientOperation.UpdateStatus(opId, success ? ThinClientOperationStatus.SUCCEEDED : ThinClientOperationStatus.FAILED);

                        Task removedTask;

                        // Each task removes its own entry when it finishes, so the dictionary
                        // holds only tasks that are still pending.
                        _pendingConfigTasks.TryRemove(opId, out removedTask);

                        return success;
                    }, _cancelSource.Token, TaskCreationOptions.None, _configTaskScheduler);
                    // The task is registered under its operation ID so that WaitAll below, and the
                    // count logged in each task, include it.
                    _pendingConfigTasks.TryAdd(opId, task);
                }
            }
            ServerLog.LogDebug(Level.Error, "ConfigTaskScheduler Tasks: {0}", _pendingConfigTasks.Count);

            try
            {
                // Waits on a snapshot of the shared dictionary, so tasks from another concurrent
                // call may be included. If any task faults or is cancelled through _cancelSource,
                // WaitAll throws an AggregateException after all of them end, and the finally
                // block still restarts discovery.
                Task.WaitAll(_pendingConfigTasks.Values.ToArray());
            }
            finally
            {
                // restart client autonaming process and remote discovery
                MgrDiscovery.Instance.Start();
                TzDiscoveryServer.Instance.Resume();
            }
        }

        /// <summary>
        /// Remove configuration overrides from a specified Thin Client
        /// </summary>
        /// <param name="opId">ID of the operation record created for this process</param>
        /// <param name="tcId">ID of the Thin Client</param>
        /// <returns>Returns true if operation is successful; false otherwise</returns>
        public static bool RemoveClientCfgOverrides(int opId, string tcId)
        {
            // Read by the finally block, which writes SUCCEEDED or FAILED from it on every exit
            // from the try.
            bool success = false;
            ThinClient tc = null;

            while (true)
            {
                try
                {
                    if (tcId.IsEmpty())
                    {
                        ServerLog.LogError("No client ID specified.", tcId);
                        DAOThinClientOperation.UpdateMessage(opId, "No client ID specified.");
                        return false;
                    }
                    if (null == (tc = MgrThinClient.Instance.Get(tcId)))
                    {
                        ServerLog.LogError("Client with ID '{0}' not found.", tcId);
                        DAOThinClientOperation.UpdateMessage(opId, "Client with ID '{0}' not found.", tcId);
                        return false;
                    }
                    if (tc.Platform != ClientPlatform.Linux)
                    {
                        ServerLog.LogError("({0}, {1}, {2}) Remove Override Settings operation is not supported on {3} client.", tc.Name, tc.LastIP, tc.Id, tc.Platform.GetDisplayName());
                        DAOThinClientOperation.UpdateMessage(opId, "Remove Override Settings operation is not supported on {0} client '{1}'.", tc.Platform.GetDisplayName(), tc.Name);
                        return false;
                    }
                    // Beyond being Linux, the client must support XML configuration; the rejection
                    // message reports its version string.
                    if (!tc.SupportsXmlConfig)
                    {
                        ServerLog.LogError("({0}, {1}, {2}) Remove Override Settings operation is not supported on {3} client.", tc.Name, tc.LastIP, tc.Id, tc.VersionString);
                        DAOThinClientOperation.UpdateMessage(opId, "Remove Override Settings operation is not supported on {0} client '{1}'.", tc.VersionString, tc.Name);
                        return false;
                    }
                    // The call reports separately whether any override existed. Finding none still
                    // counts as success, with a different message.
                    if (success = ObderenAgentManager.RemoveClientCfgOverrides(tc, out bool foundClientOverride))
                    {
                        if (foundClientOverride)
                        {
                            ServerLog.LogMessage("({0}, {1}, {2}) Successfully removed configuration overrides from client.", tc.Name, tc.LastIP, tc.Id);
                            DAOThinClientOperation.UpdateMessage(opId, "Successfully removed configuration overrides from '{0}'.", tc.Name);
                        }
                        else
                        {
                            ServerLog.LogMessage("({0}, {1}, {2}) No configuration overrides found on client.", tc.Name, tc.LastIP, tc.Id);
                            DAOThinClientOperation.UpdateMessage(opId, "No configuration overrides found on '{0}'.", tc.Name);
                        }
                    }
                    else
                    {
                        ServerLog.LogError("({0}, {1}, {2}) Failed to remove configuration overrides from client.", tc.Name, tc.LastIP, tc.Id);
                        DAOThinClientOperation.UpdateMessage(opId, "Failed to remove configuration overrides from '{0}'.", tc.Name);
                    }
                    // Returning from inside the try still runs the finally block, which sets the
                    // final status from success.
                    return success;
                }
                catch (IdLockedException)
                {
                    // Same wait-and-retry rule as the template method; after the wait, continue
                    // reruns every check from the start.
                    if (MgrThinClient.Instance.IsFwHostLocked(tc.Id))
                    {
                        MgrThinClient.Instance.WaitForFwHostUnlock(tc.Id);
                    }
                    else if (MgrThinClient.Instance.WaitForUnlock(tc.Id, "FirmwareUpgrade"))
                    {
                        // Wait for the client to be released from being locked by Firmware Upgrade
                        MgrThinClient.Instance.WaitForUnlock(tc.Id, "FirmwareUpgrade");
                    }
                    continue;
                }
                catch (Exception e)
                {
                    ServerLog.LogException(e);
                    DAOThinClientOperation.UpdateMessage(opId, "Remote operation failed. (ERROR: {0} - {1})", e.GetType().ToString(), e.Message);
                    success = false;
                    break;
                }
                finally
                {
                    // Unlike the template method, this overwrites the status unconditionally, also
                    // on the retry path, where success is false. The last pass therefore decides
                    // the final status.
                    DAOThinClientOperation.UpdateStatus(opId, success ? ThinClientOperationStatus.SUCCEEDED : ThinClientOperationStatus.FAILED);
                }
            }

            return success;
        }

        /// <summary>
        /// Runs Windows Sysprep on a WES7-or-later or Windows 10-or-later client, optionally
        /// followed by a reboot, and reports into op's record. Unsupported platforms raise
        /// InvalidOperationException instead of returning false. When the client's EWFState is
        /// Disabled, it returns the result of DisableWriteFilterAndReboot without running Sysprep
        /// in this call.
        /// </summary>
        public static bool Sysprep(MgrRPCOperation op, ThinClient tc, string xmlSettings, string username, string password, bool reboot)
        {
            bool success = true;

            // Both Windows conditions are required; a Windows client below both versions falls to
            // the else branch and throws like a non-Windows client.
            if (tc.Platform == ClientPlatform.Windows && (tc.WindowsVersion.IsWes7OrLater || tc.WindowsVersion.IsWin10OrLater))
            {
                // Clients whose agent version is below SUPPORTED_XTC_VERSION get a message and
                // false; no status is set here.
                if (tc.Version < SUPPORTED_XTC_VERSION)
                {
                    DAOThinClientOperation.UpdateMessage(op.OperationId, "Operation not supported with agent version prior to {0}", SUPPORTED_XTC_VERSION);
                    return false;
                }

                // Test a connection before proceeding if the client is a thin client and using websocket relay.  
                // This will help wake up the connection if it is not already established
                if (tc.UsingWsRelay && tc.AgentType == AgentType.XTC)
                {
                    XtcRemoting conn = null;

                    // At most two open attempts. After each one that fails, a "tcrefresh" request
                    // naming this client is sent to all JSON-RPC peers, followed by a 3 second
                    // pause if it was sent. In the worst case this takes two attempts and about 6
                    // seconds.
                    for (int i = 0; i < 2 && (conn = XtcAgentManager.OpenConnection(tc.Id)) == null; i++)
                    {
                        if (MgrJsonRpcServer.Instance.SendJsonRpcRequestToAll("tcrefresh", new Dictionary<string, object>() { { "tcid", tc.Id } }))
                            Thread.Sleep(3000);
                    }

                    // The connection is only opened to wake it up and is closed at once. Whether
                    // it opened does not change what follows.
                    if (conn != null)
                        conn.Close();
                }

                // The write filter result decides the path: DisableWriteFilterAndReboot handles
                // this call entirely and its result is returned.
                if (tc.EWFState == EWFState.Disabled)
                {
                    return DisableWriteFilterAndReboot(op, tc, false);
                }
                else
                {
                    if (DAOThinClientOperation.GetStatus(op.OperationId) == ThinClientOperationStatus.PENDING_REBOOT)
                    {
                        // Check if pending operation timed out (more than 24 hours)
                        ThinClientOperation opInfo = DAOThinClientOperation.Get(op.OperationId);
                        // A PENDING_REBOOT record created 24 hours or more ago is failed. For
                        // example, a record from exactly one day earlier gives a difference of 1
                        // day, which meets the limit.
                        if (DateTime.Now - opInfo.DateTime >= TimeSpan.FromDays(1))
                        {
                            DAOThinClientOperation.UpdateStatus(op.OperationId, ThinClientOperationStatus.FAILED, "Timed-out pending sysprep on '{0}'.", tc.Name);
                            return false;
                        }
                    }

                    // Agents of type GaldaVio are called with an extra false argument that the
                    // other Sysprep call does not take.
                    DAOThinClientOperation.UpdateStatus(op.OperationId, ThinClientOperationStatus.IN_PROGRESS, "Performing Windows Sysprep on '{0}' for cloning...", tc.Name);

                    // GaldaVio agents use their own manager. Every other agent type goes through
                    // XtcAgentManager.
                    if (tc.AgentType == AgentType.GaldaVio)
                        success = GaldaVioAgentManager.Sysprep(op.TcId, xmlSettings, username, password, false);
                    else
                        success = XtcAgentManager.Sysprep(op.TcId, xmlSettings, username, password);

                    if (!success)
                    {
                        DAOThinClientOperation.UpdateMessage(op.OperationId, "Failed to perform Windows Sysprep on '{0}' for cloning.", tc.Name);
                        return false;
                    }

                    // The shutdown call is given the same arguments for both agent types. A false
                    // result is reported as a reboot timeout and ends the method with false.
                    if (reboot)
                    {
                        DAOThinClientOperation.UpdateStatus(op.OperationId, ThinClientOperationStatus.IN_PROGRESS, "Rebooting '{0}'...", tc.Name);

                        if (tc.AgentType == AgentType.GaldaVio)
                            success = GaldaVioAgentManager.SystemShutdownAndWait(op.TcId, true, 0, true);
                        else
                            success = XtcAgentManager.SystemShutdownAndWait(op.TcId, true, 0, true);

                        if (!success)
                        {
                            DAOThinClientOperation.UpdateMessage(op.OperationId, "Timed out waiting for to '{0}' to reboot.", tc.Name);
                            return false;
                        }
                    }

                    // Only the message is set on success; the final status of the record is left
                    // to the caller.
                    DAOThinClientOperation.UpdateMessage(op.OperationId, "Successfully completed Windows Sysprep on '{0}' for cloning.", tc.Name);
                }
            }
            else
                throw new InvalidOperationException(String.Format("Sysprep operation is not supported on {0} client '{1}'.", tc.Platform.GetDisplayName(), tc.Name));

            return success;
        }

        /// <summary>
        /// Moves a Windows client into the named workgroup, leaving its current domain first if it
        /// has one, then optionally reboots. Non-Windows clients raise InvalidOperationException.
        /// When EWFState is Disabled, the call returns the result of DisableWriteFilterAndReboot
        /// instead of joining.
        /// </summary>
        public static bool JoinWorkgroup(MgrRPCOperation op, ThinClient tc, string workgroup, string username, string password, bool reboot)
        {
            bool success = true;

            // The workgroup name is attached to the operation before any check, so it shows even
            // when the operation is rejected.
            op.MessageInfo = "Workgroup: " + workgroup;

            // Unlike Sysprep, any Windows version is accepted here; only the agent version is
            // checked.
            if (tc.Platform == ClientPlatform.Windows)
            {
                if (tc.Version < SUPPORTED_XTC_VERSION)
                {
                    DAOThinClientOperation.UpdateMessage(op.OperationId, "Operation not supported with agent version prior to 2.0.1.2.");
                    return false;
                }

                // Test a connection before proceeding if the client is a thin client and using websocket relay.  
                // This will help wake up the connection if it is not already established
                if (tc.UsingWsRelay && tc.AgentType == AgentType.XTC)
                {
                    XtcRemoting conn = null;

                    for (int i = 0; i < 2 && (conn = XtcAgentManager.OpenConnection(tc.Id)) == null; i++)
                    {
                        if (MgrJsonRpcServer.Instance.SendJsonRpcRequestToAll("tcrefresh", new Dictionary<string, object>() { { "tcid", tc.Id } }))
                            Thread.Sleep(3000);
                    }

                    if (conn != null)
                        conn.Close();
                }

                // Same write filter gate as Sysprep. In addition, a PENDING_REBOOT record that has
                // not timed out gets its write filter re-enabled before the join continues.
                if (tc.EWFState == EWFState.Disabled)
                {
                    return DisableWriteFilterAndReboot(op, tc, false);
                }
                else if (DAOThinClientOperation.GetStatus(op.OperationId) == ThinClientOperationStatus.PENDING_REBOOT)
                {
                    // Check if pending operation timed out (more than 24 hours)
                    ThinClientOperation opInfo = DAOThinClientOperation.Get(op.OperationId);
                    // Uses the same 24 hour limit as Sysprep, counted from the operation record's
                    // DateTime.
                    if (DateTime.Now - opInfo.DateTime >= TimeSpan.FromDays(1))
                    {
                        DAOThinClientOperation.UpdateStatus(op.OperationId, ThinClientOperationStatus.FAILED, "Timed-out pending joining '{0}' to workgroup.", tc.Name, workgroup);
                        return false;
                    }

                    // Called only on the pending-reboot path, before any domain or workgroup
                    // change is made.
                    ReenableWriteFilter(op, tc);
                }

                // A failed unjoin only records a message and does not stop the method; the join
                // below still runs and its result replaces success.
                if (tc.DomainMembership == DomainMembership.Domain)
                {
                    // if currently joined to a domain, unjoin first
                    DAOThinClientOperation.UpdateStatus(op.OperationId, ThinClientOperationStatus.IN_PROGRESS, "Unjoining '{0}' from domain '{1}'...", tc.Name, tc.DomainName);
                    if (tc.AgentType == AgentType.GaldaVio)
                        success = GaldaVioAgentManager.UnjoinDomain(op.TcId, username, password);
                    else
                        success = XtcAgentManager.UnjoinDomainOrWorkgroup(op.TcId, username, password);

                    if (!success)
                        DAOThinClientOperation.UpdateMessage(op.OperationId, "Failed to unjoin '{0}' from domain '{1}'.", tc.Name, tc.DomainName);
                }

                DAOThinClientOperation.UpdateStatus(op.OperationId, ThinClientOperationStatus.IN_PROGRESS, "Joining '{0}' to workgroup '{1}'...", tc.Name, workgroup);

                // Joining a workgroup passes empty credentials; username and password are used
                // only for the domain unjoin above.
                if (tc.AgentType == AgentType.GaldaVio)
                    success = GaldaVioAgentManager.JoinDomain(op.TcId, workgroup, String.Empty, String.Empty);
                else
                    success = XtcAgentManager.JoinDomainOrWorkgroup(op.TcId, workgroup, String.Empty, String.Empty, false);

                if (!success)
                {
                    DAOThinClientOperation.UpdateMessage(op.OperationId, "Failed to join '{0}' to workgroup '{1}'.", tc.Name, workgroup);
                    return false;
                }

                if (tc.EWFState == EWFState.Disabled && !tc.WindowsVersion.IsWin10OrLater)
                {
                    DAOThinClientOperation.UpdateMessage(op.OperationId, "Committing EWF changes...");
                    if (!(success = XtcAgentManager.CommitEWF(op.TcId)))
                    {
                        DAOThinClientOperation.UpdateMessage(op.OperationId, "Failed to commit EWF changes on '{0}'.", tc.Name);
                        return false;
                    }
                }

                // Same reboot-and-wait call as in Sysprep; a false result ends the method with a
                // timeout message.
                if (reboot)
                {
                    DAOThinClientOperation.UpdateStatus(op.OperationId, ThinClientOperationStatus.IN_PROGRESS, "Rebooting '{0}'...", tc.Name);

                    if (tc.AgentType == AgentType.GaldaVio)
                        success = GaldaVioAgentManager.SystemShutdownAndWait(op.TcId, true, 0, true);
                    else
                        success = XtcAgentManager.SystemShutdownAndWait(op.TcId, true, 0, true);

                    if (!success)
                    {
                        DAOThinClientOperation.UpdateMessage(op.OperationId, "Timed out waiting for to '{0}' to reboot.", tc.Name);
                        return false;
                    }
                }

                // Like Sysprep, success only updates the message and leaves the record's status
                // unchanged.
                DAOThinClientOperation.UpdateMessage(op.OperationId, "Successfully joined '{0}' to workgroup '{1}'.", tc.Name, workgroup);
            }
            else
                throw new InvalidOperationException(String.Format("Join Workgroup operation is not supported on {0} client '{1}'.", tc.Platform.GetDisplayName(), tc.Name));


            return success;
        }

    }
}
