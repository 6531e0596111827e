/*
 * Handles the web console's JSON actions for IP range scanning and editing, manager server session
 * setup, auto-naming import, logout and file uploads. Most actions open a RemotingPcClient for the
 * session with GetRemotingClient, call the manager server, and dispose the client when the using
 * block ends. SetMgrServer checks the server version and then stores client settings in session
 * state, including the SignalR connection ID that TransferFile later reads to push progress and
 * completion events to that browser. Uploads, whole or in chunks, are written to a per-session
 * temp folder made by CreateTempDir, checked by extension, and handed to TransferFile, which tries
 * three copy methods in turn.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using System.Diagnostics;
using System.Text.RegularExpressions;
using Microsoft.AspNet.SignalR;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using Brimelio.Manager.Client;
using Brimelio.Manager.Common;
using Brimelio.Manager.Console.Web.Hubs;
using Brimelio.Manager.Logging;
using Brimelio.Manager.Toolkit;


namespace Brimelio.Manager.Console.Web.Controllers
{

    public partial class BrimelioMgrController : Controller
    {

        ////////////////////////////////////////////////////////////////////////////////////////
        //Scan All IP Ranges
        ////////////////////////////////////////////////////////////////////////////////////////
        public ActionResult ScanIpRanges()
        {
            // Asks the manager server to run thin client discovery and returns OK once
            // ThinClient_Discovery returns. Any exception, including one raised while opening the
            // remoting client, is logged and reported as ERROR with its message.
            try
            {
                Log.LogDebug("Scanning All IP Ranges...");
                using (RemotingPcClient rmt = GetRemotingClient(Session))
                {
                    rmt.ThinClient_Discovery();
                }

                return Json(new { Result = "OK", JsonRequestBehavior.AllowGet });
            }
            catch (Exception ex)
            {
                Log.LogException(ex, Log.DebugLogging);
                return Json(new { Result = "ERROR", ex.Message });
            }
        }

        ////////////////////////////////////////////////////////////////////////////////////////
        //Scan Selected IP Ranges
        ////////////////////////////////////////////////////////////////////////////////////////
        public ActionResult ScanSelectedIpRanges(List<string> ipRangeString)
        {
            try
            {
                using (RemotingPcClient rmt = GetRemotingClient(Session))
                {
                    List<IpRange> ipRanges = new List<IpRange>();

                    // Every range string is parsed before IPRange_Scan is called, so one malformed
                    // entry makes IpRange.Parse throw and no scan is sent. A null list fails at
                    // this foreach and is reported as ERROR in the same way.
                    foreach (string ipRange in ipRangeString)
                    {
                        ipRanges.Add(IpRange.Parse(ipRange));
                    }

                    Log.LogDebug("Scanning " + ipRanges.Count + " IP Range(s)");
                    rmt.IPRange_Scan(ipRanges.ToArray());
                }

                return Json(new { Result = "OK", JsonRequestBehavior.AllowGet });
            }
            catch (Exception ex)
            {
                Log.LogException(ex, Log.DebugLogging);
                return Json(new { Result = "ERROR", ex.Message });
            }
        }


        ////////////////////////////////////////////////////////////////////////////////////////
        //Set Mgr Server Session Information
        ////////////////////////////////////////////////////////////////////////////////////////
        public ActionResult SetMgrServer(UserSettings userSettings)
        {
            // Validates the connected manager server and then records the client's settings in
            // session state. The endSession flag in the JSON tells the client whether the failure
            // means the session is gone (true, when the version cannot be read) or only that the
            // server is incompatible (false).
            try
            {
                using (RemotingPcClient rmt = GetRemotingClient(Session))
                {

                    //Test the players mgr version.
                    Version playerMgrVersion = null;
                    // Any exception from the version probe is logged and turned into a null
                    // version. That failure is then handled by the null check below rather than by
                    // the outer catch, so the client receives endSession set to true.
                    try
                    {
                        playerMgrVersion = rmt.GetRemotingVersion();
                    }
                    catch (Exception ex)
                    {
                        Log.LogException(ex, true);
                        playerMgrVersion = null;
                    }

                    //Return an error if the mgr version could not be retrieved.
                    if (playerMgrVersion == null)
                    {
                        string errMsg = "Failed to get the current Manager Server Version, the user session has timed out.";
                        Log.LogError(errMsg);
                        return Json(new { Result = "ERROR", Message = errMsg, endSession = true });
                    }
                    else
                    {
                        Log.LogDebug("Connected Manager Server Version: " + playerMgrVersion.ToString());
                    }

                    //Check if the manager version is lower than the version required by the Web Console
                    if (MinMgrServerVersion > playerMgrVersion)
                    {
                        // Version comparison goes component by component. For example, a required
                        // 5.2 against a connected 5.1.9 makes MinMgrServerVersion the greater, so
                        // this error is returned and no session variables are set.
                        string errMsg = "This Web Console version is not compatible with the connected Manager Server.\n\r" +
                                        "Required Manager Server Version: " + MinMgrServerVersion.ToString() + ", Connected Manager Server Version: " + playerMgrVersion.ToString();
                        Log.LogError(errMsg);
                        return Json(new { Result = "ERROR", Message = errMsg, endSession = false });
                    }

                    //Need to set this at the beginning so any other function can behave correctly
                    bool setSuccess = true;
                    // SetSessionVars is called here as a plain method and its JsonResult is
                    // discarded. It catches its own exceptions, so a failure inside it is only
                    // logged and this action still returns OK.
                    SetSessionVars(userSettings);
                    Log.LogDebug(@"Setting telveNia Web Console variables for, User: {0} / IP: {1} / Session ID: {2}", Session["Username"], Session["IPAddress"], Session["SessionId"]);

                    if (setSuccess)
                    {
                        return Json(new { Result = "OK", Message = "OK", JsonRequestBehavior.AllowGet, endSession = false });
                    }
                    else
                    {
                        return Json(new { Result = "OK", Message = "ERROR", JsonRequestBehavior.AllowGet, endSession = false });
                    }
                }
            }
            catch (Exception ex)
            {
                Log.LogException(ex, Log.DebugLogging);
                return Json(new { Result = "ERROR", ex.Message });
            }
        }

        ////////////////////////////////////////////////////////////////////////////////////////
        //Set Session Variables
        ////////////////////////////////////////////////////////////////////////////////////////
        public ActionResult SetSessionVars(UserSettings userSettings)
        {
            try
            {
                // Copies three client settings into session state. These values are read by other
                // actions after SetMgrServer has run.
                Session["RecoveryMode"] = userSettings.RecoveryMode;

                // Store the connection ID from the client
                // Use the value passed from the client as the authoritative source
                var signalRId = userSettings.SignalR?.Id;
                Log.LogDebug($"Setting SignalR ID in session: '{signalRId}' (IsConnected: {userSettings.SignalR?.IsConnected})");
                // If the client sent no SignalR object, the null-conditional yields null and a
                // null ID is stored. With a null ID, TransferFile sends no progress or completion
                // messages for this session and only logs that the ID is missing.
                Session["SignalRId"] = signalRId;

                Session["TimerInterval"] = userSettings.RefreshInt;

                return Json(new { Result = "OK", JsonRequestBehavior.AllowGet });
            }
            catch (Exception ex)
            {
                Log.LogException(ex, Log.DebugLogging);
                return Json(new { Result = "ERROR", ex.Message });
            }
        }


        ////////////////////////////////////////////////////////////////////////////////////////
        //Update IP Range
        ////////////////////////////////////////////////////////////////////////////////////////
        public ActionResult UpdateIpRange(string oldRangeString = "", string newRangeString = "", bool enabled = false)
        {
            try
            {
                using (RemotingPcClient rmt = GetRemotingClient(Session))
                {
                    // The old range identifies the entry to replace and the new range is its
                    // replacement. Both are parsed before any server call, so a bad string in
                    // either one leaves the server unchanged and the action returns ERROR.
                    IpRange oldRange = IpRange.Parse(oldRangeString);
                    IpRange newRange = IpRange.Parse(newRangeString);
                    // The enabled flag from the request overrides whatever Enabled value parsing
                    // produced for the new range.
                    newRange.Enabled = enabled;

                    Log.LogDebug("Updating IP Range: " + newRangeString);
                    rmt.IPRange_Update(oldRange, newRange);
                }
                return Json(new { Result = "OK", JsonRequestBehavior.AllowGet });
            }
            catch (Exception ex)
            {
                Log.LogException(ex, Log.DebugLogging);
                return Json(new { Result = "ERROR", ex.Message });
            }
        }

        ////////////////////////////////////////////////////////////////////////////////////////
        //Mgr logout using browser closed detection
        ////////////////////////////////////////////////////////////////////////////////////////
        [HttpPost]
        public ActionResult Logout()
        {
            try
            {
                // EndSession runs before the session is cleared, so it still sees the session's
                // values. Clear then empties the session state, and Abandon ends the session once
                // this request completes.
                if (Session != null)
                {
                    Log.LogDebug(@"Recieved request to logout via browser close detection: {0} / IP: {1} / Session ID: {2}", Session["Username"], Session["IPAddress"], Session["SessionId"]);
                    EndSession(Session);

                    Session.Clear();
                    Session.Abandon();
                    Log.LogDebug(@"User logged out via browser close detection: {0} / IP: {1} / Session ID: {2}", Session["Username"], Session["IPAddress"], Session["SessionId"]);
                }

                return Json(new { Result = "OK" });
            }
            catch (Exception ex)
            {
                Log.LogException(ex, Log.DebugLogging);
                return Json(new { Result = "ERROR", ex.Message });
            }
        }

        ////////////////////////////////////////////////////////////////////////////////////////
        //Import
        ////////////////////////////////////////////////////////////////////////////////////////

        public ActionResult AutoNamingImport(string nameTextString)
        {
            try
            {
                using (RemotingPcClient rmt = GetRemotingClient(Session))
                {
                    string domain = "";
                    string username = "";
                    string password = "";
                    string ou = "";
                    bool showWarning = false;

                    // Entries are split on CRLF only, so text that uses bare LF line endings
                    // arrives as a single entry. A trailing CRLF produces an empty final element,
                    // which the check inside the loop skips.
                    string[] autonamingSettings = Regex.Split(nameTextString, "\r\n");

                    Log.LogDebug("Importing " + autonamingSettings.Length + " Auto Naming Ranges...");
                    // The server's default domain-join credentials are fetched once, through ref
                    // parameters, before the loop. They are used only to decide whether to warn
                    // and are never written into the imported entries.
                    rmt.AutoNaming_RetrieveDACredentials(ref domain, ref username, ref password, ref ou);

                    foreach (var eachSetting in autonamingSettings)
                    {
                        if (!string.IsNullOrEmpty(eachSetting) || eachSetting != "")
                        {
                            AutoNamingSettings autoNamediff = null;

                            // Lines that TryParse rejects are skipped without any error. The
                            // response can therefore be OK even when no entry was imported.
                            if (AutoNamingSettings.TryParse(eachSetting, out autoNamediff))
                            {
                                // A warning is raised only when an entry asks to join a domain,
                                // lacks at least one of its own domain, username or password, and
                                // the server defaults are also missing one of them. The entry is
                                // added to the server in either case.
                                if (autoNamediff.JoinDomain && (string.IsNullOrEmpty(autoNamediff.DomainName) || string.IsNullOrEmpty(autoNamediff.Username) || string.IsNullOrEmpty(autoNamediff.Password)))
                                {
                                    if (string.IsNullOrEmpty(domain) || string.IsNullOrEmpty(username) || string.IsNullOrEmpty(password))
                                    {
                                        showWarning = true;
                                    }
                                }

                                rmt.AutoNaming_AddSettings(autoNamediff);
                            }
                        }
                    }

                    if (showWarning)
                    {
                        // The warning is returned only after every parsed entry has been added, so
                        // WARNING still means the import ran.
                        return Json(new { Result = "WARNING", Message = "Some of the AutoNaming entries to be imported indicate the client should be joined to a domain, but no domain credentials have been specified.\r\n\r\nPlease configure the default values to use for joining Windows thin clients to a domain." });
                    }

                    return Json(new { Result = "OK", JsonRequestBehavior.AllowGet });
                }
            }
            catch (Exception ex)
            {
                Log.LogException(ex, Log.DebugLogging);
                return Json(new { Result = "ERROR", ex.Message });
            }
        }


        ////////////////////////////////////////////////////////////////////////////////////////
        //Helpers for File Uploads
        ////////////////////////////////////////////////////////////////////////////////////////

        protected void CreateTempDir()
        {
            // Builds a per-session folder under the system temp path, named by the session's
            // SessionId. It stores the path in the g_tempFolderPath field and in session state,
            // and the upload actions call it before reading that field. A missing SessionId makes
            // Path.Combine throw, and the error is rethrown as a general exception that carries
            // the original text. With no session, nothing is set and the field keeps its earlier
            // value.
            try
            {
                // Create the temporary directory if it does not already exists
                if (Session != null)
                {
                    g_tempFolderPath = Path.Combine(Path.GetTempPath(), Session["SessionId"] as string);
                    if (!Directory.Exists(g_tempFolderPath))
                    {
                        Log.LogDebug("Creating User Temp Directory: " + g_tempFolderPath);
                        Directory.CreateDirectory(g_tempFolderPath);
                    }
                    Session["TempFilePath"] = g_tempFolderPath;

                }

            }
            catch (Exception ex)
            {
                Log.LogException(ex, Log.DebugLogging);

                throw new Exception("Could not create the temporary directory. Error\r\n" + ex?.ToString());
            }
        }
        /// <summary>
        /// Deletes a path through the manager server's share access. A null, empty or whitespace
        /// path is rejected before any remoting client is opened.
        /// </summary>
        public ActionResult DeleteFileFromImageStore(string filePath)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(filePath))
                    return Json(new { Result = "ERROR", Message = "File path not specified." });

                using (RemotingPcClient rmt = GetRemotingClient(Session))
                {
                    rmt.Share_DeletePath(filePath);
                }

                return Json(new { Result = "OK", JsonRequestBehavior.AllowGet });
            }
            catch (Exception ex)
            {
                Log.LogException(ex, Log.DebugLogging);
                return Json(new { Result = "ERROR", ex.Message });
            }
        }
        /// <summary>
        /// Copies filePath to destinationPath, trying up to three methods in order and stopping at
        /// the first that succeeds. The first is a plain copy under the web process's own account.
        /// The second is a copy made while impersonating the share user, whose credentials come
        /// from the server. The third is an upload through remoting. Status text goes to the
        /// browser whose SignalR ID is stored in the session; the method ends by sending
        /// uploadComplete and throws if all three methods failed. With no session it does nothing.
        /// </summary>
        protected void TransferFile(RemotingPcClient rmt, string filePath, string destinationPath, string statusText = "")
        {
            if (Session != null)
            {

                bool hasFailed = false;
                // result holds the text for the next progress push. Each fallback stage sends the
                // previous stage's failure text; for example, a failed plain copy makes the second
                // stage report the local-failure message.
                var result = "Using IIS system account...";
                var connectionId = Session["SignalRId"] as string;

                try
                {

                    if (!string.IsNullOrEmpty(connectionId))
                    {
                        // Progress events go only to the one client connection stored in the
                        // session, not to every client of the hub.
                        var progressData = new { message = result, error = hasFailed };
                        GlobalHost.ConnectionManager.GetHubContext<BrimelioWebHub>().Clients.Client(connectionId).progressbar(progressData);
                    }
                    else
                    {
                        Log.LogDebug($"SignalR ID is null/empty in TransferFile. Session ID: {Session["SessionId"]}, User: {Session["Username"]}");
                    }

                    // Try to perform file copy using windows IIS account.
                    try
                    {
                        // File.Copy without overwrite throws when the target already exists, so
                        // any existing target is deleted first. An error from either the delete or
                        // the copy moves the transfer on to impersonation.
                        if (System.IO.File.Exists(destinationPath))
                        {
                            System.IO.File.Delete(destinationPath);
                        }

                        System.IO.File.Copy(filePath, destinationPath);
                        result = "Transferred file successfully";
                    }
                    catch (Exception)
                    {
                        hasFailed = true;
                        result = "Local transfer failed, using user impersonation...";
                    }

                    //If the file copy using the IIS account failed, try to copy file
                    //by impersonating the share user
                    if (hasFailed)
                    {
                        try
                        {
                            // hasFailed is reset before the push, so progress messages from the
                            // fallback stages carry error set to false while their text reports
                            // the earlier failure.
                            hasFailed = false;

                            if (!string.IsNullOrEmpty(connectionId))
                            {
                                var progressData = new { message = result, error = hasFailed };
                                GlobalHost.ConnectionManager.GetHubContext<BrimelioWebHub>().Clients.Client(connectionId).progressbar(progressData);
                            }

                            // The impersonation object is disposed when its using block ends. The
                            // existence check and delete go through the remoting client, while the
                            // copy is a local File.Copy made after NetImpersonate returns true. A
                            // false return is turned into an exception so that the remoting
                            // fallback runs.
                            using (WinImpersonation imp = new WinImpersonation(rmt.Share_GetUsername(), rmt.Share_GetPassword()))
                            {
                                if (imp.NetImpersonate())
                                {
                                    if (rmt.Share_FileExists(destinationPath))
                                    {
                                        rmt.Share_DeletePath(destinationPath);
                                    }
                                    System.IO.File.Copy(filePath, destinationPath);
                                    result = "Transferred file successfully";
                                }
                                else
                                {
                                    throw new Exception("Failed to impersonate the user.");
                                }
                            }
                        }
                        catch (Exception)
                        {
                            hasFailed = true;
                            result = "User impersonation failed, using .NET remoting. This could take several minutes or longer to complete.";
                        }
                    }

                    //If the file copy failed, try to copy the file using .net remoting
                    if (hasFailed)
                    {
                        try
                        {
                            hasFailed = false;

                            if (!string.IsNullOrEmpty(connectionId))
                            {
                                var progressData = new { message = result, error = hasFailed };
                                GlobalHost.ConnectionManager.GetHubContext<BrimelioWebHub>().Clients.Client(connectionId).progressbar(progressData);
                            }

                            // Last fallback: the remoting client deletes any existing target and
                            // then uploads the file itself. The status message sent before this
                            // stage warns the user that it can take minutes.
                            if (rmt.Share_FileExists(destinationPath))
                            {
                                rmt.Share_DeletePath(destinationPath);
                            }
                            rmt.Share_UploadFile(filePath, destinationPath);
                            result = "Transferred file successfully";
                        }
                        catch (Exception)
                        {
                            hasFailed = true;
                            result = "File transfered failed.";
                        }
                    }

                    //Send transfer complete event.                    
                    if (!string.IsNullOrEmpty(connectionId))
                    {
                        // If all three stages failed, the exception thrown next sends control to
                        // the catch block, which sends a second uploadComplete, this time with
                        // isError set to true.
                        GlobalHost.ConnectionManager.GetHubContext<BrimelioWebHub>().Clients.Client(connectionId).uploadComplete(new { isError = false });
                    }

                    //If the transfer failed using all three methods, throw an exception
                    if (hasFailed)
                    {
                        throw new Exception(string.Format("Failed to transfer the file from {0} to {1}.", filePath, destinationPath));
                    }
                }
                catch (Exception ex)
                {
                    // The error is logged, pushed to the browser along with the exception object,
                    // and rethrown, so the calling upload action returns its own ERROR response.
                    Log.LogException(ex, Log.DebugLogging);
                    if (!string.IsNullOrEmpty(connectionId))
                    {
                        GlobalHost.ConnectionManager.GetHubContext<BrimelioWebHub>().Clients.Client(connectionId).uploadComplete(new { isError = true, message = ex });
                    }
                    throw;
                }
            }
        }
        /// <summary>
        /// Removes the session's temp folder by deleting its top-level files and then the folder.
        /// Directory.Delete is non-recursive here, so a subfolder inside makes it throw and the
        /// action returns ERROR. The path is rebuilt from SessionId rather than read from
        /// g_tempFolderPath.
        /// </summary>
        public ActionResult DeleteTempDir()
        {
            try
            {
                if (Session != null)
                {
                    var tempFolderPath = Path.Combine(Path.GetTempPath(), Session["SessionId"] as string);
                    if (Directory.Exists(tempFolderPath))
                    {
                        string[] files = Directory.GetFiles(tempFolderPath);
                        foreach (string file in files)
                        {
                            System.IO.File.Delete(file);
                        }
                        Directory.Delete(tempFolderPath);
                    }
                }

                return Json(new { Result = "OK", JsonRequestBehavior.AllowGet });
            }
            catch (Exception ex)
            {
                Log.LogException(ex, Log.DebugLogging);
                return Json(new { Result = "ERROR", ex.Message });
            }
        }
        /////////////////////////////////////////////////////////////////////////////////////
        //Upload Files
        /////////////////////////////////////////////////////////////////////////////////////
        [HttpPost]
        public ActionResult UploadFile()
        {
            // Handles a multipart post that holds one or more whole files. Each file is saved to
            // the session temp folder under its bare name, checked by extension, and sent by
            // TransferFile to the destFolder form value. The first failure stops the loop and
            // returns ERROR, and files already transferred stay where they are.
            string destPath = "";
            string statusText = "";
            string tempFilePath = "";
            // Extensions allowed in addition to the archive types and the product check below.
            // Matching uses EndsWith on the lowercased path, so a name such as setup.EXE passes as
            // .exe.
            string[] validZiGFile = { ".bat", ".cab", ".csv", ".exe", ".msi", ".msu", ".ps1", ".reg", ".vbs", ".txt", ".tzu", ".svg", ".jpg", ".jpeg", ".png", ".gif", ".bmp" };

            try
            {
                Log.LogDebug(@"Uploading file from: User: {0} / IP: {1} / Session ID: {2}.", Session["Username"], Session["IPAddress"], Session["SessionId"]);
                using (RemotingPcClient rmt = GetRemotingClient(Session))
                {
                    // CreateTempDir must run before g_tempFolderPath is read to build the temp
                    // path below.
                    CreateTempDir();
                    if (Request.Files.Count < 1)
                        throw new Exception("Upload File not found");

                    for (int i = 0; i < Request.Files.Count; i++)
                    {

                        //Retrieve the request forms
                        foreach (string key in Request.Form.AllKeys)
                        {
                            if (key == "destFolder")
                                destPath = Request.Form[key];

                            if (key == "statusText")
                                statusText = Request.Form[key];
                        }

                        HttpPostedFileBase hpf = Request.Files[i];
                        if (hpf == null)
                            throw new Exception("Upload File not found");

                        // Path.GetFileName keeps only the last segment of the client-supplied
                        // name, for example dir\doc.txt becomes doc.txt, so the saved file stays
                        // inside the session folder.
                        tempFilePath = Path.Combine(g_tempFolderPath, Path.GetFileName(Request.Files[i].FileName));
                        Log.LogWarning(@"filePath: " + tempFilePath + ", statusText: " + statusText + ", destFolder: " + destPath);
                        Log.LogDebug("Transfering files to: " + tempFilePath);

                        hpf.SaveAs(tempFilePath);

                        //Upload
                        FileVersionInfo versionInfo = FileVersionInfo.GetVersionInfo(tempFilePath);
                        if (versionInfo != null)
                        {
                            string fileName = versionInfo.FileName.ToLower();
                            if (!String.IsNullOrEmpty(fileName))
                            {
                                // Every accepted branch calls TransferFile the same way, so this
                                // chain acts as an allow list. A file must end in .tar, .tar.gz,
                                // .zip or .tzupg, or match the list above, or an exception is
                                // thrown.
                                if (fileName.EndsWith(".tar"))
                                {
                                    TransferFile(rmt, tempFilePath, destPath, statusText);
                                }
                                else if (fileName.EndsWith(".tar.gz"))
                                {
                                    TransferFile(rmt, tempFilePath, destPath, statusText);
                                }
                                else if (fileName.EndsWith(".zip"))
                                {
                                    TransferFile(rmt, tempFilePath, destPath, statusText);
                                }
                                else if (fileName.EndsWith(".tzupg"))
                                {
                                    TransferFile(rmt, tempFilePath, destPath, statusText);
                                }
                                else if (fileName.EndsWith(".exe") && (versionInfo.ProductName == "telveNia XTC Agent"))
                                {
                                    TransferFile(rmt, tempFilePath, destPath, statusText);
                                }
                                else if (validZiGFile.Any(x => fileName.EndsWith(x)))
                                {
                                    Log.LogWarning("calling transfer file with: {0} {1} {2}", tempFilePath, destPath, statusText);
                                    TransferFile(rmt, tempFilePath, destPath, statusText);
                                }
                                else
                                {
                                    throw new Exception("Invalid file type.");
                                }
                            }
                            else
                            {
                                throw new Exception("Could not access the file data.");
                            }
                        }
                        else
                        {
                            throw new Exception("Could not access the file data.");
                        }

                        Log.LogDebug("Successfully transfered files from: " + tempFilePath + " to " + destPath);

                        //Reset the form values for the next file
                        destPath = "";
                        statusText = "";

                    }

                    Log.LogDebug("Successfully uploaded and transfered " + Request.Files.Count + " files");
                }
                return Json(new { Result = "OK", JsonRequestBehavior.AllowGet });
            }
            catch (Exception ex)
            {
                Log.LogException(ex, Log.DebugLogging);
                return Json(new { Result = "ERROR", ex.Message });
            }
        }

        /// <summary>
        /// Receives one piece of a file per request and writes it to a temp file named by fileName.
        /// The client must send the pieces in order starting at chunkIndex 0, because index 0
        /// truncates the file and every other index appends to it. When chunkIndex equals
        /// totalChunks - 1, the assembled file is checked and transferred as in UploadFile, and
        /// isComplete in the reply tells the client that this step ran. For example, with
        /// totalChunks 3, indices 0 and 1 only write, while index 2 writes and then transfers.
        /// </summary>
        [HttpPost]
        public ActionResult UploadFileChunk()
        {
            string[] validZiGFile = { ".bat", ".cab", ".csv", ".exe", ".msi", ".msu", ".ps1", ".reg", ".vbs", ".txt", ".tzu", ".svg", ".jpg", ".jpeg", ".png", ".gif", ".bmp" };
            // The start time is taken before anything else so that the logged processing time
            // covers the whole request, including the error path.
            DateTime requestStart = DateTime.Now;

            try
            {



                Log.LogDebug(@"UploadFileChunk started at {0:HH:mm:ss.fff} - User: {1} / IP: {2} / Session ID: {3}.",
                    requestStart, Session["Username"], Session["IPAddress"], Session["SessionId"]);

                using (RemotingPcClient rmt = GetRemotingClient(Session))
                {
                    // Get chunk metadata
                    string fileName = Request.Form["fileName"];
                    string destPath = Request.Form["destFolder"];
                    string statusText = Request.Form["statusText"];
                    // int.Parse throws on a missing or non-numeric value. That exception ends in
                    // the catch block, which replies ERROR with success set to false.
                    int chunkIndex = int.Parse(Request.Form["chunkIndex"]);
                    int totalChunks = int.Parse(Request.Form["totalChunks"]);
                    string fileId = Request.Form["fileId"];


                    // Only the last path segment of the client's name is kept, so the temp file
                    // stays inside the session folder.
                    fileName = Path.GetFileName(fileName);

                    CreateTempDir();
                    string tempFilePath = Path.Combine(g_tempFolderPath, fileName);

                    // Log file info on first chunk
                    if (chunkIndex == 0)
                    {
                        Log.LogWarning(@"filePath: " + tempFilePath + ", statusText: " + statusText + ", destFolder: " + destPath);
                        Log.LogDebug("Transfering files to: " + tempFilePath);
                    }

                    // Get the chunk data
                    HttpPostedFileBase chunk = Request.Files["chunk"];

                    if (chunk == null)
                    {
                        // A missing chunk part is reported without throwing, and the temp file is
                        // left as it was.
                        return Json(new { Result = "ERROR", success = false, message = "No chunk received." });
                    }

                    // Save chunk to temp file 
                    using (var stream = new FileStream(tempFilePath, chunkIndex == 0 ? FileMode.Create : FileMode.Append, FileAccess.Write))
                    {
                        // The stream is closed at the end of this using block, before the version
                        // check below opens the same file.
                        chunk.InputStream.CopyTo(stream);
                    }
                    

                    // Example: with totalChunks 4, index 3 is the last. A chunkIndex beyond that
                    // range never counts as last, so its data is appended but no transfer takes
                    // place.
                    bool isLastChunk = chunkIndex == totalChunks - 1;

                    // If all chunks are uploaded, process the complete file
                    if (isLastChunk)
                    {

                        
                        // The same extension allow list as in UploadFile, applied to the
                        // lowercased full path of the assembled temp file.
                        FileVersionInfo versionInfo = FileVersionInfo.GetVersionInfo(tempFilePath);
                        if (versionInfo != null)
                        {
                            string name = versionInfo.FileName.ToLower();
                            if (!String.IsNullOrEmpty(name))
                            {
                                if (name.EndsWith(".tar"))
                                {
                                    TransferFile(rmt, tempFilePath, destPath, statusText);
                                }
                                else if (name.EndsWith(".tar.gz"))
                                {
                                    TransferFile(rmt, tempFilePath, destPath, statusText);
                                }
                                else if (name.EndsWith(".zip"))
                                {
                                    TransferFile(rmt, tempFilePath, destPath, statusText);
                                }
                                else if (name.EndsWith(".tzupg"))
                                {
                                    TransferFile(rmt, tempFilePath, destPath, statusText);
                                }
                                else if (name.EndsWith(".exe") && (versionInfo.ProductName == "telveNia XTC Agent"))
                                {
                                    TransferFile(rmt, tempFilePath, destPath, statusText);
                                }
                                else if (validZiGFile.Any(x => name.EndsWith(x)))
                                {
                                    Log.LogWarning("calling transfer file with: {0} {1} {2}", tempFilePath, destPath, statusText);
                                    TransferFile(rmt, tempFilePath, destPath, statusText);
                                }
                                else
                                {
                                    throw new Exception("Invalid file type.");
                                }
                            }
                            else
                            {
                                throw new Exception("Could not access the file data.");
                            }
                        }
                        else
                        {
                            throw new Exception("Could not access the file data.");
                        }

                        Log.LogDebug("Successfully transfered files from: " + tempFilePath + " to " + destPath);

                        destPath = "";
                        statusText = "";

                    }

                    DateTime requestEnd = DateTime.Now;
                    TimeSpan processingTime = requestEnd - requestStart;
                    // Chunk numbers are logged one-based, so index 0 of 5 appears as 1/5.
                    Log.LogDebug($"UploadFileChunk completed at {requestEnd:HH:mm:ss.fff} - Processing time: {processingTime.TotalMilliseconds}ms, Chunk: {chunkIndex + 1}/{totalChunks}");

                    return Json(new { Result = "OK", success = true, isComplete = isLastChunk, JsonRequestBehavior.AllowGet });
                }
            }
            catch (Exception ex)
            {

                DateTime requestEnd = DateTime.Now;
                TimeSpan processingTime = requestEnd - requestStart;
                Log.LogException(ex, Log.DebugLogging);
                // For error case
                Log.LogDebug($"UploadFileChunk failed at {requestEnd:HH:mm:ss.fff} - Processing time: {processingTime.TotalMilliseconds}ms");
                // This reply uses a lowercase message key together with success set to false,
                // matching the shape of the missing-chunk reply above rather than the Message key
                // used by the other actions.
                return Json(new { Result = "ERROR", success = false, message = ex.Message });
            }
        }
    }

}
