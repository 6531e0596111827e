using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Mvc;
using Brimelio.Manager.Client;
using Brimelio.Manager.Common;
using Brimelio.Manager.Console.Web.Lib;
using Brimelio.Manager.Logging;

namespace Brimelio.Manager.Console.Web.Controllers
{
    public partial class BrimelioMgrController : Controller
    {
        #region Scheduled Tasks

        public ActionResult EditTask(int taskId, string taskNameString, string startDateTimeString, string fwNameString, bool factoryReset, string updateName, string winsysImageName, List<int> daysOfWeek,
                                        int taskActionInt = 0, int taskFrequencyInt = 0, int intervalInt = 0, bool fwUpdateUsePeer = false, string fwUpdateHostId = "",
                                        string msgType = "", string msgTitle = "", string msgContent = "")
        {
            try
            {
                using (RemotingPcClient rmt = GetRemotingClient(Session))
                {
                    List<ScheduledTask> taskList = rmt.Task_GetList();
                    ScheduledTask editingTask = new ScheduledTask();
                    List<DayOfWeek> taskDaysOfWeek = new List<DayOfWeek>();
                    DateTime startDateTime = Convert.ToDateTime(startDateTimeString);

                    // find the original task by id in task list
                    foreach (var v in taskList)
                    {
                        if (v.Id == taskId) editingTask = v;
                    }
                    // get all day of weeks
                    if (daysOfWeek != null) foreach (var dow in daysOfWeek) { taskDaysOfWeek.Add((DayOfWeek)dow); }

                    editingTask.Message = "";

                    // set new task properties
                    editingTask.Action = (TaskAction)taskActionInt;
                    editingTask.DaysOfWeek = taskDaysOfWeek;
                    editingTask.Interval = intervalInt;
                    editingTask.Frequency = (TaskFrequency)taskFrequencyInt;
                    editingTask.Name = !string.IsNullOrEmpty(taskNameString) ? taskNameString : "";
                    editingTask.StartDateTime = startDateTime;
                    editingTask.UpdateName = !string.IsNullOrEmpty(updateName) ? updateName : "";
                    editingTask.Firmware = !string.IsNullOrEmpty(fwNameString) ? fwNameString : "";
                    editingTask.FwUpdateUsePeer = fwUpdateUsePeer;
                    editingTask.FwUpdateHostId = fwUpdateHostId;
                    editingTask.DoFactory = factoryReset;
                    editingTask.MessageType = !string.IsNullOrEmpty(msgType) ? msgType : "";
                    editingTask.MessageTitle = !string.IsNullOrEmpty(msgTitle) ? msgTitle : "";
                    editingTask.MessageContent = !string.IsNullOrEmpty(msgContent) ? msgContent : "";
                    editingTask.ImageName = winsysImageName;
                    rmt.Task_Update(editingTask);
                }
                return Json(new { result = "OK", JsonRequestBehavior.AllowGet });
            }
            catch (Exception ex)
            {
                Log.LogException(ex, Log.DebugLogging);
                return Json(new { result = "ERROR", message = ex.Message });
            }
        }

        public ActionResult GetTaskList()
        {
            try
            {
                using (RemotingPcClient rmt = GetRemotingClient(Session))
                {
                    List<ScheduledTask> taskList = new List<ScheduledTask>();
                    taskList = rmt.Task_GetList();
                    return Json(new { result = "OK", taskList, JsonRequestBehavior.AllowGet });
                }
            }
            catch (Exception ex)
            {
                Log.LogException(ex, Log.DebugLogging);
                return Json(new { result = "ERROR", message = ex.Message });
            }
        }

        public ActionResult GetTaskById(List<string> clientId)
        {
            try
            {
                using (RemotingPcClient rmt = GetRemotingClient(Session))
                {
                    List<ScheduledTask> taskList = new List<ScheduledTask>(rmt.Task_GetList());
                    List<ScheduledTask> selectTaskList = new List<ScheduledTask>();

                    foreach (ScheduledTask t in taskList)
                    {
                        foreach (string s in clientId)
                        {
                            if (t.ClientId == s) selectTaskList.Add(t);
                        }
                    }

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

        public ActionResult ApplyTemplate(string tcId, string[] args)
        {
            try
            {
                using (RemotingPcClient rmt = GetRemotingClient(Session))
                {
                    RemoteOperation(rmt, tcId, ThinClientOperationType.SoftwareDeployCfg, args);
                }
                return Json(new { result = "OK", JsonRequestBehavior.AllowGet });
            }
            catch (Exception ex)
            {
                Log.LogException(ex, Log.DebugLogging);
                return Json(new { result = "ERROR", message = ex.Message });
            }
        }

        public ActionResult CommitEWF(List<string> tcIdList, string args)
        {
            try
            {
                using (RemotingPcClient rmt = GetRemotingClient(Session))
                {
                    foreach (string s in tcIdList)
                    {
                        RemoteOperation(rmt, s, ThinClientOperationType.EWF_Commit, args);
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

        public ActionResult EnablePXE(List<string> tcIdList, string args)
        {
            try
            {
                using (RemotingPcClient rmt = GetRemotingClient(Session))
                {
                    foreach (string s in tcIdList)
                    {
                        RemoteOperation(rmt, s, ThinClientOperationType.PXE_Enable, args);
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

        public ActionResult EnableVNC(List<string> tcIdList, string args)
        {
            try
            {
                using (RemotingPcClient rmt = GetRemotingClient(Session))
                {
                    foreach (string s in tcIdList)
                    {
                        RemoteOperation(rmt, s, ThinClientOperationType.EnableVNC, args);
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

        public ActionResult FactoryReset(List<string> tcIdList, string[] args)
        {
            try
            {
                using (RemotingPcClient rmt = GetRemotingClient(Session))
                {
                    foreach (string s in tcIdList)
                    {
                        RemoteOperation(rmt, s, ThinClientOperationType.FactoryReset, args);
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

        public ActionResult GenerateTemplate(string tcId, string[] args)
        {
            try
            {
                using (RemotingPcClient rmt = GetRemotingClient(Session))
                {
                    RemoteOperation(rmt, tcId, ThinClientOperationType.SoftwareGenerateCfg, args);
                }
                return Json(new { result = "OK", JsonRequestBehavior.AllowGet });
            }
            catch (Exception ex)
            {
                Log.LogException(ex, Log.DebugLogging);
                return Json(new { result = "ERROR", message = ex.Message });
            }
        }

        public ActionResult InstallLatestXTA(string tcId, string args)
        {
            try
            {
                using (RemotingPcClient rmt = GetRemotingClient(Session))
                {
                    RemoteOperation(rmt, tcId, ThinClientOperationType.XTA_InstallLatest, args);
                }
                return Json(new { result = "OK", JsonRequestBehavior.AllowGet });
            }
            catch (Exception ex)
            {
                Log.LogException(ex, Log.DebugLogging);
                return Json(new { result = "ERROR", message = ex.Message });
            }
        }

        public ActionResult InstallXTA(string tcId, string args)
        {
            try
            {
                using (RemotingPcClient rmt = GetRemotingClient(Session))
                {
                    // add the mgr uncpath to the package path
                    string packageRoot = System.IO.Path.GetFullPath(System.IO.Path.Combine(rmt.Share_GetIpUncPath(), "XtaPackages"));
                    string xtaPath = System.IO.Path.GetFullPath(System.IO.Path.Combine(packageRoot, args));
                    string packageRootPrefix = packageRoot.TrimEnd(System.IO.Path.DirectorySeparatorChar, System.IO.Path.AltDirectorySeparatorChar) + System.IO.Path.DirectorySeparatorChar;
                    if (!xtaPath.StartsWith(packageRootPrefix, StringComparison.OrdinalIgnoreCase))
                    {
                        throw new ArgumentException("Invalid package name.");
                    }

                    RemoteOperation(rmt, tcId, ThinClientOperationType.XTA_Install, xtaPath);
                }
                return Json(new { result = "OK", JsonRequestBehavior.AllowGet });
            }
            catch (Exception ex)
            {
                Log.LogException(ex, Log.DebugLogging);
                return Json(new { result = "ERROR", message = ex.Message });
            }
        }

        public ActionResult QueuedApplyTemplate(string[] args)
        {
            try
            {
                using (RemotingPcClient rmt = GetRemotingClient(Session))
                {
                    RemoteOperation(rmt, "", ThinClientOperationType.SoftwareDeployCfgQueued, args);
                }
                return Json(new { result = "OK", JsonRequestBehavior.AllowGet });
            }
            catch (Exception ex)
            {
                Log.LogException(ex, Log.DebugLogging);
                return Json(new { result = "ERROR", message = ex.Message });
            }
        }

        public ActionResult LogoffUser(List<string> tcIdList, string args)
        {
            try
            {
                using (RemotingPcClient rmt = GetRemotingClient(Session))
                {
                    foreach (string s in tcIdList)
                    {
                        RemoteOperation(rmt, s, ThinClientOperationType.LogoffUser, args);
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

        public ActionResult DownloadLogs(string tcId, string args)
        {
            try
            {
                using (RemotingPcClient rmt = GetRemotingClient(Session))
                {
                    RemoteOperation(rmt, tcId, ThinClientOperationType.OnDemandLogDownload, args);
                }
                return Json(new { result = "OK", JsonRequestBehavior.AllowGet });
            }
            catch (Exception ex)
            {
                Log.LogException(ex, Log.DebugLogging);
                return Json(new { result = "ERROR", message = ex.Message });
            }
        }

        public ActionResult PullConfig(List<string> tcIdList)
        {
            try
            {
                using (RemotingPcClient rmt = GetRemotingClient(Session))
                {
                    foreach (string s in tcIdList)
                    {
                        RemoteOperation(rmt, s, ThinClientOperationType.ConfigurationPull);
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

        public ActionResult PushConfig(List<string> tcIdList)
        {
            try
            {
                using (RemotingPcClient rmt = GetRemotingClient(Session))
                {
                    foreach (string s in tcIdList)
                    {
                        RemoteOperation(rmt, s, ThinClientOperationType.ConfigurationPush);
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

        public ActionResult RemoveClientCfgOverrides(List<string> tcIdList)
        {
            try
            {
                using (RemotingPcClient rmt = GetRemotingClient(Session))
                {
                    foreach (string s in tcIdList)
                    {
                        RemoteOperation(rmt, s, ThinClientOperationType.ConfigurationRemoveClientCfgFileOverrides);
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

        public ActionResult Reboot(List<string> tcIdList, string args)
        {
            try
            {
                using (RemotingPcClient rmt = GetRemotingClient(Session))
                {
                    foreach (string s in tcIdList)
                    {
                        RemoteOperation(rmt, s, ThinClientOperationType.Power_RebootShutdown, bool.TrueString, args);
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

        public ActionResult RebootShutdown(List<string> tcIdList, bool reboot, string acceptTimout, string canDefer, string idleTime)
        {
            try
            {
                using (RemotingPcClient rmt = GetRemotingClient(Session))
                {
                    foreach (string id in tcIdList)
                    {
                        RemoteOperation(rmt, id, ThinClientOperationType.Power_RebootShutdown, reboot.ToString(), acceptTimout, canDefer, idleTime);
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

        public ActionResult SetEWF(List<string> tcIdList, string[] args)
        {
            try
            {
                using (RemotingPcClient rmt = GetRemotingClient(Session))
                {
                    foreach (string s in tcIdList)
                    {
                        RemoteOperation(rmt, s, ThinClientOperationType.EWF_Enable, args);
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

        public ActionResult SetCompName(List<string> tcIdList, string[] args)
        {
            try
            {
                using (RemotingPcClient rmt = GetRemotingClient(Session))
                {
                    foreach (string s in tcIdList)
                    {
                        RemoteOperation(rmt, s, ThinClientOperationType.SetComputerName, args);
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
                            if (!domainHasChanged && !workgroupHasChanged)
                            {
                                RemoteOperation(rmt, s, ThinClientOperationType.SetXTCName, args);
                            }
                            else if (domainHasChanged && !workgroupHasChanged)
                            {
                                RemoteOperation(rmt, s, ThinClientOperationType.SetDomainNameXTC, args);
                            }
                        }
                        else
                        {
                            if (domainHasChanged && !workgroupHasChanged)
                            {
                                RemoteOperation(rmt, s, ThinClientOperationType.UnjoinDomainXTC, args);
                            }
                            else if (workgroupHasChanged && !domainHasChanged)
                            {
                                RemoteOperation(rmt, s, ThinClientOperationType.SetWorkgroupXTC, args);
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
                        RecoveryClient rc = rmt.Recovery_Get(tc.MAC);
                        if (rc != null)
                        {
                            RemoteOperation(rmt, s, ThinClientOperationType.Recovery_SetEx, args);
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

        public ActionResult Shutdown(List<string> tcIdList, string args)
        {
            try
            {
                using (RemotingPcClient rmt = GetRemotingClient(Session))
                {
                    foreach (string etcid in tcIdList)
                    {
                        RemoteOperation(rmt, etcid, ThinClientOperationType.Power_RebootShutdown, bool.FalseString, args);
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

        public ActionResult StartVNCShadowing(string tcId, string args)
        {
            try
            {
                using (RemotingPcClient rmt = GetRemotingClient(Session))
                {
                    RemoteOperation(rmt, tcId, ThinClientOperationType.ShadowStart, args);
                }
                return Json(new { result = "OK", JsonRequestBehavior.AllowGet });
            }
            catch (Exception ex)
            {
                Log.LogException(ex, Log.DebugLogging);
                return Json(new { result = "ERROR", message = ex.Message });
            }
        }

        public ActionResult StopVNCShadowing(string tcId, string args)
        {
            try
            {
                using (RemotingPcClient rmt = GetRemotingClient(Session))
                {
                    RemoteOperation(rmt, tcId, ThinClientOperationType.ShadowStop, args);
                }
                return Json(new { result = "OK", JsonRequestBehavior.AllowGet });
            }
            catch (Exception ex)
            {
                Log.LogException(ex, Log.DebugLogging);
                return Json(new { result = "ERROR", message = ex.Message });
            }
        }

        public ActionResult TakeOwnership(List<string> tcIdList)
        {
            try
            {
                using (RemotingPcClient rmt = GetRemotingClient(Session))
                {
                    foreach (string s in tcIdList)
                    {
                        RemoteOperation(rmt, s, ThinClientOperationType.OwnershipTake);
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

        public ActionResult UpdateFirmware(List<string> tcIdList, string fwName, bool factoryDefault = false)
        {
            try
            {
                using (RemotingPcClient rmt = GetRemotingClient(Session))
                {
                    // apply firmware to specific thinclient(s)
                    foreach (string s in tcIdList)
                    {
                        RemoteOperation(rmt, s, ThinClientOperationType.FirmwareUpdate, fwName, factoryDefault.ToString());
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

        public ActionResult UpdateFirmwarePeer(List<string> tcIdList, string fwName, bool factoryDefault = false, string tcHostId = "")
        {
            try
            {
                Log.LogDebug("Initiating peer firmware upgrade for " + tcIdList.Count + " units...");
                using (RemotingPcClient rmt = GetRemotingClient(Session))
                {
                    RemoteOperation(rmt, tcIdList, ThinClientOperationType.FirmwareUpdatePeer, new string[] { fwName, factoryDefault.ToString(), bool.TrueString, tcHostId });
                }
                return Json(new { result = "OK", JsonRequestBehavior.AllowGet });
            }
            catch (Exception ex)
            {
                Log.LogException(ex, Log.DebugLogging);
                return Json(new { result = "ERROR", message = ex.Message });
            }
        }

        public ActionResult UpdateFirmwareDeferable(List<string> tcIdList, string fwName, bool factoryDefault = false, bool canDefer = false, int acceptTimeout = 0, int idlePeriod = 0, bool onReboot = false, bool usePeer = false, string tcHostId = "")
        {
            try
            {
                Log.LogDebug("Initiating peer firmware upgrade for " + tcIdList.Count + " units...");
                using (RemotingPcClient rmt = GetRemotingClient(Session))
                {
                    RemoteOperation(rmt, tcIdList, ThinClientOperationType.FirmwareUpdatePeerDeferable, new string[] { fwName, factoryDefault.ToString(), usePeer.ToString(), tcHostId, canDefer.ToString(), acceptTimeout.ToString(), idlePeriod.ToString(), onReboot.ToString() });
                }
                return Json(new { result = "OK", JsonRequestBehavior.AllowGet });
            }
            catch (Exception ex)
            {
                Log.LogException(ex, Log.DebugLogging);
                return Json(new { result = "ERROR", message = ex.Message });
            }
        }

        public ActionResult Wake(List<string> tcIdList)
        {
            try
            {
                using (RemotingPcClient rmt = GetRemotingClient(Session))
                {
                    foreach (string s in tcIdList)
                    {
                        RemoteOperation(rmt, s, ThinClientOperationType.Power_Wake);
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

        public ActionResult WindowsSetAutoLoginInfo(string tcId, string[] args)
        {
            try
            {
                using (RemotingPcClient rmt = GetRemotingClient(Session))
                {
                    RemoteOperation(rmt, tcId, ThinClientOperationType.WindowsSetAutoLogin, args);
                }
                return Json(new { result = "OK", JsonRequestBehavior.AllowGet });
            }
            catch (Exception ex)
            {
                Log.LogException(ex, Log.DebugLogging);
                return Json(new { result = "ERROR", message = ex.Message });
            }
        }

        public ActionResult WindowsUpdateAdminPassword(string tcId, string args)
        {
            try
            {
                using (RemotingPcClient rmt = GetRemotingClient(Session))
                {
                    RemoteOperation(rmt, tcId, ThinClientOperationType.WindowsAdminChangePW, args);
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
