/*
 * Exposes web console actions that edit and list scheduled tasks and start remote operations on
 * managed thin clients through a RemotingPcClient. Each public action opens a client from the
 * session with GetRemotingClient inside a using block, so the client is disposed when the action
 * ends. Each action replies with JSON whose result is "OK", or "ERROR" with the exception message.
 * Device actions go through the two private RemoteOperation overloads, which start a single-client
 * or multi-client call and log, rather than rethrow, any failure of that call. Arguments travel as
 * strings, so the order of each argument array is what the called operation receives.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Mvc;
using Brimelio.Manager.Client;
using Brimelio.Manager.Common;
using Brimelio.Manager.Logging;

namespace Brimelio.Manager.Console.Web.Controllers
{
    public partial class BrimelioMgrController : Controller
    {
        #region Scheduled Tasks

        /// <summary>
        /// Overwrites the editable fields of an existing scheduled task and saves it with
        /// Task_Update. The request values replace every field set below, so a field left blank in
        /// the request is cleared rather than kept. Exceptions raised before Task_Update leave the
        /// stored task unchanged.
        /// </summary>
        public ActionResult EditTask(int taskId, string taskNameString, string startDateTimeString, string fwNameString, bool factoryReset, string updateName, string winsysImageName, List<int> daysOfWeek,
                                        int taskActionInt = 0, int taskFrequencyInt = 0, int intervalInt = 0, bool fwUpdateUsePeer = false, string fwUpdateHostId = "",
                                        string msgType = "", string msgTitle = "", string msgContent = "")
        {
            // Opening the client is also inside the try, so a connection failure becomes an ERROR
            // reply like any other exception.
            try
            {
                using (RemotingPcClient rmt = GetRemotingClient(Session))
                {
                    // The full list is fetched only to find the one task whose Id matches taskId.
                    List<ScheduledTask> taskList = rmt.Task_GetList();
                    // Starts as a blank task. If no entry in the list has taskId, this blank
                    // object, filled from the request, is what reaches Task_Update.
                    ScheduledTask editingTask = new ScheduledTask();
                    List<DayOfWeek> taskDaysOfWeek = new List<DayOfWeek>();
                    // Parsed before any field changes, so an unparsable string throws
                    // FormatException and the catch replies ERROR without updating anything.
                    // Convert.ToDateTime uses the server's current culture, so day and month order
                    // follows that culture; a null string yields DateTime.MinValue.
                    DateTime startDateTime = Convert.ToDateTime(startDateTimeString);

                    // find the original task by id in task list
                    foreach (var v in taskList)
                    {
                        // There is no break, so if several tasks shared the same Id, the last one
                        // in list order would be the one edited.
                        if (v.Id == taskId) editingTask = v;
                    }
                    // get all day of weeks
                    if (daysOfWeek != null) foreach (var dow in daysOfWeek) { taskDaysOfWeek.Add((DayOfWeek)dow); }

                    // Message is blanked on every edit because it isn't one of the request fields.
                    editingTask.Message = "";

                    // set new task properties
                    editingTask.Action = (TaskAction)taskActionInt;
                    // Each integer in daysOfWeek was cast straight to DayOfWeek, where 0 is Sunday
                    // and 6 is Saturday; values outside that range pass through unchecked. A null
                    // daysOfWeek leaves this list empty, which replaces any days the task had.
                    editingTask.DaysOfWeek = taskDaysOfWeek;
                    // intervalInt is 0 when the request omits it.
                    editingTask.Interval = intervalInt;
                    // Both enum casts are unchecked. The defaults of 0 select whichever members of
                    // TaskAction and TaskFrequency have the value 0.
                    editingTask.Frequency = (TaskFrequency)taskFrequencyInt;
                    // Null or empty text is stored as an empty string, so Name, UpdateName,
                    // Firmware and the three message fields never hold null after this edit.
                    editingTask.Name = !string.IsNullOrEmpty(taskNameString) ? taskNameString : "";
                    editingTask.StartDateTime = startDateTime;
                    editingTask.UpdateName = !string.IsNullOrEmpty(updateName) ? updateName : "";
                    editingTask.Firmware = !string.IsNullOrEmpty(fwNameString) ? fwNameString : "";
                    editingTask.FwUpdateUsePeer = fwUpdateUsePeer;
                    // Unlike the text fields around it, FwUpdateHostId and, further down,
                    // ImageName are assigned as received, so null can be stored in them.
                    editingTask.FwUpdateHostId = fwUpdateHostId;
                    editingTask.DoFactory = factoryReset;
                    editingTask.MessageType = !string.IsNullOrEmpty(msgType) ? msgType : "";
                    editingTask.MessageTitle = !string.IsNullOrEmpty(msgTitle) ? msgTitle : "";
                    editingTask.MessageContent = !string.IsNullOrEmpty(msgContent) ? msgContent : "";
                    editingTask.ImageName = winsysImageName;
                    // Fields not set above, such as Id and ClientId, keep whatever the fetched
                    // task, or the blank one, already held.
                    rmt.Task_Update(editingTask);
                }
                // Reached only when the using block finished without an exception.
                return Json(new { result = "OK", JsonRequestBehavior.AllowGet });
            }
            catch (Exception ex)
            {
                // Every action in this file ends its catch with this same pattern: log the
                // exception, then reply ERROR carrying only the message text.
                Log.LogException(ex, Log.DebugLogging);
                return Json(new { result = "ERROR", message = ex.Message });
            }
        }

        /// <summary>
        /// Returns every scheduled task without filtering, under the JSON property taskList, with
        /// GET requests allowed.
        /// </summary>
        public ActionResult GetTaskList()
        {
            try
            {
                using (RemotingPcClient rmt = GetRemotingClient(Session))
                {
                    List<ScheduledTask> taskList = new List<ScheduledTask>();
                    taskList = rmt.Task_GetList();
                    // Returning from inside the using block still disposes the client, after the
                    // JSON result has been built.
                    return Json(new { result = "OK", taskList }, JsonRequestBehavior.AllowGet);
                }
            }
            catch (Exception ex)
            {
                Log.LogException(ex, Log.DebugLogging);
                return Json(new { result = "ERROR", message = ex.Message });
            }
        }

        /// <summary>
        /// Selects tasks by ClientId, keeping a task when its ClientId equals one of the strings in
        /// clientId. Strings are compared with ordinal, case-sensitive equality.
        /// </summary>
        public ActionResult GetTaskById(List<string> clientId)
        {
            try
            {
                using (RemotingPcClient rmt = GetRemotingClient(Session))
                {
                    List<ScheduledTask> taskList = new List<ScheduledTask>(rmt.Task_GetList());
                    List<ScheduledTask> selectTaskList = new List<ScheduledTask>();

                    // The outer loop walks tasks and the inner one walks ids, so results follow
                    // task order. A duplicated id in clientId adds the matching task once per
                    // copy. If clientId is null and at least one task exists, the inner foreach
                    // throws NullReferenceException and the reply is ERROR. With no tasks, an
                    // empty selection is returned.
                    foreach (ScheduledTask t in taskList)
                    {
                        foreach (string s in clientId)
                        {
                            if (t.ClientId == s) selectTaskList.Add(t);
                        }
                    }

                    // The matches are returned under the property selectTaskList.
                    return Json(new { result = "OK", selectTaskList, JsonRequestBehavior.AllowGet });
                }
            }
            catch (Exception ex)
            {
                Log.LogException(ex, Log.DebugLogging);
                return Json(new { result = "ERROR", message = ex.Message });
            }
        }
        #endregion

        #region Web Console Functions
        /// <summary>
        /// Starts one remote operation on a single client with RPC_BeginCall. Any exception from
        /// that call is logged and swallowed here, so the caller's try block never sees it and the
        /// action still replies OK. Thanks to params, callers can pass no arguments (an empty
        /// array), one or more strings, or an existing string[], which is forwarded as is,
        /// including when it is null.
        /// </summary>
        private void RemoteOperation(RemotingPcClient rmt, string tcId, ThinClientOperationType opType, params string[] args)
        {
            try
            {
                int res = rmt.RPC_BeginCall(tcId, opType, args);
            }
            catch (Exception ex)
            {
                Log.LogException(ex, Log.DebugLogging);
            }
        }

        /// <summary>
        /// List overload: a single RPC_BeginMultiple call carries every id with the same argument
        /// array, instead of one call per id. Like the single-id version, it logs and swallows any
        /// exception from that call.
        /// </summary>
        private void RemoteOperation(RemotingPcClient rmt, List<string> tcId, ThinClientOperationType opType, params string[] args)
        {
            try
            {
                rmt.RPC_BeginMultiple(tcId, opType, args);
            }
            catch (Exception ex)
            {
                Log.LogException(ex, Log.DebugLogging);
            }
        }

        /// <summary>
        /// Sends APPLY_CFG_TEMPLATE to one client, forwarding the args array unchanged as the
        /// operation's argument list.
        /// </summary>
        public ActionResult ApplyTemplate(string tcId, string[] args)
        {
            try
            {
                using (RemotingPcClient rmt = GetRemotingClient(Session))
                {
                    RemoteOperation(rmt, tcId, ThinClientOperationType.APPLY_CFG_TEMPLATE, args);
                }
                return Json(new { result = "OK", JsonRequestBehavior.AllowGet });
            }
            catch (Exception ex)
            {
                Log.LogException(ex, Log.DebugLogging);
                return Json(new { result = "ERROR", message = ex.Message });
            }
        }

        /// <summary>
        /// Sends COMMIT_EWF to each id in tcIdList, one call per id, with the args string as the
        /// only argument. A null tcIdList makes the foreach throw after the client was opened,
        /// giving an ERROR reply. An empty list sends nothing and replies OK.
        /// </summary>
        public ActionResult CommitEWF(List<string> tcIdList, string args)
        {
            try
            {
                using (RemotingPcClient rmt = GetRemotingClient(Session))
                {
                    foreach (string s in tcIdList)
                    {
                        RemoteOperation(rmt, s, ThinClientOperationType.COMMIT_EWF, args);
                    }
                }
                return Json(new { result = "OK", JsonRequestBehavior.AllowGet });
            }
            catch (Exception ex)
            {
                Log.LogException(ex, Log.DebugLogging);
                return Json(new { result = "ERROR", message = ex.Message });
            }
        }

        /// <summary>
        /// Same per-id loop as CommitEWF, but sending ENABLE_PXE_RELAY. Because RemoteOperation
        /// swallows each call's failure, one failing id doesn't stop the remaining ids.
        /// </summary>
        public ActionResult EnablePXE(List<string> tcIdList, string args)
        {
            try
            {
                using (RemotingPcClient rmt = GetRemotingClient(Session))
                {
                    foreach (string s in tcIdList)
                    {
                        RemoteOperation(rmt, s, ThinClientOperationType.ENABLE_PXE_RELAY, args);
                    }
                }
                return Json(new { result = "OK", JsonRequestBehavior.AllowGet });
            }
            catch (Exception ex)
            {
                Log.LogException(ex, Log.DebugLogging);
                return Json(new { result = "ERROR", message = ex.Message });
            }
        }

        /// <summary>
        /// Per-id loop sending ENABLE_VNC_PROMPT with one string argument. Calls are started in
        /// tcIdList order.
        /// </summary>
        public ActionResult EnableVNC(List<string> tcIdList, string args)
        {
            try
            {
                using (RemotingPcClient rmt = GetRemotingClient(Session))
                {
                    foreach (string s in tcIdList)
                    {
                        RemoteOperation(rmt, s, ThinClientOperationType.ENABLE_VNC_PROMPT, args);
                    }
                }
                return Json(new { result = "OK", JsonRequestBehavior.AllowGet });
            }
            catch (Exception ex)
            {
                Log.LogException(ex, Log.DebugLogging);
                return Json(new { result = "ERROR", message = ex.Message });
            }
        }

        /// <summary>
        /// Takes args as a string[], so the whole array becomes each FACTORY call's argument list.
        /// If args is null, null is forwarded as the params array rather than an empty one.
        /// </summary>
        public ActionResult FactoryReset(List<string> tcIdList, string[] args)
        {
            try
            {
                using (RemotingPcClient rmt = GetRemotingClient(Session))
                {
                    foreach (string s in tcIdList)
                    {
                        RemoteOperation(rmt, s, ThinClientOperationType.FACTORY, args);
                    }
                }
                return Json(new { result = "OK", JsonRequestBehavior.AllowGet });
            }
            catch (Exception ex)
            {
                Log.LogException(ex, Log.DebugLogging);
                return Json(new { result = "ERROR", message = ex.Message });
            }
        }

        /// <summary>
        /// Single-client call sending GENERATE_CFG_TEMPLATE with the args array forwarded
        /// unchanged.
        /// </summary>
        public ActionResult GenerateTemplate(string tcId, string[] args)
        {
            try
            {
                using (RemotingPcClient rmt = GetRemotingClient(Session))
                {
                    RemoteOperation(rmt, tcId, ThinClientOperationType.GENERATE_CFG_TEMPLATE, args);
                }
                return Json(new { result = "OK", JsonRequestBehavior.AllowGet });
            }
            catch (Exception ex)
            {
                Log.LogException(ex, Log.DebugLogging);
                return Json(new { result = "ERROR", message = ex.Message });
            }
        }

        /// <summary>
        /// Sends INSTALL_LATEST_XTA to one client with args as its single argument. No path
        /// resolution is done here, unlike InstallXTA.
        /// </summary>
        public ActionResult InstallLatestXTA(string tcId, string args)
        {
            try
            {
                using (RemotingPcClient rmt = GetRemotingClient(Session))
                {
                    RemoteOperation(rmt, tcId, ThinClientOperationType.INSTALL_LATEST_XTA, args);
                }
                return Json(new { result = "OK", JsonRequestBehavior.AllowGet });
            }
            catch (Exception ex)
            {
                Log.LogException(ex, Log.DebugLogging);
                return Json(new { result = "ERROR", message = ex.Message });
            }
        }

        /// <summary>
        /// Resolves the package named by args under the XtaPackages folder of the share path from
        /// Share_GetIpUncPath, then sends that full path as the only argument of INSTALL_XTA. A
        /// resolved path outside that folder throws ArgumentException, which this action's own
        /// catch turns into an ERROR reply with "Invalid package name."; no operation is sent in
        /// that case.
        /// </summary>
        public ActionResult InstallXTA(string tcId, string args)
        {
            try
            {
                using (RemotingPcClient rmt = GetRemotingClient(Session))
                {
                    // add the mgr uncpath to the package path
                    string packageRoot = System.IO.Path.GetFullPath(System.IO.Path.Combine(rmt.Share_GetIpUncPath(), "XtaPackages"));
                    // Path.Combine returns args itself when args is rooted, and GetFullPath
                    // collapses "." and ".." segments, so the check below sees where the path
                    // really points. Example: with root \\host\share\XtaPackages, "pkg\a.xta"
                    // resolves inside it and passes, while "..\b.xta" resolves to
                    // \\host\share\b.xta and fails. A null args makes Combine throw, giving an
                    // ERROR reply.
                    string xtaPath = System.IO.Path.GetFullPath(System.IO.Path.Combine(packageRoot, args));
                    // The trailing separator makes the prefix test match a whole folder name. A
                    // sibling such as XtaPackagesOld fails, and so does an args that resolves to
                    // the root folder itself. TrimEnd runs first so that a root already ending in
                    // a separator doesn't get it doubled.
                    string packageRootPrefix = packageRoot.TrimEnd(System.IO.Path.DirectorySeparatorChar, System.IO.Path.AltDirectorySeparatorChar) + System.IO.Path.DirectorySeparatorChar;
                    // Case is ignored in the comparison, matching how Windows treats paths.
                    if (!xtaPath.StartsWith(packageRootPrefix, StringComparison.OrdinalIgnoreCase))
                    {
                        throw new ArgumentException("Invalid package name.");
                    }

                    // The resolved absolute path is sent, not the raw args value.
                    RemoteOperation(rmt, tcId, ThinClientOperationType.INSTALL_XTA, xtaPath);
                }
                return Json(new { result = "OK", JsonRequestBehavior.AllowGet });
            }
            catch (Exception ex)
            {
                Log.LogException(ex, Log.DebugLogging);
                return Json(new { result = "ERROR", message = ex.Message });
            }
        }

        /// <summary>
        /// Sends QUEUED_APPLY_CFG_TEMPLATE with an empty string as the client id, so no single
        /// client is named in the call; args carries all the parameters.
        /// </summary>
        public ActionResult QueuedApplyTemplate(string[] args)
        {
            try
            {
                using (RemotingPcClient rmt = GetRemotingClient(Session))
                {
                    RemoteOperation(rmt, "", ThinClientOperationType.QUEUED_APPLY_CFG_TEMPLATE, args);
                }
                return Json(new { result = "OK", JsonRequestBehavior.AllowGet });
            }
            catch (Exception ex)
            {
                Log.LogException(ex, Log.DebugLogging);
                return Json(new { result = "ERROR", message = ex.Message });
            }
        }

        /// <summary>
        /// Per-id loop sending LOGOFF_ACTIVE_USER with the args string as the single argument.
        /// </summary>
        public ActionResult LogoffUser(List<string> tcIdList, string args)
        {
            try
            {
                using (RemotingPcClient rmt = GetRemotingClient(Session))
                {
                    foreach (string s in tcIdList)
                    {
                        RemoteOperation(rmt, s, ThinClientOperationType.LOGOFF_ACTIVE_USER, args);
                    }
                }
                return Json(new { result = "OK", JsonRequestBehavior.AllowGet });
            }
            catch (Exception ex)
            {
                Log.LogException(ex, Log.DebugLogging);
                return Json(new { result = "ERROR", message = ex.Message });
            }
        }

        /// <summary>
        /// Starts DOWNLOAD_LOGS on one client. The reply carries no log data, and it is OK even
        /// when the call fails, because RemoteOperation swallows that error.
        /// </summary>
        public ActionResult DownloadLogs(string tcId, string args)
        {
            try
            {
                using (RemotingPcClient rmt = GetRemotingClient(Session))
                {
                    RemoteOperation(rmt, tcId, ThinClientOperationType.DOWNLOAD_LOGS, args);
                }
                return Json(new { result = "OK", JsonRequestBehavior.AllowGet });
            }
            catch (Exception ex)
            {
                Log.LogException(ex, Log.DebugLogging);
                return Json(new { result = "ERROR", message = ex.Message });
            }
        }

        /// <summary>
        /// Sends PULL_CFG to each id. No extra arguments are passed, so the params array is empty.
        /// </summary>
        public ActionResult PullConfig(List<string> tcIdList)
        {
            try
            {
                using (RemotingPcClient rmt = GetRemotingClient(Session))
                {
                    foreach (string s in tcIdList)
                    {
                        RemoteOperation(rmt, s, ThinClientOperationType.PULL_CFG);
                    }
                }
                return Json(new { result = "OK", JsonRequestBehavior.AllowGet });
            }
            catch (Exception ex)
            {
                Log.LogException(ex, Log.DebugLogging);
                return Json(new { result = "ERROR", message = ex.Message });
            }
        }

        /// <summary>
        /// Mirrors PullConfig, sending PUSH_CFG to each id with an empty argument array.
        /// </summary>
        public ActionResult PushConfig(List<string> tcIdList)
        {
            try
            {
                using (RemotingPcClient rmt = GetRemotingClient(Session))
                {
                    foreach (string s in tcIdList)
                    {
                        RemoteOperation(rmt, s, ThinClientOperationType.PUSH_CFG);
                    }
                }
                return Json(new { result = "OK", JsonRequestBehavior.AllowGet });
            }
            catch (Exception ex)
            {
                Log.LogException(ex, Log.DebugLogging);
                return Json(new { result = "ERROR", message = ex.Message });
            }
        }

        /// <summary>
        /// Sends REMOVE_CLIENT_CFG_OVERRIDES to each id with no arguments.
        /// </summary>
        public ActionResult RemoveClientCfgOverrides(List<string> tcIdList)
        {
            try
            {
                using (RemotingPcClient rmt = GetRemotingClient(Session))
                {
                    foreach (string s in tcIdList)
                    {
                        RemoteOperation(rmt, s, ThinClientOperationType.REMOVE_CLIENT_CFG_OVERRIDES);
                    }
                }
                return Json(new { result = "OK", JsonRequestBehavior.AllowGet });
            }
            catch (Exception ex)
            {
                Log.LogException(ex, Log.DebugLogging);
                return Json(new { result = "ERROR", message = ex.Message });
            }
        }

        /// <summary>
        /// Reboot and Shutdown both send SYSTEM_SHUTDOWN and differ only in the first argument:
        /// bool.TrueString ("True") here and bool.FalseString ("False") in Shutdown. args follows
        /// as the second argument.
        /// </summary>
        public ActionResult Reboot(List<string> tcIdList, string args)
        {
            try
            {
                using (RemotingPcClient rmt = GetRemotingClient(Session))
                {
                    foreach (string s in tcIdList)
                    {
                        RemoteOperation(rmt, s, ThinClientOperationType.SYSTEM_SHUTDOWN, bool.TrueString, args);
                    }
                }
                return Json(new { result = "OK", JsonRequestBehavior.AllowGet });
            }
            catch (Exception ex)
            {
                Log.LogException(ex, Log.DebugLogging);
                return Json(new { result = "ERROR", message = ex.Message });
            }
        }

        /// <summary>
        /// Generalizes Reboot and Shutdown. reboot.ToString() yields the same "True" or "False"
        /// text as bool.TrueString and bool.FalseString. It is followed by acceptTimout, canDefer
        /// and idleTime, passed unchanged in that order; a null among them is forwarded as a null
        /// array element.
        /// </summary>
        public ActionResult RebootShutdown(List<string> tcIdList, bool reboot, string acceptTimout, string canDefer, string idleTime)
        {
            try
            {
                using (RemotingPcClient rmt = GetRemotingClient(Session))
                {
                    foreach (string id in tcIdList)
                    {
                        RemoteOperation(rmt, id, ThinClientOperationType.SYSTEM_SHUTDOWN, reboot.ToString(), acceptTimout, canDefer, idleTime);
                    }
                }
                return Json(new { result = "OK", JsonRequestBehavior.AllowGet });
            }
            catch (Exception ex)
            {
                Log.LogException(ex, Log.DebugLogging);
                return Json(new { result = "ERROR", message = ex.Message });
            }
        }

        /// <summary>
        /// Sends SET_EWF_STATE to each id, giving every listed client the same args array.
        /// </summary>
        public ActionResult SetEWF(List<string> tcIdList, string[] args)
        {
            try
            {
                using (RemotingPcClient rmt = GetRemotingClient(Session))
                {
                    foreach (string s in tcIdList)
                    {
                        RemoteOperation(rmt, s, ThinClientOperationType.SET_EWF_STATE, args);
                    }
                }
                return Json(new { result = "OK", JsonRequestBehavior.AllowGet });
            }
            catch (Exception ex)
            {
                Log.LogException(ex, Log.DebugLogging);
                return Json(new { result = "ERROR", message = ex.Message });
            }
        }

        /// <summary>
        /// Sends SET_COMPUTER_NAME to every id with the same args array, so each listed client
        /// receives identical arguments.
        /// </summary>
        public ActionResult SetCompName(List<string> tcIdList, string[] args)
        {
            try
            {
                using (RemotingPcClient rmt = GetRemotingClient(Session))
                {
                    foreach (string s in tcIdList)
                    {
                        RemoteOperation(rmt, s, ThinClientOperationType.SET_COMPUTER_NAME, args);
                    }
                }
                return Json(new { result = "OK", JsonRequestBehavior.AllowGet });
            }
            catch (Exception ex)
            {
                Log.LogException(ex, Log.DebugLogging);
                return Json(new { result = "ERROR", message = ex.Message });
            }
        }

        /// <summary>
        /// Chooses one operation per id from the three change flags. The flags don't vary inside
        /// the loop, so every id gets the same choice. Combinations that match no branch send
        /// nothing but still reply OK: name plus workgroup, all three flags, domain plus workgroup
        /// without a name change, or no flag set.
        /// </summary>
        public ActionResult SetCompNameXTC(List<string> tcIdList, string[] args, bool nameHasChanged = false, bool domainHasChanged = false, bool workgroupHasChanged = false)
        {
            try
            {
                using (RemotingPcClient rmt = GetRemotingClient(Session))
                {
                    foreach (string s in tcIdList)
                    {
                        if (nameHasChanged)
                        {
                            // With a name change: name alone sends SET_COMPUTER_NAME, and name
                            // plus domain sends RENAME_AND_JOIN_DOMAIN. A workgroup change
                            // alongside a name change fails both tests.
                            if (!domainHasChanged && !workgroupHasChanged)
                            {
                                RemoteOperation(rmt, s, ThinClientOperationType.SET_COMPUTER_NAME, args);
                            }
                            else if (domainHasChanged && !workgroupHasChanged)
                            {
                                RemoteOperation(rmt, s, ThinClientOperationType.RENAME_AND_JOIN_DOMAIN, args);
                            }
                        }
                        else
                        {
                            // Without a name change, exactly one of the other flags must be set.
                            // Example: domainHasChanged=true and workgroupHasChanged=false sends
                            // UNJOIN_DOMAIN_OR_WORKGROUP, while the reverse sends JOIN_WORKGROUP.
                            if (domainHasChanged && !workgroupHasChanged)
                            {
                                RemoteOperation(rmt, s, ThinClientOperationType.UNJOIN_DOMAIN_OR_WORKGROUP, args);
                            }
                            else if (workgroupHasChanged && !domainHasChanged)
                            {
                                RemoteOperation(rmt, s, ThinClientOperationType.JOIN_WORKGROUP, args);
                            }
                        }
                    }
                }
                return Json(new { result = "OK", JsonRequestBehavior.AllowGet });
            }
            catch (Exception ex)
            {
                Log.LogException(ex, Log.DebugLogging);
                return Json(new { result = "ERROR", message = ex.Message });
            }
        }

        /// <summary>
        /// For each id, looks up the client, adds a recovery record keyed by its MAC, and only then
        /// starts SET_FOR_RECOVERY. These lookups run outside RemoteOperation's try block. An
        /// exception from ThinClient_Get, Recovery_Add or Recovery_Get therefore ends the loop with
        /// an ERROR reply, while ids earlier in the list have already had their operation started.
        /// </summary>
        public ActionResult SetRecovery(List<string> tcIdList, string[] args)
        {
            try
            {
                using (RemotingPcClient rmt = GetRemotingClient(Session))
                {
                    foreach (string s in tcIdList)
                    {
                        ThinClient tc = rmt.ThinClient_Get(s);
                        // make sure client has a recovery record

                        rmt.Recovery_Add(tc.MAC);
                        // Recovery_Add runs just before this lookup. When Recovery_Get still
                        // returns null, this id is skipped silently and the loop continues.
                        RecoveryClient rc = rmt.Recovery_Get(tc.MAC);
                        if (rc != null)
                        {
                            RemoteOperation(rmt, s, ThinClientOperationType.SET_FOR_RECOVERY, args);
                        }
                    }
                }
                return Json(new { result = "OK", JsonRequestBehavior.AllowGet });
            }
            catch (Exception ex)
            {
                Log.LogException(ex, Log.DebugLogging);
                return Json(new { result = "ERROR", message = ex.Message });
            }
        }

        /// <summary>
        /// Same as Reboot except that bool.FalseString is the first SYSTEM_SHUTDOWN argument,
        /// followed by args.
        /// </summary>
        public ActionResult Shutdown(List<string> tcIdList, string args)
        {
            try
            {
                using (RemotingPcClient rmt = GetRemotingClient(Session))
                {
                    foreach (string etcid in tcIdList)
                    {
                        RemoteOperation(rmt, etcid, ThinClientOperationType.SYSTEM_SHUTDOWN, bool.FalseString, args);
                    }
                }
                return Json(new { result = "OK", JsonRequestBehavior.AllowGet });
            }
            catch (Exception ex)
            {
                Log.LogException(ex, Log.DebugLogging);
                return Json(new { result = "ERROR", message = ex.Message });
            }
        }

        /// <summary>
        /// Sends START_SHADOWING to one client with the args string.
        /// </summary>
        public ActionResult StartVNCShadowing(string tcId, string args)
        {
            try
            {
                using (RemotingPcClient rmt = GetRemotingClient(Session))
                {
                    RemoteOperation(rmt, tcId, ThinClientOperationType.START_SHADOWING, args);
                }
                return Json(new { result = "OK", JsonRequestBehavior.AllowGet });
            }
            catch (Exception ex)
            {
                Log.LogException(ex, Log.DebugLogging);
                return Json(new { result = "ERROR", message = ex.Message });
            }
        }

        /// <summary>
        /// Sends STOP_SHADOWING to one client with the args string. It is started without checking
        /// that START_SHADOWING was sent earlier.
        /// </summary>
        public ActionResult StopVNCShadowing(string tcId, string args)
        {
            try
            {
                using (RemotingPcClient rmt = GetRemotingClient(Session))
                {
                    RemoteOperation(rmt, tcId, ThinClientOperationType.STOP_SHADOWING, args);
                }
                return Json(new { result = "OK", JsonRequestBehavior.AllowGet });
            }
            catch (Exception ex)
            {
                Log.LogException(ex, Log.DebugLogging);
                return Json(new { result = "ERROR", message = ex.Message });
            }
        }

        /// <summary>
        /// Sends TAKE_OWNERSHIP to each id with no arguments.
        /// </summary>
        public ActionResult TakeOwnership(List<string> tcIdList)
        {
            try
            {
                using (RemotingPcClient rmt = GetRemotingClient(Session))
                {
                    foreach (string s in tcIdList)
                    {
                        RemoteOperation(rmt, s, ThinClientOperationType.TAKE_OWNERSHIP);
                    }
                }
                return Json(new { result = "OK", JsonRequestBehavior.AllowGet });
            }
            catch (Exception ex)
            {
                Log.LogException(ex, Log.DebugLogging);
                return Json(new { result = "ERROR", message = ex.Message });
            }
        }

        /// <summary>
        /// Starts one FW_UPGRADE call per id with two arguments: fwName, then factoryDefault as
        /// "True" or "False". Example: fwName "fw1" with factoryDefault omitted sends ("fw1",
        /// "False").
        /// </summary>
        public ActionResult UpdateFirmware(List<string> tcIdList, string fwName, bool factoryDefault = false)
        {
            try
            {
                using (RemotingPcClient rmt = GetRemotingClient(Session))
                {
                    // apply firmware to specific thinclient(s)
                    foreach (string s in tcIdList)
                    {
                        RemoteOperation(rmt, s, ThinClientOperationType.FW_UPGRADE, fwName, factoryDefault.ToString());
                    }
                }
                return Json(new { result = "OK", JsonRequestBehavior.AllowGet });
            }
            catch (Exception ex)
            {
                Log.LogException(ex, Log.DebugLogging);
                return Json(new { result = "ERROR", message = ex.Message });
            }
        }

        /// <summary>
        /// Unlike UpdateFirmware, the whole tcIdList goes through the list overload in one
        /// RPC_BeginMultiple call. The arguments are, in order: fwName, the factoryDefault text, a
        /// fixed "True", and tcHostId, which is an empty string when omitted.
        /// </summary>
        public ActionResult UpdateFirmwarePeer(List<string> tcIdList, string fwName, bool factoryDefault = false, string tcHostId = "")
        {
            try
            {
                // tcIdList.Count is read before GetRemotingClient is called, so a null list throws
                // here and replies ERROR without opening a client.
                Log.LogDebug("Initiating peer firmware upgrade for " + tcIdList.Count + " units...");
                using (RemotingPcClient rmt = GetRemotingClient(Session))
                {
                    RemoteOperation(rmt, tcIdList, ThinClientOperationType.FW_UPGRADE_USE_PEER, new string[] { fwName, factoryDefault.ToString(), bool.TrueString, tcHostId });
                }
                return Json(new { result = "OK", JsonRequestBehavior.AllowGet });
            }
            catch (Exception ex)
            {
                Log.LogException(ex, Log.DebugLogging);
                return Json(new { result = "ERROR", message = ex.Message });
            }
        }

        /// <summary>
        /// Sends FW_UPGRADE_DEFERRABLE once for all ids, with eight string arguments in this order:
        /// fwName, factoryDefault, usePeer, tcHostId, canDefer, acceptTimeout, idlePeriod,
        /// onReboot. Bools become "True" or "False" and ints become their decimal text; for
        /// example, acceptTimeout 30 is sent as "30".
        /// </summary>
        public ActionResult UpdateFirmwareDeferable(List<string> tcIdList, string fwName, bool factoryDefault = false, bool canDefer = false, int acceptTimeout = 0, int idlePeriod = 0, bool onReboot = false, bool usePeer = false, string tcHostId = "")
        {
            try
            {
                // As in UpdateFirmwarePeer, the list count is read before any client is opened.
                Log.LogDebug("Initiating peer firmware upgrade for " + tcIdList.Count + " units...");
                using (RemotingPcClient rmt = GetRemotingClient(Session))
                {
                    RemoteOperation(rmt, tcIdList, ThinClientOperationType.FW_UPGRADE_DEFERRABLE, new string[] { fwName, factoryDefault.ToString(), usePeer.ToString(), tcHostId, canDefer.ToString(), acceptTimeout.ToString(), idlePeriod.ToString(), onReboot.ToString() });
                }
                return Json(new { result = "OK", JsonRequestBehavior.AllowGet });
            }
            catch (Exception ex)
            {
                Log.LogException(ex, Log.DebugLogging);
                return Json(new { result = "ERROR", message = ex.Message });
            }
        }

        /// <summary>
        /// Sends WAKE_ON_LAN for each id with no arguments.
        /// </summary>
        public ActionResult Wake(List<string> tcIdList)
        {
            try
            {
                using (RemotingPcClient rmt = GetRemotingClient(Session))
                {
                    foreach (string s in tcIdList)
                    {
                        RemoteOperation(rmt, s, ThinClientOperationType.WAKE_ON_LAN);
                    }
                }
                return Json(new { result = "OK", JsonRequestBehavior.AllowGet });
            }
            catch (Exception ex)
            {
                Log.LogException(ex, Log.DebugLogging);
                return Json(new { result = "ERROR", message = ex.Message });
            }
        }

        /// <summary>
        /// Sends SET_AUTO_LOGON_INFO to one client, forwarding the args array as given.
        /// </summary>
        public ActionResult WindowsSetAutoLoginInfo(string tcId, string[] args)
        {
            try
            {
                using (RemotingPcClient rmt = GetRemotingClient(Session))
                {
                    RemoteOperation(rmt, tcId, ThinClientOperationType.SET_AUTO_LOGON_INFO, args);
                }
                return Json(new { result = "OK", JsonRequestBehavior.AllowGet });
            }
            catch (Exception ex)
            {
                Log.LogException(ex, Log.DebugLogging);
                return Json(new { result = "ERROR", message = ex.Message });
            }
        }

        /// <summary>
        /// Sends SET_ADMIN_PASSWORD to one client with args as the single argument. This method
        /// doesn't log the value itself; only a caught exception is logged.
        /// </summary>
        public ActionResult WindowsUpdateAdminPassword(string tcId, string args)
        {
            try
            {
                using (RemotingPcClient rmt = GetRemotingClient(Session))
                {
                    RemoteOperation(rmt, tcId, ThinClientOperationType.SET_ADMIN_PASSWORD, args);
                }
                return Json(new { result = "OK", JsonRequestBehavior.AllowGet });
            }
            catch (Exception ex)
            {
                Log.LogException(ex, Log.DebugLogging);
                return Json(new { result = "ERROR", message = ex.Message });
            }
        }
        #endregion
    }
}
