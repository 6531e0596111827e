/*
 * Carries out server-side operations on a thin client: setting auto-logon, switching the recovery
 * PXE relay, switching VNC prompting of the local user, and building a configuration template from
 * a client. Each method takes the operation record and the client, writes progress and outcome to
 * the operation's stored status and message keyed by op.OperationId, and returns a bool for
 * success. The three Windows setting methods share one sequence. They may first wake the WS relay,
 * then hand off to DisableWriteFilterAndReboot when EWFState is Disabled, and on a pending-reboot
 * re-entry either time out or call ReenableWriteFilter. Only after that do they mark the operation
 * IN_PROGRESS and call the agent manager that matches the agent type. Platforms a method does not
 * handle make it throw InvalidOperationException instead of returning false.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Brimelio.Manager.Common;

namespace Brimelio.Manager.Server.TC
{
    public partial class RemoteCalls
    {
        /// <summary>
        /// Applies auto-logon settings on a Windows client; domain, username and password are
        /// passed through unchanged to the agent manager. The bool returned is the agent call's
        /// result, except on the write-filter hand-off and the time-out paths, which return early.
        /// </summary>
        public static bool SetAutoLogonInfo(MgrRPCOperation op, ThinClient tc, bool enable, bool forceAuto, string domain, string username, string password)
        {
            // Starts true but every Windows path that reaches the end assigns it from the agent
            // call.
            bool result = true;

            if (tc.Platform == ClientPlatform.Windows)
            {
                // The relay is woken only for XTC agents here, unlike EnablePxeRelay, which does
                // it for any agent type behind a WS relay.
                if (tc.UsingWsRelay && tc.AgentType == AgentType.XTC)
                {
                    // "Wake up" the WS relay by sending a refresh request.
                    Brimelio.Manager.PelteVel.XtcRemoting r = null;
                    // At most two open attempts. For example, attempt 0 fails to open, so
                    // tcrefresh goes to all JSON-RPC peers, with a 3 s sleep only if that send
                    // returned true. Attempt 1 tries again, and if it fails the refresh is sent
                    // once more before the loop ends at attempts == 2 with no third open. Worst
                    // case is two refreshes and about 6 s of sleeping.
                    for (int attempts = 0; attempts < 2 && ((r = XtcAgentManager.OpenConnection(tc.Id)) == null); ++attempts)
                    { if (JsonRpc.MgrJsonRpcServer.Instance.SendJsonRpcRequestToAll("tcrefresh", new Dictionary<string, object>() { { "tcid", tc.Id } })) System.Threading.Thread.Sleep(3000); }
                    // The connection only probes whether the client is reachable, so it is closed
                    // at once; if it stayed null the operation still goes on.
                    if (r != null) r.Close();
                }

                // With the write filter reported Disabled, nothing is applied in this call: the
                // operation is handed to DisableWriteFilterAndReboot and its result is returned as
                // is.
                if (tc.EWFState == EWFState.Disabled)
                {
                    return DisableWriteFilterAndReboot(op, tc, false);
                }

                // The status is read back from the store, so a call made after the pending reboot
                // takes this branch.
                if (Data.DAOThinClientOperation.GetStatus(op.OperationId) == ThinClientOperationStatus.PENDING_REBOOT)
                {
                    ThinClientOperation o = Data.DAOThinClientOperation.Get(op.OperationId);
                    // Measured from the stored operation time. An operation created 25 hours ago
                    // fails here, while one created 23 hours ago re-enables the write filter and
                    // goes on to apply the setting. Exactly 24 hours counts as timed out because
                    // of >=.
                    if (DateTime.Now - o.DateTime >= TimeSpan.FromDays(1))
                    {
                        Data.DAOThinClientOperation.UpdateStatus(op.OperationId, 
                                                                  ThinClientOperationStatus.FAILED, 
                                                                  "Timed-out pending setting auto-logon info on '{0}'.", tc.Name);
                        return false;
                    }
                    else ReenableWriteFilter(op, tc);
                }

                Data.DAOThinClientOperation.UpdateStatus(op.OperationId,
                                          ThinClientOperationStatus.IN_PROGRESS,
                                          "{0} AutoLogon on '{1}'...", enable ? "Enabling" : "Disabling", tc.Name);

                // SecureAgent clients go to GaldaVioAgentManager; every other Windows agent type
                // goes to XtcAgentManager.
                if (tc.AgentType == AgentType.SecureAgent)
                {
                    result = GaldaVioAgentManager.SetAutoLogonInfo(op.TcId, enable, forceAuto, domain, username, password);
                }
                else
                {
                    result = XtcAgentManager.SetAutoLogonInfo(op.TcId, enable, forceAuto, domain, username, password);
                }

                // The outcome is written with UpdateMessage, not UpdateStatus; the caller learns
                // success from the returned bool.
                if (result)
                    Data.DAOThinClientOperation.UpdateMessage(op.OperationId,
                                                                "Successfully {0} AutoLogon on '{1}'.", enable ? "enabled" : "disabled", tc.Name);
                else
                    Data.DAOThinClientOperation.UpdateMessage(op.OperationId,
                                                                "Failed to {0} AutoLogon on '{1}'.", enable ? "enable" : "disable", tc.Name);
            }
            else
            {
                // The platform's display name is used in the message, so the text matches what
                // users see in the UI enum.
                throw new InvalidOperationException(string.Format("Set AutoLogon operation is not supported on {0} client '{1}'.", 
                                                                    Toolkit.EnumHelper.GetDisplayName<ClientPlatform>(tc.Platform), tc.Name));
            }

            return result;
        }

        /// <summary>
        /// Switches the recovery PXE relay on a Windows client and then reboots it. Success needs
        /// both the relay change and the reboot wait to succeed.
        /// </summary>
        public static bool EnablePxeRelay(MgrRPCOperation op, ThinClient tc, bool enable)
        {
            bool result = true;

            if (tc.Platform == ClientPlatform.Windows)
            {
                // Wakes the relay for any agent type using a WS relay, with the same two-attempt
                // probe as SetAutoLogonInfo.
                if (tc.UsingWsRelay)
                {
                    // "Wake up" the WS relay by sending a refresh request.
                    Brimelio.Manager.PelteVel.XtcRemoting r = null;
                    for (int attempts = 0; attempts < 2 && ((r = XtcAgentManager.OpenConnection(tc.Id)) == null); ++attempts)
                    { if (JsonRpc.MgrJsonRpcServer.Instance.SendJsonRpcRequestToAll("tcrefresh", new Dictionary<string, object>() { { "tcid", tc.Id } })) System.Threading.Thread.Sleep(3000); }
                    if (r != null) r.Close();
                }

                if (tc.EWFState == EWFState.Disabled)
                {
                    return DisableWriteFilterAndReboot(op, tc, false);
                }

                if (Data.DAOThinClientOperation.GetStatus(op.OperationId) == ThinClientOperationStatus.PENDING_REBOOT)
                {
                    ThinClientOperation o = Data.DAOThinClientOperation.Get(op.OperationId);
                    // Same one-day limit as the other setting methods: at or past 24 hours since
                    // the operation was stored, it is marked FAILED.
                    if (DateTime.Now - o.DateTime >= TimeSpan.FromDays(1))
                    {
                        Data.DAOThinClientOperation.UpdateStatus(op.OperationId,
                                                                     ThinClientOperationStatus.FAILED,
                                                                     "Timed-out pending enabling PXE relay on '{0}'.", tc.Name);
                        return false;
                    }
                    else ReenableWriteFilter(op, tc);
                }

                Data.DAOThinClientOperation.UpdateStatus(op.OperationId,
                                          ThinClientOperationStatus.IN_PROGRESS,
                                          "{0} Recovery PXE Relay on '{1}'...", enable ? "Enabling" : "Disabling", tc.Name);

                // Every Windows agent type goes to XtcAgentManager here; there is no SecureAgent
                // branch.
                result = XtcAgentManager.EnablePxeRelay(op.TcId, enable);
                if (result)
                {
                    Data.DAOThinClientOperation.UpdateStatus(op.OperationId,
                                                               ThinClientOperationStatus.IN_PROGRESS,
                                                               "Rebooting '{0}'...", tc.Name);

                    // The reboot runs only after the relay change succeeded. If the wait reports
                    // failure, false is returned even though the relay setting may already have
                    // been changed on the client.
                    result = XtcAgentManager.SystemShutdownAndWait(op.TcId, true, 0, true);
                    if (!result)
                    {
                        // Returns at once, so the success message below is written only after a
                        // completed reboot.
                        Data.DAOThinClientOperation.UpdateMessage(op.OperationId, "Timed out waiting for to '{0}' to reboot.", tc.Name);
                        return false;
                    }

                    Data.DAOThinClientOperation.UpdateMessage(op.OperationId, 
                                                                "Successfully {0} Recovery PXE Relay on '{1}'.", enable ? "enabled" : "disabled", tc.Name);
                }
                else 
                {
                    // Reached only when EnablePxeRelay itself failed; no reboot is tried in that
                    // case.
                    Data.DAOThinClientOperation.UpdateMessage(op.OperationId,
                                                                "Failed to {0} Recovery PXE Relay on '{1}'.", enable ? "enable" : "disable", tc.Name);
                }
            }
            else
            {
                throw new InvalidOperationException(string.Format("Enable PXE Relay operation is not supported on {0} client '{1}'.", 
                                                                    Toolkit.EnumHelper.GetDisplayName<ClientPlatform>(tc.Platform), tc.Name));
            }

            return result;
        }

        /// <summary>
        /// Switches VNC prompting of the local user. Windows clients follow the shared sequence, a
        /// WinCE client with a Wtc9 agent takes the empty branch, and any other platform throws.
        /// </summary>
        public static bool EnableVncPrompt(MgrRPCOperation op, ThinClient tc, bool enable)
        {
            bool result = true;

            if (tc.Platform == ClientPlatform.Windows)
            {
                if (tc.UsingWsRelay && tc.AgentType == AgentType.XTC)
                {
                    // "Wake up" the WS relay by sending a refresh request.
                    Brimelio.Manager.PelteVel.XtcRemoting r = null;
                    for (int attempts = 0; attempts < 2 && ((r = XtcAgentManager.OpenConnection(tc.Id)) == null); ++attempts)
                    { if (JsonRpc.MgrJsonRpcServer.Instance.SendJsonRpcRequestToAll("tcrefresh", new Dictionary<string, object>() { { "tcid", tc.Id } })) System.Threading.Thread.Sleep(3000); }
                    if (r != null) r.Close();
                }

                if (tc.EWFState == EWFState.Disabled)
                {
                    return DisableWriteFilterAndReboot(op, tc, false);
                }

                if (Data.DAOThinClientOperation.GetStatus(op.OperationId) == ThinClientOperationStatus.PENDING_REBOOT)
                {
                    ThinClientOperation o = Data.DAOThinClientOperation.Get(op.OperationId);
                    if (DateTime.Now - o.DateTime >= TimeSpan.FromDays(1))
                    {
                        Data.DAOThinClientOperation.UpdateStatus(op.OperationId,
                                                                     ThinClientOperationStatus.FAILED,
                                                                     "Timed-out pending setting VNC prompting on '{0}'.", tc.Name);
                        return false;
                    }
                    else ReenableWriteFilter(op, tc);
                }

                Data.DAOThinClientOperation.UpdateStatus(op.OperationId,
                                          ThinClientOperationStatus.IN_PROGRESS,
                                          "{0} VNC prompting of local user on '{1}'...", enable ? "Enabling" : "Disabling", tc.Name);

                if (tc.AgentType == AgentType.SecureAgent)
                {
                    // SecureAgent clients use SetVncPromptEnabled; other Windows agents use
                    // XtcAgentManager.EnableVncPrompt.
                    result = GaldaVioAgentManager.SetVncPromptEnabled(op.TcId, enable);
                }
                else
                {
                    result = XtcAgentManager.EnableVncPrompt(op.TcId, enable);
                }

                if (result)
                    Data.DAOThinClientOperation.UpdateMessage(op.OperationId,
                                                                "Successfully {0} VNC prompting of local user on '{1}'.", enable ? "enabled" : "disabled", tc.Name);
                else
                    Data.DAOThinClientOperation.UpdateMessage(op.OperationId,
                                                                "Failed to {0} VNC prompting of local user on '{1}'.", enable ? "enable" : "disable", tc.Name);
            }
            else if (tc.Platform == ClientPlatform.WinCE && tc.AgentType == AgentType.Wtc9)
            {
            }
            else
            {
                throw new InvalidOperationException(string.Format("Enable VNC Prompt operation is not supported on {0} client '{1}'.", 
                                                                    Toolkit.EnumHelper.GetDisplayName<ClientPlatform>(tc.Platform), tc.Name));
            }

            // For the WinCE/Wtc9 branch nothing was called, so result is still its initial true
            // here.
            return result;
        }

        /// <summary>
        /// Builds a named configuration template from a Linux or WinCE client. It can first pull
        /// the client's current configuration, then generates either an XML template or a
        /// group-config-based template for the platform. Returns false if any step fails.
        /// </summary>
        public static bool GenerateCfgTemplate(MgrRPCOperation op, ThinClient tc, string templateName, bool retrieveCfg, bool cloneNetSettings, string description = "")
        {
            Logging.ServerLog.LogDebug(Logging.Level.Trace, "Parameters: tc: {0}, templateName: {1}, retrieveCfg: {2}, cloneNetSettings: {3}, description: {4}",
                new object[] { tc, templateName, retrieveCfg, cloneNetSettings, description });

            bool result = true;
            // -1 is the "no config found" value, matching the check against FindTcConfigId below.
            int cfg_id = -1;

            // Rejects every platform except Linux and WinCE before any status is written.
            if (tc.Platform != ClientPlatform.Linux && tc.Platform != ClientPlatform.WinCE)
            {
                throw new InvalidOperationException(string.Format("Generate Configuration Template operation is not supported on {0} client '{1}'.",
                                                                    Toolkit.EnumHelper.GetDisplayName<ClientPlatform>(tc.Platform), tc.Name));
            }

            // Tags the operation with the template name before any progress is recorded.
            op.MessageInfo = "Template: " + templateName;

            // With retrieveCfg false no agent is contacted and result stays true, so generation
            // uses the configuration the server already holds.
            if (retrieveCfg)
            {
                Data.DAOThinClientOperation.UpdateStatus(op.OperationId,
                                                          ThinClientOperationStatus.IN_PROGRESS,
                                                          "Retrieving configuration from '{0}'...", tc.Name);

                // Retrieval dispatch: a Linux OBDEREN agent uses ObderenAgentManager and other
                // Linux agents use CMAgentManager.GetLinuxConfig. A WinCE Wtc9 agent uses
                // WtcAgentManager and other WinCE agents use CMAgentManager.GetWinCEConfig.
                if (tc.Platform == ClientPlatform.Linux)
                {
                    if (tc.AgentType == AgentType.OBDEREN)
                    {
                        result = ObderenAgentManager.GetConfig(op.TcId);// Retrieve all configuration
                    }
                    else
                    {
                        result = CMAgentManager.GetLinuxConfig(op.TcId);// Retrieve all configuration
                    }
                }
                else if (tc.Platform == ClientPlatform.WinCE)
                {
                    if (tc.AgentType == AgentType.Wtc9)
                    {
                        result = WtcAgentManager.GetConfig(op.TcId);// Retrieve all configuration
                    }
                    else
                    {
                        result = CMAgentManager.GetWinCEConfig(op.TcId);// Retrieve all configuration
                    }
                }

                // The format puts {1}, the template name, first in the text even though tc.Name is
                // the first argument; the indexes place each value correctly.
                if (result)
                    Data.DAOThinClientOperation.UpdateMessage(op.OperationId,
                                                                "(Template: {1}) Successfully retrieved configuration from '{0}'.", tc.Name, templateName);
                else
                    Data.DAOThinClientOperation.UpdateMessage(op.OperationId,
                                                                "(Template: {1}) Failed to retrieve configuration from '{0}'.", tc.Name, templateName);
            }

            // A failed retrieval skips generation entirely and goes to the failure message at the
            // end.
            if (result)
            {
                Data.DAOThinClientOperation.UpdateStatus(op.OperationId,
                                                          ThinClientOperationStatus.IN_PROGRESS,
                                                          "Generating configuration template '{0}' from '{1}'...", templateName, tc.Name);

                // Clients that support XML config always take this path, whatever the platform,
                // and the group config lookup is not used.
                if (tc.SupportsXmlConfig)
                {
                    // For a system principal, empty strings are passed as the creator's SID and
                    // name; otherwise the Windows user's SID string and account name are recorded
                    // with the template.
                    Server.AccessControl.TzPermissionsPrincipal tpp = AccessControl.TzPermissionsPrincipalStore.Current;
                    // The assignment inside the if makes GenerateFrom's return value the method's
                    // result.
                    if (result = CfgCloning.XmlConfigTemplate.GenerateFrom(op.TcId, templateName, true, description, 
                                                                            tpp.IsSystem == false ? tpp.WindowsIdentity.User.Value : string.Empty,
                                                                            tpp.IsSystem == false ? tpp.WindowsIdentity.Name : string.Empty))
                    {
                        Data.DAOThinClientOperation.UpdateMessage(op.OperationId,
                                                                    "Successfully generated configuration template '{0}' from '{1}'.", templateName, tc.Name);
                    }
                    else Data.DAOThinClientOperation.UpdateMessage(op.OperationId,
                                                                    "Failed to generate configuration template '{0}' from '{1}'.", templateName, tc.Name);
                }
                else if ((cfg_id = Server.ClientConfig.MgrGroupConfig.FindTcConfigId(op.TcId)) != -1)
                {
                    // Reached only when FindTcConfigId, assigned in the else-if test, found a
                    // config id. An existing template with the same name is deleted first so the
                    // new one replaces it; the XML path does no such delete.
                    if (CfgCloning.NxcCfgTemplate.Exists(templateName))
                        CfgCloning.NxcCfgTemplate.Delete(templateName);

                    if (tc.Platform == ClientPlatform.Linux)
                    {
                        // Two steps: build the template from the group config, then copy the
                        // client's configuration files into it. The copy runs only if the build
                        // succeeded, and each failure gets its own message. cloneNetSettings and
                        // description are used only on this Linux path.
                        if (result = CfgCloning.LinuxCfgTemplate.GenerateFrom(cfg_id, templateName, cloneNetSettings, description))
                        {
                            if (result = CfgCloning.LinuxCfgTemplate.GenTemplateCfgFiles(op.TcId, templateName))
                            {
                                Data.DAOThinClientOperation.UpdateMessage(op.OperationId,
                                                                            "Successfully generated configuration template '{0}' from '{1}'.", templateName, tc.Name);
                            }
                            else Data.DAOThinClientOperation.UpdateMessage(op.OperationId,
                                                                            "Failed to copy configuration files to template '{0}' from '{1}'.", templateName, tc.Name);
                        }
                        else Data.DAOThinClientOperation.UpdateMessage(op.OperationId,
                                                                        "Failed to generate configuration template '{0}' from '{1}'.", templateName, tc.Name);
                    }
                    else if (tc.Platform == ClientPlatform.WinCE)
                    {
                        // The WinCE template is built from the config id and name alone;
                        // cloneNetSettings and description are not passed.
                        if (result = CfgCloning.WinCeCfgTemplate.GenerateFrom(cfg_id, templateName))
                        {
                            if (result = CfgCloning.WinCeCfgTemplate.GenTemplateCfgFiles(op.TcId, templateName))
                            {
                                Data.DAOThinClientOperation.UpdateMessage(op.OperationId,
                                                                            "Successfully generated configuration template '{0}' from '{1}'.", templateName, tc.Name);
                            }
                            else Data.DAOThinClientOperation.UpdateMessage(op.OperationId,
                                                                            "Failed to copy configuration files to template '{0}' from '{1}'.", templateName, tc.Name);
                        }
                        else Data.DAOThinClientOperation.UpdateMessage(op.OperationId,
                                                                        "Failed to generate configuration template '{0}' from '{1}'.", templateName, tc.Name);
                    }
                }
                else
                {
                    // No XML support and no config id for the client, so there is nothing to build
                    // from.
                    result = false;
                    Data.DAOThinClientOperation.UpdateMessage(op.OperationId,
                                                                "Failed to generate configuration template '{0}' from '{1}'.", templateName, tc.Name);
                }
            }
            else
            {
                // Reached only when configuration retrieval failed.
                Data.DAOThinClientOperation.UpdateMessage(op.OperationId,
                                                            "Failed to generate configuration template '{0}' from '{1}'.", templateName, tc.Name);
            }

            return result;
        }
    }
}
