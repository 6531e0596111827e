/*
 * Thin AJAX endpoints for the management console's job log, firmware and BIOS packages, the
 * image-store file share and client-app configuration, almost all of them opening a per-session
 * RemotingPcClient, making one or a few server calls and wrapping the result in a JSON object
 * whose status field is "OK" or "ERROR". Every action catches its own exceptions, logs them and
 * returns the exception message, so the browser never sees an HTTP error from these paths. Job-log
 * changes reach browsers two ways: InitTcLog pushes the list to a single SignalR connection, while
 * the static PopulateJobsLV and UpdateJobsLV broadcast to every connected client. UNC credentials
 * flow through session state: GetUNCDirectoryContents stores them after a successful connection
 * and InstallFirmware_UNC reads them back, so the browse must come first.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using Microsoft.AspNet.SignalR;
using Microsoft.AspNet.SignalR.Hubs;
using Newtonsoft.Json;
using Brimelio.Manager.Client;
using Brimelio.Manager.Common;
using Brimelio.Manager.Console.Web.Hubs;
using Brimelio.Manager.Console.Web.Toolkit;
using Brimelio.Manager.Console.Web.XML;
using Brimelio.Manager.Logging;
using Brimelio.Manager.Settings;

namespace Brimelio.Manager.Console.Web.Controllers
{
    /// <summary>
    /// MVC Controller containing all Brimelio Manager Client actions for GUI AJAX calls.
    /// </summary>
    public partial class BrimelioMgrController : Controller
    {
        public ActionResult GetTcLog()
        {
            // Serializes with Json.NET directly rather than Controller.Json so the IP address and
            // endpoint converters below apply to the operation list; the ERROR branch still uses
            // Controller.Json and also returns the stack trace.
            try
            {
                using (RemotingPcClient rmt = GetRemotingClient(Session))
                {
                    var jsonSerializerSettings = new JsonSerializerSettings();
                    jsonSerializerSettings.Converters.Add(new JsonIPAddressConverter());
                    jsonSerializerSettings.Converters.Add(new JsonIPEndPointConverter());
                    jsonSerializerSettings.Formatting = Newtonsoft.Json.Formatting.None;

                    // Fetched from the server on each request; opListCount below falls back to 0
                    // if the call returns null, while opList itself is then serialized as null.
                    List<ThinClientOperation> opList = rmt.RPC_GetOpList();

                    var json = new
                    {
                        status = "OK",
                        opList,
                        state = new
                        {
                            hubId = Session?.SessionID,
                            opListCount = opList?.Count ?? 0
                        },
                        JsonRequestBehavior.AllowGet
                    };

                    return new ContentResult { Content = JsonConvert.SerializeObject(json, jsonSerializerSettings), ContentType = "application/json" };

                }
            }
            catch (Exception ex)
            {
                Log.LogError("GetTcLog: Exception occurred - {0}", ex.Message);
                Log.LogException(ex, Log.DebugLogging);
                return Json(new
                {
                    status = "ERROR",
                    errorMessage = ex.Message,
                    stackTrace = ex.StackTrace
                });

            }
        }

        /// <summary>
        /// Sends the current operation list over SignalR to the one connection named by hubId
        /// instead of returning it in the response; with an empty hubId nothing is fetched or
        /// pushed and the result is still "OK".
        /// </summary>
        public ActionResult InitTcLog(string hubId = "")
        {
            try
            {
                if (!String.IsNullOrEmpty(hubId))
                {
                    using (RemotingPcClient rmt = GetRemotingClient(Session))
                    {
                        List<ThinClientOperation> opList = new List<ThinClientOperation>();
                        opList = rmt.RPC_GetOpList();

                        IHubContext context = GlobalHost.ConnectionManager.GetHubContext<BrimelioWebHub>();
                        // JobList is a dynamic client method, so a misspelt name or unknown
                        // connection ID raises no error here; the message simply goes nowhere.
                        context.Clients.Client(hubId).JobList(new { opList });
                    }
                }

                return Json(new
                {
                    status = "OK",
                    JsonRequestBehavior.AllowGet
                });
            }
            catch (Exception ex)
            {
                Log.LogException(ex, Log.DebugLogging);
                return Json(new { status = "ERROR", errorMessage = ex.Message });
            }
        }

        // The site's callback registration with the server (made at sign-in): job changes come to the two methods below.
        private static RemotingClient jobsConsole;

        /// <summary>
        /// Broadcasts a parameterless TaskList call to every connected browser. Static and
        /// session-free, so it can run outside any request; exceptions are logged and swallowed,
        /// leaving callers unaware of a failure.
        /// </summary>
        public static void PopulateJobsLV()
        {
            try
            {
                IHubContext context = GlobalHost.ConnectionManager.GetHubContext<BrimelioWebHub>();
                if (context != null)
                {
                    context.Clients.All.TaskList();
                }
            }
            catch (Exception ex)
            {
                Log.LogException(ex, Log.DebugLogging);
            }
        }

        /// <summary>
        /// A null list is treated as nothing to remove and still answers "OK".
        /// </summary>
        public ActionResult RemoveTcLogEntry(List<int> tcLogIds)
        {
            try
            {
                if (tcLogIds != null)
                {
                    using (RemotingPcClient rmt = GetRemotingClient(Session))
                    {
                        // Each ID is cleared with its own RPC call carrying a one-element array,
                        // so an exception midway leaves earlier IDs cleared and later ones
                        // untouched, and the response is then "ERROR".
                        tcLogIds.ForEach(id =>
                        {
                            rmt.RPC_ClearItems(new[] { id });
                        });
                    }
                }

                return Json(new { status = "OK", JsonRequestBehavior.AllowGet });
            }
            catch (Exception ex)
            {
                Log.LogException(ex, Log.DebugLogging);
                return Json(new { status = "ERROR", errorMessage = ex.Message });
            }
        }

        /// <summary>
        /// Runs the TaskList broadcast first, then sends the supplied list to all clients through
        /// taskListMonitor. Returns false only when this method's own code throws; a failure inside
        /// PopulateJobsLV is swallowed there and still yields true.
        /// </summary>
        public static bool UpdateJobsLV(List<ThinClientOperation> opList)
        {
            try
            {
                PopulateJobsLV();
                IHubContext context = GlobalHost.ConnectionManager.GetHubContext<BrimelioWebHub>();
                if (context != null)
                {
                    context.Clients.All.taskListMonitor(opList);
                }
                return true;
            }
            catch (Exception ex)
            {
                Log.LogException(ex, Log.DebugLogging);
                return false;
            }
        }


        /// <summary>
        /// Answers whether the named firmware is compatible with every listed thin client: a single
        /// incompatible device makes the result false. An empty list gives true, while a null list,
        /// or an ID whose lookup returns null, throws and produces "ERROR".
        /// </summary>
        public ActionResult FirmwareCompatible(List<string> tcIdList, string fwName = "")
        {
            try
            {
                bool retVal = true;
                using (RemotingPcClient rmt = GetRemotingClient(Session))
                {
                    foreach (string tcid in tcIdList)
                    {
                        ThinClient tc = rmt.ThinClient_Get(tcid);
                        bool cp = false;

                        // Compatibility is judged on each device's model and current version, so
                        // two devices of one model on different versions can give different
                        // answers.
                        cp = rmt.Firmware_IsCompatibleWith(fwName, tc.Model, tc.Version);
                        if (cp == false)
                        {
                            retVal = false;
                        }
                    }
                }

                return Json(new
                {
                    status = "OK",
                    compatible = retVal,
                    JsonRequestBehavior.AllowGet
                });
            }
            catch (Exception ex)
            {
                Log.LogException(ex, Log.DebugLogging);
                return Json(new { status = "ERROR", errorMessage = ex.Message });
            }
        }

        /// <summary>
        /// Asks the server whether a firmware package with this name is installed; the default
        /// empty name is passed through unchanged.
        /// </summary>
        public ActionResult FirmwareExists(string fwName = "")
        {
            try
            {
                using (RemotingPcClient rmt = GetRemotingClient(Session))
                {
                    bool instd = rmt.Firmware_IsInstalled(fwName);

                    return Json(new
                    {
                        status = "OK",
                        exists = instd,
                        JsonRequestBehavior.AllowGet
                    });
                }
            }
            catch (Exception ex)
            {
                Log.LogException(ex, Log.DebugLogging);
                return Json(new { status = "ERROR", errorMessage = ex.Message });
            }
        }

        /// <summary>
        /// Lists the thin clients that can serve the named firmware for the given device; noTcs
        /// duplicates the empty-list test so the page needn't inspect the array. A null list from
        /// the server throws and yields "ERROR".
        /// </summary>
        public ActionResult FirmwareFindHosts(string tcid, string fwName)
        {
            try
            {
                using (RemotingPcClient rmt = GetRemotingClient(Session))
                {
                    var tcList = rmt.Firmware_FindHosts(tcid, fwName);

                    bool emptyList = (tcList.Count > 0) ? false : true;

                    var json = new
                    {
                        status = "OK",
                        noTcs = emptyList,
                        tcs = tcList,
                        JsonRequestBehavior.AllowGet
                    };

                    // Built with Json.NET and GetJsonSerializerSettings rather than
                    // Controller.Json, so the host objects are serialized with those settings.
                    return new ContentResult { Content = JsonConvert.SerializeObject(json, GetJsonSerializerSettings()), ContentType = "application/json" };
                }
            }
            catch (Exception ex)
            {
                Log.LogException(ex, Log.DebugLogging);
                return Json(new { status = "ERROR", errorMessage = ex.Message });
            }
        }

        /// <summary>
        /// Validation happens locally with no remoting call. An invalid name returns status "ERROR"
        /// with isValid false and the text under "message", not under "errorMessage" as in the
        /// exception path, so callers must read both keys.
        /// </summary>
        public ActionResult FirmwareIsValidName(string fwName = "")
        {
            try
            {
                bool valid = FirmwareInfo.IsValidFileName(fwName);

                if (valid == false) return Json(new { status = "ERROR", isValid = valid, message = "The selected firmware package '" + fwName + "' has an invalid name. It cannot be installed." });

                return Json(new
                {
                    status = "OK",
                    isValid = valid,
                    JsonRequestBehavior.AllowGet
                });
            }
            catch (Exception ex)
            {
                Log.LogException(ex, Log.DebugLogging);
                return Json(new { status = "ERROR", errorMessage = ex.Message });
            }
        }

        /// <summary>
        /// Flattens the server's firmware records to name and full name for a drop-down.
        /// </summary>
        public ActionResult GetInstalledFirmware()
        {
            try
            {
                List<FirmwareListItem> fwInstalled = new List<FirmwareListItem>();
                bool noFirmware = false;

                using (RemotingPcClient rmt = GetRemotingClient(Session))
                {
                    List<FirmwareInfo> inst = rmt.Firmware_EnumInstalled();
                    if (inst.Count > 0)
                    {
                        foreach (FirmwareInfo fwi in inst)
                        {
                            fwInstalled.Add(new FirmwareListItem()
                            {
                                Name = fwi.Name,
                                FullName = fwi.FullName,
                            });
                        }
                    }
                    else
                    {
                        // An empty store still yields one entry so the list is never blank; the
                        // page must use noFirmware, not the item count, to tell this placeholder
                        // from a real package, since its FullName is empty.
                        fwInstalled.Add(new FirmwareListItem()
                        {
                            Name = "No Firmware Found",
                            FullName = "",
                        });
                        noFirmware = true;
                    }

                    return Json(new
                    {
                        status = "OK",
                        noFirmware = noFirmware,
                        fwInstalled,
                        JsonRequestBehavior.AllowGet
                    });
                }
            }
            catch (Exception ex)
            {
                Log.LogException(ex, Log.DebugLogging);
                return Json(new { status = "ERROR", errorMessage = ex.Message });
            }
        }

        /// <summary>
        /// Applies the same name check as FirmwareIsValidName before asking the server to install,
        /// so a badly named package never reaches Firmware_Install; both early returns sit inside
        /// the using block and still dispose the client.
        /// </summary>
        public ActionResult InstallFirmware(string fwName = "")
        {
            try
            {
                using (RemotingPcClient rmt = GetRemotingClient(Session))
                {
                    if (FirmwareInfo.IsValidFileName(fwName) == false) return Json(new { status = "ERROR", errorMessage = "The selected firmware package '" + fwName + "' has an invalid name. It cannot be installed." });

                    bool installSuccess = rmt.Firmware_Install(fwName);

                    // A false result from the server becomes "ERROR" with a generic message; the
                    // cause is only in the server's logs.
                    if (!installSuccess) return Json(new { status = "ERROR", errorMessage = "Failed to install firmware package '" + fwName + "'. Check server logs for details." });
                }

                return Json(new
                {
                    status = "OK",
                    JsonRequestBehavior.AllowGet
                });
            }
            catch (Exception ex)
            {
                Log.LogException(ex, Log.DebugLogging);
                return Json(new { status = "ERROR", errorMessage = ex.Message });
            }
        }

        /// <summary>
        /// Installs firmware from a network path using the directory credentials that
        /// SetUserCredentials put in session. If GetUNCDirectoryContents has not succeeded with a
        /// username and password first, both values are null when passed on.
        /// </summary>
        public ActionResult InstallFirmware_UNC(string uncPath = "")
        {
            try
            {
                bool isValidFile = false;
                using (RemotingPcClient rmt = GetRemotingClient(Session))
                {
                    string directoryUser = Session["DirectoryUser"] as string;
                    string directoryPass = Session["DirectoryPass"] as string;
                    isValidFile = rmt.Firmware_InstallFromUnc(uncPath, directoryUser, directoryPass);
                }

                // A false result from the server is reported as an invalid image file, whatever
                // the server's actual reason was.
                if (isValidFile)
                {

                    return Json(new
                    {
                        status = "OK",
                        JsonRequestBehavior.AllowGet
                    });

                }
                else
                {

                    return Json(new { status = "ERROR", errorMessage = "File is not a valid firmware image file." });

                }
            }
            catch (Exception ex)
            {
                Log.LogException(ex, Log.DebugLogging);
                return Json(new { status = "ERROR", errorMessage = ex.Message });
            }
        }

        /// <summary>
        /// The server call's outcome isn't inspected: "OK" means only that no exception was raised.
        /// </summary>
        public ActionResult UninstallFirmware(string fwName = "")
        {
            try
            {
                using (RemotingPcClient rmt = GetRemotingClient(Session))
                {
                    rmt.Firmware_Remove(fwName);
                }

                return Json(new
                {
                    status = "OK",
                    JsonRequestBehavior.AllowGet
                });
            }
            catch (Exception ex)
            {
                Log.LogException(ex, Log.DebugLogging);
                return Json(new { status = "ERROR", errorMessage = ex.Message });
            }
        }

        /// <summary>
        /// The tcId parameter is not used; the full list of installed BIOS packages is returned.
        /// </summary>
        public ActionResult BiosGetInsalled(string tcId = "")
        {
            try
            {
                using (RemotingPcClient rmt = GetRemotingClient(Session))
                {
                    return Json(new
                    {
                        status = "OK",
                        bioses = rmt.Bios_EnumInstalled(),
                        JsonRequestBehavior.AllowGet
                    });
                }
            }
            catch (Exception ex)
            {
                Log.LogException(ex, Log.DebugLogging);
                return Json(new { status = "ERROR", errorMessage = ex.Message });
            }
        }

        /// <summary>
        /// The BIOS actions below forward one argument set to a single server call and return its
        /// value under status "OK", so a false compatible, isInstalled, removed, installed or
        /// success field still comes with "OK" and the page must check that field itself.
        /// </summary>
        public ActionResult BiosIsCompatible(string biosName, string model)
        {
            try
            {
                using (RemotingPcClient rmt = GetRemotingClient(Session))
                {
                    return Json(new
                    {
                        status = "OK",
                        compatible = rmt.Bios_IsCompatibleWith(biosName, model),
                        JsonRequestBehavior.AllowGet
                    });
                }
            }
            catch (Exception ex)
            {
                Log.LogException(ex, Log.DebugLogging);
                return Json(new { status = "ERROR", errorMessage = ex.Message });
            }
        }

        public ActionResult BiosIsInstalled(string biosName)
        {
            try
            {
                using (RemotingPcClient rmt = GetRemotingClient(Session))
                {
                    return Json(new
                    {
                        status = "OK",
                        isInstalled = rmt.Bios_IsInstalled(biosName),
                        JsonRequestBehavior.AllowGet
                    });
                }
            }
            catch (Exception ex)
            {
                Log.LogException(ex, Log.DebugLogging);
                return Json(new { status = "ERROR", errorMessage = ex.Message });
            }
        }

        public ActionResult BiosRemove(string biosName)
        {
            try
            {
                using (RemotingPcClient rmt = GetRemotingClient(Session))
                {
                    return Json(new
                    {
                        status = "OK",
                        removed = rmt.Bios_Remove(biosName),
                        JsonRequestBehavior.AllowGet
                    });
                }
            }
            catch (Exception ex)
            {
                Log.LogException(ex, Log.DebugLogging);
                return Json(new { status = "ERROR", errorMessage = ex.Message });
            }
        }

        public ActionResult BiosInstall(string biosPackageName)
        {
            try
            {
                using (RemotingPcClient rmt = GetRemotingClient(Session))
                {
                    return Json(new
                    {
                        status = "OK",
                        installed = rmt.Bios_Install(biosPackageName),
                        JsonRequestBehavior.AllowGet
                    });
                }
            }
            catch (Exception ex)
            {
                Log.LogException(ex, Log.DebugLogging);
                return Json(new { status = "ERROR", errorMessage = ex.Message });
            }
        }

        /// <summary>
        /// Unlike InstallFirmware_UNC, credentials arrive as request parameters and nothing is read
        /// from or written to session.
        /// </summary>
        public ActionResult BiosInstallFromUnc(string biosUncPath, string fullUsername, string password)
        {
            try
            {
                using (RemotingPcClient rmt = GetRemotingClient(Session))
                {
                    return Json(new
                    {
                        status = "OK",
                        installed = rmt.Bios_InstallFromUnc(biosUncPath, fullUsername, password),
                        JsonRequestBehavior.AllowGet
                    });
                }
            }
            catch (Exception ex)
            {
                Log.LogException(ex, Log.DebugLogging);
                return Json(new { status = "ERROR", errorMessage = ex.Message });
            }
        }

        public ActionResult BiosFlash(string tcId, string biosName)
        {
            try
            {
                using (RemotingPcClient rmt = GetRemotingClient(Session))
                {
                    return Json(new
                    {
                        status = "OK",
                        success = rmt.Bios_Flash(tcId, biosName),
                        JsonRequestBehavior.AllowGet
                    });
                }
            }
            catch (Exception ex)
            {
                Log.LogException(ex, Log.DebugLogging);
                return Json(new { status = "ERROR", errorMessage = ex.Message });
            }
        }

        /// <summary>
        /// The path is passed to the server as given; creating it is entirely up to
        /// Share_CreateDirectory.
        /// </summary>
        public ActionResult CreateFolder(string folderPath = "")
        {
            try
            {
                using (RemotingPcClient rmt = GetRemotingClient(Session))
                {
                    rmt.Share_CreateDirectory(folderPath);
                }

                return Json(new
                {
                    status = "OK",
                    JsonRequestBehavior.AllowGet
                });
            }
            catch (Exception ex)
            {
                Log.LogException(ex, Log.DebugLogging);
                return Json(new { status = "ERROR", errorMessage = ex.Message });
            }
        }

        /// <summary>
        /// Unlike the other share actions, the deletion is done by this web process on its own file
        /// system, not through the remoting client. The client is used only to fetch the share's
        /// local root for the containment check, which finishes before anything is removed.
        /// </summary>
        public ActionResult DeleteFileFolder(string path, bool folder)
        {
            try
            {
                // GetFullPath collapses ".." segments and resolves a relative path against the
                // process's current directory, so the prefix test below compares absolute,
                // normalized paths.
                string fullPath = Path.GetFullPath(path);
                using (RemotingPcClient rmt = GetRemotingClient(Session))
                {
                    // Both sides are trimmed and given exactly one trailing separator so the test
                    // works on whole folder names: with root "D:\Images\", a target of
                    // "D:\ImagesOld\a" fails while "D:\Images\a\" passes, and the root itself also
                    // passes.
                    string root = Path.GetFullPath(Manager.Toolkit.NetPath.GetLocalPath(rmt.Share_GetUncPath())).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
                    string target = fullPath.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
                    // Case is ignored to match Windows path rules.
                    if (!target.StartsWith(root, StringComparison.OrdinalIgnoreCase))
                    {
                        return Json(new { status = "ERROR", errorMessage = "The specified path is outside the image store." });
                    }
                }

                if (folder)
                {
                    // A folder is handed to the shared EmptyFolder helper; a file is deleted
                    // directly, and a missing file raises no error from File.Delete.
                    Toolkit.Utils.EmptyFolder(new DirectoryInfo(fullPath), fullPath);
                }
                else
                {
                    System.IO.File.Delete(fullPath);
                }

                return Json(new
                {
                    status = "OK",
                    JsonRequestBehavior.AllowGet
                });
            }
            catch (Exception ex)
            {
                Log.LogException(ex, Log.DebugLogging);
                return Json(new { status = "ERROR", errorMessage = ex.Message });
            }
        }

        /// <summary>
        /// With root false, filePath is checked as given; with root true it is appended to the
        /// share's IP-based UNC path by plain concatenation, so filePath must supply its own
        /// leading separator. The resolved path is echoed as fpath.
        /// </summary>
        public ActionResult FileExists(string filePath = "", bool root = false)
        {
            try
            {
                using (RemotingPcClient rmt = GetRemotingClient(Session))
                {
                    string fpath = (!root) ? filePath : rmt.Share_GetIpUncPath() + filePath;

                    return Json(new
                    {
                        status = "OK",
                        exists = rmt.Share_FileExists(fpath),
                        fpath = fpath,
                        JsonRequestBehavior.AllowGet
                    });
                }
            }
            catch (Exception ex)
            {
                Log.LogException(ex, Log.DebugLogging);
                return Json(new { status = "ERROR", errorMessage = ex.Message });
            }
        }

        public ActionResult FolderExists(string folderPath = "")
        {
            try
            {
                using (RemotingPcClient rmt = GetRemotingClient(Session))
                {
                    return Json(new
                    {
                        status = "OK",
                        exists = rmt.Share_DirectoryExists(folderPath),
                        JsonRequestBehavior.AllowGet
                    });
                }
            }
            catch (Exception ex)
            {
                Log.LogException(ex, Log.DebugLogging);
                return Json(new { status = "ERROR", errorMessage = ex.Message });
            }

        }

        /// <summary>
        /// Returns the share's local path form rather than the UNC form, the same root
        /// DeleteFileFolder checks against.
        /// </summary>
        public ActionResult GetImageStoreRootPath()
        {
            try
            {
                using (RemotingPcClient rmt = GetRemotingClient(Session))
                {
                    return Json(new
                    {
                        status = "OK",
                        path = Manager.Toolkit.NetPath.GetLocalPath(rmt.Share_GetUncPath())
                    });
                }
            }
            catch (Exception ex)
            {
                Log.LogException(ex, Log.DebugLogging);
                return Json(new { status = "ERROR", errorMessage = ex.Message });
            }

        }

        /// <summary>
        /// Building the directory tree is delegated to DirectoryObject, which takes the open
        /// client; the filter is passed through unchanged.
        /// </summary>
        public ActionResult GetImageStoreDir(string filter = "")
        {
            try
            {
                using (RemotingPcClient rmt = GetRemotingClient(Session))
                {
                    return Json(new
                    {
                        status = "OK",
                        directory = DirectoryObject.GetImageStoreObject(rmt, filter)
                    });
                }
            }
            catch (Exception ex)
            {
                Log.LogException(ex, Log.DebugLogging);
                return Json(new { status = "ERROR", errorMessage = ex.Message });
            }
        }

        public ActionResult GetDirectoryContents(string path = "", string filter = "")
        {
            try
            {
                using (RemotingPcClient rmt = GetRemotingClient(Session))
                {

                    return Json(new
                    {
                        status = "OK",
                        directory = DirectoryObject.GetDirectoryObject(rmt, path, filter)
                    });
                }
            }
            catch (Exception ex)
            {
                Log.LogException(ex, Log.DebugLogging);
                return Json(new { status = "ERROR", errorMessage = ex.Message });
            }
        }

        /// <summary>
        /// First confirms the remote share can be opened with the supplied credentials; only then
        /// lists it and, when both username and password are non-empty, stores them in session for
        /// later UNC installs. A failed check returns a fixed message and leaves any earlier
        /// session credentials in place.
        /// </summary>
        public ActionResult GetUNCDirectoryContents(string path = "", string username = "", string pass = "", string filter = "")
        {
            try
            {
                using (RemotingPcClient rmt = GetRemotingClient(Session))
                {
                    bool uncConnect = rmt.Share_CanConnectRemoteShare(path, username, pass);

                    if (uncConnect)
                    {
                        if (!String.IsNullOrEmpty(username) && !String.IsNullOrEmpty(pass)) SetUserCredentials(username, pass);

                        DirectoryObject dir = DirectoryObject.GetDirectoryObject(rmt, path, filter);

                        return Json(new
                        {
                            status = "OK",
                            directory = dir
                        });
                    }
                    return Json(new { status = "ERROR", errorMessage = "Could not connect to the remote folder. Please verify your username, password and/or user permissions." });
                }
            }
            catch (Exception ex)
            {
                Log.LogException(ex, Log.DebugLogging);
                return Json(new { status = "ERROR", errorMessage = ex.Message });
            }
        }

        /// <summary>
        /// Reports whether the server's share exists; no path is involved.
        /// </summary>
        public ActionResult ImageStoreExists()
        {
            try
            {
                using (RemotingPcClient rmt = GetRemotingClient(Session))
                {

                    return Json(new
                    {
                        status = "OK",
                        exists = rmt.Share_Exists()
                    });
                }
            }
            catch (Exception ex)
            {
                Log.LogException(ex, Log.DebugLogging);
                return Json(new { status = "ERROR", errorMessage = ex.Message });
            }
        }

        /// <summary>
        /// Saves every uploaded file straight into the configured share folder under its bare name,
        /// on this web server's file system rather than through the remoting client; a request with
        /// no files still returns "OK".
        /// </summary>
        [HttpPost]
        public ActionResult SaveToImageStore()
        {
            try
            {
                for (int i = 0; i < Request.Files.Count; i++)
                {
                    HttpPostedFileBase file = Request.Files[i]; //Uploaded file
                    // Path.GetFileName drops any client-side folder part that some browsers
                    // include in the posted file name.
                    string fileName = Path.GetFileName(file.FileName);

                    string savePath = ShareSettings.Instance.SharePath;

                    string imgPath = Path.Combine(savePath, Path.GetFileName(file.FileName));
                    // An exception on any file stops the loop, leaving earlier files saved and
                    // later ones not, and the response is "ERROR".
                    file.SaveAs(imgPath);
                }

                return Json(new
                {
                    status = "OK",
                    JsonRequestBehavior.AllowGet
                });
            }
            catch (Exception ex)
            {
                Log.LogException(ex, Log.DebugLogging);
                return Json(new { status = "ERROR", errorMessage = ex.Message });
            }
        }


        /// <summary>
        /// Writes the three session keys that InstallFirmware_UNC reads; DirectoryAuth is set to
        /// true whatever values are stored.
        /// </summary>
        protected void SetUserCredentials(string user = "", string pass = "")
        {
            Session["DirectoryUser"] = user;
            Session["DirectoryPass"] = pass;
            Session["DirectoryAuth"] = true;
        }

        /// <summary>
        /// Builds the list of client-app entries for one configuration by reading each of its
        /// registry-style keys from the server and keeping those that parse as client apps
        /// supporting the configuration's platform.
        /// </summary>
        public ActionResult TCConfig_GetAvailableClientApps(string uid)
        {
            try
            {
                if (String.IsNullOrWhiteSpace(uid))
                {
                    // Thrown only to reach the catch below, so a blank ID comes back as "ERROR"
                    // with this text as errorMessage.
                    throw new Exception("Configuration ID not specified");
                }

                Log.LogDebug("TCConfig_GetAvailableConnections: uid " + uid);
                using (RemotingPcClient rmt = GetRemotingClient(Session))
                {
                    var configList = new List<XmlConfigHeader>();

                    // Key names and the configuration object come from two separate calls; xco
                    // supplies the platform each entry is matched against.
                    List<string> cfgList = rmt.XMLConfig_EnumerateRegKeys(uid);
                    XmlConfigObject xco = rmt.XMLConfig_GetConfigObject(uid);

                    foreach (string key in cfgList)
                    {
                        //allows us to filter out any settings that are not client apps or connections (ie modules, keyboard config)
                        if (key.StartsWith("user/software/"))
                        {
                            // Only config.xml keys under user/software/ and outside any legacy
                            // folder are fetched: "user/software/app/config.xml" is kept, while
                            // "user/software/legacy/app/config.xml" and
                            // "user/software/app/other.xml" are skipped before any further RPC.
                            if (!key.EndsWith("config.xml")) continue;
                            if (key.Contains("/legacy/")) continue;

                            // One more server round trip per surviving key, so the cost grows with
                            // the number of matching keys.
                            XmlConfigRegKey cr = rmt.XMLConfig_GetRegKey(uid, key);
                            XMLConfig x = new XMLConfig(cr.Value);

                            if (x.IsClientApp)
                            {
                                // Entries whose supported platforms lack the configuration's
                                // platform are dropped without notice.
                                if (x.SupportedPlatform.Contains(xco.Platform))
                                {
                                    configList.Add(new XmlConfigHeader()
                                    {
                                        GuiName = x.ConfigName,
                                        DisplayName = x.Name,
                                        Description = x.Description,
                                        Version = x.XmlVersion,
                                        IsClientApp = x.IsClientApp,
                                        ConnectionOnly = x.ConnectionOnly,
                                        IsConn = x.IsConn,
                                        ConnName = x.DecodedConnName,
                                        CategoryName = x.TypeName,
                                        RegKeyPath = x.Path,
                                        Id = 0,
                                        KeyId = cr.KeyId
                                    });
                                }
                            }
                        }
                    }

                    return Json(new
                    {
                        status = "OK",
                        items = configList,
                        JsonRequestBehavior.AllowGet
                    });
                }
            }
            catch (Exception ex)
            {
                Log.LogException(ex, Log.DebugLogging);
                return Json(new { status = "ERROR", errorMessage = ex.Message });
            }
        }
    }
}
