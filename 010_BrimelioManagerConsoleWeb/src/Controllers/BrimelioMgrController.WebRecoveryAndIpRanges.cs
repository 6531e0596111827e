/*
 * Relays BIOS, update-package, post-image sysprep, recovery-client and IP-range commands from the
 * browser to the Manager service, and also serves session setup for connection settings,
 * navigation permissions, themes and user settings. Most actions open a remoting client from the
 * current Session through GetRemotingClient inside a using block, make one or more service calls,
 * and answer with JSON whose AlertMessage is "OK" or "ERROR". Failures are logged through
 * Log.LogException, and their message goes back as AlertMessageText instead of being thrown to the
 * caller. Session keys such as DirectoryUser, DirectoryPass, SignalRId and the permission lists
 * are only read here, so they must already be set when these actions run.
 */
using System;
using System.Net;
using System.IO;
using Newtonsoft.Json;
using System.Web;
using System.Web.Mvc;
using System.Web.Security;
using Brimelio.Manager.Toolkit;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Configuration;
using Brimelio.Manager.Console.Web.Hubs;
using Brimelio.Manager.Common;
using Brimelio.Manager.Client;
using System.Linq;
using System.Threading.Tasks;
using Brimelio.Manager.Settings;
using Brimelio.Manager.Logging;
using Brimelio.Manager.Sysprep;
using System.Net.NetworkInformation;
using static Brimelio.Manager.Console.Web.Controllers.BrimelioMgrController;
using Microsoft.AspNet.SignalR;
using ProcessorArchitecture = System.Reflection.ProcessorArchitecture;

namespace Brimelio.Manager.Console.Web.Controllers
{
    public partial class BrimelioMgrController : Controller
    {

        #region -- BIOS --

        /// <summary>
        /// Checks the inputs before opening a connection, so an empty selection or fewer than two
        /// args answers ERROR without touching the service. args is forwarded unchanged as the
        /// operation's arguments, and the error text expects the current password and the new one.
        /// A single client goes through RPC_BeginCall, whose operation id is checked. Several
        /// clients go through RPC_BeginMultiple, whose return is not inspected, so that path
        /// answers OK whenever the call does not throw.
        /// </summary>
        public ActionResult SetBiosPassword(List<string> tcIdList, string[] args)
        {
            try
            {
                if (tcIdList == null || tcIdList.Count == 0)
                    return Json(new { AlertMessage = "ERROR", AlertMessageText = "No clients selected." });

                if (args == null || args.Length < 2)
                    return Json(new { AlertMessage = "ERROR", AlertMessageText = "Current and new BIOS passwords are required." });

                using (var rpcc = GetRemotingClient(Session))
                {
                    // A null client, or one whose Running flag is false, ends the request here;
                    // the using block still disposes a non-null client.
                    if (rpcc == null || !rpcc.Running)
                        return Json(new { AlertMessage = "ERROR", AlertMessageText = "Not connected to Manager service." });

                    if (tcIdList.Count == 1)
                    {
                        var opId = rpcc.RPC_BeginCall(tcIdList[0], ThinClientOperationType.SET_BIOS_PASSWORD, args);
                        // A negative operation id means the service did not start the operation;
                        // zero and above count as started.
                        if (opId < 0)
                            return Json(new { AlertMessage = "ERROR", AlertMessageText = "Failed to start Set BIOS password operation." });
                    }
                    else
                    {
                        rpcc.RPC_BeginMultiple(tcIdList, ThinClientOperationType.SET_BIOS_PASSWORD, args);
                    }
                }

                return Json(new { AlertMessage = "OK", JsonRequestBehavior.AllowGet });
            }
            catch (Exception x)
            {
                Log.LogException(x, Log.DebugLogging);
                return Json(new { AlertMessage = "ERROR", AlertMessageText = x.Message });
            }
        }

        #endregion
        #region -- UPDATE AGENT --

        /// <summary>
        /// Wraps the single args string in a one-element array, so the update operation always
        /// receives exactly one argument, and hands tcId and that array to RemoteOperation.
        /// </summary>
        public ActionResult WindowsExecuteUpdatePackage(string tcId, string args)
        {
            try
            {
                using (var rpcc = GetRemotingClient(Session))
                {
                    RemoteOperation(rpcc, tcId, ThinClientOperationType.EXECUTE_WIN_UPDATE, new string[] { args });
                }

                return Json(new { AlertMessage = "OK", JsonRequestBehavior.AllowGet });
            }
            catch (Exception x)
            {
                Log.LogException(x, Log.DebugLogging);
                return Json(new { AlertMessage = "ERROR", AlertMessageText = x.Message });
            }
        }

        #endregion

        #region -- POST-IMAGE SYSPREP --
        /// <summary>
        /// Starts the sysprep
        /// </summary>
        /// <param name="tcId">the tc id</param>
        /// <param name="useDefaults">if set to <c>true</c> the default sysprep settings are used, otherwise the correct one will be selected from the list.</param>
        /// <param name="winSysprepName">winSysprep name.</param>
        /// <param name="winSysprepAdminName">Name of the sysprep admin.</param>
        /// <param name="winSysprepAdminPass">The sysprep admin pass.</param>
        /// <param name="imageStorePath">The image store path.</param>
        /// <param name="isUNC">if set to <c>true</c> if the image is being store on SMB/NFS</param>
        /// <param name="uName">The Directory username</param>
        /// <param name="uPass">The Directory password</param>
        /// <returns></returns>
        /// <exception cref="Exception">Failed to get the Thin Client information for the Sysprep settings.</exception>
        public ActionResult WindowsExecuteSysprepSetting(string tcId, bool useDefaults, string winSysprepName, string winSysprepAdminName, string winSysprepAdminPass, string imageStorePath, bool isUNC, string uName, string uPass)
        {
            // The backup always comes before sysprep. First the client is registered for recovery,
            // then its image is requested with cloning on, restore off and compression on, and
            // only then is the SYSPREP operation queued. A client older than both WES7 and Windows
            // 10 is left untouched, and the action still answers OK with BackingUp false. It gives
            // the same answer when no matching sysprep settings load.
            try
            {
                using (var rpcc = GetRemotingClient(Session))
                {
                    // An unknown tcId yields null here and ends in the ERROR reply through the
                    // catch below.
                    ThinClient tc = rpcc.ThinClient_Get(tcId);
                    SysprepSettings sysprep = null;
                    bool sysprepSettingsUpdated = false;
                    // Reported to the browser as BackingUp; it turns true only after both the
                    // backup request and the sysprep operation have been sent without an
                    // exception.
                    bool backingUp = false;

                    if (tc == null)
                        throw new Exception("Failed to get the Thin Client information for the Sysprep settings.");

                    // backup and run sysprep
                    if (tc.WindowsVersion.IsWes7OrLater || tc.WindowsVersion.IsWin10OrLater)
                    {
                        if (useDefaults)
                        {
                            // Default settings are built from the client's own Windows version.
                            // The WOW64 flag picks Amd64 and its absence picks X86, so a 64-bit
                            // Windows 10 client gets Amd64.
                            sysprep = new SysprepSettings(winSysprepName, tc.WindowsVersion.Version, tc.WindowsVersion.IsWow64 ? ProcessorArchitecture.Amd64 : ProcessorArchitecture.X86);
                            sysprepSettingsUpdated = true;
                        }
                        else
                        {
                            // Names are matched with String.Equals, which is ordinal and case
                            // sensitive, so "Default" does not match "default". A matching name
                            // whose stored XML fails LoadXml leaves sysprepSettingsUpdated false
                            // and the loop moves on. If nothing loads, no backup or sysprep is
                            // requested.
                            foreach (var pair in rpcc.Sysprep_EnumerateSettings())
                            {
                                // Find the right sysprep settings
                                if (String.Equals(pair, winSysprepName))
                                {
                                    sysprep = new SysprepSettings(winSysprepName, tc.WindowsVersion.Version, tc.WindowsVersion.IsWow64 ? ProcessorArchitecture.Amd64 : ProcessorArchitecture.X86);
                                    if (sysprep.LoadXml(rpcc.Sysprep_GetSettings(winSysprepName)))
                                    {
                                        sysprepSettingsUpdated = true;
                                        break;
                                    }
                                }
                            }
                        }

                        if (sysprepSettingsUpdated) 
                        {
                            // backup
                            rpcc.Recovery_Add(tc.MAC);
                            // With isUNC the full imageStorePath is sent together with the
                            // Directory credentials read from Session under DirectoryUser and
                            // DirectoryPass; a missing key gives null for that credential.
                            if (isUNC)
                            {
                                rpcc.Recovery_BackupWithCreds(
                                    tc.MAC,
                                    bCloning: true,
                                    bRestore: false,
                                    bCompressed: true,
                                    path: imageStorePath,
                                    username: Session["DirectoryUser"] as string,
                                    password: Session["DirectoryPass"] as string
                                );
                            }
                            else
                            {
                                string filepath = imageStorePath;
                                // Strips the path root so the service receives a root-relative
                                // path, e.g. "D:\Images\pc1" becomes "Images\pc1".
                                filepath = filepath.Replace(Path.GetPathRoot(filepath), "");
                                rpcc.Recovery_Backup(
                                    tc.MAC, 
                                    bCloning: true, 
                                    bRestore: false, 
                                    bCompressed: true, 
                                    path: filepath
                                );
                            }

                            // sysprep
                            RemoteOperation(rpcc, tcId, ThinClientOperationType.SYSPREP, new string[] { 
                                sysprep.ToString(), 
                                winSysprepAdminName, 
                                winSysprepAdminPass, 
                                true.ToString() 
                            });
                            // Set only after RemoteOperation returns, so an exception there
                            // answers ERROR even though the backup was already requested. The
                            // sysprep arguments are the settings text, the admin name, the admin
                            // password and "True", since bool.ToString gives "True" with a capital
                            // T.
                            backingUp = true;
                        }
                    }

                    // BackingUp tells the browser whether a backup and sysprep were actually
                    // queued or the request did nothing for this client.
                    return Json(new { AlertMessage = "OK", JsonRequestBehavior.AllowGet, BackingUp = backingUp });
                }
            }
            catch (Exception x)
            {
                Log.LogException(x, Log.DebugLogging);
                return Json(new { AlertMessage = "ERROR", AlertMessageText = x.Message });
            }
        }

        #endregion


        #region -- UTILITIES --

        /// <summary>
        /// Normalizes both paths with GetFullPath, which resolves "." and ".." segments, and
        /// compares case-insensitively against the folder plus one trailing separator. The
        /// separator keeps sibling folders apart. With folder "C:\Temp", "C:\Temp\a.txt" matches
        /// but "C:\Temp2\a.txt" does not, and "C:\Temp" itself does not match because it lacks the
        /// separator.
        /// </summary>
        private static bool IsPathInFolder(string path, string folder)
        {
            string basePath = Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            return Path.GetFullPath(path).StartsWith(basePath, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Splits on commas and semicolons, parses each piece as a hardware address and returns the
        /// distinct addresses in PhysicalAddress.ToString form: twelve uppercase hex digits without
        /// separators, e.g. "00-1a-2b-3c-4d-5e" becomes "001A2B3C4D5E". Pieces that fail to parse
        /// are dropped without notice. Returns null when text is empty or holds only separators,
        /// but an empty list when pieces exist and none parse.
        /// </summary>
        private List<string> ParseMacAddresses(string text)
        {
            var importedMacList = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

            if (!text.IsEmpty())
            {
                string[] mac = text.Split(new char[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries);
                if (mac.Length > 0)
                {
                    foreach (string item in mac)
                    {
                        try
                        {
                            // Upper-casing first lets lowercase hex parse, since
                            // PhysicalAddress.Parse in .NET Framework takes only uppercase hex
                            // digits.
                            var pa = PhysicalAddress.Parse(item.ToUpper());
                            if (pa != null)
                            {
                                var key = pa.ToString();
                                if (!importedMacList.Contains(key))
                                    importedMacList.Add(key);
                            }
                        }
                        catch { }
                    }

                    return importedMacList.ToList();
                }
            }

            return null;
        }

        #endregion

        #region -- WEB RECOVERY --

        /// <summary>
        /// Reads a text file of MAC addresses, one or more per line separated by commas or
        /// semicolons, and registers each new address with the recovery service. The reply carries
        /// the count registered. The file is either the upload, saved into the temp folder under
        /// its own file name, or, when filePath is given, an existing file under the temp folder.
        /// An upload must be present in both cases.
        /// </summary>
        [HttpPost]
        public ActionResult WebRecovery_ImportMacList(string filePath = "", bool removeTempDir = true)
        {
            int hostCount = 0;
            string fileName = "";
            // Holds keys in normalized form, so "00-1A-2B-3C-4D-5E" and "001a2b3c4d5e" count as
            // one host and only the first reaches Recovery_Add.
            var newMacList = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

            try
            {
                if (Request.Files.Count < 1)
                    throw new Exception("Upload File not found");

                using (var rpcc = GetRemotingClient(Session))
                {
                    if (!string.IsNullOrWhiteSpace(filePath))
                    {
                        // Combine followed by GetFullPath resolves any ".." in filePath, and an
                        // absolute filePath replaces the temp folder entirely. Either way, a
                        // result outside the temp folder is refused with the same not-found
                        // message, so "..\web.config" is rejected.
                        fileName = Path.GetFullPath(Path.Combine(g_tempFolderPath, filePath));
                        if (!IsPathInFolder(fileName, g_tempFolderPath))
                            throw new Exception("Upload File not found");
                    }
                    else
                    {
                        // CreateTempDir runs before SaveAs so the folder exists to receive the
                        // upload. Path.GetFileName drops any directory part of the file name sent
                        // by the browser.
                        CreateTempDir();
                        var file = Request.Files[0];
                        if (file == null)
                            throw new Exception("Upload File not found");
                        fileName = Path.Combine(g_tempFolderPath, Path.GetFileName(file.FileName));
                        file.SaveAs(fileName);
                    }

                    string file_contents = System.IO.File.ReadAllText(fileName);
                    // Splitting on both "\r\n" and "\n" accepts Windows and Unix line endings, and
                    // RemoveEmptyEntries drops blank lines.
                    string[] lines = file_contents.Split(new string[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries);

                    foreach (string line in lines)
                    {
                        if (!string.IsNullOrEmpty(line))
                        {
                            string[] mac_addresses = line.Split(new char[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries);

                            if (mac_addresses.Length > 0)
                            {
                                foreach (var item in mac_addresses)
                                {
                                    try
                                    {
                                        // The empty catch swallows any parse failure and any
                                        // exception from Recovery_Add, so one bad entry never
                                        // stops the import. An address whose Recovery_Add throws
                                        // has already been added to newMacList, so it is neither
                                        // retried later in the file nor counted.
                                        var pa = PhysicalAddress.Parse(item.ToUpper());
                                        if (pa != null)
                                        {
                                            var key = pa.ToString();
                                            if (!newMacList.Contains(key))
                                            {
                                                if (newMacList.Add(key))
                                                {
                                                    rpcc.Recovery_Add(key);
                                                    // hostCount grows once per distinct address of this
                                                    // file, and only after Recovery_Add returns without
                                                    // throwing.
                                                    hostCount++;
                                                }
                                            }
                                        }
                                    }
                                    catch { }
                                }
                            }
                        }
                    }

                    // Cleanup happens only on success; an exception jumps to the catch and leaves
                    // the temp folder in place. With removeTempDir false, the saved file stays
                    // where a later call can name it through filePath.
                    if (removeTempDir)
                        DeleteTempDir();

                    // AlertMessageText carries the number of addresses registered rather than a
                    // message, e.g. 3 for a file with three distinct valid addresses.
                    return Json(new { AlertMessage = "OK", AlertMessageText = hostCount, JsonRequestBehavior.AllowGet });
                }
            }
            catch (Exception x)
            {
                Log.LogException(x, Log.DebugLogging);
                return Json(new { AlertMessage = "ERROR", AlertMessageText = x.Message });
            }
        }

        /// <summary>
        /// An empty or null mac is ignored and still answers OK. The address is passed to the
        /// service as given, without the normalization the import applies.
        /// </summary>
        public ActionResult WebRecovery_Add(string mac)
        {
            try
            {
                using (var rpcc = GetRemotingClient(Session))
                {
                    if (!string.IsNullOrEmpty(mac))
                        rpcc.Recovery_Add(mac);
                }

                return Json(new { AlertMessage = "OK" });
            }
            catch (Exception x)
            {
                Log.LogException(x, Log.DebugLogging);
                return Json(new { AlertMessage = "ERROR", AlertMessageText = x.Message });
            }
        }

        /// <summary>
        /// nonDefaultStore chooses between two requests. One sends the full imageFilePath with the
        /// Directory credentials from Session; the other sends the path with its root removed. This
        /// is the same split the sysprep backup makes on isUNC. An empty mac skips the backup but
        /// still answers OK.
        /// </summary>
        public ActionResult WebRecovery_Backup(string mac, bool cloning, bool restore, bool compressed, string imageFilePath, bool nonDefaultStore = false)
        {
            try
            {
                using (var rpcc = GetRemotingClient(Session))
                {
                    if (!string.IsNullOrEmpty(mac))
                    {
                        if (nonDefaultStore)
                        {
                            rpcc.Recovery_BackupWithCreds(
                                mac,
                                cloning,
                                restore,
                                compressed,
                                imageFilePath,
                                username: Session["DirectoryUser"] as string,
                                password: Session["DirectoryPass"] as string
                            );
                        }
                        else
                        {
                            string filepath = imageFilePath;
                            // E.g. "E:\Backups\pc1.img" becomes "Backups\pc1.img" before it is
                            // sent.
                            filepath = filepath.Replace(Path.GetPathRoot(filepath), "");
                            rpcc.Recovery_Backup(
                                mac,
                                cloning,
                                restore,
                                compressed,
                                filepath
                            );
                        }
                    }
                }

                return Json(new { AlertMessage = "OK" });
            }
            catch (Exception x)
            {
                Log.LogException(x, Log.DebugLogging);
                return Json(new { AlertMessage = "ERROR", AlertMessageText = x.Message });
            }
        }

        /// <summary>
        /// Answers OK only when the service reports success. A missing mac or fwName falls through
        /// to the invalid-parameters error after the connection is disposed.
        /// </summary>
        public ActionResult WebRecovery_DeployFirmware(string mac, string fwName)
        {
            try
            {
                using (var rpcc = GetRemotingClient(Session))
                {
                    if (!string.IsNullOrEmpty(mac) && !string.IsNullOrEmpty(fwName))
                    {
                        if (rpcc.Recovery_DeployFirmwarePackage(mac, fwName))
                            return Json(new { AlertMessage = "OK" });
                        else
                            return Json(new { AlertMessage = "ERROR", AlertMessageText = "Failed to deploy firmware to recovery client." });
                    }
                }

                return Json(new { AlertMessage = "ERROR", AlertMessageText = "Failed to deploy firmware to recovery client. Invalid parameters." });
            }
            catch (Exception x)
            {
                Log.LogException(x, Log.DebugLogging);
                return Json(new { AlertMessage = "ERROR", AlertMessageText = x.Message });
            }
        }

        /// <summary>
        /// mac defaults to an empty string and is forwarded as is, with no check here.
        /// </summary>
        public ActionResult WebRecovery_CancelTask(string mac = "")
        {
            try
            {
                using (var rpcc = GetRemotingClient(Session))
                {
                    rpcc.Recovery_CancelTask(mac);
                }

                return Json(new { AlertMessage = "OK" });
            }
            catch (Exception x)
            {
                Log.LogException(x, Log.DebugLogging);
                return Json(new { AlertMessage = "ERROR", AlertMessageText = x.Message });
            }
        }

        /// <summary>
        /// Returns OK at once and toggles PXE for each address on a thread-pool task. The task
        /// reports its outcome to the caller's SignalR connection through closeProgressBar. Session
        /// and the SignalR id are read into locals on the request thread, and the task uses only
        /// those copies.
        /// </summary>
        public ActionResult WebRecovery_EnablePXE(List<string> macList, bool enable = true)
        {
            string clientId = Session["SignalRId"] as string;
            var session = Session;

            Task.Run(() =>
            {
                try
                {
                    using (var rpcc = GetRemotingClient(session))
                    {
                        // An exception stops the loop, so addresses after the failing one are left
                        // unchanged while earlier changes stay. A null macList also fails here and
                        // is reported through SignalR, although the HTTP reply has already said
                        // OK.
                        foreach (var mac in macList)
                        {
                            rpcc.Recovery_EnablePXE(mac, enable);
                        }
                    }

                    // Without a SignalR id the work still runs, but nothing is sent back to the
                    // browser.
                    if (!string.IsNullOrEmpty(clientId))
                        GlobalHost.ConnectionManager.GetHubContext<BrimelioWebHub>().Clients.Client(clientId).closeProgressBar(new { isError = false, message = "Complete" });
                }
                catch (Exception x)
                {
                    // Logged with the flag set to true instead of Log.DebugLogging. The message
                    // sent to the browser embeds the exception's ToString, which includes its type
                    // and stack trace, not just its message.
                    Log.LogException(x, true);

                    if (!string.IsNullOrEmpty(clientId))
                        GlobalHost.ConnectionManager.GetHubContext<BrimelioWebHub>().Clients.Client(clientId).closeProgressBar(new { isError = true, message = $"Exception in Recovery_EnablePXE: {x}" });
                }
            });

            return Json(new { AlertMessage = "OK" });
        }

        public ActionResult WebRecovery_HDDInfo(string mac = "")
        {
            try
            {
                using (var rpcc = GetRemotingClient(Session))
                {
                    // The CGI output's newlines become <br/> so the text shows as separate lines
                    // when inserted as HTML. It is returned in AlertMessageTextContent rather than
                    // AlertMessageText.
                    string info = rpcc.Recovery_ExecCGI(mac, "hdinfo.cgi").Replace("\n", "<br/>");
                    return Json(new { AlertMessage = "OK", AlertMessageTextContent = info });
                }
            }
            catch (Exception x)
            {
                Log.LogException(x, Log.DebugLogging);
                return Json(new { AlertMessage = "ERROR", AlertMessageText = x.Message });
            }
        }

        /// <summary>
        /// reboot is passed through for every address in list order. An exception stops the rest
        /// and answers ERROR, while requests already sent stand.
        /// </summary>
        public ActionResult WebRecovery_Shutdown(List<string> macList, bool reboot)
        {
            try
            {
                using (var rpcc = GetRemotingClient(Session))
                {
                    foreach (var mac in macList)
                        rpcc.Recovery_Shutdown(mac, reboot);
                }

                return Json(new { AlertMessage = "OK" });
            }
            catch (Exception x)
            {
                Log.LogException(x, Log.DebugLogging);
                return Json(new { AlertMessage = "ERROR", AlertMessageText = x.Message });
            }
        }

        public ActionResult WebRecovery_Remove(List<string> macList)
        {
            try
            {
                using (var rpcc = GetRemotingClient(Session))
                {
                    // For each address PXE is disabled first and the record removed second. If
                    // either call throws, that address's removal and every later address are
                    // skipped.
                    foreach (var mac in macList)
                    {
                        rpcc.Recovery_EnablePXE(mac, false);
                        rpcc.Recovery_Remove(mac);
                    }
                }

                return Json(new { AlertMessage = "OK" });
            }
            catch (Exception x)
            {
                Log.LogException(x, Log.DebugLogging);
                return Json(new { AlertMessage = "ERROR", AlertMessageText = x.Message });
            }
        }

        /// <summary>
        /// Sends one wake request per address. The loop has no per-address error handling, so one
        /// failure ends it with the earlier requests already sent.
        /// </summary>
        public ActionResult WebRecovery_WakeOnLAN(List<string> macList)
        {
            try
            {
                using (var rpcc = GetRemotingClient(Session))
                {
                    foreach (var mac in macList)
                        rpcc.Recovery_WakeOnLAN(mac);
                }

                return Json(new { AlertMessage = "OK" });
            }
            catch (Exception x)
            {
                Log.LogException(x, Log.DebugLogging);
                return Json(new { AlertMessage = "ERROR", AlertMessageText = x.Message });
            }
        }
        #endregion

        #region -- IP RANGES --
        /// <summary>
        /// Each string is parsed with IpRange.Parse and deleted at once. A string that fails to
        /// parse ends the request after the earlier ranges are already gone, and a null list
        /// answers ERROR.
        /// </summary>
        public ActionResult DeleteIpRange(List<string> ipRangeString)
        {
            try
            {
                using (var rpcc = GetRemotingClient(Session))
                {
                    foreach (string rangeString in ipRangeString)
                    {
                        Log.LogDebug("Removing IP Range: " + rangeString);
                        rpcc.IPRange_Delete(IpRange.Parse(rangeString));
                    }
                }

                return Json(new { AlertMessage = "OK", JsonRequestBehavior.AllowGet });
            }
            catch (Exception x)
            {
                Log.LogException(x, Log.DebugLogging);
                return Json(new { AlertMessage = "ERROR", AlertMessageText = x.Message });
            }
        }

        /// <summary>
        /// Only the ranges listed in ipRangeString are changed, each to the same enabled value.
        /// Parsing happens per item, so a bad entry stops the loop with the earlier items already
        /// changed.
        /// </summary>
        public ActionResult EnableAllIpRanges(List<string> ipRangeString, bool enabled)
        {
            try
            {
                Log.LogDebug((enabled ? "Enabling" : "Disabling") + " all IP ranges");
                using (var rpcc = GetRemotingClient(Session))
                {
                    foreach (string rangeString in ipRangeString)
                        rpcc.IPRange_Enable(IpRange.Parse(rangeString), enabled);
                }

                return Json(new { AlertMessage = "OK", JsonRequestBehavior.AllowGet });
            }
            catch (Exception x)
            {
                Log.LogException(x, Log.DebugLogging);
                return Json(new { AlertMessage = "ERROR", AlertMessageText = x.Message });
            }
        }

        /// <summary>
        /// With no arguments, an empty string is parsed and enabled is false; any parse exception
        /// answers ERROR.
        /// </summary>
        public ActionResult EnableIpRange(string ipRangeString = "", bool enabled = false)
        {
            try
            {
                Log.LogDebug("Enable IP Range: " + ipRangeString);
                using (var rpcc = GetRemotingClient(Session))
                {
                    rpcc.IPRange_Enable(IpRange.Parse(ipRangeString), enabled);
                }

                return Json(new { AlertMessage = "OK", JsonRequestBehavior.AllowGet });
            }
            catch (Exception x)
            {
                Log.LogException(x, Log.DebugLogging);
                return Json(new { AlertMessage = "ERROR", AlertMessageText = x.Message });
            }
        }

        /// <summary>
        /// Refreshes the shared connection settings, applies the session timeout and sorts the
        /// user's unauthorized permissions into groups that the reply sends under navigation.
        /// </summary>
        public ActionResult GetDefaultWebConns()
        {
            try
            {
                // These are static fields, so the values copied from WebConsoleSettings are shared
                // by every request and user of the controller, not kept per session.
                BrimelioMgrController.webConsoleVersion = WebConsoleSettings.Instance.Version;
                BrimelioMgrController.mgrHost = WebConsoleSettings.Instance.MgrHost;
                BrimelioMgrController.mgrPort = WebConsoleSettings.Instance.MgrPort;
                BrimelioMgrController.vncPort = WebConsoleSettings.Instance.VncPort;

                // Missing session values fall back to false, 30 and 60. The casts expect a bool
                // and ints, and a stored value of any other type throws and answers ERROR.
                bool isPublicComputer = (Session["PrivateComputer"] != null) ? (bool)Session["PrivateComputer"] : false;
                int publicActivityTimeout = (Session["PublicActivityTimeout"] != null) ? (int)Session["PublicActivityTimeout"] : 30;
                int privateActivityTimeout = (Session["PrivateActivityTimeout"] != null) ? (int)Session["PrivateActivityTimeout"] : 60;

                // Session.Timeout is in minutes. When the flag read above is false the public
                // timeout applies, 30 by default; otherwise the private one applies, 60 by
                // default.
                Session.Timeout = (!isPublicComputer) ? publicActivityTimeout : privateActivityTimeout;

                Session["MgrHostAddr"] = mgrHost;
                Session["MgrPort"] = mgrPort;
                Session["VNCPort"] = vncPort;

                ExtendFormsAuthCookie();

                #region Set Navigation Controls Visible / Hidden
                // Absent lists become empty, so a user with nothing stored gets empty groups in
                // the reply.
                List<string> authorized = (Session["UserAuthorizedPermissions"] != null) ? (List<string>)Session["UserAuthorizedPermissions"] : new List<string>();
                List<string> unauthorized = (Session["UserUnAuthorizedPermissions"] != null) ? (List<string>)Session["UserUnAuthorizedPermissions"] : new List<string>();

                List<string> tcMenuItemsUn = new List<string>(),
                        tcButtonsUn = new List<string>(),
                        tcButtonHoldersUn = new List<string>(),

                        tcMenuItemsGroupsUn = new List<string>(),
                        tcButtonsGroupsUn = new List<string>(),
                        tcButtonHoldersGroupsUn = new List<string>(),

                        cfgMenuItemsUn = new List<string>(),
                        cfgButtonsUn = new List<string>(),
                        cfgButtonHoldersUn = new List<string>(),

                        rcvMenuItemsUn = new List<string>(),
                        rcvButtonsUn = new List<string>(),
                        rcvButtonHoldersUn = new List<string>(),

                        RemainersUn = new List<string>();

                // Sorting uses case-sensitive substring tests, and their order matters. "rcv" and
                // "cfg" are tested first, and "tcGroup" must come before "tc" because every name
                // containing "tcGroup" also contains "tc". Within each area, "MenuItem" wins over
                // "Button" and anything else is a button holder. So "tcGroupButtonDelete" lands in
                // tcButtonsGroupsUn, "rcvtcMenuItem" in rcvMenuItemsUn, and "helpLink" in
                // RemainersUn.
                foreach (string perm in unauthorized)
                {
                    Log.LogDebug("User: {0} / IP: {1} / Session ID: {2}, Setting Unauthorized Permission - {3}", Session["Username"], Session["IPAddress"], Session["SessionId"], perm);
                    if (perm.Contains("rcv"))
                    {
                        if (perm.Contains("MenuItem"))
                            rcvMenuItemsUn.Add(perm);
                        else if (perm.Contains("Button"))
                            rcvButtonsUn.Add(perm);
                        else
                            rcvButtonHoldersUn.Add(perm);
                    }
                    else
                    if (perm.Contains("cfg"))
                    {
                        if (perm.Contains("MenuItem"))
                            cfgMenuItemsUn.Add(perm);
                        else if (perm.Contains("Button"))
                            cfgButtonsUn.Add(perm);
                        else
                            cfgButtonHoldersUn.Add(perm);
                    }
                    else
                    if (perm.Contains("tcGroup"))
                    {
                        if (perm.Contains("MenuItem"))
                            tcMenuItemsGroupsUn.Add(perm);
                        else if (perm.Contains("Button"))
                            tcButtonsGroupsUn.Add(perm);
                        else
                            tcButtonHoldersGroupsUn.Add(perm);
                    }
                    else
                        if (perm.Contains("tc"))
                    {
                        if (perm.Contains("MenuItem"))
                            tcMenuItemsUn.Add(perm);
                        else if (perm.Contains("Button"))
                            tcButtonsUn.Add(perm);
                        else
                            tcButtonHoldersUn.Add(perm);
                    }
                    else
                        RemainersUn.Add(perm);
                }
                #endregion

                // Every group reuses the property names tcMenuItems, tcButtons and
                // tcButtonHolders, including the cfg and rcv groups, so all four groups share one
                // shape. The lists sent are the unauthorized ones sorted above.
                return Json(new
                {
                    AlertMessage = "OK",
                    webConns = new
                    {
                        mgrHost = mgrHost,
                        mgrPort = mgrPort,
                        webConsoleVersion = webConsoleVersion,
                        isPublicComputer = isPublicComputer,
                        vncPort = vncPort,
                        navigation = new
                        {
                            tcControls = new
                            {
                                tcMenuItems = tcMenuItemsUn,
                                tcButtons = tcButtonsUn,
                                tcButtonHolders = tcButtonHoldersUn
                            },
                            tcGroupControls = new
                            {
                                tcMenuItems = tcMenuItemsGroupsUn,
                                tcButtons = tcButtonsGroupsUn,
                                tcButtonHolders = tcButtonHoldersGroupsUn
                            },
                            cfgControls = new
                            {
                                tcMenuItems = cfgMenuItemsUn,
                                tcButtons = cfgButtonsUn,
                                tcButtonHolders = cfgButtonHoldersUn
                            },
                            RcvControls = new
                            {
                                tcMenuItems = rcvMenuItemsUn,
                                tcButtons = rcvButtonsUn,
                                tcButtonHolders = rcvButtonHoldersUn
                            },
                            Remainers = RemainersUn
                        }
                    },
                    JsonRequestBehavior.AllowGet
                });
            }
            catch (Exception x)
            {
                Log.LogException(x, Log.DebugLogging);
                return Json(new { AlertMessage = "ERROR", AlertMessageText = x.Message });
            }
        }

        public ActionResult GetThemeList()
        {
            try
            {
                var themeList = new List<string>();
                // Each subfolder of Content/themes is one theme. Its name is what remains after
                // cutting the themes path and one separator, e.g. "...\Content\themes\dark" gives
                // "dark". A missing themes folder makes GetDirectories throw and answers ERROR.
                var dirs = Directory.GetDirectories(Server.MapPath("~/Content/themes"));
                foreach (var dir in dirs)
                {
                    themeList.Add(dir.Remove(0, Server.MapPath("~/Content/themes").Length + 1));
                }

                return Json(new { AlertMessage = "OK", themeList = themeList, JsonRequestBehavior.AllowGet });
            }
            catch (Exception x)
            {
                Log.LogException(x, Log.DebugLogging);
                return Json(new { AlertMessage = "ERROR", AlertMessageText = x.Message });
            }
        }

        public ActionResult GetIpRangeList()
        {
            try
            {
                using (var rpcc = GetRemotingClient(Session))
                {
                    // Returns the service's list unchanged under ipRangeList.
                    return Json(new { AlertMessage = "OK", ipRangeList = rpcc.IPRange_GetList(), JsonRequestBehavior.AllowGet });
                }
            }
            catch (Exception x)
            {
                Log.LogException(x, Log.DebugLogging);
                return Json(new { AlertMessage = "ERROR", AlertMessageText = x.Message });
            }
        }

        public ActionResult ImportIpRanges(string ipTextString)
        {
            try
            {
                using (var rpcc = GetRemotingClient(Session))
                {
                    string[] ipTextList = Regex.Split(ipTextString, "\r\n");

                    Log.LogDebug("Importing " + ipTextList.Length + " IP Ranges...");

                    foreach (string entry in ipTextList)
                    {
                        if (!string.IsNullOrEmpty(entry) || entry != "")
                        {
                            bool isEnabled = false;
                            string[] splitBuff = Regex.Split(entry, ",");
                            string rangeString = entry.Replace(',', '-');

                            foreach (string attr in splitBuff)
                            {
                                if (attr == "true")
                                {
                                    isEnabled = true;
                                }
                            }

                            IpRange ipRange = new IpRange(IpRange.Parse(rangeString));
                            // Enabled is assigned after parsing, so the flag from the line
                            // replaces whatever the parsed range carried.
                            ipRange.Enabled = isEnabled;

                            rpcc.IPRange_Insert(ipRange);
                        }
                    }
                }

                return Json(new { AlertMessage = "OK", JsonRequestBehavior.AllowGet });
            }
            catch (Exception x)
            {
                Log.LogException(x, Log.DebugLogging);
                return Json(new { AlertMessage = "ERROR", AlertMessageText = x.Message });
            }
        }

        public ActionResult InsertIpRange(string newRangeString = "")
        {
            try
            {
                Log.LogDebug("Inserting IP Range: " + newRangeString);
                using (var rpcc = GetRemotingClient(Session))
                {
                    // Parses and inserts a single range; the accepted format is whatever
                    // IpRange.Parse takes, and a parse failure answers ERROR.
                    rpcc.IPRange_Insert(IpRange.Parse(newRangeString));
                }

                return Json(new { AlertMessage = "OK", JsonRequestBehavior.AllowGet });
            }
            catch (Exception x)
            {
                Log.LogException(x, Log.DebugLogging);
                return Json(new { AlertMessage = "ERROR", AlertMessageText = x.Message });
            }
        }

        public ActionResult SaveUserSettings(UserSettings userSettings)
        {
            try
            {
                // Hands the posted settings to SetSessionVars; any exception there answers ERROR,
                // and nothing is undone here.
                SetSessionVars(userSettings);

                return Json(new { AlertMessage = "OK", JsonRequestBehavior.AllowGet });
            }
            catch (Exception x)
            {
                Log.LogException(x, Log.DebugLogging);
                return Json(new { AlertMessage = "ERROR", AlertMessageText = x.Message });
            }
        }

        #endregion
    }
}
