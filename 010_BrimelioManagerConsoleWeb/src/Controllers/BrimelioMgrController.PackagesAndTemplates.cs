/*
 * Handles the web console's requests for Windows update packages, configuration templates,
 * auto-naming entries, thin-client deletion and log bundles, and answers with a JSON object whose
 * Result is "OK" or "ERROR", or with a file. Actions that change server data open a remoting
 * client from the session for the call and dispose of it on every return path. Exports take two
 * requests. First an export action has the server write an archive under a short-GUID-prefixed
 * name, copies it into g_tempFolderPath under the plain name, and deletes the server copy. Then a
 * download action streams that temp file by the same name, so a download only finds a file after
 * the matching export has run. Request values that become path segments are checked first, mostly
 * by IsPlainFileName. Uploaded template archives are opened as gzip tar streams to pull out one
 * JSON entry.
 */
using System;
using System.Web.Mvc;
using Brimelio.Manager.Common;
using Brimelio.Manager.Logging;
using System.Collections.Generic;
using System.Web;
using System.Threading.Tasks;
using System.IO;
using ICSharpCode.SharpZipLib.Tar;
using ICSharpCode.SharpZipLib.GZip;
using System.Xml;
using Newtonsoft.Json.Linq;
using Brimelio.Manager.Client;
using Microsoft.AspNet.SignalR;

namespace Brimelio.Manager.Console.Web.Controllers
{
    public partial class BrimelioMgrController : Controller
    {
        // File Download
        [FileDownloadAttribute(cookieName: "fileDownload", cookiePath: "/")]
        public ActionResult WindowsUpdatePackageDownload(String packageName = "")
        {
            // The catch below only covers building the result. MVC reads the file later, when it
            // executes the FilePathResult after this method has returned.
            try
            {
                // The name must be a bare file name so the built path stays directly inside the
                // temp folder. For example, "pkg" gives "<temp>\pkg.tzu", the file that
                // WindowsUpdatePackageExport wrote. Names like "a\pkg" or "..\pkg" differ from
                // Path.GetFileName and fall through to the error reply.
                if (IsPlainFileName(packageName))
                    return File($"{g_tempFolderPath}\\{packageName}.tzu", "application/x-tar, application/x-gzip", $"{packageName}.tzu");

                // The default empty name and any name with path parts get a JSON error instead of
                // a file.
                return Json(new { Result = "ERROR", Message = "Template Id not valid" });
            }
            catch (Exception ex)
            {
                // The exception is logged and its text is returned to the browser as the message.
                Log.LogException(ex, Log.DebugLogging);
                return Json(new { Result = "ERROR", Message = ex.Message });
            }
        }

        public ActionResult WindowsUpdatePackageExport(String packageName = "")
        {

            try
            {
                // The using block disposes of the remoting client on each of the early returns
                // inside it as well as on exceptions.
                using (RemotingPcClient client = GetRemotingClient(Session))
                {
                    Log.LogDebug($"Exporting Windows Package: {packageName}...");
                    // packageName becomes part of both the server file name and the local temp
                    // path, so it is checked before the server is asked to do anything.
                    if (IsPlainFileName(packageName))
                    {
                        CreateTempDir();
                        // The short GUID prefix gives each export its own server-side file name.
                        // For package "pkg" the server writes "<guid>_pkg.tzu", while the local
                        // copy below is plain "pkg.tzu", which is the name
                        // WindowsUpdatePackageDownload looks for.
                        String exportFileName = $"{Toolkit.Utils.ShortGuid()}_{packageName}.tzu";

                        // The server builds the archive itself. A false return means nothing was
                        // written, so there is nothing to copy and the generation error is
                        // returned.
                        bool exportSuccess = client.WinClientUpdate_Export(packageName, exportFileName);

                        if (exportSuccess)
                        {
                            try
                            {
                                // The server wrote the archive into the WinUpdates folder under
                                // the share. The share's UNC path is turned into a local path by
                                // NetPath.GetLocalPath and then joined with that folder and the
                                // GUID-prefixed name.
                                String sourcePath = Path.Combine($"{Manager.Toolkit.NetPath.GetLocalPath(client.Share_GetUncPath())}\\WinUpdates", exportFileName);
                                String destinationPath = Path.Combine(g_tempFolderPath, packageName)+".tzu";

                                // The copy overwrites any earlier export of the same package name
                                // in the temp folder, because the prefix is dropped here. The last
                                // string is the progress text passed to TransferFile.
                                TransferFile(client, sourcePath, destinationPath, "Exporting Template...");
                                // The server copy is removed once the temp copy is in place, so
                                // only the plain-named temp file is left for the download request.
                                Boolean isDeleted = client.Share_DeletePath(sourcePath);


                                return Json(new { Result = "OK", JsonRequestBehavior.AllowGet });
                            }
                            catch (Exception ex)
                            {
                                // Copy or delete failures get a fixed message that points at the
                                // image store settings. The underlying exception text only goes to
                                // the log.
                                Log.LogException(ex, Log.DebugLogging);
                                return Json(new { Result = "ERROR", Message = "Failed to create a download file, please check the Image Store settings" });
                            }
                        }
                        else
                            return Json(new { Result = "ERROR", Message = "Failed to generate the template file" });
                    }
                    else
                        return Json(new { Result = "ERROR", Message = "Template name not specified" });
                }
            }
            catch (Exception ex)
            {
                // This outer catch covers failures while creating the client or calling the
                // export, and it returns the exception text.
                Log.LogException(ex, Log.DebugLogging);
                return Json(new { Result = "ERROR", Message = ex.Message });
            }
        }

        /// <summary>
        /// Updates an existing stored package. It can also replace its update file on the share and
        /// rename it, and it closes the browser's progress bar when done.
        /// </summary>
        public ActionResult WindowsUpdatePackageEdit(Brimelio.Manager.Common.WinClientUpdate.WinUpdate winUpdatePackage, String updateFileLocation, String newName)
        {
            // This stays false unless WinClientUpdate_Save returns true. Any exception before or
            // during the save leaves it false, so the reply carries errorMessage.
            Boolean putClientTaskRes = false;
            String errorMessage = "";

            try
            {
                using (RemotingPcClient client = GetRemotingClient(Session))
                {
                    // Assign blank string to null items
                    winUpdatePackage.UpdateFile = String.IsNullOrEmpty(winUpdatePackage.UpdateFile) ? "" : winUpdatePackage.UpdateFile;
                    // Null values become empty strings before the fields are copied onto the
                    // stored record below.
                    winUpdatePackage.CommandLine = String.IsNullOrEmpty(winUpdatePackage.CommandLine) ? "" : winUpdatePackage.CommandLine;
                    winUpdatePackage.DomainName = String.IsNullOrEmpty(winUpdatePackage.DomainName) ? "" : winUpdatePackage.DomainName;
                    winUpdatePackage.Username = String.IsNullOrEmpty(winUpdatePackage.Username) ? "" : winUpdatePackage.Username;
                    winUpdatePackage.Password = String.IsNullOrEmpty(winUpdatePackage.Password) ? "" : winUpdatePackage.Password;

                    // If we have update file (s) and the updatefile is changed
                    if (!String.IsNullOrWhiteSpace(winUpdatePackage.UpdateFile) && !String.IsNullOrWhiteSpace(updateFileLocation))
                    {
                        // Both names become folder and file segments under WinUpdates, so each
                        // must be a bare file name. If not, the exception skips the upload and the
                        // save, and its message becomes the error reply.
                        if (!IsPlainFileName(winUpdatePackage.Name) || !IsPlainFileName(winUpdatePackage.UpdateFile))
                            throw new Exception("Invalid Windows update package or file name");
                        // The target is the IP-based share path, then WinUpdates, then a folder
                        // per package. Package "p1" with file "setup.msi" gives
                        // "<ipshare>\WinUpdates\p1\setup.msi".
                        String uncPath = $"{client.Share_GetIpUncPath()}\\{"WinUpdates"}\\{winUpdatePackage.Name}";
                        String destinationPath = $"{uncPath}\\{winUpdatePackage.UpdateFile}";

                        // The per-package folder is created the first time a file is uploaded for
                        // that package.
                        if (!client.Share_DirectoryExists(uncPath))
                        {
                            client.Share_CreateDirectory(uncPath);
                        }

                        // The file is copied before the record is saved. If the save then fails,
                        // the new file is already on the share.
                        TransferFile(client, updateFileLocation, destinationPath, "Windows Package File Copy");
                    }

                    // The stored record is loaded by the posted Name, which is the name before any
                    // rename. The editable fields are copied onto it, and fields not listed here
                    // keep their stored values.
                    Brimelio.Manager.Common.WinClientUpdate.WinUpdate dbWinUpdatePackage = client.WinClientUpdate_Get(winUpdatePackage.Name);

                    dbWinUpdatePackage.CommandLine = winUpdatePackage.CommandLine;
                    dbWinUpdatePackage.CommitEWF = winUpdatePackage.CommitEWF;
                    dbWinUpdatePackage.CopyToTemp = winUpdatePackage.CopyToTemp;
                    dbWinUpdatePackage.DisableEWF = winUpdatePackage.DisableEWF;
                    dbWinUpdatePackage.DomainName = winUpdatePackage.DomainName;
                    dbWinUpdatePackage.EnableEWFAfter = winUpdatePackage.EnableEWFAfter;
                    dbWinUpdatePackage.ExecutionLevel = winUpdatePackage.ExecutionLevel;
                    dbWinUpdatePackage.FlushReboot = winUpdatePackage.FlushReboot;
                    dbWinUpdatePackage.Password = winUpdatePackage.Password;
                    dbWinUpdatePackage.RebootAfter = winUpdatePackage.RebootAfter;
                    dbWinUpdatePackage.UpdateFile = winUpdatePackage.UpdateFile;
                    dbWinUpdatePackage.Username = winUpdatePackage.Username;
                    dbWinUpdatePackage.WaitForExit = winUpdatePackage.WaitForExit;


                    // This will update the existing entry with the new data
                    putClientTaskRes = client.WinClientUpdate_Save(dbWinUpdatePackage);

                    // Rename if the Name has changed
                    if (dbWinUpdatePackage.Name != newName)
                    {
                        // The rename runs after the save, so the save still finds the record under
                        // its old name. If newName equals the stored name, no rename call is made.
                        client.WinClientUpdate_Rename(dbWinUpdatePackage, newName);
                    }

                    // Send the SignalR to progress bar
                    String signalRId = Session["SignalRId"] as String;
                    if (!String.IsNullOrEmpty(signalRId))
                    {
                        // The id stored in the session under "SignalRId" picks the one browser
                        // connection whose progress bar is closed. This runs whenever the code
                        // reaches it, whatever the save returned, and it is skipped when the
                        // session has no id.
                        GlobalHost.ConnectionManager.GetHubContext<Hubs.BrimelioWebHub>().Clients.Client(signalRId).closeProgressBar(false, "Complete");
                    }
                }
            }
            catch (Exception ex)
            {
                // Logging here keeps the exception out of the response body except for its
                // message.
                Log.LogException(ex, Log.DebugLogging);
                errorMessage = ex.Message;
            }

            // The reply depends only on the save result, not on the file copy or the rename.
            if (putClientTaskRes)
                return Json(new { Result = "OK", Message = "OK" });
            else
                return Json(new { Result = "ERROR", Message = errorMessage });
        }

        /// <summary>
        /// Imports a Windows update package that is already on the server, identified only by name.
        /// </summary>
        public ActionResult WindowUpdatePackageInstall(String updatePackageName = "")
        {
            try
            {
                // A blank name is rejected before any remoting client is created.
                if (String.IsNullOrWhiteSpace(updatePackageName))
                    return Json(new { Result = "ERROR", Message = "Template name not specified" });

                using (RemotingPcClient client = GetRemotingClient(Session))
                {
                    // The server does the import. A false result is returned as an error that
                    // refers the user to the syslog, because no further detail comes back.
                    bool importSuccess = client.WinClientUpdate_Import(updatePackageName);

                    if (importSuccess)
                        return Json(new { Result = "OK", JsonRequestBehavior.AllowGet });
                    else
                        return Json(new { Result = "ERROR", Message = "Failed to import the Windows update package, please see the syslog for futher information." });
                }
            }
            catch (Exception ex)
            {
                Log.LogException(ex, Log.DebugLogging);
                return Json(new { Result = "ERROR", Message = ex.Message});
            }
        }

        /// <summary>
        /// Creates a new package record, with the same file-upload step and progress-bar close as
        /// the edit action.
        /// </summary>
        public ActionResult WindowsUpdatePackageNew(Brimelio.Manager.Common.WinClientUpdate.WinUpdate winUpdatePackage, String updateFileLocation)
        {
            // This becomes true only when the save succeeds, and it alone decides between the OK
            // and error replies at the end.
            Boolean newClientTaskRes = false;
            String errorMessage = "";

            try
            {
                using (RemotingPcClient client = GetRemotingClient(Session))
                {
                    // Assign blank string to null items
                    winUpdatePackage.CommandLine = String.IsNullOrEmpty(winUpdatePackage.CommandLine) ? "" : winUpdatePackage.CommandLine;
                    // Null values become empty strings before the record is saved.
                    winUpdatePackage.DomainName = String.IsNullOrEmpty(winUpdatePackage.DomainName) ? "" : winUpdatePackage.DomainName;
                    winUpdatePackage.Username = String.IsNullOrEmpty(winUpdatePackage.Username) ? "" : winUpdatePackage.Username;
                    winUpdatePackage.Password = String.IsNullOrEmpty(winUpdatePackage.Password) ? "" : winUpdatePackage.Password;

                    // If we have update file (s)
                    if (!String.IsNullOrWhiteSpace(winUpdatePackage.UpdateFile) && !String.IsNullOrWhiteSpace(updateFileLocation))
                    {
                        // Same bare-name rule as in the edit action, because both names become
                        // path segments on the share.
                        if (!IsPlainFileName(winUpdatePackage.Name) || !IsPlainFileName(winUpdatePackage.UpdateFile))
                            throw new Exception("Invalid Windows update package or file name");
                        // Package "p1" with file "setup.msi" ends up at
                        // "<ipshare>\WinUpdates\p1\setup.msi".
                        String uncPath = $"{client.Share_GetIpUncPath()}\\{"WinUpdates"}\\{winUpdatePackage.Name}";
                        String destinationPath = $"{uncPath}\\{winUpdatePackage.UpdateFile}";

                        // The package folder is created if this is its first file.
                        if (!client.Share_DirectoryExists(uncPath))
                        {
                            client.Share_CreateDirectory(uncPath);
                        }

                        // The upload happens before the save, so a failed save leaves the copied
                        // file on the share.
                        TransferFile(client, updateFileLocation, destinationPath, "Windows Package File Copy");
                    }

                    // This will save a NEW one.
                    newClientTaskRes = client.WinClientUpdate_Save(winUpdatePackage);

                    // Send the SignalR to progress bar
                    String signalRId = Session["SignalRId"] as String;
                    // The progress bar is closed only when the session holds a SignalR connection
                    // id.
                    if (!String.IsNullOrEmpty(signalRId))
                    {
                        GlobalHost.ConnectionManager.GetHubContext<Hubs.BrimelioWebHub>().Clients.Client(signalRId).closeProgressBar(false, "Complete");
                    }
                }
            }
            catch (Exception ex)
            {
                Log.LogException(ex, Log.DebugLogging);
                errorMessage = ex.Message;
            }

            // The reply follows only the save result. Errors caught above leave this false and
            // return their message.
            if (newClientTaskRes)
                return Json(new { Result = "OK", Message = "OK" });
            else
                return Json(new { Result = "ERROR", Message = errorMessage });
        }

        /// <summary>
        /// Removes a stored Windows update package by name.
        /// </summary>
        public ActionResult WindowsUpdatePackageRemove(String winPackageName)
        {
            try
            {
                using (RemotingPcClient client = GetRemotingClient(Session))
                {
                    // A false result is turned into an exception, so it goes through the same
                    // log-and-reply path as any other failure.
                    Boolean removed = client.WinClientUpdate_Remove(winPackageName);
                    if (!removed)
                        throw new Exception("Failed to remove the Windows Update package.");

                    // The OK reply is reached only when the server confirmed the removal.
                    return Json(new { Result = "OK", JsonRequestBehavior.AllowGet });
                }
            }
            catch (Exception ex)
            {
                Log.LogException(ex, Log.DebugLogging);
                return Json(new { Result = "ERROR", Message = ex.Message });
            }
        }

        /// <summary>
        /// Deletes the folder of an XTC agent package from the image store.
        /// </summary>
        public ActionResult WindowsRemoveXTAPackage(string packageName)
        {
            try
            {
                // The name is used as a folder segment, so it must be a bare file name. This reply
                // also covers names that are blank, contain separators or consist only of dots.
                if(!IsPlainFileName(packageName))
                    return Json(new { Result = "ERROR", Message = "XTC Agent package name not specified" });

                using (RemotingPcClient client = GetRemotingClient(Session))
                {
                    // The image store information is fetched from the server through the remoting
                    // client.
                    var imgstore = client.Share_GetImageStoreInfo();

                    String uncImgStoreXtaPath = imgstore.FullName + "\\XtaPackages\\" + packageName;
                    // The path passed to the server starts with "\XtaPackages\" followed by the
                    // package name. For "agent1" this is "\XtaPackages\agent1".
                    var packageFolderDeleted = client.Share_DeletePath("\\XtaPackages\\" + packageName);                 

                    // The reply includes the server's boolean, so the page can tell whether the
                    // folder was actually deleted.
                    return Json(new
                    {
                        Result = "OK",
                        PackageFolderDeleted = packageFolderDeleted,
                        JsonRequestBehavior.AllowGet
                    });
                }
            }
            catch (Exception ex)
            {
                Log.LogException(ex, Log.DebugLogging);
                return Json(new { Result = "ERROR", Message = ex.Message });
            }
        }

        /// <summary>
        /// Adds one auto-naming entry built from the posted fields. Omitted fields default to empty
        /// strings and false.
        /// </summary>
        public ActionResult AddAutoNamingEntry(String DomainName = "", Boolean JoinDomain = false, String Mac = "", String NewName = "", String Password = "", String Username = "")
        {
            try
            {
                using (RemotingPcClient client = GetRemotingClient(Session))
                {
                    // The constructor takes the fields in its own order: MAC, new name, join flag,
                    // domain, user name, password.
                    AutoNamingSettings nameEntry = new AutoNamingSettings(Mac, NewName, JoinDomain, DomainName, Username, Password);
                    if (nameEntry != null)
                    {
                        // The entry is added by the server. Any exception it throws becomes an
                        // error reply, otherwise the reply is OK.
                        client.AutoNaming_AddSettings(nameEntry);
                    }
                }
                // This is reached after the client has been disposed of, once the add returned
                // without throwing.
                return Json(new { Result = "OK", JsonRequestBehavior.AllowGet });
            }
            catch (Exception ex)
            {
                Log.LogException(ex, Log.DebugLogging);
                return Json(new { Result = "ERROR", Message = ex.Message });
            }
        }

        /// <summary>
        /// Copies a configuration template under a new name on the server.
        /// </summary>
        public ActionResult CopyTemplate(String srcName, String destName)
        {
            try
            {
                // The validity check runs before the emptiness check but is only used after it. An
                // empty destName therefore gets the "cannot be empty" reply first.
                Boolean validFilename = Toolkit.Utils.IsValidFileName(destName);
                // Either name being blank or whitespace stops the request before a client is
                // created.
                if(String.IsNullOrWhiteSpace(srcName) || String.IsNullOrWhiteSpace(destName))
                    return Json(new { Result = "ERROR", Message = "The name cannot be empty" });

                using (RemotingPcClient client = GetRemotingClient(Session))
                {
                    // A destination name with invalid characters returns an error without asking
                    // the server to copy anything.
                    if(validFilename)
                        client.ClientCfg_CopyTemplate(srcName, destName);
                    else
                      return Json(new { Result = "ERROR", Message = "Invalid characters in name" });

                }
                // OK is returned only after the copy call returned without throwing.
                return Json(new { Result = "OK", JsonRequestBehavior.AllowGet });
            }
            catch (Exception ex)
            {
                Log.LogException(ex, Log.DebugLogging);
                return Json(new { Result = "ERROR", Message = ex.Message });
            }
        }

        /// <summary>
        /// Deletes thin clients by id and, when deleteConfig is set, also their configuration group
        /// and XML configuration.
        /// </summary>
        public ActionResult DeleteClient(List<String> tcIdList,  Boolean deleteConfig = false)
        {
            try
            {
                // A null or empty list is rejected before a client is created.
                if (tcIdList == null || tcIdList.Count == 0)
                {
                    return Json(new { Result = "ERROR", Message = "No thin clients specified for deletion." });
                }
                using (RemotingPcClient client = GetRemotingClient(Session))
                {
                    // Ids are handled one at a time. An exception stops the loop and returns an
                    // error, while deletions already done for earlier ids stay done.
                    foreach (String tcid in tcIdList)
                    {
                        // A blank id is skipped with a warning, and the remaining ids are still
                        // processed.
                        if (String.IsNullOrEmpty(tcid))
                        {
                            Logging.Log.LogWarning("DeleteClient: Skipping null or empty tcId");
                            continue;
                        }

                        client.ThinClient_Delete(tcid);

                        // Configuration cleanup is optional and runs per id, right after that thin
                        // client is deleted.
                        if(deleteConfig)
                        {
                            // An id greater than zero means a match was found. For example, group
                            // 5 with config 0 deletes only group 5.
                            int groupId = client.ConfigGroup_FindThinClientGroupId(tcid);
                            int configObjId = client.XMLConfig_GetConfigObjectId(tcid);

                            if (groupId > 0 || configObjId > 0)
                            {
                                if (groupId > 0)
                                {
                                    client.ConfigGroup_DeleteGroup(groupId);
                                }

                                if (configObjId > 0)
                                {
                                    // The XML configuration is deleted by thin-client id, not by
                                    // the object id found above.
                                    client.XMLConfig_DeleteConfig(tcid);
                                }
                            }
                        }    
                    }
                }
                // OK means the whole list was processed without an exception.
                return Json(new { Result = "OK", JsonRequestBehavior.AllowGet });
            }
            catch (Exception ex)
            {
                Log.LogException(ex, Log.DebugLogging);
                return Json(new { Result = "ERROR", Message = ex.Message });
            }
        }
        /// <summary>
        /// Deletes only the configuration group and XML configuration of each listed thin client.
        /// The thin-client records themselves are left in place.
        /// </summary>
        public ActionResult DeleteConfig(List<String> tcIdList)
        {
            try
            {
                using (RemotingPcClient client = GetRemotingClient(Session))
                {

                    // An exception for one id ends the loop with an error reply. Deletions already
                    // done for earlier ids remain.
                    foreach (String tcid in tcIdList)
                    {
                        // A value greater than zero marks an existing group or config. For
                        // example, group 0 with config 12 deletes only the XML configuration.
                        int groupId = client.ConfigGroup_FindThinClientGroupId(tcid);
                        int configObjId = client.XMLConfig_GetConfigObjectId(tcid);

                        if (groupId > 0 || configObjId > 0)
                        {
                            if (groupId > 0)
                            {
                                client.ConfigGroup_DeleteGroup(groupId);
                            }

                            if (configObjId > 0)
                            {
                                // The configuration is removed by thin-client id rather than by
                                // configObjId.
                                client.XMLConfig_DeleteConfig(tcid);
                            }
                        }
                    }
                
                }

                // OK is returned once every id has been handled without an exception.
                return Json(new { Result = "OK", JsonRequestBehavior.AllowGet });
            }
            catch (Exception ex)
            {
                Log.LogException(ex, Log.DebugLogging);
                return Json(new { Result = "ERROR", Message = ex.Message });
            }
        }

        /// <summary>
        /// Removes each listed thin client from the single group grpId.
        /// </summary>
        public ActionResult DeleteClientFromGroup(List<String> tcIdList, int grpId)
        {
            try
            {
                // A null or empty list is rejected before any remoting work.
                if (tcIdList == null || tcIdList.Count == 0)
                {
                    return Json(new { Result = "ERROR", Message = "No thin clients specified for removal from group." });
                }
                using (RemotingPcClient client = GetRemotingClient(Session))
                {
                    foreach (String tcid in tcIdList)
                    {
                        // Blank ids are skipped with a warning, so one bad entry does not stop the
                        // others.
                        if (String.IsNullOrEmpty(tcid))
                        {
                            Logging.Log.LogWarning("DeleteClientFromGroup: Skipping null or empty tcId");
                            continue;
                        }

                        // The same grpId is used for every id in the list.
                        client.ThinClient_DeleteFromGroup(tcid, grpId);
                    }
                }
                // OK means every non-blank id was passed to the server without an exception.
                return Json(new { Result = "OK", JsonRequestBehavior.AllowGet });
            }
            catch (Exception ex)
            {
                Log.LogException(ex, Log.DebugLogging);
                return Json(new { Result = "ERROR", Message = ex.Message });
            }
        }

        /// <summary>
        /// Deletes configuration templates by the Name of each posted item.
        /// </summary>
        public ActionResult DeleteTemplate(List<TemplateList> templateList)
        {
            try
            {
                using (RemotingPcClient client = GetRemotingClient(Session))
                {
                    // A null list deletes nothing and still returns OK.
                    if (templateList != null)
                    {
                        foreach (TemplateList template in templateList)
                        {
                            // Only the Name property of each posted item is used.
                            client.ClientCfg_DeleteTemplate(template.Name);
                        }
                    }
                }
                // An exception partway through the list leaves the earlier templates deleted and
                // returns an error.
                return Json(new { Result = "OK", JsonRequestBehavior.AllowGet });
            }
            catch (Exception ex)
            {
                Log.LogException(ex, Log.DebugLogging);
                return Json(new { Result = "ERROR", Message = ex.Message });
            }
        }

        // File Download
        [FileDownloadAttribute(cookieName: "fileDownload", cookiePath: "/")]
        public ActionResult DownloadTemplate(String templateName = "")
        {
            // This serves the temp copy that ExportTemplate or ExportXMLTemplate produced for the
            // same name.
            try
            {
                // The name must be a bare file name so the path stays directly in the temp folder.
                if (!IsPlainFileName(templateName))
                    return Json(new { Result = "ERROR", Message = "Template name not valid" });

                // For "tpl" this is "<temp>\tpl.tar.gz", the destination used by both template
                // export actions.
                String tarFilePath = Path.Combine(g_tempFolderPath, templateName + ".tar.gz");
                // Checking here gives a JSON error for a missing export, before MVC tries to read
                // the file.
                if (!System.IO.File.Exists(tarFilePath))
                {
                    return Json(new { Result = "ERROR", Message = "Export file not found" });
                }
                // The browser receives "<name>.tar.gz".
                return File(tarFilePath, "application/x-tar", $"{templateName}.tar.gz");
            }
            catch (Exception ex)
            {
                Log.LogException(ex, Log.DebugLogging);
                return Json(new { Result = "ERROR", Message = ex.Message });
            }
        }

        // File Download
        [FileDownloadAttribute(cookieName: "fileDownload", cookiePath: "/")]
        public ActionResult DownloadXMLTemplate(String templateName = "")
        {
            // Serves the archive written by ExportXMLTemplate, which uses the same path as
            // DownloadTemplate.
            try
            {
                // Unlike DownloadTemplate, this does not check that the file exists first. The
                // path is only tested for being a bare name.
                if (IsPlainFileName(templateName))
                    return File($"{g_tempFolderPath}\\{templateName}.tar.gz", "application/x-tar, application/x-gzip", $"{templateName}.tar.gz");

                // Blank or path-like names get the error reply.
                return Json(new { Result = "ERROR", Message = "Template Id not valid" });
            }
            catch (Exception ex)
            {
                Log.LogException(ex, Log.DebugLogging);
                return Json(new { Result = "ERROR", Message = ex.Message });
            }
        }

        // File Export
        public ActionResult ExportAutoNamingEntries()
        {
            // Builds a text file with one line per auto-naming entry and returns it as a CSV
            // download.
            try
            {
                using (RemotingPcClient client = GetRemotingClient(Session))
                {
                    // The list comes from the server, and the whole file is built in memory.
                    List<AutoNamingSettings> naming = client.AutoNaming_GetList();
                    System.Text.StringBuilder sb = new System.Text.StringBuilder();

                    // The text of each entry comes from its ToString. Null entries are skipped, so
                    // they leave no blank lines.
                    foreach (AutoNamingSettings autoNameEntry in naming)
                    {
                        if (autoNameEntry != null)
                        {
                            sb.Append(autoNameEntry.ToString());
                            sb.AppendLine();
                        }
                    }

                    // Encoding.UTF8.GetBytes emits no byte order mark, so the file starts directly
                    // with the first entry's text.
                    var stream = new System.IO.MemoryStream(System.Text.Encoding.UTF8.GetBytes(sb.ToString()));

                    // The memory stream is disposed of by the FileStreamResult after it is
                    // written. The remoting client closes earlier, because all data is already in
                    // memory.
                    return File(stream, "application/csv", "telveNia_AutoNameSettings.csv");
                }
            }
            catch (Exception ex)
            {
                // A failure reading the list returns JSON instead of a file.
                Log.LogException(ex, Log.DebugLogging);
                return Json(new { Result = "ERROR", Message = ex.Message });
            }
        }

        /// <summary>
        /// Has the server export a configuration template, then copies it into the temp folder for
        /// DownloadTemplate.
        /// </summary>
        public ActionResult ExportTemplate(String templateName = "")
        {
            try
            {
                // The name is logged before validation, so rejected names also show up in the
                // debug log.
                Log.LogDebug($"Exporting Template: {templateName}...");

                // templateName becomes both part of the server file name and the temp file name,
                // so it must be a bare name.
                if (!IsPlainFileName(templateName))
                    return Json(new { Result = "ERROR", Message = "Template name not specified" });

                using (RemotingPcClient client = GetRemotingClient(Session))
                {
                    CreateTempDir();
                    // The GUID prefix keeps server-side names distinct. "tpl" is written as
                    // "<guid>_tpl.tar.gz" and copied to "<temp>\tpl.tar.gz".
                    String exportFileName = $"{Toolkit.Utils.ShortGuid()}_{templateName}.tar.gz";

                    // A false return means the server wrote no archive.
                    bool exportSuccess = client.ClientCfg_ExportTemplate(templateName, exportFileName);

                    if (exportSuccess)
                    {
                        try
                        {
                            // Unlike the Windows package export, the archive is read from the
                            // share root itself, with no subfolder.
                            String sourcePath = Path.Combine(Manager.Toolkit.NetPath.GetLocalPath(client.Share_GetUncPath()), exportFileName);
                            String destinationPath = Path.Combine(g_tempFolderPath, templateName) + ".tar.gz";

                            // A later export of the same template name replaces the temp copy.
                            TransferFile(client, sourcePath, destinationPath, "Exporting Template...");
                            // The server copy is removed after the transfer, leaving only the temp
                            // copy.
                            Boolean isDeleted = client.Share_DeletePath(sourcePath);


                            return Json(new { Result = "OK", JsonRequestBehavior.AllowGet });
                        }
                        catch (Exception ex)
                        {
                            Log.LogException(ex, Log.DebugLogging);
                            // Copy and delete failures get a fixed hint about the image store
                            // settings. The details go only to the log.
                            return Json(new { Result = "ERROR", Message = "Failed to create a download file, please check the Image Store settings" });
                        }
                    }
                    else
                        return Json(new { Result = "ERROR", Message = "Failed to generate the template file" });
                }
            }
            catch (Exception ex)
            {
                // This covers client creation and the export call, and it returns the exception
                // text.
                Log.LogException(ex, Log.DebugLogging);
                return Json(new { Result = "ERROR", Message = ex.Message });
            }
        }

        /// <summary>
        /// Exports an XML template chosen by templateId, but names the local copy by templateName.
        /// DownloadXMLTemplate must therefore be called with the name, not the id.
        /// </summary>
        public ActionResult ExportXMLTemplate(String templateId, String templateName)
        {
            try
            {
                Log.LogDebug($"Exporting Template: {templateName}...");
                // One message covers both cases: a blank id and an unusable name.
                if (String.IsNullOrWhiteSpace(templateId) || !IsPlainFileName(templateName))
                    return Json(new { Result = "ERROR", Message = "Template Id not specified" });

                using (RemotingPcClient client = GetRemotingClient(Session))
                {
                    CreateTempDir();
                    // For name "tpl" the server file is "<guid>_tpl.tar.gz", and the local copy is
                    // "<temp>\tpl.tar.gz".
                    String exportFileName = $"{Toolkit.Utils.ShortGuid()}_{templateName}.tar.gz";

                    // The server selects the template by id. The GUID-prefixed file name only
                    // decides where it writes the archive.
                    bool exportSuccess = client.XMLConfig_ExportTemplate(templateId, exportFileName);

                    if (exportSuccess)
                    {
                        Log.LogDebug($"Manager Server export OK: {exportSuccess}");
                        try
                        {
                            // The archive is read from the share root, after converting the UNC
                            // path to a local path.
                            String sourcePath = Path.Combine(Manager.Toolkit.NetPath.GetLocalPath(client.Share_GetUncPath()), exportFileName);
                            String destinationPath = Path.Combine(g_tempFolderPath, templateName) + ".tar.gz";

                            // Any earlier temp copy with the same template name is replaced.
                            TransferFile(client, sourcePath, destinationPath, "Exporting Template...");
                            Boolean isDeleted = client.Share_DeletePath(sourcePath);


                            return Json(new { Result = "OK", JsonRequestBehavior.AllowGet });
                        }
                        catch (Exception ex)
                        {
                            Log.LogException(ex, Log.DebugLogging);
                            // The real cause is only in the log. The user sees the image store
                            // hint.
                            return Json(new { Result = "ERROR", Message = "Failed to create a download file, please check the Image Store settings" });
                        }
                    }
                    else
                        return Json(new { Result = "ERROR", Message = "Failed to generate the template file" });
                }
            }
            catch (Exception ex)
            {
                Log.LogException(ex, Log.DebugLogging);
                return Json(new { Result = "ERROR", Message = ex.Message });
            }
        }

        // File Download
        [FileDownloadAttribute(cookieName: "fileDownload", cookiePath: "/")]
        public async Task<ActionResult> DownloadLogBundle(String filePath = "", String fileName="")
        {
            // Streams a log bundle, but only once its size has stopped changing.
            try
            {
                // A blank path is rejected before any remoting client is created.
                if (String.IsNullOrWhiteSpace(filePath))
                    return Json(new { Result = "ERROR", Message = "File name not valid" });

                // Only a bundle in the image store is sent; any other path is reported as missing.
                using (RemotingPcClient rmt = GetRemotingClient(Session))
                    if (!IsPathInFolder(filePath, Manager.Toolkit.NetPath.GetLocalPath(rmt.Share_GetUncPath())))
                        return Json(new { Result = "ERROR", Message = "File not found" });

                // A path inside the image store that does not exist gets the same "File not found"
                // reply.
                if (!System.IO.File.Exists(filePath))
                    return Json(new { Result = "ERROR", Message = "File not found" });

                // The bundle may still be growing. This waits until repeated size readings match
                // before sending it.
                bool fileSizeStable = await IsFileSizeStable(filePath);
                if (fileSizeStable)
                {
                    // The download name is fileName plus ".tar.gz". An empty fileName gives just
                    // ".tar.gz".
                    return File(filePath, "application/x-gzip", fileName+".tar.gz");
                }
                else
                {
                    return Json(new { Result = "ERROR", Message = "File size not stable"});
                }
            }
            catch (Exception ex)
            {
                Log.LogException(ex, Log.DebugLogging);
                return Json(new { Result = "ERROR", Message = ex.Message });
            }
        }

        /// <summary>
        /// Samples the file length every IntervalMilliseconds and returns true after
        /// StableThreshold matching readings in a row. It returns only through that path or by an
        /// exception, such as the file being removed.
        /// </summary>
        private async Task<bool> IsFileSizeStable(string filePath)
        {
            // Starting at zero means a file that stays empty counts as unchanged from the first
            // reading.
            long previousSize = 0;
            int stableCount = 0;

            while (true)
            {
                // A new FileInfo is created on each pass, so each length is read fresh instead of
                // reusing an earlier snapshot.
                FileInfo fileInfo = new FileInfo(filePath);
                long currentSize = fileInfo.Length;

                if (currentSize == previousSize)
                {
                    // Example with a threshold of 2 and readings 100, 200, 200, 200: the first two
                    // reset the count, the third makes it 1, and the fourth makes it 2, which
                    // returns true.
                    stableCount++;
                    if (stableCount >= StableThreshold)
                    {
                        return true; // File size is stable
                    }
                }
                else
                {
                    // Any change restarts the count from the new size.
                    stableCount = 0;
                    previousSize = currentSize;
                }

                // The await frees the request thread between readings.
                await Task.Delay(IntervalMilliseconds);
            }
        }

        /// <summary>
        /// True only for a non-blank name with no directory part that is not made only of dots.
        /// </summary>
        private static Boolean IsPlainFileName(String name)
        {
            // "pkg.v2" passes. "a\b" fails because GetFileName returns "b". Both ".." and "..."
            // trim to an empty string and fail, and so do null and whitespace.
            return !String.IsNullOrWhiteSpace(name) && name == Path.GetFileName(name) && name.Trim('.').Length > 0;
        }
        //
        // Methods
        //
        [HttpPost]
        public ActionResult GetTemplateType(Boolean removeTempDir = true)
        {
            // Accepts an uploaded template archive and reports whether it holds an
            // XmlConfigObject.json entry, returning its JSON in compact form.
            try
            {
                String filename = "";
                String contents = "";
                Boolean hasXML = false;
                String parsedJSON = "";

                // The temp folder must exist before the upload can be saved into it.
                CreateTempDir();

                // A request without files is treated as an error and answered with the error JSON.
                if (Request.Files.Count < 1) {
                    throw new Exception("Upload File not found");
                }

                // Only the first uploaded file is looked at.
                var file = Request.Files[0];

                if (file == null) throw new Exception("Upload File not found");

                // Get the Upload file and extract it
                filename = Path.Combine(g_tempFolderPath, Path.GetFileName(file.FileName));
                // Path.GetFileName keeps only the last segment of the browser-sent name, so
                // "C:\x\a.tar.gz" is saved as "<temp>\a.tar.gz".
                file.SaveAs(filename);

                // The file is read through gzip and then tar decoding. An upload that is not a
                // gzip tar archive throws here and gets the error reply.
                using (Stream inStream = new FileStream(filename, FileMode.Open, FileAccess.Read))
                using (Stream gzipStream = new GZipInputStream(inStream))
                using (TarInputStream tarInStream = new TarInputStream(gzipStream))
                {
                    TarEntry tarEntry;
                    // Entries are read in order, and the scan stops at the first entry named
                    // exactly "XmlConfigObject.json". A file of that name inside a subfolder has a
                    // different entry name and is not matched.
                    while ((tarEntry = tarInStream.GetNextEntry()) != null)
                    {
                        // Only want to open the XmlConfigObject.json
                        if (tarEntry.Name == "XmlConfigObject.json")
                        {
                            hasXML = true;

                            using (var ms = new MemoryStream())
                            {
                                // The entry is copied into memory and the stream rewound, because
                                // the reader has to start at byte 0.
                                tarInStream.CopyEntryContents(ms);
                                ms.Position = 0;
                                contents = new StreamReader(ms).ReadToEnd();
                            }
                            break;
                        }
                    }
                }
                if(hasXML)
                {
                    // The JSON is parsed and written out again without indentation. For example, {
                    // "a" : 1 } becomes {"a":1}. Invalid JSON throws and yields the error reply.
                    parsedJSON = JObject.Parse(contents).ToString(Newtonsoft.Json.Formatting.None);
                }

                // With the default of true the temp folder is deleted after the check. With false,
                // the saved upload stays where it was written. An exception before this point
                // skips the deletion.
                if (removeTempDir)
                {
                    DeleteTempDir();
                }

                // HasXMLConfig is false and ParsedXML is empty when the archive has no such entry.
                return Json(new { Result = "OK", HasXMLConfig = hasXML, ParsedXML = parsedJSON, JsonRequestBehavior.AllowGet });
            }
            catch (Exception ex)
            {
                Log.LogException(ex, Log.DebugLogging);
                return Json(new { Result = "ERROR", Message = ex.Message });
            }
        }
    }
}
