/*
 * Serves the browser's JSON requests for managing thin clients, configuration templates, agent
 * packages and client groups, and forwards each one to the management server. Each action opens a
 * remoting client from the current session in a using block, makes one or more remote calls and
 * returns an anonymous object whose Msg is "OK" or "ERROR". Exceptions are caught in every action,
 * logged through Log.LogException, and their message is returned as Error, so the browser gets a
 * JSON reply even on failure. Group trees are built from root id 0 by GetGroupNode and the
 * recursive AddSubTreeNodes, then cached in Session under a key that depends on the caller.
 * CreateEditGroup maps a posted NewGroupForm onto a ThinClientGroup and then either inserts or
 * updates it.
 */
using System;
using System.Collections.Generic;
using System.Web.Http;
using System.Web.Mvc;
using System.Web.UI.WebControls;
using Brimelio.Manager.Console.Web.Toolkit;
using System.ServiceModel;
using Brimelio.Manager.Common;
using Brimelio.Manager.Logging;
using System.Linq;
using Brimelio.Manager.Client;
using Microsoft.AspNet.SignalR.Hubs;

namespace Brimelio.Manager.Console.Web.Controllers {
    public partial class BrimelioMgrController : Controller {
        // Block is called by js, passed an array of tc_ids and checks to see if each id has a group config assigned
        public ActionResult HasConfigGroup(List<string> tcIdList) {
            // Each client is checked in list order and the method returns as soon as one client
            // lacks a configuration, so later ids are never fetched. For example, with ids [a, b,
            // c] where b has no group, a and b are queried and Result is false.
            try {
                // The null-conditional count lets a null list be logged as 0 before it reaches the
                // null check below.
                Log.LogDebug("HasConfigGroup: Starting method execution with {0} thin clients", tcIdList?.Count ?? 0);

                using (RemotingPcClient rmt = GetRemotingClient(Session)) {
                    if (tcIdList != null && tcIdList.Count > 0) {
                        foreach (var id in tcIdList) {
                            Log.LogDebug("HasConfigGroup: Processing thin client ID: {0}", id);

                            // A client the server cannot return stops the whole check with an
                            // ERROR reply rather than counting as unconfigured.
                            ThinClient thinClient = rmt.ThinClient_Get(id);
                            if (thinClient == null) {
                                Log.LogWarning("HasConfigGroup: ThinClient_Get returned null for ID: {0}", id);
                                return Json(new { Msg = "ERROR", Error = "Failed to get thin client: " + id });
                            }

                            // The client decides which lookup applies. XML-capable clients are
                            // checked for an XML config object id, and the others for a config
                            // group id. In both cases a value of zero or less means nothing is
                            // assigned.
                            if (thinClient.SupportsXmlConfig) {
                                Log.LogDebug("HasConfigGroup: Checking XML config for ID: {0}", id);
                                if (rmt.XMLConfig_GetConfigObjectId(id) <= 0) {
                                    Log.LogDebug("HasConfigGroup: No XML config found for ID: {0}", id);
                                    return Json(new { Msg = "OK", Result = false });
                                }
                            } else {
                                Log.LogDebug("HasConfigGroup: Checking config group for ID: {0}", id);
                                if (rmt.ConfigGroup_FindThinClientGroupId(id) <= 0) {
                                    Log.LogDebug("HasConfigGroup: No config group found for ID: {0}", id);
                                    return Json(new { Msg = "OK", Result = false });
                                }
                            }
                        }
                        // Only reached when every id passed both the null check and the lookup for
                        // its kind.
                        Log.LogDebug("HasConfigGroup: All thin clients have config groups");
                        return Json(new { Msg = "OK", Result = true });
                    }
                    else {
                        Log.LogDebug("HasConfigGroup: No thin client IDs provided");
                        // A null or empty list is answered with Result false rather than true, so
                        // the caller never treats an empty selection as fully configured.
                        return Json(new { Msg = "OK", Result = false });
                    }
                }
            } catch (Exception ex) {
                Log.LogError("HasConfigGroup: Exception occurred - {0}", ex.Message);
                Brimelio.Manager.Logging.Log.LogException(ex, Brimelio.Manager.Logging.Log.DebugLogging);
                // Unlike most actions here, the error reply also carries the stack trace.
                return Json(new { Msg = "ERROR", Error = ex.Message, Stacktrace = ex.StackTrace });
            }
        }

        public ActionResult InstallTemplate(string platform = "", string templateName = "") {
            try {
                // A blank name is rejected before any remote connection is opened.
                if (string.IsNullOrWhiteSpace(templateName)) return Json(new { Msg = "ERROR", Error = "Template name not specified" });

                using (RemotingPcClient rmt = GetRemotingClient(Session)) {
                    // Enum.Parse is case-sensitive here and accepts either a member name or a
                    // numeric string. The default empty platform, or an unknown name, throws
                    // ArgumentException, which the catch turns into an ERROR reply. Because the
                    // parse runs inside the using block, the client is still disposed.
                    ClientPlatform cPlat = (ClientPlatform) Enum.Parse(typeof(ClientPlatform), platform);
                    // The server's boolean result is the only signal of success. A false becomes a
                    // generic error message without further detail.
                    bool success = rmt.ClientCfg_ImportTemplate(cPlat, templateName);
                    if (success)
                        return Json(new { Msg = "OK", JsonRequestBehavior.AllowGet });
                    else
                        return Json(new { Msg = "ERROR", Error="Failed to import the Template"});

                }
            } catch (Exception ex) {
                Brimelio.Manager.Logging.Log.LogException(ex, Brimelio.Manager.Logging.Log.DebugLogging);
                return Json(new { Msg = "ERROR", Error = ex.Message });
            }
        }

        public ActionResult InstallXMLTemplate(string templateFileName, string templateName, string templateDesc = "") {
            try {
                // Both the file and the display name are required, and the description may stay
                // empty.
                if (string.IsNullOrWhiteSpace(templateFileName) || string.IsNullOrWhiteSpace(templateName))
                    return Json(new { Msg = "ERROR", Error = "Template file and/or name not specified" });

                using (RemotingPcClient rmt = GetRemotingClient(Session)) {
                    // The file name is passed through unchanged, so the server resolves it.
                    bool success = rmt.XMLConfig_ImportTemplate(templateFileName, templateName, templateDesc);
                    if (success)
                        return Json(new { Msg = "OK", JsonRequestBehavior.AllowGet });
                    else
                        return Json(new { Msg = "ERROR", Error = "Failed to import the Template" });

                }
            } catch (Exception ex) {
                Brimelio.Manager.Logging.Log.LogException(ex, Brimelio.Manager.Logging.Log.DebugLogging);
                return Json(new { Msg = "ERROR", Error = ex.Message });
            }
        }

        public ActionResult InstallXTAPackage(string uncPath = "") {
            try {
                using (RemotingPcClient rmt = GetRemotingClient(Session)) {
                    // As the console adds a package: into the package repository of the share (the server's first listing makes
                    // it), which the server then lists with the package if it is a versioned agent setup.
                    string packageName = System.IO.Path.GetFileName(uncPath);
                    // The result of this first listing is discarded; only its side effect on the
                    // share matters before the transfer.
                    rmt.Xta_EnumeratePackages();
                    // The destination is the share's UNC path joined with "XtaPackages" and the
                    // package name, then converted by NetPath.GetLocalPath before TransferFile
                    // copies the source there with the given progress text.
                    TransferFile(rmt, uncPath, Manager.Toolkit.NetPath.GetLocalPath(System.IO.Path.Combine(rmt.Share_GetUncPath(), "XtaPackages", packageName)), "Installing XTC Agent package...");
                    // A second listing, taken after the transfer, decides success. The package
                    // must appear under exactly the same name, otherwise an ERROR reply explains
                    // the likely causes.
                    if (!rmt.Xta_EnumeratePackages().Contains(packageName))
                        return Json(new { Msg = "ERROR", Error = "The XTC Agent package '" + packageName + "' was not installed: it is not a valid package, or the server's image store share is not available." });
                }
                return Json(new { Msg = "OK", JsonRequestBehavior.AllowGet });

            } catch (Exception ex) {
                Brimelio.Manager.Logging.Log.LogException(ex, Brimelio.Manager.Logging.Log.DebugLogging);
                return Json(new { Msg = "ERROR", Error = ex.Message });
            }
        }

        // Block is called by js, passed an array of tc_ids
        public ActionResult RefreshClients(List<string> tcIdList) {
            try {
                using (RemotingPcClient rmt = GetRemotingClient(Session)) {
                    // tcIdList.Count is read before the remote call, so a null list throws here
                    // and comes back as an ERROR reply without refreshing anything.
                    Log.LogDebug("Soft refreshing: " + tcIdList.Count.ToString() + " clients");
                    // The whole list goes to the server in one call rather than one call per
                    // client.
                    rmt.ThinClient_RefreshClients(tcIdList);
                }
                return Json(new { Msg = "OK", JsonRequestBehavior.AllowGet });
            } catch (Exception ex) {
                Brimelio.Manager.Logging.Log.LogException(ex, Brimelio.Manager.Logging.Log.DebugLogging);
                return Json(new { Msg = "ERROR", Error = ex.Message });
            }
        }

        public ActionResult RemoveAutoNamingEntry(List<string> tcMACs) {
            try {
                using (RemotingPcClient rmt = GetRemotingClient(Session)) {
                    // All MAC entries are sent in one call; the list is not checked or filtered
                    // here.
                    rmt.AutoNaming_RemoveMacRange(tcMACs);
                }
                return Json(new { Msg = "OK", JsonRequestBehavior.AllowGet });
            } catch (Exception ex) {
                Brimelio.Manager.Logging.Log.LogException(ex, Brimelio.Manager.Logging.Log.DebugLogging);
                return Json(new { Msg = "ERROR", Error = ex.Message });
            }
        }

        public ActionResult RenameTemplate(string oldName, string newName) {
            try {
                // Both names must be non-blank, but only the new name is checked for file-name
                // characters, because the old name must match an existing template as it stands.
                if (string.IsNullOrWhiteSpace(oldName) || string.IsNullOrWhiteSpace(newName)) return Json(new { Msg = "ERROR", Error = "The name cannot be empty" });
                if (!Web.Toolkit.Utils.IsValidFileName(newName)) return Json(new { Msg = "ERROR", Error = "Invalid characters in name" });

                using (RemotingPcClient rmt = GetRemotingClient(Session)) {
                    // Any failure in the rename reaches the caller only as an exception, since no
                    // result is checked.
                    rmt.ClientCfg_RenameTemplate(oldName, newName);
                }

                return Json(new { Msg = "OK", JsonRequestBehavior.AllowGet });

            } catch (Exception ex) {
                Brimelio.Manager.Logging.Log.LogException(ex, Brimelio.Manager.Logging.Log.DebugLogging);
                return Json(new { Msg = "ERROR", Error = ex.Message });
            }
        }

        // Block is called by js, passed an array of tc_ids and starts registering client loop
        public ActionResult ReregisterClients(List<string> tcIdList) {
            try {
                // This logging happens before the remoting client is opened, so a null list fails
                // without any connection being made.
                Log.LogDebug("Reregistering: " + tcIdList.Count.ToString() + " clients");
                using (RemotingPcClient rmt = GetRemotingClient(Session)) {
                    // As with refresh, the ids are passed in one batch.
                    rmt.ThinClient_ReregisterClients(tcIdList);
                }
                return Json(new { Msg = "OK", JsonRequestBehavior.AllowGet });
            } catch (Exception ex) {
                Brimelio.Manager.Logging.Log.LogException(ex, Brimelio.Manager.Logging.Log.DebugLogging);
                return Json(new { Msg = "ERROR", Error = ex.Message });
            }
        }

        public ActionResult SaveAutoNamingOptions(string domain = "", string domainOu = "", string username = "",
                                                   string password = "") {
            try {
                // The password is replaced by a fixed mask in the log, while the real value is
                // passed to the server below.
                Log.LogDebug("Saving auto naming options: {0}, {1}, {2}, {3}", domain,
                           domainOu, username, "********");

                using (RemotingPcClient rmt = GetRemotingClient(Session)) {
                    // Empty strings, the parameter defaults, are forwarded as they are; nothing
                    // here checks for required fields.
                    rmt.AutoNaming_SaveDACredentials(domain, domainOu, username, password);
                }
                return Json(new { Msg = "OK", JsonRequestBehavior.AllowGet });
            } catch (Exception ex) {
                Brimelio.Manager.Logging.Log.LogException(ex, Brimelio.Manager.Logging.Log.DebugLogging);
                return Json(new { Msg = "ERROR", Error = ex.Message });
            }
        }

        // Perform a manual client discovery
        public ActionResult TcManualDiscovery() {
            try {
                using (RemotingPcClient rmt = GetRemotingClient(Session)) {
                    // The reply is sent once this remote call returns.
                    rmt.ThinClient_Discovery();
                }
                return Json(new { Msg = "OK", JsonRequestBehavior.AllowGet });
            } catch (Exception ex) {
                Brimelio.Manager.Logging.Log.LogException(ex, Brimelio.Manager.Logging.Log.DebugLogging);
                return Json(new { Msg = "ERROR", Error = ex.Message });
            }
        }

        public ActionResult UpdateComment(string tcId = "", string comment = "") {
            try {

                using (RemotingPcClient rmt = GetRemotingClient(Session)) {
                    // An unknown id gives a null client, and the action still replies OK without
                    // updating anything.
                    ThinClient tc = rmt.ThinClient_Get(tcId);
                    if (tc != null) {
                        // A null or empty comment is stored as an empty string, so the entry never
                        // holds a null comment.
                        tc.Comment = !string.IsNullOrEmpty(comment) ? comment : "";
                        // The whole client entry is written back, carrying every other field as it
                        // was just read.
                        rmt.ThinClient_UpdateEntry(tc);
                    }
                }

                return Json(new { Msg = "OK", JsonRequestBehavior.AllowGet });

            } catch (Exception ex) {
                Brimelio.Manager.Logging.Log.LogException(ex, Brimelio.Manager.Logging.Log.DebugLogging);
                return Json(new { Msg = "ERROR", Error = ex.Message });
            }
        }

        public ActionResult UpdateTemplateComment(string platform = "", string templateName = "", string comment = "") {
            try {
                ConfigGroup cfgGrp = null;
                // The platform is parsed before connecting, so an empty or unknown platform fails
                // without opening a remoting client.
                ClientPlatform cPlat = (ClientPlatform) Enum.Parse(typeof(ClientPlatform), platform);
                using (RemotingPcClient rmt = GetRemotingClient(Session)) {
                    List<ConfigGroup> templates = rmt.ClientCfg_EnumTemplates(cPlat);
                    // The loop does not break, so if several templates share the name, the last
                    // one wins. The == comparison is ordinal and case-sensitive.
                    foreach (ConfigGroup template in templates) {
                        if (template.Name == templateName) cfgGrp = template;
                    }

                    // If no template matches, nothing is updated but the reply is still OK.
                    if (cfgGrp != null) {
                        // A null comment is stored as null here, unlike UpdateComment.
                        cfgGrp.Description = comment;
                        rmt.ClientCfg_UpdateTemplateInfo(cfgGrp);
                    }
                }

                return Json(new { Msg = "OK", JsonRequestBehavior.AllowGet });
            } catch (Exception ex) {
                Brimelio.Manager.Logging.Log.LogException(ex, Brimelio.Manager.Logging.Log.DebugLogging);
                return Json(new { Msg = "ERROR", Error = ex.Message });
            }
        }

        //---------------------- Group Functions ----------------------//

        protected TcGroupTreeNode GetGroupNode(RemotingPcClient rmt, int grpid = 0) {
            // Wraps one group in a tree node, or returns null when the server has no group with
            // that id. Callers pass 0 to get the root.
            ThinClientGroup group = rmt.ThinClientGroup_Get(grpid);
            if (group != null)
                return new TcGroupTreeNode(group);

            return null;
        }

        protected void AddSubTreeNodes(RemotingPcClient rmt, ref TcGroupTreeNode node) {
            // Builds the tree depth-first. Each sub group id is fetched, its own sub groups are
            // filled in recursively, and then it is attached to the parent's children in
            // SubGroupIds order. Recursion depth equals group nesting depth, and every level costs
            // one remote call per group.
            if (node != null && node.Group.SubGroupIds.Count > 0) {
                foreach (int subId in node.Group.SubGroupIds) {
                    TcGroupTreeNode subNode = GetGroupNode(rmt, subId);
                    // A sub group the server cannot return is skipped along with all of its
                    // descendants, since its ids are never read.
                    if (subNode != null) {
                        AddSubTreeNodes(rmt, ref subNode);
                        node.children.Add(subNode);
                    }
                }
            }
        }

        public ActionResult CreateEditGroup(NewGroupForm newGroupObj, bool update) {
            try {
                // This first instance is replaced in both branches below.
                ThinClientGroup group = new ThinClientGroup();

                using (RemotingPcClient rmt = GetRemotingClient(Session)) {
                    if (update) {
                        // Editing starts from the stored group, so every field not set below keeps
                        // its saved value.
                        group = rmt.ThinClientGroup_Get(newGroupObj.Id);
                    }
                    else {
                        group = new ThinClientGroup();
                        // The parent is set only on creation. Editing never moves a group;
                        // GroupMoveCopy does that.
                        group.ParentId = newGroupObj.ParentGroupId;
                    }

                    group.Name = newGroupObj.Name;
                    group.Description = newGroupObj.Description;
                    // A group with auto-configuration enabled is typed AutoConfig, and any other
                    // group is Logical.
                    group.GroupType = newGroupObj.AutoConfig.Enabled
                                          ? ThinClientGroupType.AutoConfig
                                          : ThinClientGroupType.Logical;

                    // Build a list of applicable configGroups
                    if (newGroupObj.AutoConfig.Enabled) {
                        // When enabled, both id lists are rebuilt from the form, so templates
                        // removed in the dialog are dropped. When disabled, the lists are left as
                        // loaded.
                        group.ConfigGroupIds.Clear();
                        group.XmlConfigObjectIds.Clear();
                        if (newGroupObj.AutoConfig.Templates != null && newGroupObj.AutoConfig.Templates.Count > 0) {
                            foreach (AutoConfig_Template template in newGroupObj.AutoConfig.Templates) {
                                group.ConfigGroupIds.Add(template.Id);
                            }
                        }
                        if (newGroupObj.AutoConfig.XMLTemplates != null &&
                            newGroupObj.AutoConfig.XMLTemplates.Count > 0) {
                            foreach (XMLConfig_Template template in newGroupObj.AutoConfig.XMLTemplates) {
                                group.XmlConfigObjectIds.Add(template.Id);
                            }
                        }
                    }
                    // Copied whether or not auto-configuration is enabled.
                    group.FactoryBeforeAutoConfig = newGroupObj.AutoConfig.FactoryBeforeAutoConfig;

                    // Determine which filters to use
                    group.UseNameFilter = newGroupObj.CompNameFilter.Enabled;
                    // Each filter follows the same rule. If it is enabled, the list is reset to
                    // empty and then replaced by the posted list when that list has entries. If it
                    // is disabled, only the flag is cleared and the stored list stays.
                    if (group.UseNameFilter) {
                        group.NameFilter = new List<string>();
                        // The posted list object itself is assigned, not a copy.
                        if (newGroupObj.CompNameFilter.NameList != null && newGroupObj.CompNameFilter.NameList.Count > 0)
                            group.NameFilter = newGroupObj.CompNameFilter.NameList;
                    }

                    group.UseIpFilter = newGroupObj.IPFilter.Enabled;
                    if (group.UseIpFilter) {
                        group.IpAddressFilter = new List<string>();
                        if (newGroupObj.IPFilter.IPList != null && newGroupObj.IPFilter.IPList.Count > 0)
                            group.IpAddressFilter = newGroupObj.IPFilter.IPList;
                    }

                    // New platform filter
                    if (newGroupObj.Platform.Enabled) {
                        // AgentType is parsed by name only when the platform filter is on. An
                        // unknown name throws and the group is not saved.
                        group.AgentType = (AgentType) System.Enum.Parse(typeof(AgentType), newGroupObj.Platform.AgentType);
                        group.UsePlatformFilter = true;
                        // The platform strings are matched exactly. "Windows", "Linux_163" and
                        // "Linux_164" map to their members, and any other value, including an
                        // empty string, becomes ClientPlatform.Linux.
                        if (newGroupObj.Platform.PlatformType == "Windows") group.Platform = ClientPlatform.Windows;
                        else if (newGroupObj.Platform.PlatformType == "Linux_163") group.Platform = ClientPlatform.Linux_163;
                        else if (newGroupObj.Platform.PlatformType == "Linux_164") group.Platform = ClientPlatform.Linux_164;
                        else group.Platform = ClientPlatform.Linux;
                    }
                    else {
                        // With the filter off, the stored AgentType and Platform values are left
                        // unchanged and only the flag is cleared.
                        group.UsePlatformFilter = false;
                    }

                    group.UseMacFilter = newGroupObj.MACFilter.Enabled;
                    if (group.UseMacFilter) {
                        // Same reset-then-replace rule as the other filters; a disabled MAC filter
                        // keeps its stored list.
                        group.MacFilter = new List<string>();
                        if (newGroupObj.MACFilter.MACList != null && newGroupObj.MACFilter.MACList.Count > 0)
                            group.MacFilter = newGroupObj.MACFilter.MACList;
                    }

                    // Use Model Filter
                    group.UseModelFilter = newGroupObj.ModelFilter.Enabled;
                    if (group.UseModelFilter) {
                        // An enabled model filter with no posted models ends up with an empty
                        // list.
                        group.ModelFilter = new List<string>();
                        if (newGroupObj.ModelFilter.ModelList != null && newGroupObj.ModelFilter.ModelList.Count > 0)
                            group.ModelFilter = newGroupObj.ModelFilter.ModelList;
                    }

                    // Use Version Filter
                    group.UseVersionFilter = newGroupObj.VersionFilter.Enabled;
                    if (group.UseVersionFilter) {
                        // An enabled version filter with no posted versions ends up with an empty
                        // list.
                        group.VersionFilter = new List<string>();
                        if (newGroupObj.VersionFilter.VersionList != null && newGroupObj.VersionFilter.VersionList.Count > 0)
                            group.VersionFilter = newGroupObj.VersionFilter.VersionList;
                    }

                    // Use Registration Code Filter
                    group.UseRegCodeFilter = newGroupObj.CloudAgentRegCodeFilter.Enabled;
                    if (group.UseRegCodeFilter) {
                        // The registration code list follows the same reset-then-replace rule.
                        group.RegCodeFilter = new List<string>();
                        if (newGroupObj.CloudAgentRegCodeFilter.CodeList != null &&
                            newGroupObj.CloudAgentRegCodeFilter.CodeList.Count > 0)
                            group.RegCodeFilter = newGroupObj.CloudAgentRegCodeFilter.CodeList;
                    }


                    // Auto Name
                    group.AutoNameClients = newGroupObj.AutoName.Enabled;
                    // The settings object is created when the group has none, and otherwise
                    // updated in place. Both branches write the same six fields whether or not
                    // auto naming is enabled.
                    if (group.AutoNamingSettings == null) {
                        group.AutoNamingSettings = new GroupAutoNamingSettings() {
                                                                                     JoinDomain =
                                                                                         newGroupObj.AutoName.JoinDomain,
                                                                                     DomainName =
                                                                                         newGroupObj.AutoName.DomainName,
                                                                                     DomainOu =
                                                                                         newGroupObj.AutoName.DomainOu,
                                                                                     Username = newGroupObj.AutoName.Username,
                                                                                     Password = newGroupObj.AutoName.Password,
                                                                                     NamingPattern =
                                                                                         newGroupObj.AutoName.NamePattern
                                                                                 };
                    }
                    else {
                        group.AutoNamingSettings.JoinDomain = newGroupObj.AutoName.JoinDomain;
                        group.AutoNamingSettings.DomainName = newGroupObj.AutoName.DomainName;
                        group.AutoNamingSettings.DomainOu = newGroupObj.AutoName.DomainOu;
                        group.AutoNamingSettings.Username = newGroupObj.AutoName.Username;
                        // The password from the form overwrites the stored one, even when the form
                        // sends an empty value.
                        group.AutoNamingSettings.Password = newGroupObj.AutoName.Password;
                        group.AutoNamingSettings.NamingPattern = newGroupObj.AutoName.NamePattern;
                    }



                    // Auto Firmware Update
                    group.AutoFwUpdate = newGroupObj.AutoUpdate.Enabled;
                    // All firmware update fields are copied even when auto update is disabled, so
                    // the values the dialog sent are saved either way.
                    group.AutoFwVersion = newGroupObj.AutoUpdate.FwString;
                    group.AutoFwAddons = newGroupObj.AutoUpdate.FwAddons;
                    group.CanDefer = newGroupObj.AutoUpdate.AutoFwCanDefer;
                    group.AcceptTimeout = newGroupObj.AutoUpdate.AutoFwAutoAccpetTimeout;
                    group.IdlePeriod = newGroupObj.AutoUpdate.AutoFwIdlePeriod;
                    group.OnReboot = newGroupObj.AutoUpdate.AutoFwOnReboot;
                    group.AutoFwDoFactory = newGroupObj.AutoUpdate.FwDoFactory;
                    group.AutoFwUsePeer = newGroupObj.AutoUpdate.FwPeer;



                    // The same update flag that chose how the group was loaded also chooses the
                    // remote call. Ids from an edit are saved over the existing group, and new
                    // groups are inserted under ParentId.
                    if (update)
                        rmt.ThinClientGroup_Update(group);
                    else
                        rmt.ThinClientGroup_InsertGroupObject(group);

                }

                return Json(new { Msg = "OK", JsonRequestBehavior.AllowGet });
            } catch (Exception ex) {
                Brimelio.Manager.Logging.Log.LogException(ex, Brimelio.Manager.Logging.Log.DebugLogging);
                return Json(new { Msg = "ERROR", Error = ex.Message });
            }
        }

        public ActionResult DeleteGroup(int grpId) {
            try {
                // Ids of zero or less, including the root id 0, are ignored, and the reply is
                // still OK.
                if (grpId > 0) {
                    using (RemotingPcClient rmt = GetRemotingClient(Session)) {
                        rmt.ThinClientGroup_Delete(grpId);
                    }
                }
                return Json(new { Msg = "OK", JsonRequestBehavior.AllowGet });
            } catch (Exception ex) {
                Brimelio.Manager.Logging.Log.LogException(ex, Brimelio.Manager.Logging.Log.DebugLogging);
                return Json(new { Msg = "ERROR", Error = ex.Message });
            }
        }

        // Method called from dialog form, shows details of specific ThinClientGroup
        public ActionResult GetGroupInfo(int grpId = 0) {
            try {
                using (RemotingPcClient rmt = GetRemotingClient(Session)) {
                    // Returns the group object itself, without building the sub tree.
                    TcGroupTreeNode node = GetGroupNode(rmt, grpId);
                    return Json(new { Msg = "OK", Group = node.Group, JsonRequestBehavior.AllowGet });
                }
            } catch (Exception ex) {
                Brimelio.Manager.Logging.Log.LogException(ex, Brimelio.Manager.Logging.Log.DebugLogging);
                return Json(new { Msg = "ERROR", Error = ex.Message });
            }
        }

        public ActionResult GetSummaryGroupTree() {
            try {
                Log.LogDebug("GetSummaryGroupTree: Starting method execution");
                using (RemotingPcClient rmt = GetRemotingClient(Session)) {
                    // The tree always starts at group id 0. A missing root is reported as an error
                    // here before any sub groups are fetched.
                    TcGroupTreeNode tree = GetGroupNode(rmt, 0);
                    if (tree == null)
                        return Json(new { Msg = "ERROR", Error = "Failed to get group node" });
                    Log.LogDebug("GetSummaryGroupTree: Calling AddSubTreeNodes");
                    AddSubTreeNodes(rmt, ref tree);
                    // The list holds a single root node, so the count logged below is always 1
                    // rather than the number of groups.
                    List<TcGroupTreeNode> trees = new List<TcGroupTreeNode> { tree };
                    // Cached under its own session key, so it does not replace the tree stored by
                    // GetTcGroupTree.
                    Session["SummaryTreeGroup"] = trees;
                    Log.LogDebug("GetSummaryGroupTree: Successfully built group tree with {0} nodes", trees.Count);
                    return Json(new { Msg = "OK", Trees = trees }, JsonRequestBehavior.AllowGet);
                }
            } catch (Exception ex) {
                Brimelio.Manager.Logging.Log.LogException(ex, Brimelio.Manager.Logging.Log.DebugLogging);
                return Json(new { Msg = "ERROR", Error = ex.Message, Stacktrace = ex.StackTrace });
            }
        }


        public ActionResult GetTcGroupTree() {
            try {
                using (RemotingPcClient rmt = GetRemotingClient(Session)) {
                    // Builds the same tree from root 0 as the summary view, but without its null
                    // check or logging.
                    TcGroupTreeNode tree = GetGroupNode(rmt, 0);
                    AddSubTreeNodes(rmt, ref tree);
                    List<TcGroupTreeNode> trees = new List<TcGroupTreeNode> { tree };
                    // Stored under "CurrentTreeList", separate from the summary tree's key.
                    Session["CurrentTreeList"] = trees;
                    return Json(new { Msg = "OK", Trees = trees }, JsonRequestBehavior.AllowGet);
                }
            } catch (Exception ex) {
                Brimelio.Manager.Logging.Log.LogException(ex, Brimelio.Manager.Logging.Log.DebugLogging);
                return Json(new { Msg = "ERROR", Error = ex.Message });
            }
        }

        public ActionResult GroupForceAutoConfig(int grpId) {
            try {
                using (RemotingPcClient rmt = GetRemotingClient(Session)) {
                    // The group is read, its configured client id list is emptied, and the whole
                    // group is written back through the general update call.
                    ThinClientGroup grp = rmt.ThinClientGroup_Get(grpId);
                    grp.ConfiguredClientIds.Clear();
                    rmt.ThinClientGroup_Update(grp);
                }
                return Json(new { Msg = "OK", JsonRequestBehavior.AllowGet });
            } catch (Exception ex) {
                Brimelio.Manager.Logging.Log.LogException(ex, Brimelio.Manager.Logging.Log.DebugLogging);
                return Json(new { Msg = "ERROR", Error = ex.Message });
            }
        }

        public ActionResult GroupMoveCopy(int grpId, int ngrpId, bool copy) {
            try {
                using (RemotingPcClient rmt = GetRemotingClient(Session)) {
                    // A move re-parents the group under ngrpId, and a copy duplicates it there
                    // instead.
                    if (!copy)
                        rmt.ThinClientGroup_ChangeParent(grpId, ngrpId);
                    else
                        rmt.ThinClientGroup_Duplicate(grpId, ngrpId);
                }
                return Json(new { Msg = "OK", JsonRequestBehavior.AllowGet });
            } catch (Exception ex) {
                Brimelio.Manager.Logging.Log.LogException(ex, Brimelio.Manager.Logging.Log.DebugLogging);
                return Json(new { Msg = "ERROR", Error = ex.Message });
            }
        }

        public ActionResult GroupMoveCopyTC(List<string> tcIdList, int grpId, int ngrpId, bool copy) {
            try {
                using (RemotingPcClient rmt = GetRemotingClient(Session)) {
                    // Each id is sent in its own call. If one fails, the ids before it stay moved
                    // or copied and the reply is an ERROR.
                    foreach (string id in tcIdList) {
                        // A move needs both the source group and the target group. A copy uses
                        // only the target group and adds the client there as a logical member.
                        if (!copy)
                            rmt.ThinClient_Move(id, grpId, ngrpId);
                        else {
                            if (copy)
                                rmt.ThinClient_AddLogicalClient(id, ngrpId);
                        }
                    }
                }
                return Json(new { Msg = "OK", JsonRequestBehavior.AllowGet });
            } catch (Exception ex) {
                Brimelio.Manager.Logging.Log.LogException(ex, Brimelio.Manager.Logging.Log.DebugLogging);
                return Json(new { Msg = "ERROR", Error = ex.Message });
            }
        }

        public ActionResult GroupRefresh(int grpId = 0) {
            try {
                Log.LogDebug("Soft refreshing: Group " + grpId.ToString());
                using (RemotingPcClient rmt = GetRemotingClient(Session)) {
                    // A single remote call, with the id forwarded unchanged.
                    rmt.ThinClientGroup_Refresh(grpId);
                }
                return Json(new { Msg = "OK", JsonRequestBehavior.AllowGet });
            } catch (Exception ex) {
                Brimelio.Manager.Logging.Log.LogException(ex, Brimelio.Manager.Logging.Log.DebugLogging);
                return Json(new { Msg = "ERROR", Error = ex.Message });
            }
        }

        public ActionResult GroupReregister(int grpId = 0) {
            try {
                Log.LogDebug("Reregistering: Group " + grpId.ToString());
                using (RemotingPcClient rmt = GetRemotingClient(Session)) {
                    // Group id 0 is forwarded like any other id.
                    rmt.ThinClientGroup_Reregister(grpId);
                }
                return Json(new { Msg = "OK", JsonRequestBehavior.AllowGet });
            } catch (Exception ex) {
                Brimelio.Manager.Logging.Log.LogException(ex, Brimelio.Manager.Logging.Log.DebugLogging);
                return Json(new { Msg = "ERROR", Error = ex.Message });
            }
        }

        public ActionResult GroupUpdateConfiguredClientList(int grpId, List<string> ccIds) {
            try {
                using (RemotingPcClient rmt = GetRemotingClient(Session)) {
                    ThinClientGroup grp = rmt.ThinClientGroup_Get(grpId);

                    // A null or empty list becomes an empty list, so the group never saves a null
                    // list. A non-empty list is assigned as received.
                    grp.ConfiguredClientIds = ccIds != null && ccIds.Count > 0 ? ccIds : new List<string>();

                    // Unlike GroupForceAutoConfig, this uses the dedicated call for the configured
                    // client list rather than the full group update.
                    rmt.ThinClientGroup_UpdateConfiguredClientList(grp);
                }
                return Json(new { Msg = "OK", JsonRequestBehavior.AllowGet });
            } catch (Exception ex) {
                Brimelio.Manager.Logging.Log.LogException(ex, Brimelio.Manager.Logging.Log.DebugLogging);
                return Json(new { Msg = "ERROR", Error = ex.Message });
            }
        }

        public ActionResult RepopulateGroup(int grpId = 0, bool refreshAll = false) {
            try {
                using (RemotingPcClient rmt = GetRemotingClient(Session)) {
                    // When refreshAll is true, grpId is ignored and every group is rebuilt.
                    if (refreshAll)
                        rmt.ThinClientGroup_RebuildAndRefreshAllGroups();
                    else
                        rmt.ThinClientGroup_RebuildAndRefreshClientList(grpId);

                }
                return Json(new { Msg = "OK", JsonRequestBehavior.AllowGet });
            } catch (Exception ex) {
                Brimelio.Manager.Logging.Log.LogException(ex, Brimelio.Manager.Logging.Log.DebugLogging);
                return Json(new { Msg = "ERROR", Error = ex.Message });
            }
        }

        public ActionResult ClearTcLog() {
            try {
                using (RemotingPcClient rmt = GetRemotingClient(Session)) {
                    // The false argument is passed through as fixed; this action offers no other
                    // mode.
                    rmt.RPC_ClearList(false);
                }
                return Json(new { Msg = "OK", JsonRequestBehavior.AllowGet });
            } catch (Exception ex) {
                Brimelio.Manager.Logging.Log.LogException(ex, Brimelio.Manager.Logging.Log.DebugLogging);
                return Json(new { Msg = "ERROR", Error = ex.Message });
            }
        }
    }
}
