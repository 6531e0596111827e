/*
 * Runs domain membership changes and Windows update packages on Win64 thin clients as tracked
 * operations, writing each step's status and message to the operation record keyed by
 * op.OperationId. Each method takes the same path: non-Win64 clients get an exception,
 * relay-connected XTC agents are probed so they re-register, and an enabled write filter hands
 * control to DisableWriteFilterAndReboot and returns. An operation already in PENDING_REBOOT times
 * out after one day; otherwise the action goes to the TZSA or XTC agent manager. Write-filter
 * commit or re-enable and an optional reboot follow. A repeated call with the same operation id
 * can therefore resume an operation left waiting on a restart.
 */
using System;
using System.Collections.Generic;
using Brimelio.Manager.Common;
using Brimelio.Manager.Common.WinClientUpdate;
using Brimelio.Manager.Logging;
using Brimelio.Manager.Server.Data;
using Brimelio.Manager.Server.JsonRpc;
using Brimelio.Manager.Toolkit;
using Brimelio.Manager.PelteVel;

namespace Brimelio.Manager.Server.TC
{
    public partial class RemoteCalls
    {
        #region Join Domain

        /// <summary>
        /// Joins or leaves a domain on a Win64 client and reports progress on the operation record.
        /// Returns false on the first failing step after writing a message. A non-Windows platform
        /// raises InvalidOperationException instead of returning. Only the XTC agent path receives
        /// joiningDomain and replaceExisting; the TZSA path is given just the domain and
        /// credentials.
        /// </summary>
        public static bool JoinDomain(MgrRPCOperation op, ThinClient tc, string domain, string username, string password,
            bool joiningDomain, bool replaceExisting, bool reboot)
        {
            // Every failing step returns false directly, so when control reaches the final return
            // this still holds the last successful step's result.
            bool success = true;
            // Set before any check, so the domain name travels with the operation even when the
            // version gate or platform check ends it.
            op.MessageInfo = "Domain: " + domain;

            // Platform is checked before anything else. The else branch throws, so callers must
            // expect an exception here and not a false result.
            if (tc.Platform == ClientPlatform.Win64)
            {
                // This gate only updates the operation's message; unlike the name checks in the
                // rename methods, it does not set the status to FAILED.
                if (tc.Version < SUPPORTED_XTC_VERSION)
                {
                    DAOThinClientOperation.UpdateMessage(op.OperationId,
                        "Operation not supported with agent version prior to 2.0.1.2.");
                    return false;
                }

                if (tc.UsingWsRelay)
                {
                    if (tc.AgentType == AgentType.XTC)
                    {
                        // Reconnect probe for relay clients. The opened connection is never used
                        // for work here; it is closed at once, and the method continues even if no
                        // connection could be opened.
                        XtcRemoting rem = null;
                        int x = 0;
                        // OpenConnection is called at most twice. With x at 0 and a null result,
                        // the body runs and x becomes 1; a second null makes x 2, and the
                        // short-circuit on x < 2 then stops a third call.
                        while (x < 2 && (rem = XtcAgentManager.OpenConnection(tc.Id)) == null)
                        {
                            // Broadcasts a "tcrefresh" request naming this client to all JSON-RPC
                            // listeners. The 3-second wait happens only when the call returns
                            // true, so two failed attempts block this thread for at most 6
                            // seconds.
                            if (MgrJsonRpcServer.Instance.SendJsonRpcRequestToAll("tcrefresh", new Dictionary<string, object>()
                            {
                                { "tcid", tc.Id }
                            }, null, null))
                            {
                                // If there was at least one connected listener,
                                // give the client time to re-register...
                                System.Threading.Thread.Sleep(3000);
                            }

                            // Counts attempts whether or not the refresh request reached anyone,
                            // which keeps the loop bounded at two tries.
                            x++;
                        }

                        // Releases the probe connection so no agent connection stays open during
                        // the steps below, which open their own through the agent managers.
                        if (rem != null)
                            rem.Close();
                    }
                }

                // With the write filter on, this call only disables it and reboots via the shared
                // helper and returns that result; the domain join is not attempted until a call
                // sees the filter in another state.
                if (tc.EWFState == EWFState.Enabled)
                    return (DisableWriteFilterAndReboot(op, tc, false));

                // If this was already EWF Disabled and flushed on a prior attempt, check for Pending Restart.
                if (DAOThinClientOperation.GetStatus(op.OperationId) == ThinClientOperationStatus.PENDING_REBOOT)
                {
                    // Loads the stored operation to read its timestamp; only the status was read
                    // above.
                    var operation = DAOThinClientOperation.Get(op.OperationId);
                    // Compares local time with the stored DateTime using >=, so a record stamped
                    // 09:00 on one day times out at exactly 09:00 the next day, while at 08:59 it
                    // continues.
                    if (DateTime.Now - operation.DateTime >= TimeSpan.FromDays(1))
                    {
                        // The Pending Restart was more than a day ago,
                        // So we are going to declare the client as not having rebooted in the given time frame.
                        DAOThinClientOperation.UpdateStatus(op.OperationId, ThinClientOperationStatus.TimedOut,
                            "Timed-out pending joining '{0}' to domain.", tc.Name);
                        // The TimedOut status has been written above, so the caller gets false
                        // with the reason already recorded.
                        return false;
                    }

                    // The user may toggle the EWF state, so if EWF State is now "Enabled", toggle it to "Disabled" again.
                    ReenableWriteFilter(op, tc);
                }

                // Status moves to IN_PROGRESS before the agent call, so a long join is visible as
                // running.
                DAOThinClientOperation.UpdateStatus(op.OperationId, ThinClientOperationStatus.IN_PROGRESS,
                    "Joining '{0}' to domain '{1}'...", tc.Name, domain);
                // The agent type picks the manager. The TZSA path does not take joiningDomain or
                // replaceExisting, so those flags affect only XTC agents.
                if (tc.AgentType == AgentType.TZSA)
                    success = GaldaVioAgentManager.JoinDomain(op.TcId, domain, username, password);
                else
                    success = XtcAgentManager.JoinDomainOrWorkgroup(op.TcId, domain, username, password, joiningDomain,
                        replaceExisting);

                // On failure only the message is updated here; the status is left as whatever the
                // agent manager or earlier steps set.
                if (!success)
                {
                    DAOThinClientOperation.UpdateMessage(op.OperationId, "Failed to join '{0}' to domain '{1}'.",
                        tc.Name,
                        domain);
                    return false;
                }

                // Does not reboot and flush EWF? Need to commit EWF now
                if (tc.AgentType == AgentType.XTC && tc.EWFState == EWFState.Enabled
                    && !tc.WindowsVersion.IsWin10OrLater)
                {
                    // Reached only for XTC agents with the write filter enabled on Windows
                    // versions before 10. There the changes are committed explicitly so they
                    // survive when no flushing reboot follows.
                    DAOThinClientOperation.UpdateStatus(op.OperationId, ThinClientOperationStatus.IN_PROGRESS,
                        "Committing EWF changes...");
                    // The assignment inside the condition keeps success in step with the commit
                    // result, so a false commit both returns and is what success would hold.
                    if (!(success = XtcAgentManager.CommitEWF(op.TcId, false)))
                    {
                        DAOThinClientOperation.UpdateMessage(op.OperationId,
                            "Failed to commit EWF changes on '{0}'.", tc.Name);
                        return false;
                    }
                }

                // The reboot is optional; without it the client keeps running with the new
                // membership and the method still reports success.
                if (reboot)
                {
                    DAOThinClientOperation.UpdateStatus(op.OperationId, ThinClientOperationStatus.IN_PROGRESS,
                        "Rebooting '{0}'...", tc.Name);
                    if (tc.AgentType == AgentType.TZSA)
                        success = GaldaVioAgentManager.SystemShutdownAndWait(op.TcId, true, 0, true);
                    else
                        success = XtcAgentManager.SystemShutdownAndWait(op.TcId, true, 0, true);
                    
                    // A false result from either manager is reported as a timeout waiting for the
                    // reboot, whatever the agent's actual failure was.
                    if (!success)
                    {
                        DAOThinClientOperation.UpdateMessage(op.OperationId,
                            "Timed out waiting for to '{0}' to reboot.",
                            tc.Name);
                        return false;
                    }
                }

                // Only the message is updated on success; setting the final status is left outside
                // this method.
                DAOThinClientOperation.UpdateMessage(op.OperationId, "Successfully joined '{0}' to domain '{1}'.",
                    tc.Name,
                    domain);
            }
            else
            {
                // Windows only
                throw new InvalidOperationException(
                    string.Format(
                        "Join Domain operation is not supported on {0} client '{1}'.",
                        tc.Platform.GetDisplayName(), tc.Name));
            }

            // At this point success is true, since every false result above has already returned.
            return success;
        }

        #endregion

        #region Rename and Join Domain

        /// <summary>
        /// Validates the new computer name, then renames the client and joins it to a domain in one
        /// agent call, following the same relay probe, write-filter and reboot sequence as
        /// JoinDomain. Name failures set the status to FAILED and return false before the platform
        /// is checked. A name containing a dot only records a warning.
        /// </summary>
        public static bool RenameAndJoinDomain(MgrRPCOperation op, ThinClient tc, string newName, string domain,
            string username, string password, bool reboot)
        {
            // As in JoinDomain, all failing steps return early, so this is true if the final
            // return is reached.
            bool success = true;
            op.MessageInfo = "Domain: " + domain;
            // Empty names fail before the regex check, logging to the server log and marking the
            // operation FAILED.
            if (newName.IsEmpty())
            {
                // Should be checked on client side as well, but make another
                // check here just to be safe...
                ServerLog.LogError("New computer name is empty.");
                DAOThinClientOperation.UpdateStatus(op.OperationId, ThinClientOperationStatus.FAILED,
                    "New computer name is empty.");
                return false;
            }

            // The shared computer-name pattern from AutoNamingSettings must match the whole check
            // before any further rule runs; a mismatch fails the operation.
            if (!AutoNamingSettings.ValidComputerNameRegex.IsMatch(newName))
            {
                // Should be checked on client side as well, but make another
                // check here just to be safe...
                ServerLog.LogError("New computer name (\"" + newName + "\") has invalid format.");
                DAOThinClientOperation.UpdateStatus(op.OperationId, ThinClientOperationStatus.FAILED,
                    "New computer name (\"" + newName + "\") has invalid format.");
                return false;
            }

            // Since we are not doing a "strong" name check here (agents do), we need to do some extra checking...
            if (newName.Contains(".")) // Windows computer names can't contain a FDQN
            {
                // A dot does not stop the operation: the status becomes Warning and execution
                // continues to the platform check and the agent call. Because of the else, a name
                // with a dot skips the length check below.
                ServerLog.LogWarning("New computer name (\"" + newName + "\") contains invalid character '.'");
                DAOThinClientOperation.UpdateStatus(op.OperationId, ThinClientOperationStatus.Warning,
                    "WARNING: New computer name (\"" + newName + "\") contains invalid character '.'");
            }
            else if (newName.Length > 15)
            {
                // Names longer than 15 characters fail. For example "WORKSTATION-0001" has 16
                // characters and is rejected, while "WORKSTATION-001" with 15 passes.
                ServerLog.LogError($"New computer name (\"{newName}\") is longer than {15} characters.");
                DAOThinClientOperation.UpdateStatus(op.OperationId, ThinClientOperationStatus.FAILED,
                    $"New computer name (\"{newName}\") is longer than {15} characters.");
                return false;
            }

            // From here the flow matches JoinDomain; the differences are the rename-and-join agent
            // call and messages that name the client by newName.
            if (tc.Platform == ClientPlatform.Win64)
            {
                // Same version gate as JoinDomain: message only, no FAILED status.
                if (tc.Version < SUPPORTED_XTC_VERSION)
                {
                    DAOThinClientOperation.UpdateMessage(op.OperationId,
                        "Operation not supported with agent version prior to 2.0.1.2.");
                    return false;
                }

                if (tc.UsingWsRelay)
                {
                    if (tc.AgentType == AgentType.XTC)
                    {
                        // Same bounded two-attempt relay probe as JoinDomain; its outcome does not
                        // decide whether the method continues.
                        XtcRemoting rem = null;
                        int x = 0;
                        while (x < 2 && (rem = XtcAgentManager.OpenConnection(tc.Id)) == null)
                        {
                            if (MgrJsonRpcServer.Instance.SendJsonRpcRequestToAll("tcrefresh", new Dictionary<string, object>()
                            {
                                { "tcid", tc.Id }
                            }, null, null))
                            {
                                // If there was at least one connected listener,
                                // give the client time to re-register...
                                System.Threading.Thread.Sleep(3000);
                            }

                            x++;
                        }

                        if (rem != null)
                            rem.Close();
                    }
                }

                // An enabled write filter ends this call after the disable-and-reboot helper,
                // before the name is applied.
                if (tc.EWFState == EWFState.Enabled)
                    return (DisableWriteFilterAndReboot(op, tc, false));

                // If this was already EWF Disabled and flushed on a prior attempt, check for Pending Restart.
                if (DAOThinClientOperation.GetStatus(op.OperationId) == ThinClientOperationStatus.PENDING_REBOOT)
                {
                    var operation = DAOThinClientOperation.Get(op.OperationId);
                    // Same one-day limit on an operation left in PENDING_REBOOT, with a
                    // rename-specific timeout message.
                    if (DateTime.Now - operation.DateTime >= TimeSpan.FromDays(1))
                    {
                        // The Pending Restart was more than a day ago,
                        // So we are going to declare the client as not having rebooted in the given time frame.
                        DAOThinClientOperation.UpdateStatus(op.OperationId, ThinClientOperationStatus.TimedOut,
                            "Timed-out pending renaming '{0}' and joining domain.", tc.Name);
                        return false;
                    }

                    // The user may toggle the EWF state, so if EWF State is now "Enabled", toggle it to "Disabled" again.
                    ReenableWriteFilter(op, tc);
                }

                // Progress and result messages use newName, since the client is expected to carry
                // that name once the call succeeds.
                DAOThinClientOperation.UpdateStatus(op.OperationId, ThinClientOperationStatus.IN_PROGRESS,
                    "Joining '{0}' to domain '{1}'...", newName, domain);
                
                // Both managers take the same arguments here, unlike JoinDomain where only XTC
                // receives the extra flags.
                if (tc.AgentType == AgentType.TZSA)
                    success = GaldaVioAgentManager.RenameAndJoinDomain(op.TcId, newName, domain, username, password);
                else
                    success = XtcAgentManager.RenameAndJoinDomain(op.TcId, newName, domain, username, password);
                
                if (!success)
                {
                    DAOThinClientOperation.UpdateMessage(op.OperationId, "Failed to join '{0}' to domain '{1}'.",
                        newName,
                        domain);
                    return false;
                }

                // Does not reboot and flush EWF? Need to commit EWF now
                if (tc.AgentType == AgentType.XTC && tc.EWFState == EWFState.Enabled
                    && !tc.WindowsVersion.IsWin10OrLater)
                {
                    // Explicit commit for XTC agents on pre-Windows 10 with the write filter on,
                    // as in JoinDomain.
                    DAOThinClientOperation.UpdateStatus(op.OperationId, ThinClientOperationStatus.IN_PROGRESS,
                        "Committing EWF changes...");
                    if (!(success = XtcAgentManager.CommitEWF(op.TcId, false)))
                    {
                        DAOThinClientOperation.UpdateMessage(op.OperationId,
                            "Failed to commit EWF changes on '{0}'.", tc.Name);
                        return false;
                    }
                }

                if (reboot)
                {
                    // Optional reboot; a false result from either manager is reported as a reboot
                    // timeout.
                    DAOThinClientOperation.UpdateStatus(op.OperationId, ThinClientOperationStatus.IN_PROGRESS,
                        "Rebooting '{0}'...", tc.Name);
                    if (tc.AgentType == AgentType.TZSA)
                        success = GaldaVioAgentManager.SystemShutdownAndWait(op.TcId, true, 0, true);
                    else
                        success = XtcAgentManager.SystemShutdownAndWait(op.TcId, true, 0, true);
                    
                    if (!success)
                    {
                        DAOThinClientOperation.UpdateMessage(op.OperationId,
                            "Timed out waiting for to '{0}' to reboot.",
                            tc.Name);
                        return false;
                    }
                }

                // Success is recorded only as a message; the status is not set here.
                DAOThinClientOperation.UpdateMessage(op.OperationId, "Successfully joined '{0}' to domain '{1}'.",
                    newName,
                    domain);
            }
            else
            {
                // Windows only
                throw new InvalidOperationException(
                    string.Format(
                        "Rename and Join Domain operation is not supported on {0} client '{1}'.",
                        tc.Platform.GetDisplayName(), tc.Name));
            }

            return success;
        }

        #endregion

        #region Rename In Domain

        /// <summary>
        /// Renames a client that stays in its current domain, using tc.DomainName for every
        /// message. Name validation is identical to RenameAndJoinDomain. Unlike the join methods,
        /// it does not set op.MessageInfo.
        /// </summary>
        public static bool RenameInDomain(MgrRPCOperation op, ThinClient tc, string newName,
            string username, string password, bool reboot)
        {
            // Stays true on the path that reaches the end, since every failure returns early.
            bool success = true;

            // Empty name: logged, operation marked FAILED, and false returned before any agent
            // contact.
            if (newName.IsEmpty())
            {
                // Should be checked on client side as well, but make another
                // check here just to be safe...
                ServerLog.LogError("New computer name is empty.");
                DAOThinClientOperation.UpdateStatus(op.OperationId, ThinClientOperationStatus.FAILED,
                    "New computer name is empty.");
                return false;
            }

            // Format check against the shared computer-name pattern; a mismatch fails the
            // operation the same way.
            if (!AutoNamingSettings.ValidComputerNameRegex.IsMatch(newName))
            {
                // Should be checked on client side as well, but make another
                // check here just to be safe...
                ServerLog.LogError("New computer name (\"" + newName + "\") has invalid format.");
                DAOThinClientOperation.UpdateStatus(op.OperationId, ThinClientOperationStatus.FAILED,
                    "New computer name (\"" + newName + "\") has invalid format.");
                return false;
            }

            // Since we are not doing a "strong" name check here (agents do), we need to do some extra checking...
            if (newName.Contains(".")) // Windows computer names can't contain a FDQN
            {
                // A dot only produces a Warning status and the rename continues; the length rule
                // below is not checked for such names.
                ServerLog.LogWarning("New computer name (\"" + newName + "\") contains invalid character '.'");
                DAOThinClientOperation.UpdateStatus(op.OperationId, ThinClientOperationStatus.Warning,
                    "WARNING: New computer name (\"" + newName + "\") contains invalid character '.'");
            }
            else if (newName.Length > 15)
            {
                // The 15-character limit fails the operation; a 16-character name without a dot
                // stops here.
                ServerLog.LogError($"New computer name (\"{newName}\") is longer than {15} characters.");
                DAOThinClientOperation.UpdateStatus(op.OperationId, ThinClientOperationStatus.FAILED,
                    $"New computer name (\"{newName}\") is longer than {15} characters.");
                return false;
            }

            if (tc.Platform == ClientPlatform.Win64)
            {
                // Agent version gate; only the message is written before returning false.
                if (tc.Version < SUPPORTED_XTC_VERSION)
                {
                    DAOThinClientOperation.UpdateMessage(op.OperationId,
                        "Operation not supported with agent version prior to 2.0.1.2.");
                    return false;
                }

                if (tc.UsingWsRelay)
                {
                    if (tc.AgentType == AgentType.XTC)
                    {
                        // Same reconnect probe for relay XTC clients: up to two connection
                        // attempts, each failure followed by a refresh broadcast and a 3-second
                        // wait if that broadcast returns true.
                        XtcRemoting rem = null;
                        int x = 0;
                        while (x < 2 && (rem = XtcAgentManager.OpenConnection(tc.Id)) == null)
                        {
                            if (MgrJsonRpcServer.Instance.SendJsonRpcRequestToAll("tcrefresh", new Dictionary<string, object>()
                            {
                                { "tcid", tc.Id }
                            }, null, null))
                            {
                                // If there was at least one connected listener,
                                // give the client time to re-register...
                                System.Threading.Thread.Sleep(3000);
                            }

                            x++;
                        }

                        if (rem != null)
                            rem.Close();
                    }
                }

                // The rename is not attempted in a call that finds the write filter enabled; that
                // call returns the disable-and-reboot result.
                if (tc.EWFState == EWFState.Enabled)
                    return (DisableWriteFilterAndReboot(op, tc, false));

                // If this was already EWF Disabled and flushed on a prior attempt, check for Pending Restart.
                if (DAOThinClientOperation.GetStatus(op.OperationId) == ThinClientOperationStatus.PENDING_REBOOT)
                {
                    var operation = DAOThinClientOperation.Get(op.OperationId);
                    // An operation pending a reboot for a day or more is marked TimedOut and ends
                    // here.
                    if (DateTime.Now - operation.DateTime >= TimeSpan.FromDays(1))
                    {
                        // The Pending Restart was more than a day ago,
                        // So we are going to declare the client as not having rebooted in the given time frame.
                        DAOThinClientOperation.UpdateStatus(op.OperationId, ThinClientOperationStatus.TimedOut,
                            "Timed-out pending renaming '{0}' in domain.", tc.Name);
                        return false;
                    }

                    // The user may toggle the EWF state, so if EWF State is now "Enabled", toggle it to "Disabled" again.
                    ReenableWriteFilter(op, tc);
                }

                // tc.DomainName is the domain shown in progress, failure and success messages; no
                // domain argument is passed to the agents.
                DAOThinClientOperation.UpdateStatus(op.OperationId, ThinClientOperationStatus.IN_PROGRESS,
                    "Renaming '{0}' to '{1}' in domain '{2}'...", tc.Name, newName, tc.DomainName);
                // The username and password go to whichever agent manager matches the agent type.
                if (tc.AgentType == AgentType.TZSA)
                    success = GaldaVioAgentManager.RenameInDomain(op.TcId, newName, username, password);
                else
                    success = XtcAgentManager.RenameInDomain(op.TcId, newName, username, password);

                // A failed rename leaves the status as is and writes a message naming old name,
                // new name and domain.
                if (!success)
                {
                    DAOThinClientOperation.UpdateMessage(op.OperationId,
                        "Failed to rename '{0}' to '{1}' in domain '{2}'.", tc.Name,
                        newName, tc.DomainName);
                    return false;
                }

                // Does not reboot and flush EWF? Need to commit EWF now
                if (tc.AgentType == AgentType.XTC && tc.EWFState == EWFState.Enabled
                    && !tc.WindowsVersion.IsWin10OrLater)
                {
                    // Pre-Windows 10 XTC clients with the write filter on get an explicit commit,
                    // as in the join methods.
                    DAOThinClientOperation.UpdateStatus(op.OperationId, ThinClientOperationStatus.IN_PROGRESS,
                        "Committing EWF changes...");
                    if (!(success = XtcAgentManager.CommitEWF(op.TcId, false)))
                    {
                        DAOThinClientOperation.UpdateMessage(op.OperationId,
                            "Failed to commit EWF changes on '{0}'.", tc.Name);
                        return false;
                    }
                }

                if (reboot)
                {
                    // Optional reboot through the matching manager; false is reported as a reboot
                    // timeout.
                    DAOThinClientOperation.UpdateStatus(op.OperationId, ThinClientOperationStatus.IN_PROGRESS,
                        "Rebooting '{0}'...", tc.Name);
                    if (tc.AgentType == AgentType.TZSA)
                        success = GaldaVioAgentManager.SystemShutdownAndWait(op.TcId, true, 0, true);
                    else
                        success = XtcAgentManager.SystemShutdownAndWait(op.TcId, true, 0, true);
                    
                    if (!success)
                    {
                        DAOThinClientOperation.UpdateMessage(op.OperationId,
                            "Timed out waiting for to '{0}' to reboot.",
                            tc.Name);
                        return false;
                    }
                }

                // The message still names the client by tc.Name as the old name, since the
                // ThinClient object is not updated in this method.
                DAOThinClientOperation.UpdateMessage(op.OperationId,
                    "Successfully renamed '{0}' to '{1}' in domain '{2}'.", tc.Name,
                    newName, tc.DomainName);
            }
            else
            {
                // Windows only
                throw new InvalidOperationException(
                    string.Format(
                        "Rename in Domain operation is not supported on {0} client '{1}'.",
                        tc.Platform.GetDisplayName(), tc.Name));
            }

            return success;
        }

        #endregion

        #region Unjoin Domain

        /// <summary>
        /// Removes the client from its domain or workgroup, with the same gates and write-filter
        /// handling as the join methods. Only the XTC path receives removeAccount; the TZSA path
        /// calls UnjoinDomain with just the credentials. No name checks apply and op.MessageInfo is
        /// not set.
        /// </summary>
        public static bool UnjoinDomainOrWorkgroup(MgrRPCOperation op, ThinClient tc, string username, string password,
            bool removeAccount, bool reboot)
        {
            // Holds the last step's result; true when the final return is reached.
            bool success = true;
            
            // Non-Win64 clients throw InvalidOperationException from the else branch.
            if (tc.Platform == ClientPlatform.Win64)
            {
                // Version gate that writes only a message before returning false.
                if (tc.Version < SUPPORTED_XTC_VERSION)
                {
                    DAOThinClientOperation.UpdateMessage(op.OperationId,
                        "Operation not supported with agent version prior to 2.0.1.2.");
                    return false;
                }

                if (tc.UsingWsRelay)
                {
                    if (tc.AgentType == AgentType.XTC)
                    {
                        // Relay reconnect probe, bounded to two attempts and at most two 3-second
                        // waits.
                        XtcRemoting rem = null;
                        int x = 0;
                        while (x < 2 && (rem = XtcAgentManager.OpenConnection(tc.Id)) == null)
                        {
                            if (MgrJsonRpcServer.Instance.SendJsonRpcRequestToAll("tcrefresh", new Dictionary<string, object>()
                            {
                                { "tcid", tc.Id }
                            }, null, null))
                            {
                                // If there was at least one connected listener,
                                // give the client time to re-register...
                                System.Threading.Thread.Sleep(3000);
                            }

                            x++;
                        }

                        if (rem != null)
                            rem.Close();
                    }
                }

                // An enabled write filter sends this call to the disable-and-reboot helper and
                // ends it.
                if (tc.EWFState == EWFState.Enabled)
                    return (DisableWriteFilterAndReboot(op, tc, false));

                // If this was already EWF Disabled and flushed on a prior attempt, check for Pending Restart.
                if (DAOThinClientOperation.GetStatus(op.OperationId) == ThinClientOperationStatus.PENDING_REBOOT)
                {
                    var operation = DAOThinClientOperation.Get(op.OperationId);
                    // The one-day limit on a pending reboot applies here too, with an
                    // unjoin-specific timeout message.
                    if (DateTime.Now - operation.DateTime >= TimeSpan.FromDays(1))
                    {
                        // The Pending Restart was more than a day ago,
                        // So we are going to declare the client as not having rebooted in the given time frame.
                        DAOThinClientOperation.UpdateStatus(op.OperationId, ThinClientOperationStatus.TimedOut,
                            "Timed-out pending unjoining '{0}' from workgroup/domain.", tc.Name);
                        return false;
                    }

                    // The user may toggle the EWF state, so if EWF State is now "Enabled", toggle it to "Disabled" again.
                    ReenableWriteFilter(op, tc);
                }

                // Messages name the domain from tc.DomainName, the domain the client is being
                // removed from.
                DAOThinClientOperation.UpdateStatus(op.OperationId, ThinClientOperationStatus.IN_PROGRESS,
                    "Unjoining '{0}' from domain '{1}'...", tc.Name, tc.DomainName);

                // The agent type picks the manager. removeAccount only affects XTC agents.
                if (tc.AgentType == AgentType.TZSA)
                    success = GaldaVioAgentManager.UnjoinDomain(op.TcId, username, password);
                else
                    success = XtcAgentManager.UnjoinDomainOrWorkgroup(op.TcId, username, password, removeAccount);

                // Failure writes a message naming the client and domain and returns false without
                // changing the status.
                if (!success)
                {
                    DAOThinClientOperation.UpdateMessage(op.OperationId,
                        "Failed to unjoin '{0}' from domain '{1}'.", tc.Name,
                        tc.DomainName);
                    return false;
                }

                // Does not reboot and flush EWF? Need to commit EWF now
                if (tc.AgentType == AgentType.XTC && tc.EWFState == EWFState.Enabled
                    && !tc.WindowsVersion.IsWin10OrLater)
                {
                    // Explicit write-filter commit for XTC agents on pre-Windows 10 while the
                    // filter is enabled.
                    DAOThinClientOperation.UpdateStatus(op.OperationId, ThinClientOperationStatus.IN_PROGRESS,
                        "Committing EWF changes...");
                    if (!(success = XtcAgentManager.CommitEWF(op.TcId, false)))
                    {
                        DAOThinClientOperation.UpdateMessage(op.OperationId,
                            "Failed to commit EWF changes on '{0}'.", tc.Name);
                        return false;
                    }
                }

                if (reboot)
                {
                    // Optional reboot; false from either manager is reported as a reboot timeout.
                    DAOThinClientOperation.UpdateStatus(op.OperationId, ThinClientOperationStatus.IN_PROGRESS,
                        "Rebooting '{0}'...", tc.Name);
                    if (tc.AgentType == AgentType.TZSA)
                        success = GaldaVioAgentManager.SystemShutdownAndWait(op.TcId, true, 0, true);
                    else
                        success = XtcAgentManager.SystemShutdownAndWait(op.TcId, true, 0, true);
                    
                    if (!success)
                    {
                        DAOThinClientOperation.UpdateMessage(op.OperationId,
                            "Timed out waiting for to '{0}' to reboot.",
                            tc.Name);
                        return false;
                    }
                }

                // Success is recorded only as a message.
                DAOThinClientOperation.UpdateMessage(op.OperationId, "Successfully unjoined '{0}' from domain '{1}'.",
                    tc.Name,
                    tc.DomainName);
            }
            else
            {
                // Windows only
                throw new InvalidOperationException(
                    string.Format(
                        "Unjoin operation is not supported on {0} client '{1}'.",
                        tc.Platform.GetDisplayName(), tc.Name));
            }
            
            // True here, since all failures returned above.
            return success;
        }

        #endregion

        #region Windows Client Update

        /// <summary>
        /// Runs a named Windows update package on a Win64 client. It loads the update
        /// configuration, handles the write filter according to that configuration and runs the
        /// package through the TZSA or XTC path. It can then turn write protection back on and
        /// reboot. Unlike the domain methods, a failed package run does not return early: it
        /// reaches the final message and returns false.
        /// </summary>
        public static bool ExecuteWinUpdate(MgrRPCOperation op, ThinClient tc, string updateName)
        {
            // Unlike in the domain methods, this can be false at the final return, when the
            // package run fails but the write-protection step is skipped.
            bool success = true;
            // Loaded inside the Win64 branch; the platform check comes first, so non-Windows
            // clients throw before the configuration is read.
            WinUpdate update = null;
            // Set first, so the update name is attached to the operation even when loading the
            // configuration fails.
            op.MessageInfo = "Update: " + updateName;

            if (tc.Platform == ClientPlatform.Win64)
            {
                // A missing configuration ends the operation with a message and false before any
                // agent contact.
                if (null == (update = WinClientUpdate.Get(updateName)))
                {
                    DAOThinClientOperation.UpdateMessage(op.OperationId,
                        "Failed to load update configuration '{0}'.", updateName);
                    return false;
                }

                // Same two-attempt relay probe as the domain methods, run before the write-filter
                // state is used.
                if (tc.UsingWsRelay)
                {
                    if (tc.AgentType == AgentType.XTC)
                    {
                        XtcRemoting rem = null;
                        int x = 0;
                        while (x < 2 && (rem = XtcAgentManager.OpenConnection(tc.Id)) == null)
                        {
                            if (MgrJsonRpcServer.Instance.SendJsonRpcRequestToAll("tcrefresh", new Dictionary<string, object>()
                            {
                                { "tcid", tc.Id }
                            }, null, null))
                            {
                                // If there was at least one connected listener,
                                // give the client time to re-register...
                                System.Threading.Thread.Sleep(3000);
                            }

                            x++;
                        }

                        if (rem != null)
                            rem.Close();
                    }
                }

                if (tc.EWFState == EWFState.Enabled)
                {
                    // When the update requires the write filter off, this call only disables it
                    // through the helper and returns. update.FlushReboot is passed on to control
                    // that helper's flush behaviour.
                    if (update.DisableEWF)
                        return (DisableWriteFilterAndReboot(op, tc, update.FlushReboot));
                    // Otherwise, with the filter left on, a flush reboot is done directly only for
                    // clients older than WE8. On WE8 or later this step is skipped and the update
                    // runs with the filter enabled.
                    if (update.FlushReboot && !tc.WindowsVersion.IsWE8OrLater)
                    {
                        DAOThinClientOperation.UpdateStatus(op.OperationId, ThinClientOperationStatus.IN_PROGRESS,
                            "Rebooting '{0}' to flush EWF...", tc.Name);
                        // The flush reboot goes through XtcAgentManager for both agent types on
                        // this path.
                        success = XtcAgentManager.EWFFlushReboot(op.TcId);
                        // A successful flush reboot continues to the update in the same call; only
                        // a failure returns here.
                        if (success)
                            DAOThinClientOperation.UpdateMessage(op.OperationId, "Successfully rebooted '{0}'.", tc.Name);
                        else
                        {
                            DAOThinClientOperation.UpdateMessage(op.OperationId,
                                "(Update: {1}) Failed to reboot '{0}'.", tc.Name, update.Name);
                            return false;
                        }
                    }
                }

                // If this was already EWF Disabled and flushed on a prior attempt, check for Pending Restart.
                if (DAOThinClientOperation.GetStatus(op.OperationId) == ThinClientOperationStatus.PENDING_REBOOT)
                {
                    // Stored operation read to date the pending reboot against local time.
                    var operation = DAOThinClientOperation.Get(op.OperationId);
                    // Pending for a day or more: the operation is marked TimedOut naming both
                    // update and client, and false is returned.
                    if (DateTime.Now - operation.DateTime >= TimeSpan.FromDays(1))
                    {
                        // The Pending Restart was more than a day ago,
                        // So we are going to declare the client as not having rebooted in the given time frame.
                        DAOThinClientOperation.UpdateStatus(op.OperationId, ThinClientOperationStatus.TimedOut,
                            "Timed-out pending update '{0}' on '{1}'.", updateName, tc.Name);
                        return false;
                    }
                    // The user may toggle the EWF state, so if EWF State is now "Enabled" ...
                    // Do nothing, we can't turn off the EWF at this point...
                }

                // Status goes to IN_PROGRESS naming the update and client before the package
                // starts.
                DAOThinClientOperation.UpdateStatus(op.OperationId, ThinClientOperationStatus.IN_PROGRESS,
                    "Running update '{0}' on '{1}'...", updateName, tc.Name);
                // TZSA agents run the package through ExecuteTzSa and all other agent types
                // through Execute, both with the loaded configuration.
                if (tc.AgentType == AgentType.TZSA)
                {
                    success = WinClientUpdate.ExecuteTzSa(op.TcId, update);
                }
                else
                {
                    success = WinClientUpdate.Execute(op.TcId, update);
                }

                // The relay probe runs a second time after the package. It comes before the agent
                // is asked for its write-filter state below, and its outcome again does not stop
                // the method.
                if (tc.UsingWsRelay)
                {
                    if (tc.AgentType == AgentType.XTC)
                    {
                        XtcRemoting rem = null;
                        int x = 0;
                        while (x < 2 && (rem = XtcAgentManager.OpenConnection(tc.Id)) == null)
                        {
                            if (MgrJsonRpcServer.Instance.SendJsonRpcRequestToAll("tcrefresh", new Dictionary<string, object>()
                            {
                                { "tcid", tc.Id }
                            }, null, null))
                            {
                                // If there was at least one connected listener,
                                // give the client time to re-register...
                                System.Threading.Thread.Sleep(3000);
                            }

                            x++;
                        }

                        if (rem != null)
                            rem.Close();
                    }
                }

                // May be turned off on Windows 8+ client...
                if (success && update.WaitForExit && update.EnableEWFAfter &&
                    XtcAgentManager.GetEWFState(op.TcId) == EWFState.Disabled)
                {
                    // Reached only when the package succeeded, the configuration waits for exit
                    // and asks for protection afterwards, and the agent reports the filter
                    // Disabled. The status message announces both enabling and rebooting.
                    DAOThinClientOperation.UpdateStatus(op.OperationId, ThinClientOperationStatus.IN_PROGRESS,
                        "Enabling write protection on '{0}' and rebooting...", tc.Name);
                    // WE8 or later clients are switched through the UWF call, older ones through
                    // the EWF call; the flag arguments differ between the two.
                    if (tc.WindowsVersion.IsWE8OrLater)
                        success = XtcAgentManager.SetUWFState(op.TcId, true, true, false);
                    else
                        success = XtcAgentManager.SetEWFState(op.TcId, true, false, false, true);
                    // On success the message is replaced with a combined enable-and-reboot
                    // message, and the final message below then overwrites it.
                    if (success)
                        DAOThinClientOperation.UpdateMessage(op.OperationId,
                            "Successfully enabled write protection and rebooted '{0}'.", tc.Name);
                    else
                    {
                        // A failure here returns false at once with a message naming the update,
                        // so the generic result message below is not written.
                        DAOThinClientOperation.UpdateMessage(op.OperationId,
                            "(Update: {1}) Failed to enable write protection and reboot '{0}'.", tc.Name, update.Name);
                        return false;
                    }
                }

                // Final message reflects success. This covers a failed package run, which did not
                // return earlier.
                if (success)
                    DAOThinClientOperation.UpdateMessage(op.OperationId, "Successfully ran update '{0}' on '{1}'.",
                        updateName, tc.Name);
                else
                    DAOThinClientOperation.UpdateMessage(op.OperationId, "Failed to run update '{0}' on '{1}'.",
                        updateName, tc.Name);
            }
            else
            {
                // Windows only
                throw new InvalidOperationException(string.Format(
                    "Execute Update Package operation is not supported on {0} client '{1}'.",
                    tc.Platform.GetDisplayName(), tc.Name));
            }

            // Returns the package result, or the write-protection result when that step ran and
            // succeeded.
            return success;
        }

        #endregion
    }
}
