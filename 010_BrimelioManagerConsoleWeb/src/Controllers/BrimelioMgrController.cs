/*
 * Serves the web console's MVC pages: login, lockout, logoff, error, the main index and the VNC
 * view. It also provides helpers that build a remoting client for the configured manager host and
 * JSON settings with IP address converters. The controller requires authorization, so only actions
 * marked AllowAnonymous are reachable without signing in. Login and Lockout read the same IP and
 * username lockout dictionaries and session values, which must be filled in before the lockout
 * pages can report a wait time.
 */
using Newtonsoft.Json;
using System;
using System.Net;
using Brimelio.Manager.Client;
using Brimelio.Manager.Console.Web.Hubs;
using Brimelio.Manager.Console.Web.Toolkit;
using Brimelio.Manager.Logging;
using Brimelio.Manager.Settings;
using System.Web;
using System.Web.Mvc;
using System.Xml;

namespace Brimelio.Manager.Console.Web.Controllers
{
    [Authorize]
    public partial class BrimelioMgrController : Controller
    {
        #region Client Helper Methods

        /// <summary>
        /// Returns a client for the manager host and port from WebConsoleSettings. It throws if the
        /// session is null or if its "Authenticated" value is anything other than the exact string
        /// "true", including when that value is missing.
        /// </summary>
        private RemotingPcClient GetRemotingClient(HttpSessionStateBase sessionState)
        {
            if (sessionState == null)
                throw new Exception("Session is null");
            
            string brimelioMgrIP = WebConsoleSettings.Instance.MgrHost;
            // Resolves the configured host through DNS and passes the resulting host name to the
            // client along with the raw address; a lookup failure throws here.
            string managerHostEntry = Dns.GetHostEntry(brimelioMgrIP).HostName;
            int brimelioMgrPort = WebConsoleSettings.Instance.MgrPort;

            // instantiate a new remoting client
            RemotingPcClient remotingClient = new RemotingPcClient(brimelioMgrIP, brimelioMgrPort, managerHostEntry);

            string authenticatedSession = (string)sessionState["Authenticated"];
            if (string.IsNullOrEmpty(authenticatedSession) || authenticatedSession != "true")
                throw new Exception("Session is not authenticated");

            return remotingClient;
        }

        private JsonSerializerSettings GetJsonSerializerSettings()
        {
            // Adds converters so IPAddress and IPEndPoint values serialize through the custom
            // converters, and writes compact output with no indentation.
            JsonSerializerSettings settings = new JsonSerializerSettings();
            settings.Converters.Add(new JsonIPAddressConverter());
            settings.Converters.Add(new JsonIPEndPointConverter());
            settings.Formatting = Newtonsoft.Json.Formatting.None;
            return settings;
        }

        protected void SessionExpiration(HttpSessionStateBase sessionState)
        {
            // Logs the session ID and then hands the session to EndSession.
            Log.LogDebug("# SessionExpiration: " + sessionState.SessionID);
            EndSession(sessionState);
        }

        #endregion

        /// <summary>
        /// Anonymous access lets this page be shown to users who are not signed in; replaceAll is
        /// passed to the view through ViewBag.
        /// </summary>
        [AllowAnonymous, HandleError]
        public ActionResult Error(string msg, bool replaceAll = false)
        {
            ViewBag.ReplaceAll = replaceAll;
            ViewBag.Exception = msg;

            return View();
        }

        [AllowAnonymous]
        public ActionResult WellKnown()
        {

            // Returns an empty response body.
            return new EmptyResult();

        }

        public ActionResult Index()
        {
            ViewBag.IsDebug = false;

            return View();
        }
        [AllowAnonymous]
        public ActionResult Lockout(string msg)
        {
            try
            {
                string ip = Request.UserHostAddress;
                string username = (string)Session["UsernameLastAttempt"];

                // The IP lockout check runs first, so it applies even to users who are already
                // authenticated.
                if (lockedOutIP.ContainsKey(ip))
                {

                    // Dividing the session value by 1000 turns it into seconds for AddSeconds. For
                    // example, 90000 gives 90 seconds; if the lockout began 30 seconds ago, ts is
                    // 60 seconds and the text becomes "1 minute" with blank parts kept as spaces.
                    // If the session value is missing, the cast throws, the catch below runs, and
                    // the view is shown with no message.
                    int lockoutLimit_ms = (int)Session["AddressLockoutTime"] / 1000;
                    TimeSpan ts = lockedOutIPStartTime[ip].AddSeconds(lockoutLimit_ms) - DateTime.Now;
                    var result = string.Format("{0} {1} {2} {3}", ts.Days > 0 ? ts.Days.ToString() + " days" : string.Empty, ts.Hours > 0 ? ts.Hours.ToString() + " hours" : string.Empty, ts.Minutes > 0 ? ts.Minutes > 1 ? ts.Minutes.ToString() + " minutes" : ts.Minutes.ToString() + " minute" : string.Empty, ts.Seconds > 0 ? ts.Seconds.ToString() + " seconds" : string.Empty);
                    ViewBag.Message = "The IP Address has been locked out due to too many unsuccessful attempts. You must wait " + result + " before you can login again.";
                }
                else if (!string.IsNullOrEmpty(username) && lockedOutUsers.ContainsKey(username) && !this.User.Identity.IsAuthenticated)
                {
                    int lockoutLimit_ms = (int)Session["UserLockoutTime"] / 1000;
                    TimeSpan ts = lockedOutUsersStartTime[username].AddSeconds(lockoutLimit_ms) - DateTime.Now;
                    var result = string.Format("{0} {1} {2} {3}", ts.Days > 0 ? ts.Days.ToString() + " days" : string.Empty, ts.Hours > 0 ? ts.Hours.ToString() + " hours" : string.Empty, ts.Minutes > 0 ? ts.Minutes > 1 ? ts.Minutes.ToString() + " minutes" : ts.Minutes.ToString() + " minute" : string.Empty, ts.Seconds > 0 ? ts.Seconds.ToString() + " seconds" : string.Empty);
                    ViewBag.Message = "You have been locked out due to too many unsuccessful attempts. You must wait " + result + " before you can login again.";
                }
                else
                {
                    // If no lockout applies, the caller's message is shown as is.
                    ViewBag.Message = msg;
                }

                return View();
            }
            catch (Exception ex)
            {
                // Any failure is logged, and the view is still returned with whatever ViewBag
                // values were already set.
                Log.LogException(ex, Log.DebugLogging);
                return View();
            }
        }

        [AllowAnonymous]
        public ActionResult Login(string msg)
        {
            try
            {
                // Lockout checks use the IP returned by GetIp, not UserHostAddress.
                string ip = GetIp(Request).ToString();

                if (lockedOutIP.ContainsKey(ip))
                {
                    return RedirectToAction("Lockout", "BrimelioMgr");
                }
                else if (!string.IsNullOrEmpty((string)Session["UsernameLastAttempt"]) && lockedOutUsers.ContainsKey((string)Session["UsernameLastAttempt"]) && !this.User.Identity.IsAuthenticated)
                {
                    return RedirectToAction("Lockout", "BrimelioMgr");
                }
                else if (this.User.Identity.IsAuthenticated)
                {
                    return RedirectToAction("Index", "BrimelioMgr");
                }

                ViewBag.Message = msg;
                return View();
            }
            catch (Exception ex)
            {
                Log.LogException(ex, Log.DebugLogging);
                return View();
            }
        }

        [AllowAnonymous]
        public ActionResult LoginFailed(string msg)
        {
            ViewBag.Message = msg;
            return View();
        }

        [AllowAnonymous]
        public ActionResult Logoff(string msg)
        {
            ViewBag.Message = msg;
            return View();
        }

        public ActionResult VNC()
        {
            try
            {
                // Copies the VNC connection details from the session into ViewBag; any key that
                // was never set is passed to the view as null.
                ViewBag.VNC_DestinationIP = Session["VNCServerDestinationIP"];
                ViewBag.VNC_DestinationPort = Session["VNCDestinationPort"];
                ViewBag.VNC_TcID = Session["VNCTcId"];
                ViewBag.VNC_Name = Session["VNCName"];
                ViewBag.Session_Id = Session["SessionId"];
                ViewBag.VNC_Port = Session["VNCPort"];
                ViewBag.VNC_IP = Session["VNCIP"];
                ViewBag.VNC_TcAgentType = Session["VNCTcAgentType"];
                ViewBag.HasError = false;
                ViewBag.Error = "";
                return View();
            }
            catch (Exception ex)
            {
                Log.LogException(ex, Log.DebugLogging);
                ViewBag.HasError = true;
                ViewBag.Error = ex.Message;
                // On failure the exception message is logged and the user is sent to the anonymous
                // Error action.
                return RedirectToAction("Error", "BrimelioMgr", ex.Message);
            }
        }
    }
}
