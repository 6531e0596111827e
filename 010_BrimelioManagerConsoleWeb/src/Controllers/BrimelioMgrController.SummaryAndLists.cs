/*
 * Exposes three actions that read thin-client or template data through a remoting client from
 * GetRemotingClient(Session) and answer with JSON. GetSummaryInfo and GetThinClientList fetch the
 * same group client list, but each stores the group id under its own session key. GetSummaryInfo
 * reduces the list to grouped counts, GetTemplates returns sorted template lists, and
 * GetThinClientList writes the list straight to the response stream. On failure every action logs
 * the exception and answers with Result "ERROR" and the exception message.
 */
using Microsoft.Win32;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web.Mvc;
using System.Management;
using System.Text.RegularExpressions;
using Brimelio.Manager.Client;
using Brimelio.Manager.Logging;
using Brimelio.Manager.Common;
using Brimelio.Manager.Toolkit;
using System.Security.Cryptography;
using System.Data.SqlClient;
using System.Data;

namespace Brimelio.Manager.Console.Web.Controllers
{
    public partial class BrimelioMgrController : Controller
    {
        /// <summary>
        /// Builds three count sections over the same list: "All" covers every client, "xprt" only
        /// ClientPlatform.Windows, and "mxState" only Linux_163 and Linux_164. Each section filters
        /// the full list again rather than reusing the first pass. Only "All" has a Platform
        /// breakdown, because the other two sections are already limited by platform. Status and
        /// Platform labels come from GetDisplayName, while Model and Version labels are the raw
        /// values.
        /// </summary>
        public ActionResult GetSummaryInfo(int grpId = 0)
        {
            try
            {
                // The using block disposes the remoting client once the response object has been
                // built.
                using (var mgr = GetRemotingClient(Session))
                {
                    List<ThinClient> thinClientList = mgr.ThinClient_GetGroupClientList(grpId);
                    // These keys are separate from CurrentTreeGroup, which GetThinClientList sets.
                    // The summary view and the list view therefore each remember their own group.
                    Session["SummaryTcList"] = thinClientList;
                    Session["SummaryTreeGroup"] = grpId;
                    // Check-in counts are bucketed by Timestamp rounded with RoundTime(30) and
                    // formatted to the minute on a 24-hour clock. Clients whose rounded times format
                    // to the same text share one label, for example three clients that all round to
                    // "03-14-2024 22:30" give one entry with count 3. mxState merges MiND_True and
                    // MiND_Cell into one family. An empty group yields empty arrays and TotalCount 0.
                    var statusObj = new
                    {
                        Result = "OK",
                        Summary = new
                        {
                            All = new
                            {
                                Count = thinClientList.GroupBy(n => n.Timestamp.RoundTime(30).ToString("MM-dd-yyyy HH:mm")).Select(tc => new { label = tc.Key, count = tc.Where(n => n.Timestamp.RoundTime(30).ToString("MM-dd-yyyy HH:mm") == tc.Key).Count() }),
                                Model = thinClientList.GroupBy(n => n.Model).Select(tc => new { label = tc.Key, count = tc.Where(n => n.Model == tc.Key).Count() }),
                                Platform = thinClientList.GroupBy(n => n.Platform).Select(tc => new { label = tc.Key.GetDisplayName(), count = tc.Where(n => n.Platform == tc.Key).Count() }),
                                Status = thinClientList.GroupBy(n => n.Status).Select(tc => new { label = tc.Key.GetDisplayName(), count = tc.Where(n => n.Status == tc.Key).Count() }),
                                TotalCount = thinClientList.Count(),
                                Version = thinClientList.GroupBy(n => n.VersionString).Select(tc => new { label = tc.Key, count = tc.Where(n => n.VersionString == tc.Key).Count() })
                            },

                            xprt = new
                            {
                                Count = thinClientList.Where(s => s.Platform == ClientPlatform.Windows).GroupBy(n => n.Timestamp.RoundTime(30).ToString("MM-dd-yyyy HH:mm")).Select(tc => new { label = tc.Key, count = tc.Where(n => n.Timestamp.RoundTime(30).ToString("MM-dd-yyyy HH:mm") == tc.Key).Count() }),
                                Model = thinClientList.Where(s => s.Platform == ClientPlatform.Windows).GroupBy(n => n.Model).Select(tc => new { label = tc.Key, count = tc.Where(n => n.Model == tc.Key).Count() }),
                                Status = thinClientList.Where(s => s.Platform == ClientPlatform.Windows).GroupBy(n => n.Status).Select(tc => new { label = tc.Key.GetDisplayName(), count = tc.Where(n => n.Status == tc.Key).Count() }),
                                TotalCount = thinClientList.Where(s => s.Platform == ClientPlatform.Windows).Count(),
                                Version = thinClientList.Where(s => s.Platform == ClientPlatform.Windows).GroupBy(n => n.VersionString).Select(tc => new { label = tc.Key, count = tc.Where(n => n.VersionString == tc.Key).Count() })
                            },


                            mxState = new
                            {
                                Count = thinClientList.Where(s => s.Platform == ClientPlatform.Linux_163 || s.Platform == ClientPlatform.Linux_164).GroupBy(n => n.Timestamp.RoundTime(30).ToString("MM-dd-yyyy HH:mm")).Select(tc => new { label = tc.Key, count = tc.Where(n => n.Timestamp.RoundTime(30).ToString("MM-dd-yyyy HH:mm") == tc.Key).Count() }),
                                Model = thinClientList.Where(s => s.Platform == ClientPlatform.Linux_163 || s.Platform == ClientPlatform.Linux_164).GroupBy(n => n.Model).Select(tc => new { label = tc.Key, count = tc.Where(n => n.Model == tc.Key).Count() }),
                                Status = thinClientList.Where(s => s.Platform == ClientPlatform.Linux_163 || s.Platform == ClientPlatform.Linux_164).GroupBy(n => n.Status).Select(tc => new { label = tc.Key.GetDisplayName(), count = tc.Where(n => n.Status == tc.Key).Count() }),
                                TotalCount = thinClientList.Where(s => s.Platform == ClientPlatform.Linux_163 || s.Platform == ClientPlatform.Linux_164).Count(),
                                Version = thinClientList.Where(s => s.Platform == ClientPlatform.Linux_163 || s.Platform == ClientPlatform.Linux_164).GroupBy(n => n.VersionString).Select(tc => new { label = tc.Key, count = tc.Where(n => n.VersionString == tc.Key).Count() })
                            }
                        },
                        JsonRequestBehavior.AllowGet
                    };
                    // The grouped counts are lazy LINQ queries that run only when SerializeObject
                    // walks them. A ContentResult is returned so that GetJsonSerializerSettings
                    // applies, which Json() would not use.
                    return new ContentResult()
                    {
                        Content = JsonConvert.SerializeObject(statusObj, GetJsonSerializerSettings()),
                        ContentType = "application/json"
                    };
                }
                
            }
            catch (System.Exception ex)
            {
                Log.LogException(ex, Log.DebugLogging);
                // The error is still sent as a normal JSON response with the default status.
                // Callers must check Result rather than the HTTP status.
                return Json(new { Result = "ERROR", Message = ex.Message }, JsonRequestBehavior.AllowGet);
            }
        }

        /// <summary>
        /// ConfigGroup templates depend on the requested platform, while XMLConfig templates are
        /// the same for every platform.
        /// </summary>
        public ActionResult GetTemplates(String platform = "")
        {
            try
            {
                // An empty or whitespace platform falls back to ClientPlatform.Linux.
                var plat =  ClientPlatform.Linux;
                // Enum.Parse is case-sensitive, so an unknown name such as "linux" throws and the
                // catch below turns it into an ERROR reply. A numeric string such as "2" is
                // accepted as the underlying value.
                if (!String.IsNullOrWhiteSpace(platform))
                    plat = (ClientPlatform)Enum.Parse(typeof(ClientPlatform), platform);

                using (var mgr = GetRemotingClient(Session))
                {
                    // Both lists are ordered by Name before they are returned, so clients get a
                    // stable alphabetical order.
                    var statusObj = new
                    {
                        Result = "OK",
                        Templates = new
                        {
                            ConfigGroup = mgr.ClientCfg_EnumTemplates(plat).OrderBy(x => x.Name),
                            XMLConfig = mgr.XMLConfig_GetTemplates().OrderBy(x => x.Name)
                        },
                        JsonRequestBehavior.AllowGet
                    };
                    // This uses the default MVC Json serializer, not GetJsonSerializerSettings as
                    // GetSummaryInfo does.
                    return Json(statusObj, JsonRequestBehavior.AllowGet);
                }

            }
            catch (System.Exception ex)
            {
                Log.LogException(ex, Log.DebugLogging);
                return Json(new { Result = "ERROR", Message = ex.Message }, JsonRequestBehavior.AllowGet);
            }
        }

        /// <summary>
        /// Returns void and writes the body itself, so the MVC result pipeline does not produce the
        /// output.
        /// </summary>
        public void GetThinClientList(int grpId = 0)
        {
            try
            {
                Log.LogDebug("Web Console request - Pulling thin client list from Manager for Group ID: {0}, User: {1} / IP: {2} / Session ID: {3}",
                    grpId,
                    Session["Username"],
                    Session["IPAddress"],
                    Session["SessionId"]);

                using (var mgr = GetRemotingClient(Session))
                {
                    // The client list is fetched in full before anything is written, so a remoting
                    // failure here still reaches the catch block with a clean response.
                    List<ThinClient> thinClientList = mgr.ThinClient_GetGroupClientList(grpId);

                    // Any later request that reads CurrentTreeGroup sees this group id.
                    Session["CurrentTreeGroup"] = grpId;

                    // Clear discards anything already buffered, so the JSON object is the first
                    // and only content.
                    Response.Clear();
                    Response.ContentType = "application/json";
                    Response.BufferOutput = false; // this send the bare minimal json as the request is being processed and the resulting thinclient list comes in chuncked...
                    using (var sw = new StreamWriter(Response.OutputStream))
                    using (var writer = new JsonTextWriter(sw))
                    {
                        // The serializer uses the same settings as GetSummaryInfo, so ThinClient
                        // objects appear in the same shape in both actions.
                        var serializer = JsonSerializer.Create(GetJsonSerializerSettings());
                        // The resulting body is {"Result":"OK","ThinClientList":[...]}. Result is
                        // written first, so a reader sees the status before the array.
                        writer.WriteStartObject();
                        writer.WritePropertyName("Result");
                        writer.WriteValue("OK");

                        writer.WritePropertyName("ThinClientList");
                        serializer.Serialize(writer, thinClientList);
                        writer.WriteEndObject();
                    }
                    Response.Flush();
                    // CompleteRequest skips the remaining pipeline events so nothing more is
                    // appended after the JSON object.
                    HttpContext.ApplicationInstance.CompleteRequest();
                }

            }
            catch (System.Exception ex)
            {
                Log.LogException(ex, Log.DebugLogging);
                Response.Clear();
                Response.ContentType = "application/json";
                var statusObj = new { Result = "ERROR", Message = ex.Message };
                // The error object is serialized with default settings, giving
                // {"Result":"ERROR","Message":...}.
                Response.Write(JsonConvert.SerializeObject(statusObj));
                // Response.End stops the request right after the error JSON is written.
                Response.End();
            }

        }
    }
}
