/*
 * Serves the console's thin-client data as JSON: group and search pages, single or multiple
 * clients, recovery clients and logs, agent package versions, and Windows autologon, process and
 * update information, plus killing processes. Every action opens a remoting client from the
 * session, makes one or more Manager calls, and disposes the client when the using block ends. The
 * two paginated actions stream hand-built JSON straight into the response and return null. The
 * others return a ContentResult or JsonResult. On any exception, each action logs it and answers
 * with a Result of "ERROR" and the exception message.
 */
using System;
using System.Web.Mvc;
using Brimelio.Manager.Client;
using Brimelio.Manager.Logging;
using System.Collections.Generic;
using System.Web.Script.Serialization;
using Newtonsoft.Json;
using System.IO;
using Brimelio.Manager.Common;

namespace Brimelio.Manager.Console.Web.Controllers
{
    public partial class BrimelioMgrController : Controller
    {
        /// <summary>
        /// Get a thin client group
        /// </summary>
        /// <param name="grpId">The if of the group that we want the list for.</param>
        /// <returns>The page of the group's members is written directly to the response; the action returns null.</returns>
        public ActionResult GetThinClientListPaginated(int grpId = 0, int pageSize = 50, int page = 1, 
            string sortBy = "Name", string sortDirection = "ASC", string searchString = "", 
            int? platformFilter = null, int? agentFilter = null)
        {
            try
            {
                // Session values are only read for the log line, so a missing key logs as empty
                // rather than failing.
                Log.LogDebug("Web Console request - Pulling thin client list from Manager for Group ID: {0}, User: {1} / IP: {2} / Session ID: {3}",
                    grpId, Session["Username"], Session["IPAddress"], Session["SessionId"]);
                using (Client.RemotingPcClient client = GetRemotingClient(Session))
                {
                    // The Manager does the filtering, sorting, searching and paging; this action
                    // passes the query string values through unchanged.
                    var result = client.ThinClient_GetGroupClientListPaginated(grpId, page, pageSize, 
                        platformFilter, agentFilter, sortBy, sortDirection, searchString);
                    
                    // The call returns a four-part tuple; totalCount and hasMore come from the
                    // Manager and are not computed here.
                    var (list, totalCount, totalPages, hasMore) = result;

                    // Stores the current page and the group it came from in session state, where
                    // other actions on this controller can pick up the last list shown.
                    Session["CurrentTcList"] = list;
                    Session["CurrentTreeGroup"] = grpId;

                    // Clears anything already buffered so that only the JSON body below reaches
                    // the client.
                    Response.Clear();
                    Response.ContentType = "application/json";
                    // With buffering off, the JSON goes out to the client as it is written instead
                    // of being held until the request ends.
                    Response.BufferOutput = false;

                    using (var sw = new StreamWriter(Response.OutputStream))
                    {
                        // Disposing the JsonTextWriter and then the StreamWriter flushes the
                        // finished JSON into Response.OutputStream before Response.Flush runs.
                        using (var writer = new JsonTextWriter(sw))
                        {
                            // Uses the controller's shared serializer settings, so the list items
                            // are shaped the same as in the ContentResult actions below.
                            var serializer = JsonSerializer.Create(this.GetJsonSerializerSettings());

                            // The response has the form
                            // {"Result":"OK","data":[...],"pagination":{...}}, where the
                            // pagination values echo the requested pageSize and page rather than
                            // the sizes actually returned.
                            writer.WriteStartObject();
                            writer.WritePropertyName("Result");
                            writer.WriteValue("OK");
                            writer.WritePropertyName("data");
                            serializer.Serialize(writer, list);
                            writer.WritePropertyName("pagination");
                            writer.WriteStartObject();
                            writer.WritePropertyName("totalCount"); writer.WriteValue(totalCount);
                            writer.WritePropertyName("pageSize");   writer.WriteValue(pageSize);
                            writer.WritePropertyName("currentPage"); writer.WriteValue(page);
                            writer.WritePropertyName("hasMore");    writer.WriteValue(hasMore);
                            // nextPageLink is always written as an explicit JSON null.
                            writer.WritePropertyName("nextPageLink"); writer.WriteValue(null as string);
                            writer.WriteEndObject(); // end pagination
                            writer.WriteEndObject(); // end root
                        }
                    }

                    Response.Flush();
                    // Skips the rest of the ASP.NET pipeline once the body is sent. Returning null
                    // makes MVC run an empty result, so nothing more is appended.
                    HttpContext.ApplicationInstance.CompleteRequest();
                    return null; // We've already written to the response stream
                }
            }
            catch (Exception e)
            {
                Log.LogException(e, Log.DebugLogging);
                // Clears any partial output before writing the error object. Output that was
                // already flushed with buffering off cannot be taken back.
                Response.Clear();
                Response.ContentType = "application/json";
                var errorResult = new Dictionary<string, string> { { "Result", "ERROR" }, { "Message", e.Message } };
                Response.Write(Newtonsoft.Json.JsonConvert.SerializeObject(errorResult));
                // Ends the request right after the error JSON, so the return below only satisfies
                // the compiler.
                Response.End();
                return null;
            }
        }

        /// <summary>
        /// Searches thin clients through the same paginated Manager call with group id 0, falling
        /// back to sorting by Name ascending when no sort is given.
        /// </summary>
        public ActionResult GetThinClientListWhere(string searchStr, int page = 1, int pageSize = 50, int? platformFilter = null, int? agentFilter = null, string sortBy = null, string sortDirection = null)
        {
            try
            {
                Manager.Logging.Log.LogDebug("Web Console search - Pulling thin client list from Manager for search: '{0}', Page: {1}, PageSize: {2}, User: {3} / IP: {4} / Session ID: {5}",
                    searchStr, page, pageSize, Session["Username"], Session["IPAddress"], Session["SessionId"]);

                using (Client.RemotingPcClient client = GetRemotingClient(Session))
                {
                    var result = client.ThinClient_GetGroupClientListPaginated(0, page, pageSize, platformFilter, agentFilter, sortBy ?? "Name", sortDirection ?? "ASC", searchStr);
                    var (tclist, totalCount, totalPages, hasMore) = result;

                    // Uses totalPages from the Manager's tuple; for example, 120 matches at page
                    // size 50 would log as page 1 of whatever total the Manager reports.
                    Manager.Logging.Log.LogDebug("Search results: {0} items, page {1} of {2}", tclist.Count, page, totalPages);

                    Manager.Logging.Log.LogDebug("#### Writing search JSON to response stream");
                    Response.Clear();
                    Response.ContentType = "application/json";
                    Response.BufferOutput = false;

                    using (var sw = new StreamWriter(Response.OutputStream))
                    {
                        using (var writer = new JsonTextWriter(sw))
                        {
                            var serializer = JsonSerializer.Create(this.GetJsonSerializerSettings());

                            // Writes the paging data twice, once in a nested camel-case
                            // "pagination" object and once as top-level PascalCase fields next to
                            // "ThinClientList", so readers of either shape find the same values.
                            writer.WriteStartObject();
                            writer.WritePropertyName("Result");
                            writer.WriteValue("OK");
                            writer.WritePropertyName("pagination");
                            writer.WriteStartObject();
                            writer.WritePropertyName("totalCount"); writer.WriteValue(totalCount);
                            writer.WritePropertyName("pageSize");   writer.WriteValue(pageSize);
                            writer.WritePropertyName("currentPage"); writer.WriteValue(page);
                            writer.WritePropertyName("hasMore");    writer.WriteValue(hasMore);
                            writer.WritePropertyName("nextPageLink"); writer.WriteValue(null as string);
                            writer.WriteEndObject(); // end pagination
                            writer.WritePropertyName("ThinClientList");
                            serializer.Serialize(writer, tclist);
                            writer.WritePropertyName("TotalCount"); writer.WriteValue(totalCount);
                            writer.WritePropertyName("CurrentPage"); writer.WriteValue(page);
                            writer.WritePropertyName("TotalPages"); writer.WriteValue(totalPages);
                            writer.WritePropertyName("HasMore"); writer.WriteValue(hasMore);
                            writer.WritePropertyName("PageSize"); writer.WriteValue(pageSize);
                            writer.WriteEndObject();
                        }
                    }

                    Response.Flush();
                    HttpContext.ApplicationInstance.CompleteRequest();
                    return null;
                }
            }
            catch (Exception e)
            {
                Log.LogException(e, Log.DebugLogging);
                // Unlike the action above, the error goes out as a JsonResult instead of being
                // written to the response by hand.
                return Json(new Dictionary<string, string> { { "Result", "ERROR" }, { "Message", e.Message } });
            }
        }

        /// <summary>
        /// Get the list of recovery clients
        /// </summary>
        public ActionResult GetThinClientRecoveryList()
        {
            try
            {
                using (Client.RemotingPcClient client = GetRemotingClient(Session))
                {
                    var list = client.Recovery_GetClientList();
                    // A null from the Manager becomes an empty list, so the Count in the log line
                    // and the serialized array both still work.
                    if (list == null)
                    {
                        Log.LogWarning("GetThinClientRecoveryList: Recovery_GetClientList returned null");
                        list = new System.Collections.Generic.List<Brimelio.Manager.Common.RecoveryClient>();
                    }

                    // Raises JavaScriptSerializer's length limit to its maximum, so a long
                    // recovery list does not make Serialize throw.
                    var serializer = new JavaScriptSerializer { MaxJsonLength = int.MaxValue };
                    // Naming JsonRequestBehavior.AllowGet inside the anonymous object adds it as a
                    // serialized member named AllowGet.
                    var result = new { Result = "OK", RecoveryClientList = list, JsonRequestBehavior.AllowGet };
                    Log.LogDebug("GetThinClientRecoveryList: Successfully retrieved {0} recovery clients", list.Count);
                    return new ContentResult
                    {
                        Content = serializer.Serialize(result),
                        ContentType = "application/json"
                    };
                }
            }
            catch (Exception e)
            {
                Log.LogError("GetThinClientRecoveryList: Exception occurred - {0}", e.Message);
                Log.LogException(e, Log.DebugLogging);
                // This error response also carries the stack trace, unlike the other actions in
                // this file.
                return Json(new { Result = "ERROR", Message = e.Message, StackTrace = e.StackTrace });
            }
        }

        /// <summary>
        /// Get a single thin client from the DB
        /// </summary>
        /// <param name="id">The id of the thin client (could be a guid or the MAC address)</param>
        /// <param name="grpId">The ID of the thin client group that the machine belongs to</param>
        /// <returns>If successful, the thin client object</returns>
        public ActionResult GetThinClient(string id = "", int grpId = 0)
        {
            try
            {
                using (Client.RemotingPcClient client = GetRemotingClient(Session))
                {
                    ThinClient tc = null;
                    // Only a positive group id takes the group-scoped lookup; 0 or a negative
                    // value looks the client up directly by id.
                    if(grpId > 0)
                        tc = client.ThinClient_GetGroupMember(id, grpId);
                    else
                        tc = client.ThinClient_Get(id);
                    var result = new { Result = "OK", ThinClient = tc, JsonRequestBehavior.AllowGet };
                    return new ContentResult
                    {
                        Content = JsonConvert.SerializeObject(result, this.GetJsonSerializerSettings()),
                        ContentType = "application/json"
                    };
                }
            }
            catch (Exception e)
            {
                Log.LogException(e, Log.DebugLogging);
                return Json(new Dictionary<string, string> { { "Result", "ERROR" }, { "Message", e.Message } });
            }
        }

        /// <summary>
        /// Get a list of thin clients by their ids using a single Manager call
        /// </summary>
        /// <param name="tcIdList">The ids of the thin clients (could be a guid or the MAC addresses)</param>
        public ActionResult GetThinClients(List<string> tcIdList)
        {
            try
            {
                using (Client.RemotingPcClient client = GetRemotingClient(Session))
                {
                    // Makes two Manager calls per id, one to fetch the client and one to find its
                    // group, so the cost grows with the size of the list.
                    List<ThinClient> thinclientList = new List<ThinClient>();

                    //Determine if all the selected thinclients are from the same/unique group
                    bool bAllSameGrp = true;
                    long firstGrpId = 0;

                    // A null tcIdList makes the foreach throw, and the catch then answers with
                    // ERROR; an empty list returns an empty ThinClientList with bAllSameGrp true.
                    foreach (var id in tcIdList)
                    {
                        thinclientList.Add(client.ThinClient_Get(id));
                        long grpId = client.ConfigGroup_FindThinClientGroupId(id);
                        // Any id with no group (0 or below), or with a group different from the
                        // first one found, clears the flag, and nothing sets it back. For example,
                        // groups 5, 5, 7 set firstGrpId to 5 and then turn the flag false at 7.
                        if (grpId <= 0 || (firstGrpId > 0 && grpId != firstGrpId))
                        {
                            bAllSameGrp = false;
                        }
                        else if (firstGrpId == 0)
                        {
                            // The first positive group id seen becomes the reference. If an
                            // earlier id had no group, the flag is already false and stays false.
                            firstGrpId = grpId;
                        }
                    }
                    var result = new { Result = "OK", ThinClientList = thinclientList, bAllSameGrp, JsonRequestBehavior.AllowGet };
                    return new ContentResult
                    {
                        Content = JsonConvert.SerializeObject(result, this.GetJsonSerializerSettings()),
                        ContentType = "application/json"
                    };
                }
            }
            catch (Exception e)
            {
                Log.LogException(e, Log.DebugLogging);
                return Json(new Dictionary<string, string> { { "Result", "ERROR" }, { "Message", e.Message } });
            }
        }

        public ActionResult GetLatestXTA()
        {
            try
            {
                using(Client.RemotingPcClient client = GetRemotingClient(Session))
                {
                    // The Manager call runs while the object is built, before the using block
                    // disposes the client.
                    return Json(new {
                        Result = "OK", LatestVersion = client.Xta_GetLatestVersion(), JsonRequestBehavior.AllowGet
                    });
                }
            }
            catch (Exception e)
            {
                Log.LogException(e, Log.DebugLogging);
                return Json(new Dictionary<string, string> { { "Result", "ERROR" }, { "Message", e.Message } });
            }
        }

        public ActionResult GetRecoveryLogs(string tcMAC)
        {
            try
            {
                using (Client.RemotingPcClient client = GetRemotingClient(Session))
                {
                    // tcMAC is passed through unchanged as the recovery log key.
                    return Json(new {
                        Result = "OK", Log = client.Recovery_GetLog(tcMAC), JsonRequestBehavior.AllowGet
                    });
                }
            }
            catch (Exception e)
            {
                Log.LogException(e, Log.DebugLogging);
                return Json(new Dictionary<string, string> { { "Result", "ERROR" }, { "Message", e.Message } });
            }
        }

        public ActionResult GetXTAList()
        {
            try
            {
                using (Client.RemotingPcClient client = GetRemotingClient(Session))
                {
                    return Json(new {
                        Result = "OK", XTAList = client.Xta_EnumeratePackageVersions(), JsonRequestBehavior.AllowGet
                    });
                }
            }
            catch (Exception e)
            {
                Log.LogException(e, Log.DebugLogging);
                return Json(new Dictionary<string, string> { { "Result", "ERROR" }, { "Message", e.Message } });
            }
        }


        public ActionResult WindowsGetAutoLoginInfo(string tcId)
        {
            try
            {
                // These locals are the defaults returned if the Manager call leaves the ref
                // arguments untouched.
                bool bAutologon = false;
                bool bFastAutologon = false;
                bool bUIAutologon = false;

                string sDomain = "";
                string sUserName = "";
                string sPassword = "";

                using (Client.RemotingPcClient client = GetRemotingClient(Session))
                {
                    // The return value becomes bResult, and the remaining flags and strings come
                    // back through the ref parameters.
                    bAutologon = client.Win_GetAutoLogonInfo(tcId, ref bFastAutologon, ref bUIAutologon, ref sDomain, ref sUserName, ref sPassword);

                    // Sends the domain, user name and password to the caller as returned by the
                    // Manager.
                    return Json(new {
                            Result = "OK", Message = "OK", bResult = bAutologon,
                            bFastAutologon, bUIAutologon,
                            domain = sDomain, username = sUserName, password = sPassword
                        });

                }
            }
            catch (Exception e)
            {
                Log.LogException(e, Log.DebugLogging);
                // The error shape adds bResult false so callers that check only bResult see a
                // failure.
                return Json(new { Result = "ERROR", Message = e.Message, bResult = false });
            }

        }

        public ActionResult WindowsGetProcessList(string tcId)
        {
            try
            {
                using (Client.RemotingPcClient client = GetRemotingClient(Session))
                {
                    // The process list comes straight from the Manager for the given client id.
                    return(Json(new
                    {
                        Result = "OK", Message = "OK",
                        ProcessInfoList = client.Win_EnumProcesses(tcId)
                    }));
                }

            }
            catch (Exception e)
            {
                Log.LogException(e, Log.DebugLogging);
                return Json(new { Result = "ERROR", Message = e.Message, bResult = false });
            }

        }

        public ActionResult WindowsGetUpdateList()
        {
            try
            {
                using (Client.RemotingPcClient client = GetRemotingClient(Session))
                {
                    return(Json(new
                    {
                        Result = "OK", Message = "OK",
                        WinUpdateList = client.WinClientUpdate_GetList()
                    }));
                }
            }
            catch (Exception e)
            {
                Log.LogException(e, Log.DebugLogging);
                return Json(new { Result = "ERROR", Message = e.Message, bResult = false });
            }
        }

        public ActionResult WindowsKillProcess(string tcId, List<int> pidList)
        {
            try
            {
                using (Client.RemotingPcClient client = GetRemotingClient(Session))
                {
                    // Each process id is tried on its own, and a false result is only logged at
                    // debug level, so the response is still OK when some kills fail.
                    foreach (int processId in pidList)
                    {
                        // An exception from any one call stops the loop, leaves the remaining ids
                        // untried, and turns the response into ERROR.
                        var bResult = client.Win_KillProcess(tcId, processId);
                        if(!bResult)
                            Log.LogDebug("Failed to kill the process id '{0}' on the client '{1}'", processId.ToString(), tcId);
                    }
                    return (Json(new Dictionary<string, string> { { "Result", "OK" }, { "Message", "OK" } }));
                }

            }
            catch (Exception e)
            {
                Log.LogException(e, Log.DebugLogging);
                return Json(new { Result = "ERROR", Message = e.Message, bResult = false });
            }

        }
    }
}
