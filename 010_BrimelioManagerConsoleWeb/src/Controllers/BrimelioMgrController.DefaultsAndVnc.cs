/*
 * Backs the manager web console with shared default settings, static failed-login and lockout
 * tables, and actions for the wallpaper folder on the image share, noVNC session tracking, VNC
 * connection setup, shadowing control and a debug page. Most actions open a remoting client from
 * the current session through GetRemotingClient, call the manager server, and answer with JSON
 * whose Status is "OK" or "ERROR". Exceptions are logged and turned into ERROR replies rather than
 * propagated. VNC state lives in session keys: the active-session map under "VNCActiveSessions"
 * and the connection values that SetVNCVars writes. StartStopMonitoring checks SetVNCShadow before
 * it sends any shadowing RPC.
 */
using System;
using System.IO;
using System.Web.Mvc;
using System.Linq;
using Brimelio.Manager.Common;
using Brimelio.Manager.Client;
using Brimelio.Manager.Console.Web.Toolkit;
using Brimelio.Manager.Logging;
using Brimelio.Manager.Toolkit;
using System.Collections.Generic;

namespace Brimelio.Manager.Console.Web.Controllers
{
    [Authorize]
    public partial class BrimelioMgrController : Controller
    {
        protected System.Timers.Timer timer = null;

        #region Constructors/Destructor
        public BrimelioMgrController()
        {
        }
        #endregion

        #region Class defaults
        /// <summary>
        /// The minimum Manger Server supported by the Controller .
        /// </summary>
        protected static Version MinMgrServerVersion = new Version(5, 2, 0, 5); //5.2 Sp5
        /// <summary>
        /// Static connection defaults shared by every controller instance; 5900 is the standard VNC
        /// port, though SetVNCVars uses the literal 5900 rather than this field when the endpoint
        /// carries no port.
        /// </summary>
        protected static String mgrHost = "localhost";
        protected static String webConsoleVersion = "1.0.0.0";
        protected static Int32 mgrPort = 11132;
        protected static Int32 vncPort = 5900;
        /// <summary>
        /// These limits and the lookup tables below are static, so one set of values and counts is
        /// shared by all requests in the application; the tables compare keys ignoring case, so
        /// "Admin" and "admin" share an entry.
        /// </summary>
        protected static int maxFailedAttemptsFromAddress = 10;
        protected static int maxFailedAttemptsWithName = 5;
        protected static int addressLockoutTime = 60000;
        protected static int userLockoutTime = 60000;
        protected static int publicActivityTime = 5;
        protected static int privateActivityTime = 30;
        protected static String g_tempFolderPath = ""; 

        // a) Keeps a list of failed login attempts
        public static Dictionary<string, int> failedAttempts = new Dictionary<string, int>(StringComparer.InvariantCultureIgnoreCase);
        // b) Keeps a track time taken to dispose Address that have completed Time lockouts.
        public static Dictionary<string, System.Threading.Timer> lockedOutIP = new Dictionary<string, System.Threading.Timer>(StringComparer.InvariantCultureIgnoreCase);
        // c) Keeps a track time taken to dispose Username that have completed Time lockouts.
        public static Dictionary<string, System.Threading.Timer> lockedOutUsers = new Dictionary<string, System.Threading.Timer>(StringComparer.InvariantCultureIgnoreCase);  
        // d) Keeps a track of IP with their lockout start time.
        public static Dictionary<string, DateTime> lockedOutIPStartTime = new Dictionary<string, DateTime>(StringComparer.InvariantCultureIgnoreCase); 
        // e) Keeps a track of Users with their lockout start time.
        public static Dictionary<string, DateTime> lockedOutUsersStartTime = new Dictionary<string, DateTime>(StringComparer.InvariantCultureIgnoreCase);
        // f) This is needed to check if the same username and the same IP address is accessing the Login page to start the LockOut timer.
        public static List<string> previousLoginAttempts = new List<string>(); 
        private static readonly int StableThreshold = 3;
        private static readonly int IntervalMilliseconds = 1000;
        #endregion

        #region Actions for WallpaperDialog

        /// <summary>
        /// POST only: gets the share's UNC path, impersonates the share account, ensures a
        /// "wallpapers" subfolder exists, and returns its listing as HTML from
        /// GetDirectoryContents.
        /// </summary>
        [HttpPost]
        public ActionResult WallpaperDirContents()
        {
            try
            {
                string uncPath;
                string fullPath;

                // Impersonation covers the existence check, folder creation and the listing.
                using (var rmt = GetRemotingClient(Session))
                {
                    // The UNC path is read before impersonation starts, through the remoting
                    // client that carries the console session's connection.
                    uncPath = rmt.Share_GetUncPath();

                    // The using block disposes the impersonation object on every exit, including
                    // the early ERROR return and the OK return inside it.
                    using (var wi = new WinImpersonation(rmt.Share_GetUsername(), rmt.Share_GetPassword()))
                    {
                        wi.NetImpersonate();

                        // A missing share root is reported as ERROR and is not created; only the
                        // wallpapers subfolder is created on demand.
                        if (!Directory.Exists(uncPath))
                        {
                            Log.LogWarning("ImageStore (" + uncPath + ") directory not found");

                            return Json(new { Status = "ERROR", Message = "ImageStore directory not found or inaccessible" }); //---
                        }

                        // A share path such as \\host\share yields \\host\share\wallpapers.
                        fullPath = Path.Combine(uncPath, "wallpapers");
                        if (!Directory.Exists(fullPath))
                            Directory.CreateDirectory(fullPath);

                        // The listing is built while still impersonating, so the folder is read
                        // with the share account rather than the web process account.
                        var html = GetDirectoryContents(fullPath, "");

                        return Json(new { Status = "OK", Html = html }); //---
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure, whether from remoting, impersonation or file access, becomes an
                // ERROR reply that carries the exception message.
                Log.LogException(ex, true);

                return Json(new { Status = "ERROR", Message = ex.Message }); //---
            }
        }
        #endregion

        #region Actions for VNC session

        /// <summary>
        /// Records a vncId-to-tcId pairing in the session map. The map is created on first use, and
        /// a repeated vncId keeps its first tcId, because a duplicate is ignored rather than
        /// overwritten.
        /// </summary>
        public ActionResult AddVNCSession(string vncId, string tcId)
        {
            try
            {
                // A missing session or an empty id ends the call before any session state is read
                // or changed.
                if (Session == null || string.IsNullOrEmpty(vncId) || string.IsNullOrEmpty(tcId))
                {
                    return Json(new { Status = "ERROR", Message = "Failed to add the VNC session id.", JsonRequestBehavior.AllowGet });
                }

                // If this key holds anything other than a Dictionary<String, String>, the cast
                // throws and the catch block returns ERROR.
                var noVNCSessions = ((Dictionary<String, String>)Session["VNCActiveSessions"]);

                if (noVNCSessions == null)
                {
                    noVNCSessions = new Dictionary<String, String>();
                }

                if (!noVNCSessions.ContainsKey(vncId))
                {
                    noVNCSessions.Add(vncId, tcId);
                }

                // Writing back is what stores a newly created map; for an existing map it stores
                // the same object again.
                Session["VNCActiveSessions"] = noVNCSessions;

                return Json(new { Status = "OK" }, JsonRequestBehavior.AllowGet);
            }
            catch (Exception ex)
            {
                Log.LogException(ex, Log.DebugLogging);

                return Json(new { Status = "ERROR", Message = ex.Message, JsonRequestBehavior.AllowGet });
            }
        }
        /// <summary>
        /// Asks the manager for the noVNC authentication cookie of the given thin client and
        /// returns it in JSON; the empty default id is passed on unchanged.
        /// </summary>
        public ActionResult AuthVNCSession(string tcId = "")
        {
            try
            {
                using (var rmt = GetRemotingClient(Session))
                {
                    var authCookie = rmt.NoVnc_GetAuthCookie(tcId);

                    return Json(new { Status = "OK", AuthCookie = authCookie }, JsonRequestBehavior.AllowGet);
                }
            }
            catch (Exception ex)
            {
                Log.LogException(ex, Log.DebugLogging);

                return Json(new { Status = "ERROR", Message = ex.Message }, JsonRequestBehavior.AllowGet);
            }
        }

        /// <summary>
        /// Removes a vncId from the session map. tcId is only checked for being non-empty and is
        /// never compared with the stored value. A missing map or key still yields OK, so repeated
        /// calls are harmless.
        /// </summary>
        public ActionResult RemoveVNCSession(string vncId, string tcId)
        {
            try
            {
                if (Session == null || string.IsNullOrEmpty(vncId) || string.IsNullOrEmpty(tcId))
                {
                    return Json(new { Status = "ERROR", Message = "Failed to remove the VNC session id.", JsonRequestBehavior.AllowGet });
                }

                var noVNCSessions = ((Dictionary<String, String>)Session["VNCActiveSessions"]);

                if (noVNCSessions != null)
                {
                    if (noVNCSessions.ContainsKey(vncId))
                    {
                        noVNCSessions.Remove(vncId);
                    }

                    Session["VNCActiveSessions"] = noVNCSessions;
                }

                return Json(new { Status = "OK", JsonRequestBehavior.AllowGet });
            }
            catch (Exception ex)
            {
                Log.LogException(ex, Log.DebugLogging);

                return Json(new { Status = "ERROR", Message = ex.Message, JsonRequestBehavior.AllowGet });
            }
        }

        /// <summary>
        /// Resolves the thin client, asks the manager for its VNC endpoint, and stores destination
        /// address, port, id, local address, agent type name and client name in session keys for
        /// the VNC page that follows.
        /// </summary>
        public ActionResult SetVNCVars(String tcId)
        {
            try
            {
                if (Session != null && !string.IsNullOrEmpty(tcId))
                {
                    using (var rmt = GetRemotingClient(Session))
                    {
                        var tc = rmt.ThinClient_Get(tcId);

                        var endpoint = rmt.ThinClient_GetVncEndPoint(tc.Id);
                        // Declared as object so that port can hold either the string parsed from
                        // the endpoint or the integer 5900, which means the stored session value
                        // differs in type between the two cases.
                        object ip = "", port = "";

                        if (endpoint.Contains(':'))
                        {
                            var items = endpoint.Split(':');
                            ip = items[0];
                            port = items[1];
                        }
                        else
                        {
                            ip = tc.IP;
                            port = 5900;
                        }

                        Session["VNCServerDestinationIP"] = ip;
                        Session["VNCDestinationPort"] = port;
                        Session["VNCTcId"] = tc.Id;
                        // Stored as the string form of the address returned by Host.GetIPAddress.
                        Session["VNCIP"] = Host.GetIPAddress().ToString();
                        Session["VNCTcAgentType"] = tc.AgentType.GetName();
                        Session["VNCName"] = tc.Name;

                        return Json(new { Status = "OK" }, JsonRequestBehavior.AllowGet);
                    }
                }
                else
                {
                    // Thrown so that a null session or empty id goes through the same logging and
                    // ERROR reply as other failures.
                    throw new Exception("VNC IP sting is null");
                }
            }
            catch (Exception ex)
            {
                Log.LogDebug("Failed to set the VNC variables for: User: {0} / IP: {1} / Session ID: {2}.", Session["Username"], Session["IPAddress"], Session["SessionId"]);
                Log.LogException(ex, Log.DebugLogging);

                return Json(new { Status = "ERROR", Message = ex.Message });
            }
        }

        /// <summary>
        /// Only reads configuration: returns whether the client's config group enables VNC at boot,
        /// true for an Unknown platform, and false when no group is found, the key cannot be
        /// opened, or the agent type is not handled.
        /// </summary>
        protected bool SetVNCShadow(RemotingPcClient rmt, ThinClient tc)
        {
            Int32 keyVar = 0;
            Int32 cfgGrp = 0;
            Boolean onBoot = false;

            if (tc.Platform == ClientPlatform.Unknown)
            {
                return true;
            }

            // The group id is assigned inside the condition; a result of zero or less leaves
            // onBoot false.
            if ((cfgGrp = rmt.ConfigGroup_FindThinClientGroupId(tc.Id)) > 0)
            {
                // Get onBoot - true value to turn on start attached session on boot

                switch (tc.AgentType)
                {
                    case AgentType.CMCE:

                        keyVar =
                            rmt.Reg_OpenKey(
                                rmt.Reg_OpenRoot(cfgGrp, false),
                                @"registry.reg\HKEY_CURRENT_USER\Software\PrinoTec\VNCCE",
                                false
                            );
                        // A handle of zero or less means the key was not opened, so onBoot keeps
                        // its false default.
                        if (keyVar > 0)
                            onBoot = rmt.Reg_GetValue(keyVar, "OnBoot").Boolean;

                        break;

                    case AgentType.XTC:
                    case AgentType.CMLX:

                        // The major version picks the settings file: 9 or 12 reads VNCEnable from
                        // sessions.conf, while 10 or 11 reads on_boot from vnc.cfg. The else-if
                        // test is the exact complement, so one branch always runs for these agent
                        // types.
                        if (tc.Version.Major < 10 || tc.Version.Major >= 12)
                        {
                            keyVar =
                               rmt.Reg_OpenKey(
                                   rmt.Reg_OpenRoot(cfgGrp, false),
                                   @"sessions.conf\HKEY_LOCAL_MACHINE\Software\PrinoTec\Term",
                                   false
                               );
                            if (keyVar > 0)
                                onBoot = rmt.Reg_GetValue(keyVar, "VNCEnable").Boolean;
                        }
                        else if (tc.Version.Major >= 10 && tc.Version.Major < 12)
                        {
                            keyVar =
                               rmt.Reg_OpenKey(
                                   rmt.Reg_OpenRoot(cfgGrp, false),
                                   @"registry.ini\system\vnc.cfg",
                                   false
                               );
                            if (keyVar > 0)
                                onBoot = rmt.Reg_GetValue(keyVar, "on_boot").Boolean;
                        }

                        break;


                }

            }

            return onBoot;
        }
        #endregion

        #region Actions for start/stop monitoring

        /// <summary>
        /// Sends START_SHADOWING or STOP_SHADOWING only when SetVNCShadow returns false. When it
        /// returns true, as for an Unknown platform or boot-enabled shadowing, no RPC is sent but
        /// the reply is still OK. With start omitted, the request means stop.
        /// </summary>
        public ActionResult StartStopMonitoring(String tcId, Boolean start = false)
        {
            try
            {
                if (Session != null && !string.IsNullOrEmpty(tcId))
                {
                    using (var rmt = GetRemotingClient(Session))
                    {
                        var tc = rmt.ThinClient_Get(tcId);

                        if (!SetVNCShadow(rmt, tc))
                        {
                            if (start)
                            {
                                // RPC_CallAndWait keeps the request open until that call returns,
                                // and the debug log records who triggered the change.
                                rmt.RPC_CallAndWait(tc.Id, ThinClientOperationType.START_SHADOWING);
                                Log.LogDebug("Started VNC Shadowing for: Client Name: {0}, User: {1} / IP: {2} / Session ID: {3}.", tc.Name, Session["Username"], Session["IPAddress"], Session["SessionId"]);
                            }
                            else
                            {
                                rmt.RPC_CallAndWait(tc.Id, ThinClientOperationType.STOP_SHADOWING);
                                Log.LogDebug("Stopped VNC Shadowing for: Client Name: {0}, User: {1} / IP: {2} / Session ID: {3}.", tc.Name, Session["Username"], Session["IPAddress"], Session["SessionId"]);
                            }
                        }

                        return Json(new { Status = "OK", JsonRequestBehavior.AllowGet });
                    }
                }
                else
                {
                    // A null session or empty id is routed to the catch block, so the caller gets
                    // a logged ERROR reply.
                    throw new Exception("Thin Client ID is invalid");
                }
            }
            catch (Exception ex)
            {
                Log.LogException(ex, Log.DebugLogging);

                return Json(new { Status = "ERROR", Message = ex.Message, JsonRequestBehavior.AllowGet });
            }
        }
        #endregion


        #region Debug Actions
        /// <summary>
        /// Builds an HTML page from session values and links to several other actions;
        /// null-conditional reads let it render even when Session is null.
        /// </summary>
        public ActionResult DebugInfo()
        {
            try
            {
                var debugInfo = new
                {
                    SessionId = Session?.SessionID,
                    SessionIsNull = Session == null,
                    UserName = Session?["Username"] as string,
                    MgrHost = Session?["MgrHostAddr"] as string,
                    MgrPort = Session?["MgrPort"],
                    Timestamp = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")
                };

                // Every session-derived value is HTML-encoded before insertion, and the port goes
                // through Convert.ToString because it is stored as object.
                var html = $@"
                <html>
                <head><title>Debug Information</title></head>
                <body>
                    <h2>Fabrikam Web Console Debug Information</h2>
                    <p><strong>Timestamp:</strong> {debugInfo.Timestamp}</p>
                    <p><strong>Session ID:</strong> {System.Net.WebUtility.HtmlEncode(debugInfo.SessionId)}</p>
                    <p><strong>Session Is Null:</strong> {debugInfo.SessionIsNull}</p>
                    <p><strong>User Name:</strong> {System.Net.WebUtility.HtmlEncode(debugInfo.UserName)}</p>
                    <p><strong>Manager Host:</strong> {System.Net.WebUtility.HtmlEncode(debugInfo.MgrHost)}</p>
                    <p><strong>Manager Port:</strong> {System.Net.WebUtility.HtmlEncode(Convert.ToString(debugInfo.MgrPort))}</p>
                    <hr>
                    <h3>Test API Endpoints:</h3>
                    <p><a href='/BrimelioMgr/GetTcLog' target='_blank'>Test GetTcLog</a></p>
                    <p><a href='/BrimelioMgr/GetSummaryGroupTree' target='_blank'>Test GetSummaryGroupTree</a></p>
                    <p><a href='/BrimelioMgr/GetThinClientRecoveryList' target='_blank'>Test GetThinClientRecoveryList</a></p>
                    <p><a href='/BrimelioMgr/HasConfigGroup' target='_blank'>Test HasConfigGroup</a></p>
                </body>
                </html>";

                return Content(html, "text/html");
            }
            catch (Exception ex)
            {
                // On failure, the page shows the exception message and stack trace, both
                // HTML-encoded.
                return Content($"<html><body><h2>Debug Error</h2><p>{System.Net.WebUtility.HtmlEncode(ex.Message)}</p><p>{System.Net.WebUtility.HtmlEncode(ex.StackTrace)}</p></body></html>", "text/html");
            }
        }
        #endregion
    }
}
