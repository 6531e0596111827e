/*
 * Exposes Windows sysprep settings to the web console as JSON actions. Each action opens a
 * remoting client from the session, calls one Sysprep_ method and reports "OK" or "ERROR" with the
 * exception message. Exceptions are logged and turned into error JSON instead of propagating. The
 * listing action starts with a "Default" entry built from the thin client's Windows version and
 * architecture. It then adds the stored named settings whose XML loads.
 */
using System;
using System.Collections.Generic;
using System.Web.Mvc;
using Brimelio.Manager.Client;
using Brimelio.Manager.Logging;
using System.Security.Cryptography;
using System.Web.UI;
using System.Web.UI.WebControls;
using Brimelio.Manager.Common;
using System.Reflection;
using Brimelio.Manager.Sysprep;
using Newtonsoft.Json;

namespace Brimelio.Manager.Console.Web.Controllers
{
    public partial class BrimelioMgrController : Controller
    {
        #region Sysprep handling members

        /// <summary>
        /// Removes the specified Windows sysprep setting.
        /// </summary>
        /// <param name="winSysprepName">Name of the win sysprep setting to remove.</param>
        /// <returns>A JSON object indicating the result of the operation.</returns>
        public ActionResult WindowsSysprepExecuteSettings(String winSysprepName)
        {
            try
            {
                // The client is disposed when the using block ends, whether by the return inside
                // it or by an exception.
                using (var client = GetRemotingClient(Session))
                {
                    var result = client.Sysprep_RemoveSettings(winSysprepName);
                    // A false return is turned into an exception so its message reaches the caller
                    // through the same catch path as remoting failures.
                    if (!result)
                        throw new Exception("Failed to remove the Windows Sysprep setting.");
                    // AllowGet lets this success result be returned to GET requests, which MVC's
                    // JsonResult otherwise refuses.
                    return Json(new { result = "OK" }, JsonRequestBehavior.AllowGet);
                }
            }
            catch (Exception ex)
            {
                // The exception is logged first, then only its message text is sent back in the
                // error field.
                Brimelio.Manager.Logging.Log.LogException(ex, Log.DebugLogging);
                return Json(new { result = "ERROR", error = ex.Message });
            }
        }

        /// <summary>
        /// Gets all Windows sysprep settings on this item.
        /// </summary>
        /// <param name="tcId">The item ID.</param>
        public ActionResult WindowsSysprepGetAllSettings(String tcId)
        {
            try
            {
                using (var client = GetRemotingClient(Session))
                {
                    // If no thin client is returned for tcId, the list stays empty and the
                    // response is still "OK".
                    var thinClient = client.ThinClient_Get(tcId);
                    SysprepSettings sysprep=null;
                    List<WindowsSysprepSettings> lstDisplaySettings = new List<WindowsSysprepSettings>();
                    if (thinClient != null)
                    {
                        // The unnamed default entry always comes first. Amd64 is chosen only when
                        // IsWow64 compares equal to true, and X86 otherwise.
                        lstDisplaySettings.Add(new WindowsSysprepSettings(new SysprepSettings(thinClient.WindowsVersion.Version, (thinClient.WindowsVersion.IsWow64 == true) ? ProcessorArchitecture.Amd64 : ProcessorArchitecture.X86), "Default"));
                        // Only WES7-or-later or Win10-or-later clients get the stored named
                        // settings; older versions receive just the default entry.
                        if (thinClient.WindowsVersion.IsWes7OrLater || thinClient.WindowsVersion.IsWin10OrLater)
                        {
                            var settingsList = client.Sysprep_EnumerateSettings();
                            foreach (string setting in settingsList)
                            {
                                 sysprep = new SysprepSettings(setting, thinClient.WindowsVersion.Version, (thinClient.WindowsVersion.IsWow64 == true) ? ProcessorArchitecture.Amd64 : ProcessorArchitecture.X86);
                                // A setting whose XML fails to load is skipped without an error.
                                // For example, three enumerated names with one bad XML give
                                // Default plus two entries.
                                if (sysprep.LoadXml(client.Sysprep_GetSettings(setting)))
                                {
                                    lstDisplaySettings.Add(new WindowsSysprepSettings(sysprep, setting));
                                }
                            }
                        }
                    }
                    // On success the error field is also set to "OK", next to the list under
                    // lstDisplaySettings.
                    return Json(new { result = "OK", error = "OK", lstDisplaySettings = lstDisplaySettings });
                }
            }
            catch (Exception ex)
            {
                Brimelio.Manager.Logging.Log.LogException(ex, Log.DebugLogging);
                // avoidNotification is sent as false on failure.
                return Json(new { result = "ERROR", error = ex.Message, avoidNotification = false });
            }
        }

        /// <summary>
        /// Removes the specified Windows sysprep setting.
        /// </summary>
        /// <param name="winSysprepName">Name of the win sysprep setting to remove.</param>
        /// <returns>A JSON object indicating the result of the operation.</returns>
        public ActionResult WindowsSysprepRemoveSetting(String winSysprepName)
        {
            try
            {
                using (var client = GetRemotingClient(Session))
                {
                    var result = client.Sysprep_RemoveSettings(winSysprepName);
                    // As in the action above, a false result from Sysprep_RemoveSettings is raised
                    // as an exception so its message is reported through the catch block.
                    if (!result)
                        throw new Exception("Failed to remove the Windows Sysprep setting.");
                    return Json(new { result = "OK" }, JsonRequestBehavior.AllowGet);
                }
            }
            catch (Exception ex)
            {
                Brimelio.Manager.Logging.Log.LogException(ex, Log.DebugLogging);
                return Json(new { result = "ERROR", error = ex.Message });
            }
        }
        #endregion
    }
}
