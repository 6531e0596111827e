/*
 * Applies a named configuration template to one thin client's stored configuration on the server
 * and, when asked and the client is reachable, pushes the result to the client through its agent.
 * Both methods follow broadly the same path: validate the inputs and platform, look up the
 * client's configuration record, fetch it from the client first when needed, apply the template,
 * optionally set a new computer name, then send. Progress and results are written to the operation
 * record identified by opId. A finally block records SUCCEEDED or FAILED from the shared rc flag
 * unless the operation was cancelled, and an IdLockedException makes either method wait and rerun
 * the whole sequence.
 */
using System;
using System.DirectoryServices.AccountManagement;
using Newtonsoft.Json;
using Brimelio.Manager.Common;
using Brimelio.Manager.Server.Data;
using Brimelio.Manager.Server.ClientConfig;
using Brimelio.Manager.Logging;
using Brimelio.Manager.Toolkit;
using Brimelio.Manager.Settings;
using Brimelio.Manager.Server;
using Brimelio.Manager.CfgCloning;

namespace Brimelio.Manager.Server.TC
{
    public partial class RemoteCalls
    {
        /// <summary>
        /// Handles Linux and Cpm21 clients. Returns true when the template was applied (and, if
        /// requested, sent), when a Linux client already carries it, or when the operation was
        /// cancelled after a successful send. groupId reaches only the LinuxThinClient agent's
        /// deferrable send calls. Returns false for every validation failure, each failed step and
        /// any exception other than IdLockedException.
        /// </summary>
        public static bool GroupApplyCfgTemplate(int opId, string tcId, string templateName, bool sendNow, int groupId = -1,
                                                 bool changeHostname = false, string newHostname = null)
        {
            // Shared with the finally block, which turns it into the operation's final status, so
            // every return path must leave it set to the intended outcome; the early validation
            // returns leave it false, giving FAILED.
            bool rc = false;
            // Declared outside the loop so the lock handler can read the client's ID; it is looked
            // up again on each pass.
            ThinClient thinClient = null;
            // Loops only to retry after an IdLockedException; every other path leaves through a
            // return or break, and the loop itself places no limit on the number of retries.
            while (true)
            {
                try
                {
                    // Checks run in order: client ID, client record, template name, platform; the
                    // first failure returns false with a message on the operation.
                    if (tcId.IsEmpty())
                    {
                        ServerLog.LogError("No client ID specified.", tcId);
                        DAOThinClientOperation.UpdateMessage(opId, "No client ID specified.");
                        return false;
                    }
                    if (null == (thinClient = MgrThinClient.Instance.Get(tcId)))
                    {
                        ServerLog.LogError("Client with ID '{0}' not found.", tcId);
                        DAOThinClientOperation.UpdateMessage(opId, "Client with ID \'{0}\' not found.", tcId);
                        return false;
                    }

                    if (templateName.IsEmpty())
                    {
                        ServerLog.LogError("({0}, {1}, {2}) No template name specified.",
                                           thinClient.Name, thinClient.LastIP, thinClient.Id);
                        DAOThinClientOperation.UpdateMessage(opId, "No template name specified.");
                        return false;
                    }
                    // Only Linux and Cpm21 clients get past this; any other platform fails with
                    // its display name in the message.
                    if (ClientPlatform.Linux != thinClient.Platform && 
                        ClientPlatform.Cpm21 != thinClient.Platform)
                    {
                        ServerLog.LogError(
                            "({0}, {1}, {2}) Apply Configuration Template operation is not supported on {3} client.",
                            thinClient.Name, thinClient.LastIP, thinClient.Id, 
                            thinClient.Platform.GetDisplayName());
                        DAOThinClientOperation.UpdateMessage(opId,
                            "Apply Configuration Template operation is not supported on {0} client '{1}'.", 
                            thinClient.Platform.GetDisplayName(), thinClient.Name);
                        return false;
                    }

                    // A value of zero or less means no stored configuration record exists yet for
                    // this client; both platform branches use it to decide whether to fetch the
                    // configuration first.
                    int cfgTcId = MgrGroupConfig.FindTcConfigId(tcId);
                    ServerLog.LogMessage("({0}, {1}, {2}) Applying configuration template '{3}' to client...",
                                         thinClient.Name, thinClient.LastIP, thinClient.Id, templateName);
                    DAOThinClientOperation.UpdateStatus(opId, ThinClientOperationStatus.IN_PROGRESS,
                        "Applying configuration template '{0}' to '{1}'...", templateName, thinClient.Name);

                    // Linux sequence: fetch if needed, re-read the record ID, stop if the template
                    // is already present, validate the new name, apply, set the name, copy
                    // template files, then send.
                    if (ClientPlatform.Linux == thinClient.Platform)
                    {
                        // Fetches the client's current configuration when no record exists, when
                        // the server setting asks for a fetch before every template, or when the
                        // client has no template name recorded; for example a client with record
                        // 12 but an empty TemplateName is still fetched.
                        if (cfgTcId <= 0 || MgrSettings.Instance.AlwaysRetrieveBeforeTemplate ||
                            thinClient.TemplateName.IsEmpty())
                        {
                            ServerLog.LogMessage("({0}, {1}, {2}) Retrieving initial configuration from client...",
                                                 thinClient.Name, thinClient.LastIP, thinClient.Id);
                            DAOThinClientOperation.UpdateStatus(opId, ThinClientOperationStatus.IN_PROGRESS,
                                "Retrieving initial configuration from '{0}'...", thinClient.Name);
                            // The agent type decides which manager fetches: LinuxThinClient agents
                            // go through ObderenAgentManager, all other agents through
                            // CMAgentManager.
                            if (AgentType.LinuxThinClient == thinClient.AgentType)
                            {
                                rc = ObderenAgentManager.GetConfig(tcId);
                            }
                            else
                            {
                                rc = CMAgentManager.GetLinuxConfig(tcId);
                            }
                            if (rc)
                            {
                                ServerLog.LogMessage("({0}, {1}, {2}) Successfully retrieved initial configuration from client.",
                                                     thinClient.Name, thinClient.LastIP, thinClient.Id);
                                DAOThinClientOperation.UpdateMessage(opId,
                                    "Successfully retrieved initial configuration from \'{0}\'.", thinClient.Name);
                            }
                            else
                            {
                                ServerLog.LogError("({0}, {1}, {2}) Unable to retrieve initial configuration from client. (Template: {3})",
                                                   thinClient.Name, thinClient.LastIP, thinClient.Id, templateName);
                                DAOThinClientOperation.UpdateMessage(opId,
                                    "Unable to retrieve initial configuration from \'{0}\'. (Template: {1})",
                                    thinClient.Name, templateName);
                                return false;
                            }
                        }
                        // Looks the ID up again because a fetch may just have created the record;
                        // if it is still zero or less, nothing can be applied and the method
                        // fails.
                        if ((cfgTcId = MgrGroupConfig.FindTcConfigId(tcId)) <= 0)
                        {
                            ServerLog.LogError("({0}, {1}, {2}) No initial configuration found for client. (Template: {3})",
                                               thinClient.Name, thinClient.LastIP, thinClient.Id, templateName);
                            DAOThinClientOperation.UpdateMessage(opId,
                                "No initial configuration found for \'{0}\'. (Template: {1})",
                                 thinClient.Name, templateName);
                            return false;
                        }

                        // When the stored configuration already carries this template, the method
                        // stops with success and sends nothing; setting rc here makes the finally
                        // block record SUCCEEDED.
                        if (LinuxCfgTemplate.ClientHasTemplateUUID(templateName, cfgTcId))
                        {
                            ServerLog.LogMessage("({0}, {1}, {2}) Client already has configuration template '{3}'.", 
                                                 thinClient.Name, thinClient.LastIP, thinClient.Id, templateName);
                            DAOThinClientOperation.UpdateMessage(opId,
                                "Client already has configuration template '{0}'.", templateName, thinClient.Name);
                            return rc = true;
                        }

                        // The name is checked before anything is changed, so a rejected name
                        // leaves the stored configuration untouched. The checks form an else-if
                        // chain: empty, then the shared computer-name pattern, then a dot, then
                        // length; a name that matches the pattern but contains a dot only produces
                        // a warning and is not then tested for length, while a 65-character name
                        // without a dot fails.
                        if (changeHostname)
                        {
                            if (newHostname.IsEmpty())
                            {
                                ServerLog.LogError("New computer name is empty.");
                                DAOThinClientOperation.UpdateStatus(opId, ThinClientOperationStatus.FAILED,
                                        "New computer name is empty.");
                                return false;
                            }
                            else if (!AutoNamingSettings.ValidComputerNameRegex.IsMatch(newHostname))
                            {
                                ServerLog.LogError("New computer name (\"" + newHostname + "\") has invalid format.");
                                DAOThinClientOperation.UpdateStatus(opId, ThinClientOperationStatus.FAILED,
                                        "New computer name (\"" + newHostname + "\") has invalid format.");
                                return false;
                            }
                            else if (newHostname.Contains("."))
                            {
                                ServerLog.LogWarning("New computer name (\"" + newHostname + "\") contains invalid character '.'");
                                // The Warning status is not final: later status updates, and the
                                // finally block, replace it.
                                DAOThinClientOperation.UpdateStatus(opId, ThinClientOperationStatus.Warning,
                                        "WARNING: New computer name (\"" + newHostname + "\") contains invalid character '.'");
                            }
                            else if (newHostname.Length > 64)
                            {
                                ServerLog.LogError("New computer name (\"" + newHostname + "\") is longer than " + 64 + " characters.");
                                DAOThinClientOperation.UpdateStatus(opId, ThinClientOperationStatus.FAILED,
                                        "New computer name (\"" + newHostname + "\") is longer than " + 64 + " characters.");
                                return false;
                            }
                        }

                        // Each step runs only if the one before succeeded, and rc carries the
                        // result of the last step that ran into the finally block.
                        if (rc = LinuxCfgTemplate.ApplyTo(templateName, cfgTcId))
                        {
                            // Runs after ApplyTo, so the name is written into the configuration
                            // the template just produced; its result does not change rc.
                            if (changeHostname && !newHostname.IsEmpty()) LinuxCfgTemplate.SetHostname(cfgTcId, newHostname);
                            // Copies the template's files keyed by the client ID rather than by
                            // the configuration record ID.
                            if (rc = LinuxCfgTemplate.CopyTemplateConfigFiles(templateName, tcId))
                            {
                                // If sending is not requested or the client is not alive, the
                                // configuration stays on the server and the method still reports
                                // success below.
                                if (sendNow && thinClient.Alive)
                                {
                                    DAOThinClientOperation.UpdateStatus(opId, ThinClientOperationStatus.IN_PROGRESS,
                                        "Sending configuration to '{0}'...", thinClient.Name);
                                    // The LinuxThinClient agent gets a deferrable call that
                                    // carries groupId and opId and, when renaming, the new name;
                                    // any other agent type gets CMAgentManager.SetLinuxConfig,
                                    // which takes neither.
                                    if (AgentType.LinuxThinClient == thinClient.AgentType)
                                    {
                                        if (changeHostname)
                                        {
                                            rc = ObderenAgentManager.DeferrableSetConfigAndRename(tcId, newHostname, groupId, opId, true);
                                        }
                                        else
                                        {
                                            rc = ObderenAgentManager.DeferrableSetConfig(tcId, groupId, opId, true);
                                        }
                                    }
                                    else
                                    {
                                        rc = CMAgentManager.SetLinuxConfig(tcId);
                                    }

                                    if (rc)
                                    {
                                        // Check if the operation status is Cancelled.
                                        if (DAOThinClientOperationBase.GetStatus(opId) == ThinClientOperationStatus.CANCELLED)
                                        {
                                            return true;
                                        }

                                        ServerLog.LogMessage("({0}, {1}, {2}) Successfully sent configuration to client.",
                                                             thinClient.Name, thinClient.LastIP, thinClient.Id);
                                    }
                                    else
                                    {
                                        ServerLog.LogError("({0}, {1}, {2}) Failed to send configuration to client. (Template: {3})",
                                                           thinClient.Name, thinClient.LastIP, thinClient.Id, templateName);
                                        DAOThinClientOperation.UpdateMessage(opId,
                                            "Failed to send configuration to \'{0}\'. (Template: {1})",
                                            thinClient.Name, templateName);
                                        // Assigning rc before returning makes the finally block
                                        // record FAILED.
                                        return rc = false;
                                    }
                                }
                                // Reached both after a successful send and when nothing was sent.
                                ServerLog.LogMessage("({0}, {1}, {2}) Successfully applied configuration template '{3}' to client.",
                                                     thinClient.Name, thinClient.LastIP, thinClient.Id, templateName);
                                DAOThinClientOperation.UpdateMessage(opId,
                                    "Successfully applied configuration template \'{0}\' to \'{1}\'.",
                                    templateName, thinClient.Name);
                            }
                            else
                            {
                                ServerLog.LogError("({0}, {1}, {2}) Failed to copy configuration files from template '{3}' to client.",
                                                   thinClient.Name, thinClient.LastIP, thinClient.Id, templateName);
                                DAOThinClientOperation.UpdateMessage(opId,
                                    "Failed to copy configuration files from template \'{0}\' to \'{1}\'.",
                                    templateName, thinClient.Name);
                            }
                        }
                        else
                        {
                            // A failed ApplyTo only sets the message; rc is already false, so the
                            // break leads to FAILED.
                            DAOThinClientOperation.UpdateMessage(opId,
                                "Failed to apply configuration template \'{0}\' to \'{1}\'.", templateName, thinClient.Name);
                        }
                    }
                    else if (ClientPlatform.Cpm21 == thinClient.Platform)
                    {
                        // Unlike the Linux branch, Cpm21 fetches only when no record exists, and
                        // there is no check for an already-present template and no name
                        // validation.
                        if (cfgTcId <= 0)
                        {
                            ServerLog.LogMessage("({0}, {1}, {2}) Retrieving initial configuration from client...",
                                                 thinClient.Name, thinClient.LastIP, thinClient.Id);
                            DAOThinClientOperation.UpdateStatus(opId, ThinClientOperationStatus.IN_PROGRESS,
                                "Retrieving initial configuration from client \'{0}\'...", thinClient.Name);
                            // WinCeThinClient agents fetch through WtcAgentManager; other agents
                            // through CMAgentManager.
                            if (AgentType.WinCeThinClient == thinClient.AgentType)
                            {
                                rc = WtcAgentManager.GetConfig(tcId);
                            }
                            else
                            {
                                rc = CMAgentManager.GetWinCEConfig(tcId);
                            }
                            if (rc)
                            {
                                ServerLog.LogMessage("({0}, {1}, {2}) Successfully retrieved initial configuration from client.",
                                                     thinClient.Name, thinClient.LastIP, thinClient.Id);
                                DAOThinClientOperation.UpdateMessage(opId,
                                    "Successfully retrieved initial configuration from \'{0}\'.", thinClient.Name);
                                // The record ID is read again only after a successful fetch, since
                                // the fetch may have created it.
                                cfgTcId = MgrGroupConfig.FindTcConfigId(tcId);
                            }
                            else
                            {
                                ServerLog.LogError("({0}, {1}, {2}) Unable to retrieve initial configuration from client. (Template: {3})",
                                                    thinClient.Name, thinClient.LastIP, thinClient.Id, templateName);
                                DAOThinClientOperation.UpdateMessage(opId,
                                    "Unable to retrieve initial configuration from \'{0}\'. (Template: {1})", 
                                    thinClient.Name, templateName);
                                return false;
                            }
                        }

                        if (rc = WinCeCfgTemplate.ApplyTo(templateName, cfgTcId))
                        {
                            // The name is used as given whenever renaming is requested and it is
                            // non-empty; its result does not change rc.
                            if (changeHostname && !newHostname.IsEmpty()) WinCeCfgTemplate.SetHostname(cfgTcId, newHostname);
                            if (rc = WinCeCfgTemplate.CopyTemplateConfigFiles(templateName, tcId))
                            {
                                // The success message is written before sending, and a send result
                                // below replaces it.
                                DAOThinClientOperation.UpdateMessage(opId,
                                    "Successfully applied configuration template '{0}' to '{1}'.", templateName, thinClient.Name);
                                if (sendNow && thinClient.Alive)
                                {
                                    DAOThinClientOperation.UpdateStatus(opId, ThinClientOperationStatus.IN_PROGRESS,
                                        "Sending configuration to '{0}'...", thinClient.Name);
                                    // WinCeThinClient agents receive the configuration through
                                    // WtcAgentManager, others through CMAgentManager; neither call
                                    // carries the new name or groupId.
                                    if (AgentType.WinCeThinClient == thinClient.AgentType)
                                    {
                                        rc = WtcAgentManager.SetConfig(tcId);
                                    }
                                    else
                                    {
                                        rc = CMAgentManager.SetWinCEConfig(tcId);
                                    }
                                    if (rc)
                                    {
                                        DAOThinClientOperation.UpdateMessage(opId,
                                            "Successfully sent configuration to \'{0}\'.", thinClient.Name);
                                    }
                                    else
                                    {
                                        // A send failure here does not return early; rc stays
                                        // false and the break leads to a FAILED status.
                                        DAOThinClientOperation.UpdateMessage(opId,
                                            "Failed to send configuration to \'{0}\'. (Template: {1})",
                                            thinClient.Name, templateName);
                                    }
                                }
                            }
                            else
                            {
                                DAOThinClientOperation.UpdateMessage(opId,
                                    "Failed to copy configuration files from template \'{0}\' to \'{1}\'.",
                                    templateName, thinClient.Name);
                            }
                        }
                        else
                        {
                            DAOThinClientOperation.UpdateMessage(opId,
                                "Failed to apply configuration template \'{0}\' to \'{1}\'.", 
                                templateName, thinClient.Name);
                        }
                    }
                    // Normal exit from the loop; the finally block runs first and records the
                    // status from rc.
                    break;
                }
                catch (IdLockedException)
                {
                    // When the firmware host lock is held, waits for its release; otherwise waits
                    // on the lock tagged "FirmwareUpgrade" and, if that wait returns true, waits
                    // on it a second time. Either way, continue restarts the whole sequence,
                    // repeating the client lookup, fetch decision and validation.
                    if (MgrThinClient.Instance.IsFwHostLocked(thinClient.Id))
                    {
                        MgrThinClient.Instance.WaitForFwHostUnlock(thinClient.Id, -1);
                    }
                    else if (MgrThinClient.Instance.WaitForUnlock(thinClient.Id, "FirmwareUpgrade", -1))
                    {
                        MgrThinClient.Instance.WaitForUnlock(thinClient.Id, "FirmwareUpgrade", -1);
                    }
                    // The finally block still runs before the retry and writes a status from the
                    // current rc, which a later pass replaces.
                    continue;
                }
                catch (Exception ex)
                {
                    // The placeholders put the template name ({2}) first in the text, followed by
                    // the exception type ({0}) and message ({1}).
                    ServerLog.LogException(ex, true);
                    DAOThinClientOperation.UpdateMessage(opId, "(Template: {2}) Remote operation failed. (ERROR: {0} - {1})",
                                     ex.GetType().ToString(), ex.Message, templateName);
                    rc = false;
                    // Leaves the loop with rc false, so the method returns false after finally
                    // records FAILED.
                    break;
                }
                finally
                {
                    // Executes on every exit from the try block, whether by return, break or
                    // continue; a Cancelled status is kept as is, otherwise rc picks SUCCEEDED or
                    // FAILED.
                    if (!(DAOThinClientOperationBase.GetStatus(opId) == ThinClientOperationStatus.CANCELLED))
                    {
                        DAOThinClientOperation.UpdateStatus(opId, rc ? ThinClientOperationStatus.SUCCEEDED : ThinClientOperationStatus.FAILED);
                    }
                }
            }
            // Reached only through break; rc holds the outcome the finally block has already
            // recorded.
            return rc;
        }

        /// <summary>
        /// Overlay variant for Linux clients only: applies the template with ApplyTo's extra true
        /// argument, copies no template files, does not check for an already-present template, and
        /// marks the client as having a configuration. When sending to a LinuxThinClient agent,
        /// canDefer and idlePeriod choose between deferrable and immediate calls, and
        /// acceptTimeout, idlePeriod and maxDeferralTime are passed through unchanged. Returns
        /// false on any validation or step failure and on any exception other than
        /// IdLockedException.
        /// </summary>
        public static bool ApplyOverlayCfgTemplate(int opId, string tcId, string templateName, bool sendNow,
                                                   bool changeHostname = false, string newHostname = null,
                                                   bool canDefer = false, int acceptTimeout = 0, int idlePeriod = 0,
                                                   int maxDeferralTime = 0)
        {
            // As in GroupApplyCfgTemplate, rc feeds the finally block's status, so early returns
            // record FAILED.
            bool rc = false;
            ThinClient thinClient = null;
            // Repeats only after an IdLockedException; return and break end it.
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
                    if (null == (thinClient = MgrThinClient.Instance.Get(tcId)))
                    {
                        ServerLog.LogError("Client with ID '{0}' not found.", tcId);
                        DAOThinClientOperation.UpdateMessage(opId, "Client with ID \'{0}\' not found.", tcId);
                        return false;
                    }

                    if (templateName.IsEmpty())
                    {
                        ServerLog.LogError("({0}, {1}, {2}) No template name specified.",
                                           thinClient.Name, thinClient.LastIP, thinClient.Id);
                        DAOThinClientOperation.UpdateMessage(opId, "No template name specified.");
                        return false;
                    }
                    // Only Linux clients pass; Cpm21 and every other platform fail here.
                    if (ClientPlatform.Linux != thinClient.Platform)
                    {
                        ServerLog.LogError(
                            "({0}, {1}, {2}) Apply Overlay Configuration Template operation is not supported on {3} client.",
                            thinClient.Name, thinClient.LastIP, thinClient.Id,
                            thinClient.Platform.GetDisplayName());
                        DAOThinClientOperation.UpdateMessage(opId,
                            "Apply Overylay Configuration Template operation is not supported on {0} client '{1}'.",
                            thinClient.Platform.GetDisplayName(), thinClient.Name);
                        return false;
                    }

                    // Zero or less means no stored configuration record; here that alone triggers
                    // a fetch, without the server setting or template-name checks the group method
                    // uses.
                    int cfgTcId = MgrGroupConfig.FindTcConfigId(tcId);
                    ServerLog.LogMessage("({0}, {1}, {2}) Applying configuration template '{3}' to client...",
                                         thinClient.Name, thinClient.LastIP, thinClient.Id, templateName);
                    DAOThinClientOperation.UpdateStatus(opId, ThinClientOperationStatus.IN_PROGRESS,
                        "Applying configuration template '{0}' to '{1}'...", templateName, thinClient.Name);

                    if (cfgTcId <= 0)
                    {
                        ServerLog.LogMessage("({0}, {1}, {2}) Retrieving initial configuration from client...",
                                                thinClient.Name, thinClient.LastIP, thinClient.Id);
                        DAOThinClientOperation.UpdateStatus(opId, ThinClientOperationStatus.IN_PROGRESS,
                            "Retrieving initial configuration from '{0}'...", thinClient.Name);
                        // The agent type picks the fetch manager: ObderenAgentManager for
                        // LinuxThinClient agents, CMAgentManager otherwise.
                        if (AgentType.LinuxThinClient == thinClient.AgentType)
                        {
                            rc = ObderenAgentManager.GetConfig(tcId);
                        }
                        else
                        {
                            rc = CMAgentManager.GetLinuxConfig(tcId);
                        }
                        if (rc)
                        {
                            ServerLog.LogMessage("({0}, {1}, {2}) Successfully retrieved initial configuration from client.",
                                                    thinClient.Name, thinClient.LastIP, thinClient.Id);
                            DAOThinClientOperation.UpdateMessage(opId,
                                "Successfully retrieved initial configuration from \'{0}\'.", thinClient.Name);
                            // Marks the client as having a configuration as soon as the fetch
                            // succeeds, before the template is applied.
                            DAOThinClient.UpdateHasConfig(thinClient.Id, true);
                        }
                        else
                        {
                            ServerLog.LogError("({0}, {1}, {2}) Unable to retrieve initial configuration from client. (Template: {3})",
                                                thinClient.Name, thinClient.LastIP, thinClient.Id, templateName);
                            DAOThinClientOperation.UpdateMessage(opId,
                                "Unable to retrieve initial configuration from \'{0}\'. (Template: {1})", 
                                thinClient.Name, templateName);
                            return false;
                        }
                    }
                    // Re-read because the fetch may have created the record; still zero or less
                    // means there is nothing to overlay onto.
                    if ((cfgTcId = MgrGroupConfig.FindTcConfigId(tcId)) <= 0)
                    {
                        ServerLog.LogError("({0}, {1}, {2}) No initial configuration found for client. (Template: {3})",
                                            thinClient.Name, thinClient.LastIP, thinClient.Id, templateName);
                        DAOThinClientOperation.UpdateMessage(opId,
                            "No initial configuration found for \'{0}\'. (Template: {1})",
                            thinClient.Name, templateName);
                        return false;
                    }

                    // As in GroupApplyCfgTemplate, the name is checked before ApplyTo, so a
                    // rejected name leaves the stored configuration unchanged, whether or not the
                    // configuration is then sent.
                    if (changeHostname)
                    {
                        if (newHostname.IsEmpty())
                        {
                            ServerLog.LogError("New computer name is empty.");
                            DAOThinClientOperation.UpdateStatus(opId, ThinClientOperationStatus.FAILED,
                                    "New computer name is empty.");
                            return false;
                        }
                        else if (!AutoNamingSettings.ValidComputerNameRegex.IsMatch(newHostname))
                        {
                            ServerLog.LogError("New computer name (\"" + newHostname + "\") has invalid format.");
                            DAOThinClientOperation.UpdateStatus(opId, ThinClientOperationStatus.FAILED,
                                    "New computer name (\"" + newHostname + "\") has invalid format.");
                            return false;
                        }
                        else if (newHostname.Contains("."))
                        {
                            ServerLog.LogWarning("New computer name (\"" + newHostname + "\") contains invalid character '.'");
                            DAOThinClientOperation.UpdateStatus(opId, ThinClientOperationStatus.Warning,
                                    "WARNING: New computer name (\"" + newHostname + "\") contains invalid character '.'");
                        }
                        else if (newHostname.Length > 64)
                        {
                            ServerLog.LogError("New computer name (\"" + newHostname + "\") is longer than " + 64 + " characters.");
                            DAOThinClientOperation.UpdateStatus(opId, ThinClientOperationStatus.FAILED,
                                    "New computer name (\"" + newHostname + "\") is longer than " + 64 + " characters.");
                            return false;
                        }
                    }

                    // The third argument true is what this call adds over the group method's
                    // ApplyTo; on success the name is set and the configuration is optionally
                    // sent, with no template-file copy step.
                    if (rc = LinuxCfgTemplate.ApplyTo(templateName, cfgTcId, true))
                    {
                        // Runs after ApplyTo so the name lands in the overlaid configuration; its
                        // result does not change rc.
                        if (changeHostname && !newHostname.IsEmpty()) LinuxCfgTemplate.SetHostname(cfgTcId, newHostname);
                        // Without sendNow, or with a client that is not alive, the configuration
                        // stays on the server and success is still reported below.
                        if (sendNow && thinClient.Alive)
                        {
                            DAOThinClientOperation.UpdateStatus(opId, ThinClientOperationStatus.IN_PROGRESS,
                                "Sending configuration to '{0}'...", thinClient.Name);
                            if (AgentType.LinuxThinClient == thinClient.AgentType)
                            {
                                // Either flag selects the deferrable calls: for example canDefer
                                // false with idlePeriod 30 takes this branch, while canDefer false
                                // with idlePeriod 0 sends immediately through SetConfig or
                                // SetConfigAndRename.
                                if (canDefer || idlePeriod > 0)
                                {
                                    // The same name checks as before ApplyTo run again here on the
                                    // same name before the rename call.
                                    if (changeHostname)
                                    {
                                        if (newHostname.IsEmpty())
                                        {
                                            ServerLog.LogError("New computer name is empty.");
                                            DAOThinClientOperation.UpdateStatus(opId, ThinClientOperationStatus.FAILED,
                                                    "New computer name is empty.");
                                            return false;
                                        }
                                        else if (!AutoNamingSettings.ValidComputerNameRegex.IsMatch(newHostname))
                                        {
                                            ServerLog.LogError("New computer name (\"" + newHostname + "\") has invalid format.");
                                            DAOThinClientOperation.UpdateStatus(opId, ThinClientOperationStatus.FAILED,
                                                    "New computer name (\"" + newHostname + "\") has invalid format.");
                                            return false;
                                        }
                                        else if (newHostname.Contains("."))
                                        {
                                            ServerLog.LogWarning("New computer name (\"" + newHostname + "\") contains invalid character '.'");
                                            DAOThinClientOperation.UpdateStatus(opId, ThinClientOperationStatus.Warning,
                                                    "WARNING: New computer name (\"" + newHostname + "\") contains invalid character '.'");
                                        }
                                        else if (newHostname.Length > 64)
                                        {
                                            ServerLog.LogError("New computer name (\"" + newHostname + "\") is longer than " + 64 + " characters.");
                                            DAOThinClientOperation.UpdateStatus(opId, ThinClientOperationStatus.FAILED,
                                                    "New computer name (\"" + newHostname + "\") is longer than " + 64 + " characters.");
                                            return false;
                                        }

                                        // Passes opId and the deferral settings, but no group ID,
                                        // to the rename-and-configure call.
                                        rc = ObderenAgentManager.DeferrableSetConfigAndRename(tcId, newHostname, opId, true, canDefer,
                                            acceptTimeout, idlePeriod, maxDeferralTime);
                                    }
                                    else
                                    {
                                        rc = ObderenAgentManager.DeferrableSetConfig(tcId, opId, true, canDefer, acceptTimeout,
                                            idlePeriod, maxDeferralTime);
                                    }
                                }
                                else
                                {
                                    // Immediate path with no deferral settings; the name checks
                                    // are repeated before the rename call.
                                    if (changeHostname)
                                    {
                                        if (newHostname.IsEmpty())
                                        {
                                            ServerLog.LogError("New computer name is empty.");
                                            DAOThinClientOperation.UpdateStatus(opId, ThinClientOperationStatus.FAILED,
                                                    "New computer name is empty.");
                                            return false;
                                        }
                                        else if (!AutoNamingSettings.ValidComputerNameRegex.IsMatch(newHostname))
                                        {
                                            ServerLog.LogError("New computer name (\"" + newHostname + "\") has invalid format.");
                                            DAOThinClientOperation.UpdateStatus(opId, ThinClientOperationStatus.FAILED,
                                                    "New computer name (\"" + newHostname + "\") has invalid format.");
                                            return false;
                                        }
                                        else if (newHostname.Contains("."))
                                        {
                                            ServerLog.LogWarning("New computer name (\"" + newHostname + "\") contains invalid character '.'");
                                            DAOThinClientOperation.UpdateStatus(opId, ThinClientOperationStatus.Warning,
                                                    "WARNING: New computer name (\"" + newHostname + "\") contains invalid character '.'");
                                        }
                                        else if (newHostname.Length > 64)
                                        {
                                            ServerLog.LogError("New computer name (\"" + newHostname + "\") is longer than " + 64 + " characters.");
                                            DAOThinClientOperation.UpdateStatus(opId, ThinClientOperationStatus.FAILED,
                                                    "New computer name (\"" + newHostname + "\") is longer than " + 64 + " characters.");
                                            return false;
                                        }

                                        rc = ObderenAgentManager.SetConfigAndRename(tcId, newHostname, true);
                                    }
                                    else
                                    {
                                        // Sends without renaming; unlike the deferrable path, opId
                                        // is not passed.
                                        rc = ObderenAgentManager.SetConfig(tcId, true, false);
                                    }
                                }
                            }
                            else
                            {
                                // Agents other than LinuxThinClient get
                                // CMAgentManager.SetLinuxConfig, with no name or deferral settings
                                // passed.
                                rc = CMAgentManager.SetLinuxConfig(tcId);
                            }
                            // Unlike GroupApplyCfgTemplate, there is no Cancelled check after a
                            // successful send.
                            if (rc)
                            {
                                ServerLog.LogMessage("({0}, {1}, {2}) Successfully sent configuration to client.",
                                                     thinClient.Name, thinClient.LastIP, thinClient.Id);
                            }
                            else
                            {
                                ServerLog.LogError("({0}, {1}, {2}) Failed to send configuration to client. (Template: {3})",
                                                    thinClient.Name, thinClient.LastIP, thinClient.Id, templateName);
                                DAOThinClientOperation.UpdateMessage(opId,
                                    "Failed to send configuration to \'{0}\'. (Template: {1})",
                                    thinClient.Name, templateName);
                                // Sets rc so the finally block records FAILED.
                                return rc = false;
                            }
                        }
                        ServerLog.LogMessage("({0}, {1}, {2}) Successfully applied configuration template '{3}' to client.",
                                                thinClient.Name, thinClient.LastIP, thinClient.Id, templateName);
                        DAOThinClientOperation.UpdateMessage(opId,
                            "Successfully applied configuration template \'{0}\' to \'{1}\'.", 
                            templateName, thinClient.Name);
                        // Set again after a successful apply, whether or not anything was sent.
                        DAOThinClient.UpdateHasConfig(thinClient.Id, true);
                    }
                    else
                    {
                        // Failed ApplyTo: only the message is set; rc is false, so FAILED follows.
                        DAOThinClientOperation.UpdateMessage(opId,
                            "Failed to apply configuration template \'{0}\' to \'{1}\'.",
                            templateName, thinClient.Name);
                    }

                    // Normal exit; finally records the status before the loop ends.
                    break;
                }
                catch (IdLockedException idle)
                {
                    // Reads the lock's tag, if any, so the log entry can say why the client is
                    // locked; the entry is logged at Info level and carries no reason text when
                    // the tag is empty.
                    string reason;
                    DAOLocks.TryGetTag(thinClient.Id, out reason);
                    ServerLog.LogException(Level.Info, idle, true, "({0}, {1}, {2}){3}", thinClient.Name, thinClient.LastIP, thinClient.Id,
                                           !reason.IsEmpty() ? "Reason: " + reason : string.Empty);
                    // Same waiting logic as GroupApplyCfgTemplate: firmware host lock first,
                    // otherwise the "FirmwareUpgrade" lock, waited on twice when the first wait
                    // returns true.
                    if (MgrThinClient.Instance.IsFwHostLocked(thinClient.Id))
                    {
                        MgrThinClient.Instance.WaitForFwHostUnlock(thinClient.Id, -1);
                    }
                    else if (MgrThinClient.Instance.WaitForUnlock(thinClient.Id, "FirmwareUpgrade", -1))
                    {
                        MgrThinClient.Instance.WaitForUnlock(thinClient.Id, "FirmwareUpgrade", -1);
                    }
                    // Reruns the whole sequence from the client lookup, so a fetch or validation
                    // may happen again.
                    continue;
                }
                catch (Exception ex)
                {
                    // Any other exception fails the operation with its type and message alongside
                    // the template name.
                    ServerLog.LogException(ex, true);
                    DAOThinClientOperation.UpdateMessage(opId, "(Template: {2}) Remote operation failed. (ERROR: {0} - {1})",
                                     ex.GetType().ToString(), ex.Message, templateName);
                    rc = false;
                    break;
                }
                finally
                {
                    // Runs on every exit from the try, including early returns and lock retries,
                    // and sets the final status from rc. As in GroupApplyCfgTemplate, it is
                    // skipped when the operation is Cancelled, so a cancellation recorded
                    // elsewhere is not overwritten.
                    if (!(DAOThinClientOperationBase.GetStatus(opId) == ThinClientOperationStatus.CANCELLED))
                    {
                        DAOThinClientOperation.UpdateStatus(opId, rc ? ThinClientOperationStatus.SUCCEEDED : ThinClientOperationStatus.FAILED);
                    }
                }
            }
            // Reached only through break; rc holds the outcome the finally block has already
            // recorded.
            return rc;
        }
    }
}
