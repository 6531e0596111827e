/*
 * Serves an authenticated web front end for editing a thin client's XML configuration, which a
 * remote manager service stores, and for inspecting certificates embedded in that configuration.
 * Index either answers a JSON command chosen by a query-string key or returns the GUI's index page
 * fetched through GuiCache, with a script nonce added and inline handlers rebound; css and js
 * fetch the page's other files the same way. Every action depends on Session already holding the
 * selected thin client id, the current XmlConfigRegKey, its list and list index, version strings
 * and flags. Saves go through a RemotingPcClient from GetRemotingClient, after which the changed
 * key is written back into Session. JSON replies use status false for success and true for
 * failure.
 */
namespace Brimelio.Manager.Console.Web.Controllers
{
	using System;
	using System.Collections.Generic;
    using System.IO;
    using System.Linq;
	using System.Net;
	using System.Security.Cryptography;
	using System.Security.Cryptography.X509Certificates;
	using System.Text;
	using System.Text.RegularExpressions;
	using System.Web.Mvc;
    using System.Xml;

    using Org.BouncyCastle.OpenSsl;
    using Org.BouncyCastle.X509;
    
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    
    using Toolkit;
    using Brimelio.Manager.Settings;
    using Brimelio.Manager.Client;
    using Brimelio.Manager.Common;
    using Brimelio.Manager.Logging;

    using MimeTypes = Toolkit.MimeTypes;
    using XML = XML.XMLConfig;

    using Org.BouncyCastle.Security;

	/// <summary>
	/// Every action needs an authenticated user except Error, which is marked AllowAnonymous; the
	/// remoting helper also checks a separate session flag.
	/// </summary>
	[Authorize]
	public class BrimelioMgrHtmlGuiController : Controller
	{
		protected BrimelioMgrController mgrController = new BrimelioMgrController();
		
		/// <summary>
		/// Builds a remoting client from the manager host and port in WebConsoleSettings, passing
		/// the DNS-resolved host name as well. The lookup runs on every call and throws if the name
		/// can't be resolved. Callers wrap the client in using so it is disposed, and their catch
		/// blocks turn any exception thrown here into an error reply.
		/// </summary>
		private RemotingPcClient GetRemotingClient(System.Web.HttpSessionStateBase sessionState)
		{
			if (sessionState == null)
				throw new Exception("Session is null");

			string mgrHost = WebConsoleSettings.Instance.MgrHost;
			string mgrHostName = System.Net.Dns.GetHostEntry(mgrHost).HostName;
			int mgrPort = WebConsoleSettings.Instance.MgrPort;

			//Construct the client
			var client = new RemotingPcClient(mgrHost, mgrPort, mgrHostName);
			var authenticated = (string)sessionState["Authenticated"];

			// Only the exact lowercase string "true" passes; "True", an empty value or a missing
			// entry all throw.
			if (string.IsNullOrEmpty(authenticated) || authenticated != "true")
				throw new Exception("Session is not authenticated");

			return client;
		}

        /// <summary>
        /// Settings for the hand-built JSON replies: the converters let IPAddress and IPEndPoint
        /// values serialize, and the output stays on one line. _GetDefaultNoDataResponse and
        /// GetExtendedInfo don't use these settings and write indented JSON.
        /// </summary>
        private JsonSerializerSettings GetJsonSerializerSettings()
        {
            JsonSerializerSettings settings = new JsonSerializerSettings();
            settings.Converters.Add(new JsonIPAddressConverter());
            settings.Converters.Add(new JsonIPEndPointConverter());
            settings.Formatting = Newtonsoft.Json.Formatting.None;
            return settings;
        }

        /// <summary>
        /// Get the value of the first key found in the query parameters.
        /// </summary>
        /// <param name="queryParams">List of query parameters</param>
        /// <param name="keys">List of keys</param>
        /// <returns></returns>
        private string GetQueryParamValue(List<QueryParamKeyValue> queryParams, params string[] keys)
        {
            // Keys are tried in the order given, and the first one with a value wins. Matching
            // ignores case, so a parameter "Key=abc" answers a lookup for "key" with "abc". A null
            // list or no match yields null.
            foreach(var key in keys)
            {
                var item = queryParams?.FirstOrDefault(p => p.Key.Equals(key, StringComparison.OrdinalIgnoreCase))?.Value;
                if (item != null) return item;
            }
            return null;
        }

        /// <summary>
        /// Failure reply in the controller's convention: status true, the message, and an empty
        /// data object. Unlike most replies in Index, it carries no AllowGet member.
        /// </summary>
        private object BuildErrorResult(string message) => new { Data = new { status = true, message = message, data = new { } } };

        /// <summary>
        /// Renders without authentication; Index redirects here with replaceAll true when the GUI
        /// page can't be loaded. Both arguments only reach the view through ViewBag.
        /// </summary>
        [AllowAnonymous]
        public ActionResult Error(string msg, bool replaceAll = false)
        {
            ViewBag.ReplaceAll = replaceAll;
            ViewBag.Exception = msg;
            return View();
        }

        /// <summary>
        /// Main method for applet GUIs
        /// </summary>
        public ActionResult Index()
        {
            // Works in two modes. If any query parameter remains after the appletmode and pkos
            // entries are dropped, the first recognised key selects a JSON command; otherwise the
            // GUI's index.html is fetched and rendered. Command-mode exceptions, such as unboxing
            // a missing session flag, reach the outer catch and come back as JSON with status true
            // and the full exception text. Page mode has its own catch, which redirects to Error.
            try
            {
                var tzUrlHelper = new TzUrlHelper();
                var queryParams = new List<QueryParamKeyValue>();
                queryParams = tzUrlHelper.GetUrlQueryParameters(this.Request.Url.ToString());

                // Remove any 'appletmode' and 'pkos' query params
                bool hasAppletMode = queryParams.Any(n => n.Key.Contains("appletmode"));
                bool hasPkOS = queryParams.Any(n => n.Key.Contains("pkos"));

                // Matching is by substring, so a key such as "appletmode_x" is dropped too. A URL
                // holding only these keys falls through to page rendering.
                if (hasAppletMode)
                {
                    queryParams.RemoveAll(n => n.Key.Contains("appletmode"));
                }

                if (hasPkOS)
                {
                    queryParams.RemoveAll(n => n.Key.Contains("pkos"));
                }

                Log.LogDebug("Configuration GUI: User: {0} / IP: {1} / Session ID: {2}", Session["Username"], Session["IPAddress"], Session.SessionID);

                if (queryParams.Count > 0)
                {
                    // success marks that a recognised command ran; it stops the loop after the
                    // first command and decides between the JSON reply and View().
                    bool success = false;
                    // Default reply. In this and the other anonymous replies, the bare
                    // JsonRequestBehavior.AllowGet is a projection initializer, so JsonConvert
                    // writes it out as an extra AllowGet member.
                    dynamic retVal = new { Data = new { status = true, message = "OK", data = "" }, JsonRequestBehavior.AllowGet };
                    Log.LogDebug("Configuration GUI Query String: {0}", string.Join("&", queryParams.Select(q => q.Key)));

                    // Parameters are checked in URL order. A key that matches no case leaves
                    // success false and the loop moves on, so "foo=1&get_version=true" still gets
                    // the version reply.
                    foreach (var item in queryParams)
                    {
                        var key = item.Key;

                        switch (key)
                        {
                            // Returns the GUI settings plus the decoded content of the session's
                            // current XML. The four flag casts throw if the session lacks any of
                            // them, because unboxing null to bool fails.
                            case "get_xmlfile":
                                success = true;
                                XmlConfigRegKey regKey = (XmlConfigRegKey)Session["TCConfigXMLRegKey"];
                                var xConfig = new XML(regKey.Value);

                                retVal = new
                                {
                                    Data = new
                                    {
                                        status = false,
                                        message = "OK",
                                        data = new
                                        {
                                            guiVersion = Session["TcConfigSelectedVersion"] as string,
                                            xmlVersion = Session["TcConfigSelectedXMLVersion"] as string,
                                            gui_location = "/BrimelioMgrHtmlGui/",
                                            close_window_url = "/BrimelioMgrHtmlGui/Index?close_window=true",
                                            init_gui_values_url = "/BrimelioMgrHtmlGui/Index?init_values=true",
                                            read_only = false,
                                            dynamic_menu = true,
                                            appletmode = false,
                                            pkos = (bool) Session["TCConfigIsPkos"],
                                            nos = (bool) Session["TCConfigIsNos"],
                                            conn = (bool) Session["TCConfigIsConn"],
                                            template = (bool) Session["TCConfigIsTemplate"],
                                            content = xConfig.DecodeContent()
                                        }
                                    },
                                    JsonRequestBehavior.AllowGet
                                };

                                break;

                            // Reads a further config.xml for the selected thin client from the
                            // manager, rather than from Session. It is addressed by the "key"
                            // parameter and an optional "type" parameter.
                            case "get_additional_xmlfile":
                                success = true;
                                XmlConfigRegKey xmlConfigRegKey = null;

                                // Without a selected thin client, the reply is an error before any
                                // parameter is read.
                                string guid = Session["TcConfigSelectedTcId"] as string;
                                if (string.IsNullOrWhiteSpace(guid))
                                {
                                    // The breaks in this case leave the switch, not the loop.
                                    // Because success is already true, the loop then stops and
                                    // retVal is serialized as the reply.
                                    retVal = this.BuildErrorResult("Current session is missing uid; select a thin client first.");
                                    break;
                                }

                                // Both values come from the whole query, matched
                                // case-insensitively, so their position relative to
                                // get_additional_xmlfile doesn't matter.
                                var keyParam = this.GetQueryParamValue(queryParams, "key");
                                var typeParam = this.GetQueryParamValue(queryParams, "type");

                                if (string.IsNullOrWhiteSpace(keyParam))
                                {
                                    retVal = this.BuildErrorResult("key parameter is required");
                                    break;
                                }

                                // UnescapeDataString can throw on a malformed escape; the raw
                                // parameter is then used as given.
                                string decodedKey;
                                try
                                {
                                    decodedKey = Uri.UnescapeDataString(keyParam);
                                }
                                catch
                                {
                                    decodedKey = keyParam;
                                }

                                if (!string.IsNullOrWhiteSpace(typeParam))
                                {
                                    Log.LogDebug("Request for additional XML file with type: {0}", typeParam);
                                    decodedKey = $"{decodedKey}/{typeParam}";
                                }

                                // Example: key "apps%2Fterm" with type "qt" gives
                                // "apps/term/qt/config.xml"; without a type it gives
                                // "apps/term/config.xml".
                                decodedKey = decodedKey + "/config.xml";

                                try
                                {
                                    // A fresh client is opened for this single lookup and disposed
                                    // right after.
                                    using (var client = GetRemotingClient(Session))
                                    {
                                        xmlConfigRegKey = client.XMLConfig_GetRegKey(guid, decodedKey);
                                        if (xmlConfigRegKey == null)
                                        {
                                            // This break also leaves the using block, so the
                                            // client is disposed before the error reply is
                                            // serialized.
                                            retVal = this.BuildErrorResult("Additional XML not found. Path: " + decodedKey);
                                            break;
                                        }
                                    }
                                }
                                catch (Exception ex)
                                {
                                    Log.LogException(ex, Log.DebugLogging);
                                    // Connection errors use a different shape: status "ERROR" at
                                    // the top level and no Data wrapper.
                                    return Json(new { status = "ERROR", message = ex.Message });
                                }

                                // DecodeContent is called for its effect on Content, which is read
                                // below; its return value isn't used.
                                var additionalConfig = new XML(xmlConfigRegKey.Value);
                                additionalConfig.DecodeContent();

                                retVal = new
                                {
                                    Data = new
                                    {
                                        status = false,
                                        message = "OK",
                                        data = new
                                        {
                                            content = additionalConfig.Content
                                        }
                                    }
                                };

                                break;

                            // Answers the URL advertised as close_window_url; the reply only
                            // passes clean_client back to the GUI.
                            case "close_window":
                                success = true;
                                retVal = new
                                {
                                    Data = new
                                    {
                                        status = false,
                                        message = "OK",
                                        data = new
                                        {
                                            clean_client = "true"
                                        }
                                    },
                                    JsonRequestBehavior.AllowGet
                                };
                                break;

                            // Same settings as get_xmlfile, without the XML content.
                            case "get_version":
                                success = true;
                                retVal = new
                                {
                                    Data = new
                                    {
                                        status = false,
                                        message = "OK",
                                        data = new
                                        {
                                            guiVersion = Session["TcConfigSelectedVersion"] as string,
                                            xmlVersion = Session["TcConfigSelectedXMLVersion"] as string,
                                            gui_location = "/BrimelioMgrHtmlGui/",
                                            close_window_url = "/BrimelioMgrHtmlGui/Index?close_window=true",
                                            init_gui_values_url = "/BrimelioMgrHtmlGui/Index?init_values=true", 
                                            read_only = false,
                                            dynamic_menu = true,
                                            appletmode = false,
                                            pkos = (bool) Session["TCConfigIsPkos"],
                                            nos = (bool) Session["TCConfigIsNos"],
                                            conn = (bool) Session["TCConfigIsConn"],
                                            template = (bool) Session["TCConfigIsTemplate"]
                                        }
                                    },
                                    JsonRequestBehavior.AllowGet
                                };

                                break;

                            // Returns every value of the session's current XML as JSON name/value
                            // pairs. The helper's string is parsed into a JObject so it nests as
                            // an object rather than a quoted string. JObject.Parse throws on text
                            // that isn't a JSON object.
                            case "get_values":
                                success = true;
                                XmlConfigRegKey xmlkey = (XmlConfigRegKey)Session["TCConfigXMLRegKey"];
                                XMLRegKeyWrapper.XMLRegKey xmlRegKeyvalues = new XMLRegKeyWrapper.XMLRegKey(xmlkey.Value);
                                string data = xmlRegKeyvalues.GetAllValuesJsonNameValue();

                                retVal = new
                                {
                                    Data = new
                                    {
                                        status = false,
                                        message = "OK",
                                        data = JObject.Parse(data)
                                    },
                                    JsonRequestBehavior.AllowGet
                                };
                                break;

                            // Saves the JSON carried as this parameter's value. A "nested"
                            // parameter anywhere in the query switches nested mode on, and a value
                            // bool.Parse can't read leaves it false. SetValues builds its own
                            // reply, so that reply is returned directly instead of going through
                            // retVal.
                            case "set_values":
                                bool nested = false;
                                success = true;

                                foreach (var q in queryParams)
                                {
                                    if (q.Key == "nested")
                                    {
                                        try
                                        {
                                            nested = bool.Parse(q.Value);
                                        }
                                        catch(Exception)
                                        {
                                        }
                                    }
                                }

                                var result = this.SetValues(item.Value, nested);
                                return result;
                            case "cert_validate":
                                string password = "";
                                string base64 = "";
                                success = true;
                                foreach (var q in queryParams)
                                {
                                    if (q.Key == "password")
                                    {
                                        password = q.Value;
                                    }
                                    if (q.Key == "crt")
                                    {
                                        base64 = q.Value;
                                    }
                                }
                                break;
                        }
                        // Found one of the necessary query params
                        if (success) break;
                    }

                    // No recognised command: the plain view is returned, with none of the GUI
                    // ViewBag values assigned.
                    if (!success)
                        return View();

                    // Serialized with the IP converters and written as raw content rather than
                    // through Json().
                    var jsonRetVal = new ContentResult
                    {
                        Content = JsonConvert.SerializeObject(retVal, GetJsonSerializerSettings()),
                        ContentType = "application/json"
                    };

                    return jsonRetVal;
                }

                // Page mode: loads the GUI's index.html for the selected version from the cache,
                // tags its scripts with the request nonce, rebinds inline handlers, and hands the
                // HTML to the view.
                try
                {
                    // Get Error html from the MGR for the Exception Handler to use.
                    var mgrHost = Session["MgrHostAddr"] as string; // host address
                    var swatCode = Session["TCConfigSwatCode"] as string; // model number
                    var guiName = Session["TcConfigSelectedGuiName"] as string; // gui name

                    // Example: a GUI name of "gui" reads "gui/index.html"; a missing name gives
                    // "/index.html".
                    var appletIndexPath = guiName + "/index.html"; //Index page path

                    var errorPageHtml = "";

                    // The nonce is read from HttpContext.Items, where earlier request handling
                    // stored it. The same value is written into every script tag and into the
                    // injected script below.
                    var nonce = HttpContext.Items["ScriptNonce"] as string;

                    Log.LogDebug("Configuration GUI: Proxy file download: \r\nUser: {0}\r\nIP: {1}\r\nPath: {2}", Session["Username"], Session["IPAddress"], appletIndexPath);

                    ViewBag.HasError = false;
                    ViewBag.Error = "";
                    ViewBag.GuiFileRoot = "BrimelioMgrHtmlGui";
                    ViewBag.GuiModel = Session["TcConfigSelectedModel"] as string;
                    ViewBag.GuiVersion = Session["TcConfigSelectedXMLVersion"] as string;
                    ViewBag.GuiName = Session["TcConfigSelectedGuiName"] as string;
                    ViewBag.CloseWindow = false;

                    // GuiCache takes the site root as its local base, the manager host on port
                    // 8443, and the session's SwatCode twice. ProxyDownload builds it with
                    // identical arguments, so the page and its files are looked up the same way.
                    var guiCache = new GuiCache(Server.MapPath("~/"), mgrHost, 8443, swatCode, swatCode);

                    Log.LogWarning("Gui version being used to index guicache: {0}", Session["TcConfigSelectedVersion"]);
                    // Read takes the GUI version and a relative path and returns the bytes or
                    // null. A null is logged with both cache paths and turned into an exception,
                    // which the catch below converts into a redirect to Error.
                    var appletData = guiCache.Read(Session["TcConfigSelectedVersion"] as string, appletIndexPath);
                    if (appletData == null)
                    {
                        Log.LogError(String.Format("guiCache: remotePath = {0}, localPath = {1}", guiCache.RemotePath, guiCache.LocalPath));
                        throw new Exception("Failed to retrieve " + appletIndexPath);
                    }
                    // The file is decoded as UTF-8 text.
                    ViewBag.HTML = Encoding.UTF8.GetString(appletData, 0, appletData.Length);
                    
                    if (ViewBag.HTML != null)
                    {
                        // Add nonce to any '<script' tags found within ViewBag.HTML
                        errorPageHtml = ViewBag.HTML.ToString();
                        // Case-insensitive and applied to every occurrence, including ones inside
                        // comments or strings. For example, "<SCRIPT src=a.js>" becomes "<script
                        // nonce="…" src=a.js>".
                        errorPageHtml = Regex.Replace(errorPageHtml, "<script", "<script nonce=\"" + nonce + "\"", RegexOptions.IgnoreCase);

                        // On DOMContentLoaded, the injected script visits elements carrying any
                        // listed on* attribute. When the attribute is a single call such as
                        // "save()" and window has a function of that name, it adds that function
                        // as a listener for the event named without "on". The listener receives
                        // the event object, not the arguments written in the attribute. The
                        // attribute is then removed in every case, so handlers of any other shape
                        // are dropped.
                        string scriptToInject = @"
								<script nonce=""" + nonce + @""">
									document.addEventListener('DOMContentLoaded', function () {
										console.log('Updating all inline event handlers!');
										// List of common inline event attributes
										var eventAttributes = [
											'onclick','ondblclick','onmousedown','onmouseup','onmouseover','onmouseout','onmousemove',
											'onmouseenter','onmouseleave','onkeydown','onkeypress','onkeyup','onchange','oninput',
											'onsubmit','onreset','onfocus','onblur','oncontextmenu','onwheel',
											'ondrag','ondragstart','ondragenter','ondragover','ondragleave','ondrop',
											'oncopy','oncut','onpaste'
										];
										eventAttributes.forEach(function (attr) {
											var elements = document.querySelectorAll('[' + attr + ']');
											Array.prototype.forEach.call(elements, function (el) {
												var handlerCode = el.getAttribute(attr);
												// Try to match a simple function call like MyFunction() or MyFunction(arg1)
												var match = handlerCode && handlerCode.match(/^\s*([a-zA-Z_$][\w$]*)\s*\((.*)\)\s*;?\s*$/);
												if (match && match[1]) {
													var funcName = match[1];
													var argsStr = match[2];
													console.log('Updating handler for function:', funcName, 'with args:', argsStr);
													if (typeof window[funcName] === 'function') {
														var eventType = attr.substring(2); // 'onclick' -> 'click'
														if (argsStr && argsStr.trim() !== '') {
															console.warn('Handler for ' + funcName + ' has arguments (' + argsStr + ').');
															// Optionally, add logic here to handle arguments.
															el.addEventListener(eventType, window[funcName]);
														} else {
															el.addEventListener(eventType, window[funcName]);
														}
													}
												}
												// Remove the inline attribute
												el.removeAttribute(attr);
											});
										});
									});
								</script>
								";

                        // The script goes before the closing body tag, else before the closing
                        // html tag. A page with neither keeps its tagged scripts but gets no
                        // rebinding. Replace hits every occurrence, so a page containing "</body>"
                        // twice gets the script twice.
                        if (errorPageHtml.Contains("</body>"))
                        {
                            errorPageHtml = errorPageHtml.Replace("</body>", scriptToInject + "\n</body>");
                        }
                        else if (errorPageHtml.Contains("</html>"))
                        {
                            errorPageHtml = errorPageHtml.Replace("</html>", scriptToInject + "\n</html>");
                        }

                        ViewBag.HTML = errorPageHtml;
                    }

                    return View();
                }
                catch (Exception ex)
                {
                    Log.LogError(ex.Message);

                    // Any page-mode failure, including a missing cache file, ends as this redirect
                    // with replaceAll true.
                    return RedirectToAction("Error", "BrimelioMgrHtmlGui", new { msg = "Failed to load the applet", replaceAll = true });
                }
            }
            catch (Exception ex)
            {
                // The exception is logged twice: with its full text at debug level, then through
                // LogException.
                Log.LogDebug("Configuration GUI Error: {0}", ex.ToString());
                Log.LogException(ex, Log.DebugLogging);

                // Critical error - just return a JSON response
                return Json(new { Data = new { status = true, message = (ex).ToString(), data = new { } } }, JsonRequestBehavior.AllowGet);
            }
        }

        /// <summary>
        /// SetXMLFile method called by applet.
        /// This form is used with application setting XMLs
        /// i.e. Terminal Client, Qt Agent.
        /// </summary>
        [HttpPost]
        public ActionResult SetXMLFile(string connName, string xmlfile)
        {
            // Replaces the session's current XML with a whole file sent as base64 and saves it for
            // the selected thin client. For connection configs of a client app, a new connName
            // moves the entry: the old key is deleted first, then FullPath is rebuilt from the
            // name. The key object stored in Session is changed in place, then stored again as the
            // current key and in the list slot given by TCConfigXMLRegKeyId.
            Log.LogDebug("Configuration GUI Set Values : User: {0} / IP: {1} / Session ID: {2}", Session["Username"], Session["IPAddress"], Session.SessionID);

            try
            {
                using (RemotingPcClient client = GetRemotingClient(Session))
                {
                    string guid = Session["TcConfigSelectedTcId"] as string;

                    Dictionary<int, XmlConfigRegKey> cInfo = (Dictionary<int, XmlConfigRegKey>)Session["TCConfigXMLConfigList"];

                    // NOTE: This RegKey doesn't have the full key path. It's just an object with the existing value
                    XmlConfigRegKey key = (XmlConfigRegKey)Session["TCConfigXMLRegKey"];

                    // Parsed from the value currently stored, not from the upload, so IsClientApp,
                    // IsConn and ConnName describe the existing file.
                    XML config = new XML(key.Value);

                    if (config.IsClientApp)
                    {
                        if (config.IsConn == true)
                        {
                            // A connection config can't be saved without a name; this check throws
                            // before anything is deleted.
                            if (string.IsNullOrEmpty(connName))
                                throw new System.Exception("connName is invalid");

                            //delete the key path from the database
                            if (connName != config.ConnName &&
                                !string.IsNullOrEmpty(config.ConnName))
                            {
                                Log.LogDebug("SetXMLFile : delete old connection " + config.ConnName);

                                // The delete uses the old FullPath, before that path is
                                // overwritten below; swapping the two steps would target the new
                                // path. It only runs when the stored name differs from connName
                                // and isn't empty, so a first save or an unchanged name keeps the
                                // existing key.
                                bool success = client.XMLConfig_DeleteRegKey(Session["TcConfigSelectedTcId"] as string, key.FullPath);

                                if (success == false)
                                    throw new System.Exception("SetXMLFile : failed to delete the existing connection from the database.");
                            }

                            key.FullPath = config.GetNewConnectionPath(connName);
                        }
                        else
                        {
                            Log.LogDebug("SetXMLFile : saving global app settings ");
                        }
                    }

                    // xmlfile is base64 of UTF-8 XML text. Invalid base64 throws FormatException,
                    // which the catch returns as a status-true reply.
                    XML xConfig = new XML(Encoding.UTF8.GetString(Convert.FromBase64String(xmlfile)));

                    key.Value = xConfig.EncodeContent();

                    // Runs once the new Value and any new FullPath are in place, just before the
                    // save.
                    key.UpdateMd5();

                    Log.LogDebug("SetXMLFile : key path = " + key.FullPath);

                    // Save new client config
                    bool saved = client.XMLConfig_SaveRegKey(guid, key);

                    if (saved == false)
                        throw new System.Exception("SetXMLFile : failed to save the configuration in the database");

                    // The slot is addressed by the session's TCConfigXMLRegKeyId, so the entry
                    // edited in the GUI is replaced by the saved key.
                    cInfo[(int)Session["TCConfigXMLRegKeyId"]] = key;

                    // Update session variables
                    Session["TCConfigXMLConfigList"] = cInfo;
                    Session["TCConfigXMLRegKey"] = key;
                }
            }
            catch (System.Exception ex)
            {
                // Errors return status true with the message prefixed; the success path below
                // returns status false.
                return Json(new { Data = new { status = true, message = "SetXMLFile failed. " + ex.Message }, JsonRequestBehavior.AllowGet });
            }

            return Json(new { Data = new { status = false, message = "OK" }, JsonRequestBehavior.AllowGet });
        }


        /// <summary>
        /// SetOverrideXMLFile method called by applet.
        /// This form is used with plugin devices.
        /// </summary>
        [HttpPost]
        public ActionResult SetOverrideXMLFile(string connName, string xmlfile)
        {
            // Saves an uploaded XML file as an override next to the session's current key, keeping
            // the same ValueName. Neither the current key nor Session is changed.
            Log.LogDebug("Configuration GUI Set Values : User: {0} / IP: {1} / Session ID: {2}", Session["Username"], Session["IPAddress"], Session.SessionID);

            try
            {
                using (RemotingPcClient client = GetRemotingClient(Session))
                {
                    string guid = Session["TcConfigSelectedTcId"] as string;

                    // NOTE: This RegKey doesn't have the full key path. It's just an object with the existing value
                    XmlConfigRegKey rootKey = (XmlConfigRegKey)Session["TCConfigXMLRegKey"];

                    // Example: a KeyPath of "apps/dev" gives "apps/dev/override".
                    XmlConfigRegKey key = new XmlConfigRegKey()
                    { 
                        KeyPath = rootKey.KeyPath + "/override", 
                        ValueName = rootKey.ValueName
                    };

                    // Invalid base64 or XML throws, and the catch turns that into a status-true
                    // reply.
                    XML xConfig = new XML(Encoding.UTF8.GetString(Convert.FromBase64String(xmlfile)));

                    key.Value = xConfig.EncodeContent();

                    key.UpdateMd5();

                    Log.LogDebug("SetOverrideXMLFile : key path = " + key.FullPath);

                    // Save new XML in override
                    bool saved = client.XMLConfig_SaveRegKey(guid, key);

                    if (saved == false)
                        throw new System.Exception("SetOverrideXMLFile : failed to save the configuration in the database");                }
            }
            catch (System.Exception ex)
            {
                return Json(new { Data = new { status = true, message = "SetOverrideXMLFile failed. " + ex.Message }, JsonRequestBehavior.AllowGet });
            }

            return Json(new { Data = new { status = false, message = "OK" }, JsonRequestBehavior.AllowGet });
        }

        /// <summary>
        /// Applies JSON values from the GUI to the session's current XML and saves it; Index's
        /// set_values command calls this directly. For connection configs the entry is renamed
        /// after its connName, so "Office" becomes "Office.xml", and FullPath comes from the XML.
        /// The reply is raw JSON with the IP converters: status false on success, or true with the
        /// full exception text.
        /// </summary>
        public ActionResult SetValues(string data, bool nested=false)
        {
            Log.LogDebug("Configuration GUI Set Values : User: {0} / IP: {1} / Session ID: {2}", Session["Username"], Session["IPAddress"], Session.SessionID);
            
            dynamic retVal = null;

            try
            {
                using (RemotingPcClient client = GetRemotingClient(Session))
                {
                    string guid = Session["TcConfigSelectedTcId"] as string;

                    Dictionary<int, XmlConfigRegKey> cInfo = (Dictionary<int, XmlConfigRegKey>) Session["TCConfigXMLConfigList"];
                    XmlConfigRegKey key = (XmlConfigRegKey)Session["TCConfigXMLRegKey"];

                    XMLRegKeyWrapper.XMLRegKey xmlRegKeyvalues = new XMLRegKeyWrapper.XMLRegKey(key.Value);
                    // SetAllValuesJson returns the new XML text, which is stored straight into the
                    // key object held in Session.
                    key.Value = xmlRegKeyvalues.SetAllValuesJson(data, nested, xmlRegKeyvalues.IsConn, true);

                    if (xmlRegKeyvalues.IsConn)
                    {
                        // Only entries whose ValueName isn't config.xml are deleted at their old
                        // path before the rename. A config.xml entry is saved under the new path
                        // without deleting anything.
                        if (key.ValueName != "config.xml")
                        {
                            //delete the key path from the database
                            bool success = client.XMLConfig_DeleteRegKey(Session["TcConfigSelectedTcId"] as string, key.FullPath);

                            if (success == false)
                            {
                                throw new System.Exception("Failed to delete the existing connection from the database.");
                            }
                        }

                        key.FullPath = xmlRegKeyvalues.GetFullPath();
                        key.ValueName = xmlRegKeyvalues.GetAttributeTypeInfo("connName") + ".xml";
                    }

                    // Runs after Value, FullPath and ValueName are final, just before the save.
                    key.UpdateMd5();

                    // Save the connection XML config
                    bool saved = client.XMLConfig_SaveRegKey(guid, key);

                    if (saved == false)
                        throw new System.Exception("Failed to save the configuration in the database");

                    // Update session variables
                    cInfo[(int)Session["TCConfigXMLRegKeyId"]] = key;
                    Session["TCConfigXMLConfigList"] = cInfo;
                    Session["TCConfigXMLRegKey"] = key;
                }

                // Success reply; the catch below sends the whole exception text instead, stack
                // trace included.
                retVal = new { Data = new { status = false, message = "OK", type = "Save OK!", data = new { } }, JsonRequestBehavior.AllowGet };
            }
            catch (System.Exception ex)
            {
                Log.LogException(ex, false);

                retVal = new { Data = new { status = true, message = (ex).ToString(), data = new { } }, JsonRequestBehavior.AllowGet };
            }

            var jsonRetVal = new ContentResult
            {
                Content = JsonConvert.SerializeObject(retVal, GetJsonSerializerSettings()),
                ContentType = "application/json"
            };

            return jsonRetVal;
        }
        
        /// <summary>
        /// section is a JSON path passed to SelectToken; for example, "a.b" selects member b inside
        /// a. An empty section returns all extended info, and a path that matches nothing yields an
        /// empty object.
        /// </summary>
        private object _GetExtendedInfo(ThinClient tc, string section)
        {
            JToken extendedInfo;
            if (string.IsNullOrEmpty(section))
                extendedInfo = tc.Info.ExtendedInfo;
            else
                extendedInfo = tc.Info.ExtendedInfo.SelectToken(section);

            return new { Data = new { status = false, message = "OK", data = (extendedInfo != null ? extendedInfo : new JObject()) } };
        }

        /// <summary>
        /// Empty-data success reply, indented and without the IP converters.
        /// </summary>
        private ContentResult _GetDefaultNoDataResponse()
        {
            object obj = new { Data = new { status = false, message = "OK", data = new { } } };
            return new ContentResult
            {
                Content = JsonConvert.SerializeObject(obj, Newtonsoft.Json.Formatting.Indented),
                ContentType = "application/json"
            };
        }

        /// <summary>
        /// GetExtendedInfo method called by applet
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public ActionResult GetExtendedInfo(string section)
        {
            // Without a selected thin client, or when the manager has none with that id, the reply
            // is an empty success rather than an error. Remoting and other exceptions give HTTP
            // 500 with the message.
            try
            {
                string connectionId = Session["TcConfigSelectedTcId"] as string;
                if (string.IsNullOrEmpty(connectionId)) return _GetDefaultNoDataResponse();

                using (RemotingPcClient client = GetRemotingClient(Session))
                {
                    ThinClient tc = client.ThinClient_Get(connectionId);
                    if (tc == null) return _GetDefaultNoDataResponse();

                    object obj = _GetExtendedInfo(tc, section);
                    return new ContentResult
                    {
                        Content = JsonConvert.SerializeObject(obj, Newtonsoft.Json.Formatting.Indented),
                        ContentType = "application/json"
                    };
                }
            }
            catch (Exception ex)
            {
                Log.LogException(ex, false);
                return new HttpStatusCodeResult((int)HttpStatusCode.InternalServerError, "Internal Server Error: " + ex.Message);
            }
        }

        /// <summary>
        /// css request for iframe - call proxy download
        /// </summary>
        /// <returns></returns>
        public ActionResult css()
        {
            // css and js both run ProxyDownload; the file path comes from the request URL, not
            // from the action name.
            return ProxyDownload();
        }

        /// <summary>
        /// js request for iframe - call proxy download
        /// </summary>
        /// <returns></returns>
        public ActionResult js()
        {
            return ProxyDownload();
        }

        #region Proxy - Download files from the Applet Cache

        /// <summary>
        /// Loads the GUI files from the MGR via remoting.
        ///
        /// </summary>
        /// <returns></returns>
        internal ActionResult ProxyDownload()
        {
            // Serves a GUI file by taking the request URL after "BrimelioMgrHtmlGui/" and reading
            // that relative path from a GuiCache built like the one in Index. For example,
            // ".../BrimelioMgrHtmlGui/js/app.js" yields "js/app.js". The full URL string is used,
            // so any query string stays in the path passed on.
            var mgrHost = Session["MgrHostAddr"] as string;
            var swatCode = Session["TCConfigSwatCode"] as string;
            
            string appletUri = Request.Url.ToString();

            var _guiDelimiter = "BrimelioMgrHtmlGui/";

            var _delimiterPos = appletUri.IndexOf(_guiDelimiter);
            var _startPos = _delimiterPos + _guiDelimiter.Length;

            string uriSuffix = appletUri.Substring(_startPos); // this should leave us with the file path we need
            // The MIME type is chosen from the whole URL.
            var mimeType = MimeTypes.GetMimeType(appletUri);

            Log.LogDebug("Configuration GUI: Proxy file download: \r\nUser: {0}\r\nIP: {1}\r\nPath: {2}", Session["Username"], Session["IPAddress"], uriSuffix);

            try
            {
                // A path that fails the check is logged and answered with 404, just like a missing
                // file.
                if (!IsRelativeCachePath(uriSuffix))
                    throw new Exception("Invalid file path " + uriSuffix);

                var guiCache = new GuiCache(Server.MapPath("~/"), mgrHost, 8443, swatCode, swatCode);
                byte[] bytes = guiCache.Read(Session["TcConfigSelectedVersion"] as string, uriSuffix);
                if (bytes == null)
                {
                    Log.LogError(string.Format("guiCache: remotePath = {0}, localPath = {1}", guiCache.RemotePath, guiCache.LocalPath));
                    throw new Exception("Failed to retrieve " + uriSuffix);
                }

                return File(bytes, mimeType);
            }
            catch (Exception ex)
            {
                Log.LogError(ex.Message);
                // Every failure, including a rejected path, becomes a 404 with no details.
                return new HttpNotFoundResult();
            }
        }

        /// <summary>
        /// Checks that a requested file path is relative and does not step out of its folder.
        /// </summary>
        private static bool IsRelativeCachePath(string path)
        {
            // Null counts as not relative.
            if (path == null)
                return false;

            string decoded = path;
            // Percent-decodes up to three times while a '%' remains, so layered encodings are
            // checked in decoded form. For example, "%252e%252e" becomes "%2e%2e" and then "..". A
            // fourth layer stays encoded.
            for (int i = 0; i < 3 && decoded.Contains("%"); i++)
                decoded = Uri.UnescapeDataString(decoded);

            // Rejects rooted paths such as "/etc" or "\share", and anything containing a colon,
            // such as "C:x".
            if (decoded.StartsWith("/") || decoded.StartsWith("\\") || decoded.Contains(":"))
                return false;

            foreach (var segment in decoded.Split('/', '\\'))
            {
                // A segment is refused when it contains ".." and consists only of dots and spaces.
                // So "..", "..." and " .. " fail, while "a..b" and "v1..2.js" pass. Empty
                // segments, as in "a//b", pass.
                if (segment.Contains("..") && segment.Trim(' ', '.').Length == 0)
                    return false;
            }

            return true;
        }

        #endregion

        #region Certificate Management / Base64 PEM

        /// <summary>
        /// Makes a file-safe label from the subject's simple name. Runs of non-word characters
        /// become one underscore and underscores at the ends are trimmed, so "My Cert (Root)" gives
        /// "My_Cert_Root".
        /// </summary>
        private string GetCertName(X509Certificate2 cert)
        {
            string subject = cert.GetNameInfo(X509NameType.SimpleName, false);
            string safe = Regex.Replace(subject, @"\W+", "_");
            safe = Regex.Replace(safe, "_+", "_");
            return safe.Trim('_');
        }

        /// <summary>
        /// Returns the first CN value of a distinguished name, or null. It splits on every comma
        /// and needs exactly one '=', so "CN=Host, O=Org" gives "Host", while a CN whose value
        /// contains ',' or '=' is cut short or skipped.
        /// </summary>
        private static string ParseCommonName(string name)
        {
            var parts = name.Split(',');

            foreach (var p in parts)
            {
                var kv = p.Trim().Split('=');
                if (kv.Length == 2 &&
                    kv[0].Trim().Equals("CN", StringComparison.OrdinalIgnoreCase))
                {
                    return kv[1].Trim();
                }
            }

            return null;
        }

        /// <summary>
        /// Invalid base64 throws FormatException; the bytes are read as UTF-8.
        /// </summary>
        private static string DecodeBase64Text(string base64)
        {
            var bytes = Convert.FromBase64String(base64);
            return Encoding.UTF8.GetString(bytes);
        }

        /// <summary>
        /// Accepts base64 of either PEM text or a binary PKCS#12 bundle. If the decoded text holds
        /// CERTIFICATE blocks, each one is parsed as DER and the password is ignored. Otherwise the
        /// raw bytes are imported with the base64-decoded password (empty when none is given), and
        /// at least one certificate must carry a private key. Empty input returns an empty
        /// collection.
        /// </summary>
        private static X509Certificate2Collection LoadCertChainFromBase64(string base64String, string password = null)
        {
            // Public key bundle – one or more PEM certs
            var pemRegex = new Regex(
                @"-----BEGIN CERTIFICATE-----\s*(?<data>[A-Za-z0-9+/=\s]+?)\s*-----END CERTIFICATE-----",
                RegexOptions.CultureInvariant | RegexOptions.Compiled);

            string decodedPassword = "";

            // In .NET Framework, X509Certificate2Collection is not IEnumerable<X509Certificate2>.
            var certs = new X509Certificate2Collection();

            if (string.IsNullOrEmpty(base64String))
                return certs;

            // The whole input is first decoded as UTF-8 text, even binary PKCS#12 data; only
            // whether the regex matches picks the path.
            string certsDecoded = DecodeBase64Text(base64String);
            var matches = pemRegex.Matches(certsDecoded);

            // PEM content → one or more CERTIFICATE blocks
            if (matches.Count > 0)
            {
                foreach (Match m in matches)
                {
                    // Line breaks are stripped; any spaces or tabs the pattern let through are
                    // skipped by Convert.FromBase64String.
                    var certData = m.Groups["data"].Value
                                    .Replace("\r", "")
                                    .Replace("\n", "")
                                    .Trim();

                    if (string.IsNullOrEmpty(certData))
                        continue;

                    var derBytes = Convert.FromBase64String(certData);
                    var cert = new X509Certificate2(derBytes);
                    certs.Add(cert);
                }
            }
            else
            {
                if (password != null)
                    decodedPassword = DecodeBase64Text(password);

                var bytes = Convert.FromBase64String(base64String);

                // Exportable lets the private keys be exported later; PersistKeySet keeps them in
                // the key store once imported.
                certs.Import(
                    bytes,
                    decodedPassword,
                    X509KeyStorageFlags.Exportable | X509KeyStorageFlags.PersistKeySet);

                // Validate cert and key
                var cert2 = certs.Cast<X509Certificate2>().FirstOrDefault(c => c.HasPrivateKey);
                // A bundle that imports certificates but no private key fails here.
                if (cert2 == null)
                {
                    throw new Exception("No valid certificates found in the provided Base64 string.");
                }
            }

            return certs;
        }

        // folder system (XML form) cert reader 
        public static IReadOnlyList<Tuple<string, string, X509Certificate2>> ReadCertificates(string xml)
        {
            // Lists certificates stored in a config XML. Each /key/values/value whose valueType
            // has both a filename and a data _string yields one tuple per certificate in its data:
            // the entry's name text, the base64-decoded file name, and the certificate. Data is
            // loaded without a password, so a bad entry or an undecodable bundle throws out of the
            // whole call.
            var doc = new XmlDocument { PreserveWhitespace = true };
            doc.LoadXml(xml);

            // Only nodes that have filename + data
            var certNodes = doc.SelectNodes("/key/values/value[valueType/_string[@value='filename'] and valueType/_string[@value='data']]");

            var list = new List<Tuple<string, string, X509Certificate2>>();

            if (certNodes == null)
                return list;

            foreach (XmlNode node in certNodes)
            {
                var entryNameNode = node.SelectSingleNode("name");
                var fileNode = node.SelectSingleNode("valueType/_string[@value='filename']");
                var dataNode = node.SelectSingleNode("valueType/_string[@value='data']");

                if (fileNode == null || dataNode == null)
                    continue;

                // A missing name node gives an empty entry name.
                string entryName = entryNameNode?.InnerText.Trim() ?? string.Empty;
                string fileName = DecodeBase64Text(fileNode.InnerText).Trim();

                var chain = LoadCertChainFromBase64(dataNode.InnerText);
                foreach (X509Certificate2 cert in chain)
                {
                    Log.LogDebug(string.Format("ReadCertificates: EntryName={0}, FileName={1}, Subject={2}, Issuer={3}, NotBefore={4}, NotAfter={5}",
                        entryName,
                        fileName,
                        cert.Subject,
                        cert.Issuer,
                        cert.NotBefore,
                        cert.NotAfter
                    ));
                    // One tuple per certificate, so a chain stored in one entry gives several
                    // tuples with the same names.
                    list.Add(new System.Tuple<string, string, X509Certificate2>(entryName, fileName, cert));
                }
            }

            return list;
        }



        /// <summary>
        /// Turns uploaded base64 PEM or PKCS#12 data, with a base64 password, into a JSON array of
        /// {Name, Pem} objects, where Pem is base64 of one certificate's PEM text. Private keys are
        /// never written. When no certificates are found the reply stays "{}", and errors give
        /// {"Error": message}.
        /// </summary>
        [HttpPost]
        public ActionResult LoadCertChain(string certStringData, string password)
        {
            string response = "{}";

            try 
            { 
                X509Certificate2Collection certs = LoadCertChainFromBase64(certStringData, password);

                if (certs.Count > 0)
                {
                    StringBuilder sb = new StringBuilder();
                    StringWriter sw = new StringWriter();
                    var pw = new PemWriter(sw);

                    List<CertInfo> lst = new List<CertInfo>();

                    foreach (X509Certificate2 c in certs)
                    {
                        // Convert to BouncyCastle cert
                        Org.BouncyCastle.X509.X509Certificate bcCert = DotNetUtilities.FromX509Certificate(c);

                        // Clear before writing PEM
                        sw.GetStringBuilder().Clear();

                        // The shared StringWriter is cleared before each write so every entry
                        // holds only its own certificate. Flush pushes the PemWriter's buffered
                        // text into it before it is read.
                        pw.WriteObject(bcCert);
                        pw.Writer.Flush();

                        var cFile = System.Text.Encoding.UTF8.GetBytes(sw.ToString().Trim());

                        lst.Add(new CertInfo() { Name = GetCertName(c), Pem = Convert.ToBase64String(cFile) });

                    }
                    response = JsonConvert.SerializeObject(lst);
                }
            }
            catch (Exception ex) 
            {
                Log.LogException(ex, true);
                response = JsonConvert.SerializeObject(new { Error = ex.Message });
            }

            return new ContentResult
            {
                Content = response,
                ContentType = "application/json"
            };
        }
       
        /// <summary>
        /// Reports on the certificate held in the session's current XML. It returns the selected
        /// value of the RPOSlicNAME entry, the validity dates, the issuer and subject CNs, and a
        /// LicType code from the Subject Alternative Name. If that entry isn't found, or anything
        /// throws, the reply is "{}".
        /// </summary>
        [HttpGet]
        public ActionResult GetCertInfo(string type)
        {
            string jsonString = "{}";
            // Runs against the content with line breaks removed. The selected value may contain
            // letters, digits, underscore, dot and whitespace.
            string regSelectedValue = "<name>RPOSlicNAME</name>\\s*<selectedValue>([a-zA-Z0-9_.\\s]+)</selectedValue>";
            // Captures the first certificate body in the content. It admits only base64
            // characters, so the body must contain no spaces; line breaks are removed beforehand.
            string regCert = "-+BEGIN\\sCERTIFICATE-+([A-Za-z0-9+/=]+)-+END\\sCERTIFICATE-+";
            // Captures the uppercase letters that follow "LicType:" in the formatted extension
            // text.
            string regLicType = "LicType:([A-Z]+)";

            try
            {
                string selectedValue = "", changeFrom = "", certEffectiveDate = "", certExpirationDate = "", issuer = "", subject = "";

                XmlConfigRegKey key = (XmlConfigRegKey)Session["TCConfigXMLRegKey"];

                XML config = new XML(key.Value);
                config.DecodeContent();

                var content = config.Content.Replace("\n", "").Replace("\r", "");
                Match select = Regex.Match(content, regSelectedValue);
                if (select.Success)
                {
                    var data = select.Groups[1].Value;
                    selectedValue = data;
                    var reg = new Regex(regCert);

                    Match matchCert = reg.Match(content);
                    if (matchCert.Success)
                    {
                        // Decode certificate content to raw bytes
                        string certContent = matchCert.Groups[1].Value;
                        certContent = certContent.Replace(Environment.NewLine, string.Empty).Replace(" ", string.Empty);
                        byte[] content2 = Convert.FromBase64String(certContent);

                        // Create X509Certificate2 object from the raw bytes
                        X509Certificate2 cert = new X509Certificate2(content2);
                        // Both methods return local-time strings formatted with the server's
                        // culture.
                        certEffectiveDate = cert.GetEffectiveDateString();
                        certExpirationDate = cert.GetExpirationDateString();
                        issuer = ParseCommonName(cert.Issuer);
                        subject = ParseCommonName(cert.Subject);

                        // Loop through the extensions
                        foreach (X509Extension extension in cert.Extensions)
                        {
                            if (extension.Oid.Value == "2.5.29.17")
                            {
                                AsnEncodedData asndata = new AsnEncodedData(extension.Oid, extension.RawData);
                                string formattedData = asndata.Format(true).Replace("\n", "").Replace("\r", "");
                                var matchLicType = Regex.Match(formattedData, regLicType);
                                if (matchLicType.Success)
                                {
                                    changeFrom = matchLicType.Groups[1].Value;
                                }
                            }
                        }
                    }

                    // Serialized even when no certificate matched; the certificate fields are then
                    // empty strings.
                    jsonString = JsonConvert.SerializeObject(new { selectedValue, changeFrom, certEffectiveDate, certExpirationDate, issuer, subject });
                }

                Log.LogDebug("GetCertInfo: " + jsonString);
            }
            catch (Exception ex)
            {
                Log.LogError(ex.Message);
            }

            return new ContentResult
            {
                Content = jsonString,
                ContentType = "application/json"
            };
        }
        #endregion
        #region pkcs12

        /// <summary>
        /// Converts a base64 PKCS#12 file and its base64 password into one base64 PEM bundle. The
        /// first certificate with a private key comes first, followed by every certificate without
        /// a key. Further keyed certificates and all private keys are left out. The reply is
        /// {"pem": ...} or {"Error": message}.
        /// </summary>
        [HttpPost]
        public ActionResult LoadPkcs12(string password, string pkcs12)
        {
            string response = "{}";
            string decodedPassword = "";

            try
            {
                if (string.IsNullOrEmpty(pkcs12))
                    throw new System.Exception("pkcs12 is invalid");

                if (!string.IsNullOrEmpty(password))
                    decodedPassword = System.Text.Encoding.UTF8.GetString(Convert.FromBase64String(password));

                var sb = new StringBuilder();

                var sw = new StringWriter();
                var pw = new PemWriter(sw);

                byte[] data = Convert.FromBase64String(pkcs12);
                
                var coll = new X509Certificate2Collection();

                // Imported as Exportable only, without the PersistKeySet flag that
                // LoadCertChainFromBase64 uses.
                coll.Import(data, decodedPassword, X509KeyStorageFlags.Exportable);

                X509Certificate2 priv = null;

                foreach (X509Certificate2 c in coll)
                {
                    if (c.HasPrivateKey)
                    {
                        priv = c;
                        break;
                    }
                }

                if (priv == null)
                {
                    throw new Exception("No certificate with a private key found in the PFX file.");
                }

                // Write BouncyCastle cert
                var bc = DotNetUtilities.FromX509Certificate(priv);
                // Cleared between certificates so each append holds only one PEM block.
                sw.GetStringBuilder().Clear();
                pw.WriteObject(bc);
                pw.Writer.Flush();
                sb.AppendLine(sw.ToString().Trim());

                sw.GetStringBuilder().Clear();

                // iterate over the other certificates
                foreach (X509Certificate2 c in coll)
                {
                    if (c.HasPrivateKey)
                        continue;
                    if (!priv.Equals(c))
                    {
                        var bc2 = DotNetUtilities.FromX509Certificate(c);
                        sw.GetStringBuilder().Clear();
                        pw.WriteObject(bc2);
                        pw.Writer.Flush();
                        sb.AppendLine(sw.ToString().Trim());
                    }
                }

                // Example: two certificates produce two "-----BEGIN CERTIFICATE-----…-----END
                // CERTIFICATE-----" blocks, each followed by a line break, and the whole text is
                // then base64-encoded.
                var cFile = System.Text.Encoding.UTF8.GetBytes(sb.ToString());
                string pem = Convert.ToBase64String(cFile);


                response = JsonConvert.SerializeObject(new
                {
                    pem
                });


            }
            catch (Exception ex)
            {
                Log.LogException(ex, true);
                response = JsonConvert.SerializeObject(new { Error = ex.Message });
            }

            return new ContentResult
            {
                Content = response,
                ContentType = "application/json"
            };
        }

        #endregion

        /// <summary>
        /// Lists the certificates in the session's current XML, via ReadCertificates, as
        /// status-false JSON. Each entry gives the file name, the subject and issuer CNs, and
        /// validity times formatted "yyyy-MM-dd HH:mm:ss" in local time. Any failure, including a
        /// missing session key, becomes HTTP 500.
        /// </summary>
        [HttpGet]
        public ActionResult GetCertList()
        {
            string jsonString = "{}";
            try
            {
                XmlConfigRegKey key = (XmlConfigRegKey)Session["TCConfigXMLRegKey"];

                XML config = new XML(key.Value);
                config.DecodeContent();
                // Line breaks are removed before parsing, so the stored base64 text reaches
                // ReadCertificates without them.
                var content = config.Content.Replace("\n", "").Replace("\r", "");
                var certs = ReadCertificates(content);

                if (certs != null)
                {
                    // name is the decoded file name (Item2), not the entry name; null tuples and
                    // null certificates are filtered out first.
                    jsonString = JsonConvert.SerializeObject(new
                    {
                        Data = new
                        {
                            status = false,
                            message = "OK",
                            data = certs.Where(c => c != null && c.Item3 != null)
                                .Select(c => new
                                {
                                    name = c.Item2,
                                    subject = ParseCommonName(c.Item3.SubjectName.Name) ?? "",
                                    issuer = ParseCommonName(c.Item3.IssuerName.Name) ?? "",
                                    validFrom = c.Item3.NotBefore.ToString("yyyy-MM-dd HH:mm:ss") ?? "",
                                    validTo = c.Item3.NotAfter.ToString("yyyy-MM-dd HH:mm:ss") ?? ""
                                })
                                .ToArray()
                        }
                    });

                }
            }
            catch (Exception ex)
            {
                Log.LogException(ex, false);
                return new HttpStatusCodeResult((int)HttpStatusCode.InternalServerError, "Internal Server Error: " + ex.Message);
            }
        
            return new ContentResult
            {
                Content = jsonString,
                ContentType = "application/json"
            };
        }
    }
}
