/*
 * Applies a named configuration template to one thin client and records each step on the
 * thin-client operation identified by opId, returning whether the job succeeded. After checking
 * the client ID, platform and template name, it looks the template up as an XML config object
 * first and as a group template second. It then takes one of three routes: an XML-config template
 * on an LTrax-platform client, an adapter-file template on an LTrax-platform client, or a WinCE
 * client. The two file-template routes need a stored client configuration ID and pull the
 * configuration from the client first when required. They then apply the template to that
 * configuration, copy the template's files and, if asked, push the result to a live client, with
 * an optional rename. All work runs inside a retry loop: an IdLockedException waits for the
 * client's lock and starts over, any other exception ends the loop, and the finally block writes
 * SUCCEEDED or FAILED from result on each pass.
 */
using System;
using System.Data;
using System.Collections.Generic;
using Brimelio.Manager;
using Brimelio.Manager.CfgCloning;
using Brimelio.Manager.Common;
using Brimelio.Manager.Logging;
using Brimelio.Manager.Server;
using Brimelio.Manager.Server.AccessControl;
using Brimelio.Manager.Server.ClientConfig;
using Brimelio.Manager.Server.Data;
using Brimelio.Manager.Settings;
using Brimelio.Manager.Toolkit;
using System.Linq;

namespace Brimelio.Manager.Server.TC
{
    public partial class RemoteCalls
    {
        /// <summary>
        /// The rename arguments are read on all three routes, but canDefer, acceptTimeout,
        /// idlePeriod and maxDeferralTime are passed on only in the adapter-file route for an LTrax
        /// agent. There, canDefer being true or idlePeriod being above zero selects the deferrable
        /// send. sendNow has an effect only if the client reports Alive; otherwise the template is
        /// applied to the server-side configuration and never pushed.
        /// </summary>
        public static bool ApplyCfgTemplate(int opId, string tcId, string templateName, bool sendNow,
            bool changeHostname = false, string newHostname = null,
            bool canDefer = false, int acceptTimeout = 0, int idlePeriod = 0, int maxDeferralTime = 0)
        {
            // result is both the return value and what the finally block turns into SUCCEEDED or
            // FAILED, so each step that can fail assigns to it before the next step runs. It is
            // declared outside the loop, so a value from an earlier pass survives a lock retry
            // until it is reassigned.
            bool result = false;
            // Declared outside the try so the IdLockedException handler can read client.Id to wait
            // on that client's lock; it is looked up again on every pass of the loop.
            ThinClient client = null;

            // Only the IdLockedException handler loops back. The normal path ends with the break
            // after the platform branches, the general exception handler also breaks, and each
            // validation failure leaves through return, which still runs the finally block.
            while (true)
            {
                try
                {
                    // An empty ID is rejected before any lookup; the message is stored on the
                    // operation and the finally block then sets its status from result, which is
                    // still false here.
                    if (tcId.IsEmpty())
                    {
                        ServerLog.LogError("No client ID specified.", tcId);
                        DAOThinClientOperation.UpdateMessage(opId, "No client ID specified.");
                        return false;
                    }

                    // A fresh lookup on each pass, so after a lock retry the checks below see the
                    // client's current platform, model and Alive state.
                    client = MgrThinClient.Instance.Get(tcId);
                    if (client == null)
                    {
                        ServerLog.LogError("Client with ID '{0}' not found.", tcId);
                        DAOThinClientOperation.UpdateMessage(opId, "Client with ID '{0}' not found.", tcId);
                        return false;
                    }

                    // Relies on the ClientPlatform enum order: any platform declared before LTrax
                    // is rejected here, before the template name is even looked at.
                    if (client.Platform < ClientPlatform.LTrax)
                    {
                        ServerLog.LogError("({0}, {1}, {2}) Apply Configuration Template operation is not supported on {3} client.",
                            client.Name, client.LastIP, client.Id, client.Platform.GetDisplayName());
                        DAOThinClientOperation.UpdateMessage(opId, "Apply Configuration Template operation is not supported on {0} client '{1}'.",
                            client.Platform.GetDisplayName(), client.Name);
                        return false;
                    }

                    // Checked only after the client and platform checks, so an empty template name
                    // on a client with an unsupported platform reports the platform error instead.
                    if (templateName.IsEmpty())
                    {
                        ServerLog.LogError("({0}, {1}, {2}) No template name or RUID specified.", client.Name, client.LastIP, client.Id);
                        DAOThinClientOperation.UpdateMessage(opId, "No template name or UID specified.");
                        return false;
                    }

                    // Of the platforms that pass the ordering check, only LTrax and WinCE have a
                    // route below; any other value, including ones declared after LTrax, stops
                    // here.
                    if (client.Platform != ClientPlatform.LTrax && client.Platform != ClientPlatform.WinCE)
                    {
                        ServerLog.LogError("({0}, {1}, {2}) Apply Configuration Template operation is not supported on {3} client.",
                            client.Name, client.LastIP, client.Id, client.Platform.GetDisplayName());
                        DAOThinClientOperation.UpdateMessage(opId, "Apply Configuration Template operation is not supported on {0} client '{1}'.",
                            client.Platform.GetDisplayName(), client.Name);
                        return false;
                    }

                    // Load the template we want to apply
                    IConfigObject configTemplate = (IConfigObject)DAOXmlConfigObject.Get(templateName) ??
                                                   MgrGroupConfig.FindTemplate(templateName);

                    // The lookup above falls back to group templates only when the XML config
                    // lookup returns null, so a name known to both resolves to the XML config
                    // object; null here means neither source knows the name.
                    if (configTemplate == null)
                    {
                        ServerLog.LogError("({0}, {1}, {2}) Could not find specified template, '{3}'.",
                            client.Name, client.LastIP, client.Id, templateName);
                        DAOThinClientOperation.UpdateMessage(opId, "Could not find specified configuration template, '{0}'.",
                            templateName);
                        return false;
                    }

                    // For LTrax clients the runtime type of the template decides the route: an
                    // XmlConfigObject goes through XmlConfigTemplate, anything else is handled as
                    // an adapter-file template through LinuxCfgTemplate.
                    if (client.Platform == ClientPlatform.LTrax)
                    {
                        XmlConfigObject xmlConfig = configTemplate as XmlConfigObject;
                        if (xmlConfig != null)
                        {
                            // This is an XML-Config Template, so grab the real agent files
                            // and apply it to the client.
                            if (!client.SupportsXmlConfig)
                            {
                                // Fails through UpdateStatus rather than UpdateMessage, so the
                                // reason text is stored together with the FAILED status in one
                                // call.
                                DAOThinClientOperation.UpdateStatus(opId, ThinClientOperationStatus.FAILED,
                                    "The '{0}' ({1}) XML config template is not compatible with the client '{2}'.",
                                    xmlConfig.Name, xmlConfig.PlatformString, client.Name);
                                return false;
                            }

                            // The XML config platform is derived from the client's model, not from
                            // client.Platform.
                            XmlConfigPlatform clientPlatform = ThinClient.GetXmlConfigPlatform(client.Model);

                            // A mismatch is rejected only when either side is below ThinClient in
                            // the XmlConfigPlatform order. For example, a template and a client
                            // whose platforms differ but are both at or above ThinClient pass,
                            // whereas a template below ThinClient must match the client's platform
                            // exactly.
                            if (xmlConfig.Platform != clientPlatform && (xmlConfig.Platform < XmlConfigPlatform.ThinClient || clientPlatform < XmlConfigPlatform.ThinClient))
                            {
                                DAOThinClientOperation.UpdateStatus(opId, ThinClientOperationStatus.FAILED,
                                    "The '{0}' ({1}) template is not compatible with the client '{2}' ({3}).",
                                    xmlConfig.Name, xmlConfig.PlatformString, client.Name, clientPlatform);
                                return false;
                            }


                            ServerLog.LogMessage("({0}, {1}, {2}) Applying configuration template '{3}' to client...",
                                client.Name, client.LastIP, client.Id, xmlConfig.Name);
                            DAOThinClientOperation.UpdateStatus(opId, ThinClientOperationStatus.IN_PROGRESS,
                                "Applying configuration template '{0}' to '{1}'...", xmlConfig.Name, client.Name);

                            // Makes sure the client has its own XML config object before the
                            // template is applied to it by client ID; an ID of zero or below means
                            // none exists, and one is created from the client object.
                            if (DAOXmlConfigObject.FindConfigObjectId(client.Id) <= 0)
                            {
                                DAOXmlConfigObject.Insert(new XmlConfigObject(client));
                            }

                            // A system principal passes empty strings for both identity arguments
                            // of ApplyTo; any other principal passes its Windows account's SID
                            // value and name.
                            TzPermissionsPrincipal principal = TzPermissionsPrincipalStore.Current;

                            if ((result = XmlConfigTemplate.ApplyTo(
                                templateName, client.Id,
                                principal.IsSystem ? String.Empty : principal.WindowsIdentity.User.Value,
                                principal.IsSystem ? String.Empty : principal.WindowsIdentity.Name)))
                            {
                                // Without sendNow, or when the client is not alive, this route
                                // skips both the send and any rename and goes straight to the
                                // success message, leaving the template applied only on the
                                // server.
                                if (sendNow && client.Alive)
                                {
                                    DAOThinClientOperation.UpdateStatus(opId, ThinClientOperationStatus.IN_PROGRESS,
                                        "Sending configuration to '{0}'...", client.Name);

                                    // This route sends by client ID with plain SetConfig; the
                                    // deferral parameters are not used here.
                                    result = ObderenAgentManager.SetConfig(client.Id);

                                    if (result)
                                    {
                                        // Builds the template list sent to the client: its
                                        // existing templates minus any with the same name as the
                                        // one just applied, then the new entry. For example, if
                                        // the client lists A and B and B is reapplied, the set
                                        // ends up as A plus a fresh B stamped with the current
                                        // time.
                                        HashSet<TemplateInfo> templates = new HashSet<TemplateInfo>();
                                        List<TemplateInfo> reapplied = new List<TemplateInfo>()
                                            {new TemplateInfo(xmlConfig.Name, xmlConfig.DateModified,
                                                DateTime.Now, String.Empty, -1)};

                                        // Except uses TemplateNameComparer, so entries are matched
                                        // by name only; an older entry for the same template is
                                        // dropped even if its dates differ.
                                        if (client.Templates != null && client.Templates.Count > 0)
                                        {
                                            // copy templates already applied from client except ones that have been replaced
                                            templates.AddRange(client.Templates.Except(reapplied, TemplateNameComparer.Instance));
                                        }

                                        // now, overwrite the copied templates with the new ones we have just applied
                                        templates.AddRange(reapplied);

                                        if (templates != null && templates.Count > 0)
                                        {
                                            // Pushes the merged template list to the client, then
                                            // refreshes the client by ID through discovery.
                                            ObderenAgentManager.SendConfigInfo(client, templates.ToArray());
                                            MgrDiscovery.Instance.RefreshClient(client.Id, true);
                                        }

                                        ServerLog.LogMessage("({0}, {1}, {2}) Successfully sent configuration to client.",
                                            client.Name, client.LastIP, client.Id);
                                        // In this route the rename is attempted only after the
                                        // configuration has been sent successfully, as a separate
                                        // SetComputerName call.
                                        if (changeHostname)
                                        {
                                            // The name checks run in a fixed order: empty, then
                                            // the shared computer-name regex, then a dot, then
                                            // length. A dot only sets a Warned status and the
                                            // rename goes on; because the length test sits in the
                                            // else branch, a name containing a dot is never
                                            // measured against the 64-character limit.
                                            if (newHostname.IsEmpty())
                                            {
                                                ServerLog.LogError("New computer name is empty.");
                                                DAOThinClientOperation.UpdateStatus(opId, ThinClientOperationStatus.FAILED, "New computer name is empty.");
                                                return false;
                                            }

                                            if (!AutoNamingSettings.ValidComputerNameRegex.IsMatch(newHostname))
                                            {
                                                ServerLog.LogError("New computer name (\"" + newHostname + "\") has invalid format.");
                                                DAOThinClientOperation.UpdateStatus(opId, ThinClientOperationStatus.FAILED, "New computer name (\"" + newHostname + "\") has invalid format.");
                                                return false;
                                            }

                                            if (newHostname.Contains("."))
                                            {
                                                ServerLog.LogWarning("New computer name (\"" + newHostname + "\") contains invalid character '.'");
                                                DAOThinClientOperation.UpdateStatus(opId, ThinClientOperationStatus.Warned, "WARNING: New computer name (\"" + newHostname + "\") contains invalid character '.'");
                                            }
                                            else if (newHostname.Length > 64)
                                            {
                                                // For example, a 65-character name without a dot
                                                // fails here, while a 64-character one passes.
                                                ServerLog.LogError(string.Format("New computer name (\"{0}\") is longer than {1} characters.", newHostname, 64));
                                                DAOThinClientOperation.UpdateStatus(opId, ThinClientOperationStatus.FAILED, string.Format("New computer name (\"{0}\") is longer than {1} characters.", newHostname, 64));
                                                return false;
                                            }

                                            // A failed rename returns false after the
                                            // configuration has already reached the client, since
                                            // the send above comes first.
                                            if (!(result = ObderenAgentManager.SetComputerName(client.Id, newHostname)))
                                            {
                                                ServerLog.LogError("({0}, {1}, {2}) Failed to rename client. (New name: {3})",
                                                    client.Name, client.LastIP, client.Id, newHostname);
                                                DAOThinClientOperation.UpdateMessage(opId, "Failed to rename client '{0}'. (New name: {1})",
                                                    client.Name, newHostname);
                                                return false;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // A failed send returns at once, so the template list is
                                        // not sent and HasConfig is not set, although
                                        // XmlConfigTemplate.ApplyTo has already run on the server.
                                        ServerLog.LogError("({0}, {1}, {2}) Failed to send configuration to client. (Template: {3})",
                                            client.Name, client.LastIP, client.Id, configTemplate.Name);
                                        DAOThinClientOperation.UpdateMessage(opId, "Failed to send configuration to '{0}'. (Template: {1})",
                                            client.Name, configTemplate.Name);
                                        return false;
                                    }
                                }

                                // Reached when ApplyTo succeeded and either nothing was sent or
                                // the send and any rename succeeded; the client is then flagged as
                                // having a configuration.
                                ServerLog.LogMessage("({0}, {1}, {2}) Successfully applied configuration template '{3}' to client.",
                                        client.Name, client.LastIP, client.Id, configTemplate.Name);
                                DAOThinClientOperation.UpdateMessage(opId, "Successfully applied configuration template '{0}' to '{1}'.",
                                        configTemplate.Name, client.Name);
                                DAOThinClient.UpdateHasConfig(client.Id, true);
                            }
                            else
                            {
                                // ApplyTo returned false, which result already holds, so falling
                                // through to break ends the job as FAILED with this message.
                                DAOThinClientOperation.UpdateMessage(opId,
                                    "Failed to apply configuration template '{0}' to '{1}'.",
                                    configTemplate.Name, client.Name);
                            }
                        }
                        else
                        {
                            // This is an adapter file template, so map the files
                            // into the agent directory structure.

                            // Ensure this is not a v4 template if client is v3
                            if (client.SupportsXmlConfig)
                            {
                                // For a client that supports XML config, the adapter template must
                                // contain at least one file under tmp/config/xmlconfig/. All
                                // returns true for an empty file list, so a template with no files
                                // is rejected here as well.
                                if (ObderenAgentManager.ListConfigFiles(NxcCfgTemplate.GetTemplatePath(configTemplate.Name)).
                                        All(p => !p.StartsWith("tmp/config/xmlconfig/")))
                                {
                                    ServerLog.LogError("({0}, {1}, {2}) Incompatible template, '{3}' does not contain XML Configuration data.",
                                        client.Name, client.LastIP, client.Id, configTemplate.Name);
                                    DAOThinClientOperation.UpdateMessage(opId,
                                        "Incompatible template, '{0}' does not contain XML Configuration data.",
                                        configTemplate.Name);
                                    return false;
                                }
                            }

                            // A stored configuration ID of zero or below means the server holds no
                            // configuration for this client yet.
                            Int32 configId = MgrGroupConfig.FindTcConfigId(client.Id);
                            // The client's configuration is pulled before applying when no ID is
                            // stored, when the AlwaysRetrieveBeforeTemplate setting is on, or when
                            // the client has no template name recorded; otherwise the stored
                            // configuration is used as it is.
                            if (configId <= 0 || MgrSettings.Instance.AlwaysRetrieveBeforeTemplate || client.TemplateName.IsEmpty())
                            {
                                // Until the client reboots at least once and writes its config files, we need to
                                // make sure the SA is aware of the configuration and that we have the files in the DB.
                                ServerLog.LogMessage("({0}, {1}, {2}) Retrieving initial configuration from client...",
                                    client.Name, client.LastIP, client.Id);
                                DAOThinClientOperation.UpdateStatus(opId, ThinClientOperationStatus.IN_PROGRESS,
                                    "Retrieving initial configuration from '{0}'...", client.Name);

                                // The agent type, not the platform, picks the retrieval call: the
                                // LTrax agent uses ObderenAgentManager, any other agent type uses
                                // CMAgentManager's Linux call.
                                if (client.AgentType == AgentType.LTrax)
                                {
                                    result = ObderenAgentManager.GetConfig(client.Id);
                                }
                                else
                                {
                                    result = CMAgentManager.GetLinuxConfig(client.Id);
                                }

                                if (result)
                                {
                                    ServerLog.LogMessage("({0}, {1}, {2}) Successfully retrieved initial configuration from client.",
                                        client.Name, client.LastIP, client.Id);
                                    DAOThinClientOperation.UpdateMessage(opId, "Successfully retrieved initial configuration from '{0}'.",
                                        client.Name);
                                    DAOThinClient.UpdateHasConfig(client.Id, true);
                                }
                                else
                                {
                                    ServerLog.LogError("({0}, {1}, {2}) Unable to retrieve initial configuration from client. (Template: {3})",
                                        client.Name, client.LastIP, client.Id, configTemplate.Name);
                                    DAOThinClientOperation.UpdateMessage(opId, "Unable to retrieve initial configuration from '{0}'. (Template: {1})",
                                        client.Name, configTemplate.Name);
                                    // A failed retrieval stops the job before anything is applied.
                                    return false;
                                }
                            }

                            // The ID is read again because a successful retrieval above may have
                            // created it; if it is still zero or below, the template has nothing
                            // to apply to.
                            if ((configId = MgrGroupConfig.FindTcConfigId(client.Id)) <= 0)
                            {
                                ServerLog.LogError("({0}, {1}, {2}) No initial client configuration found for client. (Template: {3})",
                                        client.Name, client.LastIP, client.Id, configTemplate.Name);
                                DAOThinClientOperation.UpdateMessage(opId, "No initial client configuration found for '{0}'. (Template: {1})",
                                        client.Name, configTemplate.Name);
                                return false;
                            }

                            ServerLog.LogMessage("({0}, {1}, {2}) Applying configuration template '{3}' to client...",
                                client.Name, client.LastIP, client.Id, configTemplate.Name);
                            DAOThinClientOperation.UpdateStatus(opId, ThinClientOperationStatus.IN_PROGRESS,
                                "Applying configuration template '{0}' to '{1}'...", configTemplate.Name, client.Name);

                            // ApplyTo works on the stored configuration by ID; the hostname and
                            // the template's files follow it, and only when all of these succeed
                            // is anything sent.
                            if ((result = LinuxCfgTemplate.ApplyTo(configTemplate.Name, configId)))
                            {
                                if (changeHostname && !newHostname.IsEmpty())
                                {
                                    // Writes the new name into the stored configuration without
                                    // the format checks below, which run only when the
                                    // configuration is sent to an LTrax agent.
                                    LinuxCfgTemplate.SetHostname(configId, newHostname);
                                }

                                if ((result =
                                        LinuxCfgTemplate.CopyTemplateConfigFiles(configTemplate.Name, client.Id)))
                                {
                                    // As in the XML route, nothing is pushed unless sendNow is set
                                    // and the client is alive; the success message below is still
                                    // written either way.
                                    if (sendNow && client.Alive)
                                    {
                                        DAOThinClientOperation.UpdateStatus(opId, ThinClientOperationStatus.IN_PROGRESS,
                                            "Sending configuration to '{0}'...", client.Name);

                                        // For an LTrax agent the send takes one of four forms:
                                        // deferrable with or without rename when canDefer is set
                                        // or idlePeriod is above zero, otherwise an immediate send
                                        // with or without rename.
                                        if (client.AgentType == AgentType.LTrax)
                                        {
                                            if (canDefer || idlePeriod > 0)
                                            {
                                                if (changeHostname)
                                                {
                                                    // Same check order as the XML route: empty, regex,
                                                    // dot (warning only), then length, with the length
                                                    // test skipped for names containing a dot.
                                                    if (newHostname.IsEmpty())
                                                    {
                                                        ServerLog.LogError("New computer name is empty.");
                                                        DAOThinClientOperation.UpdateStatus(opId, ThinClientOperationStatus.FAILED, "New computer name is empty.");
                                                        return false;
                                                    }
                                                    if (!AutoNamingSettings.ValidComputerNameRegex.IsMatch(newHostname))
                                                    {
                                                        ServerLog.LogError("New computer name (\"" + newHostname + "\") has invalid format.");
                                                        DAOThinClientOperation.UpdateStatus(opId, ThinClientOperationStatus.FAILED, "New computer name (\"" + newHostname + "\") has invalid format.");
                                                        return false;
                                                    }

                                                    if (newHostname.Contains("."))
                                                    {
                                                        ServerLog.LogWarning("New computer name (\"" + newHostname + "\") contains invalid character '.'");
                                                        DAOThinClientOperation.UpdateStatus(opId, ThinClientOperationStatus.Warned, "WARNING: New computer name (\"" + newHostname + "\") contains invalid character '.'");
                                                    }
                                                    else if (newHostname.Length > 64)
                                                    {
                                                        ServerLog.LogError(string.Format("New computer name (\"{0}\") is longer than {1} characters.", newHostname, 64));
                                                        DAOThinClientOperation.UpdateStatus(opId, ThinClientOperationStatus.FAILED, string.Format("New computer name (\"{0}\") is longer than {1} characters.", newHostname, 64));
                                                        return false;
                                                    }

                                                    // Hands opId, true, canDefer and the three timing
                                                    // values through unchanged; any deferral is decided
                                                    // inside that call.
                                                    result = ObderenAgentManager.DeferrableSetConfigAndRename(client.Id, newHostname, opId, true, canDefer, acceptTimeout, idlePeriod, maxDeferralTime);
                                                }
                                                else
                                                {
                                                    result = ObderenAgentManager.DeferrableSetConfig(client.Id, opId, true, canDefer, acceptTimeout, idlePeriod, maxDeferralTime);
                                                }
                                            }
                                            else if (changeHostname)
                                            {
                                                // The immediate rename path repeats the same four
                                                // name checks before sending.
                                                if (newHostname.IsEmpty())
                                                {
                                                    ServerLog.LogError("New computer name is empty.");
                                                    DAOThinClientOperation.UpdateStatus(opId, ThinClientOperationStatus.FAILED, "New computer name is empty.");
                                                    return false;
                                                }

                                                if (!AutoNamingSettings.ValidComputerNameRegex.IsMatch(newHostname))
                                                {
                                                    ServerLog.LogError("New computer name (\"" + newHostname + "\") has invalid format.");
                                                    DAOThinClientOperation.UpdateStatus(opId, ThinClientOperationStatus.FAILED, "New computer name (\"" + newHostname + "\") has invalid format.");
                                                    return false;
                                                }

                                                if (newHostname.Contains("."))
                                                {
                                                    ServerLog.LogWarning("New computer name (\"" + newHostname + "\") contains invalid character '.'");
                                                    DAOThinClientOperation.UpdateStatus(opId, ThinClientOperationStatus.Warned, "WARNING: New computer name (\"" + newHostname + "\") contains invalid character '.'");
                                                }
                                                else if (newHostname.Length > 64)
                                                {
                                                    ServerLog.LogError(string.Format("New computer name (\"{0}\") is longer than {1} characters.", newHostname, 64));
                                                    DAOThinClientOperation.UpdateStatus(opId, ThinClientOperationStatus.FAILED, string.Format("New computer name (\"{0}\") is longer than {1} characters.", newHostname, 64));
                                                    return false;
                                                }

                                                // Configuration and new name go out in a single call
                                                // here, unlike the XML route, which renames in a
                                                // separate call after sending.
                                                result = ObderenAgentManager.SetConfigAndRename(client.Id, newHostname);
                                            }
                                            else
                                            {
                                                // This overload takes the client object rather than
                                                // its ID.
                                                result = ObderenAgentManager.SetConfig(client);
                                            }
                                        }
                                        else
                                        {
                                            // Other agent types get only the configuration; no
                                            // name check runs, so a new hostname reaches them only
                                            // through the value SetHostname wrote into the
                                            // configuration.
                                            result = CMAgentManager.SetLinuxConfig(client.Id);
                                        }

                                        if (result)
                                        {
                                            ServerLog.LogMessage("({0}, {1}, {2}) Successfully sent configuration to client.",
                                                client.Name, client.LastIP, client.Id);
                                        }
                                        else
                                        {
                                            ServerLog.LogError("({0}, {1}, {2}) Failed to send configuration to client. (Template: {3})",
                                                client.Name, client.LastIP, client.Id, configTemplate.Name);
                                            DAOThinClientOperation.UpdateMessage(opId, "Failed to send configuration to '{0}'. (Template: {1})",
                                                client.Name, configTemplate.Name);
                                            // A failed send returns with the template already
                                            // applied and its files already copied on the server.
                                            return false;
                                        }
                                    }

                                    // Written on success, including the case where nothing was
                                    // sent; unlike the XML route, this route does not set
                                    // HasConfig here.
                                    ServerLog.LogMessage("({0}, {1}, {2}) Successfully applied configuration template '{3}' to client.",
                                        client.Name, client.LastIP, client.Id, configTemplate.Name);
                                    DAOThinClientOperation.UpdateMessage(opId, "Successfully applied configuration template '{0}' to '{1}'.",
                                        configTemplate.Name, client.Name);
                                }
                                else
                                {
                                    // No early return: result is false from
                                    // CopyTemplateConfigFiles, so the break and the finally block
                                    // mark the job FAILED.
                                    ServerLog.LogError("({0}, {1}, {2}) Failed to copy configuration files from template '{3}' to client.", client.Name, client.LastIP, client.Id, configTemplate.Name);
                                    DAOThinClientOperation.UpdateMessage(opId, "Failed to copy configuration files from template '{0}' to '{1}'.", configTemplate.Name, client.Name);
                                }
                            }
                            else
                            {
                                DAOThinClientOperation.UpdateMessage(opId,
                                    "Failed to apply configuration template '{0}' to '{1}'.",
                                    configTemplate.Name, client.Name);
                            }
                        }

                    }
                    else if (client.Platform == ClientPlatform.WinCE)
                    {
                        // WinCE clients retrieve an initial configuration only when no ID is
                        // stored; there is no setting or template-name check as in the LTrax
                        // route.
                        Int32 configId = MgrGroupConfig.FindTcConfigId(client.Id);
                        if (configId <= 0)
                        {
                            // Until the client reboots at least once and writes its config files, we need to
                            // make sure the SA is aware of the configuration and that we have the files in the DB.
                            ServerLog.LogMessage("({0}, {1}, {2}) Retrieving initial configuration from client...",
                                client.Name, client.LastIP, client.Id);
                            DAOThinClientOperation.UpdateStatus(opId, ThinClientOperationStatus.IN_PROGRESS,
                                "Retrieving initial configuration from client '{0}'...", client.Name);

                            // A WTC agent uses WtcAgentManager, any other agent type uses
                            // CMAgentManager's WinCE call.
                            if (client.AgentType == AgentType.WTC)
                            {
                                result = WtcAgentManager.GetConfig(client.Id);
                            }
                            else
                            {
                                result = CMAgentManager.GetWinCEConfig(client.Id);
                            }

                            if (result)
                            {
                                ServerLog.LogMessage("({0}, {1}, {2}) Successfully retrieved initial configuration from client.",
                                    client.Name, client.LastIP, client.Id);
                                DAOThinClientOperation.UpdateMessage(opId, "Successfully retrieved initial configuration from '{0}'.",
                                    client.Name);
                                // The ID is read again after retrieval so ApplyTo below works on
                                // the newly stored configuration.
                                configId = MgrGroupConfig.FindTcConfigId(client.Id);
                            }
                            else
                            {
                                ServerLog.LogError("({0}, {1}, {2}) Unable to retrieve initial configuration from client. (Template: {3})",
                                    client.Name, client.LastIP, client.Id, templateName);
                                DAOThinClientOperation.UpdateMessage(opId, "Unable to retrieve initial configuration from '{0}'. (Template: {1})",
                                    client.Name, templateName);
                                return false;
                            }

                        }

                        // This route passes templateName as the caller gave it rather than the
                        // loaded template's Name, and applies it without checking the template's
                        // type.
                        if ((result = WinCeCfgTemplate.ApplyTo(templateName, configId)))
                        {
                            if (changeHostname && !newHostname.IsEmpty())
                            {
                                // As in the LTrax file route, the name is written into the
                                // configuration without validation.
                                WinCeCfgTemplate.SetHostname(configId, newHostname);
                            }

                            if ((result = WinCeCfgTemplate.CopyTemplateConfigFiles(templateName, client.Id)))
                            {
                                // The success message is written before the send, so a later send
                                // failure replaces it with the failure text.
                                DAOThinClientOperation.UpdateMessage(opId, "Successfully applied configuration template '{0}' to '{1}'.",
                                    templateName, client.Name);

                                if (sendNow && client.Alive)
                                {
                                    DAOThinClientOperation.UpdateStatus(opId, ThinClientOperationStatus.IN_PROGRESS,
                                        "Sending configuration to '{0}'...", client.Name);

                                    // The same agent-type split as the retrieval above chooses the
                                    // send call.
                                    if (client.AgentType == AgentType.WTC)
                                    {
                                        result = WtcAgentManager.SetConfig(client.Id);
                                    }
                                    else
                                    {
                                        result = CMAgentManager.SetWinCEConfig(client.Id);
                                    }

                                    if (result)
                                    {
                                        DAOThinClientOperation.UpdateMessage(opId, "Successfully sent configuration to '{0}'.",
                                            client.Name);
                                    }
                                    else
                                    {
                                        // A send failure does not return; result is false, so the
                                        // loop breaks and the finally block sets FAILED.
                                        DAOThinClientOperation.UpdateMessage(opId, "Failed to send configuration to '{0}'. (Template: {1})",
                                            client.Name, templateName);
                                    }
                                }
                            }
                            else
                            {
                                DAOThinClientOperation.UpdateMessage(opId, "Failed to copy configuration files from template '{0}' to '{1}'.",
                                    templateName, client.Name);
                            }
                        }
                        else
                        {
                            DAOThinClientOperation.UpdateMessage(opId, "Failed to apply configuration template '{0}' to '{1}'.",
                                templateName, client.Name);
                        }

                    }

                    // Normal end of the loop for all three routes; result decides the final
                    // status.
                    break;
                }
                catch (IdLockedException)
                {
                    // If the firmware host is locked, wait for that lock; otherwise wait on the
                    // FirmwareUpgrade lock, waiting a second time when the first wait returns
                    // true. Either way the loop restarts from the top and repeats every check.
                    if (MgrThinClient.Instance.IsFwHostLocked(client.Id))
                    {
                        MgrThinClient.Instance.WaitForFwHostUnlock(client.Id);
                    }
                    else if (MgrThinClient.Instance.WaitForUnlock(client.Id, "FirmwareUpgrade"))
                    {
                        MgrThinClient.Instance.WaitForUnlock(client.Id, "FirmwareUpgrade");
                    }
                    // The finally block still runs before the retry, writing a status from the
                    // current value of result.
                    continue;
                }
                catch (Exception ex)
                {
                    ServerLog.LogException(ex);
                    // The format arguments are ordered type, message, template, while the text
                    // puts the template first through the {2} placeholder.
                    DAOThinClientOperation.UpdateMessage(opId, "(Template: {2}) Remote operation failed. (ERROR: {0} - {1})",
                        ex.GetType().ToString(), ex.Message, templateName);
                    // Reset so the finally block records FAILED even if an earlier step had set
                    // result to true.
                    result = false;
                    break;
                }
                finally
                {
                    // Runs on every exit from the try, including returns and the lock retry, and
                    // sets only the status from result, with no message text.
                    DAOThinClientOperation.UpdateStatus(opId, result
                            ? ThinClientOperationStatus.SUCCEEDED
                            : ThinClientOperationStatus.FAILED);
                }
            }

            // Only reached after a break; every other exit returns from inside the loop.
            return result;

        }

    }
}
