/*
 * Handles the web console's application-wide ASP.NET lifecycle events. Startup registers areas,
 * Web API and MVC routes and the global version filter, and logs any failure instead of throwing
 * it. Each request gets a fresh script nonce, stored in HttpContext.Items under "ScriptNonce" and
 * sent in the Content-Security-Policy header, and every outgoing cookie is marked Secure at
 * request end. Unhandled errors are logged and redirected to the BrimelioMgr Error action, except
 * 404s for common browser probe paths, which are cleared silently. Session start and end both go
 * through one static BrimelioMgrController.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Web;
using System.Web.Http;
using System.Web.Mvc;
using System.Web.Routing;
using System.Web.Security;

using Microsoft.AspNet.SignalR.Hubs;

using Brimelio.Manager.Console.Web.Controllers;
using Brimelio.Manager.Logging;
using Brimelio.Manager.Settings;

namespace Brimelio.Manager.Console.Web
{
    /// <summary>
    /// ASP.NET binds the Application_* and Session_* methods below by naming convention, so
    /// renaming any of them silently stops it from being called.
    /// </summary>
    public class IxlaZa : System.Web.HttpApplication
    {
        protected void Application_Start()
        {
            // Logged before the try so that startup is recorded even when registration fails.
            Log.LogMessage("Web Console application has started");
            try
            {
                AreaRegistration.RegisterAllAreas();
                WebApiConfig.Register(GlobalConfiguration.Configuration);
                RouteConfig.RegisterRoutes(RouteTable.Routes);

                // GlobalFilters applies to MVC controllers only, so every MVC view gets
                // ViewBag.WebConsoleVersion but Web API responses do not.
                GlobalFilters.Filters.Add(new VersionActionFilter());
            }
            catch (Exception ex)
            {
                // The exception is swallowed, so the application keeps running with whatever
                // registration finished before the failure.
                Log.LogException(ex);
            }
        }

        protected void Application_BeginRequest(Object sender, EventArgs e)
        {
            // Create a new nonce for every request. This ensures javascript is only executed when
            // the script tag is not tampered with.

            String nonce = Convert.ToBase64String(Guid.NewGuid().ToByteArray());
            // Sixteen GUID bytes in Base64 make a 24-character nonce ending in "=="; any inline
            // script must carry it in its nonce attribute or the browser refuses to run it.
            HttpContext.Current.Items["ScriptNonce"] = nonce;

            // Removing first leaves exactly one policy header carrying this request's nonce.
            Response.Headers.Remove("Content-Security-Policy");

            // Scripts may come only from this origin or carry the nonce, plugins are blocked, base
            // tags are limited to this origin, and only this origin may frame the pages.
            Response.Headers.Add("Content-Security-Policy",
            "script-src 'self' 'nonce-" + nonce +"'; object-src 'none'; base-uri 'self'; frame-ancestors 'self';");
        }

        protected void Application_End(Object sender, EventArgs e)
        {
            Log.LogWarning("Web Console application has stopped");
        }

        protected void Application_EndRequest(object sender, EventArgs e)
        {
            // Runs after the response is built, so cookies set by any controller are covered and
            // browsers send them only over HTTPS.
            foreach (string cookie in Response.Cookies.AllKeys)
            {
                if (Response.Cookies[cookie] != null)
                {
                    Response.Cookies[cookie].Secure = true;
                }
            }
        }
        /// <summary>
        /// Only 404s qualify, matched by path prefix, so "/.well-known/" also covers the devtools
        /// entry and "/robots.txt.bak" counts as ignored too; any exception returns false, so the
        /// error is handled normally.
        /// </summary>
        private bool ShouldIgnoreError(HttpException httpException)
        {
            try
            {
                if (httpException.GetHttpCode() != 404) return false;

                var path = Request.Path.ToLowerInvariant();

                var ignored = new[] {
                    "/.well-known/appspecific/com.chrome.devtools.json",
                    "/.well-known/",
                    "/favicon.ico",
                    "/robots.txt",
                    "/apple-touch-icon",
                    "/apple-touch-icon.png",
                    "/apple-touch-icon-precomposed.png",
                    "/browserconfig.xml",
                    "/crossdomain.xml",
                    "/manifest.json",
                    "/sw.js",
                    "/service-worker.js"
            };

                foreach (var prefix in ignored)
                {
                    if (path.StartsWith(prefix, StringComparison.OrdinalIgnoreCase))
                        return true;
                }

                return false;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Handle HTTP errors
        /// </summary>
        protected void Application_Error()
        {
            try
            {
                // Non-HTTP exceptions are wrapped as a 500 so the switch always has a status code;
                // for example, a NullReferenceException ends up as "Error 500".
                HttpException httpException = Server.GetLastError() as HttpException ?? new HttpException(500, "Internal Server Error", Server.GetLastError());

                if (ShouldIgnoreError(httpException))
                {
                    Context.ClearError();
                    return;
                }

                // description becomes the id route value of the redirect, and descriptionText goes
                // only to the log.
                String description = null;
                String descriptionText = "";

                // Check HTTP status code ...
                switch (httpException.GetHttpCode())
                {
                    case 401:
                        description = "Error 401";
                        descriptionText = "401 - Unauthorized resource request";
                        break;

                    case 403:
                        description = "Error 403";
                        descriptionText = "403 - Forbidden resource request";
                        break;

                    case 404:
                        description = "Error 404";
                        descriptionText = "404 - Resource not found";
                        break;

                    case 500:
                        description = "Error 500";
                        descriptionText = "500 - Internal server error";
                        break;

                    default:
                        // For example, a 405 gives description "Error405" and text "405 - Error".
                        description = "Error" + httpException.GetHttpCode().ToString(CultureInfo.InvariantCulture);
                        descriptionText = httpException.GetHttpCode().ToString(CultureInfo.InvariantCulture) + " - Error";
                        break;
                }

                // Logs the URL, path and client address, each on its own line.
                Log.LogWarning(string.Format("{0}.{1} URL: {2} {3} Path: {4} {5} User Address: {6} {7}",
                               descriptionText, Environment.NewLine, Request.Url, Environment.NewLine,
                               Request.Path, Environment.NewLine, Request.UserHostAddress, Environment.NewLine));

                // Redirects to BrimelioMgr/Error with the description as id; ClearError afterwards
                // stops ASP.NET from rendering its own error page.
                Response.RedirectToRoute("Default", new { controller = "BrimelioMgr", action = "Error", id = description });
                Context.ClearError();
            }

            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Handle the beginning of a session.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void Session_OnStart(Object sender, EventArgs e)
        {
            try
            {
                // Logs the current request through the wrapper.
                Log.LogMessage("{0}:{1}", "Session started for: ", new HttpRequestWrapper(Context.Request));

                // log off current user if already set
                // (should never happen)
                if (User.Identity.IsAuthenticated)
                {
                    FormsAuthentication.SignOut();
                }

                // Passes the raw HttpSessionState here, while Session_OnEnd wraps it in
                // HttpSessionStateWrapper for EndSession.
                mgrController.GetLoginSettings(Session);
            }
            catch (Exception ex)
            {
                Log.LogException(ex);
            }
        }

        /// <summary>
        /// Fires when a user's session expires
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void Session_OnEnd(Object sender, EventArgs e)
        {
            try
            {
                // No request exists at session end, so user, IP and session id can only come from
                // values stored in the session itself.
                if (Session != null)
                {
                    Log.LogMessage("Session ended for, User: {0} / IP: {1} / Session ID: {2}.", Session["Username"], Session["IPAddress"], Session["SessionId"]);
                    mgrController.EndSession(new HttpSessionStateWrapper(Session));
                }
                else
                {
                    Log.LogDebug("Session ended for unknown user. Session is null.");
                }
            }
            catch (Exception ex)
            {
                Log.LogException(ex);
            }
        }

        public override void Dispose()
        {
            base.Dispose();
        }

        public String GetIp(System.Web.HttpRequestBase request)
        {
            string ip = "0.0.0.0";
            try
            {
                if (request != null)
                {
                    string IP4Address = String.Empty;

                    if (string.IsNullOrEmpty(request.ServerVariables["HTTP_X_FORWARDED_FOR"]))
                    {
                        IP4Address = request.ServerVariables["REMOTE_ADDR"];
                    }
                    else
                    {
                        IP4Address = request.ServerVariables["HTTP_X_FORWARDED_FOR"].Split(",".ToCharArray(), StringSplitOptions.RemoveEmptyEntries).FirstOrDefault();
                    }
                    System.Net.IPAddress pAdress;
                    if (!System.Net.IPAddress.TryParse(IP4Address, out pAdress))
                        ip = System.Net.IPAddress.None.ToString();
                    else
                        ip = pAdress.ToString();
                }
                else
                {
                    ip = Request.UserHostAddress.ToString();
                }
            }

            catch (Exception ex)
            {
                ip = "0.0.0.0";
            }
            return ip;
        }

        /// <summary>
        /// One static controller, created once for the class and shared by every application
        /// instance, request and session.
        /// </summary>
        private static BrimelioMgrController mgrController = new BrimelioMgrController();
    }
}
