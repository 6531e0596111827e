/*
 * Carries out remote operations on managed thin clients: installing the newest Windows agent,
 * setting the local administrator password, setting a BIOS password and renaming the client. Each
 * public method takes a MgrRPCOperation and a ThinClient. The operation's OperationId keys the
 * record that DAOThinClientOperation updates with status and messages as the work advances, and
 * the client's Platform and AgentType choose which agent manager does the work. The Windows paths
 * share one sequence: probe a relayed XTC agent, branch on the write filter state, cancel pending
 * operations older than a day, set IN_PROGRESS, call the agent, then record the outcome. The BIOS
 * path instead runs a chain of checks, sends one direct RPC and turns the reply into a fixed set
 * of failure reasons, and GetPersistableOperationArgs masks that operation's arguments.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.IO.Compression;
using System.Net;
using System.Net.Http;
using System.ServiceProcess;
using System.Threading;
using Brimelio.Manager.Common;
using Brimelio.Manager.Logging;
using Brimelio.Manager.Server.Data;
using Brimelio.Manager.Server.JsonRpc;
using Toolkit = Brimelio.Manager.Toolkit;
using Brimelio.Manager.Toolkit;
using Brimelio.Manager.PelteVel;
using File = System.IO.File;
using System.Security;
using SecurityProtocolType = System.Net.SecurityProtocolType;
using HttpStatusCode = System.Net.HttpStatusCode;

namespace Brimelio.Manager.Server.TC
{
    public partial class RemoteCalls
    {
        #region Private Methods

        #region RC_INSTALL_LATEST_XTA
        /// <summary>
        /// Installs the newest Windows agent on a Windows client; any other platform throws
        /// InvalidOperationException. Returns the agent manager's result, the result of
        /// DisableWriteFilterAndReboot when the write filter is disabled, or false when a pending
        /// operation has timed out.
        /// </summary>
        public static bool InstallLatestXta(MgrRPCOperation op, ThinClient tc)
        {
            bool success = true;
            // Read once before any work, and every message below uses this value. That includes
            // the SecureAgent path, where EnumeratePackages runs later.
            string latestVersion = XtcAgentUpdate.Instance.LatestVersion;
            op.MessageInfo = "Version: " + latestVersion;

            if (tc.Platform == ClientPlatform.Windows)
            {
                // For a relayed XTC agent the connection is opened at most twice. Each failed open
                // broadcasts a tcrefresh request naming this client to all JSON-RPC peers, then
                // waits 3 seconds when the broadcast reports success. Trace: the open fails at
                // retry 0 and a refresh is sent; the open fails at retry 1 and another refresh is
                // sent; retry becomes 2 and the condition stops before a third open. Up to about 6
                // seconds are spent.
                if (tc.UsingWsRelay && tc.AgentType == AgentType.XTC)
                {
                    XtcRemoting xtc = null;

                    for (int retry = 0; retry < 2 && (xtc = XtcAgentManager.OpenConnection(tc.Id)) == null; retry++)
                    {
                        if (MgrJsonRpcServer.Instance.SendJsonRpcRequestToAll("tcrefresh", new Dictionary<string, object>() { { "tcid", tc.Id } }))
                        {
                            Thread.Sleep(3000);
                        }
                    }

                    // The connection is closed at once and not used, and the method goes on
                    // whether or not it was opened.
                    if (xtc != null)
                    {
                        xtc.Close();
                    }
                }

                // With the write filter disabled, the work is handed to
                // DisableWriteFilterAndReboot and its result is returned; nothing below runs on
                // that call.
                if (tc.EWFState == EWFState.Disabled)
                {
                    return DisableWriteFilterAndReboot(op, tc);
                }
                //The following validation handles timeout when thin client is power off or deleted (no longer checked into MC)
                //Timeout is 24 hours
                else if (DAOThinClientOperation.GetStatus(op.OperationId) == ThinClientOperationStatus.PENDING)
                {
                    // Age is measured from the record's DateTime against local DateTime.Now. A
                    // record created 25 hours ago is cancelled; one created 23 hours ago goes on
                    // after ReenableWriteFilter.
                    ThinClientOperation operation = DAOThinClientOperation.Get(op.OperationId);

                    if (DateTime.Now - operation.DateTime >= TimeSpan.FromDays(1))
                    {
                        DAOThinClientOperation.UpdateStatus(
                            op.OperationId,
                            ThinClientOperationStatus.CANCELLED,
                            "Timed-out pending Windows Agent {0} installation on '{1}'.",
                            latestVersion,
                            tc.Name);

                        return false;
                    }

                    // Reached only for a pending operation younger than one day. A non-pending
                    // operation skips this call and goes straight to IN_PROGRESS.
                    ReenableWriteFilter(op, tc);
                }

                DAOThinClientOperation.UpdateStatus(
                	op.OperationId,
                    ThinClientOperationStatus.IN_PROGRESS,
                    "Updating Windows Agent to version {0} on '{1}'...",
                    latestVersion,
                    tc.Name);

                // SecureAgent clients install from a package file. EnumeratePackages is called
                // before LatestPackageInfo is read, and its FileName is passed with the operation
                // and client ids. All other agent types use XtcAgentUpdate.InstallLatest.
                if (tc.AgentType == AgentType.SecureAgent)
                {
                    XtcAgentUpdate.Instance.EnumeratePackages();
                    success = GaldaVioAgentManager.InstallAgentPackage(op.OperationId, op.TcId, XtcAgentUpdate.Instance.LatestPackageInfo.FileName);
                }
                else
                {
                    success = XtcAgentUpdate.Instance.InstallLatest(op.TcId);
                }

                // Only the message is updated here; this method sets no status after IN_PROGRESS.
                if (success)
                {
                    DAOThinClientOperation.UpdateMessage(op.OperationId, "Successfully updated Windows Agent to version {0} on '{1}'.", latestVersion, tc.Name);
                }
                else
                {
                    DAOThinClientOperation.UpdateMessage(op.OperationId, "Failed to update Windows Agent to version {0} on '{1}'.", latestVersion, tc.Name);
                }
            }
            else
            {
                throw new InvalidOperationException(string.Format("Install Windows Agent operation is not supported on {0} client '{1}'.", Brimelio.Manager.Toolkit.EnumHelper.GetDisplayName(tc.Platform), tc.Name));
            }

            return success;
        }
        #endregion

        #region RC_SET_ADMIN_PASSWORD
        /// <summary>
        /// Sets the local administrator password on a Windows client through the same probe, write
        /// filter and timeout sequence as InstallLatestXta; other platforms throw. The password
        /// goes to GaldaVioAgentManager for SecureAgent clients and to XtcAgentManager for every
        /// other agent type.
        /// </summary>
        public static bool SetAdminPassword(MgrRPCOperation op, ThinClient tc, string password)
        {
            bool success = true;

            if (tc.Platform == ClientPlatform.Windows)
            {
				// Same two-attempt open, tcrefresh broadcast and 3-second wait as in
				// InstallLatestXta, and the opened connection is closed immediately.
				if (tc.UsingWsRelay && tc.AgentType == AgentType.XTC)
				{
					XtcRemoting xtc = null;

					for (int retry = 0; retry < 2 && (xtc = XtcAgentManager.OpenConnection(tc.Id)) == null; retry++)
					{
						if (MgrJsonRpcServer.Instance.SendJsonRpcRequestToAll("tcrefresh", new Dictionary<string, object>() { { "tcid", tc.Id } }))
						{
							Thread.Sleep(3000);
						}
					}
					
					if (xtc != null)
					{
						xtc.Close();
					}
				}

                // A disabled write filter returns DisableWriteFilterAndReboot's result, and a
                // pending operation at least one day old is cancelled and returns false.
                if (tc.EWFState == EWFState.Disabled)
                {
                    return DisableWriteFilterAndReboot(op, tc);
                }
                //The following validation handles timeout when thin client is power off or deleted (no longer checked into MC)
                //Timeout is 24 hours
                else if (DAOThinClientOperation.GetStatus(op.OperationId) == ThinClientOperationStatus.PENDING)
                {
                    ThinClientOperation operation = DAOThinClientOperation.Get(op.OperationId);
                    
                    if (DateTime.Now - operation.DateTime >= TimeSpan.FromDays(1))
                    {
                        DAOThinClientOperation.UpdateStatus(
                            op.OperationId,
                            ThinClientOperationStatus.CANCELLED,
                            "Timed-out pending setting administrator password on '{0}'.",
                            tc.Name);

                        return false;
                    }

                    ReenableWriteFilter(op, tc);
                }

                DAOThinClientOperation.UpdateStatus(
                	op.OperationId,
                    ThinClientOperationStatus.IN_PROGRESS,
                    "Setting local administrator password on '{0}'...",
                    tc.Name);

                if (tc.AgentType == AgentType.SecureAgent)
                {
                    success = GaldaVioAgentManager.SetAdminPassword(op.TcId, password);
                }
                else
                {
                    success = XtcAgentManager.SetAdminPassword(op.TcId, password);
                }

                // Success or failure is written only as a message; within this method the status
                // stays as set above.
                if (success)
                {
                    DAOThinClientOperation.UpdateMessage(op.OperationId, "Successfully set local administrator password on '{0}'.", tc.Name);
                }
                else
                {
                    DAOThinClientOperation.UpdateMessage(op.OperationId, "Failed to set local administrator password on '{0}'.", tc.Name);
                }
            }
            else
            {
                throw new InvalidOperationException(string.Format("Set Administrator Password operation is not supported on {0} client '{1}'.", Brimelio.Manager.Toolkit.EnumHelper.GetDisplayName(tc.Platform), tc.Name));
            }

            return success;
        }
        #endregion

        #region RC_SET_BIOS_PASSWORD
        /// <summary>
        /// Sets the BIOS password on a Linux client over a relayed session. Preconditions are
        /// checked in order, and each failure marks the operation FAILED and returns false: client
        /// present, Linux platform, alive, relayed, model supported, not the E10_K5 configuration
        /// platform, new password valid. This method records the final SUCCEEDED or FAILED status
        /// itself and reports an unsupported platform as FAILED instead of throwing.
        /// </summary>
        public static bool SetBiosPassword(MgrRPCOperation op, ThinClient tc, string currentPassword, string newPassword)
        {
            // A null client gets the same offline message as a client that is not alive.
            if (tc == null)
            {
                DAOThinClientOperation.UpdateStatus(op.OperationId, ThinClientOperationStatus.FAILED, "Client does not appear to be online.");
                return false;
            }

            if (tc.Platform != ClientPlatform.Linux)
            {
                DAOThinClientOperation.UpdateStatus(
                    op.OperationId,
                    ThinClientOperationStatus.FAILED,
                    "Set BIOS password operation is not supported on {0} client '{1}'.",
                    Brimelio.Manager.Toolkit.EnumHelper.GetDisplayName(tc.Platform),
                    tc.Name);
                return false;
            }

            if (!tc.Alive)
            {
                DAOThinClientOperation.UpdateStatus(op.OperationId, ThinClientOperationStatus.FAILED, "Client does not appear to be online.");
                return false;
            }

            if (!tc.UsingWsRelay)
            {
                DAOThinClientOperation.UpdateStatus(
                    op.OperationId,
                    ThinClientOperationStatus.FAILED,
                    "Setting BIOS password requires a secure connector session on '{0}'.",
                    tc.Name);
                return false;
            }

            // Both Model and BiosModel are tested, so a match in either field rejects the client.
            // The message names Model when it is non-empty and BiosModel otherwise.
            if (IsUnsupportedBiosPasswordModel(tc.Model) || IsUnsupportedBiosPasswordModel(tc.BiosModel))
            {
                var label = !string.IsNullOrEmpty(tc.Model) ? tc.Model : tc.BiosModel;
                DAOThinClientOperation.UpdateStatus(
                    op.OperationId,
                    ThinClientOperationStatus.FAILED,
                    "Setting BIOS password is not supported on model '{0}' (client '{1}').",
                    label,
                    tc.Name);
                return false;
            }

            // Only Model is used to look up the configuration platform here.
            if (ThinClient.GetXmlConfigPlatform(tc.Model) == XmlConfigPlatform.E10_K5)
            {
                DAOThinClientOperation.UpdateStatus(
                    op.OperationId,
                    ThinClientOperationStatus.FAILED,
                    "Setting BIOS password is not supported on model '{0}' (client '{1}').",
                    tc.Model,
                    tc.Name);
                return false;
            }

            // Only the new password is checked, and currentPassword is not validated here. The
            // length limit depends on the year parsed from the BIOS version.
            if (!IsValidBiosPassword(newPassword, GetBiosPasswordMaxLength(tc)))
            {
                DAOThinClientOperation.UpdateStatus(
                    op.OperationId,
                    ThinClientOperationStatus.FAILED,
                    "BIOS password does not meet complexity requirements (uppercase, lowercase, digit, special).");
                return false;
            }

            DAOThinClientOperation.UpdateStatus(
                op.OperationId,
                ThinClientOperationStatus.IN_PROGRESS,
                "Setting BIOS password on '{0}'...",
                tc.Name);

            // Null passwords are sent as empty strings, so both keys are always present in the RPC
            // arguments.
            var args = new Dictionary<string, object>
            {
                { "currentPassword", currentPassword ?? string.Empty },
                { "newPassword", newPassword ?? string.Empty }
            };

            string response;
            try
            {
                response = AgentConnections.SendDirectRpc(tc.Id, "biosOperations.updatePassword", args);
            }
            catch (Exception ex)
            {
                // An exception is logged, and its Message is classified by the same code mapping
                // as a non-ok reply. An exception text containing 'timed out' is therefore
                // reported as a timeout.
                ServerLog.LogException(ex, true);
                UpdateBiosPasswordFailure(op.OperationId, tc.Name, ex.Message);
                return false;
            }

            // Success is only the exact text 'ok' after trimming, in any letter case. A null reply
            // counts as empty, so it takes the failure path and maps to the generic reason.
            if (string.Equals((response ?? string.Empty).Trim(), "ok", StringComparison.OrdinalIgnoreCase))
            {
                DAOThinClientOperation.UpdateStatus(
                    op.OperationId,
                    ThinClientOperationStatus.SUCCEEDED,
                    "Successfully set BIOS password on '{0}'.",
                    tc.Name);
                return true;
            }

            UpdateBiosPasswordFailure(op.OperationId, tc.Name, response);
            return false;
        }

        /// <summary>
        /// True when the model text contains 7500, an optional q, then taa, with optional spaces
        /// and at most one hyphen between, in any case. '7500Q-TAA' and '7500 taa' match, but
        /// '7500' alone does not. Null or empty returns false.
        /// </summary>
        private static bool IsUnsupportedBiosPasswordModel(string model)
        {
            return !string.IsNullOrEmpty(model) &&
                   Regex.IsMatch(model, @"7500q?\s*-?\s*taa", RegexOptions.IgnoreCase);
        }

        /// <summary>
        /// Chooses the password length limit from the year found in the BIOS version. A year of
        /// 2026 or later gives BiosPasswordMaxLengthProduction; no year, an earlier year or a null
        /// client gives BiosPasswordMaxLengthLegacy.
        /// </summary>
        private static int GetBiosPasswordMaxLength(ThinClient tc)
        {
            var year = ParseBiosVersionYear(tc != null ? tc.BiosVersion : null);
            if (year.HasValue && year.Value >= 2026)
            {
                return BiosPasswordMaxLengthProduction;
            }

            return BiosPasswordMaxLengthLegacy;
        }

        /// <summary>
        /// Extracts a four-digit year beginning with 20 from a BIOS version string. Patterns are
        /// tried in a fixed order and the first hit is returned. Null, empty or whitespace input,
        /// and strings with no match, return null.
        /// </summary>
        private static int? ParseBiosVersionYear(string biosVersion)
        {
            if (string.IsNullOrWhiteSpace(biosVersion))
            {
                return null;
            }

            var value = biosVersion.Trim();

            // First pattern: eight digits read as two digits, two digits, then the year. The
            // digits must follow the start or a space, underscore, colon or hyphen, and be
            // followed only by non-digits to the end. For example 'V1.2_03152026' gives 2026.
            var tecKraftMatch = Regex.Match(
                value,
                @"(?:^|[\s_:\-])(\d{2})(\d{2})(20\d{2})(?:\D*)$");
            if (tecKraftMatch.Success)
            {
                return int.Parse(tecKraftMatch.Groups[3].Value);
            }

            // Second pattern: eight digits read as the year, then two and two, with the same
            // boundaries. '20260315' fails the first pattern because its last four digits do not
            // begin with 20, and gives 2026 here.
            var compactDateMatch = Regex.Match(
                value,
                @"(?:^|[\s_:\-])(20\d{2})(\d{2})(\d{2})(?:\D*)$");
            if (compactDateMatch.Success)
            {
                return int.Parse(compactDateMatch.Groups[1].Value);
            }

            // Third pattern: day and month of one or two digits, then a year, separated by slash,
            // hyphen or dot, as a whole word anywhere. '3/15/2026' gives 2026.
            var dateMatch = Regex.Match(
                value,
                @"\b(\d{1,2})[\/\-.](\d{1,2})[\/\-.](20\d{2})\b");
            if (dateMatch.Success)
            {
                return int.Parse(dateMatch.Groups[3].Value);
            }

            // Fourth pattern: year first, as in '2026-03-15'. The day-first pattern is tried
            // earlier, so a string holding both forms takes its year from the day-first date.
            var isoDateMatch = Regex.Match(
                value,
                @"\b(20\d{2})[\/\-.](\d{1,2})[\/\-.](\d{1,2})\b");
            if (isoDateMatch.Success)
            {
                return int.Parse(isoDateMatch.Groups[1].Value);
            }

            // Last resort: every standalone 20xx word, taking the last one, so 'build 2024 rev
            // 2026' gives 2026.
            var years = Regex.Matches(value, @"\b(20\d{2})\b");
            if (years.Count > 0)
            {
                return int.Parse(years[years.Count - 1].Groups[1].Value);
            }

            return null;
        }

        /// <summary>
        /// Valid means non-empty, no longer than maxLength, and holding at least one ASCII
        /// uppercase letter, one ASCII lowercase letter, one digit and one character outside A-Z,
        /// a-z and 0-9. A maxLength of zero or less falls back to the legacy limit. 'Abc1!' passes
        /// within the limit, while 'Abcd12' fails for lack of a special character; a space or a
        /// non-ASCII letter counts as special.
        /// </summary>
        private static bool IsValidBiosPassword(string password, int maxLength)
        {
            if (string.IsNullOrEmpty(password))
            {
                return false;
            }

            if (maxLength <= 0)
            {
                maxLength = BiosPasswordMaxLengthLegacy;
            }

            if (password.Length > maxLength)
            {
                return false;
            }

            return Regex.IsMatch(password, "[A-Z]") &&
                   Regex.IsMatch(password, "[a-z]") &&
                   Regex.IsMatch(password, "[0-9]") &&
                   Regex.IsMatch(password, @"[^A-Za-z0-9]");
        }

        /// <summary>
        /// Marks the operation FAILED with a readable reason chosen from the normalized code of the
        /// agent reply or exception message. The code 'error', and anything not listed, fall to the
        /// generic reason.
        /// </summary>
        private static void UpdateBiosPasswordFailure(int operationId, string clientName, string response)
        {
            string reason;
            switch (NormalizeBiosPasswordFailureCode(response))
            {
                case "incorrect":
                    reason = "Current BIOS password is incorrect";
                    break;
                case "locked":
                    reason = "Current BIOS password was rejected too many times";
                    break;
                case "required":
                    reason = "Current BIOS password is required because a supervisor password is installed";
                    break;
                case "timeout":
                    reason = "BIOS password update timed out";
                    break;
                case "check_missing":
                    reason = "BIOS password check tool is not installed";
                    break;
                case "verify_failed":
                    reason = "Could not verify the current BIOS password";
                    break;
                case "script_missing":
                    reason = "BIOS password update script is not installed";
                    break;
                case "missing_current":
                    reason = "Current BIOS password was not provided";
                    break;
                case "missing_new":
                    reason = "New BIOS password was not provided";
                    break;
                case "bad_request":
                    reason = "Bad request";
                    break;
                case "method_not_found":
                    reason = "BIOS password update method is not available on the client";
                    break;
                default:
                    reason = "BIOS password update failed";
                    break;
            }

            DAOThinClientOperation.UpdateStatus(
                operationId,
                ThinClientOperationStatus.FAILED,
                "Failed to set BIOS password on '{0}': {1}",
                clientName,
                reason);
        }

        /// <summary>
        /// Maps a free-form reply to one of the codes listed at the end, with 'error' for anything
        /// unrecognised. Null, empty or whitespace input gives 'error'.
        /// </summary>
        private static string NormalizeBiosPasswordFailureCode(string response)
        {
            if (string.IsNullOrWhiteSpace(response))
            {
                return "error";
            }

            // Surrounding whitespace and double quotes are removed. En and em dashes become
            // hyphens, so the hyphen boundaries in the patterns below also match them.
            var normalized = response.Trim().Trim('"').Trim();
            normalized = normalized.Replace('–', '-').Replace('—', '-');
            var lowered = normalized.ToLowerInvariant();

            // Phrase checks run on the lowercased text in a fixed order, and the first hit wins,
            // so a reply naming both 'incorrect' and 'locked' maps to incorrect. The regex form
            // matches the bare word only after the start, whitespace, a colon or a hyphen, and
            // only before the end, whitespace or a quote. 'error: incorrect' matches;
            // 'incorrectly' does not.
            if (lowered.Contains("current bios password is incorrect") ||
                lowered.Contains("incorrect password") ||
                Regex.IsMatch(lowered, @"(^|[\s:\-])incorrect($|[\s\""'])"))
            {
                return "incorrect";
            }

            if (lowered.Contains("rejected too many times") ||
                Regex.IsMatch(lowered, @"(^|[\s:\-])locked($|[\s\""'])"))
            {
                return "locked";
            }

            if (lowered.Contains("password is required") ||
                Regex.IsMatch(lowered, @"(^|[\s:\-])required($|[\s\""'])"))
            {
                return "required";
            }

            if (lowered.Contains("timed out") ||
                Regex.IsMatch(lowered, @"(^|[\s:\-])timeout($|[\s\""'])"))
            {
                return "timeout";
            }

            // From here on, each check accepts either a descriptive phrase or the code itself
            // anywhere in the text.
            if (lowered.Contains("bios-pwd-check is not installed") || lowered.Contains("check_missing"))
            {
                return "check_missing";
            }

            if (lowered.Contains("could not verify") || lowered.Contains("verify_failed"))
            {
                return "verify_failed";
            }

            if (lowered.Contains("script not found") || lowered.Contains("script_missing"))
            {
                return "script_missing";
            }

            if (lowered.Contains("missing currentpassword") || lowered.Contains("missing_current"))
            {
                return "missing_current";
            }

            if (lowered.Contains("missing newpassword") || lowered.Contains("missing_new"))
            {
                return "missing_new";
            }

            if (lowered.Contains("method not found") || lowered.Contains("method_not_found"))
            {
                return "method_not_found";
            }

            // The bad request phrase must be the whole text, while bad_request may appear
            // anywhere.
            if (lowered == "bad request" || lowered.Contains("bad_request"))
            {
                return "bad_request";
            }

            // When no phrase matched, leading 'error:' and 'BIOS password update failed' prefixes
            // are stripped repeatedly from the original-case text until a pass changes nothing.
            // Trace: 'Error: BIOS password update failed - error: xyz' loses 'Error:', then the
            // phrase with ' - ', then 'error:', leaving 'xyz'. The next pass changes nothing, and
            // the loop ends.
            while (true)
            {
                var next = normalized;
                if (next.StartsWith("error:", StringComparison.OrdinalIgnoreCase))
                {
                    next = next.Substring("error:".Length).Trim();
                }

                if (next.StartsWith("BIOS password update failed", StringComparison.OrdinalIgnoreCase))
                {
                    next = next.Substring("BIOS password update failed".Length);
                    // Spaces, hyphens, colons and tabs after the phrase are dropped before looking
                    // for another 'error:'.
                    next = next.TrimStart(' ', '-', ':', '\t');
                    if (next.StartsWith("error:", StringComparison.OrdinalIgnoreCase))
                    {
                        next = next.Substring("error:".Length).Trim();
                    }
                }

                if (next == normalized)
                {
                    break;
                }

                normalized = next;
            }

            // Text that was only prefixes, such as 'error:', ends empty and gives 'error'.
            if (string.IsNullOrWhiteSpace(normalized))
            {
                return "error";
            }

            // Whatever remains must equal a known code exactly. 'xyz' from the trace above is not
            // one, so it gives 'error'.
            var reason = normalized.ToLowerInvariant();
            return reason == "incorrect" ||
                   reason == "locked" ||
                   reason == "required" ||
                   reason == "timeout" ||
                   reason == "check_missing" ||
                   reason == "verify_failed" ||
                   reason == "script_missing" ||
                   reason == "missing_current" ||
                   reason == "missing_new" ||
                   reason == "bad_request" ||
                   reason == "method_not_found" ||
                   reason == "error"
                ? reason
                : "error";
        }

        /// <summary>
        /// For SET_BIOS_PASSWORD with at least one argument, returns a new array of the same length
        /// with every element '***', so neither password appears in the result. Other operation
        /// types, and a null or empty array, return the given array itself.
        /// </summary>
        private static string[] GetPersistableOperationArgs(ThinClientOperationType type, string[] args)
        {
            if (type == ThinClientOperationType.SET_BIOS_PASSWORD && args != null && args.Length > 0)
            {
                var masked = new string[args.Length];
                for (var i = 0; i < args.Length; i++)
                {
                    masked[i] = "***";
                }

                return masked;
            }

            return args;
        }
        #endregion

        #region RC_SET_COMPUTER_NAME
        /// <summary>
        /// Renames a client and, on success, stores the new name through DAOThinClient.UpdateName.
        /// A null op is allowed: a ChangeComputerName operation record is inserted and wrapped so
        /// status updates have a target. The name is checked before the platform branch; Windows
        /// then follows the probe, write filter and timeout sequence, while other platforms call
        /// their agent manager directly. Paths that reach the end set SUCCEEDED or FAILED from
        /// success.
        /// </summary>
        public static bool SetComputerName(MgrRPCOperation op, ThinClient tc, string computerName, bool reboot)
        {
            bool success = true;

            // Without a client no operation record can be created, so a missing op is only logged.
            if (tc == null)
            {
                if (op != null)
                {
                    DAOThinClientOperation.UpdateStatus(op.OperationId, ThinClientOperationStatus.FAILED, "Invalid client data specified.");
                }
                else
                {
                    ServerLog.LogError("Invalid thin client specified.");
                }

                return false;
            }
            else if (op == null)
            {
                int operationId = DAOThinClientOperation.Insert(tc.Id, tc.Name, ThinClientOperationType.ChangeComputerName);

                op = new MgrRPCOperation(tc.Id, operationId, ThinClientOperationType.ChangeComputerName);
            }

            // Checks run in order: empty, the shared computer-name pattern, then a dot. A dot only
            // records a Warning status and goes on, so a name that passes the pattern but contains
            // '.' is still sent to the agent. Later UpdateStatus calls set IN_PROGRESS over the
            // Warning.
            if (computerName.IsEmpty())
            {
                ServerLog.LogError("New computer name is empty.");
                DAOThinClientOperation.UpdateStatus(op.OperationId, ThinClientOperationStatus.FAILED, "New computer name is empty.");
                return false;
            }
            else if (!AutoNamingSettings.ValidComputerNameRegex.IsMatch(computerName))
            {
                ServerLog.LogError("New computer name (\"" + computerName + "\") has invalid format.");
                DAOThinClientOperation.UpdateStatus(op.OperationId, ThinClientOperationStatus.FAILED, "New computer name (\"" + computerName + "\") has invalid format.");
                return false;
            }
            else if (computerName.Contains("."))
            {
                ServerLog.LogWarning("New computer name (\"" + computerName + "\") contains invalid character '.'");
                DAOThinClientOperation.UpdateStatus(op.OperationId, ThinClientOperationStatus.Warning, "WARNING: New computer name (\"" + computerName + "\") contains invalid character '.'");
            }

            if (tc.Platform == ClientPlatform.Windows)
            {
                // Windows names are limited to 15 characters, the NetBIOS name length, so
                // 'WORKSTATION-0001', with 16 characters, fails here.
                const int MaxComputerNameLen = 15;

                if (computerName.Length > MaxComputerNameLen)
                {
                    ServerLog.LogError(string.Format("New computer name (\"{0}\") is longer than {1} characters.", computerName, MaxComputerNameLen));
                    DAOThinClientOperation.UpdateStatus(op.OperationId, ThinClientOperationStatus.FAILED, string.Format("New computer name (\"{0}\") is longer than {1} characters.", computerName, MaxComputerNameLen));
                    return false;
                }

                // Same two-attempt open and tcrefresh probe as the other Windows operations.
                if (tc.UsingWsRelay && tc.AgentType == AgentType.XTC)
                {
                    XtcRemoting xtc = null;

                    for (int retry = 0; retry < 2 && (xtc = XtcAgentManager.OpenConnection(tc.Id)) == null; retry++)
                    {
                        if (MgrJsonRpcServer.Instance.SendJsonRpcRequestToAll("tcrefresh", new Dictionary<string, object>() { { "tcid", tc.Id } }))
                        {
                            Thread.Sleep(3000);
                        }
                    }
                    
                    if (xtc != null)
                    {
                        xtc.Close();
                    }
                }

                if (tc.EWFState == EWFState.Disabled)
                {
                    return DisableWriteFilterAndReboot(op, tc);
                }
                //The following validation handles timeout when thin client is power off or deleted (no longer checked into MC)
                //Timeout is 24 hours
                else if (DAOThinClientOperation.GetStatus(op.OperationId) == ThinClientOperationStatus.PENDING)
                {
                    ThinClientOperation operation = DAOThinClientOperation.Get(op.OperationId);
                    
                    if (DateTime.Now - operation.DateTime >= TimeSpan.FromDays(1))
                    {
                        DAOThinClientOperation.UpdateStatus(
                            op.OperationId,
                            ThinClientOperationStatus.CANCELLED,
                            "Timed-out pending setting new computer name on '{0}'.",
                            tc.Name);

                        return false;
                    }

                    ReenableWriteFilter(op, tc);
                }

                DAOThinClientOperation.UpdateStatus(
                	op.OperationId,
                    ThinClientOperationStatus.IN_PROGRESS,
                    "Changing computer name of '{0}' to '{1}'...",
                    tc.Name,
                    computerName);

                // Only XTC and SecureAgent agents call a manager here.
                if (tc.AgentType == AgentType.XTC)
                {
                    success = XtcAgentManager.SetComputerName(op.TcId, computerName, false);
                }
                else if (tc.AgentType == AgentType.SecureAgent)
                {
                    success = GaldaVioAgentManager.SetComputerName(op.TcId, computerName);
                }

                // A failed rename returns before the name is stored, the write filter is committed
                // or the client reboots, so the stored name stays unchanged.
                if (!success)
                {
                    DAOThinClientOperation.UpdateMessage(op.OperationId, "Failed to change computer name of '{0}' to '{1}'.", tc.Name, computerName);
                    return false;
                }

                // Commit HOSTNAME change to registry by committing EWF changes
                DAOThinClient.UpdateName(op.TcId, computerName);

                // The write filter commit runs only for clients whose EWF state is Disabled and
                // whose Windows version is earlier than Windows 10. A failed commit returns false
                // after the new name has already been stored.
                if (tc.EWFState == EWFState.Disabled && !tc.WindowsVersion.IsWin10OrLater)
                {
                    DAOThinClientOperation.UpdateStatus(op.OperationId, ThinClientOperationStatus.IN_PROGRESS, "Committing EWF changes...");

                    if (!(success = XtcAgentManager.CommitEWF(op.TcId, false)))
                    {
                        DAOThinClientOperation.UpdateMessage(op.OperationId, "Failed to commit EWF changes on '{0}'.", tc.Name);
                        return false;
                    }
                }

                // The reboot waits for the client, and XTC and SecureAgent pass different values
                // for the last argument of SystemShutdownAndWait. A false result is reported as a
                // reboot timeout and returns false, though the rename succeeded and the name is
                // stored.
                if (reboot)
                {
                    DAOThinClientOperation.UpdateStatus(
                    	op.OperationId,
                        ThinClientOperationStatus.IN_PROGRESS,
                        "Rebooting '{0}'...",
                        tc.Name);

                    if (tc.AgentType == AgentType.XTC)
                    {
                        success = XtcAgentManager.SystemShutdownAndWait(op.TcId, true, 0, true);
                    }
                    else if (tc.AgentType == AgentType.SecureAgent)
                    {
                        success = GaldaVioAgentManager.SystemShutdownAndWait(op.TcId, true, 0, false);
                    }
                    
                    if (!success)
                    {
                        DAOThinClientOperation.UpdateMessage(op.OperationId,"Timed out waiting for to '{0}' to reboot.",tc.Name);
                        return false;
                    }
                }

                DAOThinClientOperation.UpdateMessage(op.OperationId, "Successfully changed computer name of '{0}' to '{1}'.", tc.Name, computerName);
            }
            else if (tc.Platform == ClientPlatform.Linux || tc.Platform == ClientPlatform.WinCE && tc.AgentType != AgentType.WTC)
            {
                // Reached for every Linux client and for WinCE clients whose agent is not WTC,
                // since && binds tighter than || in the condition. Names here may be up to 64
                // characters, and no write filter steps run.
                if (computerName.Length > 64)
                {
                    ServerLog.LogError(string.Format("New computer name (\"{0}\") is longer than {1} characters.", computerName, 64));
                    DAOThinClientOperation.UpdateStatus(op.OperationId, ThinClientOperationStatus.FAILED, string.Format("New computer name (\"{0}\") is longer than {1} characters.", computerName, 64));
                    return false;
                }

                DAOThinClientOperation.UpdateStatus(
                	op.OperationId,
                    ThinClientOperationStatus.IN_PROGRESS,
                    "Changing computer name of '{0}' to '{1}'...",
                    tc.Name,
                    computerName);

                // OBDEREN clients get acceptTimeout 0 and a flag that is true when the client does
                // not support XML configuration. Every other agent in this branch goes to
                // CMAgentManager.
                if (tc.AgentType == AgentType.OBDEREN)
                {
                    success = ObderenAgentManager.SetComputerName(op.TcId, computerName, !tc.SupportsXmlConfig, acceptTimeout:0);
                }
                else // CMA
                {
                    success = CMAgentManager.SetComputerName(op.TcId, computerName);
                }

                // The stored name changes only when the agent reports success.
                if (success)
                {
                    DAOThinClient.UpdateName(op.TcId, computerName);
                    DAOThinClientOperation.UpdateMessage(op.OperationId, "Successfully changed computer name of '{0}' to '{1}'.", tc.Name, computerName);
                }
                else
                {
                    DAOThinClientOperation.UpdateMessage(op.OperationId, "Failed to change computer name of '{0}' to '{1}'.", tc.Name, computerName);
                }
            }
            else if (tc.Platform == ClientPlatform.WinCE && tc.AgentType == AgentType.WTC || tc.Platform == ClientPlatform.Web && tc.AgentType == AgentType.Omnissa)
            {
                // WinCE clients with the WTC agent (WtcAgentManager's; the CM agent's take the branch above),
                // and Web clients only with the Omnissa agent; other Web agents reach the exception below.
                DAOThinClientOperation.UpdateStatus(
                    op.OperationId,
                    ThinClientOperationStatus.IN_PROGRESS,
                    "Changing computer name of '{0}' to '{1}'...",
                    tc.Name,
                    computerName);

                // Both kinds of client in this branch are renamed through WtcAgentManager, with no
                // length limit beyond the shared pattern.
                success = WtcAgentManager.SetComputerName(op.TcId, computerName);
                
                if (success)
                {
                    DAOThinClient.UpdateName(op.TcId, computerName);
                    DAOThinClientOperation.UpdateMessage(op.OperationId, "Successfully changed computer name of '{0}' to '{1}'.", tc.Name, computerName);
                }
                else
                {
                    DAOThinClientOperation.UpdateMessage(op.OperationId, "Failed to change computer name of '{0}' to '{1}'.", tc.Name, computerName);
                }
            }
            else
            {
                // Any other pairing of platform and agent throws, with no final status update
                // here.
                throw new InvalidOperationException(string.Format("Set Computer Name operation is not supported on {0} client '{1}'.", Brimelio.Manager.Toolkit.EnumHelper.GetDisplayName(tc.Platform), tc.Name));
            }

            // Sets the final status, SUCCEEDED or FAILED according to success, for every path that
            // did not return early.
            DAOThinClientOperation.UpdateStatus(op.OperationId, success ? ThinClientOperationStatus.SUCCEEDED : ThinClientOperationStatus.FAILED);

            return success;
        }
        #endregion
        #endregion
    }
}
